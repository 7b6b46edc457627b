/*
 * Gives the last day of the date's month at midnight, for example 10 Feb 2024 becomes 29 Feb 2024
 * 00:00.
 */
using System;

namespace Sage.PL.JPK.ApplicationLayer.Extensions
{
    public static class DateTimeExtensions
    {
        public static DateTime GetLastDayOfMonth(this DateTime date)
        {
            return new DateTime(date.Year, date.Month, DateTime.DaysInMonth(date.Year, date.Month));
        }
    }
}
