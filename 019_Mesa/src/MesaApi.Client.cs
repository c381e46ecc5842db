using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Windows.Forms;
using MesaUtilities;
using Torlaro;
using Torlaro.RequestResponseParameters;

namespace Mesa
{
    /// <summary>
    /// Forms of the API calls that the main window and its screens make with lists instead of id text.
    /// </summary>
    public partial class MesaApi
    {
        /// <summary>
        /// Relates (or unrelates) every record of the lookup to the records of relationids.
        /// </summary>
        public string MesaObjectRelateManyToMany(LookupData sourceItems, string relationids, bool relate)
        {
            StringBuilder sourceIds = new StringBuilder();
            if (sourceItems != null)
            {
                for (int i = 0; i < sourceItems.Count; i++)
                {
                    if (sourceIds.Length > 0)
                    {
                        sourceIds.Append(",");
                    }
                    sourceIds.Append(sourceItems[i].GuidId.ToString());
                }
            }
            return MesaObjectRelateManyToMany(sourceIds.ToString(), relationids, relate);
        }

        /// <summary>
        /// All records of a type; an error text when they could not be read.
        /// </summary>
        public string MesaObjectGet(int mesaObjType, out LookupData lookupData)
        {
            lookupData = null;
            if (!LoggedIn)
            {
                return "User not logged in.";
            }
            try
            {
                lookupData = GetAllObjectsForType(mesaObjType);
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
            return lookupData == null ? "Unable to read the records." : string.Empty;
        }
    }

    public partial class MesaApiUi
    {
        /// <summary>
        /// Merges the records of the lookup into one new record (merge), or makes one new record
        /// from them and keeps them (duplicate). The first record's values win; a field empty there
        /// takes the value of the next record that has one. Returns the new record, null when the
        /// user cancels or the server refuses; on merge lookupData is left holding the records
        /// merged away.
        /// </summary>
        public NameGuidType MergeObjects(bool merge, ref LookupData lookupData)
        {
            if (lookupData == null || lookupData.Count < 2)
            {
                MesaUtils.ShowInfoMsg(string.Format("Select at least two items to {0}.", merge ? "merge" : "combine"));
                return null;
            }
            string question = merge
                ? string.Format("Merge the {0} selected items into one? The selected items are deleted.", lookupData.Count)
                : string.Format("Make one new item from the {0} selected items?", lookupData.Count);
            if (MesaUtils.ShowMsgBoxQuestionYesNo(question) != DialogResult.Yes)
            {
                return null;
            }

            DataTable mergeResults = new DataTable("items");
            mergeResults.Columns.Add("type", typeof(int));
            mergeResults.Columns.Add("val", typeof(object));
            Dictionary<int, bool> typesTaken = new Dictionary<int, bool>();
            for (int i = 0; i < lookupData.Count; i++)
            {
                MesaObject mesaObj = null;
                if (MesaObjectGet(lookupData[i].GuidId, ref mesaObj).Length > 0 || mesaObj == null)
                {
                    continue;
                }
                foreach (string table in new string[] { "items", "itemsbulk" })
                {
                    if (!mesaObj.DSMesaObject.Tables.Contains(table))
                    {
                        continue;
                    }
                    foreach (DataRow row in mesaObj.DSMesaObject.Tables[table].Rows)
                    {
                        if (row.RowState == DataRowState.Deleted)
                        {
                            continue;
                        }
                        int itemType = MesaUtilsBase.ParseInteger(row["type"], -1);
                        object val = row["val"];
                        if (itemType < 0 || typesTaken.ContainsKey(itemType) || val == null || val == DBNull.Value || val.ToString().Length == 0)
                        {
                            continue;
                        }
                        typesTaken[itemType] = true;
                        mergeResults.Rows.Add(itemType, val);
                    }
                }
            }

            NameGuidType winner = null;
            try
            {
                CBRequest request = BuildRequest(RequestType.Set, RequestMethodId.SetMergeObjects, 4);
                request.SetRequestParam(0, lookupData.DSObjects);
                request.SetRequestParam(1, mergeResults);
                request.SetRequestParam(2, string.Empty);
                request.SetRequestParam(3, merge);
                CBResponse response;
                if (Request(request, 1, out response))
                {
                    winner = NameGuidType.FromXml(MesaUtilsBase.ParseString(response.GetRequestParam(0)));
                }
            }
            catch (Exception ex)
            {
                ShowErrMsg(ex.Message);
                return null;
            }
            if (winner != null && merge)
            {
                for (int i = 0; i < lookupData.Count; i++)
                {
                    FireObjectDeleted(lookupData[i].GuidId);
                }
            }
            return winner;
        }

        /// <summary>
        /// Fills a list view with the records of the lookup, each item's Tag its NameGuidType.
        /// </summary>
        public void FillListWithLookup(LookupData lookupData, ref ListView listView, bool clearList, bool checkItems)
        {
            listView.BeginUpdate();
            if (clearList)
            {
                listView.Items.Clear();
            }
            if (lookupData != null)
            {
                for (int i = 0; i < lookupData.Count; i++)
                {
                    NameGuidType nameType = lookupData[i];
                    if (nameType == null)
                    {
                        continue;
                    }
                    ListViewItem item = new ListViewItem(nameType.Name);
                    item.Tag = nameType;
                    item.Checked = checkItems;
                    listView.Items.Add(item);
                }
            }
            listView.EndUpdate();
        }

        /// <summary>
        /// Fills a list view with the record types (plural name), each item's Tag the type id.
        /// </summary>
        public void FillObjectTypeList(ref ListView listView)
        {
            listView.Items.Clear();
            if (!LoggedIn)
            {
                return;
            }
            foreach (SchemaObject schemaObject in Schema.ObjectListGet(HideModes.Default, ShowModes.All))
            {
                ListViewItem item = new ListViewItem(schemaObject.Name);
                item.Tag = schemaObject.Id;
                listView.Items.Add(item);
            }
        }
    }
}
