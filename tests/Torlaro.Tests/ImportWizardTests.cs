/*
 * UI tests for the import wizard, which reach the wizard's private members through reflection.
 * Call invokes a private instance method chosen by name and exact argument types, and Control
 * reads a private field such as a control. Wizard builds an offline wizard with a source type and
 * a local or server file already picked. WithWizard swaps MesaApi's static _requestManager for a
 * RecordingRest, signs in to a RecordingServer that answers through a given function, shows the
 * wizard and runs the test, then puts the previous manager back. WaitFor pumps Windows messages
 * until work in the background has updated the form.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.UltraWinEditors;
using Mesa;
using Mesa.CBImportWizard;
using MesaUtilities;
using Torlaro.Import;
using Torlaro.RequestResponseParameters;
using Xunit;

namespace Torlaro.Tests
{
    public class ImportWizardTests
    {
        /// <summary>
        /// Private instance members are looked up, public ones are not.
        /// </summary>
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

        private static object Call(CBImportWizard wizard, string method, params object[] args)
        {
            // Parameter types must equal the runtime types of the arguments exactly. A subclass
            // argument or a declared interface type does not match, and a null argument throws on
            // GetType. Single throws unless exactly one method matches.
            MethodInfo info = typeof(CBImportWizard).GetMethods(Private).Single(m => m.Name == method
                && m.GetParameters().Select(p => p.ParameterType).SequenceEqual(args.Select(a => a.GetType())));
            return info.Invoke(wizard, args);
        }

        private static T Control<T>(CBImportWizard wizard, string name)
        {
            // GetField returns null for an unknown name, so a misspelt control name fails with a
            // null reference.
            return (T)typeof(CBImportWizard).GetField(name, Private).GetValue(wizard);
        }

        /// <summary>A wizard whose import file page has the given source type and a local or server file.</summary>
        private static CBImportWizard Wizard(UploadFileType type, bool local)
        {
            var wizard = new CBImportWizard(new MesaApiUi());
            // Setting the combo and the radio button stands in for the user's choices on the
            // import file page.
            Control<UltraComboEditor>(wizard, "ultraCboImportType").Value = type;
            Control<RadioButton>(wizard, local ? "radioLocal" : "radioServer").Checked = true;
            return wizard;
        }

        /// <summary>Runs test on a wizard signed in to a server giving answer; the REST path grants every right.</summary>
        private static void WithWizard(Func<CBRequest, CBResponse> answer, Action<CBImportWizard> test)
        {
            // _requestManager is static and shared by every MesaApi, so it is saved here and
            // restored in finally, even when the test throws.
            FieldInfo rest = typeof(Mesa.MesaApi).GetField("_requestManager", BindingFlags.Static | BindingFlags.NonPublic);
            object restBefore = rest.GetValue(null);
            rest.SetValue(null, new RecordingRest(true));
            MesaApiUi api = new RecordingServer { Answer = answer }.SignedIn();
            try
            {
                // The wizard is disposed when the test ends, before the REST manager is restored.
                using (var wizard = new CBImportWizard(api))
                {
                    wizard.Show();
                    test(wizard);
                }
            }
            finally
            {
                rest.SetValue(null, restBefore);
            }
        }

        private static void WaitFor(Func<bool> done)
        {
            // Polls for up to 20 seconds, calling Application.DoEvents every 20 ms so that UI
            // callbacks can run. On timeout it returns silently, and the assertion after it
            // reports the failure.
            for (DateTime end = DateTime.Now.AddSeconds(20); !done() && DateTime.Now < end; )
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
        }

        [Fact]
        public void ACsvWithABlankAndARepeatedHeaderShowsTheColumnErrorsTheServerFound()
        {
            List<ImportColumnError> errors;   // as the server's SQL load checks the CSV's header row
            // The errors are computed from a header row with a blank second name and "Email" given
            // twice.
            ImportValidation.ValidateCsvColumns(new List<string> { "Name", "", "Email", "Email" }, out errors);
            // Only ImportToSQL gets a reply, carrying those column errors. Every other request is
            // answered with null.
            WithWizard(r => r.RequestMethodId == RequestMethodId.ImportToSQL ? RecordingServer.Reply(new ImportUploadResults { ColumnErrors = errors }) : null, wizard =>
            {
                // A CSV file on the server chosen, then Next.
                Control<UltraComboEditor>(wizard, "ultraCboImportType").Value = UploadFileType.CSV;
                Control<RadioButton>(wizard, "radioServer").Checked = true;
                // A server file is identified by the Guid in the text box's Tag.
                Control<TextBox>(wizard, "txtServerFile").Tag = Guid.NewGuid();
                Call(wizard, "MoveWizardForward");

                UltraTextEditor text = Control<UltraTextEditor>(wizard, "txtSchemaErrors");
                WaitFor(() => text.Text.Length > 0);
                // Columns are numbered from 1: the blank at index 1 is "Column 2", and the repeats
                // at 2 and 3 are "Columns 3 and 4". Every message ends with a line break.
                Assert.Equal("Column 2 does not have a name." + Environment.NewLine + "Columns 3 and 4 have the same name: Email." + Environment.NewLine, text.Text);
            });
        }

        [Fact]
        public void DataValidationListsTheDatesTheServerFoundInvalidAndItsDetailsLinkNamesTheirRows()
        {
            // As ImportValidation reports a column's unreadable dates.
            var error = new ImportDataError { ErrorType = ImportDataErrorType.InvalidDate, ColumnName = "Born", RecordIDs = { 3 } };
            // Only ValidateImport gets a reply: one invalid-date error for record 3.
            WithWizard(r => r.RequestMethodId == RequestMethodId.ValidateImport ? RecordingServer.Reply(new List<ImportDataError> { error }) : null, wizard =>
            {
                Call(wizard, "MoveWizard", "DataValidation");

                var rows = Control<Infragistics.Win.UltraWinDataSource.UltraDataSource>(wizard, "dataValidation").Rows;
                WaitFor(() => Control<Control>(wizard, "lblDataValidationStatus").Text == "Validation Complete");
                // The summary counts the affected rows, and a single row is reported in the
                // singular.
                Assert.Equal("1 row for the column \"Born\" has an invalid date format.", Assert.Single(rows.Cast<Infragistics.Win.UltraWinDataSource.UltraDataRow>())["Summary"]);

                // Its Details link (the third column) opens the rows in a message.
                var shown = new List<string>();
                DataGridView view = Control<Control>(wizard, "gridDataValidation").Controls.OfType<DataGridView>().Single();
                // While OnCellClick is invoked, a timer ticking every 50 ms closes every open
                // message box and records its text.
                using (Timer timer = new Timer { Interval = 50 })
                {
                    timer.Tick += delegate { Application.OpenForms.OfType<Form_MessageBox>().ToList().ForEach(box => { shown.Add(box.lblMsg.Text); box.Close(); }); };
                    timer.Start();
                    // OnCellClick is protected, so it is invoked through reflection. Cell (2, 0)
                    // is the Details link of the first row.
                    typeof(DataGridView).GetMethod("OnCellClick", Private).Invoke(view, new object[] { new DataGridViewCellEventArgs(2, 0) });
                }
                // The details message names the row by its record id, 3.
                Assert.Equal("Row 3 for column \"Born\" has an invalid date format.", Assert.Single(shown));
            });
        }

        [Fact]
        public void TheImportCustomizeAndPrintingRightsTheUsersScreenSavesPassTheImportItemManagerAndPrintMenuChecks()
        {
            // The granted XML has all four checks ticked, and the refused XML has only the export
            // check.
            string granted = UserListSortTests.SavedPermissions("ultraChkExportRights", "ultraChkImportRights", "ultraChkCustomizeRights", "ultraChkPrintingRights"), refused = UserListSortTests.SavedPermissions("ultraChkExportRights");
            FieldInfo restField = typeof(Mesa.MesaApi).GetField("_requestManager", BindingFlags.Static | BindingFlags.NonPublic);
            object restBefore = restField.GetValue(null);
            var rest = new RecordingRest(true);
            restField.SetValue(null, rest);
            try
            {
                // The request is made only to capture which right the client asks for. The rest
                // manager is restored right afterwards.
                new RecordingServer().SignedIn().Import_GetServerDataFiles(UploadFileType.CSV);
            }
            finally
            {
                restField.SetValue(null, restBefore);
            }
            // The client asks the service for a right, which reads it from the user's saved XML as MesaUtils does.
            var asked = (UserPermissions)rest.Sent.Single(r => r.RequestMethod == "Get_HasPermissions")[0];
            // HasSecurityRights checks the right the client asked for against each saved XML:
            // granted passes and refused fails.
            Assert.Equal(new[] { true, false }, new[] { granted, refused }.Select(xml => MesaUtils.HasSecurityRights(xml, asked, false)));
            // The server's import handlers and SaveItemChanges check the stored XML (SecurityHelper) for these.
            Assert.Equal(new[] { true, false }, new[] { granted, refused }.Select(xml => MesaUtils.HasSecurityRights(xml, UserPermissions.StandardUser, false)));
            Assert.Equal(new[] { true, false }, new[] { granted, refused }.Select(xml => MesaUtils.HasSecurityRights(xml, UserPermissions.ItemManagerRights, false)));
            // A record window's Print menu lists its reports for ReportPublish.
            Assert.Equal(new[] { true, false }, new[] { granted, refused }.Select(xml => MesaUtils.HasSecurityRights(xml, UserPermissions.ReportPublish, false)));
        }

        [Fact]
        public void OffersTheFourSourceTypesAndReadsThePickedOne()
        {
            var combo = new UltraComboEditor();
            // LoadImportTypes fills the combo with four types in this order and selects none.
            CBImportWizard.LoadImportTypes(combo);

            Assert.Equal(new object[] { UploadFileType.ACT, UploadFileType.CSV, UploadFileType.GoldMine, UploadFileType.DBF },
                combo.Items.Cast<ValueListItem>().Select(item => item.DataValue));
            // With nothing picked, GetImportType gives None.
            Assert.Equal(UploadFileType.None, CBImportWizard.GetImportType(combo));
            combo.Value = UploadFileType.CSV;
            Assert.Equal(UploadFileType.CSV, CBImportWizard.GetImportType(combo));
        }

        [Theory]
        [InlineData(UploadFileType.CSV, "csv")]
        [InlineData(UploadFileType.GoldMine, "dbf")]
        public void TheFileDialogAsksForTheFileOfThePickedType(UploadFileType type, string extension)
        {
            using (CBImportWizard wizard = Wizard(type, true))
            {
                // A GoldMine import asks for a dbf file.
                Assert.Equal(extension, Call(wizard, "GetImportFileExtension", type));
            }
        }

        [Theory]
        [InlineData(UploadFileType.CSV, true, "Upload")]
        [InlineData(UploadFileType.GoldMine, true, "GmineFields")]
        [InlineData(UploadFileType.GoldMine, false, "Upload")]
        public void AfterTheFilePageComesTheUploadOrForALocalGoldmineFileItsFieldsPage(UploadFileType type, bool local, string next)
        {
            using (CBImportWizard wizard = Wizard(type, local))
            {
                // Only a local GoldMine file goes through the GmineFields page. A server-side
                // GoldMine file goes straight to Upload, as a CSV does.
                Assert.Equal(next, Call(wizard, "GetNextKey", "ImportFile"));
            }
        }

        [Fact]
        public void ANewLocalFileMustExistAndIsThenUploaded()
        {
            // The temporary path is unique and does not exist yet.
            string csv = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".csv");
            using (CBImportWizard wizard = Wizard(UploadFileType.CSV, true))
            {
                var location = Control<TextBox>(wizard, "txtFileLocation");
                location.Text = csv;
                // Validation fails while the named file is missing.
                Assert.False((bool)Call(wizard, "ValidateImportFilePage", false));

                File.WriteAllText(csv, "First Name,Email\nAda,ada@example.com\n");
                try
                {
                    Assert.True((bool)Call(wizard, "ValidateImportFilePage", false));
                    // A passing validation sets the ImportFile tab's Tag to the next page key,
                    // "Upload".
                    Assert.Equal("Upload", Control<Infragistics.Win.UltraWinTabControl.UltraTabControl>(wizard, "tabWizard").Tabs["ImportFile"].Tag);
                }
                finally
                {
                    // The file is deleted even when an assertion fails.
                    File.Delete(csv);
                }
            }
        }

        [Fact]
        public void MappingAColumnToAFieldAddsTheFieldOnceAndAnotherColumnReplacesIt()
        {
            using (CBImportWizard wizard = Wizard(UploadFileType.CSV, true))
            {
                var contact = new ImportObjectNew();
                var email = new FieldMap(contact) { DisplayName = "E-mail", FieldType = 7 };
                var fields = new List_FieldMaps { email };
                var tree = Control<CustomTree>(wizard, "tvMapping");
                // MapSourceField needs the tree row bound to the field map, so the list is bound
                // before the row is looked up.
                tree.DataSource = fields;
                var row = tree.FindRow(email);
                var first = new FieldExpression("Email") { DisplayName = "Email", TableName = "ImportTable" };
                var second = new FieldExpression("Work Email") { DisplayName = "Work Email", TableName = "ImportTable" };

                Call(wizard, "MapSourceField", contact, row, email, first);
                Assert.True(first.IsMapped);
                // The first mapping adds the field map to the contact's mappings once and marks
                // the source column as mapped.
                Assert.Same(email, Assert.Single(contact.FieldMappings));
                Assert.Equal("Email", email.SourceData);

                Call(wizard, "MapSourceField", contact, row, email, second);
                // Mapping a second column to the same field replaces the source instead of adding
                // a second mapping.
                Assert.Same(email, Assert.Single(contact.FieldMappings));
                Assert.Equal("Work Email", email.SourceField.Field);
                Assert.Equal("Work Email", email.SourceData);
            }
        }

        [Fact]
        public void ALinkedTablesFieldMissingFromTheSchemaIsLeftOutOfTheDefaultMappings()
        {
            using (CBImportWizard wizard = Wizard(UploadFileType.CSV, true))
            {
                // The linked table maps its Email column to an item the schema lacks.
                var link = new ImportLink { ParentTable = new ImportDataTable(), ChildTable = new ImportDataTable() };
                // The child's only mapping uses object type 9876, which the schema does not have.
                link.ChildTable.ImportObject.FieldMappings.Add(new FieldMap { ObjectType = 9876, FieldType = 1, SourceField = new FieldExpression("Email") });
                var args = new object[] { link, string.Empty, new ImportObjectNew() };
                // The method is chosen by name and parameter count. The three arguments are kept
                // in an array so the result can be read from args[2] after the call.
                typeof(CBImportWizard).GetMethods(Private).Single(m => m.Name == "LoadDefaultChildObjects" && m.GetParameters().Length == 3).Invoke(wizard, args);

                // A mapping whose item the schema lacks is skipped, which leaves the new object
                // with no mappings.
                Assert.Empty(((ImportObjectNew)args[2]).FieldMappings);
            }
        }

        [Fact]
        public void NextOnTheFinishedImportPageClosesTheWizardWithOk()
        {
            // No settings file is mapped, so the import has nothing to send and completes at once.
            WithWizard(r => null, wizard =>
            {
                Call(wizard, "MoveWizard", "Import");
                // importComplete is a private flag that the import sets when it finishes. Next is
                // pressed only after that.
                WaitFor(() => (bool)typeof(CBImportWizard).GetField("importComplete", Private).GetValue(wizard));

                Call(wizard, "MoveWizardForward");
                // Next on the finished Import page closes the wizard with OK instead of moving to
                // another page.
                Assert.Equal(DialogResult.OK, wizard.DialogResult);
            });
        }

        [Fact]
        public void TheItemTreeShowsANewLinkedObjectBelowARowThatAlsoLinksBackToItsParent()
        {
            using (CBImportWizard wizard = Wizard(UploadFileType.CSV, true))
            {
                // Items 0 > 1 > 2 linked in a chain; item 2 links back to 1 and on to a new item 3.
                var items = Enumerable.Range(0, 4).Select(n => new ImportObjectNew { ObjectNumber = n, ObjectType = n + 1, DefaultName = "Item " + n }).ToList();
                // Setting the private lists directly builds the chain 0 > 1 > 2 > 3 without
                // loading any import settings.
                typeof(CBImportWizard).GetField("objectList", Private).SetValue(wizard, items);
                typeof(CBImportWizard).GetField("topLevelObjectList", Private).SetValue(wizard, new List<int> { 0 });
                typeof(CBImportWizard).GetField("linkList", Private).SetValue(wizard, new List<SettingsLink>
                {
                    new SettingsLink(items[0], items[1]), new SettingsLink(items[1], items[2]), new SettingsLink(items[2], items[3])
                });
                var tree = Control<CustomTree>(wizard, "tvItems");
                tree.DataSource = items;
                // Expanding rows 0 to 2 in order lets each child row be created before its own row
                // is expanded.
                for (int n = 0; n < 3; n++)
                {
                    tree.FindRow(items[n]).Expand();
                }

                Infralution.Controls.VirtualTree.Row newItem = tree.FindRow(items[3]);
                Assert.NotNull(newItem);
                // Item 3 is three levels below item 0, under item 2.
                Assert.Equal(3, newItem.Level - tree.FindRow(items[0]).Level);
            }
        }

        [Fact]
        public void APageOfSampleDataFindsItsRowsByTheirIndexInTheWholeFile()
        {
            var table = new DataTable();
            table.Columns.Add("Email");
            table.Rows.Add("ada@example.com");
            table.Rows.Add("alan@example.com");
            // The page holds the two rows of the table. The test shows that its first row stands
            // for row 100 of the whole file, so row 101 is the second row.
            var page = new ImportDataPage(table, 100, 100);

            Assert.Equal("alan@example.com", page.GetValue(101, "Email"));
            // A row outside the page, or a column the table lacks, gives DBNull.Value instead of
            // throwing.
            Assert.Equal(DBNull.Value, page.GetValue(1, "Email"));
            Assert.Equal(DBNull.Value, page.GetValue(101, "Phone"));
        }
    }
}
