using System;
using System.Windows.Forms;
using Mesa;
using MesaUtilities;

namespace MesaUI
{
    /// <summary>A plugin or layout asks its host for work (a MesaWorkEventArgs).</summary>
    public delegate void MesaPluginWorkEventHandler(object sender, EventArgs e);

    /// <summary>
    /// A field control of a form layout: the field it shows (field id "[objectType],itemType") and
    /// its value.
    /// </summary>
    public interface ICBControl
    {
        string FieldId { get; set; }
        int ItemType { get; }
        object Value { get; set; }
    }

    /// <summary>A check of a form field; IsValid runs it and marks the field when it fails.</summary>
    public interface IFieldValidator
    {
        bool IsValid { get; }
    }

    /// <summary>The field must have a value.</summary>
    public class RequiredFieldValidator : IFieldValidator
    {
        private static readonly ErrorProvider errorProvider = new ErrorProvider();

        public CBControlBase ControlToValidate { get; set; }

        public bool IsValid
        {
            get
            {
                ICBControl fieldControl = ControlToValidate as ICBControl;
                object value = fieldControl != null ? fieldControl.Value : null;
                bool valid = value != null && value != DBNull.Value && value.ToString().Trim().Length > 0;
                if (ControlToValidate != null)
                {
                    errorProvider.SetError(ControlToValidate, valid ? string.Empty : "A value is required.");
                }
                return valid;
            }
        }
    }

    /// <summary>
    /// Base of the layout's field editors: a text box for the field's value.
    /// </summary>
    public class CBTextFieldControl : CBControlBase, ICBControl
    {
        protected readonly TextBox textBox = new TextBox();

        public CBTextFieldControl()
        {
            textBox.Dock = DockStyle.Fill;
            Controls.Add(textBox);
            Height = textBox.PreferredHeight;
        }

        public int ItemType
        {
            get
            {
                int objectType, itemType, subObjectType;
                MesaSchema.Instance.ParseFieldId(FieldId, out objectType, out itemType, out subObjectType);
                return itemType;
            }
        }

        public virtual object Value
        {
            get { return textBox.Text; }
            set { textBox.Text = value == null || value == DBNull.Value ? string.Empty : value.ToString(); }
        }
    }

    /// <summary>A field shown read-only (record properties such as created or owner).</summary>
    public class CBPropertyLabel : CBTextFieldControl
    {
        public CBPropertyLabel()
        {
            textBox.ReadOnly = true;
        }
    }

    /// <summary>A phone number field.</summary>
    public class PhoneControl : CBTextFieldControl
    {
    }

    /// <summary>An e-mail address field.</summary>
    public class EmailControl : CBTextFieldControl
    {
    }

    /// <summary>
    /// A field that refers to a record: the name is typed or the record chosen in the Lookup that the
    /// "..." button beside the box opens; the chosen record is NameGuidTypeValue.
    /// </summary>
    public partial class LookupCtrl : CBTextFieldControl
    {
        private NameGuidType nameGuidTypeValue;
        private NameGuidType parent;
        private int objectType = -1;
        private MesaApiUi mesaApiUi;
        private readonly Button btnLookup = new Button() { Text = "...", Width = 24, Dock = DockStyle.Right, UseVisualStyleBackColor = true };

        public LookupCtrl()
        {
            textBox.TextChanged += delegate { OnValueChanged(); };
            btnLookup.Click += new EventHandler(OnLookup);
            Controls.Add(btnLookup);
        }

        /// <summary>
        /// Opens the Lookup, which gives the chosen record through SetValue. A record of the same
        /// name changes no text, so ValueChanged is raised on OK.
        /// </summary>
        private void OnLookup(object sender, EventArgs e)
        {
            using (Lookup lookup = new Lookup(mesaApiUi ?? AppMain.mesaApiUi, parent != null ? parent.GuidId : Guid.Empty, this))
            {
                lookup.AllowFromLinked = AllowFromLinked;
                if (lookup.ShowDialog(this) == DialogResult.OK)
                {
                    OnValueChanged();
                }
            }
        }

        public bool AllowHierarchy { get; set; } = true;
        public bool AllowFromLinked { get; set; } = true;
        public bool AllowGoto { get; set; } = true;

        /// <summary>Raised when the chosen record or the typed name changes.</summary>
        public event EventHandler ValueChanged;

        /// <summary>The record the field belongs to, its object type and the API the Lookup uses.</summary>
        public void Initialize(NameGuidType parent, int objectType, MesaApiUi mesaApiUi)
        {
            this.parent = parent;
            this.objectType = objectType;
            this.mesaApiUi = mesaApiUi;
        }

        /// <summary>
        /// The object type the field looks up: the schema's look-up type of the field, else the
        /// object type it was initialized with.
        /// </summary>
        public int LookupType
        {
            get
            {
                if (!string.IsNullOrEmpty(FieldId))
                {
                    int fieldObjectType, itemType, subObjectType;
                    MesaSchema.Instance.ParseFieldId(FieldId, out fieldObjectType, out itemType, out subObjectType);
                    SchemaItem item = MesaSchema.Instance.ItemGet(fieldObjectType, itemType);
                    if (item != null && item.LookupType > 0)
                    {
                        return item.LookupType;
                    }
                }
                return objectType;
            }
        }

        /// <summary>Choosing this record would make the record refer to itself.</summary>
        public bool IsCircularReference(Guid objectId)
        {
            return parent != null && objectId != Guid.Empty && parent.GuidId == objectId;
        }

        public void SetValue(NameGuidType value)
        {
            NameGuidTypeValue = value;
        }

        private void OnValueChanged()
        {
            if (ValueChanged != null)
            {
                ValueChanged(this, EventArgs.Empty);
            }
        }

        public NameGuidType NameGuidTypeValue
        {
            get
            {
                // A typed name that differs from the chosen record's is a new name without a record.
                if (nameGuidTypeValue != null && nameGuidTypeValue.Name == textBox.Text)
                {
                    return nameGuidTypeValue;
                }
                return textBox.Text.Length > 0 ? new NameGuidType(textBox.Text, -1) : null;
            }
            set
            {
                nameGuidTypeValue = value;
                textBox.Text = value != null ? value.Name : string.Empty;
            }
        }

        public override object Value
        {
            get { return NameGuidTypeValue; }
            set
            {
                if (value is NameGuidType)
                {
                    NameGuidTypeValue = (NameGuidType)value;
                }
                else
                {
                    nameGuidTypeValue = null;
                    base.Value = value;
                }
            }
        }
    }

    /// <summary>
    /// The class (sub type) of a record: a list of the sub types of its object type, the value the
    /// chosen sub type id.
    /// </summary>
    public class MesaClassSelector : CBControlBase, ICBControl
    {
        private readonly ComboBox comboBox = new ComboBox();

        public MesaClassSelector()
        {
            comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBox.Dock = DockStyle.Fill;
            Controls.Add(comboBox);
            Height = comboBox.PreferredHeight;
        }

        /// <summary>Lists the sub types of the object type (parent is not used by this list).</summary>
        public void Initialize(NameGuidType parent, int objectType, MesaApiUi mesaApiUi)
        {
            comboBox.Items.Clear();
            if (mesaApiUi == null || !mesaApiUi.LoggedIn)
            {
                return;
            }
            foreach (SchemaSubType subType in mesaApiUi.Schema.SubTypeArrayGet(objectType, -1, MesaSchema.SubTypeDepth.Leaves, false))
            {
                comboBox.Items.Add(subType);
            }
            if (comboBox.Items.Count > 0)
            {
                comboBox.SelectedIndex = 0;
            }
        }

        public int ItemType
        {
            get { return 2; }
        }

        public object Value
        {
            get
            {
                SchemaSubType subType = comboBox.SelectedItem as SchemaSubType;
                return subType != null ? (object)subType.Id : null;
            }
            set
            {
                int id = MesaUtilsBase.ParseInteger(value, -1);
                foreach (SchemaSubType subType in comboBox.Items)
                {
                    if (subType.Id == id)
                    {
                        comboBox.SelectedItem = subType;
                    }
                }
            }
        }
    }
}
