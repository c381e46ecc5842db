/*
 * Drives the main form's Infragistics ribbon. It builds or adjusts the reports, mail merge, admin,
 * quick bar and home page option groups, and shows and selects the contextual tab that matches the
 * active form or item type. It also routes ribbon tool keys to the active plugin, dashboard, home
 * page, security dialog or query dialogs. The constructor captures the main form's toolbar manager
 * and API object, and RibbonBar_Init, after login, wires the search manager and fills the quick
 * bar. currentContextTab is shared by the set, select and close methods for context tabs.
 * ignoreSecurityEvents makes ProcessSecurityChange skip tool changes that the security update
 * methods make themselves.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Text;
using System.IO;

using MesaUtilities;
using MesaUI;
using MesaApi;
using FindObject;
using Infragistics.Win.UltraWinToolbars;
using Infragistics.Win;
using static Mesa.Search;

namespace Mesa
{
	/// <summary>
	/// Holds no ribbon layout of its own: every tab, group and tool it touches is looked up by key
	/// in the main form's toolbar manager, so renaming a key in the designer silently disables the
	/// matching branch here.
	/// </summary>
	public class RibbonBarMgr
	{
		BackgroundWorker _alertsWorker;

		/// <summary>
		/// Raised only while UpdateRibbonSecurity writes security tool states;
		/// ProcessSecurityChange returns without acting while it is true.
		/// </summary>
		private bool ignoreSecurityEvents = false;
		internal bool showingNewBlankForm = false;
		/// <summary>
		/// Key of the gallery item last shown on the rbNewItem button, set by
		/// RibbonBar_NewItem_Icon_Update.
		/// </summary>
		internal string ribbonBar_CurrentNewItemKey = "";

		private FenriNor mainForm;
		private UltraToolbarsManager ultraToolbarsManager;
		private MesaApiUi mesaApiUi;
		/// <summary>
		/// Tab shown for the current item type; RibbonBar_SelectTab selects it and the next
		/// SetContextTab call hides it when another key replaces it.
		/// </summary>
		internal RibbonTab currentContextTab = null;
		public RibbonBarSearchMgr ribbonBarSearchMgr;
		/// <summary>
		/// Single non-modal query builder window; null when none is open, reset by its FormClosed
		/// handler.
		/// </summary>
		private QueryBuilder queryBuilder;

		/// <summary>
		/// Returns the stored HomePage registry flag for a column. It is true when no value is
		/// stored, and true is also the default handed to ParseBoolean, so only a stored value that
		/// parses as false hides a column.
		/// </summary>
		private bool ReadColumnSetting(string columnname)
		{
			string value = string.Empty;
			bool b = true;

			// value is filled by reference only when the key exists; otherwise b keeps its
			// default.
			if (mesaApiUi.RegistryGetKeyValue("HomePage", columnname, ref value))
			{
				b = MesaUtilsBase.ParseBoolean(value, true);
			}
			return b;
		}

		/// <summary>
		/// Sets the initial checked state of the four home page column toggles from the registry;
		/// any toggle missing from the toolbar manager is skipped.
		/// </summary>
		private void Initialize_HomePageTab()
		{
			ToolBase tool = null;
			
			//
			// Homepage tab
			//
			//Home Page_Type
			if (mainForm.GetToolBase("HomePageColumn_Type", out tool))
			{
				(tool as StateButtonTool).InitializeChecked(ReadColumnSetting("Type"));
			}
			//Home Page_Contact
			if (mainForm.GetToolBase("HomePageColumn_Contact", out tool))
			{
				(tool as StateButtonTool).InitializeChecked(ReadColumnSetting("Contact"));
			}
			//Home Page_Company
			if (mainForm.GetToolBase("HomePageColumn_Company", out tool))
			{
				(tool as StateButtonTool).InitializeChecked(ReadColumnSetting("Company"));
			}
			//Home Page_CompanyPhone
			if (mainForm.GetToolBase("HomePageColumn_CompanyPhone", out tool))
			{
				(tool as StateButtonTool).InitializeChecked(ReadColumnSetting("CompanyPhone"));
			}
		}

		
		/// <summary>
		/// Copies the toolbar manager and API references from the form at construction time, so
		/// both must already be set on the form and a later reassignment there is not seen here.
		/// </summary>
		public RibbonBarMgr(FenriNor _mainForm)
		{
			mainForm           = _mainForm;
			ribbonBarSearchMgr = new RibbonBarSearchMgr(SearchType.DualSearch);//default combo search type
			ribbonBarSearchMgr.Owner = mainForm;
			// The search manager is created here but only receives these references in
			// RibbonBar_Init, after login.
			ultraToolbarsManager = mainForm.ultraToolbarsManager;
			mesaApiUi = mainForm.mesaApiUi;
		}

		/// <summary>
		/// Dashboard_Show opens the dashboard itself; every other dashboard key is handed to the
		/// dashboard form if one exists and is otherwise dropped.
		/// </summary>
		internal void ProcessKey_Dashboard(string key)
		{
			if (key == "Dashboard_Show")
			{
				mainForm.ShowDashboard();
				return;
			}
			//  all other dashboard keys are processed by the dashboard form
			DashboardForm dashForm = mainForm.GetDashboardForm();
			// No dashboard form open means the key has nothing to act on.
			if (dashForm != null)
			{
				dashForm.ProcessKey(key);
			}
		}
		/// <summary>
		/// Maps chart ribbon keys to chart actions on the active chart plugin; unknown keys do
		/// nothing.
		/// </summary>
		internal void ProcessKey_Charts(string key)
		{
			//  Chart specific actions can come from the tab or by shortcut keys. We will not disable all these keys unless there is an active
			// chart form.
			Plugin_Chart chartForm = mainForm.ActivePlugin() as Plugin_Chart;
			
			// Without an active chart plugin every chart key is ignored, including ones arriving
			// from shortcut keys.
			if (chartForm == null)
			{
				return;
			}

			if (key == "Chart_Customize")
			{
				chartForm.DoAction(ChartActionType.cgTreeListView_CustomizeList);
			}
			else if (key == "Chart_ShowAllColumns")
			{
				chartForm.DoAction(ChartActionType.cgTreeListView_ShowAllColumns);
			}
			else if (key == "Chart_ShowColumnValues")
			{
				chartForm.DoAction(ChartActionType.cgTreeListView_ShowColumnValues);
			}
		}

		
		#region Context Tabs...

		/// <summary>
		/// Shows the tab named by key for an item type, fills in its captions and tools, records it
		/// as currentContextTab, selects it where appropriate and hides the previous contextual
		/// tab. Example: moving from Contact to Calendar takes Calendar from the ordinary tab list,
		/// hides Contact because it belongs to a contextual group and differs by key, and hides the
		/// whole Context group because Calendar has no group.
		/// </summary>
		internal void RibbonBar_Tabs_SetContextTab(string key,int ItemType)
		{
			try
			{
				RibbonTab newContextTab = null;
				RibbonTab lastContext   = currentContextTab;


				// Without the "Context" contextual group nothing is shown or hidden.
				ContextualTabGroup contextGroup = mainForm.ultraToolbarsManager.Ribbon.ContextualTabGroups["Context"];
				if (contextGroup == null)
				{
					return;
				}

				// Calendar and Dashboard live among the normal ribbon tabs, every other key inside
				// the contextual group.
				if ((key == "Calendar") || (key == "Dashboard")) 
				{
					newContextTab = mainForm.ultraToolbarsManager.Ribbon.Tabs[key];
				}
				else
				{
					newContextTab = contextGroup.Tabs[key];
				}


				// Made visible before initializing and selecting, since a hidden tab cannot become
				// the selected tab.
				newContextTab.Visible = true;
				InitializeContextTab(ItemType, ref newContextTab);

				currentContextTab = newContextTab;

				// On the home page's first showing the tab is not selected here; the form's
				// ContextSet flag is set so the form selects it when shown.
				if ((ItemType == (int)MesaTypes.HomePage) && (HomePageForm.NotShownBefore))
				{
					// don't select the tab until the form is shown -- form will set tab
					HomePageForm homePageForm = null;
					mainForm.ActiveHomePageForm(ref homePageForm);
					if (homePageForm != null)
					{
						homePageForm.ContextSet = true;
					};
				}
				else
				{
					// Selection depends on whether the active form has already claimed its
					// context, see RibbonBar_SelectTab.
					RibbonBar_SelectTab(ItemType);
				}


				//
				//  Hide the last tab
				//
				if ((lastContext != null) && (lastContext.Key != key))
				{
					// Only tabs inside a contextual group are hidden; Calendar and Dashboard stay
					// visible when another key takes over.
					if (lastContext.ContextualTabGroup != null)
						lastContext.Visible = false;
				}


				// The contextual group header stays visible only when the new tab belongs to it.
				contextGroup.Visible = (newContextTab.ContextualTabGroup != null);
			}
			catch (Exception er)
			{
				CustomExceptionHandler.HandleException(er);
			}
		}
		
		/// <summary>
		/// Sets captions and tags on a context tab from the schema's singular name for itemType,
		/// adds a Change Tracking group where needed, and retints the Actions group tools with the
		/// type's images. Groups and tools not present on the tab are skipped.
		/// </summary>
		private void InitializeContextTab(int itemType, ref RibbonTab tab)
		{
			RibbonGroup group;
			ToolBase tool;

			//
			// Set tab and group captions 
			//
			string display = mesaApiUi.Schema.ObjectSingularNameGet(itemType);

			// CALENDAR context tab is cleared already
			if (tab.Key != "Calendar") 
			{
				// An empty schema name keeps the tab's existing caption, but the tag is still set
				// so handlers can read the item type from the tab.
				if (!string.IsNullOrEmpty(display))
				{
					tab.Caption = display;
				}
				tab.Tag = itemType;
			}


			//
			//  Home Page tab
			//
			if (tab.Key == "Home Page")
			{
				Initialize_HomePageTab();
			}

			// Change Tracking is added at most once per tab because of the Exists check, so
			// repeated activations do not stack groups.
			if ((tab.Key != "Calendar") && (tab.Key != "Home Page") && (tab.Key != "Dashboard"))
			{
				//  Add the change tracking group for all except calendar, home page and dashboard
				if (!tab.Groups.Exists("ChangeTracking"))
				{
					// ViewChanges is created as a new tool each time a tab first gets this group.
					group = new RibbonGroup("ChangeTracking");
					group.Caption = "Change Tracking";

					tool = new ButtonTool("ViewChanges");
					tool.SharedProps.Caption = "View Changes";
					tool.InstanceProps.MinimumSizeOnRibbon = RibbonToolSize.Normal;
					tool.InstanceProps.PreferredSizeOnRibbon = RibbonToolSize.Large;
					tool.InstanceProps.AppearancesLarge.Appearance.Image = Mesa.Properties.Resources.AuditLogView;
					tool.InstanceProps.AppearancesSmall.Appearance.Image = Mesa.Properties.Resources.AuditLogView;

					group.Tools.AddRange(new ToolBase[] { tool });
					tab.Groups.Add(group);
				}
			}


			//
			//Current Item
			//
			if (tab.Groups.Exists("CurrentItemActions"))
			{
				// With an empty schema name the caption becomes just "Current ".
				group = tab.Groups["CurrentItemActions"];
				group.Caption = "Current " + display;
			}


			//
			//Actions
			//
			if (tab.Groups.Exists("Actions"))
			{
				group = tab.Groups["Actions"];

				//
				// New
				//
				if (group.Tools.Exists("NewItemByTag"))
				{
					// The item type goes into the tool's instance tag so the shared NewItemByTag
					// handler knows which type to create for this tab.
					tool    = group.Tools["NewItemByTag"];
					tool.InstanceProps.AppearancesLarge.Appearance.Image  =  mesaApiUi.ImageManager.GetImage(itemType,MesaUtilities.ImageSize.Large);
					tool.InstanceProps.AppearancesSmall.Appearance.Image  =  mesaApiUi.ImageManager.GetImage(itemType,MesaUtilities.ImageSize.Small);
					tool.InstanceProps.Caption  = "New";
					tool.InstanceProps.Tag = itemType;
				}

				//
				// Attach Note
				//
				if (group.Tools.Exists("AddNote"))
				{
					tool = group.Tools["AddNote"];
					tool.InstanceProps.AppearancesLarge.Appearance.Image  =  mesaApiUi.ImageManager.GetImage((int)MesaTypes.Notes, ImageSize.Large);
					tool.InstanceProps.AppearancesSmall.Appearance.Image  =  mesaApiUi.ImageManager.GetImage((int)MesaTypes.Notes, ImageSize.Small);
					tool.InstanceProps.Caption = "Add " + mesaApiUi.Schema.ObjectSingularNameGet((int)MesaTypes.Notes);
				}

				//
				//   Attach Attachment
				//
				if (group.Tools.Exists("AddAttachment"))
				{
					tool  = group.Tools["AddAttachment"];
					tool.InstanceProps.AppearancesLarge.Appearance.Image = mesaApiUi.ImageManager.GetImage((int)MesaTypes.Attachment, ImageSize.Large);
					tool.InstanceProps.AppearancesSmall.Appearance.Image = mesaApiUi.ImageManager.GetImage((int)MesaTypes.Attachment, ImageSize.Small);
					tool.InstanceProps.Caption = "Add " + mesaApiUi.Schema.ObjectSingularNameGet((int)MesaTypes.Attachment);
				}
				

				//
				// Search
				//
				if (group.Tools.Exists("SearchByTag"))
				{
					// Search and Custom View tools are shared keys too; the instance tag carries
					// the item type.
					tool   = group.Tools["SearchByTag"];
					tool.InstanceProps.Caption = "Search";
					tool.InstanceProps.Tag = itemType;
				}

				//
				// View  NOTE  'List'....
				//
				if (group.Tools.Exists("ListByTag"))
				{
					tool   = group.Tools["ListByTag"];
					tool.InstanceProps.Caption = "Custom View";
					tool.InstanceProps.Tag = itemType;
				}
			}
		}

		/// <summary>
		/// Selects currentContextTab unless the active form already owns its context. Each form
		/// type has a ContextSet flag: the first call for that form sets it and selects the tab,
		/// later calls cancel the selection unless the ribbon is currently on a contextual tab.
		/// This keeps a user's chosen normal tab in place when focus returns to a form.
		/// </summary>
		private void RibbonBar_SelectTab(int ItemType)
		{

			//
			//  Forcing a tab change on all forms messes shortcut keys lists
			//
			if (currentContextTab != null)
			{
				// When no matching active form is found bCancel stays false and the tab is
				// selected.
				bool bCancel = false;
				switch (ItemType)
				{
					case (int)MesaTypes.Calendar:
						CalendarForm calendarForm = null;
						if (mainForm.ActiveCalendarForm(ref calendarForm))
						{
							// The first activation claims the context; later ones leave tab choice
							// to the user.
							if (calendarForm.ContextSet == false)
							{
								calendarForm.ContextSet = true;
							}
							else
							{
								bCancel = true;
							}
						}
						break;
					case (int)MesaTypes.TaskList:
						TaskListForm taskListForm = null;
						if ((mainForm.ActiveTaskListForm(ref taskListForm) != false) && !taskListForm.ContextSet)
						{
							
							if (taskListForm.ContextSet == false)
							{
								taskListForm.ContextSet = true;
							}
							else
							{
								bCancel = true;
							}
						}
						break;
					case (int)MesaTypes.HomePage:
						HomePageForm homePageForm = null;
						if (mainForm.ActiveHomePageForm(ref homePageForm) != false)
						{
							
							if (homePageForm.ContextSet == false)
							{
								homePageForm.ContextSet = true;
							}
							else
							{
								bCancel = true;
							}
						}
						break;
					// Dashboard is shown instead of switching tabs, and the selection is
					// cancelled.
					case (int)MesaTypes.Dashboard:
						mainForm.ShowDashboard();
						bCancel = true;
						break;
					default:
						MesaUIForm uiForm = null;
						// For item forms the flag is only consulted when the active form's plugin
						// type matches the requested type.
						if (mainForm.ActiveMesaUIForm(ref uiForm) && (uiForm.PluginType == ItemType))
						{
							
							if (uiForm.ContextSet == false)
							{
								uiForm.ContextSet = true;
							}
							else
							{
								bCancel = true;
							}
						}
						break;
				}

				// Even a cancelled selection moves to the new context tab when the ribbon is
				// currently on some contextual tab, so one item's context tab is replaced by the
				// next one's.
				if ((!bCancel) || (ultraToolbarsManager.Ribbon.SelectedTab.ContextualTabGroup != null))
				{
					ultraToolbarsManager.Ribbon.SelectedTab = currentContextTab;
				}
			}
		}
		#endregion

		#region RibbonBar Initializing...

		/// <summary>
		/// Skipped while the application exits and before login. After login it gives the search
		/// manager its references before calling Init, then rebuilds the quick bar.
		/// </summary>
		public void RibbonBar_Init()
		{
			if (FenriNor.ExitingApp)
				return;

			if (mainForm.mesaApiUi.LoggedIn)
			{
				// These assignments must precede Init, which relies on them.
				ribbonBarSearchMgr.ultraToolbarsManager = ultraToolbarsManager;
				ribbonBarSearchMgr.mesaApiUi = mesaApiUi;
				ribbonBarSearchMgr.Form_Search = mainForm;
				ribbonBarSearchMgr.Init();

				RibbonBar_QuickBar_Init();
			}
		}

		/// <summary>
		/// Creates the home page date range tool once, registers it with the toolbar manager,
		/// places it in a new "Activity Date Range" group on the Home Page tab and initializes it.
		/// The Exists guard makes repeat calls do nothing.
		/// </summary>
		public void AddHomePageDateFilter()
		{
			//Add the date selection tool to url toolbar to display and switch the date options on the acivity page

			if(!mainForm.ultraToolbarsManager.Tools.Exists("HomePageDateFilter"))
			{
				//00. Create new control
				DateSelectorCtrlRibbon dateCtrl = new DateSelectorCtrlRibbon("HomePageDateFilter");

				// Selected ranges reach HomePageDateRangeSelected through this event.
				dateCtrl.AllowWildCard = false;

				dateCtrl.DateRangeSelected += new DateRangeSelectedEventHandler(HomePageDateRangeSelected);
				dateCtrl.ParentForm = mainForm;
				dateCtrl.PreferredDropDownColumns = 2;
				dateCtrl.SharedProps.Category = "Schedule";
				dateCtrl.SharedProps.Enabled = true;
				dateCtrl.ShowPreviewInRibbon = false;
				dateCtrl.ShowDateRange = false;
				dateCtrl.FirstDayOfWeek = mesaApiUi.FirstDayOfWeek;

				// The tool must be registered with the manager before AddTool can place an
				// instance of it by key in a group.
				mainForm.ultraToolbarsManager.Tools.Add(dateCtrl);

				//The tools are already added to the appropriate ribbons and groups so lets add the date selector tool
				if (mainForm.ultraToolbarsManager.Ribbon.Tabs.Exists("Home Page"))
				{
					//Get the home page tab
					RibbonTab tab = mainForm.ultraToolbarsManager.Ribbon.Tabs["Home Page"];

					//Create the "Display Options" ribbon group
					RibbonGroup ribbonGroup = new RibbonGroup("HomePageDisplayOptions");
					ribbonGroup.Caption = "Activity Date Range";
					tab.Groups.Add(ribbonGroup);
					
					if (tab.Groups.Exists("HomePageDisplayOptions"))
					{
						// AddTool places an instance of the registered root tool by key;
						// large-image settings apply to this instance only.
						ToolBase tb = tab.Groups["HomePageDisplayOptions"].Tools.AddTool("HomePageDateFilter");
						tb.InstanceProps.AppearancesLarge.Appearance.Image = Mesa.Properties.Resources.DateRange32x32;
						tb.InstanceProps.PreferredSizeOnRibbon = RibbonToolSize.Large;
						tb.InstanceProps.MinimumSizeOnRibbon = RibbonToolSize.Normal;
					}
				}
				
				//Initialize the tool
				dateCtrl.Initialize();
			}
		}
		
		/// <summary>
		/// Passes the chosen date range to the active home page form; it is ignored when no home
		/// page form is active or the event comes from another tool key.
		/// </summary>
		private void HomePageDateRangeSelected(Object sender, DateRangeSelectedEventArgs e)
		{
			HomePageForm form = null;

			if (!mainForm.ActiveHomePageForm(ref form))
				return;

			if (form != null)
			{
				if (e.ToolKey == "HomePageDateFilter")
				{
					// Custom dates are relative (direction, amount, unit); the others are a named
					// range with explicit start and end dates.
					if (e.IsCustomDate)
						form.SetDateFilter(e.CustomDateDirection, e.CustomDateAmount, e.CustomDateUnit);
					else
						form.SetDateFilter(e.DateRange, e.StartDate, e.EndDate);
				}
			}
		}
		
		/// <summary>
		/// Registers a large button under toolKey in the toolbar manager if absent and adds one
		/// instance to the group if absent, so calling it twice for the same key and group adds
		/// nothing. Errors are passed to the exception handler, not thrown.
		/// </summary>
		private void AddRibbonButton(RibbonGroup ribbonGroup, string toolKey, string caption, Image imageLarge, Image imageSmall)
		{
			try
			{
				ButtonTool btn  = new ButtonTool(toolKey);
				btn.SharedProps.Caption = caption;
				Infragistics.Win.Appearance buttonAppearance = new Infragistics.Win.Appearance();
				buttonAppearance.Image = imageLarge;
				btn.SharedProps.AppearancesLarge.Appearance = buttonAppearance;
				Infragistics.Win.Appearance smallAppearance = new Infragistics.Win.Appearance();
				smallAppearance.Image = imageSmall;
				btn.SharedProps.AppearancesSmall.Appearance = smallAppearance;
				// If the key is already registered, the new ButtonTool and its caption and images
				// are not used; the existing root tool keeps its own.
				if (!mainForm.ultraToolbarsManager.Tools.Exists(btn.Key))
				{
					mainForm.ultraToolbarsManager.Tools.Add(btn);
				}
				// The instance is added by key, so it refers to whichever root tool is registered
				// under that key.
				if (!ribbonGroup.Tools.Exists(btn.Key))
				{
					ribbonGroup.Tools.AddTool(toolKey).InstanceProps.PreferredSizeOnRibbon = RibbonToolSize.Large;
				}
			}
			catch (Exception exception)
			{
				CustomExceptionHandler.HandleException(exception);
			}
		}
		#endregion

		/// <summary>
		/// Adds a Reports tab at tab position 6 if missing, then, if it lacks a Reports group,
		/// fills it with Stored Queries, Reports and Mail Merge groups. Does nothing without a Main
		/// tab.
		/// </summary>
		internal void BuildReportsTab()
		{
			//
			// get Main tab 
			//
			if (!mainForm.ultraToolbarsManager.Ribbon.Tabs.Exists("Main"))
			{
				return;
			}

			RibbonTab reportsTab = null;
			// An existing Reports tab is reused, so its groups decide below whether anything is
			// built.
			if (!mainForm.ultraToolbarsManager.Ribbon.Tabs.Exists("Reports"))
			{
				reportsTab = new RibbonTab("Reports");
				mainForm.ultraToolbarsManager.Ribbon.Tabs.Insert(6, reportsTab);
			}
			else
			{
				reportsTab = mainForm.ultraToolbarsManager.Ribbon.Tabs["Reports"];
			}

			// The whole block runs only once per tab: after the first build the Reports group
			// exists.
			if (!reportsTab.Groups.Exists("Reports"))
			{
				//
				// stored queries
				//
				RibbonGroup storedQueriesGroup = new RibbonGroup("Stored Queries");
				storedQueriesGroup.Caption = "Stored Queries";
				reportsTab.Groups.Add(storedQueriesGroup);

				AddRibbonButton(storedQueriesGroup, "QueryBuilder", "Query Builder", Mesa.Properties.Resources.QueryBuilder_Large, Mesa.Properties.Resources.QueryBuilder_Large);
				AddRibbonButton(storedQueriesGroup, "QueryBrowser", "Run Query", Mesa.Properties.Resources.QueryBrowser_Large, Mesa.Properties.Resources.QueryBrowser_Large);

				//
				// Reports
				//
				RibbonGroup reportsGroup = new RibbonGroup("Reports");
				reportsGroup.Caption = "Reports";
				reportsTab.Groups.Add(reportsGroup);

				// Report Gallery
				ButtonTool btnReportGallery = new ButtonTool("ReportGallery");
				Infragistics.Win.Appearance appearance = new Infragistics.Win.Appearance();
				appearance.Image = Mesa.Properties.Resources.Print_Large;
				btnReportGallery.SharedProps.AppearancesLarge.Appearance = appearance;
				Infragistics.Win.Appearance appearanceSmall = new Infragistics.Win.Appearance();
				appearanceSmall.Image = Mesa.Properties.Resources.printer_16;
				btnReportGallery.SharedProps.AppearancesSmall.Appearance = appearanceSmall;
				btnReportGallery.SharedProps.Caption = "Print";
				if (!mainForm.ultraToolbarsManager.Tools.Exists(btnReportGallery.Key))
				{
					mainForm.ultraToolbarsManager.Tools.Add(btnReportGallery);
				}
				if (!reportsGroup.Tools.Exists(btnReportGallery.Key))
				{
					reportsGroup.Tools.AddTool("ReportGallery").InstanceProps.PreferredSizeOnRibbon = RibbonToolSize.Large;
				}

				// Quick Report
				PopupMenuTool popupMenuReportGallery = new PopupMenuTool("QuickReports");
				Infragistics.Win.Appearance appearanceReportGallery = new Infragistics.Win.Appearance();
				appearanceReportGallery.Image = Mesa.Properties.Resources.QuickReport_Large;

				Infragistics.Win.Appearance appearanceReportGallerySmall = new Infragistics.Win.Appearance();
				appearanceReportGallerySmall.Image = Mesa.Properties.Resources.QuickReport_Large;

				popupMenuReportGallery.SharedProps.AppearancesLarge.Appearance = appearanceReportGallery;
				popupMenuReportGallery.SharedProps.AppearancesSmall.Appearance = appearanceReportGallerySmall;
				popupMenuReportGallery.SharedProps.Caption = "Run Report";
				if (!mainForm.ultraToolbarsManager.Tools.Exists(popupMenuReportGallery.Key))
				{
					mainForm.ultraToolbarsManager.Tools.Add(popupMenuReportGallery);
				}
				if (!reportsGroup.Tools.Exists(btnReportGallery.Key))
				{
					reportsGroup.Tools.Add(btnReportGallery);
				}
				if (!reportsGroup.Tools.Exists(popupMenuReportGallery.Key))
				{
					reportsGroup.Tools.AddTool("QuickReports").InstanceProps.PreferredSizeOnRibbon = RibbonToolSize.Large;
				}

				// Report Designer
				ButtonTool btnReportDesigner = new ButtonTool("ReportDesigner");
				Infragistics.Win.Appearance aReportDesigner = new Infragistics.Win.Appearance();
				aReportDesigner.Image = Mesa.Properties.Resources.ReportDesigner_Large;
				btnReportDesigner.SharedProps.AppearancesLarge.Appearance = aReportDesigner;
				btnReportDesigner.SharedProps.Caption = "Report Designer";
				if (!mainForm.ultraToolbarsManager.Tools.Exists(btnReportDesigner.Key))
				{
					mainForm.ultraToolbarsManager.Tools.Add(btnReportDesigner);
				}
				if (!reportsGroup.Tools.Exists(btnReportDesigner.Key))
				{
					reportsGroup.Tools.AddTool("ReportDesigner").InstanceProps.PreferredSizeOnRibbon = RibbonToolSize.Large;
				}

				// Mail tools that may already sit in the Reports group are hidden there, since
				// they are added to their own Mail Merge group below.
				if (reportsGroup.Tools.Exists("rbSendEmail"))
				{
					reportsGroup.Tools["rbSendEmail"].InstanceProps.Visible = DefaultableBoolean.False;
				}
				if (reportsGroup.Tools.Exists("WriteALetter"))
				{
					reportsGroup.Tools["WriteALetter"].InstanceProps.Visible = DefaultableBoolean.False;
				}
				if (reportsGroup.Tools.Exists("Do Mail Merge"))
				{
					reportsGroup.Tools["Do Mail Merge"].InstanceProps.Visible = DefaultableBoolean.False;
				}

				// Reuses the same tool keys as BuildMailMergeTab; AddRibbonButton keeps the first
				// registered root tool for each key.
				if (!reportsTab.Groups.Exists("Mail Merge"))
				{
					RibbonGroup mailMergeGroup = new RibbonGroup("Mail Merge");
					mailMergeGroup.Caption = "Mail Merge";
					reportsTab.Groups.Add(mailMergeGroup);
					AddRibbonButton(mailMergeGroup, "rbSendEmail", "Send Mail", Mesa.Properties.Resources.Mail_Large, Mesa.Properties.Resources.Mail_Large);
					AddRibbonButton(mailMergeGroup, "WriteALetter", "Write a Letter", Mesa.Properties.Resources.Letter_Large, Mesa.Properties.Resources.Letter_Large);
					AddRibbonButton(mailMergeGroup, "Do Mail Merge", "Run Mail Merge", Mesa.Properties.Resources.MailMerge_Large, Mesa.Properties.Resources.MailMerge_Large);
					AddRibbonButton(mailMergeGroup, "HTMLEditor", "HTML Editor", Mesa.Properties.Resources.HTMLEditor_32x32, Mesa.Properties.Resources.HTMLEditor_32x32);
				}
			}//Reports

			// Runs after building so the newly added tools are also subject to the security
			// hiding.
			mainForm.HideBasedOnSecurity();
		}

		/// <summary>
		/// Hides the mail tools from the first group of the Main tab and builds a Mail Merge tab,
		/// at tab position 7, with Templates and Mail Merge groups. Each group is built only when
		/// absent, so repeat calls add nothing.
		/// </summary>
		internal void BuildMailMergeTab()
		{
			//
			// get Main tab 
			//
			if (!mainForm.ultraToolbarsManager.Ribbon.Tabs.Exists("Main"))
			{
				return;
			}
			// Groups[0] below expects the Main tab to have at least one group.
			RibbonTab ribbonHome = mainForm.ultraToolbarsManager.Ribbon.Tabs["Main"];

			//
			// HOMETAB - Mail Merge
			//
			if (ribbonHome.Groups[0].Tools.Exists("rbSendEmail"))
			{
				ribbonHome.Groups[0].Tools["rbSendEmail"].InstanceProps.Visible = DefaultableBoolean.False;
			}
			if (ribbonHome.Groups[0].Tools.Exists("WriteALetter"))
			{
				ribbonHome.Groups[0].Tools["WriteALetter"].InstanceProps.Visible = DefaultableBoolean.False;
			}
			if (ribbonHome.Groups[0].Tools.Exists("Do Mail Merge"))
			{
				ribbonHome.Groups[0].Tools["Do Mail Merge"].InstanceProps.Visible = DefaultableBoolean.False;
			}

			//
			// Create the Mail Merge Tab and add the groups we have to maintain... 
			//
			RibbonTab ribbonMailMerge;
			// An existing Mail Merge tab is reused rather than replaced.
			if (!mainForm.ultraToolbarsManager.Ribbon.Tabs.Exists("Mail Merge"))
			{
				ribbonMailMerge = new RibbonTab("Mail Merge");
				mainForm.ultraToolbarsManager.Ribbon.Tabs.Insert(7, ribbonMailMerge);
			}
			else
			{
				ribbonMailMerge = mainForm.ultraToolbarsManager.Ribbon.Tabs["Mail Merge"];
			}

			//
			// Create 'Templates' group:
			//
			if (!ribbonMailMerge.Groups.Exists("Templates"))
			{
				RibbonGroup groupTemplates = new RibbonGroup("Templates");
				groupTemplates.Caption = "Templates";
				ribbonMailMerge.Groups.Add(groupTemplates);
				//
				//  add the buttons for this group
				//
				AddRibbonButton(groupTemplates, "HTMLEditor", "HTML Editor", Mesa.Properties.Resources.HTMLEditor_32x32, Mesa.Properties.Resources.HTMLEditor_32x32);
			}

			//
			// Create 'Mail Merge' group:
			//
			if (!ribbonMailMerge.Groups.Exists("Mail Merge"))
			{
				RibbonGroup groupMailMerge = new RibbonGroup("Mail Merge");
				groupMailMerge.Caption = "Mail Merge";
				ribbonMailMerge.Groups.Add(groupMailMerge);
				//
				//  add the buttons for this group
				//
				AddRibbonButton(groupMailMerge, "rbSendEmail", "Send Mail", Mesa.Properties.Resources.Mail_Large, Mesa.Properties.Resources.Mail_Large);
				AddRibbonButton(groupMailMerge, "WriteALetter", "Write a Letter", Mesa.Properties.Resources.Letter_Large, Mesa.Properties.Resources.Letter_Large);
				AddRibbonButton(groupMailMerge, "Do Mail Merge", "Run Mail Merge", Mesa.Properties.Resources.MailMerge_Large, Mesa.Properties.Resources.MailMerge_Large);
			}

			// Applied after creation so the new buttons follow the current user's rights.
			mainForm.HideBasedOnSecurity();
		}



		#region QuickBar...

		//
		//  QUICKBAR - the buttons and menu behind the N button and the quickbar list in settings
		//
		internal void RibbonBar_QuickBar_Init()
		{
			// Rebuilds the Main tab's Home_ShowMy group from a comma-separated list of type ids
			// stored under RibbonSettings/QuickBarList. Without a stored value the default list is
			// Contact, Company, Forecast, Lead, Opportunity and Case.
			if (FenriNor.ExitingApp)
				return;

			if (mesaApiUi == null)
				return;

			string value = string.Empty;
			// value keeps the stored list only when the registry read succeeds; otherwise the
			// default list is built.
			if (!mesaApiUi.RegistryGetKeyValue("RibbonSettings", "QuickBarList", ref value))
			{
				StringBuilder sb = new StringBuilder(100);
				sb.Append((int)MesaTypes.Contact);
				sb.AppendFormat(",{0}", (int)MesaTypes.Company);
				sb.AppendFormat(",{0}", (int)MesaTypes.Forecast);
				sb.AppendFormat(",{0}", (int)MesaTypes.Lead);
				sb.AppendFormat(",{0}", (int)MesaTypes.Opportunity);
				sb.AppendFormat(",{0}", (int)MesaTypes.Case);

				value = sb.ToString();
			}


			if (mainForm.ultraToolbarsManager.Ribbon.Tabs.Exists("Main"))
			{
				RibbonTab tb = mainForm.ultraToolbarsManager.Ribbon.Tabs["Main"];

				if (tb.Groups.Exists("Home_ShowMy"))
				{
					RibbonGroup quickBarGroup = tb.Groups["Home_ShowMy"];
				
					// The group is cleared first so each call rebuilds it from the list instead of
					// appending duplicates.
					quickBarGroup.Tools.Clear();

					string[] quickBarTypes = value.Split(',');
					if ((quickBarTypes != null) && (quickBarTypes.Length > 0))
					{
						int objType = 0;

						PopupMenuTool popupTool = null;

						for (int index = 0; index < quickBarTypes.Length; index++)
						{
							//
							// get type id
							//
							objType = MesaUtilsBase.ParseInteger(quickBarTypes[index], 0);
							// Entries that parse to 0 or less or name a type missing from the
							// schema are skipped. Example: "3,abc,0,12" yields buttons for 3 and
							// 12 only if both exist in the schema, while "abc" takes the default 0
							// and is skipped like the literal 0.
							if ((objType > 0) && (mesaApiUi.Schema.ObjectExists(objType)))
							{
								
								//
								// add item
								//
								popupTool = quickBarGroup.Tools.AddTool("ListByTag") as PopupMenuTool;
								if (popupTool != null)
								{
									popupTool.InstanceProps.Tag  = objType;
									popupTool.InstanceProps.AppearancesSmall.Appearance.Image = mesaApiUi.ImageManager.GetImage(objType, ImageSize.Small);
									popupTool.InstanceProps.AppearancesLarge.Appearance.Image = mesaApiUi.ImageManager.GetImage(objType, ImageSize.Large);
									popupTool.InstanceProps.MinimumSizeOnRibbon = RibbonToolSize.Default;
									popupTool.InstanceProps.PreferredSizeOnRibbon = RibbonToolSize.Normal;
									popupTool.InstanceProps.Caption = mesaApiUi.Schema.ObjectNameGet(objType);
								}
								
							}//
						}//index
					}
				}
			}
		}
		#endregion


		/// <summary>
		/// Sets a Normal minimum ribbon size on every root tool in the manager that has instance
		/// properties.
		/// </summary>
		internal void RibbonBar_SetMinimumSize()
		{
			foreach (ToolBase tool in ultraToolbarsManager.Tools)
			{
				if (tool.InstanceProps != null)
				{
					tool.InstanceProps.MinimumSizeOnRibbon = RibbonToolSize.Normal;
				}
			}
		}
		#region New Relationship...

		/// <summary>
		/// Decodes the object type from the tool key and creates a new object of that type related
		/// to the active object; the relationship type also decoded is not used here.
		/// </summary>
		internal void RibbonBar_RelateNew_Click(string toolKey, ToolEventArgs e)
		{
			int objType = 0;
			int reltionshipType = 0;

			MesaUtilities.MesaUtils.RetrieveToolId(toolKey, out objType, out reltionshipType);
			
			//
			// create new object related to the active object
			//
			mainForm.CreateNewRelated(objType);
		}

		/// <summary>
		/// Gallery filling is delegated to the search manager; these three differ only in tool keys
		/// and show and hide modes.
		/// </summary>
		internal void InitLinkNewGallery()
		{
			ribbonBarSearchMgr.FillGalleryObjectList("rbRelateNew", ShowModes.Channel);
		}

		internal void InitNewItemGallery()
		{
			ribbonBarSearchMgr.FillGalleryObjectList("rbNewItem", "rbFileNew", ShowModes.NewItems, (HideModes)0);
		}

		internal void InitSearchAndLinkGallery()
		{
			ribbonBarSearchMgr.FillGalleryObjectList("rbSearchAndLink", (ShowModes)0, HideModes.File);
		}

		


		#endregion

		/// <summary>
		/// Copies the chosen gallery item's title and large image onto the rbNewItem button and
		/// remembers its key. Expects both the rbNewItem tool and the item to exist.
		/// </summary>
		internal void RibbonBar_NewItem_Icon_Update(String menuKey)
		{
			PopupGalleryTool newTool = ultraToolbarsManager.Tools["rbNewItem"] as PopupGalleryTool;

			GalleryToolItem newTitle = newTool.Items[menuKey] as GalleryToolItem;

			String caption = newTitle.Title;
			// PadRight widens short titles with spaces: "Lead" (4 characters) becomes 15
			// characters with 11 trailing spaces, while titles of 15 or more characters are
			// unchanged.
			caption = caption.PadRight(15);
			newTool.SharedProps.Caption = caption;

			newTool.SharedProps.AppearancesLarge.Appearance.Image = newTitle.Settings.Appearance.Image;

			ribbonBar_CurrentNewItemKey = menuKey;
		}



		#region Security...
		/// <summary>
		/// Routes tool value changes: keys starting with "security_" in any letter case, such as
		/// "Security_Owner", go to ProcessSecurityChange; all others go to the search manager.
		/// </summary>
		internal void OnToolValueChanged(object sender, ToolEventArgs e)
		{
			//
			// security tools are handled here, all others by the search manager
			//
			if (e.Tool.Key.ToLower().StartsWith("security_"))
			{
				ProcessSecurityChange(e.Tool);
			}
			else
			{
				ribbonBarSearchMgr.OnToolValueChanged(sender, e);
			}
		}

		#endregion

		/// <summary>
		/// Maps an item type to the context tab key and hides that tab. Product shares the
		/// "Collection" key, and types not listed, including Calendar and Dashboard, fall to "Item
		/// Menu".
		/// </summary>
		internal void RibbonBar_Tabs_CloseContextTab(int TypeId)
		{
			switch (TypeId)
			{
			case (int)MesaTypes.Case:
				RibbonBar_Tabs_CloseContextTab("Case");
				break;
			case (int)MesaTypes.Graph:
				RibbonBar_Tabs_CloseContextTab("Chart");
				break;
			case (int)MesaTypes.Company:
				RibbonBar_Tabs_CloseContextTab("Company");
				break;
			case (int)MesaTypes.Contact:
				RibbonBar_Tabs_CloseContextTab("Contact");
				break;
			case (int)MesaTypes.Event:
				RibbonBar_Tabs_CloseContextTab("Event");
				break;
			case (int)MesaTypes.Forecast:
				RibbonBar_Tabs_CloseContextTab("Forecast");
				break;
			case (int)MesaTypes.Lead:
				RibbonBar_Tabs_CloseContextTab("Lead");
				break;
			case (int)MesaTypes.Opportunity:
				RibbonBar_Tabs_CloseContextTab("Opportunity");
				break;
			case (int)MesaTypes.Rollup:
				RibbonBar_Tabs_CloseContextTab("Rollup");
				break;
			case (int)MesaTypes.Collection:
				RibbonBar_Tabs_CloseContextTab("Collection");
				break;
			case (int)MesaTypes.Product:
				RibbonBar_Tabs_CloseContextTab("Collection");
				break;
			default:
				RibbonBar_Tabs_CloseContextTab("Item Menu");
				break;
			}
		}

		
		#region RibbonBar Tabs - Context Tabs...
		
		/// <summary>
		/// Hides the named tab and clears currentContextTab; Calendar and Dashboard are never
		/// hidden here. Errors, such as a lookup failure, go to the exception handler.
		/// </summary>
		public void RibbonBar_Tabs_CloseContextTab(string MesaTypeName)
		{
			try
			{
				if ((MesaTypeName != "Calendar") && (MesaTypeName != "Dashboard"))
				{
					ultraToolbarsManager.Ribbon.Tabs[MesaTypeName].Visible = false;
					// Cleared regardless of which tab was current, so the next SetContextTab call
					// has no previous tab to hide.
					currentContextTab = null;
				}
			}
			catch (Exception er)
			{
				CustomExceptionHandler.HandleException(er);
			}
		}

		/// <summary>
		/// Shows the context tab for calendar, task list, home page and dashboard forms; other form
		/// types change nothing. A null form hides the current context tab unless it is Calendar or
		/// Dashboard.
		/// </summary>
		internal void RibbonBar_Tabs_SetContextTab(Form form)
		{
			try
			{
				if (form != null)
				{
					if (form is CalendarForm)
					{
						RibbonBar_Tabs_SetContextTab((int)MesaTypes.Calendar);
					}
					else if (form is TaskListForm)
					{
						RibbonBar_Tabs_SetContextTab((int)MesaTypes.TaskList);
					}
					else if (form is HomePageForm)
					{
						RibbonBar_Tabs_SetContextTab((int)MesaTypes.HomePage);
					}
					else if (form is DashboardForm)
					{
						RibbonBar_Tabs_SetContextTab((int)MesaTypes.Dashboard);
					}
				}
				else
				{
					// If we do not have a form and we are not in the calendar or dashboard
					// then turn off the context tabs
					if ((currentContextTab != null) 
						&& (currentContextTab.Key != "Calendar")
						&& (currentContextTab.Key != "Dashboard"))
					{
						// currentContextTab is hidden but kept, so a later SetContextTab with a
						// different key still treats it as the previous tab.
						currentContextTab.Visible = false;
					}
				}
			}
			catch (Exception er)
			{
				CustomExceptionHandler.HandleException(er);
			}
		}
		/// <summary>
		/// Maps an item type id to its tab key and shows that tab; ids of 0 or below are ignored.
		/// Types not listed use the "Item Menu" tab.
		/// </summary>
		internal void RibbonBar_Tabs_SetContextTab(int TypeId)
		{
			
			if (TypeId > 0)
			{
				switch (TypeId)
				{
					case (int)MesaTypes.HomePage:
						RibbonBar_Tabs_SetContextTab("Home Page", TypeId);
						break;

					case (int)MesaTypes.Calendar:
						RibbonBar_Tabs_SetContextTab("Calendar", TypeId);
						break;

                    // Task lists share the Calendar tab.
                    case (int)MesaTypes.TaskList:
                        RibbonBar_Tabs_SetContextTab("Calendar", TypeId);
                        break;

                    case (int)MesaTypes.Case:
						RibbonBar_Tabs_SetContextTab("Case", TypeId);
						break;

					case (int)MesaTypes.Graph:
						RibbonBar_Tabs_SetContextTab("Chart", TypeId);
						break;

					case (int)MesaTypes.Dashboard:
						RibbonBar_Tabs_SetContextTab("Dashboard", TypeId);
						break;

					case (int)MesaTypes.Company:
						RibbonBar_Tabs_SetContextTab("Company", TypeId);
						break;

					case (int)MesaTypes.Contact:
						RibbonBar_Tabs_SetContextTab("Contact", TypeId);
						break;

					case (int)MesaTypes.Event:
						RibbonBar_Tabs_SetContextTab("Event", TypeId);
						break;

					case (int)MesaTypes.Forecast:
						RibbonBar_Tabs_SetContextTab("Forecast", TypeId);
						break;

					case (int)MesaTypes.Lead:
						RibbonBar_Tabs_SetContextTab("Lead", TypeId);
						break;

					case (int)MesaTypes.Opportunity:
						RibbonBar_Tabs_SetContextTab("Opportunity", TypeId);
						break;

					case (int)MesaTypes.Rollup:
						RibbonBar_Tabs_SetContextTab("Rollup", TypeId);
						break;

					case (int)MesaTypes.Collection:
						RibbonBar_Tabs_SetContextTab("Collection", TypeId);
						break;

					case (int)MesaTypes.Product:
						RibbonBar_Tabs_SetContextTab("Collection", TypeId);
						break;
					default:
						RibbonBar_Tabs_SetContextTab("Item Menu", TypeId);
						break;
				}
			}
		}//RibbonBar_Tabs_SetContextTab
		#endregion
		#region Security - RibbonBarMgr

		/// <summary>
		/// Enable connected menu items...
		/// </summary>
		public void EnableConnectedMenuItems()
		{
			throw new Exception("The method or operation is not implemented.");
		}

		/// <summary>
		/// FillRibbonOwnerList
		/// </summary>
		internal void FillRibbonOwnerList()
		{
			ComboBoxTool ownerTool;
			// Fills the owner combo from the API and sorts its entries ascending; nothing happens
			// if the combo is missing.
			if (mainForm.GetToolComboBox("Security_Owner", out ownerTool))
			{
				mesaApiUi.FillOwnerList(ownerTool);
				ownerTool.ValueList.SortStyle = ValueListSortStyle.Ascending;
			}
		}

		/// <summary>
		/// Synchronized locks on this instance; the overloads it calls are also synchronized, and
		/// the lock is reentrant on the same thread.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		internal void UpdateRibbonSecurity(MesaUIForm uiForm)
		{
			// With no form both values stay at their empty defaults, which clear the access
			// buttons and the owner text below.
			AccessLevel AccessLevel = AccessLevel.Unspecified;
			Guid ownerId = Guid.Empty;

			if (uiForm != null)
			{
				AccessLevel = uiForm.ShowingAcessLevel;
				ownerId = uiForm.ShowingOwner;
			}
			this.UpdateRibbonSecurity(AccessLevel, ownerId);
		}
		/// <summary>
		/// Applies access level and owner in that order; the owner step also recomputes whether the
		/// security tools are enabled.
		/// </summary>
		internal void UpdateRibbonSecurity(AccessLevel accessLevel, Guid ownerId)
		{
			UpdateRibbonSecurity(accessLevel);
			UpdateRibbonSecurity(ownerId);
		}

		/// <summary>
		/// Reflects an access level in the four state buttons. Only Unspecified clears them
		/// explicitly; the other levels just check their own button.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		internal void UpdateRibbonSecurity(AccessLevel accessLevel)
		{
			// Set before the UI update so that ProcessSecurityChange ignores the tool changes made
			// by this method.
			ignoreSecurityEvents = true;

			MesaUtilities.MesaUtils.UIThreadSafe(mainForm, new MethodInvoker(() =>
			{
				StateButtonTool publicTool;
				StateButtonTool privateTool;
				StateButtonTool readOnlyTool;
				StateButtonTool customTool;

				// If any one of the four buttons is missing, none are updated.
				if (mainForm.GetToolStateButton("Security_Public", out publicTool) && mainForm.GetToolStateButton("Security_Private", out privateTool) && mainForm.GetToolStateButton("Security_ReadOnly", out readOnlyTool) && mainForm.GetToolStateButton("Security_Custom", out customTool))
				{
					switch (accessLevel)
					{
						case AccessLevel.Private:
						privateTool.Checked = true;
						break;

						case AccessLevel.Public:
						publicTool.Checked = true;
						break;

						// Unspecified unchecks all four buttons, leaving no access level shown.
						case AccessLevel.Unspecified:
						publicTool.Checked = false;
						privateTool.Checked = false;
						readOnlyTool.Checked = false;
						customTool.Checked = false;
						break;

						case AccessLevel.ReadOnly:
						readOnlyTool.Checked = true;
						break;

						case AccessLevel.Custom:
						customTool.Checked = true;
						break;
					}
				}
			}));
			// Cleared after the UI-thread update call returns.
			ignoreSecurityEvents = false;
		}


		/// <summary>
		/// Shows the owner in the Security_Owner combo, blank for Guid.Empty, then enables or
		/// disables the security tools for that owner.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		internal void UpdateRibbonSecurity(Guid ownerId)
		{
			ignoreSecurityEvents = true;

			MesaUtilities.MesaUtils.UIThreadSafe(mainForm, new MethodInvoker(() =>
			{
				ComboBoxTool ownerTool;
				if (mainForm.GetToolComboBox("Security_Owner", out ownerTool))
				{
					// An empty owner id clears the displayed text rather than setting a Guid
					// value.
					if (ownerId == Guid.Empty)
					{
						ownerTool.Text = string.Empty;
					}
					else
					{
						ownerTool.Value = ownerId;
					}
				}

				// Called for every owner, including Guid.Empty, so the enabled state always
				// follows the owner just displayed.
				EnableRibbonSecurity(ownerId);
			}));
			ignoreSecurityEvents = false;
		}

		/// <summary>
		/// Enables or disables the owner combo, the access buttons and the access list button
		/// together, depending on whether the user may edit security for ownerId.
		/// </summary>
		internal void EnableRibbonSecurity(Guid ownerId)
		{
			// The permission is computed on the calling thread, before the UI work is marshalled.
			bool enable = mesaApiUi.AllowedToEditSecurity(ownerId);

			MesaUtilities.MesaUtils.UIThreadSafe(mainForm, new MethodInvoker(() =>
			{
				ToolBase tool;

				if (mainForm.GetToolBase("Security_Owner", out tool))
				{
					tool.SharedProps.Enabled = enable;
				}

				if (mainForm.GetToolBase("Security_Public", out tool))
				{
					tool.SharedProps.Enabled = enable;
				}
				if (mainForm.GetToolBase("Security_Private", out tool))
				{
					tool.SharedProps.Enabled = enable;
				}
				if (mainForm.GetToolBase("Security_ReadOnly", out tool))
				{
					tool.SharedProps.Enabled = enable;
				}
				if (mainForm.GetToolBase("Security_Custom", out tool))
				{
					tool.SharedProps.Enabled = enable;
				}
				if (mainForm.GetToolBase("Security_SetAccessList", out tool))
				{
					tool.SharedProps.Enabled = enable;
				}
			}));
		}


		/// <summary>
		/// Handles a security tool change. Context security, access list and a checked Custom
		/// button open the security dialog for the selected or active item. Other security keys
		/// apply a new access level or owner directly to the active object. Changes made while
		/// ignoreSecurityEvents is set are ignored.
		/// </summary>
		internal void ProcessSecurityChange(ToolBase tool)
		{
			try
			{

				// Guards against the feedback from UpdateRibbonSecurity, which sets the same tools
				// by code.
				if (!ignoreSecurityEvents && tool != null)
				{
					// Keys are compared in lower case, so "Security_Public" and "security_public"
					// match the same case.
					string key = tool.Key.ToLower();

					LookupData lookupData = null;
					NameGuidType ngtItem  = null;

					bool showSecurityForm = false;
					bool bCustomizing     = false;

					//
					// Plugins can pass the selected item(s) in the item explorer. A single item is handled
					// by its name type, multiple items are passed as lookup data.
					//
					if (key == "security_contextsetsecurity")
					{
						//
						// determine what we are setting on and get the security lists
						//
						if (mainForm.ActiveTabularVirtualTree.SelectedItems.Count > 1)
						{
							// Several selected rows are passed as lookup data; the dialog opens
							// only if that data has at least one entry.
							lookupData = mainForm.ItemExplorerGetSelectedItemsAsLookupData();
							showSecurityForm = (lookupData != null) && (lookupData.Count > 0);
						}
						else
						{
							// A single selection falls back to the active item when nothing in the
							// explorer is selected.
							ngtItem = mainForm.ItemExplorerGetFirstSelectedNameGuidType();
							if (ngtItem == null)
							{
								ngtItem = mainForm.GetActiveNameType();
							}

							if (ngtItem != null)
							{
								// Setting security on one item requires ownership; otherwise an
								// error is shown and the dialog stays closed.
								if (mesaApiUi.VerifyObjectOwnership(ngtItem.GuidId))
								{
									showSecurityForm = (ngtItem != null);
								}
								else
								{
									MesaUtilities.MesaUtils.ShowErrMsg("You are not authorized to set security on this item.");
								}
							}
						}
					}
					//
					// This is a plugin form level security (like a form level custom view)
					//
					else if (key == "security_setaccesslist")
					{
						// The access list applies to the active item without the ownership check
						// used for context security.
						ngtItem = mainForm.GetActiveNameType();
						showSecurityForm = (ngtItem != null);

					}
					else if ((key == "security_custom") && ((tool as StateButtonTool).Checked == true))
					{
						//
						// we want to show the access list and they clicked the "custom" button
						//
						ngtItem = mainForm.GetActiveNameType();
						// bCustomizing makes the dialog open in customize mode for the Custom
						// button.
						bCustomizing = true;
						showSecurityForm = (ngtItem != null);
					}

					if (showSecurityForm == true)
					{
						//
						//new up the form and load the associations and those not associated
						//
						Mesa.Security.SecurityForm s = new Mesa.Security.SecurityForm();
						// Lookup data takes precedence over the single item when both paths could
						// apply.
						s.SetApi(mesaApiUi, Mesa.Security.SecurityType.Set, bCustomizing);
						if (lookupData != null)
						{
							s.LookupData = lookupData;
						}
						else
						{
							s.NameType = ngtItem;
						}
						s.ShowDialog(this.mainForm);


						// With no changes the ribbon is reset from the active form, which undoes
						// the button state the user toggled to open the dialog.
						if (s.HasChanges == false)
						{
							MesaUIForm uiForm = null;
							if (mainForm.ActiveMesaUIForm(ref uiForm))
							{
								UpdateRibbonSecurity(uiForm);
							}
						}
					}//  SHOW SECURITY FORM...
					else
					{
						//
						//  NOT SHOWING SECURITY FORM...
						//
						AccessLevel newAccess = AccessLevel.Unspecified;
						Guid newOwnerId       = Guid.Empty;

						// Only one of these casts succeeds for a given tool; each switch case uses
						// the one that matches its key.
						StateButtonTool stbTool = (tool as StateButtonTool);
						ComboBoxTool cmbTool    = (tool as ComboBoxTool);

						switch (key)
						{
							case "security_public":
							// Unchecking a button leaves newAccess Unspecified, so nothing is
							// sent; only a checked button requests a level.
							if (stbTool.Checked)
							{
								newAccess = AccessLevel.Public;
							}
							break;
							case "security_private":
							if (stbTool.Checked)
							{
								newAccess = AccessLevel.Private;
							}
							break;
							case "security_readonly":
							if (stbTool.Checked)
							{
								newAccess = AccessLevel.ReadOnly;
							}
							break;

							// The owner comes from the combo's value, not its text.
							case "security_owner":
							newOwnerId = MesaUtilsBase.ParseGuid(cmbTool.Value);
							break;

							//
							// customize is handled by the customize form...
							// add to access is handled by the setsecurity form...
							//
						}//switch

						// Example: a checked Private button gives newAccess Private and an empty
						// owner, which passes this test and is sent with a null access list.
						if (newAccess != AccessLevel.Unspecified || newOwnerId != Guid.Empty)
						{
							// Without an active object id the change is dropped silently.
							Guid objId = mainForm.GetActiveFormMesaObjId();
							if (objId != Guid.Empty)
							{
								string error = mesaApiUi.SetSecurityOnObject(objId, newOwnerId, newAccess, null);
								if (!string.IsNullOrEmpty(error))
								{
									MesaUtilities.MesaUtils.ShowErrMsg(error);
								}
							}
						}
					}
				}//ignoreSecurityEvents
			}
			catch (Exception er)
			{
				// The error is both reported and rethrown wrapped, so callers still see a failure.
				CustomExceptionHandler.HandleException(er);
				throw new Exception("There was a problem setting security from the ribbon bar", er);
			}
		}//ProcessSecurityChange

		#endregion
		#region Combo On Click -- New Item Gallery Menu, PreTag Gallery Menu, Link Tabs Gallery Menu...

		/// <summary>
		/// Copies the chosen gallery item's title, tag and large image onto the gallery button;
		/// unknown keys or a null tool leave it unchanged.
		/// </summary>
		internal void ObjectListToolSelected(PopupGalleryTool tool, string key)
		{
			if (tool != null && tool.Items.Exists(key))
			{
				GalleryToolItem galleryToolItem = tool.Items[key];
				tool.SharedProps.Caption = galleryToolItem.Title;
				tool.SharedProps.Tag = galleryToolItem.Tag;
				tool.SharedProps.AppearancesLarge.Appearance.Image = galleryToolItem.Settings.Appearance.Image;
			}
		}
		#endregion
		#region RibbonBar UI - Enable Diable On View Switch/On LogOut...

		/// <summary>
		/// Hides every tab in the main tab collection except "Log In", hides the quick access
		/// toolbar, and disables all application menu left-pane tools except mnuFileConnectRB.
		/// </summary>
		internal void DisableAllTabs()
		{
			//
			//Get all tabs - except for the login tab
			//
			try
			{
				// "Log In" is made visible explicitly, so after this only the log-in tab is shown
				// among these tabs.
				foreach (RibbonTab tab in ultraToolbarsManager.Ribbon.Tabs)
				{
					//
					// note this returns only the non-context tabs...
					//      context tabs are returned in a diff collection...
					//
					if (tab.Key != "Log In")
					{
						tab.Visible = false;
					}
					else
					{
						tab.Visible = true;
					}
				}


				this.ultraToolbarsManager.Ribbon.QuickAccessToolbar.Visible = false;

				// mnuFileConnectRB stays enabled so the user can still connect.
				foreach (ToolBase tool in ultraToolbarsManager.Ribbon.ApplicationMenu.ToolAreaLeft.Tools)
				{

					if (tool.Key != "mnuFileConnectRB")
					{
						tool.SharedProps.Enabled = false;
					}
				}
			}
			catch (Exception er)
			{
				CustomExceptionHandler.HandleException(er);
			}
		}

		/// <summary>
		/// Reverses DisableAllTabs: shows the non-contextual tabs except "Log In", shows the quick
		/// access toolbar and enables every application menu left-pane tool.
		/// </summary>
		internal void EnableAllTabs()
		{
			try
			{
				foreach (RibbonTab tab in ultraToolbarsManager.Ribbon.Tabs)
				{
					//
					// note this returns only the non-context tabs...
					//      context tabs are returned in a diff collection...
					//
					if (tab.ContextualTabGroup == null)
					{
						// Contextual tabs are skipped; they are shown only by SetContextTab when
						// their item type becomes active.
						if (tab.Key != "Log In")
						{
							tab.Visible = true;
						}
						else
						{
							tab.Visible = false;
						}
					}
				}

				this.ultraToolbarsManager.Ribbon.QuickAccessToolbar.Visible = true;

				foreach (ToolBase tool in ultraToolbarsManager.Ribbon.ApplicationMenu.ToolAreaLeft.Tools)
				{
					tool.SharedProps.Enabled = true;
				}
			}
			catch (Exception er)
			{
				CustomExceptionHandler.HandleException(er);
			}
		}

		#endregion
		#region RibbonBar Actions (Process Action Keys)...

		/// <summary>
		/// Reads the object type from the text after the last underscore and schedules an activity
		/// for it. A key starting with "context" in any case marks the request as coming from a
		/// context tab. Example: "Context_Schedule_5" gives type 5 with fromContext true.
		/// </summary>
		internal void ScheduleActivity(string key)
		{
			if (string.IsNullOrEmpty(key))
				throw new Exception("Key Not Specified");
            
            // The prefix test ignores case, so "Context" and "context" both qualify.
            bool fromContext = key.ToLower().StartsWith("context");

			int objectType = 0;
			//
			//  make sure we don't have a miss in the middle of the string
			//
			int seperator = key.LastIndexOf('_');
			// An underscore in last position, as in "Schedule_", leaves objectType 0 and nothing
			// is scheduled.
			if ((seperator >= 0) && (seperator < key.Length - 1))
			{
				objectType = MesaUtilsBase.ParseInteger(key.Substring(seperator + 1), -1);
			}
			if (objectType > 0)
			{
				mainForm.ScheduleActivity(objectType, fromContext);
			}
		}


		/// <summary>
		/// Parses "type" or "type_subtype" from the key and opens a search for that type and
		/// subtype; types of 0 or below are ignored.
		/// </summary>
		internal void SearchItemsByKey(string itemKey)
		{
			if (string.IsNullOrEmpty(itemKey))
				throw new Exception("Key Not Specified");
            
			int objectType = 0;
			int subType    = 0;

			ParseItemTypeString(itemKey, out objectType, out subType);

			if (objectType > 0)
			{
				mainForm.FindObjects(objectType, subType);
			}
		}

		/// <summary>
		/// Creates a new object of the parsed type; any subtype in the key is parsed but not used
		/// here.
		/// </summary>
		internal void NewItemByKey(string itemKey)
		{
			if (string.IsNullOrEmpty(itemKey))
				throw new ArgumentNullException("Key Not Specified");
            
			int objectType = 0;
			int subType = 0;

			ParseItemTypeString(itemKey, out objectType, out subType);

			if (objectType > 0)
			{
				mainForm.AddNewObject(objectType);
			}
		}

		/// <summary>
		/// Splits an item key into object type and subtype, both 0 by default. Example: "7" gives 7
		/// and 0, "3_2" gives 3 and 2, and "3_2_9" also gives 3 and 2 because parts past the second
		/// are ignored.
		/// </summary>
		private void ParseItemTypeString(string key, out int objectType, out int subType)
		{
			objectType = 0;
			subType    = 0;

			if (!string.IsNullOrEmpty(key))
			{
				// A key without an underscore is read entirely as the object type.
				if (!key.Contains("_"))
				{
					objectType = MesaUtilsBase.ParseInteger(key, 0);
				}
				else
				{
					string[] parts = key.Split('_');
					if ((parts != null) && (parts.Length >= 2))
					{
						objectType = MesaUtilsBase.ParseInteger(parts[0], 0);
						subType    = MesaUtilsBase.ParseInteger(parts[1], 0);
					}
				}
			}
		}

		/// <summary>
		/// Passes the action key to the active plugin's controller and returns its result; false
		/// when there is no active plugin or controller.
		/// </summary>
		public bool ProcessActionKey(string actionKey)
		{
			WinViewBase form = mainForm.ActivePlugin();
			return ((form != null) && (form.Controller != null) && form.Controller.DoActionByKey(actionKey));
		}
		#endregion
		#region Process Keys By Tab...

		/// <summary>
		/// Handles the Case_SendEmail key on an active case plugin; other keys and other plugins
		/// are ignored.
		/// </summary>
		internal void ProcessCaseButton(string key)
		{
			if (string.IsNullOrEmpty(key))
				return;

			//
			//cast activeform to requisite form
			//
			Plugin_Case caseFrm = mainForm.ActivePlugin() as Plugin_Case;
			if (caseFrm != null)
			{
				if (key == "Case_SendEmail")
				{
					caseFrm.SendEmail();
				}
			}
		}




		/// <summary>
		/// Opens the row selected in the active item tree as an item, with true as the second
		/// argument to OpenItem; objectid is not consulted.
		/// </summary>
		internal void OpenMSGEmail_EmailPreview(Guid objectid)
		{
			mainForm.ActivePlugin();
			NameGuidType item = mainForm.ItemExplorerGetNameGuidType(mainForm.ActiveTabularVirtualTree.SelectedRow);
			mainForm.OpenItem(item, true);            
		}

		/// <summary>
		/// Runs forecast actions on an active forecast plugin. Linking an existing opportunity and
		/// unlinking both open the same manage dialog; unknown keys do nothing.
		/// </summary>
		internal void ProcessKey_Forecast(string key)
		{
			if (string.IsNullOrEmpty(key))
				return;

			//
			//cast activeform to requisite form
			//
			Plugin_Forecast forecastForm = mainForm.ActivePlugin() as Plugin_Forecast;
			if (forecastForm != null)
			{
				if (key == "Forecast_LinkNewOpportunity")
				{
					forecastForm.CreateNewOpportunity();
				}

				if (key == "Forecast_LinkExistingOpportunity")
				{
					forecastForm.ManageOpportunities();
				}

				if (key == "Forecast_UnlinkOpportunity")
				{
					forecastForm.ManageOpportunities();
				}

				if (key == "Forecast_Export")
				{
					forecastForm.ExportListToCsv();
				}

				if (key == "Forecast_Refresh")
				{
					forecastForm.RefreshList();
				}
			}
		}

		internal void ProcessKey_Rollup(string key)
		{
			if (string.IsNullOrEmpty(key))
				return;

			//
			//cast activeform to requisite form
			//
			Plugin_Forecast forecastForm = mainForm.ActivePlugin() as Plugin_Forecast;
			// Rollup keys are served by the same forecast plugin type and the same methods as the
			// forecast keys.
			if (forecastForm != null)
			{
				if (key == "Rollup_LinkNewForecast")
				{
					forecastForm.CreateNewOpportunity();
				}

				if (key == "Rollup_LinkExistingForecast")
				{
					forecastForm.ManageOpportunities();
				}

				if (key == "Rollup_UnlinkForecast")
				{
					forecastForm.ManageOpportunities();
				}

				if (key == "Rollup_Export")
				{
					forecastForm.ExportListToCsv();
				}

				if (key == "Rollup_Refresh")
				{
					forecastForm.RefreshList();
				}
			}
		}

		/// <summary>
		/// Accepts the active opportunity, case or lead through its matching custom action. Other
		/// types, or an item with an empty id, are ignored.
		/// </summary>
		internal void AcceptActiveItem()
		{
			NameGuidType active = mainForm.GetActiveNameType();
			if ((active != null) && (active.GuidId != Guid.Empty))
			{
				CustomActions? action = null;

				// action stays null for any other item type, which skips the save and refresh
				// below.
				switch (active.Type)
				{
					case (int)MesaTypes.Opportunity:
						action = CustomActions.OPPORTUNITY_ACCEPT;
						break;

					case (int)MesaTypes.Case:
						action = CustomActions.CASE_ACCEPT;
						break;

					case (int)MesaTypes.Lead:
						action = CustomActions.LEAD_ACCEPT;
						break;
				}

				// The current form is saved first so that edits are not lost, and the object is
				// refreshed afterwards to show the result of the action.
				if (action != null)
				{
					mainForm.SaveCurrentFrm();
					mesaApiUi.ExecuteCustomAction(active.GuidId, active.Type, action.Value);
					mainForm.RefreshCurrentObject();
				}
			}
		}

		/// <summary>
		/// Lets the user pick a contact for the active event form; after a successful pick the
		/// Contact related tab is selected.
		/// </summary>
		internal void RegisterContactForEvent()
		{
			MesaUIForm uiForm = null;
			if (mainForm.ActiveMesaUIForm(ref uiForm))
			{
				Plugin_Event calendar = uiForm.newPlugIn as Plugin_Event;
				if ((calendar != null) && calendar.PickObject())
				{
					uiForm.RelatedTabsCtrl.SelectTab((int)MesaTypes.Contact);
				}
			}
		}

		/// <summary>
		/// Export_AppMenu exports only the selected items while Ctrl is held, and everything
		/// otherwise.
		/// </summary>
		internal void ProcessKey_Export(string key)
		{
			if (key == "Export_AppMenu")
			{
				if ((Control.ModifierKeys & Keys.Control) != Keys.None)
				{
					mainForm.ExportSelectedItems();
				}
				else
				{
					mainForm.Export();
				}
			}
		}

		/// <summary>
		/// Routes search tab keys to the query builder, the stored query browser or the quick
		/// fields dialog.
		/// </summary>
		internal void ProcessKey_Search(string key)
		{
			if (string.IsNullOrEmpty(key))
				return;

			if (key == "Search_CreateAdvancedSearch")
			{
				OnQueryBuilder();
			}
			else if (key == "Search_RunStoredQuery")
			{
				OnRunStoredQuery();
			}
			else if (key == "Search_QuickFields")
			{
				// Quick fields are edited for the object type currently chosen in the search
				// manager.
				QuickFieldsForm quickFieldsForm = new QuickFieldsForm(ribbonBarSearchMgr.Search_ObjectType_Current, mesaApiUi);
				quickFieldsForm.ShowDialog();

				// The search manager reloads quick fields only if the dialog reports a change.
				if (quickFieldsForm.Modified)
				{
					ribbonBarSearchMgr.Search_QuickFieldsInit();
				}
			}
		}

		/// <summary>
		/// Opens the query builder once and reuses it; later calls bring the open window to the
		/// front.
		/// </summary>
		internal void OnQueryBuilder()
		{
			if (queryBuilder == null)
			{
				queryBuilder = new QueryBuilder(mesaApiUi);
				queryBuilder.RunQuery += new EventHandler(OnQueryBuilderRun);
				queryBuilder.FormClosed += new FormClosedEventHandler(OnQueryBuilderFormClosed);
				queryBuilder.Show(mainForm);
			}

			queryBuilder.BringToFront();
		}

		/// <summary>
		/// Clearing the reference lets the next OnQueryBuilder call create a new window.
		/// </summary>
		private void OnQueryBuilderFormClosed(object sender, FormClosedEventArgs e)
		{
			queryBuilder = null;
		}

		/// <summary>
		/// Takes the builder's conditions and runs them as a search in the current explorer list.
		/// Nothing runs if there is no current list.
		/// </summary>
		private void OnQueryBuilderRun(object sender, EventArgs e)
		{
			// wire the run query call back to show it as a plug in first that will trigger the query run
			List<FindObject.Condition> conditions = new List<FindObject.Condition>();
			queryBuilder.GetConditions(out conditions, true);

			// set the reset query delegate
			MesaUI.ItemListForm itemListForm = mainForm.ItemExplorerGetCurrentSearchList();
			if (itemListForm != null)
			{
				// Subscribed before the search starts so the builder is told when the results have
				// loaded.
				itemListForm.LoadCompleted += new EventHandler(OnItemListLoadCompleted);
				mainForm.ItemExplorerRunSearch(queryBuilder.ObjectType, conditions, MesaUtilities.ResultActions.Unspecificed);
			}
		}

		/// <summary>
		/// Lets the open builder refresh its buttons after a search has loaded, then unsubscribes
		/// so each run notifies only once.
		/// </summary>
		private void OnItemListLoadCompleted(object sender, EventArgs e)
		{
			if (queryBuilder != null)
			{
				queryBuilder.UpdateActionsAndButtons();
			}

			ItemListForm itemListForm = sender as ItemListForm;
			// Removing a new delegate for the same instance and method detaches the one added in
			// OnQueryBuilderRun.
			itemListForm.LoadCompleted -= new EventHandler(OnItemListLoadCompleted);
		}

		/// <summary>
		/// Opens the stored query browser without preselecting an object type.
		/// </summary>
		public void OnRunStoredQuery()
		{
			OnRunStoredQuery(0);
		}

		/// <summary>
		/// Shows the query browser modally and runs the chosen query only if the dialog returns OK;
		/// the browser is disposed afterwards.
		/// </summary>
		protected void OnRunStoredQuery(int objecttype)
		{
			//  kicked off from tab
			using (QueryBrowser queryBrowser = new QueryBrowser(mesaApiUi, objecttype, true))
			{
				if (queryBrowser.ShowDialog(mainForm) == DialogResult.OK)
				{
					mainForm.ItemExplorerRunSearch(queryBrowser.ObjectType, queryBrowser.Conditions, MesaUtilities.ResultActions.Unspecificed);
				}
			}
		}
		#endregion

		#region CloseMultiViewWindows
		/// <summary>
		/// Closes every MDI child of the main form that is currently hidden.
		/// </summary>
		private void CloseMultiViewWindows()
		{
			foreach (Form mdiForm in mainForm.MdiChildren)
			{
				if (mdiForm.Visible == false)
				{
					mdiForm.Close();
				}
			}
		}
		#endregion

		#region June 2010

		/// <summary>
		/// Selects the Main tab when the main form can find it.
		/// </summary>
		internal void ShowHomeTab()
		{
			RibbonTab tab = mainForm.GetToolRibbonTab("Main");
			if (tab != null)
			{
				ultraToolbarsManager.Ribbon.SelectedTab = tab;
			}
		}

		/// <summary>
		/// Passes home page keys to the home page form; ignored when none exists.
		/// </summary>
		internal void ProcessKey_HomePage(string key)
		{
			if (mainForm.HomePageForm != null)
				mainForm.HomePageForm.ProcessKey(key);
		}

		/// <summary>
		/// Reads the checked state of the column toggle named by key and passes it to the home page
		/// form; a missing tool ends the call.
		/// </summary>
		internal void ProcessKey_HomePageColumns(string key)
		{
			bool flag = false;

			ToolBase button;
			// The key names both the ribbon tool and the column, so the form receives the same key
			// it must map.
			if (mainForm.GetToolBase(key, out button))
			{
				flag = (button as StateButtonTool).Checked;
			}
			else
				return;

			if (mainForm.HomePageForm != null)
				mainForm.HomePageForm.ProcessColumnKey(key, flag);
		}
		#endregion

		#region Administration Ribbon

		/// <summary>
		/// Adjusts an existing Admin tab: hides the customize items group, inserts a Change
		/// Tracking group as its second group and appends a Mobile Devices group. Nothing happens
		/// without an Admin tab.
		/// </summary>
		internal void BuildAdminTab()
		{
			if (mainForm.ultraToolbarsManager.Ribbon.Tabs.Exists("Admin"))
			{
				RibbonTab tab = mainForm.ultraToolbarsManager.Ribbon.Tabs["Admin"];

				//Hide the existing customize fields group
				if (tab.Groups.Exists("Admin_CustomizeItems"))
				{
					// The group is hidden rather than removed, so its tools stay registered.
					tab.Groups["Admin_CustomizeItems"].Visible = false;
				}

				//Add a new "Audit Log" group
				if (!tab.Groups.Exists("AuditLog"))
				{
					RibbonGroup ribbonGroup = new RibbonGroup("AuditLog");
					ribbonGroup.Caption = "Change Tracking";
					// Inserted at index 1, directly after the tab's first group.
					tab.Groups.Insert(1, ribbonGroup);

					AddRibbonButton(ribbonGroup, "ModificationLogView", "Modifications", Mesa.Properties.Resources.AuditLogView, Mesa.Properties.Resources.AuditLogView);
					AddRibbonButton(ribbonGroup, "DeleteLogView", "Deletions", Mesa.Properties.Resources.DeleteLogView, Mesa.Properties.Resources.DeleteLogView);
					AddRibbonButton(ribbonGroup, "AuditLogSettings", "Settings", Mesa.Properties.Resources.AuditLogSettings, Mesa.Properties.Resources.AuditLogSettings);
				}

				//Add a new "Mobile Devices" group
				if (!tab.Groups.Exists("MobileDevices"))
				{
					// Created with the key "mobileDevices", while the guard above tests
					// "MobileDevices".
					RibbonGroup ribbonGroup = new RibbonGroup("mobileDevices");
					ribbonGroup.Caption = "Mobile Devices";
					tab.Groups.Add(ribbonGroup);

					this.AddRibbonButton(ribbonGroup, "Admin_MobileOptions", "Options", Mesa.Properties.Resources.Mobile,
						Mesa.Properties.Resources.Mobile);
				}

				// Applied last so the new admin buttons follow the current user's rights.
				mainForm.HideBasedOnSecurity();
			}
		}
		#endregion
	}
}
