/*
 * Exercises mail, letters, merges, sign-in, settings and the splash screen against an in-process
 * fake server. FakeServer records each request and answers through its Answer delegate. SignedInTo
 * plugs it into a new API's private transport by reflection, while the sign-in tests hand it to
 * OfferedServer and log in against the port returned. MessagesOf runs an action with a timer that
 * reads and closes every message box, which would otherwise block as a modal loop. Dispose clears
 * the shared schema after each test, and xUnit runs each test on a fresh instance.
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
using System.Windows.Forms;
using CBMailMerge;
using FindObject;
using Mesa;
using Mesa.Config;
using MesaUtilities;
using Torlaro.RequestResponseParameters;
using Xunit;
using OutlookRequestManager = MesaApi.OutlookRequestManager;
using static Torlaro.Tests.RecordingServer;

namespace Torlaro.Tests
{
    /// <summary>
    /// Shares the MesaSchema collection, so these tests don't run beside others that fill the same
    /// schema.
    /// </summary>
    [Collection("MesaSchema")]
    public class MailAndLettersTests : IDisposable
    {
        /// <summary>
        /// xUnit disposes the class after each test, so each test starts with an empty schema.
        /// </summary>
        public void Dispose()
        {
            MesaSchema.Instance.Clear();
        }

        /// <summary>A server that records the requests it gets and answers each with Answer.</summary>
        private class FakeServer : MarshalByRefObject, ICBRequestResponseSvc
        {
            /// <summary>
            /// Every request in arrival order, inspected after the call under test.
            /// </summary>
            public readonly List<CBRequest> Requests = new List<CBRequest>();
            /// <summary>
            /// Replaced per test; the default answers with an empty response.
            /// </summary>
            public Func<CBRequest, CBResponse> Answer = r => new CBResponse();

            /// <summary>
            /// The request is recorded before Answer runs, so it is kept even if Answer throws. The
            /// method always reports success.
            /// </summary>
            public bool Request(CBRequest cbRequest, ref CBResponse cbResponse)
            {
                Requests.Add(cbRequest);
                cbResponse = Answer(cbRequest);
                return true;
            }

            public string DiscoverServers(ref string xmlText)
            {
                return string.Empty;
            }

            public string SetServerState(ServiceState serviceState)
            {
                return string.Empty;
            }
        }

        /// <summary>A signed-in API whose requests go to the fake server.</summary>
        private static MesaApiUi SignedInTo(FakeServer server)
        {
            MesaApiUi api = new MesaApiUi();
            CBTransport transport = new CBTransport(TransportMode.RemoteHttp);
            // Replaces the transport's private server with the fake, so requests stay in process.
            typeof(CBTransport).GetField("server", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(transport, server);
            typeof(Mesa.MesaApi).GetField("cbTransport", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(api, transport);
            // A fresh session id, set without a login.
            api.sessionId = Guid.NewGuid();
            return api;
        }

        /// <summary>Runs the action and gives the text of the message boxes it shows, closing them.</summary>
        private static List<string> MessagesOf(Action action)
        {
            List<string> messages = new List<string>();
            // A WinForms timer ticks on this thread only while messages are pumped, which a modal
            // box's own loop does. The interval bounds how long a box stays open.
            using (Timer timer = new Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    // Boxes are found by a type name containing MessageBox. ToArray copies them
                    // first because closing one changes Application.OpenForms.
                    foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name.Contains("MessageBox")).ToArray())
                    {
                        // The text is read before closing, and each box adds one entry.
                        messages.Add(Texts(box));
                        box.Close();
                    }
                };
                timer.Start();
                // The action runs on this thread, and the timer is disposed as soon as it returns.
                action();
            }
            return messages;
        }

        private static string Texts(Control control)
        {
            // Depth first: the control's own text, then each child's texts, joined with spaces. An
            // empty text still adds a separator.
            return string.Join(" ", new[] { control.Text }.Concat(control.Controls.Cast<Control>().Select(Texts)));
        }

        private static object Call(object target, string method, params object[] args)
        {
            // Overloaded names throw AmbiguousMatchException, and the method's own exceptions come
            // wrapped in TargetInvocationException.
            return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, args);
        }

        private static Field DataViewField(int objectType, int fieldObjectType, int parentItem, int itemType, string chain)
        {
            DataTable view = new DataTable();
            // The columns have no type, so the values are stored as strings. The Field constructor
            // reads this one row.
            foreach (string column in new[] { "objecttype", "fieldobjecttype", "fieldparentitem", "fielditemtype", "chain" })
                view.Columns.Add(column);
            return new Field(view.Rows.Add(objectType, fieldObjectType, parentItem, itemType, chain));
        }

        [Fact]
        public void AFieldPutIntoALetterIsTheFieldTheMergeReads()
        {
            // A field of the record's own type 2 with no parent item (-1), item 9 and no chain.
            Field own = DataViewField(2, 2, -1, 9, "");
            // A field reached through a lookup: parent item 15, item 3 and chain 4:7.
            Field throughLookup = DataViewField(2, 1, 15, 3, "4:7");

            Assert.True(Mesa.HtmlWorker.IsValidField(own.ToReportingArgs()));
            Assert.True(Mesa.HtmlWorker.IsValidField(throughLookup.ToReportingArgs()));

            // The merge's own reading: the object's own field by its type and item.
            object merger = FormatterServices.GetUninitializedObject(Type.GetType("MailMergeCore, Torlaro"));
            // The object was made without running a constructor. ParseFieldId's two out parameters
            // come back in slots 1 and 2 of the array given to Invoke, and the expected pair is
            // object type 2 and item 9.
            object[] parsed = { own.ToReportingArgs(), 0, 0 };
            merger.GetType().GetMethod("ParseFieldId", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(merger, parsed);
            Assert.Equal(new object[] { 2, 9 }, parsed.Skip(1));

            // The record reader's column: the lookup field of the record, the field, then the chain.
            object reader = FormatterServices.GetUninitializedObject(Type.GetType("Mesa.RecordReader, Torlaro"));
            // Expected to be built from object type 2, parent item 15 and item 3, then the chain's
            // parts in reverse, 7 then 4.
            Assert.Equal("f_2_15_3_f_7_4", Call(reader, "GetColumnName", throughLookup.ToReportingArgs()));
        }

        [Fact]
        public void AnEmailGoesFromTheSenderTheUserConfigured()
        {
            FakeServer server = new FakeServer();
            MesaApiUi api = SignedInTo(server);
            // The sender's address and name are stored as user settings on the API.
            api.SetUserSetting("SMTPFrom", "ann@firm.example");
            api.SetUserSetting("SMTPName", "Ann Smith");

            List<string> messages = MessagesOf(() =>
            {
                using (EMailForm2 form = new EMailForm2(api))
                {
                    form.AddRecipient(new EmailRecipient("bob@example.com", "Bob"));
                    // Send is clicked with a null sender, and any box it shows is closed by
                    // MessagesOf.
                    Call(form, "btnSend_Click", null, EventArgs.Empty);
                }
            });

            // Single also checks that sending made exactly one request.
            CBRequest sent = server.Requests.Single();
            Assert.Equal("ann@firm.example", sent.GetRequestParamString(RequestParms_Run_SendEmailMessage.SMTPFromAddress));
            Assert.Equal("Ann Smith", sent.GetRequestParamString(RequestParms_Run_SendEmailMessage.SMTPFromName));
        }

        [Fact]
        public void TheLetterEditorsToolsReachTheirCommands()
        {
            MessagesOf(() =>
            {
                HtmlEditor letter = new HtmlEditor { MesaApiUi = new MesaApiUi(), UserSingleLineSetting = true };
                letter.Show();
                // The toolbar manager lives in a private field of the editor control inside the
                // letter form, two reflection reads deep.
                object editor = typeof(HtmlEditor).GetField("editor", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(letter);
                object toolbars = typeof(HtmlEditorCtrl).GetField("ultraToolbarsManager", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(editor);
                Infragistics.Win.UltraWinToolbars.ToolBase exit = ((Infragistics.Win.UltraWinToolbars.UltraToolbarsManager)toolbars).Tools["mnuExit"];

                // Runs the exit tool as a click would, after which the letter is expected to be
                // disposed.
                Call(toolbars, "PerformToolClick", exit);

                Assert.True(letter.IsDisposed);
            });
        }

        [Fact]
        public void TheEmailMergeWizardReportsTheRecordsQueuedNotTheMergeId()
        {
            FakeServer server = new FakeServer();
            DataTable status = new DataTable();
            status.Columns.Add("NumRecords", typeof(int));
            status.Rows.Add(3);
            DataSet statusSet = new DataSet();
            statusSet.Tables.Add(status);
            // The merge request is answered with id 57, and every other request, the status one
            // included, gets one row with NumRecords 3.
            server.Answer = r => r.RequestMethodId == RequestMethodId.RunBatchMailMerge ? Reply(57, Guid.NewGuid()) : Reply(statusSet);

            using (MailMergeWizard wizard = new MailMergeWizard())
            {
                typeof(MailMergeWizard).GetField("mesaApiUi", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(wizard, SignedInTo(server));
                List<string> messages = MessagesOf(() => Call(wizard, "StartEmailMerge", Guid.NewGuid()));

                // The one message is expected to report 3 record(s) without mentioning 57, while
                // the last request asks for the status of merge 57.
                Assert.Contains("3 record(s)", Assert.Single(messages));
                Assert.DoesNotContain("57", messages[0]);
                Assert.Equal(57, server.Requests.Last().GetRequestParamInt(RequestParams_Get_GetMailMergeStatus.MailMergeId));
            }
        }

        [Fact]
        public void AFileMergeSendsTheTemplateAndDestinationTheServerReadsForIt()
        {
            // Every request is answered with 12 and a new Guid, and 12 is expected back as the
            // call's result.
            FakeServer server = new FakeServer { Answer = r => Reply(12, Guid.NewGuid()) };
            MergeTemplateInfo template = new MergeTemplateInfo();
            Guid resultSetId = Guid.NewGuid();

            Guid batchId;
            Assert.Equal(12, SignedInTo(server).RunBatchMailMergeFile("Letters", resultSetId, template, out batchId));

            // As SubmitMailMergeBatch reads it: the destination, the result set, and the template from slot 3.
            CBRequest request = server.Requests.Single();
            Assert.Equal(MergeDestination.HardCopy, request.GetRequestParamEnum(RequestParms_Run_RunBatchMailMerge.MergeDestination, MergeDestination.Email));
            Assert.Equal(resultSetId, request.GetRequestParamGuid(RequestParms_Run_RunBatchMailMerge.ResultSetId));
            // Parameter 3 is expected to hold the template object itself.
            Assert.IsType<MergeTemplateInfo>(request.GetRequestParam(3));
        }

        [Fact]
        public void AFinishedFileMergeIsDownloadedWhole()
        {
            FakeServer server = new FakeServer();
            DataTable status = new DataTable();
            status.Columns.Add("enddate", typeof(DateTime));
            status.Columns.Add("error", typeof(string));
            // A set end date and a null error describe a finished merge.
            status.Rows.Add(DateTime.UtcNow, DBNull.Value);
            DataSet statusSet = new DataSet();
            statusSet.Tables.Add(status);
            byte[] merged = System.Text.Encoding.UTF8.GetBytes("<html><body>Dear Ann</body></html>");
            server.Answer = r =>
            {
                if (r.RequestMethodId != RequestMethodId.MailMergeDownloadFile)
                    return Reply(statusSet);
                // The server's chunks: at most 10 bytes from the byte asked for.
                long next = (long)r.GetRequestParam(RequestParams_Get_MailMergeDownloadFile.NextByteToRead);
                // FileSize is the whole length on every chunk. The 34-byte page comes back as
                // chunks of 10, 10, 10 and 4 bytes from offsets 0, 10, 20 and 30.
                MesaFile chunk = new MesaFile { FileSize = merged.Length };
                chunk.FileContents_Bytes = merged.Skip((int)next).Take(10).ToArray();
                chunk.BytesRead = chunk.FileContents_Bytes.Length;
                return Reply(chunk);
            };
            // GetTempFileName creates an empty file, which the download is expected to fill;
            // finally deletes it.
            string path = Path.GetTempFileName();
            try
            {
                using (MailMergeWizard wizard = new MailMergeWizard())
                {
                    typeof(MailMergeWizard).GetField("mesaApiUi", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(wizard, SignedInTo(server));
                    // The merge id and output path go into private fields, so the tick has a merge
                    // to poll.
                    typeof(MailMergeWizard).GetField("fileMergeId", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(wizard, 12);
                    typeof(MailMergeWizard).GetField("fileMergePath", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(wizard, path);
                    // A single tick is expected to fetch every chunk, not one piece per tick.
                    MessagesOf(() => Call(wizard, "timerFileMerge_Tick", null, EventArgs.Empty));
                }
                // Byte-for-byte equality shows every chunk was written, in order.
                Assert.Equal(merged, File.ReadAllBytes(path));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void SignInLearnsWhetherMailIsConfiguredOnTheServerAndEndsTheSessionItsLoginOpened()
        {
            Guid loginSession = Guid.NewGuid();
            // The first value is the login's session, later seen on the logout. Compared with the
            // schema test's reply below, the seventh value, true, goes with MailConfigured.
            FakeServer server = new FakeServer { Answer = r => Reply(loginSession, Guid.NewGuid(), new DataSet(), new DataSet(), false, null, true, null, null, string.Empty, false) };
            // Offer returns a port for the fake, and the login connects to it on 127.0.0.1.
            int port = OfferedServer.Offer(server);
            MesaApiUi api = new MesaApiUi();
            api.Login(false, "ann", "secret", new CbServerInfo { MachineName = "127.0.0.1", Port = port, InstanceName = string.Empty });

            Assert.Equal(RequestMethodId.UserLogin, server.Requests[0].RequestMethodId);
            Assert.True(api.MailConfigured);
            // The client keeps the REST session: the login's own server session is logged out at once.
            Assert.Equal(new object[] { 2, RequestType.Logout, loginSession }, new object[] { server.Requests.Count, server.Requests[1].RequestType, server.Requests[1].SessionId });
        }

        [Fact]
        public void SignInTakesTheSchemaTheLoginAnswers()
        {
            DataSet schema = new DataSet("MesaSystemForClient");
            // Tables.Add returns the new SYSOBJECTS table, which gets one item type.
            DataTable objects = schema.Tables.Add(MesaSchema.SYSOBJECTS);
            objects.Columns.Add("id", typeof(int));
            objects.Columns.Add("name", typeof(string));
            objects.Rows.Add(9120, "Matters");
            // As AfterGetLoggedInUser answers: the schema tables for the client in slot 3.
            FakeServer server = new FakeServer { Answer = r => Reply(Guid.NewGuid(), Guid.NewGuid(), new DataSet(), schema, false, null, false, null, null, string.Empty, false) };
            new MesaApiUi().Login(false, "ann", "secret", new CbServerInfo { MachineName = "127.0.0.1", Port = OfferedServer.Offer(server), InstanceName = string.Empty });

            // After sign-in the shared schema is expected to name item 9120; Dispose clears it.
            Assert.Equal("Matters", MesaSchema.Instance.ObjectGet(9120).Name);
        }

        [Fact]
        public void SignInTakesTheAdministratorFlagAndLicenceExpiryTheLoginAnswers()
        {
            // The fifth value, true, and the eighth, an expiry string, are expected back as the
            // administrator flag and the expiry date.
            FakeServer server = new FakeServer { Answer = r => Reply(Guid.NewGuid(), Guid.NewGuid(), new DataSet(), new DataSet(), true, null, false, "2031-03-01", null, string.Empty, false) };
            MesaApiUi api = new MesaApiUi();
            // The session the REST sign-in gives, which Mono's WCF client can't fetch here.
            OutlookRequestManager.Instance.UserData.SessionId = Guid.NewGuid();
            try
            {
                api.Login(false, "ann", "secret", new CbServerInfo { MachineName = "127.0.0.1", Port = OfferedServer.Offer(server), InstanceName = string.Empty });
            }
            finally
            {
                // Cleared even on failure so later sign-ins don't find a session set.
                OutlookRequestManager.Instance.UserData.SessionId = Guid.Empty;
            }

            Assert.True(api.IsUserAdmin());
            Assert.Equal(new DateTime(2031, 3, 1), api.ExpirationDate);
        }

        [Fact]
        public void AnItemTypeRenamedInCustomizeTakesItsNewNameInTheClientsSchema()
        {
            DataTable objects = new DataTable(MesaSchema.SYSOBJECTS);
            objects.Columns.Add("id", typeof(int));
            objects.Columns.Add("name", typeof(string));
            objects.Columns.Add("singularname", typeof(string));
            objects.Rows.Add(9120, "Matters", "Matter");
            MesaSchema.Instance.DSMesaSystem = new DataSet { Tables = { objects } };
            // The server echoes a copy of the table sent in parameter 0, so the schema update can
            // only carry what the client sent.
            FakeServer server = new FakeServer { Answer = r => Reply(((DataTable)r.GetRequestParam(0)).Copy()) };
            MesaApiUi api = SignedInTo(server);

            // InitialObjectType opens the manager on item 9120.
            using (MesaSystemManager manager = new MesaSystemManager(ref api) { InitialObjectType = 9120 })
            {
                manager.Show();
                ((TextBox)typeof(MesaSystemManager).GetField("txtPlural", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(manager)).Text = "Cases";
                // The OK button is found by its text among the form's direct controls. Single
                // fails if there is none or more than one.
                manager.Controls.OfType<Button>().Single(b => b.Text == "OK").PerformClick();
            }

            Assert.Equal(RequestMethodId.SetSaveItemChanges, server.Requests.Single().RequestMethodId);
            // The new plural reaches the client's schema as the item type's name.
            Assert.Equal("Cases", MesaSchema.Instance.ObjectGet(9120).Name);
        }

        [Fact]
        public void OptionsAreSavedUnderTheSettingsTypeSignInReads()
        {
            FakeServer server = new FakeServer();
            MesaApiUi api = SignedInTo(server);
            api.SetUserSetting("MailSignature", "Ann");

            // An empty result is expected from a save that went through.
            Assert.Empty(api.SaveUserSettings());   // what the Options screen's OK calls
            // Set_SaveUserSettings stores the XML under the number in slot 0; sign-in
            // (AfterGetLoggedInUser) reads the configuration from number 0.
            CBRequest sent = server.Requests.Single();
            // Slot 0 is expected to parse as 0, and slot 1 to hold the settings XML with the
            // signature value.
            Assert.Equal(0, MesaUtilsBase.ParseInteger(sent.GetRequestParam(0), -1));
            Assert.Contains("<value>Ann</value>", (string)sent.GetRequestParam(1));
        }

        [Fact]
        public void ASplashStoppedBeforeItsWindowIsMadeNeverOpens()
        {
            // Sign-in ends before the splash thread has made its window; then that thread runs.
            SplashManager.Splash_Stop();
            // A background thread, so a window it does make can't keep the process alive.
            System.Threading.Thread splash = new System.Threading.Thread(SplashManager.StartThread) { IsBackground = true };
            splash.Start();
            // Waits up to five seconds; ended is false if the thread is still running.
            bool ended = splash.Join(5000);
            Form_Splash shown = SplashManager.form_Splash;
            // A splash that did open is closed on its own thread through Invoke and the static
            // field cleared, so the next test starts with none.
            if (shown != null)
            {
                shown.Invoke(new EventHandler(shown.KillMe));
                SplashManager.form_Splash = null;
            }

            Assert.True(ended);
            Assert.Null(shown);
        }

        [Fact]
        public void ASplashOpensAfterAStopThatCameWhileNoneWasOpen()
        {
            // As sign-in stops the splash before its prompt, then shows it while signing in.
            SplashManager.Splash_Stop();
            // Display after a Stop is expected to still open the splash.
            SplashManager.Splash_Display();
            DateTime until = DateTime.Now.AddSeconds(5);
            // Polls every 50 ms for up to five seconds until the splash form exists and has its
            // window.
            while ((SplashManager.form_Splash == null || !SplashManager.form_Splash.IsHandleCreated) && DateTime.Now < until)
                System.Threading.Thread.Sleep(50);
            Form_Splash shown = SplashManager.form_Splash;
            // Stopped before the assertion, so the splash is gone whether or not the check passes.
            SplashManager.Splash_Stop();

            Assert.NotNull(shown);
        }
    }
}
