/*
 * Builds designer components for a field that the user picks in a dialog when a toolbox entry is
 * dropped. Each subclass constructor supplies the dialog for one field type. CreateComponentsCore
 * reloads and shows that dialog, then maps every control of the chosen field onto a designer
 * component, either reusing or creating one. Text changes and label-relative placement are queued
 * with BeginInvoke on the root control, so they run after the designer has finished adding the
 * components.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Security.Permissions;
using ToolboxLibrary;
using MesaUtilities;
using Mesa;
using CBPresenter;
using Host;

namespace WelnoDex
{
	public class ToolboxItemCustom : ToolboxItem
	{
		private ToolboxFields m_toolbox;

		/// <summary>
		/// Left null by this constructor; every subclass must assign it, or CreateComponentsCore
		/// fails on its first line.
		/// </summary>
		protected FieldsDialog _fieldsDialog;

		public ToolboxItemCustom(string text, ToolboxFields toolbox)
		{
			m_toolbox = toolbox;
			DisplayName = text;
		}

		public override string ToString()
		{
			return DisplayName;
		}
		
		[PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
		protected override IComponent[] CreateComponentsCore(IDesignerHost host)
		{
			// Reloads the list before each showing, so fields added since the last drop appear.
			_fieldsDialog.LoadFieldList();

			if (_fieldsDialog.ShowDialog() == DialogResult.OK )
			{
				CBDesignerFieldInfo item = _fieldsDialog.SelectedField;
				// A cancelled or empty choice yields a one-slot array that holds null, not an
				// empty array.
				if (item == null)
					return new IComponent[1];
				if( item.Controls.Count == 0 )
					item.CreateComponents();
				// Sized to the source control count; controls that are skipped leave null slots at
				// the end.
				IComponent[] components = new IComponent[item.Controls.Count];
				int i = 0;
				Label labelControl = null;
				Control firstControl = null;
				IComponent comp = null;
				Control rootControl = host.RootComponent as Control;

				foreach( Control c in item.Controls )
				{
					try
					{
						CBFieldControl cbc = c as CBFieldControl;
						if( cbc != null )
						{
							// Field controls build their own designer counterpart; other controls
							// reuse a component of the same name or get a new one from the host.
							comp = cbc.GetDesignerControl( host );
						}
						else
						{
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

					// Any control whose conversion throws is skipped, and its slot stays empty.
					if( comp != null )
					{
						if (comp is PlugInBase)
							PlugInPool.Singleton.PopulatePlugIn((PlugInBase)comp, host);
						if( c.Name == item.MainCtrl.Name )
							firstControl = (Control)comp;
						if( c is CBLabel )
							labelControl = (Label)comp;
						// Setting the text is deferred, presumably because the designer may reset
						// Text while it sites the new component.
						if( c is CBLabel || c is Infragistics.Win.Misc.UltraButton || c is Button )
							rootControl.BeginInvoke( new SetTextMethodHandler(this.OnSetText), new object[] { comp, c.Text } );
						(comp as Control).Size = c.Size;
						components[i++] = comp;
					}
				}
				
				// Runs only when the main control and the label differ; when both are null they
				// are equal and nothing is queued.
				if( firstControl != labelControl )
					rootControl.BeginInvoke( new SetLocationMethodHandler(this.OnSetLocation), new object[] { host, firstControl, labelControl } );
				
				return components;
			}
			else
				return new IComponent[1];
		}

		private delegate void SetTextMethodHandler( Control c, string text );

		/// <summary>
		/// Handles only Label and Button; other controls passed in are left unchanged.
		/// </summary>
		private void OnSetText( Control c, string text )
		{
			if( c is Label )
			{
				((Label)c).Text = text;
				((Label)c).Refresh();
			}
			if (c is Button)
			{
				((Button)c).Text = text;
				((Button)c).Refresh();
			}
		}

		// refresh selectioneditor and selected components
		// so that proper updation is happing after the adition of new fields
		void RefreshSelectedComponents(IDesignerHost host)
		{
			// Clearing and then restoring the same selection raises selection-change
			// notifications, so views bound to the selection pick up the new components.
			ISelectionService ss = (ISelectionService)host.GetService(typeof(ISelectionService));
			System.Collections.ICollection selectedComps = ss.GetSelectedComponents();

			ss.SetSelectedComponents(null);
			ss.SetSelectedComponents(selectedComps);
		}

		private delegate void SetLocationMethodHandler( IDesignerHost host, Control c, Control label );
		private void OnSetLocation( IDesignerHost host, Control c, Control label )
		{
			// Places the control 6 pixels right of the label on the same row: a label at X=10,
			// Width=80 puts the control at X=96.
			if( label == null || c == null ) 
				return;
			c.Location = new Point( label.Location.X + label.Size.Width + 6, label.Location.Y );
			RefreshSelectedComponents(host);
		}
	}
}
