/*
 * Tests for report recordsets built on stored queries, a report whose definition fails to load,
 * the report designer, the import wizard's mapping and save button, the phone mask editor and the
 * copy map's column headers. Helpers drive forms the way a user would: Call and Field reach
 * non-public members, Click and ClickAt raise control events directly, and WhenOpen acts on a
 * modal dialog from timer ticks while the dialog's own message loop runs. Server traffic goes to a
 * Retriever stub, to RecordingServer's signed-in API, or to a REST manager swapped into MesaApi's
 * static field; the tests that swap it put the old one back in finally. Dispose clears the static
 * schema after each test.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using FindObject;
using GartaTec;
using Mesa;
using Mesa.CBImportWizard;
using MesaUtilities;
using Torlaro.RequestResponseParameters;
using Xunit;

namespace Torlaro.Tests
{
    /// <summary>
    /// Shares the "MesaSchema" collection with the other schema-filling tests, so xUnit never runs
    /// them in parallel with each other.
    /// </summary>
    [Collection("MesaSchema")]
    public class ReportsImportMasksTests : IDisposable
    {
        /// <summary>
        /// Includes Public, so the same helpers reach both public and non-public members.
        /// </summary>
        private const BindingFlags Instance = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

        public void Dispose()
        {
            MesaSchema.Instance.Clear();
        }

        /// <summary>
        /// The overload is picked by the runtime types of the arguments; no argument may be null,
        /// since GetType is called on each one.
        /// </summary>
        private static object Call(object target, string method, params object[] args)
        {
            return target.GetType().GetMethod(method, Instance, null, args.Select(a => a.GetType()).ToArray(), null).Invoke(target, args);
        }

        private static T Field<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, Instance).GetValue(target);
        }

        /// <summary>Clicks a control as the user does: its Click event, whether or not it is enabled.</summary>
        private static void Click(Control control)
        {
            // Invoking Control.OnClick through reflection still dispatches to any override in the
            // control's own type.
            typeof(Control).GetMethod("OnClick", Instance).Invoke(control, new object[] { EventArgs.Empty });
        }

        /// <summary>Runs action while the message loop runs, once a form of type T is open (a modal dialog).</summary>
        private static Timer WhenOpen<T>(Action<T> action) where T : Form
        {
            // Polls every 50 ms on the UI thread; ticks keep firing inside a modal dialog's
            // message loop, which is what lets the action reach the dialog.
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += delegate
            {
                // Only visible forms count, so a dialog of type T that has been created but not
                // yet shown is skipped until it appears.
                T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
                if (form != null)
                {
                    // Stopped before the action runs, so a later tick cannot run the action a
                    // second time while it pumps messages or closes the dialog.
                    timer.Stop();
                    action(form);
                }
            };
            timer.Start();
            // Returned so the caller disposes it with using, which also ends the polling if the
            // dialog never opens.
            return timer;
        }

        /// <summary>The server's answers to a report's recordset, and what it was asked.</summary>
        private class Retriever : IRetrieverDataAccess
        {
            /// <summary>
            /// Find hands out this fixed id, so the test can check that the recordset later asks
            /// for exactly this search.
            /// </summary>
            public readonly Guid Search = Guid.NewGuid();
            /// <summary>
            /// Stays -1 until DataViewQueryRead is called.
            /// </summary>
            public int QueryRead = -1;
            public string FindArgs;
            public Guid RecordsetAsked = Guid.Empty;

            public string Find(string args, string filter, int pageSize, ref Guid searchid, ref int totalPages)
            {
                FindArgs = args;
                searchid = Search;
                return string.Empty;
            }

            public string DataViewQueryRead(int queryid, List<FindObject.Field> findFieldList, out List<Condition> conditions, out ActiveObjects status, out string classes)
            {
                QueryRead = queryid;
                // The stored query holds one condition with value "Smith"; the test expects that
                // value to appear in the arguments Find receives.
                conditions = new List<Condition> { new Condition(new FindObject.Field(2, 7, typeof(string)), Operator.Empty, "Smith", null, null, true) };
                status = ActiveObjects.Active;
                classes = string.Empty;
                return string.Empty;
            }

            public string ReportingGetRecordset(ref Guid recordsetID, Guid objectID, int objectType, string itemList, int startRow, int pageSize, ref DataSet dsObjects, ref int rowCount, Guid relatedTo, string parentChain, string fromLinked, Guid filterID, Guid filterID2, DateTime startDate, DateTime endDate, ActiveObjects status, string sortByArgs, string sortOrderArgs)
            {
                // Records which result set the report asked for; an empty table with an objectid
                // column is returned.
                RecordsetAsked = recordsetID;
                dsObjects = new DataSet();
                dsObjects.Tables.Add().Columns.Add("objectid", typeof(Guid));
                return string.Empty;
            }

            public string ReportingSortResults(Guid recordsetID, int objectType, string sortByArgs, string sortOrderArgs) { return string.Empty; }
            public string FindClearResults(Guid searchid) { return string.Empty; }
            public Guid GetMyContactID() { return Guid.Empty; }
            public NameGuidType MesaObjectGetNameType(Guid mesaObjId) { return null; }
        }

        [Fact]
        public void AReportOnAStoredQueryReadsTheRecordsOfTheQuerysSearch()
        {
            Retriever server = new Retriever();
            // As Report.CreateMainReportRecordSet creates it: the report's query and no result set of its own.
            VirtualRecordset recordset = (VirtualRecordset)Activator.CreateInstance(typeof(VirtualRecordset), server, 2, new List<ReportField>(), 7,
                new List<FindObject.Field>(), Guid.Empty, Guid.Empty, Guid.Empty, string.Empty, string.Empty,
                Guid.Empty, Guid.Empty, DateTime.MinValue, DateTime.MaxValue, ActiveObjects.Active, string.Empty, string.Empty);

            // Initialize reads query 7, passes its conditions to Find, and then requests the
            // recordset under the search id that Find returned.
            recordset.Initialize();

            Assert.Equal(7, server.QueryRead);
            Assert.Contains("Smith", server.FindArgs);
            Assert.Equal(server.Search, server.RecordsetAsked);
        }

        [Fact]
        public void AReportWhoseDefinitionDoesNotLoadFailsToInitializeAndStillCloses()
        {
            FieldInfo rest = typeof(Mesa.MesaApi).GetField("_requestManager", BindingFlags.Static | BindingFlags.NonPublic);
            object restBefore = rest.GetValue(null);
            // Every REST request is answered with true, so permission checks pass.
            rest.SetValue(null, new RecordingRest(true));
            try
            {
                // The server has no definition stored for the report.
                MesaApiUi api = new RecordingServer { Answer = r => r.RequestMethodId == RequestMethodId.ReportingGetDefinition ? RecordingServer.Reply(string.Empty) : null }.SignedIn();
                // Report 5 of type 2; the server answers its definition request with an empty
                // string.
                Report report = new Report(api, new ReportInfo { ReportID = 5, ObjectType = 2 });

                // With no definition, Initialize returns false, and Close must still run without
                // throwing afterwards.
                Assert.False(report.Initialize());
                report.Close();
            }
            finally
            {
                rest.SetValue(null, restBefore);
            }
        }

        /// <summary>The report designer, shown, with a new report of the Contacts type added through its New Report dialog; then the test.</summary>
        private static void WithANewContactsReport(Action<GaldaBex.ReportDesignerForm> test, int type = 2)
        {
            // The object is added before PopulatePluginMap runs, so the map is built with this
            // type included.
            MesaSchema.Instance.AddObject(new SchemaObject(type, "Contacts", "Contact", 0, 0, null, false));
            MesaSchema.Instance.PopulatePluginMap();
            // The timer starts before AddReport, so it is already polling when the New Report
            // dialog opens modally; accepting the dialog takes its default type.
            using (GaldaBex.ReportDesignerForm designer = new GaldaBex.ReportDesignerForm(new MesaApiUi()))
            using (WhenOpen<GaldaBex.NewReport>(dialog => dialog.AcceptButton.PerformClick()))
            {
                designer.Show();
                // AddReport returns true once the dialog is accepted; the test then runs while the
                // designer is still shown.
                Assert.True((bool)Call(designer, "AddReport"));
                test(designer);
            }
        }

        [Fact]
        public void TheRecordTypeOfANewReportBecomesTheReportsType()
        {
            WithANewContactsReport(designer => Assert.Equal(2, Field<ReportInfo>(designer, "_reportInfo").ObjectType));
        }

        /// <summary>The REST service as a report's data view asks for it: a contact's company's business address.</summary>
        private class LinkedAddressView : Domain.CBRestRequestManager
        {
            public LinkedAddressView() : base(new Models.UserData()) { }

            public override Domain.CBAPIResponse Request(Domain.CBAPIRequest request)
            {
                // Answers Get_DataView with one row: a field of object type 3 with item 2001,
                // placed under item 2002 on object type 4, shown as an address control.
                DataTable view = new DataTable();
                foreach (string column in new[] { "objecttype", "fieldobjecttype", "fielditemtype", "fieldparentitem", "ctrltype" })
                    view.Columns.Add(column, typeof(int));
                view.Rows.Add(4, 3, 2001, 2002, (int)ItemCtrlType.Address);
                Domain.CBAPIResponse response = new Domain.CBAPIResponse();
                // Every other method gets null as the first value; every response carries false as
                // the second value.
                response.Add(request.RequestMethod == "Get_DataView" ? new DataSet { Tables = { view } } : null);
                response.Add(false);
                return response;
            }
        }

        [Fact]
        public void TheDesignerOffersTheAddressPartsOfALinkedRecordUnderItsLink()
        {
            MesaSchema.Instance.AddField(new SchemaItem(2001, 3, "Business Address", -1));
            MesaSchema.Instance.AddField(new SchemaItem(2002, 4, "Company", 3));
            FieldInfo rest = typeof(Mesa.MesaApi).GetField("_requestManager", BindingFlags.Static | BindingFlags.NonPublic);
            object before = rest.GetValue(null);
            rest.SetValue(null, new LinkedAddressView());
            try
            {
                // The report type is 4 so the view row applies; the expected entry joins the link,
                // the address and the part, in that order.
                WithANewContactsReport(designer => Assert.Contains("Company.Business Address.Street *",
                    Field<ListBox>(designer, "lbFields").Items.Cast<object>().Select(f => f.ToString())), 4);
            }
            finally
            {
                rest.SetValue(null, before);
            }
        }

        [Fact]
        public void JustifyKeepsTheFieldsVerticalAlignment()
        {
            WithANewContactsReport(designer =>
            {
                C1.Win.C1ReportDesigner.C1ReportDesigner surface = Field<C1.Win.C1ReportDesigner.C1ReportDesigner>(designer, "_designer");
                C1.C1Report.Field field = surface.Report.Fields.Add("Name", "Name", new System.Drawing.Rectangle(0, 0, 1440, 300));
                // CenterMiddle is horizontal center with vertical middle; justify should change
                // only the horizontal half.
                field.Align = C1.C1Report.FieldAlignEnum.CenterMiddle;
                surface.SelectedFields = new[] { field };

                // Clicking the ribbon's Justify button should turn CenterMiddle into JustMiddle,
                // keeping the vertical middle.
                Call(Field<object>(designer, "rbtnTextAlignJustify"), "OnViewClick");

                Assert.Equal(C1.C1Report.FieldAlignEnum.JustMiddle, field.Align);
            });
        }

        [Fact]
        public void AnObjectLinkedToItselfStaysInTheMappingTheImportRunsWith()
        {
            using (CBImportWizard wizard = new CBImportWizard(new MesaApiUi()))
            {
                ImportObjectNew contact = new ImportObjectNew { ObjectType = 2, ObjectNumber = 1, TableName = "Contacts" };
                Field<List<ImportObjectNew>>(wizard, "objectList").Add(contact);
                // A link from the contact to itself.
                Field<List<SettingsLink>>(wizard, "linkList").Add(new SettingsLink(contact, contact));

                // The mapping must still hold that self link exactly once, with both ends being
                // the same object.
                MappingObject mapping = (MappingObject)Call(wizard, "CreateMappingObject");

                ObjectLinkNew link = Assert.Single(mapping.ObjectLinks);
                Assert.Same(contact, link.Object1);
                Assert.Same(contact, link.Object2);
            }
        }

        /// <summary>Presses and releases the left mouse button at x on a control, as a click of the user does.</summary>
        private static void ClickAt(Control control, int x)
        {
            // The click lands halfway down the control, at the x given.
            MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, x, control.Height / 2, 0);
            typeof(Control).GetMethod("OnMouseDown", Instance).Invoke(control, new object[] { e });
            // Calling OnMouseDown directly skips the window message handling that gives a pressed
            // control mouse capture, so capture is set here before the release.
            control.Capture = true;
            typeof(Control).GetMethod("OnMouseUp", Instance).Invoke(control, new object[] { e });
        }

        [Fact]
        public void TheSaveButtonSavesAndItsArrowOpensTheSettingsMenu()
        {
            using (CBImportWizard wizard = new CBImportWizard(new MesaApiUi()))
            {
                wizard.Show();
                Control save = Field<Control>(wizard, "btnSave");
                // The parent is shown so the button is visible and can be clicked.
                save.Parent.Show();
                List<string> menus = new List<string>();
                // Records the key of each menu the toolbars manager is about to drop down.
                Field<Infragistics.Win.UltraWinToolbars.UltraToolbarsManager>(wizard, "ultraToolbarsManager2").BeforeToolDropdown += (sender, e) => menus.Add(e.Tool.Key);
                int asked = 0;
                // Each time a save dialog opens it is counted and closed at once, so no file is
                // written.
                using (WhenOpen<SaveSettingsFileDialog>(dialog => { asked++; dialog.Close(); }))
                {
                    // A press near the right edge hits the arrow: the settings menu opens and no
                    // save dialog appears.
                    ClickAt(save, save.Width - 5);
                    Assert.Equal(new[] { "contextSettings" }, menus);
                    Assert.Equal(0, asked);

                    // A press near the left edge saves: one dialog opens and no further menu drops
                    // down.
                    ClickAt(save, 5);
                    Assert.Equal(1, asked);
                    Assert.Single(menus);
                }
                // Any open menu is closed before the wizard is disposed.
                Field<Infragistics.Win.UltraWinToolbars.UltraToolbarsManager>(wizard, "ultraToolbarsManager2").CloseMenus();
            }
        }

        [Fact]
        public void TheCountryAUserAddsIsInTheMaskTable()
        {
            // Signed out, the permission check of the form's load refuses ("User not logged in.").
            Exception refused = null;
            // The refusal is raised on the UI thread during Show, so it reaches
            // Application.ThreadException and is caught here instead of failing the test.
            System.Threading.ThreadExceptionEventHandler onError = (sender, e) => refused = e.Exception;
            Application.ThreadException += onError;
            try
            {
                using (MaskEditForm form = new MaskEditForm())
                {
                    form.SetApi(new MesaApiUi());
                    form.Show();
                    // The form loaded without a signed-in session, yet the Add path below still
                    // works.
                    Assert.IsType<NotLoggedInException>(refused);
                    AddFrance(form);

                    // After the add, the table holds one row: value, name, calling code, mask, and
                    // an empty last column.
                    DataRow row = Assert.Single(Field<DataTable>(form, "curValues").Rows.Cast<DataRow>());
                    Assert.Equal(new object[] { "Fr", "France", "33", "## ## ## ## ##", DBNull.Value }, row.ItemArray);
                    Assert.Equal("Fr", form.SelectedCountry);
                }
            }
            finally
            {
                // ThreadException is a static event, so the handler is removed here; otherwise it
                // would go on catching exceptions in later tests.
                Application.ThreadException -= onError;
            }
        }

        [Fact]
        public void TheCopyMapsColumnHeadersNameThePickedTypes()
        {
            MesaSchema.Instance.AddObject(new SchemaObject(2, "Contacts", "Contact", 0, 0, null, false));
            MesaSchema.Instance.AddObject(new SchemaObject(3, "Companies", "Company", 0, 0, null, false));
            // The types' images, which the image manager would ask the REST service for.
            Dictionary<int, CBTypeImage> images = Field<Dictionary<int, CBTypeImage>>(CBImageManager.Instance, "loadedImages");
            // Null entries for both types in the image cache, so the REST service is not asked for
            // their images; finally removes them.
            images[2] = images[3] = null;
            try
            {
                using (CBViews.CopyMap map = new CBViews.CopyMap())
                {
                    map.Initialize(new RecordingServer().SignedIn());
                    map.Show();
                    Infragistics.Win.UltraWinEditors.UltraComboEditor source = Field<Infragistics.Win.UltraWinEditors.UltraComboEditor>(map, "cbxSourceObjType");
                    // 1 minus the index flips it between 0 and 1, so the other of the two types is
                    // picked.
                    source.SelectedIndex = 1 - source.SelectedIndex;     // the other type picked

                    // The headers are read from VirtualTree's private inner grid.
                    DataGridView grid = (DataGridView)typeof(Infralution.Controls.VirtualTree.VirtualTree).GetField("_grid", Instance).GetValue(Field<object>(map, "gridFieldMap"));
                    // After the pick, the first column is named for the source type and the second
                    // for the target type.
                    Assert.Equal(new[] { MesaSchema.Instance.ObjectNameGet(map.GetSourceObjectType()), MesaSchema.Instance.ObjectNameGet(map.GetTargetObjectType()) },
                        grid.Columns.Cast<DataGridViewColumn>().Select(c => c.HeaderText));
                    Assert.NotEqual(map.GetSourceObjectType(), map.GetTargetObjectType());
                }
            }
            finally
            {
                images.Remove(2);
                images.Remove(3);
            }
        }

        /// <summary>Adds France through the mask editor's Add dialog, as the user does.</summary>
        private static void AddFrance(MaskEditForm form)
        {
            using (WhenOpen<AddCountryForm>(dialog =>
            {
                Field<Control>(dialog, "ultraTxtName").Text = "France";
                Field<Control>(dialog, "ultraTxtCode").Text = "33";
                Field<Control>(dialog, "ultraCboMask").Text = "## ## ## ## ##";
                // The dialog's OK handler is called directly, with the dialog itself as the
                // sender.
                Call(dialog, "ultraBtnOk_Click", dialog, EventArgs.Empty);
            }))
            {
                // The Add dialog's modal loop runs inside this click, and the timer fills in and
                // confirms the dialog from there.
                Click(Field<Control>(form, "ultraBtnAdd"));
            }
        }

        [Fact]
        public void OkSavesTheAddedMaskIntoTheServersMaskTable()
        {
            RecordingServer server = new RecordingServer();
            using (MaskEditForm form = new MaskEditForm())
            {
                form.SetApi(server.SignedIn());
                form.Show();
                AddFrance(form);
                // Cleared after the add, so only the requests sent by OK are counted.
                server.Sent.Clear();

                Click(Field<Control>(form, "ultraBtnOK"));

                CBRequest save = Assert.Single(server.Sent);
                Assert.Equal(RequestMethodId.MesaSchemaSaveSchemaChanges, save.RequestMethodId);
                // The masks go to the server as the sysmasks table inside the schema changes data
                // set.
                DataTable masks = ((DataSet)save.GetRequestParam(0)).Tables["sysmasks"];
                // The server inserts a row whose key (id) is empty and updates one that has it.
                Assert.True(masks.Columns.Contains("id"));
                DataRow row = Assert.Single(masks.Rows.Cast<DataRow>());
                // The Added state, with no id set, is what makes the server insert the row instead
                // of updating one.
                Assert.Equal(DataRowState.Added, row.RowState);
                Assert.Equal(new object[] { "Fr", "France", "33", "## ## ## ## ##" }, new[] { row["datavalue"], row["label"], row["countrycode"], row["mask"] });
            }
        }
    }
}
