/*
 * Exercises client-side saving, cloning, lookups and several forms with no network. A Rest
 * subclass records REST requests and answers them by method name, and a RestChannel proxy routes a
 * WCF client proxy's Request calls into it. A Server records the requests of the Remoting-style
 * path, and only copy-map operations get data from it. Tests swap these into static or private
 * request-manager fields by reflection and put the previous values back in finally. Schema objects
 * that tests add to the shared MesaSchema.Instance are cleared by Dispose after each test, and
 * timers answer or close the dialogs that forms open on their own message loops.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.ServiceModel;
using System.Windows.Forms;
using Domain;
using Mesa;
using MesaUI;
using MesaUtilities;
using Torlaro.RequestResponseParameters;
using Xunit;

namespace Torlaro.Tests
{
    // The QuickNew test fills the shared MesaSchema.Instance; the collection keeps the tests from running beside each other.
    [Collection("MesaSchema")]
    public class SaveAndFieldIdTests : IDisposable
    {
        /// <summary>
        /// Fixed type and field ids used by all the tests, so records, schema entries and copy maps
        /// agree.
        /// </summary>
        private const int Contacts = 9140, Companies = 9141, Name = 1026, City = 5140;
        /// <summary>
        /// The flags for every private instance member read or set here.
        /// </summary>
        private const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

        /// <summary>
        /// xUnit disposes the class after each test, so the next test starts with an empty schema.
        /// </summary>
        public void Dispose()
        {
            MesaSchema.Instance.Clear();
        }

        [Fact]
        public void AChangeOfOneFieldPassesTheChecksOfTheServersSave()
        {
            MesaObject record = new MesaObject(Guid.NewGuid(), "Ann", Contacts, 0);
            MesaObjectWorker.SetItem(ref record, City, "Bergen");
            // Only the changes made since construction, here the one City item.
            DataSet changes = record.GetNewUpdateResults().GetChangesToApply();

            Assert.Single(changes.Tables["items"].Rows.Cast<DataRow>());
            // As MesaObjectSave checks the items before it applies them (their type and val columns).
            Assert.True(MesaUtilsBase.DSHasTableAndRowCount(changes, "Items", 2));
        }

        [Fact]
        public void RemovingAFieldsRowReportsItRemoved()
        {
            MesaObject record = new MesaObject(Guid.NewGuid(), "Ann", Contacts, 0);
            MesaObjectWorker.SetItem(ref record, City, "Bergen");

            Assert.True(record.RemoveDataRow(record.GetDataRow(City), false));
            Assert.False(record.ContainsItem(City));
        }

        [Fact]
        public void ACloneKeepsTheItemsAndPropertiesAndLeavesTheSourcesChangesPending()
        {
            MesaObject record = new MesaObject(Guid.NewGuid(), "Ann", Contacts, 0, true, true);
            MesaObjectWorker.SetItem(ref record, City, "Bergen");
            record.Priority = MesaObjectPriority.High;
            record.Name = "Anna";

            // The clone must have no pending changes of its own, while the source keeps its name
            // change.
            MesaObject clone = record.Clone();

            Assert.Equal("Bergen", clone.GetDataRow(City)["val"]);
            Assert.True(clone.Inactive);
            Assert.Equal(MesaObjectPriority.High, clone.Priority);
            Assert.False(clone.HasChanges());
            Assert.True(record.GetNewUpdateResults().NameChanged);
        }

        [Fact]
        public void TheImageListIsBuiltFromTheSchemasTypes()
        {
            // A system table holding one object type is the whole schema the image list is built
            // from.
            DataTable objects = new DataTable(MesaSchema.SYSOBJECTS);
            objects.Columns.Add("id", typeof(int));
            objects.Rows.Add(Contacts);
            MesaSchema.Instance.DSMesaSystem = new DataSet { Tables = { objects } };
            Rest rest = new Rest();
            // The image manager asks for each type's schema object over REST; the answer reads it
            // from the schema just filled.
            rest.Answers["Get_GetSchemaObject"] = r => MesaSchema.Instance.ObjectGet((int)r[0]);
            FieldInfo imageRestField = typeof(CBImageManager).GetField("_requestManager", Private);
            // The singleton's manager is saved and later restored, and the cache is cleared on
            // both sides, so no image built here stays for later tests.
            object imageRestBefore = imageRestField.GetValue(CBImageManager.Instance);
            imageRestField.SetValue(CBImageManager.Instance, rest);
            CBImageManager.Instance.Clear();
            try
            {
                // As the record window's tabs ask for it once the schema is loaded.
                Assert.NotNull(CBImageManager.Instance.GetImageList(ImageSize.Small));
                // A request for Contacts shows the list was built from the schema's types.
                Assert.Contains(rest.Requests, r => r.RequestMethod == "Get_GetSchemaObject" && (int)r[0] == Contacts);
            }
            finally
            {
                imageRestField.SetValue(CBImageManager.Instance, imageRestBefore);
                CBImageManager.Instance.Clear();
            }
        }

        [Fact]
        public void ALookupsOneConfiguredItemIsFound()
        {
            Guid id = Guid.NewGuid();
            DataSet found = new DataSet();
            DataTable configured = found.Tables.Add("configureditems");
            configured.Columns.Add("objectid", typeof(Guid));
            configured.Columns.Add("type", typeof(int));
            configured.Columns.Add("val", typeof(object));
            configured.Columns.Add("label", typeof(string));
            configured.Rows.Add(id, City, "Oslo", "City");
            // The lookup is built from a data set whose configured-items table holds one City
            // value for the record.
            LookupData lookup = new LookupData(found);

            object value;
            Assert.True(lookup.HasItems);
            Assert.True(lookup.GetItem(id, City, out value));
            Assert.Equal("Oslo", value);
        }

        [Fact]
        public void GlobalReplaceWritesTheChosenFieldIntoTheSelectedRecords()
        {
            // Both constants are 2, but one is a type and the other a field id.
            const int Company = 2, OtherField = 2;
            DataTable view = new DataTable();
            foreach (string column in new[] { "objecttype", "fieldobjecttype", "fielditemtype" })
                view.Columns.Add(column, typeof(int));
            view.Columns.Add("displayas");
            // Two data-view rows: the Name field and the field the user will choose.
            view.Rows.Add(Company, Company, Name, "Name");
            view.Rows.Add(Company, Company, OtherField, "Type");
            CBAPIResponse dataView = new CBAPIResponse();
            // The data-view answer holds the data set and then false.
            new List<object> { new DataSet { Tables = { view } }, false }.ForEach(dataView.Add);
            Rest rest = new Rest();
            rest.Answers["Get_DataView"] = r => dataView;
            Guid acme = Guid.NewGuid();
            LookupData selected = new LookupData();
            selected.Add(acme, Company, "Acme", 0);
            // MesaApi's request manager is static, so every API instance uses Rest until finally
            // puts the old one back.
            FieldInfo restField = typeof(Mesa.MesaApi).GetField("_requestManager", BindingFlags.NonPublic | BindingFlags.Static);
            object restBefore = restField.GetValue(null);
            restField.SetValue(null, rest);
            try
            {
                // As the main window opens Global Replace for the selected records: the user picks the Type field,
                // ticks "reset to nothing", clicks OK and answers Yes to the blank-value question.
                using (GlobalReplace form = new GlobalReplace(SignedIn(new Server())) { ObjectType = Company, SelectedObjects = selected })
                using (Timer user = new Timer { Interval = 100 })
                {
                    // Every tick answers each open message box Yes, including the blank-value
                    // question.
                    user.Tick += (s, e) => Application.OpenForms.OfType<Form_MessageBox>().ToList().ForEach(box => box.DialogResult = DialogResult.Yes);
                    user.Start();
                    form.Show();
                    // Lets the form finish loading before its private controls are set.
                    Application.DoEvents();
                    ((Infragistics.Win.UltraWinEditors.UltraComboEditor)typeof(GlobalReplace).GetField("cboItemType", Private).GetValue(form)).Value = MesaUtilsBase.GetFieldId(Company, OtherField);
                    ((CheckBox)typeof(GlobalReplace).GetField("chkResetToNothing", Private).GetValue(form)).Checked = true;
                    ((Button)typeof(GlobalReplace).GetField("ultrabtnOK", Private).GetValue(form)).PerformClick();
                    // Waits up to about five seconds (100 × 50 ms) for the form to close after OK,
                    // pumping messages so the question and the save can run.
                    for (int wait = 0; wait < 100 && form.Visible; wait++)
                    {
                        Application.DoEvents();
                        System.Threading.Thread.Sleep(50);
                    }
                }
            }
            finally
            {
                restField.SetValue(null, restBefore);
            }

            // Exactly one field-values save must be sent: the record id as text, the type, 0, the
            // chosen field and DBNull for the reset value.
            CBAPIRequest sent = rest.Requests.Single(r => r.RequestMethod == "Set_SetFieldValues");
            Assert.Equal(new object[] { acme.ToString(), Company, 0, OtherField, DBNull.Value }, new[] { sent[0], sent[1], sent[2], sent[3], sent[4] });
        }

        [Fact]
        public void AHandledErrorIsShownToTheUserAndNotThrown()
        {
            // Its logging reads the server configuration, which the licence stand-in refuses.
            List<string> dialogs = AnswerDialogs(() => CustomExceptionHandler.HandleException(new Exception("The list could not be read."), false, true));

            // Each entry is the dialog's title then its control texts, so the message is found
            // inside it with its ERROR: prefix.
            Assert.Contains(dialogs, d => d.Contains("ERROR: The list could not be read."));
        }

        [Fact]
        public void ANewLinkedItemSavesTheValuesAndTheNameTheCopyMapCopied()
        {
            // Both types get Name and City fields, so the copy map's field ids resolve on each
            // side.
            MesaSchema.Instance.AddObject(new SchemaObject(Contacts, "Contacts", "Contact", 0, 0, null, false));
            MesaSchema.Instance.AddObject(new SchemaObject(Companies, "Companies", "Company", 0, 0, null, false));
            foreach (int type in new[] { Contacts, Companies })
            {
                MesaSchema.Instance.AddField(new SchemaItem(Name, type, "Name", -1));
                MesaSchema.Instance.AddField(new SchemaItem(City, type, "City", -1));
            }
            Guid company = Guid.NewGuid(), created = Guid.NewGuid();
            MesaObject source = new MesaObject(company, "Acme", Companies, 0);
            MesaObjectWorker.SetItem(ref source, City, "Oslo");
            Rest rest = new Rest();
            rest.Answers["Get_GetObjectTypeList"] = r => new object[] { MesaSchema.Instance.ObjectGet(Contacts) };
            rest.Answers["Get_GetSchemaObject"] = r => MesaSchema.Instance.ObjectGet((int)r[0]);
            rest.Answers["Get_ItemGetFromFieldId"] = r => MesaSchema.Instance.ItemGet(Contacts, City);
            // The quick view lists Name and City of Contacts in the same "[type],field" form the
            // copy map uses.
            rest.Answers["Set_QuickViewOperation"] = r => Table("fieldid", "[" + Contacts + "],1026", "[" + Contacts + "]," + City);
            rest.Answers["Get_GetDefaultValues"] = r => Table("value");
            // The source company is answered as its complete object, City set to Oslo.
            rest.Answers["Get_MesaObjectGetCompleteObject"] = r => source.DSMesaObject;
            rest.Answers["Get_AllowedToCreate"] = r => true;
            // The insert answers with the new record's id, which the later item save must use.
            rest.Answers["Set_MesaObjectInsertUpdate"] = r => created;
            Server server = new Server();
            // Companies' Name and City map to the same fields of Contacts; the Server returns a
            // copy of this table for each copy-map request.
            server.CopyMap = Table("sourcefieldid", "[" + Companies + "],1026", "[" + Companies + "]," + City).Tables[0];
            server.CopyMap.Columns.Add("targetfieldid");
            server.CopyMap.Rows[0]["targetfieldid"] = "[" + Contacts + "],1026";
            server.CopyMap.Rows[1]["targetfieldid"] = "[" + Contacts + "]," + City;

            FieldInfo restField = typeof(Mesa.MesaApi).GetField("_requestManager", BindingFlags.NonPublic | BindingFlags.Static);
            FieldInfo imageRestField = typeof(CBImageManager).GetField("_requestManager", Private);
            // Both managers are kept so finally can restore them.
            object restBefore = restField.GetValue(null), imageRestBefore = imageRestField.GetValue(CBImageManager.Instance);
            restField.SetValue(null, rest);
            imageRestField.SetValue(CBImageManager.Instance, rest);
            try
            {
                // As FenriNor.LinkNewItem creates it; the form's own REST manager is the test's.
                using (SolvoTro.QuickNew form = new SolvoTro.QuickNew(Contacts, new NameGuidType("Acme", company, Companies)))
                {
                    // The form has its own REST manager field, pointed at Rest as well.
                    typeof(SolvoTro.QuickNew).GetField("_requestManager", Private).SetValue(form, rest);
                    form.Initialize(SignedIn(server));
                    // OnSave is private and is invoked as a click handler with a null sender.
                    form.GetType().GetMethod("OnSave", Private).Invoke(form, new object[] { null, EventArgs.Empty });
                }
            }
            finally
            {
                restField.SetValue(null, restBefore);
                imageRestField.SetValue(CBImageManager.Instance, imageRestBefore);
            }

            // The copied name is entry 1 of the insert request.
            Assert.Equal("Acme", rest.Requests.Single(r => r.RequestMethod == "Set_MesaObjectInsertUpdate")[1]);
            // City is saved on its own through the Server: field, value and the new record's id.
            CBRequest item = server.Sent.Single(r => r.RequestMethodId == RequestMethodId.ItemAddUpdate);
            Assert.Equal(new object[] { City, "Oslo", created }, new[] { item.GetRequestParam(0), item.GetRequestParam(1), item.GetRequestParam(2) });
        }

        [Fact]
        public void AUsersFullNameTypedInTheUsersScreenSavesItsNamePartsToItsContact()
        {
            Rest rest = new Rest();
            // The roles as UsersReload reads them (no users, one licence), every right; no schema for the fields.
            DataTable licensed = new DataTable("LicensedUsers");
            // One licensed user; the other tables are empty.
            licensed.Columns.Add("UserCount", typeof(int));
            licensed.Rows.Add(1);
            rest.Answers["Get_UsersGetRoles"] = r => new DataSet { Tables = { new DataTable("Users"), new DataTable("Groups"), licensed, new DataTable("MyGroups") } };
            rest.Answers["Get_HasPermissions"] = r => true;
            // A null item answer leaves the fields without schema entries.
            rest.Answers["Get_ItemGet"] = r => null;
            Server server = new Server();
            FieldInfo restField = typeof(Mesa.MesaApi).GetField("_requestManager", BindingFlags.NonPublic | BindingFlags.Static);
            object restBefore = restField.GetValue(null);
            restField.SetValue(null, rest);
            try
            {
                // As FenriNor opens Manage Users; a user with a contact picked, its full name typed in and left.
                using (MesaAdmin.UsersForm form = new MesaAdmin.UsersForm(SignedIn(server)))
                {
                    // Reading Handle creates the list view's window so an item can be added and
                    // selected.
                    Assert.NotEqual(IntPtr.Zero, ((ListView)typeof(MesaAdmin.UsersForm).GetField("listViewUsers", Private).GetValue(form)).Handle);
                    User ann = new User { RoleId = Guid.NewGuid(), ContactId = Guid.NewGuid(), UserName = "ann", FirstName = "Ann", LastName = "Berg", FullName = "Ann Berg" };
                    ((ListViewItem)typeof(MesaAdmin.UsersForm).GetMethod("AddUserToList", Private).Invoke(form, new object[] { ann })).Selected = true;
                    ((Control)typeof(MesaAdmin.UsersForm).GetField("texboxFullName", Private).GetValue(form)).Text = "Ann Marie Cole";
                    // Leaving the full-name box splits the name and saves it to the user's
                    // contact.
                    typeof(MesaAdmin.UsersForm).GetMethod("OnFullNameLeave", Private).Invoke(form, new object[] { form, EventArgs.Empty });
                }
            }
            finally
            {
                restField.SetValue(null, restBefore);
            }

            // The change goes as a ChangeOnlyMesaObject request whose slot 0 holds the update
            // results.
            MesaObjectUpdateResults update = (MesaObjectUpdateResults)server.Sent.Single(r => r.RequestMethodId == RequestMethodId.ChangeOnlyMesaObject).GetRequestParam(0);
            // The item rows keyed by type number, so each name part can be found.
            Dictionary<int, object> items = update.GetChangesToApply().Tables["items"].Rows.Cast<DataRow>().ToDictionary(r => (int)r["type"], r => r["val"]);
            // The contact's middle, last and full name under the first commit's ContactFields numbers.
            Assert.Equal("Marie", items[1499]);
            Assert.Equal("Cole", items[1079]);
            Assert.Equal("Ann Marie Cole", items[1500]);
        }

        [Fact]
        public void ARecordChosenThroughTheLookUpOfTheDefaultValuesScreenIsSavedAsItsId()
        {
            // The id of the Contacts field that refers to Companies.
            const int Company = 5141;
            MesaSchema.Instance.AddObject(new SchemaObject(Contacts, "Contacts", "Contact", 0, (int)(ShowModes.System | ShowModes.Data), null, false));
            MesaSchema.Instance.AddObject(new SchemaObject(Companies, "Companies", "Company", 0, 0, null, false));
            MesaSchema.Instance.AddField(new SchemaItem(Company, Contacts, "Company", Companies));
            DataTable defaults = new DataTable();
            foreach (string column in new[] { "itemtype", "bulktype", "value", "valuename", "valuetype", "ctsdatatype", "label" })
                defaults.Columns.Add(column, column == "value" ? typeof(object) : typeof(string));
            // One default-value row for that field, shown as a lookup with no value yet.
            defaults.Rows.Add(Company, (int)ItemCtrlType.Lookup, null, "", 0, "System.String", "Company");
            Guid found = Guid.NewGuid(), acme = Guid.NewGuid();
            DataTable records = new DataTable(Companies.ToString()) { Columns = { { "objectid", typeof(Guid) }, { "name" } } };
            records.Rows.Add(acme, "Acme");
            Rest rest = new Rest();
            rest.Answers["Get_GetDefaultValues"] = r => new DataSet { Tables = { defaults } };
            // The search answers with a result set id and one result; Get_Recordset then returns
            // that set.
            rest.Answers["Get_RunStoredQueryForOutlook"] = r => new Models.CBChartFindResultsResponse { resultSetId = found, resultsCount = 1 };
            CBAPIResponse recordset = new CBAPIResponse();
            new List<object> { new DataSet { Tables = { records } }, found, 1 }.ForEach(recordset.Add);
            rest.Answers["Get_Recordset"] = r => recordset;
            Server server = new Server();
            // The REST service of the client's request managers (OutlookRequestManager's through its proxy's channel).
            FieldInfo restField = typeof(Mesa.MesaApi).GetField("_requestManager", BindingFlags.NonPublic | BindingFlags.Static);
            object restBefore = restField.GetValue(null);
            restField.SetValue(null, rest);
            // The Outlook request manager keeps WCF proxies by server address; the one for its own
            // address is replaced so its calls reach Rest.
            var proxies = (ConcurrentDictionary<string, CBRestClientProxy>)typeof(CBRestRequestManager).GetField("_proxies", Private).GetValue(MesaApi.OutlookRequestManager.Instance);
            CBRestClientProxy proxy = new CBRestClientProxy(new BasicHttpBinding(), new EndpointAddress("http://localhost/"));
            // inner_channel is private to ClientBase; replacing it sends each call of the proxy
            // through the transparent proxy of a RestChannel.
            typeof(ClientBase<ICBService>).GetField("inner_channel", Private).SetValue(proxy, new RestChannel(rest).GetTransparentProxy());
            proxies[MesaApi.OutlookRequestManager.Instance.ServerAddress] = proxy;
            try
            {
                // As a Contact's record window opens Default Values: the user edits the Company cell, presses "...", searches (Go),
                // OKs the first record found, then OKs the screen. Any other dialog is closed.
                using (DefaultValueCustomization form = new DefaultValueCustomization(SignedIn(server)) { ObjectType = Contacts })
                using (Timer user = new Timer { Interval = 100 })
                {
                    user.Tick += (s, e) =>
                    {
                        // Each tick handles every visible modal dialog: a Lookup is sent Go until
                        // a record is selected and then OK, and any other dialog is closed.
                        foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(f => f.Visible && f.Modal).ToList())
                        {
                            Lookup lookup = dialog as Lookup;
                            if (lookup == null)
                                dialog.Close();
                            else
                                ((Button)lookup.Controls.Find(lookup.Selected != null ? "btnOk" : "btnGo", true)[0]).PerformClick();
                        }
                    };
                    user.Start();
                    form.Show();
                    Application.DoEvents();
                    Application.DoEvents();
                    Infragistics.Win.UltraWinGrid.UltraGrid grid = (Infragistics.Win.UltraWinGrid.UltraGrid)typeof(DefaultValueCustomization).GetField("ultraGrid1", Private).GetValue(form);
                    // Editing the value cell brings up a LookupCtrl, whose single button opens the
                    // Lookup dialog.
                    grid.ActiveCell = grid.Rows[0].Cells["value"];
                    grid.PerformAction(Infragistics.Win.UltraWinGrid.UltraGridAction.EnterEditMode);
                    form.Controls.OfType<LookupCtrl>().Single().Controls.OfType<Button>().Single().PerformClick();
                    ((Button)form.Controls.Find("ultraBtnOK", true)[0]).PerformClick();
                }
            }
            finally
            {
                restField.SetValue(null, restBefore);
                // Removes the injected proxy so later requests to that address no longer reach
                // this test's Rest.
                proxies.TryRemove(MesaApi.OutlookRequestManager.Instance.ServerAddress, out proxy);
            }

            // Entry 2 of the first recordset request is the type searched, which must be
            // Companies.
            Assert.Equal(Companies, (int)rest.Requests.First(r => r.RequestMethod == "Get_Recordset")[2]);
            // Slot 1 of the default-values save holds the edited table; its value must be the
            // chosen record's id.
            DataSet saved = (DataSet)server.Sent.Single(r => r.RequestMethodId == RequestMethodId.SetDefaultValues).GetRequestParam(1);
            Assert.Equal(acme, saved.Tables[0].Rows[0]["value"]);
        }

        /// <summary>
        /// A data set of one table with one string column and a row per value; with no values it
        /// has the column but no rows, as the default-values answer uses.
        /// </summary>
        private static DataSet Table(string column, params string[] values)
        {
            DataSet ds = new DataSet();
            DataTable table = ds.Tables.Add();
            table.Columns.Add(column);
            foreach (string value in values)
                table.Rows.Add(value);
            return ds;
        }

        /// <summary>A signed-in API whose transport has reached the server given.</summary>
        private static MesaApiUi SignedIn(Server server)
        {
            // The transport's private server field is set directly, so its requests reach the
            // given object in process with no channel.
            CBTransport transport = new CBTransport(TransportMode.RemoteHttp);
            typeof(CBTransport).GetField("server", Private).SetValue(transport, server);
            MesaApiUi api = new MesaApiUi();
            typeof(Mesa.MesaApi).GetField("cbTransport", Private).SetValue(api, transport);
            // A current user id and a session id, both fresh, are set on the API.
            typeof(Mesa.MesaApi).GetField("currentUserId", Private).SetValue(api, Guid.NewGuid());
            api.sessionId = Guid.NewGuid();
            return api;
        }

        /// <summary>The REST request manager: keeps the requests and answers them by method name.</summary>
        private sealed class Rest : CBRestRequestManager
        {
            /// <summary>
            /// Every request in order, for the tests' assertions.
            /// </summary>
            public readonly List<CBAPIRequest> Requests = new List<CBAPIRequest>();
            /// <summary>
            /// Answers by method name; a name without one gets an empty response.
            /// </summary>
            public readonly Dictionary<string, Func<CBAPIRequest, object>> Answers = new Dictionary<string, Func<CBAPIRequest, object>>();

            public Rest() : base(new Models.UserData())
            {
            }

            /// <summary>
            /// Records the request first, so even unanswered calls can be asserted on.
            /// </summary>
            public override CBAPIResponse Request(CBAPIRequest request)
            {
                Requests.Add(request);
                CBAPIResponse response = new CBAPIResponse();
                Func<CBAPIRequest, object> answer;
                if (Answers.TryGetValue(request.RequestMethod, out answer))
                    response.Add(answer(request));
                // An answer that is itself a CBAPIResponse is returned as it is rather than
                // wrapped in another.
                return response.Count == 1 && response[0] is CBAPIResponse ? (CBAPIResponse)response[0] : response;
            }
        }

        /// <summary>The channel of a REST proxy: its requests go to the Rest given.</summary>
        private sealed class RestChannel : RealProxy, System.Runtime.Remoting.IRemotingTypeInfo
        {
            private readonly Rest rest;

            /// <summary>
            /// The transparent proxy stands for ICBService.
            /// </summary>
            public RestChannel(Rest rest) : base(typeof(ICBService))
            {
                this.rest = rest;
            }

            public string TypeName { get; set; }

            /// <summary>
            /// True for every type, so the transparent proxy can be cast to whatever type its
            /// caller asks for.
            /// </summary>
            public bool CanCastTo(Type type, object o) { return true; }

            public override IMessage Invoke(IMessage msg)
            {
                IMethodCallMessage call = (IMethodCallMessage)msg;
                // Only Request is served; any other method returns null with no out arguments.
                return new ReturnMessage(call.MethodName == "Request" ? rest.Request((CBAPIRequest)call.Args[0]) : null, null, 0, call.LogicalCallContext, call);
            }
        }

        /// <summary>The server's side of the request path: keeps the requests and answers the copy map's.</summary>
        private sealed class Server : ICBRequestResponseSvc
        {
            public readonly List<CBRequest> Sent = new List<CBRequest>();
            /// <summary>
            /// Set by a test before a copy-map request arrives.
            /// </summary>
            public DataTable CopyMap;

            public bool Request(CBRequest cbRequest, ref CBResponse cbResponse)
            {
                Sent.Add(cbRequest);
                cbResponse = new CBResponse();
                // Only copy-map operations get data: a one-slot response holding the map.
                if (cbRequest.RequestMethodId == RequestMethodId.CopyMapOperation)
                {
                    DataSet map = new DataSet();
                    // A copy, because CopyMap already belongs to another data set and a table can
                    // belong to only one.
                    map.Tables.Add(CopyMap.Copy());
                    cbResponse.InitRequestParams(1);
                    cbResponse.SetRequestParam(0, map);
                }
                return true;
            }

            public string DiscoverServers(ref string xmlText) { return string.Empty; }

            public string SetServerState(ServiceState serviceState) { return string.Empty; }
        }

        /// <summary>
        /// The stand-in user: runs the job and closes every dialog it opens; returns their texts.
        /// </summary>
        private static List<string> AnswerDialogs(System.Action job)
        {
            List<string> dialogs = new List<string>();
            // Only the forms the job opens (other tests' windows may still be open).
            List<Form> open = Application.OpenForms.Cast<Form>().ToList();
            using (Timer timer = new Timer { Interval = 200 })
            {
                timer.Tick += (sender, e) =>
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Visible && !open.Contains(f)).ToList())
                    {
                        // The title, then every control text found depth first, joined by " | ".
                        dialogs.Add(form.Text + ": " + string.Join(" | ", Texts(form)));
                        // Cancel, then Close, so the code that showed the dialog gets control
                        // back.
                        form.DialogResult = DialogResult.Cancel;
                        form.Close();
                    }
                };
                timer.Start();
                job();
            }
            return dialogs;
        }

        /// <summary>
        /// Depth first: each child's text, then its own children's; the parent's own text is not
        /// included.
        /// </summary>
        private static IEnumerable<string> Texts(Control parent)
        {
            foreach (Control control in parent.Controls)
            {
                yield return control.Text;
                foreach (string text in Texts(control))
                    yield return text;
            }
        }
    }
}
