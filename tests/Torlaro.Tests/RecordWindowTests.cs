/*
 * Opens records in the record view and the main window, and drives related notes, attachment and
 * activity lists. Reads are answered in process by RecordRest, which is swapped into the API's and
 * the image manager's static request manager fields. Writes go through TestApi over Remoting HTTP
 * to RecordServer, which keeps every request so tests can check them with Sent. The constructor
 * loads a two-type schema into the shared MesaSchema, offers RecordServer and resets its state,
 * and Dispose restores both managers and clears the schema. Server-side checks replay captured
 * requests into handlers built without their constructors.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Serialization;
using System.Windows.Forms;
using Domain;
using Mesa;
using Mesa.Config;
using MesaUI;
using MesaUtilities;
using Torlaro.RequestResponseParameters;
using Xunit;

namespace Torlaro.Tests
{
    // The record window's record comes from the API's REST request manager (GetObjectData) and goes
    // back through the request/response transport (MesaObjectSave): both are answered here in the
    // process, the transport by a server object on the Remoting channel as CBTransport reaches it.
    [Collection("MesaSchema")]
    public class RecordWindowTests : IDisposable
    {
        /// <summary>
        /// These item and type numbers are shared by the schema rows, the contact's data and the
        /// assertions. Company is a Guid lookup to the Companies type.
        /// </summary>
        private const int Contacts = 9120, Companies = 9121, Name = 1026, City = 5001, Phone = 5002, Company = 5003;
        /// <summary>
        /// The ids are created once when the class is initialised, so every test and every server
        /// answer in the run sees the same values.
        /// </summary>
        private static readonly Guid RecordId = Guid.NewGuid(), CompanyId = Guid.NewGuid();

        /// <summary>
        /// The server is static so a single instance stays behind the process's one Remoting
        /// channel; each construction hands it to OfferedServer again.
        /// </summary>
        private static RecordServer server;
        private static int port;
        private static readonly FieldInfo restField = typeof(Mesa.MesaApi).GetField("_requestManager", BindingFlags.NonPublic | BindingFlags.Static);
        private static readonly FieldInfo imageRestField = typeof(CBImageManager).GetField("_requestManager", BindingFlags.NonPublic | BindingFlags.Instance);
        /// <summary>
        /// Field initialisers run before the constructor body, so these capture the managers that
        /// were installed before RecordRest replaces them.
        /// </summary>
        private readonly object restBefore = restField.GetValue(null);
        private readonly object imageRestBefore = imageRestField.GetValue(CBImageManager.Instance);
        private readonly RecordRest rest = new RecordRest();
        private readonly TestApi api;

        public RecordWindowTests()
        {
            DataTable objects = new DataTable(MesaSchema.SYSOBJECTS);
            objects.Columns.Add("id", typeof(int));
            objects.Columns.Add("name", typeof(string));
            objects.Columns.Add("singularname", typeof(string));
            objects.Columns.Add("color1", typeof(int));
            objects.Columns.Add("relatedlistsmode", typeof(int));
            // Contacts support related lists and Companies do not, which the related tabs test
            // relies on. The colours are what a record window takes as its plugin colour.
            objects.Rows.Add(Contacts, "Contacts", "Contact", System.Drawing.Color.LightYellow.ToArgb(), (int)RelatedListsType.Supported);
            objects.Rows.Add(Companies, "Companies", "Company", System.Drawing.Color.LightBlue.ToArgb(), (int)RelatedListsType.NotSupported);
            DataTable items = new DataTable(MesaSchema.SYSITEMS);
            items.Columns.Add("objecttype", typeof(int));
            items.Columns.Add("type", typeof(int));
            items.Columns.Add("label", typeof(string));
            items.Columns.Add("lookuptype", typeof(int));
            items.Columns.Add("ctsdatatype", typeof(string));
            items.Rows.Add(Contacts, Name, "Name", -1, "System.String");
            items.Rows.Add(Contacts, City, "City", -1, "System.String");
            items.Rows.Add(Contacts, Phone, "Phone", -1, "System.String");
            items.Rows.Add(Contacts, Company, "Company", 9121, "System.Guid");
            DataSet schema = new DataSet();
            schema.Tables.Add(objects);
            schema.Tables.Add(items);
            // The whole system data set is replaced, so each test starts from exactly these two
            // types and four items.
            MesaSchema.Instance.DSMesaSystem = schema;

            if (server == null)
            {
                server = new RecordServer();
            }
            // Offer returns the channel's port, which TestApi then connects to.
            port = OfferedServer.Offer(server);
            // The shared server keeps state between tests, so its requests, design list and
            // deleted flag are reset here.
            server.Requests.Clear();
            server.CustomPlugIns = null;
            server.RecordDeleted = false;
            // The image manager gets the same RecordRest, so both paths read the same record data.
            restField.SetValue(null, rest);
            imageRestField.SetValue(CBImageManager.Instance, rest);
            api = new TestApi(port);
        }

        public void Dispose()
        {
            // Both managers are restored and the schema is cleared, so later tests see the state
            // that existed before this one.
            restField.SetValue(null, restBefore);
            imageRestField.SetValue(CBImageManager.Instance, imageRestBefore);
            MesaSchema.Instance.Clear();
        }

        /// <summary>A contact as GetObjectData hands it: Properties, Fields, BulkFields, Lookups.</summary>
        private static DataSet ContactData()
        {
            // There is no row for the Name item, and BulkFields stays empty, so the view shows
            // only City, Phone and the Company lookup.
            DataSet data = new DataSet();
            DataTable properties = data.Tables.Add("Properties");
            properties.Columns.Add("objectid", typeof(Guid));
            properties.Columns.Add("type", typeof(int));
            properties.Columns.Add("subtype", typeof(int));
            properties.Columns.Add("name", typeof(string));
            properties.Columns.Add("ownerid", typeof(Guid));
            properties.Columns.Add("access", typeof(int));
            // A single Properties row: the record's id and type, a random owner and private
            // access.
            properties.Rows.Add(RecordId, Contacts, 0, "Ann Berg", Guid.NewGuid(), (int)AccessLevel.Private);
            DataTable fields = data.Tables.Add("Fields");
            fields.Columns.Add("type", typeof(int));
            fields.Columns.Add("val", typeof(object));
            fields.Rows.Add(City, "Oslo");
            fields.Rows.Add(Phone, "555 0100");
            DataTable bulk = data.Tables.Add("BulkFields");
            bulk.Columns.Add("type", typeof(int));
            bulk.Columns.Add("valtext", typeof(string));
            DataTable lookups = data.Tables.Add("Lookups");
            lookups.Columns.Add("itemtype", typeof(int));
            lookups.Columns.Add("objectid", typeof(Guid));
            // The lookup stores only CompanyId. The displayed name comes from RecordServer's
            // answer to the related-objects request.
            lookups.Rows.Add(Company, CompanyId);
            return data;
        }

        /// <summary>The record view as the record form makes it (LoadUI, Init), showing the contact.</summary>
        private WinViewBase OpenContact(bool canEdit)
        {
            // The data and the edit right are set before Initialize and SetCurrentItem, because
            // the view reads the record during these calls.
            rest.ObjectData = ContactData();
            rest.CanEdit = canEdit;
            Plugin_ObjectList view = new Plugin_ObjectList { DesignedForObjectType = Contacts };
            view.Initialize(api);
            view.SetCurrentItem(RecordId);
            return view;
        }

        private static TextBox Field(WinViewBase view, int itemType)
        {
            // Each field is a control named "fld" plus its item type whose first child is a
            // TextBox; the cast throws if it is anything else.
            return (TextBox)view.Controls["fld" + itemType].Controls[0];
        }

        // The server's request handling without its start (the licence stand-in refuses it here):
        // a handler then fails on the missing session and database, after it has taken the request.
        private static TorlaroServerData ServerData()
        {
            return (TorlaroServerData)FormatterServices.GetUninitializedObject(typeof(TorlaroServerData));
        }

        private static TorlaroServerTranslator Server()
        {
            TorlaroServerTranslator translator = (TorlaroServerTranslator)FormatterServices.GetUninitializedObject(typeof(TorlaroServerTranslator));
            // The translator's private data field is set so that the translator forwards requests
            // to an uninitialised data object.
            typeof(TorlaroServerTranslator).GetField("torlaroServerData", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(translator, ServerData());
            return translator;
        }

        private CBRequest[] Sent(RequestMethodId method)
        {
            // Returns the recorded requests of one method, in the order they were sent.
            return server.Requests.Where(r => r.RequestMethodId == method).ToArray();
        }

        [Fact]
        public void SavingAnEditSendsTheRecordWithOnlyTheChangedField()
        {
            WinViewBase view = OpenContact(true);
            Assert.Equal("Oslo", Field(view, City).Text);
            Assert.Equal("Acme", Field(view, Company).Text);

            Field(view, City).Text = "Bergen";
            view.Controller.Save();

            // Assert.Single requires exactly one change-only save for the single edit.
            CBRequest save = Assert.Single(Sent(RequestMethodId.ChangeOnlyMesaObject));
            MesaObjectUpdateResults update = (MesaObjectUpdateResults)save.GetRequestParam(0);
            Assert.Equal(RecordId, update.MesaObjId);
            // The "items" changes hold one row for City; the unchanged Phone is not sent.
            DataRow changed = Assert.Single(update.GetChangesToApply().Tables["items"].Rows.Cast<DataRow>());
            Assert.Equal(City, changed["type"]);
            Assert.Equal("Bergen", changed["val"]);
            // After the save the controller reports the new value.
            Assert.Equal("Bergen", view.Controller.GetValue(City));
        }

        [Fact]
        public void ResetShowsTheLoadedValueAgainAndLeavesNothingToSave()
        {
            WinViewBase view = OpenContact(true);
            Field(view, City).Text = "Bergen";

            // Reset comes before Save, so Save finds no change and must send nothing.
            view.Controller.Reset();
            view.Controller.Save();

            Assert.Equal("Oslo", Field(view, City).Text);
            Assert.Empty(Sent(RequestMethodId.ChangeOnlyMesaObject));
        }

        [Fact]
        public void RecordWithoutTheRightToEditStaysReadOnly()
        {
            WinViewBase view = OpenContact(false);
            // A view opened without the edit right marks its field read-only.
            Assert.True(Field(view, City).ReadOnly);

            // Text set from code is not blocked by ReadOnly, so this still checks that Save sends
            // nothing.
            Field(view, City).Text = "Bergen";
            view.Controller.Save();

            Assert.Empty(Sent(RequestMethodId.ChangeOnlyMesaObject));
        }

        [Fact]
        public void RefreshingTheRecordSavesTheEditBeforeReadingItAgain()
        {
            WinViewBase view = OpenContact(true);
            Field(view, City).Text = "Bergen";

            // The refresh notice must first save the pending edit and then read the record again.
            view.MesaToPlugin(new MesaWorkEventArgs(MesaWorkType.MAWT_Refresh, null));

            Assert.Single(Sent(RequestMethodId.ChangeOnlyMesaObject));
            // Two reads: one from opening the contact and one from the refresh.
            Assert.Equal(2, rest.ObjectDataReads);
        }

        [Fact]
        public void ADeleteNoticeLetsTheRecordGoOnlyWhenTheServerNoLongerHasIt()
        {
            WinViewBase view = OpenContact(true);
            Field(view, City).Text = "Bergen";

            // While the server still reports the record's type, the delete notice leaves the
            // record and the user's edit in place.
            view.Controller.Delete();
            Assert.Equal("Bergen", Field(view, City).Text);

            // With this flag set, RecordServer answers the name-and-type request with type 0,
            // which lets the second notice clear the record.
            server.RecordDeleted = true;
            view.Controller.Delete();
            // Save after the clear must send nothing, because the edit went with the record.
            view.Controller.Save();

            Assert.Equal(string.Empty, Field(view, City).Text);
            Assert.Empty(Sent(RequestMethodId.ChangeOnlyMesaObject));
        }

        [Fact]
        public void TheDesignedLayoutIsAppliedWhenTheViewIsInitialized()
        {
            // A single default design with id 7 for Contacts is listed; DesignFile gives the City
            // field a position and size.
            server.CustomPlugIns = new DataTable();
            server.CustomPlugIns.Columns.Add("id", typeof(int));
            server.CustomPlugIns.Columns.Add("objecttype", typeof(int));
            server.CustomPlugIns.Columns.Add("isdefault", typeof(bool));
            server.CustomPlugIns.Rows.Add(7, Contacts, true);
            server.DesignFile = "<PlugIn name=\"9120\" width=\"600\" height=\"400\"><Control name=\"fld5001\" x=\"320\" y=\"90\" width=\"140\" height=\"20\" visible=\"True\" tabIndex=\"0\" /></PlugIn>";

            WinViewBase view = OpenContact(true);

            // The designed bounds of 320, 90, 140 by 20 replace the default layout of the City
            // field.
            Assert.Equal(new System.Drawing.Rectangle(320, 90, 140, 20), view.Controls["fld" + City].Bounds);
            // The design is fetched by its id, 7, as the request's first parameter.
            Assert.Equal(7, Assert.Single(Sent(RequestMethodId.RetrieveCustomPlugIn)).GetRequestParam(0));
        }

        /// <summary>
        /// The main window as the sign-in joins it (its session's history, PostLoginSetUp_Connected),
        /// shown, with Ann Berg opened in a record window of her type; then the test.
        /// </summary>
        private void WithAnnOpenInTheMainWindow(Action<FenriNor> test)
        {
            // The window runs against TestApi through AppMain.mesaApiUi, and the previous value is
            // put back in the finally block.
            rest.ObjectData = ContactData();
            rest.CanEdit = true;
            MesaApiUi apiBefore = AppMain.mesaApiUi;
            AppMain.mesaApiUi = api;
            try
            {
                using (FenriNor main = new FenriNor(false))
                {
                    // A history of 20 entries is created and shared with the item explorer, as at
                    // sign-in.
                    main.mesaMruHistory = new MesaMruHistory(20);
                    main.itemExplorer.MruHistory = main.mesaMruHistory;
                    main.Show();
                    // The final true asks for a reload, and the call has to report that a window
                    // was activated.
                    Assert.True(main.ActivateFormWithObject(new NameGuidType("Ann Berg", RecordId, Contacts, 0, false), true));
                    test(main);
                }
            }
            finally
            {
                AppMain.mesaApiUi = apiBefore;
            }
        }

        [Fact]
        public void TheMainWindowOpensTheRecordInARecordWindowOfItsType()
        {
            WithAnnOpenInTheMainWindow(main =>
            {
                // Exactly one record window is open; it hosts the object list view, shows City
                // from the data and takes the Contacts colour from the schema.
                MesaUIForm form = Assert.Single(main.MdiChildren.OfType<MesaUIForm>());
                Assert.IsType<Plugin_ObjectList>(form.newPlugIn);
                Assert.Equal("Oslo", Field(form.newPlugIn, City).Text);
                Assert.Equal(System.Drawing.Color.LightYellow.ToArgb(), form.PluginColor.ToArgb());
            });
        }

        [Fact]
        public void ASecondRecordOpenedInTheSameRecordWindowTakesItsCaption()
        {
            WithAnnOpenInTheMainWindow(main =>
            {
                // Opening a second contact reuses the single window of that type.
                Assert.True(main.ActivateFormWithObject(new NameGuidType("Bob Lund", Guid.NewGuid(), Contacts, 0, false), true));

                MesaUIForm form = Assert.Single(main.MdiChildren.OfType<MesaUIForm>());   // the window of the type, reused
                // The caption is the type's plural name, a dash, then the record's name.
                Assert.Equal("Contacts - Bob Lund", form.Text);
            });
        }

        [Fact]
        public void ARecordOpenedFromARelatedListOfARecordWindowIsShown()
        {
            WithAnnOpenInTheMainWindow(main =>
            {
                MesaUIForm form = Assert.Single(main.MdiChildren.OfType<MesaUIForm>());
                // The related tabs control's private event delegate is read by reflection and
                // invoked directly, as its list would raise it.
                MesaObjectActionEventHandler relatedListAction = (MesaObjectActionEventHandler)typeof(RelatedTabsCtrl).GetField("MesaObjAction", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form.RelatedTabsCtrl);

                // As a related list's OpenActivity asks for its row's record.
                relatedListAction(form.RelatedTabsCtrl, new MesaWorkEventArgs(MesaWorkType.ObjectOpen, new NameGuidType("Bob Lund", Guid.NewGuid(), Contacts, 0, false)));

                Assert.Equal("Contacts - Bob Lund", form.Text);
            });
        }

        [Fact]
        public void ARecordShownWithoutReloadInTheRecordWindowOfAnotherRecordOfItsTypeIsLoadedThere()
        {
            WithAnnOpenInTheMainWindow(main =>
            {
                // As a record reached from a related list is shown: without asking for a reload.
                Assert.True(main.ActivateFormWithObject(new NameGuidType("Bob Lund", Guid.NewGuid(), Contacts, 0, false), false));

                MesaUIForm form = Assert.Single(main.MdiChildren.OfType<MesaUIForm>());   // the window of the type, reused
                Assert.Equal("Contacts - Bob Lund", form.Text);
            });
        }

        /// <summary>The record's Properties, as the main window's command shows them, left by the button named.</summary>
        private static void PropertiesLeftBy(FenriNor main, string button)
        {
            // ShowObjectProperties blocks in the dialog's modal loop, and a Windows Forms timer
            // still ticks on the UI thread there. Every 50 ms it clicks the named button on the
            // first visible properties dialog, which ends the call.
            using (Timer timer = new Timer { Interval = 50 })
            {
                timer.Tick += delegate
                {
                    ObjectPropertiesForm dialog = Application.OpenForms.OfType<ObjectPropertiesForm>().FirstOrDefault(f => f.Visible);
                    if (dialog != null)
                        ((Button)dialog.Controls[button]).PerformClick();
                };
                timer.Start();
                main.ShowObjectProperties(RecordId);
            }
        }

        [Fact]
        public void ClosingARecordsPropertiesOpensNothingWhileOpenOpensTheRecord()
        {
            WithAnnOpenInTheMainWindow(main =>
            {
                // The record window is closed first, so only the Open button can bring the record
                // back.
                main.MdiChildren.OfType<MesaUIForm>().Single().Close();

                PropertiesLeftBy(main, "ultrabtnClose");
                Assert.Empty(main.MdiChildren.OfType<MesaUIForm>().Where(f => f.Visible));   // the last window of its type is hidden on close

                PropertiesLeftBy(main, "ultrabtnOpen");
                // Open shows the record again in a visible window captioned with the type and the
                // record's name.
                Assert.Equal("Contacts - Ann Berg", Assert.Single(main.MdiChildren.OfType<MesaUIForm>().Where(f => f.Visible)).Text);
            });
        }

        [Fact]
        public void TheRelatedTabsToolFollowsTheTabsOfTheActiveRecordWindow()
        {
            WithAnnOpenInTheMainWindow(main =>
            {
                MesaUIForm ann = Assert.Single(main.MdiChildren.OfType<MesaUIForm>());
                Assert.True(ann.RelatedTabsVisible);
                // The contact's type supports related tabs, so the tool starts checked.
                Assert.True(main.ToolBaseIsChecked("mnuViewRelatedTabs"));

                // Companies does not support related lists, so activating a company unchecks the
                // tool.
                Assert.True(main.ActivateFormWithObject(new NameGuidType("Acme", CompanyId, Companies, 0, false), true));   // a type without related tabs
                Assert.False(main.ToolBaseIsChecked("mnuViewRelatedTabs"));

                // Reactivating the contact's window checks the tool again, which shows the tool
                // tracks the active window.
                ann.Activate();
                Assert.True(main.ToolBaseIsChecked("mnuViewRelatedTabs"));
            });
        }

        [Fact]
        public void TheRelatedTabsCloseHidesThemAndUnchecksTheirTool()
        {
            WithAnnOpenInTheMainWindow(main =>
            {
                MesaUIForm form = Assert.Single(main.MdiChildren.OfType<MesaUIForm>());

                form.ToolBaseCheck("mnuViewRelatedTabs", false);   // as the related tabs' close case asks

                Assert.False(form.RelatedTabsVisible);
                // Hiding the tabs from the record window also unchecks the main window's tool.
                Assert.False(main.ToolBaseIsChecked("mnuViewRelatedTabs"));
            });
        }

        [Fact]
        public void TheServerServesTheViewsRequestForTheRecordsRelatedObjects()
        {
            // Opening the contact sends exactly one related-objects request, which is then
            // replayed into the server's handler.
            OpenContact(true);
            CBRequest related = Assert.Single(Sent(RequestMethodId.GetSpecifiedObjectsAndTheirParentsAndGrandparents));
            CBResponse response = new CBResponse();

            // The handler must accept the request built by the client, with a null first argument
            // and a fresh response.
            Assert.True(Server().BasicWork_Get(null, related, ref response));
        }

        [Fact]
        public void TheDesignersEditLockPassesTheServersParameterCheck()
        {
            // An empty string means the client reported no error.
            Assert.Equal(string.Empty, api.LockCustomPlugIn(7, true));
            CBRequest lockRequest = Assert.Single(Sent(RequestMethodId.LockCustomPlugIn));
            CBResponse response = new CBResponse();

            // The handler gets an uninitialised user, so it may fail in other ways; the test only
            // requires that the parameter count check passes.
            ServerData().Set_LockCustomPlugIn((LoggedInUser)FormatterServices.GetUninitializedObject(typeof(LoggedInUser)), lockRequest, ref response);
            Assert.NotEqual("Invalid number of request parameters.", response.ErrorText);
        }

        [Fact]
        public void DesignerLabelAndColourChangesGoAsChangesOfTheStoredSchemaRows()
        {
            Assert.Equal(string.Empty, api.SchemaSetItemLabel(Contacts, City, "Town"));
            Assert.Equal(string.Empty, api.SchemaSetPluginColor(Contacts, System.Drawing.Color.Azure));

            // From each schema save request, the first row of the data set's first table is taken.
            DataRow[] rows = Sent(RequestMethodId.MesaSchemaSaveSchemaChanges).Select(r => ((DataSet)r.GetRequestParam(0)).Tables[0].Rows[0]).ToArray();
            // Both rows are sent as Modified, the label change from the items table first and then
            // the colour change from the objects table.
            Assert.Equal(new[] { DataRowState.Modified, DataRowState.Modified }, rows.Select(r => r.RowState).ToArray());
            Assert.Equal(new[] { MesaSchema.SYSITEMS, MesaSchema.SYSOBJECTS }, rows.Select(r => r.Table.TableName).ToArray());
            // The items table sent has a "required" column that the test schema lacks, so it
            // carries the full row shape and not the constructor's table.
            Assert.True(rows[0].Table.Columns.Contains("required"));
        }

        [Fact]
        public void ANoteMadeInTheNotesTabIsSavedAsItsTextAndANotesTextShowsThere()
        {
            Guid noteId = Guid.NewGuid();
            // The note's object type is set explicitly to 14, which is also the type passed when
            // the note is created below.
            MesaObject note = new MesaObject(noteId, "Called back", 14, 0) { ObjectType = 14 };   // a note, as the server answers for it
            MesaObjectWorker.SetItem(ref note, 1211, "Called back at noon");   // its text, as TorlaroNote.CreateNew saves a note
            // RecordRest returns this object for complete-object requests, so the list fetches the
            // note's text from it.
            rest.CompleteObject = note.DSMesaObject;
            DataTable related = new DataTable { Columns = { { "objectid", typeof(Guid) }, { "type", typeof(int) }, { "created", typeof(DateTime) }, { "Regarding", typeof(string) } } };
            using (RelatedNotes notes = new RelatedNotes())
            {
                notes.Init(api, null);
                // The handler accepts every request, so linking the note never reports an error.
                notes.DoMessageObjectParmsEvent += (ArrayList request, ref string error) => true;   // the record window creates and links the note
                notes.SetData(related);

                notes.CreateNewNote(14, "Called back");   // as the tab's New does with the text typed
                notes.AddToList(new NameGuidType("Called back", noteId, 14, 0, false));   // the note, linked to the record
            }

            CBRequest item = Assert.Single(Sent(RequestMethodId.ItemAddUpdate));
            // The item request must carry item 1211, the typed text and type 14 as parameters 0, 1
            // and 3.
            Assert.Equal(new object[] { 1211, "Called back", 14 }, new[] { item.GetRequestParam(0), item.GetRequestParam(1), item.GetRequestParam(3) });
            // The added row's Regarding column shows the note's stored text rather than its name.
            Assert.Equal("Called back at noon", Assert.Single(related.Rows.Cast<DataRow>())["Regarding"]);
        }

        [Fact]
        public void ANotesEditTheRecordWindowRefusesStaysUnsavedWhenALaterEditIsSaved()
        {
            Guid refused = Guid.NewGuid(), saved = Guid.NewGuid();
            DataTable related = new DataTable { Columns = { { "objectid", typeof(Guid) }, { "type", typeof(int) }, { "created", typeof(DateTime) }, { "Regarding", typeof(string) } } };
            related.Rows.Add(refused, 14, new DateTime(2024, 5, 1, 10, 30, 0), "Called back");
            related.Rows.Add(saved, 14, new DateTime(2024, 5, 2, 9, 0, 0), "Sent the offer");
            List<Guid> sent = new List<Guid>();
            using (RelatedNotes notes = new RelatedNotes())
            using (Timer timer = new Timer { Interval = 50 })
            {
                notes.Init(api, null);
                // The record window sends each edited note: it refuses the first one and saves the other.
                notes.DoMessageObjectParmsEvent += (ArrayList request, ref string error) =>
                {
                    sent.Add((Guid)request[1]);
                    // Any non-empty error marks the edit as refused; the handler's result follows
                    // it.
                    error = (Guid)request[1] == refused ? "The note is locked." : string.Empty;
                    return error.Length == 0;
                };
                notes.SetData(related);
                related.Rows[0]["Regarding"] = "Called back twice";
                related.Rows[1]["Regarding"] = "Sent the new offer";

                // Every 50 ms the timer closes any message box the refusal shows, so the calls are
                // not left blocked.
                timer.Tick += delegate { Application.OpenForms.OfType<Form_MessageBox>().ToList().ForEach(box => box.Close()); };
                timer.Start();
                // The edits go to the record window when the list loses the focus (the grid's Validated), each time.
                MethodInfo validated = typeof(RelatedNotes).GetMethod("ultraGridRelated_Validated", BindingFlags.NonPublic | BindingFlags.Instance);
                // Validated is called twice by reflection, as if the grid lost the focus twice.
                validated.Invoke(notes, new object[] { notes, EventArgs.Empty });
                validated.Invoke(notes, new object[] { notes, EventArgs.Empty });
            }

            // Each call sends both edited notes, the refused one first.
            Assert.Equal(new[] { refused, saved, refused, saved }, sent);
            // The refused row keeps its Modified state and so stays pending.
            Assert.Equal(DataRowState.Modified, related.Rows[0].RowState);
        }

        [Fact]
        public void SaveAttachmentOffersTheNameOfTheFileTheServerStoredWithTheAttachment()
        {
            // The attachment as the server's Set_CreateAttachmentRecord stores its file's path.
            MesaObject attachment = new MesaObject(Guid.NewGuid(), "Plan", 17, 0);
            // The stored path is a full path in the temp folder; only its file name should be
            // offered.
            MesaObjectWorker.SetItem(ref attachment, (int)ObjectField.Filepath, System.IO.Path.Combine(System.IO.Path.GetTempPath(), "plan.pdf"));
            rest.CompleteObject = attachment.DSMesaObject;
            // The record's attachments list, as its related tab makes it, loaded and its row selected.
            MesaUI.TabularView list = LoadedList(17);
            // Selecting every row selects the single attachment, which SaveAttachment acts on.
            list.TabularVirtualTree.SelectAllRows();
            string offered = null;

            using (Timer timer = new Timer { Interval = 50 })
            {
                timer.Tick += delegate
                {
                    // The dialog is found as the first visible modal form while SaveAttachment
                    // waits on it.
                    Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal && f.Visible);   // Mono's form of the Save As dialog, shown
                    if (dialog != null)
                    {
                        // The dialog form's private owner field leads to the FileDialog, whose
                        // FileName is what was offered.
                        offered = ((FileDialog)dialog.GetType().GetField("owner", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog)).FileName;
                        // Setting a Cancel result closes the dialog so SaveAttachment can return.
                        dialog.DialogResult = DialogResult.Cancel;
                    }
                };
                timer.Start();
                ListBase(list).SaveAttachment();
            }

            // Only the file name is offered, without the folder the server stored.
            Assert.Equal("plan.pdf", offered);
        }

        [Fact]
        public void AnActivityEndDateEditedToBeforeItsStartIsCancelledAndNotSaved()
        {
            // The record's activities list, as its related tab makes it, loaded with one activity of 10:00 to 11:00.
            DateTime start = new DateTime(2024, 5, 6, 10, 0, 0), end = start.AddHours(1);
            // RecordRest serves this table as the list's recordset: one activity lasting one hour.
            rest.Recordset = new DataTable { Columns = { { "objectid", typeof(Guid) }, { "subject", typeof(string) }, { "subtypecode", typeof(int) }, { "startdate", typeof(DateTime) }, { "enddate", typeof(DateTime) } } };
            rest.Recordset.Rows.Add(Guid.NewGuid(), "Call", 0, start, end);
            MesaUI.TabularView list = LoadedList(2);
            Infralution.Controls.VirtualTree.Row row = list.TabularVirtualTree.RootRow.ChildRowByIndex(0);
            // Requests from loading the list are cleared, so only those caused by the edit are
            // counted.
            server.Requests.Clear();

            // The user sets the end to 09:30, before the start.
            Infralution.Controls.VirtualTree.SetCellValueEventArgs edit = new Infralution.Controls.VirtualTree.SetCellValueEventArgs(row, new Infralution.Controls.VirtualTree.Column { Name = "enddate" }, end, start.AddMinutes(-30));
            // The handler gets the edit setting an end 30 minutes before the start.
            ListBase(list).OnActivityEndDateChanged(list.TabularVirtualTree, edit);

            // The edit is cancelled, the row keeps its loaded end, and no save is sent.
            Assert.True(edit.Cancel);
            Assert.Equal(end, ((DataRow)row.Item)["enddate"]);
            Assert.Empty(Sent(RequestMethodId.ChangeOnlyMesaObject));
        }

        /// <summary>The record's list of the given type, as its related tab makes it, once loaded.</summary>
        private MesaUI.TabularView LoadedList(int objectType)
        {
            // A packed list of the given type for the test contact.
            MesaUI.TabularView list = new MesaUI.TabularView(api, Mesa.MesaApi.TabularViewType.Packed, objectType, new NameGuidType("Ann Berg", RecordId, Contacts, 0, false), string.Empty, null, null);
            bool loaded = false;
            list.LoadCompleted += (s, e) => loaded = true;
            list.Initialize();
            // Messages are pumped until LoadCompleted fires or 10 seconds pass; the list is
            // returned even if loading never finished.
            for (DateTime until = DateTime.Now.AddSeconds(10); !loaded && DateTime.Now < until; System.Threading.Thread.Sleep(20))
                Application.DoEvents();
            return list;
        }

        private static MesaUI.TabularViewBase ListBase(MesaUI.TabularView list)
        {
            // The list's inner base view is reached through a private field, to call handlers it
            // does not expose.
            return (MesaUI.TabularViewBase)typeof(MesaUI.TabularView).GetField("_tabularViewBase", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(list);
        }

        private class TestApi : MesaApiUi
        {
            public TestApi(int port)
            {
                // Remote HTTP transport to the loopback channel on the offered port, followed by a
                // new session id in place of a sign-in.
                TransportMode = MesaUtilities.TransportMode.RemoteHttp;
                ConnectToServer(new CbServerInfo { MachineName = "127.0.0.1", InstanceName = string.Empty, Port = port });
                sessionId = Guid.NewGuid();
            }
        }

        /// <summary>The REST request manager: the record's data and the schema's fields.</summary>
        private class RecordRest : CBRestRequestManager
        {
            public DataSet ObjectData, CompleteObject;
            public DataTable Recordset;
            public bool CanEdit;
            public int ObjectDataReads;

            public RecordRest() : base(new Models.UserData())
            {
            }

            /// <summary>
            /// Answers only the request methods below; any other gets an empty response.
            /// </summary>
            public override CBAPIResponse Request(CBAPIRequest request)
            {
                CBAPIResponse response = new CBAPIResponse();
                switch (request.RequestMethod)
                {
                    case "Get_GetObjectData":
                        // Counted so tests can tell how often the record was read.
                        ObjectDataReads++;
                        response.Add(ObjectData);
                        // The edit right follows the object data as the response's second value.
                        response.Add(CanEdit);
                        break;
                    case "Get_Recordset":   // a list of one record (Recordset when given), whose object is CompleteObject
                        DataTable rows = new DataTable { Columns = { { "objectid", typeof(Guid) }, { "name", typeof(string) } } };
                        rows.Rows.Add(Guid.NewGuid(), "Plan");
                        // Recordset is used when set, otherwise a list of one row.
                        response.Add(new DataSet { Tables = { Recordset ?? rows } });
                        break;
                    case "Get_MesaObjectGetCompleteObject":   // the record's Properties, or the object asked for
                        // Returns CompleteObject when set, otherwise the contact's data again.
                        response.Add(CompleteObject ?? ContactData());
                        break;
                    case "Get_GetSchemaObject":
                        // Schema requests are answered from the shared MesaSchema that the
                        // constructor filled.
                        response.Add(MesaSchema.Instance.ObjectGet((int)request[0]));
                        break;
                    case "Get_ItemGet":
                        response.Add(MesaSchema.Instance.ItemGet((int)request[0], (int)request[1]));
                        break;
                    case "Get_UsersGetRoles":
                        // The roles as sign-in loads them (the ribbon's security for an opened record reads them): no users or groups, one licensed user.
                        DataTable licensed = new DataTable("LicensedUsers");
                        licensed.Columns.Add("UserCount", typeof(int));
                        licensed.Rows.Add(1);
                        response.Add(new DataSet { Tables = { new DataTable("Users"), new DataTable("Groups"), licensed, new DataTable("MyGroups") } });
                        break;
                    case "Get_TabularViews":
                        // No stored list views (the explorer's recent items list its records when a window activates).
                        response.Add(new DataSet { Tables = { new DataTable() } });
                        break;
                }
                return response;
            }
        }

        /// <summary>The server on the transport: keeps the requests and answers the record window's ones.</summary>
        private class RecordServer : MarshalByRefObject, ICBRequestResponseSvc
        {
            /// <summary>
            /// The same list lives across tests and is cleared by the test class's constructor.
            /// </summary>
            public readonly List<CBRequest> Requests = new List<CBRequest>();
            public DataTable CustomPlugIns;
            public string DesignFile;
            public bool RecordDeleted;

            public bool Request(CBRequest cbRequest, ref CBResponse cbResponse)
            {
                // Every request is recorded before it is answered, whatever its method.
                Requests.Add(cbRequest);
                cbResponse = new CBResponse();
                // One response parameter by default; the name-and-type case resizes it to four.
                cbResponse.InitRequestParams(1);
                switch (cbRequest.RequestMethodId)
                {
                    case RequestMethodId.GetSpecifiedObjectsAndTheirParentsAndGrandparents:
                        DataSet related = new DataSet();
                        DataTable objects = related.Tables.Add("objects");
                        objects.Columns.Add("objectid", typeof(Guid));
                        objects.Columns.Add("type", typeof(int));
                        objects.Columns.Add("name", typeof(string));
                        objects.Columns.Add("subtype", typeof(int));
                        objects.Columns.Add("inactive", typeof(bool));
                        // The one related object: CompanyId of the Companies type, as the view
                        // shows in the Company field.
                        objects.Rows.Add(CompanyId, 9121, "Acme", 0, false);
                        cbResponse.SetRequestParam(0, related);
                        break;
                    case RequestMethodId.GetCustomPlugInList:
                        DataSet list = new DataSet();
                        // A copy is sent because a DataTable can belong to one DataSet only, and
                        // adding the same table again on a later request would throw.
                        list.Tables.Add(CustomPlugIns == null ? new DataTable() : CustomPlugIns.Copy());
                        cbResponse.SetRequestParam(0, list);
                        break;
                    case RequestMethodId.MesaObjectNameTypeGet:
                        cbResponse.InitRequestParams(4);
                        cbResponse.SetRequestParam(0, "Ann Berg");
                        // Type 0 once the record is flagged deleted, otherwise Contacts.
                        cbResponse.SetRequestParam(1, RecordDeleted ? 0 : Contacts);
                        cbResponse.SetRequestParam(2, 0);
                        cbResponse.SetRequestParam(3, false);
                        break;
                    case RequestMethodId.RetrieveCustomPlugIn:
                        cbResponse.SetRequestParam(0, DesignFile);
                        break;
                    default:
                        // Any other request gets its own first parameter back, or null when it has
                        // none.
                        cbResponse.SetRequestParam(0, cbRequest.Count > 0 ? cbRequest.GetRequestParam(0) : null);
                        break;
                }
                // Always reports success, so failures come only from the response's contents.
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

            public override object InitializeLifetimeService()
            {
                // A null lease gives the object an unlimited Remoting lifetime, so it stays
                // marshalled for every test in the run.
                return null;
            }
        }
    }
}
