using System.IO;
using MesaUtilities;

namespace Domain
{
    public interface IExportHelper
    {
        /* note:  This method is based on a dynamically generated report, and therefore has an implicit dependency on CBGridDataResponse.Table
         * being a DataTable object. It may be necessary to create a similar method 
         * to accomodate other data structures in the future. If you need to create a new export in the future, implement a new method
         * and be sure to update any implicit dependencies */
        void CreateGeneratedReportExport(ref MemoryStream memoryStream, ReportInfo reportInfo, out string contentType, out string fileExt);
    }
}
