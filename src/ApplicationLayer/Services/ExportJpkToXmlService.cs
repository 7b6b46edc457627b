using System.Collections.Generic;
using System.IO;
using Sage.PL.JPK.ApplicationLayer.Domain;
using Sage.PL.JPK.ApplicationLayer.Helpers;
using Sage.PL.JPK.ApplicationLayer.Interface;

namespace Sage.PL.JPK.ApplicationLayer.Services
{
    /// <summary>
    /// Writes each parameter set to its own XML file in its Folder.
    /// </summary>
    public class ExportJpkToXmlService
    {
        private readonly IJpkToXmlExportService jpkToXmlExportService;

        public ExportJpkToXmlService(IJpkToXmlExportService jpkToXmlExportService)
        {
            this.jpkToXmlExportService = jpkToXmlExportService;
        }

        /// <summary>
        /// A set marked "NoDataNO" is one the user chose not to create without data: it is skipped and
        /// isCanceled is set.
        /// </summary>
        public void ExportJpkReportsToXml(List<JpkExportParams> paramsList, out bool isCanceled)
        {
            isCanceled = false;
            foreach (var exportParams in paramsList)
            {
                if (exportParams.Magazyn == "NoDataNO")
                {
                    isCanceled = true;
                    continue;
                }

                using (var output = File.Create(GetFreeFilePath(exportParams)))
                {
                    jpkToXmlExportService.ExportJpkReportToXml(exportParams, output, (progress, message, messageType) => { });
                }
            }
        }

        /// <summary>
        /// "&lt;prefix&gt;_&lt;yyyyMMdd from&gt;_&lt;yyyyMMdd to&gt;.xml", with "_2", "_3"... added while the name is taken.
        /// </summary>
        private static string GetFreeFilePath(JpkExportParams exportParams)
        {
            string fileName = exportParams.Type.GetFilePrefix() + "_" + exportParams.DataOd.ToString("yyyyMMdd") + "_" + exportParams.DataDo.ToString("yyyyMMdd");
            string filePath = Path.Combine(exportParams.Folder, fileName + ".xml");
            for (int number = 2; File.Exists(filePath); number++)
            {
                filePath = Path.Combine(exportParams.Folder, fileName + "_" + number + ".xml");
            }
            return filePath;
        }
    }
}
