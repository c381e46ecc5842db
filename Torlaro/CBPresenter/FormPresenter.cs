using System;
using System.Data;
using Mesa;
using MesaUtilities;

namespace CBPresenter
{
    /// <summary>
    /// The presenter of a record form's view (WinViewBase.Controller): it reads the view's record as
    /// the API hands it (GetObjectData, with the user's right to edit it), shows it in the view's
    /// MesaControlBase controls through a MesaControlMgr (read-only without the right), saves what
    /// the user changed (MesaObjectSave), and puts the loaded values back.
    /// </summary>
    public class FormPresenter : IFormPresenter
    {
        private readonly WinViewBase view;
        private readonly MesaApiUi mesaApiUi;
        private readonly MesaControlMgr controls;
        private MesaObject record;
        private bool canEdit;

        public FormPresenter(WinViewBase view, MesaApiUi mesaApiUi)
        {
            this.view = view;
            this.mesaApiUi = mesaApiUi;
            controls = new MesaControlMgr(view, 32);
            controls.SetApi(mesaApiUi);
        }

        #region the shown record

        public object GetValue(int itemType)
        {
            return MesaControlBase.GetItemValue(record, itemType);
        }

        /// <summary>
        /// The owner (5) and access level (10) come from a security change already stored
        /// (MAWT_Notify_Security) and are taken as stored; any other item is a change to save.
        /// </summary>
        public void SetValue(int itemType, object value)
        {
            if (record == null)
            {
                return;
            }
            controls.UpdateMesaObjectFromCtrls(view, ref record);
            if (itemType == (int)ObjectField.Owner)
            {
                record.OwnerId = MesaUtilsBase.ParseGuid(value);
                TakeStoredProperties();
            }
            else if (itemType == (int)ObjectField.AccessLevel)
            {
                record.Access = MesaUtilsBase.ParseEnumerator<AccessLevel>(value, record.Access);
                TakeStoredProperties();
            }
            else
            {
                MesaObjectWorker.SetItem(ref record, itemType, value);
            }
            controls.Show(view, record);
        }

        public AccessLevel AccessLevel
        {
            get { return record == null ? AccessLevel.None : record.Access; }
        }

        /// <summary>The name of the shown record; setting it takes a rename already stored.</summary>
        public string Name
        {
            get { return record == null ? string.Empty : record.Name; }
            set { TakeStored(NameGuidTypeChanges.NameChanged, new NameGuidType(value, Guid.Empty, 0, 0, false)); }
        }

        public int SubType
        {
            get { return record == null ? 0 : record.SubType; }
            set { TakeStored(NameGuidTypeChanges.SubtypeChanged, new NameGuidType(string.Empty, Guid.Empty, 0, value, false)); }
        }

        public bool Inactive
        {
            get { return record != null && record.Inactive; }
            set { TakeStored(NameGuidTypeChanges.InactiveChanged, new NameGuidType(string.Empty, Guid.Empty, 0, 0, value)); }
        }

        /// <summary>Takes a name, sub type or state change of the shown record stored elsewhere.</summary>
        public void Update(NameGuidTypeChange nameTypeChange)
        {
            if (record != null && nameTypeChange != null && nameTypeChange.NameType != null && nameTypeChange.NameType.GuidId == record.ObjectId)
            {
                TakeStored((NameGuidTypeChanges)nameTypeChange.Changes, nameTypeChange.NameType);
            }
        }

        /// <summary>
        /// Writes the changed name, sub type or state into the record as its stored values (the
        /// user's edits stay pending) and shows the record again.
        /// </summary>
        private void TakeStored(NameGuidTypeChanges changes, NameGuidType stored)
        {
            if (record == null)
            {
                return;
            }
            controls.UpdateMesaObjectFromCtrls(view, ref record);
            if ((changes & NameGuidTypeChanges.NameChanged) != 0)
            {
                record.Name = stored.Name ?? string.Empty;
                MesaObjectWorker.SetItem(ref record, (int)ObjectField.Name, record.Name);
                record.GetDataRow((int)ObjectField.Name).AcceptChanges();
            }
            if ((changes & NameGuidTypeChanges.SubtypeChanged) != 0)
            {
                record.SubType = stored.SubType;
            }
            if ((changes & NameGuidTypeChanges.InactiveChanged) != 0)
            {
                record.Inactive = stored.Inactive;
            }
            TakeStoredProperties();
            controls.Show(view, record);
        }

        /// <summary>The properties row as it is now is the stored one.</summary>
        private void TakeStoredProperties()
        {
            record.DSMesaObject.Tables["properties"].AcceptChanges();
            record.SetOldValues();
        }

        #endregion

        #region record commands

        /// <summary>Reads the view's record and shows it; nothing is shown when it can't be read.</summary>
        public void Open()
        {
            bool edit = false;
            DataSet data = (mesaApiUi == null || view.CurrentItem == Guid.Empty) ? null : mesaApiUi.GetObjectData(view.CurrentItem, out edit);
            record = RecordOf(data);
            canEdit = edit && record != null;
            Show();
        }

        /// <summary>Writes what the user changed in the record; an error is shown and the changes stay.</summary>
        public void Save()
        {
            if (record == null || !canEdit)
            {
                return;
            }
            controls.UpdateMesaObjectFromCtrls(view, ref record);
            if (!record.HasChanges())
            {
                return;
            }
            string err = mesaApiUi.MesaObjectSave(ref record);
            if (err.Length > 0)
            {
                MesaUtils.ShowErrMsg(err);
            }
        }

        /// <summary>
        /// A record was deleted (the form passes the API's delete notice on): when the server no
        /// longer has the shown record, it is let go with its unsaved changes.
        /// </summary>
        public void Delete()
        {
            if (record != null && mesaApiUi.MesaObjectGetNameType(record.ObjectId) == null)
            {
                record = null;
                canEdit = false;
                Show();
            }
        }

        /// <summary>Drops the user's changes: the record's loaded values are shown again.</summary>
        public void Reset()
        {
            if (record != null)
            {
                record.AbortChanges();
            }
            Show();
        }

        public void UserOptionsChanged()
        {
            if (record != null)
            {
                controls.UpdateMesaObjectFromCtrls(view, ref record);
            }
            Show();
        }

        /// <summary>The record form has no actions of its own; its type's commands go the ribbon's way.</summary>
        public bool DoActionByKey(string actionKey)
        {
            return false;
        }

        #endregion

        /// <summary>Shows the record in the view's controls, read-only without the right to edit it.</summary>
        private void Show()
        {
            controls.Show(view, record);
            SetReadOnly(view, !canEdit);
        }

        private static void SetReadOnly(System.Windows.Forms.Control parent, bool readOnly)
        {
            foreach (System.Windows.Forms.Control control in parent.Controls)
            {
                MesaControlBase field = control as MesaControlBase;
                if (field != null)
                {
                    field.ReadOnly = readOnly;
                }
                else
                {
                    SetReadOnly(control, readOnly);
                }
            }
        }

        /// <summary>
        /// The record of GetObjectData's tables: its Properties row, its Fields (type, val) and
        /// Lookups (itemtype, objectid) as items with the name as item 1026, its BulkFields (type,
        /// valtext) as bulk items. Null without a Properties row.
        /// </summary>
        private static MesaObject RecordOf(DataSet data)
        {
            if (!MesaUtilsBase.DSHasTableAndRowCount(data, "Properties"))
            {
                return null;
            }
            DataSet objectData = new DataSet("MesaObject");
            DataTable properties = data.Tables["Properties"].Copy();
            properties.TableName = "properties";
            objectData.Tables.Add(properties);
            DataTable items = objectData.Tables.Add("items");
            items.Columns.Add("type", typeof(int));
            items.Columns.Add("val", typeof(object));
            DataTable bulk = objectData.Tables.Add("itemsbulk");
            bulk.Columns.Add("type", typeof(int));
            bulk.Columns.Add("valimage", typeof(byte[]));
            bulk.Columns.Add("valtext", typeof(string));

            if (properties.Columns.Contains("name"))
            {
                items.Rows.Add((int)ObjectField.Name, properties.Rows[0]["name"]);
            }
            CopyItems(data, "Fields", "type", "val", items, "val");
            CopyItems(data, "Lookups", "itemtype", "objectid", items, "val");
            CopyItems(data, "BulkFields", "type", "valtext", bulk, "valtext");
            return new MesaObject(objectData);
        }

        private static void CopyItems(DataSet data, string tableName, string typeColumn, string valueColumn, DataTable target, string targetColumn)
        {
            DataTable source = data.Tables.Contains(tableName) ? data.Tables[tableName] : null;
            if (source == null || !source.Columns.Contains(typeColumn) || !source.Columns.Contains(valueColumn))
            {
                return;
            }
            foreach (DataRow row in source.Rows)
            {
                DataRow item = target.NewRow();
                item["type"] = MesaUtilsBase.ParseInteger(row[typeColumn], 0);
                item[targetColumn] = row[valueColumn];
                target.Rows.Add(item);
            }
        }
    }
}
