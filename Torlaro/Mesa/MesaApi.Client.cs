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
        /// <summary>The design file of a form of the form designer; an error text, empty on success.</summary>
        public string RetrieveCustomPlugIn(int customPlugInId, string plugInName, out string designFile)
        {
            designFile = null;
            try
            {
                CBRequest request = BuildRequest(RequestType.Get, RequestMethodId.RetrieveCustomPlugIn, 2);
                request.SetRequestParam(0, customPlugInId);
                request.SetRequestParam(1, plugInName);
                CBResponse response;
                if (!Request(request, 1, out response))
                {
                    return "The form could not be read.";
                }
                designFile = MesaUtilsBase.ParseString(response.GetRequestParam(0));
                return string.Empty;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>Stores a form of the form designer; customPlugInId is the stored form's new id.</summary>
        public string SaveCustomPlugIn(int customPlugInId, int objectType, string plugInName, string values, string designFile, out int newCustomPlugInId)
        {
            newCustomPlugInId = -1;
            try
            {
                CBRequest request = BuildRequest(RequestType.Set, RequestMethodId.SaveCustomPlugIn, 5);
                request.SetRequestParam(0, customPlugInId);
                request.SetRequestParam(1, objectType);
                request.SetRequestParam(2, plugInName);
                request.SetRequestParam(3, values);
                request.SetRequestParam(4, designFile);
                CBResponse response;
                if (!Request(request, 1, out response))
                {
                    return "The form could not be saved.";
                }
                newCustomPlugInId = MesaUtilsBase.ParseInteger(response.GetRequestParam(0), -1);
                return string.Empty;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>Drops the stored changes of a form of the form designer.</summary>
        public string ResetCustomPlugIn(int customPlugInId, string plugInName)
        {
            try
            {
                CBRequest request = BuildRequest(RequestType.Set, RequestMethodId.ResetCustomPlugIn, 2);
                request.SetRequestParam(0, customPlugInId);
                request.SetRequestParam(1, plugInName);
                return Request(request) ? string.Empty : "The form could not be reset.";
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// Merges the duplicates the duplicate search found (its result set) into the oldest record
        /// of each group.
        /// </summary>
        public void MergeDuplicates(DuplicateChecking settings)
        {
            CBRequest request = BuildRequest(RequestType.Set, RequestMethodId.SetMergeDuplicates, 3);
            request.SetRequestParam(0, settings.ResultSetId);
            request.SetRequestParam(1, MergeSettings.FirstRecord);
            request.SetRequestParam(2, settings.ObjectType);
            Request(request);
        }

        /// <summary>
        /// Merges the imported records that the duplicate search matched with existing ones, as the
        /// import's duplicate checking says.
        /// </summary>
        public void MergeDuplicatesImport(DuplicateChecking settings)
        {
            CBRequest request = BuildRequest(RequestType.Set, RequestMethodId.SetMergeDuplicatesImport, 7);
            request.SetRequestParam(0, settings.ResultSetId);
            request.SetRequestParam(1, settings.ImportId);
            request.SetRequestParam(2, settings.ObjectType);
            request.SetRequestParam(3, settings.DuplicateFieldArgs);
            request.SetRequestParam(4, settings.AllowBlankFields);
            request.SetRequestParam(5, settings.ImportMergeSettings);
            request.SetRequestParam(6, MergeSettings.FirstRecord);
            Request(request);
        }

        /// <summary>Renames a field: the schema's label of the item, on the server and here.</summary>
        public string SchemaSetItemLabel(int objectType, int itemType, string label)
        {
            DataTable changes = new DataTable(Mesa.MesaSchema.SYSITEMS);
            changes.Columns.Add("objecttype", typeof(int));
            changes.Columns.Add("type", typeof(int));
            changes.Columns.Add("label", typeof(string));
            // The server checks a changed field's "required" flag (a field newly required joins the
            // default view); the row is a change of the stored field, not a new one.
            changes.Columns.Add("required", typeof(bool));
            SchemaItem stored = Schema.ItemGet(objectType, itemType);
            changes.Rows.Add(objectType, itemType, label, stored != null && stored.IsRequired);
            changes.AcceptChanges();
            changes.Rows[0].SetModified();
            string err = SaveSchemaChanges(changes);
            if (err.Length == 0)
            {
                SchemaItem item = Schema.ItemGet(objectType, itemType);
                if (item != null && item != SchemaItem.Empty)
                {
                    item.Label = label;
                }
            }
            return err;
        }

        /// <summary>Sets the color of an object type's forms (the schema object's color1).</summary>
        public string SchemaSetPluginColor(int objectType, System.Drawing.Color color)
        {
            DataTable changes = new DataTable("sysobjects");
            changes.Columns.Add("id", typeof(int));
            changes.Columns.Add("color1", typeof(int));
            changes.Rows.Add(objectType, color.ToArgb());
            // A change of the stored object type, not a new one.
            changes.AcceptChanges();
            changes.Rows[0].SetModified();
            return SaveSchemaChanges(changes);
        }

        protected string SaveSchemaChanges(DataTable changes)
        {
            try
            {
                DataSet dataSet = new DataSet();
                dataSet.Tables.Add(changes);
                CBRequest request = BuildRequest(RequestType.Set, RequestMethodId.MesaSchemaSaveSchemaChanges, 1);
                request.SetRequestParam(0, dataSet);
                return Request(request) ? string.Empty : "The schema could not be changed.";
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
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
                if (highestMessageId > lastMessageId)
                {
                    lastMessageId = highestMessageId;
                }
                percentComplete = MesaUtilsBase.ParseInteger(response.GetRequestParam(ResponseParams_Get_GetProcessStatus.HighestPercentComplete), -1);
                messages = response.GetRequestParam(ResponseParams_Get_GetProcessStatus.Messages) as DataSet;
            }
        }

        /// <summary>The same with the newest non-empty message's text (column "message").</summary>
        public void GetProcessStatus(Guid processId, ref int lastMessageId, out int percentComplete, out string statusMessage)
        {
            DataSet messages;
            GetProcessStatus(processId, ref lastMessageId, out percentComplete, out messages);
            statusMessage = string.Empty;
            if (MesaUtilsBase.DSHasTableAndRowCount(messages, 0, 0) && messages.Tables[0].Columns.Contains("message"))
            {
                DataTable table = messages.Tables[0];
                for (int i = table.Rows.Count - 1; i >= 0 && string.IsNullOrEmpty(statusMessage); i--)
                {
                    statusMessage = MesaUtilsBase.ParseString(table.Rows[i]["message"]);
                }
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

        /// <summary>Saves the changed rows of the phone masks table (sysmasks).</summary>
        public string SchemaSaveMasks(DataTable masks)
        {
            return SaveSchemaChanges(masks);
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
                        object val = row[table == "items" ? "val" : "valtext"];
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
        /// <summary>
        /// The object type of attachment records, as the server files them and the record window
        /// shows them.
        /// </summary>
        private const int AttachmentObjectType = 17;

        /// <summary>
        /// Uploads a file as an attachment: a new one under parentId when attachmentId is empty,
        /// else the new file of that attachment. Without a file path the user picks the file.
        /// Returns the attachment, null when the user cancels or the upload fails (shown).
        /// </summary>
        public NameGuidType UploadAttachmentWithProgress(Guid attachmentId, string filePath, Guid parentId)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                using (OpenFileDialog dialog = new OpenFileDialog())
                {
                    dialog.Title = "Attach File";
                    if (dialog.ShowDialog(ParentWindow) != DialogResult.OK)
                    {
                        return null;
                    }
                    filePath = dialog.FileName;
                }
            }
            Cursor cursor = Cursor.Current;
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                System.IO.FileInfo fileInfo = new System.IO.FileInfo(filePath);
                Guid objectId = attachmentId;
                PrepareForFileUpload(ref objectId);
                MesaFile file = new MesaFile();
                file.MesaObjId = objectId;
                file.MesaParentObjId = parentId;
                file.MesaObjType = AttachmentObjectType;
                file.FilePathAndName = filePath;
                file.FileName = fileInfo.Name;
                file.FileSize = fileInfo.Length;
                file.Created = fileInfo.CreationTime;
                file.Modified = fileInfo.LastWriteTime;
                file.Accessed = fileInfo.LastAccessTime;
                file.OwnerId = global::MesaApi.OutlookRequestManager.Instance.UserData.UserId;
                UploadFile(file, UploadFileType.Attachment);
                global::MesaApi.OutlookRequestManager.Instance.FinalizeAttachmentUpload(objectId, parentId == Guid.Empty ? (Guid?)null : parentId);
                FireObjectModified(objectId);
                return new NameGuidType(fileInfo.Name, objectId, AttachmentObjectType, 0, false);
            }
            catch (Exception ex)
            {
                ShowErrMsg(ex.Message);
                return null;
            }
            finally
            {
                Cursor.Current = cursor;
            }
        }

        /// <summary>
        /// Downloads an attachment's file from the server in blocks to the temporary folder and
        /// opens it with its program. False with statusMessage set when it could not be read.
        /// </summary>
        public bool OpenAttachmentWithProgress(Guid attachmentId, ref string statusMessage)
        {
            const int blockSize = 100000;
            MesaFile file = new MesaFile();
            file.MesaObjId = attachmentId;
            file.MesaObjType = AttachmentObjectType;
            string localPath = null;
            Cursor cursor = Cursor.Current;
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                System.IO.FileStream output = null;
                try
                {
                    do
                    {
                        CBRequest request = BuildRequest(RequestType.Get, RequestMethodId.GetFileRead, 2);
                        request.SetRequestParam(0, file);
                        request.SetRequestParam(1, blockSize);
                        CBResponse response;
                        if (!Request(request, 3, out response))
                        {
                            statusMessage = "The attachment could not be read from the server.";
                            return false;
                        }
                        byte[] data = response.GetRequestParam(0) as byte[];
                        int bytesRead = MesaUtilsBase.ParseInteger(response.GetRequestParam(1), 0);
                        MesaFile returned = response.GetRequestParam(2) as MesaFile;
                        if (returned != null)
                        {
                            returned.NextByte = file.NextByte;
                            file = returned;
                        }
                        if (output == null)
                        {
                            string name = string.IsNullOrEmpty(file.FileName) ? attachmentId.ToString() : System.IO.Path.GetFileName(file.FileName);
                            string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), attachmentId.ToString());
                            System.IO.Directory.CreateDirectory(folder);
                            localPath = System.IO.Path.Combine(folder, name);
                            output = System.IO.File.Create(localPath);
                        }
                        if (data == null || bytesRead <= 0)
                        {
                            break;
                        }
                        output.Write(data, 0, bytesRead);
                        file.NextByte += bytesRead;
                    }
                    while (file.NextByte < file.FileSize);
                }
                finally
                {
                    if (output != null)
                    {
                        output.Close();
                    }
                }
                System.Diagnostics.Process.Start(localPath);
                statusMessage = string.Empty;
                return true;
            }
            catch (Exception ex)
            {
                statusMessage = ex.Message;
                ShowErrMsg(ex.Message);
                return false;
            }
            finally
            {
                Cursor.Current = cursor;
            }
        }
    }
}
