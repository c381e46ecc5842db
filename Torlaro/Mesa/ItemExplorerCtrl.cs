/*
 * Hosts three panes (Search, Custom Views and Recent Items), chosen through the tab strip at the
 * top. Each pane is a SplitContainer holding one or two UltraTabControls, and each tab page holds
 * an ItemListForm. The constructor creates the containers, but ItemExplorerCreatePanels fills them
 * once, on Load. SelectPane brings a container to the front and keeps the strip in step. Search
 * tabs always end in an empty placeholder tab, which becomes a new list when selected, and history
 * tabs are rebuilt per object type from the MRU list and loaded only when first selected. The
 * _active*TabControl fields, set by Enter, selection and click handlers, decide which list the
 * selection, delete and clipboard helpers act on.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.UltraWinTabs;
using Infragistics.Win.UltraWinStatusBar;
using System.ComponentModel;
using System.Drawing;
using Infralution.Controls.VirtualTree;
using Infragistics.Win.UltraWinDock;
using System.Text;
using TabularViewType = MesaUtilities.TabularViewType;
using TabularViewSize = Mesa.MesaApi.TabularViewSize;
using Email = MesaUtilities.Email;


namespace Mesa
{
    public partial class ItemExplorerCtrl : System.Windows.Forms.UserControl, IUIElementDrawFilter
    {
        #region vars
        //
        // Dictionary keeps related objects in history together in the virtual tree
        //
        Dictionary<Int32, StringBuilder> _sbDictionary = null;
        
        //
        // private form vars
        //
        List<UltraTabControl> _closingAllTabs = new List<UltraTabControl>(); 
		/// <summary>
		/// True only while history tabs are being removed, either in CloseAllHistoryTabs or in the
		/// history pass of CloseAllTabs. While it is set, OnHistorySelectedTabChanged does not
		/// upload result sets for the tabs that become selected as others disappear.
		/// </summary>
		private bool _closingAllHistoryTabs = false;	
        /// <summary>
        /// The owning main form. Every API call, toolbar manager and layout change goes through it.
        /// The constructor calls ItemExplorerIsDocked on it at once, so it must be non-null.
        /// </summary>
        private Mesa.FenriNor _mainForm = null;
        /// <summary>
        /// The pane last passed to SelectPane. ActiveItemListForm chooses its getter by this value,
        /// and UpdateSelectedPane re-applies it. SelectHistoryPane shows the history pane without
        /// changing it.
        /// </summary>
        private PaneID _selectedPane = PaneID.Search;
        /// <summary>
        /// For each pane, the tab control (One or Two) whose selected tab counts as the current
        /// list. Enter, SelectedTabChanged and PanelClicked handlers set these fields. Until one of
        /// those handlers fires, the matching GetCurrent*View method returns null.
        /// </summary>
        private Infragistics.Win.UltraWinTabControl.UltraTabControl _activeSearchTabControl = null;
        private Infragistics.Win.UltraWinTabControl.UltraTabControl _activeCustomViewTabControl = null;
        private Infragistics.Win.UltraWinTabControl.UltraTabControl _activeHistoryTabControl = null;

        /// <summary>
        /// One split container per pane. Panel1 holds tab control One, Panel2 holds tab control Two
        /// and starts collapsed. The history container only ever fills Panel1.
        /// </summary>
        private System.Windows.Forms.SplitContainer _splitContainerSearchResults = null;
        private System.Windows.Forms.SplitContainer _splitContainerHistory = null;
        private System.Windows.Forms.SplitContainer _splitContainerViews = null;
        
        /// <summary>
        /// The search and custom-view panes each have a pair of tab controls. The second control of
        /// each pair names its tabs with letters (Search A, B...) instead of numbers.
        /// </summary>
        private Infragistics.Win.UltraWinTabControl.UltraTabControl _tabControlSearchResultsOne = null;
        private Infragistics.Win.UltraWinTabControl.UltraTabControl _tabControlSearchResultsTwo = null;
        private Infragistics.Win.UltraWinTabControl.UltraTabControl _tabControlViewsOne = null;
        private Infragistics.Win.UltraWinTabControl.UltraTabControl _tabControlViewsTwo = null;
        
        /// <summary>
        /// The only history tab control. Each of its tabs carries an object type in Tag and shows
        /// the MRU items of that type.
        /// </summary>
        private Infragistics.Win.UltraWinTabControl.UltraTabControl _tabControlHistory = null;
        /// <summary>
        /// Per-control counters for building unique tab keys of the form "Tag.N".
        /// ItemExplorerGetNextTabIndex pre-increments them, so the first key is ".1".
        /// ResetNextTabIndex zeroes the four search and view counters but not the history one, so
        /// history keys keep rising across reloads.
        /// </summary>
        private int _nextTabIndexSearchResultsOne = 0;
        private int _nextTabIndexSearchResultsTwo = 0;
        private int _nextTabIndexHistory = 0;
        private int _nextTabIndexListResultsOne = 0;
        private int _nextTabIndexListResultsTwo = 0;
        /// <summary>
        /// Passed to every new ItemListForm. It starts Large when the main form reports the
        /// explorer as docked. Expand sets it to Large and Collapse to Small. The first Resize sets
        /// it again, depending on whether the control sits inside an MdiChildForm.
        /// </summary>
        private TabularViewSize _viewSize = TabularViewSize.Small;
	    /// <summary>
	    /// Supplied from outside through MruHistory. ReloadHistory returns early while it is null.
	    /// SelectHistoryPane reads LookupDataMru from it directly, so it must be set before the
	    /// History pane is selected.
	    /// </summary>
	    private MesaUtilities.MesaMruHistory _mruHistory = null;
        /// <summary>
        /// A plain white fill control that SelectHistoryPane brings to the front, covering the
        /// pane, when the MRU list is empty. The constructor replaces the field initializer's
        /// instance, and ItemExplorerCreatePanels adds it to panelBottom.
        /// </summary>
        private Control _whiteBackGround = new Control();
        /// <summary>
        /// Set in a finally block, so the panels are built at most once, even if building them
        /// throws.
        /// </summary>
        private bool _panelsCreated = false;
        /// <summary>
        /// Lets OnResize choose the initial view size and raise ViewSizeChanged only on the first
        /// resize.
        /// </summary>
        private bool _firstTime = true;
        #endregion

        public ItemExplorerCtrl(FenriNor mainForm)
        {
            _mainForm = mainForm;

            // A docked explorer starts with the large view. OnResize may override this on the
            // first resize.
            if (_mainForm.ItemExplorerIsDocked())
            {
                _viewSize = TabularViewSize.Large;
            }
            
            //
            // This call is required by the Windows.Forms Designer.
            //
            InitializeComponent();

            //
            // Create a splitcontainer that serves as a NavigationPane for views and history
            //
            this._splitContainerSearchResults = new System.Windows.Forms.SplitContainer();
            // The containers and tab controls are only created here. Docking, tags, handlers and
            // the initial tabs are added in ItemExplorerCreatePanels during Load.
            this._splitContainerViews = new System.Windows.Forms.SplitContainer();
            this._splitContainerHistory = new System.Windows.Forms.SplitContainer();

            this._tabControlSearchResultsOne = new Infragistics.Win.UltraWinTabControl.UltraTabControl();
            this._tabControlSearchResultsTwo = new Infragistics.Win.UltraWinTabControl.UltraTabControl();
            this._tabControlHistory = new Infragistics.Win.UltraWinTabControl.UltraTabControl();
            this._tabControlHistory.Appearance.BackColor = Color.Red;
            this._tabControlHistory.Appearance.BackColor2 = Color.Red;
            this._tabControlHistory.Appearance.BackColorDisabled = Color.Red;
            this._tabControlViewsOne = new Infragistics.Win.UltraWinTabControl.UltraTabControl();
            this._tabControlViewsTwo = new Infragistics.Win.UltraWinTabControl.UltraTabControl();
            this._whiteBackGround = new Control();
            this._whiteBackGround.BackColor = Color.White;
            this._whiteBackGround.Dock = DockStyle.Fill;

            // The last AddTab argument is an index into this image list, whose keys the designer
            // sets in the order search view, custom views, history.
            this.cbTabStripControl.ImageList = this.imageList;
            this.cbTabStripControl.HorizonalButtonSpace = 25;

            // The keys "Search", "CustomViews" and "History" must match the strings that
            // SelectToolstripTab, OnSelectedTabChanged and UpdateToolbarOptions look up.
            cbTabStripControl.AddTab("Search", "Search", Color.SkyBlue, 0);
            cbTabStripControl.AddTab("CustomViews", "Custom Views", Color.NavajoWhite, 1);
            cbTabStripControl.AddTab("History", "Recent Items", Color.LemonChiffon, 2);

            // Wires the expand and collapse picture boxes. The designer only attaches their mouse
            // enter and leave handlers.
            InitializeButtons();
        }

        #region Button Methods

        /// <summary>
        /// Stores a normal and a hover appearance pair in each picture box's Tag.
        /// OnButtonMouseEnter and OnButtonMouseLeave read that pair to swap images. The Click
        /// handlers that run Expand and Collapse are attached here as well.
        /// </summary>
        private void InitializeButtons()
        {
            Infragistics.Win.Appearance an = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance ac = new Infragistics.Win.Appearance();

            an.ImageBackground = Mesa.Properties.Resources.ExpandN;
            ac.ImageBackground = Mesa.Properties.Resources.ExpandH;
            this.picExpand.Tag = new NormalActiveAppereance(an, ac);
            this.picExpand.Click += new EventHandler(picExpand_Click);

            Infragistics.Win.Appearance an2 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance ac2 = new Infragistics.Win.Appearance();

            an2.ImageBackground = Mesa.Properties.Resources.CollapseN;
            ac2.ImageBackground = Mesa.Properties.Resources.CollapseH;
            this.picCollapse.Tag = new NormalActiveAppereance(an2, ac2);
            this.picCollapse.Click += new EventHandler(picCollapse_Click);
        }

        private void picCollapse_Click(object sender, EventArgs e)
        {
            Collapse();
        }

        private void picExpand_Click(object sender, EventArgs e)
        {
            Expand();
        }
        
        #endregion
        #region properties

        public TabularViewSize ViewSize
        {
            get { return _viewSize; }
        }

        public MesaUtilities.MesaMruHistory MruHistory
        {
            // ReloadHistory and SelectHistoryPane read this. Assigning it does not reload; call
            // ReloadHistory or select the History pane afterwards.
            get { return _mruHistory; }
            set { _mruHistory = value; }
        }

        public MesaUI.ItemListForm ActiveItemListForm
        {
            get
            {
                MesaUI.ItemListForm form = null;

                // Each getter returns null when the pane's active tab control is unset, has no
                // selected tab, the selected tab is not Active, or its page holds no controls.
                switch (this._selectedPane)
                {
                    case PaneID.Search:
                        form = GetCurrentSearchView();
                        break;
                    case PaneID.CustomViews:
                        form = GetCurrentCustomView();
                        break;
                    case PaneID.History:
                        form = GetCurrentHistoryView();
                        break;
                }
                return form;
            }
        }

        /// <summary>
        /// The selection, delete and clipboard helpers below start from this property. It returns
        /// null whenever ActiveItemListForm is null.
        /// </summary>
        public MesaUI.TabularVirtualTree ActiveTabularVirtualTree
        {
            get
            {
                MesaUI.TabularVirtualTree tabularVirtualTree = null;

                MesaUI.ItemListForm itemListForm = this.ActiveItemListForm;
                if (itemListForm != null)
                {
                    tabularVirtualTree = itemListForm.TabularVirtualTree;
                }
                return tabularVirtualTree;
            }
        }

        #endregion
        #region methods
        /// <summary>
        /// Soft refreshes the list views that show objects of the given object's type.
        /// </summary>
        public void ObjectUpdate(MesaUtilities.NameGuidType ngt)
        {
            try
            {
                // A null item is ignored rather than treated as a refresh of everything.
                if (ngt == null)
                {
                    return;
                }
                // Covers all five tab controls, whichever pane is showing. Only the first control
                // of each page is checked. Placeholder pages with no controls are skipped, and so
                // are lists with an empty ResultsetID, which have not loaded any results yet.
                foreach (UltraTabControl tabControl in new UltraTabControl[] { this._tabControlSearchResultsOne, this._tabControlSearchResultsTwo,this._tabControlHistory,this._tabControlViewsOne,this._tabControlViewsTwo})
                {
                    for (Int32 i = 0; i < tabControl.Tabs.Count; i++)
                    {
                        UltraTab tab = tabControl.Tabs[i];
                        if (tab.TabPage.Controls.Count > 0)
                        {
                            MesaUI.ItemListForm itemListForm = tab.TabPage.Controls[0] as MesaUI.ItemListForm;
                            if ((itemListForm != null) && (itemListForm.ObjectType == ngt.Type) && (itemListForm.ResultsetID != Guid.Empty))
                            {
                                itemListForm.SoftRefresh();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception from one list's SoftRefresh ends the loop early, so later tabs are
                // not refreshed. The exception is reported and does not reach the caller.
                CustomExceptionHandler.HandleException(ex);
            }
        }
        
        /// <summary>
        /// IMPORTANT NOTE: This method refers to the tabularView (NOT tabularVirtualTree cache), and therefore should be called before any searches have been performed on the tabularVirtualTree.
        /// Keeps track of a list so each tabularView is added to the list once.
        /// This is because the same tabularView could be shown in multiple TabularVirtualTree's.
        /// </summary>
        public void BuildListToRefresh(Int32 objectType, String guidList, ref List<MesaUI.TabularView> listToRefresh)
        {
            // listToRefresh must be non-null. A TabularView already in the list is skipped before
            // the server is asked again. The server call reports through valid whether the guid
            // list touches that view's result set, and only views that report valid are added.
            foreach (UltraTabControl tabControl in new UltraTabControl[] { this._tabControlSearchResultsOne, this._tabControlSearchResultsTwo, this._tabControlHistory, this._tabControlViewsOne, this._tabControlViewsTwo })
            {
                for (Int32 i = 0; i < tabControl.Tabs.Count; i++)
                {
                    UltraTab tab = tabControl.Tabs[i];
                    if (tab.TabPage.Controls.Count > 0)
                    {
                        MesaUI.ItemListForm itemListForm = tab.TabPage.Controls[0] as MesaUI.ItemListForm;
                        if ((itemListForm != null) && (itemListForm.ObjectType == objectType) && (itemListForm.ResultsetID != Guid.Empty) && (itemListForm.TabularView != null) && (!listToRefresh.Contains(itemListForm.TabularView)))
                        {
                            Boolean valid;
                            _mainForm.MesaApiUi.ReportingSearchResults(itemListForm.TabularView.ResultsetID, guidList, out valid);
                            if (valid)
                            {
                                listToRefresh.Add(itemListForm.TabularView);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Pack the Results (from the tabularView), this is usdually done by NEW and DELETE processing.
        /// </summary>
        public void PackResults(Int32 objectType)
        {
            // Only loaded lists (non-empty ResultsetID) whose object type matches are packed.
            // Lists of other types and placeholder tabs are left alone.
            foreach (UltraTabControl tabControl in new UltraTabControl[] { this._tabControlSearchResultsOne, this._tabControlSearchResultsTwo, this._tabControlHistory, this._tabControlViewsOne, this._tabControlViewsTwo })
            {
                for (Int32 i = 0; i < tabControl.Tabs.Count; i++)
                {
                    UltraTab tab = tabControl.Tabs[i];
                    if (tab.TabPage.Controls.Count > 0)
                    {
                        MesaUI.ItemListForm itemListForm = tab.TabPage.Controls[0] as MesaUI.ItemListForm;
                        if ((itemListForm != null) && (itemListForm.ObjectType == objectType) && (itemListForm.ResultsetID != Guid.Empty))
                        {
                            itemListForm.PackResults();
                        }
                    }
                }
            }
        }

        public void RemoveObject(MesaUtilities.NameGuidType ngt)
        {
            if (ngt == null)
            {
                return;
            }
            // Removes the object's guid from every loaded list of the same object type, in all
            // five tab controls. The server is not involved; the deletion itself happens
            // elsewhere.
            foreach (UltraTabControl tabControl in new UltraTabControl[]{this._tabControlSearchResultsOne, this._tabControlSearchResultsTwo,this._tabControlHistory,this._tabControlViewsOne,this._tabControlViewsTwo})
            {
                for (Int32 i = 0; i < tabControl.Tabs.Count; i++)
                {
                    UltraTab tab = tabControl.Tabs[i];
                    if (tab.TabPage.Controls.Count > 0)
                    {
                        MesaUI.ItemListForm itemListForm = tab.TabPage.Controls[0] as MesaUI.ItemListForm;
                        if ((itemListForm != null) && (itemListForm.ObjectType == ngt.Type) && (itemListForm.ResultsetID != Guid.Empty))
                        {
                            itemListForm.RemoveObject(ngt.GuidId);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps a pane to its strip tab by key. An unknown pane leaves the strip selection
        /// unchanged.
        /// </summary>
        private void SelectToolstripTab(PaneID paneID)
        {
            MesaUI.CBTab selectedTab = null;
            switch (paneID)
            { 
                case PaneID.Search:
                    selectedTab = this.cbTabStripControl.Tabs["Search"];
                    break;
                case PaneID.CustomViews:
                    selectedTab = this.cbTabStripControl.Tabs["CustomViews"];
                    break;
                case PaneID.History:
                    selectedTab = this.cbTabStripControl.Tabs["History"];
                    break;
            }

            if (selectedTab != null)
            {
                this.cbTabStripControl.SelectedTab = selectedTab;
            }
        }
        public void SelectHistoryPane(bool bReload)
        {
                // With MRU entries, the history container comes to the front and may be rebuilt.
                // With none, the white background covers the pane, so empty history tabs are never
                // shown.
                if (_mruHistory.LookupDataMru.Count > 0)
                {
                    _splitContainerHistory.BringToFront();
                    UpdateHistoryViewSize();
                    // ShowTabularVirtualTree passes false, because a reload closes every history
                    // tab, including the one it is about to select.
                    if (bReload)
                    {
                        ReloadHistory();
                    }
                }
                else
                {
                    this._whiteBackGround.BringToFront();
                }
        }

        public void SelectPane(PaneID paneID)
        {
            _selectedPane = paneID;
            // Every call with History reloads the history tabs, because SelectHistoryPane is
            // passed true. Search and CustomViews only resize their current view.
            switch (paneID)
            {
                case PaneID.Search:
                    _splitContainerSearchResults.BringToFront();
                    UpdateSearchViewSize();
                    break;
                case PaneID.CustomViews:
                    _splitContainerViews.BringToFront();
                    UpdateCustomViewSize();
                    break;
                case PaneID.History:
                    SelectHistoryPane(true);
                    break;
            }
            // Keeps the strip highlight in step when the pane is changed from code rather than
            // from the strip.
            SelectToolstripTab(paneID);
        }

        public void UpdateSelectedPane()
        {
            // Re-applies the current pane. When that pane is History, this also rebuilds the
            // history tabs.
            SelectPane(_selectedPane);
		}

        public Guid UploadSelectedItems()
        {
            // Requires an active list form; ActiveItemListForm is used without a null check.
            return ActiveItemListForm.GetSelectedItemsResultsID();
        }

        public int ActiveObjectType()
        {
            return ActiveItemListForm.ObjectType;
        }

        private bool IsTabEmpty(UltraTab ultraTab)
        {
            // True only when the page's first control is an ItemListForm with RowCount of zero or
            // less. A null tab, a null page or a different first control counts as not empty.
            if (ultraTab != null)
            {
                if (ultraTab.TabPage != null)
                {
                    MesaUI.ItemListForm itemListForm = ultraTab.TabPage.Controls[0] as MesaUI.ItemListForm;
                    if ((itemListForm != null) && (itemListForm.RowCount <= 0))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private bool IsCurrentPanelEmpty()
        {
            UltraTabControl tabControlOne = null;
            UltraTabControl tabControlTwo = null;

            // History, and any other value, counts as empty, so GotoHistoryTab may always switch
            // away from it.
            switch (_selectedPane)
            {
                case PaneID.Search:
                    tabControlOne = _tabControlSearchResultsOne;
                    tabControlTwo = _tabControlSearchResultsTwo;
                    break;
                case PaneID.CustomViews:
                    tabControlOne = _tabControlViewsOne;
                    tabControlTwo = _tabControlViewsTwo;
                    break;
                default:
                    return true;
            }

            if ((tabControlOne == null) || (tabControlTwo == null))
            {
                return true;
            }

            if (!IsTabEmpty(tabControlOne.SelectedTab))
            {
                return false;
            }

            // Tab control Two only counts while Visible. For example, if the search tab in One
            // shows 0 rows and Two is hidden, the pane is empty.
            if ((tabControlTwo.Visible) && (!IsTabEmpty(tabControlTwo.SelectedTab)))
            {
                return false;
            }

            return true;
        }

        public void GotoHistoryTab(int objectType, bool force)
        {
            // Without force, the switch happens only when the current search or custom-view pane
            // shows nothing, so a list with rows is not replaced.
            if (!force)
            {
                if (!IsCurrentPanelEmpty())
                {
                    return;
                }
            }
            // This call reloads the history tabs, so the loop below matches against freshly built
            // tabs.
            SelectPane(PaneID.History);

           

            // Selects each tab whose Tag parses to objectType. ParseInteger falls back to -1, so
            // tabs with an unparsable Tag never match a valid type.
            foreach (UltraTab ultraTab in _tabControlHistory.Tabs)
            {
                if (MesaUtilities.MesaUtilsBase.ParseInteger(ultraTab.Tag, -1) == objectType)
                {
                    ultraTab.Selected = true;
                }
            }
        }

        /// <summary>
        /// Searches every tab of every tab control for the page whose list shows this tree. If the
        /// tree is found, its pane and tab are made visible and true is returned. It returns false
        /// when the tree is not found, or when it sits in a second panel that is currently
        /// collapsed.
        /// </summary>
        public bool ShowTabularVirtualTree(MesaUI.TabularVirtualTree tabularVirtualTree)
        {
            // First find the tree in all tabs
            PaneTabCtrlPair[] paneTabCtrlPairs = {
                new PaneTabCtrlPair(this._tabControlSearchResultsOne, PaneID.Search, false),
                new PaneTabCtrlPair(this._tabControlSearchResultsTwo, PaneID.Search, true),
                new PaneTabCtrlPair(this._tabControlSearchResultsTwo, PaneID.Search, true),
                new PaneTabCtrlPair(this._tabControlHistory, PaneID.History, false),
                new PaneTabCtrlPair(this._tabControlViewsOne, PaneID.CustomViews, false),
                new PaneTabCtrlPair(this._tabControlViewsTwo, PaneID.CustomViews, true)
            };

            // The Panel2 flag marks tab controls that live in a SplitContainer's second panel, and
            // only those need the collapsed check.
            for (int i = 0; i < paneTabCtrlPairs.Length; i++)
            {
                UltraTabControl tabCtrl = paneTabCtrlPairs[i].TabCtrl;
                Boolean panel2 = paneTabCtrlPairs[i].Panel2;
                for (int t = 0; t < tabCtrl.Tabs.Count; t++)
                {
                    UltraTab tab = tabCtrl.Tabs[t];
                    // Placeholder tabs without a list form cannot hold the tree.
                    if (tab.TabPage.Controls.Count == 0)
                        continue;
                    MesaUI.ItemListForm ilf = tab.TabPage.Controls[0] as MesaUI.ItemListForm;
                    if (ilf.TabularVirtualTree == tabularVirtualTree)
                    {
                        if (panel2)
                            {
                                // A tab control's parent is a SplitterPanel, whose parent is the
                                // SplitContainer.
                                SplitContainer sc = tabCtrl.Parent.Parent as SplitContainer;
                                if ((sc != null) && sc.Panel2Collapsed)
                                {
                                    // By being in tab number 2 and the SplitContainer is not expanded to show
                                    // the second tab control the tabulartree is not found.
                                    return false;
                                }
                            }
                            // For History, the pane is shown without a reload, which would remove
                            // the matching tab. Unlike SelectPane, this leaves _selectedPane and
                            // the strip selection unchanged.
                            if (paneTabCtrlPairs[i].PaneID == PaneID.History)
                            {
                                this.SelectHistoryPane(false);
                            }
                            else
                            {
                                this.SelectPane(paneTabCtrlPairs[i].PaneID);
                            }
                            // Focusing the tab control can raise its Enter event, whose handler
                            // records it as the pane's active tab control before the tab is
                            // selected.
                            tabCtrl.Select();
                            tabCtrl.Tabs[t].Selected = true;
                            return true;
                        }
                    }
            }


            return false;
        }

        public void ShowInTree(string context, int objectType, Guid resultsID, bool expandFirstNode)
        {
            // Loads into the current tab of the active search control, replacing what it showed.
            // If no search tab is current, nothing is loaded.
            SelectPane(PaneID.Search);
            MesaUI.ItemListForm form = GetCurrentSearchView();
            if (form != null)
            {
                // Detail must be set before LoadFromResultsID so that the load uses detail mode.
                form.Detail = true;
                form.LoadFromResultsID(TabularViewType.ResultsList, objectType, resultsID, _mainForm, expandFirstNode);
            }
            
        }

        private void CloseAllHistoryTabs() {


			// Set before the first removal, so OnHistorySelectedTabChanged ignores the selection
			// changes that removing tabs causes. The finally block clears the flag even if a close
			// throws.
			_closingAllHistoryTabs = true;
            try
            {
                // The tabs are copied first, because CloseTab removes them from the collection
                // that would otherwise be indexed while it shrinks.
                List<UltraTab> _tabs = new List<UltraTab>();

                for (Int32 i = 0; i < _tabControlHistory.Tabs.Count; i++)
                {
                    _tabs.Add(_tabControlHistory.Tabs[i]);
                }

                for(Int32 i = 0 ; i < _tabs.Count; i++)
                {
                    CloseTab(_tabControlHistory,_tabs[i]);
                }
            }
            finally
            {
                _closingAllHistoryTabs = false;
            }
        }
        private void SelectHistoryTab(Int32 objType)
        {
            // Clearing the selection first makes the selection below raise SelectedTabChanged even
            // when the same tab is chosen again, which triggers the lazy load in
            // OnHistorySelectedTabChanged.
            _tabControlHistory.SelectedTab = null;
            // A type of zero or less, meaning no previous selection or an unparsable Tag, falls
            // back to the first tab, if any exists.
            if (objType <= 0)
            {
                if (_tabControlHistory.Tabs.Count > 0)
                {
                    _tabControlHistory.Tabs[0].Selected = true;
                }
                return;
            }
            // If no tab carries the requested type, no tab stays selected.
            foreach (UltraTab ultraTab in _tabControlHistory.Tabs)
            {
                if (ultraTab.Tag != null)
                {
                    if (MesaUtilities.MesaUtilsBase.ParseInteger(ultraTab.Tag, -1) == objType)
                    {
                        ultraTab.Selected = true;
                    }
                }
            }
        }

        public void ReloadHistory()
        {
            // Rebuilding needs the server for icons, names and later uploads, so nothing happens
            // before login or without MRU data.
            if (!_mainForm.MesaApiUi.LoggedIn)
            {
                return;
            }
            if (_mruHistory == null || _mruHistory.LookupDataHistory == null)
            {
                return;
            }

            // Remembers the selected object type, so the same type can be reselected after every
            // tab is recreated.
            Int32 objType = -1;
            if ((_tabControlHistory.SelectedTab != null) && (_tabControlHistory.SelectedTab.Tag != null))
            {
                objType = MesaUtilities.MesaUtilsBase.ParseInteger(_tabControlHistory.SelectedTab.Tag, -1);
            }

           
            CloseAllHistoryTabs();

            MesaUtilities.NameGuidType nameGuidType;
            List<Int32> objectTypeList = new List<int>();
            // Replaces the per-type guid strings that OnHistorySelectedTabChanged later uploads.
            // Each rebuild starts from an empty map.
            _sbDictionary = new Dictionary<Int32, StringBuilder>();

            // Walks the MRU list from last to first. For entries A1 (type 5), B1 (type 7), A2
            // (type 5), the order is A2, B1, A1, which gives types [5, 7], map[5] = "A2;A1;" and
            // map[7] = "B1;".
            for (Int32 i = (_mruHistory.LookupDataMru.Count - 1); i >= 0; i--)
            {
                nameGuidType = _mruHistory.LookupDataMru[i];
                if (!objectTypeList.Contains(nameGuidType.Type))
                {
                    objectTypeList.Add(nameGuidType.Type);
                }

                StringBuilder sb = null;
                if (!_sbDictionary.ContainsKey(nameGuidType.Type))
                {
                    sb = new StringBuilder();
                    _sbDictionary.Add(nameGuidType.Type,sb);
                }
                else
                {
                    sb = _sbDictionary[nameGuidType.Type];
                }
                sb.AppendFormat("{0};", nameGuidType.GuidId);
            }

            // Orders the types with the API-backed comparer rather than by first appearance. This
            // sets the order of the history tabs.
            ObjectTypeNameComparer c = new ObjectTypeNameComparer(_mainForm.MesaApiUi);
            objectTypeList.Sort(c);

            foreach (Int32 objectType in objectTypeList)
            {
                if (_sbDictionary.ContainsKey(objectType))
                {
                    StringBuilder sb = _sbDictionary[objectType];
                    // The tab is created without results. Its list keeps an empty ResultsetID
                    // until the tab is selected, and only then is the stored guid string uploaded.
                    CreateHistoryTab(objectType);
                }
            }
            SelectHistoryTab(objType);
        }

        public void LoadSearchList(Int32 objectType, Guid searchID)
        {
            // Loads into the current search tab, replacing its contents. LoadNewSearchList keeps
            // that tab and uses the placeholder instead.
            SelectPane(PaneID.Search);
            MesaUI.ItemListForm form = GetCurrentSearchView();
            if (form != null)
            {
                form.LoadFromResultsID(TabularViewType.ResultsList, objectType, searchID, _mainForm, false);
            }
        }

        public void LoadNewSearchList(Int32 objectType, Guid searchID)
        {
            SelectPane(PaneID.Search);
            // Turns the trailing placeholder into a list and appends a fresh placeholder, so
            // earlier results stay in their own tabs.
            MesaUI.ItemListForm form = GetNewSearchView();
            if (form != null)
            {
                form.LoadFromResultsID(TabularViewType.ResultsList, objectType, searchID, _mainForm, false);
            }
        }

        public int PlaceHolderCount(UltraTabControl tabControl)
        {
            int count = 0;
            // Counts tabs whose page is empty or whose first control is an ItemListForm flagged
            // IsPlaceHolder.
            foreach (UltraTab ultraTab in tabControl.Tabs)
            {
                if (IsPlaceHolder(ultraTab))
                {
                    count++;
                }
            }
            return count;
        }

        public void DockListForm(System.Windows.Forms.Form form)
        {
            // The form is prepared as a borderless child that fills its host. Its Parent is set to
            // the tab control's SplitterPanel, and it is moved onto the tab page further down.
            form.TopLevel = false;
            form.Parent = _tabControlViewsOne.Parent;
            form.Dock = DockStyle.Fill;
            form.FormBorderStyle = FormBorderStyle.None;

            if (form is MesaUI.ItemListForm)
            {
                MesaUI.ItemListForm mesaObjectListForm = (MesaUI.ItemListForm)form;
                // This subscription happens even if the method returns early below. CloseTab later
                // removes it for list forms it closes.
                this.ViewSizeChanged += new ViewSizeEventHandler(mesaObjectListForm.OnViewSizeChanged);
            }

            MesaUI.ItemListForm listForm = form as MesaUI.ItemListForm;
            // Without an active custom-view tab control there is no tab to receive the form, so it
            // is not placed in any tab.
            if (_activeCustomViewTabControl == null)
            {
                return;
            }

            if (listForm != null)
            {
                listForm.Deleted += new EventHandler(OnCustomViewDeleted);
            }

            UltraTab tab = _activeCustomViewTabControl.SelectedTab;
            if (tab != null)
            {
                // When the selected tab is still an empty placeholder, a new placeholder is
                // appended first, so one remains after this tab is taken over.
                if (tab.TabPage.Controls.Count == 0)
                {
                    ItemExplorerCreatePlaceHolderTab(_activeCustomViewTabControl, false);
                }

                MesaUI.ItemListForm itemListForm = (tab.TabPage.Controls.Count > 0) ? tab.TabPage.Controls[0] as MesaUI.ItemListForm : null;
                if (itemListForm != null)
                {
                    // The previous list's tabular view is closed before its control is removed, so
                    // replacing a view does not leave the old one open.
                    itemListForm.CloseTabularView(false);
                }
                tab.TabPage.Controls.Clear();
                tab.Text = (listForm != null) ? listForm.FormTitle : form.Text;
                tab.TabPage.Controls.Add(form);
                _activeCustomViewTabControl.SelectedTab = tab;
                // If no placeholder tab remains, a new tab is appended and filled with an empty
                // results list.
                if (PlaceHolderCount(_activeCustomViewTabControl) == 0)
                {
                    UltraTab ph = ItemExplorerCreatePlaceHolderTab(_activeCustomViewTabControl, false);
                    ItemExplorerFillTab(ph, TabularViewType.ResultsList);
                }
            }
            // Shows the custom-view pane. UpdateToolbarOptions can then make the Custom Views
            // strip tab visible now that a real view exists.
            SelectPane(PaneID.CustomViews);
            UpdateToolbarOptions();
        }

        private void OnCustomViewDeleted(Object sender, EventArgs e)
        {
            MesaUI.ItemListForm itemListForm = sender as MesaUI.ItemListForm;
            if (itemListForm != null)
            {
                // A list form sits directly on an UltraTabPageControl, so the page's Tab is the
                // tab to remove.
                Infragistics.Win.UltraWinTabControl.UltraTabPageControl page = itemListForm.Parent as UltraTabPageControl;
                if (page != null)
                {
                    UltraTab tab = page.Tab;
                    tab.TabControl.Tabs.Remove(tab);
                    UpdateToolbarOptions();
                }
            }
        }
        #endregion
        #region Get the tabs that are currently selected

        public MesaUI.ItemListForm GetCurrentSearchView()
        {
            MesaUI.ItemListForm itemListForm = null;
            // Returns null when no search tab control has been made active, or when the selected
            // tab is missing, not Active, or has an empty page.
            if (_activeSearchTabControl == null)
            {
                return null;
            }
            if ((_activeSearchTabControl.SelectedTab != null) && (_activeSearchTabControl.SelectedTab.Active))
            {
                if (_activeSearchTabControl.SelectedTab.TabPage.Controls.Count > 0)
                {
                    itemListForm = _activeSearchTabControl.SelectedTab.TabPage.Controls[0] as MesaUI.ItemListForm;
                }
            }
            return itemListForm;
        }

        private UltraTab GetPlaceHolderTab(UltraTabControl tabControl)
        {
            // Placeholder tabs are always appended, so the last tab is taken as the placeholder.
            // An empty control yields null.
            if (tabControl.Tabs.Count > 0)
            {
                return tabControl.Tabs[tabControl.Tabs.Count - 1];
            }
            else
            {
                return null;
            }
        }

        public MesaUI.ItemListForm GetNewSearchView()
        {            
            if (_activeSearchTabControl == null)
            {
                return null;
            }
            // Fills the placeholder, then appends a new one. It copies the old placeholder's Tag,
            // so letter naming carries over within tab control Two.
            UltraTab tab = GetPlaceHolderTab(_activeSearchTabControl);
            MesaUI.ItemListForm itemListForm = ItemExplorerFillTab(tab, TabularViewType.ResultsList);
            ItemExplorerCreatePlaceHolderTab(_activeSearchTabControl, MesaUtilities.MesaUtilsBase.ParseBoolean(tab.Tag, false));
            return itemListForm;
        }

        public MesaUI.ItemListForm GetCurrentCustomView()
        {
            // Same rules as GetCurrentSearchView, for the active custom-view tab control.
            MesaUI.ItemListForm itemListForm = null;
            if (_activeCustomViewTabControl == null)
            {
                return null;
            }
            if ((_activeCustomViewTabControl.SelectedTab != null) && (_activeCustomViewTabControl.SelectedTab.Active))
            {
                if (_activeCustomViewTabControl.SelectedTab.TabPage.Controls.Count > 0)
                {
                    itemListForm = _activeCustomViewTabControl.SelectedTab.TabPage.Controls[0] as MesaUI.ItemListForm;
                }
            }
            return itemListForm;
        }

        public MesaUI.ItemListForm GetCurrentHistoryView()
        {
            // Same rules as GetCurrentSearchView, for the active history tab control.
            MesaUI.ItemListForm itemListForm = null;
            if (_activeHistoryTabControl == null)
            {
                return null;
            }
            if ((_activeHistoryTabControl.SelectedTab != null) && (_activeHistoryTabControl.SelectedTab.Active))
            {
                if (_activeHistoryTabControl.SelectedTab.TabPage.Controls.Count > 0)
                {
                    itemListForm = _activeHistoryTabControl.SelectedTab.TabPage.Controls[0] as MesaUI.ItemListForm;
                }
            }
            return itemListForm;
        }

        public MesaUI.ItemListForm GetHistoryList(Int32 objecttype)
        {
            // Returns the list from the first tab tagged with this object type. If there is none,
            // a new history tab is created for the type, so the result is null only when creation
            // fails.
            foreach (UltraTab ultraTab in _tabControlHistory.Tabs)
            {
                if (MesaUtilities.MesaUtilsBase.ParseInteger(ultraTab.Tag, -1) == objecttype)
                {
                    return ultraTab.TabPage.Controls[0] as MesaUI.ItemListForm;
                }
            }
            return CreateHistoryTab(objecttype);
        }

        #endregion
        #region Toolbar button click methods

        private void OnLoad(object sender, EventArgs e)
        {
            // Panels are built on Load rather than in the constructor. ItemExplorerCreatePanels
            // guards against a second build.
            ItemExplorerCreatePanels();
            UpdateToolbarOptions();
            
        }

        private void UpdateToolbarOptions()
        {
            try
            {
                // Runs from Load, Layout, Resize and after tab changes. It does nothing until the
                // main form has a window handle.
                if (_mainForm == null || !_mainForm.IsHandleCreated)
                {
                    if (Mesa.Config.ClientConfig.Instance.Logging)
                        CustomExceptionHandler.HandleException("UpdateToolbarOptions - _mainForm is null or window handle not valid");
                    return;
                }

                // The expand and collapse buttons share one spot and swap. Expand shows while the
                // control is not inside an MdiChildForm, and Collapse shows while it is.
                picExpand.Visible = !IsMdiChild();
                picCollapse.Visible = !picExpand.Visible;

                // If no entities exist in this part of the control then
                // make the toolstrip button 'CustomViews' not-visible
                bool visible = false;

                // Returning here, or at the second null check, leaves the Custom Views strip tab
                // as it was.
                if (this._tabControlViewsOne == null)
                    return;

                if (this._tabControlViewsOne.SelectedTab != null && this._tabControlViewsOne.SelectedTab.TabPage != null
                    && this._tabControlViewsOne.SelectedTab.TabPage.Controls != null)
                {
                    // Every control on the selected page is cast to ItemListForm. Any
                    // non-placeholder list makes the Custom Views strip tab visible.
                    for (int i = 0; i < this._tabControlViewsOne.SelectedTab.TabPage.Controls.Count; i++)
                    {
                        if (!((MesaUI.ItemListForm)this._tabControlViewsOne.SelectedTab.TabPage.Controls[i]).IsPlaceHolder)
                        {
                            visible = true;
                        }
                    }
                }

                if (this._tabControlViewsTwo == null)
                {
                    return;
                }
                if ((this._tabControlViewsTwo.SelectedTab != null) && this._tabControlViewsTwo.SelectedTab.TabPage != null
                    && this._tabControlViewsTwo.SelectedTab.TabPage.Controls != null)
                {
                    for (int j = 0; j < this._tabControlViewsTwo.SelectedTab.TabPage.Controls.Count; j++ )
                    {
                        if (!((MesaUI.ItemListForm)this._tabControlViewsTwo.SelectedTab.TabPage.Controls[j]).IsPlaceHolder)
                        {
                            visible = true;
                        }
                    }
                }
                // For example, when the selected tabs of both view controls hold only
                // placeholders, visible stays false and the Custom Views strip tab is hidden.
                this.cbTabStripControl.Tabs["CustomViews"].Visible = visible;

                if (_splitContainerViews == null)
                {
                    if (Mesa.Config.ClientConfig.Instance.Logging)
                        CustomExceptionHandler.HandleException("UpdateToolbarOptions - _splitContainerViews is null");
                }
            }
            catch (Exception ex)
            {
                // Failures are reported, not thrown, because this runs from layout and resize
                // events.
                CustomExceptionHandler.HandleException(ex);
            }
        }

        public MesaUtilities.NameGuidType GetNameGuidType(Row row)
        {
            MesaUtilities.NameGuidType nameGuidType = null;

            // Returns null unless the row wraps a DataRow. The name and guid come from the "name"
            // and "objectid" columns.
            DataRow dataRow = row.Item as DataRow;
            if (dataRow != null)
            {
                nameGuidType = new MesaUtilities.NameGuidType();
                nameGuidType.Name = MesaUtilities.MesaUtilsBase.ParseString(dataRow["name"]);
                nameGuidType.GuidId = MesaUtilities.MesaUtilsBase.ParseGuid(dataRow["objectid"]);
                nameGuidType.Type = GetObjectTypeFromRow(dataRow);
            }

            return nameGuidType;
        }


        public void ProcessItem(MesaUtilities.NameGuidType nameType, bool openMSG = false)
        {
            // If in detail mode, ignore mouse double-click.
            // This function gets called twice if you double click on the result
            // once in tablular view and once in detated view.
            if (this.Parent.Parent is MdiChildForm)
                return;

            // Nothing opens while the application is exiting or when no item is given.
            if ((nameType != null) && (!FenriNor.ExitingApp))
            {
                MesaUIForm mesaUIForm = _mainForm.ActiveMdiChild as MesaUIForm;
                // An open MDI child already showing this object is activated instead of being
                // opened again. openMSG forces the normal show path.
                if ((mesaUIForm != null) && (mesaUIForm.ShowingObjectId == nameType.GuidId) && (openMSG == false))
                {
                    _mainForm.ActivateForm(nameType.GuidId);
                }
                else
                {
                    Boolean saveExternalLink = true;
                    _mainForm.ShowMesaObject(nameType, saveExternalLink);
                }
                // For e-mail, the plugin's OpenMSG flag records which way the item was opened.
                if (nameType.Type == (Int32)MesaUtilities.MesaObjectType.Email)
                {
                    if (openMSG == true)
                    {
                        _mainForm.mesaApiUi.Schema.GetPluginInfoById(nameType.Type).OpenMSG = true;

                        // When the downloaded e-mail is an MSG file present on disk, the e-mail UI
                        // form is hidden.
                        Email email = _mainForm.mesaApiUi.EmailDownload(nameType.GuidId);
                        if (email.IsMSG && email.ExistsInFilePath)
                        {
                            _mainForm.GetMesaUiFormByType((Int32)MesaUtilities.MesaObjectType.Email).Visible = false;
                        }
                    }
                    else
                    {
                        _mainForm.mesaApiUi.Schema.GetPluginInfoById(nameType.Type).OpenMSG = false;
                    }
                }
            }
        }

        public MdiChildForm Form
        {
            get
            {
                // Walks up the parent chain to the nearest MdiChildForm. It returns null while the
                // explorer is hosted elsewhere, such as in a docking area.
                Control parent = this.Parent;
                while (parent != null)
                {
                    if (parent is MdiChildForm)
                    {
                        return parent as MdiChildForm;
                    }
                    parent = parent.Parent;
                } 
                return null;
            }
        }

        private bool IsMdiChild()
        {
                // Same walk as Form, reduced to a yes or no answer. It decides button visibility,
                // Collapse and event filtering.
                Control parent = this.Parent;
                while (parent != null)
                {
                    if (parent is MdiChildForm)
                    {
                        return true;
                    }
                    parent = parent.Parent;
                } 
                return false;
        }

        public void OnProcessItem(object sender, MesaUI.ProcessItemEventArgs e)
        {
            // Events may arrive from another thread. Invoke re-runs this handler on the UI thread
            // and waits for it to finish.
            if (this.InvokeRequired)
            {
                this.Invoke(new ProcessItemHandler(OnProcessItem), sender, e);
                return;
            }

            // Inside an MdiChildForm, only TabSelected events are handled. Other events such as
            // double-clicks are ignored there.
            if ((e.ProceItemEventType != MesaUI.ProcessItemEventType.TabSelected) && (IsMdiChild()))
            {
                return; // Do nothing
            }

            MesaUI.TabularVirtualTree virtualTree = sender as MesaUI.TabularVirtualTree;
            if (virtualTree != null)
            {
                // Only a single selected row opens an item. Activity log rows never do.
                if (virtualTree.SelectedRows.Count == 1)
                {
                    if (GetObjectTypeFromRow(virtualTree.SelectedRow) == (int)MesaUtilities.MesaObjectType.ActivityLog)
                    {
                        return;
                    }

                    MesaUtilities.NameGuidType nameType = GetNameGuidType(virtualTree.SelectedRow);
                    if (nameType != null)
                    {
                        // The main form is told which tree the object came from before the item is
                        // shown. Focus then returns to the tree.
                        _mainForm.ItemsExplorerAddObjectTypeMap(nameType.GuidId, virtualTree);
                        ProcessItem(nameType);
                        virtualTree.Select();

                    }
                }
            }
        }

        public void OnPropertiesChanged(object sender, EventArgs e)
        {
            MesaUI.ItemListForm itemListForm = sender as MesaUI.ItemListForm;
            if (itemListForm != null)
            {
                // Renames the selected tab of the active custom-view tab control to the list's
                // title, so that control must already be set.
                this._activeCustomViewTabControl.SelectedTab.Text = itemListForm.FormTitle;
            }
        }

        private int GetObjectTypeFromRow(Row row)
        {
            // Returns -1 when the row is null or does not wrap a DataRow.
            int objectType = -1;

            if (row != null)
            {
                DataRow dataRow = row.Item as DataRow;
                if (dataRow != null)
                {
                    return GetObjectTypeFromRow(dataRow);
                }
            }
            return objectType;
        }

        private int GetObjectTypeFromRow(DataRow datarow)
        {
            // Rows from the "slimlinked" table carry their type in a "type" column. In every other
            // table, the table name itself is the numeric type. A table named "12" gives 12, and a
            // non-numeric name gives -1.
            if (datarow.Table.TableName == "slimlinked")
            {
                return MesaUtilities.MesaUtilsBase.ParseInteger(datarow["type"], -1);
            }
            else
            {
                return MesaUtilities.MesaUtilsBase.ParseInteger(datarow.Table.TableName, -1);
            }
        }

        public MesaUtilities.LookupData GetSelectedItemsAsLookupData()
        {
            MesaUtilities.LookupData lookupData = null;

            MesaUI.TabularVirtualTree activeTabularVirtualTree = ActiveTabularVirtualTree;
            if (activeTabularVirtualTree == null)
            {
                return lookupData;
            }

            // Returns null, not an empty LookupData, when there is no tree or nothing is selected.
            if (activeTabularVirtualTree.SelectedItems.Count > 0)
            {
                lookupData = new MesaUtilities.LookupData();

                MesaUtilities.NameGuidType nameType;

                // this should return a lookupdata for every selected row
                foreach (DataRow datarow in activeTabularVirtualTree.SelectedItems)
                {
                    nameType = new MesaUtilities.NameGuidType();
                    nameType.Type = GetObjectTypeFromRow(datarow);
                    // Activity log rows are named from "subject". Every other type uses "name".
                    if (nameType.Type == (int)MesaUtilities.MesaObjectType.ActivityLog)
                    {
                        nameType.Name = MesaUtilities.MesaUtilsBase.ParseString(datarow["subject"]);
                    }
                    else
                    {
                        nameType.Name = MesaUtilities.MesaUtilsBase.ParseString(datarow["name"]);
                    }
                    nameType.GuidId = MesaUtilities.MesaUtilsBase.ParseGuid(datarow["objectid"]);
                    lookupData.Add(nameType);
                }
            }
            return lookupData;
        }

        public String GetSelectedObjectListAsGuids()
        {
            StringBuilder StrBuilder = new StringBuilder();

            MesaUI.TabularVirtualTree tabularVirtualTree = ActiveTabularVirtualTree;

            // Each guid is followed by a comma, so two selected rows give "g1,g2,". Nothing
            // selected gives an empty string. Unlike GetSelectedObjectListAsGuidList, Guid.Empty
            // values are kept.
            if ((tabularVirtualTree != null) && (tabularVirtualTree.SelectedItems.Count > 0))
            {
                foreach (DataRow datarow in tabularVirtualTree.SelectedItems)
                {
                    Guid rowGuid = MesaUtilities.MesaUtilsBase.ParseGuid(datarow["objectid"]);
                    StrBuilder.Append(rowGuid.ToString()+",");
                }
            }
            return StrBuilder.ToString();
        }

        /// <summary>
        /// Returns List<Guid>, which is a list of selected object id guids.
        /// This is used when you want to process all selected items, because if you pass
        /// string, you could go over the 200 character limit when doing bulk processing.
        /// </summary>
        public List<Guid> GetSelectedObjectListAsGuidList()
        {
            // Stays null, not empty, when nothing is selected. Rows whose objectid parses to
            // Guid.Empty are dropped, so the count can be lower than the selection.
            List<Guid> guidList = null;

            MesaUI.TabularVirtualTree tabularVirtualTree = ActiveTabularVirtualTree;

            if ((tabularVirtualTree != null) && (tabularVirtualTree.SelectedItems.Count > 0))
            {
                guidList = new List<Guid>(tabularVirtualTree.SelectedItems.Count);
                foreach (DataRow datarow in tabularVirtualTree.SelectedItems)
                {
                    Guid rowGuid = MesaUtilities.MesaUtilsBase.ParseGuid(datarow["objectid"]);
                    if (rowGuid != Guid.Empty)
                    {
                        guidList.Add(rowGuid);
                    }
                }
            }
            return guidList;
        }

        private Guid GetFirstSelectedObjectId()
        {
            Guid guid = Guid.Empty;
            if (ActiveTabularVirtualTree == null)
            {
                return guid;
            }

            // Uses the tree's single SelectedItem. If it is not a DataRow, Guid.Empty is returned.
            DataRow dataRow = ActiveTabularVirtualTree.SelectedItem as DataRow;
            if (dataRow != null)
            {
                guid = MesaUtilities.MesaUtilsBase.ParseGuid(dataRow["objectid"]);
            }

            return guid;
        }

        public void CopyToClipboard()
        {
            // Passes whatever GetSelectedItemsAsLookupData returns, which is null when nothing is
            // selected.
            this._mainForm.clipboardMgr.Clipboard_AddItem(this.GetSelectedItemsAsLookupData());
        }

        public void ShowProperties()
        {
            // The properties dialog is shown only while the API is valid. An object comes back
            // only when the dialog returns one, and only then is it opened.
            Guid objectId = GetFirstSelectedObjectId();

            MesaUtilities.NameGuidType nameGuidType = null;
            if (_mainForm.ValidAPI)
            {
                nameGuidType = _mainForm.mesaApiUi.ShowObjectProperties(objectId);
            }
            if (nameGuidType != null)
            {
                _mainForm.OpenMesaObjectWithNameType(nameGuidType);
            }
        }

        public void ExpandNode()
        {
            MesaUI.TabularVirtualTree tree = ActiveTabularVirtualTree;
            if (tree != null)
            {
                // Expands only the first child of the root row. An empty tree does nothing.
                Row r = tree.RootRow.ChildRowByIndex(0);
                if (r != null)
                {
                    r.Expand();
                }
            }
        }

        /// <summary>
        /// Deletes the selected objects without asking; DeleteSelectedItems asks for confirmation
        /// before calling this.
        /// </summary>
        private void DeleteSelectedItemsFromDatabase()
        {
            MesaUtilities.LookupData lookupData = new MesaUtilities.LookupData();
            lookupData = GetSelectedItemsAsLookupData();
            if(lookupData.Count == 0)
            {
                return;
            }
            int current = 0;
            string guidIDs = string.Empty;
            MesaUI.TabularVirtualTree tabularVirtualTree = ActiveTabularVirtualTree;
            

            // GetDelimitedGuids advances current by reference and fills guidIDs with the next
            // comma-separated batch. Each batch closes forms showing those objects, deletes the
            // objects, then removes them from the tree's result set, in that order.
            while (lookupData.GetDelimitedGuids(ref current, 210, ",", ref guidIDs))
            {
                _mainForm.CloseFormIfOpen(guidIDs);
                _mainForm.mesaApiUi.MesaObjectDeleteMultiple(guidIDs);

                Boolean valid;                
                _mainForm.mesaApiUi.ReportingDeleteFromResults(tabularVirtualTree.ResultsetID, guidIDs, out valid);
            }            
        }


        //get the first item that was selected to confirm delete to avoid all queries for every selected row
        public MesaUtilities.NameGuidType GetFirstSelectedNameGuidType()
        {
            // Used for the single-item delete prompt, so only one row's data is read.
            MesaUtilities.NameGuidType nameGuidType = null;

            MesaUI.TabularVirtualTree activeTabularVirtualTree = ActiveTabularVirtualTree;
            if (activeTabularVirtualTree == null)
            {
                return nameGuidType;
            }

            if (activeTabularVirtualTree.SelectedItems.Count > 0)
            {
                // Once something is selected, a NameGuidType is always returned. Its fields stay
                // at their defaults when no DataRow can be found.
                nameGuidType = new MesaUtilities.NameGuidType();

                DataRow dataRow = null;
                // The tree's SelectedItem wins. A sole entry in SelectedItems is the fallback.
                if (activeTabularVirtualTree.SelectedItem != null)
                {
                    dataRow = activeTabularVirtualTree.SelectedItem as DataRow;
                }
                else if (activeTabularVirtualTree.SelectedItems.Count == 1)
                {
                    dataRow = activeTabularVirtualTree.SelectedItems[0] as DataRow;
                }

                

                if (dataRow != null)
                {
                    nameGuidType = new MesaUtilities.NameGuidType();

                    if (dataRow.Table.Columns.Contains("type"))//kludge to get Task DETAIL if clicking on Tasks tree, which previously would only return INFO details
                    {
                        String detailType = MesaUtilities.MesaUtilsBase.ParseString(dataRow["type"]);
                        // The "type" text "Task" or "Appointment" becomes the activity log type.
                        // Any other value is parsed as an integer and falls back to 0.
                        if ((detailType == "Task") || (detailType == "Appointment"))
                        {
                            nameGuidType.Type = (Int32)MesaUtilities.MesaObjectType.ActivityLog;
                        }
                        else
                        {
                            nameGuidType.Type = MesaUtilities.MesaUtilsBase.ParseInteger(dataRow["type"], 0);
                        }
                    }
                    else
                    {
                        // Rows without a "type" column take the tree's own object type.
                        nameGuidType.Type = activeTabularVirtualTree.ObjectType;
                    }

                    //kludge for SearchView's, query type might be activitylog but schema might get registered as task or appointment
                    if ((nameGuidType.Type == (Int32)MesaUtilities.MesaObjectType.ActivityLog) && (dataRow.Table.Columns.Contains("subject")))
                    {
                        nameGuidType.Name = MesaUtilities.MesaUtilsBase.ParseString(dataRow["subject"]);
                    }
                    else if (dataRow.Table.Columns.Contains("name"))
                    {
                        nameGuidType.Name = MesaUtilities.MesaUtilsBase.ParseString(dataRow["name"]);
                    }
                    // Set last, from "objectid", whichever branch supplied the type and name.
                    nameGuidType.GuidId = MesaUtilities.MesaUtilsBase.ParseGuid(dataRow["objectid"]);
                }
            }
            return nameGuidType;
        }

        public void DeleteSelectedItems()
        {
            MesaUI.TabularVirtualTree activeTabularVirtualTree = ActiveTabularVirtualTree;
            if (activeTabularVirtualTree == null)
            {
                return;
            }
            // Nothing is selected, so there is nothing to confirm.
            if (activeTabularVirtualTree.SelectedRows.Count == 0)
            {
                return;
            }
            
            int selectedCount = activeTabularVirtualTree.SelectedItems.Count;
            MesaUtilities.NameGuidType nameGuidType = null;
            Image image = null;

            // Only a single selection is named in the prompt. Several items are reported by count,
            // for example "Are you sure you want to delete the 3 selected items?".
            if (selectedCount == 1)
            { 
                nameGuidType = this.GetFirstSelectedNameGuidType();
            }

            string strMsg;

            if (nameGuidType != null)
            {
                // The type's 32-pixel image appears in the prompt, and the object's singular type
                // name is lower-cased.
                image = _mainForm.mesaApiUi.ImageManager.GetImage(nameGuidType.Type, MesaUtilities.ImageSize.Size32);
                strMsg = string.Format("Are you sure you want to delete the {0}: {1}?", _mainForm.mesaApiUi.Schema.ObjectSingularNameGet(nameGuidType.Type).ToLower(), nameGuidType.Name);
            }
            else
            {
                strMsg = "Are you sure you want to delete the " + selectedCount.ToString() + " selected items?";
            }

            if (MesaUtilities.MessageBox_Mesa.Show(strMsg, "Confirm Delete", MessageBoxButtons.YesNo, image) == DialogResult.Yes)
            {
                // After deletion the tree is soft-refreshed, so removed rows disappear from view.
                DeleteSelectedItemsFromDatabase();
                activeTabularVirtualTree.SoftRefresh();
            } 
        }

        private int ItemExplorerParseTabNumber(string key)
        {
            // Keys have the form "Tag.N": "Search.3" gives 3. Any key that does not split into
            // exactly two parts gives 0.
            string[] keyParts = key.Split('.');
            if (keyParts.Length == 2)
            {
                return MesaUtilities.MesaUtilsBase.ParseInteger(keyParts[1], 0);
            }
            return 0;
        }

        private string ItemExplorerGetTabText(string key, bool useLetterID)
        {
            string[] keyParts = key.Split('.');
            if (keyParts.Length == 2)
            {
                if (useLetterID)
                {
                    int index = ItemExplorerParseTabNumber(key) - 1;
                    // Letter naming turns tab number N into the N-th capital letter, so "Search.3"
                    // becomes "Search C". Without letters it becomes "Search 3". A malformed key
                    // gives an empty string.
                    return string.Format("{0} {1}", keyParts[0], Convert.ToChar(65 + index));
                }
                else
                {
                    return string.Format("{0} {1}", keyParts[0], keyParts[1]);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// The work callback passed to every ItemListForm that ItemExplorerFillTab creates. Only
        /// MesaWorkEventArgs are handled, and work types not listed below are ignored.
        /// </summary>
        public void FormToMesaUI(object sender, EventArgs e)
        {
            if (e != null)
            {
                if (e is MesaUtilities.MesaWorkEventArgs)
                {
                    MesaUtilities.MesaWorkEventArgs mesaWorkEventArgs = e as MesaUtilities.MesaWorkEventArgs;
                    if (mesaWorkEventArgs == null)
                    {
                        return;
                    }

                    switch (mesaWorkEventArgs.WorkType)
                    {
                        case MesaUtilities.MesaWorkType.NewWorkItem:
                            
                            if ((_mainForm.mesaApiUi != null) && (mesaWorkEventArgs.Data != null))
                            {
                                // A bare guid opens the object with an empty name and zero-valued
                                // numbers, leaving the main form to resolve the rest.
                                if (mesaWorkEventArgs.Data is Guid)
                                {
                                    Guid objId = (Guid)mesaWorkEventArgs.Data;
                                    _mainForm.ShowMesaObject(new MesaUtilities.NameGuidType(string.Empty, objId, 0, 0));
                                }
                                else if ((_mainForm != null) && mesaWorkEventArgs.Data is MesaUtilities.LookupRequest)
                                {
                                    // For a LookupRequest, the object about to be shown is first
                                    // mapped to the sender's tree, so the main form knows which
                                    // list it came from.
                                    Guid showObject = ((MesaUtilities.LookupRequest)mesaWorkEventArgs.Data).ShowObject;
                                    MesaUI.TabularViewBase tabularViewBase = sender as MesaUI.TabularViewBase;
                                    if (tabularViewBase != null)
                                    {
                                        _mainForm.ItemsExplorerAddObjectTypeMap(showObject, tabularViewBase.TabularVirtualTree);
                                    }
                                    _mainForm.ShowMesaObject((MesaUtilities.LookupRequest)mesaWorkEventArgs.Data);
                                }
                                else if (mesaWorkEventArgs.Data is MesaUtilities.NameGuidType)
                                {
                                    _mainForm.OpenMesaObjectWithNameType((MesaUtilities.NameGuidType)mesaWorkEventArgs.Data);
                                }
                            }
                            break;
                        case MesaUtilities.MesaWorkType.NewTask:
                            // The task data is parsed as an integer and defaults to 1 when it
                            // cannot be parsed.
                            int transactType = MesaUtilities.MesaUtilsBase.ParseInteger(mesaWorkEventArgs.Data, 1);
                            _mainForm.ScheduleActivity(transactType, false);
                            break;
                        case MesaUtilities.MesaWorkType.ShowGuidProperties:
                            if ((_mainForm != null) && (mesaWorkEventArgs.Data != null) && (mesaWorkEventArgs.Data is Guid))
                            {
                                Guid objId = (Guid)mesaWorkEventArgs.Data;
                                _mainForm.mesaApiUi.ShowObjectProperties(objId);
                            }
                            break;                        
                        case MesaUtilities.MesaWorkType.ReloadHistory:
                            // The reload goes through the main form rather than this control's
                            // ReloadHistory.
                            _mainForm.ReloadHistory();
                            break;
                    }                    
                }
            }
		}
            
        #endregion
        #region methods that create the panels
        /// <summary>
        /// Creates an ItemListForm on the tab's page and wires it to this control: its ProcessItem
        /// events, ViewSizeChanged from this control, and PanelClicked. The tab control's Tag
        /// string decides SearchSection and how the tab's text is set. Returns null when the tab or
        /// the main form is null.
        /// </summary>
        private MesaUI.ItemListForm ItemExplorerFillTab(UltraTab tab, TabularViewType viewType)
        {
            if (tab == null)
            {
                return null;
            }

            if (_mainForm == null)
            {
                if (Mesa.Config.ClientConfig.Instance.Logging)
                    CustomExceptionHandler.HandleException("ItemExplorerFillTab - _mainForm is null");
                return null;
            }

            MesaUI.ItemListForm itemListForm = new MesaUI.ItemListForm(viewType, _viewSize, _mainForm.MesaApiUi, _mainForm.ToolbarMgr, FormToMesaUI);
            itemListForm.SearchSection = (MesaUtilities.MesaUtilsBase.ParseString(tab.TabControl.Tag) == "Search");
            itemListForm.MainForm = _mainForm;            
            itemListForm.TopLevel = false;
            // The form's parent is first the tab control's SplitterPanel. Adding it to the page
            // below moves it onto the page, where OnPanelClicked expects it.
            itemListForm.Parent = tab.TabControl.Parent;
            itemListForm.Dock = DockStyle.Fill;
            itemListForm.FormBorderStyle = FormBorderStyle.None;
            itemListForm.ProcessItem += new MesaUI.TabularVirtualTree.ProcessItemEventHandler(OnProcessItem);
            // Each form created here subscribes. CloseTab unsubscribes forms it closes, so closed
            // views stop receiving size changes.
            this.ViewSizeChanged += new ViewSizeEventHandler(itemListForm.OnViewSizeChanged);
            itemListForm.PanelClicked += new System.EventHandler(OnPanelClicked);

            tab.TabPage.Controls.Add(itemListForm);
            tab.Text = string.Empty;

            string[] keyParts = tab.Key.Split('.');
            if ((keyParts != null) && (keyParts.Length > 0))
            {
                // "Detail.X" keys show X as their text. CreateDetailTab builds such keys.
                if (keyParts[0] == "Detail")
                {
                    tab.Text = keyParts[1];
                }
                
                else
                {
                    // Custom-view tabs keep empty text until DockListForm sets the view's title.
                    if (MesaUtilities.MesaUtilsBase.ParseString(tab.TabControl.Tag) == "CustomViews")
                    {
                        // Do nothing
                    }
                    else if (MesaUtilities.MesaUtilsBase.ParseString(tab.TabControl.Tag) == "History")
                    {
                        if ((_mainForm.MesaApiUi != null) && (_mainForm.MesaApiUi.Schema != null))
                        {
                            // History tabs are named after the object type in their Tag. A Tag
                            // that does not parse gives -1.
                            tab.Text = _mainForm.MesaApiUi.Schema.ObjectNameGet(MesaUtilities.MesaUtilsBase.ParseInteger(tab.Tag, -1));
                        }
                    }
                    else
                    {
                        // Search tabs use the key's number, or a letter when the tab's Tag is true
                        // (tab control Two).
                        tab.Text = ItemExplorerGetTabText(tab.Key, MesaUtilities.MesaUtilsBase.ParseBoolean(tab.Tag, false));
                    }
                }

            }
            itemListForm.Show();
            return itemListForm;
        }

        private void OnPanelClicked(object sender, System.EventArgs e)
        {            
            MesaUI.ItemListForm mesaobjectListForm = (MesaUI.ItemListForm)sender;
            // The form sits on a tab page whose parent is the tab control. Any other parent chain
            // is ignored.
            UltraTabControl tabControl = mesaobjectListForm.Parent.Parent as UltraTabControl;
            if (tabControl == null)
            {
                return;
            }
            // A form with SearchSection set updates the active search control. Any other form
            // updates the active custom-view control.
            if (mesaobjectListForm.SearchSection)
            {
                _activeSearchTabControl = tabControl;
                _activeSearchTabControl.Focus();
            }
            else
            {
                _activeCustomViewTabControl = tabControl;
                _activeCustomViewTabControl.Focus();
            }
        }

        /// <summary>
        /// Get the next tab number
        /// </summary>
        /// <param name="tabControl"></param>
        /// <returns></returns>
        private int ItemExplorerGetNextTabIndex(UltraTabControl tabControl)
        {
            // Pre-increments the counter for this control, so each call yields the next number (1,
            // 2, 3...). A control that is not one of the five returns 0.
            if (tabControl == this._tabControlSearchResultsOne)
            {
                return  ++this._nextTabIndexSearchResultsOne;
            }
            if (tabControl == this._tabControlSearchResultsTwo)
            {
                return ++this._nextTabIndexSearchResultsTwo;
            }
            
            if (tabControl == this._tabControlViewsOne)
            {
                return ++this._nextTabIndexListResultsOne;
            }
            if (tabControl == this._tabControlViewsTwo)
            {
                return ++this._nextTabIndexListResultsTwo;
            }
            if (tabControl == this._tabControlHistory)
            {
                return ++this._nextTabIndexHistory;
            }
            return 0;                        
        }

        /// <summary>
        /// Called by CloseAllTabs, so rebuilt tabs start again at ".1". The history counter has no
        /// branch here.
        /// </summary>
        private void ResetNextTabIndex(UltraTabControl tabControl)
        {
            if (tabControl == this._tabControlSearchResultsOne)
            {
                this._nextTabIndexSearchResultsOne = 0;
            }
            if (tabControl == this._tabControlSearchResultsTwo)
            {
                this._nextTabIndexSearchResultsTwo = 0;
            }
            if (tabControl == this._tabControlViewsOne)
            {
                this._nextTabIndexListResultsOne = 0;
            }
            if (tabControl == this._tabControlViewsTwo)
            {
                this._nextTabIndexListResultsTwo = 0;
            }
        }
        
        /// <summary>
        /// viewType is results list or custom view
        /// </summary>
        /// <param name="tabControl"></param>
        /// <param name="useLetterID"></param>
        /// <param name="viewType"></param>
        /// <returns></returns>
        private MesaUI.ItemListForm ItemExplorerCreateTab(UltraTabControl tabControl, bool useLetterID, TabularViewType viewType)
        {
            // Builds a key such as "Search.2" from the control's Tag and the next counter value.
            // If a tab with that key already exists, nothing is created and null is returned.
            string key = string.Format("{0}.{1}", tabControl.Tag, ItemExplorerGetNextTabIndex(tabControl));
            if (tabControl != null)
            {
                UltraTabsCollection tabCollection = tabControl.Tabs;
                if (!tabCollection.Exists(key))
                {
                    UltraTab tab = tabCollection.Add(key);
                    // These layout settings apply to the whole tab control and are set again each
                    // time a tab is added.
                    tab.TabControl.MinTabWidth = 80;
                    tab.TabControl.TabLayoutStyle = TabLayoutStyle.SingleRowAutoSize;
                    // Tag holds the letter-naming flag, read later with ParseBoolean for the tab's
                    // text and copied to the next placeholder.
                    tab.Tag = useLetterID;
                    return ItemExplorerFillTab(tab, viewType);
                }
            }
            return null;
        }

        /// <summary>
        /// Unlike other tabs, a history tab's Tag holds its object type, not a letter flag. The
        /// type also picks the 16-pixel icon. The returned list is flagged HistorySection and has
        /// no results until the tab is selected.
        /// </summary>
        private MesaUI.ItemListForm CreateHistoryTab(Int32 objecttype)
        {
            string key = string.Format("{0}.{1}", _tabControlHistory.Tag, ItemExplorerGetNextTabIndex(_tabControlHistory));
            if (_tabControlHistory != null)
            {
                UltraTabsCollection tabCollection = _tabControlHistory.Tabs;
                if (!tabCollection.Exists(key))
                {
                    UltraTab tab = tabCollection.Add(key);
                    tab.TabControl.MinTabWidth = 80;
                    tab.TabControl.TabLayoutStyle = TabLayoutStyle.SingleRowAutoSize;
                    tab.Appearance.Image = _mainForm.MesaApiUi.ImageManager.GetImage(objecttype, MesaUtilities.ImageSize.Size16);
                    tab.Tag = objecttype;
                    MesaUI.ItemListForm itemListForm = ItemExplorerFillTab(tab, TabularViewType.ResultsList);
                    itemListForm.HistorySection = true;
                    return itemListForm;
                }
            }
            return null;
        }

        private MesaUI.ItemListForm CreateDetailTab(String context)
        {
            // Key "Detail.<context>" makes ItemExplorerFillTab show the context as the tab text.
            // An existing key returns null.
            string key = string.Format("Detail.{0}", context);
            if (_tabControlHistory != null)
            {
                UltraTabsCollection tabCollection = _tabControlHistory.Tabs;
                if (!tabCollection.Exists(key))
                {
                    UltraTab tab = tabCollection.Add(key);
                    tab.TabControl.MinTabWidth = 80;
                    tab.TabControl.TabLayoutStyle = TabLayoutStyle.SingleRowAutoSize;
                    MesaUI.ItemListForm itemListForm = ItemExplorerFillTab(tab, TabularViewType.ResultsList);
                    itemListForm.HistorySection = true;
                    return itemListForm;
                }
            }
            return null;

        }
        /// <summary>
        /// Appends an empty tab with no list form. Selecting it later (OnSearchSelectedTabChanged)
        /// or asking for a new search view fills it. An existing key returns null.
        /// </summary>
        private UltraTab ItemExplorerCreatePlaceHolderTab(UltraTabControl tabControl, bool useLetterID)
        {
            UltraTab placeholderTab = null;

            string key = string.Format("{0}.{1}", tabControl.Tag, ItemExplorerGetNextTabIndex(tabControl));
            if (tabControl != null)
            {
                UltraTabsCollection tabCollection = tabControl.Tabs;
                if (!tabCollection.Exists(key))
                {
                    placeholderTab = tabCollection.Add(key);
                    placeholderTab.TabControl.MinTabWidth = 80;
                    placeholderTab.TabControl.TabLayoutStyle = TabLayoutStyle.SingleRowAutoSize;
                    placeholderTab.Tag = useLetterID;
                }
            }

            return placeholderTab;
        }

        /// <summary>
        /// Resizes the current search list to the current view size. The custom-view and history
        /// versions below do the same for their panes.
        /// </summary>
        private void UpdateSearchViewSize()
        {
            MesaUI.ItemListForm itemListForm = GetCurrentSearchView();
            if (itemListForm != null)
            {
                itemListForm.UpdateViewSize();
            }
        }

        private void UpdateCustomViewSize()
        {
            MesaUI.ItemListForm itemListForm = GetCurrentCustomView();
            if (itemListForm != null)
            {
                itemListForm.UpdateViewSize();
            }
        }

        private void UpdateHistoryViewSize()
        {
            MesaUI.ItemListForm itemListForm = GetCurrentHistoryView();
            if (itemListForm != null)
            {
                itemListForm.UpdateViewSize();
            }
        }

        protected void OnSearchSelectedTabChanged(Object sender, SelectedTabChangedEventArgs e)
        {
            UltraTabControl tabControl = sender as UltraTabControl;

            // Selection changes caused by CloseAllTabs on this control are ignored, so removing
            // tabs does not fill placeholders.
            if (_closingAllTabs.Contains(tabControl))
            {
                return;
            }
            if (tabControl == null)
            {
                return;
            }

            _activeSearchTabControl = tabControl;

            UpdateSearchViewSize();

            UltraTab ultraTab = tabControl.SelectedTab;
            // Selecting the empty trailing tab fills it and appends a new placeholder. With
            // Search.1 (list) and Search.2 (empty), choosing Search.2 makes it a list and adds an
            // empty Search.3.
            if ((ultraTab != null) && (ultraTab.TabPage.Controls.Count == 0))
            {
                ItemExplorerFillTab(ultraTab, TabularViewType.ResultsList);
                ItemExplorerCreatePlaceHolderTab(tabControl, MesaUtilities.MesaUtilsBase.ParseBoolean(ultraTab.Tag, false));
            }
        }

        private void OnTabControlSearchEnter(object sender, EventArgs e)
        {
            UltraTabControl tabControl = sender as UltraTabControl;
            if (tabControl != null)
            {
                _activeSearchTabControl = tabControl;
            }            
        }

        /// <summary>
        /// Custom-view tabs have no placeholder logic. A selection only changes the active control
        /// and resizes its view.
        /// </summary>
        private void OnCustomViewsSelectedTabChanged(Object sender, SelectedTabChangedEventArgs e)
        {
            UltraTabControl tabControl = sender as UltraTabControl;
            if (tabControl == null)
            {
                return;
            }

            _activeCustomViewTabControl = tabControl;
            UpdateCustomViewSize();
        }

        private void OnHistorySelectedTabChanged(Object sender, SelectedTabChangedEventArgs e)
        {

            UltraTabControl tabControl = sender as UltraTabControl;
            if (tabControl == null)
            {
                return;
            }
            // Kludge to help prevent error being thrown during dialog close
            if ((tabControl.SelectedTab == null) || (tabControl.SelectedTab.Tag == null))
            { 
                return;
            }
            
            // Types 0 and -1 are ignored. -1 is ParseInteger's fallback for a Tag that is not an
            // object type.
            Int32 objectType = MesaUtilities.MesaUtilsBase.ParseInteger(tabControl.SelectedTab.Tag, -1);
            if ((objectType == 0) || (objectType == -1))
            {
                return;
            }

            if (!_closingAllHistoryTabs)
            {
                Guid resultsetId = Guid.Empty;

                // Lazy load: a list whose ResultsetID is still empty uploads that type's
                // semicolon-separated guid string, receives a result set id, and loads from it.
                // Later selections of the same tab skip the upload.
                if (this._sbDictionary.ContainsKey(objectType))
                {

                    // Determine if the tabs ListForm needs to be initialized (we do this on tab selection events to keep 
                    // the ListForm instances from proliferating
                    MesaUI.ItemListForm itemListForm = GetHistoryList(objectType);
                    if (itemListForm != null && itemListForm.ResultsetID == Guid.Empty)
                    {
                        StringBuilder sbGuidsText = this._sbDictionary[objectType];

                        this._mainForm.MesaApiUi.ReportingUploadResults(sbGuidsText.ToString(), ref resultsetId);
                        itemListForm.LoadFromResultsID(TabularViewType.ResultsList, objectType, resultsetId, _mainForm, false);
                    }
                }
            }
			// Runs even while tabs are closing, so the history control is always the active one
			// after a selection change.
			_activeHistoryTabControl = tabControl;
            UpdateHistoryViewSize();
        }

        private void OnTabControlCustomViewsEnter(object sender, EventArgs e)
        {
            UltraTabControl tabControl = sender as UltraTabControl;
            if (tabControl != null)
            {
                _activeCustomViewTabControl = tabControl;
            }            
        }

        private void OnTabControlHistoryEnter(object sender, EventArgs e)
        {
            UltraTabControl tabControl = sender as UltraTabControl;
            if (tabControl != null)
            {
                _activeHistoryTabControl = tabControl;
            }        
        }

        #endregion
        #region methods to close tabs

        private UltraTab ItemExplorerGetPreviousTab(UltraTabControl tabControl, UltraTab tab)
        {
            // Returns the nearest visible tab to the left, or null for the leftmost visible tab.
            for (int i = tab.Index - 1; i >= 0; i--)
            {
                if (tabControl.Tabs[i].Visible)
                {
                    return tabControl.Tabs[i];
                }
            }
            return null;
        }

        private UltraTab ItemExplorerGetNextTab(UltraTab tab)
        {
            return null;
        }

        private bool IsPlaceHolder(UltraTab tab)
        {
            // A tab counts as a placeholder when its page is empty or its first control is an
            // ItemListForm flagged IsPlaceHolder.
            if (tab.TabPage.Controls.Count == 0)
            {
                return true;
            }
            else if ((tab.TabPage.Controls[0] is MesaUI.ItemListForm) && (((MesaUI.ItemListForm)tab.TabPage.Controls[0]).IsPlaceHolder))
            {
                return true;
            }
            return false;
        }

        private void CloseTab(UltraTabControl tabControl, UltraTab tab)
        {
            // Every list form stops loading. The first non-placeholder one also closes its tabular
            // view and stops listening for size changes, then the scan ends. Removing with a new
            // delegate works because delegates compare equal by target and method.
            foreach (Control control in tab.TabPage.Controls)
            {
                if (control is MesaUI.ItemListForm)
                {
                    MesaUI.ItemListForm itemListForm = (MesaUI.ItemListForm)control;
                    if (itemListForm != null)
                    {
                        itemListForm.StopLoading();
                        if (!itemListForm.IsPlaceHolder)
                        {
                            itemListForm.CloseTabularView(false);
                            this.ViewSizeChanged -= new ViewSizeEventHandler(itemListForm.OnViewSizeChanged);

                            break;
                        }
                    }
                }
            }

            tabControl.Tabs.Remove(tab);
        }

        private void OnItemExplorerCloseTab(object sender, EventArgs args)
        {
            ToolStripMenuItem mi = sender as ToolStripMenuItem;
            if (mi == null)
            {
                return;
            }

            // Each context menu item's Tag holds the tab control it was built for.
            UltraTabControl tabControl = mi.Tag as UltraTabControl;
            if (tabControl != null)
            {
                UltraTab tab = tabControl.SelectedTab;
                // Selection moves to the previous visible tab before removal, so the closed tab is
                // not left as the selected one.
                UltraTab newTab = ItemExplorerGetPreviousTab(tabControl, tab);
                if (newTab == null)
                {
                    newTab = ItemExplorerGetNextTab(tab);
                }
                if (newTab != null)
                {
                    newTab.Selected = true;
                }
                MesaUI.ItemListForm itemListForm = tab.TabPage.Controls[0] as MesaUI.ItemListForm;
                if (itemListForm != null)
                {
                    itemListForm.StopLoading();
                }
                // Placeholders only stop loading and stay open, so each tab control keeps its
                // trailing placeholder.
                if (!(IsPlaceHolder(tab)))
                {
                    CloseTab(tabControl, tab);
                }
            }
            UpdateToolbarOptions();
        }

        private void CloseAllTabs(UltraTabControl tabControl)
        {
            if (tabControl == null)
            {
                return;
            }

            if (tabControl.Tabs.Count == 0)
            {
                return;
            }

            // Registering the control makes OnSearchSelectedTabChanged ignore the selection
            // changes that the removals cause. The finally block unregisters it even if a close
            // throws.
            if (!_closingAllTabs.Contains(tabControl))
            {
                _closingAllTabs.Add(tabControl);
            }
            try
            {
                ResetNextTabIndex(tabControl);
                // The tabs are copied first, because CloseTab removes them from the collection
                // being enumerated.
                List<UltraTab> tabs = new List<UltraTab>();
                UltraTabsCollection.TabEnumerator enumerator = tabControl.Tabs.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    UltraTab tab = enumerator.Current;
                    tabs.Add(tab);
                }

                foreach (UltraTab tab in tabs)
                {
                    CloseTab(tabControl, tab);
                }
                // Each control is rebuilt to its starting state. After a reset counter, search
                // control One gets "Search.1" as a list and "Search.2" as a placeholder, and
                // control Two does the same with letter names. View controls get one custom-view
                // list. History gets no tabs.
                if (tabControl == this._tabControlSearchResultsOne)
                {
                    ItemExplorerCreateTab(tabControl, false,TabularViewType.ResultsList);
                    ItemExplorerCreatePlaceHolderTab(tabControl, false);
                }
                if (tabControl == this._tabControlSearchResultsTwo)
                {
                    ItemExplorerCreateTab(tabControl, true,TabularViewType.ResultsList);
                    ItemExplorerCreatePlaceHolderTab(tabControl, true);
                }
                if (tabControl == this._tabControlViewsOne)
                {
                    ItemExplorerCreateTab(tabControl, false,TabularViewType.CustomView);
                }
                if (tabControl == this._tabControlViewsTwo)
                {
                    ItemExplorerCreateTab(tabControl, true,TabularViewType.CustomView);
                }
            }
            finally
            {
                if (_closingAllTabs.Contains(tabControl))
                {
                    _closingAllTabs.Remove(tabControl);
                }
                UpdateToolbarOptions();
            }
        }

        public void CloseAllTabs()
        {
            foreach (UltraTabControl tabControl in new UltraTabControl[]{this._tabControlSearchResultsOne, this._tabControlSearchResultsTwo,this._tabControlViewsOne,this._tabControlViewsTwo})
            {
                CloseAllTabs(tabControl);
            }
            try
            {
                // History is closed with its own flag set, so OnHistorySelectedTabChanged does not
                // upload results while tabs vanish. Its key counter is not reset.
                _closingAllHistoryTabs = true;
                CloseAllTabs(this._tabControlHistory);
            }
            finally
            {
                _closingAllHistoryTabs = false;
            }
        }

        private void OnItemExplorerCloseAll(object sender, EventArgs args)
        {
            ToolStripMenuItem mi = sender as ToolStripMenuItem;
            if (mi != null)
            {
                // A menu item whose Tag is not a tab control passes null, which CloseAllTabs
                // ignores.
                CloseAllTabs(mi.Tag as UltraTabControl);
            }
        }

        private void OnItemExplorerCloseAllButThis(object sender, EventArgs args)
        {
            ToolStripMenuItem mi = sender as ToolStripMenuItem;
            if (mi == null)
            {
                return;
            }

            UltraTabControl tabControl = mi.Tag as UltraTabControl;

            // The tabs are copied first, because closing removes them from the collection.
            List<UltraTab> tabs = new List<UltraTab>();
            UltraTabsCollection.TabEnumerator enumerator = tabControl.Tabs.GetEnumerator();
            while (enumerator.MoveNext())
            {
                UltraTab tab = enumerator.Current;
                tabs.Add(tab);
            }

            if (tabControl != null)
            {
                UltraTab currentTab = tabControl.SelectedTab;
                foreach (UltraTab tab in tabs)
                {
                    // Keeps the selected tab and every placeholder, and closes the rest.
                    if ((tab != currentTab) && (!IsPlaceHolder(tab)))
                    {
                        CloseTab(tabControl, tab);
                    }
                }
            }
        }

        private UltraTab GetSelectedTabFromSplitterPanel(SplitContainer splitContainer, int panelNumber)
        {
            // Panel number 2 picks Panel2, and any other number picks Panel1. The panel's first
            // control must be an UltraTabControl, or null is returned.
            SplitterPanel splitterPanel = splitContainer.Panel1;
            if (panelNumber == 2)
            {
                splitterPanel = splitContainer.Panel2;
            }

            if (splitterPanel.Controls.Count > 0)
            {
                if (splitterPanel.Controls[0] is UltraTabControl)
                {
                    return ((UltraTabControl)splitterPanel.Controls[0]).SelectedTab;
                }
            }
            return null;
        }

        private Infragistics.Win.UltraWinDock.WindowDockingArea GetWindowDockingArea()
        {
            // Finds the nearest UltraWinDock docking area among the ancestors. It returns null
            // when the control is not hosted in one.
            Control parent = this.Parent;
            while (parent != null)
            {
                if (parent is WindowDockingArea)
                {
                    return parent as WindowDockingArea;
                }
                parent = parent.Parent;
            } 
            return null;
        }

        private void OnItemExplorerResetPosition(object sender, EventArgs args)
        {
            Infragistics.Win.UltraWinDock.WindowDockingArea area = this.GetWindowDockingArea();
            if (area != null)
            {
                // Inside a docking area the pane is re-docked, then Collapse runs, which only acts
                // when the control is inside an MdiChildForm. Elsewhere the main form is asked to
                // repair the explorer.
                area.Pane.Dock(true);
                this.Collapse();
            }
            else
            {
                _mainForm.RepairItemExplorer();
            }
        }

        private void OnItemExplorerSplitWindow(object sender, EventArgs args)
        {
            ToolStripMenuItem mi = sender as ToolStripMenuItem;
            if (mi == null)
            {
                return;
            }

            UltraTabControl tabControl = mi.Tag as UltraTabControl;
            SplitContainer splitContainer = tabControl.Parent.Parent as SplitContainer;
            if (splitContainer != null)
            {
                int panelNumber = 1;
                // Toggles the second tab control. When it opens, the splitter goes to half the
                // height, so a 400-pixel container splits at 200.
                splitContainer.Panel2Collapsed = !splitContainer.Panel2Collapsed;
                if (!splitContainer.Panel2Collapsed)
                {
                    panelNumber = 2;
                    splitContainer.SplitterDistance = splitContainer.Height / 2;
                    tabControl.Focus();
                }
                // Focuses the selected tab page of the panel still shown: the second panel after
                // opening, the first after closing.
                UltraTab ultraTab = GetSelectedTabFromSplitterPanel(splitContainer, panelNumber);
                if (ultraTab != null)
                {
                    ultraTab.TabPage.Focus();
                }
            }
        }

        public ContextMenuStrip ItemExplorerCreateContextMenu(UltraTabControl tabControl)
        {
            // Four items plus a separator. Each item is tagged with the tab control so that a
            // shared handler knows which control to act on.
            ContextMenuStrip cms = new ContextMenuStrip();
            ToolStripMenuItem miCloseTab = new ToolStripMenuItem();
            miCloseTab.Text = "Close";
            miCloseTab.Tag = tabControl;
            miCloseTab.Click += new EventHandler(OnItemExplorerCloseTab);
            cms.Items.Add(miCloseTab);
            miCloseTab = new ToolStripMenuItem();
            miCloseTab.Text = "Close All";
            miCloseTab.Tag = tabControl;
            miCloseTab.Click += new EventHandler(OnItemExplorerCloseAll);
            cms.Items.Add(miCloseTab);
            miCloseTab = new ToolStripMenuItem();
            miCloseTab.Text = "Close All But This";
            miCloseTab.Tag = tabControl;
            miCloseTab.Click += new EventHandler(OnItemExplorerCloseAllButThis);
            cms.Items.Add(miCloseTab);
            ToolStripSeparator sep = new ToolStripSeparator();
            cms.Items.Add(sep);
            miCloseTab = new ToolStripMenuItem();
            miCloseTab.Text = "Split Window";
            miCloseTab.Tag = tabControl;
            miCloseTab.Image = global::Mesa.Properties.Resources.Split16;
            miCloseTab.Click += new EventHandler(OnItemExplorerSplitWindow);
            cms.Items.Add(miCloseTab);
            return cms;
        }

        #endregion
        #region IUIElementDrawFilter Members

        public bool DrawElement(DrawPhase drawPhase, ref UIElementDrawParams drawParams)
        {
            // Returning true for BeforeDrawImage skips the default image drawing for that phase.
            if (drawPhase == DrawPhase.BeforeDrawImage)
            {
                return true;
            }
            return false;
        }

        public DrawPhase GetPhasesToFilter(ref UIElementDrawParams drawParams)
        {
            // Only tab page area elements ask for BeforeDrawImage, so only their image is
            // suppressed. Every other element draws normally.
            if (drawParams.Element is TabPageAreaUIElement)
            {
                return DrawPhase.BeforeDrawImage;
            }
            return DrawPhase.None;
        }

        #endregion
        #region similar filter code for all 3 panels

        private void ItemExplorerCreatePanel(PaneID paneID, SplitContainer splitContainer, UltraTabControl tabControlOne, UltraTabControl tabControlTwo, SelectedTabChangedEventHandler selectedTabChangedEventHandler, EventHandler tabEnterEventHandler)
        {
            // Fills panelBottom. With horizontal orientation, the two tab controls stack
            // vertically when the second panel is shown.
            splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            splitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
            splitContainer.SplitterDistance = 25;
            string tag = string.Empty;
            TabularViewType viewType = TabularViewType.ResultsList;
            // The tag string identifies the pane in later code: ItemExplorerFillTab reads it for
            // SearchSection and tab text, and ItemExplorerCreateTab uses it as the key prefix.
            switch (paneID)
            {
                case PaneID.Search:
                    tag = "Search";
                    break;
                case PaneID.CustomViews:
                    viewType = TabularViewType.CustomView;
                    tag = "CustomViews";
                    break;
                case PaneID.History:
                    tag = "History";
                    break;
            }
            // Only search and custom-view controls get the Close, Close All, Close All But This
            // and Split Window menu.
            if (paneID != PaneID.History)
            {
                tabControlOne.ContextMenuStrip = ItemExplorerCreateContextMenu(tabControlOne);
                tabControlTwo.ContextMenuStrip = ItemExplorerCreateContextMenu(tabControlTwo);
            }
            Infragistics.Win.Appearance appTabHeader = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appTabs = new Infragistics.Win.Appearance();
            // One header appearance and one tab appearance object are shared by both controls of
            // the pane.
            appTabHeader.BackColor = Color.FromArgb(216, 228, 248);
            appTabs.BackColor = Color.FromArgb(191, 219, 255);
            tabControlOne.Tag = tag;
            tabControlOne.AllowDrop = true;
            tabControlOne.Appearance = appTabs;
            tabControlOne.Dock = System.Windows.Forms.DockStyle.Fill;
            tabControlOne.Location = new System.Drawing.Point(0, 0);
            tabControlOne.TabHeaderAreaAppearance = appTabHeader;
            tabControlOne.TabOrientation = Infragistics.Win.UltraWinTabs.TabOrientation.BottomLeft;
            tabControlOne.ViewStyle = Infragistics.Win.UltraWinTabControl.ViewStyle.Office2003;
            // This control filters its own drawing through DrawElement and GetPhasesToFilter.
            tabControlOne.DrawFilter = this;
            if (selectedTabChangedEventHandler != null)
            {
                tabControlOne.SelectedTabChanged += selectedTabChangedEventHandler;
            }
            if (tabEnterEventHandler != null)
            {
                tabControlOne.Enter += tabEnterEventHandler;
            }
            splitContainer.Panel1.Controls.Add(tabControlOne);
            // The second panel starts collapsed. Split Window opens it.
            splitContainer.Panel2Collapsed = true;

            // Every pane starts with one list tab in control One. Only Search also gets a trailing
            // placeholder there.
            ItemExplorerCreateTab(tabControlOne, false, viewType);
            if (paneID == PaneID.Search)
            {
                ItemExplorerCreatePlaceHolderTab(tabControlOne, false);
            }
            // History passes no second tab control, so its second panel stays empty.
            if (paneID != PaneID.History)
            {
                tabControlTwo.Tag = tag;
                tabControlTwo.AllowDrop = true;
                tabControlTwo.Appearance = appTabs;
                tabControlTwo.Dock = System.Windows.Forms.DockStyle.Fill;
                tabControlTwo.TabHeaderAreaAppearance = appTabHeader;
                tabControlTwo.TabOrientation = Infragistics.Win.UltraWinTabs.TabOrientation.BottomLeft;
                tabControlTwo.ViewStyle = Infragistics.Win.UltraWinTabControl.ViewStyle.Office2003;
                tabControlTwo.SelectedTabChanged += selectedTabChangedEventHandler;
                tabControlTwo.Enter += tabEnterEventHandler;
                splitContainer.Panel2.Controls.Add(tabControlTwo);
                ItemExplorerCreateTab(tabControlTwo, true, viewType);

                // Custom views get no placeholder in control Two. DockListForm creates one when a
                // view is placed.
                if (paneID != PaneID.CustomViews)
                {
                    ItemExplorerCreatePlaceHolderTab(tabControlTwo, true);
                }
            }

            // Each split container is added to panelBottom. SelectPane brings the chosen one to
            // the front.
            this.panelBottom.Controls.Add(splitContainer);           
        }


        public void RunSearch(int objectType, List<FindObject.Condition> conditions, MesaUtilities.ResultActions refinement)
        {
            // The list is taken from the active search control, not from _selectedPane, so
            // fetching it before SelectPane gives the same list.
            MesaUI.ItemListForm itemListForm = GetCurrentSearchView();
            SelectPane(PaneID.Search);
            if (itemListForm != null)
            {
                itemListForm.DoSearch(objectType, conditions, refinement);
            }
        }

        private void ItemExplorerCreatePanels()
        {
            if (_panelsCreated)
            {
                return;
            }

            try
            {
                ItemExplorerCreatePanel(PaneID.Search, this._splitContainerSearchResults, this._tabControlSearchResultsOne, this._tabControlSearchResultsTwo, new SelectedTabChangedEventHandler(OnSearchSelectedTabChanged), new System.EventHandler(OnTabControlSearchEnter));
                ItemExplorerCreatePanel(PaneID.CustomViews, this._splitContainerViews, _tabControlViewsOne, _tabControlViewsTwo, new SelectedTabChangedEventHandler(OnCustomViewsSelectedTabChanged), new System.EventHandler(OnTabControlCustomViewsEnter));
                ItemExplorerCreatePanel(PaneID.History, this._splitContainerHistory, this._tabControlHistory, null, new SelectedTabChangedEventHandler(OnHistorySelectedTabChanged), new System.EventHandler(OnTabControlHistoryEnter));

                // Added after the three containers, so it stays behind them until
                // SelectHistoryPane brings it forward.
                panelBottom.Controls.Add(_whiteBackGround); 
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex);
            }
            finally
            {
                // Marks the panels as built even after a failure, so creation is never retried.
                _panelsCreated = true;
            }
        }
        #endregion

        private void OnSelectSearchResults(object sender, EventArgs e)
        {
            SelectPane(PaneID.Search);
        }

        private void OnSelectShowMy(object sender, EventArgs e)
        {
            SelectPane(PaneID.CustomViews);
        }

        private void OnSelectItemExplorer(object sender, EventArgs e)
        {
            SelectPane(PaneID.History);
        }
        
        private void SoftRefreshTabControl(UltraTabControl tab)
        {
            // Refreshes only the visible control's selected list. A hidden second control or an
            // empty page is skipped.
            if ((tab.Visible) && (tab.SelectedTab != null) && (tab.SelectedTab.TabPage.Controls.Count > 0))
            {
                MesaUI.ItemListForm itemListForm = tab.SelectedTab.TabPage.Controls[0] as MesaUI.ItemListForm;
                if (itemListForm != null)
                {
                    itemListForm.SoftRefresh();
                }
            }
        }

        /// <summary>
        /// Every list form built by ItemExplorerFillTab, and every list form docked through
        /// DockListForm, subscribes to this event. Expand, Collapse and the first Resize raise it.
        /// </summary>
        public event ViewSizeEventHandler ViewSizeChanged;

        private void SoftRefreshPane(PaneID paneID)
        {
            // Search and custom views refresh both of their tab controls. History has only one.
            switch (paneID)
            {
                case PaneID.Search:
                    SoftRefreshTabControl(_tabControlSearchResultsOne);
                    SoftRefreshTabControl(_tabControlSearchResultsTwo);
                    break;
                case PaneID.CustomViews:
                    SoftRefreshTabControl(_tabControlViewsOne);
                    SoftRefreshTabControl(_tabControlViewsTwo);
                    break;
                case PaneID.History:
                    SoftRefreshTabControl(_tabControlHistory);
                    break;
            }
        }

        private void Expand()
        {
            try
            {
                // Layout is suspended on the main form while it enlarges the explorer and the
                // lists adopt the large size. The finally block resumes layout even if a step
                // throws.
                _mainForm.SuspendLayout();
                _viewSize = TabularViewSize.Large;
                _mainForm.ItemExplorerExpand();
                if (ViewSizeChanged != null)
                {
                    ViewSizeChanged(this, new MesaUI.ViewSizeEventArgs(_viewSize));
                }
                // The active pane is refreshed only when a current list exists, so the rows redraw
                // at the new size.
                if (ActiveItemListForm != null)
                {
                    SoftRefreshPane(_selectedPane);
                }
                UpdateToolbarOptions();
            }
            finally
            {
                _mainForm.ResumeLayout();
            }
        }

        private void OnExpand(object sender, EventArgs e)
        {
            Expand();
        }

        public void Collapse()
        {
            // Collapse only acts while the control is inside an MdiChildForm. Otherwise the call
            // does nothing.
            if (!IsMdiChild())
            {
                return;
            }

            try
            {
                _mainForm.SuspendLayout();
                _viewSize = TabularViewSize.Small;
                _mainForm.ItemExplorerCollapse();
                if (ViewSizeChanged != null)
                {
                    ViewSizeChanged(this, new MesaUI.ViewSizeEventArgs(_viewSize));
                }
                if (ActiveItemListForm != null)
                {
                    SoftRefreshPane(_selectedPane);
                }
                UpdateToolbarOptions();
            }
            finally
            {
                _mainForm.ResumeLayout();
            }
        }

        private void OnCollapse(object sender, EventArgs e)
        {
            Collapse();
        }
        #region UserControl implementation

        private void OnResize(object sender, EventArgs e)
        {
            // The minimum width stays 40 pixels above the strip's minimum, and the minimum height
            // is unchanged.
            this.MinimumSize = new System.Drawing.Size(cbTabStripControl.MinimumWidth + 40, this.MinimumSize.Height);
            UpdateToolbarOptions();
            // On the first resize the view size is set from hosting: Large inside an MdiChildForm,
            // Small otherwise. This overrides the constructor's docked check, and every subscribed
            // list is told.
            if (_firstTime)
            {
                _firstTime = false;
                _viewSize = TabularViewSize.Small;
                if (IsMdiChild())
                {
                    _viewSize = TabularViewSize.Large;
                }
                if (ViewSizeChanged != null)
                {
                    ViewSizeChanged(this, new MesaUI.ViewSizeEventArgs(this._viewSize));
                }
            }
        }

        private void OnButtonSearchResults(object sender, EventArgs e)
        {
            SelectPane(PaneID.Search);
        }

        private void OnButtonShowMy(object sender, EventArgs e)
        {
            SelectPane(PaneID.CustomViews);
        }

        private void OnLinkedItems(object sender, EventArgs e)
        {
            SelectPane(PaneID.History);
        }

        private void OnLayout(Object sender, LayoutEventArgs e)
        {
            UpdateToolbarOptions();
        }

        private void OnSelectedTabChanged(object sender, EventArgs e)
        {
            if (this.cbTabStripControl.SelectedTab == null)
                return;

            // Maps the strip keys set in the constructor back to panes. An unknown key changes
            // nothing.
            string selectedTab = this.cbTabStripControl.SelectedTab.Key;
            switch (selectedTab)
            { 
                case "Search":
                    this.SelectPane(PaneID.Search);
                    break;
                case "CustomViews":
                    this.SelectPane(PaneID.CustomViews);
                    break;
                case "History":
                    this.SelectPane(PaneID.History);
                    break;
            }
        }

        private void OnButtonClickExpand(object sender, System.EventArgs e)
        {
            Expand();
        }

        private void OnButtonMouseEnter(object sender, System.EventArgs e)
        {
            Infragistics.Win.UltraWinEditors.UltraPictureBox pb = sender as Infragistics.Win.UltraWinEditors.UltraPictureBox;
            if (pb != null)
            {
                // Takes the hover appearance from the pair that InitializeButtons stored in Tag. A
                // box without that pair is left unchanged.
                NormalActiveAppereance apa = pb.Tag as NormalActiveAppereance;
                if (apa != null)
                {
                    pb.Appearance = apa.Active;
                }
            }
        }

        private void OnButtonMouseLeave(object sender, System.EventArgs e)
        {
            Infragistics.Win.UltraWinEditors.UltraPictureBox pb = sender as Infragistics.Win.UltraWinEditors.UltraPictureBox;
            if (pb != null)
            {
                // Restores the normal appearance from the same Tag pair when the pointer leaves.
                NormalActiveAppereance apa = pb.Tag as NormalActiveAppereance;
                if (apa != null)
                {
                    pb.Appearance = apa.Normal;
                }
            }
        }


        private void OnExpandButtonMouseEnter(object sender, EventArgs e)
        {
        }

        private void OnExpandButtonMouseLeave(object sender, EventArgs e)
        {
        }

        #endregion

        public delegate void ViewSizeEventHandler(object sender, MesaUI.ViewSizeEventArgs args);
        /// <summary>
        /// Lets OnProcessItem marshal itself through Invoke with its own signature.
        /// </summary>
        public delegate void ProcessItemHandler(object sender, MesaUI.ProcessItemEventArgs e);
        /// <summary>
        /// One value per pane. Each matches the strip tab key of the same name.
        /// </summary>
        public enum PaneID
		{
			Search, CustomViews, History
		}
		/// <summary>
		/// Ties a tab control to its pane for ShowTabularVirtualTree. Panel2 marks controls that
		/// live in their split container's second panel, which may be collapsed.
		/// </summary>
		private struct PaneTabCtrlPair
		{
			public PaneTabCtrlPair(UltraTabControl tabCtrl, PaneID paneID, bool panel2)
			{
				this._tabCtrl = tabCtrl;
				this._paneID = paneID;
				this._panel2 = panel2;
			}
			private UltraTabControl _tabCtrl;
			private PaneID _paneID;
			private bool _panel2;

			public UltraTabControl TabCtrl
			{
				get {return _tabCtrl; }
			}

			public PaneID PaneID
			{
				get { return _paneID;}
			}

			public bool Panel2
			{
				get { return _panel2;}
			}
		}
    }
}
