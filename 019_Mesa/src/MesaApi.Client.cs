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
        /// <summary>
        /// Progress of a server process: the highest percent and the messages after lastMessageId,
        /// which moves on to the newest message read.
        /// </summary>
        public void GetProcessStatus(Guid processId, ref int lastMessageId, out int percentComplete, out DataSet messages)
        {
            percentComplete = -1;
            messages = null;
            CBRequest request = BuildRequest(RequestType.Get, RequestMethodId.GetProcessStatus, 2);
            request.SetRequestParam(RequestParams_Get_GetProcessStatus.ProcessId, processId);
            request.SetRequestParam(RequestParams_Get_GetProcessStatus.LastMessageId, lastMessageId);
            CBResponse response;
            if (Request(request, 3, out response))
            {
                int highestMessageId = MesaUtilsBase.ParseInteger(response.GetRequestParam(ResponseParams_Get_GetProcessStatus.HighestMessageId), -1);
                if (highestMessageId >= 0)
                {
                    lastMessageId = highestMessageId;
                }
                percentComplete = MesaUtilsBase.ParseInteger(response.GetRequestParam(ResponseParams_Get_GetProcessStatus.HighestPercentComplete), -1);
                messages = response.GetRequestParam(ResponseParams_Get_GetProcessStatus.Messages) as DataSet;
            }
        }

        /// <summary>The same with the newest message's text ("message" of the last row).</summary>
        public void GetProcessStatus(Guid processId, ref int lastMessageId, out int percentComplete, out string statusMessage)
        {
            DataSet messages;
            GetProcessStatus(processId, ref lastMessageId, out percentComplete, out messages);
            statusMessage = string.Empty;
            if (MesaUtilsBase.DSHasTableAndRowCount(messages, 0) && messages.Tables[0].Columns.Contains("message"))
            {
                DataTable table = messages.Tables[0];
                statusMessage = MesaUtilsBase.ParseString(table.Rows[table.Rows.Count - 1]["message"]);
            }
        }

        /// <summary>Drops the stored progress of a server process.</summary>
        public void ClearProcessStatus(Guid processId)
        {
            CBRequest request = BuildRequest(RequestType.Set, RequestMethodId.SetClearProcessStatus, 1);
            request.SetRequestParam(RequestParams_Set_ClearProcessStatus.ProcessId, processId);
            Request(request);
        }

        /// <summary>Asks the server to stop a running process.</summary>
        public void CancelProcess(Guid processId)
        {
            CBRequest request = BuildRequest(RequestType.Set, RequestMethodId.SetCancelProcess, 1);
            request.SetRequestParam(RequestParams_Set_CancelProcess.ProcessId, processId);
            Request(request);
        }

        /// <summary>The name of the SQL Server the server uses.</summary>
        public string GetSqlServerName()
        {
            CBRequest request = BuildRequest(RequestType.Get, RequestMethodId.GetSqlServerName, 0);
            CBResponse response;
            if (Request(request, 1, out response))
            {
                return MesaUtilsBase.ParseString(response.GetRequestParam(ResponseParams_Get_GetSqlServerName.SqlServerName));
            }
            return string.Empty;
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
