/*
 * Tests for the calendar reminder options, the reminder requests a new activity sends, the
 * registry batch save, the reminder sound, the home page splitter and the copy map's type lists,
 * field picks, source values and address sub-rows. Most tests drive WinForms forms or presenters
 * directly and reach their non-public fields and methods through reflection. RecordingServer's
 * signed-in API stands in for the server, so each request a form sends is captured and can be
 * checked. Dispose clears the static MesaSchema.Instance after every test, and the home page test
 * puts AppMain's session and the static REST manager back in its finally block. Registry keys
 * written under the current user are deleted in finally blocks as well.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Forms;
using CBMailMerge;
using CBPresenter;
using CBViews;
using Infragistics.Win.UltraWinEditors;
using Infralution.Controls.VirtualTree;
using Mesa;
using Microsoft.Win32;
using MesaUtilities;
using Torlaro.RequestResponseParameters;
using Xunit;

namespace Torlaro.Tests
{
    // These tests fill the shared MesaSchema.Instance; the collection keeps them from running beside each other.
    [Collection("MesaSchema")]
    public class RemindersAndCopyMapTests : IDisposable
    {
        /// <summary>
        /// Object type numbers for the copy-map tests; they show up in brackets in the field ids
        /// asserted below, e.g. Companies gives "[9111],1" for its item 1.
        /// </summary>
        private const int Contacts = 9110, Companies = 9111, Projects = 9112;

        /// <summary>
        /// xUnit makes a new instance for each test and disposes it afterwards, so clearing the
        /// schema here keeps fields added by one test out of the next one.
        /// </summary>
        public void Dispose()
        {
            MesaSchema.Instance.Clear();
        }

        /// <summary>
        /// Looks up a non-public instance field on the object's runtime type; a wrong or renamed
        /// name makes GetField return null, and the test then fails with a NullReferenceException.
        /// </summary>
        private static T Field<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
        }

        /// <summary>
        /// Only object type, item type, label, control type and type string vary between tests; the
        /// remaining constructor arguments are fixed at zero, -1, false or empty strings.
        /// </summary>
        private static SchemaItem Item(int objectType, int itemType, string label, ItemCtrlType ctrl, string cts)
        {
            return new SchemaItem(itemType, objectType, label, 0, -1, (int)ctrl, cts, false,
                string.Empty, string.Empty, string.Empty, 0, 0, false, false, string.Empty, string.Empty);
        }

        /// <summary>
        /// Each call gets a new Guid, so two activities made here have different ObjectIds, and the
        /// reminder test tells its two requests apart by those ids.
        /// </summary>
        private static MesaActivity Activity(DateTime start, DateTime end)
        {
            MesaActivity activity = new MesaActivity();
            // Populate gives the activity its id, name and the activity type first; start and end
            // are set on top of that.
            activity.Populate(new MesaObject(Guid.NewGuid(), "Call Bob", MesaTypesBase.Activity, 1));
            activity.StartDateTime = start;
            activity.EndDateTime = end;
            return activity;
        }

        [Fact]
        public void CalendarOptionsShowTheStoredRemindersAndOkKeepsThem()
        {
            MesaApiUi api = new MesaApiUi();
            api.MesaApiWork += delegate { };
            api.RegistrySetKeyValue("Calendar", "AppointmentReminder", "00:30:00");
            api.RegistrySetKeyValue("Calendar", "TaskReminder", "");   // no task reminder, as Save writes it
            api.RegistrySetKeyValue("Calendar", "PopupReminder", "True");
            using (CalendarOptionsForm form = new CalendarOptionsForm(api))
            {
                form.Show();
                // OnOK is invoked the way the OK button's handler would be, with a null sender,
                // while the form still shows the values it loaded, so the save writes back exactly
                // what was read.
                form.GetType().GetMethod("OnOK", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { null, EventArgs.Empty });
            }
            Assert.Equal("00:30:00", api.RegistryGetKeyValue("Calendar", "AppointmentReminder"));
            Assert.Equal("", api.RegistryGetKeyValue("Calendar", "TaskReminder"));
            Assert.Equal("True", api.RegistryGetKeyValue("Calendar", "PopupReminder"));
        }

        [Fact]
        public void ANewActivitysReminderIsTheCalendarOptionsDefaultWhenRemindersPopUp()
        {
            RecordingServer server = new RecordingServer();
            MesaApiUi api = server.SignedIn();
            api.RegistrySetKeyValue("Calendar", "AppointmentReminder", "00:15:00");
            api.RegistrySetKeyValue("Calendar", "TaskReminder", "08:00:00");
            api.RegistrySetKeyValue("Calendar", "PopupReminder", "True");
            // The meeting lasts one hour on a single day; the call below runs over several days,
            // so its due date is not its start date.
            MesaActivity meeting = Activity(new DateTime(2030, 5, 6, 10, 0, 0), new DateTime(2030, 5, 6, 11, 0, 0));
            MesaActivity call = Activity(new DateTime(2030, 5, 6, 10, 0, 0), new DateTime(2030, 5, 9, 17, 0, 0));

            using (MesaAppointmentForm appointmentForm = new MesaAppointmentForm(api))
            using (MesaTaskForm taskForm = new MesaTaskForm(api))
            {
                // Each call is expected to return an empty string, and each of the first two sends
                // one reminder request.
                Assert.Equal("", appointmentForm.SetDefaultReminder(meeting));   // 15 minutes before the start
                Assert.Equal("", taskForm.SetDefaultReminder(call));             // at 8:00 on the due date
                // With popups switched off, the third call sends nothing, which is why the request
                // count below is two and not three.
                api.RegistrySetKeyValue("Calendar", "PopupReminder", "False");
                Assert.Equal("", appointmentForm.SetDefaultReminder(meeting));   // reminders that don't pop up: none
            }

            Assert.Equal(2, server.Sent.Count);
            Assert.All(server.Sent, r => Assert.Equal(RequestMethodId.ActvitiesRemindersInsertUpdate, r.RequestMethodId));
            // Worked case: the meeting starts at 10:00 and AppointmentReminder is 00:15:00, so the
            // reminder is set for 9:45 local time and sent as UTC; slot 0 holds the activity id as
            // a string and slot 2 holds the time.
            Assert.Equal(new object[] { meeting.ObjectId.ToString(), new DateTime(2030, 5, 6, 9, 45, 0).ToUniversalTime() },
                new[] { server.Sent[0].GetRequestParam(0), server.Sent[0].GetRequestParam(2) });
            // TaskReminder 08:00:00 is read as a time of day, not an offset: the call ends at
            // 17:00 on its last day, and the reminder falls at 8:00 on that same day.
            Assert.Equal(new object[] { call.ObjectId.ToString(), new DateTime(2030, 5, 9, 8, 0, 0).ToUniversalTime() },
                new[] { server.Sent[1].GetRequestParam(0), server.Sent[1].GetRequestParam(2) });
        }

        [Fact]
        public void AReminderRefreshFromAGermanClientReachesTheHandlerWithItsDate()
        {
            DateTime last = new DateTime(2030, 5, 20, 14, 30, 0);   // day above 12
            RecordingServer server = new RecordingServer();
            System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // de-DE writes the day before the month, so a date written in one order and read back
            // in the other would not compare equal to last.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");   // client and server of one program
            try
            {
                server.SignedIn().ActvitiesRefreshReminders(last);
                // The date as Get_ActvitiesRefreshReminders reads it.
                Assert.Equal(last, server.Sent[0].GetRequestParamDate(RequestParms_Get_NotifActvitiesRefreshReminders.LastRetreivalTime));
            }
            finally
            {
                // Restored in finally so the German culture does not carry over to later tests
                // that run on this thread.
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void TheSavedRegistryReachesTheServersRegistryHandlerAsOneBatch()
        {
            RecordingServer server = new RecordingServer();
            MesaApiUi api = server.SignedIn();
            api.RegistrySetKeyValue("DefaultHomePage", "DontAutoShow", "True");
            // One save sends the pending keys as a single request, which Assert.Single checks
            // next.
            Assert.Equal("", api.SaveAppRegistry());

            CBRequest sent = Assert.Single(server.Sent);
            // Each key goes into the batch as "section,key,value;".
            Assert.Equal("DefaultHomePage,DontAutoShow,True;", sent.GetRequestParam(0));
            // The translator's handler takes the batch and goes on to the database (which the test user lacks).
            TorlaroServerTranslator translator = (TorlaroServerTranslator)FormatterServices.GetUninitializedObject(typeof(TorlaroServerTranslator));
            // Both the translator and its data object are created without running their
            // constructors, so no database setup runs; BasicWork_Set still reads the batch and
            // stops at the data layer, which has no connection string.
            typeof(TorlaroServerTranslator).GetField("torlaroServerData", BindingFlags.Instance | BindingFlags.NonPublic)
                .SetValue(translator, FormatterServices.GetUninitializedObject(typeof(TorlaroServerData)));
            CBResponse response = new CBResponse();
            // The handler returns true even though the database step fails; the failure comes back
            // only in the response's ErrorText.
            Assert.True(translator.BasicWork_Set(new LoggedInUser("tester", Guid.NewGuid(), "tests", null), sent, ref response));
            Assert.Equal("Torlaro DAL has no connection string.", response.ErrorText);
        }

        [Fact]
        public void TheReminderSoundOptionsSavesIsTheOneReadBack()
        {
            // The assertion compares exact strings, so the expected path is lowercased here in the
            // same form it is saved and read back.
            string sound = Path.Combine(Path.GetTempPath(), "chime.wav").ToLower();
            try
            {
                using (ConfigurationForm form = new ConfigurationForm())
                {
                    form.Show();
                    // Set straight on the combo, without opening the browse dialog.
                    Field<UltraComboEditor>(form, "ultraCboReminderSound").Value = sound;   // as Browse picks it
                    form.GetType().GetMethod("SaveReminderSound", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, null);
                }
                Assert.Equal(sound, MesaUtils.GetReminderSoundPath());
            }
            finally
            {
                // Passing false means the delete does not throw when the save never created the
                // key.
                Registry.CurrentUser.DeleteSubKeyTree(@"AppEvents\Schemes\Apps\Torlaro", false);
                Registry.CurrentUser.DeleteSubKeyTree(@"AppEvents\EventLabels\CBReminder", false);
            }
        }

        [Fact]
        public void TheHomePageOpensWithItsSavedSplitterPosition()
        {
            TorlaroUserRegistry homePage = new TorlaroUserRegistry("HomePage");
            // Written before the main window exists, so the home page finds 200 when it opens.
            homePage.SetRegistryKeyValue("Splitter", 200);
            // The main window's session (AppMain's API) on the request path.
            FieldInfo transport = typeof(Mesa.MesaApi).GetField("cbTransport", BindingFlags.Instance | BindingFlags.NonPublic);
            MesaApiUi session = new RecordingServer().SignedIn();
            // AppMain.mesaApiUi is the static API the main window uses; it gets the recording
            // transport and a session id, so it counts as signed in without a real server.
            transport.SetValue(AppMain.mesaApiUi, transport.GetValue(session));
            AppMain.mesaApiUi.sessionId = session.sessionId;
            FieldInfo rest = typeof(Mesa.MesaApi).GetField("_requestManager", BindingFlags.Static | BindingFlags.NonPublic);
            object restBefore = rest.GetValue(null);
            // RecordingRest has no entries in Answers, so every REST request is answered with
            // true.
            rest.SetValue(null, new RecordingRest(true));   // the user has every right
            try
            {
                using (FenriNor main = new FenriNor(false))
                {
                    main.Show();
                    main.ShowHomePage();
                    Assert.Equal(200, Field<SplitContainer>(main.HomePageForm, "splitContainer1").SplitterDistance);
                    FenriNor.ExitingApp = true;
                }
            }
            finally
            {
                // Each piece of static state changed above is put back in reverse, and the
                // splitter key is removed, even when an assertion fails.
                FenriNor.ExitingApp = false;
                AppMain.mesaApiUi.sessionId = Guid.Empty;
                transport.SetValue(AppMain.mesaApiUi, null);
                rest.SetValue(null, restBefore);
                Registry.CurrentUser.DeleteSubKeyTree(@"Software\Torlaro\HomePage", false);
            }
        }

        [Fact]
        public void CopyMapTypeListsShowTheTypesNames()
        {
            using (CopyMap map = new CopyMap())
            {
                List<ObjectTypeInfo> types = new List<ObjectTypeInfo> { new ObjectTypeInfo { Name = "Contacts", ObjectType = Contacts } };
                map.LoadSourceObjectTypes(types, -1);
                map.LoadTargetObjectTypes(types, -1);
                // The item's display text comes from the ObjectTypeInfo's Name, not from its type
                // number.
                Assert.Equal("Contacts", Field<UltraComboEditor>(map, "cbxSourceObjType").Items[0].DisplayText);
                Assert.Equal("Contacts", Field<UltraComboEditor>(map, "cbxTargetObjType").Items[0].DisplayText);
            }
        }

        /// <summary>
        /// A view stub whose picked types are public fields, so a test can change the target
        /// between presenter calls; its load and header methods do nothing.
        /// </summary>
        private class TypesView : ICopyMapView
        {
            public int Target = Companies, Source = Contacts;
            public int GetTargetObjectType() { return Target; }
            public int GetSourceObjectType() { return Source; }
            public void LoadTargetObjectTypes(List<ObjectTypeInfo> objTypes, int defaultTo) { }
            public void LoadSourceObjectTypes(List<ObjectTypeInfo> objTypes, int defaultTo) { }
            public void SetColumnHeaderSource(string text) { }
            public void SetColumnHeaderTarget(string text) { }
            public void LoadGrid() { }
        }

        [Fact]
        public void ASaveAfterATypeChangeKeepsThePicksUnderTheirOwnPair()
        {
            // One string field for each type, both with item type 1, so Name and Title form the
            // only pair to map.
            MesaSchema.Instance.AddField(Item(Contacts, 1, "Name", ItemCtrlType.Generic, "System.String"));
            MesaSchema.Instance.AddField(Item(Companies, 1, "Title", ItemCtrlType.Generic, "System.String"));
            RecordingServer server = new RecordingServer();
            TypesView view = new TypesView();
            CopyMapPresenter presenter = new CopyMapPresenter(view);
            presenter.Initialize(server.SignedIn());
            // Builds the field map for the picked pair, Companies from Contacts.
            presenter.TargetDidChange();                    // the map of companies from contacts
            presenter.FieldMap[1].Target = presenter.GetTargetFields(presenter.FieldMap[1].Source)[1];   // Name to Title

            // The view now reports Projects, but the save must still file the picks under the pair
            // the map was built for.
            view.Target = Projects;                         // another target picked: the dialog saves first
            presenter.Save();

            CBRequest create = server.Sent.Last();
            Assert.Equal(RequestMethodId.CopyMapOperation, create.RequestMethodId);
            // Slots 0, 1, 2, 4 and 5 hold 0, the target Companies, the source Contacts, then the
            // target field "[9111],1" and the source field "[9110],1"; Projects does not appear in
            // any of them.
            Assert.Equal(new object[] { 0, Companies, Contacts, "[9111],1", "[9110],1" },
                new[] { 0, 1, 2, 4, 5 }.Select(create.GetRequestParam));
        }

        [Fact]
        public void TheCopyMapsSavedSourceIdReadsItsItemFromTheLinkedRecord()
        {
            // The field id is built from Contacts and item 150, in the form the copy map stores
            // it.
            string sourceId = new CBFieldInfo(Contacts, 150, "Level", FieldType.Text, -1).FieldID;   // as the copy map saves it
            MesaObject contact = new MesaObject(Guid.NewGuid(), "Bob", Contacts, 0);
            // VerifyTables makes sure the object's tables exist, so the items table can take a row
            // for item 150 with value "Gold".
            contact.VerifyTables();
            contact.DSMesaObject.Tables["items"].Rows.Add(150, "Gold");

            // SourceValue is private and static; it has to find the item row by the item number
            // carried in the saved id.
            object value = typeof(CopyToProcess).GetMethod("SourceValue", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { contact, sourceId });
            Assert.Equal("Gold", value);
        }

        [Fact]
        public void AnAddressCopiedToAnAddressShowsItsPartsAsSubRows()
        {
            // Only two address parts are registered, so each address row should get exactly two
            // sub-rows.
            MesaSchema.Instance.AddField(Item(AddressFields.ObjectType, AddressFields.Line1, "Line 1", ItemCtrlType.Generic, "System.String"));
            MesaSchema.Instance.AddField(Item(AddressFields.ObjectType, AddressFields.City, "City", ItemCtrlType.Generic, "System.String"));
            using (CopyMap map = new CopyMap())
            {
                map.Initialize(new MesaApiUi());
                CopyMapPresenter presenter = Field<CopyMapPresenter>(map, "_presenter");
                // An address copied to an address, followed by a text field that has no target.
                presenter.FieldMap.Add(new FieldMapItem(new CBFieldInfo(Contacts, 40, "Address", FieldType.Address, -1),
                    new CBFieldInfo(Companies, 40, "Address", FieldType.Address, -1)));
                presenter.FieldMap.Add(new FieldMapItem(new CBFieldInfo(Contacts, 1, "Name", FieldType.Text, -1), CBFieldInfo.Empty));
                map.LoadGrid();

                Row root = Field<CopyMapGrid>(map, "gridFieldMap").RootRow;
                IEnumerable<FieldMapItem> parts = root.ChildRowByIndex(0).ChildItems.Cast<FieldMapItem>();
                // Both sides' parts carry their own object type, [9110] for the source and [9111]
                // for the target; they are sorted because the test does not fix the order of the
                // sub-rows.
                Assert.Equal(new[] { "[9110],40,1027", "[9110],40,1030" }, parts.Select(p => p.Source.FieldID).OrderBy(s => s));
                Assert.Equal(new[] { "[9111],40,1027", "[9111],40,1030" }, parts.Select(p => p.Target.FieldID).OrderBy(s => s));
                // A text field gets no sub-rows.
                Assert.Empty(root.ChildRowByIndex(1).ChildItems);
            }
        }
    }
}
