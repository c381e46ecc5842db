/*
 * Shows an editable copy of the schema's item table in an Infragistics grid and lets a user with
 * the ManageTableColumns right switch per-item display flags through four checkbox columns, then
 * saves the edits through MesaApiUi. InitializeRow unpacks the integer showmode and hidemode cells
 * into the checkboxes, and the grid's BeforeRowUpdate handler packs them back into those cells.
 * CheckChanges pushes pending grid edits into the DataTable and enables Apply when GetChanges
 * finds rows. Save sends those rows, and LoadChanges then copies new ids back and accepts them.
 * Opening details or the form designer first forces a save through CheckForSave, and any committed
 * work sets changesMade so the form closes with DialogResult.OK.
 */
using Infragistics.Win;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinEditors;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinToolbars;
using Mesa;
using MesaUtilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using static MesaUtilities.MesaUtilsBase;
namespace MesaAdmin
{
    /// <summary>
    /// Keeps two change flags. hasChanges tracks edits in the grid's table that are not yet saved,
    /// while changesMade records that something was committed during this session and decides the
    /// closing DialogResult.
    /// </summary>
    public class ItemManager : Form
    {
        /// <summary>
        /// Set only by CheckChanges from DataTable.GetChanges and cleared by a Save that does not
        /// throw; it gates the Apply button and CheckForSave.
        /// </summary>
        private bool hasChanges;
        /// <summary>
        /// Set after a successful save, an accepted details dialog or a designer run, and never
        /// cleared, so once true the form closes with DialogResult.OK.
        /// </summary>
        private bool changesMade = false;
        /// <summary>
        /// Editable copy of the schema's item table bound to the grid; it stays null when LoadGrid
        /// finds no logged-in user with the needed right.
        /// </summary>
        private DataTable dataSource;
        private Mesa.MesaApiUi mesaApiUi;
        private Mesa.MRUFormPosition mruFormPos;
        private System.ComponentModel.IContainer components;
        private UltraGrid gridItems;
        private UltraButton btnCancel;
        private UltraButton btnOK;
        private Mesa.CBImportWizard.MesaDropDownButton dropButtonItem;
        private UltraButton btnDetails;
        private UltraToolbarsManager ultraToolbarsManager1;
        private UltraToolbarsDockArea _ItemManager_Toolbars_Dock_Area_Left;
        private UltraToolbarsDockArea _ItemManager_Toolbars_Dock_Area_Right;
        private UltraToolbarsDockArea _ItemManager_Toolbars_Dock_Area_Top;
        private UltraToolbarsDockArea _ItemManager_Toolbars_Dock_Area_Bottom;
        private Infragistics.Win.UltraWinDataSource.UltraDataSource ultraDataSource1;
        private UltraCheckEditor chkShowHidden;
        private UltraButton btnApply;
        private UltraLabel lblCheckboxes;
        private Color checkboxColumnColor = Color.FromArgb(255, 255, 192);
        /// <summary>
        /// True except while DeleteItems runs its own DeleteSelectedRows call, so
        /// gridItems_BeforeRowsDeleted lets that one delete through instead of sending it back into
        /// DeleteItems.
        /// </summary>
        private bool deletingManually = true;
        /// <summary>
        /// ShowRow can hide a row only when showmode has neither of these bits: showmode 0 or 1
        /// qualifies, 16 or 144 does not.
        /// </summary>
        private int showModeHide = 144; // Both "Use in a menu" (16) and "Use to create a copy" (128) options
        /// <summary>
        /// ShowRow needs both bits set in hidemode: 5 or 7 qualifies, while 4 alone or 1 alone does
        /// not.
        /// </summary>
        private int hideModeHide = 5; // Both "Hide linked item" (1) and "Hide search" (4)


        /// <summary>
        /// Controls are built before the API object is stored; nothing in InitializeComponent reads
        /// mesaApiUi.
        /// </summary>
        public ItemManager(Mesa.MesaApiUi mesaApiUi)
        {
            InitializeComponent();
            this.mesaApiUi = mesaApiUi;
            this.mruFormPos = new Mesa.MRUFormPosition(this, "ItemManager");
        }


        /// <summary>
        /// True if the grid holds unsaved edits or if a save, details dialog or designer run was
        /// already committed.
        /// </summary>
        public bool HasChanges
        {
            get { return hasChanges || changesMade; }
        }

        #region FORM LOAD EVENTS

        /// <summary>
        /// Restores the Show hidden items choice from the registry only when that checkbox is
        /// visible; otherwise it forces the box checked, so ShowRow never hides rows by their
        /// flags.
        /// </summary>
        private void ItemManager_Load(object sender, EventArgs e)
        {
            if (chkShowHidden.Visible)
            {
                string value = mesaApiUi.RegistryGetKeyValue("ItemManager", "ShowHiddenItems");
                chkShowHidden.Checked = MesaUtilsBase.ParseBoolean(value, true);
            }
            else
            {
                chkShowHidden.Checked = true;
            }

            // The grid must be bound before EnableButtons and CheckChanges read its selection and
            // data.
            LoadGrid();
            EnableButtons();

            // Need to call check changes before formattingaccessing the collection
            // for the first time.  Otherwise a nasty datatable exception is thrown
            // the first time the collection is accessed.
            CheckChanges();
        }


        /// <summary>
        /// Rebinds the grid to a fresh copy of the schema table, which drops any local edits.
        /// Without a logged-in user holding ManageTableColumns it does nothing and leaves
        /// dataSource as it was.
        /// </summary>
        private void LoadGrid()
        {
            if (this.mesaApiUi != null && this.mesaApiUi.LoggedIn && this.mesaApiUi.HasSecurityRights(UserPermissions.ManageTableColumns))
            {
                // We need to add a bunch of stuff to our actual table structure in order to have edit functionality.
                // So instead of binding directly to the original table, we'll copy it so we can manipulate it.
                // We also need to preserve the unique column so that when a change is made, we can compare it
                // against that column and determine what type of change was made to the table (added, changed, deleted).
                // If this table doesn't contain the unique column, these comparisons are not possible.
                this.dataSource = mesaApiUi.Schema.datTblSysObjects.Copy();
                // Clearing the key and allowing nulls lets CreateNewItem add rows whose id is
                // DBNull until a save supplies one.
                this.dataSource.PrimaryKey = null;

                foreach (DataColumn col in this.dataSource.Columns)
                {
                    col.AllowDBNull = true;
                }

                // Setting DataSource triggers the grid's InitializeLayout and InitializeRow
                // handlers below, which build the icon and checkbox cells.
                gridItems.DataSource = this.dataSource;
            }
        }


        /// <summary>
        /// Edit... needs exactly one selected row, the same condition under which
        /// GetSelectedObjectType returns a real id.
        /// </summary>
        private void EnableButtons()
        {
            btnDetails.Enabled = (gridItems.Selected.Rows.Count == 1);
        }
        #endregion


        #region GRID EVENTS

        /// <summary>
        /// Hides every bound column except six, styles the layout, then sets up the icon column and
        /// four checkbox columns through InfragisticsWork.CreateColumn and gives the checkbox
        /// columns one shared width.
        /// </summary>
        private void gridItems_InitializeLayout(object sender, InitializeLayoutEventArgs e)
        {
            UltraGridBand band = e.Layout.Bands[0];

            // We don't use every column so hide the ones we don't want
            UltraGridColumn col = null;
            // Columns named in the list keep their visibility. Every other column, including id,
            // icon, showmode and hidemode, is hidden but still readable from code through
            // row.Cells.
            for (int i = 0; i < band.Columns.Count; i++)
            {
                col = band.Columns[i];
                switch (col.Key)
                {
                    case "image":
                    case "name":
                    case "shownew":
                    case "showlinknew":
                    case "hidelinkeditem":
                    case "hidesearch":
                        break;
                    default:
                        col.Hidden = true;
                        break;
                }
            }

            gridItems.DrawFilter = new NoFocusRectDrawFilter();

            band.ColHeaderLines = 2;
            e.Layout.Appearance.BackColor = Color.White;
            e.Layout.AutoFitStyle = AutoFitStyle.ResizeAllColumns;
            e.Layout.Override.CellAppearance.BorderColor = Color.White;
            // Clicking selects whole rows, which GetSelectedObjectType, GetSelectedImageKey and
            // the toolbar handlers rely on when they read Selected.Rows.
            e.Layout.Override.CellClickAction = CellClickAction.RowSelect;
            e.Layout.Override.HeaderClickAction = HeaderClickAction.SortMulti;
            e.Layout.Override.RowSelectors = DefaultableBoolean.False;
            e.Layout.Override.SelectedRowAppearance.BorderColor = SystemColors.Highlight;
            e.Layout.ScrollBounds = ScrollBounds.ScrollToLastItem;
            e.Layout.ScrollStyle = ScrollStyle.Immediate;


            // Icon column
            col = InfragisticsWork.CreateColumn(band, "image", "Icon");
            // The icon column is fixed at 48 pixels, matching the 48-pixel row height that
            // InitializeRow sets.
            col.DataType = typeof(System.Drawing.Image);
            col.Header.VisiblePosition = 1;
            col.CellClickAction = CellClickAction.RowSelect;
            col.AutoSizeMode = ColumnAutoSizeMode.None;
            col.Width = 48;
            col.MaxWidth = 48;
            col.MinWidth = 48;

            // The block runs only when GetBandColumn returns true; col then holds the name column.
            if (InfragisticsWork.GetBandColumn(band, "name", ref col))
            {
                col.CellActivation = Activation.NoEdit;
                col.Header.Caption = "Name"; // They're pluralized in the table on purpose, but I don't like it.
                col.Header.VisiblePosition = 2;
                col.CellAppearance.TextVAlign = VAlign.Middle;
                col.CellClickAction = CellClickAction.RowSelect;
                col.SortIndicator = SortIndicator.None;
            }
            

            // Show on menu checkbox
            col = InfragisticsWork.CreateColumn(band, "shownew", "New Menu");
            // Each checkbox column is typed bool, and SetCheckboxColWidths picks columns by that
            // type, so these settings must come before its call.
            col.DataType = typeof(bool);
            col.CellActivation = Activation.ActivateOnly;
            col.CellAppearance.BackColor = this.checkboxColumnColor;
            col.CellAppearance.BorderColor = SystemColors.ActiveBorder;

            // Show in copy menu checkbox
            col = InfragisticsWork.CreateColumn(band, "showlinknew", "Copy to");
            col.DataType = typeof(bool);
            col.CellActivation = Activation.ActivateOnly;
            col.CellAppearance.BackColor = this.checkboxColumnColor;
            col.CellAppearance.BorderColor = this.checkboxColumnColor;

            // Hide linked item checkbox
            string str = "Linked Items";
            col = InfragisticsWork.CreateColumn(band, "hidelinkeditem", str);
            col.DataType = typeof(bool);
            col.CellActivation = Activation.ActivateOnly;
            col.CellAppearance.BackColor = this.checkboxColumnColor;
            col.CellAppearance.BorderColor = this.checkboxColumnColor;

           // Show in search
            col = InfragisticsWork.CreateColumn(band, "hidesearch", "Search");
            col.DataType = typeof(bool);
            col.CellActivation = Activation.ActivateOnly;
            col.CellAppearance.BackColor = this.checkboxColumnColor;
            col.CellAppearance.BorderColor = this.checkboxColumnColor;

            // Runs last so all four checkbox columns exist with their final captions and bool
            // type.
            SetCheckboxColWidths();

            // Don't let the user resize the columns
            gridItems.DisplayLayout.Override.AllowColSizing = AllowColSizing.None;
        }

        /// <summary>
        /// Packs the four checkbox cells back into the integer showmode and hidemode cells before
        /// the row is written to the table. Search and Linked Items are inverted: an unchecked box
        /// adds its hide bit. For example, New Menu on, Copy to off, Search on and Linked Items off
        /// give showmode 16 and hidemode 1.
        /// </summary>
        private void gridItems_BeforeRowUpdate(object sender, CancelableRowEventArgs e)
        {
            int hidemode = 0;
            int showmode = 0;

            if (ParseBoolean(e.Row.Cells["shownew"].Value, false))
                showmode += 16; // HIX_ADMIN_MENU
            if (ParseBoolean(e.Row.Cells["showlinknew"].Value, false))
                showmode += 128; // HIX_ADMIN_COPYMENU
            if (!ParseBoolean(e.Row.Cells["hidesearch"].Value, false))
                hidemode += 4; // HIX_ADMIN_SEARCH
            if (!ParseBoolean(e.Row.Cells["hidelinkeditem"].Value, false))
                hidemode++; // HIX_ADMIN_LINKED

            if (showmode > 0)
                e.Row.Cells["showmode"].Value = showmode;
            else
                e.Row.Cells["showmode"].Value = System.DBNull.Value;

            if (hidemode > 0)
                e.Row.Cells["hidemode"].Value = hidemode;
            else
                e.Row.Cells["hidemode"].Value = System.DBNull.Value;

            // Passing false re-runs only ShowRow with the new flags, so the row's visibility
            // follows the edit without the checkbox cells being reset.
            InitializeRow(e.Row, false);
        }


        private void gridItems_AfterRowUpdate(object sender, RowEventArgs e)
        {
            // Huge memory leak.  This conversion code comes from the help file for the UltraWinGrid.
            // I guess they never tested it against more than 5 rows.  It gets hit everytime the data is
            // refreshed, so if you've already made changes to the grid without saving, any further changes
            // (like setting the icon, or changing another checkbox) causes a memory leak equal to the total
            // number of rows times the number of columns without this code.  Fortunately, the AcceptChanges
            // call on unchanged rows is non-invasive and doesn't cause the grid to refresh the row, so it works.
            DataRowView drView = e.Row.ListObject as DataRowView;

            if (drView != null)
            {
                // For rows that are modified, via a typing change or change to a checkbox, we need to revert the
                // cells back to their original values so just colors change, not the actual values.  Used to be if
                // you were working on a blank grid and unchecked a checkbox it would mark all the cells in the row
                // as changed, which is not the case.  This is a workaround around DataTable's inability to dump
                // changes after they've been made.
                DataRow dr = drView.Row;
                // Added rows have no Original version and Deleted rows have no Current one, so
                // only Modified rows are compared.
                if (dr.RowState == DataRowState.Modified)
                {
                    bool changes = false;

                    // Stops at the first column whose current value differs from the original. If
                    // none differs, AcceptChanges marks the row Unchanged so it drops out of
                    // GetChanges. For example, checking and then unchecking the same box restores
                    // the loaded hidemode, and CheckChanges then sees no change.
                    for (int i = 0; i < dr.ItemArray.Length; i++)
                    {
                        changes = !object.Equals(dr[i], dr[i, DataRowVersion.Original]);

                        if (changes)
                            break;
                    }

                    if (changes == false)
                        dr.AcceptChanges();
                }
            }
        }


        /// <summary>
        /// Only the first pass for a row unpacks the flags into the checkboxes and loads the image.
        /// Later passes are skipped, so edited checkbox cells are not overwritten from the stored
        /// integers.
        /// </summary>
        private void gridItems_InitializeRow(object sender, InitializeRowEventArgs e)
        {
            if (!e.ReInitialize)
            {
                InitializeRow(e.Row, true);
            }
        }


        private void gridItems_AfterSelectChange(object sender, AfterSelectChangeEventArgs e)
        {
            EnableButtons();
        }


        /// <summary>
        /// Toggles a checkbox cell when the mouse is released over its check indicator, then
        /// commits through CheckChanges so BeforeRowUpdate repacks the flags.
        /// </summary>
        private void gridItems_MouseUp(object sender, MouseEventArgs e)
        {
        // We don't want to get these events when we're not on the image part of the cell (or the checkbox part)
            UltraGridCell cell;

            // This should be the image part of the [checkbox] part of the cell
            if (this.CheckBoxWasClicked(out cell) == true)
            {
                // If it's activation is false, the cell is not editable, so scroll to the edit column and set the edit mode
                if (cell.Activation == Activation.AllowEdit)
                {
                    // Only cells whose own Activation is AllowEdit toggle, so the cells that
                    // ShowRow sets to Disabled for ids 2 and 16 stay unchanged.
                    cell.Value = !(bool)cell.Value;
                    CheckChanges();
                }
            }
        }


        /// <summary>
        /// Gives every visible bool column the same fixed width, taken from the column whose
        /// caption has the longest single line in characters. With the captions New Menu, Copy to,
        /// Linked Items and Search, Linked Items is longest at 12 characters, so its auto-sized
        /// width becomes the minimum and maximum for all four.
        /// </summary>
        private void SetCheckboxColWidths()
        {
            int maxWidth = 0;
            String longestColHeader = string.Empty;
            String[] split = 
            { 
                System.Environment.NewLine 
            };

            // Get the widest of the column headers so we can set them all to the same width.
            UltraGridColumn col;
            for (int i = 0; i < gridItems.DisplayLayout.Bands[0].Columns.Count; i++)
            {
                col = gridItems.DisplayLayout.Bands[0].Columns[i];

                if ((col.Hidden == true) || (col.DataType != typeof(bool)))
                    continue;

                // First capture the single longest row in each column because our longest header could contain words split by a new line
                string[] headerLines = col.Header.Caption.Split(split, StringSplitOptions.RemoveEmptyEntries);

                foreach(string headerLine in headerLines)
                {
                    if (headerLine.Length > longestColHeader.Length)
                    {
                        // A column is auto-sized only when one of its caption lines beats the
                        // longest line so far, and maxWidth keeps that column's resulting width;
                        // on a tie the earlier column wins.
                        col.PerformAutoResize(PerformAutoSizeType.None);
                        longestColHeader = headerLine;
                        maxWidth = col.Width;
                    }
                }
            }

            // Now loop through again and set the max and min width of each checkbox column to the higher of the two
            for (int i = 0; i < gridItems.DisplayLayout.Bands[0].Columns.Count; i++)
            {
                col = gridItems.DisplayLayout.Bands[0].Columns[i];

                if ((col.Hidden == true) || (col.DataType != typeof(bool)))
                    continue;
                // If no visible bool column exists, maxWidth stays 0 and this loop finds nothing
                // to set.
                col.MaxWidth = maxWidth;
                col.MinWidth = maxWidth;
            }
        }
        #endregion


        #region CHECKBOX CLICKING METHODS

        /// <summary>
        /// Overload for callers that need only the yes or no answer and not the cell.
        /// </summary>
        private bool CheckBoxWasClicked()
        {
            UltraGridCell cell;
            return CheckBoxWasClicked(out cell);
        }

        /// <summary>
        /// Uses the element the mouse last entered rather than a click position. It returns true
        /// only when that element belongs to a cell with a CheckEditor and is, or sits inside, a
        /// CheckIndicatorUIElement. cell is set whenever a cell is found, even when the result is
        /// false.
        /// </summary>
        private bool CheckBoxWasClicked(out UltraGridCell cell)
        {
            cell = null;
            UIElement element = gridItems.DisplayLayout.UIElement.LastElementEntered;

            if (element == null)
                return false;

            cell = element.GetContext(typeof(UltraGridCell)) as UltraGridCell;

            if (cell == null)
                return false;

            // Make sure the cell has a checkbox
            if (!(cell.EditorResolved is CheckEditor))
                return false;

            // Make sure we clicked on the checkbox
            CheckIndicatorUIElement checkUIElem = element as CheckIndicatorUIElement;

            if (checkUIElem == null)
                checkUIElem = element.GetAncestor(typeof(CheckIndicatorUIElement)) as CheckIndicatorUIElement;

            return (checkUIElem != null);
        }
        #endregion


        #region GRID MANIPULATION METHODS

        /// <summary>
        /// Reads the stored flag integers. On the first pass it also unpacks them into the four
        /// checkbox cells, loads the icon and sets the row height; on every pass it applies
        /// visibility through ShowRow. For example, showmode 144 with hidemode 0 checks all four
        /// boxes.
        /// </summary>
        private void InitializeRow(UltraGridRow row, bool firstInitialization)
        {
            int showMode = ParseInteger(row.Cells["showmode"].Value, 0);
            int hideMode = ParseInteger(row.Cells["hidemode"].Value, 0);

            if (firstInitialization)
            {
                row.Cells["shownew"].Value = ((showMode & 16) > 0);
                row.Cells["showlinknew"].Value = ((showMode & 128) > 0);
                row.Cells["hidesearch"].Value = ((hideMode & 4) == 0);
                row.Cells["hidelinkeditem"].Value = ((hideMode & 1) == 0);
                SetImage(ref row);
                row.Height = 48;
            }

            ShowRow(ref row, showMode, hideMode);
        }




        /// <summary>
        /// Picks the row's icon in this order: by a positive id, then by the icon key, then the
        /// default image. A null result leaves the image cell unchanged, and new rows with a DBNull
        /// id take the key path.
        /// </summary>
        private void SetImage(ref UltraGridRow row)
        {
            if (row != null)
            {
                System.Drawing.Image img = null;
                int id = ParseInteger(row.Cells["id"].Value, 0);

                if (id > 0)
                {
                    img = this.mesaApiUi.ImageManager.GetImage(id, ImageSize.Small);
                }
                else
                {
                    string key = ParseString(row.Cells["icon"].Value);

                    if (!string.IsNullOrEmpty(key))
                    {
                        img = this.mesaApiUi.ImageManager.GetImage(key, ImageSize.Small);
                    }
                    else
                    {
                        img = this.mesaApiUi.ImageManager.GetDefaultImage(ImageSize.Small);
                    }
                }

                if (img != null)
                {
                    row.Cells["image"].Value = img;
                }
            }
        }


        /// <summary>
        /// Hides ids 5, 7, 49, 53 and 58 whatever their flags. Any other row is hidden only when
        /// Show hidden items is unchecked, showmode has neither bit of showModeHide and hidemode
        /// has both bits of hideModeHide. For ids 2 and 16 that stay visible, both show checkboxes
        /// are forced off and disabled.
        /// </summary>
        private void ShowRow(ref UltraGridRow row, int showMode, int hideMode)
        {
            if (row != null)
            {
                int id = ParseInteger(row.Cells["id"].Value, 0);

                switch (id)
                {
                    case 5:
                    case 7:
                    case 49:
                    case 53:
                    case 58:
                        row.Hidden = true;
                        break;

                    default:

                        // For example, with the box unchecked, showmode 0 with hidemode 5 hides
                        // the row, while hidemode 4 keeps it shown.
                        if (this.chkShowHidden.Checked == false
                            && ((showMode & this.showModeHide) == 0)
                            && ((hideMode & this.hideModeHide) == this.hideModeHide))
                        {
                            // row not visible
                            row.Hidden = true;
                        }
                        else if (id == 2 || id == 16)
                        {
                            // With these cells forced to false, the next BeforeRowUpdate for such
                            // a row adds no show bits from them.
                            row.Cells["shownew"].Value = false;
                            row.Cells["shownew"].Activation = Activation.Disabled;
                            row.Cells["showlinknew"].Value = false;
                            row.Cells["showlinknew"].Activation = Activation.Disabled;
                        }

                        break;
                }
            }
        }


        private void btnDetails_Click(object sender, EventArgs e)
        {
            OpenItemDetails();
        }


        private void gridItems_DoubleClickRow(object sender, DoubleClickRowEventArgs e)
        {
            // We don't want to launch the system manager or the editor when we've double clicked on a checkbox
            if (this.CheckBoxWasClicked() == false)
                OpenItemDetails();
        }


        /// <summary>
        /// Requires a table with no pending edits, or one just saved through CheckForSave, then
        /// opens the system manager on the selected row's id. A selection other than one row gives
        /// 0 and opens nothing.
        /// </summary>
        private void OpenItemDetails()
        {
            if (CheckForSave() == true)
            {
                int otype = this.GetSelectedObjectType();

                if (otype > 0)
                {
                    Mesa.MesaSystemManager mesaSysAdmin = new Mesa.MesaSystemManager(ref this.mesaApiUi);
                    mesaSysAdmin.InitialObjectType = otype;

                    if (mesaSysAdmin.ShowDialog(this) == DialogResult.OK)
                    {
                        // Applying the new changes dump the current form's changes since it reloads itself anyway.
                        // So to fix this, always reload the grid if the edit screen was changed.
                        changesMade = true;
                        // The image manager is cleared before LoadGrid, whose InitializeRow calls
                        // go back to it for every icon.
                        mesaApiUi.ImageManager.Clear();
                        this.LoadGrid();
                    }
                }
            }
        }


        /// <summary>
        /// Returns the single selected row's id, or 0 when no rows or several rows are selected.
        /// </summary>
        private int GetSelectedObjectType()
        {
            int otype = 0;

            if (gridItems.Selected.Rows.Count == 1)
            {
                otype = ParseInteger(gridItems.Selected.Rows[0].Cells["id"].Value, 0);
            }

            return otype;
        }


        /// <summary>
        /// Returns the selected row's icon key, falling back to its id as text when the key is
        /// empty; it returns an empty string unless exactly one row is selected.
        /// </summary>
        private string GetSelectedImageKey()
        {
            string str = string.Empty;

            if (gridItems.Selected.Rows.Count == 1)
            {
                UltraGridRow row = gridItems.Selected.Rows[0];
                str = ParseString(row.Cells["icon"].Value);

                if (string.IsNullOrEmpty(str))
                {
                    str = ParseString(row.Cells["id"].Value);
                }
            }

            return str;
        }

        /// <summary>
        /// Adds a row built from AddObjectForm with a DBNull id, re-sorts, and selects the new row;
        /// LoadChanges fills in the id after a save.
        /// </summary>
        private void CreateNewItem()
        {
            AddObjectForm add = new AddObjectForm(false, this.mesaApiUi);

            if (add.ShowDialog(this) == DialogResult.OK)
            {
                DataRow dr = dataSource.NewRow();

                dr["id"] = DBNull.Value;
                dr["name"] = add.NamePlural;
                dr["singularname"] = add.NameSingular;
                dr["hidemode"] = add.HideMode;
                dr["showmode"] = add.ShowMode;
                dr["icon"] = add.ImageKey;
                dr["trackdeletion"] = add.TrackDeletion;
                dataSource.Rows.Add(dr);
                gridItems.DisplayLayout.Bands[0].SortedColumns.RefreshSort(true);
                // The new row is last in the DataTable, so its list index is Count - 1 wherever
                // the sort places it on screen.
                UltraGridRow row = gridItems.Rows.GetRowWithListIndex(gridItems.Rows.Count - 1);
                gridItems.Selected.Rows.Clear();
                row.Selected = true;
                row.Activate();
            }
        }


        /// <summary>
        /// Opens the picker on the selected row's type and current key; a key chosen in the picker
        /// updates the row through SetImage(string).
        /// </summary>
        private void SetIcon()
        {
            ImagePicker ip = new ImagePicker(GetSelectedObjectType());
            ip.ImageId = this.GetSelectedImageKey();

            if (ip.ShowDialog(this) == DialogResult.OK)
            {
                this.SetImage(ip.ImageId);
            }
        }


        /// <summary>
        /// Ignores an empty key or a selection other than one row. The preview image comes from
        /// CBImageManager.GetEmbeddedImage, and CheckChanges commits the icon edit so Apply
        /// reflects it.
        /// </summary>
        private void SetImage(string imageKey)
        {
            if (!string.IsNullOrEmpty(imageKey)
                && (gridItems.Selected.Rows.Count == 1))
            {
                UltraGridRow row = gridItems.Selected.Rows[0];
                row.Cells["icon"].Value = imageKey;
                row.Cells["image"].Value = CBImageManager.GetEmbeddedImage(imageKey, ImageSize.Small);
                CheckChanges();
            }
        }


        /// <summary>
        /// Follows the same save-first pattern as OpenItemDetails. Only a positive id that
        /// Designer.CanDesign accepts is opened, and a true result sets changesMade without
        /// reloading the grid.
        /// </summary>
        private void OpenFormDesigner()
        {
            if (CheckForSave() == true)
            {
                int otype = this.GetSelectedObjectType();

                if ((otype > 0) && (WelnoDex.Designer.CanDesign(otype) == true))
                {
                    WelnoDex.Designer designer = new WelnoDex.Designer(this.mesaApiUi);

                    if (designer.LaunchDesigner(this, otype))
                    {
                        changesMade = true;
                    }
                }
            }
        }


        /// <summary>
        /// Walks the selection backwards, deselecting rows whose type cannot be deleted (id 0
        /// always counts as deletable), then asks once and deletes what remains selected. For
        /// example, with three rows selected and one protected, that row is deselected,
        /// rowsDisplayed is 2, and the prompt gives the count instead of a name.
        /// </summary>
        private void DeleteItems()
        {
            if (gridItems.Selected.Rows.Count > 0)
            {
                string itemText = string.Empty;
                int rowsDisplayed = 0;
                int otype = 0;

                for (int i = gridItems.Selected.Rows.Count - 1; i >= 0; i--)
                {
                    UltraGridRow row = gridItems.Selected.Rows[i];
                    otype = ParseInteger(row.Cells["id"].Value, 0);

                    if ((otype == 0)
                        || (MesaSchema.Instance.ObjectCanBeDeleted(otype) == true))
                    {
                        // Only show a message for very first item to be deleted
                        rowsDisplayed++;

                        // Because the loop runs backwards, a prompt with a single name uses the
                        // last selected deletable row; any second deletable row clears itemText
                        // again.
                        if (rowsDisplayed == 1)
                        {
                            // These are used later in displaying the item name, but the name displayed is
                            // dependent on how many items are actually displayed in the list here.  If more
                            // than one item is selected, the name shows only "x items"
                            itemText = ParseString(row.Cells["name"].Value);
                        }
                        else
                        {
                            itemText = string.Empty;
                        }
                    }
                    else
                    {
                        row.Selected = false;
                    }
                }

                if (rowsDisplayed > 0)
                {
                    string warningMsg = string.Empty;

                    if (rowsDisplayed == 1)
                    {
                        warningMsg = String.Format("Are you sure you want to delete all {0} from Torlaro?  This will permanently delete all data and information associated with {0}.", itemText.ToLower());
                    }
                    else
                    {
                        warningMsg = String.Format("Are you sure you want to delete the {0} items from Torlaro?  This will permanently delete all data and information associated with them.", rowsDisplayed);
                    }

                    if (MesaUtils.ShowMsgBoxQuestionYesNo(warningMsg) == DialogResult.Yes)
                    {
                        // If we don't do this, the row deleting event that gets called will cause a second prompt.
                        // We have to use our own confirmation because by the time the row deleting event is called
                        // we can't optionally stop it since we've lost the image and other properties in the row
                        // since the row no longer exists.
                        deletingManually = false;
                        gridItems.DeleteSelectedRows(false);
                        // Restored right after the delete, so deletes the grid starts later go
                        // through DeleteItems again.
                        deletingManually = true;
                        // Deleted rows that came from the loaded table stay in it as Deleted until
                        // saved, so GetChanges picks them up and Apply turns on.
                        CheckChanges();
                    }
                }
            }
        }


        /// <summary>
        /// Unchecks all four boxes on every selected row after one confirmation, then commits each
        /// row. Through BeforeRowUpdate that gives showmode DBNull and hidemode 5, exactly the
        /// pattern ShowRow hides when Show hidden items is unchecked.
        /// </summary>
        private void HideItems()
        {
            if (gridItems.Selected.Rows.Count > 0)
            {
                string warningMsg = string.Empty;

                if (gridItems.Selected.Rows.Count == 1)
                {
                    UltraGridRow row = gridItems.Selected.Rows[0];
                    string itemText = ParseString(row.Cells["name"].Value).ToLower();

                    warningMsg = String.Format("Are you sure you would like to hide all {0} in Torlaro?", itemText);
                }
                else
                {
                    warningMsg = String.Format("Are you sure you would like to hide the {0} items in Torlaro?", gridItems.Selected.Rows.Count);
                }

                if (MesaUtils.ShowMsgBoxQuestionYesNo(warningMsg) == DialogResult.Yes)
                {
                    for (int i = gridItems.Selected.Rows.Count - 1; i >= 0; i--)
                    {
                        UltraGridRow row = gridItems.Selected.Rows[i];
                        row.Cells["shownew"].Value = false;
                        row.Cells["showlinknew"].Value = false;
                        row.Cells["hidesearch"].Value = false;
                        row.Cells["hidelinkeditem"].Value = false;

                        // Change the underlying data table
                        row.Update();

                        // Change the look of the selected row immediately
                        this.InitializeRow(row, false);
                    }

                    CheckChanges();
                }
            }
        }


        /// <summary>
        /// Returns true as soon as one selected row has id 0 or a type MesaSchema allows deleting;
        /// an empty selection returns false.
        /// </summary>
        private bool CanDeleteAnyItems()
        {
            int otype = 0;

            for (int i = 0; i < gridItems.Selected.Rows.Count; i++)
            {
                otype = ParseInteger(gridItems.Selected.Rows[i].Cells["id"].Value, 0);

                if ((otype == 0)
                    || (MesaSchema.Instance.ObjectCanBeDeleted(otype) == true))
                {
                    return true;
                }
            }

            return false;
        }
        #endregion
        
        #region TOOLBAR EVENTS
        /// <summary>
        /// Enables the shared menu's items each time it drops down, based on the current selection,
        /// and switches the Hide and Delete captions between singular and plural.
        /// </summary>
        private void ultraToolbarsManager1_BeforeToolDropdown(object sender, BeforeToolDropdownEventArgs e)
        {
            if (e.Tool.Key == "PopupMenuTool1")
            {
                int selectedRows = gridItems.Selected.Rows.Count;
                int otype = this.GetSelectedObjectType();
                bool canDelete = this.CanDeleteAnyItems();
                
                // && binds tighter than ||, so this is true either for one selected row with id 0
                // or whenever CanDesign accepts the selected type; OpenFormDesigner still requires
                // a positive id.
                bool canEditForm = ((otype == 0) && (selectedRows == 1)
                                    || (WelnoDex.Designer.CanDesign(otype) == true));

                ultraToolbarsManager1.Tools["Set Icon"].SharedProps.Enabled = (selectedRows == 1);
                ultraToolbarsManager1.Tools["Details"].SharedProps.Enabled = (selectedRows == 1);
                ultraToolbarsManager1.Tools["Design"].SharedProps.Enabled = canEditForm;
                ultraToolbarsManager1.Tools["Hide"].SharedProps.Enabled = (selectedRows > 0);
                ultraToolbarsManager1.Tools["Delete"].SharedProps.Enabled = canDelete;
                ultraToolbarsManager1.Tools["Hide"].SharedProps.Caption = "Hide Items";
                ultraToolbarsManager1.Tools["Delete"].SharedProps.Caption = "Delete Items";

                if (selectedRows == 1)
                {
                    ultraToolbarsManager1.Tools["Hide"].SharedProps.Caption = "Hide Item";
                    ultraToolbarsManager1.Tools["Delete"].SharedProps.Caption = "Delete Item";
                }
            }
        }


        /// <summary>
        /// Routes each menu key to its action; any other key does nothing.
        /// </summary>
        private void ultraToolbarsManager1_ToolClick(object sender, ToolClickEventArgs e)
        {
            switch (e.Tool.Key)
            {
                case "New":
                    this.CreateNewItem();
                    break;
                case "Set Icon":
                    this.SetIcon();
                    break;
                case "Details":
                    this.OpenItemDetails();
                    break;
                case "Design":
                    this.OpenFormDesigner();
                    break;
                case "Hide":
                    this.HideItems();
                    break;
                case "Delete":
                    this.DeleteItems();
                    break;
            }
        }
        #endregion
        
        #region CHECKBOX EVENTS

        /// <summary>
        /// Re-applies ShowRow to every row with the new setting; passing false leaves the checkbox
        /// cells as edited.
        /// </summary>
        private void chkShowHidden_CheckedChanged(object sender, EventArgs e)
        {
            for (int i = gridItems.Rows.Count - 1; i >= 0; i--)
            {
                InitializeRow(gridItems.Rows[i], false);
            }
        }
        #endregion

        #region FORM'S SAVE METHODS

        /// <summary>
        /// UpdateData commits the active grid edit into the table, running BeforeRowUpdate and
        /// AfterRowUpdate, before GetChanges looks; a null dataSource counts as no changes.
        /// </summary>
        private void CheckChanges()
        {
            // Have to call this here otherwise the changes will be lost when the underlying data source
            // is returned to the [changed] state, (current row and all rows)
            gridItems.UpdateData();
            DataTable changes = null;

            if (this.dataSource != null)
            {
                changes = this.dataSource.GetChanges();
            }

            this.hasChanges = (changes != null) && (changes.Rows.Count > 0);
            btnApply.Enabled = this.hasChanges;
        }


        /// <summary>
        /// Sends only the changed rows to SaveItemChanges, then copies new ids back and accepts
        /// them. hasChanges is cleared only when nothing throws, so callers read it afterwards to
        /// learn whether the save worked. An exception goes to CustomExceptionHandler and leaves
        /// hasChanges and Apply as they were.
        /// </summary>
        private void Save()
        {
            Cursor.Current = Cursors.WaitCursor;
            gridItems.UpdateData();

            try
            {
                // Get the changes made to the collection
                DataTable changes = this.dataSource.GetChanges();

                // If anything was changed
                if ((changes != null) && (changes.Rows.Count > 0))
                {
                    // changes is passed by ref, so LoadChanges below reads whatever table
                    // SaveItemChanges leaves in it.
                    mesaApiUi.SaveItemChanges(ref changes);
                    changesMade = true;
                    this.LoadChanges(changes);
                }

                hasChanges = false;
                btnApply.Enabled = false;
            }
            catch (Exception ex)
            {
                Mesa.CustomExceptionHandler.HandleException(ex, false, true);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }


        /// <summary>
        /// Matches each Added row by name, singular name and icon, each passed through
        /// PrepareSqlString into the Select filter, and takes the id from the first match. An
        /// unmatched row keeps its DBNull id. AcceptChanges then marks every row Unchanged and
        /// removes Deleted rows from the table.
        /// </summary>
        private void LoadChanges(DataTable dtChanges)
        {
            // Apply changes to the current grid data table
            if ((dtChanges != null) && (dtChanges.Rows.Count > 0))
            {
                // Actually, this doesn't really apply the changes to our grid, it just new assigns the ID's of newly 
                // added ones to be the ID's chosen by the actual data table.  It does nothing for edited rows or deleted
                // rows, since the grid load is called after this, to resync the two.  This is a bit faster during save.
                DataRow foundRow;
                string foundRowText;
                string name;
                string singularName;
                string icon; 
                DataRow[] foundRows;

                for( int i=0; i < dataSource.Rows.Count; i++ )
                {
                    foundRow = dataSource.Rows[i];

                    if (foundRow.RowState == DataRowState.Added)
                    {
                        name = MesaUtilsBase.PrepareSqlString(MesaUtilsBase.ParseString( foundRow["name"] ));
                        singularName = MesaUtilsBase.PrepareSqlString(MesaUtilsBase.ParseString( foundRow["singularname"] ));
                        icon = MesaUtilsBase.PrepareSqlString(MesaUtilsBase.ParseString( foundRow["icon"] ));

                        // For example, name Orders, singular Order and icon key k give the filter
                        // name = 'Orders' AND singularname = 'Order' AND icon = 'k'.
                        foundRowText = String.Format("name = '{0}' AND singularname = '{1}' AND icon = '{2}'", name, singularName, icon);
                        foundRows = dtChanges.Select(foundRowText);

                        if (foundRows.Length > 0)
                        {
                            foundRow["id"] = foundRows[0]["id"];
                        }
                    }
                }

                // Accept our changes so we can continue working on this grid
                dataSource.AcceptChanges();
            }
        }




        /// <summary>
        /// Returns true when there is nothing to save, or when the user agrees and Save succeeds.
        /// Declining or a failed save returns false, and the caller then does nothing.
        /// </summary>
        private bool CheckForSave()
        {
            bool result = true;
            this.CheckChanges();

            if (hasChanges)
            {
                if (MesaUtils.ShowMsgBoxQuestionYesNo("You must save your changes in order to proceed.  Would you like to save now?") == DialogResult.Yes)
                {
                    this.Save();
                    result = !hasChanges;
                }
                else
                {
                    result = false;
                }
            }

            return result;
        }


        private void btnApply_Click(object sender, EventArgs e)
        {
            this.Save();
        }


        /// <summary>
        /// Closes only if the save cleared hasChanges; after a failed save the dialog stays open
        /// with the edits.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            this.CheckChanges();
            this.Save();
            if (!hasChanges)
                Close();
        }


        /// <summary>
        /// Saves the Show hidden items choice only when that checkbox is visible. Whenever
        /// changesMade is set it changes the result to OK, even when the form was closed through
        /// Cancel.
        /// </summary>
        private void ItemManager_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (chkShowHidden.Visible)
            {
                mesaApiUi.RegistrySetKeyValue("ItemManager", "ShowHiddenItems", chkShowHidden.Checked.ToString());
            }

            if (changesMade)
                DialogResult = DialogResult.OK;

        }
        #endregion

        /// <summary>
        /// Any delete the grid starts itself is cancelled without the grid's prompt and sent
        /// through DeleteItems, which applies the deletable-type checks and its own confirmation.
        /// </summary>
        private void gridItems_BeforeRowsDeleted(object sender, BeforeRowsDeletedEventArgs e)
        {
            if (this.deletingManually == true)
            {
                e.DisplayPromptMsg = false;
                e.Cancel = true;
                this.DeleteItems();
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        #region Windows Form Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// In the designer layout the grid starts bound to a five-column placeholder data source
        /// until LoadGrid rebinds it. PopupMenuTool1 serves as both the grid's context menu and the
        /// Item drop-down button's menu. Show hidden items starts invisible and checked, and Apply
        /// starts disabled.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            UltraGridBand ultraGridBand1 = new UltraGridBand("Band 0", -1);
            UltraGridColumn ultraGridColumn1 = new UltraGridColumn("Column 0");
            UltraGridColumn ultraGridColumn2 = new UltraGridColumn("Column 1");
            UltraGridColumn ultraGridColumn3 = new UltraGridColumn("Column 2");
            UltraGridColumn ultraGridColumn4 = new UltraGridColumn("Column 3");
            UltraGridColumn ultraGridColumn5 = new UltraGridColumn("Column 4");
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn1 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("Column 0");
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn2 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("Column 1");
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn3 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("Column 2");
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn4 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("Column 3");
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn5 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("Column 4");
            Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
            ButtonTool buttonTool1 = new ButtonTool("Set Icon");
            ButtonTool buttonTool2 = new ButtonTool("Details");
            ButtonTool buttonTool3 = new ButtonTool("Delete");
            ButtonTool buttonTool4 = new ButtonTool("Hide");
            ButtonTool buttonTool5 = new ButtonTool("New");
            PopupMenuTool popupMenuTool1 = new PopupMenuTool("PopupMenuTool1");
            ButtonTool buttonTool6 = new ButtonTool("New");
            ButtonTool buttonTool7 = new ButtonTool("Details");
            ButtonTool buttonTool8 = new ButtonTool("Set Icon");
            ButtonTool buttonTool9 = new ButtonTool("Design");
            ButtonTool buttonTool10 = new ButtonTool("Hide");
            ButtonTool buttonTool11 = new ButtonTool("Delete");
            ButtonTool buttonTool12 = new ButtonTool("Design");
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ItemManager));
            this.gridItems = new UltraGrid();
            this.ultraDataSource1 = new Infragistics.Win.UltraWinDataSource.UltraDataSource(this.components);
            this.btnCancel = new UltraButton();
            this.btnOK = new UltraButton();
            this.btnDetails = new UltraButton();
            this.chkShowHidden = new UltraCheckEditor();
            this.btnApply = new UltraButton();
            this.lblCheckboxes = new UltraLabel();
            this.dropButtonItem = new Mesa.CBImportWizard.MesaDropDownButton();
            this.ultraToolbarsManager1 = new UltraToolbarsManager(this.components);
            this._ItemManager_Toolbars_Dock_Area_Left = new UltraToolbarsDockArea();
            this._ItemManager_Toolbars_Dock_Area_Right = new UltraToolbarsDockArea();
            this._ItemManager_Toolbars_Dock_Area_Top = new UltraToolbarsDockArea();
            this._ItemManager_Toolbars_Dock_Area_Bottom = new UltraToolbarsDockArea();
            ((ISupportInitialize)(this.gridItems)).BeginInit();
            ((ISupportInitialize)(this.ultraDataSource1)).BeginInit();
            ((ISupportInitialize)(this.ultraToolbarsManager1)).BeginInit();
            this.SuspendLayout();
            // 
            // gridItems
            // 
            this.gridItems.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
            this.ultraToolbarsManager1.SetContextMenuUltra(this.gridItems, "PopupMenuTool1");
            this.gridItems.DataSource = this.ultraDataSource1;
            appearance1.BorderColor = SystemColors.ControlDark;
            this.gridItems.DisplayLayout.Appearance = appearance1;
            ultraGridColumn1.Header.VisiblePosition = 0;
            ultraGridColumn2.Header.VisiblePosition = 1;
            ultraGridColumn3.Header.VisiblePosition = 2;
            ultraGridColumn4.Header.VisiblePosition = 3;
            ultraGridColumn5.Header.VisiblePosition = 4;
            ultraGridBand1.Columns.AddRange(new object[] {
            ultraGridColumn1,
            ultraGridColumn2,
            ultraGridColumn3,
            ultraGridColumn4,
            ultraGridColumn5});
            this.gridItems.DisplayLayout.BandsSerializer.Add(ultraGridBand1);
            this.gridItems.DisplayLayout.BorderStyle = UIElementBorderStyle.Solid;
            this.gridItems.DisplayLayout.MaxColScrollRegions = 1;
            this.gridItems.DisplayLayout.MaxRowScrollRegions = 1;
            this.gridItems.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.gridItems.Location = new Point(12, 41);
            this.gridItems.Name = "gridItems";
            this.gridItems.Size = new Size(726, 436);
            this.gridItems.TabIndex = 0;
            this.gridItems.DoubleClickRow += new DoubleClickRowEventHandler(this.gridItems_DoubleClickRow);
            this.gridItems.BeforeRowsDeleted += new BeforeRowsDeletedEventHandler(this.gridItems_BeforeRowsDeleted);
            this.gridItems.InitializeRow += new InitializeRowEventHandler(this.gridItems_InitializeRow);
            this.gridItems.AfterRowUpdate += new RowEventHandler(this.gridItems_AfterRowUpdate);
            this.gridItems.BeforeRowUpdate += new CancelableRowEventHandler(this.gridItems_BeforeRowUpdate);
            this.gridItems.MouseUp += new MouseEventHandler(this.gridItems_MouseUp);
            this.gridItems.InitializeLayout += new InitializeLayoutEventHandler(this.gridItems_InitializeLayout);
            this.gridItems.AfterSelectChange += new AfterSelectChangeEventHandler(this.gridItems_AfterSelectChange);
            // 
            // ultraDataSource1
            // 
            this.ultraDataSource1.Band.Columns.AddRange(new object[] {
            ultraDataColumn1,
            ultraDataColumn2,
            ultraDataColumn3,
            ultraDataColumn4,
            ultraDataColumn5});
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(582, 494);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 23);
            this.btnCancel.TabIndex = 5;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.btnOK.Location = new Point(501, 494);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(75, 23);
            this.btnOK.TabIndex = 4;
            this.btnOK.Text = "OK";
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            // 
            // btnDetails
            // 
            this.btnDetails.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.btnDetails.Location = new Point(93, 495);
            this.btnDetails.Name = "btnDetails";
            this.btnDetails.Size = new Size(75, 23);
            this.btnDetails.TabIndex = 2;
            this.btnDetails.Text = "Edit...";
            this.btnDetails.Click += new EventHandler(this.btnDetails_Click);
            // 
            // chkShowHidden
            // 
            this.chkShowHidden.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.chkShowHidden.Checked = true;
            this.chkShowHidden.CheckState = CheckState.Checked;
            this.chkShowHidden.Location = new Point(183, 496);
            this.chkShowHidden.Name = "chkShowHidden";
            this.chkShowHidden.Size = new Size(120, 20);
            this.chkShowHidden.TabIndex = 3;
            this.chkShowHidden.Text = "Show hidden items";
            this.chkShowHidden.Visible = false;
            this.chkShowHidden.CheckedChanged += new EventHandler(this.chkShowHidden_CheckedChanged);
            // 
            // btnApply
            // 
            this.btnApply.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.btnApply.Enabled = false;
            this.btnApply.Location = new Point(663, 494);
            this.btnApply.Name = "btnApply";
            this.btnApply.Size = new Size(75, 23);
            this.btnApply.TabIndex = 6;
            this.btnApply.Text = "Apply";
            this.btnApply.Click += new EventHandler(this.btnApply_Click);
            // 
            // lblCheckboxes
            // 
            appearance2.TextVAlignAsString = "Middle";
            this.lblCheckboxes.Appearance = appearance2;
            this.lblCheckboxes.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.lblCheckboxes.Location = new Point(12, 12);
            this.lblCheckboxes.Name = "lblCheckboxes";
            this.lblCheckboxes.Size = new Size(315, 23);
            this.lblCheckboxes.TabIndex = 11;
            this.lblCheckboxes.Text = "Select where you would like the item to show in Torlaro:";
            // 
            // dropButtonItem
            // 
            this.dropButtonItem.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.dropButtonItem.Location = new Point(12, 495);
            this.dropButtonItem.Name = "dropButtonItem";
            this.dropButtonItem.PopupItemKey = "PopupMenuTool1";
            this.dropButtonItem.PopupItemProvider = this.ultraToolbarsManager1;
            this.dropButtonItem.Size = new Size(75, 23);
            this.dropButtonItem.Style = SplitButtonDisplayStyle.DropDownButtonOnly;
            this.dropButtonItem.TabIndex = 1;
            this.dropButtonItem.Text = "Item";
            // 
            // ultraToolbarsManager1
            // 
            this.ultraToolbarsManager1.DesignerFlags = 1;
            this.ultraToolbarsManager1.DockWithinContainer = this;
            this.ultraToolbarsManager1.DockWithinContainerBaseType = typeof(System.Windows.Forms.Form);
            this.ultraToolbarsManager1.ShowFullMenusDelay = 500;
            buttonTool1.SharedProps.Caption = "Set Icon";
            buttonTool2.SharedProps.Caption = "Edit...";
            buttonTool3.SharedProps.Caption = "Delete Items";
            buttonTool4.SharedProps.Caption = "Hide Items";
            buttonTool5.SharedProps.Caption = "New Item";
            popupMenuTool1.SharedProps.Caption = "PopupMenuTool1";
            buttonTool7.InstanceProps.IsFirstInGroup = true;
            buttonTool10.InstanceProps.IsFirstInGroup = true;
            popupMenuTool1.Tools.AddRange(new ToolBase[] {
            buttonTool6,
            buttonTool7,
            buttonTool8,
            buttonTool9,
            buttonTool10,
            buttonTool11});
            buttonTool12.SharedProps.Caption = "Design Form...";
            this.ultraToolbarsManager1.Tools.AddRange(new ToolBase[] {
            buttonTool1,
            buttonTool2,
            buttonTool3,
            buttonTool4,
            buttonTool5,
            popupMenuTool1,
            buttonTool12});
            this.ultraToolbarsManager1.ToolClick += new ToolClickEventHandler(this.ultraToolbarsManager1_ToolClick);
            this.ultraToolbarsManager1.BeforeToolDropdown += new BeforeToolDropdownEventHandler(this.ultraToolbarsManager1_BeforeToolDropdown);
            // 
            // _ItemManager_Toolbars_Dock_Area_Left
            // 
            this._ItemManager_Toolbars_Dock_Area_Left.AccessibleRole = AccessibleRole.Grouping;
            this._ItemManager_Toolbars_Dock_Area_Left.BackColor = SystemColors.Control;
            this._ItemManager_Toolbars_Dock_Area_Left.DockedPosition = DockedPosition.Left;
            this._ItemManager_Toolbars_Dock_Area_Left.ForeColor = SystemColors.ControlText;
            this._ItemManager_Toolbars_Dock_Area_Left.Location = new Point(0, 0);
            this._ItemManager_Toolbars_Dock_Area_Left.Name = "_ItemManager_Toolbars_Dock_Area_Left";
            this._ItemManager_Toolbars_Dock_Area_Left.Size = new Size(0, 529);
            this._ItemManager_Toolbars_Dock_Area_Left.ToolbarsManager = this.ultraToolbarsManager1;
            // 
            // _ItemManager_Toolbars_Dock_Area_Right
            // 
            this._ItemManager_Toolbars_Dock_Area_Right.AccessibleRole = AccessibleRole.Grouping;
            this._ItemManager_Toolbars_Dock_Area_Right.BackColor = SystemColors.Control;
            this._ItemManager_Toolbars_Dock_Area_Right.DockedPosition = DockedPosition.Right;
            this._ItemManager_Toolbars_Dock_Area_Right.ForeColor = SystemColors.ControlText;
            this._ItemManager_Toolbars_Dock_Area_Right.Location = new Point(750, 0);
            this._ItemManager_Toolbars_Dock_Area_Right.Name = "_ItemManager_Toolbars_Dock_Area_Right";
            this._ItemManager_Toolbars_Dock_Area_Right.Size = new Size(0, 529);
            this._ItemManager_Toolbars_Dock_Area_Right.ToolbarsManager = this.ultraToolbarsManager1;
            // 
            // _ItemManager_Toolbars_Dock_Area_Top
            // 
            this._ItemManager_Toolbars_Dock_Area_Top.AccessibleRole = AccessibleRole.Grouping;
            this._ItemManager_Toolbars_Dock_Area_Top.BackColor = SystemColors.Control;
            this._ItemManager_Toolbars_Dock_Area_Top.DockedPosition = DockedPosition.Top;
            this._ItemManager_Toolbars_Dock_Area_Top.ForeColor = SystemColors.ControlText;
            this._ItemManager_Toolbars_Dock_Area_Top.Location = new Point(0, 0);
            this._ItemManager_Toolbars_Dock_Area_Top.Name = "_ItemManager_Toolbars_Dock_Area_Top";
            this._ItemManager_Toolbars_Dock_Area_Top.Size = new Size(750, 0);
            this._ItemManager_Toolbars_Dock_Area_Top.ToolbarsManager = this.ultraToolbarsManager1;
            // 
            // _ItemManager_Toolbars_Dock_Area_Bottom
            // 
            this._ItemManager_Toolbars_Dock_Area_Bottom.AccessibleRole = AccessibleRole.Grouping;
            this._ItemManager_Toolbars_Dock_Area_Bottom.BackColor = SystemColors.Control;
            this._ItemManager_Toolbars_Dock_Area_Bottom.DockedPosition = DockedPosition.Bottom;
            this._ItemManager_Toolbars_Dock_Area_Bottom.ForeColor = SystemColors.ControlText;
            this._ItemManager_Toolbars_Dock_Area_Bottom.Location = new Point(0, 529);
            this._ItemManager_Toolbars_Dock_Area_Bottom.Name = "_ItemManager_Toolbars_Dock_Area_Bottom";
            this._ItemManager_Toolbars_Dock_Area_Bottom.Size = new Size(750, 0);
            this._ItemManager_Toolbars_Dock_Area_Bottom.ToolbarsManager = this.ultraToolbarsManager1;
            // 
            // ItemManager
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(750, 529);
            this.Controls.Add(this.lblCheckboxes);
            this.Controls.Add(this.chkShowHidden);
            this.Controls.Add(this.btnDetails);
            this.Controls.Add(this.dropButtonItem);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnApply);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.gridItems);
            this.Controls.Add(this._ItemManager_Toolbars_Dock_Area_Left);
            this.Controls.Add(this._ItemManager_Toolbars_Dock_Area_Right);
            this.Controls.Add(this._ItemManager_Toolbars_Dock_Area_Top);
            this.Controls.Add(this._ItemManager_Toolbars_Dock_Area_Bottom);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimizeBox = false;
            this.MinimumSize = new Size(563, 211);
            this.Name = "ItemManager";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Item Manager";
            this.Load += new EventHandler(this.ItemManager_Load);
            this.FormClosing += new FormClosingEventHandler(this.ItemManager_FormClosing);
            ((ISupportInitialize)(this.gridItems)).EndInit();
            ((ISupportInitialize)(this.ultraDataSource1)).EndInit();
            ((ISupportInitialize)(this.ultraToolbarsManager1)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
