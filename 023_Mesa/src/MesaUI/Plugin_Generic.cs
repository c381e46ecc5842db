using System;
using System.Drawing;
using System.Windows.Forms;
using Mesa;
using MesaUtilities;

namespace MesaUI
{
    /// <summary>
    /// Shows the fields of the record (label and value) for an object type the form designer has
    /// no layout of its own for. The detail and type views below show a part of the fields or add
    /// the commands of their type.
    /// </summary>
    public class Plugin_Generic : WinViewBase
    {
        private readonly Label lblName;
        private readonly ListView lvFields;

        public Plugin_Generic()
        {
            lblName = new Label { Dock = DockStyle.Top, Height = 24, Font = new Font(Font, FontStyle.Bold), TextAlign = ContentAlignment.MiddleLeft };
            lvFields = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, HeaderStyle = ColumnHeaderStyle.Nonclickable };
            lvFields.Columns.Add("Field", 180);
            lvFields.Columns.Add("Value", 320);
            Controls.Add(lvFields);
            Controls.Add(lblName);
        }

        /// <summary>
        /// The record shown; null before one is set or when it can't be read.
        /// </summary>
        protected MesaObject Record { get; private set; }

        public override void SetCurrentItem(Guid objectId)
        {
            base.SetCurrentItem(objectId);
            LoadRecord();
        }

        public override void RefreshMesaObject()
        {
            base.RefreshMesaObject();
            LoadRecord();
        }

        /// <summary>
        /// The form fields of the record's type this view lists; all of them here.
        /// </summary>
        protected virtual bool ShowsField(SchemaItem item)
        {
            return true;
        }

        /// <summary>
        /// Reads the record and lists its fields; a lookup or user field shows the name it points
        /// to, a long text its text.
        /// </summary>
        protected virtual void LoadRecord()
        {
            lvFields.Items.Clear();
            lblName.Text = string.Empty;
            Record = null;
            if (MesaApiUi == null || CurrentItem == Guid.Empty)
                return;

            MesaObject record = null;
            string error = MesaApiUi.MesaObjectGet(CurrentItem, ref record);
            if (error.Length > 0 || record == null)
            {
                lblName.Text = error;
                return;
            }

            Record = record;
            lblName.Text = record.Name;
            foreach (SchemaItem item in MesaApiUi.Schema.GetObjectFormItems(record.ObjectType))
            {
                if (!ShowsField(item) || !record.ContainsItem(item.ItemType))
                    continue;

                ListViewItem row = new ListViewItem(item.Label);
                row.SubItems.Add(FieldText(record, item));
                lvFields.Items.Add(row);
            }
        }

        private string FieldText(MesaObject record, SchemaItem item)
        {
            object value = record.GetDataRowVal(item.ItemType);
            if (value == null || value == DBNull.Value)
                return record.GetDataRowBulkValText(item.ItemType);
            if (value is Guid)
            {
                Guid id = (Guid)value;
                if (id == Guid.Empty)
                    return string.Empty;
                if (item.ItemType == (int)ObjectField.Owner || item.ItemType == (int)ObjectField.Creator)
                    return MesaApiUi.GetRoleName(id);
                NameGuidType target = MesaApiUi.GetNameGuidType(id);
                return target == null ? id.ToString() : target.Name;
            }
            return Convert.ToString(value);
        }
    }

    /// <summary>
    /// The view of a type whose layout is stored by the form designer under its name (the record
    /// form's fallback when a type names no view class).
    /// </summary>
    public class Plugin_Custom : Plugin_Generic
    {
    }

    /// <summary>
    /// The record's fields as a plain list: the view every type gets from the schema's plug-in
    /// map, and the one shown when the user asks for the object list form only.
    /// </summary>
    public class Plugin_ObjectList : Plugin_Generic
    {
    }

    public class Plugin_Company : Plugin_Generic
    {
        public Plugin_Company()
        {
            DesignedForObjectType = MesaTypesBase.Company;
        }
    }

    public class Plugin_Contact : Plugin_Generic
    {
        public Plugin_Contact()
        {
            DesignedForObjectType = MesaTypesBase.Contact;
        }
    }

    /// <summary>
    /// A company's fields as a page placed inside another view.
    /// </summary>
    public class Plugin_CompanyPager : Plugin_Generic
    {
        public Plugin_CompanyPager()
        {
            DesignedForObjectType = MesaTypesBase.Company;
            PagerControl = true;
        }
    }

    /// <summary>
    /// The address fields of the record.
    /// </summary>
    public class Plugin_AddressDetail : Plugin_Generic
    {
        protected override bool ShowsField(SchemaItem item)
        {
            return item.CtrlType == (int)ItemCtrlType.Address;
        }
    }

    /// <summary>
    /// The phone fields of the record.
    /// </summary>
    public class Plugin_PhoneDetail : Plugin_Generic
    {
        protected override bool ShowsField(SchemaItem item)
        {
            return item.CtrlType == (int)ItemCtrlType.Phone;
        }
    }

    /// <summary>
    /// The e-mail address fields of the record.
    /// </summary>
    public class Plugin_EMailAddressDetail : Plugin_Generic
    {
        protected override bool ShowsField(SchemaItem item)
        {
            return item.CtrlType == (int)ItemCtrlType.Email;
        }
    }
}
