/*
 * Hosts chart pages as tabs of an Infragistics tab control and builds each page's grid of
 * ChartView controls. The grid is made of nested SplitContainers, while a presenter makes
 * page-level decisions. Initialize must run first: it stores the models, creates the presenter,
 * builds the context menu and asks the presenter to fill the emptied tab control. Pages load
 * lazily: LoadPage reads the stored chart ids and splitter distances as queues, settles the chart
 * count and builds containers and charts, consuming ids as it goes. It then applies splitter
 * distances in reverse container order. Menu clicks, splitter moves and tab moves are routed back
 * to the presenter.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using Infragistics.Win;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Shared;

using MesaUtilities;
using Mesa;

namespace Mesa
{
    public class ChartPageContainerView : UserControl, IChartPageContainerView
    {
        /// <summary>
        /// Upper bound on charts per page, checked by AddChart and by SetNumberOfCharts.
        /// </summary>
        private const int MAXNUMBEROFCHARTS = 8;

        private IMainForm _mainApp = null;
        /// <summary>
        /// Both model fields and _mesaApi are set to the same MesaApiUi in Initialize; this one
        /// supplies the stored chart ids and splitter distances read in LoadPage.
        /// </summary>
        private IChartPagesModel _chartPagesModel = null;
        private IChartModel _chartModel = null;
        /// <summary>
        /// Passed to every ChartPageHelper that NewChartPage creates.
        /// </summary>
        private MesaApiUi _mesaApi = null;

        private System.ComponentModel.IContainer components = null;
        private UltraTabControl tabControl;
        private UltraTabSharedControlsPage ultraTabSharedControlsPage1;

        public ChartPageContainerView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Passed to Presenter.InitializePages to choose which pages appear.
        /// </summary>
        [Description("Specifies the types of charts that show on this control."),
        DefaultValue(ChartPageType.All)]
        public ChartPageType PageType { get; set; }

        [Description("Specifies the default number of charts to show on the container pages."),
        DefaultValue(2)]
        public int DefaultChartNumber
        {
            get { return _defaultChartNumber; }
            // Only positive values are accepted, because LoadPage uses this as the chart count for
            // a page that has no stored charts or splitters.
            set
            {
                if (value <= 0) 
                {
                    throw new ArgumentOutOfRangeException("DefaultChartNumber", "Value cannot be zero or less.");
                }
                _defaultChartNumber = value;
            }
        }
        private int _defaultChartNumber = 2;

        [Description("Specifies the default options for new pages."),
        DefaultValue(ChartPageOptions.None)]
        public ChartPageOptions DefaultOptions { get; set; }

        [Description("Specifies the name to give to any new pages added."),
        DefaultValue("New Page")]
        public string NewPageName { get; set; }

        /// <summary>
        /// Null until Initialize runs; almost every method here dereferences it.
        /// </summary>
        public IChartPageContainerPresenter Presenter { get; private set; }

        /// <summary>
        /// The order matters: the presenter must exist before LoadContextMenu asks it for page
        /// actions and before InitializePages asks it to add pages.
        /// </summary>
        public void Initialize(IMainForm mainApp, MesaApiUi mesaApi)
        {
            _mainApp = mainApp;
            _mesaApi = mesaApi;
            _chartModel = mesaApi;
            _chartPagesModel = mesaApi;

            Presenter = new ChartPageContainerPresenter(this, mesaApi);
            LoadContextMenu();
            InitializePages();
        }

        private void InitializePages()
        {
            // Existing tabs are removed so the presenter repopulates the control from empty.
            tabControl.Tabs.Clear();
            Presenter.InitializePages(PageType);
        }

        /// <summary>
        /// Builds one item per page action; if the presenter returns no list, a null menu is
        /// assigned and the tab control has no context menu.
        /// </summary>
        private void LoadContextMenu()
        {
            ContextMenuStrip menu = null;
            List<PageAction> actions = Presenter.GetPageActions();
            if (actions != null)
            {
                menu = new ContextMenuStrip();

                ToolStripMenuItem item;
                PageAction action;
                for (int i = 0; i < actions.Count; i++)
                {
                    action = actions[i];
                    // Placeholder text; the real text, enabled and checked state are filled in
                    // each time the menu opens.
                    item = new ToolStripMenuItem("Page Action");
                    // The action type is kept in Tag and parsed back by UpdatePageContextMenu and
                    // OnPageContextMenuClick.
                    item.Tag = action.ActionType;
                    item.Click += new EventHandler(OnPageContextMenuClick);
                    // A separator precedes each group's first action, except when that action
                    // would be the first item in the menu.
                    if (action.IsFirstInGroup && menu.Items.Count > 0) 
                    {
                        menu.Items.Add(new ToolStripSeparator());
                    }
                    menu.Items.Add(item);
                }

                menu.Opening += new System.ComponentModel.CancelEventHandler(OnPageContextMenuOpening);
            }
            tabControl.ContextMenuStrip = menu;
        }

        /// <summary>
        /// Handles the drop-down items built for hidden pages, whose Tag holds the ChartPage to
        /// show.
        /// </summary>
        private void OnShowPageClick(object sender, EventArgs e)
        {
            ToolStripMenuItem menuItem = sender as ToolStripMenuItem;
            if (menuItem != null)
            {
                ChartPage page = menuItem.Tag as ChartPage;
                if (page != null)
                {
                    Presenter.ShowPage(page.ID.ToString());
                }
            }
        }

        private void OnPageContextMenuOpening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            ContextMenuStrip menu = sender as ContextMenuStrip;
            if (menu != null)
            {
                UpdatePageContextMenu(ref menu);
            }
        }

        /// <summary>
        /// Refreshes every menu item from the presenter's status for the selected page. Separators
        /// are skipped because they are not ToolStripMenuItems. menu.Tag is null while the refresh
        /// runs and is set to this control once it finishes.
        /// </summary>
        private void UpdatePageContextMenu(ref ContextMenuStrip menu)
        {
            if (menu != null)
            {
                menu.Tag = null;

                IChartPageView curPage = Presenter.GetSelectedChartPage();
                PageActionType actionType;
                PageActionStatus actionStatus;
                ToolStripMenuItem item;
                ChartPage chartPage;
                for (int i = 0; i < menu.Items.Count; i++)
                {
                    item = menu.Items[i] as ToolStripMenuItem;
                    if (item != null)
                    {
                        // Invalid is passed as the default for a Tag that does not parse to an
                        // action type.
                        actionType = MesaUtilsBase.ParseEnumerator<PageActionType>(item.Tag, PageActionType.Invalid);
                        actionStatus = Presenter.GetPageActionStatus(curPage, actionType);
                        // With no status, the item is only disabled and keeps whatever text it had
                        // before.
                        if (actionStatus == null)
                        {
                            item.Enabled = false;
                        }
                        else
                        {
                            item.Text = actionStatus.DisplayText;
                            item.Enabled = actionStatus.Enabled;
                            item.Checked = actionStatus.Checked;
                        }

                        // The ShowPages item's submenu is cleared and rebuilt on every opening, so
                        // it always matches the current list of hidden pages.
                        if (actionType == PageActionType.ShowPages)
                        {
                            item.DropDownItems.Clear();
                            foreach (ChartPage hiddenPage in Presenter.GetHiddenPages())
                            {
                                chartPage = hiddenPage;
                                ToolStripMenuItem subItem = new ToolStripMenuItem(hiddenPage.Name, null,
                                    new EventHandler(OnShowPageClick));
                                subItem.Tag = chartPage;
                                item.DropDownItems.Add(subItem);
                            }
                        }
                    }
                }
                menu.Tag = this;
            }
        }

        private void OnPageContextMenuClick(object sender, EventArgs e)
        {
            ToolStripMenuItem item = sender as ToolStripMenuItem;
            if (item != null)
            {
                // The Tag written in LoadContextMenu is parsed back into the action that the
                // presenter performs.
                PageActionType action = MesaUtilsBase.ParseEnumerator<PageActionType>(item.Tag, PageActionType.Invalid);
                Presenter.DoAction(action);
            }
        }

        /// <summary>
        /// Callers use the result without a null check, so every tab key must map to a
        /// ChartPageHelper known to the presenter.
        /// </summary>
        private ChartPageHelper GetHelper(string key)
        {
            return Presenter.GetChartPage(key) as ChartPageHelper;
        }

        /// <summary>
        /// Selects the first displayed tab and loads it directly, since
        /// tabControl_SelectedTabChanged only loads when a previous tab existed.
        /// </summary>
        public void LoadFirstPage()
        {
            if (tabControl.FirstDisplayedTab != null)
            {
                tabControl.FirstDisplayedTab.Selected = true;
                LoadPageIfNeeded(tabControl.FirstDisplayedTab);
            }
        }

        /// <summary>
        /// The helper's HasLoaded flag keeps a page from being built again each time its tab is
        /// selected.
        /// </summary>
        private void LoadPageIfNeeded(UltraTab tab)
        {
            ChartPageHelper helper = GetHelper(tab.Key);
            if (!helper.Presenter.HasLoaded)
            {
                LoadPage(tab, helper);
            }
        }

        /// <summary>
        /// Settles the chart count, trims the stored ids to it, rebuilds the page's controls,
        /// applies splitters, selects the first chart and reloads the charts. LoadSplitters must
        /// follow LoadContainersAndCharts because it walks the container list that method fills.
        /// </summary>
        private void LoadPage(UltraTab tab, ChartPageHelper helper)
        {
            ChartPage page = helper.Presenter.PageInfo;

            Queue<Guid> chartIds = _chartPagesModel.GetChartPageContents(page.ID);
            Queue<int> splitters = _chartPagesModel.GetPageSplitters(page.ID);

            // A positive count already on the page is kept, for example one just set by
            // SetNumberOfCharts; otherwise the count comes from the stored data.
            if (page.NumberOfCharts <= 0) 
            {
                // this is the first time this page is seen in this session
                if (splitters != null)
                {
                    if (chartIds != null)
                    {
                        // The larger of the two stored counts wins: 3 splitters and 5 chart ids
                        // give 5 charts, 3 splitters and 2 ids give 3.
                        if (splitters.Count >= chartIds.Count)
                        {
                            page.NumberOfCharts = splitters.Count;
                        }
                        else if (chartIds.Count > splitters.Count)
                        {
                            page.NumberOfCharts = chartIds.Count;
                        }
                    }
                    else
                    {
                        page.NumberOfCharts = splitters.Count;
                    }
                }
                else if (chartIds != null)
                {
                    page.NumberOfCharts = chartIds.Count;
                }
                // Also reached when both queues are empty, so a page with nothing stored gets
                // DefaultChartNumber charts and DefaultOptions.
                if (page.NumberOfCharts <= 0)
                {
                    page.NumberOfCharts = this.DefaultChartNumber;
                    page.Options = this.DefaultOptions;
                }
            }
            // Stored ids beyond the count are trimmed, preferring to drop blank ids; see
            // AdjustChartList.
            chartIds = AdjustChartList(page.NumberOfCharts, chartIds);

            helper.ClearCharts();
            LoadContainersAndCharts(tab, helper, chartIds);
            LoadSplitters(tab, helper, splitters);
            
            // Depth-first search, so the chart selected is the first one in Controls order,
            // descending through the nested panels.
            ChartView chartToSelect = GetFirstChart(tab.TabPage);
            SetSelectedChart(chartToSelect);

            // Runs last, after the new controls and their chart ids are in place.
            helper.ReloadCharts();
        }
        
        /// <summary>
        /// Loads new charts and new containers onto the specified tab.
        /// </summary>
        private void LoadContainersAndCharts(UltraTab tab, ChartPageHelper helper, Queue<Guid> chartIds)
        {
            // A new list replaces the old one, so LoadSplitters only sees containers created in
            // this pass, in creation order.
            helper.Containers = new List<SplitContainer>();
            List<SplitContainer> containers = helper.Containers;

            ChartPage page = helper.Presenter.PageInfo;
            tab.TabPage.Controls.Clear();
            SplitContainer curContainer = null;
            // Two side-by-side charts share one vertical container. A single chart fills the page
            // directly. Every other count, including 2 without SideBySide, starts from a
            // horizontal root container.
            if (page.NumberOfCharts == 2 && page.Options == ChartPageOptions.SideBySide)
            {
                curContainer = GetSplitContainer(Orientation.Vertical, ref containers);
                tab.TabPage.Controls.Add(curContainer);
                curContainer.Panel1.Controls.Add(GetChart(helper, ref chartIds));
                curContainer.Panel2.Controls.Add(GetChart(helper, ref chartIds));
            }
            else if (page.NumberOfCharts == 1)
            {
                tab.TabPage.Controls.Add(GetChart(helper, ref chartIds));
            }
            else
            {
                curContainer = GetSplitContainer(Orientation.Horizontal, ref containers);
                tab.TabPage.Controls.Add(curContainer);

                // Each empty root panel receives a vertical container holding two charts. When
                // both panels are full, the root is wrapped as Panel1 of a new horizontal root.
                // For 5 charts: Panel1 gets 2, Panel2 gets 2, then a new root is made and its
                // empty Panel2 gets 1 chart after the loop.
                if (page.NumberOfCharts >= 3)
                {
                    //
                    // If we need to still add charts, do that first and then add the rest.
                    //
                    SplitContainer previousContainer = null;
                    for (int count = page.NumberOfCharts - 1; count > 0; count--)
                    {
                        // first add to panel1
                        if (curContainer.Panel1.Controls.Count == 0)
                        {
                            previousContainer = GetSplitContainer(Orientation.Vertical, ref containers);
                            previousContainer.Panel1.Controls.Add(GetChart(helper, ref chartIds));
                            previousContainer.Panel2.Controls.Add(GetChart(helper, ref chartIds));
                            curContainer.Panel1.Controls.Add(previousContainer);
                            // The extra decrement accounts for the second chart added here. Only
                            // the Panel1 branch does this, which is why the counts still come out
                            // right: for 4 charts the loop runs with count 3 and count 1 and
                            // yields 2 + 2 charts.
                            count--;
                        }
                        // then add to panel2
                        else if (curContainer.Panel2.Controls.Count == 0)
                        {
                            previousContainer = GetSplitContainer(Orientation.Vertical, ref containers);
                            previousContainer.Panel1.Controls.Add(GetChart(helper, ref chartIds));
                            previousContainer.Panel2.Controls.Add(GetChart(helper, ref chartIds));
                            curContainer.Panel2.Controls.Add(previousContainer);
                        }
                        // and if they are both full, then split the container
                        else
                        {
                            previousContainer = curContainer;
                            curContainer = GetSplitContainer(Orientation.Horizontal, ref containers);
                            tab.TabPage.Controls.Remove(previousContainer);
                            tab.TabPage.Controls.Add(curContainer);
                            // The old root keeps all its charts and becomes the top half of the
                            // new root, which is now the page's only direct child.
                            curContainer.Panel1.Controls.Add(previousContainer);                                
                        }
                    }
                }

                // Fills any root panel the loop left empty with a single chart; for 2 stacked
                // charts, with no loop, both panels are filled here.
                if (curContainer.Panel1.Controls.Count == 0)
                {
                    curContainer.Panel1.Controls.Add(GetChart(helper, ref chartIds));
                }
                if (curContainer.Panel2.Controls.Count == 0)
                {
                    curContainer.Panel2.Controls.Add(GetChart(helper, ref chartIds));
                }
            }
        }
        
        /// <summary>
        /// If there are more charts saved than we actually need now, then
        /// remove the extra.
        /// </summary>
        private Queue<Guid> AdjustChartList(int chartCount, Queue<Guid> chartIds)
        {
            // if we have more chart ids than we need, then we need to remove what we don't need
            // unless there are blank charts in the list
            if (chartIds != null && chartCount > 0 && chartCount < chartIds.Count)
            {
                // Only up to extraCharts blank ids are dropped, so no more than the original count
                // of ids is ever dequeued. Example: count 2 and ids [A, Empty, B, C] keep A, drop
                // Empty and keep B; C is discarded once two ids are kept.
                int extraCharts = chartIds.Count - chartCount;
                Queue<Guid> adjustedChartIds = new Queue<Guid>(chartCount);
                Guid id;
                while (adjustedChartIds.Count < chartCount)
                {
                    id = chartIds.Dequeue();
                    if (extraCharts > 0 && id == Guid.Empty)
                    {
                        extraCharts--;
                    }
                    else
                    {
                        adjustedChartIds.Enqueue(id);
                    }
                }
                return adjustedChartIds;
            }
            return chartIds;
        }

        /// <summary>
        /// Registers every container in the list so that LoadSplitters can later set its splitter
        /// distance.
        /// </summary>
        private SplitContainer GetSplitContainer(Orientation orientation, ref List<SplitContainer> curContainerList)
        {
            SplitContainer container = new SplitContainer();
            container.Orientation = orientation;
            container.Dock = DockStyle.Fill;

            curContainerList.Add(container);

            return container;
        }

        /// <summary>
        /// Charts take the next stored id in queue order; once the queue is empty or null, the
        /// chart keeps its default ChartId and so is created blank.
        /// </summary>
        private ChartView GetChart(ChartPageHelper helper, ref Queue<Guid> chartIds)
        {
            ChartView chart = new ChartView();
            chart.Dock = DockStyle.Fill;
            // MouseUp on any chart makes it the selected chart through ChartClicked.
            chart.MouseUp += new MouseEventHandler(ChartClicked);

            if (chartIds != null && chartIds.Count > 0)
            {
                chart.ChartId = chartIds.Dequeue();
            }
            
            helper.AddChart(chart);
            return chart;
        }

        private void LoadSplitters(UltraTab tab, ChartPageHelper helper, Queue<int> splitters)
        {
            int splitterDist = 0;
            SplitContainer container = null;
            // Walks the containers in reverse creation order, so the outermost and last-created
            // container takes the first stored distance. For 5 charts the order is new root,
            // second vertical, first vertical, first root.
            for (int i = helper.Containers.Count - 1; i >= 0 ; i--)
            {
                container = helper.Containers[i];
                // Panel1 keeps its size when the container is resized, so the stored distance
                // stays meaningful.
                container.FixedPanel = FixedPanel.Panel1;

                if (splitters != null && splitters.Count > 0)
                {
                    splitterDist = splitters.Dequeue();
                }
                else if (container.Orientation == Orientation.Vertical)
                {
                    // With no stored distance, the splitter is centred; for example, a vertical
                    // container 600 wide gets a distance of 300.
                    splitterDist = container.Width / 2;
                }
                else
                {
                    splitterDist = container.Height / 2;
                }

                int maxDist = (container.Orientation == Orientation.Vertical) ? container.Width : container.Height;
                // A distance that is zero, below Panel1MinSize, or leaving less than Panel2MinSize
                // for Panel2 is skipped, and the container keeps its own splitter position.
                if (splitterDist > 0 && splitterDist >= container.Panel1MinSize &&
                    splitterDist <= (maxDist - container.Panel2MinSize))
                {
                    container.SplitterDistance = splitterDist;
                }
                // The handler is attached only after the distance is set, so this initial
                // placement does not pass through OnSplitterMoved.
                container.SplitterMoved += new SplitterEventHandler(OnSplitterMoved);
            }
        }

        /// <summary>
        /// Records the change against the selected tab's key, not against the tab that raised the
        /// event.
        /// </summary>
        private void NeedToSaveCurrentPage(ChartPageChange changes)
        {
            if (tabControl.SelectedTab != null)
            {
                Presenter.AddPageChange(tabControl.SelectedTab.Key, changes);
            }
        }

        /// <summary>
        /// The helper is built with its key and page info but no tab; AddPage creates the tab for
        /// it.
        /// </summary>
        public IChartPageView NewChartPage(string key, ChartPage pageInfo)
        {
            // create a new ChartPageHelper
            ChartPageHelper helper = new ChartPageHelper(_mesaApi, _mainApp, this.ParentForm, false, true);
            helper.Key = key;
            helper.Presenter.PageInfo = pageInfo;
            return helper;
        }

        public void AddPage(IChartPageView newPage, bool loadImmediately)
        {
            UltraTab tab = null;
            try
            {
                ChartPage pageInfo = newPage.Presenter.PageInfo;
                // EndUpdate sits in the finally block so that the control is not left in update
                // mode if adding or styling the tab throws.
                tabControl.BeginUpdate();

                tab = tabControl.Tabs.Add(newPage.Key, pageInfo.Name);
                // Hidden pages still get a tab, only an invisible one, so HidePage can later show
                // it by key.
                tab.Visible = !pageInfo.Hidden;
                StyleTab(ref tab, pageInfo.IsSystemPage);
            }
            finally
            {
                tabControl.EndUpdate();
            }

            // Without loadImmediately, the page is built when its tab is first selected, through
            // LoadPageIfNeeded.
            if (loadImmediately)
            {
                LoadPage(tab, newPage as ChartPageHelper);

                if (tab != null)
                {
                    tab.Selected = true;
                }
            }
        }

        public void StylePage(IChartPageView page)
        {
            UltraTab tab = tabControl.Tabs[page.Key];
            bool systemTab = page.Presenter.PageInfo.IsSystemPage;
            StyleTab(ref tab, systemTab);
        }

        private void StyleTab(ref UltraTab tab, bool systemTab)
        {
            // System pages are told apart by a SkyBlue background in both the normal and the
            // active appearance.
            tab.Appearance.BackColor = (systemTab) ? Color.SkyBlue : Color.White;
            tab.Appearance.BackGradientStyle = GradientStyle.Vertical;

            tab.Appearance.BorderColor = System.Drawing.Color.Gray;
            tab.Appearance.BorderColor2 = System.Drawing.Color.Gray;
            tab.Appearance.BorderColor3DBase = System.Drawing.Color.Transparent;

            tab.ActiveAppearance.BackColor = (systemTab) ? Color.SkyBlue : Color.White;
            tab.ActiveAppearance.BackGradientStyle = GradientStyle.Vertical;
            tab.ActiveAppearance.FontData.Bold = DefaultableBoolean.True;

            tab.ActiveAppearance.BorderColor = System.Drawing.Color.Gray;
            tab.ActiveAppearance.BorderColor2 = System.Drawing.Color.Gray;
            tab.Appearance.BorderColor3DBase = System.Drawing.Color.Transparent;
            
            ResizeTabWidth(tab);
        }

        /// <summary>
        /// Sizes the tab from its text measured in bold 8pt Arial: a 50 pixel measurement gives
        /// Ceiling(65) + 18 = 83 pixels.
        /// </summary>
        private void ResizeTabWidth(UltraTab tab)
        {
            FontStyle tabstyle = FontStyle.Bold;
            float tabsize = 8;
            Font tabfont = new Font("Arial", tabsize, tabstyle);

            string text = tab.Text;

            SizeF stringsize;
            using (Graphics g = CreateGraphics())
            {
                g.PageUnit = GraphicsUnit.Pixel;
                stringsize = g.MeasureString(text, tabfont);
            }
            tab.FixedWidth = (int)Math.Ceiling(stringsize.Width * 1.30) + 18;
        }

        public void SaveToServer()
        {
            Presenter.SaveToServer();
        }

        /// <summary>
        /// Tab width is recomputed because the fixed width depends on the text.
        /// </summary>
        public void RenamePage(string key, string newName)
        {
            UltraTab tab = tabControl.Tabs[key];
            tab.Text = newName;
            ResizeTabWidth(tab);
        }

        /// <summary>
        /// newText stays empty and false is returned when the dialog is closed with anything other
        /// than OK.
        /// </summary>
        public bool PromptForPageName(string currentText, out string newText)
        {
            newText = string.Empty;

            using (TextInputForm inputForm = new TextInputForm())
            {
                inputForm.InputText = currentText;
                inputForm.Title = "Rename Tab";
                inputForm.Directions = "Enter the new name of the chart page.";

                if (DialogResult.OK == inputForm.ShowDialog(this.ParentForm))
                {
                    newText = inputForm.InputText;
                    return true;
                }
            }
            return false;
        }

        public void ShowMessage(string message)
        {
            MesaUtils.ShowInfoMsg(message);
        }

        public bool AskYesNoQuestion(string question)
        {
            return (DialogResult.Yes == MesaUtils.ShowMsgBoxQuestionYesNo(question, this.ParentForm));
        }

        /// <summary>
        /// Checks edit permission and the MAXNUMBEROFCHARTS limit before growing the page by one
        /// chart. ChartPageOptions.None means a side-by-side page becomes stacked. The Find action
        /// then runs on the first blank chart.
        /// </summary>
        public void AddChart()
        {
            if (tabControl.SelectedTab != null)
            {
                UltraTab tab = tabControl.SelectedTab;
                ChartPageHelper helper = GetHelper(tab.Key);
                if (!helper.Presenter.CanEditPage())  // don't lock the chart here, lock it when the time comes to save.
                {
                    MesaUtils.ShowInfoMsg("You are not authorized to edit this chart page.");
                    return;
                }

                int curNumCharts = helper.Presenter.PageInfo.NumberOfCharts;
                if (curNumCharts >= MAXNUMBEROFCHARTS)
                {
                    MesaUtils.ShowInfoMsg("The maximum number of charts per page has been reached. Try adding another chart page.");
                    return;
                }

                SetNumberOfCharts(tab, curNumCharts + 1, ChartPageOptions.None);
                IChartView blankChart = helper.GetFirstBlankChart();
                helper.Presenter.DoAction(blankChart, ChartActionType.Find);
            }
        }

        public void SetNumberOfCharts(int numberOfCharts, ChartPageOptions options)
        {
            SetNumberOfCharts(tabControl.SelectedTab, numberOfCharts, options);
        }

        /// <summary>
        /// A null tab or a count outside 1 to MAXNUMBEROFCHARTS is ignored without a message.
        /// SavePage runs before the count and options are replaced. LoadPage then keeps the new
        /// positive count and trims the stored chart ids to fit it.
        /// </summary>
        private void SetNumberOfCharts(UltraTab tab, int numberOfCharts, ChartPageOptions options)
        {
            if (tab != null && numberOfCharts > 0 && numberOfCharts <= MAXNUMBEROFCHARTS)
            {
                ChartPageHelper helper = GetHelper(tab.Key);
                if (!helper.Presenter.CanEditPage())  // don't lock the chart here, lock it when the time comes to save.
                {
                    MesaUtils.ShowInfoMsg("You are not authorized to edit this chart page.");
                    return;
                }

                helper.Presenter.SavePage();
                helper.Presenter.PageInfo.NumberOfCharts = numberOfCharts;
                helper.Presenter.PageInfo.Options = options;
                // Marks the page type as changed so the presenter records the new layout.
                helper.Presenter.AddChange(ChartPageChange.PageType);

                //
                // When the number of charts changed, we reset splitter positions (default to center)
                //
                Presenter.PageModel.SaveChartPageSplitters(helper.Presenter.PageInfo.ID, null);

                //
                // This will remove all charts and places new ones.
                //
                LoadPage(tab, helper);
            }
        }

        private void OnSplitterMoved(object sender, SplitterEventArgs e)
        {
            NeedToSaveCurrentPage(ChartPageChange.Splitters);
        }

        /// <summary>
        /// The first selection, with no previous tab, is left to LoadFirstPage or AddPage.
        /// </summary>
        private void tabControl_SelectedTabChanged(object sender, SelectedTabChangedEventArgs e)
        {
            if (e.PreviousSelectedTab != null && e.Tab != null)
            {
                LoadPageIfNeeded(e.Tab);
            }
        }

        private void ChartClicked(object sender, MouseEventArgs e)
        {
            SetSelectedChart(sender as ChartView);
        }

        /// <summary>
        /// Selection is exclusive within the selected tab's page: every chart is deselected before
        /// the given one is selected.
        /// </summary>
        private void SetSelectedChart(ChartView chartToSelect)
        {
            if (chartToSelect != null && tabControl.SelectedTab != null)
            {
                string key = tabControl.SelectedTab.Key;
                ChartPageHelper helper = GetHelper(key);
                helper.DeselectAllCharts();

                chartToSelect.Selected = true;
            }
        }

        /// <summary>
        /// Returns only visible tabs, in VisibleTabs order; the list capacity is based on all tabs.
        /// </summary>
        public List<string> GetPageKeys()
        {
            List<string> keys = new List<string>(tabControl.Tabs.Count);
            for (int i = 0; i < tabControl.VisibleTabs.Count; i++)
            {
                keys.Add(tabControl.VisibleTabs[i].Key);
            }
            return keys;
        }

        public void DoAction(ChartActionType action)
        {
            if (tabControl.SelectedTab != null)
            {
                string key = tabControl.SelectedTab.Key;
                ChartPageHelper helper = GetHelper(key);
                IChartView chart = helper.GetSelectedChart();
                if (chart != null)
                {
                    helper.Presenter.DoAction(chart, action);
                }
            }
        }

        public void DoAction(PageActionType pageAction)
        {
            Presenter.DoAction(pageAction);
        }

        private ChartView GetFirstChart(string tabKey)
        {
            if (tabControl.Tabs.Exists(tabKey))
            {
                UltraTab tab = tabControl.Tabs[tabKey];
                return GetFirstChart(tab.TabPage);
            }
            return null;
        }

        /// <summary>
        /// Recursive depth-first search that returns the first ChartView in Controls order,
        /// descending into any child that has controls of its own; returns null when there is none.
        /// </summary>
        private ChartView GetFirstChart(Control parentControl)
        {
            ChartView chart = null;
            Control controlToCheck;
            for (int i = 0; i < parentControl.Controls.Count; i++)
            {
                controlToCheck = parentControl.Controls[i];
                chart = controlToCheck as ChartView;
                if (chart == null && controlToCheck.Controls.Count > 0)
                {
                    chart = GetFirstChart(controlToCheck);
                }
                if (chart != null)
                {
                    return chart;
                }
            }
            return null;
        }

        public void DeletePage(string key)
        {
            tabControl.Tabs.Remove(tabControl.Tabs[key]);
        }

        /// <summary>
        /// Reloads the charts of the selected page without rebuilding its containers.
        /// </summary>
        public void ReloadCurrentPage()
        {
            if (tabControl.SelectedTab != null)
            {
                ChartPageHelper helper = GetHelper(tabControl.SelectedTab.Key);
                helper.ReloadCharts();
            }
        }

        public void HidePage(string key, bool hidden)
        {
            tabControl.Tabs[key].Visible = !hidden;
        }

        public int GetVisibleChartPages()
        {
            return tabControl.Tabs.VisibleTabsCount;
        }

        /// <summary>
        /// Returns null when no tab is selected.
        /// </summary>
        public string GetSelectedPageKey()
        {
            return (tabControl.SelectedTab != null) ? tabControl.SelectedTab.Key : null;
        }

        /// <summary>
        /// Raised when a user drags a tab, which AllowTabMoving permits; the presenter is told
        /// about the new order.
        /// </summary>
        private void tabControl_TabMoved(object sender, TabMovedEventArgs e)
        {
            Presenter.OnChartPageMoved();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds a docked tab control with a shared controls page, drag-to-move tabs, and TabMoved
        /// and SelectedTabChanged wired to this control's handlers.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabControl = new UltraTabControl();
            this.ultraTabSharedControlsPage1 = new UltraTabSharedControlsPage();
            ((System.ComponentModel.ISupportInitialize)(this.tabControl)).BeginInit();
            this.tabControl.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl
            // 
            this.tabControl.AllowTabMoving = true;
            this.tabControl.Controls.Add(this.ultraTabSharedControlsPage1);
            this.tabControl.Dock = DockStyle.Fill;
            this.tabControl.Location = new Point(0, 0);
            this.tabControl.Name = "tabControl";
            this.tabControl.SharedControlsPage = this.ultraTabSharedControlsPage1;
            this.tabControl.Size = new Size(644, 497);
            this.tabControl.TabIndex = 0;
            this.tabControl.ViewStyle = Infragistics.Win.UltraWinTabControl.ViewStyle.Office2003;
            this.tabControl.TabMoved += new TabMovedEventHandler(this.tabControl_TabMoved);
            this.tabControl.SelectedTabChanged += new SelectedTabChangedEventHandler(this.tabControl_SelectedTabChanged);
            // 
            // ultraTabSharedControlsPage1
            // 
            this.ultraTabSharedControlsPage1.Location = new Point(2, 21);
            this.ultraTabSharedControlsPage1.Name = "ultraTabSharedControlsPage1";
            this.ultraTabSharedControlsPage1.Size = new Size(640, 474);
            // 
            // ChartPageContainerView
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.tabControl);
            this.Name = "ChartContainer";
            this.Size = new Size(644, 497);
            ((System.ComponentModel.ISupportInitialize)(this.tabControl)).EndInit();
            this.tabControl.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
