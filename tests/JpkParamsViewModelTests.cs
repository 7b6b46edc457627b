/*
 * Tests for the JPK parameters view model, each starting from a new instance built by
 * CreateViewModel. The round-trip test saves settings from one instance and loads them into a
 * second, so the saved values must outlive the instance that wrote them. The other tests cover
 * export validation ordering, how chosen periods map onto the date fields, which flag the
 * ReportTypeSelected event carries, and selections being ignored while DisableDataPropertiesChange
 * is set.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using HostData;
using Sage.PL.Common.Interfaces;
using Sage.PL.JPK.ApplicationLayer.Domain;
using Sage.PL.JPK.ViewLayer.ViewModels;
using Xunit;

namespace Tests
{
    public class JpkParamsViewModelTests
    {
        /// <summary>
        /// Every call builds fresh collaborators, so one instance can reach another's settings only
        /// through what SaveSettingsCommand writes.
        /// </summary>
        private static JpkParamsViewModel CreateViewModel()
        {
            return new JpkParamsViewModel(new JpkParamsViewArgs(), new JpkParametersAttendant(), new JpkSubjectRepository(),
                new DeclarationRepository(), new JpkToXmlExportService(), new JpkFinancialYearProvider());
        }

        [Fact]
        public void SavedSettingsComeBackInTheNextInstance()
        {
            var saved = CreateViewModel();
            // The report type is picked by key rather than by index, so the test does not depend
            // on the order of ReportTypes.
            saved.SelectedReportType = saved.ReportTypes.Single(t => t.Key == ReportType.JPK_MAG);
            saved.DirectoryPath = Path.GetTempPath();
            saved.SelectedTaxOffice = saved.TaxOffices[1];
            // Skip(1) leaves out the first inventory, so the round trip must keep a partial
            // selection exactly.
            saved.SelectedInventories = saved.Inventories.Skip(1).ToList();
            saved.SelectedAccountancyAccount = saved.AccountancyAccounts[1];
            saved.SelectedBankAccountNumber = saved.BankAccountNumbers[1];
            saved.IncludeBufferData = true;
            saved.IncludeDeclarationData = true;
            saved.SelectedStartPeriod = saved.DatePeriods[13];
            saved.SelectedEndPeriod = saved.DatePeriods[14];
            // IsValid is asserted after saving, so every value chosen above must also pass
            // validation.
            saved.SaveSettingsCommand.Execute(null);
            Assert.True(saved.IsValid);

            // The second instance starts from defaults, and only LoadSettingsCommand can restore
            // the saved values.
            var loaded = CreateViewModel();
            loaded.LoadSettingsCommand.Execute(null);

            Assert.Equal(ReportType.JPK_MAG, loaded.SelectedReportType.Key);
            Assert.Equal(saved.DirectoryPath, loaded.DirectoryPath);
            Assert.Equal(saved.SelectedTaxOffice, loaded.SelectedTaxOffice);
            Assert.Equal(saved.SelectedInventories, loaded.SelectedInventories);
            Assert.Equal(saved.SelectedAccountancyAccount, loaded.SelectedAccountancyAccount);
            Assert.Equal(saved.SelectedBankAccountNumber, loaded.SelectedBankAccountNumber);
            Assert.True(loaded.IncludeBufferData);
            Assert.True(loaded.IncludeDeclarationData);
            Assert.Equal(new[] { saved.StartDate, saved.EndDate }, new[] { loaded.StartDate, loaded.EndDate });
            // Assert.Same requires the loaded selections to be the very objects held in the loaded
            // DatePeriods list, not equal copies rebuilt from storage.
            Assert.Same(loaded.DatePeriods[13], loaded.SelectedStartPeriod);
            Assert.Same(loaded.DatePeriods[14], loaded.SelectedEndPeriod);
            Assert.Equal(new[] { saved.StartDatePeriod, saved.EndDatePeriod }, new[] { loaded.StartDatePeriod, loaded.EndDatePeriod });
        }

        [Fact]
        public void ValidationReportsAMissingFolderThenTheExportServiceMessages()
        {
            var viewModel = CreateViewModel();
            // The params carry only a JPK_KR_PD type, and the export service reports a unit-type
            // error for them in both halves of this test.
            var exportParams = new JpkExportParams { Type = ReportType.JPK_KR_PD };

            // A folder that does not exist adds its own error first, which pushes the export
            // service's message to index 1.
            viewModel.DirectoryPath = Path.Combine(Path.GetTempPath(), "no such folder");
            var messages = viewModel.ValidateSettingsForJpkExport(exportParams).ToList();
            Assert.Equal(2, messages.Count);
            Assert.All(messages, m => Assert.Equal(MessageType.Error, m.Type));
            Assert.Contains("wskazania typu jednostki", messages[1].Message);

            viewModel.DirectoryPath = Path.GetTempPath();
            // Once the folder exists, only the export service's message is left.
            Assert.Single(viewModel.ValidateSettingsForJpkExport(exportParams));
        }

        [Fact]
        public void ChoosingPeriodsSetsTheDates()
        {
            var viewModel = CreateViewModel();
            var january = viewModel.DatePeriods.Single(p => p.Name == "01.2026");
            var march = viewModel.DatePeriods.Single(p => p.Name == "03.2026");

            // Choosing a start and an end period fills both date pairs with the first period's
            // start and the second period's end.
            viewModel.SelectedStartPeriod = january;
            viewModel.SelectedEndPeriod = march;
            Assert.Equal(new[] { january.Start, march.End }, new[] { viewModel.StartDate, viewModel.EndDate });
            Assert.Equal(new[] { january.Start, march.End }, new[] { viewModel.StartDatePeriod, viewModel.EndDatePeriod });

            // After SelectedPeriod is set and OnPeriodDateChanged is called, the dates span only
            // January, and Declarations holds one entry named for that month.
            viewModel.SelectedPeriod = january;
            viewModel.OnPeriodDateChanged();
            Assert.Equal(new[] { january.Start, january.End }, new[] { viewModel.StartDate, viewModel.EndDate });
            Assert.Equal("Deklaracja VAT za 01.2026", viewModel.Declarations.Single().Name);
        }

        [Fact]
        public void ReportTypeSelectedIsTrueOnlyForJpkKrPd()
        {
            var viewModel = CreateViewModel();
            var flags = new List<bool>();
            // The flags are recorded in the order the event is raised.
            viewModel.ReportTypeSelected += (sender, flag) => flags.Add(flag);

            viewModel.SelectedReportType = viewModel.ReportTypes.Single(t => t.Key == ReportType.JPK_KR_PD);
            viewModel.SelectedReportType = viewModel.ReportTypes.Single(t => t.Key == ReportType.JPK_WB);
            viewModel.CheckUnitTypeSelected();

            // The flags are true for JPK_KR_PD and false for JPK_WB, and CheckUnitTypeSelected
            // still raises true even though JPK_WB was the last type selected.
            Assert.Equal(new[] { true, false, true }, flags);
        }

        [Fact]
        public void SelectionsAreIgnoredWhileDataPropertiesChangeIsDisabled()
        {
            var viewModel = CreateViewModel();
            var startDate = viewModel.StartDate;

            // While this flag is set, the setters ignore new values, so neither selection is
            // stored and the start date keeps its earlier value.
            viewModel.DisableDataPropertiesChange = true;
            viewModel.SelectedTaxOffice = viewModel.TaxOffices[0];
            viewModel.SelectedStartPeriod = viewModel.DatePeriods[0];

            // A new instance therefore starts with no tax office and no start period selected.
            Assert.Null(viewModel.SelectedTaxOffice);
            Assert.Null(viewModel.SelectedStartPeriod);
            Assert.Equal(startDate, viewModel.StartDate);
        }
    }
}
