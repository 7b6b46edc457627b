/*
 * Plain property bags for one export, with no checks of their own. The base class holds what every
 * report type uses, and subclasses add fields for JPK_KR_PD (fiscal-year and tax-year bounds) and
 * for V7 (declaration, contact and natural-person data). A caller builds the subclass that matches
 * the report type and passes it as the base type to the export, validation and attendant calls.
 */
using System;

namespace Sage.PL.JPK.ApplicationLayer.Domain
{
    /// <summary>Parameters of one JPK output file.</summary>
    public class JpkExportParams
    {
        public ReportType Type { get; set; }
        public DateTime DataOd { get; set; }
        public DateTime DataDo { get; set; }
        public bool Bufor { get; set; }
        public string KodUrzedu { get; set; }
        public string Folder { get; set; }
        public int ControlType { get; set; }
        public bool Korekta { get; set; }
        public short NumerKolejny { get; set; }
        public string NazwaSystemu { get; set; }
        public int MagazynId { get; set; }
        public string Magazyn { get; set; }
        public string KontoRachunku { get; set; }
        public string NumerRachunku { get; set; }
        public string Waluta { get; set; }
        public DateType DateType { get; set; }
        public bool ShowGUI { get; set; }
    }

    public class JpkKrPdExportParams : JpkExportParams
    {
        public DateTime FiscalYearStartDate { get; set; }
        public DateTime FiscalYearEndDate { get; set; }
        public bool IsTaxYearDifferentFromFiscalYear { get; set; }
        public DateTime TaxYearStartDate { get; set; }
        public DateTime TaxYearEndDate { get; set; }
    }

    public class JpkV7ExportParams : JpkExportParams
    {
        public bool IncludeDeclarationData { get; set; }
        /// <summary>
        /// Nullable so that no chosen declaration can be carried, as the view model's DeclarationId
        /// gives null when SelectedDeclaration is null.
        /// </summary>
        public int? DeclarationId { get; set; }
        public string DeclarationName { get; set; }
        public bool IncludeEvidenceData { get; set; }
        public string Telephone { get; set; }
        public string Email { get; set; }
        public bool IsNaturalPerson { get; set; }
        public string NaturalPersonFirstName { get; set; }
        public string NaturalPersonSurname { get; set; }
        /// <summary>
        /// Nullable because a birth date need not be given.
        /// </summary>
        public DateTime? NaturalPersonBirthDate { get; set; }
        public bool CutMPPAttribute { get; set; }
    }
}
