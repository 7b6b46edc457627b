// Stand-in for the host program's JPK export engine: writes a sample report of the period's documents,
// gives each recorded report a new id and validates the file against the sample schema in Resources.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Sage.PL.Common.Interfaces;
using Sage.PL.JPK.ApplicationLayer.Domain;
using Sage.PL.JPK.ApplicationLayer.Interface;
using Sage.PL.JPK.ViewLayer.Services;

namespace HostData
{
    public class JpkToXmlExportService : IJpkToXmlExportService
    {
        /// <summary>Served from Resources/jpk.example/schemat/JPK.xsd by LocalResourcesXmlResolver.</summary>
        private const string SchemaUri = "https://jpk.example/schemat/JPK.xsd";

        /// <summary>The unit type of the JPK_KR_PD settings; none until the user gives one.</summary>
        public string UnitType { get; set; }

        public JpkReportRecord ExportJpkReportToXml(JpkExportParams exportParams, Stream output, Action<int, string, MessageType> progressReported)
        {
            var documents = SampleData.DocumentsFor(exportParams).ToList();
            using (var writer = XmlWriter.Create(output, new XmlWriterSettings { Indent = true, Encoding = new UTF8Encoding(false) }))
            {
                writer.WriteStartElement("JPK");
                writer.WriteStartElement("Naglowek");
                writer.WriteAttributeString("KodFormularza", exportParams.Type.ToString());
                writer.WriteAttributeString("DataOd", exportParams.DataOd.ToString("yyyy-MM-dd"));
                writer.WriteAttributeString("DataDo", exportParams.DataDo.ToString("yyyy-MM-dd"));
                foreach (var attribute in new[] { Tuple.Create("KodUrzedu", exportParams.KodUrzedu), Tuple.Create("NazwaSystemu", exportParams.NazwaSystemu),
                    Tuple.Create("Magazyn", exportParams.Magazyn), Tuple.Create("NumerRachunku", exportParams.NumerRachunku), Tuple.Create("Waluta", exportParams.Waluta) })
                {
                    if (!string.IsNullOrEmpty(attribute.Item2))
                    {
                        writer.WriteAttributeString(attribute.Item1, attribute.Item2);
                    }
                }
                writer.WriteAttributeString("Korekta", exportParams.Korekta ? exportParams.NumerKolejny.ToString() : "0");
                writer.WriteEndElement();
                for (int i = 0; i < documents.Count; i++)
                {
                    writer.WriteStartElement("Wiersz");
                    writer.WriteAttributeString("Data", documents[i].Date.ToString("yyyy-MM-dd"));
                    writer.WriteAttributeString("Numer", documents[i].Number);
                    writer.WriteAttributeString("Kwota", documents[i].Amount.ToString(CultureInfo.InvariantCulture));
                    writer.WriteAttributeString("Waluta", documents[i].Currency);
                    writer.WriteEndElement();
                    progressReported(100 * (i + 1) / (documents.Count + 1), "Dokument " + documents[i].Number, MessageType.Other);
                }
                writer.WriteEndElement();
            }
            progressReported(100, string.Format("Zapisano {0} dokumentów raportu {1}.", documents.Count, exportParams.Type), MessageType.Information);
            return new JpkReportRecord();
        }

        public void SaveReportInRDF(JpkReportRecord jpkRecord, Action<int, string, MessageType> progressReported)
        {
            jpkRecord.JpkReportRecordGuid = Guid.NewGuid();
            progressReported(100, "Zapisano informację o raporcie " + jpkRecord.FileName, MessageType.Information);
        }

        public XmlValidationResult ValidateXml(JpkExportParams exportParams, TextReader xml, Action<int, string, MessageType> progressReported)
        {
            var errors = new StringBuilder();
            try
            {
                var settings = new XmlReaderSettings { ValidationType = ValidationType.Schema };
                settings.Schemas.XmlResolver = new LocalResourcesXmlResolver();
                settings.Schemas.Add(null, SchemaUri);
                settings.ValidationEventHandler += (sender, e) => errors.AppendLine(e.Message);
                using (var reader = XmlReader.Create(xml, settings))
                {
                    while (reader.Read())
                    {
                    }
                }
            }
            catch (Exception exception)
            {
                progressReported(100, "Nie udało się sprawdzić pliku.", MessageType.Error);
                return new XmlValidationResult(XmlValidationResult.Status.ValidationException, exception.Message, exception);
            }

            bool valid = errors.Length == 0;
            progressReported(100, valid ? "Plik jest zgodny ze schematem." : "Plik nie jest zgodny ze schematem.", valid ? MessageType.Information : MessageType.Error);
            return new XmlValidationResult(valid ? XmlValidationResult.Status.ValidationSucceeded : XmlValidationResult.Status.ValidationFailed, errors.ToString(), null);
        }

        public IEnumerable<ValidationMessage> ValidateSettingsForJpkExport(JpkExportParams exportParams)
        {
            var messages = new List<ValidationMessage>();
            if (exportParams.Type == ReportType.JPK_KR_PD && string.IsNullOrEmpty(UnitType))
            {
                messages.Add(new ValidationMessage(MessageType.Error, "Generowanie pliku JPK_KR_PD wymaga wskazania typu jednostki w ustawieniach JPK_KR_PD."));
            }
            if (exportParams.Bufor && SampleData.DocumentsFor(exportParams).Any(d => d.InBuffer))
            {
                messages.Add(new ValidationMessage(MessageType.Warning, "Raport obejmie dokumenty z bufora."));
            }
            return messages;
        }
    }
}
