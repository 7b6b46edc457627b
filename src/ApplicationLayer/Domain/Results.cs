/*
 * Holds the results that the export services hand back. JpkReportRecord has settable properties
 * and is returned by the XML export, then passed to SaveReportInRDF. The other three types set
 * every value once in their constructor and expose it read-only, so a result cannot change after
 * it is created. The validation and Excel results pair a Status value with a message and an
 * exception, and callers branch on that status.
 */
using System;
using Sage.PL.Common.Interfaces;

namespace Sage.PL.JPK.ApplicationLayer.Domain
{
    /// <summary>The register entry of an exported JPK file.</summary>
    public class JpkReportRecord
    {
        public Guid JpkReportRecordGuid { get; set; }
        public string FilePath { get; set; }
        public string FullFilePath { get; set; }
        public string FileName { get; set; }
    }

    public class ValidationMessage
    {
        public ValidationMessage(MessageType type, string message)
        {
            Type = type;
            Message = message;
        }

        public MessageType Type { get; }
        public string Message { get; }
    }

    public class XmlValidationResult
    {
        public enum Status { ValidationSucceeded, ValidationFailed, ValidationException, ValidationCanceled }

        public XmlValidationResult(Status status, string message, Exception exception)
        {
            ValidationStatus = status;
            ValidationMessage = message;
            ValidationException = exception;
        }

        public Status ValidationStatus { get; }
        public string ValidationMessage { get; }
        public Exception ValidationException { get; }
    }

    public class ExcelExportResult
    {
        public enum Status { ExportSucceeded, ExportException, ExportCanceled }

        public ExcelExportResult(Status status, string message, Exception exception)
        {
            ExportStatus = status;
            ExportMessage = message;
            ExportException = exception;
        }

        public Status ExportStatus { get; }
        public string ExportMessage { get; }
        public Exception ExportException { get; }
    }
}
