using System.Collections.Generic;
using System.Data;
using System;
using MesaUtilities.PracticePacksModels;

namespace Mesa.DbTableTypes.PracticePacks
{
    /// <summary>
	///  Represents a table of E-mail merge template info
	/// </summary>
	public class CbEmailMergeTemplateImportTable : ITableSqlParameter
    {
        #region Fields
        #endregion

        #region Properties
        public string TypeName => "CbEmailMergeTemplateImportTable";

        /// <summary>
        /// To Add imported Email merge template Info (Instance of <see cref="ImportEmailMergeTemplateModel"/>)
        /// </summary>
        HashSet<ImportEmailMergeTemplateModel> EmailMergeTemplateInfo { get; set; } = new HashSet<ImportEmailMergeTemplateModel>();
        #endregion

        #region Constructors
        public CbEmailMergeTemplateImportTable()
        {
            //Intentionally Blank
        }

        public CbEmailMergeTemplateImportTable(IEnumerable<ImportEmailMergeTemplateModel> emailMergeTemplateInfo)
        {
            if (emailMergeTemplateInfo != null)
            {
                EmailMergeTemplateInfo.UnionWith(emailMergeTemplateInfo);
            }
        }
        #endregion

        #region Methods 
        /// <summary>
        /// To Add imported Email merge template Info (Instance of <see cref="ImportEmailMergeTemplateModel"/>)
        /// </summary>
        /// <returns>Bool Value. True: if it got added, false: if did not get added</returns>
        public bool Add(ImportEmailMergeTemplateModel emailMergeTemplateToAdd)
        {
            return EmailMergeTemplateInfo.Add(emailMergeTemplateToAdd);
        }

        /// <summary>
        /// To convert the Email merge template details into datatable 
        /// </summary>
        /// <returns>The datatable that will be passed to the Database</returns>
        public DataTable ToDataTable()
        {
            // Sixteen slots, one per column below; the indexes must stay in step with the column
            // order.
            object[] values = new object[16];

            // create the data table 
            DataTable ret = new DataTable();

            ret.Columns.Add("id_", typeof(int));
            ret.Columns.Add("objecttype_", typeof(int));
            ret.Columns.Add("templatename_", typeof(string));
            ret.Columns.Add("templatetype_", typeof(int));
            ret.Columns.Add("version_", typeof(string));
            ret.Columns.Add("subject_", typeof(string));
            ret.Columns.Add("sender_", typeof(string));
            ret.Columns.Add("emailaddress_", typeof(string));
            ret.Columns.Add("section_", typeof(string));
            ret.Columns.Add("description_", typeof(string));
            ret.Columns.Add("ispublic_", typeof(bool));
            ret.Columns.Add("protected_", typeof(bool));
            ret.Columns.Add("canned_", typeof(bool));
            ret.Columns.Add("htmltext_", typeof(string));
            ret.Columns.Add("creator_", typeof(Guid));
            ret.Columns.Add("modifiedby_", typeof(Guid));

            foreach (ImportEmailMergeTemplateModel tuple in EmailMergeTemplateInfo)
            {
                values[0] = tuple.Id;
                // Reset on every pass so a missing object type is sent as null rather than the
                // previous row's value.
                values[1] = DBNull.Value;
                if (tuple.ObjectType != null)
                {
                    values[1] = tuple.ObjectType.Value;
                }
                values[2] = tuple.TemplateName;
                values[3] = tuple.TemplateType;
                values[4] = tuple.Version;
                values[5] = tuple.Subject;
                values[6] = tuple.Sender;
                values[7] = tuple.EmailAddress;
                values[8] = tuple.Section;
                values[9] = tuple.Description;
                values[10] = tuple.IsPublic;
                values[11] = tuple.Protected;
                values[12] = tuple.Canned;
                values[13] = tuple.HtmlText;
                values[14] = tuple.Creator;
                values[15] = tuple.ModifiedBy;
                // Rows.Add copies the shared array before the next pass reuses it.
                ret.Rows.Add(values);
            }
            return ret;
        }
        #endregion
    }
}
