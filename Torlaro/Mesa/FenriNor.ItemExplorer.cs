/*
 * Connects the main window to the docked item explorer and to ribbon actions that work on the
 * current selection. Email and letter commands read the selected items, and a single selection is
 * merged with a template the user picks. The explorer pane is built as a left dock area whose
 * layout is saved per user ID; an empty loaded layout falls back to a rebuilt default pane. View
 * synchronization maps object IDs to tabular trees in _mapItemExplorerSynch and is steered by
 * _suspendItemExplorerSynch and the one-shot flags SuppressSynchOnce and _viewSychGotoHistory.
 * Other handlers cover the calendar date filter, the duplicate-merge dialogs and restoring the
 * window from minimized using lastWindowState.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Shared;
using Infragistics.Win;
using Infragistics.Win.UltraWinDock;
using Infragistics.Win.UltraWinTabbedMdi;
using Infragistics.Win.UltraWinToolbars;
using Infragistics.Win.UltraWinTabControl;
using Mesa.Properties;
using MesaUI;
using MesaUIMgr;
using MesaUtilities;
using MesaUtilities.Licensing;
using MesaUtils = MesaUtilities.MesaUtils;
using static Mesa.Search;

namespace Mesa
{
  public partial class FenriNor : Form_Treeview, IMainForm
  {
    internal delegate void DelegateToOpenObjectOnMainThread(Guid mesaObjId);
    internal delegate void DelegateToOpenObjectOnMainThread2(LookupRequest lookupReq);
    internal delegate void DelegateToOpenObjectOnMainThread3(LookupData lookupDat);
    internal delegate void DelegateToOpenObjectOnMainThread4(NameGuidType nameType);
    /// <summary>
    /// Matches the signature of ItemExplorerViewSynch so that method can re-invoke itself on the UI
    /// thread through Invoke.
    /// </summary>
    private delegate void ItemExplorerViewSynchCallback(Guid objectID, int objectType);
    private delegate void OnQueryBuilderRun_delegate(QueryBuilder queryBuilder);
    private delegate void TakesGuidDelegate(Guid guid);
    public delegate void UpdateUIWithActiveMesaUIFormInvokeHandler();

    /// <summary>
    /// Adds a recipient for each email address the API returns for the selected items. With exactly
    /// one item selected it can also prefill the body, subject and sender from a template merge. It
    /// stops before creating any form when the API object is null or ShowMailNotConfiguredError
    /// returns true.
    /// </summary>
    internal void SendEmail()
    {
      if (mesaApiUi == null || mesaApiUi.ShowMailNotConfiguredError()) return;
      var emailForm = new EMailForm2(mesaApiUi);
      var lookupData = itemExplorer.GetSelectedItemsAsLookupData();
      // A null selection becomes an empty LookupData so that ToGuidList and Count still work; with
      // zero items no merge runs and the form opens with no recipients.
      if (lookupData == null) lookupData = new LookupData();
      var guidTypes = lookupData.ToGuidList();
      var emails = mesaApiUi.GetEmailAddresses(guidTypes, true);

      if (emails != null)
      {
        for (var i = 0; i < emails.Count; i++)
        {
          emailForm.AddRecipient(emails[i].ToRecipient());
        }
      }


      // Merging needs one target, so a multiple selection gets recipients but an empty body and
      // subject.
      if (lookupData.Count == 1)
      {
        var result = PerformBasicMerge(lookupData[0]);
        if (result != null)
        {
          emailForm.Body = result.HtmlText;
          emailForm.Subject = result.Subject;
          // The sender is replaced only when the merge result carries an address; otherwise the
          // form keeps its default sender.
          if (!string.IsNullOrEmpty(result.EmailAddress)) emailForm.SetSender(result.EmailAddress, result.SenderName);
        }
      }

      NonModalFormOpened(emailForm);
      emailForm.Show();
    }

    /// <summary>
    /// Opens the HTML editor, seeded with merged HTML when the active tree has exactly one selected
    /// row and the user picks a template. Cancelling the template dialog or having no single
    /// selection opens an empty editor.
    /// </summary>
    internal void WriteALetter()
    {
      string previousData = string.Empty;
      var activeTabular = ActiveTabularVirtualTree;
      if (activeTabular != null && activeTabular.SelectedItems.Count == 1)
      {
        // Indexing [0] depends on the Count == 1 check above, which reads the active tree's
        // selection rather than this lookup data.
        var lookupData = itemExplorer.GetSelectedItemsAsLookupData();
        var result = PerformBasicMerge(lookupData[0]);
        if (result != null)
        {
          previousData = result.HtmlText;
        }
      }

      var frm = new HtmlEditor(previousData);
      frm.MesaApiUi = mesaApiUi;
      // A seeded document already has its fields merged, so the field stylesheet is hidden only in
      // that case.
      if (!string.IsNullOrEmpty(previousData)) frm.HideFieldStyleSheet = true;
      NonModalFormOpened(frm);

      frm.Show(this);
    }

    /// <summary>
    /// Returns null for a null item, an empty GuidId or a cancelled template dialog. The dialog
    /// only offers templates for the item's object type, and on OK the chosen ID replaces the -1
    /// placeholder before MailMergeBasic runs.
    /// </summary>
    private MesaUtilities.MergeTemplateInfo PerformBasicMerge(NameGuidType nameType)
    {
      if (nameType != null && nameType.GuidId != Guid.Empty)
      {
        int templateID = -1;
        using (var form = new MesaUI.OpenTemplateView(mesaApiUi))
        {
          form.SingleObjectType = nameType.Type;
          if (form.ShowDialog(this) == DialogResult.OK)
          {
            templateID = form.SelectedTemplateId;
          }
          else
          {
            return null;
          }
        }

        return mesaApiUi.MailMergeBasic(nameType.GuidId, templateID);
      }

      return null;
    }

    /// <summary>
    /// Only Enter ('\r') in one of the two search text boxes starts a search, and each box maps to
    /// its own SearchType; any other key or tool is ignored.
    /// </summary>
    private void OToolKeyPressed(object sender, ToolKeyPressEventArgs e)
    {
      if (e.Tool.Key == "QuickSearch_Text" && e.KeyChar == '\r')
      {
        ribbonBarMgr.ribbonBarSearchMgr.Search_Go(SearchType.QuickSearch);
      }

      if (e.Tool.Key == "Search_Text" && e.KeyChar == '\r')
      {
        ribbonBarMgr.ribbonBarSearchMgr.Search_Go(SearchType.Search);
      }
    }

    private void lblClearList_Click(object sender, EventArgs e)
    {
    }


    /// <summary>
    /// When the tree has focus the selected rows are deleted through the explorer. Otherwise the
    /// active object from GetActiveNameType is deleted, and the tree's rows are refreshed only if
    /// that delete reports success and a tree exists.
    /// </summary>
    internal void RemoveCurrentItem()
    {
      var tabularVirtualTree = ActiveTabularVirtualTree;
      if (tabularVirtualTree != null && tabularVirtualTree.ContainsFocus)
      {
        itemExplorer.DeleteSelectedItems();
      }
      else
      {
        var currNameType = GetActiveNameType();
        if (mesaApiUi.MesaObjectDelete(currNameType))
          tabularVirtualTree?.UpdateRows();
      }
    }

    /// <summary>
    /// Copies entries in list order; an empty list yields an empty LookupData.
    /// </summary>
    internal LookupData ConvertToLookupData(NameGuidType_List list)
    {
      var lookupData = new LookupData();
      foreach (NameGuidType tmpNG in list)
      {
        lookupData.Add(tmpNG);
      }

      return lookupData;
    }


    #region Calendar
    /// <summary>
    /// Creates the ribbon date filter only once, keyed "Schedule_DateFilter". The tool starts
    /// disabled, with wildcards and the range display off. The tool is added to the manager's root
    /// Tools before the Calendar tab's group calls AddTool with its key, because AddTool only
    /// places an instance of an existing root tool. If the tab or group is absent the tool exists
    /// but is not placed on the ribbon, and Initialize still runs last.
    /// </summary>
    private void AddCalendarDateFilter()
    {
      if (!ultraToolbarsManager.Tools.Exists("Schedule_DateFilter"))
      {
        var dateFilter = new DateSelectorCtrlRibbon("Schedule_DateFilter");
        dateFilter.AllowWildCard = false;
        dateFilter.DateRangeSelected += CalendarFilter_DateRangeSelected;
        dateFilter.ParentForm = this;
        dateFilter.PreferredDropDownColumns = 2;
        dateFilter.SharedProps.Category = "Schedule";
        dateFilter.SharedProps.Enabled = false;
        dateFilter.ShowPreviewInRibbon = false;
        dateFilter.ShowDateRange = false;
        dateFilter.FirstDayOfWeek = mesaApiUi.FirstDayOfWeek;

        ultraToolbarsManager.Tools.Add(dateFilter);

        if (ultraToolbarsManager.Ribbon.Tabs.Exists("Calendar"))
        {
          var tab = ultraToolbarsManager.Ribbon.Tabs["Calendar"];
          if (tab.Groups.Exists("Schedule_DisplayOptions"))
          {
            var tool = tab.Groups["Schedule_DisplayOptions"].Tools.AddTool("Schedule_DateFilter");
            tool.InstanceProps.PreferredSizeOnRibbon = RibbonToolSize.Large;
            tool.InstanceProps.MinimumSizeOnRibbon = RibbonToolSize.Large;
          }
        }
        dateFilter.Initialize();
      }
    }

    /// <summary>
    /// Ignores the event when no activity filter is active or when it comes from another tool key.
    /// Relative choices pass direction, amount and unit, while fixed choices pass a range with
    /// explicit start and end dates.
    /// </summary>
    private void CalendarFilter_DateRangeSelected(object sender, DateRangeSelectedEventArgs e)
    {
      var activeControl = ActiveActivityFilter();
      if (activeControl != null && e.ToolKey == "Schedule_DateFilter")
      {
        if (e.IsCustomDate)
        {
          activeControl.SetDateFilterCustom(e.CustomDateDirection, e.CustomDateAmount, e.CustomDateUnit);
        }
        else
        {
          activeControl.SetDateFilter(e.DateRange, e.StartDate, e.EndDate);
        }
      }
    }
    #endregion

    /// <summary>
    /// Returns true when no MDI child is visible, including when there are no children; the first
    /// visible child ends the scan.
    /// </summary>
    public bool AllFormsClosed()
    {
      var value = true;
      for (var i = 0; i < MdiChildren.Length; i++)
      {
        if (MdiChildren[i].Visible)
        {
          value = false;
          break;
        }
      }
      return value;
    }

    /// <summary>
    /// Returns false without loading anything; the item explorer handles result display instead.
    /// </summary>
    public override bool LoadTreeView(NameGuidType_List collection, ResultActions action)
    {
      return false;
    }

    /// <summary>
    /// A search of the ribbon, the query builder or the query browser runs in the item explorer's
    /// current search list.
    /// </summary>
    public override void ItemExplorerRunSearch(int objectType, List<FindObject.Condition> conditions, ResultActions refinement)
    {
      itemExplorer.RunSearch(objectType, conditions, refinement);
    }

    private void TabControl_Treeview1_SelectedTabChanged(object sender, SelectedTabChangedEventArgs e)
    {
    }

    private void TabControl_Treeview1_Enter(object sender, EventArgs e)
    {
    }

    private void TabControl_Treeview1_DragOver(object sender, DragEventArgs e)
    {
    }

    /// <summary>
    /// Returns null unless the API exists and is logged in. Form types are tested in order and the
    /// first match wins. A null result from ImageManager, or a form type with no match, falls back
    /// to the default small image.
    /// </summary>
    private Image GetObjectImage(Form form)
    {
      Image img = null;

      if (mesaApiUi != null && mesaApiUi.LoggedIn)
      {
        if (form is MesaUIForm mesaUIForm)
        {
          img = mesaApiUi.ImageManager.GetImage(mesaUIForm.PluginType, ImageSize.Small);
        }
        else if (form is CalendarForm)
        {
          img = Resources.Calendar_Small;
        }
        else if (form is TaskListForm)
        {
          img = Resources.TaskList_16x16;
        }
        else if (form is ItemListForm)
        {
          img = mesaApiUi.ImageManager.GetImage(((ItemListForm)form).ObjectType, ImageSize.Small);
        }
        else if (form is HomePageForm)
        {
          img = Resources.Home_Large;
        }
        else if (form is MdiChildForm)
        {
          img = Resources.SearchView;
        }

        if (img == null)
        {
          img = mesaApiUi.ImageManager.GetDefaultImage(ImageSize.Small);
        }
      }

      return img;
    }

    private void FenriNor_Shown(object sender, EventArgs e)
    {
      SplashManager.Splash_Stop();
    }

    /// <summary>
    /// Does nothing for a null tab or while synch is suspended, for example during
    /// ItemExplorerCollapse. Selecting the Calendar tab opens the calendar unless a task list form
    /// is active. The Mail Merge, Reports and Admin tabs are filled in by ribbonBarMgr when they
    /// are selected.
    /// </summary>
    private void AfterRibbonTabSelected(object sender, RibbonTabEventArgs e)
    {
      if (e.Tab == null) return;
      if (_suspendItemExplorerSynch) return;

      string key = e.Tab.Key;

      switch (key)
      {
          case "Calendar":
            if (ActiveMdiChild is TaskListForm)
              break;
            ShowCalendar();
            break;
          case "Dashboard":
              ShowDashboard();
              break;
          case "Mail Merge":
              ribbonBarMgr.BuildMailMergeTab();
            break;

          case "Reports":
              ribbonBarMgr.BuildReportsTab();
            break;

          case "Admin":
              ribbonBarMgr.BuildAdminTab();
            break;

          case "Home Page":
              ribbonBarMgr.AddHomePageDateFilter();
            break;
      }
    }

    internal void RunBasicImport()
    {
    }

    #region Item Explorer

    /// <summary>
    /// Registers a new object type in the ribbon galleries based on the schema's bit flags. Every
    /// type goes into the Admin customize gallery. Search galleries are added only when the SEARCH
    /// hide bit is clear, and each New gallery only when its show bit is set. For example, a
    /// showMode with MAIN_NEW set but not RELATE_NEW adds the type to rbNewItem but not
    /// rbRelateNew.
    /// </summary>
    private void OnObjectTypeAdded(int objectType)
    {
      var sObject = mesaApiUi.Schema.ObjectGet(objectType);
      int showMode = sObject.ShowMode;
      int hideMode = sObject.HideMode;

      ribbonBarMgr.ribbonBarSearchMgr.InsertIntoGalleryObjectList(objectType, "Admin_ItemToCustomize");

      // Separate section for search objects
      if ((hideMode & ObjectHide.SEARCH) == 0)
      {
        // Add to quick search
        ribbonBarMgr.ribbonBarSearchMgr.InsertIntoGalleryObjectList(objectType, "QuickSearch_ObjectType", "QuickSearchObjectType");

        // Add to search on
        ribbonBarMgr.ribbonBarSearchMgr.InsertIntoGalleryObjectList(objectType, "Search_ObjectType", "SearchObjectType");

        // Add to search and link
        ribbonBarMgr.ribbonBarSearchMgr.InsertIntoGalleryObjectList(objectType, "rbSearchAndLink");
      }

      if ((showMode & (int)MesaUIMgr.ObjectShow.MAIN_NEW) > 0)
      {
        // Add to new
        ribbonBarMgr.ribbonBarSearchMgr.InsertIntoGalleryObjectList(objectType, "rbNewItem", "rbFileNew");
      }

      if ((showMode & (int)MesaUIMgr.ObjectShow.RELATE_NEW) > 0)
      {
        // Add to new
        ribbonBarMgr.ribbonBarSearchMgr.InsertIntoGalleryObjectList(objectType, "rbRelateNew");
      }
    }

    /// <summary>
    /// Keys have the form "Type.Number", so "Search.3" yields 3; a key without exactly one dot
    /// yields 0, as does a second part ParseInteger cannot read, given the 0 default.
    /// </summary>
    private int ItemExplorerParseTabNumber(string key)
    {
      string[] split = key.Split('.');
      if (split.Length == 2)
      {
        return MesaUtils.ParseInteger(split[1], 0);
      }
      return 0;
    }

    /// <summary>
    /// With useLetterID the number becomes a letter counted from 'A' (65). For example, "Search.2"
    /// gives tabNumber 1, then 'B', then "Search B", while without letters it gives "Search 2". A
    /// key without exactly one dot gives an empty string.
    /// </summary>
    private string ItemExplorerGetTabText(string key, bool useLetterID)
    {
      string[] split = key.Split('.');
      if (split.Length == 2)
      {
        if (useLetterID)
        {
          int tabNumber = this.ItemExplorerParseTabNumber(key) - 1;
          return string.Format("{0} {1}", split[0], Convert.ToChar(65 + tabNumber));
        }
        return string.Format("{0} {1}", split[0], split[1]);
      }
      return string.Empty;
    }

    /// <summary>
    /// Returns the part before the dot, such as "Search" for "Search.3", or an empty string when
    /// the key does not have exactly two parts.
    /// </summary>
    private string ItemExplorerParseTabType(string key)
    {
      string[] split = key.Split('.');
      if (split.Length == 2)
      {
        return MesaUtils.ParseString(split[0]);
      }
      return string.Empty;
    }
    /// <summary>
    /// Ignored for null items or while the app is exiting. If the active MDI form already shows
    /// this object it is activated instead of being opened again.
    /// </summary>
    private void ItemExplorerProcessItem(NameGuidType nameType)
    {
      if (nameType == null || ExitingApp)
        return;

      var activeForm = ActiveMdiChild as MesaUIForm;
      if (activeForm != null && activeForm.ShowingObjectId == nameType.GuidId)
      {
        ActivateForm(nameType.GuidId);
      }
      else
      {
        bool searchBusinessObject = true;
        ShowMesaObject(nameType, searchBusinessObject);
      }
    }

    /// <summary>
    /// Rebuilds the default layout: a new left dock area 234 pixels wide holding the item explorer
    /// pane. It runs when a loaded layout leaves no dock areas.
    /// </summary>
    public void RepairItemExplorer()
    {
      var openPane = new DockableControlPane("ItemExplorer", "Item Explorer", itemExplorer);
      DockAreaPane pane = new DockAreaPane(DockedLocation.DockedLeft);

      pane.DockAreaPane.Size = new System.Drawing.Size(234, pane.Size.Height);
      pane.Panes.Add(openPane);
      ultraDockManager.DockAreas.Add(pane);
    }

    /// <summary>
    /// Adds the default pane first and then loads saved settings, so a saved per-user layout
    /// replaces the default arrangement. Layout stays suspended until all pane and style changes
    /// are done.
    /// </summary>
    private void ItemExplorerCreatePanel()
    {
      SuspendLayout();

      var openPane = new DockableControlPane("ItemExplorer", "Item Explorer", itemExplorer);
      var pane = new DockAreaPane(DockedLocation.DockedLeft);
      pane.DockAreaPane.Size = new System.Drawing.Size(234, pane.Size.Height);
      pane.Panes.Add(openPane);
      ultraDockManager.DockAreas.Add(pane);

      ultraDockManager.WindowStyle = WindowStyle.CompactCaption;

      // Force light style
      ultraDockManager.DragIndicatorStyle = DragIndicatorStyle.Light;
      var appear = new Infragistics.Win.Appearance();
      appear.BackColor = Color.FromArgb(216, 228, 248);
      appear.BackColor2 = Color.FromArgb(191, 219, 255);
      ultraDockManager.DefaultPaneSettings.ActiveCaptionAppearance = appear;

      ItemExplorerLoadSettings();

      // Prevent user from closing item explorer
      ultraDockManager.ShowCloseButton = false;

      ResumeLayout();
    }

    public void ItemExplorerCloseAllTabs()
    {
      if (itemExplorer != null)
        itemExplorer.CloseAllTabs();
    }

    // MapObjectTypeClasses
    public void ItemsExplorerAddObjectTypeMap(Guid objectID, TabularVirtualTree tabularVirtualTree)
    {
      if (objectID != Guid.Empty)
      {
        if (_mapItemExplorerSynch.ContainsKey(objectID))
          _mapItemExplorerSynch.Remove(objectID);

        _mapItemExplorerSynch.Add(objectID, tabularVirtualTree);
      }
    }

    public void ItemsExplorerRemoveObjectTypeMap(Guid objectID)
    {
      if (objectID != Guid.Empty && _mapItemExplorerSynch.ContainsKey(objectID))
        _mapItemExplorerSynch.Remove(objectID);
    }

    // methods
    public void ItemExplorerViewSynch(Guid objectID, int objectType)
    {
      if (InvokeRequired)
      {
        var d = new ItemExplorerViewSynchCallback(ItemExplorerViewSynch);
        Invoke(d, new object[] {objectID, objectType});
        return;
      }

      if (_suspendItemExplorerSynch)
        return;

      // Don't track search as they are embedded in the Item Explorer
      if (SuppressSynchOnce || objectType == ((int)MesaUIMgr.ObjectTypes.SEARCH))
      {
        // The flag is cleared even when the skip came from a search object, so a suppression set
        // beforehand is used up by that call.
        SuppressSynchOnce = false; // Reset
        return;
      }

      if (_viewSychGotoHistory)
      {
        _viewSychGotoHistory = false; // Reset
        ItemExplorer.GotoHistoryTab(objectType, true);
        return;
      }

      if (objectID == Guid.Empty)
        return;

      if (_mapItemExplorerSynch.ContainsKey(objectID))
      {
        TabularVirtualTree tmp = _mapItemExplorerSynch[objectID];
        if (tmp != null)
        {
          // A false result means the mapped tree can no longer be shown, so the stale entry is
          // dropped before falling back to the history tab.
          if (ItemExplorer.ShowTabularVirtualTree(tmp))
            return;

          // Else clean up mapping
          _mapItemExplorerSynch.Remove(objectID);
          ItemExplorer.GotoHistoryTab(objectType, false);
        }
        else
        {
          ItemExplorer.GotoHistoryTab(objectType, false);
        }
      }
      else
      {
        ItemExplorer.GotoHistoryTab(objectType, false);
      }
    }

    // properties
    public MesaApi.TabularViewSize ItemExplorerViewSize
    {
      get
      {
        // Reports Normal when the explorer does not exist.
        return itemExplorer?.ViewSize ?? MesaApi.TabularViewSize.Normal;
      }
    }

    /// <summary>
    /// Item list forms get their ProcessItem and PropertiesChanged events wired to the explorer
    /// before being docked, so clicks in a docked list reach the explorer. Nothing happens when the
    /// explorer is null.
    /// </summary>
    public void ItemExplorerDockForm(Form form)
    {
      if (itemExplorer != null)
      {
        // open item explorer for clicks
        if (form is ItemListForm)
        {
          ((ItemListForm)form).ProcessItem += new TabularVirtualTree.ProcessItemEventHandler(itemExplorer.OnProcessItem);
          ((ItemListForm)form).PropertiesChanged += new EventHandler(itemExplorer.OnPropertiesChanged);
        }

        itemExplorer.DockListForm(form);
      }
    }

    public ItemListForm ItemExplorerGetCurrentSearchList()
    {
      if (itemExplorer != null)
        return itemExplorer.GetCurrentSearchView();
      return null;
    }

    /// <summary>
    /// The collection is first uploaded to get a result set ID, and the tree then shows the results
    /// by that ID rather than from the collection.
    /// </summary>
    private void ItemExplorerDisplayItems(string context, int objectType, NameGuidType_List collection, ResultActions action, bool expandFirstNode)
    {
      Guid id = mesaApiUi.ReportingUploadResults(objectType, collection);
      itemExplorer.ShowInTree(context, objectType, id, expandFirstNode);
    }

    public void ItemExplorerCopyToClipboard()
    {
      if (itemExplorer != null)
        itemExplorer.CopyToClipboard();
    }

    public void ItemExplorerShowProperties()
    {
      if (itemExplorer != null)
        itemExplorer.ShowProperties();
    }

    public string ItemExplorerGetSelectedObjectListAsGuids()
    {
      return itemExplorer.GetSelectedObjectListAsGuids();
    }

    public List<Guid> GetSelectedObjectListAsGuidList()
    {
      return itemExplorer.GetSelectedObjectListAsGuidList();
    }

    /// <summary>
    /// Returns -1 when no tree is active, which callers can tell apart from a tree with zero
    /// selected rows.
    /// </summary>
    public int ItemExplorerGetSelectedCount()
    {
      var virtualTree = ActiveTabularVirtualTree;
      if (virtualTree != null)
        return virtualTree.SelectedItems.Count;
      return -1;
    }

    /// <summary>
    /// Returns 0 when no tree is active, as for an empty tree.
    /// </summary>
    public int ItemExplorerGetItemCount()
    {
      var virtualTree = ActiveTabularVirtualTree;
      return virtualTree?.RowCount ?? 0;
    }

    /// <summary>
    /// Returns Guid.Empty when no tree is active.
    /// </summary>
    public Guid ItemExplorerGetResultsID()
    {
      var virtualTree = ActiveTabularVirtualTree;
      return virtualTree?.ResultsetID ?? Guid.Empty;
    }

    /// <summary>
    /// Returns -1 when no tree is active.
    /// </summary>
    public int ItemExplorerGetObjectType()
    {
      var virtualTree = ActiveTabularVirtualTree;
      return virtualTree?.ObjectType ?? -1;
    }

    public NameGuidType ItemExplorerGetNameGuidType(Infralution.Controls.VirtualTree.Row row)
    {
      return itemExplorer.GetNameGuidType(row);
    }

    /// <summary>
    /// Requires an active tree, because ActiveTabularVirtualTree is dereferenced without a null
    /// check. Each selected row has its children refreshed.
    /// </summary>
    public void ItemExplorerUpdateSelectedItems()
    {
      foreach (Infralution.Controls.VirtualTree.Row row in ActiveTabularVirtualTree.SelectedRows)
      {
        // Fix #46608 When changing a field value inside Item Explorer in the Right Panel,
        // the Actvity Perspecitve on the bottom right panel does not refresh
        row.UpdateChildren(true, false);
      }
    }

    /// <summary>
    /// Null when the explorer has not been created or has no active tree.
    /// </summary>
    public TabularVirtualTree ActiveTabularVirtualTree
    {
      get
      {
        TabularVirtualTree value = null;
        if (itemExplorer != null)
          value = itemExplorer.ActiveTabularVirtualTree;
        return value;
      }
    }

    public LookupData ItemExplorerGetSelectedItemsAsLookupData()
    {
      return itemExplorer.GetSelectedItemsAsLookupData();
    }

    public NameGuidType ItemExplorerGetFirstSelectedNameGuidType()
    {
      return itemExplorer.GetFirstSelectedNameGuidType();
    }

    /// <summary>
    /// Undocks the explorer pane and turns it into an MDI child, so it is shown as a tabbed
    /// document. Nothing happens when the control has no pane.
    /// </summary>
    public void ItemExplorerExpand()
    {
      var openPane = ultraDockManager.PaneFromControl(itemExplorer);
      if (openPane != null)
      {
        openPane.Dock(false);
        openPane.IsMdiChild = true;
      }
    }

    /// <summary>
    /// Reverses ItemExplorerExpand by clearing IsMdiChild and re-docking. The finally block makes
    /// sure synch resumes even if docking throws.
    /// </summary>
    public void ItemExplorerCollapse()
    {
      // When calling collapse we don't want OnTabSelected raised. We can't lock
      // the RibbonBarMgr because there is toolbar code that needs to run.
      SuspendItemExplorerSynch();

      try
      {
        var openPane = ultraDockManager.PaneFromControl(itemExplorer);
        if (openPane != null)
        {
          openPane.IsMdiChild = false;
          openPane.Dock(true);
        }
      }
      finally
      {
        ResumeItemExplorerSynch();
      }
    }

    /// <summary>
    /// True only when the explorer has a pane that is not an MDI child; a missing pane counts as
    /// not docked.
    /// </summary>
    public bool ItemExplorerIsDocked()
    {
      var pane = ultraDockManager.PaneFromControl(itemExplorer);
      if (pane != null)
      {
        // is docked if not an mdi child
        if (!pane.IsMdiChild)
          return true;
        return false;
      }
      return false;
    }

    /// <summary>
    /// Looks for the per-user layout file in the app data directory, then in the application path.
    /// The fallback path is returned even if that file is missing too, so callers must still check
    /// that it exists.
    /// </summary>
    private string ItemExplorerGetSettingsFullFileName()
    {
      string fileName = string.Format(@"{0}\{1}_{2}.xml", MesaUtils.GetAppDataDirectory(), "ItemExplorerSettings",
        mesaApiUi.MyInformation.UserId);
      if (!System.IO.File.Exists(fileName))
      {
        fileName = string.Format(@"{0}\{1}_{2}.xml", MesaUtilities.MesaUtils.GetAppPath(), "ItemExplorerSettings", mesaApiUi.MyInformation.UserId);
      }
      return fileName;
    }

    /// <summary>
    /// Always writes to the app data directory, wherever the layout was loaded from. Errors are
    /// passed to the exception handler, not thrown.
    /// </summary>
    private void ItemExplorerSaveSettings()
    {
      try
      {
        if (ultraDockManager != null)
        {
          string fileName = string.Format(@"{0}\{1}_{2}.xml", MesaUtils.GetAppDataDirectory(), "ItemExplorerSettings", mesaApiUi.MyInformation.UserId);
          ultraDockManager.SaveAsXML(fileName);
        }
      }
      catch (Exception ex)
      {
        CustomExceptionHandler.HandleException(ex);
      }
    }

    /// <summary>
    /// With no file, or a layout that contains no dock areas, the default pane is rebuilt so the
    /// explorer is never left without a dock area. Load errors are reported, not thrown.
    /// </summary>
    private void ItemExplorerLoadSettings()
    {
      try
      {
        string fileName = ItemExplorerGetSettingsFullFileName();
        if (System.IO.File.Exists(fileName))
          ultraDockManager.LoadFromXML(fileName);

        if (ultraDockManager.DockAreas.Count == 0)
          RepairItemExplorer();
      }
      catch (Exception ex)
      {
        CustomExceptionHandler.HandleException(ex);
      }
    }
    #endregion


    #region "Process Duplicates"
    /// <summary>
    /// Chains three modal dialogs: find settings, workbench and merge. Each step runs only if the
    /// previous one returns OK. The settings must have an object type above 0 and non-empty field
    /// arguments. The workbench's edited settings replace the original ones before the merge.
    /// </summary>
    internal void FindDuplicates()
    {
      using (var form = new DuplicatesFindForm(mesaApiUi))
      {
        if (form.ShowDialog(this) == DialogResult.OK)
        {
          DuplicateChecking settings = form.DuplicateSettings;
          if (settings != null && settings.ObjectType > 0 && !string.IsNullOrEmpty(settings.DuplicateFieldArgs))
          {
            using (DuplicatesWorkbench workData = new DuplicatesWorkbench(mesaApiUi, settings))
            {
              if (workData.ShowDialog(this) == DialogResult.OK)
              {
                settings = workData.DuplicateSettings;
                using (PerformMerge form2 = new PerformMerge(mesaApiUi, settings))
                {
                  form2.ShowDialog(this);
                }
              }
            }
          }
        }
      }
    }
    #endregion // Process Duplicates

    /// <summary>
    /// When the user switches to a different MDI tab while the item explorer control is active in
    /// the current child, the explorer is collapsed back into its dock first.
    /// </summary>
    private void ultraTabbedMdiManager1_TabSelecting(object sender, CancelableMdiTabEventArgs e)
    {
      if (ActiveMdiChild != e.Tab.Form)
      {
        var ctrl = ActiveMdiChild as MdiChildForm;
        if (ctrl != null && ctrl.ActiveControl is ItemExplorerCtrl)
        {
          ItemExplorerCollapse();
        }
      }
    }

    /// <summary>
    /// Registers a non-modal form with the shared form cache; the email and letter forms above are
    /// registered just before they are shown.
    /// </summary>
    public void NonModalFormOpened(Form openedForm)
    {
      MesaUIFormCache.Singleton.AddNonModalForm(openedForm);
    }

    private void FenriNor_Resize(object sender, EventArgs e)
    {
      // Don't save minimized state since you will always want to go back to the correct size
      if (WindowState != FormWindowState.Minimized)
      {
        lastWindowState = WindowState;
      }
    }

    /// <summary>
    /// Brings the window back to the front. A minimized window is restored to its last
    /// non-minimized state, or maximized when the remembered state is also Minimized. A hidden form
    /// is shown before it is activated.
    /// </summary>
    void ShowTorlaro()
    {
      if (WindowState == FormWindowState.Minimized)
      {
        if (lastWindowState != FormWindowState.Minimized)
        {
          WindowState = lastWindowState;
        }
        else
        {
          WindowState = FormWindowState.Maximized;
        }
      }

      // Make form visible, activate and bring to front
      if (!Visible)
      {
        Show();
      }

      Activate();
    }
  }
}
