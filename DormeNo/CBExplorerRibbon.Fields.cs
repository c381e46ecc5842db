/*
 * Declares the explorer ribbon's tabs, groups and buttons, plus a constructor that builds the
 * ribbon through the add-in's ribbon factory and takes the shared request manager before
 * InitializeComponent runs.
 */
using Domain;

namespace DormeNo
{
    partial class CBExplorerRibbon
    {
        private CBRestRequestManager _requestManager;

        public CBExplorerRibbon()
            : base(Globals.Factory.GetRibbonFactory())
        {
            // The same OutlookRequestManager.Instance that the add-in's forms use for their server
            // calls.
            this._requestManager = MesaApi.OutlookRequestManager.Instance;
            this.InitializeComponent();
        }

        /// <summary>
        /// Internal, so other classes in the add-in's assembly can reach these controls.
        /// </summary>
        internal Microsoft.Office.Tools.Ribbon.RibbonTab TabMail;
        internal Microsoft.Office.Tools.Ribbon.RibbonGroup group3;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton button1;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton button2;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton button3;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton BtnTimeEntry;
        internal Microsoft.Office.Tools.Ribbon.RibbonTab TorlaroExplorerTab;
        internal Microsoft.Office.Tools.Ribbon.RibbonGroup group1;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton BtnAttachTo;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton BtnLinkNew;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton BtnRemove;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton button4;
        internal Microsoft.Office.Tools.Ribbon.RibbonGroup group2;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton BtnProperties;
    }
}
