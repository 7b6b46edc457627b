/*
 * A WPF control that gathers the parameters for a JPK export and builds its editors to suit the
 * chosen report type. The constructor loads settings through the view model, subscribes to its
 * ReportTypeSelected event and lays out the inner controls, and combo-box changes then rebuild
 * that layout through RefreshLayout. Saving builds a JpkExportParams, or a JpkKrPdExportParams for
 * JPK_KR_PD, and has the view model validate it, showing error or warning dialogs. It then saves
 * the settings, checks that the period has documents, and closes only when every step passes.
 * Cancel marks the view model invalid, and both Close and Dispose raise Closed.
 */
using DevExpress.Xpf.Editors;
using Sage.PL.App.Interfaces;
using Sage.PL.Common.Controls.DynamicDialogs;
using Sage.PL.Common.Controls.DynamicDialogs.Common;
using Sage.PL.Common.Controls.DynamicDialogs.Extensions;
using Sage.PL.Common.Interfaces;
using Sage.PL.Common.Interfaces.CardIndex;
using Sage.PL.Common.Interfaces.DynamicDialogs;
using Sage.PL.Common.Styles.Generic.Behaviors;
using Sage.PL.JPK.ApplicationLayer.Domain;
using Sage.PL.JPK.ApplicationLayer.Helpers;
using Sage.PL.JPK.ApplicationLayer.Interface;
using Sage.PL.JPK.ViewLayer.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace Sage.PL.JPK.ViewLayer.Controls
{
    /// <summary>
    /// Interaction logic for JpkParamsControl.xaml
    /// </summary>
    public partial class JpkParamsControl : UserControl, IDisposable
    {
        /// <summary>
        /// Supplies ProductNameWithLine, which serves as the title of the question and information
        /// dialogs.
        /// </summary>
        private IApplicationInfo _applicationInfo;
        /// <summary>
        /// Every dialog call reaches this provider through ?., so when it is null no dialog appears
        /// and the dialog results come back null.
        /// </summary>
        private readonly IDynamicDialogProvider _dynamicDialogProvider;
        private readonly ICardIndexFormsNavigator _cardIndexFormsNavigator;
        private readonly IJpkExportUIService _jpkExportUIService;
        private JpkParamsViewModel viewModel;
        /// <summary>
        /// Kept across RefreshLayout calls, so the JPK_V7M and JPK_V7D layouts reuse one instance
        /// and do not create a new one on each rebuild.
        /// </summary>
        private SelectDeclarationControl selectDeclarationControl;

        /// <summary>
        /// Set on the first Dispose(bool) call so that later calls do nothing.
        /// </summary>
        private bool disposed;
        public JpkParamsViewModel ViewModel
        {
            get { return viewModel; }
            set { viewModel = value; }
        }

        public JpkParamsControl(JpkParamsViewModel viewModel, IApplicationInfo applicationInfo, IDynamicDialogProvider dynamicDialogProvider, ICardIndexFormsNavigator cardIndexFormsNavigator,
            IJpkExportUIService jpkExportUIService)
        {
            ViewModel = viewModel;
            DataContext = viewModel;
            _applicationInfo = applicationInfo;
            _dynamicDialogProvider = dynamicDialogProvider;
            _cardIndexFormsNavigator = cardIndexFormsNavigator;
            _jpkExportUIService = jpkExportUIService;
            // Settings are loaded before InitializeComponent, so the XAML bindings and the first
            // RefreshLayout already see the loaded values.
            viewModel.LoadSettingsCommand.Execute(null);
            ViewModel.ReportTypeSelected += ReportTypeSelected;
            InitializeComponent();
            // Must follow InitializeComponent, because RefreshLayout reads cbeReportType and fills
            // InnerItems, and both are created by it.
            RefreshLayout();
            HelpProvider.OnlineHelp = true;
            HelpProvider.ModuleCode = viewModel.HelpParams.ModuleCode;
            HelpProvider.ProductLine = viewModel.HelpParams.ProductLine;
            HelpProvider.ModuleVersion = viewModel.HelpParams.VersionString;
            HelpProvider.Helpfile = "Asystent.chm";
        }

        /// <summary>
        /// When the control finishes initializing with JPK_KR_PD already selected, the view model
        /// is asked to check the unit type straight away, without waiting for a selection change.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            if(ViewModel.SelectedReportType.Key == ReportType.JPK_KR_PD)
            {
                ViewModel.CheckUnitTypeSelected();
            }
        }

        /// <summary>
        /// Runs only when the event argument is true. It builds export parameters the way
        /// btnSave_Click does, but without Bufor, and for JPK_KR_PD it also adds the fiscal-year
        /// start and end dates taken from StartDatePeriod and EndDatePeriod.
        /// </summary>
        private void ReportTypeSelected(object sender, bool e)
        {
            if (e)
            {
                JpkExportParams exportParams;
                if (ViewModel.SelectedReportType.Key == ReportType.JPK_KR_PD)
                {
                    exportParams = new JpkKrPdExportParams
                    {
                        DataOd = ViewModel.StartDate,
                        DataDo = ViewModel.EndDate,
                        Type = ViewModel.SelectedReportType.Key,
                        FiscalYearStartDate = ViewModel.StartDatePeriod,
                        FiscalYearEndDate = ViewModel.EndDatePeriod
                    };
                }
                else
                {
                    exportParams = new JpkExportParams { DataOd = ViewModel.StartDate, DataDo = ViewModel.EndDate, Type = ViewModel.SelectedReportType.Key };

                }


                // The full validation runs here only to spot one error. It is matched by a
                // substring of its message, so the check depends on that exact wording in the
                // validation text.
                bool showUnitTypeInfo = ViewModel.ValidateSettingsForJpkExport(exportParams).Any(k => k.Type == MessageType.Error && k.Message.Contains("wskazania typu jednostki"));
                if (showUnitTypeInfo) 
                {
                    var sb = new StringBuilder();
                    sb.AppendLine(
                        string.Join(Environment.NewLine, 
                            "Generowanie pliku JPK_KR_PD wymaga wskazania typu jednostki w ustawieniach JPK_KR_PD.",
                            "Czy chcesz przejść do okna ustawień JPK_KR_PD?"));

                    // The answer is null when there is no dialog provider, and then the settings
                    // form is not opened.
                    var result = _dynamicDialogProvider?.CreateBuilder()
                                    .SetTitle(_applicationInfo.ProductNameWithLine)
                                    .SetMessage(MessageType.Question, sb.ToString())
                                    .AddButtons(
                                        DialogButton.Yes.SetPrimary(true).SetDefault(true),
                                        DialogButton.No)
                                    .CreateDialog()
                                    .ShowDialog();

                    if (result?.ButtonType == DialogButton.Type.Yes) 
                    {
                        // Opens the JPK_KR_PD settings form in Normal state, so the user can set
                        // the missing unit type there.
                        var openEditFormArgs = new OpenEditFormArgs("JPK_KR_PD_Settings", FormState.Normal);
                        _cardIndexFormsNavigator.OpenForm(openEditFormArgs);                        
                    }
                }

            }

        }
        private void btnSelectPath_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.BrowseDirectoryCommand.Execute(null);
        }
        /// <summary>
        /// Only ComboBoxEdit sources are handled. A DatePeriod chosen in cbePeriod first updates
        /// the view model's dates and then rebuilds the layout. A change in cbeReportType always
        /// rebuilds it. A change in cbeStartPeriod rebuilds it only when the report type is not
        /// JPK_KR_PD; for example, with JPK_VAT selected it rebuilds, and with JPK_KR_PD selected
        /// it does nothing.
        /// </summary>
        private void ComboBoxEdit_SelectedIndexChanged(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource is ComboBoxEdit comboBoxEdit)
            {
                if (comboBoxEdit.SelectedItem is DatePeriod && comboBoxEdit.Name == "cbePeriod")
                {
                    viewModel.OnPeriodDateChanged();
                    RefreshLayout();
                }
                else if (comboBoxEdit.Name == "cbeReportType" || (comboBoxEdit.Name == "cbeStartPeriod"
                   && ViewModel.SelectedReportType.Key != ReportType.JPK_KR_PD))
                {
                    RefreshLayout();
                }

            }
        }
        /// <summary>
        /// Rebuilds InnerItems from scratch for the selected report type.
        /// DisableDataPropertiesChange stays true while controls are removed and added, and the
        /// finally block clears it even on the early return or on an exception. With no selected
        /// report type the panel is left empty, and a type with no case below also gets an empty
        /// panel.
        /// </summary>
        private void RefreshLayout()
        {
            try
            {
                viewModel.DisableDataPropertiesChange = true;
                InnerItems.Items.Clear();
                if (cbeReportType.SelectedItem == null)
                    return;
                // Assumes the report-type combo items are KeyValuePair<ReportType, string>; any
                // other item type would make this cast throw.
                var item = (KeyValuePair<ReportType, string>)cbeReportType.SelectedItem;
                switch (item.Key)
                {
                    case ReportType.JPK_KR:
                        InnerItems.Items.Add(new DateTypeControl());
                        InnerItems.Items.Add(new DateControl());
                        InnerItems.Items.Add(new CorrectionControl());
                        break;
                    case ReportType.JPK_MAG:
                        InnerItems.Items.Add(new DateControl());
                        InnerItems.Items.Add(new InventoryControl());
                        InnerItems.Items.Add(new CorrectionControl());
                        break;
                    case ReportType.JPK_VAT:
                    case ReportType.VAT_10:
                    case ReportType.VAT_14:
                        InnerItems.Items.Add(new DatePeriodsControl());
                        InnerItems.Items.Add(new CorrectionControl());
                        InnerItems.Items.Add(new DataBufferControl());
                        break;
                    case ReportType.JPK_KR_PD:
                        InnerItems.Items.Add(new FiscalYearControl());
                        InnerItems.Items.Add(new TaxYearControl());
                        InnerItems.Items.Add(new CorrectionControl());
                        InnerItems.Items.Add(new DataBufferControl());
                        break;
                    case ReportType.JPK_KPiR:
                        InnerItems.Items.Add(new DatePeriodsControl());
                        // For KPiR the view model decides whether a correction needs a sequence
                        // editor or the plain correction control.
                        if (ViewModel.IsSequenceRequired())
                            InnerItems.Items.Add(new CorrectionSequenceControl());
                        else
                            InnerItems.Items.Add(new CorrectionControl());
                        InnerItems.Items.Add(new DataBufferControl());
                        break;
                    case ReportType.JPK_V7M:
                    case ReportType.JPK_V7D:
                        InnerItems.Items.Add(new DatePeriodControl());
                        InnerItems.Items.Add(new DataBufferControl());
                        if (ViewModel.IsSequenceRequired())
                            InnerItems.Items.Add(new CorrectionSequenceControl());
                        else
                            InnerItems.Items.Add(new CorrectionControl());
                        // Created only once and then reused on later rebuilds, unlike the other
                        // inner controls, which are new instances every time.
                        if(selectDeclarationControl == null)
                            selectDeclarationControl = new SelectDeclarationControl(viewModel);
                        InnerItems.Items.Add(selectDeclarationControl);
                        InnerItems.Items.Add(new EvidenceDataControl());
                        // The natural-person section is added only when the view model reports a
                        // natural person.
                        if (viewModel.IsNaturalPerson)
                            InnerItems.Items.Add(new NaturalPersonControl());
                        InnerItems.Items.Add(new TelephoneAndEmailControl());
                        break;
                    case ReportType.JPK_WB:
                        InnerItems.Items.Add(new DateControl());
                        InnerItems.Items.Add(new CorrectionControl());
                        InnerItems.Items.Add(new DataBufferControl());
                        InnerItems.Items.Add(new AccountancyAccountControl());
                        InnerItems.Items.Add(new BankAccountNumberControl());
                        break;
                    case ReportType.JPK_FA:
                        InnerItems.Items.Add(new DateTypeControl());
                        InnerItems.Items.Add(new DateControl());
                        InnerItems.Items.Add(new CorrectionControl());
                        // The buffer option for JPK_FA appears only when the view model is showing
                        // parameters.
                        if (viewModel.ReportTypeToShow == ReportTypeToShow.Parameters)
                            InnerItems.Items.Add(new DataBufferControl());
                        break;
                }
            }
            finally
            {
                viewModel.DisableDataPropertiesChange = false;
            }
        }
        /// <summary>
        /// Raised by Close after the view is closed, and by Dispose(true).
        /// </summary>
        public event EventHandler Closed;

        /// <summary>
        /// Closes the view through ViewHelper before notifying subscribers, so they see the view
        /// already closed.
        /// </summary>
        public void Close()
        {
            ViewHelper.CloseView(this);
            Closed?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// IsValid is set to false before closing, so whoever reads the view model after Closed can
        /// tell a cancel from a save.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            viewModel.IsValid = false;
            Close();
        }

        /// <summary>
        /// Builds the same parameters as ReportTypeSelected but adds Bufor from IncludeBufferData.
        /// The control closes only if validation passes or the user accepts the warnings, settings
        /// save with IsValid true, and the period has documents.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {

            JpkExportParams exportParams;
            if (ViewModel.SelectedReportType.Key == ReportType.JPK_KR_PD)
            {
                exportParams = new JpkKrPdExportParams
                {
                    DataOd = ViewModel.StartDate,
                    DataDo = ViewModel.EndDate,
                    Type = ViewModel.SelectedReportType.Key,
                    FiscalYearStartDate = ViewModel.StartDatePeriod,
                    FiscalYearEndDate = ViewModel.EndDatePeriod,
                    Bufor = ViewModel.IncludeBufferData
                };                
            }
            else
            {
                exportParams = new JpkExportParams {
                    DataOd = ViewModel.StartDate,
                    DataDo = ViewModel.EndDate,
                    Type = ViewModel.SelectedReportType.Key,
                    Bufor = ViewModel.IncludeBufferData
                };

            }
            // When a JPK_KR_PD export is already pending, the user is told so and the control
            // closes as invalid, without validating or saving anything.
            if (ViewModel.SelectedReportType.Key == ReportType.JPK_KR_PD && _jpkExportUIService.IsJpkReportExportPending)
            {
                ShowExportingJpkDialog();
                viewModel.IsValid = false;
                Close();
                return;

            }
            // False when there are errors, or when there are warnings and the user does not
            // confirm with OK.
            var validSettings = ValidateSettingsForJpkExport(exportParams);
                
            if( validSettings)
            {
                viewModel.SaveSettingsCommand.Execute(null);
                // IsValid is read after SaveSettingsCommand has run; the document check happens
                // only when it is still true.
                if (viewModel.IsValid && !ViewModel.HasDocumentsInPeriod(exportParams))
                {
                    _dynamicDialogProvider?.CreateBuilder()
                             .SetTitle(_applicationInfo.ProductNameWithLine)
                             .SetMessage(MessageType.Information, "W wybranym okresie nie zarejestrowano danych.")
                             .AddButtons(
                                DialogButton.OK.SetPrimary(true).SetDefault(true))
                             .CreateDialog()
                             .ShowDialog();
                    // Marks the save as failed, so the control stays open after the empty-period
                    // message even though the settings were saved.
                    validSettings = false;
                }
            }
            if (viewModel.IsValid && validSettings)
            {
                Close();
            }
        }

        /// <summary>
        /// Errors take precedence: if any message is an error, only the error dialog is shown and
        /// the result is false. Warnings alone show a dialog where only OK continues; for example,
        /// one warning answered with Cancel returns false. With no dialog provider the result is
        /// null, which is not OK, so warnings then also fail the check.
        /// </summary>
        private bool ValidateSettingsForJpkExport(JpkExportParams exportParams)
        {
            bool validSettings = true;
            var messages = ViewModel.ValidateSettingsForJpkExport(exportParams)
                 .Select(vm => new SummaryInformation(vm.Type, vm.Message, 600)).ToList();
            if (messages.Any(k => k.Type == MessageType.Error))
            {
                validSettings = false;
                ShowDialogWithError(messages);
            }
            else if (messages.Any(k => k.Type == MessageType.Warning))
            {
                var result = ShowDialogOnlyWarning(messages);
                validSettings = result == DialogButton.Type.OK;
            }

            return validSettings;
        }

        /// <summary>
        /// The second button is the Cancel button relabelled. Its click looks for the first open
        /// window whose Content is a DynamicDialogBox, centres it on the work area and brings it to
        /// the front.
        /// </summary>
        private void ShowExportingJpkDialog()
        {
            _dynamicDialogProvider?.CreateBuilder()
                     .SetMessage(MessageType.Information, "Kolejne uruchomienie procesu generowania JPK_KR_PD jest niemożliwe")
                     .AddButtons(
                        DialogButton.OK.SetPrimary(true).SetDefault(true),
                        DialogButton.Cancel.SetText("Pokaż proces").OnClick(b =>
                        {
                            var jpkPdWindow = Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w?.Content?.GetType() == typeof(DynamicDialogBox)); 
                            jpkPdWindow.WindowStartupLocation = WindowStartupLocation.Manual;
                            // Centres the window by hand on the work area; for example, a work
                            // area 1920 wide and a window 600 wide give Left = (1920 - 600) / 2 =
                            // 660.
                            jpkPdWindow.Left = (SystemParameters.WorkArea.Width - jpkPdWindow.Width) / 2;
                            jpkPdWindow.Top = (SystemParameters.WorkArea.Height - jpkPdWindow.Height) / 2;
                            jpkPdWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;

                            jpkPdWindow.Activate();
                            jpkPdWindow.Focus();

                        }))
                     .CreateDialog()
                     .ShowDialog();
        }

        /// <summary>
        /// The copy button puts a blank first line followed by each message's Information text, one
        /// per line, on the clipboard as plain text.
        /// </summary>
        private void ShowDialogWithError(List<SummaryInformation> messages)
        {
            _dynamicDialogProvider?.CreateBuilder()
                        .SetTitle("Kontrola poprawności danych")
                        .AddSummaryInformations(messages.ToArray())
                        .AddButtons(
                           DialogButton.OK.SetPrimary(true).SetDefault(true),
                           DialogButton.CopyToClipboard.OnClick(b =>
                           {
                               StringBuilder sb = new StringBuilder();
                               sb.AppendLine();
                               messages.ForEach(si => sb.AppendLine(si.Information));
                               Clipboard.SetText(sb.ToString(), TextDataFormat.Text);
                           }))
                        .CreateDialog()
                        .ShowDialog();
        }

        /// <summary>
        /// Returns the type of the pressed button, or null when there is no provider or the dialog
        /// returns no result. The OK button is relabelled, and it is the only answer
        /// ValidateSettingsForJpkExport accepts.
        /// </summary>
        private DialogButton.Type? ShowDialogOnlyWarning(List<SummaryInformation> messages)
        {
            return _dynamicDialogProvider?.CreateBuilder()
                             .SetTitle("Kontrola poprawności")
                             .AddSummaryInformations(messages.ToArray())
                             .AddButtons(
                             DialogButton.OK.SetText("Kontynuuj").SetPrimary(true).SetDefault(true),
                            DialogButton.Cancel,
                            DialogButton.CopyToClipboard.OnClick(b =>
                            {
                                StringBuilder sb = new StringBuilder();
                                sb.AppendLine();
                                messages.ForEach(si => sb.AppendLine(si.Information));
                                Clipboard.SetText(sb.ToString(), TextDataFormat.Text);
                            }))
                             .CreateDialog()
                             .ShowDialog()?.ButtonType;
        }
        /// <summary>
        /// Standard dispose pattern: the disposed flag makes repeat calls do nothing, and Closed is
        /// raised only when called with disposing true.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    Closed?.Invoke(this, new EventArgs());
                }
                disposed = true;
            }
        }
        /// <summary>
        /// Disposes the view model first and then raises Closed through Dispose(true), so
        /// subscribers are notified after the view model is disposed.
        /// </summary>
        public void Dispose()
        {
            viewModel.Dispose();
            Dispose(true);
        }
    }
}
