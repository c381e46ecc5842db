/*
 * Links the host application to a form-designer shell and defines the controls and design-time
 * designers used on its surface. Designer opens a modal Shell for an object type and reports
 * whether anything changed, or passes a plug-in view to PlugInDesigner for customization. The
 * control designers filter each control's property grid against per-type field property info. They
 * also add "Design" and "Add Field Label" verbs that call into the static PlugInDesigner.Shell.
 * The controls hold a field ID and resolve their display name and data type lazily, through the
 * schema's ParseFieldId and that same shell, so these stay unresolved until a shell is available.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Design;
using System.ComponentModel.Design; 
using System.Security.Permissions;
using System.Collections;

using Mesa;
using CBPresenter;


namespace WelnoDex
{
	/// <summary>
	/// Entry point for the host: it wraps the UI API object given at construction and passes it to
	/// every Shell it opens.
	/// </summary>
	public class Designer
	{
        /// <summary>
        /// Set once in the constructor and passed unchanged to each Shell created by
        /// LaunchDesigner.
        /// </summary>
        private MesaApiUi _mesaApiUi;

        #region public functions
        ///-------------------------------------------
		/// <summary>
		/// Constructor
		/// </summary>
        ///-------------------------------------------
        public Designer(MesaApiUi mesaApiUi)
		{
            _mesaApiUi = mesaApiUi;
		}

        ///-------------------------------------------
		/// <summary>
		/// LaunchDesigner
		/// Returns true if layout was changed
		/// </summary>
		/// <param name="parentWindow"></param>
		/// <returns></returns>
        ///-------------------------------------------
        public bool LaunchDesigner(IWin32Window parentWindow)
        {
            // Object type 0 is passed through to the Shell as the initial object type.
            return LaunchDesigner(parentWindow, 0);
        }

        ///-------------------------------------------
        /// <summary>
        /// Returns true if was changed
        /// </summary>
        /// <param name="parentWindow"></param>
        /// <param name="objectType"></param>
        /// <returns></returns>
        ///-------------------------------------------
        public bool LaunchDesigner(IWin32Window parentWindow, int objectType)
        {
            // A new Shell is built on every call, so its Touched state starts fresh for each
            // launch.
            Shell shell = new Shell(_mesaApiUi, objectType);

            // With no owner window, the dialog is shown unowned rather than failing.
            if (parentWindow != null)
            {
                shell.ShowDialog(parentWindow);
            }
            else
            {
                shell.ShowDialog();
            }

            // ShowDialog blocks until the shell closes, so Touched reflects everything done during
            // that session.
            return shell.Touched;
        }

        ///-------------------------------------------
        /// <summary>
        /// Customizes a plugin view
        /// </summary>
        /// <param name="plugIn"></param>
        /// <returns></returns>
        ///-------------------------------------------
        public static int Customize(WinViewBase plugIn, MesaApiUi mesaApiUi, CustomPlugInList customPlugInList)
        {
            // A null view is rejected with -1 before any designer is created. Callers must treat
            // -1 as "not customized".
            if (plugIn == null) return -1;

            PlugInDesigner pd = new PlugInDesigner(mesaApiUi, customPlugInList);
            // Any other return value is whatever PlugInDesigner.Customize reports for this view.
            return pd.Customize(plugIn);
        }

        ///-------------------------------------------
        /// <summary>
        /// Determines whether the specified object type can be designed.
        /// </summary>
        /// <param name="objectType"></param>
        /// <returns></returns>
        ///-------------------------------------------
        public static bool CanDesign(int objectType)
        {
            // Pure delegation: the answer comes entirely from OpenDialog's own list of designable
            // types.
            return OpenDialog.CanDesign(objectType);
        }
        #endregion
	}


    #region Control Designers
    /// <summary>
    /// Base designer for all field controls. It trims the property grid down to the properties
    /// listed for the control's runtime type and provides the shared smart-tag and field-label
    /// helpers that the derived designers use in their verbs.
    /// </summary>
    [PermissionSet(SecurityAction.Demand,Name="FullTrust")]
    public class TorlaroControlDesigner : ControlDesigner
    {
        public TorlaroControlDesigner()
        {
        }

        /// <summary>
        /// Replaces a property descriptor with one marked Browsable(false), keeping the name and
        /// type. If the dictionary yields null for the name, for example because the property was
        /// already removed, nothing happens.
        /// </summary>
        private void SetNotBrowsable(IDictionary properties, string strPropName)
        {
            PropertyDescriptor oldProp = (PropertyDescriptor)properties[strPropName];
            if (oldProp == null) return;

            // The new descriptor is created against the control's runtime type, so it still binds
            // to the real property on the control.
            PropertyDescriptor newProp = TypeDescriptor.CreateProperty(Control.GetType(), oldProp.Name,
                oldProp.PropertyType, new Attribute[]{new BrowsableAttribute(false)});

            // The old entry is removed first, because IDictionary.Add throws when the key already
            // exists.
            if (properties.Contains(oldProp.Name)) properties.Remove(oldProp.Name);
            properties.Add(oldProp.Name, newProp);
        }

        /// <summary>
        /// Runs in three passes. The first pass only reads the dictionary and records decisions in
        /// lists, because adding or removing entries while enumerating an IDictionary invalidates
        /// the enumerator. Removals are applied next, then the promoted Appearance sub-properties
        /// are added, and hiding comes last, so it can also reach the promoted sub-properties.
        /// </summary>
        protected override void PreFilterProperties(IDictionary properties)
        {
            ArrayList propsToDelete = new ArrayList();              // ArrayList of property names to be removed
            ArrayList appearanceProps = new ArrayList();            // Properties to add that have
                //  CategoryAttribute("Appearance")
            ArrayList categories = new ArrayList();
            ArrayList notBrowsable = new ArrayList();               // Array of property names that should not be
                //  visible in the proeprty grid.  These are usually
                //  native properties whose base class implementation
                //  don't have the correct attributes.

            foreach(DictionaryEntry prop in properties)
            {
                // Properties already hidden are left untouched. They are neither removed nor
                // checked against the field info.
                if (((PropertyDescriptor)prop.Value).IsBrowsable == true)
                {
                    // The lookup key is the full runtime type name, e.g. "WelnoDex.TextEditor". A
                    // subclass needs its own entries and does not inherit those of Text.
                    FieldPropInfo fpi = FieldProperties.Singleton.GetPropertyInfo(
                        Control.GetType().ToString(), (string)prop.Key);

                    // No entry for this type and property means the property is dropped from the
                    // grid entirely. For example, a TextEditor property with no info under
                    // "WelnoDex.TextEditor" disappears, even when Text has an entry for it.
                    if (fpi == null)
                    {
                        propsToDelete.Add(prop.Key);
                    }
                    else if (fpi._browsable == false)
                    {
                        // Listed but flagged not browsable: the property stays in the dictionary
                        // and is hidden in the last pass.
                        notBrowsable.Add((string)prop.Key);
                    }

                    // The Appearance property is still removed if it has no info of its own, but
                    // its children are processed regardless. They can therefore surface as
                    // top-level properties even when their parent is gone.
                    if ((string)prop.Key == "Appearance")		// Handle Appearance separately...
                    {
                        foreach (PropertyDescriptor subProp in ((PropertyDescriptor)prop.Value).GetChildProperties())
                        {
                            // Sub-properties are looked up in a separate appearance table keyed by
                            // the same runtime type name.
                            FieldPropInfo fpi2 = FieldProperties.Singleton.GetAppearancePropInfo(
                                Control.GetType().ToString(), subProp.Name);

                            // Only sub-properties with an appearance entry are promoted. The
                            // others are silently omitted from the grid.
                            if (fpi2 != null)
                            {
                                appearanceProps.Add(subProp);
                                if (fpi2._browsable == false)
                                {
                                    notBrowsable.Add(subProp.Name);
                                }
                            }
                        }
                    }
                }
            }

            // The Contains check covers keys already gone. Removing them here, before the
            // additions, lets an Appearance child reuse a name whose parent-level entry was just
            // deleted.
            foreach (string prop in propsToDelete)
            {
                if (properties.Contains(prop)) properties.Remove(prop);
            }

            // Each promoted child is added once under its own name, carrying only a
            // CategoryAttribute("Appearance").
            foreach (PropertyDescriptor appearanceProp in appearanceProps)
            {
                // An existing property of the same name wins, and the child is skipped.
                // typeof(Label) here binds to this namespace's Label class, not the Windows Forms
                // one.
                if (!properties.Contains(appearanceProp.Name))
                    properties.Add(appearanceProp.Name, TypeDescriptor.CreateProperty(typeof(Label),
                        appearanceProp.Name, appearanceProp.PropertyType,
                        new Attribute[]{new CategoryAttribute("Appearance")}));
            }

            // Applied after the additions, so promoted appearance children flagged not browsable
            // are hidden too.
            foreach (string strProp in notBrowsable)
            {
                SetNotBrowsable(properties, strProp);
            }
        }

        /// <summary>
        /// Closes the control's smart-tag panel if the design surface offers the designer-action UI
        /// service. Without that service it does nothing.
        /// </summary>
        protected void HideSmartTag()
        {
            DesignerActionUIService svc =
                (DesignerActionUIService)GetService(typeof(DesignerActionUIService));

            // Outside a full design host the service can be absent, hence the null check.
            if (svc != null)
            {
                svc.HideUI(Control);
            }
        }

        /// <summary>
        /// Shared action behind the "Add Field Label" verbs. It returns false without adding a
        /// label when no IDesignerHost service is available.
        /// </summary>
        protected bool AddLabel()
        {
            // The smart tag is closed first, so the panel does not stay open over the label being
            // added.
            HideSmartTag();

            IDesignerHost DE = (IDesignerHost) GetService(typeof(IDesignerHost));

            if (DE == null) return false;

            // Label creation itself is delegated to the static shell, which receives the control
            // the label is for.
            PlugInDesigner.Shell.AddControlLabel(Control);

            return true;
        }
    }

    ///---------------------------------------------
    /// <summary>
    /// PlugInControlDesigner
    /// </summary>
    ///---------------------------------------------
    [PermissionSet(SecurityAction.Demand,Name="FullTrust")]
    public class PlugInControlDesigner : TorlaroControlDesigner
    {
        public PlugInControlDesigner()
        {
        }

        /// <summary>
        /// A new verb collection is built on every access, holding the single "Design" verb.
        /// </summary>
        public override DesignerVerbCollection Verbs
        {
            get
            {
                DesignerVerbCollection fieldVerbs = new DesignerVerbCollection();
                fieldVerbs.Add(new DesignerVerb("Design", new EventHandler(OnDesignVerb)));

                return fieldVerbs;
            }
        }

        /// <summary>
        /// The base handler runs first, so normal designer mouse handling still happens. A
        /// double-click on a plug-in control then additionally opens the plug-in design surface.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            base.WndProc (ref m);

            // The window message ID is compared after casting the enum value to int, because
            // Message.Msg is an int.
            if (m.Msg == (int)Values.WindowsMessages.WM_LBUTTONDBLCLK) 
            {
                if (Control is PlugInBase)
                {
                    PlugInDesigner.Shell.DesignPlugIn((PlugInBase)Control);
                }
            }
        }

        /// <summary>
        /// Does the same work as the double-click path, but first closes the smart tag from which
        /// the verb was chosen.
        /// </summary>
        private void OnDesignVerb(object sender, EventArgs e)
        {
            HideSmartTag();
            if (Control is PlugInBase)
            {
                PlugInDesigner.Shell.DesignPlugIn((PlugInBase)Control);
            }
        }
    }

    ///---------------------------------------------
    /// <summary>
    /// NumericControlDesigner
    /// </summary>
    ///---------------------------------------------
    [PermissionSet(SecurityAction.Demand,Name="FullTrust")]
    public class NumericControlDesigner : TorlaroControlDesigner
    {
        public NumericControlDesigner()
        {
        }

        /// <summary>
        /// Numeric, date and text designers share this pattern: one "Add Field Label" verb whose
        /// handler calls the base AddLabel and ignores its bool result.
        /// </summary>
        public override DesignerVerbCollection Verbs
        {
            get
            {
                DesignerVerbCollection fieldVerbs = new DesignerVerbCollection();
                fieldVerbs.Add(new DesignerVerb("Add Field Label", new EventHandler(OnAddLabel)));

                return fieldVerbs;
            }
        }

        private void OnAddLabel(object sender, EventArgs e)
        {
            AddLabel();
        }
    }

    ///---------------------------------------------
    /// <summary>
    /// DateControlDesigner
    /// </summary>
    ///---------------------------------------------
    [PermissionSet(SecurityAction.Demand,Name="FullTrust")]
    public class DateControlDesigner : TorlaroControlDesigner
    {
        public DateControlDesigner()
        {
        }

        /// <summary>
        /// Offers the same single verb as the numeric designer, for the date controls.
        /// </summary>
        public override DesignerVerbCollection Verbs
        {
            get
            {
                DesignerVerbCollection fieldVerbs = new DesignerVerbCollection();
                fieldVerbs.Add(new DesignerVerb("Add Field Label", new EventHandler(OnAddLabel)));

                return fieldVerbs;
            }
        }

        private void OnAddLabel(object sender, EventArgs e)
        {
            AddLabel();
        }
    }

    ///---------------------------------------------
    /// <summary>
    /// TextControlDesigner
    /// </summary>
    ///---------------------------------------------
    [PermissionSet(SecurityAction.Demand,Name="FullTrust")]
    public class TextControlDesigner : TorlaroControlDesigner
    {
        public TextControlDesigner()
        {
        }

        /// <summary>
        /// Offers the same single verb for the text-like controls, including Lookup and TypeAhead.
        /// </summary>
        public override DesignerVerbCollection Verbs
        {
            get
            {
                DesignerVerbCollection fieldVerbs = new DesignerVerbCollection();
                fieldVerbs.Add(new DesignerVerb("Add Field Label", new EventHandler(OnAddLabel)));

                return fieldVerbs;
            }
        }

        private void OnAddLabel(object sender, EventArgs e)
        {
            AddLabel();
        }
    }
    #endregion

    #region Control definitions
    // --------------- Control Definitions ------------------ //

    ///---------------------------------------------
    /// <summary>
    /// PlugInBase
    /// </summary>
    ///---------------------------------------------
    public class PlugInBase : UserControl
    {
        /// <summary>
        /// Backs both FieldName and DesignerName, so the read-only "Field" grid entry always shows
        /// whatever DesignerName was last set to.
        /// </summary>
        private string _designerName;
        /// <summary>
        /// Stays null in this class. Subclasses such as Address assign it in their constructors,
        /// and PlugInType and GetPlugInType return it as is.
        /// </summary>
        protected System.Type  _plugInType;
        protected System.ComponentModel.Container components;
        /// <summary>
        /// -1 until a caller assigns an object type. This class never changes it itself.
        /// </summary>
        private int _designedForObjectType = -1;

        #region Public Properties
        ///-------------------------------------------
        /// <summary>
        /// Name
        /// </summary>
        ///-------------------------------------------
        [Browsable(true)]
        [Category("Information")]
        [DesignOnly(true)]
        [DisplayName("Field")]
        public string FieldName
        {
            // Read-only view for the property grid; it can be changed only through DesignerName.
            get {return (_designerName);}
        }

        ///-------------------------------------------
        /// <summary>
        /// DesignerName 
        /// </summary>
        ///-------------------------------------------
        public string DesignerName
        {
            // A plain store with no validation. Null is accepted and then shows as an empty
            // "Field" value.
            get {return (_designerName);}
            set { _designerName = value;}
        }

        ///-------------------------------------------
        /// <summary>
        /// DesignedForObjectType
        /// </summary>
        ///-------------------------------------------
        public int DesignedForObjectType
        {
            get { return _designedForObjectType; }
            set { _designedForObjectType = value; }
        }

        ///-------------------------------------------
        /// <summary>
        /// PlugInType
        /// </summary>
        ///-------------------------------------------
        public System.Type PlugInType
        {
            // Identical in result to GetPlugInType. Both read the same field.
            get {return (_plugInType);}
        }
        #endregion

        #region Constructors
        //-------------------------------------------------------------------------
        //  Constructor
        //-------------------------------------------------------------------------
        public PlugInBase()
        {
        }
        #endregion

        #region Public Functions
        public System.Type GetPlugInType()
        {
            return (_plugInType);
        }

        // Dispose:
        protected override void Dispose( bool disposing )
        {
            // The container is disposed only on an explicit dispose, and only if a subclass
            // created one. The base class leaves it null.
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose (disposing);
        }
        #endregion
    }

    ///---------------------------------------------
    /// <summary>
    /// Address
    /// </summary>
    ///---------------------------------------------
    [Designer(typeof(PlugInControlDesigner))]
    public class Address : PlugInBase
    {
        #region Constructors
        public Address()
        {
            // Ties this design-time control to the runtime plug-in type that PlugInType reports
            // for it.
            _plugInType = typeof(MesaUI.Plugin_AddressDetail);
        }
        #endregion
    }

    ///---------------------------------------------
    /// <summary>
    /// Label
    /// </summary>
    ///---------------------------------------------
    [Designer(typeof(GenericControlDesigner))] 
    public class Label : FieldLabel, ICBDesignerControl
    {
        #region Public Properties
        ///-------------------------------------------
        /// <summary>
        /// Returns the name of the field associated with this control.
        /// </summary>
        ///-------------------------------------------
        private string _fieldName = String.Empty;

        /// <summary>
        /// Computed on first read and cached. The lookup is repeated only while the cache is null
        /// or empty, for example when no shell existed at the previous read.
        /// </summary>
        [ReadOnly(true)]
        [Browsable(true)]
        [Category("Information")]
        [DesignOnly(true)]
        [DisplayName("Field name")]
        [Description("The field name")]
        public virtual string FieldName
        {
            get
            {
                // The lazy fill goes through SetFieldName, which reads the field ID inherited from
                // the base label.
                if (String.IsNullOrEmpty(_fieldName)) SetFieldName();
                return (_fieldName);
            }
        }

        /// <summary>
        /// Overridden so that setting the ID also refreshes the display name right away, instead of
        /// waiting for the next FieldName read.
        /// </summary>
        [Browsable(true)]
        [Category("Information")]
        [DisplayName("Field ID")]
        public override string FieldId
        {
            get 
            {
                return base.FieldId;
            }
            set
            {
                base.FieldId = value;
                // This must run after the base setter, because SetFieldName parses the freshly
                // stored ID.
                SetFieldName();
            }
        }
        #endregion

        #region Private Functions
        ///-------------------------------------------
        /// <summary>
        /// Sets the name of the field associated with this control;
        /// </summary>
        ///-------------------------------------------
        private void SetFieldName()
        {
            // Parses the ID into object type, field ID and a third value used as the sub-object
            // marker, then asks the shell for display names. When no shell is available, the
            // previously cached name is left as it is.
            int nObjType, nFieldId, nSubObjType, nSubSubObjType;
            MesaSchema.Instance.ParseFieldId(_fieldId, out nObjType, out nFieldId, out nSubSubObjType);

            // The sub-object lookup below always uses object type 0, and the local must be
            // assigned before it is passed.
            nSubObjType = 0;

            Shell shell = PlugInDesigner.Shell;
            string strSubObj = string.Empty;
            if (shell != null)
            {
                // -1 in the third parsed value means there is no sub-object, so the name is the
                // plain field name.
                if (nSubSubObjType != -1) // Check for subobject
                {
                    strSubObj = shell.GetItemName(nSubObjType, nSubSubObjType);
                }
                _fieldName = shell.GetItemName(nObjType, nFieldId);
                if (strSubObj.Length > 0)
                {
                    // With a sub-object the result is dotted. For example, a sub-object name
                    // "Contact" and a field name "Phone" give "Contact.Phone". An empty sub-object
                    // name leaves the plain field name.
                    _fieldName = String.Format("{0}.{1}", strSubObj, _fieldName);
                }
            }
        }
        #endregion
    }

    ///---------------------------------------------
    /// <summary>
    /// DatePropertyLabel
    /// </summary>
    ///---------------------------------------------
    [Designer(typeof(PropertyLabelControlDesigner))] 
    public class DatePropertyLabel : PropertyLabel
    {
        /// <summary>
        /// The initializer must match the DefaultValue attribute, so the designer skips serializing
        /// the property while it is unchanged.
        /// </summary>
        private CBDateFomatValue _dateFormat = CBDateFomatValue.MMDDYYYY;

        #region Public Properties
        ///-------------------------------------------
        /// <summary>
        /// DateFormat
        /// </summary>
        ///-------------------------------------------
        [Description("The format to use when displaying the date.")]
        [DefaultValue(CBDateFomatValue.MMDDYYYY)]
        public CBDateFomatValue DateFormat
        {
            get
            {
                return (_dateFormat);
            }
            set
            {
                _dateFormat = value;
            }
        }
        #endregion
    }
    ///---------------------------------------------
    /// <summary>
    /// GenericLabel
    /// </summary>
    ///---------------------------------------------
    [Designer(typeof(GenericControlDesigner))] 
    public class GenericLabel : CBLabel
    {
        #region Constructors
        /// <summary>
        /// Adds nothing beyond its base label. It exists so the generic control designer is
        /// attached to it.
        /// </summary>
        public GenericLabel()
        {
        }
        #endregion
    }

    ///---------------------------------------------
    /// <summary>
    /// Text
    /// </summary>
    ///---------------------------------------------
    [Designer(typeof(TextControlDesigner))] 
    public class Text : TextBox, ICBDesignerControl
    {
        #region Public Properties
        ///-------------------------------------------
        /// <summary>
        /// FiledId. Id of the field associated with this object ID.PartID.FieldID format
        /// </summary>
        ///-------------------------------------------
        private string _fieldId;

        /// <summary>
        /// A plain store. Unlike Label, setting it does not trigger a name or type lookup.
        /// </summary>
        [Browsable(true)]
        [Category("Information")]
        [DisplayName("Field ID")]
        public string FieldId
        {
            get
            {
                return _fieldId;
            }
            set
            {
                _fieldId = value;
            }
        }

        ///-------------------------------------------
        /// <summary>
        /// Returns the name of the field associated with this control.
        /// </summary>
        ///-------------------------------------------
        private string _fieldName = String.Empty;

        /// <summary>
        /// Filled lazily by SetFieldName and then cached. It is recomputed only while the cache is
        /// still empty.
        /// </summary>
        [ReadOnly(true)]
        [Browsable(true)]
        [Category("Information")]
        [DesignOnly(true)]
        [DisplayName("Field name")]
        [Description("The name of the field")]
        public string FieldName
        {
            get
            {
                if (String.IsNullOrEmpty(_fieldName)) SetFieldName();
                return (_fieldName);
            }
        }

        ///-------------------------------------------
        /// <summary>
        /// Gets the field type for the field associated with this control.
        /// </summary>
        ///-------------------------------------------
        private string _fieldType = String.Empty;
        /// <summary>
        /// Virtual so that subclasses with a fixed type (phone, email) can return a constant and
        /// skip the schema lookup.
        /// </summary>
        [ReadOnly(true)]
        [Browsable(true)]
        [Category("Information")]
        [DesignOnly(true)]
        [DisplayName("Field type")]
        [Description("The data type of the field")]
        public virtual string FieldType
        {
            get
            {
                // Same lazy pattern as FieldName. It stays empty, and is retried on the next read,
                // until a shell is available.
                if (String.IsNullOrEmpty(_fieldType)) SetFieldType();
                return (_fieldType);
            }
        }
        #endregion

        #region Private Functions
        ///-------------------------------------------
        /// <summary>
        /// Sets the name of the field associated with this control;
        /// </summary>
        ///-------------------------------------------
        private void SetFieldName()
        {
            // Same resolution as Label.SetFieldName: the third parsed value is the sub-object
            // marker (-1 for none), and a found sub-object name is prefixed with a dot.
            int nObjType, nFieldId, nSubObjType, nSubSubObjType;
            MesaSchema.Instance.ParseFieldId(_fieldId, out nObjType, out nFieldId, out nSubSubObjType);
            nSubObjType = 0;

            Shell shell = PlugInDesigner.Shell;
            string strSubObj = string.Empty;
            if (shell != null)
            {
                if (nSubSubObjType != -1) // Check for subobject
                {
                    strSubObj = shell.GetItemName(nSubObjType, nSubSubObjType);
                }
                _fieldName = shell.GetItemName(nObjType, nFieldId);
                if (strSubObj.Length > 0)
                {
                    _fieldName = String.Format("{0}.{1}", strSubObj, _fieldName);
                }
            }
        }

        ///-------------------------------------------
        /// <summary>
        /// Returns the datatype of the field associated with this control;
        /// </summary>
        ///-------------------------------------------
        private void SetFieldType()
        {
            int nObjType, nFieldId, nSubObjType;
            // The third parsed value is ignored here. The type is looked up only from object type
            // and field ID.
            MesaSchema.Instance.ParseFieldId(_fieldId, out nObjType, out nFieldId, out nSubObjType);

            Shell shell = PlugInDesigner.Shell;
            // With no shell, _fieldType stays empty.
            if (shell != null)
            {
                _fieldType = shell.GetItemType(nObjType, nFieldId);
            }
        }
        #endregion


    }

    ///---------------------------------------------
    /// <summary>
    /// TypeAhead
    /// </summary>
    ///---------------------------------------------
    [Designer(typeof(TextControlDesigner))] 
    public class TypeAhead : Lookup
    {
        #region Constructors
        /// <summary>
        /// Inherits the whole text-box-with-button layout of Lookup, and the text control designer
        /// through its attribute.
        /// </summary>
        public TypeAhead()
        {
        }
        #endregion
    }

    ///---------------------------------------------
    /// <summary>
    /// Lookup
    /// </summary>
    ///---------------------------------------------
    [Designer(typeof(TextControlDesigner))] 
    public class Lookup : UserControl, ICBDesignerControl 
    {
        #region Public Properties
        ///-------------------------------------------
        /// <summary>
        /// FIeld ID
        /// </summary>
        ///-------------------------------------------
        private string _fieldId;
        /// <summary>
        /// A plain store. Setting it does not clear a cached FieldName.
        /// </summary>
        [Browsable(true)]
        [Category("Information")]
        [DisplayName("Field ID")]
        public string FieldId
        {
            get
            {
                return _fieldId;
            }
            set
            {
                _fieldId = value;
            }
        }

        ///-------------------------------------------
        /// <summary>
        /// Returns the name of the field associated with this control.
        /// </summary>
        ///-------------------------------------------
        private string _fieldName;

        /// <summary>
        /// Starts as null rather than empty. IsNullOrEmpty treats both as "not yet resolved".
        /// </summary>
        [ReadOnly(true)]
        [Browsable(true)]
        [Category("Information")]
        [DesignOnly(true)]
        [DisplayName("Field name")]
        [Description("The name of the field")]
        public string FieldName
        {
            get
            {
                if (String.IsNullOrEmpty(_fieldName)) SetFieldName();
                return (_fieldName);
            }
        }

        ///-------------------------------------------
        /// <summary>
        /// Gets the field type for the field associated with this control.
        /// </summary>
        ///-------------------------------------------
        [ReadOnly(true)]
        [Browsable(true)]
        [Category("Information")]
        [DesignOnly(true)]
        [DisplayName("Field type")]
        [Description("The data type of the field")]
        public string FieldType
        {
            // A constant, so no schema or shell lookup happens for the type.
            get { return "Lookup"; }
        }
        #endregion

        #region Private Components
        /// <summary>
        /// Child controls built in InitializeComponent. The picture box overlaps the right end of
        /// the text box.
        /// </summary>
        TextBox _textBox;
        PictureBox _pictureBox;
        #endregion

        #region Constructors
        /// <summary>
        /// The child controls exist only after this call. Calling InitializeComponent again would
        /// add a second pair.
        /// </summary>
        public Lookup()
        {
            InitializeComponent();
        }
        #endregion

        #region Private Functions
        ///-------------------------------------------
        /// <summary>
        /// Sets the name of the field associated with this control;
        /// </summary>
        ///-------------------------------------------
        private void SetFieldName()
        {
            // Simpler than the Text version: there is no sub-object prefix, only object type and
            // field ID.
            int nObjType, nFieldId, nSubObjType;
            MesaSchema.Instance.ParseFieldId(_fieldId, out nObjType, out nFieldId, out nSubObjType);

            Shell shell = PlugInDesigner.Shell;
            if (shell != null)
            {
                _fieldName = shell.GetItemName(nObjType, nFieldId);
            }
        }

        #endregion

        #region Initialize Component

        /// <summary>
        /// Lays out a 168x21 composite. The text box spans the full width and stretches left and
        /// right, while the 16-pixel button at x=150 ends at x=166 and is anchored right, so it
        /// keeps its gap from the right edge on resize. BringToFront keeps the button drawn over
        /// the text box it overlaps.
        /// </summary>
        public void InitializeComponent()
        {
            _textBox = new TextBox();
            _textBox.Location = new Point(0,0);
            _textBox.Size = new Size(168, 21);
            _textBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            _textBox.TabStop	= true;
            _textBox.TabIndex	= 1;
			

            _pictureBox = new PictureBox();
            _pictureBox.Anchor          = AnchorStyles.Top | AnchorStyles.Right;
            _pictureBox.BackColor       = System.Drawing.SystemColors.ButtonFace;
            _pictureBox.BorderStyle		= BorderStyle.FixedSingle;
            _pictureBox.Image			= Properties.Resources.LookupT;
            _pictureBox.Location		= new Point(150, 2);
            _pictureBox.Size			= new Size(16, 17);
            _pictureBox.SizeMode		= PictureBoxSizeMode.CenterImage;
            _pictureBox.TabStop			= false;

            Size  = new Size(168, 21);
            Controls.Add(_textBox);
            Controls.Add(_pictureBox);
  
            _pictureBox.BringToFront();
        }
        #endregion
    }

    ///---------------------------------------------
    /// <summary>
    /// TextEditor
    /// </summary>
    ///---------------------------------------------
    [Designer(typeof(TextControlDesigner))] 
    public class TextEditor : Text
    {
        /// <summary>
        /// Only stored and exposed to the grid. Nothing in this class reads it.
        /// </summary>
        private bool _showOptionsToolbar = false;
		
        #region Constructors
        public TextEditor()
        {
            // Set in the constructor, so every editor instance starts as a multi-line box.
            Multiline = true;
        }
        #endregion

        #region Public Properties
        ///-------------------------------------------
        /// <summary>
        /// ShowOptionsToolbar. If true, the control will show an options toolbar that allows users to
        /// choose from pick lists etc.
        /// </summary>
        ///-------------------------------------------
        [Browsable(true)]
        [Category("Information")]
        [DisplayName("Show Options Toolbar")]
        [Description("Displays options toolbar")]
        public bool ShowOptionsToolbar
        {
            // A plain flag. It defaults to false, which the designer serializes because no
            // DefaultValue attribute is given.
            get { return _showOptionsToolbar; }
            set { _showOptionsToolbar = value; }
        }
        #endregion
    }

    ///---------------------------------------------
    /// <summary>
    /// PhoneEditor
    /// </summary>
    ///---------------------------------------------
    [Designer(typeof(TextControlDesigner))] 
    public class PhoneEditor : Text
    {
        #region Public Properties
        ///-------------------------------------------
        /// <summary>
        /// Field type of this control.
        /// </summary>
        ///-------------------------------------------
        [ReadOnly(true)]
        [Browsable(true)]
        [Category("Information")]
        [DesignOnly(true)]
        [DisplayName("Field type")]
        [Description("The data type of the field")]
        public override string FieldType
        {
            // A constant type that overrides the schema lookup in Text.
            get { return "Phone"; }
        }
        #endregion
    }

    ///---------------------------------------------
    /// <summary>
    /// EmailEditor
    /// </summary>
    ///---------------------------------------------
    [Designer(typeof(TextControlDesigner))] 
    public class EmailEditor : Text
    {
        #region Public Properties
        ///-------------------------------------------
        /// <summary>
        /// Field type of this control.
        /// </summary>
        ///-------------------------------------------
        [ReadOnly(true)]
        [Browsable(true)]
        [Category("Information")]
        [DesignOnly(true)]
        [DisplayName("Field type")]
        [Description("The data type of the field")]
        public override string FieldType
        {
            // A constant type. The schema is never asked for it.
            get { return "Email Address"; }
        }
        #endregion
    }

    ///---------------------------------------------
    /// <summary>
    /// URL
    /// </summary>
    ///---------------------------------------------
    [Designer(typeof(TextControlDesigner))]
    public class URL : Text 
    {
    }

    ///---------------------------------------------
    /// <summary>
    /// DateTimeEditor
    /// </summary>
    ///---------------------------------------------
    [Designer(typeof(DateControlDesigner))] 
    public class DateTimeEditor : Text
    {
        /// <summary>
        /// The initializer and the DefaultValue attribute must stay equal, or the designer will
        /// serialize the default.
        /// </summary>
        private CBDateFomatValueDateTime _dateFormat = CBDateFomatValueDateTime.MMDDYYYYHMMSSAMPM;

        #region Public Properties
        ///-------------------------------------------
        /// <summary>
        /// DateFormat
        /// </summary>
        ///-------------------------------------------
        [Description("The format to use when displaying the date.")]
        [DefaultValue(CBDateFomatValueDateTime.MMDDYYYYHMMSSAMPM)]
        public CBDateFomatValueDateTime DateFormat
        {
            get
            {
                return (_dateFormat);
            }
            set
            {
                _dateFormat = value;
            }
        }
        #endregion
    }

    ///---------------------------------------------
    /// <summary>
    /// Date
    /// </summary>
    ///---------------------------------------------
    [Designer(typeof(DateControlDesigner))] 
    public class Date : Text
    {
        /// <summary>
        /// The date-only format defaults to the same month-first order, under the same
        /// initializer/DefaultValue pairing.
        /// </summary>
        private CBDateFomatValueDate _dateFormat = CBDateFomatValueDate.MMDDYYYY;

        #region Public Properties
        ///-------------------------------------------
        /// <summary>
        /// DateFormat
        /// </summary>
        ///-------------------------------------------
        [Description("The format to use when displaying the date.")]
        [DefaultValue(CBDateFomatValueDate.MMDDYYYY)]
        public CBDateFomatValueDate DateFormat
        {
            get
            {
                return (_dateFormat);
            }
            set
            {
                _dateFormat = value;
            }
        }
        #endregion
    }

    ///---------------------------------------------
    /// <summary>
    /// Numeric
    /// </summary>
    ///---------------------------------------------
    [Designer(typeof(NumericControlDesigner))] 
    public class Numeric : Text
    {
        /// <summary>
        /// Null by default, matching the DefaultValue(null) on Country.
        /// </summary>
        private IFormatProvider _country;
        private CBNumberControl.NumericFormat _numberFormat = Mesa.CBNumberControl.NumericFormat.Numeric;
        /// <summary>
        /// Defaults to 2. The setter enforces the allowed range.
        /// </summary>
        private int decimalPlaces = 2;
        private bool showThousandsSeparator = true;
        private System.ComponentModel.Container components;

        #region Constructors
        public Numeric()
        {
            // The container is created for every instance and released in Dispose.
            components = new System.ComponentModel.Container();
        }
        #endregion

        #region Public Properties
        ///-------------------------------------------
        /// <summary>
        /// DecimalPlaces
        /// </summary>
        ///-------------------------------------------
        [Description("The number of decimal places.")]
        [DefaultValue(2)]
        public int DecimalPlaces
        {
            get
            {
                return (decimalPlaces);
            }
            set
            {
                // The range is inclusive: 0 and 10 are accepted, while -1 or 11 throws before the
                // field is touched, so the previous value stays.
                if (value < 0 || value > 10)
                {
                    throw new ArgumentOutOfRangeException("DecimalPlaces", value, "Decimal Places must be between 0 and 10");
                }
                decimalPlaces = value;
            }
        }

        ///-------------------------------------------
        /// <summary>
        /// ShowThousandsSeparator
        /// </summary>
        ///-------------------------------------------
        [Description("Specifies whether to show the thousands separator (,)")]
        [DefaultValue(true)]
        public bool ShowThousandsSeparator
        {
            get
            {
                return (showThousandsSeparator);
            }
            set
            {
                showThousandsSeparator = value;
            }
        }

        ///-------------------------------------------
        /// <summary>
        /// Country
        /// </summary>
        ///-------------------------------------------
        [Description("The culture ID of the country whose currency is being displayed.")]
        [TypeConverter(typeof(CountryTypeConverter))]
        [Editor(typeof(Infragistics.Win.FormatProviderEditor),typeof(UITypeEditor))]
        [DefaultValue(null)]
        public IFormatProvider Country {get{return (_country);} set{_country = value;}}
        
        ///-------------------------------------------
        /// <summary>
        /// NumericFormat
        /// </summary>
        ///-------------------------------------------
        [DefaultValue(Mesa.CBNumberControl.NumericFormat.Numeric)]
        [Description("The format of the value to display.")]
        public Mesa.CBNumberControl.NumericFormat NumberFormat
        {
            // A plain store whose default is paired with the DefaultValue attribute above.
            get { return (_numberFormat); }
            set { _numberFormat = value; }
        }
        #endregion

        #region Public Functions
        #region Dispose
        protected override void Dispose( bool disposing )
        {
            if (disposing)
            {
                // The container is released only on an explicit dispose; finalization skips it.
                if (components != null) components.Dispose();
            }
            base.Dispose ( disposing );
        }
        #endregion
        #endregion
    }
    #endregion
}
