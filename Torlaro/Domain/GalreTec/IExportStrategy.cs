/*
 * Defines the hooks an export format supplies: title printing, workbook completion, cell value
 * processing and download details.
 */
using System.IO;
using Syncfusion.XlsIO;

namespace Domain.GalreTec
{
    public interface IExportStrategy
    {
        bool DoesPrintTitle { get; }

        /// <summary>
        /// Passing by ref lets an implementation replace any of the caller's four instances.
        /// </summary>
        void ConcludeWorkbook(ref MemoryStream memoryStream, ref ExcelEngine excelEngine, ref IWorkbook workbook, ref IWorksheet worksheet);

        void PrepareDownloadDetails(out string contentType, out string fileExt);

        string ProcessFinalValue(string cellValue);
    }
}
