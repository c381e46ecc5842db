using System;
using System.Collections.Generic;
using System.Data;
using GartaTec;
using MesaUtilities;

namespace MesaUI {
    /// <summary>
    /// A stored tabular view (a row of cb_TabularView_Get): its name, the stored query it lists,
    /// its sort and filter. ID -1 is a view not stored yet.
    /// </summary>
    public class TabularViewInfo {
        public TabularViewInfo() {
            ID = -1;
            StoredQueryID = -1;
            ViewType = -1;
            ObjectType = -1;
            Name = string.Empty;
            Description = string.Empty;
            SortBy = string.Empty;
            SortOrder = string.Empty;
            FilterOptions = string.Empty;
        }

        /// <summary>
        /// Reads a stored view row; a column the row lacks keeps its default.
        /// </summary>
        public TabularViewInfo(DataRow row) : this() {
            if (row == null)
                return;
            ID = GetInt(row, -1, "id", "tabularviewid");
            ViewType = GetInt(row, -1, "viewtype");
            ObjectType = GetInt(row, -1, "objecttype");
            Name = GetString(row, "name");
            Description = GetString(row, "description");
            StoredQueryID = GetInt(row, -1, "queryid", "storedqueryid");
            ShowFromLinked = GetBool(row, "showfromlinked");
            Public = GetBool(row, "public", "ispublic");
            Protected = GetBool(row, "protected", "isprotected");
            Default = GetBool(row, "default", "isdefault");
            IsReadOnly = GetBool(row, "readonly", "isreadonly");
            SortBy = GetString(row, "sortby");
            SortOrder = GetString(row, "sortorder");
            FilterOptions = GetString(row, "filteroptions");
            if (row.Table.Columns.Contains("searchid"))
                SearchID = MesaUtilsBase.ParseGuid(row["searchid"]);
        }

        public TabularViewInfo(TabularViewInfo other) : this() {
            if (other == null)
                return;
            ID = other.ID;
            ViewType = other.ViewType;
            ObjectType = other.ObjectType;
            Name = other.Name;
            Description = other.Description;
            StoredQueryID = other.StoredQueryID;
            ShowFromLinked = other.ShowFromLinked;
            Public = other.Public;
            Protected = other.Protected;
            Default = other.Default;
            IsReadOnly = other.IsReadOnly;
            SortBy = other.SortBy;
            SortOrder = other.SortOrder;
            FilterOptions = other.FilterOptions;
            SearchID = other.SearchID;
        }

        #region properties
        public int ID { get; set; }
        public int ViewType { get; set; }
        public int ObjectType { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        /// <summary>The stored query whose results the view lists, -1 for none.</summary>
        public int StoredQueryID { get; set; }
        public bool ShowFromLinked { get; set; }
        public bool Public { get; set; }
        public bool Protected { get; set; }
        public bool Default { get; set; }
        public bool IsReadOnly { get; set; }
        public string SortBy { get; set; }
        public string SortOrder { get; set; }
        /// <summary>The activity filter of the view, as ActivityFilter writes it.</summary>
        public string FilterOptions { get; set; }
        /// <summary>A search whose results the view lists, Guid.Empty for none.</summary>
        public Guid SearchID { get; set; }
        #endregion

        public override string ToString() {
            return Name;
        }

        /// <summary>
        /// Reads the user's view of the object type and view type, creating it when there is none,
        /// and fills fields with the fields the object type can show. False when the server fails.
        /// </summary>
        public static bool ReadTabularViewInfo(Mesa.MesaApiUi mesaApiUi, int objectType, Mesa.MesaApi.TabularViewType viewType, Mesa.MesaApi.TabularViewSize viewSize, out TabularViewInfo tabularViewInfo, List<ReportField> fields) {
            tabularViewInfo = new TabularViewInfo();
            tabularViewInfo.ObjectType = objectType;
            tabularViewInfo.ViewType = (int)viewType;
            if (mesaApiUi == null)
                return false;

            if (fields != null)
                LoadFields(mesaApiUi, objectType, fields);

            DataSet set = new DataSet();
            string err = mesaApiUi.TabularViewGet(objectType, viewType, false, false, ref set);
            if (!string.IsNullOrEmpty(err) || set == null || set.Tables.Count == 0)
                return false;

            if (set.Tables[0].Rows.Count == 0) {
                int id = -1;
                err = mesaApiUi.TabularViewUpdate(ref id, (int)viewType, objectType, string.Empty, string.Empty, -1, false, false, false,
                    false, false, string.Empty, string.Empty, string.Empty, (int)viewSize, string.Empty);
                if (!string.IsNullOrEmpty(err))
                    return false;
                tabularViewInfo.ID = id;
                return true;
            }

            tabularViewInfo = new TabularViewInfo(set.Tables[0].Rows[0]);
            if (tabularViewInfo.ObjectType <= 0)
                tabularViewInfo.ObjectType = objectType;
            if (tabularViewInfo.ViewType < 0)
                tabularViewInfo.ViewType = (int)viewType;
            return true;
        }

        /// <summary>
        /// Fills fields with the searchable fields of the object type (its data view), sorted by name.
        /// </summary>
        public static void LoadFields(Mesa.MesaApiUi mesaApiUi, int objectType, List<ReportField> fields) {
            fields.Clear();
            FindObject.FindObject findObject = new FindObject.FindObject(objectType, (Mesa.MesaApi)mesaApiUi);
            foreach (FindObject.Field field in findObject.Fields) {
                ReportField reportField = ReportFieldFromFindField(field);
                if (!fields.Contains(reportField))
                    fields.Add(reportField);
            }
            fields.Sort();
        }

        /// <summary>
        /// The report field of a search field: its data view label, its type's values and the
        /// lookup field it is reached through.
        /// </summary>
        public static ReportField ReportFieldFromFindField(FindObject.Field field) {
            Type type = typeof(string);
            if (field.DataType is FindObject.DataTypeDate)
                type = typeof(DateTime);
            else if (field.DataType is FindObject.DataTypeBoolean)
                type = typeof(bool);
            // a field reached through a lookup field belongs, as a column, to the object type searched
            int objectType = field.TopLevelParentItem > 0 ? field.TopObjectType : field.ObjectType;
            return new ReportField(field.FullLabel, type, objectType, field.TopLevelParentItem, field.ItemType, field.Chain);
        }

        private static int GetInt(DataRow row, int defaultValue, params string[] names) {
            foreach (string name in names)
                if (row.Table.Columns.Contains(name))
                    return MesaUtilsBase.ParseInteger(row[name], defaultValue);
            return defaultValue;
        }

        private static bool GetBool(DataRow row, params string[] names) {
            foreach (string name in names)
                if (row.Table.Columns.Contains(name))
                    return MesaUtilsBase.ParseBoolean(row[name], false);
            return false;
        }

        private static string GetString(DataRow row, params string[] names) {
            foreach (string name in names)
                if (row.Table.Columns.Contains(name))
                    return MesaUtilsBase.ParseString(row[name], false);
            return string.Empty;
        }
    }
}
