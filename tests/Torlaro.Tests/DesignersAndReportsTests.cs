/*
 * Tests the form designer, the report designer and the lookup of saved subreport criteria. The
 * first four tests call designer and report helpers directly with inputs built in the test. The
 * last two register a Contacts schema object in the shared MesaSchema.Instance, show a real
 * ReportDesignerForm and drive its private AddReport, SetDirty, OpenReport, _dirty and _designer
 * members by reflection. Both clear the schema in finally so later tests start empty.
 */
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GartaTec;
using Host;
using Mesa;
using MesaUtilities;
using Xunit;

namespace Torlaro.Tests
{
    // The report designer test fills the shared MesaSchema.Instance; the collection keeps the tests from running beside each other.
    [Collection("MesaSchema")]
    public class DesignersAndReportsTests
    {
        [Theory]
        [InlineData(MesaTypesBase.Company, true)]
        [InlineData(MesaTypesBase.Activity, false)]
        [InlineData(0, false)]
        public void FormDesignerOffersOnlyPositiveTypesOutsideTheSystemList(int objectType, bool designable)
        {
            // Company is designable, while Activity and the zero type are refused.
            Assert.Equal(designable, WelnoDex.Designer.CanDesign(objectType));
        }

        [Fact]
        public void FormDesignerNamesADroppedControlAfterTheNumbersInUse()
        {
            INameCreationService names = new NameCreationService();
            var container = new Container();
            Assert.Equal("Button1", names.CreateName(container, typeof(Button)));

            // With Button2 and Button5 taken but Button1 free, the service still offers Button1
            // and does not skip past the numbers in use.
            container.Add(new Button(), "Button2");
            container.Add(new Button(), "Button5");
            Assert.Equal("Button1", names.CreateName(container, typeof(Button)));

            container.Add(new Button(), "Button1");
            // Once Button1 is taken, the name is one past the highest number in use (5 + 1 = 6),
            // even though Button3 and Button4 are free.
            Assert.Equal("Button6", names.CreateName(container, typeof(Button)));
        }

        [Fact]
        public void ReportDesignerCommonFieldIsEvaluatedOnceOnlyWhenMarked()
        {
            var report = new C1.C1Report.C1Report();
            var pages = new C1.C1Report.Field();
            GaldaBex.CommonFields.SetupField(report, pages, "Page n of m");
            // The named preset becomes a report expression joining literal text with the [Page]
            // and [Pages] values, and the field is marked Calculated.
            Assert.Equal("\"Page \" & [Page] & \" of \" & [Pages]", pages.Text);
            Assert.True(pages.Calculated);

            var created = new C1.C1Report.Field();
            GaldaBex.CommonFields.SetupField(report, created, "Date Created");
            Assert.DoesNotContain("Format", created.Text);
            // Date Created is set up without a Format call in its text and is left uncalculated,
            // so only some presets set the flag.
            Assert.False(created.Calculated);
        }

        [Fact]
        public void SubreportFindsItsSavedCriteriaByTypeAndName()
        {
            var info = new DataSet();
            DataTable rows = info.Tables.Add();
            rows.Columns.Add("objecttype", typeof(int));
            rows.Columns.Add("name", typeof(string));
            rows.Columns.Add("queryid", typeof(int));
            rows.Rows.Add(4, "Contacts", 7);
            rows.Rows.Add(3, "Companies", 9);
            var subreport = new C1.C1Report.C1Report { Tag = "3", ReportName = "Contacts" };

            SubReportInfo found;
            // A match needs both columns. Tag "3" matches the Companies row's objecttype, but the
            // name Contacts belongs to the type 4 row, so nothing is found.
            Assert.False(Report.GetSubReportInfo(info, subreport, out found));
            subreport.ReportName = "Companies";
            Assert.True(Report.GetSubReportInfo(info, subreport, out found));
            // The found entry carries that row's queryid.
            Assert.Equal(9, found.QueryID);
        }

        [Fact]
        public void AChangedReportTheServerRefusesToSaveKeepsTheDesignerOpen()
        {
            // The designer needs object type 2 in the schema and plugin map before a Contacts
            // report can be added.
            MesaSchema.Instance.AddObject(new SchemaObject(2, "Contacts", "Contact", 0, 0, null, false));
            MesaSchema.Instance.PopulatePluginMap();
            try
            {
                // The user adds a Contacts report, changes it and closes the designer, answering Yes to saving it.
                // Signed out, the user has no right to save it: the server refuses.
                using (Timer user = new Timer { Interval = 50 })
                using (GaldaBex.ReportDesignerForm designer = new GaldaBex.ReportDesignerForm(new MesaApiUi()))
                {
                    // Yes to the save question, then OK to the server's refusal.
                    user.Tick += delegate
                    {
                        // The list is copied first because setting DialogResult closes a modal
                        // form, which changes Application.OpenForms during the loop. The loading
                        // form is skipped so the timer does not close it.
                        foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(f => f.Visible && f.Modal && !(f is GaldaBex.Forms.LoadingDesigner)).ToList())
                        {
                            if (dialog is GaldaBex.NewReport)
                            {
                                // The new report dialog is accepted through its own default button
                                // instead of being given a result.
                                dialog.AcceptButton.PerformClick();
                                continue;
                            }
                            // Any other modal dialog, the save question first and then the
                            // refusal, is closed with Yes.
                            dialog.DialogResult = DialogResult.Yes;
                        }
                    };
                    user.Start();
                    designer.Show();
                    // The empty type array selects the parameterless AddReport overload. It must
                    // return true for the report to exist before it is marked changed.
                    Assert.True((bool)typeof(GaldaBex.ReportDesignerForm).GetMethod("AddReport", BindingFlags.Instance | BindingFlags.NonPublic, null, new System.Type[0], null).Invoke(designer, null));
                    typeof(GaldaBex.ReportDesignerForm).GetMethod("SetDirty", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(designer, null);

                    designer.Close();

                    // The close was cancelled: the form is still shown after the failed save.
                    Assert.True(designer.Visible);
                    // The refused save leaves the report marked as changed.
                    Assert.True((bool)typeof(GaldaBex.ReportDesignerForm).GetField("_dirty", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(designer));
                }
            }
            finally
            {
                MesaSchema.Instance.Clear();
            }
        }

        [Fact]
        public void TheFirstReportOpenedHasItsFieldsNamedForTheDesigner()
        {
            MesaSchema.Instance.AddObject(new SchemaObject(2, "Contacts", "Contact", 0, 0, null, false));
            MesaSchema.Instance.PopulatePluginMap();
            // The static request manager is swapped for a RecordingRest so the designer's requests
            // never reach a real server. The old value is put back in finally.
            FieldInfo rest = typeof(Mesa.MesaApi).GetField("_requestManager", BindingFlags.Static | BindingFlags.NonPublic);
            object restBefore = rest.GetValue(null);
            rest.SetValue(null, new RecordingRest(true));
            try
            {
                // The stored report has a label "Total:" named Field1.
                var stored = new C1.C1Report.C1Report { ReportName = "Contacts", Tag = "2" };
                stored.Fields.Add("Field1", "Total:", new System.Drawing.Rectangle(0, 0, 1440, 300));
                // The stored definition is cut from its Report element onward and wrapped in a
                // Reports root, the shape returned for a definition request.
                string xml = "<Reports>" + stored.ReportDefinition.Substring(stored.ReportDefinition.IndexOf("<Report>")) + "</Reports>";
                // Only the get definition request gets the XML. Every other request is answered
                // with null.
                MesaApiUi api = new RecordingServer { Answer = r => r.RequestMethodId == Torlaro.RequestResponseParameters.RequestMethodId.ReportingGetDefinition ? RecordingServer.Reply(xml) : null }.SignedIn();

                using (GaldaBex.ReportDesignerForm designer = new GaldaBex.ReportDesignerForm(api))
                {
                    designer.Show();
                    Assert.True((bool)typeof(GaldaBex.ReportDesignerForm).GetMethod("OpenReport", BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(ReportInfo) }, null)
                        .Invoke(designer, new object[] { new ReportInfo { ReportID = 5, ObjectType = 2 } }));

                    C1.C1Report.C1Report shown = ((C1.Win.C1ReportDesigner.C1ReportDesigner)typeof(GaldaBex.ReportDesignerForm).GetField("_designer", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(designer)).Report;
                    Assert.Equal("Contacts", shown.ReportName);
                    // The stored label Field1 with text "Total:" comes back in the designer
                    // renamed to Label Total.
                    Assert.True(shown.Fields.Contains("Label Total"));
                }
            }
            finally
            {
                // The request manager is restored before the schema is cleared, so the next test
                // sees the original static state.
                rest.SetValue(null, restBefore);
                MesaSchema.Instance.Clear();
            }
        }
    }
}
