/*
 * Keeps the form's lists, selections and dates, and moves them between the host services and the
 * user settings store. The constructor fills every list once; LoadSettingsCommand then restores
 * the last choices from JPKSettings.Default, and SaveSettingsCommand writes them back. Bound
 * properties go through Set, which raises PropertyChanged only on a real change, and selections go
 * through SetSelection, which also obeys DisableDataPropertiesChange. Choosing a single period
 * changes nothing until OnPeriodDateChanged copies it into StartDate and EndDate and reloads the
 * declarations for that range.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Sage.PL.Common.Interfaces;
using Sage.PL.JPK.ApplicationLayer.Domain;
using Sage.PL.JPK.ApplicationLayer.Domain.DeclarationData;
using Sage.PL.JPK.ApplicationLayer.Interface;
using Sage.PL.JPK.ViewLayer.Properties;

namespace Sage.PL.JPK.ViewLayer.ViewModels
{
    /// <summary>
    /// State of the JPK parameters form. Holds no WPF-typed field, so it also loads outside WPF.
    /// </summary>
    public class JpkParamsViewModel : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// The order matters: the first entry, JPK_VAT, is the one LoadSettings falls back to, and
        /// each entry is shown under its enum name.
        /// </summary>
        private static readonly ReportType[] OfferedReportTypes =
        {
            ReportType.JPK_VAT, ReportType.JPK_FA, ReportType.JPK_MAG, ReportType.JPK_WB, ReportType.JPK_KR,
            ReportType.JPK_KR_PD, ReportType.JPK_KPiR, ReportType.JPK_V7M, ReportType.JPK_V7D
        };

        private readonly JpkParamsViewArgs viewArgs;
        private readonly IJpkParametersAttendant attendant;
        private readonly IDeclarationRepository declarationRepository;
        private readonly IJpkToXmlExportService jpkToXmlExportService;

        private KeyValuePair<ReportType, string> selectedReportType;
        private KeyValuePair<DateType, string> selectedDateType;
        private Tuple<string, string> selectedTaxOffice;
        /// <summary>
        /// These two start as empty lists rather than null, so a view can enumerate them before
        /// LoadSettings runs; the other selections stay at their defaults until then.
        /// </summary>
        private List<Tuple<int, string>> selectedInventories = new List<Tuple<int, string>>();
        private string selectedAccountancyAccount;
        private string selectedBankAccountNumber;
        private DatePeriod selectedStartPeriod;
        private DatePeriod selectedEndPeriod;
        private DatePeriod selectedPeriod;
        private Declaration selectedDeclaration;
        private List<Declaration> declarations = new List<Declaration>();
        private string directoryPath;
        private DateTime startDate;
        private DateTime endDate;

        /// <summary>
        /// attendant and jpkSubjectRepository are called here and must not be null.
        /// declarationRepository, jpkToXmlExportService and jpkFinancialYearProvider may be null,
        /// because every use of them checks for null. Each lookup list is read only once, so this
        /// instance never sees later changes in the accounting data.
        /// </summary>
        public JpkParamsViewModel(JpkParamsViewArgs viewArgs, IJpkParametersAttendant attendant, IJpkSubjectRepository jpkSubjectRepository,
            IDeclarationRepository declarationRepository, IJpkToXmlExportService jpkToXmlExportService, IJpkFinancialYearProvider jpkFinancialYearProvider)
        {
            this.viewArgs = viewArgs;
            this.attendant = attendant;
            this.declarationRepository = declarationRepository;
            this.jpkToXmlExportService = jpkToXmlExportService;

            ReportTypes = OfferedReportTypes.Select(t => new KeyValuePair<ReportType, string>(t, t.ToString())).ToList();
            DateTypes = new List<KeyValuePair<DateType, string>>
            {
                new KeyValuePair<DateType, string>(DateType.DocumentDate, "Data dokumentu"),
                new KeyValuePair<DateType, string>(DateType.OperationDate, "Data operacji")
            };
            // Assigned to the field rather than the property, so no PropertyChanged is raised
            // while the object is still being built; DocumentDate is the default.
            selectedDateType = DateTypes[0];
            TaxOffices = attendant.GetTaxOffices().ToList();
            Inventories = attendant.GetInventories().ToList();
            AccountancyAccounts = attendant.GetAccountancyAccounts().ToList();
            BankAccountNumbers = attendant.GetBankAccountNumbers().ToList();
            // A null provider leaves the list empty, so LoadSettings later falls back to the plain
            // saved dates.
            DatePeriods = jpkFinancialYearProvider?.GetPeriods().ToList() ?? new List<DatePeriod>();
            IsNaturalPerson = jpkSubjectRepository.IsNaturalPerson();

            // RelayCommand is always executable, so the view never disables these commands.
            LoadSettingsCommand = new RelayCommand(LoadSettings);
            SaveSettingsCommand = new RelayCommand(SaveSettings);
            BrowseDirectoryCommand = new RelayCommand(BrowseDirectory);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Raised with true when the chosen report type needs its unit type checked (JPK_KR_PD).</summary>
        public event EventHandler<bool> ReportTypeSelected;

        public ICommand LoadSettingsCommand { get; }
        public ICommand SaveSettingsCommand { get; }
        public ICommand BrowseDirectoryCommand { get; }

        public HelpParams HelpParams => viewArgs.helpParams;
        public ReportTypeToShow ReportTypeToShow => viewArgs.reportTypeToShow;

        public List<KeyValuePair<ReportType, string>> ReportTypes { get; }
        public List<KeyValuePair<DateType, string>> DateTypes { get; }
        public List<Tuple<string, string>> TaxOffices { get; }
        public List<Tuple<int, string>> Inventories { get; }
        public List<string> AccountancyAccounts { get; }
        public List<string> BankAccountNumbers { get; }
        public List<DatePeriod> DatePeriods { get; }

        public bool IsNaturalPerson { get; }
        public bool IsValid { get; set; }

        /// <summary>While true, the setters of the editor-bound selections ignore changes.</summary>
        public bool DisableDataPropertiesChange { get; set; }

        /// <summary>Not edited on the form; the export passes its Key on.</summary>
        public KeyValuePair<int, string> SelectedControlType { get; set; }

        public KeyValuePair<ReportType, string> SelectedReportType
        {
            get { return selectedReportType; }
            set
            {
                // Fires only when the value really changes and changes are not disabled; the
                // argument is true for JPK_KR_PD alone.
                if (SetSelection(ref selectedReportType, value))
                {
                    ReportTypeSelected?.Invoke(this, value.Key == ReportType.JPK_KR_PD);
                }
            }
        }

        public KeyValuePair<DateType, string> SelectedDateType
        {
            get { return selectedDateType; }
            set { SetSelection(ref selectedDateType, value); }
        }

        public Tuple<string, string> SelectedTaxOffice
        {
            get { return selectedTaxOffice; }
            set { SetSelection(ref selectedTaxOffice, value); }
        }

        public List<Tuple<int, string>> SelectedInventories
        {
            get { return selectedInventories; }
            set { SetSelection(ref selectedInventories, value); }
        }

        public string SelectedAccountancyAccount
        {
            get { return selectedAccountancyAccount; }
            set { SetSelection(ref selectedAccountancyAccount, value); }
        }

        public string SelectedBankAccountNumber
        {
            get { return selectedBankAccountNumber; }
            set { SetSelection(ref selectedBankAccountNumber, value); }
        }

        /// <summary>Sets StartDate and StartDatePeriod to the period's first day.</summary>
        public DatePeriod SelectedStartPeriod
        {
            get { return selectedStartPeriod; }
            set
            {
                // A null value is ignored, so this setter cannot clear the selection. When changes
                // are disabled, SetSelection returns false and the dates are left as they were.
                if (value != null && SetSelection(ref selectedStartPeriod, value))
                {
                    StartDate = value.Start;
                    // StartDate notifies through Set, but StartDatePeriod is a plain property and
                    // raises nothing.
                    StartDatePeriod = value.Start;
                }
            }
        }

        /// <summary>Sets EndDate and EndDatePeriod to the period's last day.</summary>
        public DatePeriod SelectedEndPeriod
        {
            get { return selectedEndPeriod; }
            set
            {
                // The same rules as SelectedStartPeriod apply: null is ignored, and the period's
                // End is copied into both dates.
                if (value != null && SetSelection(ref selectedEndPeriod, value))
                {
                    EndDate = value.End;
                    EndDatePeriod = value.End;
                }
            }
        }

        /// <summary>The single period; OnPeriodDateChanged applies it.</summary>
        public DatePeriod SelectedPeriod
        {
            get { return selectedPeriod; }
            set { SetSelection(ref selectedPeriod, value); }
        }

        public Declaration SelectedDeclaration
        {
            get { return selectedDeclaration; }
            set { SetSelection(ref selectedDeclaration, value); }
        }

        public List<Declaration> Declarations
        {
            get { return declarations; }
            private set { Set(ref declarations, value); }
        }

        /// <summary>
        /// Computed from SelectedDeclaration; no PropertyChanged is raised for either when the
        /// selection changes.
        /// </summary>
        public int? DeclarationId => SelectedDeclaration?.Id;
        public string DeclarationName => SelectedDeclaration?.Name;

        public string DirectoryPath
        {
            get { return directoryPath; }
            set { Set(ref directoryPath, value); }
        }

        public DateTime StartDate
        {
            get { return startDate; }
            set { Set(ref startDate, value); }
        }

        public DateTime EndDate
        {
            get { return endDate; }
            set { Set(ref endDate, value); }
        }

        /// <summary>
        /// Plain auto-properties: assigning them raises no PropertyChanged.
        /// </summary>
        public DateTime StartDatePeriod { get; set; }
        public DateTime EndDatePeriod { get; set; }
        public bool IncludeBufferData { get; set; }
        public bool Correction { get; set; }
        public short? Sequence { get; set; }
        public bool IsTaxYearDifferentFromFiscalYear { get; set; }
        public DateTime TaxYearStartDate { get; set; }
        public DateTime TaxYearEndDate { get; set; }
        public bool IncludeDeclarationData { get; set; }
        public bool IncludeEvidenceData { get; set; }
        public bool OmitMPP { get; set; }
        public string Telephone { get; set; }
        public string Email { get; set; }
        public string NaturalPersonFirstName { get; set; }
        public string NaturalPersonSurname { get; set; }
        public DateTime? NaturalPersonBirthDate { get; set; }

        /// <summary>
        /// Raises ReportTypeSelected with true whatever report type is chosen, unlike the
        /// SelectedReportType setter.
        /// </summary>
        public void CheckUnitTypeSelected()
        {
            ReportTypeSelected?.Invoke(this, true);
        }

        /// <summary>Applies the single period to the dates and reloads the declarations.</summary>
        public void OnPeriodDateChanged()
        {
            // Without a single period, the dates and declarations stay as they are.
            if (SelectedPeriod == null)
            {
                return;
            }

            StartDate = SelectedPeriod.Start;
            EndDate = SelectedPeriod.End;
            // Runs after both dates are set, so the repository is queried for the new range, for
            // example 1–31 March for a March period.
            LoadDeclarations();
        }

        public bool IsSequenceRequired()
        {
            // Uses StartDate, so the dates must be applied before this is asked.
            return attendant.IsSequenceRequired(SelectedReportType.Key, StartDate);
        }

        public bool HasDocumentsInPeriod(JpkExportParams exportParams)
        {
            return attendant.HasDocumentsInPeriod(exportParams);
        }

        /// <summary>An error when the folder is missing, then the export service's own messages.</summary>
        public IEnumerable<ValidationMessage> ValidateSettingsForJpkExport(JpkExportParams exportParams)
        {
            var messages = new List<ValidationMessage>();
            // The folder is checked on every call, so a folder removed after it was chosen is
            // reported too; a null or empty path gives the same message.
            if (string.IsNullOrEmpty(DirectoryPath) || !Directory.Exists(DirectoryPath))
            {
                messages.Add(new ValidationMessage(MessageType.Error, "Nie wskazano istniejącego folderu dla plików JPK."));
            }
            // Without an export service only the folder check runs; otherwise the service's
            // messages follow the folder error in the list.
            if (jpkToXmlExportService != null)
            {
                messages.AddRange(jpkToXmlExportService.ValidateSettingsForJpkExport(exportParams));
            }
            return messages;
        }

        public void Dispose()
        {
            // Drops only the ReportTypeSelected subscribers; PropertyChanged subscribers and all
            // other state remain.
            ReportTypeSelected = null;
        }

        /// <summary>A saved report type that is missing or not offered falls back to the first offered one.</summary>
        private void LoadSettings()
        {
            var settings = JPKSettings.Default;
            // For example, a saved "JPK_FA" selects JPK_FA, while a null or unknown name leaves
            // the Where empty, so DefaultIfEmpty yields ReportTypes[0]. Going through the setter,
            // this may raise ReportTypeSelected.
            SelectedReportType = ReportTypes.Where(t => t.Key.ToString() == settings.SelectedReportType).DefaultIfEmpty(ReportTypes[0]).First();
            DirectoryPath = settings.DirectoryPath;
            // Matched on the first tuple item; a null or unmatched saved value gives null.
            SelectedTaxOffice = TaxOffices.FirstOrDefault(t => t.Item1 == settings.SelectedTaxOffice);
            // The saved collection holds inventory ids as strings, so {"3"} selects the inventory
            // whose id is 3, and a null collection selects none. The list keeps the instances from
            // Inventories, so the list box can select them.
            SelectedInventories = Inventories.Where(i => settings.SelectedInventory?.Contains(i.Item1.ToString()) == true).ToList();
            SelectedAccountancyAccount = settings.SelectedAccountancyAccount;
            SelectedBankAccountNumber = settings.SelectedBankAccountNumber;
            IncludeBufferData = settings.IncludeBufferData;
            IncludeDeclarationData = settings.IncludeVAT7Data;
            StartDate = settings.StartDate;
            EndDate = settings.EndDate;
            // The saved dates stay as they are; the periods only give the fiscal year bounds.
            selectedStartPeriod = DatePeriods.FirstOrDefault(p => p.Name == settings.StartSelectedDatePeriod);
            selectedEndPeriod = DatePeriods.FirstOrDefault(p => p.Name == settings.EndSelectedDatePeriod);
            // A missing or unknown saved period name falls back to the saved date; with no periods
            // at all, StartDatePeriod equals StartDate.
            StartDatePeriod = selectedStartPeriod?.Start ?? StartDate;
            EndDatePeriod = selectedEndPeriod?.End ?? EndDate;
            // Picks the first period that contains StartDate, for example the March period for 15
            // March, or null when none does.
            selectedPeriod = DatePeriods.FirstOrDefault(p => p.Start <= StartDate && StartDate <= p.End);
            // Loads the declarations for the restored StartDate–EndDate range.
            LoadDeclarations();
        }

        /// <summary>IsValid tells whether the settings could be saved.</summary>
        private void SaveSettings()
        {
            var settings = JPKSettings.Default;
            settings.SelectedReportType = SelectedReportType.Key.ToString();
            settings.DirectoryPath = DirectoryPath;
            settings.SelectedTaxOffice = SelectedTaxOffice?.Item1;
            // A fresh collection replaces the saved one each time, so deselected inventories do
            // not remain; ids are stored as strings to match LoadSettings.
            settings.SelectedInventory = new StringCollection();
            settings.SelectedInventory.AddRange(SelectedInventories.Select(i => i.Item1.ToString()).ToArray());
            settings.SelectedAccountancyAccount = SelectedAccountancyAccount;
            settings.SelectedBankAccountNumber = SelectedBankAccountNumber;
            settings.IncludeBufferData = IncludeBufferData;
            settings.IncludeVAT7Data = IncludeDeclarationData;
            settings.StartDate = StartDate;
            settings.EndDate = EndDate;
            settings.StartSelectedDatePeriod = SelectedStartPeriod?.Name;
            settings.EndSelectedDatePeriod = SelectedEndPeriod?.Name;
            // Only a ConfigurationException is turned into IsValid = false; any other exception
            // from Save propagates to whoever ran the command.
            try
            {
                settings.Save();
                IsValid = true;
            }
            catch (ConfigurationException)
            {
                IsValid = false;
            }
        }

        private void BrowseDirectory()
        {
            // The dialog opens at the current DirectoryPath; cancelling leaves the path unchanged,
            // and using disposes the dialog either way.
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog { SelectedPath = DirectoryPath })
            {
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    DirectoryPath = dialog.SelectedPath;
                }
            }
        }

        private void LoadDeclarations()
        {
            // A null repository gives an empty list. A new list is always assigned, and Set
            // compares lists by reference, so PropertyChanged is raised on every reload even when
            // the declarations are the same.
            Declarations = declarationRepository?.GetDeclarations(StartDate, EndDate).ToList() ?? new List<Declaration>();
        }

        private bool SetSelection<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // Short-circuits: while DisableDataPropertiesChange is true the field is left alone
            // and false is returned, so callers skip their follow-up steps.
            return !DisableDataPropertiesChange && Set(ref field, value, propertyName);
        }

        private bool Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // Uses the type's default equality, which is structural for KeyValuePair, Tuple and
            // string. It is by reference for List and for Declaration, which overrides no Equals,
            // so a new list with the same items still counts as a change.
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            field = value;
            // propertyName comes from CallerMemberName: it is the name of the property whose
            // setter made the call.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            return true;
        }
    }
}
