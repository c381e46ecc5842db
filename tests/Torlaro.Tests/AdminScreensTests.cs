/*
 * Drives the administration screens through their private handlers by reflection and checks what
 * each one leaves behind: saved server lists, date ranges, masks, user lists, item-type saves,
 * default values, field pickers and query operators. Call, Field and Column are the shared
 * helpers. Each test builds its form, sets private controls or fields, and invokes handlers in the
 * order the screen would before asserting. Tests that need a server swap the transport's private
 * server and the static REST request manager for the stubs defined here, restoring the static one
 * in finally because it outlives the test. Modal dialogs are answered by a WinForms timer whose
 * ticks run inside the dialog's message loop.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Domain;
using Infragistics.Win.UltraWinDataSource;
using Infragistics.Win.UltraWinEditors;
using Mesa;
using Mesa.Config;
using MesaAdmin;
using MesaUI;
using MesaUtilities;
using Torlaro.RequestResponseParameters;
using Xunit;

namespace Torlaro.Tests
{
    // The Add Field test fills the shared MesaSchema.Instance; the collection keeps the tests from running beside each other.
    [Collection("MesaSchema")]
    public class AdminScreensTests
    {
        /// <summary>
        /// Invokes an instance method of any visibility by name, and the arguments must match its
        /// parameters in count and type. A missing name leaves GetMethod null, so the call throws
        /// NullReferenceException. An overloaded name throws AmbiguousMatchException, and an
        /// exception thrown by the method arrives wrapped in TargetInvocationException.
        /// </summary>
        private static object Call(object target, string method, params object[] args)
        {
            return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, args);
        }

        /// <summary>
        /// Reads and casts a non-public instance field declared on the target's own type. A private
        /// field of a base class is not found, and a wrong name throws NullReferenceException.
        /// </summary>
        private static T Field<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
        }

        /// <summary>
        /// Collects one subitem column's text from every row in the list's current item order, so
        /// the result shows how the list is sorted.
        /// </summary>
        private static string[] Column(ListView list, int column)
        {
            return list.Items.Cast<ListViewItem>().Select(i => i.SubItems[column].Text).ToArray();
        }

        [Fact]
        public void ConfigurationOkSavesOnlyNamedServersSortedWithTheirPorts()
        {
            // ClientConfig keeps its file under the user's application data folder: a fresh one here.
            string old = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            // A unique folder per run keeps a configuration left by another run from being loaded,
            // and old keeps the previous value for the finally block.
            string dir = Path.Combine(Path.GetTempPath(), "cfg" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", dir);
            try
            {
                using (ConfigurationForm form = new ConfigurationForm())
                {
                    // Six values per row in the data source's column order. The Blank row has an
                    // empty second value and is the row the assertions expect to be left out. The
                    // ports are 8080, 80 and 0.
                    UltraDataRowsCollection rows = Field<UltraDataSource>(form, "ultraDataSource1").Rows;
                    rows.Add(new object[] { "Zeta", "zeta", "sales", 8080, "", "" });
                    rows.Add(new object[] { "Alpha", "alpha", "", 80, "", "" });
                    rows.Add(new object[] { "Blank", "", "", 0, "", "" });
                    // The port box is ticked before saving, and the port assertion relies on each
                    // kept row's port being saved with it.
                    Field<Infragistics.Win.UltraWinEditors.UltraCheckEditor>(form, "ultraChkSpecifyPort").Checked = true;
                    // Called directly instead of through OK. The form is disposed before loading,
                    // so the load sees only what was saved.
                    Call(form, "SaveConfigurationInformation");
                }

                List<CbServerInfo> saved = ClientConfig.Load().ServerList;
                // Zeta was added before Alpha, yet Alpha is expected first, so the saved list is
                // sorted by friendly name and the ports follow their rows.
                Assert.Equal(new[] { "Alpha", "Zeta" }, saved.Select(s => s.FriendlyName));
                Assert.Equal(new[] { 80, 8080 }, saved.Select(s => s.Port));
            }
            finally
            {
                // Runs even when an assertion fails. A null old value removes the variable again.
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", old);
                if (Directory.Exists(dir))
                    Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void DateRangeMovingTheEndBeforeTheStartMovesTheStartWithIt()
        {
            // The end is moved below to a day five days before this start.
            using (GetDateRangeForm form = new GetDateRangeForm { StartDate = new DateTime(2024, 6, 10), EndDate = new DateTime(2024, 6, 20) })
            {
                // Load is invoked by hand because the form is never shown.
                Call(form, "GetDateRangeForm_Load", form, EventArgs.Empty);
                Field<MonthCalendar>(form, "monthCalendarEnding").SelectionStart = new DateTime(2024, 6, 5);
                Call(form, "ultrabtnOK_Click", form, EventArgs.Empty);

                // Both ends are expected to equal the new end day: an end earlier than the start
                // pulls the start back to it instead of being refused.
                Assert.Equal(new DateTime(2024, 6, 5), form.StartDate);
                Assert.Equal(new DateTime(2024, 6, 5), form.EndDate);
            }
        }

        [Fact]
        public void MaskTypedIntoTheComboIsAppliedOnEnterAndAnEmptyMaskShowsTheNumberAsGiven()
        {
            using (MaskEditForm form = new MaskEditForm { PhoneNumber = "5551234567" })
            {
                MesaMaskEditor editor = Field<MesaMaskEditor>(form, "mesaMaskEditor1");
                Control combo = Field<Control>(form, "ultraCboMask");
                // Setting the text alone is not what applies the mask; the key and leave handlers
                // below are.
                combo.Text = "(###) ###-####";

                // A key other than Return is expected to leave the editor without the new mask.
                Call(form, "ultraCboMask_KeyUp", combo, new KeyEventArgs(Keys.A));
                Assert.NotEqual("(555) 123-4567", editor.Text);
                // With Return the mask is applied: the ten digits fill the ten # places, giving
                // (555) 123-4567.
                Call(form, "ultraCboMask_KeyUp", combo, new KeyEventArgs(Keys.Return));
                Assert.Equal("(555) 123-4567", editor.Text);

                // With the mask cleared, leaving the combo is expected to show the stored digits
                // unformatted.
                combo.Text = "";
                Call(form, "ultraCboMask_Leave", combo, EventArgs.Empty);
                Assert.Equal("5551234567", editor.Text);
            }
        }

        [Fact]
        public void ClickingAUserColumnSortsByItAndClickingItAgainReversesIt()
        {
            // No API is passed, and adding users and sorting are expected to work without one.
            using (UsersForm form = new UsersForm(null))
            {
                // Full names and user names sort in opposite orders, so the check on column 1
                // shows which column was used.
                Call(form, "AddUserToList", new User { FullName = "Ann", UserName = "zed" });
                Call(form, "AddUserToList", new User { FullName = "Bob", UserName = "alpha" });
                ListView list = Field<ListView>(form, "listViewUsers");
                // Reading Handle creates the list's window before the column clicks.
                Assert.NotEqual(IntPtr.Zero, list.Handle);

                // The first click on column 1 sorts it ascending, and a second click on the same
                // column reverses it.
                Call(form, "OnColumnClick", list, new ColumnClickEventArgs(1));
                Assert.Equal(new[] { "alpha", "zed" }, Column(list, 1));
                Call(form, "OnColumnClick", list, new ColumnClickEventArgs(1));
                Assert.Equal(new[] { "zed", "alpha" }, Column(list, 1));
            }
        }

        [Fact]
        public void NewUserIsRefusedOnceActiveUsersReachTheLicenceCount()
        {
            using (UsersForm form = new UsersForm(null))
            {
                Control newUser = Field<Control>(form, "ultraButtonNewUser");
                // Two licences, written straight into the private field instead of read from a
                // server.
                form.GetType().GetField("_licensedUsers", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(form, 2);
                Call(form, "AddUserToList", new User { FullName = "Ann", UserName = "ann" });
                // Bob is inactive, so only Ann counts: one active user against two licences leaves
                // New User enabled.
                Call(form, "AddUserToList", new User { FullName = "Bob", UserName = "bob", Inactive = true });

                Call(form, "UpdateControls");
                Assert.True(newUser.Enabled);
                // Cid makes two active users, equal to the two licences, so New User is expected
                // to be disabled. The limit applies at equality, not only above it.
                Call(form, "AddUserToList", new User { FullName = "Cid", UserName = "cid" });
                Call(form, "UpdateControls");
                Assert.False(newUser.Enabled);
            }
        }

        /// <summary>The REST path's side: the roles as UsersReload reads them (no users, two licences), every right, no settings.</summary>
        private sealed class RolesRest : CBRestRequestManager
        {
            /// <summary>
            /// Built on fresh user data; only Request is overridden.
            /// </summary>
            public RolesRest() : base(new Models.UserData()) { }

            /// <summary>
            /// Answers by the request's method name, and any other name gets a response with
            /// nothing added.
            /// </summary>
            public override CBAPIResponse Request(CBAPIRequest request)
            {
                CBAPIResponse response = new CBAPIResponse();
                if (request.RequestMethod == "Get_UsersGetRoles")
                {
                    // Empty Users, Groups and MyGroups tables leave the list with no users, and
                    // the one LicensedUsers row gives a count of 2.
                    DataTable licensed = new DataTable("LicensedUsers");
                    licensed.Columns.Add("UserCount", typeof(int));
                    licensed.Rows.Add(2);
                    response.Add(new DataSet { Tables = { new DataTable("Users"), new DataTable("Groups"), licensed, new DataTable("MyGroups") } });
                }
                else if (request.RequestMethod == "Get_HasPermissions")
                    response.Add(true);
                else if (request.RequestMethod == "Get_GetServerSetting")
                    response.Add(string.Empty);
                return response;
            }
        }

        /// <summary>The request path's side: the server's answer to ValidateUserCredentials and CreateNewUsers, none to the rest.</summary>
        private sealed class CredentialsServer : ICBRequestResponseSvc
        {
            /// <summary>
            /// Returned as parameter 0 for ValidateUserCredentials, and left at its default when a
            /// test doesn't set it.
            /// </summary>
            public UserCredentialsValidation Validation;
            /// <summary>
            /// Returned as parameter 0 for CreateNewUsers, and null when a test doesn't set it.
            /// </summary>
            public User Created;

            /// <summary>
            /// Always reports success. An unmatched method gets a fresh response with no parameter
            /// set.
            /// </summary>
            public bool Request(CBRequest cbRequest, ref CBResponse cbResponse)
            {
                cbResponse = new CBResponse();
                if (cbRequest.RequestMethodId == RequestMethodId.ValidateUserCredentials)
                    cbResponse.SetRequestParam(0, Validation);
                else if (cbRequest.RequestMethodId == RequestMethodId.CreateNewUsers)
                    cbResponse.SetRequestParam(0, Created);
                return true;
            }

            /// <summary>
            /// The interface's other members answer with empty strings.
            /// </summary>
            public string DiscoverServers(ref string xmlText) { return string.Empty; }

            public string SetServerState(ServiceState serviceState) { return string.Empty; }
        }

        [Fact]
        public void ActivatingAUserWithoutAPasswordOpensTheUserFormAndTakesWhatItSaves()
        {
            // A remote transport whose private server is swapped for the stub, so credential
            // requests are answered in process.
            CBTransport transport = new CBTransport(TransportMode.RemoteHttp);
            typeof(CBTransport).GetField("server", BindingFlags.Instance | BindingFlags.NonPublic)
                .SetValue(transport, new CredentialsServer { Validation = UserCredentialsValidation.PasswordEmpty });
            MesaApiUi api = new MesaApiUi { sessionId = Guid.NewGuid() };
            // The API's private transport field gets the stubbed transport, and a fresh session id
            // is set without a login.
            typeof(Mesa.MesaApi).GetField("cbTransport", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(api, transport);
            // _requestManager is static on MesaApi, so the swap reaches every API object. The old
            // value is kept and put back in finally so later tests don't inherit the roles stub.
            FieldInfo restField = typeof(Mesa.MesaApi).GetField("_requestManager", BindingFlags.Static | BindingFlags.NonPublic);
            object restBefore = restField.GetValue(null);
            restField.SetValue(null, new RolesRest());
            // Holds the Validation of each dialog the timer fills in; exactly one entry is
            // expected.
            List<UserCredentialsValidation> opened = new List<UserCredentialsValidation>();
            try
            {
                // As FenriNor opens Manage Users; the user picked, then its Active box ticked.
                using (UsersForm form = new UsersForm(api))
                using (Timer timer = new Timer { Interval = 50 })
                {
                    // The password typed in and confirmed; a dialog still open after that is cancelled.
                    timer.Tick += delegate
                    {
                        // A WinForms timer ticks only while messages are pumped, here inside the
                        // dialog's modal loop. ToList copies the open forms first because closing
                        // one changes Application.OpenForms.
                        foreach (NewUserForm dialog in Application.OpenForms.OfType<NewUserForm>().Where(f => f.Visible).ToList())
                        {
                            // Any dialog after the first is closed unfilled, so a second prompt
                            // can't hold the test open.
                            if (opened.Count > 0)
                            {
                                dialog.Close();
                                continue;
                            }
                            // The server answered PasswordEmpty, and the final assertion expects
                            // the dialog to carry MissingPassword.
                            opened.Add(dialog.Validation);
                            Field<UltraTextEditor>(dialog, "textboxEmail").Text = "ann@new.example.com";
                            Field<UltraTextEditor>(dialog, "textboxPassword").Text = "secret";
                            Field<UltraTextEditor>(dialog, "textboxConfirmPassword").Text = "secret";
                            // The confirm click is posted with BeginInvoke so it runs from the
                            // dialog's message loop after this tick returns, not inside it.
                            dialog.BeginInvoke((Action)(() => Call(dialog, "buttonConfirm_Click_1", dialog, EventArgs.Empty)));
                        }
                    };
                    timer.Start();
                    // Creates the list's window before a user is added and selected.
                    Assert.NotEqual(IntPtr.Zero, Field<ListView>(form, "listViewUsers").Handle);
                    // The user's email differs from the one typed into the dialog, so the later
                    // check shows which one the form ends up showing.
                    User user = new User { RoleId = Guid.NewGuid(), UserName = "ann", Email = "ann@example.com", Inactive = true };
                    ((ListViewItem)Call(form, "AddUserToList", user)).Selected = true;
                    UltraCheckEditor active = Field<UltraCheckEditor>(form, "checkboxActive");
                    // Ticking Active for a user without a password opens the dialog during this
                    // assignment. The box is expected to read unticked once the dialog has closed.
                    active.Checked = true;
                    Assert.False(active.Checked);
                    Assert.Equal("ann@new.example.com", Field<UltraTextEditor>(form, "textboxEmail").Text);   // the row takes the saved credentials
                }
            }
            finally
            {
                // Restored even on failure so the static manager doesn't leak into other tests.
                restField.SetValue(null, restBefore);
            }
            // Single fails if no dialog was seen, and the one entry is expected to be
            // MissingPassword.
            Assert.Equal(UserCredentialsValidation.MissingPassword, Assert.Single(opened));
        }

        [Fact]
        public void ANewUserShowsTheEmailItWasCreatedWith()
        {
            CBTransport transport = new CBTransport(TransportMode.RemoteHttp);
            typeof(CBTransport).GetField("server", BindingFlags.Instance | BindingFlags.NonPublic)
                .SetValue(transport, new CredentialsServer { Created = new User { RoleId = Guid.NewGuid(), SqlId = 9, UserName = "bob" } });
            MesaApiUi api = new MesaApiUi { sessionId = Guid.NewGuid() };
            typeof(Mesa.MesaApi).GetField("cbTransport", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(api, transport);
            FieldInfo restField = typeof(Mesa.MesaApi).GetField("_requestManager", BindingFlags.Static | BindingFlags.NonPublic);
            object restBefore = restField.GetValue(null);
            restField.SetValue(null, new RolesRest());
            try
            {
                // As the New User button does: the dialog filled in and confirmed, its message closed.
                using (UsersForm form = new UsersForm(api))
                using (Timer timer = new Timer { Interval = 50 })
                {
                    Assert.NotEqual(IntPtr.Zero, Field<ListView>(form, "listViewUsers").Handle);
                    // Set on the first visible dialog so it is filled and confirmed only once;
                    // later ticks just close message boxes.
                    bool confirmed = false;
                    timer.Tick += delegate
                    {
                        // Message boxes are closed on every tick before the dialog check, so one
                        // shown after confirming can't hold the modal loop.
                        Application.OpenForms.OfType<Form_MessageBox>().ToList().ForEach(box => box.Close());
                        NewUserForm dialog = Application.OpenForms.OfType<NewUserForm>().FirstOrDefault(f => f.Visible);
                        if (dialog == null || confirmed)
                            return;
                        confirmed = true;
                        Field<UltraTextEditor>(dialog, "textboxUserName").Text = "bob";
                        Field<UltraTextEditor>(dialog, "textboxEmail").Text = "bob@example.com";
                        Field<UltraTextEditor>(dialog, "textboxPassword").Text = "secret";
                        Field<UltraTextEditor>(dialog, "textboxConfirmPassword").Text = "secret";
                        dialog.BeginInvoke((Action)(() => Call(dialog, "buttonConfirm_Click_1", dialog, EventArgs.Empty)));
                    };
                    timer.Start();
                    // The timer can only run while this call pumps messages, so confirmed being
                    // true afterwards shows the dialog was shown and answered within it.
                    Call(form, "CreateNewUser", UserCredentialsValidation.Success, "", "", false);
                    Assert.True(confirmed);
                    Assert.Equal("bob@example.com", Field<UltraTextEditor>(form, "textboxEmail").Text);
                }
            }
            finally
            {
                restField.SetValue(null, restBefore);
            }
        }

        [Fact]
        public void OkLeavesTheItemManagerOpenWithTheEditWhenTheServerRefusesToSaveIt()
        {
            // The shared schema gets one item type, 9120, named Matters, and it is cleared in
            // finally so other tests in the collection start empty.
            DataTable objects = new DataTable(MesaSchema.SYSOBJECTS);
            objects.Columns.Add("id", typeof(int));
            objects.Columns.Add("name", typeof(string));
            objects.Columns.Add("singularname", typeof(string));
            objects.Columns.Add("icon", typeof(string));
            objects.Columns.Add("showmode", typeof(int));
            objects.Columns.Add("hidemode", typeof(int));
            objects.Rows.Add(9120, "Matters", "Matter", "", 16, 0);
            MesaSchema.Instance.DSMesaSystem = new DataSet { Tables = { objects } };
            // Every request, whatever its method, is answered with an error text, so the save is
            // refused.
            RecordingServer server = new RecordingServer { Answer = r => new CBResponse { ErrorText = "The item types are being changed by another user." } };
            // The REST path grants the item manager's right; the icons come from it too (none here).
            RecordingRest rest = new RecordingRest(null);
            // Only Get_HasPermissions is given an answer here.
            rest.Answers["Get_HasPermissions"] = r => true;
            FieldInfo restField = typeof(Mesa.MesaApi).GetField("_requestManager", BindingFlags.Static | BindingFlags.NonPublic);
            // The image manager keeps its own instance field for the REST manager, so it is
            // swapped apart from the static one on MesaApi. Both are restored in finally.
            FieldInfo imageRestField = typeof(CBImageManager).GetField("_requestManager", BindingFlags.NonPublic | BindingFlags.Instance);
            object restBefore = restField.GetValue(null), imageRestBefore = imageRestField.GetValue(CBImageManager.Instance);
            restField.SetValue(null, rest);
            imageRestField.SetValue(CBImageManager.Instance, rest);
            try
            {
                using (ItemManager form = new ItemManager(server.SignedIn()))
                using (Timer timer = new Timer { Interval = 50 })
                {
                    // Closes the error box the refused save shows, so the OK handler can return.
                    timer.Tick += delegate { Application.OpenForms.OfType<Form_MessageBox>().ToList().ForEach(box => box.Close()); };
                    timer.Start();
                    // Shown so the form loads its data source before a row is edited.
                    form.Show();
                    Field<DataTable>(form, "dataSource").Rows[0]["name"] = "Cases";   // as the item's Details renames it

                    Call(form, "btnOK_Click", form, EventArgs.Empty);

                    // Exactly one request, the save, is expected. The form should stay visible and
                    // still report changes, so the refused edit isn't lost.
                    Assert.Equal(RequestMethodId.SetSaveItemChanges, Assert.Single(server.Sent).RequestMethodId);
                    Assert.True(form.Visible);
                    Assert.True(form.HasChanges);
                }
            }
            finally
            {
                restField.SetValue(null, restBefore);
                imageRestField.SetValue(CBImageManager.Instance, imageRestBefore);
                MesaSchema.Instance.Clear();
            }
        }

        [Fact]
        public void PhoneNumberReadsTheColumnsItsRowHasAndWritesThemBack()
        {
            // Only the formatted and clean number columns; the row has no extension or maskid
            // column.
            DataTable partial = new DataTable();
            partial.Columns.Add("phonevalue");
            partial.Columns.Add("phonenumber");
            // Rows.Add returns the row it added, which the constructor reads.
            PhoneNumber number = new PhoneNumber(partial.Rows.Add("(555) 123-4567", "5551234567"), null);

            Assert.Equal("(555) 123-4567", number.FormattedPhoneNumber);
            Assert.Equal("5551234567", number.CleanPhoneNumber);
            // A missing extension column is expected to read as an empty string.
            Assert.Equal("", number.Extension);

            // Clone copies the two columns without rows. Adding extension and maskid makes a table
            // with all four columns for the write-back.
            DataTable full = partial.Clone();
            full.Columns.Add("extension");
            full.Columns.Add("maskid", typeof(int));
            // NewRow gives a row not yet in the table. ToDataRow takes it by ref and is expected
            // to return true.
            DataRow row = full.NewRow();
            Assert.True(number.ToDataRow(ref row));
            // Reading the written row back is expected to give an equal number, so the write loses
            // nothing.
            Assert.Equal(number, new PhoneNumber(row, null));
        }

        [Fact]
        public void DefaultValuesSendAChosenLookupAsItsIdAndAClearedOneAsNull()
        {
            using (DefaultValueCustomization form = new DefaultValueCustomization(new MesaApiUi()))
            {
                // The table's name, 3, is the key its changes are read back by.
                DataTable values = new DataTable("3");
                values.Columns.Add("itemtype", typeof(int));
                values.Columns.Add("value", typeof(object));
                // Three rows; the third is never edited after the accept below, so it is not
                // expected among the changes.
                values.Rows.Add(101, "a");
                values.Rows.Add(102, "b");
                values.Rows.Add(103, "c");
                Field<DataSet>(form, "_allValues").Tables.Add(values);
                // Accepting marks all three rows unchanged, so only the edits below count as
                // changes.
                values.AcceptChanges();
                Guid id = Guid.NewGuid();
                // A chosen lookup, expected to be sent as its Guid.
                values.Rows[0]["value"] = new NameGuidType("Acme", id, 2);
                // A cleared lookup with an empty name and Guid.Empty, expected to be sent as
                // DBNull.
                values.Rows[1]["value"] = new NameGuidType("", Guid.Empty, 2);

                DataTable sent = ((DataSet)Call(form, "GetChanges")).Tables["3"];
                // Two of the three rows changed, so two are sent, in row order.
                Assert.Equal(2, sent.Rows.Count);
                Assert.Equal(id, sent.Rows[0]["value"]);
                Assert.Equal(DBNull.Value, sent.Rows[1]["value"]);
            }
        }

        [Theory]
        [InlineData(2, "", 1026, true)]
        [InlineData(2, "", 50, false)]
        [InlineData(2, "[3],1026", 1026, false)]
        [InlineData(3, "", 1026, false)]
        public void GlobalReplaceOffersOnlyTheRecordsOwnReplaceableFields(int fieldObjectType, string chain, int itemType, bool offered)
        {
            DataTable fields = new DataTable();
            fields.Columns.Add("objecttype", typeof(int));
            fields.Columns.Add("fieldobjecttype", typeof(int));
            fields.Columns.Add("fielditemtype", typeof(int));
            fields.Columns.Add("chain");
            // The record's own type is always 2. Field object type 2 with no chain and item type
            // 1026 is expected to be offered. Item type 50, any chain, or field object type 3 is
            // expected not to be.
            FindObject.Field field = new FindObject.Field(fields.Rows.Add(2, fieldObjectType, itemType, chain));

            using (GlobalReplace form = new GlobalReplace(new MesaApiUi()))
            {
                Assert.Equal(offered, (bool)Call(form, "ValidField", field));
            }
        }

        [Theory]
        [InlineData(typeof(DateTime), QueryBuilderOpCtrl.OperatorTypeEnum.Date)]
        [InlineData(typeof(string), QueryBuilderOpCtrl.OperatorTypeEnum.String)]
        public void QueryConditionOffersTheOperatorsOfItsFieldsKind(Type valueType, QueryBuilderOpCtrl.OperatorTypeEnum kind)
        {
            using (Form form = new Form())
            using (DataGridView grid = new DataGridView { Parent = form })
            {
                // The operator column sits at index 3, and the Field it is expected to follow sits
                // at index 2.
                grid.Columns.Add(new QueryBuilderLogColumn());
                grid.Columns.Add(new DataGridViewTextBoxColumn());
                grid.Columns.Add(new QueryBuilderFieldColumn());
                grid.Columns.Add(new QueryBuilderOpColumn());
                // A field of object type 2 and item 500 with the theory's value type; the operator
                // starts Empty.
                grid.Rows.Add("", "", new FindObject.Field(2, 500, valueType), FindObject.Operator.Empty);
                // Creates the grid's window before a cell is made current and edited.
                Assert.NotEqual(IntPtr.Zero, grid.Handle);

                grid.CurrentCell = grid.Rows[0].Cells[3];
                grid.BeginEdit(true);
                // BeginEdit creates the operator editor, whose kind is expected to be Date for
                // DateTime and String for string.
                Assert.Equal(kind, ((QueryBuilderOpCtrl)grid.EditingControl).OperatorType);
            }
        }

        /// <summary>
        /// A bare control implementing ICBControl, so the quick new form can match it by FieldId
        /// and set its Value. ItemType is always 0.
        /// </summary>
        private class NamedField : Control, ICBControl
        {
            public string FieldId { get; set; }
            public int ItemType { get { return 0; } }
            public object Value { get; set; }
        }

        [Fact]
        public void QuickNewFillsTheShownFieldsFromTheLinkedRecordAndHandsOnTheRest()
        {
            using (SolvoTro.QuickNew form = new SolvoTro.QuickNew(2, new NameGuidType("Acme", Guid.NewGuid(), 1)))
            {
                // Its FieldId matches the first copied value, which is expected to land in this
                // control.
                NamedField name = new NamedField { FieldId = "[2],1026" };
                CBTableLayout table = Field<CBTableLayout>(form, "tableCtrl");
                table.Controls.Add(name);
                CBPresenter.CopyToProcess copy = Field<CBPresenter.CopyToProcess>(form, "_copyToProcess");
                copy.Values["[2],1026"] = "Acme";
                // No control has this id, so the value is expected to be handed on through
                // MoreFieldValues.
                copy.Values["[2],150"] = "Gold";

                // Raising the loaded handler by hand splits the copied values: Acme goes to the
                // matching control and [2],150 stays as the only leftover key.
                Call(form, "OnCopyToProcessDataLoaded", copy, EventArgs.Empty);
                Assert.Equal("Acme", name.Value);
                Assert.Equal(new[] { "[2],150" }, table.MoreFieldValues.Keys);
            }
        }

        [Fact]
        public void AddFieldOffersAContactsEmailAndAddressFieldsAsDependentFields()
        {
            // A contact's fields as the schema gives them: each looks up its object (e-mail 7, address 53, phone 58).
            MesaSchema.Instance.AddField(MesaSchema.Instance.ItemCreateCustom(4, 5201, "Business E-mail", 7, 0, 0, "System.String", 0, false, false));
            MesaSchema.Instance.AddField(MesaSchema.Instance.ItemCreateCustom(4, 5202, "Home Address", 53, 0, 0, "System.String", 0, false, false));
            MesaSchema.Instance.AddField(MesaSchema.Instance.ItemCreateCustom(4, 5203, "Mobile", 58, 0, 0, "System.String", 0, false, false));
            try
            {
                // As the import wizard's Add Field opens it (CBImportWizard.AddNewField).
                using (Mesa.CBImportWizard.AddFieldForm form = new Mesa.CBImportWizard.AddFieldForm(4, new MesaApiUi()) { ShowDependantFields = true, DependantFieldsToExclude = new List<int>() })
                {
                    // Shown so the form fills its combo before it is read.
                    form.Show();
                    // Only the e-mail and address fields are expected; the phone field, looking up
                    // object 58, is not offered.
                    Assert.Equal(new[] { "Business E-mail", "Home Address" }, Field<ComboBox>(form, "cboDependant").Items.Cast<string>());
                }
            }
            finally
            {
                MesaSchema.Instance.Clear();
            }
        }
    }
}
