using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using CBPresenter;
using FindObject;
using Infragistics.Win.UltraWinToolbars;
using Mesa;
using MesaUtilities;
using SearchType = Mesa.Search.SearchType;
using Xunit;

namespace Torlaro.Tests
{
    // These tests fill the shared MesaSchema.Instance; the collection keeps them from running beside each other.
    [Collection("MesaSchema")]
    public class MainWindowScreensTests : IDisposable
    {
        private const int Contacts = 9110, Companies = 9111, Projects = 9112;

        public MainWindowScreensTests()
        {
            // Activity (object type 2) subtypes: appointment 1, task 2 with a child call 3, e-mail 4.
            DataTable subTypes = new DataTable(MesaSchema.SYSSUBTYPES);
            subTypes.Columns.Add("objecttype", typeof(int));
            subTypes.Columns.Add("subtype", typeof(int));
            subTypes.Columns.Add("parentid", typeof(int));
            subTypes.Columns.Add("name", typeof(string));
            subTypes.Rows.Add(2, 1, 0, "Appointment");
            subTypes.Rows.Add(2, 2, 0, "Task");
            subTypes.Rows.Add(2, 3, 2, "Call");
            subTypes.Rows.Add(2, 4, 0, "E-mail");
            DataSet ds = new DataSet();
            ds.Tables.Add(subTypes);
            MesaSchema.Instance.DSMesaSystem = ds;
        }

        public void Dispose()
        {
            MesaSchema.Instance.Clear();
        }

        private static SchemaItem Field(int objectType, int itemType, string label, ItemCtrlType ctrl, string cts, int lookupType = -1)
        {
            return new SchemaItem(itemType, objectType, label, 0, lookupType, (int)ctrl, cts, false,
                string.Empty, string.Empty, string.Empty, 0, 0, false, false, string.Empty, string.Empty);
        }

        [Fact]
        public void ExplorerHistoryTabsAreOrderedByTypeName()
        {
            MesaSchema.Instance.AddObject(new SchemaObject(Contacts, "Contacts", "Contact", 0, 0, null, false));
            MesaSchema.Instance.AddObject(new SchemaObject(Companies, "Companies", "Company", 0, 0, null, false));
            MesaSchema.Instance.AddObject(new SchemaObject(Projects, "Active Projects", "Project", 0, 0, null, false));
            List<int> types = new List<int> { Contacts, Projects, Companies };
            types.Sort(new ObjectTypeNameComparer(new MesaApiUi()));
            Assert.Equal(new[] { Projects, Companies, Contacts }, types);
        }

        [Fact]
        public void QuickSearchConditionTakesTheTypedTextOrTheValidValueAndYesNoAsOneOrZero()
        {
            RibbonBarSearchMgr mgr = new RibbonBarSearchMgr(SearchType.QuickSearch) { ultraToolbarsManager = new UltraToolbarsManager() };
            TextBoxTool text = new TextBoxTool("QuickSearch_Text");
            ComboBoxTool validValues = new ComboBoxTool("QuickSearch_ValidValues");
            mgr.ultraToolbarsManager.Tools.Add(new ComboBoxTool("QuickSearch_Field"));
            mgr.ultraToolbarsManager.Tools.Add(text);
            mgr.ultraToolbarsManager.Tools.Add(validValues);
            Field field;
            Operator op;
            string value, value2, value3;

            mgr.QuickSearch_CurrentField = new Field(Contacts, 1, typeof(string));
            text.Text = "smith";
            validValues.Text = "Gold";
            mgr.Search_GetSearchInfo(SearchType.QuickSearch, out field, out op, out value, out value2, out value3);
            Assert.Equal(new object[] { OperatorType.Equals, "smith" }, new object[] { (OperatorType)op.Op, value });

            text.SharedProps.Visible = false;   // a field with valid values shows their list instead
            mgr.Search_GetSearchInfo(SearchType.QuickSearch, out field, out op, out value, out value2, out value3);
            Assert.Equal("Gold", value);

            mgr.QuickSearch_CurrentField = new Field(Contacts, 2, typeof(bool));
            validValues.Text = "Yes";
            mgr.Search_GetSearchInfo(SearchType.QuickSearch, out field, out op, out value, out value2, out value3);
            Assert.Equal(new object[] { OperatorType.Is, "1" }, new object[] { (OperatorType)op.Op, value });
        }

        private class CopyMapView : ICopyMapView
        {
            public int GetTargetObjectType() { return Companies; }
            public int GetSourceObjectType() { return Contacts; }
            public void LoadTargetObjectTypes(List<ObjectTypeInfo> objTypes, int defaultTo) { }
            public void LoadSourceObjectTypes(List<ObjectTypeInfo> objTypes, int defaultTo) { }
            public void SetColumnHeaderSource(string text) { }
            public void SetColumnHeaderTarget(string text) { }
            public void LoadGrid() { }
        }

        [Fact]
        public void CopyMapOffersOnlyTargetFieldsThatMatchTheSourceField()
        {
            MesaSchema schema = MesaSchema.Instance;
            schema.AddField(Field(Contacts, 1, "Name", ItemCtrlType.Generic, "System.String"));
            schema.AddField(Field(Contacts, 2, "Project", ItemCtrlType.Lookup, "System.Guid", Projects));
            schema.AddField(Field(Companies, 1, "Title", ItemCtrlType.Generic, "System.String"));
            schema.AddField(Field(Companies, 2, "Founded", ItemCtrlType.Generic, "System.DateTime"));
            schema.AddField(Field(Companies, 3, "Main contact", ItemCtrlType.Lookup, "System.Guid", Contacts));
            schema.AddField(Field(Companies, 4, "Lead project", ItemCtrlType.Lookup, "System.Guid", Projects));

            // No object types are listed (their icons come from the REST service): the map loads when a type is picked,
            // and without a server the saved map reads as none; the source rows are the contact itself, then its fields.
            CopyMapPresenter presenter = new CopyMapPresenter(new CopyMapView());
            presenter.Initialize(new MesaApiUi());
            presenter.TargetDidChange();
            Func<int, string[]> targetsFor = row =>
                presenter.GetTargetFields(presenter.FieldMap[row].Source).Select(f => f.FieldID).ToArray();

            string none = CBFieldInfo.Empty.FieldID;
            Assert.Equal(new[] { none, "[9111],3" }, targetsFor(0));   // the contact itself: a lookup to contacts
            Assert.Equal(new[] { none, "[9111],1" }, targetsFor(1));   // Name (text): text fields only
            Assert.Equal(new[] { none, "[9111],4" }, targetsFor(2));   // Project (lookup): lookups to projects
        }

        [Fact]
        public void UncheckingTasksInTheActivityFilterLeavesEveryOtherActivityType()
        {
            using (ActivityFilterCtrl filter = new ActivityFilterCtrl())
            {
                filter.SetMesaApi(new MesaApiUi());
                filter.Tasks = false;
                Assert.False(filter.Tasks);
                Assert.True(filter.Appointments);

                StringBuilder sb = new StringBuilder();
                filter.GetFilterSubTypes(ref sb);
                DataTable activities = new DataTable("activities");
                activities.Columns.Add("subtype", typeof(int));
                foreach (int subType in new[] { 1, 2, 3, 4 })
                    activities.Rows.Add(subType);
                DataView shown = new DataView(activities, sb.ToString(), "subtype", DataViewRowState.CurrentRows);
                Assert.Equal(new[] { 1, 4 }, shown.Cast<DataRowView>().Select(r => (int)r["subtype"]));
            }
        }

        [Fact]
        public void PlugInViewWritesOnlyModifiedControlsIncludingNestedOnesIntoTheRecord()
        {
            WinViewBase view = new WinViewBase();
            MesaControlBase name = new MesaControlBase { ItemValueType = 5, ItemValue = "typed, not changed" };
            MesaControlBase city = new MesaControlBase { ItemValueType = 6 };
            Panel panel = new Panel();
            panel.Controls.Add(city);
            view.Controls.Add(name);
            view.Controls.Add(panel);
            MesaControlMgr mgr = new MesaControlMgr(view, 2);
            mgr.PopulateControlTable(view);

            MesaObject record = new MesaObject(Guid.NewGuid(), "Ann", Contacts, 0);
            MesaObjectWorker.SetItem(ref record, 6, "Oslo");
            city.ItemValue = "Bergen";
            city.Modified = true;
            mgr.UpdateMesaObjectFromCtrls(view, ref record);

            object value;
            Assert.True(MesaObjectWorker.GetItem(record, 6, out value, null));
            Assert.Equal("Bergen", value);
            Assert.False(MesaObjectWorker.GetItem(record, 5, out value, null));
            Assert.False(city.Modified);
        }
    }
}
