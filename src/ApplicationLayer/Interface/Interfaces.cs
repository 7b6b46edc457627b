/*
 * Declares the contracts the view layer uses to reach the host: the two UI services, the XML and
 * Excel export services, and the sources of lists and answers for the parameters form. Each export
 * and validation call takes an Action<int, string, MessageType> to report progress as it runs.
 * IsJpkReportExportPending and IsParamsWindowVisible are what the example program polls before
 * shutting down. JpkParamsViewModel reads the attendant, subject repository and financial-year
 * provider once in its constructor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Sage.PL.Common.Interfaces;
using Sage.PL.JPK.ApplicationLayer.Domain;
using Sage.PL.JPK.ViewLayer.ViewModels;

namespace Sage.PL.JPK.ApplicationLayer.Interface
{
    public interface IJpkExportUIService
    {
        bool IsJpkReportExportPending { get; set; }
        void ExportToXML(JpkExportParams exportParams);
    }

    public interface IJpkParametersUIService
    {
        bool IsParamsWindowVisible { get; }
        void ShowParamsWindow(JpkParamsViewArgs args);
        void HideParamsWindow();
        bool ActivateParamsWindow();
    }

    public interface IJpkToXmlExportService
    {
        JpkReportRecord ExportJpkReportToXml(JpkExportParams exportParams, Stream output, Action<int, string, MessageType> progressReported);
        void SaveReportInRDF(JpkReportRecord jpkRecord, Action<int, string, MessageType> progressReported);
        XmlValidationResult ValidateXml(JpkExportParams exportParams, TextReader xml, Action<int, string, MessageType> progressReported);
        IEnumerable<ValidationMessage> ValidateSettingsForJpkExport(JpkExportParams exportParams);
    }

    public interface IJpkReportToExcelExportService
    {
        ExcelExportResult ExportJpkReportToExcel(JpkExportParams exportParams, XmlReader xml, Stream output, Action<int, string, MessageType> progressReported);
    }

    /// <summary>The lists and answers that the parameters form takes from the accounting data.</summary>
    public interface IJpkParametersAttendant
    {
        /// <summary>
        /// Unlike the other lists, the currencies depend on the export parameters passed in.
        /// </summary>
        IEnumerable<string> GetCurrencies(JpkExportParams exportParams);
        IEnumerable<Tuple<string, string>> GetTaxOffices();
        IEnumerable<Tuple<int, string>> GetInventories();
        IEnumerable<string> GetAccountancyAccounts();
        IEnumerable<string> GetBankAccountNumbers();
        bool HasDocumentsInPeriod(JpkExportParams exportParams);
        /// <summary>
        /// The view model calls this with the chosen report type and its StartDate.
        /// </summary>
        bool IsSequenceRequired(ReportType reportType, DateTime date);
    }

    public interface IJpkSubjectRepository
    {
        bool IsNaturalPerson();
    }

    public interface IJpkFinancialYearProvider
    {
        /// <summary>The months of the company's financial years.</summary>
        IEnumerable<DatePeriod> GetPeriods();
    }
}
