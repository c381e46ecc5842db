/*
 * Gathers images for merge templates and converts them into a four-column DataTable of id,
 * template id, image name and raw bytes. Images are added through the constructor or Add.
 * ToDataTable writes one row per distinct image, placing the byte array in a binary column.
 */
using System.Collections.Generic;
using System.Data;
using MesaUtilities.PracticePacksModels;

namespace Mesa.DbTableTypes.PracticePacks
{
    public class CbMergeTemplateImageImportTable : ITableSqlParameter
    {
        /// <summary>
        /// Deduplication relies on ImportMergeTemplateImageModel's equality, and rows appear in the
        /// set's unspecified order.
        /// </summary>
        private HashSet<ImportMergeTemplateImageModel> ImageInfo { get; set; } = new HashSet<ImportMergeTemplateImageModel>();

        public string TypeName
        {
            get { return "CbMergeTemplateImageImportTable"; }
        }

        public CbMergeTemplateImageImportTable() { }
        public CbMergeTemplateImageImportTable(IEnumerable<ImportMergeTemplateImageModel> imageInfo)
        {
            // The set stays empty when given null.
            if (imageInfo != null) { ImageInfo.UnionWith(imageInfo); }
        }

        public bool Add(ImportMergeTemplateImageModel imageToAdd)
        {
            // Returns false when an equal image is already stored.
            return ImageInfo.Add(imageToAdd);
        }

        public DataTable ToDataTable()
        {
            var rowContent = new object[4];
            var dt = new DataTable();
            dt.Columns.Add("id_", typeof(int));
            dt.Columns.Add("templateid_", typeof(int));
            dt.Columns.Add("imagename_", typeof(string));
            dt.Columns.Add("binarydata_", typeof(byte[]));

            foreach (var imageInfo in ImageInfo)
            {
                rowContent[0] = imageInfo.Id;
                rowContent[1] = imageInfo.TemplateId;
                rowContent[2] = imageInfo.ImageName;
                // The byte array goes straight into the byte[] column, with no size or empty-data
                // check.
                rowContent[3] = imageInfo.BinaryData;
                
                dt.Rows.Add(rowContent);
            }
            return dt;
        }
    }
}
