using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using MesaUI;

namespace WelnoDex
{
    /// <summary>
    /// Process-wide pool holding one prototype instance of each plugIn view type. New designer
    /// plugIns are seeded by copying controls from these prototypes, never from each other.
    /// </summary>
    public class PlugInPool
    {
        public static PlugInPool Singleton
        {
            get { return _singleton; }
        }
        public Mesa.MesaApiUi MesaApi 
        {
            set 
            {
                _mesaApiUi = value;
            }
        }
        private Mesa.MesaApiUi _mesaApiUi;
        /// <summary>
        /// Created when the type is first touched, so every prototype view below is constructed
        /// once, before the first read of Singleton.
        /// </summary>
        static PlugInPool _singleton = new PlugInPool();

        // Keep a dictionary of the available plugIn prototypes.
        // This must match the contents of the toolbox.
        Dictionary<Type, ContainerControl> map;
        private PlugInPool()
        {
            map = new Dictionary<Type, ContainerControl>();
            System.Collections.ArrayList conArr = new System.Collections.ArrayList();
            conArr.Add(typeof(MesaUI.Plugin_PhoneDetail));
            conArr.Add(typeof(MesaUI.Plugin_EMailAddressDetail));
            conArr.Add(typeof(MesaUI.Plugin_AddressDetail));
            conArr.Add(typeof(MesaUI.Plugin_Company));
            conArr.Add(typeof(MesaUI.Plugin_CompanyPager));
            conArr.Add(typeof(MesaUI.Plugin_Contact));
            conArr.Add(typeof(MesaUI.Plugin_Generic));
            // Every listed type must derive from Mesa.WinViewBase or the cast throws and the pool
            // cannot be created. A duplicate entry just overwrites the earlier prototype.
            foreach (Type t in conArr)
            {
                Mesa.WinViewBase ctrl = (Mesa.WinViewBase)Activator.CreateInstance(t);
                map[t] = ctrl;
            }
        }

        //
        // Get the plugIn used to seed a new plugIn
        //
        public ContainerControl GetPlugIn(Type type)
        {
            // Dictionary lookups throw on a null key, so null is answered here with null.
            if (type == null)
            {
                return null;
            }
            if (map.ContainsKey(type))
                return map[type];
            else
                return null;
        }

        // Populate children of a subordinate container
        private void PopulateChildren(PlugInBase control, Control.ControlCollection Controls, 
            System.ComponentModel.Design.IDesignerHost host)
        {
            foreach (Control ctrl in Controls)
            {
                // Find matching control in ControlsToolbox
                Type t = Loader.BasicHostLoader.GetDesignControlType(ctrl);
                // Controls with no design-time counterpart are left out of the model.
                if (t == null) 
                {
                    continue;
                }
                Control designer;
                // Without a designer host the copy is only instantiated, not created as a
                // component of any design surface.
                if (host == null)
                {
                    designer = (Control)Activator.CreateInstance(t);
                }
                else
                {
                    designer = (Control)host.CreateComponent(t);
                }
                // Copy the control properties
                designer.Name = ctrl.Name;
                Loader.BasicHostLoader.CopyProperties(designer, ctrl);

                // Add control to container
                control.Controls.Add(designer);

                // If control is a container, then recurse.
                if (designer is PlugInBase)
                {
                    // A nested plugIn is filled from its own prototype, not from the children of
                    // ctrl.
                    PopulatePlugIn((PlugInBase)designer, host);
                }
            }
        }
        /// <summary>
        /// Load a hashtable of Controls, keyed by control name.  Panels are searched recursively.
        /// </summary>
        private void LoadContainerCollection(Control.ControlCollection controls, ref System.Collections.Hashtable collection)
        {
            foreach (Control ctrl in controls)
            {
                // Panels are flattened: their children are added, the panel itself never is.
                if (ctrl is Panel)
                {
                    LoadContainerCollection(((Panel)ctrl).Controls, ref collection);
                    continue;
                }
                // Hashtable.Add throws on a duplicate name, including the same name inside two
                // different panels.
                collection.Add(ctrl.Name, ctrl);
            }
        }
        public void LoadCollection(PlugInBase control, ref System.Collections.Hashtable collection)
        {
            // Reads the shared prototype, not the control's own children. An unknown plugIn type
            // leaves the collection unchanged.
            ContainerControl plugin = GetPlugIn(control.GetPlugInType());
            if (plugin == null)
            {
                return;
            }

            LoadContainerCollection(plugin.Controls, ref collection);
        }
        //
        // Populate new Gui model control with best guess defaults.
        // The new model gets modified by user and is given in custom file.
        //
        public void PopulatePlugIn(PlugInBase control, System.ComponentModel.Design.IDesignerHost host)
        {
            ContainerControl plugin = GetPlugIn(control.GetPlugInType());
            if (plugin is Mesa.WinViewBase)
            {
                int objectType = ((Mesa.WinViewBase)plugin).DesignedForObjectType;
            }
            if (plugin == null)
                return;

            // Save the model's official size.
            Size ctrlSize = new Size(control.Size.Width, control.Size.Height);
            // Children are added while the control has the prototype's size, so their copied
            // positions fit the area they were laid out for. The saved size is applied at the end,
            // letting anchoring and docking adjust them.
            control.Size = new System.Drawing.Size(plugin.Size.Width, plugin.Size.Height);

            // Company goes through PopulateChildren, which does not unwrap Panels. Other plugIns
            // have their top-level Panels flattened.
            if (control is Company)
            {
                PopulateChildren(control, plugin.Controls, host);
            }
            else
            {
                // Populate the control
                foreach (Control ctrl in plugin.Controls)
                {
                    // If Panel container, then recurse.
                    if (ctrl is Panel)
                    {
                        // Only the Panel's direct children are copied. A Panel nested inside goes
                        // through GetDesignControlType like any other control.
                        PopulateChildren(control, ((Panel)ctrl).Controls, host);
                        continue;
                    }

                    // Find matching control in ControlsToolbox
                    Type t = Loader.BasicHostLoader.GetDesignControlType(ctrl);
                    if (t == null)
                        continue;

                    Control designer;
                    if (host == null)
                    {
                        designer = (Control)Activator.CreateInstance(t);
                    }
                    else
                    {
                        designer = (Control)host.CreateComponent(t);
                    }
                    // Copy the control properties
                    designer.Name = ctrl.Name;
                    Loader.BasicHostLoader.CopyProperties(designer, ctrl);
                    // Add control to container
                    control.Controls.Add(designer);
                }
            }

            // Move control to its model size.
            control.Size = new Size(ctrlSize.Width, ctrlSize.Height);
        }
    }
}
