/*
 * Hosts one plugin view, loaded by reflection from a configured library, in the top panel of a
 * split container, with a navigation bar above it and related tabs below it. LoadUI must run first
 * to create the view and record the display modes; Init then attaches the API object, builds the
 * notes control, custom tabs and RelatedTabsCtrl, and applies colors and the saved splitter
 * position. Work flows both ways: the main application calls MesaToPluginEvent, which checks the
 * caller and routes each work type to the notes control, the view's presenter or the view itself.
 * Work raised by the view and the related tabs reaches PluginToMesaUI, which turns it into calls
 * on the main application. The shown object is held in showingNameType, and most actions do
 * nothing or are refused while its id is empty; splitter height, tab visibility and show-linked
 * choices are stored per object type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Infralution.Controls.VirtualTree;
using Infragistics.Win;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinProgressBar;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.UltraWinEditors;
using Infragistics.Win.UltraWinGrid;
using Mesa.Config;
using MesaUtilities;
using System.Reflection;

namespace Mesa
{
	/// <summary>
	/// MesaUIForm is the form that the plugin logic is tied to.  It 
	/// represents an order entity or contact entity in the software.
	/// </summary>
	internal class MesaUIForm : Form, MesaUI.IMesaUIForm
	{
        /// <summary>
        /// Static, so it is shared by every form. Init reads it to hide the designer-built
        /// Notes/Attachments tab control, leaving the lower panel to RelatedTabsCtrl.
        /// </summary>
        public static bool HideOldRelatedTabs = true;

	    private ToolTip toolTip1;
		private UltraProgressBar ultraProgressBar1;
		private Panel panel1;
		private CBSplitContainer splitContainer;
		/// <summary>
		/// Only SetTreeviewPath assigns this list.
		/// </summary>
		public IList TreeviewPath;

		/// <summary>
		/// Read by mesaCtrl_InitializeRow to decide whether the "Linked Item" column is shown.
		/// While it is null, that column's visibility is left as it is.
		/// </summary>
		public UltraCheckEditor chkShowLinkedItems_current;

		private UltraTabControl ultraTabControl1;
        private UltraTabSharedControlsPage ultraTabSharedControlsPage1;
		private UltraTabPageControl ultraTabPageControl2;
		private UltraTabPageControl ultraTabPageControl1;
        private UltraTabSharedControlsPage ultraTabSharedControlsPage2;
		private System.ComponentModel.IContainer components;

		private NavBar navBar1;
        private RelatedNotes relatedNotes1;

        /// <summary>
        /// Cleared by the closing handler when the form is hidden instead of closed.
        /// </summary>
        public bool ContextSet;

        /// <summary>
        /// Last state passed to EnableAllTabs. EnableTabPages applies it whenever a tab is
        /// selected, so a page shown later gets the same read-only state as the current one.
        /// </summary>
        private bool enableTabs = true;

        /// <summary>
        /// Null until Init assigns it. Many methods check it, and without it Init skips the notes,
        /// tabs, navigation bar and colors.
        /// </summary>
        private MesaApiUi mesaApiUI;

        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem mnuSave;
        private ToolStripMenuItem mnuDelete;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripMenuItem mnuDesigner;
        private ToolStripMenuItem mnuViewChanges;
        private ToolStripMenuItem mnuDefaultValues;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem mnuProperties;
        private ToolStripMenuItem mnuPrint;
        /// <summary>
        /// CancelAllRequests cancels this worker only when it exists and is busy.
        /// </summary>
        private System.ComponentModel.BackgroundWorker _getDataWorker;

        /// <summary>
        /// Created in LoadUI. Init, AdjustToFit, UpdateUiInfo and the settings keys read its
        /// DesignedForObjectType without a null check, so LoadUI must succeed before they run.
        /// </summary>
        internal WinViewBase newPlugIn;
        private FenriNor mainApp;

        /// <summary>
        /// The simple assembly name that CallingFromMesa compares against.
        /// </summary>
        private const string assemblyNameForVerification = "Torlaro";

        /// <summary>
        /// originalWidth and originalHeight record panel1's size at the moment SetupColors runs.
        /// </summary>
        private int originalWidth;
        private int originalHeight;
        /// <summary>
        /// GetObjectToForm resets this to false after every call, whether or not an object was
        /// opened.
        /// </summary>
        private bool avoidReloadingList;

        /// <summary>
        /// Filled by AddRelatedObjectsTabToShow. LoadCustomTabs reads it during Init, so entries
        /// must be added before Init runs to get a tab.
        /// </summary>
        private ArrayList arlstShowTabList = new ArrayList(20);
        /// <summary>
        /// Kept non-null by the ShowingNameType setter. GetObjectToForm copies into it, and
        /// ObjectUpdated may replace it through a ref parameter.
        /// </summary>
        private NameGuidType showingNameType = new NameGuidType();

        /// <summary>
        /// Taken from PluginInfo in LoadUI. Init creates the related tabs only when this is above
        /// 0, and shows them by default only when it is above 1.
        /// </summary>
        private int relatedListsMode;
        private int navBarMode;

        /// <summary>
        /// Starts as the same color the designer gives the tab client area. LoadUI replaces it with
        /// the plugin's Color1, and SetupColors applies it to the form and tabs.
        /// </summary>
        private Color pluginColor = Color.FromArgb(216, 228, 248);

        /// <summary>
        /// Set once the Load event has fired. FormLoaded exposes it.
        /// </summary>
        private bool bFormLoaded;

        #region Constructor and Dispose
		/// <summary>
		/// The only constructor
		/// </summary>
		public MesaUIForm(FenriNor mainMesaApp)
		{
			// The designer controls must exist before the styles below take effect and before any
			// other member touches them.
			InitializeComponent();
			this.mainApp = mainMesaApp;

            // User painting, painting only in WM_PAINT and optimized double buffering together
            // reduce flicker when the plugin scrolls or the splitter moves.
            this.SetStyle( ControlStyles.UserPaint, true );
            this.SetStyle( ControlStyles.SupportsTransparentBackColor, true);
            this.SetStyle( ControlStyles.AllPaintingInWmPaint, true );
            this.SetStyle( ControlStyles.OptimizedDoubleBuffer, true );
		}

        /// <summary>
		/// Clean up the objects used by the form.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only the designer components container is disposed here. The base Form disposes the
			// child controls.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// Lays out panel1 to fill the form with the split container inside it. Panel1 holds
        /// navBar1 docked at the top, and LoadUI later adds the plugin there; Panel2 holds the tab
        /// control with Notes (Tag 14) and Attachments (Tag 17), and Init later adds
        /// RelatedTabsCtrl. A hidden progress bar is docked at the bottom. The context menu sits on
        /// Panel1 and the nav bar, and drag and drop on both goes to the item-explorer handlers.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinTabControl.UltraTab ultraTab1 = new Infragistics.Win.UltraWinTabControl.UltraTab();
            Infragistics.Win.UltraWinTabControl.UltraTab ultraTab2 = new Infragistics.Win.UltraWinTabControl.UltraTab();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.ultraProgressBar1 = new Infragistics.Win.UltraWinProgressBar.UltraProgressBar();
            this.ultraTabSharedControlsPage2 = new Infragistics.Win.UltraWinTabControl.UltraTabSharedControlsPage();
            this.panel1 = new System.Windows.Forms.Panel();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mnuSave = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuDelete = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuDesigner = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuViewChanges = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuDefaultValues = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuPrint = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuProperties = new System.Windows.Forms.ToolStripMenuItem();
            this.splitContainer = new CBSplitContainer();
            this.navBar1 = new NavBar();
            this.ultraTabControl1 = new Infragistics.Win.UltraWinTabControl.UltraTabControl();
            this.ultraTabSharedControlsPage1 = new Infragistics.Win.UltraWinTabControl.UltraTabSharedControlsPage();
            this.ultraTabPageControl2 = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
            this.ultraTabPageControl1 = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
            this.panel1.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraTabControl1)).BeginInit();
            this.ultraTabControl1.SuspendLayout();
            this.SuspendLayout();
            // 
            // ultraProgressBar1
            // 
            this.ultraProgressBar1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.ultraProgressBar1.Location = new System.Drawing.Point(0, 570);
            this.ultraProgressBar1.Name = "ultraProgressBar1";
            this.ultraProgressBar1.Size = new System.Drawing.Size(556, 16);
            this.ultraProgressBar1.TabIndex = 1;
            this.ultraProgressBar1.Text = "[Formatted]";
            this.ultraProgressBar1.Visible = false;
            // 
            // ultraTabSharedControlsPage2
            // 
            this.ultraTabSharedControlsPage2.Location = new System.Drawing.Point(-10000, -10000);
            this.ultraTabSharedControlsPage2.Name = "ultraTabSharedControlsPage2";
            this.ultraTabSharedControlsPage2.Size = new System.Drawing.Size(552, 221);
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.Transparent;
            this.panel1.Controls.Add(this.splitContainer);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Margin = new System.Windows.Forms.Padding(30);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(556, 570);
            this.panel1.TabIndex = 12;
            this.panel1.MouseWheel += new System.Windows.Forms.MouseEventHandler(this.panel1_MouseWheel);
            this.panel1.Scroll += new System.Windows.Forms.ScrollEventHandler(this.panel1_Scroll);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuSave,
            this.mnuDelete,
            this.toolStripSeparator2,
            this.mnuDesigner,
            this.mnuDefaultValues,
            this.mnuPrint,
            this.toolStripSeparator1,
            this.mnuViewChanges,
            this.mnuProperties});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(161, 148);
            this.contextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip1_Opening);
            // 
            // mnuSave
            // 
            this.mnuSave.Image = global::Mesa.Properties.Resources.Save_SmallImage;
            this.mnuSave.Name = "mnuSave";
            this.mnuSave.Size = new System.Drawing.Size(160, 22);
            this.mnuSave.Text = "Save";
            this.mnuSave.Click += new System.EventHandler(this.saveToolStripMenuItem_Click);
            // 
            // mnuDelete
            // 
            this.mnuDelete.Image = global::Mesa.Properties.Resources.Delete_32x32;
            this.mnuDelete.Name = "mnuDelete";
            this.mnuDelete.Size = new System.Drawing.Size(160, 22);
            this.mnuDelete.Text = "Delete";
            this.mnuDelete.Click += new System.EventHandler(this.deleteToolStripMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(157, 6);
            // 
            // mnuDesigner
            // 
            this.mnuDesigner.Image = global::Mesa.Properties.Resources.FormDesigner16x16;
            this.mnuDesigner.Name = "mnuDesigner";
            this.mnuDesigner.Size = new System.Drawing.Size(160, 22);
            this.mnuDesigner.Text = "Form Designer...";
            this.mnuDesigner.Click += new System.EventHandler(this.formDesignerToolStripMenuItem_Click);
            // 
            // mnuViewChanges
            // 
            this.mnuViewChanges.Name = "mnuViewChanges";
            this.mnuViewChanges.Size = new System.Drawing.Size(160, 22);
            this.mnuViewChanges.Text = "View Changes...";
            this.mnuViewChanges.Click += new System.EventHandler(this.mnuViewChanges_Click);
            // 
            // mnuDefaultValues
            // 
            this.mnuDefaultValues.Image = global::Mesa.Properties.Resources.DefaultValues16x16;
            this.mnuDefaultValues.Name = "mnuDefaultValues";
            this.mnuDefaultValues.Size = new System.Drawing.Size(160, 22);
            this.mnuDefaultValues.Text = "Default Values...";
            this.mnuDefaultValues.Click += new System.EventHandler(this.defaultValuesToolStripMenuItem_Click);
            // 
            // mnuPrint
            // 
            this.mnuPrint.Image = global::Mesa.Properties.Resources.Print_16x16;
            this.mnuPrint.Name = "mnuPrint";
            this.mnuPrint.Size = new System.Drawing.Size(160, 22);
            this.mnuPrint.Text = "Print";
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(157, 6);
            // 
            // mnuProperties
            // 
            this.mnuProperties.Image = global::Mesa.Properties.Resources.Properties_Small;
            this.mnuProperties.Name = "mnuProperties";
            this.mnuProperties.Size = new System.Drawing.Size(160, 22);
            this.mnuProperties.Text = "Properties";
            this.mnuProperties.Click += new System.EventHandler(this.propertiesToolStripMenuItem_Click);
            // 
            // splitContainer
            // 
            this.splitContainer.BackColor = System.Drawing.Color.Transparent;
            this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer.Location = new System.Drawing.Point(0, 0);
            this.splitContainer.Margin = new System.Windows.Forms.Padding(0);
            this.splitContainer.Name = "splitContainer";
            this.splitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer.Panel1
            // 
            this.splitContainer.Panel1.AllowDrop = true;
            this.splitContainer.Panel1.BackColor = System.Drawing.Color.Transparent;
            this.splitContainer.Panel1.ContextMenuStrip = this.contextMenuStrip1;
            this.splitContainer.Panel1.Controls.Add(this.navBar1);
            this.splitContainer.Panel1.DragOver += new System.Windows.Forms.DragEventHandler(this.OnItemExplorerDragOver);
            this.splitContainer.Panel1.DragDrop += new System.Windows.Forms.DragEventHandler(this.OnItemExplorerDragDrop);
            // 
            // splitContainer.Panel2
            // 
            this.splitContainer.Panel2.BackColor = System.Drawing.Color.White;
            this.splitContainer.Panel2.Controls.Add(this.ultraTabControl1);
            this.splitContainer.Size = new System.Drawing.Size(556, 570);
            this.splitContainer.SplitterDistance = 319;
            this.splitContainer.SplitterWidth = 5;
            this.splitContainer.TabIndex = 1;
            // 
            // navBar1
            // 
            this.navBar1.AllowDrop = true;
            this.navBar1.BackColor = System.Drawing.Color.Transparent;
            this.navBar1.ContextMenuStrip = this.contextMenuStrip1;
            this.navBar1.Dock = System.Windows.Forms.DockStyle.Top;
            this.navBar1.Location = new System.Drawing.Point(0, 0);
            this.navBar1.Name = "navBar1";
            this.navBar1.Size = new System.Drawing.Size(556, 67);
            this.navBar1.TabIndex = 1;
            this.navBar1.DragOver += new System.Windows.Forms.DragEventHandler(this.OnItemExplorerDragOver);
            this.navBar1.DragDrop += new System.Windows.Forms.DragEventHandler(this.OnItemExplorerDragDrop);
            // 
            // ultraTabControl1
            // 
            appearance1.BackColor = System.Drawing.SystemColors.ControlLightLight;
            appearance1.ThemedElementAlpha = Infragistics.Win.Alpha.Transparent;
            this.ultraTabControl1.Appearance = appearance1;
            appearance2.BackColor = System.Drawing.Color.FromArgb(216, 228, 248);
            this.ultraTabControl1.ClientAreaAppearance = appearance2;
            this.ultraTabControl1.Controls.Add(this.ultraTabSharedControlsPage1);
            this.ultraTabControl1.Controls.Add(this.ultraTabPageControl2);
            this.ultraTabControl1.Controls.Add(this.ultraTabPageControl1);
            this.ultraTabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ultraTabControl1.Location = new System.Drawing.Point(0, 0);
            this.ultraTabControl1.Name = "ultraTabControl1";
            appearance3.BackColor = System.Drawing.Color.FromArgb(122, 150, 223);
            this.ultraTabControl1.SelectedTabAppearance = appearance3;
            this.ultraTabControl1.SharedControlsPage = this.ultraTabSharedControlsPage2;
            this.ultraTabControl1.Size = new System.Drawing.Size(556, 244);
            this.ultraTabControl1.TabIndex = 0;
            ultraTab1.Key = "Notes";
            ultraTab1.TabPage = this.ultraTabPageControl1;
            ultraTab1.Tag = 14;
            ultraTab1.Text = "Notes";
            ultraTab2.Key = "Attachments";
            ultraTab2.TabPage = this.ultraTabPageControl2;
            ultraTab2.Tag = 17;
            ultraTab2.Text = "Attachments";
            this.ultraTabControl1.Tabs.AddRange(new Infragistics.Win.UltraWinTabControl.UltraTab[] {
            ultraTab1,
            ultraTab2});
            this.ultraTabControl1.ViewStyle = Infragistics.Win.UltraWinTabControl.ViewStyle.Office2003;
            this.ultraTabControl1.SelectedTabChanged += new Infragistics.Win.UltraWinTabControl.SelectedTabChangedEventHandler(this.ultraTabControl1_SelectedTabChanged);
            // 
            // ultraTabSharedControlsPage1
            // 
            this.ultraTabSharedControlsPage1.Location = new System.Drawing.Point(-10000, -10000);
            this.ultraTabSharedControlsPage1.Name = "ultraTabSharedControlsPage1";
            this.ultraTabSharedControlsPage1.Size = new System.Drawing.Size(552, 233);
            // 
            // ultraTabPageControl2
            // 
            this.ultraTabPageControl2.Location = new System.Drawing.Point(-10000, -10000);
            this.ultraTabPageControl2.Name = "ultraTabPageControl2";
            this.ultraTabPageControl2.Size = new System.Drawing.Size(552, 221);
            // 
            // ultraTabPageControl1
            // 
            this.ultraTabPageControl1.Location = new System.Drawing.Point(2, 21);
            this.ultraTabPageControl1.Name = "ultraTabPageControl1";
            this.ultraTabPageControl1.Size = new System.Drawing.Size(552, 221);
            // 
            // MesaUIForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(556, 586);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.ultraProgressBar1);
            this.KeyPreview = true;
            this.Name = "MesaUIForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "TorlaroUIForm";
            this.Load += new System.EventHandler(this.MesaUIForm_Load);
            this.VisibleChanged += new System.EventHandler(this.MesaUIForm_VisibleChanged);
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.OnItemExplorerDragDrop);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.MesaUIForm_KeyUp);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MesaUIForm_FormClosing);
            this.Validated += new System.EventHandler(this.MesaUIForm_Validated);
            this.panel1.ResumeLayout(false);
            this.contextMenuStrip1.ResumeLayout(false);
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            this.splitContainer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ultraTabControl1)).EndInit();
            this.ultraTabControl1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets/sets the avoid reloading list value
        /// </summary>
        public bool AvoidReloadingList
        {
            // Callers set this; GetObjectToForm clears it at the end of each call.
            get { return avoidReloadingList; }
            set { avoidReloadingList = value; }
        }

        /// <summary>
        /// Gets/sets the object type and guid of the order currently being dealt with
        /// in the form.
        /// </summary>
        public NameGuidType ShowingNameType
        {
            get { return showingNameType; }
            set
            {
                // A null assignment is replaced with an empty NameGuidType, so ShowingObjectId and
                // ShowingObjectName never dereference null and GetObjectToForm always has a target
                // to copy into.
                if (null != value)
                {
                    showingNameType = value;
                }
                else
                {
                    showingNameType = new NameGuidType();
                }
            }
        }

        /// <summary>
        /// Gets the object type of the order currently being dealt with
        /// in the form.
        /// </summary>
        public Guid ShowingObjectId
        {
            // Guid.Empty means no object is shown. ValidPluginData, the context menu and several
            // handlers treat it that way.
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                if (null != showingNameType)
                {
                    return showingNameType.GuidId;
                }
                else
                {
                    return Guid.Empty;
                }
            }
        }

        /// <summary>
        /// Gets the name of the order currently being dealt with
        /// in the form.
        /// </summary>
        public string ShowingObjectName
        {
            // Empty when nothing is shown, so UpdateUiInfo then builds a caption of the entity
            // name alone.
            get
            {
                if (null != showingNameType)
                {
                    return showingNameType.Name;
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Gets the object type of the plugin
        /// </summary>
        public int PluginType
        {
            // Returns 0 before LoadUI has created a view. Menu checks such as CanDesign and
            // RebuildPrintMenu treat values above 0 as a real type.
            get
            {
                if (null != newPlugIn)
                {
                    return newPlugIn.DesignedForObjectType;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Gets the owner of the object shown in the form.
        /// </summary>
        public Guid ShowingOwner
        {
            get
            {
                // Reads field 5 from the view's presenter and parses it as a Guid. Guid.Empty is
                // returned when there is no view or presenter.
                if (null != newPlugIn && null != newPlugIn.Controller)
                {
                    return MesaUtilities.MesaUtilsBase.ParseGuid(newPlugIn.Controller.GetValue( 5 ));
                }
                else
                {
                    return Guid.Empty;
                }
            }
        }

        /// <summary>
        /// Gets the access level of the object shown in the form.
        /// </summary>
        public AccessLevel ShowingAcessLevel
        {
            get
            {
                // Falls back to AccessLevel.None both when the presenter value cannot be parsed
                // and when there is no view or presenter.
                if (null != newPlugIn && null != newPlugIn.Controller)
                {
                    return MesaUtilities.MesaUtilsBase.ParseEnumerator<MesaUtilities.AccessLevel>(newPlugIn.Controller.AccessLevel, MesaUtilities.AccessLevel.None);
                }
                else
                {
                    return MesaUtilities.AccessLevel.None;
                }
            }
        }

        public bool OriginatedFromRelatedList
        {
            // Always false for this form.
            get { return false; }
        }

        /// <summary>
        /// Gets/sets the visibility of the navigation bar
        /// </summary>
        public bool NavBarVisible
        {
            get
            {
                // Passes straight through to the navigation bar control.
                return navBar1.Visible;
            }
            set
            {
                navBar1.Visible = value;
            }
        }

        /// <summary>
        /// Gets/sets the visibility of the related tabs
        /// </summary>
        public bool RelatedTabsVisible
        {
            get
            {
                // Visible means Panel2 of the splitter is not collapsed.
                return !splitContainer.Panel2Collapsed;
            }
            set
            {
                // The setter goes through ShowRelatedTabs, so it also saves notes, stores the
                // choice for this object type and reloads the tabs when they are shown.
                ShowRelatedTabs(value);
            }
        }

        /// <summary>
        /// Null until CreateRelatedTabs runs from Init, which happens only when relatedListsMode is
        /// above 0. Each user of this field checks for null.
        /// </summary>
        RelatedTabsCtrl relatedTabs;
        /// <summary>
        /// Gets the RelatedTabsCtrl
        /// </summary>
        public RelatedTabsCtrl RelatedTabsCtrl
        {
            get
            {
                return relatedTabs;
            }
        }

        /// <summary>
        /// Gets the related lists mode value.
        /// </summary>
        public int RelatedListsMode
        {
            // Value copied from PluginInfo by LoadUI.
            get
            {
                return relatedListsMode;
            }
        }

        /// <summary>
        /// Gets the navigation bar mode value.
        /// </summary>
        public int NavBarMode
        {
            // Value copied from PluginInfo by LoadUI.
            get
            {
                return navBarMode;
            }
        }

        /// <summary>
        /// Gets the plugin color.
        /// </summary>
        public Color PluginColor
        {
            // The plugin's Color1 after LoadUI, or the default light blue before it.
            get
            {
                return pluginColor;
            }
        }

        /// <summary>
        /// Gets the formloaded value
        /// </summary>
        public bool FormLoaded
        {
            // True once the Load event has run.
            get
            {
                return bFormLoaded;
            }
        }
        #endregion

        #region Init
        /// <summary>
        /// Creates the related tabs control and places it below the plugin.
        /// </summary>
        private void CreateRelatedTabs()
        {
            // Related-tab actions are sent to PluginToMesaUI, the same handler the plugin's own
            // work goes to, so both are handled in one place.
            MesaObjectActionEventHandler actionHandler = new MesaObjectActionEventHandler(PluginToMesaUI);
            // Needs mesaApiUI already assigned, which is why Init calls this only inside its
            // mesaApiUI check.
            relatedTabs = new RelatedTabsCtrl(this, mesaApiUI, actionHandler);
            relatedTabs.Dock = System.Windows.Forms.DockStyle.Fill;
            // Fill-docked in Panel2 next to the designer tab control, which Init hides when
            // HideOldRelatedTabs is true.
            this.splitContainer.Panel2.Controls.Add(relatedTabs);
        }

		/// <summary>
		/// Initializes the form using the passed api object.
		/// </summary>
        /// <param name="mesaApiUI">To be used to call methods on the api ui object.</param>
        /// <returns>True if initialization is successful, false otherwise.</returns>
        public bool Init(MesaApiUi mesaApiUI)
        {
            bool success = false;

            // Paired with the ResumeLayout after the try block, so layout resumes even when
            // initialization throws.
            this.SuspendLayout();

            // When the static flag is set, the older Notes/Attachments tab control stays hidden.
            ultraTabControl1.Visible = !HideOldRelatedTabs;

            // Stores the splitter position each time the user drags it; the handler saves only
            // while the related tabs are expanded.
            splitContainer.SplitterMoved += OnContainerSplitterMoved;

            try
            {
                //assumptions: login has already occurred.
                this.mesaApiUI = mesaApiUI;

                // Default visibility from the mode: for example, mode 2 shows the tabs, mode 1
                // creates them collapsed, and mode 0 creates none.
                bool showTabs = relatedListsMode > 1;

                //check for a setting
                string showRelatedTabs = string.Format("ShowRelatedTabs_{0}", newPlugIn.DesignedForObjectType);
                string settingValue = string.Empty;
                if (null != mesaApiUI &&
                    mesaApiUI.GetUserSetting(showRelatedTabs, ref settingValue))
                {
                    // A stored user setting overrides the mode default, with the mode-derived
                    // value as the fallback.
                    showTabs = MesaUtilsBase.ParseBoolean(settingValue, showTabs);
                }

                splitContainer.Panel2Collapsed = !showTabs;
                // Keeps the main application's View Related Tabs check mark in step with this
                // form.
                mainApp.ToolBaseCheck("mnuViewRelatedTabs", showTabs);

                //let the new plugin run through its initialization
                newPlugIn.Initialize(this.mesaApiUI);

                // Applies the saved splitter height, or shrinks the upper panel to the view's
                // designer height.
                AdjustToFit();

                // Everything below needs the API object. With a null mesaApiUI the form shows only
                // the view, and relatedNotes1 stays unset.
                if (null != this.mesaApiUI)
                {
                    //for the related list control initialization
                    //(needs to happen before any code that might trigger the firing of the MesaToPluginEvent event from the
                    //view-- e.g. the ObjectAdded event)
                    InitializeTabControls();

                    //setup the delete popup text
                    string objectName = this.mesaApiUI.Schema.ObjectSingularNameGet(PluginType);
                    // Example: a singular name of "Task" makes the menu read "Delete Task". An
                    // empty name leaves the plain "Delete".
                    if (string.IsNullOrEmpty(objectName))
                    {
                        this.mnuDelete.Text = "Delete";
                    }
                    else
                    {
                        this.mnuDelete.Text = string.Format("Delete {0}", objectName);
                    }

                    //allow this form to know when someone wants event to be initiated towards Mesa
                    //from these windows
                    this.relatedNotes1.DoMessageObjectParmsEvent += new MessageObjectParmsEventHandler(ActOnRelatedObject);

                    //setup the navigation bar.
                    navBar1.Visible = true;
                    // The bar's label is the schema name for the view's object type, and its image
                    // is the large icon for that type.
                    string barLabel = this.mesaApiUI.Schema.ObjectNameGet(newPlugIn.DesignedForObjectType, true);
                    Image imageValue = this.mesaApiUI.ImageManager.GetImage(newPlugIn.DesignedForObjectType, ImageSize.Large);
                    this.navBar1.Initialize(imageValue, barLabel);

                    // Custom tabs and RelatedTabsCtrl exist only when the related lists mode is
                    // above 0.
                    if (relatedListsMode > 0)
                    {
                        // LoadCustomTabs adds one tab for each entry queued by
                        // AddRelatedObjectsTabToShow.
                        this.LoadCustomTabsBuildList();
                        LoadCustomTabs();

                        CreateRelatedTabs();
                    }

                    // Runs after the custom tabs are added, so its loop also colors them by their
                    // own object types.
                    SetupColors();

                    //relatedNotes1 is part of the related tabs, so dont call this
                    //before the related tabs are created.
                    relatedNotes1.Init(this.mesaApiUI, this);
                }
            }
            catch (Exception ex)
            {
                // Any failure is reported and initialization stops at that point, leaving the form
                // partly set up.
                CustomExceptionHandler.HandleException(ex, false, true);
            }

            this.ResumeLayout();

            return success;
        }

        /// <summary>
        /// Saving only while the tabs are expanded keeps the collapsed position, which sits near
        /// the bottom of the container, from overwriting the user's chosen height.
        /// </summary>
        private void OnContainerSplitterMoved( object sender, SplitterEventArgs e )
        {
            if ( relatedTabs != null && !relatedTabs.Hidden )
                SaveSplitterLocation();
        }

        private void MesaUIForm_Load( object sender, EventArgs e )
        {
            bFormLoaded = true;
        }

        /// <summary>
        /// Creates the notes control and places it on the Notes tab page. ClearAllRelatedLists,
        /// CreateNewNote and SaveNotes all act on this control.
        /// </summary>
        private void InitializeTabControls()
        {
            //create the notes tab
            this.relatedNotes1 = new RelatedNotes();
            // Init calls Init on the notes control a second time after the related tabs have been
            // created.
            this.relatedNotes1.Init(this.mesaApiUI, this);
            this.relatedNotes1.BackColor = Color.FromArgb(216, 228, 248);
            this.relatedNotes1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.relatedNotes1.Location = new System.Drawing.Point(0, 0);
            this.relatedNotes1.Name = "relatedNotes1";
            // Starts editable; EnableTabPages later sets ReadOnly from whether an object is shown.
            this.relatedNotes1.ReadOnly = false;
            this.relatedNotes1.Size = new System.Drawing.Size(552, 141);
            this.relatedNotes1.TabIndex = 0;
            this.ultraTabPageControl1.Controls.Add(this.relatedNotes1);
        }

        private void MesaUIForm_Validated(object sender, EventArgs e)
        {
            // When the form validates, changes are saved automatically, but only for a shown
            // object and only when the view does not do manual updates.
            if (ValidPluginData() && !this.newPlugIn.ManualUpdates)
            {
                SaveIfChanged();
            }
        }

        private void MesaUIForm_VisibleChanged(object sender, EventArgs e)
        {
            // Reapplies the splitter height each time the form becomes visible, including when a
            // hidden form is shown again.
            if (this.Visible)
            {
                AdjustToFit();
            }
        }

        /// <summary>
        /// Returns the stored splitter distance for this object type, or -1 when none is stored or
        /// it does not parse.
        /// </summary>
        private int GetSplitterLocation()
        {
            int action = -1;

            if (null != mesaApiUI)
            {
                string settingValue = string.Empty;
                string settingName = string.Format("RelatedTabsSplitterSize_{0}", newPlugIn.DesignedForObjectType);
                // An old-style user setting, named like "RelatedTabsSplitterSize_3", takes
                // priority and is moved into the registry value.
                if ( mesaApiUI.GetUserSetting(settingName, ref settingValue) )
                {
                    //old user setting: move it over to the registry key
                    mesaApiUI.RemoveUserSetting(settingName);
                    // Example: an old value "240" for type 3 writes "240" under value "3" of key
                    // RelatedTabsSplitterSize and returns 240. Later calls then take the registry
                    // branch.
                    action = MesaUtilsBase.ParseInteger(settingValue, -1);
                    if (action >= 0)
                    {
                        // Save in new format:
                        mesaApiUI.RegistrySetKeyValue("RelatedTabsSplitterSize", this.newPlugIn.DesignedForObjectType.ToString(), action.ToString());
                    }
                }
                else if ( mesaApiUI.RegistryGetKeyValue("RelatedTabsSplitterSize", this.newPlugIn.DesignedForObjectType.ToString(), ref settingValue) )
                {
                    // new setting
                    action = MesaUtilsBase.ParseInteger(settingValue, -1);
                }
            }

            return action;
        }

        /// <summary>
        /// Changes the size of the plugin to fit preferences.
        /// </summary>
        private void AdjustToFit()
        {
            //adjust splitter distance
            int splitterLocation = GetSplitterLocation();
            if (splitterLocation >= 0)
            {
                this.splitContainer.SplitterDistance = splitterLocation;
            }
            else
            {
                {
                    // A designer height of -1 means none is set, so the current splitter is left
                    // alone.
                    if (newPlugIn.DesignerHeight == -1)
                        return;

                    if (this.newPlugIn.DesignerHeight < this.splitContainer.SplitterDistance)
                    {
                        this.splitContainer.SplitterDistance = this.newPlugIn.DesignerHeight;
                    }
                }
            }
        }

        /// <summary>
        /// Loads the passed plug-in into the form.
        /// </summary>
        /// <param name="plugInfo">The plugin configuration: library location, class name, object type,
        /// navigation bar mode and related lists mode.</param>
        /// <param name="initialSize">The initial size that the user interface should encompass.  This will still be effected by
        /// designer settings.  Related lists are the most commonly set in the designer.</param>
        /// <returns>True if successful, false otherwise.</returns>
        public bool LoadUI(PluginInfo plugInfo, System.Drawing.Size initialSize)
        {
            // Returns false, without changing the form, when there is no config or no main
            // application.
            bool success = false;

            if ((null == plugInfo) || (null == this.mainApp))
            {
                return success;
            }

            string pluginLocation = plugInfo.Location;
            string pluginClass = plugInfo.ClassName;
            int pluginObjType = plugInfo.ObjectType;
            int pluginFormDataHolderId = plugInfo.FormDataHolderId;
            int pluginFormDataId = plugInfo.FormDataId;

            //if the parameters aren't valid, don't do anything
            if ((pluginLocation.Length < 1) && (pluginClass.Length < 1))
            {
                return success;
            }

            // Both modes are stored before the library loads, and Init reads them later.
            this.navBarMode = plugInfo.NavBarMode;

            this.relatedListsMode = plugInfo.RelatedListsMode;

            // The path is taken relative to the folder of the program, whose assembly holds the
            // views. When the class is not found, or is not a WinViewBase, the generic custom view in
            // the same library is tried next.
            Assembly asm = null;
            try
            {
                // Path.Combine returns pluginLocation unchanged when it is an absolute path, so a
                // configured absolute path bypasses the program folder.
                asm = Assembly.LoadFrom(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(typeof(WinViewBase).Assembly.Location), pluginLocation));
                //get most traditional way, the configured way, to create the new plugin
                newPlugIn = asm.CreateInstance(pluginClass) as WinViewBase;
                //if that doesn't work try to create it as a custom plugin
                if (newPlugIn == null) { newPlugIn = asm.CreateInstance("MesaUI.Plugin_Custom") as WinViewBase; }
            }
            catch (System.Reflection.TargetInvocationException ex)
            {
                //the inner exception should be filled with the correct details.
                //the outer exception just wraps the inner exception.
                string errorString =
                    //the last line of the message is the most important, so show it first
                    string.Format("ERROR:  The configured plugin, '{0}', was not created properly.\n\nReason: {1}\n{2}",
                    pluginClass, ex.InnerException.Message, ex.Message);

                // The exception is logged and the formatted message is also shown to the user.
                CustomExceptionHandler.HandleException(ex, false);
                MesaUtilities.MesaUtils.ShowErrMsg(errorString);

                return success;
            }
            catch (System.Exception ex)
            {
                CustomExceptionHandler.HandleException(string.Format("The configured plugin, '{0}', was not created properly.", pluginClass), ex, false, true);
                return success;
            }

            //the new plugin should be valid, if it was loaded from the dll
            if (null != newPlugIn)
            {
                // The view gets its object type and form data ids from the config. PluginType and
                // the per-type setting keys depend on DesignedForObjectType.
                newPlugIn.DesignedForObjectType = pluginObjType;
                newPlugIn.FormDataHolderId = pluginFormDataHolderId;
                newPlugIn.FormDataId = pluginFormDataId;

                //fix the size of the new window to the initial size
                this.SuspendLayout();
                newPlugIn.SuspendLayout();

                //add the main plugin to the window's controls
                this.splitContainer.Panel1.Controls.Add(this.newPlugIn);

                // Matches the window state of the active MDI child, so a new form opens maximized
                // when the others are.
                this.WindowState = this.mainApp.ActiveMDIChildWindowState();

                this.newPlugIn.Dock = System.Windows.Forms.DockStyle.Fill;
                // Bringing the view to the front of the z-order makes it dock last, so it fills
                // the space under the nav bar. It also becomes Panel1.Controls[0], which the
                // collapse and expand methods rely on.
                this.newPlugIn.BringToFront();
                this.newPlugIn.AutoScroll = true;
                this.newPlugIn.Visible = true;

                this.newPlugIn.MainForm = this.mainApp;
                // Work raised by the view goes to PluginToMesaUI. Scrolling or wheeling the view
                // repaints panel1.
                this.newPlugIn.MesaPluginWork += this.PluginToMesaUI;
                this.newPlugIn.Scroll += this.panel1_Scroll;
                this.newPlugIn.MouseWheel += this.panel1_MouseWheel;

                // Sized while layout is suspended, so the size is applied once with the view
                // already in place.
                this.Size = initialSize;
                // The color is only stored here; SetupColors applies it during Init.
                this.pluginColor = plugInfo.Color1;

                //wait till the end to resume layout for smoother
                //transition
                newPlugIn.ResumeLayout();
                this.ResumeLayout();

                success = true;
            }
            else
            {
                // asm is set here because every load failure returned from a catch block above.
                string errorString =
                    string.Format("ERROR:  The configured plugin, '{0}', was not found in the expected library,\n\n\t{1}\n\nPlease verify that this library file exists and is the expected version.",
                    pluginClass, asm.Location );

                // Before Init, mesaApiUI is still null, so the error goes through the shared
                // utility message box.
                if (null != this.mesaApiUI)
                {
                    this.mesaApiUI.ShowErrMsg(errorString);
                }
                else
                {
                    MesaUtilities.MesaUtils.ShowErrMsg(errorString);
                }

                return success;
            }

            // Sets the caption and nav bar text. UpdateUiInfo reads the schema singleton rather
            // than mesaApiUI, so it works before Init.
            UpdateUiInfo();

            return success;
        }

        /// <summary>
        /// Sets up color on the form.
        /// </summary>
        private void SetupColors()
        {
            //set the main form backcolor to the plugin color
            this.BackColor = pluginColor;

            //need to remember these, since they may change
            //with a resize
            originalWidth = panel1.Width;
            originalHeight = panel1.Height;

            // Repaints the whole form on every resize, not just the newly exposed area.
            this.ResizeRedraw = true;

            string tabBackground = string.Empty;
            bool colorTabs = true;
            // A "TabBackground" user setting can turn tab coloring off; without the setting, tabs
            // are colored.
            if (this.mesaApiUI.GetUserSetting("TabBackground", ref tabBackground))
            {
                colorTabs = MesaUtilsBase.ParseBoolean(tabBackground, colorTabs);
            }

            if (colorTabs)
            {
                //set the active tab color to the plugin color
                ultraTabControl1.Appearance.BackColor = pluginColor;
                ultraTabControl1.Appearance.BackColor2 = pluginColor;

                //for each tab loop
                int objectType = 0;
                PluginInfo retInfo = null;
                for (int i = 0; i < this.ultraTabControl1.Tabs.Count; i++)
                {
                    // Each tab's Tag holds an object type: 14 for Notes, 17 for Attachments, and
                    // for custom tabs the type AddCustomTab stored. A Tag that does not parse
                    // gives 0.
                    objectType = MesaUtilsBase.ParseInteger( ultraTabControl1.Tabs[i].Tag, 0 );

                    retInfo = mesaApiUI.Schema.GetPluginInfoById( objectType );
                    // A type with no plugin info gets this form's color; otherwise the tab takes
                    // that type's own Color1, so each custom tab matches its object type.
                    if (null == retInfo)
                    {
                        ultraTabControl1.Tabs[i].ActiveAppearance.BackColor = pluginColor;
                        ultraTabControl1.Tabs[i].ActiveAppearance.BackColor2 = pluginColor;

                        ultraTabControl1.Tabs[i].Appearance.BackColor = pluginColor;
                        ultraTabControl1.Tabs[i].Appearance.BackColor2 = pluginColor;

                        ultraTabControl1.Tabs[i].ClientAreaAppearance.BackColor = pluginColor;
                        ultraTabControl1.Tabs[i].ClientAreaAppearance.BackColor2 = pluginColor;
                    }
                    else
                    {
                        ultraTabControl1.Tabs[i].ActiveAppearance.BackColor = retInfo.Color1;
                        ultraTabControl1.Tabs[i].ActiveAppearance.BackColor2 = retInfo.Color1;

                        ultraTabControl1.Tabs[i].Appearance.BackColor = retInfo.Color1;
                        ultraTabControl1.Tabs[i].Appearance.BackColor2 = retInfo.Color1;

                        ultraTabControl1.Tabs[i].ClientAreaAppearance.BackColor = retInfo.Color1;
                        ultraTabControl1.Tabs[i].ClientAreaAppearance.BackColor2 = retInfo.Color1;
                    }
                }
            }
        }
        #endregion

        #region Event Methods
        /// <summary>
        /// Checks whether the form is showing a valid object.
        /// </summary>
        private bool ValidPluginData()
        {
            // An object counts as shown as soon as its id is set; the view itself is not checked.
            bool success = (Guid.Empty != this.ShowingObjectId);

            return success;
        }

        /// <summary>
        /// Identifies if the calling assembly is the main application
        /// </summary>
        /// <returns>True if called from the main application, false otherwise</returns>
        private bool CallingFromMesa()
        {
            // Events are acted on only when this form's MDI parent is a FenriNor and the calling
            // assembly's simple name equals assemblyNameForVerification. MesaToPluginEvent applies
            // this to every call, including the ones this form makes itself.
            bool calledFromMesa = false;

            calledFromMesa = (this.MdiParent is FenriNor);

            //to ensure this dll wasn't downloaded later with the same name as
            //the main application, verify that the calling assembly is truely the expected name
            if (calledFromMesa)
            {
                // GetName().Name is the simple name without version, culture or key, so only the
                // name is compared.
                calledFromMesa = (Assembly.GetCallingAssembly().GetName().Name == assemblyNameForVerification);
            }

            return calledFromMesa;
        }

        /// <summary>
        /// Calls the plugin control to manipulate the underneath object or user interface.
        /// </summary>
        /// <param name="mesaArgs">The function to send to the plugin control for performance.</param>
        public void MesaToPluginEvent(MesaWorkEventArgs mesaArgs)
        {
            // there must be a valid work event class passed and this method must be called
            // by the main application
            if (null != mesaArgs && CallingFromMesa())
            {
                // All cases below run only after the null and caller checks above have passed.
                switch (mesaArgs.WorkType)
                {
                    // New item selected
                    case MesaWorkType.MAWT_NavMove_FirstRecord:
                        {
                            // Saves the object being left before switching. SaveIfChanged calls
                            // this method again with MAWT_Save, one level deep.
                            SaveIfChanged();
                            // Empties the notes list so notes of the previous object do not remain
                            // while the new one opens.
                            this.ClearAllRelatedLists();
                            this.OpenMesaOrderData(mesaArgs);
                        }
                        break;

                    // Save current item
                    case MesaWorkType.MAWT_Save:
                        {
                            // Notes are saved before the view is asked to save, so both are stored
                            // for the same object.
                            this.SaveNotes();
                            // Goes through the presenter step first, then reaches the view only if
                            // MessageForThisControl accepts the work, marshalled to the view's
                            // thread when needed.
                            FireMesaToPluginBaseEvent(mesaArgs, this.newPlugIn);
                        }
                        break;

                    // A call is being sent from the item being updated
                    case MesaWorkType.MAWT_ObjectUpdated:
                        // The "as" cast yields null for any other data type, and ObjectUpdated
                        // returns at once on null.
                        NameGuidTypeChange nameTypeChange = mesaArgs.Data as NameGuidTypeChange;
                        ObjectUpdated(nameTypeChange);
                        break;

                    case MesaWorkType.JMAWT_Notify_Modified:
                        // Reopens the shown object when it is the one modified. The modify notice
                        // is then passed on to the view as well.
                        UpdateWhenObjectModified(mesaArgs);

                        // Pass work to plugin after the rest is done
                        FireToMesaPluginEvent(this.newPlugIn, mesaArgs);

                        break;

                    case MesaWorkType.MAWT_Notify_Security:
                        {
                            // Security changes are applied only to a loaded view and only when the
                            // change concerns the shown object.
                            if (null != this.newPlugIn)
                            {
                                SecurityChange securityChange = mesaArgs.Data as SecurityChange;
                                if( null != securityChange && securityChange.HasChanged(this.ShowingObjectId))
                                { 
                                    // Inform the object
                                    if (securityChange.OwnerChanged)
                                    {
                                        // Writes the new owner to field 5, the same field
                                        // ShowingOwner reads.
                                        this.newPlugIn.Controller.SetValue(5, securityChange.NewOwner);
                                    }

                                    if( securityChange.AccessChanged )
                                    {
                                        // Writes the new access level to field 10 of the
                                        // presenter.
                                        this.newPlugIn.Controller.SetValue(10, securityChange.NewAccessLevel);
                                    }
                                }
                            }
                        }
                        break;

                    case MesaWorkType.MAWT_Refresh:
                        {
                            // Validate that this control pass should be done
                            if (null != this.newPlugIn)
                            {
                                // Refresh goes straight to the view's MesaToPlugin, skipping the
                                // presenter step and the MessageForThisControl filter.
                                this.newPlugIn.MesaToPlugin(mesaArgs);
                            }
                        }
                        break;

                    case MesaWorkType.MAWT_ActivityCompleted:
                        {
                            if (null != relatedTabs)
                            {
                                // The Guid in Data picks the cached related-tab row whose
                                // completiondate is set to the current time.
                                relatedTabs.UpdateRelTabsCachedDataPages(2, MesaUtilsBase.ParseGuid(mesaArgs.Data),
                                    "completiondate", DateTime.Now);
                            }
                        }
                        break;

                    case MesaWorkType.MAWT_ActivityReOpened:
                        {
                            if (null != relatedTabs)
                            {
                                // Reopening clears the cached completiondate to DBNull for the
                                // activity in Data.
                                relatedTabs.UpdateRelTabsCachedDataPages(2, MesaUtilsBase.ParseGuid(mesaArgs.Data),
                                    "completiondate", System.DBNull.Value);
                            }
                        }
                        break;

                    default:
                        //insert anything here that have to happen before the event goes to the view
                        FireToMesaPluginEvent(this.newPlugIn, mesaArgs);
                        break;
                }
            }
        }

        /// <summary>
        /// Route the Mesa to Plugin events to the plugin form
        /// </summary>
        /// <param name="mesaArgs">The parameter details</param>
        private void FireToMesaPluginEvent(WinViewBase parentCtrl, MesaWorkEventArgs mesaArgs)
        {
            // ControllerDoWork returns false in every path, so the view always receives the work
            // after the presenter step.
            if (ControllerDoWork(mesaArgs, parentCtrl))
            {
                return;
            }

            //make sure this control is only called when the work event applies to its object type
            //some events don't route down properly because of the new periperal navigation bar.

            if (null != parentCtrl)
            {
                // Unlike FireMesaToPluginBaseEvent, this passes the work on without the
                // MessageForThisControl filter and on the calling thread.
                parentCtrl.MesaToPluginBaseEvent(mesaArgs);
            }
        }

        /// <summary>
        /// Save any changes to this item.
        /// </summary>
        public void SaveIfChanged()
        {
            // This goes through MesaToPluginEvent, so nothing is saved unless CallingFromMesa
            // passes, for example on a form with no FenriNor MDI parent.
            MesaWorkEventArgs mesaArgs = new MesaWorkEventArgs(MesaWorkType.MAWT_Save, null);
            // MAWT_Save with null data, which the Save case applies to the notes control and the
            // view whatever object is shown.
            this.MesaToPluginEvent(mesaArgs);
        }

        public void ObjectModified(Guid ObjectId)
        {
            // Carries the modified id; UpdateWhenObjectModified compares it with the shown id.
            MesaWorkEventArgs mesaArgs = new MesaWorkEventArgs(MesaWorkType.JMAWT_Notify_Modified, ObjectId);
            MesaToPluginEvent(mesaArgs);
        }

        public void ObjectAdded(Guid objectId)
        {
            // No case handles this work type, so it goes through the default branch to the
            // presenter step and the view.
            MesaWorkEventArgs mesaArgs = new MesaWorkEventArgs(MesaWorkType.JMAWT_Notify_Added, objectId);
            MesaToPluginEvent(mesaArgs);
        }

        /// <summary>
        /// Communicates to the plugin about the object to show.
        /// </summary>
        /// <param name="nameType">The object to show in the form.</param>
        public void GetObjectToForm(NameGuidType nameType)
        {
            // Validate the mesa ui
            if (null != this.mesaApiUI && null != nameType)
            {
                try
                {
                    // The object is recorded as shown before the open event, because the open path
                    // and its handlers read ShowingObjectId.
                    this.showingNameType.CopyFrom(nameType);
                    
                    // An empty id is still recorded, which leaves the form showing nothing: notes
                    // become read-only and the context menu will not open. No open event is sent.
                    if (nameType.GuidId != Guid.Empty)
                    {
                        MesaWorkEventArgs mesaArgs = new MesaWorkEventArgs(MesaWorkType.MAWT_NavMove_FirstRecord, nameType);
                        MesaToPluginEvent(mesaArgs);
                    }
                }
                catch ( Exception ex )
                {
                    // Errors during the open are shown to the user rather than thrown.
                    MesaUtilities.MesaUtils.ShowErrMsg(string.Format( "ERROR:  Unable to properly open a Mesa object.\n\nReason: {0}", ex.Message));
                }
            }

            // Reset whether or not the API object and nameType were valid.
            this.AvoidReloadingList = false;
        }

        /// <summary>
        /// Event called when an object has been deleted
        /// </summary>
        /// <param name="mesaObjId">The deleted object</param>
        public void DeletedObject(Guid mesaObjId)
        {
            // An empty id is ignored. Otherwise the delete work goes to the presenter and view,
            // and the form closes only if it was showing that object.
            if (System.Guid.Empty != mesaObjId)
            {
                this.MesaToPluginEvent(new MesaWorkEventArgs(MesaWorkType.MAWT_Delete, mesaObjId));
                if (mesaObjId == this.ShowingObjectId)
                {
                    this.Close();
                }
            }
        }

        public void RemoveFromRelatedTabs(NameGuidType ngt)
        {
            // No-op until the related tabs exist.
            if (relatedTabs != null)
            {
                relatedTabs.RemoveObject(ngt);
            }
        }

        public void PackResults(int objectType)
        {
            // No-op until the related tabs exist.
            if (relatedTabs != null)
            {
                relatedTabs.PackResults(objectType);
            }
        }

        public void BuildListToRefresh( int objectType, string guidList, ref List<MesaUI.TabularView> listToRefresh )
        {
            // listToRefresh is filled only when related tabs exist; otherwise it is returned as
            // passed.
            if (relatedTabs != null)
                relatedTabs.BuildListToRefresh(objectType, guidList, ref listToRefresh);
        }

        /// <summary>
        /// Handle requests on related objects.
        /// </summary>
        /// <param name="arLstParms">The request: action, object id, object type and further data.</param>
        /// <param name="err">The possible error encountered.</param>
        /// <returns>True for successful execution, false otherwise.</returns>
        private bool ActOnRelatedObject(System.Collections.ArrayList arLstParms, ref string err)
        {
            // Expected layout: [0] a RelatedObjectAction, [1] the target object's Guid, [2] its
            // int object type, then action-specific values such as a name for Create.
            bool success = false;
            // Despite its name, this holds the Guid from index 1, the object the request acts on.
            Guid action = Guid.Empty;
            int relatedObjectType = 0;

            if (null == mesaApiUI)
            {
                err = "ERROR:  Invalid Mesa Api object.  Unable to continue.";
                return success;
            }

            if ( !(arLstParms[0] is RelatedObjectAction ) )
            {
                err = "ERROR:  Invalid related object request object.  Unable to continue.";
                return success;
            }

            if (arLstParms.Count < 3)
            {
                err ="ERROR:  Invalid number of fields in the related object request.  Unable to continue.";
                return success;
            }

            RelatedObjectAction actionRequested = (RelatedObjectAction)arLstParms[0];

            if (arLstParms[1] is Guid)
            {
                action = (Guid)arLstParms[1];
            }

            // A missing or non-Guid id at index 1 leaves Guid.Empty and the request is rejected.
            if (Guid.Empty == action)
            {
                err = "ERROR:  Invalid number of fields in the related object request.  Unable to continue.";
                return success;
            }

            if ( arLstParms[2] is int )
            {
                relatedObjectType = (int)arLstParms[2];
            }

            // A non-int or non-positive type at index 2 stops the request.
            if (relatedObjectType < 1)
            {
                err = "ERROR:  Invalid Object Type specified for the related object.  No action will be performed.";
                return success;
            }

            // Create rights are checked for the related object's type before the switch, and the
            // error names that type.
            if ((actionRequested == RelatedObjectAction.Create) && (!this.mesaApiUI.AllowedToCreate(relatedObjectType)))
            {
                err = string.Format("ERROR:  Insufficient rights to create objects of type {0}.", mesaApiUI.Schema.ObjectSingularNameGet(relatedObjectType));
                return success;
            }

            switch( actionRequested )
            {
                case RelatedObjectAction.Create:
                {
                    // Creating needs a loaded view and a shown object, because the new object is
                    // related to the shown one. Without them success stays false and err is left
                    // unset.
                    if( arLstParms.Count > 2 && null != newPlugIn && Guid.Empty != ShowingObjectId )
                    { 
                        // Index 3 must hold the name as a string. CreateNewObject, for example,
                        // passes "New " plus the type's singular name.
                        string objectName = (string)arLstParms[3];
                        err = mesaApiUI.MesaObjectInsertUpdateThenRelate(relatedObjectType,
                            objectName,
                            ref action,
                            this.PluginType, this.ShowingObjectId, 0);

                        //catch the errors outside of this function and allow further processing to occur
                        //like support for the related list control
                        success = true;
                    }
                }
                break;

                case RelatedObjectAction.DeleteIfUnrelated:
                {
                    // An empty error string from the API counts as success.
                    err = this.mesaApiUI.MesaObjectDeleteIfUnrelated(this.ShowingObjectId, action);
                    if (err.Length == 0)
                    {
                        success = true;
                    }
                }
                break;

                case RelatedObjectAction.Relate:
                {
                    // Relates the shown object with the target; success again depends only on an
                    // empty error string.
                    err = this.mesaApiUI.MesaObjectRelate(this.ShowingObjectId, action, false);
                    if (err.Length == 0)
                    {
                        success = true;
                    }
                }
                break;

                case RelatedObjectAction.Open:
                {
                    if( null != mainApp )
                    {
                        // The target's name and type are looked up so the main application can
                        // open it in its own form.
                        NameGuidType openOrder = mesaApiUI.MesaObjectGetNameType(action);
                        if (null != openOrder)
                        {
                            this.mainApp.OpenMesaObjectWithNameType(openOrder);
                        }
                        // Reported as success whenever the main application exists, even when the
                        // lookup found nothing to open.
                        success = true;
                    }
                }
                break;

                case RelatedObjectAction.Modify:
                {
                    //get the type value pairs from the event parameter args
                    arLstParms.RemoveAt(0);

                    success = ModifyObjectWithPairs(arLstParms, ref err);
                }
                break;

                case RelatedObjectAction.ShowProperties:
                {
                    //get rid of the 'showproperties' value in the array list
                    arLstParms.RemoveAt(0);

                    success = ShowObjectProperties(action, ref err);
                }
                break;

                default:
                    // Any other action value fails with this message.
                    err = "ERROR:  Unrecognized request.  Unable to continue.";
                    break;
            }

            return success;
        }

        /// <summary>
        /// Modifies an object with the passed type value pairs.
        /// </summary>
        /// <param name="arLstTypeValPairs">The array list containing the type value pairs.  The objectid will be the first
        /// element in this list.</param>
        /// <param name="err">The possible error encountered.</param>
        /// <returns>True if at least one value was set, false otherwise.</returns>
        private bool ModifyObjectWithPairs(ArrayList arLstTypeValPairs, ref string err)
        {
            // Example: [id, 5, 101, "abc", 102, 7] passes the count check; removing the id and the
            // type leaves four items, so fields 101 and 102 are set and the object is saved.
            bool success = false;
            int fieldType = 0;

            //need at least 4 parameters (the uid, the object type and one type and value pair)
            if( arLstTypeValPairs.Count < 4 )
            {
                err = "ERROR:  Invalid number of fields when updating the related object.  Unable to continue.";
                return success;
            }

            // Element 0 must be a boxed Guid; any other type makes this cast throw.
            Guid objId = (Guid)arLstTypeValPairs[0];
            if (Guid.Empty == objId)
            {
                err = "ERROR:  Invalid object Id specified.  Unable to update the object.";
                return success;
            }

            arLstTypeValPairs.RemoveAt(0);

            // Despite the name fieldType, this is the related object's type, which must be a
            // positive int.
            if ( arLstTypeValPairs[0] is int )
            {
                fieldType = (int)arLstTypeValPairs[0];
            }

            if (fieldType < 1)
            {
                err = "ERROR:  Invalid Object Type specified for the related object.  No action will be performed.";
                return success;
            }

            //remove the object type from the array list
            arLstTypeValPairs.RemoveAt(0);

            //verify that the passed in remaining paramaters are events
            int parametersCount = arLstTypeValPairs.Count;
            // What remains must be field/value pairs, so the count must be even and at least 2.
            // Five leftover items, for example, are rejected.
            if (parametersCount < 2 ||
                (parametersCount % 2) != 0)
            {
                err = "ERROR:  Invalid number of fields when updating the related object.  Unable to continue.";
                return success;
            }

            MesaObject mesaObj = null;
            int parameter = -1;

            //see if this object exists
            err = this.mesaApiUI.MesaObjectGet(objId, ref mesaObj);
            // The object is changed only if it loads with no error.
            if ( ( err.Length == 0 ) &&
                 ( null != mesaObj ) )
            {
                //to do the needed error checking, we don't call the method directly
                //we call the mesaApiUI method and check for any error strings that it
                //generates back.  if its not empty, skip the rest.
                for (int i = 0; i < parametersCount; i += 2)
                {
                    // Every even position must hold a boxed int field id, or the cast throws.
                    parameter = (int)arLstTypeValPairs[i];

                    err = mesaApiUI.SetItem(ref mesaObj, parameter, arLstTypeValPairs[i + 1]);
                    if (err.Length > 0)
                    {
                        // The first failing field stops the loop before saving, so values already
                        // set in memory are not stored.
                        return false;
                    }
                    else
                    {
                        success = true;
                    }
                }

                // The save's error is returned in err, but success still reflects only the fields
                // that were set.
                err = mesaApiUI.MesaObjectSave( ref mesaObj );
            }

            return success;
        }

        /// <summary>
        /// Opens the passed objects property identification sheet.
        /// </summary>
        /// <param name="mesaObjId">The object to show the properties for</param>
        /// <param name="err">The possible error encountered.</param>
        /// <returns>True if the properties were shown, false otherwise.</returns>
        private bool ShowObjectProperties(Guid mesaObjId, ref string err)
        {
            bool success = false;

            // An empty id shows nothing and returns false, leaving err unchanged.
            if( Guid.Empty != mesaObjId )
            { 
                this.mesaApiUI.ShowObjectProperties(mesaObjId);

                success = true;
            }

            return success;
        }

        /// <summary>
        /// Event handler for when the form is about to close.  Needed to clean up threads and deallocate objects.
        /// </summary>
        private void MesaUIForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The main application is told which object is closing; without it, the missing
            // reference is logged when logging is on.
            if (mainApp != null)
                mainApp.ClosingMesaUiForm(ShowingObjectId);
            else
                if (ClientConfig.Instance.Logging)
                    CustomExceptionHandler.HandleException("MesaUIForm main app is null");
            // Pending requests are cancelled before the final save, and both steps also run when
            // the close is later cancelled.
            CancelAllRequests();
            this.SaveIfChanged();

            if (relatedTabs != null)
            {
                // The splitter height is saved only while the tabs are expanded, for the same
                // reason as in OnContainerSplitterMoved.
                if ( !relatedTabs.Hidden )
                    SaveSplitterLocation();

                // Recordsets are closed even if the form is only hidden below, so a later reopen
                // has to reload the tab data.
                relatedTabs.CloseRecordsets();
            }
            else if (ClientConfig.Instance.Logging)
                CustomExceptionHandler.HandleException("MesaUIForm related tabs are null");

            // Only a close started by the user can be turned into a hide.
            if (CloseReason.UserClosing == e.CloseReason)
            {
                // The handler is attached to this form's own FormClosing, so the sender is this
                // form.
                MesaUIForm mesaForm = sender as MesaUIForm;

                bool otherFormOpen = false;
                NameGuidType objToLookFor = null;
                if (null != mesaForm)
                {
                    objToLookFor = mesaForm.ShowingNameType;
                }

                if (null != mainApp)
                {
                    // Checks whether another form for the same object type is open, using the
                    // shown name/type.
                    otherFormOpen = mainApp.FormWithSameTypeExists(objToLookFor);
                }

                // When no other such form is open, the ribbon's context tab for this type is
                // closed and the form is hidden with the close cancelled, so the instance
                // survives. Otherwise the close goes ahead.
                if (!otherFormOpen && null != mesaForm)
                {
                    if (null != mainApp)
                    {
                        mainApp.ribbonBarMgr.RibbonBar_Tabs_CloseContextTab(mesaForm.PluginType);
                    }

                    mesaForm.ContextSet = false;
                    mesaForm.Visible = false;
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// This method causes the display to be refreshed with live data
        /// when the current data form is displaying the same object which has 
        /// been updated.
        /// </summary>
        /// <param name="mesaArgs">Details about the item being updated and 
        /// the ID of that item.</param>
        private void UpdateWhenObjectModified(MesaWorkEventArgs mesaArgs)
        {
            // Needs the API object, arguments and a shown object; otherwise the notice is ignored.
            if (null != this.mesaApiUI && null != mesaArgs && Guid.Empty != ShowingObjectId)
            {
                try
                {
                    Guid idBeingUpdated = MesaUtilsBase.ParseGuid(mesaArgs.Data);

                    // Only a change to the shown object reloads it. Other ids leave the form
                    // untouched.
                    if ( ShowingObjectId == idBeingUpdated )
                    {
                        // Reopens through the normal open path, which saves, clears the notes list
                        // and sets the current item again.
                        this.MesaToPluginEvent(new MesaWorkEventArgs(MesaWorkType.MAWT_NavMove_FirstRecord, showingNameType));
                    }
                }
                catch (Exception ex)
                {
                    // Errors are passed to the exception handler rather than thrown to the caller.
                    CustomExceptionHandler.HandleException(ex, false, true);
                }
            }
        }

        /// <summary>
        /// Sets the tab icons associated with the non custom tabs (notes and attachments).
        /// </summary>
        private void SetNonCustomTabIcons()
        {
            // Both tab icons come from the small image list, using the same type numbers as the
            // tab Tags, 14 and 17.
            ultraTabControl1.ImageList = this.mesaApiUI.ImageManager.GetImageList( ImageSize.Small );

            // The Exists checks let a tab that has been removed be skipped without error.
            if (ultraTabControl1.Tabs.Exists("Notes"))
            {
                ultraTabControl1.Tabs["Notes"].Appearance.Image = this.mesaApiUI.ImageManager.GetImageIndex(14, ImageSize.Small);
            }

            if (ultraTabControl1.Tabs.Exists("Attachments"))
            {
                ultraTabControl1.Tabs["Attachments"].Appearance.Image = this.mesaApiUI.ImageManager.GetImageIndex(17, ImageSize.Small);
            }
        }

        private void ultraTabControl1_SelectedTabChanged(object sender, SelectedTabChangedEventArgs e)
        {
            // Applies the current read-only state to whichever page has just been selected.
            EnableTabPages(ultraTabControl1.SelectedTab);
        }

        private void ClearAllRelatedLists()
        {
            // relatedNotes1 is created only in Init with a non-null API object, so this needs that
            // Init to have run.
            relatedNotes1.ClearList();
        }

        /// <summary>
        /// Shows the passed object in the plugin when it is of the plugin's type.
        /// </summary>
        /// <param name="mesaArgs">The work arguments holding the object to open.</param>
        private void OpenMesaOrderData(MesaWorkEventArgs mesaArgs)
        {
            // Opens only NameGuidType data, and only when its type matches the view's type or the
            // view's type is 0.
            if (null != newPlugIn && mesaArgs.Data is NameGuidType)
            {
                NameGuidType openNameType = (NameGuidType)mesaArgs.Data;
                if (openNameType.Type == newPlugIn.DesignedForObjectType || newPlugIn.DesignedForObjectType == 0)
                {
                    // The busy image stays on until OrderDataAfterOpenObject turns it off when the
                    // view reports MAWT_OrderData_AfterOpen.
                    navBar1.ShowStatusImage(true);
                    newPlugIn.SetCurrentItem(openNameType.GuidId);
                }
            }

            // Runs even when nothing was opened, so the notes stay read-only while no object is
            // shown.
            EnableAllTabs();
        }

        private bool ShouldEnableTabs()
        {
            // Tabs are editable exactly when an object is shown.
            return ValidPluginData();
        }

        private void EnableAllTabs()
        {
            EnableAllTabs(ShouldEnableTabs());
        }

        private void OnViewEnter()
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(OnViewEnter));
                return;
            }
        }

        /// <summary>
        /// Call back method for result of plugin asking mesa to perform some work.
        /// </summary>
        /// <param name="sender">The plugin calling back</param>
        /// <param name="e">Event arguments - must match expected classes.</param>
        private void PluginToMesaUI(object sender, EventArgs e)
        {
            // Handles work raised by the view through MesaPluginWork and by the related tabs; any
            // other EventArgs type is ignored.
            if (null != e)
            {
                if (e is MesaWorkEventArgs)
                {
                    MesaWorkEventArgs mesaWorkEvtArgs = e as MesaWorkEventArgs;
                    if (null == mesaWorkEvtArgs)
                    {
                        return;
                    }

                    switch (mesaWorkEvtArgs.WorkType)
                    {
                        case MesaWorkType.MAWT_NavMove_FirstRecord:
                            // Navigation accepts three kinds of Data: a Guid, a LookupRequest or a
                            // NameGuidType. Anything else, or a missing API object, does nothing.
                            if (null != mesaApiUI && null != mesaWorkEvtArgs.Data)
                            {
                                //move into a new object
                                if (mesaWorkEvtArgs.Data is Guid)
                                {
                                    // The current object is saved before the main application
                                    // moves to another one.
                                    SaveIfChanged();

                                    Guid mesaObjID = MesaUtilsBase.ParseGuid(mesaWorkEvtArgs.Data);

                                    // Only the id is known, so the name is empty and the other
                                    // values are 0.
                                    mainApp.ShowMesaObject(new NameGuidType(string.Empty, mesaObjID, 0, 0) );
                                }
                                else if (mainApp != null && mesaWorkEvtArgs.Data is LookupRequest)
                                {
                                    LookupRequest args = (LookupRequest)mesaWorkEvtArgs.Data;
                                    mainApp.ShowMesaObject(args);
                                    // A lookup can also open the history tab for a given type,
                                    // after which its result row at ShowIndex is fetched.
                                    if (args.ShowHistory)
                                        mainApp.ItemExplorer.GotoHistoryTab(args.HistoryObjectType, true);
                                    LookupData lookupdata = ((LookupRequest)(mesaWorkEvtArgs.Data)).LookupDataRet;
                                    lookupdata.Get(lookupdata.ShowIndex);
                                }
                                else if (mesaWorkEvtArgs.Data is NameGuidType)
                                {
                                    // A full name/type goes straight to the main application's
                                    // open call.
                                    mainApp.OpenMesaObjectWithNameType((NameGuidType)mesaWorkEvtArgs.Data);
                                }
                            }
                            break;
                        case MesaWorkType.MAWT_Save:
                            {
                                Guid saveMesaObjID = MesaUtilsBase.ParseGuid(mesaWorkEvtArgs.Data);
                                // An empty id means the shown object, so both cases save this
                                // form. A save for another object is ignored and Result is left
                                // unchanged.
                                if (System.Guid.Empty == saveMesaObjID ||
                                    saveMesaObjID == this.ShowingObjectId)
                                {
                                    SaveIfChanged();
                                    mesaWorkEvtArgs.Result = 0;
                                }
                            }
                            break;
                        case MesaWorkType.MAWT_Cancel:
                            // Closing runs the FormClosing handler, which may hide the form
                            // instead. Result is set to 0 afterwards.
                            this.Close();
                            mesaWorkEvtArgs.Result = 0;
                            break;
                        case MesaWorkType.MAWT_Reset:
                            MesaUtils.ShowInfoMsg("TODO: Reset the window without saving.");
                            mesaWorkEvtArgs.Result = 0;
                            break;
                        case MesaWorkType.CW_WORK_MSG_REVIEW_LIST:
                            {
                                // Only an ArrayList is forwarded; ReviewListToPlugin then checks
                                // its contents.
                                ArrayList reviewList = mesaWorkEvtArgs.Data as ArrayList;
                                if (null != reviewList)
                                {
                                    ReviewListToPlugin(reviewList);
                                }
                            }
                            break;
                        case MesaWorkType.MAWT_ShowActivityProperties:
                            if (null != mesaApiUI && null != mesaWorkEvtArgs.Data)
                            {
                                if (mesaWorkEvtArgs.Data is Guid)
                                {
                                    // Saves the shown object before the properties sheet of the
                                    // given object opens.
                                    SaveIfChanged();

                                    Guid mesaObjID = (Guid)mesaWorkEvtArgs.Data;

                                    string err = string.Empty;
                                    ShowObjectProperties(mesaObjID, ref err);
                                    if (err.Length > 0)
                                    {
                                        mesaApiUI.ShowErrMsg(err);
                                    }
                                }
                            }
                            break;
                        case MesaWorkType.MAWT_ActivityCompleted:
                            if (null != mainApp)
                            {
                                // The unboxing cast requires Data to be a Guid.
                                mainApp.OnActivityCompleted((Guid)mesaWorkEvtArgs.Data);
                            }
                            break;
                        case MesaWorkType.MAWT_ActivityReOpened:
                            if (null != mainApp)
                            {
                                // Same requirement: Data must be a boxed Guid.
                                mainApp.OnActivityReOpened((Guid)mesaWorkEvtArgs.Data);
                            }
                            break;
                        case MesaWorkType.MAWT_ActivitySchedule:
                            // Data gives the minutes, with 1 as the fallback when it does not
                            // parse; for example, "15" schedules in 15 minutes.
                            int minutes = MesaUtilsBase.ParseInteger(mesaWorkEvtArgs.Data, 1);
                            mainApp.ScheduleActivity(minutes, false);
                            break;

                        case MesaWorkType.MAWT_OrderData_AfterOpen:
                            // The view reports that opening has finished, so the caption, nav bar
                            // and related tabs can be updated.
                            OrderDataAfterOpenObject();
                            break;

                        case MesaWorkType.MAWT_ViewOnEnter:
                            OnViewEnter();
                            break;

                        case MesaWorkType.MAWT_Refresh:
                            // A refresh requested by the view reloads the view's object.
                            RefreshView();
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Asks the plugin to reload the shown object.
        /// </summary>
        private void RefreshView()
        {
            // Needs a loaded view; this is reached only through work raised by the view.
            newPlugIn.RefreshMesaObject();
        }

        /// <summary>
        /// Routes the passed work to the plugin control.
        /// </summary>
        /// <param name="mesaArgs">The event and data to route</param>
        private void FireMesaToPluginBaseEvent(MesaWorkEventArgs mesaArgs, WinViewBase plugInCtrl)
        {
            // The presenter step always returns false, so the code below still runs.
            if (ControllerDoWork(mesaArgs, plugInCtrl))
            {
                return;
            }

            // The view receives only work that MessageForThisControl accepts for it.
            if ((null != plugInCtrl) && (WinViewBase.MessageForThisControl(mesaArgs,plugInCtrl)))
            {
                if (plugInCtrl.InvokeRequired)
                {
                    // BeginInvoke is asynchronous: off the UI thread, the view handles the work
                    // later and this method returns at once.
                    plugInCtrl.BeginInvoke(new MesaPluginDataEvent(plugInCtrl.MesaToPluginBaseEvent), new object[] { mesaArgs });
                }
                else
                {
                    plugInCtrl.MesaToPluginBaseEvent(mesaArgs);
                }
            }
		}

        /// <summary>
        /// Performs the controller work methods for the passed work.
        /// </summary>
        /// <param name="workArgs">The work arguments</param>
        private bool impl_ControllerDoWork(MesaWorkEventArgs workArgs, WinViewBase plugInCtrl)
        {
            // Maps each work type to one presenter call; other types do nothing. Every path
            // returns false, so callers always go on to the view.
            if ((null == workArgs) || (null == plugInCtrl))
                return false;

            CBPresenter.IFormPresenter presenter = plugInCtrl.Controller;
            if( presenter == null )
                return false;
            
            switch (workArgs.WorkType)
            {
                case MesaWorkType.MAWT_Reset:
                    presenter.Reset();
                    break;
                case MesaWorkType.MAWT_Delete:
                    presenter.Delete();
                    break;
                case MesaWorkType.MAWT_NavMove_FirstRecord:
                    presenter.Open();
                    break;
                case MesaWorkType.MAWT_Save:
                    presenter.Save();
                    break;
                case MesaWorkType.MAWT_UserOptionsChanged:
                    presenter.UserOptionsChanged();
                    break;
                default:
                    break;
            }
            return false;
        }
        
        /// <summary>
        /// Lets impl_ControllerDoWork be passed to BeginInvoke with its two arguments.
        /// </summary>
        public delegate bool ControllerDoWorkEvent( MesaWorkEventArgs workArgs, WinViewBase view );

        /// <summary>
        /// Off the UI thread the presenter call is queued and false is returned at once, so the
        /// view can get the same work before the presenter has run.
        /// </summary>
        private bool ControllerDoWork(MesaWorkEventArgs workArgs, WinViewBase plugInCtrl)
        {
            //make sure this control is only called when the work event applies to its object type
            //some events don't route down properly because of the new periperal navigation bar.

            if ((null != plugInCtrl) && (WinViewBase.MessageForThisControl(workArgs, plugInCtrl)))
            {
                if (plugInCtrl.InvokeRequired)
                {
                    plugInCtrl.BeginInvoke(new ControllerDoWorkEvent(impl_ControllerDoWork), new object[] { workArgs, plugInCtrl});
                }
                else
                {
                    return impl_ControllerDoWork(workArgs, plugInCtrl);
                }
            }
            return false;
        }

        /// <summary>
        /// Shows or hides the related tabs and remembers the choice.
        /// </summary>
        /// <param name="show">True to show the related tabs, false to hide them.</param>
        public void ShowRelatedTabs(bool show)
        {
            // Notes are saved while the panel is still visible, before it collapses, and also when
            // nothing changes.
            if (!splitContainer.Panel2Collapsed)
            {
                SaveNotes();
            }

            // When the panel is already in the requested state, nothing is stored and nothing
            // reloads.
            if (splitContainer.Panel2Collapsed == !show)
            {
                return;
            }

            splitContainer.Panel2Collapsed = !show;

            // Stored under the same per-type key that Init reads, so the choice is kept for later
            // forms of this type.
            string showRelatedTabs = string.Format("ShowRelatedTabs_{0}", newPlugIn.DesignedForObjectType);
            mesaApiUI.SetUserSetting(showRelatedTabs, show.ToString());

            // Showing the tabs reloads their data, since they may have stayed empty while hidden.
            if (show && relatedTabs != null)
            {
                relatedTabs.ReloadData();
            }
        }

        public void ToolBaseCheck(string toolBaseKey, bool check)
        {
            // Forwards to the main application, always passing false as the third argument.
            mainApp.ToolBaseCheck(toolBaseKey, check, false);
        }

        /// <summary>
        /// Cancels any pending data requests and hides the progress bar.
        /// </summary>
        private void CancelAllRequests()
        {
            // Stops outstanding API requests, cancels the background worker if it is running and
            // resets the progress bar.
            if (null != mesaApiUI)
            {
                mesaApiUI.CancelRequest();
            }

            if (_getDataWorker != null && _getDataWorker.IsBusy)
            {
                _getDataWorker.CancelAsync();
            }

            // The bar is hidden and set back to 0, ready for the next request.
            ultraProgressBar1.Visible = false;
            ultraProgressBar1.Value = 0;
        }

        public delegate void RelatedTabMouseEnteredHandler( UltraTab tab );

        public void OnRelatedTabMouseEntered(UltraTab tab)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new RelatedTabMouseEnteredHandler(OnRelatedTabMouseEntered), new object[] { tab });
                return;
            }
        }

        public void CollapseRelatedTabs()
        {
            // Works only when the tabs exist and are expanded. Hidden is set first, so the
            // splitter moves below do not trigger a save in OnContainerSplitterMoved.
            if (relatedTabs != null && !relatedTabs.Hidden)
            {
                relatedTabs.Hidden = true;

                // The expanded height is saved before the splitter moves, so ExpandRelatedTabs can
                // restore it.
                SaveSplitterLocation();

                // The splitter moves to the full container height, with Panel2MinSize holding the
                // tabs to at least 18 pixels.
                int adjustForThatLittleBar = this.splitContainer.Height;

                // Turn off AutoScroll so the map doesnot scroll when splitter moved
                WinViewBase view = splitContainer.Panel1.Controls[0] as WinViewBase;
                if (null != view) view.AutoScroll = false;

                this.splitContainer.Panel2MinSize = 18;
                this.splitContainer.SplitterDistance = adjustForThatLittleBar;
                this.splitContainer.Update();

                relatedTabs.Update();

                //restore the autoscroll
                if (null != view) view.AutoScroll = true;

                this.Refresh();

                // The splitter stays fixed while collapsed, so the user cannot drag it;
                // ExpandRelatedTabs releases it.
                this.splitContainer.IsSplitterFixed = true;
            }
        }

        public void ExpandRelatedTabs(UltraTab tab)
        {
            if (relatedTabs != null && relatedTabs.Hidden)
            {
                // The height saved by CollapseRelatedTabs or SaveSplitterLocation.
                int defLoc = GetSplitterLocation();
                

                //Turn off AutoScroll so the map doesnot scroll when splitter moved
                WinViewBase view = splitContainer.Panel1.Controls[0] as WinViewBase;
                if (null != view) view.AutoScroll = false;

                this.splitContainer.SplitterDistance = defLoc;
                this.relatedTabs.Update();
                
                //restore the autoscroll
                if (null != view) view.AutoScroll = true;

                // Hidden is cleared only after the splitter has moved, so that move is not saved
                // over the stored height.
                relatedTabs.Hidden = false;

                // Selects the tab the user asked for, if it is not selected already.
                if (null != tab && !tab.Selected)
                    tab.Selected = true;
                
                // Reloads the tabs, since their data may be stale after being hidden.
                relatedTabs.ReloadData();

                this.splitContainer.IsSplitterFixed = false;
            }
        }

        /// <summary>
        /// The timer's Tag carries the tab that should be shown once the tabs expand.
        /// </summary>
        private void OnExpandTimer( object sender, EventArgs e )
        {
            System.Windows.Forms.Timer timer = sender as System.Windows.Forms.Timer;

            if (null == timer)
                return;

            UltraTab relatedTab = timer.Tag as UltraTab;
            if (relatedTab != null)
            {
                ExpandRelatedTabs(relatedTab);
            }
        }

        private void OnCollapseTimer(object sender, EventArgs e)
        {
            // The timer only triggers the collapse; CollapseRelatedTabs does the checks.
            CollapseRelatedTabs();
        }
        #endregion

        #region Init and Form Opening Methods
        
        /// <summary>
        /// Event to be called after all initialization is done (a kind of 'virtual' constructor).
        /// </summary>
        private void OrderDataAfterOpenObject()
        {
            // Runs when the view reports that opening is done: updates the caption, hides the busy
            // image and schedules the related-tab reload.
            UpdateUiInfo();
            navBar1.ShowStatusImage(false);
            navBar1.Refresh();
            try 
            {    
                // The reload is needed only when the tabs panel is visible and an object is shown.
                if ( !splitContainer.Panel2Collapsed
                    && Guid.Empty != this.ShowingObjectId )
                {
                    if (relatedTabs != null)
                    {
                        // The tabs are emptied and disabled first, so old rows are not shown or
                        // used before the reload.
                        relatedTabs.Clear();
                        relatedTabs.Enabled = false;
                    }

                    string val = string.Empty;
                    // LazyLoading defaults to true. "False" reloads at once; otherwise the reload
                    // waits 500 ms.
                    mesaApiUI.RegistryGetKeyValue("RelatedTabs", "LazyLoading", ref val);
                    if (MesaUtilsBase.ParseBoolean( val, true))
                    {
                        if (_timerRelTabs == null)
                        {
                            // The timer is created once and reused. It raises Elapsed on a
                            // thread-pool thread, so the handler marshals to the UI thread.
                            _timerRelTabs = new System.Timers.Timer(500);
                            _timerRelTabs.Elapsed += OnTimerRelTabsElapsed;
                        }
                        else
                            _timerRelTabs.Stop();

                        _timerRelTabs.Start();
                    }
                    else
                    {
                        if (relatedTabs != null)
                        {
                            relatedTabs.Enabled = true;
                            ReloadRelatedTabs();
                        }
                    }
                }
            }
            catch ( Exception ex )
            {
                CustomExceptionHandler.HandleException( "Unable to properly open the data form.",
                    ex, false, true );
            }

            // Notes become editable now that an object is open.
            EnableAllTabs();

            // The main application is told only after the form has finished its own work.
            mainApp.AfterObjectOpened(this);
        }

        /// <summary>
        /// Created on the first lazy reload and reused for later ones.
        /// </summary>
        private System.Timers.Timer _timerRelTabs = null;

        private void OnTimerRelTabsElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Stopping here makes the timer fire once for each Start, since System.Timers.Timer
            // repeats by default.
            if(sender is System.Timers.Timer)
                ((System.Timers.Timer)sender).Stop();

            if (this.InvokeRequired)
            {
                // Posted back to the UI thread with a null sender, so the second pass skips the
                // stop; the timer is already stopped.
                this.BeginInvoke(new System.Timers.ElapsedEventHandler(OnTimerRelTabsElapsed), new object[] { null, e });
                return;
            }

            if (relatedTabs != null)
            {
                // The tabs are enabled again, then reloaded on the UI thread.
                relatedTabs.Enabled = true;
                ReloadRelatedTabs();
            }
        }

        private void ReloadRelatedTabs()
        {
            // Reposts itself to the UI thread when called from another thread.
            if (this.InvokeRequired)
            {
                this.BeginInvoke( new MethodInvoker(ReloadRelatedTabs));
                return;
            }

            if( relatedTabs != null )
                relatedTabs.ReloadData();
        }

        /// <summary>
        /// Gets the first related list control from the passed tab.
        /// </summary>
        /// <param name="tab">The tab to search.</param>
        /// <returns>The first related notes control on the tab, or null.</returns>
        private Control GetFirstDataCtrlFromTab(UltraTab tab)
        {
            // Returns the first RelatedNotes control on the tab's page, or null for a null tab or
            // a page without one.
            Control relatedControl = null;

            if (null != tab)
            {
                foreach( Control ctrl in tab.TabPage.Controls )
                {
                    if (ctrl is RelatedNotes)
                    {
                        relatedControl = ctrl;
                    }
                    if (null != relatedControl)
                    {
                        break;
                    }
                }
            }

            return relatedControl;
        }

        private void LoadCustomTabsBuildList()
        {
            List<PluginInfo> pluginInfoList = this.mesaApiUI.Schema.GetPluginList();
        }

        public void AddRelatedObjectsTabToShow(int type, string name)
        {
            // LoadCustomTabs later turns each entry's Id and Name into a custom tab.
            this.arlstShowTabList.Add(new NameGuidType(name, type));
        }

        /// <summary>
        /// Gets the tab for the given mesa type.
        /// </summary>
        /// <param name="mesaObjType">The mesa object type to locate the tab for.</param>
        /// <returns>A valid tab or null.</returns>
        public UltraTab GetTabForObjectType(int mesaObjType)
        {
            // Keys follow "tabCustom" + type, for example "tabCustom7", the same form AddCustomTab
            // uses. Notes and Attachments use other keys and are never found here.
            string itemTypeAsString = mesaObjType.ToString();
            string tabName = "tabCustom" + itemTypeAsString;

            UltraTab tab = null;

            if (ultraTabControl1.Tabs.Exists(tabName))
            {
                tab = ultraTabControl1.Tabs[tabName];
            }

            return tab;
        }

        /// <summary>
        /// Finds the row whose "objectid" equals the given id, in the grid that is the second
        /// control on that type's custom tab page. Returns false with an empty id or when no tab,
        /// grid or row is found.
        /// </summary>
        private bool GetRowById(ref UltraGrid ultraGridRelated,
                                ref UltraGridRow row,
                                Guid findObjectId, int mesaObjType)
        {
            bool success = false;

            if (Guid.Empty != findObjectId)
            {
                UltraTab tab = GetTabForObjectType(mesaObjType);

                if (null != tab)
                {
                    ultraGridRelated = tab.TabPage.Controls[1] as UltraGrid;

                    if (null != ultraGridRelated)
                    {
                        foreach (UltraGridRow nextRow in ultraGridRelated.Rows)
                        {
                            Guid checkId = (Guid)nextRow.Cells["objectid"].Value;
                            // The first matching row ends the search, and only then are both ref
                            // outputs set.
                            if (Guid.Empty != checkId &&
                                checkId == findObjectId)
                            {
                                row = nextRow;
                                success = true;
                                break;
                            }
                        }
                    }
                }
            }
            return success;
        }

        private void LoadCustomTabs()
        {
            // Custom tab icons are looked up by index in this list, so it is set before any tab is
            // added.
            ultraTabControl1.ImageList = this.mesaApiUI.ImageManager.GetImageList( ImageSize.Small );

            //set which icon to use for the tabs
            SetNonCustomTabIcons();
            
            // Find all plugins configured for this windows/data type/etc.
            NameGuidType pluginNameGuid = null;

            for (int i = 0; i < arlstShowTabList.Count; i++)
            {
                pluginNameGuid = arlstShowTabList[i] as NameGuidType;

                if (null != pluginNameGuid)
                {
                    // -1 appends each tab in the order the entries were queued.
                    AddCustomTab(pluginNameGuid.Id, pluginNameGuid.Name, -1);
                }
            }

            // Applies the current read-only state after the tabs have been added.
            EnableAllTabs();
        }

        public void HideRelatedObjectsTab(int mesaObjType)
        {
            UltraTab tab = GetTabForObjectType(mesaObjType);

            if (null != tab)
            {
                // The tab is only hidden, not removed, so ShowRelatedObjectsTab can show it again
                // with its settings intact.
                tab.Visible = false;
            }
        }

        /// <summary>
        /// Enables or disables all data entry controls on the plugin.
        /// </summary>
        /// <param name="enable">True to enable, false to disable</param>
        private void EnableAllTabs(bool enable)
        {
            // Only the selected page is updated now; other pages pick up the stored state when
            // they are selected.
            enableTabs = enable;
            EnableTabPages(ultraTabControl1.SelectedTab);
        }

        /// <summary>
        /// Enables or disables the data entry controls on the selected tab page.
        /// </summary>
        /// <param name="tab">The tab representing the current page to change.</param>
        private void EnableTabPages(UltraTab tab)
        {
            // Every RelatedNotes on the page becomes read-only when tabs are disabled and editable
            // when they are enabled.
            if ( null == tab || null == tab.TabPage )
                return;


            RelatedNotes relNoteCtrl = null;
            for (int i = 0; i < tab.TabPage.Controls.Count; i++)
            {
                relNoteCtrl = tab.TabPage.Controls[i] as RelatedNotes;
                if (null != relNoteCtrl)
                {
                    relNoteCtrl.ReadOnly = !enableTabs;
                }
            }
        }
        #endregion

        #region Tab Methods

        /// <summary>
        /// Given an array list with either a Guid or MesaObject, it retrieves additional
        /// information about the item and passes it to the UI plugin for action.
        /// </summary>
        /// <param name="arlstEventVals">The review list values.</param>
        public void ReviewListToPlugin(ArrayList arlstEventVals)
        {
            // The list reaches the view only when a view exists and MesaEventInfo accepts the list
            // as a review list.
            if (null != this.newPlugIn && MesaEventInfo.IsReviewList(arlstEventVals))
            {
                newPlugIn.ReviewListToPlugins(this.newPlugIn, arlstEventVals);
            }
        }

        /// <summary>
        /// Handles the highlighting of the appropriate related list(s) when an order
        /// changes states (change order/scheduled order/orderitem is assigned the data).
        /// </summary>
        /// <param name="nameTypeChange">The change to the object.</param>
        public void ObjectUpdated(NameGuidTypeChange nameTypeChange)
        {
            if (null == nameTypeChange )
                return;
            
            // The related tabs are told only while visible.
            if( relatedTabs != null && relatedTabs.Visible)
                relatedTabs.ObjectUpdated(nameTypeChange.NameType);

            // Update gets showingNameType by ref and may change or replace it. Only when it
            // reports a change to the shown object are the presenter and caption updated.
            if( this.ValidPluginData() && nameTypeChange.Update( ref showingNameType ) )
            {
                newPlugIn.Controller.Update( nameTypeChange );
                UpdateUiInfo();
            }
        }
        
        public void UpdateAllWithNewName(NameGuidType nameType)
        {
            if (null != nameType)
            { 
                // Names of other objects are ignored; only the shown object's presenter gets the
                // new values.
                if (nameType.GuidId == this.ShowingObjectId)
                {
                    //sends the data to the plugin
                    this.newPlugIn.Controller.SubType = nameType.SubType;
                    this.newPlugIn.Controller.Inactive = nameType.Inactive;
                    this.newPlugIn.Controller.Name = nameType.Name;
                    UpdateUiInfo();
                }
            }
        }

        /// <summary>
        /// Updates the user interface managed components when the order has changed.
        /// </summary>
        private void UpdateUiInfo()
        {
            // Builds a caption such as "Orders - Order 17". The object name is appended only when
            // the entity name is not empty, and an empty entity name gives an empty caption.
            string objectNameValue = this.ShowingObjectName;

            string entityName = MesaSchema.Instance.ObjectNameGet(this.newPlugIn.DesignedForObjectType, true);

            System.Text.StringBuilder caption = new System.Text.StringBuilder();
            caption.Append(entityName);
            if (caption.Length > 0 && !string.IsNullOrEmpty(objectNameValue))
            {
                caption.AppendFormat(" - {0}", objectNameValue);
            }

            this.Text = caption.ToString();
            // The nav bar shows the object name alone.
            navBar1.Update(objectNameValue);
        }

        private void RelationshipChanged(RelatedNotes relatedNotes, NameGuidType nameType, bool related)
        {
            // Adds the object to the notes list when related and removes it when unrelated; a null
            // list is ignored.
            if (null != relatedNotes)
            {
                if (related)
                {
                    relatedNotes.AddToList(nameType);
                }
                else
                {
                    relatedNotes.RemoveMesaObjectFromList(nameType);
                }
            }
        }

        private void AllowGridEditing(UltraGrid ultraWinGrid, bool enable)
        {
            // A null grid is ignored. Otherwise adding, deleting and updating rows are switched on
            // or off together.
            if (null == ultraWinGrid)
                return;

            if (enable)
            {
                // Enable the ability to do inserting/deleting/updating of mesa objects 
                ultraWinGrid.DisplayLayout.Override.AllowAddNew = AllowAddNew.Yes;
                ultraWinGrid.DisplayLayout.Override.AllowDelete = DefaultableBoolean.True;
                ultraWinGrid.DisplayLayout.Override.AllowUpdate = DefaultableBoolean.True;
            }
            else
            {
                // Disallow the ability to do inserting/deleting/updating of mesa objects 
                ultraWinGrid.DisplayLayout.Override.AllowAddNew = AllowAddNew.No;
                ultraWinGrid.DisplayLayout.Override.AllowDelete = DefaultableBoolean.False;
                ultraWinGrid.DisplayLayout.Override.AllowUpdate = DefaultableBoolean.False;
            }
        }

        private void AddCustomTab(int mesaObjType, string objName, int preferredPosition)
        {
            // Tabs can only be created on the UI thread, so calls from other threads are reposted
            // asynchronously.
            if ( this.InvokeRequired )
            {
                ShowCustomTabInvoke showCustomTab = new ShowCustomTabInvoke(AddCustomTab);
                this.BeginInvoke(showCustomTab, new object[] {mesaObjType, objName, preferredPosition});
                return;
            }

            string itemTypeAsString = string.Format("tabCustom{0}", mesaObjType);
            // A duplicate type is ignored, keeping the existing tab's text and position.
            if (ultraTabControl1.Tabs.Exists(itemTypeAsString))
            {
                // Tab already exists, no need to recreate it.
                return;
            }

            UltraTab ultraTab = null;

            //so we can insert a new tab
            if (preferredPosition > -1 && preferredPosition < ultraTabControl1.Controls.Count)
            {
                ultraTab = ultraTabControl1.Tabs.Insert(preferredPosition, itemTypeAsString, objName);
            }
            else
            {
                ultraTab = ultraTabControl1.Tabs.Add(itemTypeAsString, objName);
            }
            // The type is stored in Tag so SetupColors can color the tab by its object type.
            ultraTab.Tag = mesaObjType;

            if (objName.ToString() == "Products")
            {
                // A tab named "Products" gets a fixed width of 80 pixels.
                ultraTab.FixedWidth = 80;
            }
            
            // The icon is the small image index for the tab's object type.
            ultraTab.Appearance.Image = this.mesaApiUI.ImageManager.GetImageIndex(mesaObjType, ImageSize.Small);
        }

        /// <summary>
        /// The "Linked Item" column's visibility is set for the whole band on every row, following
        /// the current checkbox. The linked-type icon is then applied to the row.
        /// </summary>
        private void mesaCtrl_InitializeRow(object sender, InitializeRowEventArgs e)
        {
            // Set the value for the show linked items checkbox 

            // Get the name of the Linked Item because that will be the same on each tab
            string LinkedItemName = "Linked Item";

            // Hide the Linked Item for most cases.
            if (e.Row.Band.Columns.Exists(LinkedItemName))
            {
                // Make sure the checkbox exists.
                if (null != chkShowLinkedItems_current)
                {
                    if (true == chkShowLinkedItems_current.Checked)
                    {
                        e.Row.Band.Columns[LinkedItemName].Hidden = false;
                    }
                    else
                    {
                        e.Row.Band.Columns[LinkedItemName].Hidden = true;
                    }
                }
            }

            // Set the linked type icon in the linked item column.
            ultraGridRelated_InitializeRow_SetLinkedIcon(sender, e);
        }

        private void chkShowLinked_Init(UltraCheckEditor chkShowLinked, int mesaObjType)
        {
            // The object type, as a string, is the subtype part of the setting name.
            bool bChecked = ShowLinkedItems_GetSetting(mesaObjType.ToString());
            chkShowLinked_SetCheck(chkShowLinked, mesaObjType, bChecked);
        }

        private void ultraGridRelated_InitializeRow_SetLinkedIcon(object sender, InitializeRowEventArgs e)
        {
            // When the row has a positive linked type, that type's small icon goes into its Linked
            // Item cell, aligned to the top.
            if (e.Row.Cells.Exists("linkedType"))
            {
                int LinkedType = MesaUtilsBase.ParseInteger(e.Row.Cells["linkedtype"].Value, 0);
                if (LinkedType > 0)
                {
                    e.Row.Cells["Linked Item"].Appearance.Image = mesaApiUI.ImageManager.GetImage(LinkedType, ImageSize.Small);
                    e.Row.Cells["Linked Item"].Appearance.ImageVAlign = Infragistics.Win.VAlign.Top;
                }
            }
        }

        /// <summary>
        /// Event called when initializing the layout of the Ultra Grid.
        /// </summary>
        /// <param name="sender">The sender of the event, typically Infragistics control.</param>
        /// <param name="e">The event arguments.</param>
        private void mesaCtrl_InitializeLayout(object sender, InitializeLayoutEventArgs e)
        {
            // The name column is editable, and the raw linkedtype column is hidden because its
            // value is shown as an icon.
            UltraGridBand band = e.Layout.Bands[0];
            //allow the name column to be edited
            band.Columns["name"].CellActivation = Activation.AllowEdit;

            //hide the linkedtype column - never used
            if (e.Layout.Bands[0].Columns.Exists("linkedtype"))
            {
                e.Layout.Bands[0].Columns["linkedtype"].Hidden = true;
            }
        }

        private void chkShowLinked_SetCheck(UltraCheckEditor checkBox, int itemType, bool showLinked)
        {
            checkBox.CheckedValue = showLinked;
        }

        private void ShowLinkedItems_SetSetting(bool newSetting, string subType )
        {
            int relTabMesaObjType = this.PluginType;

            // The value name is "<PluginType>:<subType>", for example "3:7". The stored value is
            // bool.ToString(), either "True" or "False".
            string valueName = relTabMesaObjType.ToString() + ":" + subType;
            string valueVal = newSetting.ToString();
            this.mesaApiUI.RegistrySetKeyValue("ShowLinkedItemsInRelatedTabs", valueName, valueVal);
        }

        private bool ShowLinkedItems_GetSetting(string subtype)
        {
            // Only the exact string "True" gives true, which is what ShowLinkedItems_SetSetting
            // writes. A missing value or any other text gives false.
            bool ShowLinkedVal = false;
            int relTabMesaObjType = this.PluginType;
            string valueName = relTabMesaObjType.ToString() + ":" + subtype;
            string valueVal = "";
            this.mesaApiUI.RegistryGetKeyValue("ShowLinkedItemsInRelatedTabs", valueName, ref valueVal);

            if (valueVal == "True")
            {
                ShowLinkedVal = true;
            }
            return ShowLinkedVal;
        }
        #endregion

        #region Buttons and Menu Processing

        private void insertButton_Click(object sender, EventArgs e)
        {
            UltraButton someButton = sender as UltraButton;

            if (null != someButton)
            {
                // The button's Tag holds the object type to create; a missing or unparsable Tag
                // gives -1 and the click is ignored.
                int itemType = MesaUtilsBase.ParseInteger(someButton.Tag, -1);
                if (itemType < 0)
                {
                    return;
                }

                CreateNewObject(itemType);
            }
        }

        private void CreateNewObject(int mesaObjType)
        {
            // Saves the shown object first, because the new object is related to it.
            SaveIfChanged();

            try
            {
                // The id is chosen here so the new row can be found in the grid after it is
                // created.
                Guid newObjectId = Guid.NewGuid();
                string newName = "New " + this.mesaApiUI.Schema.ObjectSingularNameGet(mesaObjType);
                string errResult = string.Empty;

                // Built in the layout ActOnRelatedObject expects: action, id, type, name. For a
                // singular name of "Task", the name is "New Task".
                ArrayList arlstEventParms = new ArrayList(3);
                arlstEventParms.Add((RelatedObjectAction)RelatedObjectAction.Create);
                arlstEventParms.Add((Guid)newObjectId);
                arlstEventParms.Add((int)mesaObjType);
                arlstEventParms.Add((string)newName);

                bool success = ActOnRelatedObject(arlstEventParms, ref errResult);
                // Errors are shown even when the call reports success, since a create can report
                // both.
                if (errResult.Length > 0)
                {
                    MesaUtils.ShowErrMsg(errResult);
                }

                if (!success)
                {
                    // Returns to the caller without selecting any new
                    // note for the editing.
                    return;
                }

                // put this tab into edit mode.
                UltraGridRow row = null;
                UltraGrid ultraGridRelated = null;
                // When the new row is found, it is activated and its Name cell enters edit mode so
                // the user can type the real name.
                if (GetRowById(ref ultraGridRelated, ref row, newObjectId, mesaObjType))
                {
                    if ((null != ultraGridRelated) && (null != row))
                    {
                        row.Activate();
                        UltraGridCell cell = row.Cells["Name"];
                        ultraGridRelated.ActiveCell = cell;
                        ultraGridRelated.Focus();
                        if (cell.CanEnterEditMode)
                        {
                            ultraGridRelated.PerformAction(UltraGridAction.EnterEditMode);
                        }
                    }
                }
            }
            catch( Exception ex )
            {
                // Any exception during creation is shown to the user instead of thrown.
                MesaUtils.ShowFormatedErrMsg( "Unable to properly create a new note.", ex.Message );
            }
        }

        /// <summary>
        /// Shows the related objects tab for the passed object type, creating it when needed.
        /// </summary>
        /// <param name="mesaObjType">The object type of the tab.</param>
        /// <param name="nameOverride">The text to show on the tab.</param>
        /// <param name="preferredPosition">The position to insert a new tab at, or -1 to append it.</param>
        public void ShowRelatedObjectsTab(int mesaObjType, string nameOverride, int preferredPosition)
        {
            // An existing tab is shown again. Otherwise a new tab is added, asynchronously when
            // called off the UI thread.
            UltraTab tab = GetTabForObjectType(mesaObjType);

            if ( null != tab )
            {
                tab.Visible = true;

                // The text is replaced only for 1 to 100 characters; an empty override keeps the
                // current text.
                if (nameOverride.Length > 0 && nameOverride.Length <= 100)
                    tab.Text = nameOverride;
            }
            else
            {
                AddCustomTab( mesaObjType, nameOverride, preferredPosition );
            }

            // Read-only state is reapplied after the tab change.
            this.EnableAllTabs();
        }

        public void CreateNewNote(string noteText)
        {
            // A note is created only for a shown object; the Notes tab is selected first.
            if (this.ValidPluginData())
            {
                //select the notes tab
                this.ultraTabControl1.Tabs["Notes"].Selected = true;
                this.relatedNotes1.CreateNewNote(14, noteText);
            }
        }

        /// <summary>
        /// Save edited note
        /// </summary>
        public void SaveNotes()
        {
            // No-op before Init has created the notes control.
            if (relatedNotes1 == null)
                return;
            relatedNotes1.SaveChanges();
        }

        private void panel1_Scroll( object sender, ScrollEventArgs e )
        {
            // Scrolling panel1, or the view through the handlers LoadUI attaches, repaints the
            // whole panel.
            panel1.Invalidate();
        }

        private void panel1_MouseWheel( object sender, MouseEventArgs e )
        {
            // The mouse wheel repaints the panel in the same way as scrolling.
            panel1.Invalidate();
        }

        private void SaveSplitterLocation()
        {
            // Saved only while logged in and for a positive object type. Example: type 3 at
            // distance 240 writes "240" under value "3" of key RelatedTabsSplitterSize, which
            // GetSplitterLocation reads back.
            if (null != mesaApiUI && true == mesaApiUI.LoggedIn
                && null != newPlugIn && newPlugIn.DesignedForObjectType > 0 )
            {
                mesaApiUI.RegistrySetKeyValue("RelatedTabsSplitterSize", this.newPlugIn.DesignedForObjectType.ToString(), this.splitContainer.SplitterDistance.ToString());
            }
        }

        private void MesaUIForm_KeyUp( object sender, KeyEventArgs e )
        {
            // KeyPreview is on, so the form sees Return before its controls and moves focus on.
            if (e.KeyCode == Keys.Return)
            {
                SelectNextControl(sender as Control );
            }
        }

        private void SelectNextControl( Control ctrl )
        {
	        // The form passes itself as sender, so the search goes down through each nested
	        // container's ActiveControl to the focused leaf control.
	        ContainerControl container = ctrl as ContainerControl;
	        if ( container != null )
	        {
		        SelectNextControl( container.ActiveControl );
		        return;
	        }

	        // A null control or a multi-line text control keeps Return for itself; otherwise
	        // Control.SelectNextControl moves forward, tab stops only, into nested controls,
	        // wrapping at the end.
	        if ( AllowTabOnEnter( ctrl ) )
	        {
                SelectNextControl(ctrl, true, true, true, true );
	        }
        }

        private bool AllowTabOnEnter( Control ctrl )
        {
            // False for null, for the permissions text box when AcceptsReturn is set, and for a
            // multi-line TextBox; true for everything else.
            bool result = (null != ctrl);
            if ( result )
            {
                EmbeddableTextBoxWithUIPermissions uipercTextCtrl = ctrl as EmbeddableTextBoxWithUIPermissions;
                if ( null != uipercTextCtrl && uipercTextCtrl.AcceptsReturn )
                {
                    result = false;
                }
                else
                {
                    TextBox textCtrl = ctrl as TextBox;
                    if( null != textCtrl && textCtrl.Multiline )
                    {
                        result = false;
                    }
                }
            }
            return result;
        }

        private bool RebuildPrintMenu()
        {
            // clear all items from current print menu
            mnuPrint.DropDownItems.Clear();

            // Reports are listed only when logged in, with the report publishing right, for a
            // positive plugin type.
            if (mesaApiUI != null && mesaApiUI.LoggedIn && mesaApiUI.HasSecurityRights(MesaUtilities.UserPermissions.ReportPublish)
                && this.PluginType > 0)
            {
                //Fetch the reports
                GartaTec.ReportInfo report = null;

                List<string> listSections = new List<string>();
                List<GartaTec.ReportInfo> listReports = new List<GartaTec.ReportInfo>();

                DataSet dsReports = new DataSet();
                mesaApiUI.ReportingGetReportList(ref dsReports);

                if (MesaUtilsBase.DSHasTableAndRowCount(dsReports, 0, 0))
                {
                    int objectType = PluginType;

                    foreach (DataRow row in dsReports.Tables[0].Rows)
                    {
                        report = new GartaTec.ReportInfo(row);

                        // Only reports for this form's object type are listed. Every section other
                        // than "General" becomes a submenu, in the order it is first seen.
                        if (report.ObjectType == objectType)
                        {
                            listReports.Add(report);
                            if (report.Section != "General" && !listSections.Contains(report.Section))
                            {
                                listSections.Add(report.Section);
                            }
                        }
                    }

                    // Section submenus are added before any report, so they come before the
                    // "General" reports placed directly under Print.
                    foreach (string section in listSections)
                    {
                        ToolStripMenuItem sectionItem = new ToolStripMenuItem(section);
                        sectionItem.Name = section;
                        mnuPrint.DropDownItems.Add(sectionItem);
                    }

                    foreach (GartaTec.ReportInfo r in listReports)
                    {
                        ToolStripMenuItem oItem;

                        // Example: A in "General" and B and C in "Billing" give Print → [Billing →
                        // B, C], A.
                        if (r.Section == "General")
                        {
                            oItem = mnuPrint;
                        }
                        else
                        {
                            oItem = mnuPrint.DropDownItems[r.Section] as ToolStripMenuItem;
                        }

                        GartaTec.ReportInfoContext reportContext = new GartaTec.ReportInfoContext();

                        reportContext.context = "MesaUIForm";
                        reportContext.reportInfo = r;

                        ToolStripMenuItem menuItem = new ToolStripMenuItem(r.Name);
                        // The tag carries the report and the "MesaUIForm" context to the click
                        // handler.
                        menuItem.Tag = reportContext;

                        menuItem.Click += new EventHandler(reportMenu_Click);
                        oItem.DropDownItems.Add(menuItem);
                    }
                }
            }
            // Print is enabled only when at least one report or section was added.
            mnuPrint.Enabled = (mnuPrint.DropDownItems.Count > 0);

            return mnuPrint.Enabled;
        }

        void reportMenu_Click(object sender, EventArgs e)
        {
            // Rights are checked again at click time. The preview opens without blocking and runs
            // the report for the shown object.
            if (mesaApiUI.HasSecurityRights(MesaUtilities.UserPermissions.ReportPublish))
            {
                ToolStripMenuItem item = sender as ToolStripMenuItem;
                if (item != null)
                {
                    GartaTec.ReportInfoContext reportContext = (GartaTec.ReportInfoContext)item.Tag;

                    GartaTec.Report report = new GartaTec.Report(mesaApiUI, reportContext.reportInfo);
                    report.ObjectID = ShowingObjectId;

                    GartaTec.ReportPreview preview = new GartaTec.ReportPreview(report);
                    preview.Show();
                }
            }
        }

        private bool CanSetDefaultValues()
        {
            // Enabled when the object type's show mode has any of the bits in 144 set. This is
            // called only after the menu's Opening check has confirmed mesaApiUI.
            return ( ( mesaApiUI.Schema.ObjectShowModeGet(PluginType) & 144 ) > 0 );
        }

        private bool CanDesign()
        {
            // Design needs the API object, a positive type, the designer's support for that type
            // and the Customize right.
            return (null != mesaApiUI &&  PluginType > 0 && WelnoDex.Designer.CanDesign(PluginType) && mesaApiUI.HasSecurityRights(MesaUtilities.UserPermissions.Customize));
        }

        internal void RefreshObject()
        {
            // Goes through MesaToPluginEvent, so the refresh happens only when the caller check
            // passes.
            MesaToPluginEvent(new MesaWorkEventArgs(MesaWorkType.MAWT_Refresh, null));
        }

        #endregion

        #region Try Ultra Browsing
        internal void SetTreeviewPath(IList path)
        {
            // Only stores the path.
            this.TreeviewPath = path;
        }

        private void OnItemExplorerDragOver(object sender, DragEventArgs e)
        {
            // Any drag over the panel or nav bar is accepted as a copy; the drop handlers check
            // the data.
            e.Effect = DragDropEffects.Copy;
        }

        private void DroppedOneItem(object sender, DragEventArgs e)
        {
            // Validate that something is active
            NameGuidType activeItem = this.mainApp.GetActiveNameType();
            if (null != activeItem)
            {
                // Only the first dragged row is used; a row whose item is not a DataRow ends the
                // method.
                Row[] rows = (Row[])e.Data.GetData(typeof(Row[]));
                if( null != rows )
                {
                    DataRow row = rows[0].Item as DataRow;
                    if( null == row )
                        return;
                    
                    try
                    {
                        Guid objectId = MesaUtilsBase.ParseGuid(row["objectid"]);
                        string name = MesaUtilsBase.ParseString( row["name"] );
                        // The user confirms before the two objects are linked.
                        if (DialogResult.Yes == MesaUtils.ShowMsgBoxQuestionYesNo(string.Format("Do you want to link \"{0}\" to \"{1}\"?",
                            name, activeItem.Name)))
                        {
                            string error = this.mainApp.mesaApiUi.MesaObjectRelate(objectId, activeItem.GuidId, true);
                            if( error.Length > 0 )
                            {
                                MesaUtils.ShowErrMsg(error);
                            }
                            else
                            {
                                // After a successful link the active tree view is refreshed so its
                                // rows show the new relation.
                                MesaUI.TabularVirtualTree vt = this.mainApp.ActiveTabularVirtualTree;
                                if (null != vt)
                                    vt.UpdateRows();
                            }
                        }
                    }
                    catch (System.Exception ex)
                    {
                        CustomExceptionHandler.HandleException(ex);
                    }
                }
            }
        }

        private void DroppedMultipleItems(object sender, DragEventArgs e)
        {
            // Validate that something is active
            NameGuidType activeItem = this.mainApp.GetActiveNameType();
            if (null != activeItem)
            {
                // No Row[] data means nothing to link.
                Row[] rows = (Row[])e.Data.GetData(typeof(Row[]));
                if (null == rows)
                    return;

                int count = rows.GetLength(0);
                if (DialogResult.Yes != MesaUtils.ShowMsgBoxQuestionYesNo(string.Format("Do you want to link {0} items to \"{1}\"?",
                    count.ToString(), activeItem.Name)))
                { 
                    return;
                }

                try
                {
                    Guid objectId;
                    DataRow row;
                    // Ids are joined as ",id1,id2,...". A Guid's default text is 36 characters, so
                    // each entry adds 37, and the batch is sent once it passes 250 characters,
                    // that is every 7 ids.
                    System.Text.StringBuilder itemIds = new System.Text.StringBuilder();
                    foreach (Infralution.Controls.VirtualTree.Row r in rows)
                    {
                        row = r.Item as DataRow;
                        if (null != row)
                        {
                            objectId = MesaUtilsBase.ParseGuid(row["objectid"]);
                            itemIds.AppendFormat(",{0}", objectId);
                            if (itemIds.Length > 250)
                            {
                                this.mainApp.mesaApiUi.MesaObjectRelateManyToMany(itemIds.ToString(), activeItem.GuidId.ToString(), true);
                                // The buffer is emptied after each batch. Example: 10 rows send 7
                                // ids in the loop and the remaining 3 after it.
                                itemIds.Length = 0;
                            }
                        }
                    }
                    
                    // Ids left over after the loop are sent here, and an error from this last call
                    // is shown.
                    if (itemIds.Length > 0)
                    {
                        string error = this.mainApp.mesaApiUi.MesaObjectRelateManyToMany(itemIds.ToString(), activeItem.GuidId.ToString(), true);
                        if (error.Length > 0)
                        {
                            MesaUtils.ShowErrMsg(error);
                        }
                    }

                    // The active tree view is refreshed once all batches have been sent.
                    MesaUI.TabularVirtualTree vt = this.mainApp.ActiveTabularVirtualTree;
                    if (null != vt)
                        vt.UpdateRows();
                }
                catch (System.Exception ex)
                {
                    CustomExceptionHandler.HandleException(ex);
                }
            }
        }

        private void OnItemExplorerDragDrop(object sender, DragEventArgs e)
        {
            //test how many things are selected & being dragged 
            Row[] rows = (Row[])e.Data.GetData(typeof(Row[]));
            if (null == rows)
                return;

            int count = rows.GetLength(0);
            if( count < 1 )
                return;
            else if (count == 1)
            {
                DroppedOneItem(sender, e);
            }
            else
            {
                DroppedMultipleItems(sender, e);
            }
        }
        #endregion

        #region Context Menu Processing
        private void saveToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The Save entry asks the main application to refresh its current object.
            this.mainApp.RefreshCurrentObject();
        }

        private void deleteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The type is read before the delete and is passed on to FirePackResults after it.
            int objType = showingNameType.Type;
            // The form closes only when the delete succeeds.
            if (mesaApiUI.MesaObjectDelete(this.showingNameType))
            {
                this.Close();
            }
            // Runs whether or not the delete succeeded.
            mesaApiUI.FirePackResults(objType);
        }

        private void defaultValuesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The dialog is modal, opened for this form's object type and disposed when it closes.
            using (DefaultValueCustomization md = new DefaultValueCustomization(this.mesaApiUI))
            {
                md.ObjectType = this.PluginType;
                md.ShowDialog(this);
            }
        }

        private void propertiesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            mesaApiUI.ShowObjectProperties( ShowingObjectId );
        }

        private void formDesignerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // When the designer reports a change, every cached form of the main application is
            // cleared so the new layout is used.
            if ((new WelnoDex.Designer(this.mesaApiUI)).LaunchDesigner(this, PluginType))
            {
                MesaUIFormCache.Singleton.ClearAll( mainApp );
            }
        }

        private void mnuViewChanges_Click(object sender, EventArgs e)
        {
            ViewChanges();
        }

        public void ViewChanges()
        {
            // Shows the change history of the shown object in a modal dialog that is disposed
            // afterwards.
            using (MesaUI.ChangeTrackingForm form = new MesaUI.ChangeTrackingForm())
            {
                form.Initialize(this.mesaApiUI, ShowingNameType.GuidId);
                form.ShowDialog(this);
            }
        }

        private void contextMenuStrip1_Opening( object sender, System.ComponentModel.CancelEventArgs e )
        {
            // The menu does not open without the API object, a login or a shown object, so the
            // items below always have an object to act on.
            if (this.mesaApiUI == null || !this.mesaApiUI.LoggedIn || ShowingObjectId == Guid.Empty)
            {
                e.Cancel = true;
                return;
            }

            // Item states and the Print submenu are recalculated each time the menu opens.
            mnuDefaultValues.Enabled = CanSetDefaultValues();
            mnuDesigner.Enabled = CanDesign();
            RebuildPrintMenu();
        }
        #endregion

        /// <summary>
        /// Used by AddCustomTab to repost itself to the UI thread.
        /// </summary>
        private delegate void ShowCustomTabInvoke(int mesaObjType, string objName, int preferredPosition);
    }
}
