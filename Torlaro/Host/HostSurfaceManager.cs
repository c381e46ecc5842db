/*
 * Creates HostSurface instances and gives them a shared parent service container that holds one
 * NameCreationService. The plug-in overload of GetNewHost subscribes each new surface to
 * PlugInChanged, builds its loader and wraps the host's type-descriptor filter service. It then
 * loads the surface, initializes it and wraps it in a HostControl, keeping IsLoading true
 * throughout. FirePlugInChanged broadcasts to all subscribed surfaces; the raising surface skips
 * the event itself. NameCreationService hands out a preset name once, or else derives a name made
 * of the type name and a number.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System;
using System.IO;
using System.Windows.Forms;
using Mesa;
using Loader;
using System.CodeDom;
using Microsoft.CSharp;
using WelnoDex;
using Host;

namespace Host
{
	public class HostSurfaceManager : DesignSurfaceManager
	{
		/// <summary>
		/// Each surface built by the plug-in overload of GetNewHost subscribes here; the file-based
		/// overload does not subscribe.
		/// </summary>
		public event PlugInChangedEventHandler PlugInChanged;
        private NameCreationService _NameCreationService;

        public HostSurfaceManager()
        {
            _NameCreationService = new NameCreationService();
            AddService( typeof(INameCreationService), _NameCreationService );

            ActiveDesignSurfaceChanged += new ActiveDesignSurfaceChangedEventHandler( HostSurfaceManager_ActiveDesignSurfaceChanged);
        }
        /// <summary>
        /// Every surface created through the base class is a HostSurface, which the casts in this
        /// class rely on.
        /// </summary>
        protected override DesignSurface CreateDesignSurfaceCore(IServiceProvider parentProvider)
        {
            return (new HostSurface(parentProvider));
        }

        public HostControl GetNewHost(MesaApiUi mesaApiUi, WinViewBase rootPlugIn, WinViewBase plugIn)
        {
            DesignerFields fields = new DesignerFields(mesaApiUi, plugIn);
            HostSurface surface = (HostSurface)CreateDesignSurface();
			surface.IsLoading = true;

			PlugInChanged += new PlugInChangedEventHandler(surface.OnPlugInChanged);

            CustomPlugInList customList = new CustomPlugInList(mesaApiUi);

            BasicHostLoader loader = new BasicHostLoader(mesaApiUi, customList, rootPlugIn, plugIn);

            IDesignerHost host = (IDesignerHost) surface.GetService(typeof(IDesignerHost));
            // The existing filter service is removed before a wrapper around it is added, because
            // a service container rejects a second registration for the same type.
            ITypeDescriptorFilterService oldFilterService = (ITypeDescriptorFilterService)host.GetService(typeof(ITypeDescriptorFilterService));
            ((IServiceContainer) host).RemoveService(typeof(ITypeDescriptorFilterService));
            ((IServiceContainer) host).AddService( typeof( ITypeDescriptorFilterService ), new DesignerFilterService( oldFilterService ) );


            // The loader needs the host and the name service before BeginLoad runs it. Loader and
            // Fields are assigned afterwards but before Initialize. HostControl is set last, and
            // Reload later reads it from the loader.
            loader.DesignerHost = host;
            loader.NameCreationService = _NameCreationService;
            surface.BeginLoad(loader);

            surface.Loader = loader;
            surface.Fields = fields;

            surface.Initialize();
            ActiveDesignSurface = surface;
            loader.HostControl = new HostControl(surface);

			surface.IsLoading = false;

            return loader.HostControl;
        }

        /// <summary>
        /// Shows an error message and returns null when the path is null or the file does not
        /// exist. This path sets neither Fields nor IsLoading, and the surface does not subscribe
        /// to PlugInChanged.
        /// </summary>
        public HostControl GetNewHost(String fileName)
        {
            if (fileName == null || !(File.Exists(fileName)))
            {
                MesaUtilities.MesaUtils.ShowErrMsg("FileName is incorrect: " + fileName);
                return null;
            }
            HostSurface surface = CreateDesignSurface();
            IDesignerHost host = (IDesignerHost) surface.GetService(typeof(IDesignerHost));
            BasicHostLoader loader = new BasicHostLoader(fileName);

            surface.BeginLoad(loader);

            surface.Loader = loader;
            surface.Initialize();

            return new HostControl(surface);
        }

        public void AddService(Type type, Object serviceInstance)
        {
            ServiceContainer.AddService(type, serviceInstance);
        }

        private void HostSurfaceManager_ActiveDesignSurfaceChanged(object sender, ActiveDesignSurfaceChangedEventArgs e)
        {
        }
        /// <summary>
        /// Passes the manager's ServiceContainer as parent, so each surface resolves the shared
        /// INameCreationService through it.
        /// </summary>
        public HostSurface CreateDesignSurface()
        {
            return ((HostSurface)base.CreateDesignSurface(ServiceContainer));
        }
        /// <summary>
        /// The surface is the sender, so its own OnPlugInChanged ignores the event while every
        /// other subscribed surface handles it.
        /// </summary>
        public void FirePlugInChanged(HostSurface surface, string plugInName)
        {
            PlugInChanged(surface, new PlugInChangedEventArgs(plugInName));
        }
    }

    public class NameCreationService : INameCreationService
    {
        /// <summary>
        /// One-shot name; CreateName returns it once and then clears it.
        /// </summary>
        private string _nextName;

        public NameCreationService()
        {
        }

        public string NextName
        {
            set { _nextName = value; }
        }

        #region INameCreationService Members

        string System.ComponentModel.Design.Serialization.INameCreationService.CreateName(System.ComponentModel.IContainer container, Type type)
        {
            // Return the next name if we are supposed to. If not, make up
            // a unique name of type TYPENAMEN.
            //
            if (_nextName != null && _nextName.Length > 0)
            {
                string nextName = _nextName;
                // Reset to empty so the next call falls through to generated names.
                _nextName = "";
                return nextName;
            }

            // maxNum tracks the smallest numeric suffix and minNum the largest. Only components of
            // exactly this type whose site name starts with the type name are counted. A suffix
            // that does not parse still counts toward sameTypeCount, and its exception is only
            // traced.
            ComponentCollection components = container.Components;
            int maxNum = int.MaxValue;
            int minNum = int.MinValue;
            int sameTypeCount = 0;
            for (int i = 0; i < components.Count; i++)
            {
                Component comp = components[i] as Component;

                if (comp.GetType() == type)
                {
                    string compName = comp.Site.Name;

                    if (compName.StartsWith(type.Name))
                    {
                        sameTypeCount++; // type name matches component instance name

                        try
                        {
                            int number = Int32.Parse(compName.Substring(type.Name.Length));
                            if (number < maxNum)
                            {
                                maxNum = number;
                            }
                            if (number > minNum)
                            {
                                minNum = number;
                            }
                        }
                        catch (Exception ex)
                        {
                            System.Diagnostics.Trace.WriteLine(ex.ToString());
                        }
                    }
                }
            }

            if (sameTypeCount == 0)
            {
                return type.Name + "1";
            }

            // A gap below the smallest number is filled first: with Button3 and Button4 present,
            // maxNum is 3 and the result is Button2. With Button1 and Button2 present, maxNum is
            // 1, minNum is 2 and the result is Button3.
            if (maxNum > 1)
            {
                return (type.Name + (maxNum - 1).ToString());
            }
            else
            {
                return (type.Name + (minNum+1).ToString());
            }        
        }
        /// <summary>
        /// Accepts every name, and ValidateName below never throws.
        /// </summary>
        bool System.ComponentModel.Design.Serialization.INameCreationService.IsValidName(string name)
        {
            return true;
        }
        void INameCreationService.ValidateName(string name)
        {
        }
        #endregion
    }
}
