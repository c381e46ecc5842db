using System;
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
using Xunit;

namespace Torlaro.Tests
{
    public class ImportWizardTests
    {
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

        private static object Call(CBImportWizard wizard, string method, params object[] args)
        {
            MethodInfo info = typeof(CBImportWizard).GetMethods(Private).Single(m => m.Name == method
                && m.GetParameters().Select(p => p.ParameterType).SequenceEqual(args.Select(a => a.GetType())));
            return info.Invoke(wizard, args);
        }

        private static T Control<T>(CBImportWizard wizard, string name)
        {
            return (T)typeof(CBImportWizard).GetField(name, Private).GetValue(wizard);
        }

        /// <summary>A wizard whose import file page has the given source type and a local or server file.</summary>
        private static CBImportWizard Wizard(UploadFileType type, bool local)
        {
            var wizard = new CBImportWizard(new MesaApiUi());
            Control<UltraComboEditor>(wizard, "ultraCboImportType").Value = type;
            Control<RadioButton>(wizard, local ? "radioLocal" : "radioServer").Checked = true;
            return wizard;
        }

        [Fact]
        public void OffersTheFourSourceTypesAndReadsThePickedOne()
        {
            var combo = new UltraComboEditor();
            CBImportWizard.LoadImportTypes(combo);

            Assert.Equal(new object[] { UploadFileType.ACT, UploadFileType.CSV, UploadFileType.GoldMine, UploadFileType.DBF },
                combo.Items.Cast<ValueListItem>().Select(item => item.DataValue));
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
                Assert.Equal(next, Call(wizard, "GetNextKey", "ImportFile"));
            }
        }

        [Fact]
        public void ANewLocalFileMustExistAndIsThenUploaded()
        {
            string csv = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".csv");
            using (CBImportWizard wizard = Wizard(UploadFileType.CSV, true))
            {
                var location = Control<TextBox>(wizard, "txtFileLocation");
                location.Text = csv;
                Assert.False((bool)Call(wizard, "ValidateImportFilePage", false));

                File.WriteAllText(csv, "First Name,Email\nAda,ada@example.com\n");
                try
                {
                    Assert.True((bool)Call(wizard, "ValidateImportFilePage", false));
                    Assert.Equal("Upload", Control<Infragistics.Win.UltraWinTabControl.UltraTabControl>(wizard, "tabWizard").Tabs["ImportFile"].Tag);
                }
                finally
                {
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
                tree.DataSource = fields;
                var row = tree.FindRow(email);
                var first = new FieldExpression("Email") { DisplayName = "Email", TableName = "ImportTable" };
                var second = new FieldExpression("Work Email") { DisplayName = "Work Email", TableName = "ImportTable" };

                Call(wizard, "MapSourceField", contact, row, email, first);
                Assert.True(first.IsMapped);
                Assert.Same(email, Assert.Single(contact.FieldMappings));
                Assert.Equal("Email", email.SourceData);

                Call(wizard, "MapSourceField", contact, row, email, second);
                Assert.Same(email, Assert.Single(contact.FieldMappings));
                Assert.Equal("Work Email", email.SourceField.Field);
                Assert.Equal("Work Email", email.SourceData);
            }
        }

        [Fact]
        public void APageOfSampleDataFindsItsRowsByTheirIndexInTheWholeFile()
        {
            var table = new DataTable();
            table.Columns.Add("Email");
            table.Rows.Add("ada@example.com");
            table.Rows.Add("alan@example.com");
            var page = new ImportDataPage(table, 100, 100);

            Assert.Equal("alan@example.com", page.GetValue(101, "Email"));
            Assert.Equal(DBNull.Value, page.GetValue(1, "Email"));
            Assert.Equal(DBNull.Value, page.GetValue(101, "Phone"));
        }
    }
}
