/*
 * Opens the JPK parameters view and, when it closes, turns the user's choices into export
 * parameter lists that go to an export service. ShowParamsWindow builds the view model and control
 * inside the supplier it hands to ShellNavigatorProxy. The control field serves as the open-window
 * flag until ParamsWindow_Closed clears it. On close, a valid model leads to ExportJpkReportToXml,
 * which asks GetExportParamsList for entries built from the model. It sends them to the export UI
 * service for JPK_KR_PD and to ExportJpkToXmlService for every other type. Export errors are
 * caught and shown in a message box instead of being thrown.
 */
using System;
using System.Windows;
using Sage.PL.App.Interfaces;
using Sage.PL.Common.Interfaces.CardIndex;
using Sage.PL.Common.Interfaces.DynamicDialogs;
using Sage.PL.Common.Styles.Generic.Behaviors;
using Sage.PL.JPK.ApplicationLayer.Domain;
using Sage.PL.JPK.ApplicationLayer.Domain.DeclarationData;
using Sage.PL.JPK.ApplicationLayer.Extensions;
using Sage.PL.JPK.ApplicationLayer.Interface;
using Sage.PL.JPK.ApplicationLayer.Services;
using Sage.PL.JPK.ViewLayer.Controls;
using Sage.PL.JPK.ViewLayer.ViewModels;
using Sage.PL.Navigation.Interfaces;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpf.Core;

namespace Sage.PL.JPK.ViewLayer.Services
{
    public class JpkParametersUIService : IJpkParametersUIService
    {
        private readonly ExportJpkToXmlService exportService;
        private IJpkParametersAttendant attendant;
        private IJpkSubjectRepository jpkSubjectRepository;
        private IDeclarationRepository declarationRepository;
        private ShellNavigatorProxy shellNavigator;

        /// <summary>
        /// viewArgs and model keep their last values until the next ShowParamsWindow replaces them,
        /// while control is set back to null when the window closes.
        /// </summary>
        private JpkParamsViewArgs viewArgs;
        private JpkParamsViewModel model;
        private JpkParamsControl control;
        /// <summary>
        /// This field and the five readonly fields below it are set only by the eleven-argument
        /// constructor; the other constructors leave them null, and they are passed to the view
        /// model and control as they are.
        /// </summary>
        private IJpkExportUIService _jpkToXmlExportUIService;
        private readonly IApplicationInfo _applicationInfo;
        private readonly IDynamicDialogProvider _dynamicDialogProvider;
        private readonly IJpkToXmlExportService _jpkToXmlExportService;
        private readonly IJpkFinancialYearProvider _jpkFinancialYearProvider;
        private readonly ICardIndexFormsNavigator _cardIndexFormsNavigator;

        /// <summary>
        /// Becomes true once the navigator runs the view supplier and false again when the Closed
        /// handler finishes, which is what stops ShowParamsWindow from opening a second window.
        /// </summary>
        public bool IsParamsWindowVisible => control != null;


        /// <summary>
        /// With a null navigator, ShellNavigatorProxy hosts the view in its own window; this
        /// constructor also leaves declarationRepository null.
        /// </summary>
        public JpkParametersUIService(ExportJpkToXmlService exportService, IJpkParametersAttendant attendant, IJpkSubjectRepository jpkSubjectRepository)
        {
            this.exportService = exportService;
            this.attendant = attendant;
            this.jpkSubjectRepository = jpkSubjectRepository;
            this.shellNavigator = new ShellNavigatorProxy(shellNavigator: null);
        }

        public JpkParametersUIService(ExportJpkToXmlService exportService, IJpkParametersAttendant attendant, IJpkSubjectRepository jpkSubjectRepository,IDeclarationRepository declarationRepository)
        {
            this.exportService = exportService;
            this.attendant = attendant;
            this.jpkSubjectRepository = jpkSubjectRepository;
            this.declarationRepository = declarationRepository;
            this.shellNavigator = new ShellNavigatorProxy(shellNavigator: null);
        }

        /// <summary>
        /// Passing a shell navigator lets the shell host the view instead of the proxy's standalone
        /// window.
        /// </summary>
        public JpkParametersUIService(ExportJpkToXmlService exportService, IJpkParametersAttendant attendant, IJpkSubjectRepository jpkSubjectRepository, IShellNavigator shellNavigator, IDeclarationRepository declarationRepository)
        {
            this.exportService = exportService;
            this.attendant = attendant;
            this.jpkSubjectRepository = jpkSubjectRepository;
            this.declarationRepository = declarationRepository;
            this.shellNavigator = new ShellNavigatorProxy(shellNavigator);
        }
        /// <summary>
        /// This is the only constructor that sets every dependency, including the export UI service
        /// used for JPK_KR_PD and the providers passed to the view model and control.
        /// </summary>
        public JpkParametersUIService(ExportJpkToXmlService exportService, IJpkParametersAttendant attendant, IJpkSubjectRepository jpkSubjectRepository, IShellNavigator shellNavigator, IDeclarationRepository declarationRepository, IJpkExportUIService jpkToXmlExportUIService, IApplicationInfo applicationInfo, IDynamicDialogProvider dynamicDialogProvider, IJpkToXmlExportService jpkToXmlExportService, IJpkFinancialYearProvider jpkFinancialYearProvider, ICardIndexFormsNavigator cardIndexFormsNavigator)
        {
            this.exportService = exportService;
            this.attendant = attendant;
            this.jpkSubjectRepository = jpkSubjectRepository;
            this.declarationRepository = declarationRepository;
            this.shellNavigator = new ShellNavigatorProxy(shellNavigator);
            this._jpkToXmlExportUIService = jpkToXmlExportUIService;
            this._applicationInfo = applicationInfo;
            this._dynamicDialogProvider = dynamicDialogProvider;
            this._jpkToXmlExportService = jpkToXmlExportService;
            this._jpkFinancialYearProvider = jpkFinancialYearProvider;
            this._cardIndexFormsNavigator = cardIndexFormsNavigator;
        }

        public void ShowParamsWindow(JpkParamsViewArgs args)
        {
            // A call made while the window is already open does nothing; ActivateParamsWindow is
            // the member that brings an open window forward.
            if (IsParamsWindowVisible)
            {
                return;
            }

            // Kept in a field because GetExportParamsList reads viewArgs.systemName after the
            // window has closed.
            this.viewArgs = args;

            // The model and control are created inside the supplier, so control, and with it
            // IsParamsWindowVisible, is set only when the navigator invokes it; the proxy's own
            // fallback invokes it at once.
            shellNavigator.ShowView(() =>
            {
                model = new JpkParamsViewModel(viewArgs, attendant, jpkSubjectRepository,declarationRepository, _jpkToXmlExportService, _jpkFinancialYearProvider);
                control = new JpkParamsControl(model, _applicationInfo, _dynamicDialogProvider, _cardIndexFormsNavigator, _jpkToXmlExportUIService);
                // This subscription is what starts the export on close; ParamsWindow_Closed
                // removes it again.
                control.Closed += ParamsWindow_Closed;
                // The 480 by 680 size and the title are read back by the proxy's fallback to size
                // and name its window.
                control.SetOpenViewParameters(new OpenViewParams
                {
                    Size = new Size(480, 680),
                    Title = "Jednolity Plik Kontrolny"
                });

                return control;
            });
        }

        public void HideParamsWindow()
        {
            if (control != null)
            {
                control.Close();
            }
        }

        private void ParamsWindow_Closed(object sender, EventArgs e)
        {
            try
            {
                // Closing with an invalid model exports nothing, so the close then works as a
                // cancel.
                if (model.IsValid)
                {
                    ExportJpkReportToXml();
                }
            }
            catch (Exception ex)
            {
                // Any exception from building or exporting the parameters ends here and is shown
                // to the user, so it does not propagate out of the Closed event.
                DXMessageBox.Show(ex.Message, "Jednolity Plik Kontrolny", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                // Runs even after an error, so the handler is detached and IsParamsWindowVisible
                // turns false, letting the next ShowParamsWindow create a fresh control.
                control.Closed -= ParamsWindow_Closed;
                control = null;
            }
        }

        public bool ActivateParamsWindow()
        {
            if (control == null)
            {
                return false;
            }

            // Returns false when no window is open, and otherwise whatever ActivateView reports.
            return control.ActivateView();
        }

        private void ExportJpkReportToXml()
        {
            // Repeats the check made in ParamsWindow_Closed; an invalid model returns with no
            // export.
            if (!model.IsValid)
            {
                return;
            }

            var paramsList = GetExportParamsList();
            // Every entry is marked to show the export GUI before it is handed on.
            paramsList.ForEach(p => p.ShowGUI = true);
            // For this type GetExportParamsList adds exactly one JpkKrPdExportParams, so First
            // holds. It goes to the service that only the full constructor sets.
            if (model.SelectedReportType.Key == ReportType.JPK_KR_PD)
            {
                this._jpkToXmlExportUIService.ExportToXML(paramsList.First());
                return;
            }
            bool isCanceled;
            // All other types go to ExportJpkToXmlService as a list, which may hold several
            // entries (one per warehouse or per currency) or none.
            this.exportService.ExportJpkReportsToXml(paramsList, out isCanceled);
        }

        private List<JpkExportParams> GetExportParamsList()
        {
            // The list can come back empty: for a type the switch does not handle, or when the
            // selection or currency list a case loops over is empty.
            var result = new List<JpkExportParams>();
            // These base parameters are shared by the cases below, and some cases copy only part
            // of them into new objects. KodUrzedu takes Item1 of the selected tax office tuple, or
            // null when none is chosen, and a null Sequence becomes NumerKolejny 0.
            JpkExportParams reportParams = new JpkExportParams()
            {
                Type = model.SelectedReportType.Key,
                Bufor = model.IncludeBufferData,
                DataOd = model.StartDate,
                DataDo = model.EndDate,
                KodUrzedu = model.SelectedTaxOffice != null ? model.SelectedTaxOffice.Item1 : null,
                Folder = model.DirectoryPath,
                ControlType = model.SelectedControlType.Key,
                Korekta = model.Correction,
                NumerKolejny = model.Sequence != null ? model.Sequence.Value : (short)0,
                NazwaSystemu = viewArgs.systemName
            };

            switch (reportParams.Type)
            {
                case ReportType.JPK_MAG:

                    // Adds one export per selected warehouse. For example, two selected warehouses
                    // give two entries, each with its own MagazynId and Magazyn. Each entry copies
                    // only the type, dates, office code, folder and control type from the base.
                    foreach (Tuple<int, string> entry in model.SelectedInventories)
                    {
                        result.Add(new JpkExportParams()
                        {
                            Type = reportParams.Type,
                            DataOd = reportParams.DataOd,
                            DataDo = reportParams.DataDo,
                            KodUrzedu = reportParams.KodUrzedu,
                            Folder = reportParams.Folder,
                            ControlType = reportParams.ControlType,
                            MagazynId = entry.Item1,
                            Magazyn = entry.Item2
                        });
                    }

                    break;
                case ReportType.JPK_WB:
                    // The account and bank number are set on reportParams first, so the object
                    // passed to GetCurrencies already carries them.
                    reportParams.KontoRachunku = model.SelectedAccountancyAccount;
                    reportParams.NumerRachunku = model.SelectedBankAccountNumber;
                    // Adds one entry per returned currency; each entry has the same account and
                    // bank number and its own Waluta.
                    foreach (string waluta in attendant.GetCurrencies(reportParams))
                    {
                        result.Add(new JpkExportParams()
                        {
                            Type = reportParams.Type,
                            DataOd = reportParams.DataOd,
                            DataDo = reportParams.DataDo,
                            KodUrzedu = reportParams.KodUrzedu,
                            Folder = reportParams.Folder,
                            Bufor = reportParams.Bufor,
                            KontoRachunku = reportParams.KontoRachunku,
                            NumerRachunku = reportParams.NumerRachunku,
                            ControlType = reportParams.ControlType,
                            Waluta = waluta
                        });
                    }
                    break;
                case ReportType.JPK_VAT:
                case ReportType.JPK_V7K:
                case ReportType.JPK_FA:
                    {
                        // DateType is set before the call below, so the object passed to
                        // GetCurrencies already carries it.
                        reportParams.DateType = model.SelectedDateType.Key;
                        var currencies = attendant.GetCurrencies(reportParams);
                        // For JPK_VAT and JPK_V7K the currency list matters only in whether it is
                        // empty, because the single added entry gets an empty Waluta.
                        var isJPKVatRequest = reportParams.Type == ReportType.JPK_VAT || reportParams.Type == ReportType.JPK_V7K;
                        MessageBoxResult userAnswer = MessageBoxResult.No;
                        bool missingData = false;
                        // For JPK_VAT and JPK_V7K the loop adds at most one entry, with an empty
                        // Waluta; JPK_FA gets one entry per currency. An empty currency list adds none.
                        for (int i = 0; i < currencies.Count() || missingData; i++)
                        {
                            if (missingData)
                            {
                                userAnswer = MessageBox.Show("W wybranym okresie nie zarejestrowano danych.\nCzy utworzyć raport JPK bez danych ?",
                                                           "Sage Symfonia Handel",
                                                           MessageBoxButton.YesNo
                                                        );
                            }

                            var currency = missingData ? string.Empty : currencies.ElementAt(i);
                            result.Add(new JpkExportParams()
                            {
                                Type = reportParams.Type,
                                DataOd = reportParams.DataOd,
                                DataDo = reportParams.DataDo,
                                KodUrzedu = reportParams.KodUrzedu,
                                Folder = reportParams.Folder,
                                Bufor = reportParams.Bufor,
                                ControlType = reportParams.ControlType,
                                Waluta = isJPKVatRequest ? "" : currency,
                                DateType = reportParams.DateType,
                                Magazyn = missingData ? (userAnswer == MessageBoxResult.Yes ? "NoDataYES" : "NoDataNO") : string.Empty
                            });
                            if (isJPKVatRequest)
                                break;
                        }
                        break;
                    }
                case ReportType.JPK_KPiR:
                case ReportType.JPK_KR:
                case ReportType.JPK_RMK:
                case ReportType.JPK_RZiS:
                    // These types need no splitting, so the base object itself is the single
                    // entry, including Korekta, NumerKolejny and NazwaSystemu.
                    result.Add(reportParams);
                    break;
                case ReportType.JPK_V7M:
                case ReportType.JPK_V7D:

                    // JPK_V7M and JPK_V7D use JpkV7ExportParams, which adds declaration, contact
                    // and natural-person fields from the model. DataDo is computed from DataOd
                    // through GetLastDayOfMonth rather than taken from model.EndDate.
                    // CutMPPAttribute comes from OmitMPP.
                    result.Add(new JpkV7ExportParams()
                    {
                        Type = reportParams.Type,
                        DataOd = reportParams.DataOd,
                        DataDo = reportParams.DataOd.GetLastDayOfMonth(),
                        KodUrzedu = reportParams.KodUrzedu,
                        Bufor = reportParams.Bufor,
                        Folder = reportParams.Folder,
                        ControlType = reportParams.ControlType,
                        Korekta = reportParams.Korekta,
                        NumerKolejny = reportParams.NumerKolejny,
                        NazwaSystemu = reportParams.NazwaSystemu,
                        IncludeDeclarationData = model.IncludeDeclarationData,
                        DeclarationId = model.DeclarationId,
                        DeclarationName = model.DeclarationName,
                        IncludeEvidenceData = model.IncludeEvidenceData,
                        Telephone = model.Telephone,
                        Email = model.Email,
                        IsNaturalPerson = model.IsNaturalPerson,
                        NaturalPersonFirstName = model.NaturalPersonFirstName,
                        NaturalPersonSurname = model.NaturalPersonSurname,
                        NaturalPersonBirthDate = model.NaturalPersonBirthDate,
                        CutMPPAttribute = model.OmitMPP
                    });
                    break;
                case ReportType.JPK_KR_PD:
                    // JPK_KR_PD uses JpkKrPdExportParams, adding the fiscal year from
                    // StartDatePeriod and EndDatePeriod plus the tax year dates;
                    // ExportJpkReportToXml sends this single entry to the export UI service.
                    result.Add(new JpkKrPdExportParams()
                    {
                        Type = reportParams.Type,
                        DataOd = reportParams.DataOd,
                        DataDo = reportParams.DataDo,
                        KodUrzedu = reportParams.KodUrzedu,
                        Bufor = reportParams.Bufor,
                        Folder = reportParams.Folder,
                        ControlType = reportParams.ControlType,
                        Korekta = reportParams.Korekta,
                        NumerKolejny = reportParams.NumerKolejny,
                        NazwaSystemu = reportParams.NazwaSystemu,
                        IsTaxYearDifferentFromFiscalYear = model.IsTaxYearDifferentFromFiscalYear,
                        FiscalYearStartDate = model.StartDatePeriod,
                        FiscalYearEndDate = model.EndDatePeriod,
                        TaxYearStartDate = model.TaxYearStartDate,
                        TaxYearEndDate = model.TaxYearEndDate
                    });
                    break;
                // Any other type leaves the list empty.
                default:
                    break;
            }
            return result;
        }

    }
}
