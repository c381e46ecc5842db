/*
 * Shows one tab per checked related object type, and each tab holds a TabularView that lists the
 * items related to the record the parent form is showing. LoadOptions, part of the view interface
 * handed to the customize presenter, rebuilds the tab control's tabs and copies them into a
 * vertical icon strip. Selecting a tab in either control leads to LoadSelectedTab, which creates
 * the selected tab's view or re-initializes it. A registry "DockSide" value puts the tabs either
 * on top (Default style, strip hidden) or on the left (Wizard style, strip shown). The public
 * refresh, update and removal methods pass each request to the views whose ObjectType matches.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;

using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.UltraWinTabs;
using Infragistics.Win;
using Infragistics.Win.UltraWinToolTip;

using MesaUtilities;
using MesaUtilitiesBase;
using System.Linq;

using Mesa.Properties;
using Infragistics.Win.UltraWinEditors;

namespace Mesa
{
    /// <summary>
    /// Implements IRelTabsCustomizeView so the presenter it creates in Initialize can push the
    /// chosen tab options back through LoadOptions.
    /// </summary>
    internal class RelatedTabsCtrl : UserControl, MesaUI.IRelTabsCustomizeView
    {
        /// <summary>
        /// True only while LoadOptions adds tabs. Adding tabs can change the selection, and
        /// LoadSelectedTab returns early while this is set so it does not load data once per new
        /// tab.
        /// </summary>
        private bool _loading = false;
        /// <summary>
        /// Collapsed state of the pane. The expand button, OnClick and SetCollapsed change it, and
        /// UpdateButtons shows it as the arrow image and the tooltip text.
        /// </summary>
        private bool _collapsed = false;
        /// <summary>
        /// ReloadData does nothing while this is set.
        /// </summary>
        private bool _hidden = false;
        private MesaUI.RelTabsCustomizePresenter _presenter;
        private UltraPictureBox _picMenuButton;
        private MesaUI.CBTabStripControl _tabStrip;
        private MesaApiUi _mesaApiUI;
        /// <summary>
        /// Tabs whose view has been loaded for the current record. LoadSelectedTab loads only tabs
        /// that have no entry here, and ClearRelatedTabsData empties it so each tab reloads the
        /// next time it is selected.
        /// </summary>
        private Dictionary<UltraTab, MesaUI.TabularView> _mapTabularView = new Dictionary<UltraTab, MesaUI.TabularView>();
        private UltraTabControl _mainTabCtrl;
        private MesaUIForm _mesaUIForm;
        private UltraPictureBox _picExpandButton;
        private System.ComponentModel.IContainer components = null;
        private UltraToolTipManager ultraToolTipManager;
        /// <summary>
        /// The expand button is given this appearance normally and _appearanceActive while the
        /// mouse is over it.
        /// </summary>
        private Infragistics.Win.Appearance _appearanceNormal = new Infragistics.Win.Appearance();
        private Infragistics.Win.Appearance _appearanceActive = new Infragistics.Win.Appearance();

        /// <summary>
        /// InitializeComponent must run first because it creates ultraToolTipManager, which
        /// CreateCaptionButtons and Initialize both use. _mesaApiUI must be set before Initialize
        /// because CreateTabControl reads its ImageManager.
        /// </summary>
        internal RelatedTabsCtrl(MesaUIForm mesaUIForm, MesaApiUi mesaApiUi, MesaObjectActionEventHandler mesaObjectAction)
        {
            _mesaUIForm = mesaUIForm;
            _mesaApiUI = mesaApiUi;
            this.MesaObjAction = mesaObjectAction;

            InitializeComponent();
            CreateCaptionButtons();

            // Replaces the White background that InitializeComponent sets.
            this.BackColor = SystemColors.Control;
            Initialize();
        }

        public void LoadOptions(List<ItemTypeOption> options)
        {
            this._mainTabCtrl.Tabs.Clear();
            // The strip still holds the tabs from before the rebuild here, so this index and key
            // describe the old selection, and the code below uses them to restore it.
            int selectedIndex = _tabStrip.SelectedIndex;
            string selectedKey = string.Empty;
            if (_tabStrip.SelectedTab != null)
                selectedKey = _tabStrip.SelectedTab.Key;

            // Setting _loading keeps the selection changes caused by adding tabs from loading
            // data. The finally block clears it even when CreateRelatedTab throws.
            _loading = true;
            try
            {
                foreach (ItemTypeOption option in options)
                {
                    if (option.Checked)
                    {
                        // CreateRelatedTab can skip a type, so the tab count may be less than the
                        // number of checked options.
                        CreateRelatedTab(option.ObjectType);
                    }
                }
            }
            catch (System.Exception ex)
            {
                CustomExceptionHandler.HandleException(ex);
            }
            finally
            {
                _loading = false;
            }

            // Images are added in tab order. When every key parses, the i-th image belongs to the
            // i-th tab, and the loop below passes that same i to AddTab.
            ImageList imageList = new ImageList();
            foreach (UltraTab tab in _mainTabCtrl.Tabs)
            {
                // Tab keys are the object type written as a string by CreateRelatedTab, and -1
                // marks a key that does not parse.
                int objectType = MesaUtilsBase.ParseInteger(tab.Key, -1);
                if (objectType != -1)
                    imageList.Images.Add(_mesaApiUI.ImageManager.GetImage(objectType, ImageSize.Small));
            }
            _tabStrip.ImageList = imageList;

            // Cleared after the new ImageList is assigned and then refilled, one strip tab per
            // main tab at the same index.
            _tabStrip.ClearTabs();

            // Load Tab Strip
            for (int i = 0; i < _mainTabCtrl.Tabs.Count; i++)
            {
                UltraTab tab = _mainTabCtrl.Tabs[i];
                int objectType = MesaUtilsBase.ParseInteger(tab.Key, -1);
                if (objectType != -1)
                {
                    MesaUI.CBTab cbTab = _tabStrip.AddTab(tab.Key, MesaSchema.Instance.ObjectNameGet(objectType), Color.Transparent, i);
                    cbTab.ShowText = false;
                }
            }

            // Restores the old selection. A tab with the same key wins; otherwise the old index is
            // clamped into range. For example, an old index of 5 with 3 tabs gives Min(2, 5) = 2,
            // and an old index of -1 gives Max(0, -1) = 0.
            if (_mainTabCtrl.Tabs.Count > 0)
            {
                int selectedTabIndex = -1;
                for (int i = 0; i < _mainTabCtrl.Tabs.Count; i++)
                {
                    if (_mainTabCtrl.Tabs[i].Key == selectedKey)
                    {
                        selectedTabIndex = i;
                        break;
                    }
                }

                if (selectedTabIndex == -1)
                    selectedTabIndex = Math.Max(0, Math.Min(_mainTabCtrl.Tabs.Count - 1, selectedIndex));

                Infragistics.Win.UltraWinTabControl.UltraTab uTab = _mainTabCtrl.Tabs[selectedTabIndex];
                // Setting Selected raises the selection change that reaches LoadSelectedTab
                // through OnSelectedTabChanged. When the tab is already selected nothing changes,
                // so the load is called directly.
                if (!_mainTabCtrl.Tabs[uTab.Key].Selected)
                    _mainTabCtrl.Tabs[uTab.Key].Selected = true;
                else
                    LoadSelectedTab();

                // Keeps the strip's selection at the same position as the main tab control's
                // selection.
                _tabStrip.SelectedIndex = selectedTabIndex;
            }

            _tabStrip.Refresh();
        }

        public void GetOptionList(List<ItemTypeOption> options)
        {
        }

        /// <summary>
        /// Builds the expand/collapse button near the top right corner. Its X position comes from
        /// the control's size at construction time: with the 798-pixel width from
        /// InitializeComponent, x = 798 - (16 + 5) = 777. The Right anchor keeps it in the corner
        /// when the control is resized.
        /// </summary>
        void CreateCaptionButtons()
        {
            int nBtnPadding = 5;

            _appearanceNormal.BackColor = SystemColors.Control;

            _appearanceActive.ImageBackground = Resources.HotTrackL;

            _picExpandButton = new UltraPictureBox();
            _picExpandButton.BorderShadowColor = Color.Empty;
            _picExpandButton.Appearance = _appearanceNormal;
            _picExpandButton.ImageTransparentColor = Color.Fuchsia;
            _picExpandButton.Image = Resources.DownArrowL;
            _picExpandButton.Location = new Point(this.Size.Width - (16 + nBtnPadding), 2);
            _picExpandButton.Name = "btnExpand";
            _picExpandButton.Size = new System.Drawing.Size(16, 16);
            _picExpandButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            _picExpandButton.MouseLeave += OnButtonMouseLeave;
            _picExpandButton.Click += OnDropDownBtnClick;
            _picExpandButton.MouseEnter += OnButtonMouseEnter;
            this.Controls.Add(_picExpandButton);
            UltraToolTipInfo toolTipInfo = new UltraToolTipInfo();
            // This text matches the starting, uncollapsed state. UpdateButtons rewrites it later.
            toolTipInfo.ToolTipText = "Click to collapse the Pane";
            this.ultraToolTipManager.SetUltraToolTip(_picExpandButton, toolTipInfo);
        }

        public bool IsCollapsed { get { return _collapsed; } }

        /// <summary>
        /// Changes only the state, the arrow and the tooltip. Unlike the button click, it does not
        /// call the form to collapse or expand the pane.
        /// </summary>
        public void SetCollapsed(bool value)
        {
            _collapsed = value;
            UpdateButtons();
        }

        /// <summary>
        /// The same handler serves any picture box wired to it, so the sender decides which button
        /// gets the hover appearance.
        /// </summary>
        private void OnButtonMouseEnter(object sender, EventArgs e)
        {
            UltraPictureBox item = sender as UltraPictureBox;
            if (item != null)
                item.Appearance = _appearanceActive;
        }

        private void OnButtonMouseLeave(object sender, EventArgs e)
        {
            UltraPictureBox item = sender as UltraPictureBox;
            if (item != null)
                item.Appearance = _appearanceNormal;
        }

        /// <summary>
        /// Chooses the action by the sending control's Name. A control named "closeButton" turns
        /// off the form's "mnuViewRelatedTabs" tool.
        /// </summary>
        private void OnDropDownBtnClick(object sender, EventArgs e)
        {
            UltraPictureBox ctrl = sender as UltraPictureBox;
            if (ctrl == null)
                return;

            switch (ctrl.Name)
            {
                case "btnExpand":
                    // The state is flipped before the form is called, so the UpdateButtons call
                    // that follows shows the new state.
                    _collapsed = !_collapsed;
                    if (_collapsed)
                        _mesaUIForm.CollapseRelatedTabs();
                    else
                        _mesaUIForm.ExpandRelatedTabs(null);
                    UpdateButtons();
                    break;

                case "closeButton":
                    _mesaUIForm.ToolBaseCheck("mnuViewRelatedTabs", false);
                    break;
            }
        }

        /// <summary>
        /// Shows an up arrow when collapsed and a down arrow when expanded. The tooltip text
        /// changes only if a tooltip is registered for the button, which CreateCaptionButtons does.
        /// </summary>
        private void UpdateButtons()
        {
            _picExpandButton.Image = (_collapsed) ? Resources.UpArrowL : Resources.DownArrowL;
            UltraToolTipInfo toolTipInfo = this.ultraToolTipManager.GetUltraToolTip(_picExpandButton);
            if (toolTipInfo != null)
            {
                toolTipInfo.ToolTipText = _collapsed ? "Click to expand the Pane" : "Click to collapse the Pane";
            }
        }

        public event MesaObjectActionEventHandler MesaObjAction;

        public bool Hidden
        {
            set
            {
                _hidden = value;
            }
            get
            {
                return _hidden;
            }
        }

        public int TabHeaderHeight
        {
            get { return 25; }
        }

        /// <summary>
        /// Fixed at 10. The layout places the tab control at Y = 10 + 10 = 20, and OnPaint fills a
        /// caption band 10 + 10/2 = 15 pixels high.
        /// </summary>
        public int CaptionHeight
        {
            get { return 10; }
        }

        /// <summary>
        /// Reads the dock side on every call. Any value other than "Top", including a missing
        /// value, shows the left strip with Wizard style. All recordsets are then closed and the
        /// map cleared, but only the selected tab is loaded; the other tabs load when they are
        /// selected because the map no longer holds them.
        /// </summary>
        public void ReloadData()
        {
            if (_hidden)
                return;

            this.SuspendLayout();

            // Read .mesa setting to see in which position tabs should be docked (left or top)
            string dockSide = _mesaApiUI.RegistryGetKeyValue("RelatedTabs", "DockSide");
            _tabStrip.Visible = dockSide == "Top" ? false : true;
            _mainTabCtrl.Style = _tabStrip.Visible == true ? UltraTabControlStyle.Wizard : UltraTabControlStyle.Default;

            SetTabLocation();

            ClearRelatedTabsData();
            LoadRelatedSelectedTabData();

            this.ResumeLayout(false);
        }

        /// <summary>
        /// Closes each tab's view recordset but leaves the views on their pages and in
        /// _mapTabularView.
        /// </summary>
        public void CloseRecordsets()
        {
            foreach (UltraTab tab in _mainTabCtrl.Tabs)
            {
                MesaUI.TabularView tabView = GetTabularView(tab);
                if (tabView != null)
                    tabView.CloseRecordset();
            }
        }

        /// <summary>
        /// Only views whose ObjectType is 2 are updated. The activity id is the row id,
        /// "completion" is the column and the current local time is the value; the data source is
        /// then reconnected so the grid shows the cached change.
        /// </summary>
        public void UpdateDataPagesActivityCompleted(Guid activityID)
        {
            foreach (UltraTab tab in _mainTabCtrl.Tabs)
            {
                MesaUI.TabularView tabView = GetTabularView(tab);
                if (tabView != null)
                {
                    if (tabView.ObjectType == 2)
                    {
                        tabView.UpdateCachedDataPages(activityID, "completion", DateTime.Now);
                        tabView.ReconnectDataSource();
                    }
                }
            }
        }

        /// <summary>
        /// Writes one cached value into every view of the given object type and reconnects each one
        /// so the change appears without a reload.
        /// </summary>
        public void UpdateRelTabsCachedDataPages(int objectType, Guid objectID, string columnName, object value)
        {
            foreach (UltraTab tab in _mainTabCtrl.Tabs)
            {
                MesaUI.TabularView tabView = GetTabularView(tab);
                if (tabView != null)
                {
                    if (tabView.ObjectType == objectType)
                    {
                        tabView.UpdateCachedDataPages(objectID, columnName, value);
                        tabView.ReconnectDataSource();
                    }
                }
            }
        }

        /// <summary>
        /// A matching view is hard-refreshed only when its RemoveObject reports that something was
        /// removed.
        /// </summary>
        public void RemoveObject(NameGuidType ngt)
        {
            foreach (UltraTab tab in _mainTabCtrl.Tabs)
            {
                MesaUI.TabularView tabView = GetTabularView(tab);
                if (tabView != null)
                {
                    if (tabView.ObjectType == ngt.Type)
                    {
                        if (tabView.RemoveObject(ngt.GuidId))
                            tabView.HardRefresh();
                    }
                }
            }
        }

        /// <summary>
        /// As in RemoveObject, a hard refresh follows only when PackResults returns true.
        /// </summary>
        public void PackResults(int objectType)
        {
            foreach (UltraTab tab in _mainTabCtrl.Tabs)
            {
                MesaUI.TabularView tabView = GetTabularView(tab);
                if (tabView != null)
                {
                    if (tabView.ObjectType == objectType)
                    {
                        if (tabView.PackResults())
                            tabView.HardRefresh();
                    }
                }
            }
        }

        /// <summary>
        /// Asks the API whether each matching view's result set has new results for guidList. A
        /// view is added only when there are new results and it is not already in the list, so
        /// repeated calls from several sources do not add it twice.
        /// </summary>
        public void BuildListToRefresh(int objectType, string guidList, ref List<MesaUI.TabularView> listToRefresh)
        {
            foreach (var tab in this._mainTabCtrl.Tabs)
            {
                var tabView = this.GetTabularView(tab);
                if (tabView != null)
                {
                    if (tabView.ObjectType == objectType)
                    {
                        bool newSearchResults;
                        // The out flag is reset on every call, so each view is judged by its own
                        // result.
                        this._mesaApiUI.ReportingSearchResults(tabView.ResultsetID, guidList, out newSearchResults);
                        if (newSearchResults && !listToRefresh.Contains(tabView))
                            listToRefresh.Add(tabView);
                    }
                }
            }
        }

        public void DoRefresh(int objectType)
        {
            foreach (UltraTab tab in _mainTabCtrl.Tabs)
            {
                MesaUI.TabularView tabView = GetTabularView(tab);
                if (tabView != null)
                {
                    if (tabView.ObjectType == objectType)
                        tabView.DoRefresh();
                }
            }
        }

        /// <summary>
        /// Refreshes views whose ObjectType equals nameType.Id.
        /// </summary>
        public void RelationshipChanged(NameGuidType nameType, bool related)
        {
            this.DoRefresh(nameType.Id);
        }

        /// <summary>
        /// A null nameType does nothing.
        /// </summary>
        public void ObjectUpdated(NameGuidType nameType)
        {
            if (nameType != null)
                this.DoRefresh(nameType.Id);
        }

        void ClearRelatedTabData(UltraTab tab)
        {
            MesaUI.TabularView curTabView = GetTabularView(tab);
            if (curTabView != null)
                curTabView.CloseRecordset();
        }

        /// <summary>
        /// After this, every tab counts as unloaded, although its view stays on the page.
        /// LoadRelatedSelectedTabData later reuses that view.
        /// </summary>
        void ClearRelatedTabsData()
        {
            foreach (Infragistics.Win.UltraWinTabControl.UltraTab tab in _mainTabCtrl.Tabs)
                ClearRelatedTabData(tab);

            _mapTabularView.Clear();
        }

        /// <summary>
        /// Besides closing every recordset, blanks the counter text shown by the selected tab's
        /// view.
        /// </summary>
        public void Clear()
        {
            ClearRelatedTabsData();
            UltraTab tab = _mainTabCtrl.SelectedTab;
            if (tab != null)
            {
                MesaUI.TabularView tabView = GetTabularView(tab);
                if (tabView != null)
                    tabView.CounterText = string.Empty;
            }
        }

        /// <summary>
        /// The tab control must exist before the strip because the strip's position comes from it.
        /// With the tab control at X = 40 and xOffset = 26, the strip sits at X = 40 - 26 + 1 = 15,
        /// is 26 wide and is as tall as the tab control.
        /// </summary>
        private void Initialize()
        {
            this.SuspendLayout();

            CreateTabControl();
            CreateTabsMenuButton();

            int xOffset = 26;
            _tabStrip = new MesaUI.CBTabStripControl();
            _tabStrip.Location = new Point(_mainTabCtrl.Location.X - xOffset + 1, _mainTabCtrl.Location.Y);
            _tabStrip.Orientation = System.Windows.Forms.Orientation.Vertical;
            _tabStrip.Size = new System.Drawing.Size(xOffset, _mainTabCtrl.Height);
            _tabStrip.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;

            _tabStrip.TopMargin = 42; // The distance between top of panel and top of tab

            // The dock toggle must stay at index 1, because contextMenu_Popup reaches it by that
            // position.
            ContextMenu quickMenu = new ContextMenu();
            MenuItem chooseTabsMenuItem = new MenuItem("Choose Tabs...");
            chooseTabsMenuItem.Click += OnCustomize;
            quickMenu.MenuItems.Add(chooseTabsMenuItem);
            
            MenuItem toggleTabsDockSideMenuItem = new MenuItem("Display Tabs on the Left");
            toggleTabsDockSideMenuItem.Click += OnToggleTabsDockSide;
            quickMenu.MenuItems.Add(toggleTabsDockSideMenuItem);
            quickMenu.Popup += contextMenu_Popup;
            _tabStrip.QuickMenu = quickMenu;

            // The strip starts hidden; ReloadData shows it or not according to the DockSide
            // setting.
            _tabStrip.Visible = false;
            _tabStrip.SelectedTabChanged += OnTabStripSelectedTabChanged;

            this.Controls.Add(_mainTabCtrl);
            this.Controls.Add(_tabStrip);
            // The strip spans X 15 to 41 and the tab control starts at X 40, so they overlap by
            // one pixel. Bringing the strip to the front keeps its edge visible.
            _tabStrip.BringToFront();

            UltraToolTipInfo toolTipInfo = new UltraToolTipInfo();
            toolTipInfo.ToolTipText = "Options";
            this.ultraToolTipManager.SetUltraToolTip(_picMenuButton, toolTipInfo);
            this._mainTabCtrl.MouseEnter += new EventHandler(OnMouseEnter);

            // Presenter implements the plugin custom interface - our sibling plugin(s)
            // need to load based on their plugin type (i.e. Account, KnowledgeBase, etc.)
            this._presenter = new MesaUI.RelTabsCustomizePresenter(_mesaUIForm.PluginType, this);
            this._presenter.Initialize(_mesaApiUI);

            // If initializing the presenter has produced tabs, the first one is selected.
            if (_mainTabCtrl.Tabs.Count > 0)
            {
                _mainTabCtrl.Tabs[0].Selected = true;
            }

            this.ResumeLayout(false);
        }

        /// <summary>
        /// Sets the toggle's text each time the menu opens. Wizard style means the tabs are on the
        /// left, so the menu offers "Top"; otherwise it offers "Left".
        /// </summary>
        private void contextMenu_Popup(object sender, EventArgs e)
        {
            ContextMenu contextMenu = (ContextMenu)sender;

            // Set the menu item text to the opposite of the current setting
            contextMenu.MenuItems[1].Text = "Display Tabs on the Left";
            if (_mainTabCtrl.Style == UltraTabControlStyle.Wizard)
                contextMenu.MenuItems[1].Text = "Display Tabs on Top";
        }

        /// <summary>
        /// The options button starts hidden, and SetTabLocation later positions it and shows it.
        /// </summary>
        void CreateTabsMenuButton()
        {
            _picMenuButton = new UltraPictureBox();
            _picMenuButton.BorderShadowColor = Color.Empty;
            _picMenuButton.Appearance = _appearanceNormal;
            _picMenuButton.ImageTransparentColor = Color.Fuchsia;
            _picMenuButton.Image = Resources.RelTabsOptions;
            _picMenuButton.Location = new Point(19, 23);
            _picMenuButton.Name = "btnMenu";
            _picMenuButton.Size = new System.Drawing.Size(17, 17);
            _picMenuButton.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            _picMenuButton.Visible = false;
            this.Controls.Add(_picMenuButton);
            _picMenuButton.MouseLeave += OnMenuButtonMouseLeave;
            _picMenuButton.Click += OnMenuDropDownBtnClick;
            _picMenuButton.MouseEnter += OnMenuButtonMouseEnter;
        }

        private void OnMenuButtonMouseLeave(object sender, EventArgs e)
        {
            UltraPictureBox item = sender as UltraPictureBox;
            if (item != null)
                item.Image = Resources.RelTabsOptions;
        }

        /// <summary>
        /// Opens the strip's context menu just below the button. At (19, 23) with height 17, that
        /// is (19, 41).
        /// </summary>
        private void OnMenuDropDownBtnClick(object sender, EventArgs e)
        {
            if (_tabStrip.QuickMenu != null)
            {
                Point menuPoint = new Point(_picMenuButton.Location.X, _picMenuButton.Location.Y + _picMenuButton.Size.Height + 1);
                _tabStrip.QuickMenu.Show(this, menuPoint);
            }
        }

        private void OnMenuButtonMouseEnter(object sender, EventArgs e)
        {
            UltraPictureBox item = sender as UltraPictureBox;
            if (item != null)
                item.Image = Resources.RelTabsOptionsSel;
        }

        /// <summary>
        /// The presenter re-reads the options only when the dialog returns OK.
        /// </summary>
        void OnCustomize(object sender, EventArgs e)
        {
            using (MesaUI.RelTabsCustomizeView dlg = new MesaUI.RelTabsCustomizeView(this._mesaApiUI, this._mesaUIForm.PluginType))
            {
                if (dlg.ShowDialog(this) == DialogResult.OK)
                    this._presenter.Read();
            }
        }

        /// <summary>
        /// Lays out for the current dock side. With the strip on the left, the tab control sits at
        /// X 40 and is Width - 60 wide. With tabs on top it moves left by the strip width minus 5,
        /// to X = 40 - 26 + 5 = 19, and grows by 21. In both cases Y = 20 and the height is Height
        /// - 20, which gives 177 for 197.
        /// </summary>
        private void SetTabLocation()
        {
            if (_tabStrip.Visible)
            {
                _mainTabCtrl.Location = new Point(40, this.CaptionHeight + 10);
                _mainTabCtrl.Size = new System.Drawing.Size(this.Size.Width - 60, this.Size.Height - (this.CaptionHeight + (this.CaptionHeight / 2)) - 5);
                _picMenuButton.Location = new Point(19, 23);
            }
            else
            {
                _mainTabCtrl.Location = new Point(40 - _tabStrip.Width + 5, this.CaptionHeight + 10);
                _mainTabCtrl.Size = new System.Drawing.Size(this.Size.Width - 60 + _tabStrip.Width - 5, this.Size.Height - (this.CaptionHeight + (this.CaptionHeight / 2)) - 5);
                _picMenuButton.Location = new Point(9, 20);
            }

            _mainTabCtrl.Visible = true;
            _picMenuButton.Visible = true;
            _picMenuButton.BringToFront();
        }

        /// <summary>
        /// Switches style and strip visibility together, re-lays out, and stores "Left" or "Top"
        /// for ReloadData to read later.
        /// </summary>
        private void OnToggleTabsDockSide(object sender, EventArgs e)
        {
            _mainTabCtrl.Style = _mainTabCtrl.Style == UltraTabControlStyle.Wizard ? UltraTabControlStyle.Default : UltraTabControlStyle.Wizard;
            _tabStrip.Visible = _mainTabCtrl.Style == UltraTabControlStyle.Wizard ? true : false;

            SetTabLocation();

            // Update the .mesa setting
            _mesaApiUI.RegistrySetKeyValue("RelatedTabs", "DockSide", _tabStrip.Visible ? "Left" : "Top");
        }

        /// <summary>
        /// The strip tabs were created with the main tabs' keys, so the same key selects the
        /// matching main tab.
        /// </summary>
        private void OnTabStripSelectedTabChanged(object sender, EventArgs e)
        {
            string key = this._tabStrip.SelectedTab.Key;
            this._mainTabCtrl.Tabs[key].Selected = true;
        }

        /// <summary>
        /// Hit-tests the cursor position when the mouse enters the tab control and tells the form
        /// only when the pointer is over a tab.
        /// </summary>
        private void OnMouseEnter(object sender, EventArgs e)
        {
            Infragistics.Win.UltraWinTabControl.UltraTabControl ctrl = sender as Infragistics.Win.UltraWinTabControl.UltraTabControl;
            Point mousePos1 = Cursor.Position;

            // Convert to relative coordinates
            Point mousePos2 = ctrl.PointToClient(mousePos1);

            Infragistics.Win.UIElement element = (Infragistics.Win.UIElement)ctrl.UIElement.ElementFromPoint(mousePos2);
            if (element != null)
            {
                Infragistics.Win.UltraWinTabControl.UltraTab tab = element.GetContext(typeof(Infragistics.Win.UltraWinTabControl.UltraTab)) as Infragistics.Win.UltraWinTabControl.UltraTab;
                if (tab != null)
                    _mesaUIForm.OnRelatedTabMouseEntered(tab);
            }
        }

        /// <summary>
        /// Returns false and adds nothing when the type's HideMode includes Search (types 14 and 17
        /// skip this check) or when a tab with that key already exists, so duplicate options give a
        /// single tab. The key is the type number as a string, which other methods parse back.
        /// </summary>
        private bool CreateRelatedTab(int objectType)
        {
            if ((objectType != 14) && (objectType != 17) &&
                MesaUtilsBase.EnumHasSetting<HideModes>(MesaSchema.Instance.ObjectGet(objectType).HideMode, HideModes.Search))
                return false;

            if (this._mainTabCtrl.Tabs.Exists(objectType.ToString()))
                return false;

            string name = this._mesaApiUI.Schema.ObjectSingularNameGet(objectType);

            UltraTab tab = this._mainTabCtrl.Tabs.Add(objectType.ToString(), name);
            // This is an index into the image list that CreateTabControl assigns.
            tab.Appearance.Image = _mesaApiUI.ImageManager.GetImageIndex(objectType, ImageSize.Small);

            tab.Appearance.BackColor = SystemColors.Control;
            tab.Appearance.BackGradientStyle = GradientStyle.None;
            tab.Appearance.BorderColor = Color.LightGray;
            tab.Appearance.BorderColor2 = Color.LightGray;
            tab.Appearance.BorderColor3DBase = Color.Transparent;

            tab.ActiveAppearance.BackColor = Color.White;
            tab.ActiveAppearance.BackGradientStyle = GradientStyle.None;
            tab.ActiveAppearance.FontData.Bold = Infragistics.Win.DefaultableBoolean.False;
            tab.ActiveAppearance.BorderColor = Color.LightGray;
            tab.ActiveAppearance.BorderColor2 = Color.LightGray;

            tab.HotTrackAppearance.BackColor = Color.LightGray;
            tab.HotTrackAppearance.BackGradientStyle = GradientStyle.None;
            tab.HotTrackAppearance.FontData.Bold = Infragistics.Win.DefaultableBoolean.False;
            tab.HotTrackAppearance.BorderColor = Color.LightGray;
            tab.HotTrackAppearance.BorderColor2 = Color.LightGray;

            return true;
        }

        /// <summary>
        /// Creates the tab control hidden, with Wizard style to suit the left strip. SetTabLocation
        /// makes it visible, and ReloadData sets the style from the DockSide setting.
        /// </summary>
        void CreateTabControl()
        {
            _mainTabCtrl = new Infragistics.Win.UltraWinTabControl.UltraTabControl();
            _mainTabCtrl.Location = new Point(40, this.CaptionHeight + 10);
            _mainTabCtrl.Size = new System.Drawing.Size(this.Size.Width - 60, this.Size.Height - (this.CaptionHeight + (this.CaptionHeight / 2)) - 5);
            _mainTabCtrl.Visible = false;
            _mainTabCtrl.Name = "relatedTabCtrl";
            _mainTabCtrl.ViewStyle = Infragistics.Win.UltraWinTabControl.ViewStyle.VisualStudio2005;
            _mainTabCtrl.Style = UltraTabControlStyle.Wizard;
            _mainTabCtrl.TabOrientation = Infragistics.Win.UltraWinTabs.TabOrientation.Default;
            _mainTabCtrl.TabButtonStyle = UIElementButtonStyle.Flat;
            _mainTabCtrl.ScrollArrowStyle = Infragistics.Win.UltraWinTabs.ScrollArrowStyle.Default;
            _mainTabCtrl.UseOsThemes = DefaultableBoolean.False;
            _mainTabCtrl.TabIndex = 0;
            _mainTabCtrl.ImageList = _mesaApiUI.ImageManager.GetImageList(ImageSize.Small);
            _mainTabCtrl.SelectedTabChanged += new Infragistics.Win.UltraWinTabControl.SelectedTabChangedEventHandler(OnSelectedTabChanged);
            _mainTabCtrl.ActiveTabAppearance.TextTrimming = TextTrimming.None;
            _mainTabCtrl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            _mainTabCtrl.UseHotTracking = DefaultableBoolean.True;
            _mainTabCtrl.Appearance.BackColor = Color.Transparent;
        }

        /// <summary>
        /// Loads data only for a selected tab that has no entry in _mapTabularView, so switching
        /// back to a tab that is already loaded does not query again.
        /// </summary>
        void LoadSelectedTab()
        {
            // Don't load anything into the view if the app is currently being shut down.
            if (!this._mesaUIForm.FormLoaded)
                return;

            // Don't load stuff while tabs are being created
            if (_loading)
                return;

            // Prevent the UI from being "grey" after the tab has loaded the first time
            _mesaUIForm.Update();
            if (!_mapTabularView.ContainsKey(_mainTabCtrl.SelectedTab))
                LoadRelatedSelectedTabData();
        }

        void OnSelectedTabChanged(object sender, SelectedTabChangedEventArgs e)
        {
            LoadSelectedTab();
        }

        /// <summary>
        /// Returns the first control on the tab page whose type is exactly TabularView; an instance
        /// of a subclass is not returned. Returns null when no such control exists.
        /// </summary>
        private MesaUI.TabularView GetTabularView(UltraTab tab)
        {
            foreach (Control ctrl in tab.TabPage.Controls)
            {
                if (ctrl.GetType() == typeof(MesaUI.TabularView))
                    return (MesaUI.TabularView)ctrl;
            }
            return null;
        }

        /// <summary>
        /// Selects every strip tab whose key parses to objectType and returns whether any matched.
        /// </summary>
        public bool SelectTab(int objectType)
        {
            bool found = false;
            for (int i = 0; i < _tabStrip.Tabs.Count; i++)
            {
                if (MesaUtilsBase.ParseInteger(_tabStrip.Tabs[i].Key, -1) == objectType)
                {
                    _tabStrip.SelectedIndex = i;
                    found = true;
                }
            }
            return found;
        }

        /// <summary>
        /// Reports whether a tab for the object type exists.
        /// </summary>
        public bool ScheduleHardRefresh(int objectType)
        {
            foreach (UltraTab tab in _mainTabCtrl.Tabs)
            {
                int tmpObjectType = MesaUtilsBase.ParseInteger(tab.Key, -1);
                if (tmpObjectType == objectType)
                {
                    MesaUI.TabularView tabView = GetTabularView(tab);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Hard-refreshes the first tab of the type that has a view. Returns false when there is no
        /// such tab or no view has been created yet.
        /// </summary>
        public bool HardRefresh(int objectType)
        {
            foreach (UltraTab tab in _mainTabCtrl.Tabs)
            {
                int tmpObjectType = MesaUtilsBase.ParseInteger(tab.Key, -1);
                if (tmpObjectType == objectType)
                {
                    MesaUI.TabularView tabView = GetTabularView(tab);
                    if (tabView != null)
                    {
                        tabView.HardRefresh();
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Sets the SuspendRefresh flag on every view of the type; the public SuspendRefresh and
        /// ResumeRefresh pass true and false.
        /// </summary>
        void SuspendRefresh(int objectType, bool onOff)
        {
            foreach (UltraTab tab in _mainTabCtrl.Tabs)
            {
                int tmpObjectType = MesaUtilsBase.ParseInteger(tab.Key, -1);
                if (tmpObjectType == objectType)
                {
                    MesaUI.TabularView tabView = GetTabularView(tab);
                    if (tabView != null)
                        tabView.SuspendRefresh = onOff;
                }
            }
        }

        public void SuspendRefresh(int objectType)
        {
            SuspendRefresh(objectType, true);
        }

        public void ResumeRefresh(int objectType)
        {
            SuspendRefresh(objectType, false);
        }

        /// <summary>
        /// Does nothing when no tab is selected or the form is showing no record (empty Guid). A
        /// view still busy on its background thread is dropped and replaced with a new one. An idle
        /// view is reused and pointed at the current record.
        /// </summary>
        private void LoadRelatedSelectedTabData()
        {
            UltraTab selectedTab = _mainTabCtrl.SelectedTab;
            if (selectedTab == null || this._mesaUIForm.ShowingNameType.GuidId == Guid.Empty)
                return;

            this.SuspendLayout();
            try
            {
                ClearRelatedTabData(selectedTab);

                MesaUI.TabularView tabView = GetTabularView(selectedTab);
                if (tabView != null && tabView.IsBackgndThreadBusy)
                {
                    if (_mapTabularView.ContainsKey(selectedTab))
                        _mapTabularView.Remove(selectedTab);
                    selectedTab.TabPage.Controls.Remove(tabView);
                    tabView = null;
                }

                if (tabView == null)
                {
                    // The object type comes from the tab key, and a key that does not parse gives
                    // -1.
                    tabView = new MesaUI.TabularView(_mesaApiUI, MesaApi.TabularViewType.Packed, MesaUtilsBase.ParseInteger(selectedTab.Key, -1), _mesaUIForm.ShowingNameType, string.Empty, null, this.MesaObjAction);
                    tabView.ViewSize = MesaApi.TabularViewSize.Medium;
                    tabView.Size = this.Size;
                    tabView.Dock = DockStyle.Fill;
                    // LoadCompleted is subscribed before Initialize so that the load Initialize
                    // starts is caught by OnLoadCompleted.
                    tabView.LoadCompleted += OnLoadCompleted;
                    tabView.Initialize();
                    tabView.ReturnRelatedCount = false;
                    tabView.ProcessItem += OnProcessItem;
                    this._mainTabCtrl.SelectedTab.TabPage.Controls.Add(tabView);
                    // A map entry is added only on this creation path.
                    _mapTabularView.Add(selectedTab, tabView);
                }
                else
                {
                    tabView.RelatedTo = _mesaUIForm.ShowingNameType;
                    tabView.Initialize();
                }
            }
            finally
            {
                this.ResumeLayout(false);
            }
        }

        /// <summary>
        /// Hides the loading indicator and writes the row count with the singular or plural object
        /// name. A negative count shows as 0. For 1234 rows the text is "   1,234 " plus the plural
        /// name, with group separators from the current culture.
        /// </summary>
        private void OnLoadCompleted(object sender, EventArgs e)
        {
            MesaUI.TabularView view = sender as MesaUI.TabularView;
            if (view != null)
            {
                view.ShowLoadingIndicator(false);
                int rows = view.RowCount;
                if (rows < 0)
                    rows = 0;
                string s2 = _mesaApiUI.Schema.ObjectNameGet(view.ObjectType, (rows == 1));
                view.CounterText = string.Format("   {0:N0} {1} ", rows, s2);
            }
        }

        /// <summary>
        /// Only the Delete key does anything: it deletes the selected items in the view that raised
        /// the event. Other keys are ignored.
        /// </summary>
        protected void OnProcessItem(object sender, MesaUI.ProcessItemEventArgs args)
        {
            // If this is the delete key, delete the selected items
            if (args.KeyEventArgs != null) 
                if ((args.KeyEventArgs.KeyCode == Keys.Delete))
                {
                    MesaUI.TabularView tview = sender as MesaUI.TabularView;
                    if (tview != null)
                    {
                        tview.DeleteItems();
                    }
                }
        }

        /// <summary>
        /// Fills only a 15-pixel caption band (CaptionHeight + CaptionHeight/2) across the clip
        /// width, starting at the clip's top.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            Rectangle rc = new Rectangle(e.ClipRectangle.X, e.ClipRectangle.Y, e.ClipRectangle.Width, this.CaptionHeight + (this.CaptionHeight / 2));
            using (SolidBrush br = new SolidBrush(SystemColors.Control))
            {
                e.Graphics.FillRectangle(br, rc);
            }
        }

        /// <summary>
        /// Clicking the control's body while collapsed expands the pane, just like the expand
        /// button.
        /// </summary>
        private void OnClick(object sender, EventArgs e)
        {
            if (_collapsed)
            {
                _mesaUIForm.ExpandRelatedTabs(null);
                _collapsed = false;
                UpdateButtons();
            }
        }

        /// <summary>
        /// The components container owns ultraToolTipManager, so disposing it releases the tooltips
        /// as well.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.ultraToolTipManager = new UltraToolTipManager(this.components);
            this.SuspendLayout();
            this.ultraToolTipManager.ContainingControl = this;
            this.ultraToolTipManager.DisplayStyle = ToolTipDisplayStyle.Standard;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.DoubleBuffered = true;
            this.Name = "RelatedTabsCtrl";
            this.Size = new System.Drawing.Size(798, 197);
            this.Click += new EventHandler(this.OnClick);
            this.ResumeLayout(false);
        }
    }
}
