using System;
using System.Drawing;
using System.Windows.Forms;
using CBPresenter;
using Mesa;
using MesaUtilities;

namespace MesaUI
{
    /// <summary>
    /// Shows the fields of the record (label and value) for an object type the form designer has
    /// no layout of its own for: a row of a field label and a MesaTextCtrl per form field of the
    /// type, which the view's presenter fills, applies and saves. The detail and type views below
    /// show a part of the fields or add the commands of their type.
    /// </summary>
    public class Plugin_Generic : WinViewBase
    {
        private const int RowHeight = 24;
        private const int LabelWidth = 150;

        /// <summary>
        /// The object type of the view; setting another one lays out the fields of that type.
        /// </summary>
        public override int DesignedForObjectType
        {
            get { return base.DesignedForObjectType; }
            set
            {
                if (value != base.DesignedForObjectType)
                {
                    base.DesignedForObjectType = value;
                    AddFieldRows();
                }
            }
        }

        /// <summary>
        /// The form fields of the record's type this view lists; all of them here.
        /// </summary>
        protected virtual bool ShowsField(SchemaItem item)
        {
            return true;
        }

        /// <summary>
        /// One row per shown form field of the type: its label ("lbl" and the item type) and its
        /// value ("fld" and the item type), the names the designer stores a layout under.
        /// </summary>
        private void AddFieldRows()
        {
            SuspendLayout();
            for (int i = Controls.Count - 1; i >= 0; i--)
            {
                if (Controls[i] is FieldLabel || Controls[i] is MesaControlBase)
                {
                    Controls[i].Dispose();
                }
            }
            // Room for a label and a value of some width, which grows with the view.
            Width = Math.Max(Width, LabelWidth + 342);
            int top = 8;
            foreach (SchemaItem item in MesaSchema.Instance.GetObjectFormItems(DesignedForObjectType))
            {
                if (!ShowsField(item))
                {
                    continue;
                }
                string fieldId = MesaSchema.Instance.BuildFieldId(DesignedForObjectType, item.ItemType);
                FieldLabel label = new FieldLabel { Name = "lbl" + item.ItemType, Location = new Point(8, top + 3), Size = new Size(LabelWidth, RowHeight - 6), AutoEllipsis = true };
                label.FieldId = fieldId;
                MesaTextCtrl field = new MesaTextCtrl { Name = "fld" + item.ItemType, FieldId = fieldId, ItemValueType = item.ItemType, TabIndex = Controls.Count };
                field.SetBounds(LabelWidth + 14, top, ClientSize.Width - LabelWidth - 22, field.Height);
                field.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
                Controls.Add(label);
                Controls.Add(field);
                top += RowHeight + 2;
            }
            ResumeLayout();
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
