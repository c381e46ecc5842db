using System;
using Microsoft.Office.Tools.Ribbon;

namespace DormeNo
{
    /// <summary>
    /// The host side of the start class: Outlook creates it over its Application and ribbon factory,
    /// calls OnStartup when it loads the add-in and OnShutdown when it closes.
    /// </summary>
    public partial class ThisAddIn
    {
        /// <summary>The running Outlook.</summary>
        public Microsoft.Office.Interop.Outlook.Application Application { get; private set; }

        public event EventHandler Startup;
        public event EventHandler Shutdown;

        public ThisAddIn(Microsoft.Office.Tools.Outlook.Factory factory, Microsoft.Office.Interop.Outlook.Application application)
        {
            Globals.Factory = factory;
            this.Application = application;
            Globals.ThisAddIn = this;
        }

        /// <summary>The ribbons created at startup.</summary>
        public RibbonBase[] Ribbons { get; private set; }

        private void InternalStartup()
        {
            this.Startup += new System.EventHandler(ThisAddIn_Startup);
            this.Shutdown += new System.EventHandler(ThisAddIn_Shutdown);
        }

        public void OnStartup()
        {
            this.InternalStartup();
            this.Ribbons = this.CreateRibbonObjects();
            this.Startup?.Invoke(this, EventArgs.Empty);
            foreach (RibbonBase ribbon in this.Ribbons)
                ribbon.OnLoad();
        }

        public void OnShutdown()
        {
            this.Shutdown?.Invoke(this, EventArgs.Empty);
        }
    }

    internal sealed partial class Globals
    {
        private Globals()
        {
        }

        internal static ThisAddIn ThisAddIn { get; set; }

        internal static Microsoft.Office.Tools.Outlook.Factory Factory { get; set; }
    }
}
