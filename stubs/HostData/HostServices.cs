// Stand-ins for the host program's services that only the start hands in: the XLSX preview, the control
// file logger, messages, the card-index forms navigator and the application info.
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml;
using System.Xml.Linq;
using ClosedXML.Excel;
using Microsoft.VisualBasic;
using Sage.PL.App.Interfaces;
using Sage.PL.Common.Interfaces;
using Sage.PL.Common.Interfaces.CardIndex;
using Sage.PL.JPK.ApplicationLayer.Domain;
using Sage.PL.JPK.ApplicationLayer.Interface;

namespace HostData
{
    /// <summary>One sheet: for each kind of element a row of attribute names, then a row per element.</summary>
    public class JpkReportToExcelExportService : IJpkReportToExcelExportService
    {
        public ExcelExportResult ExportJpkReportToExcel(JpkExportParams exportParams, XmlReader xml, Stream output, Action<int, string, MessageType> progressReported)
        {
            try
            {
                var report = XDocument.Load(xml);
                using (var workbook = new XLWorkbook())
                {
                    var sheet = workbook.Worksheets.Add(exportParams.Type.ToString());
                    int row = 1;
                    foreach (var group in report.Root.Elements().GroupBy(e => e.Name.LocalName))
                    {
                        sheet.Cell(row, 1).Value = group.Key;
                        var names = group.SelectMany(e => e.Attributes()).Select(a => a.Name).Distinct().ToList();
                        for (int column = 0; column < names.Count; column++)
                        {
                            sheet.Cell(row, column + 2).Value = names[column].LocalName;
                        }
                        foreach (var element in group)
                        {
                            row++;
                            for (int column = 0; column < names.Count; column++)
                            {
                                sheet.Cell(row, column + 2).Value = (string)element.Attribute(names[column]);
                            }
                        }
                        row += 2;
                    }
                    workbook.SaveAs(output);
                }
                progressReported(100, "Zapisano podgląd XLSX.", MessageType.Information);
                return new ExcelExportResult(ExcelExportResult.Status.ExportSucceeded, null, null);
            }
            catch (Exception exception)
            {
                progressReported(100, "Nie udało się zapisać podglądu XLSX.", MessageType.Error);
                return new ExcelExportResult(ExcelExportResult.Status.ExportException, exception.Message, exception);
            }
        }
    }

    /// <summary>Appends to the control file, each line prefixed by its message's type.</summary>
    public class WorkResultsLogger : IWorkResultsLogger
    {
        private string logFilePath;

        public void SetLogFilePath(string path)
        {
            logFilePath = path;
        }

        public void Log(MessageType messageType, string message)
        {
            string prefix = messageType == MessageType.Error ? "Błąd: "
                : messageType == MessageType.Warning ? "Ostrzeżenie: "
                : messageType == MessageType.Information ? "Informacja: " : "";
            File.AppendAllLines(logFilePath, message.Split(new[] { Environment.NewLine }, StringSplitOptions.None).Select(line => prefix + line));
        }
    }

    public class ShowMessage : IShowMessage
    {
        public void ShowError(string message)
        {
            MessageBox.Show(message, "Błąd", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    /// <summary>
    /// Opening "JPK_KR_PD_Settings" asks for the unit type, which the export service then holds; other forms
    /// only say which form and parameters were asked for.
    /// </summary>
    public class CardIndexFormsNavigator : ICardIndexFormsNavigator
    {
        private readonly JpkToXmlExportService jpkToXmlExportService;

        public CardIndexFormsNavigator(JpkToXmlExportService jpkToXmlExportService)
        {
            this.jpkToXmlExportService = jpkToXmlExportService;
        }

        public void OpenForm(OpenEditFormArgs args)
        {
            if (args.FormKey == "JPK_KR_PD_Settings")
            {
                string unitType = Interaction.InputBox("Typ jednostki:", "Ustawienia JPK_KR_PD", jpkToXmlExportService.UnitType);
                if (unitType != "")
                {
                    jpkToXmlExportService.UnitType = unitType;
                }
                return;
            }

            MessageBox.Show(string.Format("Formularz {0} ({1}): {2}", args.FormKey, args.State,
                string.Join(", ", args.Parameters.Select(p => p.Key + " = " + p.Value))), "Formularz");
        }
    }

    public class ApplicationInfo : IApplicationInfo
    {
        public string ProductNameWithLine => "Przykładowy program księgowy";
    }
}
