/*
 * Defines the design-time controls placed on a plug-in form, and the designers that give some of
 * them an "Add Field Label" verb. Company, Phone and Email are PlugInBase subclasses that each
 * record the MesaUI prototype type they copy. Selector and CheckBox carry a FieldId and work out a
 * read-only FieldName from it only when FieldName is first read. Selector gets that name from
 * MesaSchema, while CheckBox gets it from the shell that PlugInDesigner exposes.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel.Design.Serialization;
using System.Security.Permissions;
using CBPresenter;
using Mesa;

namespace WelnoDex
{
    [System.ComponentModel.Designer(typeof(PlugInControlDesigner))]
    public class Company : PlugInBase
    {
        public Company()
        {
            // Only Company sets DesignedForObjectType here; Phone and Email leave it as PlugInBase
            // sets it.
            this.DesignedForObjectType = 3;
            // _plugInType names the MesaUI prototype this control copies; PlugInPool keys its
            // prototype instances by such types, and all three types used in this file are in its
            // map.
            _plugInType = typeof(MesaUI.Plugin_CompanyPager);
        }
    }

    [System.ComponentModel.Designer(typeof(PlugInControlDesigner))]
    public class Phone : PlugInBase
    {
        public Phone()
        {
            _plugInType = typeof(MesaUI.Plugin_PhoneDetail);
        }
    }

    [System.ComponentModel.Designer(typeof(PlugInControlDesigner))]
    public class Email : PlugInBase
    {
        public Email()
        {
            _plugInType = typeof(MesaUI.Plugin_EMailAddressDetail);
        }
    }

    /// <summary>
    /// The FullTrust demand is a code-access-security check applied to callers of this designer.
    /// </summary>
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
	public class GenericControlDesigner : TorlaroControlDesigner 
    {

        public GenericControlDesigner()
        {
        }
    }

    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
	public class PropertyLabelControlDesigner : TorlaroControlDesigner 
    {

        public PropertyLabelControlDesigner()
        {
        }

        public override DesignerVerbCollection Verbs
        {

            get
            {

                // A new verb collection is built on every read of Verbs, so the single verb always
                // points at this designer instance.
                return new DesignerVerbCollection(new DesignerVerb[] 
                    {  
                        new DesignerVerb("Add Field Label", new EventHandler(this.OnAddLabel))
                    });

            }

        }

        /// <summary>
        /// AddLabel comes from TorlaroControlDesigner, so the menu verb simply forwards to the
        /// shared base behaviour.
        /// </summary>
        private void OnAddLabel(object sender, EventArgs e)
        {
            AddLabel();
        }
    }

    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
	public class SelectorControlDesigner : TorlaroControlDesigner 
    {

        public SelectorControlDesigner()
        {
        }

        public override DesignerVerbCollection Verbs
        {

            get
            {

                return new DesignerVerbCollection(new DesignerVerb[] 
                    {  
                        new DesignerVerb("Add Field Label", new EventHandler(this.OnAddLabel))
                    });

            }

        }

        /// <summary>
        /// Same verb handling as PropertyLabelControlDesigner; both designers expose only the one
        /// "Add Field Label" verb.
        /// </summary>
        private void OnAddLabel(object sender, EventArgs e)
        {
            AddLabel();
        }
    }

    [System.ComponentModel.Designer(typeof(GenericControlDesigner))]
    public class Button : System.Windows.Forms.Button
    {
    }

    /// <summary>
    /// A UserControl that wraps one docked ComboBox and holds the field binding data shown in the
    /// property grid.
    /// </summary>
    [System.ComponentModel.Designer(typeof(SelectorControlDesigner))]
    public class Selector : System.Windows.Forms.UserControl, ICBDesignerControl
    {
        string _fieldId;
        private string _fieldName = string.Empty;
        [System.ComponentModel.Browsable(true),
        System.ComponentModel.Category("Information"),
        System.ComponentModel.DisplayName("Field ID")]
        public string FieldId
        {
            get { return _fieldId; }
            set { _fieldId = value; }
        }

        [System.ComponentModel.ReadOnly(true),
        System.ComponentModel.Browsable(true),
        System.ComponentModel.Category("Information"),
        System.ComponentModel.DesignOnly(true),
        System.ComponentModel.DisplayName("Field name"),
        System.ComponentModel.Description("The field name")]
        public string FieldName
        {
            get
            {
                // The name is computed lazily on first read. If the lookup yields null or an empty
                // string, it is recomputed on every later read.
                if (string.IsNullOrEmpty(_fieldName))
                {
                    SetFieldName();
                }
                return _fieldName;
            }
        }

        private string _nullText;
        private System.Windows.Forms.ComboBox _comboBox;

        [System.ComponentModel.Browsable(true)]
        public string NullText
        {
            get { return _nullText; }
            set 
            { 
                _nullText = value;
                if (_comboBox != null)
                {
                    // NullText is pushed into the combo as its current text, so later typing in
                    // the combo replaces it without changing _nullText.
                    _comboBox.Text = value;
                }
            }
        }

        private void SetFieldName()
        {
            int objectType, entityType, fieldName;
            // ParseFieldId splits the FieldId string into three numbers, and only objectType and
            // entityType are used for the label.
            Mesa.MesaSchema.Instance.ParseFieldId(_fieldId, out objectType, out entityType, out fieldName);
            _fieldName = Mesa.MesaSchema.Instance.ItemLabelGet(objectType, entityType);
        }

        public Selector()
        {
            _comboBox = new ComboBox();
            _comboBox.Location = new System.Drawing.Point(0, 0);
            // Docking with Fill makes the combo resize with the Selector, so the Location set
            // above has no lasting effect.
            _comboBox.Dock = DockStyle.Fill;
            // DropDown style lets the user type free text as well as pick from the list.
            _comboBox.DropDownStyle = ComboBoxStyle.DropDown;
            Controls.Add(_comboBox);
        }
    }

    /// <summary>
    /// Mask adds nothing to Numeric except using NumericControlDesigner at design time.
    /// </summary>
    [System.ComponentModel.Designer(typeof(NumericControlDesigner))]
    public class Mask : Numeric
    {
    }
    [System.ComponentModel.Designer(typeof(GenericControlDesigner))]
    public class Generic : System.Windows.Forms.TextBox
    {
    }

    /// <summary>
    /// Built on Mesa.YesNoBox, with the same FieldId/FieldName pattern as Selector, but it takes
    /// the name from the shell instead of from MesaSchema.
    /// </summary>
    [System.ComponentModel.Designer(typeof(TextControlDesigner))]
    public class CheckBox : Mesa.YesNoBox, ICBDesignerControl
    {
        string _fieldId;
        private string _fieldName = string.Empty;
        [System.ComponentModel.Browsable(true),
        System.ComponentModel.Category("Information"),
        System.ComponentModel.DisplayName("Field ID")]
        public string FieldId
        {
            get { return _fieldId; }
            set { _fieldId = value; }
        }

        [System.ComponentModel.ReadOnly(true),
        System.ComponentModel.Browsable(true),
        System.ComponentModel.Category("Information"),
        System.ComponentModel.DesignOnly(true),
        System.ComponentModel.DisplayName("Field name"),
        System.ComponentModel.Description("The field name")]
        public string FieldName
        {
            get
            {
                if (string.IsNullOrEmpty(_fieldName))
                {
                    SetFieldName();
                }
                return _fieldName;
            }
        }

        private void SetFieldName()
        {
            int objectType, entityType, fieldName;
            Mesa.MesaSchema.Instance.ParseFieldId(_fieldId, out objectType, out entityType, out fieldName);
            // If PlugInDesigner.Shell is null, _fieldName stays empty, so the next FieldName read
            // tries the lookup again.
            Shell sh = PlugInDesigner.Shell;
            if (sh != null)
                _fieldName = sh.GetItemName(objectType, entityType);
        }
    }
}
