/*
 * A Windows Forms design surface for plug-in views that carries a loader and field list and keeps
 * label text and field ids in step with a schema held by that loader. Construction registers
 * menu-command, options, CodeDom serialization, designer serialization and undo services. The undo
 * engine stays disabled until Initialize has hooked selection and component-change events.
 * Selection is mirrored into a PropertyGrid obtained as a service, and component changes mark the
 * hosting tab dirty unless IsLoading is set or the loader is customizing. Label and field-id
 * passes walk the component tree and recurse into each PlugInBase with that plug-in's own object
 * type.
 */
namespace Host
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.ComponentModel.Design.Serialization;
    using System.Diagnostics;
    using Infragistics.Win.UltraWinGrid;
    using System.Windows.Forms;
    using System.Drawing;
    using System.CodeDom;
    using Mesa;
    using MesaUtilities;
    using Loader;
    using CBPresenter;
    using WelnoDex;
    using Label = WelnoDex.Label;

    public class HostSurface : DesignSurface
	{
        /// <summary>
        /// Set by the manager after BeginLoad; OnComponentChanged, OnPlugInChanged,
        /// ResetCustomization and Reload all dereference it, so it must be assigned before any of
        /// them runs.
        /// </summary>
        private BasicHostLoader _loader;
        private ISelectionService _selectionService;
        private IComponentChangeService _changeService;
        private DesignerFields _fields;

        private DesignerUndoEngine _undoEngine;
        private DesignerSerializationService _designerSerializationService;
        private CodeDomComponentSerializationService _codeDomComponentSerializationService;

        public BasicHostLoader Loader
        {
            get { return _loader; }
            set { _loader = value; }
        }

        public DesignerFields Fields
        {
            get { return _fields; }
            set { _fields = value; }
        }

		/// <summary>
		/// True while the manager builds the surface and while Reload rebuilds it;
		/// OnComponentChanged ignores every change while it is set.
		/// </summary>
		private bool _loading=false;
		public bool IsLoading
        {
            get { return _loading; }
            set { _loading = value; }
        }

        public HostSurface() : base()
		{
            Init();
        }

        public HostSurface(IServiceProvider parentProvider)
			: base(parentProvider)
            {
                Init();
        }

        /// <summary>
        /// Runs from both constructors, so each surface registers its own service instances in its
        /// own ServiceContainer. The undo engine starts disabled so the changes made while loading
        /// are not recorded as undo steps; Initialize turns it on.
        /// </summary>
        internal void Init()
        {
            AddService(typeof(IMenuCommandService), new DesignerMenuCommandService(this));
            AddService(typeof(System.ComponentModel.Design.DesignerOptionService), new OptionsService());
            _codeDomComponentSerializationService = new System.ComponentModel.Design.Serialization.CodeDomComponentSerializationService((IServiceProvider)ServiceContainer);
            AddService(typeof(System.ComponentModel.Design.Serialization.ComponentSerializationService), _codeDomComponentSerializationService);
            _designerSerializationService = new DesignerSerializationService(ServiceContainer);
            AddService(typeof(System.ComponentModel.Design.Serialization.IDesignerSerializationService), _designerSerializationService);
            _undoEngine = new DesignerUndoEngine(ServiceContainer);
            _undoEngine.Enabled = false;
            AddService(typeof(UndoEngine), _undoEngine);
        }

        /// <summary>
        /// Recursive pass that writes designer edits back to the schema. A RootControl contributes
        /// its BackColor as the colour of the current object type. A PlugInBase recurses with its
        /// own DesignedForObjectType and child controls. Any other component is written only when
        /// GetLabelFieldInformation reports changed text.
        /// </summary>
        void UpdateMesaLabels( BasicHostLoader loader, int objecttype, ICollection collection )
        {
            foreach( Component child in collection )
            {
                if( child is WelnoDex.RootControl )
                {
                    loader.SetPluginColor( objecttype, ((RootControl)child).BackColor );
                }
                else if( child is PlugInBase )
                {
                    UpdateMesaLabels( loader, ((PlugInBase)child).DesignedForObjectType, ((PlugInBase)child).Controls );
                }
                else
                {
                    Label label;
                    if( GetLabelFieldInformation( loader, child, out label ) )
                    {
                        loader.SetSchemaLabel( label.ObjectType, label.ItemType, label.Text );
                    }
                }
            }

            // Runs at the end of every invocation, nested ones included, so a root holding two
            // plug-ins commits three times.
            loader.CommitSchemaChanges();
        }

        /// <summary>
        /// Returns true only for a Label that is not a PropertyLabel and whose Text differs from
        /// the schema label stored for its object and item type. For example, schema "Qty" and text
        /// "Quantity" yields true with label set; matching text, PropertyLabels and non-labels
        /// yield false with label null.
        /// </summary>
        bool GetLabelFieldInformation( BasicHostLoader loader, Component control, out Label label )
        {
            label = null;
            if( control is PropertyLabel )
            {
                return false;
            }
            else
            {
                Label controlAsLabel = control as Label;

                if( controlAsLabel != null )
                {
                    string gotLabel = loader.GetSchemaLabel( controlAsLabel.ObjectType,
                        controlAsLabel.ItemType );

                    if( gotLabel != controlAsLabel.Text )
                    {
                        label = controlAsLabel;
                    }
                }
            }

            return ( label != null );
        }

        public void UpdateMesaLabels( BasicHostLoader loader )
        {
            UpdateMesaLabels( loader, loader.PlugIn.DesignedForObjectType,  ComponentContainer.Components );
        }

        /// <summary>
        /// Maps a plain forecast item type to its rollup counterpart, and prior types to their
        /// prior-week rollup counterparts. Any other value comes back unchanged, so calling it on
        /// an already-rolled-up type is harmless.
        /// </summary>
        int GetForecastRollupItemType( int itemtype )
        {
            switch( itemtype )
            {
                case  (int)ItemType.FC_Percent: return (int)ItemType.FC_RollupPercent;
                case  (int)ItemType.FC_Dollar: return (int)ItemType.FC_RollupDollar;
                case  (int)ItemType.FC_Units: return (int)ItemType.FC_RollupUnits;

                case  (int)ItemType.FC_PriorPercent: return (int)ItemType.FC_PriorWeekRollupPercent;
                case  (int)ItemType.FC_PriorDollar: return (int)ItemType.FC_PriorWeekRollupDollar;
                case  (int)ItemType.FC_PriorUnits: return (int)ItemType.FC_PriorWeekRollupUnits;

                case (int) ItemType.FC_Flag: return (int)ItemType.FC_RollupFlag;
            }

            return itemtype;
        }

        /// <summary>
        /// Inverse of GetForecastRollupItemType: rollup types go back to plain forecast types, and
        /// anything else passes through unchanged.
        /// </summary>
        int GetForecastItemType( int itemtype )
        {
            switch( itemtype )
            {
                case (int)ItemType.FC_RollupPercent : return (int)ItemType.FC_Percent;
                case (int)ItemType.FC_RollupDollar : return (int)ItemType.FC_Dollar;
                case (int)ItemType.FC_RollupUnits : return (int)ItemType.FC_Units;

                case (int)ItemType.FC_PriorWeekRollupPercent : return (int)ItemType.FC_PriorPercent;
                case (int)ItemType.FC_PriorWeekRollupDollar : return (int)ItemType.FC_PriorDollar;
                case (int)ItemType.FC_PriorWeekRollupUnits : return (int)ItemType.FC_PriorUnits;

                case (int)ItemType.FC_RollupFlag: return (int)ItemType.FC_Flag;
            }

            return itemtype;
        }

        public void GetMesaLabels( BasicHostLoader loader )
        {
            GetMesaLabels( loader, loader.PlugIn.DesignedForObjectType, ComponentContainer.Components );
        }

		/// <summary>
		/// Assigns FieldIds to designer controls that lack one, recursing into plug-ins. The
		/// foreach casts every collection item to Control.
		/// </summary>
		void GetMesaLabels( BasicHostLoader loader, int objectType, ICollection collection )
        {
			ICBDesignerControl designerControl = null;
            int itemType = 0;

			foreach( Control child in collection )
            {
                if( child is PlugInBase )
                {
                    GetMesaLabels( loader, ((PlugInBase)child).DesignedForObjectType, ((PlugInBase)child).Controls );
                }
                else
                {
					// Only ICBDesignerControls whose FieldId is null or empty are touched; a
					// FieldId that is already set is never overwritten.
					if( ( (designerControl = (child as ICBDesignerControl)) != null ) && ( string.IsNullOrEmpty( designerControl.FieldId  ) ) )
					{
						if( designerControl is PropertyLabel )
						{
							// A PropertyLabel supplies its own item type and skips the branches
							// below.
							itemType = ((PropertyLabel) child).GetItemType();
						}
						
                        else if( designerControl is FieldLabel )
						{
							itemType = ((Label) child).ItemType;
						}
                        else if( designerControl is Selector )
						{
							// Hardcoded to use Selection
							itemType = (int)ItemType.Selection;
						}
						else
						{
							// Other controls are resolved by the loader from the object type and
							// the control's Name.
							itemType = loader.GetItemType( objectType, child.Name );
                        }

						// A non-positive item type leaves FieldId empty. Otherwise forecast object
						// types normalise the item type first: under ForecastRollup, FC_Dollar
						// becomes FC_RollupDollar; under Forecast, FC_RollupDollar becomes
						// FC_Dollar.
						if( itemType > 0 )
                        {
                            if( objectType == (int)ObjectType.ForecastRollup )
                            {
                                itemType = GetForecastRollupItemType( itemType );
                            }

                            if( objectType == (int)ObjectType.Forecast )
                            {
                                itemType = GetForecastItemType( itemType );
                            }
							
							designerControl.FieldId = MesaSchema.Instance.BuildFieldId( objectType, itemType );
						}
                    }
                }
            }
        }

        /// <summary>
        /// Without an IDesignerHost it returns before enabling undo. An exception while hooking
        /// events is only traced, and undo is enabled anyway.
        /// </summary>
        internal void Initialize()
		{
			if( GetService(typeof( IDesignerHost ) ) == null )
			{
				return;
            }

            try
            {
                ( View as Control ).BackColor = Color.FloralWhite;

                _selectionService = (ISelectionService)ServiceContainer.GetService(typeof(ISelectionService));

                _selectionService.SelectionChanged += new EventHandler(OnSelectionChanged);


                _changeService = (IComponentChangeService)ServiceContainer.GetService(typeof(IComponentChangeService));

                _changeService.ComponentChanged += new ComponentChangedEventHandler( OnComponentChanged );
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.ToString());
            }

            _undoEngine.Enabled = true;
		}

		private void OnComponentChanged(object sender, ComponentChangedEventArgs ce) 
		{
			// Reads _loader, so it must not fire before the manager assigns Loader.
			if(IsLoading || _loader.IsCustomizing())
			{
				return;
			}

            if (!(ce.Component is IComponent) )
			{
				return;
			}


		    // Only sited components with a named changed member dirty the tab. The cast requires
		    // the view's parent to be a HostControl.
		    if (ce.Component != null && ((IComponent) ce.Component).Site != null && ce.Member != null )
		    {
		        ((HostControl) (View as Control).Parent).SetTabAsDirty(true);
            }
		}

        /// <summary>
        /// Copies the current selection into an array and hands it to the PropertyGrid registered
        /// as a service, so the grid edits whatever the designer has selected.
        /// </summary>
        void OnSelectionChanged(object sender, EventArgs e)
        {
            if (_selectionService != null)
            {
                ICollection selectedObjs = _selectionService.GetSelectedComponents();

                PropertyGrid prGrid = (PropertyGrid)GetService(typeof(PropertyGrid));

                Object[] objs = new Object[selectedObjs.Count];
                
                int i = 0;
                
                foreach (Object o in selectedObjs)
                {
                    objs[i] = o;
                    
                    i++;
                }
                
                prGrid.SelectedObjects = objs;
            }
        }

        public void AddService (Type type, Object serviceInstance)
        {
            ServiceContainer.AddService(type, serviceInstance);
        }

        public void UpdateFields()
        {
        }

        /// <summary>
        /// Ignores events raised by this same surface. For every PlugInBase whose DesignerName
        /// matches, it makes all child controls visible and then lets the loader customize the
        /// plug-in, passing it as both arguments.
        /// </summary>
        public void OnPlugInChanged(object sender, PlugInChangedEventArgs e)
        {
            if(sender == this)
            {
                return;
            }
            foreach(Component item  in ComponentContainer.Components)
            {
                if(item is PlugInBase)
                {
                    PlugInBase baseItem = (PlugInBase)item;
                    if(baseItem.DesignerName == e.DesignerName)
                    {
                        foreach(Control subItem in  baseItem.Controls)
                        {
                            subItem.Visible = true;
                        }
                        _loader.Customize(baseItem, baseItem);
                    }
                }
            }
        }

        /// <summary>
        /// Always returns true.
        /// </summary>
        public bool ResetCustomization()
        {
            _loader.ResetCustomization();
            return true;
        }

        /// <summary>
        /// Sets IsLoading first so that destroying components does not mark the tab dirty. Every
        /// component except the designer host's root is destroyed before the loader repopulates the
        /// surface. Always returns true.
        /// </summary>
        public bool Reload()
        {
			IsLoading = true;
			HostControl host = _loader.HostControl;
			foreach(Component control in ComponentContainer.Components)
            {
				if(control != host.DesignerHost.RootComponent)
                {
					host.DesignerHost.DestroyComponent(control);
                }
            }
            _loader.Reload();
			IsLoading = false;
            return true;
        }
    }

    /// <summary>
    /// Carries the designer name that OnPlugInChanged compares with each PlugInBase.DesignerName.
    /// </summary>
    public class PlugInChangedEventArgs
    {
        string _designerName;

        public PlugInChangedEventArgs(string designerName)
        {
            _designerName = designerName;
        }

        public string DesignerName 
        {
            get { return _designerName; }
        }
    }
}
