// Stand-in for the host program's accounting database: a few in-memory documents, dictionaries and
// declarations, and the repositories the JPK view layer is handed, computed from them.
using System;
using System.Collections.Generic;
using System.Linq;
using Sage.PL.JPK.ApplicationLayer.Domain;
using Sage.PL.JPK.ApplicationLayer.Domain.DeclarationData;
using Sage.PL.JPK.ApplicationLayer.Interface;

namespace HostData
{
    public class Document
    {
        public DateTime Date;
        public string Number;
        public decimal Amount;
        public string Currency;
        public bool InBuffer;
        public string Account;
        public int WarehouseId;
    }

    public static class SampleData
    {
        public static readonly bool IsNaturalPerson = true;
        public static readonly int[] FinancialYears = { 2025, 2026 };

        public static readonly List<Document> Documents = new List<Document>
        {
            new Document { Date = new DateTime(2026, 1, 12), Number = "FV 1/01/2026", Amount = 1230.00m, Currency = "PLN", Account = "131-1", WarehouseId = 1 },
            new Document { Date = new DateTime(2026, 1, 20), Number = "FV 2/01/2026", Amount = 500.00m, Currency = "EUR", Account = "131-2", WarehouseId = 1 },
            new Document { Date = new DateTime(2026, 1, 28), Number = "FV 3/01/2026", Amount = 80.00m, Currency = "PLN", Account = "131-1", WarehouseId = 2, InBuffer = true },
            new Document { Date = new DateTime(2026, 2, 3), Number = "WZ 1/02/2026", Amount = 310.50m, Currency = "PLN", Account = "131-1", WarehouseId = 2 },
            new Document { Date = new DateTime(2026, 3, 16), Number = "FV 1/03/2026", Amount = 2400.00m, Currency = "USD", Account = "131-2", WarehouseId = 1 }
        };

        public static readonly List<Tuple<string, string>> TaxOffices = new List<Tuple<string, string>>
        {
            Tuple.Create("0001", "Urząd Skarbowy Przykładowo-Północ"),
            Tuple.Create("0002", "Urząd Skarbowy Przykładowo-Południe")
        };

        public static readonly List<Tuple<int, string>> Warehouses = new List<Tuple<int, string>>
        {
            Tuple.Create(1, "MAG - Magazyn główny"),
            Tuple.Create(2, "HURT - Magazyn hurtowy")
        };

        public static readonly Dictionary<string, string> BankAccounts = new Dictionary<string, string>
        {
            { "131-1", "PL00 1111 2222 3333 4444 5555 6666" },
            { "131-2", "PL00 9999 8888 7777 6666 5555 4444" }
        };

        public static readonly List<Declaration> Declarations = new List<Declaration>
        {
            new Declaration { Id = 1, Name = "Deklaracja VAT za 01.2026", Date = new DateTime(2026, 1, 31) },
            new Declaration { Id = 2, Name = "Deklaracja VAT za 02.2026", Date = new DateTime(2026, 2, 28) }
        };

        /// <summary>Reports already sent: a further one of the same type and month needs a sequence number.</summary>
        public static readonly List<Tuple<ReportType, DateTime>> SentReports = new List<Tuple<ReportType, DateTime>>
        {
            Tuple.Create(ReportType.JPK_V7M, new DateTime(2026, 1, 1)),
            Tuple.Create(ReportType.JPK_KPiR, new DateTime(2026, 1, 1))
        };

        /// <summary>The documents a report with these parameters covers.</summary>
        public static IEnumerable<Document> DocumentsFor(JpkExportParams exportParams)
        {
            return Documents.Where(d => d.Date >= exportParams.DataOd && d.Date <= exportParams.DataDo
                && (exportParams.Bufor || !d.InBuffer)
                && (string.IsNullOrEmpty(exportParams.Waluta) || d.Currency == exportParams.Waluta)
                && (exportParams.KontoRachunku == null || d.Account == exportParams.KontoRachunku)
                && (exportParams.MagazynId == 0 || d.WarehouseId == exportParams.MagazynId));
        }
    }

    public class JpkParametersAttendant : IJpkParametersAttendant
    {
        public IEnumerable<string> GetCurrencies(JpkExportParams exportParams)
        {
            return SampleData.DocumentsFor(exportParams).Select(d => d.Currency).Distinct().ToList();
        }

        public IEnumerable<Tuple<string, string>> GetTaxOffices()
        {
            return SampleData.TaxOffices;
        }

        public IEnumerable<Tuple<int, string>> GetInventories()
        {
            return SampleData.Warehouses;
        }

        public IEnumerable<string> GetAccountancyAccounts()
        {
            return SampleData.BankAccounts.Keys;
        }

        public IEnumerable<string> GetBankAccountNumbers()
        {
            return SampleData.BankAccounts.Values;
        }

        public bool HasDocumentsInPeriod(JpkExportParams exportParams)
        {
            return SampleData.DocumentsFor(exportParams).Any();
        }

        public bool IsSequenceRequired(ReportType reportType, DateTime date)
        {
            return SampleData.SentReports.Any(r => r.Item1 == reportType && r.Item2.Year == date.Year && r.Item2.Month == date.Month);
        }
    }

    public class JpkSubjectRepository : IJpkSubjectRepository
    {
        public bool IsNaturalPerson()
        {
            return SampleData.IsNaturalPerson;
        }
    }

    public class DeclarationRepository : IDeclarationRepository
    {
        public IEnumerable<Declaration> GetDeclarations(DateTime from, DateTime to)
        {
            return SampleData.Declarations.Where(d => d.Date >= from && d.Date <= to).ToList();
        }
    }

    public class JpkFinancialYearProvider : IJpkFinancialYearProvider
    {
        public IEnumerable<DatePeriod> GetPeriods()
        {
            return SampleData.FinancialYears
                .SelectMany(year => Enumerable.Range(1, 12).Select(month => new DateTime(year, month, 1)))
                .Select(start => new DatePeriod(start.ToString("MM.yyyy"), start, start.AddMonths(1).AddDays(-1)))
                .ToList();
        }
    }
}
