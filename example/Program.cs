/*
 * Builds one set of services and shares it: the same export service, dialog provider and navigator
 * go into both UI services, so the parameters window and the exports it starts work on common
 * state. The WPF application then opens the window from its Startup handler. From there a
 * one-second timer polls both services and ends the process.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using HostData;
using Sage.PL.Common.Controls.DynamicDialogs;
using Sage.PL.JPK.ApplicationLayer.Domain;
using Sage.PL.JPK.ApplicationLayer.Services;
using Sage.PL.JPK.ViewLayer.Services;
using Sage.PL.JPK.ViewLayer.ViewModels;

namespace Example
{
    /// <summary>
    /// Does what the host program does: builds the JPK services with its own (here: stand-in) services and
    /// opens the parameters window. Ends once the window is closed and no export runs.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            // With OnExplicitShutdown, closing the parameters window does not end the application,
            // so an export it started can finish; only the app.Shutdown call below ends it.
            var app = new Application { ShutdownMode = ShutdownMode.OnExplicitShutdown };
            var jpkToXmlExportService = new JpkToXmlExportService();
            var dialogProvider = new DynamicDialogProvider();
            var formsNavigator = new CardIndexFormsNavigator(jpkToXmlExportService);
            var exportUIService = new JpkExportUIService(jpkToXmlExportService, new JpkReportToExcelExportService(), dialogProvider,
                new ShowMessage(), formsNavigator, new WorkResultsLogger());
            var parametersUIService = new JpkParametersUIService(new ExportJpkToXmlService(jpkToXmlExportService), new JpkParametersAttendant(),
                new JpkSubjectRepository(), null, new DeclarationRepository(), exportUIService, new ApplicationInfo(), dialogProvider,
                jpkToXmlExportService, new JpkFinancialYearProvider(), formsNavigator);

            app.Startup += (sender, e) =>
            {
                parametersUIService.ShowParamsWindow(new JpkParamsViewArgs
                {
                    systemName = "Przykładowy program księgowy 1.0",
                    helpParams = new HelpParams { ModuleCode = "JPK", ProductLine = "Przykład", VersionString = "1.0" },
                    reportTypeToShow = ReportTypeToShow.Parameters
                });
                // The exit condition is checked once a second, so the process ends up to a second
                // after the window closes and the last export completes.
                var shutdownTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
                shutdownTimer.Tick += (timer, tick) =>
                {
                    // Both must be false at the same tick: a hidden window with an export still
                    // pending keeps the application running.
                    if (!parametersUIService.IsParamsWindowVisible && !exportUIService.IsJpkReportExportPending)
                    {
                        app.Shutdown();
                    }
                };
                shutdownTimer.Start();
            };
            app.Run();
        }
    }
}
