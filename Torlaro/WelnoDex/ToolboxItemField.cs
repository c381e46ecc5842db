/*
 * Toolbox entry tied to one known field: when dropped, it turns that field's controls into
 * designer components without showing a dialog. Two static sentinel instances with no field info
 * stand for the pointer tool and a free-standing label, and they are recognised by reference. The
 * field path mirrors ToolboxItemCustom: it reuses or creates a component for each control, copies
 * its properties, fills in an empty FieldId and queues text and placement updates with
 * BeginInvoke. After each drop it clears the toolbox selection, and the queued placement step
 * later refreshes the designer selection and the toolbox field list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Security.Permissions;
using Infralution.Controls.VirtualTree;
using MesaUtilities;
using Mesa;
using CBPresenter;
using ToolboxLibrary;
using Host;

namespace WelnoDex
{
	[Serializable]
	[ System.Drawing.ToolboxBitmap( typeof( ToolboxItemText ), "Resources.TextField.bmp" ) ]
	public class ToolboxItemField : ToolboxItem 
	{
		//create a pointer for toolbox
		public static ToolboxItemField Pointer = new ToolboxItemField(null, null);
		public static ToolboxItemField GenericLabel = new ToolboxItemField(null, null);
		
		private CBDesignerFieldInfo m_itemInfo;
		private ToolboxFields m_toolbox;

		/// <summary>
		/// Both arguments may be null, as they are for the sentinels; only non-sentinel items read
		/// m_itemInfo.
		/// </summary>
		public ToolboxItemField(CBDesignerFieldInfo itemInfo, ToolboxFields toolbox)
			: base()
		{
			m_toolbox = toolbox;
			m_itemInfo = itemInfo;
		}

		public ToolboxFields Toolbox
		{
			get { return m_toolbox; }
			set { m_toolbox = value; }
		}

		public CBDesignerFieldInfo ItemInfo
		{ 
			get {return m_itemInfo;}
		}

		public string FieldLabel
		{
			get 
			{
				// The sentinels return fixed captions; every other item needs non-null field info,
				// or this throws.
				if (this == Pointer) 
					return "Pointer";
				else if (this == GenericLabel)
					return "Label";
				return m_itemInfo.Label; 
			}
		}

		public override string ToString()
		{
			return FieldLabel;
		}

		[PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
		protected override IComponent[] CreateComponentsCore(IDesignerHost host)
		{
			// The label path creates one GenericLabel and shows its host-assigned name with
			// "GenericLabel" replaced by "Label", so a name of GenericLabel2 displays as Label2.
			if( this == GenericLabel )
			{
				IComponent[] components = new IComponent[1];
				//provide a label name
				INameCreationService nameCreationService = new NameCreationService();
				nameCreationService.CreateName(host.Container, typeof(GenericLabel));
				GenericLabel label = (GenericLabel)host.CreateComponent(typeof(GenericLabel));
				components[0] = label;
				string label_text = label.Name.Replace("GenericLabel", "Label");
				((Control)host.RootComponent).BeginInvoke(new SetTextMethodHandler(this.OnSetText),
				                                          new object[] { label, label_text });
				//unselect from list
				m_toolbox.ClearSelection();
				return components;
			}

			// An item with no field info yields a one-slot array that holds null.
			if( m_itemInfo == null )
				return new IComponent[1];
			// Controls are built lazily the first time the field is dropped.
			if( m_itemInfo.Controls.Count == 0 )
				m_itemInfo.CreateComponents();
			IComponent[] components1 = new IComponent[m_itemInfo.Controls.Count];
			int i = 0;
			CBLabel labelControl = null;
			Control firstControl = null;
			IComponent comp = null;
			Control rootControl = host.RootComponent as Control;

			foreach( Control c in m_itemInfo.Controls )
			{
				try
				{
					CBFieldControl cbc = c as CBFieldControl;
					if( cbc != null )
					{
						comp = cbc.GetDesignerControl( host );
					}
					else
					{
						// Reuses a component that is already in the container under the same name,
						// so dropping a field twice does not create duplicates.
						comp = host.Container.Components[c.Name];
						if( comp == null )
						{
							Type t = Loader.BasicHostLoader.GetDesignControlType( c );
							if( t == null )
								continue;
							comp = host.CreateComponent( t, c.Name );
							(comp as Control).Name = c.Name;
						}
						Loader.BasicHostLoader.CopyProperties( comp as Control, c );
					}
				}
				catch( Exception)
				{continue;}

				if( comp != null )
				{
					if (comp is PlugInBase)
						PlugInPool.Singleton.PopulatePlugIn((PlugInBase)comp, host);

                    var c1 = comp as ICBDesignerControl;
                    // Fills in the field id only when it is missing, so an id set by
                    // GetDesignerControl or CopyProperties is kept.
                    if (c1 != null 
                        && String.IsNullOrEmpty(c1.FieldId))
                    {
                        c1.FieldId = m_itemInfo.FieldID;
                    }

                    // The else-if keeps the main control from being taken as the label, even when
                    // the main control is itself a CBLabel.
                    if( c.Name == m_itemInfo.MainCtrl.Name )
						firstControl = (Control)comp;
					else if( c is CBLabel )
						labelControl = (CBLabel)comp;
					if( c != firstControl )
					{
						if( c is CBLabel || c is Infragistics.Win.Misc.UltraButton || c is System.Windows.Forms.Button )
							rootControl.BeginInvoke( new SetTextMethodHandler(this.OnSetText), new object[] { comp, c.Text } );
					}
					(comp as Control).Size = c.Size;
					components1[i++] = comp;
				}
			}
			
			// Queued even when no label exists, because OnSetLocation also refreshes the selection
			// and the toolbox list.
			if( firstControl != labelControl )
				rootControl.BeginInvoke( new SetLocationMethodHandler(this.OnSetLocation), new object[] { host, firstControl, labelControl } );
			//unselect from list
			m_toolbox.ClearSelection();
			return components1;
		}

		private delegate void SetTextMethodHandler( Control c, string text );

		/// <summary>
		/// Only CBLabel and Button controls receive the text; other types ignore it.
		/// </summary>
		private void OnSetText( Control c, string text )
		{
			if( c is CBLabel )
			{
				((CBLabel)c).Text = text;
				((CBLabel)c).Refresh();
			}
			if (c is Button)
			{
				((Button)c).Text = text;
				((Button)c).Refresh();
			}
		}

		//refresh selectioneditor and selected components
		// so that proper updation is happing after the adition of new fields
		void RefreshSelectedComponents(IDesignerHost host)
		{
			ISelectionService ss = (ISelectionService)host.GetService(typeof(ISelectionService));
			System.Collections.ICollection selectedComps = ss.GetSelectedComponents();

			ss.SetSelectedComponents(null);
			ss.SetSelectedComponents(selectedComps);
		}

		private delegate void SetLocationMethodHandler( IDesignerHost host, Control c, Control label );
		private void OnSetLocation( IDesignerHost host, Control c, Control label )
		{
			// Puts the main control 6 pixels right of its label, on the label's row.
			if( label != null && c != null ) 
				c.Location = new Point( label.Location.X + label.Size.Width + 6, label.Location.Y );
			RefreshSelectedComponents(host);
			// Runs after the placement, once the new components are in the container.
			m_toolbox.UpdateToolboxFields();
		}
	}
}
