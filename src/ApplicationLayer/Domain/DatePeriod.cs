using System;

namespace Sage.PL.JPK.ApplicationLayer.Domain
{
    /// <summary>A named period, such as a month of a financial year.</summary>
    public class DatePeriod
    {
        public DatePeriod(string name, DateTime start, DateTime end)
        {
            Name = name;
            Start = start;
            End = end;
        }

        public string Name { get; }
        public DateTime Start { get; }
        public DateTime End { get; }
    }
}
