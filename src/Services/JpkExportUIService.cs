/*
 * Runs a JPK report export as a background job behind a modal progress dialog. It picks three
 * unused file names in the chosen folder, writes the report XML, records it in RDF, validates the
 * XML against its XSD schema and builds an XLSX preview from that XML. Each stage reports through
 * one shared callback, which maps the stage's own 0–100 progress into a slice of a single overall
 * bar and appends messages to a summary list, both marshalled onto the UI thread. A work-results
 * logger writes each stage's outcome into the control text file. When the task ends, a
 * continuation shows a summary dialog whose buttons open the folder, the control file's lines or
 * the saved record's details form.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Xml;
using Sage.PL.Common.Controls.DynamicDialogs.Common;
using Sage.PL.Common.Controls.DynamicDialogs.Definitions.Progress;
using Sage.PL.Common.Controls.DynamicDialogs.Definitions.Summary;
using Sage.PL.Common.Controls.DynamicDialogs.Extensions;
using Sage.PL.Common.Controls.DynamicDialogs.ViewModels;
using Sage.PL.Common.Interfaces;
using Sage.PL.Common.Interfaces.CardIndex;
using Sage.PL.Common.Interfaces.DynamicDialogs;
using Sage.PL.Common.Interfaces.DynamicDialogs.Definitions;
using Sage.PL.Common.Styles.Generic.Behaviors;
using Sage.PL.JPK.ApplicationLayer.Domain;
using Sage.PL.JPK.ApplicationLayer.Helpers;
using Sage.PL.JPK.ApplicationLayer.Interface;

namespace Sage.PL.JPK.ViewLayer.Services
{
    /// <summary>
    /// Implements IJpkExportUIService by tying the XML and Excel export services to dialogs built
    /// through IDynamicDialogProvider, the card-index form navigator and the results logger.
    /// </summary>
    public class JpkExportUIService : IJpkExportUIService
    {
        private readonly IJpkToXmlExportService _jpkToXmlExportService;
        private readonly IJpkReportToExcelExportService _jpkReportToExcelExportService;
        /// <summary>
        /// Every use of the provider inside ExportToXML is null-conditional, and both
        /// ShowSummaryDialog and ShowValidationDialog return early when it is null.
        /// </summary>
        private readonly IDynamicDialogProvider _dynamicDialogProvider;
        private readonly ICardIndexFormsNavigator _cardIndexFormsNavigator;
        private readonly IWorkResultsLogger _workResultsLogger;
        private readonly IShowMessage _showMessage;

        /// <summary>
        /// Set to true when ExportToXML starts, and set back to false at the end of the
        /// continuation on both its faulted and successful paths, so it stays true for the whole
        /// background run.
        /// </summary>
        public bool IsJpkReportExportPending { get; set; }

        public JpkExportUIService(
            IJpkToXmlExportService jpkToXmlExportService,
            IJpkReportToExcelExportService jpkReportToExcelExportService,
            IDynamicDialogProvider dynamicDialogProvider,
            IShowMessage showMessage,
            ICardIndexFormsNavigator cardIndexFormsNavigator,
            IWorkResultsLogger workResultsLogger)
        {
            _jpkToXmlExportService = jpkToXmlExportService;
            _jpkReportToExcelExportService = jpkReportToExcelExportService;
            _dynamicDialogProvider = dynamicDialogProvider;
            _showMessage = showMessage;
            _cardIndexFormsNavigator = cardIndexFormsNavigator;
            _workResultsLogger = workResultsLogger;

        }

        /// <summary>
        /// Returns as soon as the progress dialog is shown and the task is queued; the export
        /// itself, and the final summary dialog, happen later. The captured locals jpkRecord,
        /// isReportSavedInRDF, validationResult and excelExportResult are written by the worker
        /// task and read by the continuation.
        /// </summary>
        public void ExportToXML(JpkExportParams exportParams)
        {
            IsJpkReportExportPending = true;
            var progress = new JpkExportProgress();

            var summary = new List<SummaryInformation>();
            JpkReportRecord jpkRecord = null;
            bool isReportSavedInRDF = false;
            XmlValidationResult validationResult = null;
            ExcelExportResult excelExportResult = null;

            (string xmlFilePath, string xlsxFilePath, string controlFilePath) = GetOutputFileNames(exportParams);
            // The logger writes into the control file from here on, so that file is the one the
            // Summary button later reads.
            _workResultsLogger.SetLogFilePath(controlFilePath);
            // A single builder serves for both the progress dialog and the view model; SetProgress
            // and AddSummaryInformation update that view model while the task runs.
            var builder = _dynamicDialogProvider?.CreateBuilder();
            IDialogDefinitionViewModel<IDialogButton> dialogDefinitionViewModel = builder?.ViewModel;
            // The summary list is still empty here; later messages reach the open dialog through
            // AddSummaryInformation rather than through this snapshot.
            ShowProgressDialog(summary, progress, dialogDefinitionViewModel, builder);

            Task.Run(() => //Ta metoda wykonuje się w nowym wątku.
            {
                try
                {
                    // Offset and weight carve the overall bar into slices: XML generation covers
                    // 0–60, the RDF save 60–70, validation 70–80 and the XLSX preview 80–100.
                    int progressStepOffset = 0;
                    double progressStepWeight = 0.6;

                    _workResultsLogger.Log(MessageType.Other, string.Format("Wynik generowania pliku XML raportu {0}", exportParams.Type));

                    // This local function captures progressStepOffset and progressStepWeight by
                    // reference, so reassigning them between stages changes how every later report
                    // is mapped.
                    void progressReportedAction(int progressValue, string message, MessageType messageType)
                    {
                        // Example: during validation (offset 70, weight 0.1) a stage report of 45
                        // gives Math.Round(70 + 4.5) = 74. An XLSX report of 100 gives 80 + 20 =
                        // 100, which makes SetProgress close the progress window.
                        progressValue = (int)Math.Round(progressStepOffset + progressValue * progressStepWeight);

                        SetProgress(progressValue, dialogDefinitionViewModel);
                        AddSummaryInformation(summary, message, messageType, dialogDefinitionViewModel);
                    }

                    // OpenOrCreate is used even though GetOutputFileNames already checked that no
                    // file with this name exists. The stream is disposed before the file is read
                    // again for validation and for the XLSX preview.
                    using (FileStream xmlOutputFS = File.Open(xmlFilePath, FileMode.OpenOrCreate, FileAccess.ReadWrite))
                    {
                        jpkRecord = _jpkToXmlExportService.ExportJpkReportToXml(exportParams, xmlOutputFS, progressReportedAction);
                    }

                    // A null record is turned into an exception, so the outer catch logs it and
                    // the continuation sees a faulted task.
                    if (jpkRecord == null)
                        throw new InvalidOperationException("Rekord JPK nie może być pusty");

                    _workResultsLogger.Log(MessageType.Information, "Plik został wygenerowany poprawnie.");

                    // These paths are set only after the XML is written and before the RDF save,
                    // so the stored record points at the final file.
                    jpkRecord.FilePath = Path.GetDirectoryName(xmlFilePath);
                    jpkRecord.FullFilePath = xmlFilePath;
                    jpkRecord.FileName = Path.GetFileNameWithoutExtension(xmlFilePath);

                    progressStepOffset = 60;
                    progressStepWeight = 0.1;

                    // Unlike validation and XLSX problems, a failed RDF save aborts the whole job.
                    // It logs its own message and rethrows, and the outer catch then logs the
                    // general failure as well.
                    try
                    {
                        _jpkToXmlExportService.SaveReportInRDF(jpkRecord, progressReportedAction);
                        isReportSavedInRDF = true;
                    }
                    catch (Exception)
                    {
                        _workResultsLogger.Log(MessageType.Error, "Wystąpił błąd podczas zapisu informacji o raporcie JPK do RDF.");
                        IsJpkReportExportPending = false;
                        throw;
                    }

                    // Validation outcomes are only logged here; a failed or cancelled validation
                    // does not throw, so the XLSX preview is still built.
                    progressStepOffset = 70;
                    progressStepWeight = 0.1;

                    _workResultsLogger.Log(MessageType.Other, string.Format("{0}Wynik walidacji pliku XML raportu {1} ze schematem XSD", Environment.NewLine, exportParams.Type));
                    using (StreamReader xmlToVerifyStreamReader = new StreamReader(xmlFilePath))
                    {

                        validationResult = _jpkToXmlExportService.ValidateXml(exportParams,
                            xmlToVerifyStreamReader, progressReportedAction);

                        // A null result is replaced by a ValidationException status, so the
                        // logging below and the continuation treat it as a validation error.
                        if (validationResult == null)
                        {
                            validationResult = new XmlValidationResult(XmlValidationResult.Status.ValidationException, "Wynik walidacji XML nie może być pusty.", null);
                        }

                        if (validationResult.ValidationStatus == XmlValidationResult.Status.ValidationSucceeded)
                        {
                            _workResultsLogger.Log(MessageType.Information, "Plik raportu został zweryfikowany poprawnie.");
                        }
                        else if (validationResult.ValidationStatus == XmlValidationResult.Status.ValidationFailed)
                        {
                            _workResultsLogger.Log(MessageType.Error, string.Concat("Plik zawiera błędy walidacji: ", Environment.NewLine, validationResult.ValidationMessage?.TrimEnd()));
                        }
                        else if (validationResult.ValidationStatus == XmlValidationResult.Status.ValidationException)
                        {
                            // If an exception object is present, its whole inner chain is logged;
                            // otherwise only the result's message is logged.
                            _workResultsLogger.Log(MessageType.Error, string.Concat("Wystąpił błąd podczas walidacji: ", Environment.NewLine, validationResult.ValidationException != null
                                ? GetMessageOfExceptionAndInners(validationResult.ValidationException)
                                : validationResult.ValidationMessage));
                        }
                        else if (validationResult.ValidationStatus == XmlValidationResult.Status.ValidationCanceled)
                        {
                            _workResultsLogger.Log(MessageType.Information, "Walidacja została anulowana.");
                        }
                    }

                    // The preview stage takes the last 20 points, so a full XLSX report ends the
                    // bar at exactly 100.
                    progressStepOffset = 80;
                    progressStepWeight = 0.2;

                    _workResultsLogger.Log(MessageType.Other, string.Concat(Environment.NewLine, "Wynik generowania pliku podglądu XLSX"));

                    // The preview is built by re-reading the XML file that was just written, with
                    // whitespace nodes skipped.
                    XmlReaderSettings readerSettings = new XmlReaderSettings
                    {
                        IgnoreWhitespace = true
                    };
                    using (XmlReader xlsxSourceReader = XmlReader.Create(xmlFilePath, readerSettings))
                    {

                        // CreateNew throws if the XLSX file already exists. That IOException goes
                        // to the outer catch and fails the whole task.
                        using (Stream excelFileOutput = File.Open(xlsxFilePath, FileMode.CreateNew,
                            FileAccess.ReadWrite))
                        {
                            excelExportResult = _jpkReportToExcelExportService.ExportJpkReportToExcel(exportParams,
                                xlsxSourceReader, excelFileOutput, progressReportedAction);

                            // A null result is replaced by an ExportException status, so the
                            // continuation adds the preview warning to the final message.
                            if (excelExportResult == null)
                            {
                                excelExportResult = new ExcelExportResult(ExcelExportResult.Status.ExportException,
                                    "Wynik generowania pliku podglądu XLSX nie może być pusty.", null);
                            }

                            if (excelExportResult.ExportStatus == ExcelExportResult.Status.ExportSucceeded)
                            {
                                _workResultsLogger.Log(MessageType.Information, "Plik podglądu XLSX został wygenerowany poprawnie.");
                            }
                            else if (excelExportResult.ExportStatus == ExcelExportResult.Status.ExportException)
                            {
                                _workResultsLogger.Log(MessageType.Error, string.Concat("Wystąpił błąd podczas generowania pliku podglądu XLSX: ", Environment.NewLine, excelExportResult.ExportException != null
                                    ? GetMessageOfExceptionAndInners(excelExportResult.ExportException)
                                    : excelExportResult.ExportMessage));
                            }
                            else if (excelExportResult.ExportStatus == ExcelExportResult.Status.ExportCanceled)
                            {
                                _workResultsLogger.Log(MessageType.Information, "Generowanie pliku podglądu XLSX zostało anulowane.");
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    // Any exception from the stages above ends up here, including the one rethrown
                    // after a failed RDF save.
                    string finalMessage = (string.Format("Wystąpił błąd podczas generowania raportu {0}.", exportParams.Type)
                                           + Environment.NewLine + GetMessageOfExceptionAndInners(exception));

                    _workResultsLogger.Log(MessageType.Error, finalMessage);

                    // Driving the bar to 100 makes SetProgress close the progress window, before
                    // the summary dialog opens.
                    SetProgress(100, dialogDefinitionViewModel);

                    AddSummaryInformation(summary, string.Format("Wystąpił błąd podczas generowania raportu {0}", exportParams.Type)
                        , MessageType.Error, dialogDefinitionViewModel);

                    // The rethrow marks the task as faulted, which is what the continuation
                    // checks.
                    IsJpkReportExportPending = false;
                    throw;
                }
            }).ContinueWith(t =>
            {
                // On a fault the fixed error text is shown instead of the logged details.
                // isReportSavedInRDF may still be true if the fault came after the RDF save, in
                // which case the Details button stays enabled.
                if (t.IsFaulted)
                {
                    // ContinueWith runs on a thread-pool thread, so the WPF dialog is created
                    // through the application dispatcher.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        ShowSummaryDialog(_finalMessageError, MessageType.Error, exportParams, controlFilePath, jpkRecord, isReportSavedInRDF);
                    });
                    IsJpkReportExportPending = false;
                    return;
                }

                string finalMessage;
                MessageType finalMessageType;
                // Only a ValidationSucceeded status counts as a positive check; failed, exception
                // and cancelled statuses all produce the negative message.
                if (validationResult?.ValidationStatus == XmlValidationResult.Status.ValidationSucceeded)
                {
                    finalMessage = _finalMessageCorrect;
                    finalMessageType = MessageType.Information;
                }
                else
                {
                    finalMessage = _finalMessageValidationError;
                    finalMessageType = MessageType.Error;
                }

                // A preview that did not succeed adds a note and raises Information to Warning,
                // but never lowers Error. Example: validation passes and the XLSX export is
                // cancelled, which gives the positive text plus the note, shown as a Warning.
                if (excelExportResult == null || excelExportResult.ExportStatus != ExcelExportResult.Status.ExportSucceeded)
                {
                    finalMessage = string.Concat(finalMessage, Environment.NewLine ,Environment.NewLine, _finalMessageSummaryErrorPart);
                    if (finalMessageType != MessageType.Error)
                    {
                        finalMessageType = MessageType.Warning;
                    }
                }

                Application.Current.Dispatcher.Invoke(() =>
                {
                    ShowSummaryDialog(finalMessage, finalMessageType, exportParams, controlFilePath, jpkRecord, isReportSavedInRDF);
                });
                IsJpkReportExportPending = false;
            });
        }

        /// <summary>
        /// Called from the worker thread. It finds the dialog's progress bar by exact runtime type,
        /// so a subclass of ProgressBarDefinition would not match; if no bar is found, nothing
        /// happens.
        /// </summary>
        private void SetProgress(int progressValue, IDialogDefinitionViewModel dialogDefinitionViewModel)
        {
            var progressBarDefinition = dialogDefinitionViewModel.DynamicActionsPanel.FirstOrDefault(x => x.GetType() == typeof(ProgressBarDefinition)) as ProgressBarDefinition;
            if (progressBarDefinition != null)
            {
                progressBarDefinition.SetProgressValue(progressValue);
                // Reaching 100 is the signal to close the progress window, which is why the error
                // path forces 100 before the summary dialog appears.
                if (progressValue == 100)
                {
                    Application.Current.Dispatcher.Invoke(() => { dialogDefinitionViewModel.CloseWindow(); });
                }
            }
        }

        /// <summary>
        /// Builds the XML, XLSX and control file paths from one shared base name and repeats until
        /// none of the three exists in the target folder.
        /// </summary>
        private (string xmlFilePath, string xlsxFilePath, string controlFilePath) GetOutputFileNames(JpkExportParams parameters)
        {
            string xmlFilePathFull, xlsxFilePathFull, controlFilePathFull;
            // Each pass reads Environment.TickCount again, so a clash is retried with a new suffix
            // once the tick count has moved on.
            do
            {
                string reportType = parameters.Type.GetFilePrefix();
                string startDate = parameters.DataOd.ToString("yyyyMMdd");
                string endDate = parameters.DataDo.ToString("yyyyMMdd");
                string randomComponent = Convert.ToString(Environment.TickCount, 16); //wartość reprezentująca losową część nazwy pliku


                // The name is the report type prefix, the start and end dates as yyyyMMdd, and the
                // hex tick count, joined by underscores. A tick count of 255 gives the suffix
                // "ff"; a negative tick count gives an eight-digit two's-complement hex value.
                string filename = reportType + "_" + startDate + "_" + endDate + "_" + randomComponent;
                xmlFilePathFull = Path.Combine(parameters.Folder, filename + ".xml");
                xlsxFilePathFull = Path.Combine(parameters.Folder, filename + ".xlsx");
                controlFilePathFull = Path.Combine(parameters.Folder, filename + "_Kontrola.txt");
            }
            while (File.Exists(xmlFilePathFull) || File.Exists(xlsxFilePathFull) || File.Exists(controlFilePathFull));
            // All three paths share one base name and differ only by the ".xml", ".xlsx" and
            // "_Kontrola.txt" endings.
            return (xmlFilePathFull, xlsxFilePathFull, controlFilePathFull);
        }

        /// <summary>
        /// Used as the progress callback's message sink from the worker thread, so the list and the
        /// panel are changed only inside a dispatcher call.
        /// </summary>
        private void AddSummaryInformation(List<SummaryInformation> summary, string message, MessageType messageType, IDialogDefinitionViewModel dialogDefinitionViewModel)
        {
            // Dispatcher.Invoke blocks the worker until the UI thread has added the entry, so
            // summary entries appear in the order they were reported.
            Application.Current.Dispatcher.Invoke(() =>
            {
                var info = new SummaryInformation(messageType, message, 600);
                summary.Add(info);

                dialogDefinitionViewModel?.SummaryPanel.Add(new SummaryInformationDefinition(info));
                // The panel change is announced only when the view model is the concrete
                // DialogDefinitionViewModel type; other implementations get no PropertyChanged
                // from here.
                if (dialogDefinitionViewModel is DialogDefinitionViewModel model)
                    model.RaisePropertyChanged("SummaryPanel");
            });
        }

        /// <summary>
        /// The validationFilePath parameter receives the control file path from ExportToXML and is
        /// passed on to the Summary button.
        /// </summary>
        private void ShowSummaryDialog(string message,MessageType messageType, JpkExportParams exportParams, string validationFilePath, JpkReportRecord jpkRecord, bool isReportSavedInRDF)
        {
            if (_dynamicDialogProvider == null)
            {
                return;
            }

            var builder = _dynamicDialogProvider.CreateBuilder()
                .SetTitle(_title)
                .SetMessage(messageType, message)
                .AddButtons(SummaryButtons(exportParams, validationFilePath, jpkRecord, isReportSavedInRDF))
                .CreateDialog();
            // removeButtons is true and the buttons come from SummaryButtons, so the dialog shows
            // exactly that set.
            builder.ShowDialog(isModal: true, size: null, showWhenReady: false, showOnlyEnabledAfterStart: true, removeButtons: true);
        }

        /// <summary>
        /// Dialog title shared by the progress dialog and the final summary dialog.
        /// </summary>
        private static readonly string _title = "Generowanie JPK_KR_PD";
        private static readonly string _finalMessageCorrect = "Plik JPK_KR_PD został zapisany i zweryfikowany z pozytywnym wynikiem. Podsumowanie zostało zapisane w folderze z plikiem JPK_KR_PD.";
        private static readonly string _finalMessageValidationError = "Plik JPK_KR_PD został zapisany i zweryfikowany z negatywnym wynikiem. Podsumowanie zostało zapisane w folderze z plikiem JPK_KR_PD.";
        private static readonly string _finalMessageSummaryErrorPart = "Uwaga! Nie udało się wygenerować podglądu pliku. Przejdź do okna 'Podsumowanie', aby znaleźć informacje na temat przyczyny niepowodzenia.";
        private static readonly string _finalMessageError = "Wystąpił błąd podczas generowania raportu JPK_KR_PD. Podsumowanie zostało zapisane w folderze z plikiem JPK_KR_PD.";

        private static readonly string _summaryText = "Podsumowanie";
        private static readonly string _openFolderText = "Otwórz folder";
        private static readonly string _detailsText = "Szczegóły";
        /// <summary>
        /// Topic identifier handed to HelpProvider by the help button of the control-file dialog.
        /// </summary>
        private static readonly string _summaryDialogHelpTopic = "149919";

        /// <summary>
        /// Shows the control file as a list of summary lines, each typed by the prefix the logger
        /// gave it.
        /// </summary>
        private void ShowValidationDialog(string validationFilePath)
        {
            // If the control file has been moved or deleted since the export, an error message is
            // shown instead.
            if (!File.Exists(validationFilePath))
            {
                _showMessage.ShowError("Nie znaleziono pliku");
                return;
            }

            using (FileStream validationFilePathFS = File.OpenRead(validationFilePath))
            {
                using (StreamReader validationFilePathSR = new StreamReader(validationFilePathFS))
                {
                    // TrimEnd drops trailing blank lines before the split; blank lines in the
                    // middle remain and become entries of type Other.
                    var lines = validationFilePathSR.ReadToEnd().TrimEnd().Split(new[] { Environment.NewLine }, StringSplitOptions.None);
                    List<SummaryInformation> info = new List<SummaryInformation>();
                    foreach (var line in lines)
                    {
                        // Each line is classified by its leading label (error, warning,
                        // information), and any line without one of these labels becomes
                        // MessageType.Other.
                        if (line.StartsWith("Błąd:"))
                            info.Add(new SummaryInformation(MessageType.Error, line));
                        else if (line.StartsWith("Ostrzeżenie:"))
                            info.Add(new SummaryInformation(MessageType.Warning, line));
                        else if (line.StartsWith("Informacja:"))
                            info.Add(new SummaryInformation(MessageType.Information, line));
                        else
                            info.Add(new SummaryInformation(MessageType.Other, line));
                    }

                    // The file is read and parsed before this check, so without a provider the
                    // read happens but no dialog is shown.
                    if (_dynamicDialogProvider == null)
                    {
                        return;
                    }

                    // The help button keeps the dialog open after it is clicked, and OK is both
                    // the primary and the default button.
                    _dynamicDialogProvider.CreateBuilder()
                        .SetTitle(_summaryText)
                        .AddSummaryInformations(info.ToArray())
                        .AddButtons(DialogButton.HelpOnline.SetCloseAfterClick(false).OnClick(b => { HelpProvider.ShowHelpTopic(_summaryDialogHelpTopic); }))
                        .AddButtons(DialogButton.OK.SetPrimary(true).SetDefault(true))
                        .CreateDialog()
                        .ShowDialog(isModal: true, size: new Size(600,500), showWhenReady: true, showOnlyEnabledAfterStart: true, removeButtons: true);
                }
            }
        }

        /// <summary>
        /// Builds the buttons in order: open folder, summary, details and OK. Only OK closes the
        /// dialog; the other three keep it open.
        /// </summary>
        private DialogButton[] SummaryButtons(JpkExportParams exportParams, string validationFilePath, JpkReportRecord jpkRecord, bool isReportSavedInRDF)
        {
            List<DialogButton> buttons = new List<DialogButton>();

            //Otwórz folder
            buttons.Add(DialogButton.Cancel
                .SetText(_openFolderText)
                .OnClick(b =>
                {
                    // Explorer is started only when a folder path was given in the export
                    // parameters.
                    string folderPath = exportParams.Folder;
                    if (!string.IsNullOrEmpty(folderPath))
                    {
                        Process.Start(new ProcessStartInfo("explorer.exe", folderPath));
                    }
                })
                .SetCloseAfterClick(false));

            //Podsumowanie
            buttons.Add(DialogButton.Cancel
                .SetText(_summaryText)
                .OnClick(b =>
                {
                    ShowValidationDialog(validationFilePath);
                })
                .SetCloseAfterClick(false));

            //Szczegóły
            if (isReportSavedInRDF)
            {
                // Details is enabled only after a successful RDF save, because the form it opens
                // is looked up by the saved record's GUID.
                buttons.Add(
                    DialogButton.Cancel
                        .SetText(_detailsText)
                        .SetDisabled(false)
                        .OnClick(b =>
                        {
                            // The record GUID and the report type are passed as form parameters to
                            // the details view opened through the card-index navigator.
                            OpenEditFormArgs args = new OpenEditFormArgs("EDetailsView", FormState.Show);
                            args.SetParam("DeclarationId", jpkRecord.JpkReportRecordGuid.ToString());
                            args.SetParam("DeclarationType", exportParams.Type);
                            _cardIndexFormsNavigator.OpenForm(args);
                        })
                );
            }
            else
            {
                // Without an RDF record a disabled Details button is still added, so the button
                // layout stays the same.
                buttons.Add(DialogButton.Cancel
                    .SetText(_detailsText)
                    .SetDisabled(true));
            }
            //OK
            buttons.Add(
                DialogButton.OK
                    .SetPrimary(true)
                    .SetDefault(true)
            );

            return buttons.ToArray();
        }

        /// <summary>
        /// Opens the modal progress dialog before the worker task starts. Progress comes in through
        /// SetProgress and messages through AddSummaryInformation while it is shown.
        /// </summary>
        private void ShowProgressDialog(List<SummaryInformation> summary, JpkExportProgress progress, IDialogDefinitionViewModel dialogDefinitionViewModel, IDynamicDialogBuilder builder)
        {
            // The bar keeps accumulated messages and closes the dialog two seconds after it
            // finishes; showWhenReady false makes the dialog appear before it is ready.
            builder.SetTitle(_title)
                .AddSummaryInformations(summary.ToArray())
                .AddProgressBar(progress, conf => conf
                        .CloseDialogAfterFinished(TimeSpan.FromSeconds(2))
                        .SetProgressBarMode(ProgressBarMode.AccumulateMessages))
                .CreateDialog()
                .ShowDialog(isModal: true, showWhenReady: false, showOnlyEnabledAfterStart: false, removeButtons: false);
        }

        /// <summary>
        /// Flattens an exception chain into one text. Example: an outer "A" with an inner "B" gives
        /// "Szczegóły techniczne: A." followed by a new line and "Dodatkowe informacje: B". Only
        /// the outer message gets the trailing period.
        /// </summary>
        private static string GetMessageOfExceptionAndInners(Exception ex)
        {
            string message = "Szczegóły techniczne: " + ex.Message + ".";

            Exception currentInnerException = ex.InnerException;
            while (currentInnerException != null)
            {
                // Walks InnerException until null, adding one line per nested exception, from the
                // outermost to the innermost.
                message += Environment.NewLine + "Dodatkowe informacje: " + currentInnerException.Message;
                currentInnerException = currentInnerException.InnerException;
            }
            return message;
        }

        /// <summary>
        /// Progress source passed to the dialog's progress bar. It stores the last reported value
        /// and raises ProgressChangeRequested so that subscribers can follow it.
        /// </summary>
        private class JpkExportProgress : IProgress<int>, IProgressChangeRequested
        {
            public int Progress { get; private set; }

            /// <summary>
            /// Stores the value before raising the event, so a handler reading Progress sees the
            /// new value; with no subscriber, only the value is stored.
            /// </summary>
            public void Report(int value)
            {
                Progress = value;
                ProgressChangeRequested?.Invoke(this, new ProgressChangeRequestedEventArgs(Progress));
            }

            public event ProgressChangeRequestedEventHandler ProgressChangeRequested;
        }
    }
}
