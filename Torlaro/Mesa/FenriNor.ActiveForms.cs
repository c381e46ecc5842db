/*
 * Finds, opens and brings forward the MDI child windows of the main form, and routes report,
 * admin, import, note, activity and clipboard commands to whichever window is active.
 * ActivateFormWithObject is the central path. Activities are edited in an appointment or task
 * form. Other object types are shown in a MesaUIForm, which is reused when one already shows the
 * object or its type and built from plugin info otherwise, then loaded through GetObjectToForm and
 * raised through ActivateForm. The ActiveXxxForm helpers each cast ActiveMdiChild to one form
 * type, and most commands use them to pick the window that gets the action. Several methods return
 * early once ExitingApp is set.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Data;
using Infragistics.Win;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.UltraWinTree;
using Infragistics.Win.UltraWinTabbedMdi;
using Infragistics.Win.UltraWinListView;
using Infragistics.Win.UltraWinToolbars;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Infragistics.Win.Misc;
using GartaTec;
using MesaUtilities;
using MesaUI;
using Mesa.CBImportWizard;
using Mesa;
using Infragistics.Win.UltraWinMaskedEdit;
using Infragistics.Win.UltraWinEditors;
using CBControlBase = MesaUtilities.CBControlBase;
using PopupMenu = Infragistics.Win.UltraWinToolbars.PopupMenu;
using System.Collections.Generic;

namespace Mesa
{
    public partial class FenriNor : Form_Treeview, IMainForm
    {
        #region Form Section
        /// <summary>
        /// Shows the object described by nameType and returns whether the request was handled here.
        /// A call from a non-UI thread only queues itself and returns false.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)] //Make code threadsafe -> this will lock shared resources and be used by a single thread at a time
        internal bool ActivateFormWithObject(NameGuidType nameType, bool reloadObject)
        {
            if (InvokeRequired)
            {
                //Because multithreading is not supported, we call this method in a thread safe manner when called by Event Manager
                ArrayList args = new ArrayList(2);
                // The two arguments go into the list in the order nameType, reloadObject.
                // BeginInvoke posts the call to the UI thread without waiting, so this caller gets
                // false whatever the queued call later does.
                args.Add(nameType);
                args.Add(reloadObject);
                this.BeginInvoke(new MesaInvokeHander(ActivateFormWithObjectInvoked), new object[] { args });
                return false;
            }
                        	
            // Once shutdown has started, no window is opened or activated, and a null request is
            // refused the same way.
            if (ExitingApp)
                return false;
            
            if (nameType == null)
                return false;

            // Runs before any activity editor is shown or any record window is created or raised,
            // on every path past the guards above.
            SaveCurrentFrm();
            PluginInfo pluginInfo;
            MesaUIForm mesaUIForm;
            bool pluginAssemblyExists;
            // Activities never get a record window; they are edited in an appointment or task
            // form, and the method returns from this branch.
            if (nameType.Type == (int)MesaUtilsBase.ClientObjectType.Activity)
            {
                bool activateIt = true;
                string error = string.Empty;

                if (error.Length > 0)
                    activateIt = false;

                MesaActivityBaseForm activityForm = null;

                // The subtype alone decides which editor class is used. Both derive from
                // MesaActivityBaseForm, so the code below treats them alike.
                if (MesaActivityWorker.ActivitySubTypeIsAppointmentType(mesaApiUi, nameType.SubType))
                    activityForm = new MesaAppointmentForm(mesaApiUi);
                else
                    activityForm = new MesaTaskForm(mesaApiUi);                

                DialogResult result = DialogResult.Cancel;
                DataRow      row    = null;

                error = string.Empty;

                if (activityForm != null)
                {
                    // Edit reports through its ref parameters and returns an error text, where an
                    // empty string means success. The home page reloads after every edit attempt,
                    // whatever the outcome.
                    error = activityForm.Edit(this, nameType.GuidId, ref result, ref row);

                    HomePageForm homePage = null;

                    if (this.ActiveHomePageForm(ref homePage))
                        homePage.ReLoad();                                     
                }
                    
                // A failed edit only shows a message. An OK result may also publish a type change.
                // In all three branches activateIt ends as true.
                if (error.Length > 0)
                    MesaUtils.ShowErrMsg(String.Format("ERROR:  Unable to properly edit and update an activity.\r\n\r\nReason: {0}", error));
                else if (DialogResult.OK == result)
                {
                    activateIt = true;

                    // The type-change notice is sent only when the edited activity is still the
                    // object that was asked for. It carries the old NameGuidType and the
                    // activity's current one, so a changed type or subtype reaches the listeners
                    // of ApiToMesa.
                    if (activityForm != null &&
                        activityForm.CurrentActivity != null &&
                        activityForm.CurrentActivity.mesaObj != null &&
                        activityForm.CurrentActivity.mesaObj.ObjectId == nameType.GuidId)
                    {
                        // If the type or subtype changes, we need to delete the activity from the calendar!
                        NameGuidTypeChange nameGuidTypeChange =
                            new NameGuidTypeChange(nameType, activityForm.CurrentActivity.mesaObj.GetNameGuidType());

                        this.ApiToMesa(this, new MesaWorkEventArgs(MesaWorkType.objectTypeChanged, nameGuidTypeChange));

                        CalendarForm calendarForm = null;

                        // The calendar is refreshed only when it is the active MDI child, since
                        // ActiveCalendarForm checks ActiveMdiChild alone.
                        if (this.ActiveCalendarForm(ref calendarForm))
                            calendarForm.RefreshData();
                    }
                }
                else
                    activateIt = true;

                return activateIt;
            }
            else
            {
                // The object type number selects the plugin. A null result, or one with an empty
                // location or class name, means there is no usable plugin for this type.
                pluginInfo = this.mesaApiUi.Schema.GetPluginInfoById(nameType.Type);
                mesaUIForm = null;
                pluginAssemblyExists = false;

                // Check to see if tools are enabled for object list form only.
                if (pluginInfo == null || pluginInfo.Location.Length == 0 || pluginInfo.ClassName.Length == 0)
                {
                    // Without a plugin, the only view left is the generic object list form, so its
                    // tool must be enabled. Events have no such view and are refused.
                    if (!this.ToolBaseIsEnabled("mnuToolsObjectListFormOnly"))
                        return false;

                    if (nameType.Type == (int) MesaUtilsBase.ClientObjectType.Event)
                        return false; //there is no ObjectListForm for events.
                    
                    // Set only on this no-plugin path. Below it forces the object-list PluginInfo
                    // to be used when a new window is built.
                    pluginAssemblyExists = true;
                }

				// activatingForm is a reentrancy guard. Show, Init and loading can raise events
				// that call back into this method, and a nested call is refused. The flag is
				// cleared in the finally block, so an exception after this point cannot leave it
				// set.
				if (activatingForm)
					return false;

				// Set only after the guard and just before the try, so the finally block below is
				// what clears it.
				activatingForm = true;
				try
				{
	            // The wait cursor stays on until the finally block puts back the default cursor,
	            // including on the early return when LoadUI fails.
	            Cursor.Current = Cursors.WaitCursor;

		        bool foundOpenWindow = false;
			    if (this.HasChildren)
				{
					MesaUIForm child = null;
					// Every child is checked with no break. If two windows show the same object
					// id, the last one in MdiChildren is used.
					for (int i = 0; i < this.MdiChildren.Length; i++)
					{
						child = this.MdiChildren[i] as MesaUIForm;
						if (child != null && child.ShowingObjectId == nameType.GuidId)
						{
							foundOpenWindow = true;
							mesaUIForm = (MesaUIForm) MdiChildren[i];
						}
					}
				}

				//Don't find by type if a window is already open to display that form
				if (mesaUIForm == null)
					mesaUIForm = this.GetMesaUiFormByType(nameType.Type);
	            
                // When no window shows this object but one shows its type, that window is kept and
                // later reloaded with the new object. A new window is built only when there is
                // none or Ctrl is held.
                if (!foundOpenWindow)
                {
                    if (mesaUIForm == null || MesaUtils.CtrlKeyPressed()) //if cntrl key is pressed, open new form - allow multiple forms of the same object type to be open
                    {
                        mesaUIForm = new MesaUIForm(this);
						// The tag joins the type number and a fixed suffix, for example type 3
						// gives "3_objectsecurityid".
						mesaUIForm.Tag = ("" + nameType.Type + "_" + "objectsecurityid").ToString();

                        // The plural name fills both name arguments of the fallback PluginInfo
                        // built on the next line.
                        string objName = mesaApiUi.Schema.ObjectNameGet(nameType.Type, true); //get plural object name from schema                        
                        // The object list plugin replaces the schema plugin when no plugin was
                        // found or when the object-list-only tool is checked, even if a real
                        // plugin exists.
                        if (pluginAssemblyExists || this.ToolBaseIsChecked("mnuToolsObjectListFormOnly"))
                            pluginInfo = new PluginInfo("Torlaro.exe", "MesaUI.Plugin_ObjectList", nameType.Type, objName, objName, string.Empty, 0);  //if plugin assembly does not exist OR 'show object list form only'

                        // If LoadUI fails, the half-built window is closed and false is returned.
                        // The finally block still clears activatingForm and the cursor.
                        if (mesaUIForm.LoadUI(pluginInfo, this.GetIntialMdiChildSize()))
                        {
                            // MdiParent is set before Show so the window opens as a child, and
                            // ShowingNameType is set before Show as well. Layout of the main form
                            // stays suspended until ResumeLayout below.
                            mesaUIForm.MdiParent = this;
                            this.SuspendLayout();
                            mesaUIForm.ShowingNameType = nameType;
                            mesaUIForm.Show();

                            // Init runs after Show. The plugin's controls are then wired to this
                            // form's key events.
                            mesaUIForm.Init(mesaApiUi);
                            SetKeyChangeEvent(mesaUIForm.newPlugIn);
                            // The plugin is captured in a local so the close handler unwires the
                            // same control tree it wired, even if newPlugIn is replaced later.
                            Control keyPlugIn = mesaUIForm.newPlugIn;
                            mesaUIForm.FormClosed += delegate { RemoveKeyChangeEvent(keyPlugIn); };

                            this.ResumeLayout();
                            this.RepaintMainWindow();
                            UpdateUIWithAllowedFeatures(mesaUIForm);
                            // A newly built window is always loaded with the object, whatever the
                            // caller passed.
                            reloadObject = true;
                        }
                        else
                        {
                            mesaUIForm.Close();
                            return false;
                        }
                    }
                }

                if (mesaUIForm != null)
                {
                    // A reused window that shows another object has that object's explorer mapping
                    // removed and is reloaded. For example, a window showing A that is asked for B
                    // drops A's mapping and loads B.
                    if (mesaUIForm.ShowingObjectId != nameType.GuidId)
                    {
                        this.ItemsExplorerRemoveObjectTypeMap(mesaUIForm.ShowingObjectId);
                        reloadObject = true;
                    }

                    if (reloadObject == true)
                        this.GetObjectToForm(mesaUIForm, nameType);

                    // Looks the window up again by the requested id, which the load above has just
                    // given it, then brings it forward and makes it visible.
                    this.ActivateForm(nameType.GuidId);
                                     
                    RepaintMainWindow();

                    if (ActiveTabularVirtualTree != null)
                        ActiveTabularVirtualTree.Select();
                }

                }
                finally
                {
                activatingForm = false;
                Cursor.Current = Cursors.Default;
                }
                return true;
            }			
        }

        /// <summary>
        /// Unlike the other ActiveXxxForm helpers, this one also requires the record window to be
        /// visible. A hidden active MesaUIForm is still returned through the ref parameter, but
        /// with false.
        /// </summary>
        internal bool ActiveMesaUIForm(ref MesaUIForm frmMesaUIChild)
        {
            frmMesaUIChild = this.ActiveMdiChild as MesaUIForm;
            return (frmMesaUIChild != null) && frmMesaUIChild.Visible;
        }

        /// <summary>
        /// Returns the active child cast to CalendarForm through the ref parameter, and true only
        /// when that cast succeeds.
        /// </summary>
        internal bool ActiveCalendarForm(ref CalendarForm frmCalendar)
        {
            frmCalendar = this.ActiveMdiChild as CalendarForm;
            return (frmCalendar != null);
        }

        #endregion Form Section

        #region Item List Form ------------------------------------------------------

        /// <summary>
        /// Turns the rows selected in the active tabular tree into NameGuidType entries. It returns
        /// null when there is no tree and an empty list when nothing is selected.
        /// </summary>
        private NameGuidType_List ItemExplorerGetSelectedItemsList()
        {
            TabularVirtualTree vt = ActiveTabularVirtualTree; 
            
            NameGuidType_List ngtl = new NameGuidType_List();
            if (vt == null)
                return null;

            if (vt.SelectedItems.Count > 0)
            {
                NameGuidType ngt;
                foreach (DataRow row in vt.SelectedItems)
                {
                    ngt = new NameGuidType();
                    // Rows from the "slimlinked" table hold their object type in a "type" column.
                    // In every other table the table name is the type number itself, for example a
                    // table named "2" gives type 2.
                    if (row.Table.TableName == "slimlinked")
                        ngt.Type = MesaUtilsBase.ParseInteger(row["type"]);
                    else
                        ngt.Type = MesaUtilsBase.ParseInteger(row.Table.TableName);

                    ngt.Name = MesaUtilsBase.ParseString(row["name"]);
                    ngt.GuidId = MesaUtilsBase.ParseGuid(row["objectid"]);
                    ngtl.Add(ngt);                    
                }
            }                            

            return ngtl;
        }

        /// <summary>
        /// A full selection reuses the tree's own result set. Any partial selection is uploaded as
        /// a new server result set made from the selected items.
        /// </summary>
        private Guid GetSelectedItemsResultsID()
        {
            Guid resultsID = Guid.Empty;
            TabularVirtualTree vt = ActiveTabularVirtualTree;

            if (vt.IsAllSelected)
            {
                resultsID = vt.ResultsetID;
                // The shared result set is counted once more, since the report will also use it.
                RecordsetReferenceTracker.Tracker.Increment(resultsID);
            }
            else
                resultsID = this.mesaApiUi.ReportingUploadResults(vt.SelectedObjectType, this.ItemExplorerGetSelectedItemsList());

            return resultsID;
        }

        /// <summary>
        /// Runs a report on the item explorer selection. Guid.Empty from the selection step means
        /// no result set exists, and nothing is shown.
        /// </summary>
        internal bool ItemExplorerRunReport(ReportInfo reportInfo)
        {
            if (this.mesaApiUi == null || !this.mesaApiUi.LoggedIn || !this.mesaApiUi.HasSecurityRights(UserPermissions.RunReports))
            {
                MesaUtils.ShowErrMsg("You do not have rights to run reports");
                return false;
            }

            Guid resultsID = GetSelectedItemsResultsID();
            if (resultsID == Guid.Empty)
                return false;

            //run report              
            ReportPreview reportPreview = new ReportPreview(new Report(this.mesaApiUi, reportInfo) { ResultsetID = resultsID });            
            reportPreview.Show();

            return true;
        }

        /// <summary>
        /// The report uses the active task list's own ResultsetID, and CleanUpOnClosing is turned
        /// off on this preview. The method returns true even when no task list is active and
        /// nothing is shown.
        /// </summary>
        internal bool TaskListRunReport(ReportInfo reportInfo)
        {
            if (this.mesaApiUi == null || !this.mesaApiUi.LoggedIn || !this.mesaApiUi.HasSecurityRights(UserPermissions.RunReports))
            {
                MesaUtils.ShowErrMsg("You do not have rights to run reports");
                return false;
            }
            
            TaskListForm frmTaskList = null;
            if (ActiveTaskListForm(ref frmTaskList))
            {
                Guid selectedID = frmTaskList.ResultsetID;
                ReportPreview taskReport = new ReportPreview(new Report(this.mesaApiUi, reportInfo) { ResultsetID = selectedID });
                taskReport.CleanUpOnClosing = false;
                taskReport.Show();
            }
            return true;            
        }

        /// <summary>
        /// The report source decides what is bound. ItemExplorer binds the explorer's result set
        /// after count and type checks, and ObjectEditForm binds the object shown in the active
        /// record window. Any other source runs with neither set.
        /// </summary>
        internal bool RibbonRunReport(ReportInfo reportInfo)
        {
            if (this.mesaApiUi == null || !this.mesaApiUi.LoggedIn || !this.mesaApiUi.HasSecurityRights(UserPermissions.RunReports))
            {
                MesaUtils.ShowErrMsg("You do not have rights to run reports");
                return false;
            }

            Report report = new Report(this.mesaApiUi, reportInfo);

            if (reportInfo.Source == ReportSource.ItemExplorer)
            {
                if (ItemExplorerGetItemCount() == 0)
                {
                    MesaUtils.ShowInfoMsg("Item Explorer is empty.");
                    return false;
                }

                if (ItemExplorerGetObjectType() != report.ObjectType)
                {
                    MesaUtils.ShowInfoMsg("Item Explorer content is not of the right type to run this report.");
                    return false;
                }

                report.ResultsetID = ItemExplorerGetResultsID();
            }

            if (reportInfo.Source == ReportSource.ObjectEditForm)
            {
                // The cast comes after ActiveFormIsMesaUIForm, and && short-circuits, so it is
                // reached only when that check passes. The record window's plugin type must equal
                // the report's object type.
                if (ActiveFormIsMesaUIForm() && ((MesaUIForm)this.ActiveMdiChild).PluginType == reportInfo.ObjectType)
                    report.ObjectID = ((MesaUIForm)this.ActiveMdiChild).ShowingObjectId;
                else                
                {
                    MesaUtils.ShowInfoMsg("No item of the report type is currently displayed.");
                    return false;
                }
            }

            ReportPreview reportPreview = new ReportPreview(report);
            reportPreview.Show();

            return true;
        }
        #endregion Item List Form

        #region Homepage Form ------------------------------------------------------

        /// <summary>
        /// Same pattern as ActiveCalendarForm, for the home page.
        /// </summary>
        internal bool ActiveHomePageForm(ref HomePageForm frmHomePage)
        {
            frmHomePage = this.ActiveMdiChild as HomePageForm;
            return (frmHomePage != null);
        }

        #endregion Homepage Form

        #region Dashboard Form

        /// <summary>
        /// Same pattern as ActiveCalendarForm, for the dashboard.
        /// </summary>
        internal bool ActiveDashboardForm(ref DashboardForm frmDashboard)
        {
            frmDashboard = this.ActiveMdiChild as DashboardForm;
            return (frmDashboard != null);
        }
        #endregion Dashboard Form

        #region Activity Filter form

        /// <summary>
        /// Out-parameter form of ActiveActivityFilter(). It also updates the print menus as a side
        /// effect.
        /// </summary>
        internal bool ActiveActivityFilter(out ActivityFilterCtrl filterCtrl)
        {
            filterCtrl = ActiveActivityFilter();
            return (filterCtrl != null);
        }

        /// <summary>
        /// Passing bTaskList or its negation keeps the three tools in step. With a task list
        /// active, calendar print is hidden and task-list print and column customising are shown;
        /// otherwise the reverse.
        /// </summary>
        private void UpdateCalendarOptions(bool bTaskList)
        {
            ToolBaseHide("mnuCalendarPrint", bTaskList);
            ToolBaseHide("mnuTaskListPrint", !bTaskList);
            ToolBaseHide("mnuCustomizeColumns", !bTaskList);
        }

        /// <summary>
        /// A calendar's filter takes priority over a task list's. The menu update runs on every
        /// call, so with neither form active the calendar set of tools is shown and null is
        /// returned.
        /// </summary>
        internal ActivityFilterCtrl ActiveActivityFilter()
        {
            ActivityFilterCtrl filterCtrl = null;
            bool bTaskList = false;

            CalendarForm frmCalendar = null;

            if (this.ActiveCalendarForm(ref frmCalendar))
                filterCtrl = frmCalendar.activityFilterCtrl1;

            if (filterCtrl == null)
            {
                TaskListForm frmTaskList = null;

                if (this.ActiveTaskListForm(ref frmTaskList))
                {
                    filterCtrl = frmTaskList.ActivityFilterCtrl;
                    bTaskList = true;
                }
            }

            UpdateCalendarOptions(bTaskList);

            return filterCtrl;         
        }

        internal bool ActiveTaskListForm(ref TaskListForm frmTaskList)
        {
            frmTaskList = this.ActiveMdiChild as TaskListForm;
            return (frmTaskList != null);
        }

        #endregion Activity Filter form

        #region Plugin Base

        /// <summary>
        /// Null unless a visible record window is the active child.
        /// </summary>
        internal WinViewBase ActivePlugin()
        {
            WinViewBase win = null;
            MesaUIForm frmMesa = null;
            if (ActiveMesaUIForm(ref frmMesa))
                win = frmMesa.newPlugIn;

            return win;
        }

        internal bool ActivePlugin(out WinViewBase pluginBase)
        {
            pluginBase = this.ActivePlugin();            
            return pluginBase != null;
        }

        /// <summary>
        /// Guid.Empty when no visible record window is active.
        /// </summary>
        internal Guid ActiveMesaUIFormId()
        {
            Guid objectId = Guid.Empty;
            MesaUIForm frmMesa = null;
            if (ActiveMesaUIForm(ref frmMesa))
                objectId = frmMesa.ShowingObjectId;

            return objectId;
        }

        [MethodImpl(MethodImplOptions.Synchronized)] //Make code threadsafe -> this will lock shared resources and be used by a single thread at a time
        internal bool ActivateForm(int type)
        {
            bool isActive = false;
            if (ExitingApp)
                return isActive;

            MesaUIForm mesaUIForm = this.GetMesaUiFormByType(type);
			if (mesaUIForm != null)
			{
				mesaUIForm.BringToFront();
				isActive = true;
			}

			return isActive;
        }

        [MethodImpl(MethodImplOptions.Synchronized)] //Make code threadsafe -> this will lock shared resources and be used by a single thread at a time
        internal bool ActivateForm(Guid objId)
        {
            bool isActive = false;
            if (ExitingApp)
                return isActive;

            MesaUIForm mesaUIForm = this.GetMesaUiFormById(objId);
            if (mesaUIForm != null)
            {
                mesaUIForm.BringToFront();
                mesaUIForm.Visible = true;
                isActive = true;
            }

            this.RepaintMainWindow();
            return isActive;
        }

        [MethodImpl(MethodImplOptions.Synchronized)] //Make code threadsafe -> this will lock shared resources and be used by a single thread at a time
        internal void GetObjectToForm(MesaUIForm mesaUIFrm, NameGuidType nameType)
        {
            if (ExitingApp)
                return;
            
            this.SuspendLayout();
            if (mesaUIFrm != null && nameType != null && nameType.IsValid())
            {
                mesaUIFrm.GetObjectToForm(nameType);
            }
                        
            this.ResumeLayout();
        }

        #endregion Plugin Base

        #region Admin Tools
        /// <summary>
        /// The API object is passed by ref, so the dialog can replace the reference this form's
        /// field holds.
        /// </summary>
        internal void ShowAdminTools()
        {
            using (AdminToolsForm frm = new AdminToolsForm())
            {
                frm.Init(ref mesaApiUi);
                frm.ShowDialog(this);
            }            
        }

        /// <summary>
        /// Mail merge is modeless. It is registered through NonModalFormOpened before Show, and it
        /// is not disposed here.
        /// </summary>
        internal void MailMerge()
        {
            CBMailMerge.MailMergeWizard mailMergeWizard = new CBMailMerge.MailMergeWizard();
            mailMergeWizard.Initialize(this.mesaApiUi);
            this.NonModalFormOpened(mailMergeWizard);
            mailMergeWizard.Show(this);
        }
        
        internal void FieldCopyMap()
        {
            using (CBViews.CopyMap frmCopyMapping = new CBViews.CopyMap())
            {
                frmCopyMapping.Initialize(this.mesaApiUi);
                frmCopyMapping.ShowDialog(this);
            }
        }

        /// <summary>
        /// The source is set before Initialize, the same order as in the object-id overload below.
        /// </summary>
        internal void MailMergeFromUploadedResults(int objectType, List<Guid> selectedItems)
        {
            CBMailMerge.MailMergeWizard mailMergeWizard = new CBMailMerge.MailMergeWizard();
            mailMergeWizard.SetSource(objectType, selectedItems);
            mailMergeWizard.Initialize(this.mesaApiUi);
            this.NonModalFormOpened(mailMergeWizard);
            mailMergeWizard.Show(this);
        }

        internal void MailMergeFromObjectID(int objectType, Guid ObjectID)
        {
            CBMailMerge.MailMergeWizard mailMergeWizard = new CBMailMerge.MailMergeWizard();
            mailMergeWizard.SetSource(objectType, ObjectID);
            mailMergeWizard.Initialize(this.mesaApiUi); 
            this.NonModalFormOpened(mailMergeWizard);
            mailMergeWizard.Show(this);
        }

        /// <summary>
        /// The form cache is cleared only when LaunchDesigner returns true.
        /// </summary>
        internal void ShowFormDesigner()
        {
            WelnoDex.Designer designer = new WelnoDex.Designer(this.mesaApiUi);
            if (designer.LaunchDesigner(this))
            {
                MesaUIFormCache.Singleton.ClearAll(this);
            }
        }

        internal void ShowFormDesigner(int objectType)
        {
            WelnoDex.Designer designer = new WelnoDex.Designer(this.mesaApiUi);
            if (designer.LaunchDesigner(this))
            {
                MesaUIFormCache.Singleton.ClearAll(this);
            }
        }

                #endregion Admin Tools

        /// <summary>
        /// Record-window tabs get the plugin colour as both background colours and the object
        /// image. Other forms get their icon unless the caption is "Item Explorer" or ShowIcon is
        /// off. Any exception goes to the handler and does not leave this method.
        /// </summary>
        internal void OnMdiManagerInitializeTab(object sender, MdiTabEventArgs e)
        {
            try
            {
                MesaUIForm mesaUIForm = e.Tab.Form as MesaUIForm;
                if (mesaUIForm != null)
                {
                    e.Tab.Settings.TabAppearance.BackColor = mesaUIForm.PluginColor;
                    e.Tab.Settings.TabAppearance.BackColor2 = mesaUIForm.PluginColor;
                    e.Tab.Settings.TabAppearance.Image = GetObjectImage(e.Tab.Form);
                }
                else if (e.Tab.Form.Text != "Item Explorer" && e.Tab.Form.ShowIcon)
                {
                    e.Tab.Settings.TabAppearance.Image = e.Tab.Form.Icon.ToBitmap();
                }
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex);
            }
        }

        #region Search and Find Form

        internal void FindObjects(int objectType)
        {
            // Forwards with subtype 0.
            this.FindObjects(objectType, 0);
        }

        internal void FindObjects(int objectType, int subType)
        {
            this.ShowFindWindow(objectType);
        }

        #endregion Search and Find Form
        
        #region Toooolbar 

        /// <summary>
        /// Handler for close button
        /// </summary>
        internal void ultraTabbedMdiManager1_TabClosed(object sender, MdiTabEventArgs e)
        {
            // Refreshes the UI state once a tab has closed.
            UpdateUI();   
        }

        /// <summary>
        /// Only a logged-in system administrator can run this. For each contact, it reads the
        /// calculated-name field. When GetItem returns false, the current Name is parsed into
        /// title, last name and suffix, those three fields and the calculated-name field are
        /// stored, and Name is replaced by the parsed name before saving.
        /// </summary>
        internal void FixAllContactNames()
        {
            if (mesaApiUi == null || !mesaApiUi.LoggedIn || !mesaApiUi.IsUserSysAdmin())
                return ;

            // Field ids are fixed numbers passed to GetItem and SetItem as they stand.
            int fieldid_nametitle = 1078;
            int fieldid_namesuffix = 1079;
            int fieldid_namelast = 1499;
            int fieldid_namecalc = 1500;
            string title = string.Empty;
            string suffix = string.Empty;
            string last = string.Empty;
            string newName = string.Empty;
            string newNameCalc = string.Empty;
            int nItems = 0;
            ArrayList errList = new ArrayList();

            LookupData lookupData = new LookupData();
            string err = string.Empty;
            err = mesaApiUi.MesaObjectGet(MesaUtilsBase.ClientObjectType.Contact, out lookupData);

            if (err.Length == 0)
            {
                NameGuidType ngt = null;
                MesaObject mesaObj = null;
                object obj = null;
                for(int i=0; i<lookupData.Count; i++)
                {
                    ngt = lookupData.Get(i);
                    if (ngt != null)
                    {
                        err = mesaApiUi.MesaObjectGetByObjectId(ngt.GuidId, ref mesaObj);
                        if (err.Length == 0)
                        {
                            // Contacts whose calculated-name field GetItem does return are left
                            // unchanged, and they are counted neither as updates nor as errors.
                            if (mesaObj != null && 
                                    !mesaApiUi.GetItem(mesaObj, fieldid_namecalc, out obj, typeof(string)))
                            {
                                newNameCalc = mesaObj.Name;
                                newName = MesaUtilsBase.ParseName(newNameCalc, out title, out last, out suffix);

                                mesaApiUi.SetItem(ref mesaObj, fieldid_nametitle, title);
                                mesaApiUi.SetItem(ref mesaObj, fieldid_namelast, last);
                                mesaApiUi.SetItem(ref mesaObj, fieldid_namesuffix, suffix);
                                mesaApiUi.SetItem(ref mesaObj, fieldid_namecalc, newNameCalc);
                                mesaObj.Name = newName;
                    
                                // Each contact is saved separately. One failed save adds its error
                                // text and the loop goes on to the next contact.
                                err = mesaApiUi.MesaObjectSave(ref mesaObj);
                                if (err.Length == 0)
                                    nItems++;
                                else
                                    errList.Add(err);
                            }
                        }
                        else 
                            errList.Add(err);
                    }
                }
            }
            else
                errList.Add(err);

            // For example, 50 contacts with 40 saved and 2 load or save failures give "Updated 40
            // names out of 50 items with 2 errors". A failed list load adds one error against a
            // count from the unfilled lookup.
            MesaUtils.ShowInfoMsg(string.Format("Updated {0} names out of {1} items with {2} errors.", nItems, lookupData.Count, errList.Count));
        }


        #endregion

        #region Graphics

        /// <summary>
        /// Copies the form's drawing surface into a new bitmap the size of the whole form, using
        /// BitBlt between device contexts taken from the form's Graphics and the bitmap's Graphics.
        /// </summary>
        internal Image GetFormImage(Form frm)
        {
            Graphics gSource = frm.CreateGraphics();

            Size size =  frm.Size;
            Bitmap bitmap = new Bitmap(size.Width, size.Height, gSource);           
            Graphics gDest = Graphics.FromImage(bitmap);

            // Each GetHdc is paired with a ReleaseHdc on the same Graphics after the copy. A
            // Graphics cannot be drawn with while its HDC is held.
            IntPtr hdcDest = gSource.GetHdc();
            IntPtr hdcSrc = gDest.GetHdc();

            // For a form of 816x639 with an 800x600 client area, borderWidth is 16 and
            // borderHeight is 39. That gives offsetToCenter 8 and offsetToBottomRight 31, so the
            // copy is 816x639 and starts at (-8,-31) relative to the client origin.
            int borderWidth = frm.Width - frm.ClientRectangle.Width;
            int borderHeight = frm.Height - frm.ClientRectangle.Height;
            int offsetToCenter = borderWidth / 2;
            int offsetToBottomRight = borderHeight - offsetToCenter;

            BitBlt(hdcSrc,
                    0,
                    0,
                    frm.ClientRectangle.Width + borderWidth,
                    frm.ClientRectangle.Height + borderHeight,
                    hdcDest,
                    0 - offsetToCenter,
                    0 - offsetToBottomRight,
                    13369376); 
                        //13369376 is RasterOperation SRCCOPY
            
            gSource.ReleaseHdc(hdcDest);
            gDest.ReleaseHdc(hdcSrc);

            return bitmap;
        }

        #endregion

        #region Export
        /// <summary>
        /// Exports the active tree's rows to CSV under the name "Results". It does nothing when no
        /// tree is active.
        /// </summary>
        internal void ExportSelectedItems()
        {
            TabularVirtualTree vt = ActiveTabularVirtualTree;
            if (vt != null)
                vt.ExportToCSV("Results", true);
        }

        /// <summary>
        /// Does nothing when no tabular tree is active.
        /// </summary>
        internal void ItemExplorerUpdateSelRows()
        {
            TabularVirtualTree vt = ActiveTabularVirtualTree;
            if (vt != null)
                vt.UpdateSelRows();
        }

        /// <summary>
        /// Export is limited to users with the export-and-import right. The form opens on the
        /// Contact object type.
        /// </summary>
        internal void Export()
        {
            if (this.MesaApiUi.HasSecurityRights(UserPermissions.ADMIN_EXPORT_AND_IMPORT))
            {
                using (MesaUI.ExportForm frm = new MesaUI.ExportForm(mesaApiUi, MesaUtilities.MesaUtilsBase.ClientObjectType.Contact))
                    frm.ShowDialog(this);
            }
            else
                MesaUtils.ShowInfoMsg("Please ask your Torlaro Administrator for access to Exporting Functions.");
        }
        #endregion Export

        #region Admin - Changed Password, Edit Users, Edit User Groups
        /// <summary>
        /// Modal mask editor. The API is set before ShowDialog.
        /// </summary>
        internal void ManageMasks()
        {
            using (MaskEditForm frm = new MaskEditForm())
            {
                frm.SetApi(this.mesaApiUi);
                frm.ShowDialog(this);
            }            
        }

        /// <summary>
        /// Shows the users dialog, then lists the contacts it asked for, if any.
        /// </summary>
        internal void ManageUsers()
        {
            MesaUtilities.LookupRequest lookupReq;
            int selectedIndex;
            bool showingItems;
            this.ManageUsers(out lookupReq, out selectedIndex, out showingItems);
            if (showingItems)
                this.ShowObjects(lookupReq, selectedIndex);
        }

        /// <summary>
        /// The out values are set before the dialog opens so they are assigned on every path. They
        /// change only when the dialog closes with OK and asks to show contacts.
        /// </summary>
        internal void ManageUsers(out MesaUtilities.LookupRequest lookupReq, out  int selectedIndex, out bool bShowContacts)
        {
            bShowContacts = false;
            lookupReq = new MesaUtilities.LookupRequest();
            selectedIndex = 0; 
            
            using (MesaAdmin.UsersForm frm = new MesaAdmin.UsersForm(this.mesaApiUi))
            {
                DialogResult result = frm.ShowDialog(this);
                // When the current user's own permissions changed, the form cache is cleared and
                // the security-based hiding is run again. The ribbon owner list is refilled after
                // every dialog.
                if (frm.ChangedCurrentUserPermissions)
                {
                    MesaUIFormCache.Singleton.ClearAll(this);
                    this.HideBasedOnSecurity();
                }

                this.ribbonBarMgr.FillRibbonOwnerList();

                if (DialogResult.OK == result && frm.ShowContacts)
                {
                    lookupReq = frm.LookupRequest;
                    selectedIndex = frm.SelectedIndex;
                    bShowContacts = true;
                }
            }
        }

        #endregion Admin - Changed Password, Edit Users, Edit User Groups

        #region Import Wizards
        
        internal void RunImportWizardNew()
        {
            // After the wizard closes, the owner list is refilled, and the form designer opens if
            // the wizard set ShowFormDesigner.
            if (this.MesaApiUi.HasSecurityRights(UserPermissions.ADMIN_IMPORT))
            {
                using (Mesa.CBImportWizard.CBImportWizard frmAdvancedImport = new Mesa.CBImportWizard.CBImportWizard(this.MesaApiUi))
                {      
                    frmAdvancedImport.ShowDialog(this);
                    this.ribbonBarMgr.FillRibbonOwnerList();
                    if (frmAdvancedImport.ShowFormDesigner)
                        ShowFormDesigner();
                }
            }
            else
                MesaUtils.ShowErrMsg("Please ask your Torlaro Administrator for access to Importing Functions.");
        }

        #endregion

        #region Error Logging

        internal void FixDefaultLoggingDistribution()
        {
            string basedir = MesaUtilsBase.GetAssemblyDirectory();
            
            // ToLower makes the match case-insensitive. Only a log path equal to that fixed
            // default is moved to the assembly's directory; any other path is kept.
            if (ServerConfig.GetExceptionLogPath(basedir).ToLower() == @"c:\program files\torlaro\client\exception.log")
                ServerConfig.UpdateExceptionLogPath(basedir, basedir);                        
        }

        #endregion

        #region TLC related methods

        //TLC related methods
        [MethodImpl(MethodImplOptions.Synchronized)] //Make code threadsafe -> this will lock shared resources and be used by a single thread at a time        
        internal void RefreshCurrentObject()
        {
            MesaUIForm frmMesa = null;
            CalendarForm frmCalendar = null;
            TaskListForm frmTaskList = null;
            HomePageForm frmHomePage = null;
            DashboardForm frmDashboard = null;
            ItemListForm ilFrm;

            // Only the first matching active form type is refreshed. For a record window, notes
            // are saved before the object is reloaded, shown again and its new name sent to the
            // other views. The item explorer's active list is refreshed in every case.
            if (this.ActiveMesaUIForm(ref frmMesa))
            {
                NameGuidType ngt = frmMesa.ShowingNameType;

                frmMesa.SaveNotes();

                frmMesa.RefreshObject();
                this.ShowMesaObject(ngt);

                this.UpdateAllWithNewNameFromServerGet(ngt);
            }            
            else if (this.ActiveCalendarForm(ref frmCalendar))
                frmCalendar.RefreshData();            
            else if (this.ActiveTaskListForm(ref frmTaskList))
                frmTaskList.HardRefresh();                       
            else if (this.ActiveHomePageForm(ref frmHomePage))
                frmHomePage.RefreshData();
            else if (this.ActiveDashboardForm(ref frmDashboard))
                frmDashboard.RefreshCharts();

            // Refreshed independently of the chain above, whenever the explorer has an active
            // list.
            ilFrm = this.itemExplorer.ActiveItemListForm;
            if (ilFrm != null)
                ilFrm.DoRefresh();
        }

        #endregion TLC related methods

        /// <summary>
        /// Refresh of the Notes tab is held while the note is created and released in the finally
        /// block. The tab is hard-refreshed and selected only when a note was created.
        /// </summary>
        internal void AddNoteToCurrentObject()
        {
            MesaUIForm frmMesa = null;
            if (this.ActiveMesaUIForm(ref frmMesa))
            {
                frmMesa.RelatedTabsCtrl.SuspendRefresh(MesaUtilsBase.ClientObjectType.Note);
                try
                {
                if (TabularViewBase.CreateNewNote(this, this.mesaApiUi, frmMesa.PluginType, frmMesa.ShowingObjectId))
                    {
                        frmMesa.RelatedTabsCtrl.HardRefresh(MesaUtilsBase.ClientObjectType.Note);
                        frmMesa.RelatedTabsCtrl.SelectTab(MesaUtilsBase.ClientObjectType.Note);
                    }
                }
                finally
                {
                    frmMesa.RelatedTabsCtrl.ResumeRefresh(MesaUtilsBase.ClientObjectType.Note);
                }
            }
        }

        /// <summary>
        /// Same suspend, refresh and resume pattern as for notes, using the Attachment tab.
        /// </summary>
        internal void AddAttachmentToCurrentObject()
        {
            MesaUIForm frmMesa = null;
            if (this.ActiveMesaUIForm(ref frmMesa))
            {
                try
                {
                    frmMesa.RelatedTabsCtrl.SuspendRefresh(MesaUtilsBase.ClientObjectType.Attachment);
                    if (TabularViewBase.AddNewAttachment(this.mesaApiUi, frmMesa.ShowingObjectId))
                    {
                        frmMesa.RelatedTabsCtrl.HardRefresh(MesaUtilsBase.ClientObjectType.Attachment);
                        frmMesa.RelatedTabsCtrl.SelectTab(MesaUtilsBase.ClientObjectType.Attachment);
                    }
                }
                finally
                {
                    frmMesa.RelatedTabsCtrl.ResumeRefresh(MesaUtilsBase.ClientObjectType.Attachment);
                }
            }
        }

        /// <summary>
        /// Ribbon tool value changes are handled by the ribbon manager.
        /// </summary>
        internal void ultraToolbarsManager1_ToolValueChanged(object sender, Infragistics.Win.UltraWinToolbars.ToolEventArgs e)
        {
            this.ribbonBarMgr.OnToolValueChanged(sender, e);
        }

        /// <summary>
        /// The Clear command empties every list.
        /// </summary>
        internal void ObjectList_Clear_Click(object sender, System.EventArgs e)
        {
            this.ClearAllLists();
        }

        /// <summary>
        /// Key strokes on the main form go to the menu manager.
        /// </summary>
        private void FenriNor_KeyUp(object sender, KeyEventArgs e)
        {
            this.menuMgr.EventHandler_KeyStroke(sender, e);
        }

        /// <summary>
        /// Walks the plugin's controls, recursing only into Panels. Each CBControlBase found gets
        /// KeyChange added to both KeyUp and KeyDown of this form, so a control nested in any other
        /// container type is not reached.
        /// </summary>
        internal void SetKeyChangeEvent(Control parentControl)
        {
            if (parentControl != null)
            {
                Control control = null;
                CBControlBase plugInControl = null;
                for (int i = 0; i < parentControl.Controls.Count; i++)
                {
                    control = parentControl.Controls[i];

                    plugInControl = control as CBControlBase;
                    if (plugInControl != null)
                    {                        
                        // The same handler is added for both KeyUp and KeyDown. It is added again
                        // on each call, and is removed when the record form closes.
                        this.KeyUp += new KeyEventHandler(plugInControl.KeyChange);
                        this.KeyDown += new KeyEventHandler(plugInControl.KeyChange);

                    }
                    else if (control is System.Windows.Forms.Panel)
                    {
                        this.SetKeyChangeEvent(control);
                    }

                }
            }
        }

        /// <summary>
        /// Mirrors SetKeyChangeEvent's walk. Delegates compare equal by target and method, so each
        /// -= removes one matching subscription from each event.
        /// </summary>
        private void RemoveKeyChangeEvent(Control parentControl)
        {
            if (parentControl == null)
                return;
            foreach (Control control in parentControl.Controls)
            {
                CBControlBase plugInControl = control as CBControlBase;
                if (plugInControl != null)
                {
                    this.KeyUp -= new KeyEventHandler(plugInControl.KeyChange);
                    this.KeyDown -= new KeyEventHandler(plugInControl.KeyChange);
                }
                else if (control is System.Windows.Forms.Panel)
                    this.RemoveKeyChangeEvent(control);
            }
        }

        /// <summary>
        /// Opens a new appointment or task form, starting now and lasting one hour. It returns the
        /// created activity on OK and null otherwise.
        /// </summary>
        internal MesaActivity ScheduleActivity(int subType, bool contextMenu)
        {
            MesaActivity activity = null;

            bool bActiveFormSelectedItems = true;

            // A context-menu call schedules for the item explorer selection. Otherwise it
            // schedules for the object of the active form.
            if (contextMenu)
                bActiveFormSelectedItems = false;

            MesaActivityBaseForm activityForm = null;

            if (MesaActivityWorker.ActivitySubTypeIsAppointmentType(mesaApiUi, subType))
                activityForm = new MesaAppointmentForm(mesaApiUi);
            else
                activityForm = new MesaTaskForm(mesaApiUi);
                        
            LookupData selItems = new LookupData();
            if (bActiveFormSelectedItems)
            {
                NameGuidType ngt = this.GetActiveNameType();
                if (ngt != null)                
                    selItems.Add(ngt);
            }
            else
            {
                selItems = this.itemExplorer.GetSelectedItemsAsLookupData(); 
            }

            // ScheduledFor is set only when there is at least one item, and the explorer's result
            // is checked for null.
            if (selItems != null && selItems.Count > 0)
                activityForm.ScheduledFor = selItems;
            
            // The same instant is used for start and end, so for example 14:05 gives an activity
            // from 14:05 to 15:05.
            DateTime dtNow = DateTime.Now;

            DialogResult result = DialogResult.Cancel;
            DataRow row = null;
            MesaUIForm frmMesa = null;
            // The Activity tab's refresh is held during the dialog and always released in the
            // finally block. It is hard-refreshed only after an OK result.
            if (this.ActiveMesaUIForm(ref frmMesa))
                frmMesa.RelatedTabsCtrl.SuspendRefresh(MesaUtilsBase.ClientObjectType.Activity);
            try
            {
                activityForm.NewActivity(this, subType, dtNow, dtNow.AddHours(1), ref result, ref row);
            }
            finally
            {
                if (frmMesa != null)
                    frmMesa.RelatedTabsCtrl.ResumeRefresh(MesaUtilsBase.ClientObjectType.Activity);
            }
            if (result == DialogResult.OK)
            {

                if (frmMesa != null)
                {
                    frmMesa.RelatedTabsCtrl.HardRefresh(MesaUtilsBase.ClientObjectType.Activity);
                }
                activity = activityForm.CurrentActivity;
                // Both calendar events are raised only for a saved activity.
                mesaApiUi.FireCalendarUpdateMoreInfo();
                mesaApiUi.FireCalendarChanged();

            }
            return activity;
        }

        /// <summary>
        /// The item name comes from the tag of the selected tool in the "CustomizeItems" option
        /// set. The type comes from the "Admin_ItemToCustomize" tag, falling back to the None
        /// object type. If either tool is missing, the value stays empty or 0.
        /// </summary>
        internal void OpenSchemaEditor()
        {
            string name = string.Empty;
            int type = 0;
            if (ultraToolbarsManager.OptionSets["CustomizeItems"] != null && ultraToolbarsManager.OptionSets["CustomizeItems"].SelectedTool != null)
                name = MesaUtilsBase.ParseString(ultraToolbarsManager.OptionSets["CustomizeItems"].SelectedTool.Tag);
            if (ultraToolbarsManager.Tools["Admin_ItemToCustomize"] != null)
                type = MesaUtilsBase.ParseInteger(ultraToolbarsManager.Tools["Admin_ItemToCustomize"].SharedProps.Tag, (int)MesaUtilsBase.ClientObjectType.None);
            
			OpenAdminObjectManager(type, name);
        }

        private void FenriNor_Activated(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// The clipboard panel's button and list events are passed to the clipboard manager.
        /// </summary>
        private void btnClipboard_ClearAll_Click(object sender, EventArgs e)
        {
            this.clipboardMgr.Clipboard_Clear();
        }

        private void lvClipboard_ItemSelectionChanged(object sender, Infragistics.Win.UltraWinListView.ItemSelectionChangedEventArgs e)
        {
            this.clipboardMgr.Clipboard_UI_EventHandler_ItemSelectionChanged(sender, e);
        }

        private void lvClipboard_DoubleClick(object sender, EventArgs e)
        {
            this.clipboardMgr.Clipboard_UI_EventHandler_DoubleClick(sender, e);
        }

    }
}
