/*
 * Checks that exporting a list of JPK_MAG parameter sets to XML writes one file per set into the
 * given folder. Two sets share type and date range and differ only in warehouse. They are passed
 * through ExportJpkToXmlService wrapping JpkToXmlExportService. The test expects no cancellation,
 * a second file name with a _2 suffix, and that second file carrying the second set's warehouse
 * label.
 */
using System;
using System.Collections.Generic;
using System.IO;
using HostData;
using Sage.PL.JPK.ApplicationLayer.Domain;
using Sage.PL.JPK.ApplicationLayer.Services;
using Xunit;

namespace Tests
{
    public class ExportJpkToXmlServiceTests
    {
        [Fact]
        public void WritesOneFilePerParameterSet()
        {
            // A fresh folder named by a new GUID keeps files from other runs or tests out of the
            // name checks below.
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var paramsList = new List<JpkExportParams>();
            // Both sets get the same type and dates, so their plain file names would be equal; the
            // assertions below expect the set for warehouse 2 to land in the file with the _2
            // suffix.
            foreach (int warehouseId in new[] { 1, 2 })
            {
                paramsList.Add(new JpkExportParams
                {
                    Type = ReportType.JPK_MAG, DataOd = new DateTime(2026, 1, 1), DataDo = new DateTime(2026, 2, 28),
                    Folder = folder, MagazynId = warehouseId, Magazyn = "MAG" + warehouseId
                });
            }

            bool isCanceled;
            new ExportJpkToXmlService(new JpkToXmlExportService()).ExportJpkReportsToXml(paramsList, out isCanceled);

            Assert.False(isCanceled);
            var files = Directory.GetFiles(folder);
            // Directory.GetFiles gives no guaranteed order, so sorting lines the names up with the
            // expected array and makes files[1] the suffixed file read next.
            Array.Sort(files);
            Assert.Equal(new[] { "JPK_MAG_20260101_20260228.xml", "JPK_MAG_20260101_20260228_2.xml" }, Array.ConvertAll(files, Path.GetFileName));
            // The Magazyn value of the second set, MAG2, must appear as an attribute in the
            // suffixed file.
            Assert.Contains("Magazyn=\"MAG2\"", File.ReadAllText(files[1]));
            Directory.Delete(folder, true);
        }
    }
}
