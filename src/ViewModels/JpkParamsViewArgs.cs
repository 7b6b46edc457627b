/*
 * Carries what the host passes when it opens the window; the view model exposes helpParams and
 * reportTypeToShow as properties, because WPF binds only to properties.
 */
using Sage.PL.JPK.ApplicationLayer.Domain;

namespace Sage.PL.JPK.ViewLayer.ViewModels
{
    /// <summary>What the host tells the parameters window.</summary>
    public class JpkParamsViewArgs
    {
        public string systemName;
        public HelpParams helpParams;
        public ReportTypeToShow reportTypeToShow;
    }

    public class HelpParams
    {
        public string ModuleCode { get; set; }
        public string ProductLine { get; set; }
        public string VersionString { get; set; }
    }
}
