/*
 * Adds a list of linked records below the generic field view. LinkedType picks forecasts when the
 * view's type is Rollup and opportunities otherwise. SetCurrentItem and RefreshMesaObject both
 * rebuild the list from CurrentItem. The create and manage commands change links through the API
 * and then rebuild the list. The CSV export writes the names exactly as the list shows them.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Mesa;
using MesaUtilities;

namespace MesaUI
{
    /// <summary>
    /// A forecast's fields and the opportunities linked to it; a rollup lists its forecasts the
    /// same way.
    /// </summary>
    public class Plugin_Forecast : Plugin_Generic
    {
        private readonly ListView lvLinked;

        public Plugin_Forecast()
        {
            DesignedForObjectType = MesaTypesBase.Forecast;
            // DesignedForObjectType is set before this list exists. Later type changes rerun
            // AddFieldRows, which disposes only field labels and value controls, so this list
            // survives them.
            lvLinked = new ListView { Dock = DockStyle.Bottom, Height = 180, View = View.Details, FullRowSelect = true };
            lvLinked.Columns.Add("Linked", 360);
            Controls.Add(lvLinked);
        }

        /// <summary>The type of the linked records: forecasts for a rollup, else opportunities.</summary>
        private int LinkedType
        {
            // For example, a view typed Rollup links forecasts, and the Forecast type set in the
            // constructor links opportunities.
            get { return DesignedForObjectType == MesaTypesBase.Rollup ? MesaTypesBase.Forecast : MesaTypesBase.Opportunity; }
        }

        public override void SetCurrentItem(Guid objectId)
        {
            base.SetCurrentItem(objectId);
            // The list is rebuilt after the base call.
            RefreshList();
        }

        public override void RefreshMesaObject()
        {
            base.RefreshMesaObject();
            RefreshList();
        }

        /// <summary>
        /// Lists the linked records again.
        /// </summary>
        public void RefreshList()
        {
            // Cleared first, so a missing record or API leaves an empty list instead of the
            // previous record's rows.
            lvLinked.Items.Clear();
            if (MesaApiUi == null || CurrentItem == Guid.Empty)
                return;
            LookupData linked = new LookupData();
            MesaApiUi.MesaObjectGetRelatedList(ref linked, LinkedType, CurrentItem);
            if (linked.NameGuidTypes == null)
                return;
            foreach (NameGuidType item in linked.NameGuidTypes)
                lvLinked.Items.Add(new ListViewItem(item.Name) { Tag = item });
        }

        /// <summary>
        /// Creates a record of the linked type under a name the user gives and links it.
        /// </summary>
        public void CreateNewOpportunity()
        {
            if (MesaApiUi == null || CurrentItem == Guid.Empty)
                return;
            using (TextInputForm inputForm = new TextInputForm())
            {
                inputForm.Title = "New " + MesaApiUi.Schema.ObjectSingularNameGet(LinkedType);
                inputForm.Directions = "Enter the name of the new record to link.";
                // A cancelled dialog or a blank name creates nothing. The name is trimmed, so "
                // Q3 Deal " becomes "Q3 Deal".
                if (inputForm.ShowDialog(this) != DialogResult.OK || inputForm.InputText.Trim().Length == 0)
                    return;
                // The new record is created already related to the current record of this view's
                // type.
                MesaApiUi.CreateNewRelated(LinkedType, inputForm.InputText.Trim(), DesignedForObjectType, CurrentItem);
            }
            RefreshList();
        }

        /// <summary>
        /// Lists every record of the linked type, checked when linked; the changed checks are
        /// linked or unlinked.
        /// </summary>
        public void ManageOpportunities()
        {
            if (MesaApiUi == null || CurrentItem == Guid.Empty)
                return;
            LookupData all = MesaApiUi.GetAllObjectsForType(LinkedType, QuickListOptions.AllItems);
            LookupData linked = new LookupData();
            MesaApiUi.MesaObjectGetRelatedList(ref linked, LinkedType, CurrentItem);

            using (Form dlg = new Form { Text = "Link " + MesaApiUi.Schema.ObjectNameGet(LinkedType), Size = new System.Drawing.Size(340, 420), StartPosition = FormStartPosition.CenterParent, ShowInTaskbar = false })
            {
                CheckedListBox lstItems = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true };
                if (all != null && all.NameGuidTypes != null)
                {
                    foreach (NameGuidType item in all.NameGuidTypes)
                        lstItems.Items.Add(item, IsLinked(linked, item.GuidId));
                }
                Button ok = new Button { Text = "OK", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
                dlg.Controls.Add(lstItems);
                dlg.Controls.Add(ok);
                // Cancel or closing the window leaves every link unchanged.
                if (dlg.ShowDialog(this) != DialogResult.OK)
                    return;

                for (int i = 0; i < lstItems.Items.Count; i++)
                {
                    NameGuidType item = (NameGuidType)lstItems.Items[i];
                    bool check = lstItems.GetItemChecked(i);
                    // Only changed rows call the API. For example, a linked row left checked makes
                    // no call, an unlinked row now checked relates with true, and a linked row now
                    // unchecked relates with false.
                    if (check != IsLinked(linked, item.GuidId))
                        MesaApiUi.MesaObjectRelate(CurrentItem, item.GuidId, check);
                }
            }
            RefreshList();
        }

        /// <summary>
        /// Linear search over the links. Null data or a null list counts as not linked.
        /// </summary>
        private static bool IsLinked(LookupData linked, Guid id)
        {
            if (linked == null || linked.NameGuidTypes == null)
                return false;
            foreach (NameGuidType item in linked.NameGuidTypes)
            {
                if (item.GuidId == id)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Writes the names of the linked records to a CSV file the user picks.
        /// </summary>
        public void ExportListToCsv()
        {
            using (SaveFileDialog dlg = new SaveFileDialog { Filter = "CSV files (*.csv)|*.csv", FileName = "Linked.csv" })
            {
                if (dlg.ShowDialog(this) != DialogResult.OK)
                    return;
                StringBuilder csv = new StringBuilder();
                csv.AppendLine("Name");
                foreach (ListViewItem item in lvLinked.Items)
                    csv.AppendLine("\"" + item.Text.Replace("\"", "\"\"") + "\"");
                // Overwrites any existing file with the chosen name.
                File.WriteAllText(dlg.FileName, csv.ToString(), Encoding.UTF8);
            }
        }
    }
}
