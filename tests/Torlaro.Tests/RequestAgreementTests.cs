/*
 * Runs the client API, its forms and the server's translator against each other in one process. A
 * Server object offered on a Remoting HTTP channel answers each request in one of two ways: with a
 * response a test installs in Canned, or by passing it to the translator's Get, Set, Run or Admin
 * handler, which may end in error 102 or 9999. The server, its port and the signed-in client are
 * static and shared by the tests. Offered must run before a client is pointed at the port, and
 * each call clears Canned so one test's answers do not reach the next. Private fields are read and
 * set by reflection, and AnswerYes answers the dialogs a job opens.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;
using System.Windows.Forms;
using Mesa;
using Mesa.Config;
using Mesa.Security;
using Infragistics.Win.UltraWinToolbars;
using MesaUtilities;
using Torlaro.RequestResponseParameters;
using Xunit;
using static Torlaro.Tests.RecordingServer;

namespace Torlaro.Tests
{
    /// <summary>
    /// Requests sent by the client's own methods through CBTransport to a server offered on a Remoting
    /// HTTP channel in this process, where the translator's dispatch hands them to the real handlers
    /// (the session and licence checks before it need SQL Server). The handlers' user has no database.
    /// </summary>
    public class RequestAgreementTests
    {
        /// <summary>
        /// Derives from MarshalByRefObject so Remoting hands the client a proxy to this one
        /// instance rather than a copy of it.
        /// </summary>
        private sealed class Server : MarshalByRefObject, ICBRequestResponseSvc
        {
            /// <summary>
            /// Built once per Server without its data being set up, so handlers that only read the
            /// request finish while those needing configuration or the database fail inside the
            /// handler.
            /// </summary>
            private readonly TorlaroServerTranslator translator = Translator();
            /// <summary>
            /// The user every handler runs as; its id is new each run, so nothing looked up by it
            /// is found.
            /// </summary>
            private readonly LoggedInUser user = new LoggedInUser("tester", Guid.NewGuid(), "tests", null);

            /// <summary>An answer as the server would give it, for requests whose handler needs SQL; null: the handler.</summary>
            public Func<CBRequest, CBResponse> Canned;

            /// <summary>
            /// A canned answer wins; otherwise the request type picks the handler, and any type
            /// other than Get, Set or Run goes to the admin handler. It returns true in every
            /// branch, so the client learns the outcome only from the response's error code and
            /// text.
            /// </summary>
            public bool Request(CBRequest cbRequest, ref CBResponse cbResponse)
            {
                // Canned returning null means the test does not answer this request, so a test can
                // catch one method id and let every other reach the handlers.
                CBResponse canned = Canned == null ? null : Canned(cbRequest);
                if (canned != null)
                {
                    cbResponse = canned;
                    return true;
                }
                // A fresh response for the handler to fill; the handlers take it by ref and may
                // replace it.
                cbResponse = new CBResponse();
                try
                {
                    bool handled;
                    switch (cbRequest.RequestType)
                    {
                        case RequestType.Get: handled = translator.BasicWork_Get(user, cbRequest, ref cbResponse); break;
                        case RequestType.Set: handled = translator.BasicWork_Set(user, cbRequest, ref cbResponse); break;
                        case RequestType.Run: handled = translator.BasicWork_Run(user, cbRequest, ref cbResponse); break;
                        default: handled = translator.BasicWork_Admin(user, cbRequest, ref cbResponse); break;
                    }
                    // False means no handler took the method id; code 102 tells the client the
                    // request is unsupported.
                    if (!handled)
                    {
                        cbResponse.ErrorCode = 102;
                        cbResponse.ErrorText = "not supported";
                    }
                }
                catch (Exception ex)
                {
                    // As TorlaroServer answers a handler's exception.
                    cbResponse = new CBResponse(9999, ex.Message);
                }
                return true;
            }

            /// <summary>
            /// Discovery and state changes are not exercised here; both answer an empty string.
            /// </summary>
            public string DiscoverServers(ref string xmlText) { return string.Empty; }

            public string SetServerState(ServiceState serviceState) { return string.Empty; }

            /// <summary>
            /// A null lease keeps the Remoting object alive for the whole run, so later tests can
            /// reuse it without it being disconnected.
            /// </summary>
            public override object InitializeLifetimeService() { return null; }

            /// <summary>
            /// The translator with its server data unconstructed: TorlaroServerData's constructor throws
            /// the licence stand-in's refusal, so no configuration and no database are there.
            /// </summary>
            private static TorlaroServerTranslator Translator()
            {
                // GetUninitializedObject allocates the translator without running its constructor.
                object translator = FormatterServices.GetUninitializedObject(typeof(TorlaroServerTranslator));
                // The private server-data field gets an unconstructed object too, so handlers
                // reading it find an object with default fields rather than null.
                typeof(TorlaroServerTranslator).GetField("torlaroServerData", BindingFlags.NonPublic | BindingFlags.Instance)
                    .SetValue(translator, FormatterServices.GetUninitializedObject(typeof(TorlaroServerData)));
                return (TorlaroServerTranslator)translator;
            }
        }

        /// <summary>
        /// One server for all tests, created on first use.
        /// </summary>
        private static Server server;
        /// <summary>
        /// The port of the last offer, which SignIn writes into the client's URL.
        /// </summary>
        private static int port;

        /// <summary>
        /// Creates the server once, offers it again on each call and records the port that comes
        /// back.
        /// </summary>
        private static Server Offered()
        {
            if (server == null)
                server = new Server();
            port = OfferedServer.Offer(server);
            // Runs on every call, so a test sets Canned after its Offered or SignedIn call; a
            // later Offered call drops that test's answers, which
            // MergeIsReadFromTheSlotTheClientSendsItIn relies on.
            server.Canned = null;
            return server;
        }

        /// <summary>
        /// Signed in once and reused by every test that calls SignedIn.
        /// </summary>
        private static MesaApiUi client;

        /// <summary>A client signed in to the test server.</summary>
        private static MesaApiUi SignedIn()
        {
            // Offered comes first so the port is set before the first SignIn builds the URL.
            Offered();
            if (client == null)
                client = SignIn(new MesaApiUi());
            return client;
        }

        /// <summary>Signs the client in to the test server, its users loaded (none).</summary>
        private static MesaApiUi SignIn(MesaApiUi api)
        {
            // Points the client's private transport at this process over loopback, on the port of
            // the last Offered call.
            typeof(Mesa.MesaApi).GetField("cbTransport", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(api, new CBTransport(TransportMode.RemoteHttp) { URL = "http://127.0.0.1:" + port + "/" });
            // Any fresh id works here: this Server never checks the session.
            api.sessionId = Guid.NewGuid();
            // The users object is made without its constructor and given empty user and group
            // lists, so the client has its users loaded without asking the server.
            UsersObject users = (UsersObject)FormatterServices.GetUninitializedObject(typeof(UsersObject));
            users._userList = new UserList();
            users._groupList = new GroupList();
            typeof(Mesa.MesaApi).GetField("_users", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(api, users);
            return api;
        }

        /// <summary>
        /// The session's main window signed in to the test server and shown, its calendar opened as the Calendar
        /// command opens it. The server answers as one with no saved settings whose activities are those given
        /// (name, priority), on Wednesday of this week at ten; the test gets the activity requests.
        /// </summary>
        private static void WithCalendar(Action<FenriNor, CalendarForm, List<CBRequest>> test, params object[] activities)
        {
            // Offered clears Canned, so the calendar's answers are set after it.
            Offered();
            List<CBRequest> fetches = new List<CBRequest>();
            // Wednesday of the current week at 10:00: on a Friday (DayOfWeek 5) it adds 3 − 5 = −2
            // days, and on a Sunday (0) it adds 3.
            DateTime wednesday = DateTime.Today.AddDays(3 - (int)DateTime.Today.DayOfWeek).AddHours(10);
            // Answers only the requests the calendar makes; any other method id gets null and goes
            // on to the handlers.
            server.Canned = r =>
            {
                DataSet ds = new DataSet();
                switch (r.RequestMethodId)
                {
                    case RequestMethodId.GetUserSettings:
                        return Reply(string.Empty, DateTime.MinValue);
                    case RequestMethodId.CrmActivitiesGet:
                        // Each activity fetch is kept so a test can read the parameters of the
                        // latest one.
                        fetches.Add(r);
                        DataTable table = ds.Tables.Add("activities");
                        foreach (string c in "objectid name subtype priority inactive completiondate alldayevent color duedate creatorid ownerid startdate enddate".Split(' '))
                            table.Columns.Add(c, c == "objectid" ? typeof(Guid) : c.EndsWith("date") ? typeof(DateTime) : c == "name" ? typeof(string) : typeof(int));
                        // activities holds (name, priority) pairs: "Budget review", 2, "Client
                        // call", 0 gives two rows, each of subtype 1 and running one hour from
                        // Wednesday at ten.
                        for (int i = 0; i < activities.Length; i += 2)
                            table.Rows.Add(Guid.NewGuid(), activities[i], 1, activities[i + 1], 0, null, 0, null, null, null, null, wednesday, wednesday.AddHours(1));
                        return Reply(ds);
                    case RequestMethodId.CrmSetFloatActivities:
                    // These answers carry a data set with one empty table.
                    case RequestMethodId.CrmActivitiesMoreInfo:
                    case RequestMethodId.CrmActivitiesMultiMonthInfo:
                        ds.Tables.Add();
                        return Reply(ds);
                }
                return null;
            };
            // The main window is built without an API and uses the application's shared one, which
            // is signed in here; its users object is kept so finally can put it back.
            MesaApiUi api = AppMain.mesaApiUi;
            object users = typeof(Mesa.MesaApi).GetField("_users", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(api);
            SignIn(api);
            ((Dictionary<int, CBTypeImage>)typeof(CBImageManager).GetField("loadedImages", BindingFlags.NonPublic | BindingFlags.Instance)
                .GetValue(api.ImageManager))[(int)MesaSchema.ReservedSubType.Task] = new CBTypeImage(2, new System.Drawing.Bitmap(16, 16));
            // The task image was put in the image manager's cache just above, so it is already
            // loaded when the calendar asks for it.
            FenriNor main = new FenriNor(false);
            try
            {
                main.Show();
                main.ShowCalendar();
                // The calendar is an MDI child of the main window, and exactly one must be open.
                test(main, main.MdiChildren.OfType<CalendarForm>().Single(), fetches);
            }
            finally
            {
                // The flag is set only while the window is disposed and is cleared right after, so
                // it does not stay set for later tests.
                FenriNor.ExitingApp = true;
                main.Dispose();
                FenriNor.ExitingApp = false;
                // Puts the shared API back as it was before: an empty session, no transport and
                // its own users object.
                api.sessionId = Guid.Empty;
                typeof(Mesa.MesaApi).GetField("cbTransport", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(api, null);
                typeof(Mesa.MesaApi).GetField("_users", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(api, users);
            }
        }

        /// <summary>The subjects the calendar's day view shows once it has copied them in (it does so each second).</summary>
        private static string[] Shown(CalendarForm calendar, int count)
        {
            // The day view is a private field of the form, read by reflection.
            var view = (Infragistics.Win.UltraWinSchedule.UltraDayView)typeof(CalendarForm).GetField("ultraDayView", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(calendar);
            // Sorted by subject so the tests can compare arrays in a fixed order.
            Func<string[]> shown = () => view.CalendarInfo.Appointments.Cast<Infragistics.Win.UltraWinSchedule.Appointment>().Select(a => a.Subject).OrderBy(n => n).ToArray();
            // Pumps messages for up to five seconds until the expected count is shown, then
            // returns whatever is shown, so a wrong count fails the assertion instead of hanging.
            for (DateTime end = DateTime.Now.AddSeconds(5); shown().Length != count && DateTime.Now < end; )
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
            return shown();
        }

        [Fact]
        public void TheCalendarShowsTheActivitiesItsFilterFetched()
        {
            // One activity of priority 1 goes into the fetch, and its subject must come out in the
            // day view.
            WithCalendar((main, calendar, fetches) => Assert.Equal(new[] { "Budget review" }, Shown(calendar, 1)), "Budget review", 1);
        }

        [Fact]
        public void UncheckingHighPriorityOnTheRibbonHidesThoseActivitiesAndTheNextFetchAsksForTheOthers()
        {
            WithCalendar((main, calendar, fetches) =>
            {
                Assert.Equal(new[] { "Budget review", "Client call" }, Shown(calendar, 2));
                // PerformToolClick is not public, so the tool's click is raised through the
                // toolbar manager by reflection.
                typeof(UltraToolbarsManager).GetMethod("PerformToolClick", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(main.ultraToolbarsManager, new object[] { main.ultraToolbarsManager.Tools["Schedule_HighPriority"] });
                Assert.Equal(new[] { "Client call" }, Shown(calendar, 1));
                // The refresh makes a new fetch; its priorities must be "0,1", leaving out the 2
                // of the hidden activity.
                main.RefreshCurrentObject();
                Assert.Equal("0,1", fetches.Last().GetRequestParam((int)RequestParms_Get_ActivitiesGet.Priorities));
            }, "Budget review", 2, "Client call", 0);
        }

        [Fact]
        public void SendToReadsTheActivityIdsAndAnswersTheirICalEntries()
        {
            // The activity cannot be read without a database, so it is left out of the list.
            List<ICal> icals = SignedIn().GetICalList(new List<Guid> { Guid.NewGuid() });
            // An empty list rather than null: the activity that could not be read is skipped.
            Assert.NotNull(icals);
            Assert.Empty(icals);
        }

        [Fact]
        public void ActivatingAUserWithoutIdOrNameIsAnInvalidUserNotACastError()
        {
            MesaApiUi api = SignedIn();
            // An empty id with a name, and an id with an empty name, must each give UserInvalid.
            Assert.Equal(UserCredentialsValidation.UserInvalid, api.ValidateUserCredentials(Guid.Empty, "jdoe"));
            Assert.Equal(UserCredentialsValidation.UserInvalid, api.ValidateUserCredentials(Guid.NewGuid(), ""));
        }

        [Fact]
        public void ARefusedNameOrEmailChangeIsThrownToTheUsersScreens()
        {
            // Without a database the server refuses both changes.
            MesaApiUi api = SignedIn();
            Assert.ThrowsAny<Exception>(() => api.ChangeUserName(Guid.NewGuid(), "jdoe"));
            Assert.ThrowsAny<Exception>(() => api.ChangeUserEmail(Guid.NewGuid(), "jdoe@example.com"));
        }

        [Fact]
        public void RelatedListRequestReachesTheHandlerOfItsThreeSlots()
        {
            DataSet related = null;
            int count = 0;
            // The method returns its error text, and the related objects and count come back by
            // ref.
            string error = SignedIn().GetAllRelatedObjects(Guid.NewGuid(), 0, false, ref related, ref count);
            // Get_GetAllRelatedObjects went on to read the database (which the test user lacks).
            Assert.Equal("Torlaro DAL has no connection string.", error);
        }

        [Fact]
        public void MergeIsReadFromTheSlotTheClientSendsItIn()
        {
            MesaApiUi api = SignedIn();
            CBRequest sent = null;
            server.Canned = r =>
            {
                if (r.RequestMethodId != RequestMethodId.SetMergeObjects)
                    return null;
                sent = r;
                return new CBResponse();
            };
            LookupData records = new LookupData();
            records.Add(Guid.NewGuid(), 3, "Acme", 0);
            records.Add(Guid.NewGuid(), 3, "Acme Inc", 0);
            // The merge asks for confirmation, which AnswerYes answers; the Canned function
            // catches the request before any handler.
            AnswerYes(() => api.MergeObjects(true, ref records));

            // Set_MergeObjects finds the records in slot 0 and goes on to the delete right (which needs the database).
            CBResponse response = null;
            // Offered cleared Canned, so this second pass of the caught request reaches the real
            // Set handler.
            Offered().Request(sent, ref response);
            Assert.Equal("Torlaro DAL has no connection string.", response.ErrorText);
            // The default given is false, so true can only come from the request as the client
            // sent it.
            Assert.True(sent.GetRequestParamBool(RequestParms_Set_MergeObjects.Merge, false));
        }

        [Fact]
        public void ReportDataObjectSettingsThatCannotBeSavedAnswerWithAnError()
        {
            // Without a database or a report configuration file the settings cannot be saved.
            CBRequest request = new CBRequest(RequestType.Set, RequestMethodId.SetExagoConfiguration, 1);
            // One data object model is enough to carry the save past reading its parameter.
            request.SetRequestParam(RequestParms_Set_SaveExagoConfiguration.DataObjectModel,
                new[] { new ExagoDataObjectModel { DataObjectName = "Contacts", ObjectType = 3 } });
            CBResponse response = null;
            Offered().Request(request, ref response);
            // Any non-empty error passes; the test does not depend on which step failed.
            Assert.NotEqual(string.Empty, response.ErrorText);
        }

        [Fact]
        public void AMobileFormRequestWithoutTheOptionalSubtypeIsServed()
        {
            CBRequest request = new CBRequest(RequestType.Get, RequestMethodId.Crm_MobileForm, 4);
            // The subtype parameter is never set, which is the case under test.
            request.SetRequestParam(RequestParams_Crm_MobileForm.Operation, (int)MobileOperation.Get);
            request.SetRequestParam(RequestParams_Crm_MobileForm.ObjectType, 3);
            request.SetRequestParam(RequestParams_Crm_MobileForm.UserId, Guid.NewGuid());
            request.SetRequestParam(RequestParams_Crm_MobileForm.Fields, new CBFieldCollection());
            CBResponse response = null;
            Offered().Request(request, ref response);
            // An empty error and a field collection in the reply show the handler ran through
            // without the subtype.
            Assert.Equal(string.Empty, response.ErrorText);
            Assert.IsType<CBFieldCollection>(response.GetRequestParam(ResponseParms_Crm_MobileForm.Fields));
        }

        [Fact]
        public void ShowingCompletedActivitiesAsksForActivitiesOfEveryKind()
        {
            MesaApiUi api = SignedIn();
            CBRequest sent = null;
            // Only the activity fetch is answered, with an empty data set, and the request is kept
            // so its flags can be read.
            server.Canned = r =>
            {
                if (r.RequestMethodId != RequestMethodId.CrmActivitiesGet)
                    return null;
                sent = r;
                return Reply(new DataSet());
            };
            // The task image, as the image manager keeps it once loaded (loading asks the REST service).
            ((Dictionary<int, CBTypeImage>)typeof(CBImageManager).GetField("loadedImages", BindingFlags.NonPublic | BindingFlags.Instance)
                .GetValue(api.ImageManager))[(int)MesaSchema.ReservedSubType.Task] = new CBTypeImage(2, new System.Drawing.Bitmap(16, 16));
            using (ActivityFilterCtrl filter = new ActivityFilterCtrl())
            {
                // Without a database the open tasks are not rolled forward and no activities come back: messages, answered.
                AnswerYes(() => { filter.SetMesaApi(api); filter.ShowCompleted = true; });
            }
            // The default given is true, so false can only come from the request: with completed
            // activities shown, the fetch is not limited to tasks and events.
            Assert.False(sent.GetRequestParamBool(RequestParms_Get_ActivitiesGet.OnlyTasksEvents, true));
        }

        [Fact]
        public void AChartsStoredQueryMissingFromItsTypesListIsReadByItsId()
        {
            MesaApiUi api = SignedIn();
            server.Canned = r =>
            {
                // Only the query read for id 42 is answered; any other request goes to the
                // handlers.
                if (r.RequestMethodId != RequestMethodId.DataViewQueryGet || r.GetRequestParamInt(RequestParams_Get_DataViewQueryGet.queryId, -1) != 42)
                    return null;
                // A one-row Queries table giving the query's id, description and public flag.
                DataTable query = new DataTable("Queries");
                query.Columns.Add("id", typeof(int));
                query.Columns.Add("description", typeof(string));
                query.Columns.Add("public", typeof(bool));
                query.Rows.Add(42, "Open cases", false);
                return Reply(query);
            };
            // As the chart settings ask for a query that the combo of the type's queries lacks.
            QueryObject found = api.DataViewQueryGet(3, 42);
            Assert.NotNull(found);
            Assert.Equal("Open cases", found.Description);
        }

        [Fact]
        public void RibbonAccessListLoadsTheRecordsSecurity()
        {
            MesaApiUi api = SignedIn();
            Guid recordId = Guid.NewGuid();
            Guid ownerId = Guid.NewGuid();
            server.Canned = request =>
            {
                // Answers only the full read of this record, whose id is in parameter 0.
                if (request.RequestMethodId != RequestMethodId.GetFullObjectWithSecurity || (Guid)request.GetRequestParam(0) != recordId)
                    return null;
                // The record (access, owner), its fields, bulk fields and the role rows.
                DataSet ds = new DataSet();
                DataTable record = ds.Tables.Add("object");
                // The access column is typed as AccessLevel, so Private arrives as the enum value
                // the assertion compares.
                record.Columns.Add("access", typeof(AccessLevel));
                record.Columns.Add("ownerid", typeof(Guid));
                record.Rows.Add(AccessLevel.Private, ownerId);
                ds.Tables.Add("items");
                ds.Tables.Add("itemsbulk");
                ds.Tables.Add("roles");
                // The data set goes in the only slot of a one-slot response.
                CBResponse response = new CBResponse();
                response.InitRequestParams(1);
                response.SetRequestParam(0, ds);
                return response;
            };
            // The user and group images the dialog shows, as the image manager keeps them once loaded
            // (loading asks the REST service, which cannot be reached here).
            Dictionary<int, CBTypeImage> images = (Dictionary<int, CBTypeImage>)typeof(CBImageManager)
                .GetField("loadedImages", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(api.ImageManager);
            // Types 1 and 5 are added only when missing, since the shared client's image cache may
            // hold them from an earlier test.
            foreach (int type in new[] { 1, 5 })
            {
                if (!images.ContainsKey(type))
                    images.Add(type, new CBTypeImage(type, new System.Drawing.Bitmap(16, 16)));
            }
            // Showing the form reads the record's security, so its AccessLevel must be the Private
            // of the canned reply.
            using (SecurityForm form = new SecurityForm())
            {
                form.SetApi(api, SecurityType.Set, false);
                form.NameType = new NameGuidType("Acme", recordId, 3);
                form.Show();
                Assert.Equal(AccessLevel.Private, form.AccessLevel);
            }
        }

        [Fact]
        public void CalendarFieldsOfAnActivityReachTheirActivitiesColumns()
        {
            // Each column must go to an item type and back to the same column name.
            foreach (string column in new[] { "startdate", "enddate", "duedate", "color", "alldayevent", "completiondate" })
            {
                Assert.Equal(column, DataDictionary.GetActivityColumn(MesaActivity.ItemTypeOfColumn(column)));
            }
        }

        [Fact]
        public void SortArgumentsOfAPlainContactFieldTakeTheSingleFieldForm()
        {
            // Two type:field pairs and a single pair give differently shaped argument strings; the
            // single pair carries -1 in its middle place.
            Assert.Equal("7,59,12,;", DataDictionary.BuildSortByArgs(null, "4:12,7:59"));
            Assert.Equal("4,-1,1026,;", DataDictionary.BuildSortByArgs(null, "4:1026"));
        }

        [Fact]
        public void ExagoConfigurationFileLoadsItsEntitiesAndJoins()
        {
            // The loader reads from a path, so the XML goes to a temporary file that finally
            // deletes even when an assertion fails.
            string path = Path.GetTempFileName();
            try
            {
                File.WriteAllText(path,
                    "<?xml version=\"1.0\" standalone=\"yes\"?><webreports>" +
                    "<entity><entity_name>Contacts</entity_name><db_name>cb_Exago_Contacts</db_name><datasource_id>0</datasource_id>" +
                    "<object_type>procedure</object_type><key><col_name>objectid</col_name></key></entity>" +
                    "<join><entity_from_name>Contacts</entity_from_name><entity_to_name>Phones</entity_to_name>" +
                    "<joincol><col_from_name>objectid</col_from_name><col_to_name>contactid</col_to_name></joincol></join>" +
                    "</webreports>");
                ExagoConfigModel config = new ExagoHelper().LoadExagoConfigFromXML(path);

                ExagoConfigEntityModel entity = Assert.Single(config.Entities);
                Assert.Equal("Contacts", entity.EntityName);
                Assert.Equal("cb_Exago_Contacts", entity.DBName);
                Assert.Equal("procedure", entity.ObjectType);
                Assert.Equal("objectid", Assert.Single(entity.Key).ColumnName);
                ExagoConfigJoinModel join = Assert.Single(config.Joins);
                Assert.Equal("Phones", join.EntityToName);
                Assert.Equal("contactid", Assert.Single(join.JoinColumns).ColumnToName);
            }
            finally
            {
                File.Delete(path);
            }
        }

        /// <summary>The stand-in user: runs the job, answering Yes to every dialog it opens.</summary>
        private static void AnswerYes(Action job)
        {
            // Forms already open before the job are remembered so only the job's own dialogs are
            // answered.
            List<Form> open = Application.OpenForms.Cast<Form>().ToList();
            // A Windows Forms timer ticks on the UI thread, so it fires only while the job pumps
            // messages, as a modal dialog's loop does.
            using (Timer timer = new Timer { Interval = 200 })
            {
                timer.Tick += (sender, e) =>
                {
                    // ToList copies OpenForms before any form closes; setting DialogResult on a
                    // modal dialog closes it with Yes as its result.
                    foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Visible && !open.Contains(f)).ToList())
                        form.DialogResult = DialogResult.Yes;
                };
                timer.Start();
                job();
            }
        }
    }
}
