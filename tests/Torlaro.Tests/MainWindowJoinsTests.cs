using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Domain;
using FindObject;
using Infragistics.Win.UltraWinToolbars;
using Mesa;
using MesaUtilities;
using Models;
using Torlaro;
using Torlaro.RequestResponseParameters;
using Xunit;

namespace Torlaro.Tests
{
    // The main window signed in over stand-ins: the request/response path's server answers every
    // request with an empty reply, the REST path's request manager with an empty DataSet (the roles
    // as sign-in loads them) or what a test answers; both keep what they were asked.
    [Collection("MesaSchema")]
    public class MainWindowJoinsTests : IDisposable
    {
        /// <summary>
        /// The object type every test registers in the schema; the constructor adds it and Dispose
        /// clears the schema again.
        /// </summary>
        private const int Contacts = 9120;
        /// <summary>
        /// Covers private, public, static and instance members, so one set of flags finds the
        /// static _requestManager field, instance fields and protected methods alike.
        /// </summary>
        private const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public;

        /// <summary>
        /// Records each request-and-response call and replies with whatever Answer returns,
        /// reporting success every time.
        /// </summary>
        private class StandInServer : ICBRequestResponseSvc
        {
            public readonly List<CBRequest> Requests = new List<CBRequest>();
            /// <summary>
            /// By default every request gets an empty CBResponse; a test replaces this to play the
            /// server for the methods it checks.
            /// </summary>
            public Func<CBRequest, CBResponse> Answer = r => new CBResponse();

            public bool Request(CBRequest cbRequest, ref CBResponse cbResponse)
            {
                // Add here and the snapshot in Sent take the same lock, so a snapshot never
                // catches the list mid-Add.
                lock (Requests)
                {
                    Requests.Add(cbRequest);
                }
                cbResponse = Answer(cbRequest);
                return true;
            }

            /// <summary>
            /// Returns a copy, so assertions can run LINQ over it while more requests keep
            /// arriving.
            /// </summary>
            public CBRequest[] Sent()
            {
                lock (Requests)
                {
                    return Requests.ToArray();
                }
            }

            /// <summary>
            /// Both return empty strings whatever they are given.
            /// </summary>
            public string DiscoverServers(ref string xmlText) { return string.Empty; }
            public string SetServerState(ServiceState serviceState) { return string.Empty; }
        }

        /// <summary>
        /// Overrides Request so every REST call is recorded and answered by Answer instead of going
        /// over the network.
        /// </summary>
        private class StandInRest : CBRestRequestManager
        {
            public readonly List<CBAPIRequest> Requests = new List<CBAPIRequest>();
            /// <summary>
            /// The default answer gives Get_UsersGetRoles the roles sign-in expects and every other
            /// method a DataSet holding one empty table.
            /// </summary>
            public Func<CBAPIRequest, CBAPIResponse> Answer = r => r.RequestMethod == "Get_UsersGetRoles" ? Reply(Roles()) : Reply(new DataSet { Tables = { new DataTable() } });

            public StandInRest() : base(new UserData()) { }

            public override CBAPIResponse Request(CBAPIRequest request)
            {
                lock (Requests)
                {
                    Requests.Add(request);
                }
                // Answer runs outside the lock, so a slow or re-entrant answer doesn't block other
                // threads from recording requests.
                return Answer(request);
            }

            /// <summary>The requests so far (lists read their rows on a worker thread).</summary>
            public CBAPIRequest[] Sent()
            {
                lock (Requests)
                {
                    return Requests.ToArray();
                }
            }
        }

        /// <summary>The roles as sign-in loads them: no users or groups, one licensed user.</summary>
        private static DataSet Roles()
        {
            // LicensedUsers has a single int column, UserCount, with one row of 1. Users, Groups
            // and MyGroups have no columns; the users test adds columns to Users itself.
            DataTable licensed = new DataTable("LicensedUsers");
            licensed.Columns.Add("UserCount", typeof(int));
            licensed.Rows.Add(1);
            return new DataSet { Tables = { new DataTable("Users"), new DataTable("Groups"), licensed, new DataTable("MyGroups") } };
        }

        /// <summary>
        /// Wraps one value as the first item of a response; callers can Add more items after it, as
        /// SearchListOf does with the result set id and row count.
        /// </summary>
        private static CBAPIResponse Reply(object value)
        {
            CBAPIResponse response = new CBAPIResponse();
            response.Add(value);
            return response;
        }

        /// <summary>
        /// The application's shared API instance; the tests change its transport and session id,
        /// and Dispose puts them back.
        /// </summary>
        private readonly MesaApiUi api = AppMain.mesaApiUi;
        private readonly StandInServer server = new StandInServer();
        private readonly StandInRest rest = new StandInRest();
        /// <summary>
        /// Read and set with a null target, so this is a static field shared by every MesaApi.
        /// </summary>
        private readonly FieldInfo restField = typeof(Mesa.MesaApi).GetField("_requestManager", Any);
        private readonly FieldInfo imagesRestField = typeof(CBImageManager).GetField("_requestManager", Any);
        /// <summary>
        /// The REST manager MesaApi held before the test, kept for Dispose.
        /// </summary>
        private readonly object restBefore;
        /// <summary>
        /// Set by ShowMain; Dispose disposes it unless a test already did, as the tray Exit test
        /// does.
        /// </summary>
        private FenriNor main;

        public MainWindowJoinsTests()
        {
            // Registered first so every window and list built later can resolve the Contacts type.
            MesaSchema.Instance.AddObject(new SchemaObject(Contacts, "Contacts", "Contact", 0, 0, null, false));
            restBefore = restField.GetValue(null);
            restField.SetValue(null, rest);
            imagesRestField.SetValue(CBImageManager.Instance, rest);
            CBTransport transport = new CBTransport(TransportMode.Http);
            typeof(CBTransport).GetField("server", Any).SetValue(transport, server);
            typeof(Mesa.MesaApi).GetField("cbTransport", Any).SetValue(api, transport);
            // A fresh non-empty session id; Dispose resets it to Guid.Empty.
            api.sessionId = Guid.NewGuid();
        }

        public void Dispose()
        {
            // The exit test disposes the window itself, so disposing again is skipped.
            if (main != null && !main.IsDisposed)
            {
                // The static flag is set only for this dispose and cleared just below, so it can't
                // carry into the next test.
                FenriNor.ExitingApp = true;
                main.Dispose();
            }
            FenriNor.ExitingApp = false;
            api.sessionId = Guid.Empty;
            typeof(Mesa.MesaApi).GetField("cbTransport", Any).SetValue(api, null);
            restField.SetValue(null, restBefore);
            imagesRestField.SetValue(CBImageManager.Instance, restBefore);
            // Also removes any type a test added on top of Contacts, such as the Activity type.
            MesaSchema.Instance.Clear();
        }

        /// <summary>The main window as AppMain opens it once signed in, shown, with the session's
        /// history joined to it and its explorer as PostLoginSetUp_Connected joins them.</summary>
        private FenriNor ShowMain()
        {
            main = new FenriNor(false);
            // The history and its joins are built here: its SelectedObject event goes to the
            // window's handler and the explorer shares the same instance. The recent-items tests
            // depend on both joins.
            main.mesaMruHistory = new MesaMruHistory(20);
            main.mesaMruHistory.SelectedObject += new SelectedObjectEventHandler(main.mesaMruHistory_SelectedObject);
            main.itemExplorer.MruHistory = main.mesaMruHistory;
            // Showing and then pumping messages lets the window's load and activation handlers run
            // before a test starts.
            main.Show();
            Application.DoEvents();
            return main;
        }

        /// <summary>The schema's plug-in of the test type (the generic list form), as a record window opens it.</summary>
        private static void PlugInOfContacts()
        {
            // Replaces the private plug-in dictionary with a single entry, so a record window of
            // the Contacts type finds the generic list plug-in.
            typeof(MesaSchema).GetField("_plugins", Any).SetValue(MesaSchema.Instance, new Dictionary<int, PluginInfo>
            {
                { Contacts, new PluginInfo("MesaUI.dll", "MesaUI.Plugin_ObjectList", Contacts, "Contacts", "Contact", string.Empty, 0) }
            });
        }

        /// <summary>A record window of the main window showing the record, its view loaded.</summary>
        private MesaUIForm OpenRecordWindow(NameGuidType record)
        {
            // With the main window as MDI parent, the last form shown becomes ActiveMdiChild,
            // which the tests read.
            MesaUIForm form = new MesaUIForm(main) { ShowingNameType = record, MdiParent = main };
            // Gives the form a view for the record's type up front.
            form.newPlugIn = new WinViewBase { DesignedForObjectType = record.Type };
            form.Show();
            return form;
        }

        /// <summary>
        /// Polls every 20 ms for up to 20 seconds, pumping messages between checks. It returns
        /// quietly on timeout, so the caller's own assertions report the failure.
        /// </summary>
        private static void WaitFor(Func<bool> done)
        {
            for (DateTime end = DateTime.Now.AddSeconds(20); !done() && DateTime.Now < end; )
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
        }

        [Fact]
        public void RibbonSearchRunsInTheExplorersSearchListWithItsConditions()
        {
            Guid found = Guid.NewGuid();
            Func<CBAPIRequest, CBAPIResponse> answer = rest.Answer;
            // Only the stored-query call is answered with a result set of one row; every other
            // request falls through to the answer in place before.
            rest.Answer = r => r.RequestMethod == "Get_RunStoredQueryForOutlook"
                ? Reply(new CBChartFindResultsResponse { resultSetId = found, resultsCount = 1 }) : answer(r);
            FenriNor form = ShowMain();
            List<Condition> conditions = new List<Condition>
            {
                new Condition(new Field(Contacts, 1, typeof(string)), DataTypeString.GetOperator(0), "smith", string.Empty, string.Empty, false)
            };

            form.ItemExplorerRunSearch(Contacts, conditions, ResultActions.Replace);

            CBAPIRequest find = rest.Sent().Single(r => r.RequestMethod == "Get_RunStoredQueryForOutlook");
            // The query's first argument must be exactly what FindObjectWorker builds for the same
            // type and conditions.
            Assert.Equal(FindObjectWorker.BuildArgumentList(Contacts, conditions), find[0]);
            MesaUI.ItemListForm list = form.ItemExplorerGetCurrentSearchList();
            // Compares type and search id as one array, so a failure shows both values.
            Assert.Equal(new object[] { Contacts, found }, new object[] { list.ObjectType, list.TabularVirtualTree.SearchID });
        }

        [Fact]
        public void ChoosingARecentItemBringsUpTheRecordItNames()
        {
            // Record windows need a plug-in of their type to open.
            PlugInOfContacts();
            FenriNor form = ShowMain();
            NameGuidType ann = new NameGuidType("Ann", Guid.NewGuid(), Contacts, 0);
            NameGuidType bob = new NameGuidType("Bob", Guid.NewGuid(), Contacts, 0);
            OpenRecordWindow(ann);
            OpenRecordWindow(bob);
            // Bob was opened last, so his window is active before Ann is chosen from the history.
            Assert.Equal(bob.GuidId, ((MesaUIForm)form.ActiveMdiChild).ShowingObjectId);

            // Picking Ann's entry raises SelectedObject, which the main window routes to bring her
            // window forward.
            form.mesaMruHistory.SelectedMRU(ann, true);
            Application.DoEvents();

            Assert.Equal(ann.GuidId, ((MesaUIForm)form.ActiveMdiChild).ShowingObjectId);
        }

        [Fact]
        public void TheBackMenuListsTheRecordWindowActivatedBefore()
        {
            FenriNor form = ShowMain();
            OpenRecordWindow(new NameGuidType("Ann", Guid.NewGuid(), Contacts, 0));
            OpenRecordWindow(new NameGuidType("Bob", Guid.NewGuid(), Contacts, 0));

            // Showing the popup is what fills the back menu. Only visible tools are compared
            // below.
            form.ultraToolbarsManager.ShowPopup("mnuNavigateBack", form);

            PopupMenuTool back = (PopupMenuTool)form.ultraToolbarsManager.Tools["mnuNavigateBack"];
            // With Bob active, Ann is the one record activated before him.
            Assert.Equal(new[] { "Ann" }, back.Tools.Cast<ToolBase>().Where(t => t.SharedProps.Visible).Select(t => t.SharedProps.Caption));
        }

        [Fact]
        public void OpeningTheRecentItemsAfterGoingBackKeepsTheWayForward()
        {
            // The server keeps the recent items the main window saves and gives them back.
            string lastSeen = string.Empty;
            // Keeps the LastSeen string from each SetUserSettings call (type in parameter 0, text
            // in parameter 1) and returns it to GetUserSettings with a UTC timestamp as the second
            // parameter. Any other request gets an empty reply.
            server.Answer = r =>
            {
                if (r.RequestMethodId == RequestMethodId.SetUserSettings && (SettingsType)r.GetRequestParam(0) == SettingsType.LastSeen)
                    lastSeen = (string)r.GetRequestParam(1);
                if (r.RequestMethodId != RequestMethodId.GetUserSettings)
                    return new CBResponse();
                CBResponse stored = new CBResponse();
                stored.InitRequestParams(2);
                stored.SetRequestParam(0, lastSeen);
                stored.SetRequestParam(1, DateTime.UtcNow);
                return stored;
            };
            FenriNor form = ShowMain();
            OpenRecordWindow(new NameGuidType("Ann", Guid.NewGuid(), Contacts, 0));
            OpenRecordWindow(new NameGuidType("Bob", Guid.NewGuid(), Contacts, 0));
            // Going back from Bob to Ann leaves Bob ahead, so moving forward is allowed.
            form.mesaMruHistory.BackGo();
            Application.DoEvents();
            Assert.True(form.mesaMruHistory.NextAllowed());

            // The ribbon's Recent gallery dropped down (MenuMgr.BeforeToolDropdown builds its items, the newest first).
            Func<ToolStripItemCollection, IEnumerable<ToolStripItem>> all = null;
            // Both helpers flatten recursively: all walks nested drop-down items and descendants
            // walks child controls. Together they find the Recent item wherever it sits in the
            // ribbon.
            all = items => items.Cast<ToolStripItem>().SelectMany(i => new[] { i }.Concat(i is ToolStripDropDownItem d ? all(d.DropDownItems) : new ToolStripItem[0]));
            Func<Control, IEnumerable<Control>> descendants = null;
            descendants = c => c.Controls.Cast<Control>().SelectMany(child => new[] { child }.Concat(descendants(child)));
            ToolStripDropDownItem recent = (ToolStripDropDownItem)descendants(form).OfType<ToolStrip>().SelectMany(t => all(t.Items)).First(i => i.Name == "mnuNavigateRecent_RB");
            // Dropping it down rebuilds the items from the stored recent list.
            recent.ShowDropDown();
            Assert.Equal(new[] { "Ann", "Bob" }, recent.DropDownItems.Cast<ToolStripItem>().Select(i => i.Text));
            recent.HideDropDown();

            // Rebuilding the gallery must not move the history's position: the entry after the
            // current one is still Bob.
            Assert.True(form.mesaMruHistory.NextAllowed());
            Assert.Equal("Bob", form.mesaMruHistory.LookupDataHistory.Get(form.mesaMruHistory.LookupDataHistory.PositionIndex + 1).Name);
        }

        /// <summary>
        /// A search in the explorer's search list whose results are the records the stand-in
        /// server holds (onServer, of the first one's type, read again at each refresh); returns once the rows are shown.
        /// </summary>
        private MesaUI.ItemListForm SearchListOf(List<NameGuidType> onServer)
        {
            // onServer must hold at least one record, since its first entry gives the type and an
            // empty list makes onServer[0] throw. The stored query reports the current count, and
            // each Get_Recordset call rebuilds the rows from onServer.
            Guid found = Guid.NewGuid();
            Func<CBAPIRequest, CBAPIResponse> answer = rest.Answer;
            rest.Answer = r =>
            {
                if (r.RequestMethod == "Get_RunStoredQueryForOutlook")
                {
                    return Reply(new CBChartFindResultsResponse { resultSetId = found, resultsCount = onServer.Count });
                }
                if (r.RequestMethod != "Get_Recordset")
                {
                    return answer(r);
                }
                // The table is named after the type number, with objectid, name and subtypecode
                // columns in that order.
                DataTable rows = new DataTable(onServer[0].Type.ToString());
                rows.Columns.Add("objectid", typeof(Guid));
                rows.Columns.Add("name", typeof(string));
                rows.Columns.Add("subtypecode", typeof(int));
                // Iterates over a copy, so a test can change onServer while a worker thread is
                // reading rows.
                foreach (NameGuidType record in onServer.ToList())
                {
                    rows.Rows.Add(record.GuidId, record.Name, record.SubType);
                }
                // The reply is the rows first, then the result set id, then the row count; with
                // two records the items are the DataSet, found and 2.
                CBAPIResponse response = Reply(new DataSet { Tables = { rows } });
                response.Add(found);
                response.Add(rows.Rows.Count);
                return response;
            };
            // A search with no conditions replaces the current results in the explorer's search
            // list.
            main.ItemExplorerRunSearch(onServer[0].Type, new List<Condition>(), ResultActions.Replace);
            MesaUI.ItemListForm list = main.ItemExplorerGetCurrentSearchList();
            // The rows are loaded on a worker thread, so this waits until the count matches what
            // the server holds.
            WaitFor(() => list.RowCount == onServer.Count);
            return list;
        }

        [Fact]
        public void TheListsOpenCommandBringsUpTheRecord()
        {
            NameGuidType ann = new NameGuidType("Ann", Guid.NewGuid(), Contacts, 0);
            NameGuidType bob = new NameGuidType("Bob", Guid.NewGuid(), Contacts, 0);
            PlugInOfContacts();
            FenriNor form = ShowMain();
            OpenRecordWindow(ann);
            OpenRecordWindow(bob);

            // What a list's Open (TabularViewBase.OpenItem) hands the item explorer for its selected row.
            LookupRequest open = new LookupRequest { ShowObject = ann.GuidId };
            // Fills the lookup with Ann alone, as a list's Open does for one selected row.
            open.LookupDataRet.PopulateWithSingleObject(ann.GuidId, Contacts, ann.Name, 0);
            // Bob's window is active, so the check below only passes if this brings Ann's window
            // forward.
            form.ItemExplorer.FormToMesaUI(null, new MesaWorkEventArgs(MesaWorkType.ObjectOpen, open));

            Assert.Equal(ann.GuidId, ((MesaUIForm)form.ActiveMdiChild).ShowingObjectId);
        }

        [Fact]
        public void ADeletedRecordLeavesTheOpenListsAndItsWindowGoes()
        {
            NameGuidType ann = new NameGuidType("Ann", Guid.NewGuid(), Contacts, 0);
            NameGuidType bob = new NameGuidType("Bob", Guid.NewGuid(), Contacts, 0);
            List<NameGuidType> onServer = new List<NameGuidType> { ann, bob };
            ShowMain();
            MesaUI.ItemListForm list = SearchListOf(onServer);
            MesaUIForm annWindow = OpenRecordWindow(ann);

            // What MesaApi.MesaObjectDelete raises once the server deleted the record.
            onServer.Remove(ann);
            // Both overloads are raised, by id and by name-and-type, as happens after a server
            // delete.
            api.FireObjectDeleted(ann.GuidId);
            api.FireObjectDeleted(ann);

            Assert.False(annWindow.Visible);   // the last window of its type hides (for reuse) rather than closes
            // Ann was removed from onServer before the events, so the list's reread returns only
            // Bob.
            Assert.Equal(1, list.RowCount);
        }

        [Fact]
        public void ARightClickOnAListOpensTheMainWindowsListMenu()
        {
            ShowMain();
            MesaUI.ItemListForm list = SearchListOf(new List<NameGuidType> { new NameGuidType("Ann", Guid.NewGuid(), Contacts, 0) });

            // What the list's tree raises for a right click: mnuContextTreeview drops down and MenuMgr builds it for the tree.
            typeof(Control).GetMethod("OnMouseUp", Any).Invoke(list.TabularVirtualTree, new object[] { new MouseEventArgs(MouseButtons.Right, 1, 5, 5, 0) });
            main.ultraToolbarsManager.CloseMenus();

            // The menu manager must have recorded this tree as the one the context menu acts on.
            Assert.Same(list.TabularVirtualTree, main.menuMgr.ActiveTreeViewOld);
        }

        private void Click(string key)
        {
            // PerformToolClick is not public, so reflection invokes it to fire the tool's click as
            // the ribbon would.
            typeof(UltraToolbarsManager).GetMethod("PerformToolClick", Any).Invoke(main.ultraToolbarsManager, new object[] { main.ultraToolbarsManager.Tools[key] });
        }

        [Fact]
        public void BatchDeleteOfTheWholeListSendsTheListsResultSet()
        {
            ShowMain();
            MesaUI.TabularVirtualTree tree = SearchListOf(new List<NameGuidType> { new NameGuidType("Ann", Guid.NewGuid(), Contacts, 0), new NameGuidType("Bob", Guid.NewGuid(), Contacts, 0) }).TabularVirtualTree;
            // Every row is selected, so the delete covers the whole list.
            tree.SelectAllRows();

            // The user answers Yes to "Delete the 2 selected items?".
            using (Timer yes = new Timer { Interval = 100 })
            {
                // The WinForms timer keeps ticking inside the modal loop. Setting DialogResult
                // closes the open message box with Yes.
                yes.Tick += (s, e) => Application.OpenForms.OfType<Form_MessageBox>().ToList().ForEach(box => box.DialogResult = DialogResult.Yes);
                yes.Start();
                Click("mnuBatchDelete");
            }

            CBRequest delete = server.Sent().Single(r => r.RequestMethodId == RequestMethodId.BatchDelete);
            // Parameter 1 must be the list's result set id and parameter 2 true.
            Assert.Equal(new object[] { tree.ResultsetID, true }, new[] { delete.GetRequestParam(1), delete.GetRequestParam(2) });
        }

        [Fact]
        public void TheTaskListsWholeListIsTheResultSetTheServerClones()
        {
            Guid copy = Guid.NewGuid();
            // What the server's find operation answers: the results, then its int, guid, date and text outputs.
            server.Answer = r => r.RequestMethodId == RequestMethodId.FindOperation ? RecordingServer.Reply(new DataSet(), -1, copy, DateTime.MinValue, string.Empty) : new CBResponse();

            // What TaskListForm.GetSelectedItemsResultsID asks for with every row selected.
            Assert.Equal(copy, api.FindResultsClone(Guid.NewGuid()));
        }

        [Fact]
        public void UnlinkSendsTheSelectedRowAndTheRowItIsListedUnder()
        {
            NameGuidType ann = new NameGuidType("Ann", Guid.NewGuid(), Contacts, 0);
            Guid carl = Guid.NewGuid();
            server.Answer = r =>
            {
                // Only the linked-records request for Ann is answered with rows; anything else
                // gets an empty reply.
                if (r.RequestMethodId != RequestMethodId.TabularGetSlimLinkedRecordset || (Guid)r.GetRequestParam(0) != ann.GuidId)
                {
                    return new CBResponse();
                }
                DataTable rows = new DataTable("slimlinked") { Columns = { { "objectid", typeof(Guid) }, { "parentobjectid", typeof(Guid) }, { "name", typeof(string) }, { "type", typeof(int) } } };
                // One related row, Carl, listed with Ann as his parent.
                rows.Rows.Add(carl, ann.GuidId, "Carl", Contacts);
                return RecordingServer.Reply(new DataSet { Tables = { rows } }, Guid.NewGuid());
            };
            ShowMain();
            MesaUI.ItemListForm list = SearchListOf(new List<NameGuidType> { ann });
            list.Detail = true;   // the rows open to their related records
            // The root's first child is Ann, and her first child is Carl, so Carl's row is the one
            // selected.
            list.TabularVirtualTree.RootRow.ChildRowByIndex(0).ChildRowByIndex(0).Selected = true;

            Click("Context_Unlink");

            CBRequest unlink = server.Sent().Single(r => r.RequestMethodId == RequestMethodId.MesaObjectRelateManyToMany);
            // Parameter 0 is the parent row's id as text, parameter 1 the selected row's id as
            // text, and parameter 2 false.
            Assert.Equal(new object[] { ann.GuidId.ToString(), carl.ToString(), false }, new[] { unlink.GetRequestParam(0), unlink.GetRequestParam(1), unlink.GetRequestParam(2) });
        }

        [Fact]
        public void SeveralRecordsOpenedTogetherGoToTheMainWindowsListWhichOpensTheFirst()
        {
            ShowMain();
            LookupData found = new LookupData();   // a lookup's records, as a list or the task list opens them
            Guid ann = Guid.NewGuid();
            found.Add(ann, Contacts, "Ann", 0);
            found.Add(Guid.NewGuid(), Contacts, "Carl", 0);

            // Two records are handed over together; the first, Ann, must end up in one of the
            // record windows.
            main.ShowMesaObject(found);

            Assert.Contains(main.MdiChildren.OfType<MesaUIForm>(), f => f.ShowingObjectId == ann);
        }

        [Fact]
        public void AnAppointmentOpenedFromAListOpensTheAppointmentForm()
        {
            // The Activity type is registered for this test only; Dispose clears it with the rest
            // of the schema.
            MesaSchema.Instance.AddObject(new SchemaObject(MesaTypesBase.Activity, "Activities", "Activity", 0, 0, null, false));
            MesaObject meeting = new MesaObject(Guid.NewGuid(), "Meeting", MesaTypesBase.Activity, (int)MesaSchema.ReservedSubType.Appointment);
            Func<CBAPIRequest, CBAPIResponse> answer = rest.Answer;
            // The complete-object request gets the meeting's own DataSet, built with the
            // appointment subtype.
            rest.Answer = r => r.RequestMethod == "Get_MesaObjectGetCompleteObject" ? Reply(meeting.DSMesaObject) : answer(r);
            ShowMain();
            MesaUI.TabularVirtualTree tree = SearchListOf(new List<NameGuidType> { meeting.GetNameGuidType() }).TabularVirtualTree;
            tree.SelectedRow = tree.RootRow.ChildRowByIndex(0);

            // The user presses Enter on the row; the dialog that opens is closed.
            List<Form> opened = new List<Form>();
            using (Timer close = new Timer { Interval = 100 })
            {
                // Each tick records any activity dialog that is open and cancels it, which ends
                // its modal loop.
                close.Tick += (s, e) => Application.OpenForms.OfType<MesaActivityBaseForm>().ToList().ForEach(f => { opened.Add(f); f.DialogResult = DialogResult.Cancel; });
                close.Start();
                // The grid's key handler is not public, so reflection invokes it with Enter.
                typeof(MesaUI.TabularVirtualTree).GetMethod("OnGridPreviewKeyDown", Any).Invoke(tree, new object[] { null, new PreviewKeyDownEventArgs(Keys.Enter) });
            }

            // The first dialog caught must be the appointment form, not another activity form.
            Assert.IsType<MesaAppointmentForm>(opened.First());
        }

        [Fact]
        public void RefreshFromTheListMenuShowsAValueChangedOnTheServer()
        {
            NameGuidType ann = new NameGuidType("Ann", Guid.NewGuid(), Contacts, 0);
            List<NameGuidType> onServer = new List<NameGuidType> { ann };
            ShowMain();
            MesaUI.TabularVirtualTree tree = SearchListOf(onServer).TabularVirtualTree;
            tree.SelectedRow = tree.RootRow.ChildRowByIndex(0);
            // Same id with a new name, so the next Get_Recordset returns the changed value.
            onServer[0] = new NameGuidType("Anna", ann.GuidId, Contacts, 0);

            Click("Context_Refresh");

            // The refresh rereads on a worker thread, so this waits for the new name before
            // asserting it.
            WaitFor(() => "Anna".Equals(((DataRow)tree.RootRow.ChildRowByIndex(0).Item)["name"]));
            Assert.Equal("Anna", ((DataRow)tree.RootRow.ChildRowByIndex(0).Item)["name"]);
        }

        [Fact]
        public void ADeleteInARecordWindowPacksTheResultSetOfTheListsOfItsType()
        {
            ShowMain();
            MesaUI.TabularVirtualTree tree = SearchListOf(new List<NameGuidType> { new NameGuidType("Ann", Guid.NewGuid(), Contacts, 0) }).TabularVirtualTree;

            // What a record window's Delete raises (MesaUIForm.deleteToolStripMenuItem_Click).
            api.FirePackResults(Contacts);

            // Exactly one pack request is expected, and its first parameter is the open list's
            // result set.
            CBRequest pack = server.Sent().Single(r => r.RequestMethodId == RequestMethodId.ReportingPackResults);
            Assert.Equal(tree.ResultsetID, pack.GetRequestParam(0));
        }

        [Fact]
        public void UsersGoToContactsListsTheContactsOfTheUsers()
        {
            Guid contact = Guid.NewGuid();
            Func<CBAPIRequest, CBAPIResponse> answer = rest.Answer;
            rest.Answer = r =>
            {
                if (r.RequestMethod != "Get_UsersGetRoles")
                {
                    return answer(r);
                }
                DataSet roles = Roles();
                // The Users table gets roleid, name, username and contactid columns and one user
                // whose contact is the id checked below.
                roles.Tables["Users"].Columns.AddRange(new[] { new DataColumn("roleid", typeof(Guid)), new DataColumn("name"), new DataColumn("username"), new DataColumn("contactid", typeof(Guid)) });
                roles.Tables["Users"].Rows.Add(Guid.NewGuid(), "Ann Smith", "ann", contact);
                return Reply(roles);
            };
            FenriNor form = ShowMain();
            // Reloads the users from the roles answer above, so GetUserList holds the one user.
            api.UsersReload();

            // What the Users dialog's "Go to Contacts..." hands ManageUsers (UsersForm.LookupRequest: its users by full name).
            LookupRequest users = new LookupRequest();
            users.LookupDataRet.Add(api.GetUserList()[0].ToNameGuidType(UserNameType.FullName));
            form.ShowObjects(users, 0);

            CBRequest upload = server.Sent().Single(r => r.RequestMethodId == RequestMethodId.ReportingUploadResults);
            // The upload's second parameter must be that user's contact id as text.
            Assert.Equal(contact.ToString(), upload.GetRequestParam(1));
        }

        [Fact]
        public void ARenameReachesTheRecentItems()
        {
            FenriNor form = ShowMain();
            NameGuidType ann = new NameGuidType("Ann", Guid.NewGuid(), Contacts, 0);
            form.mesaMruHistory.AddHistory(ann);

            // What MesaApi raises once the server saved the new name.
            api.FireObjectUpdated(new NameGuidTypeChange(new NameGuidType("Anna", ann.GuidId, Contacts, 0), NameGuidTypeChanges.Name));

            // The entry added above must now carry the new name.
            Assert.Equal("Anna", form.mesaMruHistory.LookupDataMru[0].Name);
        }

        [Fact]
        public void ClosingHidesToTheTrayAndExitSavesLayoutSettingsAndRecentItemsAndSignsOut()
        {
            FenriNor form = ShowMain();
            form.mesaMruHistory.AddHistory(new NameGuidType("Ann", Guid.NewGuid(), Contacts, 0));
            // The explorer layout file for this user under the app data folder.
            string layout = Path.Combine(MesaUtils.GetAppDataDirectory(), string.Format("ItemExplorerSettings_{0}.xml", api.MyInformation.UserId));
            // Deleted first, so its existence later proves that Exit wrote it.
            File.Delete(layout);
            try
            {
                form.Close();
                // Closing only hides the window; it stays undisposed and still signed in, with the
                // tray icon shown.
                Assert.Equal(new[] { false, false, true }, new[] { form.IsDisposed, form.Visible, api.LoggedIn });
                Assert.True(form.NotifyIcon1.Visible);
                Assert.NotNull(form.NotifyIcon1.Icon);

                // The tray's Exit disposes the window, signs out and saves everything.
                form.mnuTrayExit_Click(null, EventArgs.Empty);
                Assert.True(form.IsDisposed);
                Assert.False(api.LoggedIn);
                Assert.True(File.Exists(layout));
                // Exactly two settings saves are expected, user settings first and then the recent
                // items.
                Assert.Equal(new[] { SettingsType.UserSetting, SettingsType.LastSeen },
                    server.Sent().Where(r => r.RequestMethodId == RequestMethodId.SetUserSettings).Select(r => (SettingsType)r.GetRequestParam(0)).ToArray());
            }
            finally
            {
                File.Delete(layout);
            }
        }

        [Fact]
        public void TheDashboardsChartsHaveTheirPresenter()
        {
            FenriNor form = ShowMain();
            form.ShowDashboard();
            DashboardForm dashboard = form.GetDashboardForm();

            dashboard.Close();   // saves its pages through the presenter

            Assert.True(dashboard.IsDisposed);
        }

        [Fact]
        public void TheHomePageDoesNotOpenAtStartUpWhenTheUserAskedNotTo()
        {
            FenriNor form = ShowMain();
            // The registry value is put back in the finally block so other tests see the default.
            api.RegistrySetKeyValue("DefaultHomePage", "DontAutoShow", true.ToString());
            // The page is marked as not shown yet, so only the registry value can keep it closed.
            HomePageForm.NotShownBefore = true;
            try
            {
                form.ShowHomePageAtStartUp();
                Assert.Null(form.HomePageForm);
            }
            finally
            {
                api.RegistrySetKeyValue("DefaultHomePage", "DontAutoShow", false.ToString());
            }
        }

        [Fact]
        public void TheTaskListsLoadingEnablesTheCalendarDateFilter()
        {
            FenriNor form = ShowMain();
            // Enabling the activity filter, as loading the task list does, must enable the
            // ribbon's date filter.
            form.EnableActivityFilter(true);
            Assert.True(form.ToolBaseIsEnabled("Schedule_DateFilter"));
        }

        [Fact]
        public void TheHomePageAndTheCalendarShowTheirContextTabs()
        {
            FenriNor form = ShowMain();

            // What the main window's activation (UpdateUIWithActiveMesaUIForm) hands the ribbon for them.
            form.ribbonBarMgr.RibbonBar_Tabs_SetContextTab((int)MesaTypes.Calendar);
            // Each type must switch the ribbon to its own context tab, found by key.
            Assert.Equal("Calendar", form.ribbonBarMgr.currentContextTab?.Key);
            form.ribbonBarMgr.RibbonBar_Tabs_SetContextTab((int)MesaTypes.HomePage);
            Assert.Equal("Home Page", form.ribbonBarMgr.currentContextTab?.Key);
        }

        [Fact]
        public void TheQuickSearchDateGalleryListsEachRangeOnce()
        {
            FenriNor form = ShowMain();
            form.RebuildPluginInfo();   // the ribbon as sign-in builds it

            GalleryToolItem[] gallery = ((PopupGalleryTool)form.ultraToolbarsManager.Tools["QuickSearch_DateSelector"]).Items.Cast<GalleryToolItem>().ToArray();
            string[] items = gallery.Select(i => i.Key).ToArray();
            Assert.NotEmpty(items);
            // No range may appear twice among the gallery's keys.
            Assert.Equal(items.Distinct(), items);
            // Each range under its own name, not one of the enum's other names for it.
            Assert.Contains("Last Week", gallery.Select(i => i.Title));
            Assert.Contains("This Month", gallery.Select(i => i.Title));
        }

        [Fact]
        public void AnItemTypeCreatedForTheImportWizardIsOfferedByTheRibbon()
        {
            const int added = 9130;
            // A save of item changes is answered with a copy of the sent table whose first row has
            // its id set to the new type number. Every other request gets an empty reply.
            server.Answer = r =>
            {
                CBResponse response = new CBResponse();
                if (r.RequestMethodId == RequestMethodId.SetSaveItemChanges)
                {
                    DataTable saved = ((DataTable)r.GetRequestParam(0)).Copy();
                    saved.Rows[0]["id"] = added;
                    response.InitRequestParams(1);
                    response.SetRequestParam(0, saved);
                }
                return response;
            };
            FenriNor form = ShowMain();
            form.RebuildPluginInfo();

            // The import wizard's Pick Item dialog creates the type at once (PickItemDialog.ButtonNewItemClick).
            using (AddObjectForm add = new AddObjectForm(true, api))
            {
                add.Show();
                // Types the new name into every text box on the form, then presses OK to save at
                // once.
                add.Controls.OfType<TextBox>().ToList().ForEach(box => box.Text = "Matters");
                add.Controls.OfType<Button>().Single(b => b.Text == "OK").PerformClick();
                // The dialog reports the id the server assigned.
                Assert.Equal(added, add.ObjectType);
            }
            // Pumps messages so the ribbon can pick up the new type before the checks.
            Application.DoEvents();

            // The new type must appear both in the New Item gallery and in the customize gallery,
            // each under its own key prefix.
            Assert.True(((PopupGalleryTool)form.ultraToolbarsManager.Tools["rbNewItem"]).Items.Exists("rbFileNew_" + added));
            Assert.True(((PopupGalleryTool)form.ultraToolbarsManager.Tools["Admin_ItemToCustomize"]).Items.Exists("Admin_ItemToCustomize_" + added));
        }
    }
}
