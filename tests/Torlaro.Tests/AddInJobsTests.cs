/*
 * Drives the add-in's forms and helpers in process against an Outlook application object, with the
 * REST service answered here. Each test instance sets the client configuration, starts the add-in
 * and creates a RestService. RestService swaps a loopback WCF proxy into the shared request
 * manager's proxy table under the manager's current server address, then records each CBAPIRequest
 * in Requests and answers it from Answers by method name. A login attempt moves that address, so
 * tests that cause one call Plug again. Some tests also swap the API transport's server for a
 * RecordingServer by reflection, and AnswerDialogs closes each dialog a job opens so modal windows
 * cannot block.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Windows.Forms;
using Domain;
using DormeNo;
using ZenreZo.Models;
using Mesa;
using Mesa.Config;
using MesaApi;
using MesaUtilities;
using Microsoft.Office.Interop.Outlook;
using Xunit;
using BindingContext = System.ServiceModel.Channels.BindingContext;
using Message = System.ServiceModel.Channels.Message;
using Application = Microsoft.Office.Interop.Outlook.Application;

namespace Torlaro.Tests
{
    /// <summary>
    /// The add-in's jobs as its ribbon starts them, with the REST service answered in the test: the
    /// shared request manager's proxy is given a transport that hands each CBAPIRequest to the test.
    /// </summary>
    public class AddInJobsTests : IDisposable
    {
        /// <summary>
        /// Non-public instance members only; the reflection helpers and the field swaps below all
        /// use these flags.
        /// </summary>
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own Application; Mail
        /// adds its items to that session's inbox.
        /// </summary>
        private readonly Application outlook = new Application();
        private readonly ThisAddIn addIn;
        private readonly RestService service;

        public AddInJobsTests()
        {
            ClientConfig.UpdateConfiguration("localhost", "anna", "password", true);
            addIn = new ThisAddIn(new Microsoft.Office.Tools.Outlook.Factory(), outlook);
            addIn.OnStartup();
            // Created after OnStartup because its constructor plugs a proxy under the server
            // address the request manager holds at that moment.
            service = new RestService();
        }

        public void Dispose()
        {
            // The plugged proxies come out of the shared table first, so no later test reaches
            // this instance's Requests or Answers, and only then does the add-in shut down.
            service.Dispose();
            addIn.OnShutdown();
        }

        [Fact]
        public void ATimeEntrySavedFromTheFormReachesSetSaveTimeExpenseWithItsValues()
        {
            // The billing settings come back empty; the billing code's price is 120.
            service.Answers["Get_GetFieldValue"] = r => new object[] { "120" };
            // A fresh id for each run; the assertions below compare the save request against it.
            Guid matter = Guid.NewGuid();

            CBAPIRequest saved = SaveTimeEntry(matter);

            // The save request carries the field values as parameter 1 and the billable item's id
            // as parameter 2.
            CBKeyValuePairCollection fields = (CBKeyValuePairCollection)saved[1];
            Assert.Equal(matter, saved[2]);
            Assert.Equal("1.5", fields.GetValueByKey("32:3201"));
            Assert.Equal("Reviewed the draft", fields.GetValueByKey("32:1211"));
            Assert.Equal("False", fields.GetValueByKey("32:3255"));
            Assert.Equal("False", fields.GetValueByKey("32:3203"));
            // The price answered as "120" comes back written with eight decimal places, and the
            // same text appears under two keys.
            Assert.Equal("120.00000000", fields.GetValueByKey("32:3202"));
            Assert.Equal("120.00000000", fields.GetValueByKey("32:3270"));
        }

        [Fact]
        public void ATimeEntryCarriesTheClientAndCompanyFieldsTheBillingSettingsTurnOn()
        {
            // The settings name the field ids the entry should fill for the client and the
            // company; they come back after the "32:" prefix in the saved keys.
            service.Answers["Get_GetServerSettings"] = r => new object[] { new AllBillingSettings { LineItemFields = new LineItemFields { Client = 3400, Company = 3401 } } };
            Guid matter = Guid.NewGuid(), client = Guid.NewGuid(), company = Guid.NewGuid();
            // The matter's client, and its bill-to company as the billable's lookup.
            service.Answers["Get_GetClientFromMatterId"] = r => new object[] { new NameGuidType("Smith Holdings", (Guid)r[0] == matter ? client : Guid.Empty, 3) };
            // Both answers give the real id only when asked about this matter (and, for the
            // lookup, about the bill-to company field); otherwise Guid.Empty, so the assertions
            // prove the form passed the matter's id through.
            service.Answers["Get_GetLookupValue"] = r => new object[] { new NameGuidType("Acme Inc.", (Guid)r[0] == matter && (int)r[1] == Domain.GalreTec.BillableObject.BILL_TO_COMPANY_FIELD ? company : Guid.Empty, 3) };

            CBKeyValuePairCollection fields = (CBKeyValuePairCollection)SaveTimeEntry(matter)[1];

            Assert.Equal(client.ToString(), fields.GetValueByKey("32:3400"));
            Assert.Equal(company.ToString(), fields.GetValueByKey("32:3401"));
        }

        /// <summary>
        /// Fills the time entry form as the user would (the billable item, a billing code, 1.5 hours) and
        /// saves it; returns the Set_SaveTimeExpense request.
        /// </summary>
        private CBAPIRequest SaveTimeEntry(Guid matter)
        {
            // Each save is answered with a new object id, so the form sees a stored record rather
            // than an empty reply.
            service.Answers["Set_SaveTimeExpense"] = r => new object[] { new CBObjectData { ID = Guid.NewGuid().ToString() } };
            using (BillingForm form = TimeEntryForm())
            {
                // The form's controls are private fields; they are filled through reflection in
                // the order a user would fill them.
                ComboBox item = Field<ComboBox>(form, "cboItem");
                item.Items.Add(new NameGuidType("Acme v. Smith", matter, 7));
                item.SelectedIndex = 0;
                ComboBox billingCode = Field<ComboBox>(form, "cboBillingCode");
                billingCode.Items.Add(new CBKeyValueDescription(Guid.NewGuid().ToString(), "Consulting", ""));
                billingCode.SelectedIndex = 0;
                Field<NumericUpDown>(form, "numHours").Value = 1.5m;
                Field<TextBox>(form, "txtDescription").Text = "Reviewed the draft";

                // A save with every value filled should open no dialog; the click handler is
                // invoked directly with the form as sender.
                Assert.Empty(AnswerDialogs(() => Call(form, "btnSave_Click", form, EventArgs.Empty)));
            }
            // Single also checks that the form sent exactly one save request.
            return service.Requests.Single(r => r.RequestMethod == "Set_SaveTimeExpense");
        }

        [Fact]
        public void TheTimeEntryFormStartsAtTheDefaultWorkedHoursOfTheSettings()
        {
            // Answers the settings read that the assertion below names.
            service.Answers["Get_GetServerRegistryValue"] = r => new object[] { "1.5" };
            using (BillingForm form = TimeEntryForm())
            {
                // Signed out, the rest of the form's lists end in the add-in's error message.
                AnswerDialogs(() => Call(form, "BillingForm_Load", form, EventArgs.Empty));

                Assert.Equal(1.5m, Field<NumericUpDown>(form, "numHours").Value);
                // The registry read must name the "OLAddin" section and the "BillingDuration"
                // value as its first two parameters.
                Assert.Contains(service.Requests, r => r.RequestMethod == "Get_GetServerRegistryValue" && (string)r[0] == "OLAddin" && (string)r[1] == "BillingDuration");
            }
        }

        [Fact]
        public void TheNewItemPickerOffersEveryTypeButTheExcludedOnes()
        {
            // Two ordinary types and the agreement and inventory types, which the picker is
            // expected to leave out.
            SchemaObject[] types = { Type(2, "Contacts"), Type(ObjectType.AgreementType, "Agreements"), Type(3, "Companies"), Type(ObjectType.InventoryType, "Inventory") };
            // As the server answers: a list of types asked for gives only those.
            service.Answers["Get_GetObjectTypeList"] = r => new object[] { types.Where(t => ((int[])r[3]).Length == 0 || ((int[])r[3]).Contains(t.Id)).Cast<object>().ToArray() };
            using (MesaUI.ObjectTypePicker picker = new MesaUI.ObjectTypePicker())
            {
                picker.Initialize(addIn.CurrentConfiguration.CrmHelp.Worker.MesaApiUi);

                // Only the two ordinary types remain, in their original order, whether the picker
                // asks for them by id or filters the whole list.
                Assert.Equal(new[] { "Contacts", "Companies" }, Field<ListView>(picker, "lvObjectTypes").Items.Cast<ListViewItem>().Select(i => i.Text));
            }
        }

        [Fact]
        public void ANewItemFromAnOpenedReceivedMailTakesTheSender()
        {
            // The mail is placed in the inbox with the sender name and address that Mail sets,
            // which the new item's form should copy.
            MailItem received = Mail("Contract draft");
            // The read window opens (its login prompt is answered); the login attempt repoints the request manager.
            AnswerDialogs(() => received.Display());
            // Both proxies share this RestService as their endpoint behavior, so Answers
            // registered from here on also serve requests sent to the earlier address.
            service.Plug();
            SignIn(addIn.CurrentConfiguration.CrmHelp.Worker.MesaApiUi);
            // The type's default email field is item 1400, the same field the look callback reads
            // the sender's address from.
            service.Answers["Get_GetSchemaObject"] = r => new object[] { new SchemaObject(2, "Contacts", "Contact", 0, 0, null, false) { DefaultEmailField = 1400 } };
            service.Answers["Get_GetObjectTypeList"] = r => new object[] { new object[] { Type(2, "Contacts") } };
            // Default values arrive as a DataSet holding one empty table, so the new item starts
            // without server defaults.
            service.Answers["Get_GetDefaultValues"] = r => new object[] { new System.Data.DataSet { Tables = { new System.Data.DataTable() } } };
            service.Answers["Get_AllowedToCreate"] = r => new object[] { true };
            object name = null, address = null;

            // The new item's form is read, then cancelled.
            List<string> dialogs = AnswerDialogs(() => { Dictionary<string, object> fields = null; addIn.LinkNewItemToTorlaro(2, ref fields, true); }, form =>
            {
                // The callback sees every new form, including message boxes; only the quick-new
                // form is read.
                if (!(form is SolvoTro.QuickNew))
                    return;
                // The values are read inside the callback because AnswerDialogs calls it before it
                // cancels and closes the form.
                MesaUI.CBTableController values = Field<MesaUI.CBTableLayout>(form, "tableCtrl").Controller;
                name = values.GetValue(MesaUtilsBase.GetFieldId(2, 1026));
                address = values.GetValue(MesaUtilsBase.GetFieldId(2, 1400));
            });

            // Each dialog text is "title: control texts", so splitting on ':' keeps the title;
            // exactly one dialog must have opened.
            Assert.Equal(new[] { "New Contacts" }, dialogs.Select(d => d.Split(':')[0]));
            Assert.Equal("Ann Client", name);
            Assert.Equal("ann@client.example", address);
        }

        [Fact]
        public void AMailFiledWithATimeEntryIsLinkedToItWithoutReplacingTheEntrysCategory()
        {
            // Two ids: the time entry being linked and the mail it is linked to.
            Guid entry = Guid.NewGuid(), mail = Guid.NewGuid();
            Mesa.MesaApiUi api = addIn.CurrentConfiguration.CrmHelp.Worker.MesaApiUi;
            service.Plug();
            SignIn(api);
            RecordingServer server = new RecordingServer();
            // Reaches the API's private transport and replaces its server, so each save lands in
            // server.Sent instead of being sent.
            typeof(Mesa.CBTransport).GetField("server", Private).SetValue(typeof(Mesa.MesaApi).GetField("cbTransport", Private).GetValue(api), server);
            MesaObject stored = new MesaObject(entry, "Review", 32, 0);
            MesaObjectWorker.SetItem(ref stored, 3299, "Drafting");   // the entry's category (BillingHelper's line item category)
            // The entry's id returns the stored entry with its category; any other id returns a
            // plain object of type 16 under the mail's id.
            service.Answers["Get_MesaObjectGetCompleteObject"] = r => new object[] { (Guid)r[0] == entry ? stored.DSMesaObject : new MesaObject(mail, "Contract draft", 16, 0).DSMesaObject };

            addIn.CurrentConfiguration.CrmHelp.LinkBillingEntryAndEmail(entry, mail);

            MesaObjectUpdateResults saved = (MesaObjectUpdateResults)server.Sent.First().GetRequestParam(0);   // the entry is saved first
            // No changed item of type 3299 means the link save leaves the entry's category as it
            // was.
            Assert.DoesNotContain(saved.GetChangesToApply().Tables["items"].Rows.Cast<System.Data.DataRow>(), row => (int)row["type"] == 3299);
        }

        [Fact]
        public void AMailWhoseChecksumHasTheTopBitSetIsQueuedUnderAPositiveIdAndUploads()
        {
            MesaConfiguration configuration = addIn.CurrentConfiguration;
            // Offline, queueing writes the mail to the offline folder instead of sending it.
            configuration.WorkOffline = true;
            // The folder is emptied first so that the single queued file found below can only be
            // this mail's.
            if (System.IO.Directory.Exists(configuration.OfflineMailPath))
                System.IO.Directory.Delete(configuration.OfflineMailPath, true);
            // The CRC-32 of its sender, date and body length has the top bit set.
            MailItem mail = Mail("Contract draft");
            mail.SenderEmailAddress = "hana@client.example";
            mail.SentOn = new DateTime(2024, 11, 12, 13, 45, 10);
            mail.Body = "Please sign it today";
            configuration.CrmHelp.QueueMessageForUpload(mail, EMailDirection.Incoming, Guid.Empty);

            string queued = System.IO.Directory.GetFiles(configuration.OfflineMailPath, "*" + MesaHelper.EmailOffLineExtension).Single();
            // The file name without its extension is the queue id; int.Parse throws if it is not a
            // whole number, and the assertion requires it to be positive.
            int id = int.Parse(System.IO.Path.GetFileNameWithoutExtension(queued));
            Assert.True(id > 0, queued);

            // Online again and signed in (the login prompt while queueing repointed the request manager), the
            // queued mail is uploaded under that id.
            configuration.WorkOffline = false;
            service.Plug();
            SignIn(configuration.CrmHelp.Worker.MesaApiUi);
            // The upload succeeds when the reply holds a new id.
            service.Answers["Set_AddEmailMessage"] = r => new object[] { Guid.NewGuid() };
            Assert.NotEqual(Guid.Empty, configuration.CrmHelp.UploadCrmMessage(queued, true, null));
            // Parameter 1 of the upload request must be the same id the queued file is named
            // after.
            Assert.Equal(id, service.Requests.Single(r => r.RequestMethod == "Set_AddEmailMessage")[1]);
        }

        [Fact]
        public void AttachFindLetsTheUserLinkTheFiledMailsToAContact()
        {
            // The schema as sign-in loads it.
            MesaSchema.Instance.AddObject(Type(16, "E-mails"));
            MesaSchema.Instance.AddObject(Type(2, "Contacts"));
            List<string> dialogs;
            // MesaSchema.Instance is shared by the whole process, so the two types added above are
            // removed even when an assertion fails.
            try
            {
                // Find... files the mails, then the add-in lets the user pick the items to link them to.
                dialogs = AnswerDialogs(() => addIn.CurrentConfiguration.CrmHelp.RelateMessages(new List<Guid> { Guid.NewGuid() }), form =>
                {
                    // The link dialog must open with type 16 chosen, keep the type list enabled,
                    // and also offer contacts.
                    ComboBox types = Field<ComboBox>(form, "cboObjectType");
                    Assert.Equal(16, ((SchemaObject)types.SelectedItem).Id);
                    Assert.True(types.Enabled);
                    Assert.Contains(types.Items.Cast<SchemaObject>(), t => t.Id == 2);
                });
            }
            finally
            {
                MesaSchema.Instance.Clear();
            }
            // Exactly one dialog, the link picker, opened during the job.
            Assert.Equal(new[] { "Find and Link" }, dialogs.Select(d => d.Split(':')[0]));
        }

        [Fact]
        public void ApplyingTheSettingsWithoutOpeningTheOptionsTabLeavesTheServersOptionsAlone()
        {
            Mesa.MesaApiUi api = addIn.CurrentConfiguration.CrmHelp.Worker.MesaApiUi;
            SignIn(api);
            RecordingServer server = new RecordingServer();
            // As in the linking test, server saves go to the RecordingServer rather than through
            // the transport.
            typeof(Mesa.CBTransport).GetField("server", Private).SetValue(typeof(Mesa.MesaApi).GetField("cbTransport", Private).GetValue(api), server);

            // The settings open on their first tab and the user applies them at once.
            using (PropertyPagesForm form = new PropertyPagesForm(addIn, addIn.CurrentConfiguration))
            {
                // Opening the settings asks the server whether it signs in by SSO, which repoints the request manager.
                service.Plug();
                AnswerDialogs(() =>
                {
                    Call(form, "CRMMainPanelForm_Load", form, EventArgs.Empty);
                    // Apply is clicked right after load, so the options tab is never opened or
                    // filled.
                    Call(form, "ultrabtnApply_Click", form, EventArgs.Empty);
                });
            }

            // No "OLAddin" registry write means the server's stored add-in options stay as they
            // were.
            Assert.DoesNotContain(service.Requests, r => r.RequestMethod == "Set_SetServerRegistryValue" && (string)r[0] == "OLAddin");
        }

        [Fact]
        public void AScanOfAFolderCompletesWithoutErrors()
        {
            MAPIFolder inbox = outlook.Session.GetDefaultFolder(OlDefaultFolders.olFolderInbox);
            Scan scan = new Scan(addIn, addIn.CurrentConfiguration);
            // The global cross-thread check is saved here and restored in finally, since it
            // affects every later test in the process.
            bool checkBefore = Control.CheckForIllegalCrossThreadCalls;
            // As under a debugger: a control touched from a thread other than its own throws.
            Control.CheckForIllegalCrossThreadCalls = true;
            try
            {
                // The scan gets parallel lists of folder entry ids and store ids; index 0 of each
                // describes the inbox.
                scan.StartScan(new System.Collections.ArrayList { inbox.EntryID }, new System.Collections.ArrayList { inbox.StoreID });
                using (ScanStatusForm form = Field<ScanStatusForm>(scan, "ScanStatusForm"))
                {
                    Label status = Field<Label>(form, "lblStatus");
                    // Polls up to 100 times with 50 ms sleeps, about five seconds, pumping
                    // messages so status updates posted to the form's thread can run.
                    for (int wait = 0; wait < 100 && !status.Text.StartsWith("Completed"); wait++)
                    {
                        System.Windows.Forms.Application.DoEvents();
                        System.Threading.Thread.Sleep(50);
                    }
                    // Reaching "Completed scan." also means no update touched the label from the
                    // wrong thread, since that would have thrown.
                    Assert.Equal("Completed scan.", status.Text);
                }
            }
            finally
            {
                Control.CheckForIllegalCrossThreadCalls = checkBefore;
            }
        }

        /// <summary>
        /// The API's state after a sign-in (a transport, a session and the user), which the new item's form needs.
        /// </summary>
        private static void SignIn(Mesa.MesaApiUi api)
        {
            // The private fields are set directly, so no login request reaches the service.
            typeof(Mesa.MesaApi).GetField("cbTransport", Private).SetValue(api, new Mesa.CBTransport(TransportMode.RemoteHttp));
            typeof(Mesa.MesaApi).GetField("currentUserId", Private).SetValue(api, Guid.NewGuid());
            api.sessionId = Guid.NewGuid();
        }

        private static SchemaObject Type(int id, string name)
        {
            // Uses the same text for both names of the schema object.
            return new SchemaObject(id, name, name, 0, 0, null, false);
        }

        private BillingForm TimeEntryForm()
        {
            // The form starts from one incoming mail item built from a fresh inbox mail.
            return new BillingForm(addIn, addIn.CurrentConfiguration, new[] { new cbMailItem(Mail("Contract draft"), EMailDirection.Incoming) }, false);
        }

        private MailItem Mail(string subject)
        {
            MailItem mail = (MailItem)outlook.CreateItem(OlItemType.olMailItem);
            mail.Subject = subject;
            mail.SenderName = "Ann Client";
            mail.SenderEmailAddress = "ann@client.example";
            mail.To = outlook.Session.CurrentUser.Address;
            mail.ReceivedByName = outlook.Session.CurrentUser.Name;
            // Sent five minutes before now, so the mail looks like a recent received item.
            mail.SentOn = DateTime.Now.AddMinutes(-5);
            outlook.Session.GetDefaultFolder(OlDefaultFolders.olFolderInbox).Items.Add(mail);
            return mail;
        }

        private static T Field<T>(object target, string name)
        {
            // GetField finds only fields declared on the runtime type itself; a wrong name yields
            // null and GetValue then throws NullReferenceException.
            return (T)target.GetType().GetField(name, Private).GetValue(target);
        }

        private static void Call(object target, string method, params object[] args)
        {
            // Exceptions thrown by the invoked handler arrive wrapped in
            // TargetInvocationException.
            target.GetType().GetMethod(method, Private).Invoke(target, args);
        }

        /// <summary>
        /// The stand-in user: runs the job and closes every dialog it opens; returns their texts.
        /// </summary>
        private static List<string> AnswerDialogs(System.Action job, Action<Form> look = null)
        {
            List<string> dialogs = new List<string>();
            // Only the forms the job opens (other tests' windows may still be open).
            List<Form> open = System.Windows.Forms.Application.OpenForms.Cast<Form>().ToList();
            // A Windows Forms timer ticks on this thread's message loop, so it fires while a modal
            // dialog that the job shows is pumping messages.
            using (Timer timer = new Timer { Interval = 200 })
            {
                timer.Tick += (sender, e) =>
                {
                    // The matches are copied to a list first because closing a form removes it
                    // from OpenForms during the loop.
                    foreach (Form form in System.Windows.Forms.Application.OpenForms.Cast<Form>().Where(f => f.Visible && !open.Contains(f)).ToList())
                    {
                        dialogs.Add(form.Text + ": " + string.Join(" | ", form.Controls.Cast<Control>().Select(c => c.Text)));
                        look?.Invoke(form);
                        // DialogResult is set to Cancel before Close so ShowDialog returns Cancel
                        // to the code that opened the form.
                        form.DialogResult = DialogResult.Cancel;
                        form.Close();
                    }
                };
                timer.Start();
                // The job runs synchronously and the timer is disposed when it returns, so a form
                // shown after the job ends is neither recorded nor closed.
                job();
            }
            return dialogs;
        }

        /// <summary>
        /// Stands in for the REST service behind OutlookRequestManager.Instance: keeps every request
        /// and answers it with the values given for its method (an empty reply otherwise).
        /// </summary>
        private sealed class RestService : IDisposable, IEndpointBehavior, IClientMessageFormatter
        {
            /// <summary>
            /// Every request in the order sent, across all plugged proxies.
            /// </summary>
            public readonly List<CBAPIRequest> Requests = new List<CBAPIRequest>();
            /// <summary>
            /// Keyed by RequestMethod; each function builds the reply values from the request.
            /// </summary>
            public readonly Dictionary<string, Func<CBAPIRequest, object[]>> Answers = new Dictionary<string, Func<CBAPIRequest, object[]>>();
            /// <summary>
            /// The shared request manager's private proxy table, keyed by server address; plugging
            /// writes into it directly.
            /// </summary>
            private readonly ConcurrentDictionary<string, CBRestClientProxy> proxies = (ConcurrentDictionary<string, CBRestClientProxy>)typeof(CBRestRequestManager).GetField("_proxies", Private).GetValue(OutlookRequestManager.Instance);
            /// <summary>
            /// Each address plugged, so Dispose can take every proxy back out.
            /// </summary>
            private readonly List<string> addresses = new List<string>();

            public RestService()
            {
                Plug();
            }

            /// <summary>
            /// Takes the requests to the manager's present server address (a login attempt points it elsewhere).
            /// </summary>
            public void Plug()
            {
                // The endpoint address is never contacted; the loopback transport answers every
                // message itself.
                CBRestClientProxy proxy = new CBRestClientProxy(new CustomBinding(new LoopbackTransport()), new EndpointAddress("http://loopback/"));
                // Adding this object as an endpoint behavior makes WCF call ApplyClientBehavior,
                // which installs this formatter.
                proxy.Endpoint.Behaviors.Add(this);
                // Overwrites whatever proxy the manager had cached for its current address.
                proxies[OutlookRequestManager.Instance.ServerAddress] = proxy;
                addresses.Add(OutlookRequestManager.Instance.ServerAddress);
            }

            public void Dispose()
            {
                CBRestClientProxy proxy;
                foreach (string address in addresses)
                    proxies.TryRemove(address, out proxy);
            }

            public Message SerializeRequest(MessageVersion messageVersion, object[] parameters)
            {
                // Takes the first operation parameter as the request; the cast throws if an
                // operation sends anything else, and the message goes out with no body.
                Requests.Add((CBAPIRequest)parameters[0]);
                return Message.CreateMessage(messageVersion, "Request");
            }

            public object DeserializeReply(Message message, object[] parameters)
            {
                CBAPIResponse response = new CBAPIResponse();
                // The reply is paired with the last recorded request, so each reply must be read
                // before the next request is sent.
                CBAPIRequest request = Requests.Last();
                Func<CBAPIRequest, object[]> answer;
                // A method without an answer gets an empty response.
                if (Answers.TryGetValue(request.RequestMethod, out answer))
                {
                    foreach (object value in answer(request))
                        response.Add(value);
                }
                return response;
            }

            public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
            {
                foreach (ClientOperation operation in clientRuntime.Operations)
                {
                    operation.Formatter = this;
                    // Both flags are set so WCF calls this formatter on the way out and on the way
                    // back for every operation.
                    operation.SerializeRequest = operation.DeserializeReply = true;
                }
            }

            public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters) { }
            public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher) { }
            public void Validate(ServiceEndpoint endpoint) { }
        }

        /// <summary>
        /// A transport that answers every message at once, so that no request leaves the process.
        /// </summary>
        private sealed class LoopbackTransport : TransportBindingElement
        {
            /// <summary>
            /// Matches the "http" scheme of the endpoint address the proxy is given.
            /// </summary>
            public override string Scheme { get { return "http"; } }

            public override BindingElement Clone() { return new LoopbackTransport(); }

            public override bool CanBuildChannelFactory<TChannel>(BindingContext context)
            {
                // Only request-reply channels are built; any other channel shape is refused.
                return typeof(TChannel) == typeof(IRequestChannel);
            }

            public override IChannelFactory<TChannel> BuildChannelFactory<TChannel>(BindingContext context)
            {
                // The double cast is needed because a factory of IRequestChannel does not convert
                // to the generic TChannel directly.
                return (IChannelFactory<TChannel>)(object)new Factory();
            }

            private sealed class Factory : ChannelFactoryBase<IRequestChannel>
            {
                protected override IRequestChannel OnCreateChannel(EndpointAddress address, Uri via) { return new Channel(this, address, via); }
                protected override void OnOpen(TimeSpan timeout) { }
                /// <summary>
                /// Only the synchronous paths are supported; the asynchronous overloads throw.
                /// </summary>
                protected override IAsyncResult OnBeginOpen(TimeSpan timeout, AsyncCallback callback, object state) { throw new NotSupportedException(); }
                protected override void OnEndOpen(IAsyncResult result) { }
            }

            private sealed class Channel : ChannelBase, IRequestChannel
            {
                public Channel(ChannelManagerBase manager, EndpointAddress address, Uri via) : base(manager)
                {
                    RemoteAddress = address;
                    Via = via;
                }

                public EndpointAddress RemoteAddress { get; private set; }
                public Uri Via { get; private set; }
                public Message Request(Message message) { return Request(message, DefaultSendTimeout); }
                /// <summary>
                /// Each request gets an empty reply with the "Reply" action at once; its body is
                /// never read, because DeserializeReply builds the response itself.
                /// </summary>
                public Message Request(Message message, TimeSpan timeout) { return Message.CreateMessage(message.Version, "Reply"); }
                public IAsyncResult BeginRequest(Message message, AsyncCallback callback, object state) { throw new NotSupportedException(); }
                public IAsyncResult BeginRequest(Message message, TimeSpan timeout, AsyncCallback callback, object state) { throw new NotSupportedException(); }
                public Message EndRequest(IAsyncResult result) { throw new NotSupportedException(); }
                protected override void OnAbort() { }
                protected override void OnClose(TimeSpan timeout) { }
                protected override void OnOpen(TimeSpan timeout) { }
                protected override IAsyncResult OnBeginClose(TimeSpan timeout, AsyncCallback callback, object state) { throw new NotSupportedException(); }
                protected override void OnEndClose(IAsyncResult result) { }
                protected override IAsyncResult OnBeginOpen(TimeSpan timeout, AsyncCallback callback, object state) { throw new NotSupportedException(); }
                protected override void OnEndOpen(IAsyncResult result) { }
            }
        }
    }
}
