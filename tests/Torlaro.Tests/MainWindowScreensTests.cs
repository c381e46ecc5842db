/*
 * These xUnit tests drive screens of the main window: ribbon search, database statistics, the copy
 * map, the activity filter, the New Task menu, record merging, linked records, plug-in views and
 * dashboard charts. Each test runs against a fresh MesaSchema.Instance, which the constructor
 * seeds with activity subtypes and Dispose clears. Some tests swap private request managers, the
 * transport server or AppMain.mesaApiUi by reflection to recording servers, and restore them in
 * finally blocks so later tests see the originals. Timers close or answer modal boxes so that
 * blocking calls return. The dashboard tests share WithTheDashboard, and they compare the pixels
 * that Picture reads before and after a ribbon key.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using CBPresenter;
using FindObject;
using Infragistics.Win.UltraWinToolbars;
using Mesa;
using MesaUI;
using MesaUtilities;
using Torlaro.RequestResponseParameters;
using SearchType = Mesa.Search.SearchType;
using Xunit;

namespace Torlaro.Tests
{
    // These tests fill the shared MesaSchema.Instance; the collection keeps them from running beside each other.
    [Collection("MesaSchema")]
    public class MainWindowScreensTests : IDisposable
    {
        /// <summary>
        /// Object type numbers for the schema objects and fields added below; they also appear in
        /// field IDs, so Companies' item 3 is "[9111],3".
        /// </summary>
        private const int Contacts = 9110, Companies = 9111, Projects = 9112;

        /// <summary>
        /// xUnit builds a new instance for every test, so this seeding runs before each one and
        /// replaces the whole system data set with just the subtype table.
        /// </summary>
        public MainWindowScreensTests()
        {
            // Activity (object type 2) subtypes: appointment 1, task 2 with a child call 3 (whose child is
            // conference call 5), e-mail 4; the columns of MesaSysSubTypes, as the server reads them.
            DataTable subTypes = new DataTable(MesaSchema.SYSSUBTYPES);
            subTypes.Columns.Add("objecttype", typeof(int));
            subTypes.Columns.Add("subtype", typeof(int));
            subTypes.Columns.Add("parentsubtype", typeof(int));
            subTypes.Columns.Add("label", typeof(string));
            // A parentsubtype of 0 marks a top-level subtype; the other rows point at their
            // parent's subtype number.
            subTypes.Rows.Add(2, 1, 0, "Appointment");
            subTypes.Rows.Add(2, 2, 0, "Task");
            subTypes.Rows.Add(2, 3, 2, "Call");
            subTypes.Rows.Add(2, 4, 0, "E-mail");
            subTypes.Rows.Add(2, 5, 3, "Conference call");
            DataSet ds = new DataSet();
            ds.Tables.Add(subTypes);
            MesaSchema.Instance.DSMesaSystem = ds;
        }

        /// <summary>
        /// Runs after every test and empties the shared schema, so objects and fields added by one
        /// test can't reach the next.
        /// </summary>
        public void Dispose()
        {
            MesaSchema.Instance.Clear();
        }

        /// <summary>
        /// Builds a schema field from an object type, item type, label, control type and the
        /// type-name string cts; lookupType names the object type a lookup points to and stays -1
        /// for other fields, while every remaining argument is a fixed empty string, zero or false.
        /// </summary>
        private static SchemaItem Field(int objectType, int itemType, string label, ItemCtrlType ctrl, string cts, int lookupType = -1)
        {
            return new SchemaItem(itemType, objectType, label, 0, lookupType, (int)ctrl, cts, false,
                string.Empty, string.Empty, string.Empty, 0, 0, false, false, string.Empty, string.Empty);
        }

        [Fact]
        public void ExplorerHistoryTabsAreOrderedByTypeName()
        {
            // The first name differs from the singular: sorted by singular the order would be
            // Company, Contact, Project, but sorted by the first name "Active Projects" comes
            // before "Companies" and "Contacts".
            MesaSchema.Instance.AddObject(new SchemaObject(Contacts, "Contacts", "Contact", 0, 0, null, false));
            MesaSchema.Instance.AddObject(new SchemaObject(Companies, "Companies", "Company", 0, 0, null, false));
            MesaSchema.Instance.AddObject(new SchemaObject(Projects, "Active Projects", "Project", 0, 0, null, false));
            List<int> types = new List<int> { Contacts, Projects, Companies };
            types.Sort(new ObjectTypeNameComparer(new MesaApiUi()));
            // The expected order Projects, Companies, Contacts only holds when the comparer sorts
            // by the first name passed to SchemaObject.
            Assert.Equal(new[] { Projects, Companies, Contacts }, types);
        }

        [Fact]
        public void QuickSearchConditionTakesTheTypedTextOrTheValidValueAndYesNoAsOneOrZero()
        {
            // The manager runs without a form; its own toolbars manager gets the three
            // quick-search tools, which it finds by these keys.
            RibbonBarSearchMgr mgr = new RibbonBarSearchMgr(SearchType.QuickSearch) { ultraToolbarsManager = new UltraToolbarsManager() };
            TextBoxTool text = new TextBoxTool("QuickSearch_Text");
            ComboBoxTool validValues = new ComboBoxTool("QuickSearch_ValidValues");
            mgr.ultraToolbarsManager.Tools.Add(new ComboBoxTool("QuickSearch_Field"));
            mgr.ultraToolbarsManager.Tools.Add(text);
            mgr.ultraToolbarsManager.Tools.Add(validValues);
            Field field;
            Operator op;
            string value, value2, value3;

            // A text field with the text box visible: the condition is Equals and takes the typed
            // "smith", ignoring "Gold" in the valid-values box.
            mgr.QuickSearch_CurrentField = new Field(Contacts, 1, typeof(string));
            text.Text = "smith";
            validValues.Text = "Gold";
            mgr.Search_GetSearchInfo(SearchType.QuickSearch, out field, out op, out value, out value2, out value3);
            Assert.Equal(new object[] { OperatorType.Equals, "smith" }, new object[] { (OperatorType)op.Op, value });

            text.SharedProps.Visible = false;   // a field with valid values shows their list instead
            // The field is still text, but once the text box is hidden the value comes from the
            // valid-values box instead.
            mgr.Search_GetSearchInfo(SearchType.QuickSearch, out field, out op, out value, out value2, out value3);
            Assert.Equal("Gold", value);

            // A bool field, with the text box still hidden from the step above: the list's "Yes"
            // is sent as "1" and the operator becomes Is.
            mgr.QuickSearch_CurrentField = new Field(Contacts, 2, typeof(bool));
            validValues.Text = "Yes";
            mgr.Search_GetSearchInfo(SearchType.QuickSearch, out field, out op, out value, out value2, out value3);
            Assert.Equal(new object[] { OperatorType.Is, "1" }, new object[] { (OperatorType)op.Op, value });
        }

        [Fact]
        public void AdvancedSearchOnAYesNoFieldOffersYesAndNoWhileTheQuickSearchFieldIsText()
        {
            using (FenriNor form = new FenriNor(false))
            {
                RibbonBarSearchMgr mgr = form.ribbonBarMgr.ribbonBarSearchMgr;
                // Points the manager at the window's own toolbars so it reads that window's
                // Search-tab tools.
                mgr.ultraToolbarsManager = form.ultraToolbarsManager;
                mgr.mesaApiUi = new RecordingServer().SignedIn();   // the field has no drop-down values
                mgr.QuickSearch_CurrentField = new Field(Contacts, 1, typeof(string));
                mgr.Search_CurrentField = new Field(Contacts, 2, typeof(bool));   // the user picks it on the Search tab
                Field field;
                Operator op;
                string value, value2, value3;
                // Asking for SearchType.Search reads Search_CurrentField, the bool field, so the
                // value comes back as "1" even though the quick-search field is text.
                mgr.Search_GetSearchInfo(SearchType.Search, out field, out op, out value, out value2, out value3);
                Assert.Equal("1", value);
            }
        }

        [Fact]
        public void TheDatabaseStatisticsListTheItemTypes()
        {
            // One total row of 12 items and one item-type row; they go into the reply in this
            // order, totals first.
            DataTable totals = new DataTable { Columns = { "ItemCount" } };
            totals.Rows.Add(12);
            DataTable types = new DataTable { Columns = { "icon", "id", "name", "typecount" } };
            types.Rows.Add(null, Contacts, "Contacts", 12);
            MesaApiUi api = new RecordingServer
            {
                Answer = r => r.RequestMethodId == RequestMethodId.VerifyUserPermissions ? RecordingServer.Reply(true)
                    : r.RequestMethodId == RequestMethodId.GetMesaStatistics ? RecordingServer.Reply(new DataSet { Tables = { totals, types } }) : null
            }.SignedIn();
            using (MesaStatisticsForm form = new MesaStatisticsForm(api))
            using (Timer errors = new Timer { Interval = 200 })   // closes an error box, so that the test ends
            {
                errors.Tick += (sender, e) => Application.OpenForms.OfType<Form_MessageBox>().ToList().ForEach(f => f.Close());
                errors.Start();
                form.Show();
                // Lets the form's load and show handlers run before the grid is read.
                Application.DoEvents();
                Infragistics.Win.UltraWinGrid.UltraGrid grid = (Infragistics.Win.UltraWinGrid.UltraGrid)form.Controls.Find("gridStats", true).Single();
                // The grid must hold exactly one row, and its name cell must come from the
                // item-type table.
                Assert.Equal("Contacts", Assert.Single(grid.Rows).Cells["name"].Value);
            }
        }

        /// <summary>
        /// A view with source Contacts and target Companies fixed; its load and header methods do
        /// nothing, so the presenter's calls to them have no effect.
        /// </summary>
        private class CopyMapView : ICopyMapView
        {
            public int GetTargetObjectType() { return Companies; }
            public int GetSourceObjectType() { return Contacts; }
            public void LoadTargetObjectTypes(List<ObjectTypeInfo> objTypes, int defaultTo) { }
            public void LoadSourceObjectTypes(List<ObjectTypeInfo> objTypes, int defaultTo) { }
            public void SetColumnHeaderSource(string text) { }
            public void SetColumnHeaderTarget(string text) { }
            public void LoadGrid() { }
        }

        [Fact]
        public void CopyMapOffersOnlyTargetFieldsThatMatchTheSourceField()
        {
            MesaSchema schema = MesaSchema.Instance;
            // Contacts get a text field and a lookup to Projects; Companies get a text field, a
            // date field, a lookup to Contacts and a lookup to Projects.
            schema.AddField(Field(Contacts, 1, "Name", ItemCtrlType.Generic, "System.String"));
            schema.AddField(Field(Contacts, 2, "Project", ItemCtrlType.Lookup, "System.Guid", Projects));
            schema.AddField(Field(Companies, 1, "Title", ItemCtrlType.Generic, "System.String"));
            schema.AddField(Field(Companies, 2, "Founded", ItemCtrlType.Generic, "System.DateTime"));
            schema.AddField(Field(Companies, 3, "Main contact", ItemCtrlType.Lookup, "System.Guid", Contacts));
            schema.AddField(Field(Companies, 4, "Lead project", ItemCtrlType.Lookup, "System.Guid", Projects));

            // No object types are listed (their icons come from the REST service): the map loads when a type is picked,
            // and without a server the saved map reads as none; the source rows are the contact itself, then its fields.
            CopyMapPresenter presenter = new CopyMapPresenter(new CopyMapView());
            presenter.Initialize(new MesaApiUi());
            presenter.TargetDidChange();
            // Maps a row of the presenter's field map to the IDs of the target fields it offers
            // for that row's source.
            Func<int, string[]> targetsFor = row =>
                presenter.GetTargetFields(presenter.FieldMap[row].Source).Select(f => f.FieldID).ToArray();

            // Every list begins with the empty field, the choice of no target.
            string none = CBFieldInfo.Empty.FieldID;
            Assert.Equal(new[] { none, "[9111],3" }, targetsFor(0));   // the contact itself: a lookup to contacts
            Assert.Equal(new[] { none, "[9111],1" }, targetsFor(1));   // Name (text): text fields only
            // Founded, the DateTime field, matches none of the three sources, and the lookup to
            // Contacts is offered only for the contact row itself.
            Assert.Equal(new[] { none, "[9111],4" }, targetsFor(2));   // Project (lookup): lookups to projects
        }

        [Fact]
        public void UncheckingTasksInTheActivityFilterLeavesEveryOtherActivityType()
        {
            using (ActivityFilterCtrl filter = new ActivityFilterCtrl())
            {
                // The API is not signed in; the filter needs one set before its values are read.
                filter.SetMesaApi(new MesaApiUi());
                filter.Tasks = false;
                // Turning Tasks off leaves Appointments checked.
                Assert.False(filter.Tasks);
                Assert.True(filter.Appointments);

                StringBuilder sb = new StringBuilder();
                // The filter writes a row-filter expression into the builder, which the DataView
                // below applies to a table with a subtype column.
                filter.GetFilterSubTypes(ref sb);
                DataTable activities = new DataTable("activities");
                activities.Columns.Add("subtype", typeof(int));
                foreach (int subType in new[] { 1, 2, 3, 4 })
                    activities.Rows.Add(subType);
                DataView shown = new DataView(activities, sb.ToString(), "subtype", DataViewRowState.CurrentRows);
                // Of subtypes 1 to 4, only Appointment 1 and E-mail 4 stay: Task 2 goes, and so
                // does its child Call 3.
                Assert.Equal(new[] { 1, 4 }, shown.Cast<DataRowView>().Select(r => (int)r["subtype"]));
            }
        }

        [Fact]
        public void NewTaskOnTheRibbonListsTheTasksSubtypesByLabelEachChildUnderItsParent()
        {
            // The menu's icons come from the REST path (no schema object: the embedded icon).
            FieldInfo images = typeof(CBImageManager).GetField("_requestManager", BindingFlags.NonPublic | BindingFlags.Instance);
            object imagesBefore = images.GetValue(CBImageManager.Instance);
            images.SetValue(CBImageManager.Instance, new RecordingRest(null));
            try
            {
                using (FenriNor main = new FenriNor(false))
                {
                    main.Show();
                    Func<ToolStripItemCollection, IEnumerable<ToolStripItem>> all = null;
                    // Flattens a tool strip's items depth-first, each item before its drop-down
                    // children; it is declared as null first so the lambda can call itself.
                    all = items => items.Cast<ToolStripItem>().SelectMany(i => new[] { i }.Concat(i is ToolStripDropDownItem d ? all(d.DropDownItems) : new ToolStripItem[0]));
                    // The "2" in the name matches the Task subtype number from the constructor's
                    // table.
                    ToolStripDropDownItem task = (ToolStripDropDownItem)Descendants(main).OfType<ToolStrip>().SelectMany(t => all(t.Items)).First(i => i.Name == "NewActivity_2");
                    task.ShowDropDown();   // MenuMgr.BeforeToolDropdown builds the task's children
                    // The Task menu holds only Call, its direct child; Appointment and E-mail are
                    // top level and don't appear under it.
                    ToolStripDropDownItem call = Assert.IsAssignableFrom<ToolStripDropDownItem>(Assert.Single(task.DropDownItems.Cast<ToolStripItem>()));
                    call.ShowDropDown();
                    // Conference call appears one level down, under Call, as the only item there.
                    Assert.Equal(new[] { "Call", "Conference call" }, new[] { call.Text, Assert.Single(call.DropDownItems.Cast<ToolStripItem>()).Text });
                    // Closes the drop-down before the window is disposed.
                    task.HideDropDown();
                }
            }
            finally
            {
                images.SetValue(CBImageManager.Instance, imagesBefore);
            }
        }

        [Fact]
        public void MergingRecordsSendsTheirLongTextValues()
        {
            // The company record gets one long-text row in itemsbulk: item 150, a null middle
            // column and the text.
            MesaObject record = new MesaObject(Guid.NewGuid(), "Acme", Companies, 0);
            record.VerifyTables();
            record.DSMesaObject.Tables["itemsbulk"].Rows.Add(150, null, "Account history, many pages");
            // The static REST manager of MesaApi is replaced so that reading any record returns
            // this data set, and it is restored in the finally block.
            FieldInfo restField = typeof(Mesa.MesaApi).GetField("_requestManager", BindingFlags.NonPublic | BindingFlags.Static);
            object restBefore = restField.GetValue(null);
            restField.SetValue(null, new RecordingRest(record.DSMesaObject));   // each record, as the REST path reads it
            RecordingServer server = new RecordingServer();
            // Two company records to merge; their IDs are new and differ from the record's own ID.
            LookupData records = new LookupData();
            records.Add(Guid.NewGuid(), Companies, "Acme", 0);
            records.Add(Guid.NewGuid(), Companies, "Acme Inc", 0);
            try
            {
                using (Timer yes = new Timer { Interval = 200 })   // the user answers Yes to "Merge the 2 selected items"
                {
                    // Setting DialogResult on the open message box answers the merge question with
                    // Yes and closes it, so MergeObjects can go on.
                    yes.Tick += (sender, e) => Application.OpenForms.OfType<Form_MessageBox>().ToList().ForEach(f => f.DialogResult = DialogResult.Yes);
                    yes.Start();
                    server.SignedIn().MergeObjects(true, ref records);
                }
            }
            finally
            {
                restField.SetValue(null, restBefore);
            }
            // Parameter 1 of the SetMergeObjects request holds the long-text values that are sent.
            DataTable values = (DataTable)server.Sent.Single(r => r.RequestMethodId == RequestMethodId.SetMergeObjects).GetRequestParam(1);
            // The table must have one row holding just the item type and the text.
            Assert.Equal(new object[] { 150, "Account history, many pages" }, Assert.Single(values.Rows.Cast<DataRow>()).ItemArray);
        }

        [Fact]
        public void TheNewItemDialogTakesTheLongTextValuesOfTheLinkedRecordAndOfTheRecordItEdits()
        {
            MesaObject contact = new MesaObject(Guid.NewGuid(), "Ann", Contacts, 0);
            contact.VerifyTables();
            contact.DSMesaObject.Tables["itemsbulk"].Rows.Add(150, null, "Met at the fair; long notes");
            FieldInfo restField = typeof(Mesa.MesaApi).GetField("_requestManager", BindingFlags.NonPublic | BindingFlags.Static);
            object restBefore = restField.GetValue(null);
            restField.SetValue(null, new RecordingRest(contact.DSMesaObject));   // the record, as the REST path reads it
            try
            {
                // The copy map's rows hold field IDs in the "[type],item" form.
                DataTable map = new DataTable { Columns = { "sourcefieldid", "targetfieldid" } };   // contacts' item 150 goes to companies' 160
                map.Rows.Add("[9110],150", "[9111],160");
                // Only the copy-map request gets the map; every other request gets null.
                MesaApiUi api = new RecordingServer { Answer = r => r.RequestMethodId == RequestMethodId.CopyMapOperation ? RecordingServer.Reply(new DataSet { Tables = { map } }) : null }.SignedIn();
                CopyToProcess copy = new CopyToProcess();   // New Linked: a company from the contact, by the copy map
                copy.Initialize(api, Companies, new NameGuidType("Ann", contact.ObjectId, Contacts));
                // The contact's long text, read through the REST manager, lands under the
                // company's mapped field.
                Assert.Equal("Met at the fair; long notes", copy.Values["[9111],160"]);

                using (CBTableLayout table = new CBTableLayout())   // the dialog editing the stored contact
                {
                    table.Initialize(api);
                    table.SetCurrentItem(contact.ObjectId);
                    // Editing the stored contact, the layout's controller reads the same long text
                    // under the contact's own field ID.
                    Assert.Equal("Met at the fair; long notes", table.Controller.GetValue("[9110],150"));
                }
            }
            finally
            {
                restField.SetValue(null, restBefore);
            }
        }

        [Fact]
        public void ACustomDateRangeChosenOnTheRibbonIsTheRangeTheTaskListIsGiven()
        {
            using (ActivityFilterCtrl filter = new ActivityFilterCtrl())
            {
                filter.SetMesaApi(new MesaApiUi());
                // As the ribbon's date filter sets "the last 3 days", then the task list reads the range.
                filter.SetDateFilterCustom(CustomDateDirection.Last, 3, DateUnits.Days);
                DateTime start, end;
                filter.GetDateRangeEx(out start, out end);
                // Worked: for the last 3 days, start is midnight three days back and end is one
                // second before today's midnight, so the range covers the three whole days before
                // today and leaves today out.
                Assert.Equal(new[] { DateTime.Today.AddDays(-3), DateTime.Today.AddSeconds(-1) }, new[] { start, end });
            }
        }

        [Fact]
        public void PlugInViewWritesOnlyModifiedControlsIncludingNestedOnesIntoTheRecord()
        {
            WinViewBase view = new WinViewBase();
            // Item 5 has a value but is not marked Modified; item 6 sits inside a panel so the
            // nested case is covered.
            MesaControlBase name = new MesaControlBase { ItemValueType = 5, ItemValue = "typed, not changed" };
            MesaControlBase city = new MesaControlBase { ItemValueType = 6 };
            Panel panel = new Panel();
            panel.Controls.Add(city);
            view.Controls.Add(name);
            view.Controls.Add(panel);
            MesaControlMgr mgr = new MesaControlMgr(view, 2);
            // Walks the view, panel included, to collect its controls.
            mgr.PopulateControlTable(view);

            MesaObject record = new MesaObject(Guid.NewGuid(), "Ann", Contacts, 0);
            // The record starts with item 6 set to "Oslo", so the update has to overwrite it.
            MesaObjectWorker.SetItem(ref record, 6, "Oslo");
            city.ItemValue = "Bergen";
            city.Modified = true;
            mgr.UpdateMesaObjectFromCtrls(view, ref record);

            object value;
            Assert.True(MesaObjectWorker.GetItem(record, 6, out value, null));
            Assert.Equal("Bergen", value);
            // The unmodified control writes nothing, so item 5 stays absent from the record.
            Assert.False(MesaObjectWorker.GetItem(record, 5, out value, null));
            // Writing a modified control into the record clears its Modified flag.
            Assert.False(city.Modified);
        }

        [Fact]
        public void APlugInControlsDataWorkReachesTheViewOnceAfterTheTableIsFilledAgain()
        {
            WinViewBase view = new WinViewBase();
            AskingControl control = new AskingControl();
            view.Controls.Add(control);
            MesaControlMgr mgr = new MesaControlMgr(view, 2);
            // Filling the table twice must not hook the control twice; the single count checked
            // below proves that.
            mgr.PopulateControlTable(view);
            mgr.PopulateControlTable(view);
            int forwarded = 0;
            view.MesaPluginWork += (s, e) => forwarded++;

            // A data request raised by the control must reach the view's MesaPluginWork event.
            control.Ask(new MesaWorkEventArgs(MesaWorkType.Open, Guid.NewGuid()));

            Assert.Equal(1, forwarded);
        }

        /// <summary>A plug-in's control asking the view for data work.</summary>
        private class AskingControl : MesaControlBase
        {
            /// <summary>
            /// Lets the test raise the control's protected data-work event.
            /// </summary>
            public void Ask(MesaWorkEventArgs work)
            {
                OnMesaDataWork(work);
            }
        }

        /// <summary>
        /// The stored chart's ID: the page lists it, and the maximize test checks that the record
        /// window shows it.
        /// </summary>
        private static readonly Guid ChartId = Guid.NewGuid();

        /// <summary>The server's side of the charts: one dashboard page showing one stored chart, whose settings hide
        /// the group Lost; the chart's data without them has Lost too. Every other request gets no data.</summary>
        private class ChartServer : ICBRequestResponseSvc
        {
            /// <summary>
            /// Every request in the order it came, so tests can filter or count them by method ID.
            /// </summary>
            public readonly List<CBRequest> Sent = new List<CBRequest>();

            public bool Request(CBRequest r, ref CBResponse response)
            {
                Sent.Add(r);
                // Stored settings for the chart: object type 10, group item 5, with the Lost group
                // hidden.
                string xml = MesaUtilsBase.Serialize(new MesaChartSettings { ChartName = "Stages", ObjectType = 10, GroupItemType = 5, HiddenGroups = new List<string> { "Lost" } });
                // The page has one dashboard, named Sales. Fetching the chart by its ID returns
                // the data without Lost, together with the name, the settings XML and true, while
                // a fresh GetChartData returns all three groups.
                response = r.RequestMethodId == RequestMethodId.AddChart ? RecordingServer.Reply(new List<ChartPage> { new ChartPage { ID = 1, Name = "Sales", PageType = ChartPageType.Dashboard } })
                    : r.RequestMethodId == RequestMethodId.GetChartPageContents ? RecordingServer.Reply(new List<Guid> { ChartId })
                    : r.RequestMethodId == RequestMethodId.GetChartDataById ? RecordingServer.Reply(Stages("Open", "Won"), "Stages", xml, true)
                    : r.RequestMethodId == RequestMethodId.GetChartData ? RecordingServer.Reply(Stages("Open", "Won", "Lost")) : new CBResponse();
                // Every request counts as answered, even ones that get an empty response.
                return true;
            }

            /// <summary>
            /// Builds chart data with one row per group and the counts 3 + 4 × index, so Open is 3,
            /// Won is 7 and Lost is 11.
            /// </summary>
            private static DataTable Stages(params string[] groups)
            {
                DataTable table = new DataTable("chart");
                table.Columns.Add("category", typeof(string));
                table.Columns.Add("Count", typeof(int));
                for (int i = 0; i < groups.Length; i++)
                    table.Rows.Add(groups[i], 3 + 4 * i);
                return table;
            }

            /// <summary>
            /// Neither member is used by the chart tests; both return an empty string.
            /// </summary>
            public string DiscoverServers(ref string xmlText) { return string.Empty; }
            public string SetServerState(ServiceState serviceState) { return string.Empty; }
        }

        /// <summary>The REST request manager: every answer is a table with no rows.</summary>
        private class EmptyRest : Domain.CBRestRequestManager
        {
            public EmptyRest() : base(new Models.UserData()) { }

            /// <summary>
            /// Every REST request gets a data set holding one table with no columns or rows.
            /// </summary>
            public override Domain.CBAPIResponse Request(Domain.CBAPIRequest request)
            {
                Domain.CBAPIResponse response = new Domain.CBAPIResponse();
                response.Add(new DataSet { Tables = { new DataTable() } });
                return response;
            }
        }

        /// <summary>An API signed in to the chart server.</summary>
        private static MesaApiUi SignedIn(ChartServer server)
        {
            // The transport's private server field is set to the chart server, and that is how the
            // API's requests reach ChartServer.Request in these tests.
            CBTransport transport = new CBTransport(TransportMode.RemoteHttp);
            typeof(CBTransport).GetField("server", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(transport, server);
            // A non-empty session ID is what makes the API count as signed in here.
            MesaApiUi api = new MesaApiUi { sessionId = Guid.NewGuid() };
            typeof(Mesa.MesaApi).GetField("cbTransport", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(api, transport);
            return api;
        }

        /// <summary>The main window signed in to the chart server, with its session's history, its dashboard
        /// opened from the ribbon and shown with its page's chart; then the test, given both.</summary>
        private static void WithTheDashboard(ChartServer server, Action<FenriNor, ChartView> test)
        {
            // Saves the app-wide API and both REST managers so the finally block can restore them
            // even if the test fails.
            MesaApiUi apiBefore = AppMain.mesaApiUi;
            FieldInfo restField = typeof(Mesa.MesaApi).GetField("_requestManager", BindingFlags.NonPublic | BindingFlags.Static);
            FieldInfo imagesRestField = typeof(CBImageManager).GetField("_requestManager", BindingFlags.NonPublic | BindingFlags.Instance);
            object restBefore = restField.GetValue(null), imagesRestBefore = imagesRestField.GetValue(CBImageManager.Instance);
            restField.SetValue(null, new EmptyRest());
            // The image manager gets the same empty REST manager as MesaApi.
            imagesRestField.SetValue(CBImageManager.Instance, restField.GetValue(null));
            AppMain.mesaApiUi = SignedIn(server);
            try
            {
                using (FenriNor main = new FenriNor(false))
                {
                    // A fresh history of 20 entries, shared by the window and its item explorer.
                    main.mesaMruHistory = new MesaMruHistory(20);
                    main.itemExplorer.MruHistory = main.mesaMruHistory;
                    main.Show();
                    // Opens the dashboard as the ribbon button does, and DoEvents then lets it
                    // load its page and chart.
                    main.ribbonBarMgr.ProcessKey_Dashboard("Dashboard_Show");
                    Application.DoEvents();
                    // The dashboard must hold exactly one chart view, the stored chart on its
                    // page.
                    test(main, Descendants(main.GetDashboardForm()).OfType<ChartView>().Single());
                }
            }
            finally
            {
                AppMain.mesaApiUi = apiBefore;
                restField.SetValue(null, restBefore);
                imagesRestField.SetValue(CBImageManager.Instance, imagesRestBefore);
            }
        }

        private static IEnumerable<Control> Descendants(Control control)
        {
            // Yields each control before its own children, at every depth.
            return control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Descendants(c)));
        }

        /// <summary>What the chart shows: its picture, as a string of its pixels.</summary>
        private static string Picture(Control chart)
        {
            // Draws the chart at its current size and reads the pixels column by column as ARGB
            // numbers; the tests only compare the strings for equality, so any change in drawing
            // shows.
            using (Bitmap bitmap = new Bitmap(chart.Width, chart.Height))
            {
                chart.DrawToBitmap(bitmap, chart.ClientRectangle);
                StringBuilder pixels = new StringBuilder();
                for (int x = 0; x < bitmap.Width; x++)
                    for (int y = 0; y < bitmap.Height; y++)
                        pixels.Append(bitmap.GetPixel(x, y).ToArgb());
                return pixels.ToString();
            }
        }

        [Fact]
        public void TheDashboardsShowColumnValuesWritesEachColumnsValueOnTheChart()
        {
            WithTheDashboard(new ChartServer(), (main, chart) =>
            {
                string before = Picture(chart);
                main.ribbonBarMgr.ProcessKey_Dashboard("Dashboard_ShowColumnValues");
                // Writing the column values must change what the chart draws.
                Assert.NotEqual(before, Picture(chart));
            });
        }

        [Fact]
        public void TheDashboardsShowAllColumnsShowsTheGroupsTheChartsSettingsHide()
        {
            ChartServer server = new ChartServer();
            WithTheDashboard(server, (main, chart) =>
            {
                string before = Picture(chart);
                main.ribbonBarMgr.ProcessKey_Dashboard("Dashboard_ShowAllColumns");
                // Only one GetChartData request may exist, because loading the dashboard used
                // GetChartDataById; its first parameter keeps the stored name and object type but
                // has no hidden groups.
                MesaChartSettings asked = (MesaChartSettings)server.Sent.Single(r => r.RequestMethodId == RequestMethodId.GetChartData).GetRequestParam(0);
                Assert.Equal(new object[] { "Stages", 10, 0 }, new object[] { asked.ChartName, asked.ObjectType, asked.HiddenGroups.Count });
                // The added Lost column must change the picture.
                Assert.NotEqual(before, Picture(chart));
            });
        }

        [Fact]
        public void TheDashboardsReplaceChoosesTheChartInTheChartCustomization()
        {
            WithTheDashboard(new ChartServer(), (main, chart) =>
            {
                string chosen = null;
                // The timer checks every 100 ms for the customization form, records its chart
                // title and closes it, so the Replace key's call can return.
                using (Timer timer = new Timer { Interval = 100 })
                {
                    timer.Tick += (sender, e) => Application.OpenForms.OfType<ChartCustomizationForm>().ToList().ForEach(form => { chosen = form.Chart_Title; form.Close(); });
                    timer.Start();
                    main.ribbonBarMgr.ProcessKey_Dashboard("Dashboard_Replace");
                }
                // Stays null if the customization form never opened.
                Assert.Equal("Stages", chosen);
            });
        }

        [Fact]
        public void TheDashboardsMaximizeShowsTheChartInItsRecordWindowWithTheChartTabWhoseShowColumnValuesWritesTheValues()
        {
            // The system data set is replaced with only the objects table, which drops the
            // constructor's subtypes; type 63 names the class that the record window loads.
            DataTable objects = new DataTable(MesaSchema.SYSOBJECTS);   // the chart type's view, as the schema names it
            foreach (string column in new[] { "objecttype", "name", "singularname", "assembly", "classname" })
                objects.Columns.Add(column);
            objects.Rows.Add(63, "Charts", "Chart", "Torlaro.exe", "MesaUI.Plugin_Chart");
            MesaSchema.Instance.DSMesaSystem = new DataSet { Tables = { objects } };
            ChartServer server = new ChartServer();
            WithTheDashboard(server, (main, chart) =>
            {
                main.ribbonBarMgr.ProcessKey_Dashboard("Dashboard_Maximize");

                // Maximize must open exactly one record window, and its plug-in must be
                // Plugin_Chart.
                MesaUIForm window = Assert.Single(main.MdiChildren.OfType<MesaUIForm>());
                ChartView shown = Descendants(Assert.IsType<Plugin_Chart>(window.newPlugIn)).OfType<ChartView>().Single();
                Assert.Equal(new object[] { ChartId, "Stages" }, new object[] { shown.ChartId, shown.ChartName });
                // The ribbon's contextual Chart tab must show for that window.
                Assert.True(main.ultraToolbarsManager.Ribbon.ContextualTabGroups["Context"].Tabs["Chart"].Visible);

                string before = Picture(shown);
                // The GetChartData count before the key lets the test check that showing values
                // fetches nothing new.
                int fetched = server.Sent.Count(r => r.RequestMethodId == RequestMethodId.GetChartData);
                main.ribbonBarMgr.ProcessKey_Charts("Chart_ShowColumnValues");
                Assert.NotEqual(before, Picture(shown));
                // The same count after the key shows that only the values changed, and the hidden
                // groups were not fetched again.
                Assert.Equal(fetched, server.Sent.Count(r => r.RequestMethodId == RequestMethodId.GetChartData));   // values, not the hidden groups
            });
        }
    }
}
