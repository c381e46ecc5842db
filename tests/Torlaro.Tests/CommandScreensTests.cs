/*
 * Drives the desktop application's screens and workers directly, often through reflection into
 * private fields and handlers, and checks the values they build or send. MesaSchema.Instance is
 * filled by SchemaOf or by tables set on it and is cleared after each test. Tests that reach the
 * server replace the static _requestManager of MesaApi or CBImageManager.Instance's
 * _requestManager with a RecordingRest, or a transport's server with a RecordingServer, and put
 * the old value back in finally so later tests see the process as before. AppMain.mesaApiUi is
 * shared, so its session, transport and stored home page range are reset after use.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Forms;
using Domain;
using FindObject;
using Infragistics.Win.UltraWinToolbars;
using Mesa;
using MesaUI;
using MesaUtilities;
using Torlaro.RequestResponseParameters;
using Xunit;

namespace Torlaro.Tests
{
    /// <summary>
    /// Groups this class with the other classes in the "MesaSchema" collection, which share the
    /// process-wide schema, so xUnit runs them one after another.
    /// </summary>
    [Collection("MesaSchema")]
    public class CommandScreensTests : IDisposable
    {
        public void Dispose()
        {
            // xUnit disposes the instance after each test, so every test starts with an empty
            // schema.
            MesaSchema.Instance.Clear();
        }

        /// <summary>
        /// The arguments alternate id and name, so SchemaOf(1, "Contacts", 2, "Companies") gives
        /// two rows; an odd count throws at idsAndNames[i + 1], and the whole system DataSet is
        /// replaced.
        /// </summary>
        private static void SchemaOf(params object[] idsAndNames)
        {
            DataTable objects = new DataTable(MesaSchema.SYSOBJECTS);
            objects.Columns.Add("id", typeof(int));
            objects.Columns.Add("name", typeof(string));
            for (int i = 0; i < idsAndNames.Length; i += 2)
                objects.Rows.Add(idsAndNames[i], idsAndNames[i + 1]);
            DataSet ds = new DataSet();
            ds.Tables.Add(objects);
            MesaSchema.Instance.DSMesaSystem = ds;
        }

        private static Field TextField(int itemType)
        {
            // A text item of object type 2; its FullFieldId reads "2:7" for item 7.
            return new Field(2, itemType, typeof(string));
        }

        [Fact]
        public void QueryBuilderRowsGiveJoinedConditionsWhoseParenthesesMustPair()
        {
            using (QueryBuilder builder = new QueryBuilder(new MesaApiUi()))
            {
                DataGridView grid = builder.Controls.OfType<DataGridView>().Single();
                // Cells follow the RowCol order: logic, opening parentheses, field, operator,
                // value, closing parentheses.
                grid.Rows.Add(QueryBuilderLogCtrl.And, "(", TextField(7), DataTypeString.GetOperator(Operator.OperandType.Contains), new QueryBuilderValue { Text = "smith" }, "");
                grid.Rows.Add(QueryBuilderLogCtrl.Or, "", TextField(8), Operator.Empty, new QueryBuilderValue { Text = "Berlin" }, ")");

                List<Condition> conditions;
                Assert.True(builder.GetConditions(out conditions, false));
                // The And row narrows the results and the Or row does not.
                Assert.Equal(new[] { true, false }, conditions.Select(c => c.NarrowResults));
                Assert.Equal("smith", conditions[0].Value);
                // A row whose operator is Operator.Empty but which has a value is read as Equals.
                Assert.Equal(Operator.OperandType.Equals, conditions[1].Operator.Op);
                // The single "(" on the first row gives that condition one opened group.
                Assert.Equal(1, conditions[0].OpenedGroups);

                // Closed before it is opened: the counts match but the order does not.
                grid.Rows[0].Cells[(int)RowCol.OpenGroups].Value = "";
                // The first row now closes a group and the second row opens one.
                grid.Rows[0].Cells[(int)RowCol.CloseGroups].Value = ")";
                grid.Rows[1].Cells[(int)RowCol.OpenGroups].Value = "(";
                grid.Rows[1].Cells[(int)RowCol.CloseGroups].Value = "";
                // One ")" and one "(" balance in count but close before they open, so the rows are
                // refused.
                Assert.False(builder.GetConditions(out conditions, false));
                grid.Rows[0].Cells[(int)RowCol.CloseGroups].Value = "";
                // With the ")" cleared, one "(" is left unmatched and the rows are still refused.
                Assert.False(builder.GetConditions(out conditions, false));
            }
        }

        [Theory]
        [InlineData(Operator.OperandType.PartialDatesMatch, "5", "13", "-1")]
        [InlineData(Operator.OperandType.CustomRangeWithin, "1", "3", "2")] // next 3 days
        public void AStoredDateConditionOpenedInTheBuilderIsSavedUnchanged(int op, string value1, string value2, string value3)
        {
            Field date = new Field(2, 9, typeof(DateTime));
            // Built as a saved condition holds it, with all three values set.
            Condition stored = new Condition(date, DataTypeDate.GetOperator(op), value1, value2, value3, true);

            string v1, v2, v3;
            // The stored condition is wrapped as the grid's value cell; ConditionValues reads the
            // operator and values back out of it.
            Operator saved = QueryBuilder.ConditionValues(date, stored.Operator, new QueryBuilderValue(null, stored), out v1, out v2, out v3);

            Assert.Equal(op, saved.Op);
            // Both the operator and all three values must come back exactly as stored.
            Assert.Equal(new[] { value1, value2, value3 }, new[] { v1, v2, v3 });
        }

        [Fact]
        public void SearchArgumentsKeepSeparatorsInsideValuesEscaped()
        {
            Condition first = new Condition(TextField(7), DataTypeString.GetOperator(Operator.OperandType.Contains), "a;b|c", null, null, true) { OpenedGroups = 1 };
            Condition second = new Condition(TextField(8), DataTypeString.GetOperator(Operator.OperandType.IsEmpty), null, null, null, false) { ClosedGroups = 1 };

            // Conditions are joined by ';' and their parts by ',' and '|', so those characters
            // inside a value are escaped with a backslash: "a;b|c" becomes "a\;b\|c".
            Assert.Equal(@"2,2,-1,7,|2|a\;b\|c|||1|1|0;2,2,-1,8,|6||||0|0|1",
                FindObjectWorker.BuildArgumentList(2, new List<Condition> { first, second }));
        }

        private class CapturingLog : AuditLogViewBase
        {
            /// <summary>
            /// Records what the base class passes to Filter on each search.
            /// </summary>
            public DateTime Min, Max;
            public int ObjectType;
            public AuditLogSortCriteria Sort;

            public CapturingLog() : base("Log") { }

            /// <summary>
            /// Keeps the filter arguments and reports no rows; Single also checks that one sort
            /// criterion was passed.
            /// </summary>
            protected override Guid Filter(Guid userId, int objectType, DateTime minDate, DateTime maxDate, List<AuditLogSortCriteria> sortCriteria, out int totalRowCount)
            {
                Min = minDate;
                Max = maxDate;
                ObjectType = objectType;
                Sort = sortCriteria.Single();
                totalRowCount = 0;
                return Guid.Empty;
            }

            protected override DataTable GetPage(Guid resultSetId, int minRow, int pageSize)
            {
                return null;
            }

            public void Search()
            {
                // Calling OnShown makes the base class run its search with the current filter
                // controls.
                OnShown(EventArgs.Empty);
            }
        }

        [Fact]
        public void AuditLogFilterLeavesUncheckedDatesOpenAndTakesTheWholeLastDay()
        {
            using (CapturingLog log = new CapturingLog())
            {
                // The users as sign-in leaves them loaded (none here).
                MesaApiUi api = new MesaApiUi();
                // The user list is created without running its constructor, so Initialize finds
                // one in place without a server.
                typeof(Mesa.MesaApi).GetField("_users", BindingFlags.NonPublic | BindingFlags.Instance)
                    .SetValue(api, FormatterServices.GetUninitializedObject(typeof(UsersObject)));
                log.Initialize(api);
                // The last picker on the control is the upper date.
                DateTimePicker to = log.Controls.OfType<DateTimePicker>().Last();
                log.Search();
                // With no date checked, the range is left open at both ends, object type -1 is
                // sent, and the sort is by modification date, newest first.
                Assert.Equal(DateTime.MinValue, log.Min);
                Assert.Equal(DateTime.MaxValue, log.Max);
                Assert.Equal(-1, log.ObjectType);
                Assert.Equal("modificationdate", log.Sort.SortColumn);
                Assert.Equal(SortDirection.Descending, log.Sort.SortDirection);

                // A time of day is set on purpose: only the date part should count.
                to.Value = new DateTime(2024, 5, 10, 9, 30, 0);
                to.Checked = true;
                log.Search();
                // The checked upper date of 9:30 becomes 23:59:59.997 of the same day, so every
                // record of that day is included, while the unchecked lower date stays open.
                Assert.Equal(new DateTime(2024, 5, 10, 23, 59, 59, 997), log.Max);
                Assert.Equal(DateTime.MinValue, log.Min);
            }
        }

        private static DataSet Reminders(Guid id, string subject)
        {
            DataTable table = new DataTable();
            table.Columns.Add("objectid", typeof(Guid));
            table.Columns.Add("subject", typeof(string));
            // One row with the columns the alerts read: the object's id and its subject.
            table.Rows.Add(id, subject);
            DataSet ds = new DataSet();
            ds.Tables.Add(table);
            return ds;
        }

        [Fact]
        public void AFetchedReminderReplacesTheOneHeldAndAnEmptyFetchIsNoUpdate()
        {
            Guid call = Guid.NewGuid();
            AlertsCollection alerts = new AlertsCollection();
            alerts.Update(Reminders(call, "Call Bob"));
            // A second reminder with the same objectid replaces the first rather than adding a
            // row.
            alerts.Update(Reminders(call, "Call Bob again"));

            Assert.Equal("Call Bob again", (string)alerts.Alerts.Rows.Cast<DataRow>().Single()["subject"]);
            Assert.True(alerts.HasUpdates());
            // A DataSet without tables counts as no change.
            alerts.Update(new DataSet());
            Assert.False(alerts.HasUpdates());
        }

        [Fact]
        public void TypeViewListStartsWithAllRecordsWhichIsDefaultOnlyWhenNoStoredViewIs()
        {
            SchemaOf(1, "Contacts");
            DataSet views = null;
            // With no views yet, a table is created holding an "All" entry with id -1, named from
            // the schema's type name and marked as default.
            ItemListForm.VerifyAllItemsEntry(new MesaApiUi(), 1, ref views);
            DataRow all = views.Tables[0].Rows[0];
            Assert.Equal(-1, all["id"]);
            Assert.Equal("All Contacts", all["name"]);
            Assert.Equal(true, all["default"]);

            views.Tables[0].Rows.Clear();
            // A stored view already marked default.
            views.Tables[0].Rows.Add(5, "Mine", 1, true);
            ItemListForm.VerifyAllItemsEntry(new MesaApiUi(), 1, ref views);
            Assert.Equal(new object[] { -1, 5 }, views.Tables[0].Rows.Cast<DataRow>().Select(r => r["id"]));
            // The "All" entry is put first but stops being the default, because a stored default
            // exists.
            Assert.Equal(false, views.Tables[0].Rows[0]["default"]);

            ItemListForm.VerifyAllItemsEntry(new MesaApiUi(), 1, ref views);
            // Calling it again adds no second "All" entry.
            Assert.Equal(2, views.Tables[0].Rows.Count);
        }

        [Fact]
        public void DataViewOffersOnlyTheFieldsNotChosenAlready()
        {
            using (FieldListPicker picker = new FieldListPicker())
            {
                // Item 8 is both offered and already chosen, so only item 7 should remain in the
                // offer list.
                picker.SetFields(new List<Field> { TextField(7), TextField(8) }, new List<Field> { TextField(8) });
                Assert.Equal(new[] { "2:7" }, picker.Controls.OfType<ListBox>().First().Items.Cast<Field>().Select(f => f.FullFieldId));
                Assert.Equal(new[] { "2:8" }, picker.ChosenFields.Select(f => f.FullFieldId));
            }
        }

        [Fact]
        public void QuickBarListsItsStoredTypesFirstAndSavesTheCheckedOnesInOrder()
        {
            SchemaOf(1, "Contacts", 2, "Companies", 3, "Leads");
            MesaApiUi api = new MesaApiUi();
            // The stored list names type 9, which the schema lacks, and repeats type 3.
            api.RegistrySetKeyValue("RibbonSettings", "QuickBarList", "3,9,1,3");
            using (QuickBarCustomization form = new QuickBarCustomization(api))
            {
                CheckedListBox types = form.Controls.OfType<CheckedListBox>().Single();
                // Stored types come first in stored order (3, 1) with the unknown 9 and the
                // repeated 3 dropped; the remaining type 2 follows.
                Assert.Equal(new[] { 3, 1, 2 }, types.Items.Cast<SchemaObject>().Select(o => o.Id));
                Assert.Equal(new[] { 3, 1 }, types.CheckedItems.Cast<SchemaObject>().Select(o => o.Id));

                types.SetItemChecked(0, false);
                types.SetItemChecked(2, true);
                // Unchecking index 0 (type 3) and checking index 2 (type 2) leaves 1 and 2
                // checked, saved in list order as "1,2".
                typeof(QuickBarCustomization).GetMethod("btnOK_Click", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(form, new object[] { null, EventArgs.Empty });
                Assert.Equal("1,2", api.RegistryGetKeyValue("RibbonSettings", "QuickBarList"));
            }
        }

        [Fact]
        public void NewRollupCreatesARecordOfTheRollupTypeTheSalesTabsNewRollupNames()
        {
            const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public;
            FieldInfo restField = typeof(Mesa.MesaApi).GetField("_requestManager", Any);
            object restBefore = restField.GetValue(null);
            // Every REST request goes to this recorder while the main form runs.
            RecordingRest rest = new RecordingRest(true);
            restField.SetValue(null, rest);
            MesaApiUi api = AppMain.mesaApiUi;
            CBTransport transport = new CBTransport(TransportMode.Http);
            typeof(CBTransport).GetField("server", Any).SetValue(transport, new RecordingServer());
            typeof(Mesa.MesaApi).GetField("cbTransport", Any).SetValue(api, transport);
            // The transport, session id and request manager on the shared AppMain API are reset in
            // finally.
            api.sessionId = Guid.NewGuid();
            try
            {
                using (FenriNor main = new FenriNor(false))
                {
                    main.Show();
                    // Clicks the "mnuContextNewRollup" tool as the ribbon would, through the
                    // toolbar manager's non-public PerformToolClick.
                    typeof(UltraToolbarsManager).GetMethod("PerformToolClick", Any).Invoke(main.ultraToolbarsManager, new object[] { main.ultraToolbarsManager.Tools["mnuContextNewRollup"] });
                }
            }
            finally
            {
                api.sessionId = Guid.Empty;
                typeof(Mesa.MesaApi).GetField("cbTransport", Any).SetValue(api, null);
                restField.SetValue(null, restBefore);
            }
            // Sales_NewRollUp asks for a new item of type 66 (MenuMgr: NewItemByKey("66")).
            Assert.Equal(66, rest.Sent.Single(r => r.RequestMethod == "Set_MesaObjectInsertUpdate")[0]);
        }

        [Fact]
        public void UncheckingNotesHidesTheNotesOfTheRecord()
        {
            // The type icons come from the REST path (no schema object: the embedded icon).
            FieldInfo images = typeof(CBImageManager).GetField("_requestManager", BindingFlags.NonPublic | BindingFlags.Instance);
            object imagesBefore = images.GetValue(CBImageManager.Instance);
            // A RecordingRest built with null serves the icon requests here.
            images.SetValue(CBImageManager.Instance, new RecordingRest(null));
            try
            {
                using (RelatedNotes notes = new RelatedNotes())
                {
                    notes.Init(new MesaApiUi(), null);
                    DataTable related = new DataTable { Columns = { { "objectid", typeof(Guid) }, { "type", typeof(int) }, { "Regarding", typeof(string) } } };
                    related.Rows.Add(Guid.NewGuid(), 14, "Called back");   // a note, as the list counts them
                    notes.SetData(related);

                    ((Infragistics.Win.UltraWinEditors.UltraCheckEditor)typeof(RelatedNotes).GetField("ultraChkNotes", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(notes)).Checked = false;

                    // With the notes box unchecked, the only row, a note of type 14, must be
                    // hidden in the grid.
                    Assert.True(((Infragistics.Win.UltraWinGrid.UltraGrid)typeof(RelatedNotes).GetField("ultraGridRelated", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(notes)).Rows[0].Hidden);
                }
            }
            finally
            {
                images.SetValue(CBImageManager.Instance, imagesBefore);
            }
        }

        private static T Field<T>(object owner, string name)
        {
            // Reads a non-public instance field declared on the owner's runtime type.
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        [Fact]
        public void AChartsSumChosenInTheCustomizationAsksTheServerForTheSumOfTheValueField()
        {
            // Type 10's data view lists a text field 5 and a number field 30.
            DataTable items = new DataTable(MesaSchema.SYSITEMS) { Columns = { { "objecttype", typeof(int) }, { "type", typeof(int) }, { "label", typeof(string) }, { "ctsdatatype", typeof(string) } } };
            // Two items of type 10: a text field 5 and a decimal field 30.
            items.Rows.Add(10, 5, "Stage", "System.String");
            items.Rows.Add(10, 30, "Amount", "System.Decimal");
            SchemaOf(10, "Sales");
            // The objects table is copied because a DataTable can belong to only one DataSet, and
            // adding the original to a new set would throw.
            MesaSchema.Instance.DSMesaSystem = new DataSet { Tables = { MesaSchema.Instance.DSMesaSystem.Tables[0].Copy(), items } };
            DataTable view = new DataTable { Columns = { { "fieldobjecttype", typeof(int) }, { "fielditemtype", typeof(int) } } };
            view.Rows.Add(10, 5);
            view.Rows.Add(10, 30);
            FieldInfo restField = typeof(Mesa.MesaApi).GetField("_requestManager", BindingFlags.NonPublic | BindingFlags.Static);
            object restBefore = restField.GetValue(null);
            // The REST recorder answers every call with the data view's field list.
            restField.SetValue(null, new RecordingRest(new DataSet { Tables = { view } }));
            RecordingServer server = new RecordingServer();
            // The chart groups by field 5 and values by field 30, serialized to the XML the
            // customization form opens.
            string xml = MesaUtilsBase.Serialize(new MesaChartSettings { ChartName = "Sales", ObjectType = 10, GroupItemType = 5, ValueField = 30 });
            try
            {
                using (ChartCustomizationForm form = new ChartCustomizationForm(xml, server.SignedIn()))
                {
                    form.Show();
                    Infragistics.Win.UltraWinEditors.UltraOptionSet functions = Field<Infragistics.Win.UltraWinEditors.UltraOptionSet>(form, "optChartFunction");
                    // Picks the option whose display text is "Sum", which the form sends in a
                    // fresh chart data request.
                    functions.Value = functions.Items.Cast<Infragistics.Win.ValueListItem>().Single(i => i.DisplayText == "Sum").DataValue;
                }
            }
            finally
            {
                restField.SetValue(null, restBefore);
            }
            // The last chart request is the one sent after Sum was picked.
            MesaChartSettings asked = (MesaChartSettings)server.Sent.Last(r => r.RequestMethodId == RequestMethodId.GetChartData).GetRequestParam(0);
            // The server's chart source takes SUM for Sum (ChartDataSource.GetCommandTextDate/Value).
            Assert.Equal(new object[] { ChartAggregate.Sum, 30 }, new object[] { asked.ValueFunction, asked.ValueField });
        }

        [Fact]
        public void TheActionButtonsListTheStatusFieldsValuesAndSaveSetStatusAndSetInactiveAsTheServerNumbersThem()
        {
            RecordingServer server = new RecordingServer();
            DataTable actions = new DataTable("customaction") { Columns = { { "buttonid", typeof(int) }, { "action", typeof(int) }, { "itemtype", typeof(int) }, { "value", typeof(string) } } };
            // The server allows the user, has no stored actions, offers two status values and
            // gives an empty response to anything else.
            server.Answer = r => r.RequestMethodId == RequestMethodId.VerifyUserPermissions ? RecordingServer.Reply(true)
                : r.RequestMethodId == RequestMethodId.GetCustomActionInformation ? RecordingServer.Reply(actions)
                : r.RequestMethodId == RequestMethodId.GetDropDownValues && (int)r.GetRequestParam(1) == GenericFields.Status
                    ? RecordingServer.Reply(new List<SchemaItemValue> { new SchemaItemValue { Label = "Working" }, new SchemaItemValue { Label = "Won" } })
                : new CBResponse();
            FieldInfo images = typeof(CBImageManager).GetField("_requestManager", BindingFlags.NonPublic | BindingFlags.Instance);
            object imagesBefore = images.GetValue(CBImageManager.Instance);
            images.SetValue(CBImageManager.Instance, new RecordingRest(null));
            try
            {
                using (CustomActionForm form = new CustomActionForm(server.SignedIn()))
                {
                    form.Show();
                    Infragistics.Win.UltraWinEditors.UltraComboEditor status = Field<Infragistics.Win.UltraWinEditors.UltraComboEditor>(form, "ultraCboStatus");
                    // The status list holds exactly the two values the server returned for the
                    // status field.
                    Assert.Equal(new[] { "Working", "Won" }, status.Items.Cast<Infragistics.Win.ValueListItem>().Select(i => i.DisplayText));
                    Field<Infragistics.Win.UltraWinEditors.UltraCheckEditor>(form, "ultraChkSetStatus").Checked = true;
                    status.Text = "Won";
                    Field<Infragistics.Win.UltraWinEditors.UltraComboEditor>(form, "ultraCboAction").Value = 3;   // Complete
                    Field<Infragistics.Win.UltraWinEditors.UltraCheckEditor>(form, "ultraChkCloseSetInactive").Checked = true;
                    // OK is invoked directly, which builds the action rows and sends them.
                    typeof(CustomActionForm).GetMethod("ultraBtnOK_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty });
                }
            }
            finally
            {
                images.SetValue(CBImageManager.Instance, imagesBefore);
            }
            DataTable saved = (DataTable)server.Sent.Single(r => r.RequestMethodId == RequestMethodId.SetCustomActionInformation).GetRequestParam(0);
            // Two rows are saved: the set-status row carrying the chosen label, and the
            // set-inactive row, whose empty cells come out as empty text in the join.
            Assert.Equal(new[] { "3,3,1245,Won", "6,5,," }, saved.Rows.Cast<DataRow>().Select(r => string.Join(",", r.ItemArray)));
        }

        [Fact]
        public void TheHomePagesCustomRangeFetchesTheActivitiesOfItsOwnDates()
        {
            FieldInfo transport = typeof(Mesa.MesaApi).GetField("cbTransport", BindingFlags.Instance | BindingFlags.NonPublic);
            RecordingServer server = new RecordingServer();
            MesaApiUi session = server.SignedIn();
            // The shared AppMain API uses the signed-in session's transport, so the home page's
            // requests reach this server.
            transport.SetValue(AppMain.mesaApiUi, transport.GetValue(session));
            AppMain.mesaApiUi.sessionId = session.sessionId;
            FieldInfo rest = typeof(Mesa.MesaApi).GetField("_requestManager", BindingFlags.Static | BindingFlags.NonPublic);
            object restBefore = rest.GetValue(null);
            rest.SetValue(null, new RecordingRest(true));
            // The fetches run on another thread, so server.Sent is read under its lock.
            Func<List<CBRequest>> fetches = () => { lock (server.Sent) return server.Sent.Where(r => r.RequestMethodId == RequestMethodId.CrmActivitiesGet).ToList(); };
            // Pumps messages until n fetches have arrived or ten seconds have passed.
            Action<int> waitFor = n => { DateTime until = DateTime.Now.AddSeconds(10); while (fetches().Count < n && DateTime.Now < until) Application.DoEvents(); };
            try
            {
                using (FenriNor main = new FenriNor(false))
                {
                    main.Show();
                    main.ShowHomePage();
                    // Showing the home page sends the first fetch; the custom range should send a
                    // second one.
                    waitFor(1);
                    // As the ribbon's home page date filter sets "the last 3 days".
                    main.HomePageForm.SetDateFilter(CustomDateDirection.Last, 3, DateUnits.Days);
                    waitFor(2);
                    FenriNor.ExitingApp = true;
                }
            }
            finally
            {
                FenriNor.ExitingApp = false;
                // Clears the stored home page range so later runs do not start with the custom
                // range.
                AppMain.mesaApiUi.RegistrySetKeyValue("HomePage", "daterange", string.Empty);
                AppMain.mesaApiUi.sessionId = Guid.Empty;
                transport.SetValue(AppMain.mesaApiUi, null);
                rest.SetValue(null, restBefore);
            }
            // The last 3 days, widened by a day each side as the list asks for them.
            CBRequest fetch = fetches()[1];
            // For the last 3 days, the minimum is midnight four days before today and the maximum
            // is 23:59:59 today.
            Assert.Equal(new object[] { DateTime.Today.AddDays(-4), DateTime.Today.AddDays(1).AddSeconds(-1) },
                new[] { fetch.GetRequestParam((int)RequestParms_Get_ActivitiesGet.minStartDate), fetch.GetRequestParam((int)RequestParms_Get_ActivitiesGet.maxStartDate) });
        }

        [Fact]
        public void PickingLastYearHandsItsHandlerLastYearsDatesOnTheScreensThread()
        {
            using (Form host = new Form())
            {
                DateSelectorCtrl2 dates = new DateSelectorCtrl2();
                host.Controls.Add(dates);
                host.Show();
                // Starting on this year makes the later pick of last year a change.
                dates.SelectOption(DateRange.thisYear);
                int? handlerThread = null;
                DateRangeFilter filter = new DateRangeFilter();
                dates.DateChanged += (sender, e) =>
                {
                    // As a search screen reads the pick.
                    dates.FillDateRangeFilter(ref filter);
                    handlerThread = System.Threading.Thread.CurrentThread.ManagedThreadId;
                };

                dates.SelectOption(DateRange.lastYear);

                DateTime until = DateTime.Now.AddSeconds(5);
                // The handler may run later, so messages are pumped for up to five seconds until
                // it has.
                while (handlerThread == null && DateTime.Now < until)
                    Application.DoEvents();
                int year = DateTime.Today.Year - 1;
                // The handler must run on this test's thread and receive January 1 at midnight
                // through December 31 at 23:59:59 of last year, both converted from local time to
                // UTC.
                Assert.Equal(new object[] { System.Threading.Thread.CurrentThread.ManagedThreadId, new DateTime(year, 1, 1).ToUniversalTime(), new DateTime(year, 12, 31, 23, 59, 59).ToUniversalTime() },
                    new object[] { handlerThread, filter.StartDate, filter.EndDate });
            }
        }

        [Fact]
        public void ASearchOfActiveRecordsAsksTheServerForActiveRecordsOnly()
        {
            FieldInfo restField = typeof(Mesa.MesaApi).GetField("_requestManager", BindingFlags.NonPublic | BindingFlags.Static);
            object restBefore = restField.GetValue(null);
            // The search reply reports one result under a new result set id.
            RecordingRest rest = new RecordingRest(new Models.CBChartFindResultsResponse { resultSetId = Guid.NewGuid(), resultsCount = 1 });
            restField.SetValue(null, rest);
            try
            {
                Guid searchId = Guid.Empty;
                int count = 0;
                // The filter text for active records, built the same way a search screen builds
                // it.
                string filter = FindObjectWorker.BuildFilterList(ActiveObjects.Active, string.Empty);
                // An empty string means the search succeeded.
                Assert.Equal(string.Empty, new MesaApiUi().Find(FindObjectWorker.BuildArgumentList(2, new List<Condition>()), filter, 0, ref searchId, ref count));

                // Parameter 1 of the stored query request must be that same filter.
                Assert.Equal(filter, rest.Sent.Single(r => r.RequestMethod == "Get_RunStoredQueryForOutlook")[1]);
            }
            finally
            {
                restField.SetValue(null, restBefore);
            }
        }

        [Fact]
        public void AHistoryItemCreatedWithRegardingTextIsSavedWithThatText()
        {
            FieldInfo restField = typeof(Mesa.MesaApi).GetField("_requestManager", BindingFlags.NonPublic | BindingFlags.Static);
            object restBefore = restField.GetValue(null);
            RecordingRest rest = new RecordingRest(true);
            // The insert is answered with the id it was sent as parameter 3, so the new history
            // item keeps that id.
            rest.Answers["Set_MesaObjectInsertUpdate"] = r => r[3];   // the id sent
            rest.Answers["Get_MesaObjectGetCompleteObject"] = r => new MesaObject((Guid)r[0], "Call with Ann", (int)MesaObjectType.HISTORY, 0, true).DSMesaObject;
            restField.SetValue(null, rest);
            // The server echoes each request's parameter 0 back as its reply.
            RecordingServer server = new RecordingServer { Answer = r => RecordingServer.Reply(r.GetRequestParam(0)) };
            try
            {
                Guid created = Guid.Empty;
                Assert.Equal(string.Empty, server.SignedIn().MesaObjectCreateHistory("Call with Ann", "Agreed to the fee", Guid.NewGuid(), ref created));
            }
            finally
            {
                restField.SetValue(null, restBefore);
            }
            MesaObjectUpdateResults saved = (MesaObjectUpdateResults)Assert.Single(server.Sent, r => r.RequestMethodId == RequestMethodId.ChangeOnlyMesaObject).GetRequestParam(0);
            DataRow text = Assert.Single(saved.GetChangesToApply().Tables["items"].Rows.Cast<DataRow>());
            // The single changed item must be the note text field with the text given at creation.
            Assert.Equal(new object[] { (int)MesaPropertyType.TNOTENOTE, "Agreed to the fee" }, new[] { text["type"], text["val"] });
        }

        [Fact]
        public void RemoveWithNoCountrySelectedKeepsTheMasksThatAreListed()
        {
            RecordingServer server = new RecordingServer();
            using (MaskEditForm form = new MaskEditForm())
            {
                form.SetApi(server.SignedIn());
                form.Show();
                // The user adds France through the Add dialog.
                using (Timer user = new Timer { Interval = 50 })
                {
                    // Polls for the visible Add dialog and stops before filling it, so it is
                    // filled only once.
                    user.Tick += delegate
                    {
                        AddCountryForm dialog = Application.OpenForms.OfType<AddCountryForm>().FirstOrDefault(f => f.Visible);
                        if (dialog == null)
                            return;
                        user.Stop();
                        Field<Control>(dialog, "ultraTxtName").Text = "France";
                        Field<Control>(dialog, "ultraTxtCode").Text = "33";
                        Field<Control>(dialog, "ultraCboMask").Text = "## ## ## ## ##";
                        typeof(AddCountryForm).GetMethod("ultraBtnOk_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(dialog, new object[] { dialog, EventArgs.Empty });
                    };
                    user.Start();
                    // The Add dialog is modal, so the timer above fills and confirms it while this
                    // click is still running.
                    Press(Field<Control>(form, "ultraBtnAdd"));
                }
                // Free form clears the country selection; Remove then has nothing to remove.
                Field<Infragistics.Win.UltraWinEditors.UltraCheckEditor>(form, "ultraChkUseFreeForm").Checked = true;
                Press(Field<Control>(form, "ultraBtnRemove"));
                // Cleared so that only the requests sent by OK are checked.
                server.Sent.Clear();

                Press(Field<Control>(form, "ultraBtnOK"));

                CBRequest save = Assert.Single(server.Sent, r => r.RequestMethodId == RequestMethodId.MesaSchemaSaveSchemaChanges);
                // The saved masks hold exactly the row added through the dialog.
                DataRow row = Assert.Single(((DataSet)save.GetRequestParam(0)).Tables["sysmasks"].Rows.Cast<DataRow>());
                Assert.Equal("France", row["label"]);
            }
        }

        /// <summary>Clicks a control as the user does: its Click event.</summary>
        private static void Press(Control control)
        {
            // Control's non-public OnClick raises the Click event directly, without a mouse or
            // keyboard action.
            typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { EventArgs.Empty });
        }
    }
}
