using Sage.PL.JPK.ApplicationLayer.Domain;

namespace Sage.PL.JPK.ApplicationLayer.Helpers
{
    public static class ReportTypeHelper
    {
        /// <summary>The prefix of the report's file names, for example "JPK_VAT".</summary>
        public static string GetFilePrefix(this ReportType reportType)
        {
            return reportType.ToString();
        }
    }
}
