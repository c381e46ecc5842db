/*
 * Shows the notes, history and email items related to a parent object in a grid, and sends every
 * change the user makes back to the host through DoMessageObjectParmsEvent. Init must run first to
 * supply the API and form objects, and SetData then binds a DataTable whose rows the grid formats,
 * colours and filters by type. Edits to the "created" and "Regarding" cells happen in a time
 * picker or text box laid over the cell; SaveChanges copies that text into the cell, hides the
 * overlay and pushes changed rows upward. Toolbar, double-click and delete actions resolve the
 * target row from the grid's selection or from the last mouse-down.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinToolbars;
using MesaUtilities;
using Infragistics.Win.UltraWinEditors;

namespace Mesa
{
    /// <summary>
    /// Mesaapi-backed user control; Init must be called before SetData, layout or row events,
    /// because those dereference mesaApiUI and mesaUIForm without null checks in most places.
    /// </summary>
    internal class RelatedNotes : UserControl
    {
        /// <summary>
        /// Raised for add, delete, open and update requests; the handler receives an ArrayList
        /// whose first item is a RelatedObjectAction, and it returns success plus an error message
        /// by reference.
        /// </summary>
        public event MessageObjectParmsEventHandler DoMessageObjectParmsEvent;

        /// <summary>
        /// Set by chkShowLinked_SetCheck while it changes the check box in code, so the
        /// CheckedChanged handler does not flip the stored setting.
        /// </summary>
        private bool checkChangedEvent_Suppress;
        /// <summary>
        /// False until the first SetData finishes; InitializeRow uses it so that rows added later
        /// are shown even when their type's check box is cleared.
        /// </summary>
        private bool finishedStarted;
        private MesaApiUi mesaApiUI;
        internal MesaUIForm mesaUIForm;
        /// <summary>
        /// Passed to MesaObjectDeleteIfUnrelated as the parent when the selected items are deleted.
        /// </summary>
        public Guid ParentObjectId;
        /// <summary>
        /// The grid element under the pointer at the last mouse-down, read by FirstColumnClicked to
        /// find the row to act on.
        /// </summary>
        private UIElement clickedElement;
        /// <summary>
        /// The table bound to the grid; its pending DataRow changes are what UpdateRelatedObjects
        /// sends to the host.
        /// </summary>
        private DataTable dtObjectsDest;
        /// <summary>
        /// Optional lookup table scanned by GetObjectBulkItemString; when null, note text comes
        /// from the object itself.
        /// </summary>
        private DataTable dtBulkItemsSrc;
        /// <summary>
        /// Makes InitializeLayout configure the band only once for the life of the control, even if
        /// the data source changes.
        /// </summary>
        private bool doneOnce;
        /// <summary>
        /// Overlay editor placed over a "Regarding" cell; its text is copied into the active cell
        /// as it changes.
        /// </summary>
        private UltraTextEditor txtNote;
        /// <summary>
        /// Overlay time picker placed over a "created" cell; only its hour, minute and second are
        /// used.
        /// </summary>
        internal DateTimePicker dtpDate;
        private UltraGrid ultraGridRelated;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor ultraCheckLock;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor ultraChkNotes;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor ultraChkHistory;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor ultraChkFaxes;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor ultraChkCalls;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor ultraChkEmail;
        private Panel panel1;
        private IContainer components;
        public Infragistics.Win.UltraWinEditors.UltraCheckEditor chkShowLinkedItems_Notes;
        private PictureBox picBoxBusy;
        private UltraToolbarsManager ultraToolbarsManager1;
        private UltraToolbarsDockArea _RelatedNotes_Toolbars_Dock_Area_Left;
        private UltraToolbarsDockArea _RelatedNotes_Toolbars_Dock_Area_Right;
        private UltraToolbarsDockArea _RelatedNotes_Toolbars_Dock_Area_Top;
        private UltraToolbarsDockArea _RelatedNotes_Toolbars_Dock_Area_Bottom;

        public RelatedNotes()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Counts every row, hidden ones included, and gives 0 when the grid does not exist.
        /// </summary>
        public int ListCount => ultraGridRelated?.Rows.Count ?? 0;

        /// <summary>
        /// Only stores the references; nothing is loaded here.
        /// </summary>
        public void Init(MesaApiUi mesaApiUI, MesaUIForm mesaUIForm)
        {
            this.mesaUIForm = mesaUIForm;
            this.mesaApiUI = mesaApiUI;
        }

        /// <summary>
        /// Replaces the bound table with a new one, or clears the list when the argument is null;
        /// any open overlay edit is flushed to the old table first.
        /// </summary>
        public void SetData(DataTable dtRelated)
        {
            try
            {
                // Runs before dtObjectsDest is reassigned so a pending edit is sent against the
                // table it was made in.
                SaveChanges();

                dtObjectsDest = dtRelated;

                // ClearList then empties the rows of the table the grid is still bound to, which
                // is the previous one, because the grid's DataSource is not changed in this
                // branch.
                if (dtObjectsDest == null)
                {
                    ClearList();
                }
                else
                {
                    dtpDate.Format = DateTimePickerFormat.Time;
                    dtpDate.Visible = false;

                    txtNote.BackColor = SystemColors.Window;
                    txtNote.Multiline = true;
                    txtNote.Visible = false;

                    // These tags map each check box to the type it filters in
                    // ultraCheck_CheckedChanged; the Faxes and Calls boxes get no tag and so
                    // filter nothing.
                    ultraChkNotes.Tag = (int) MesaObjectType.NOTE;
                    ultraChkHistory.Tag = (int) MesaObjectType.HISTORY;
                    ultraChkEmail.Tag = (int) MesaObjectType.EMAIL;

                    // Marks every loaded row as unchanged, so that GetChanges in
                    // UpdateRelatedObjects later returns only the user's own edits.
                    dtObjectsDest.AcceptChanges();

                    ultraGridRelated.DataSource = dtObjectsDest;
                    ultraGridRelated.ActiveRow = null;
                }

                ShowCounts();
            }
            catch (Exception ex)
            {
                MesaUtils.ShowFormatedErrMsg("Unable to properly initialize the notes and history list.", ex.Message);
            }

            ActivateTopRow();

            // From here on InitializeRow shows new rows of the three known types whatever the
            // check boxes say.
            finishedStarted = true;
        }

        /// <summary>
        /// Removes the rows from the bound DataTable itself, so the caller's table is emptied too;
        /// does nothing when the grid is not bound to a DataTable.
        /// </summary>
        public void ClearList()
        {
            if (ultraGridRelated.DataSource is DataTable)
                ((DataTable) ultraGridRelated.DataSource).Rows.Clear();
        }

        /// <summary>
        /// Counts over all grid rows, hidden or not, by the literal type values: rows of type 14 go
        /// to Notes, 16 to EMails and 18 to History; other types are not counted. For example,
        /// three rows of type 14 and one of type 18 give "Notes (3)", "History (1)" and "EMails
        /// (0)".
        /// </summary>
        private void ShowCounts()
        {
            int noteCount = 0;
            int emailCount = 0;
            int histCount = 0;

            foreach (UltraGridRow row in ultraGridRelated.Rows)
                if (14 == (int) row.Cells["type"].Value)
                    noteCount++;
                else if (16 == (int) row.Cells["type"].Value)
                    emailCount++;
                else if (18 == (int) row.Cells["type"].Value)
                    histCount++;

            ultraChkNotes.Text = string.Format("Notes ({0})", noteCount);
            ultraChkHistory.Text = string.Format("History ({0})", histCount);
            ultraChkEmail.Text = string.Format("EMails ({0})", emailCount);
        }

        /// <summary>
        /// Despite its name, the second argument becomes row.Hidden directly, so passing true hides
        /// every row of the type; ultraCheck_CheckedChanged passes the negated check state.
        /// </summary>
        private void ShowTypes(int mesaObjType, bool show)
        {
            bool anyShown = false;
            string rowType = string.Empty;
            foreach (UltraGridRow row in ultraGridRelated.Rows)
            {
                rowType = row.Cells["type"].Value.ToString();
                if (mesaObjType != (int) MesaObjectType.HISTORY)
                {
                    if (rowType == mesaObjType.ToString())
                    {
                        row.Hidden = show;
                        anyShown = true;
                    }
                }
                else
                {
                    if (rowType == ((int) MesaObjectType.HISTORY).ToString())
                    {
                        row.Hidden = show;
                        anyShown = true;
                    }
                }
            }

            // Only when at least one row matched, the active cell is left and focus moves to the
            // first cell of the row so that a cell in a hidden row does not stay in edit focus.
            if (anyShown)
            {
                ultraGridRelated.PerformAction(UltraGridAction.DeactivateCell, false, false);
                ultraGridRelated.PerformAction(UltraGridAction.FirstCellInRow, false, false);
            }
        }

        // Event Response - sent up through main host
        private bool AddRelatedObject(Guid guidNewMesaObjId, int mesaObjType, string newName)
        {
            string errMsg = string.Empty;
            ArrayList arParms = new ArrayList(3);
            arParms.Add(RelatedObjectAction.ADD);
            arParms.Add(guidNewMesaObjId);
            arParms.Add(mesaObjType);
            arParms.Add(newName);

            bool bOkay = DoMessageObjectParmsEvent(arParms, ref errMsg);
            if (errMsg.Length > 0)
                MesaUtils.ShowErrMsg(errMsg);

            return bOkay;
        }

        // Event Response - sent up through main host
        private bool DeleteRelatedObject(Guid guidNewMesaObjId, int mesaObjType)
        {
            string errMsg = string.Empty;
            ArrayList arParms = new ArrayList(3);
            arParms.Add(RelatedObjectAction.DELETE);
            arParms.Add(guidNewMesaObjId);
            arParms.Add(mesaObjType);

            bool bOkay = DoMessageObjectParmsEvent(arParms, ref errMsg);
            if (!bOkay)
                MesaUtils.ShowErrMsg(errMsg);

            return bOkay;
        }

        /// <summary>
        /// Flushes pending row changes first, then opens the active row's object; rows with an
        /// empty id or a type of 0 or less are ignored.
        /// </summary>
        private void OpenNoteObject()
        {
            Cursor.Current = Cursors.WaitCursor;

            UpdateRelatedObjects();
            if (ultraGridRelated.ActiveRow != null)
            {
                Guid objId = MesaUtilsBase.ParseGuid(ultraGridRelated.ActiveRow.Cells["objectid"].Value);
                int objType = MesaUtilsBase.ParseInteger(ultraGridRelated.ActiveRow.Cells["type"].Value, 0);

                if (Guid.Empty != objId && objType > 0)
                    OpenRelatedObject(objId, objType);
            }

            Cursor.Current = Cursors.Default;
        }

        // Event Response - sent up through main host
        private bool OpenRelatedObject(Guid guidNewMesaObjId, int mesaObjType)
        {
            string errMsg = string.Empty;
            ArrayList arParms = new ArrayList(3);
            arParms.Add(RelatedObjectAction.OPEN);
            arParms.Add(guidNewMesaObjId);
            arParms.Add(mesaObjType);

            bool bOkay = DoMessageObjectParmsEvent(arParms, ref errMsg);
            if (!bOkay)
                MesaUtils.ShowErrMsg(errMsg);

            return bOkay;
        }

        /// <summary>
        /// Linear scan of the grid rows; an empty search id never matches, and the first row with
        /// the same id wins. The caller's row reference is left unchanged when nothing is found.
        /// </summary>
        private bool GetRowById(ref UltraGridRow row, Guid findObjectId)
        {
            bool bFound = false;

            if (Guid.Empty != findObjectId)
                foreach (UltraGridRow dr in ultraGridRelated.Rows)
                {
                    // A direct cast, so every row is expected to hold a Guid in "objectid".
                    Guid rowId = (Guid) dr.Cells["objectid"].Value;
                    if (Guid.Empty != rowId && rowId == findObjectId)
                    {
                        row = dr;
                        bFound = true;

                        break;
                    }
                }

            return bFound;
        }

        /// <summary>
        /// Resolves the row under the last mouse-down, whether the element was a row or one of its
        /// cells, and makes it the only active and selected row; this is skipped when several rows
        /// are already selected so that a multi-row selection is kept. Returns whether any row is
        /// active afterwards.
        /// </summary>
        private bool FirstColumnClicked()
        {
            if (ultraGridRelated.Selected.Rows.Count <= 1 && clickedElement is not null)
            {
                UltraGridRow row = clickedElement.SelectableItem as UltraGridRow;
                if (row is null)
                {
                    UltraGridCell cell = clickedElement.SelectableItem as UltraGridCell;
                    if (cell is not null)
                        row = cell.Row;
                }

                if (row is not null)
                {
                    if (ultraGridRelated.ActiveRow == null ||
                        ultraGridRelated.ActiveRow.Index != row.Index)
                    {
                        ultraGridRelated.Selected.Rows.Clear();
                        ultraGridRelated.ActiveRow = row;
                    }

                    if (ultraGridRelated.ActiveRow.Index == row.Index)
                        ultraGridRelated.ActiveRow.Selected = true;
                }
            }

            return ultraGridRelated.ActiveRow != null;
        }

        /// <summary>
        /// A double-click acts when a row is active; otherwise it acts only for an active cell in
        /// the "type" column, or in "Regarding" when that row's type is EMAIL.
        /// </summary>
        private bool NeedToActOnDoubleClick()
        {
            bool bNeedAct = false;

            bNeedAct = FirstColumnClicked();

            if (!bNeedAct)
            {
                UltraGridCell cell = ultraGridRelated.ActiveCell;
                if (cell is not null)
                {
                    string colKey = cell.Column.Key.ToString();
                    if (colKey == "type")
                        bNeedAct = true;
                    else if (colKey == "Regarding")
                        bNeedAct = (int) MesaObjectType.EMAIL == (int) ultraGridRelated.ActiveRow.Cells["type"].Value;
                }
            }

            return bNeedAct;
        }

        /// <summary>
        /// Pending edits are flushed before the object is opened. Holding Alt shows the object's
        /// properties instead of opening it.
        /// </summary>
        private void ultraGridRelated_DoubleClick(object sender, EventArgs e)
        {
            UpdateRelatedObjects();
            if (NeedToActOnDoubleClick())
                if (ultraGridRelated.ActiveRow != null)
                {
                    Guid objId = (Guid) ultraGridRelated.ActiveRow.Cells["objectid"].Value;
                    int objType = (int) ultraGridRelated.ActiveRow.Cells["type"].Value;

                    if (Guid.Empty != objId && objType > 0)
                        if ((ModifierKeys & Keys.Alt) != 0)
                            ShowProperties(objId);
                        else
                            OpenRelatedObject(objId, objType);
                }
        }

        private void ultraGridRelated_MouseDown(object sender, MouseEventArgs e)
        {
            // Records the grid element under the pointer; FirstColumnClicked reads it later from
            // double-click and context-menu handlers.
            clickedElement = ultraGridRelated.DisplayLayout.UIElement.ElementFromPoint(new Point(e.X, e.Y));
        }

        /// <summary>
        /// Fires for each row as it is bound: sets the row-selector icon, a background colour per
        /// type and the unbound "TypeName" text. Rows of types 14, 18 and 16 are shown when their
        /// check box is checked or once SetData has completed; rows of any other type are hidden.
        /// </summary>
        private void ultraGridRelated_InitializeRow(object sender, InitializeRowEventArgs e)
        {
            bool showRow = false;

            int objType = (int) e.Row.Cells["type"].Value;
            string singularName = ((MesaApi) mesaApiUI).Schema.ObjectSingularNameGet(objType);

            e.Row.RowSelectorAppearance.Image = mesaApiUI.ImageManager.GetImage(objType, ImageSize.Small);
            if (objType == 14)
            {
                showRow = ultraChkNotes.Checked || finishedStarted;
                e.Row.CellAppearance.BackColor = Color.LightYellow;
            }
            else if (objType == 18)
            {
                showRow = ultraChkHistory.Checked || finishedStarted;
                e.Row.CellAppearance.BackColor = Color.Lavender;
            }
            else if (objType == 16)
            {
                showRow = ultraChkEmail.Checked || finishedStarted;
                e.Row.CellAppearance.BackColor = Color.Linen;
            }

            e.Row.Hidden = !showRow;
            e.Row.RowSelectorAppearance.ImageVAlign = VAlign.Top;

            e.Row.Cells["TypeName"].Value = singularName;


            // Set linked icon
            ultraGridRelated_InitializeRow_SetLinkedIcon(e);
        }

        /// <summary>
        /// Shows the linked item's icon in the "Linked Item" cell when the row has a positive
        /// linked type; rows with no value parse to 0 and get no icon.
        /// </summary>
        private void ultraGridRelated_InitializeRow_SetLinkedIcon(InitializeRowEventArgs e)
        {
            if (e.Row.Cells.Exists("linkedType"))
            {
                int linkedType = MesaUtilsBase.ParseInteger(e.Row.Cells["linkedtype"].Value, 0);
                if (linkedType > 0)
                {
                    e.Row.Cells["Linked Item"].Appearance.Image = mesaApiUI.ImageManager.GetImage(linkedType, ImageSize.Small);
                    e.Row.Cells["Linked Item"].Appearance.ImageVAlign = VAlign.Top;
                }
            }
        }

        /// <summary>
        /// Returns -1 when there is no cell or row, which matches none of the object types tested
        /// by the callers.
        /// </summary>
        private int GetRowType(UltraGridCell objCell)
        {
            int objType = -1;

            if (objCell != null && objCell.Row != null)
                objType = (int) objCell.Row.Cells["type"].Value;

            return objType;
        }

        /// <summary>
        /// Stops the grid's own editor for the "created" and "Regarding" columns and shows an
        /// overlay control over the cell instead. The overlay is a child of this control, so the
        /// cell rectangle is offset by the grid's location; for a cell at (10, 40) inside a grid at
        /// (0, 25), the overlay goes to (10, 65).
        /// </summary>
        private void ultraGridRelated_BeforeEnterEditMode(object sender, CancelEventArgs e)
        {
            UltraGridCell oCell = ultraGridRelated.ActiveCell;
            if (oCell == null) return;

            string cellKey = oCell.Column.Key.ToString();
            if (cellKey == "created" || cellKey == "Regarding")
            {
                UIElement oUIElem = null;
                CellUIElement oCellUI = null;
                oUIElem = oCell.GetUIElement(ultraGridRelated.ActiveRowScrollRegion, ultraGridRelated.ActiveColScrollRegion);
                if (oUIElem == null) return;
                oCellUI = (CellUIElement) oUIElem;
                if (oCellUI == null) return;

                int x = oCellUI.RectInsideBorders.Location.X + ultraGridRelated.Location.X;
                int y = oCellUI.RectInsideBorders.Location.Y + ultraGridRelated.Location.Y;
                int width = oCellUI.RectInsideBorders.Width;
                int height = oCellUI.RectInsideBorders.Height;

                // The time picker appears only when the lock button is enabled and not pressed.
                if (ultraCheckLock.Enabled && !ultraCheckLock.Checked && cellKey == "created")
                {
                    dtpDate.SetBounds(x, y, width, height);
                    DateTime valCreated = Convert.ToDateTime(oCell.Value);
                    // Only hour, minute and second are carried into the picker. The date part
                    // never matters because only the time is written back, onto the cell's date.
                    dtpDate.Value = new DateTime(2001, 1, 1, valCreated.Hour, valCreated.Minute, valCreated.Second);
                    dtpDate.Visible = true;
                    dtpDate.Focus();
                }
                else if (cellKey == "Regarding")
                {
                    int objType = GetRowType(oCell);
                    // Only HISTORY and NOTE rows get the text overlay; for other types the edit is
                    // cancelled below without showing anything.
                    if ((int) MesaObjectType.HISTORY == objType || (int) MesaObjectType.NOTE == objType)
                    {
                        // Rows of type 14 get a box 100 pixels wider and taller than the cell so
                        // longer text can be edited.
                        if (GetRowType(oCell) == 14)
                        {
                            txtNote.Multiline = true;
                            txtNote.SetBounds(x, y, width + 100, height + 100);
                        }
                        else
                            txtNote.SetBounds(x, y, width, height);
                        txtNote.Multiline = true;
                        txtNote.AcceptsReturn = true;
                        // History text is shown read-only, and so is note text whenever the grid
                        // does not allow updates.
                        txtNote.ReadOnly = objType != (int) MesaObjectType.NOTE ||
                            ultraGridRelated.DisplayLayout.Override.AllowUpdate == DefaultableBoolean.False;
                        txtNote.Text = oCell.Value.ToString();
                        txtNote.Visible = true;
                        txtNote.Focus();
                    }
                }

                // Cancelled in every case for these two columns, so the grid never opens its own
                // editor on them.
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Keeps the cell's date and replaces only its time, and writes only when the time differs;
        /// a cell at 09:15:00 with the picker at 10:30:00 becomes the same day at 10:30:00.
        /// </summary>
        private void dtpDate_ValueChanged(object sender, EventArgs e)
        {
            if (ultraGridRelated.ActiveCell != null)
                if (ultraGridRelated.ActiveCell.Column.Key.ToString() == "created")
                {
                    DateTime created = Convert.ToDateTime(ultraGridRelated.ActiveCell.Value);
                    DateTime picked = dtpDate.Value;
                    if (created.Hour != picked.Hour || created.Minute != picked.Minute || created.Second != picked.Second)
                        ultraGridRelated.ActiveCell.Value = created.Date.Add(new TimeSpan(picked.Hour, picked.Minute, picked.Second));
                }
        }

        /// <summary>
        /// Escape leaves edit mode and hides the picker; Tab moves to the next cell and is marked
        /// handled so the picker does not process it as well.
        /// </summary>
        private void dtpDate_KeyDown(object sender, KeyEventArgs e)
        {
            if (ultraGridRelated.ActiveCell != null)
            {
                bool ctrl = e.Control;

                switch (e.KeyValue)
                {
                    case (int) Keys.Escape: // ESC key
                        ultraGridRelated.PerformAction(UltraGridAction.ExitEditMode, ctrl, ctrl);
                        dtpDate.Visible = false;
                        break;
                    case (int) Keys.F2: // Edit key
                        ultraGridRelated.PerformAction(UltraGridAction.EnterEditMode, ctrl, ctrl);
                        break;
                    case (int) Keys.Tab:
                        ultraGridRelated.PerformAction(UltraGridAction.NextCellByTab, ctrl, ctrl);
                        e.Handled = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Returns focus to the grid, which in turn raises BeforeCellDeactivate and flushes the
        /// picker through SaveChanges when the user moves on.
        /// </summary>
        private void dtpDate_Leave(object sender, EventArgs e)
        {
            ultraGridRelated.Focus();
        }

        /// <summary>
        /// Each of these layout and scroll handlers calls SaveChanges, which commits the overlay's
        /// value and hides the overlay, because the overlays were positioned at the cell's old
        /// pixel rectangle.
        /// </summary>
        private void ultraGridRelated_BeforeCellDeactivate(object sender, CancelEventArgs e)
        {
            SaveChanges();
        }

        private void ultraGridRelated_AfterColPosChanged(object sender, AfterColPosChangedEventArgs e)
        {
            SaveChanges();
        }

        private void ultraGridRelated_AfterColRegionScroll(object sender, ColScrollRegionEventArgs e)
        {
            SaveChanges();
        }

        private void ultraGridRelated_AfterColRegionSize(object sender, ColScrollRegionEventArgs e)
        {
            SaveChanges();
        }

        private void ultraGridRelated_AfterRowRegionScroll(object sender, RowScrollRegionEventArgs e)
        {
            SaveChanges();
        }

        private void ultraGridRelated_AfterRowRegionSize(object sender, RowScrollRegionEventArgs e)
        {
            SaveChanges();
        }

        private void ultraGridRelated_AfterRowResize(object sender, RowEventArgs e)
        {
            SaveChanges();
        }

        /// <summary>
        /// With no active cell the overlay has nothing to edit and is just hidden; otherwise only
        /// Escape (key value 27) ends the edit. Text already typed has been copied to the cell by
        /// TextChanged.
        /// </summary>
        private void txtNote_KeyUp(object sender, KeyEventArgs e)
        {
            if (ultraGridRelated.ActiveCell is null)
            {
                txtNote.Visible = false;
                return;
            }

            int keyValue = e.KeyValue;
            if (keyValue != 27)
                return;

            ultraGridRelated.PerformAction(UltraGridAction.ExitEditMode, false, false);
            txtNote.Visible = false;
        }

        /// <summary>
        /// Commits the text through SaveChanges before giving focus back to the grid.
        /// </summary>
        private void txtNote_Leave(object sender, EventArgs e)
        {
            SaveChanges();
            ultraGridRelated.Focus();
        }

        /// <summary>
        /// Copies every keystroke into the active cell, so the grid holds the typed text even
        /// before the overlay closes.
        /// </summary>
        private void txtNote_TextChanged(object sender, EventArgs e)
        {
            UpdateNoteCell();
        }

        /// <summary>
        /// The grid's own delete prompt is turned off because DeleteSelectObjects asks its own
        /// question; cancelling keeps the rows when the user says no.
        /// </summary>
        private void ultraGridRelated_BeforeRowsDeleted(object sender, BeforeRowsDeletedEventArgs e)
        {
            e.DisplayPromptMsg = false;

            if (!DeleteSelectObjects())
                e.Cancel = true;
        }

        /// <summary>
        /// Does nothing unless rows are selected and the API is logged in. The question names the
        /// single row's type, falling back to NOTE when the type is missing, or the NOTE name when
        /// several rows are selected. bOkay becomes true as soon as the user confirms; the loop
        /// then stops at the first non-empty error message, which is shown once the cursor is
        /// reset.
        /// </summary>
        private bool DeleteSelectObjects()
        {
            bool bOkay = false;

            if (ultraGridRelated.Selected.Rows.Count > 0 && mesaApiUI is not null && mesaApiUI.LoggedIn)
            {
                string msgType = string.Empty;

                if (ultraGridRelated.Selected.Rows.Count == 1)
                {
                    int objType = MesaUtilsBase.ParseInteger(ultraGridRelated.Selected.Rows[0].Cells["type"].Value, 0);
                    if (objType <= 0)
                        objType = (int) MesaObjectType.NOTE;

                    msgType = mesaApiUI.Schema.ObjectNameGet(objType, true);
                }
                else
                    msgType = mesaApiUI.Schema.ObjectNameGet((int) MesaObjectType.NOTE, false);

                if (MesaUtils.ShowMsgBoxQuestionYesNo(string.Format("Are you sure you want to delete the selected {0}?",
                    msgType.ToLower())) == DialogResult.Yes)
                {
                    bOkay = true;

                    Cursor.Current = Cursors.WaitCursor;

                    Guid guidId;
                    string errMsg = string.Empty;
                    for (int i = 0; i < ultraGridRelated.Selected.Rows.Count; i++)
                    {
                        guidId = MesaUtilsBase.ParseGuid(ultraGridRelated.Selected.Rows[i].Cells["objectid"].Value);
                        if (guidId != Guid.Empty)
                            errMsg = mesaApiUI.MesaObjectDeleteIfUnrelated(ParentObjectId, guidId);

                        if (!string.IsNullOrEmpty(errMsg))
                            break;
                    }

                    Cursor.Current = Cursors.Default;
                    if (!string.IsNullOrEmpty(errMsg))
                        MesaUtils.ShowErrMsg(errMsg);
                }
            }

            return bOkay;
        }

        /// <summary>
        /// Pushes pending row changes whenever the grid loses focus after validation.
        /// </summary>
        private void ultraGridRelated_Validated(object sender, EventArgs e)
        {
            UpdateRelatedObjects();
        }

        /// <summary>
        /// Commits grid edits into the DataTable, then sends one UPDATE per added or modified row
        /// carrying the property for its type: TNOTENOTE for NOTE and HISTORY, TEMAILSUBJECT for
        /// EMAIL, with the "Regarding" value. Returns true when there is nothing to send, and false
        /// when no table is bound or no row needed a call.
        /// </summary>
        private bool UpdateRelatedObjects()
        {
            bool bOkay = false;

            if (dtObjectsDest == null)
                return bOkay;

            string errMsg = string.Empty;
            ArrayList arParms = new ArrayList(2);
            bool anyFailed = false;

            int objType, propertyIdRegardingFor;
            Guid objId = Guid.Empty;

            // Moves any value still in a grid editor into the bound DataTable so that GetChanges
            // can see it.
            ultraGridRelated.UpdateData();

            DataTable dtChanged = dtObjectsDest.GetChanges();
            if (dtChanged == null)
                return true;

            if (dtChanged.Rows.Count < 1)
                return true;

            DataRow row = null;
            for (int i = 0; i < dtChanged.Rows.Count; i++)
            {
                row = dtChanged.Rows[i];

                if (row.RowState == DataRowState.Added ||
                    row.RowState == DataRowState.Modified)
                {
                    arParms.Clear();
                    arParms.Add(RelatedObjectAction.UPDATE);
                    // The first column is read as the object id, so the bound table is expected to
                    // have "objectid" first.
                    objId = (Guid) row[0];
                    arParms.Add(objId);
                    objType = (int) row["type"];
                    arParms.Add(objType);
                    if (objType == (int) MesaObjectType.HISTORY || objType == (int) MesaObjectType.NOTE || objType == (int) MesaObjectType.EMAIL)
                    {
                        if (objType == (int) MesaObjectType.NOTE)
                            propertyIdRegardingFor = (int) MesaPropertyType.TNOTENOTE;
                        else if (objType == (int) MesaObjectType.EMAIL)
                            propertyIdRegardingFor = (int) MesaPropertyType.TEMAILSUBJECT;
                        else if (objType == (int) MesaObjectType.HISTORY)
                            propertyIdRegardingFor = (int) MesaPropertyType.TNOTENOTE;
                        else
                            propertyIdRegardingFor = -1;
                        if (propertyIdRegardingFor > 0)
                        {
                            arParms.Add(propertyIdRegardingFor);
                            arParms.Add(row["Regarding"]);

                            bOkay = DoMessageObjectParmsEvent(arParms, ref errMsg);
                            if (!bOkay)
                            {
                                anyFailed = true;
                                MesaUtils.ShowErrMsg(errMsg);
                            }
                        }
                    }
                }
            }

            // Changes are accepted only when every row's call succeeded; otherwise every pending
            // row stays pending and is sent again on the next call.
            if (anyFailed)
                bOkay = false;
            if (bOkay)
                dtObjectsDest.AcceptChanges();

            return bOkay;
        }

        /// <summary>
        /// Uses only the first selected row.
        /// </summary>
        private void ShowProperties()
        {
            if (ultraGridRelated.Selected.Rows.Count > 0)
            {
                Guid objId = MesaUtilsBase.ParseGuid(ultraGridRelated.Selected.Rows[0].Cells["objectid"].Value);
                ShowProperties(objId);
            }
        }

        /// <summary>
        /// Shows nothing for an empty id, a missing API object or a logged-out session.
        /// </summary>
        private void ShowProperties(Guid mesaObjId)
        {
            if (Guid.Empty != mesaObjId && mesaApiUI != null && mesaApiUI.LoggedIn)
                mesaApiUI.ShowObjectProperties(mesaObjId);
        }

        /// <summary>
        /// Flushes any open overlay edit, resizes the active row to its new content, sends changed
        /// rows to the host and hides both overlays. It runs from many grid events and from SetData
        /// and CreateNewNote.
        /// </summary>
        public void SaveChanges()
        {
            bool bUpdate = false;

            if (txtNote.Visible)
            {
                bUpdate = true;
                UpdateNoteCell();
            }

            if (!bUpdate)
                bUpdate = dtpDate.Visible;

            // PerformAutoSize can raise AfterRowResize, which calls SaveChanges again; setting the
            // row's Tag to false for the duration makes that nested call skip this block, since
            // ParseBoolean treats the null Tag as true.
            if (bUpdate && ultraGridRelated.ActiveRow != null &&
                MesaUtilsBase.ParseBoolean(ultraGridRelated.ActiveRow.Tag, true))
            {
                ultraGridRelated.ActiveRow.Tag = false;
                ultraGridRelated.ActiveRow.PerformAutoSize();
                ultraGridRelated.ActiveRow.Tag = null;
            }

            // Rows are also pushed when the grid is not visible, even with no overlay open.
            if (bUpdate || !ultraGridRelated.Visible)
                UpdateRelatedObjects();

            dtpDate.Visible = false;
            txtNote.Visible = false;
        }

        /// <summary>
        /// Skips the assignment when the cell already holds the same text.
        /// </summary>
        private void UpdateNoteCell()
        {
            if (ultraGridRelated.ActiveCell != null)
                if (!ultraGridRelated.ActiveCell.Value.Equals(txtNote.Text))
                    ultraGridRelated.ActiveCell.Value = txtNote.Text;
        }

        /// <summary>
        /// Reports whether the check box for a type is checked; any type other than NOTE, HISTORY
        /// and EMAIL gives false.
        /// </summary>
        public bool NeedRelatedTypes(int objType)
        {
            bool retVal = false;

            switch (objType)
            {
                case (int) MesaObjectType.NOTE:
                    retVal = ultraChkNotes.Checked;
                    break;
                case (int) MesaObjectType.HISTORY:
                    retVal = ultraChkHistory.Checked;
                    break;
                case (int) MesaObjectType.EMAIL:
                    retVal = ultraChkEmail.Checked;
                    break;
            }

            return retVal;
        }

        /// <summary>
        /// Returns the "valtext" of the first row matching both id and type, and an empty string
        /// when the table is missing, nothing matches or a cast fails.
        /// </summary>
        private string GetObjectBulkItemString(Guid mesaObjIdFind, int itemType)
        {
            string retVal = string.Empty;
            if (dtBulkItemsSrc == null)
                return retVal;

            try
            {
                DataRow row = null;
                for (int i = 0; i < dtBulkItemsSrc.Rows.Count; i++)
                {
                    row = dtBulkItemsSrc.Rows[i];
                    if (mesaObjIdFind == (Guid) row["objectid"])
                        if (itemType == (int) row["type"])
                        {
                            retVal = row["valtext"].ToString();
                            break;
                        }
                }
            }
            catch
            {
            }

            return retVal;
        }

        /// <summary>
        /// Configures the first band once: adds the unbound "TypeName" column at the first
        /// position, hides the id and type columns, sizes and formats the visible ones and sorts by
        /// "created" descending. If a required column such as "created" or "Regarding" is missing,
        /// the empty catch ends the setup silently and ResumeLayout still runs.
        /// </summary>
        private void ultraGridRelated_InitializeLayout(object sender, InitializeLayoutEventArgs e)
        {
            if (doneOnce) return;

            doneOnce = true;
            try
            {
                ultraGridRelated.SuspendLayout();

                UltraGridBand band = e.Layout.Bands[0];

                if (!band.Columns.Exists("TypeName"))
                    band.Columns.Add("TypeName", "Type").Header.VisiblePosition = 0;

                band.Override.BorderStyleRow = UIElementBorderStyle.None;
                band.Override.BorderStyleCell = UIElementBorderStyle.None;
                band.Override.BorderStyleHeader = UIElementBorderStyle.None;
                band.Override.HeaderClickAction = HeaderClickAction.SortMulti;
                band.Override.CellAppearance.TextTrimming = TextTrimming.EllipsisWord;

                ultraGridRelated.DisplayLayout.Appearance.BackColor = SystemColors.ControlLightLight;
                ultraGridRelated.DisplayLayout.ScrollStyle = ScrollStyle.Immediate;
                e.Layout.Override.RowSizing = RowSizing.AutoFree;
                e.Layout.Override.RowSizingAutoMaxLines = 10;

                band.Override.RowSelectorAppearance.BackColor = ultraGridRelated.DisplayLayout.Appearance.BackColor;
                band.Override.RowSelectorAppearance.BorderColor = Color.FromArgb(122, 150, 223);

                if (band.Columns.Exists("objectid"))
                    band.Columns["objectid"].Hidden = true;
                if (band.Columns.Exists("type"))
                    band.Columns["type"].Hidden = true;
                if (band.Columns.Exists("ownerid"))
                    band.Columns["ownerid"].Hidden = true;
                if (band.Columns.Exists("creatorid"))
                    band.Columns["creatorid"].Hidden = true;
                if (band.Columns.Exists("itemtype"))
                    band.Columns["itemtype"].Hidden = true;
                if (band.Columns.Exists("inactive"))
                    band.Columns["inactive"].Hidden = true;
                if (band.Columns.Exists("Owner"))
                    band.Columns["Owner"].Hidden = true;
                if (band.Columns.Exists("linkedtype"))
                    band.Columns["linkedtype"].Hidden = true;


                UltraGridColumn col = null;
                if (InfragisticsWork.GetBandColumn(band, "Linked Item", ref col))
                {
                    col.Hidden = !chkShowLinkedItems_Notes.Checked;
                    col.CellActivation = Activation.ActivateOnly;
                }


                band.Columns["created"].Header.Caption = "Created";
                band.Columns["created"].Format = "g";
                band.Columns["created"].CellActivation = Activation.ActivateOnly;
                band.Columns["created"].Width = 115;

                if (band.Columns.Exists("Creator"))
                {
                    band.Columns["Creator"].Header.VisiblePosition = band.Columns.Count - 1;
                    band.Columns["Creator"].CellActivation = Activation.ActivateOnly;
                    band.Columns["Creator"].Width = 100;
                }

                band.Columns["Regarding"].CellMultiLine = DefaultableBoolean.True;
                band.Columns["Regarding"].VertScrollBar = true;
                // The starting width is the grid's width minus 460 pixels, after which
                // ResizeAllColumns scales the columns to fit the grid.
                band.Columns["Regarding"].Width = ultraGridRelated.Width - 460;
                band.Columns["TypeName"].Width = 60;

                ultraGridRelated.DisplayLayout.AutoFitStyle = AutoFitStyle.ResizeAllColumns;

                band.SortedColumns.Clear();
                band.Columns["created"].SortIndicator = SortIndicator.Descending;
            }
            catch
            {
            }

            ultraGridRelated.ResumeLayout();
        }

        /// <summary>
        /// Makes the object's "Regarding" cell active and starts editing it, which goes through
        /// BeforeEnterEditMode and so opens the overlay text box; nothing happens when the id is
        /// not in the grid.
        /// </summary>
        public void SetActiveObject(Guid mesaObjId)
        {
            UltraGridRow row = null;

            ultraGridRelated.Focus();
            if (GetRowById(ref row, mesaObjId))
                if (row != null)
                {
                    UltraGridCell rowCell = row.Cells["Regarding"];
                    ultraGridRelated.ActiveCell = rowCell;
                    ultraGridRelated.Focus();
                    if (rowCell.CanEnterEditMode)
                        ultraGridRelated.PerformAction(UltraGridAction.EnterEditModeAndDropdown);
                }
        }

        /// <summary>
        /// Blank text is not allowed in the dialog, so an accepted note reaches CreateNewNote with
        /// text and is written straight into the cell rather than opened for editing.
        /// </summary>
        internal void CreateNewNoteWithPopup()
        {
            TextInputForm inputForm = new TextInputForm();
            inputForm.Title = "Create a note";
            inputForm.Directions = "Enter the text you would like for the note.";
            inputForm.AllowBlankText = false;
            inputForm.InputType = InputType.MultiLine;

            if (inputForm.ShowDialog(this) == DialogResult.OK)
                CreateNewNote((int)MesaObjectType.NOTE, inputForm.InputText);
        }

        internal void CreateNewNote(int objectType)
        {
            CreateNewNote(objectType, string.Empty);
        }

        /// <summary>
        /// Flushes pending edits, asks the host to add the object, stores the text as its note
        /// item, and then either fills the new row's "Regarding" cell or opens it for editing when
        /// no text was given. Nothing is created while the lock button is pressed or disabled.
        /// Counts are refreshed even when the add fails or throws.
        /// </summary>
        internal void CreateNewNote(int objectType, string noteText)
        {

            SaveChanges();

            // don't create a new note if we are in read-only mode
            if (ultraCheckLock.Checked || !ultraCheckLock.Enabled)
                return;

            try
            {
                // Create a default new note
                Guid guidNewObjId = Guid.NewGuid();
                string mesaObjName = "New " + mesaApiUI.Schema.ObjectSingularNameGet(objectType);
                if (!AddRelatedObject(guidNewObjId, objectType, mesaObjName))
                    // did not work, exit
                    return;

                // Add in the note
                mesaApiUI.ItemAddUpdate((int)MesaPropertyType.TNOTENOTE, noteText, guidNewObjId, 14);

                UltraGridRow row = null;
                // The new row is looked up by id after the host handles the add; if the grid holds
                // no such row, the item is stored but nothing is shown or edited.
                if (GetRowById(ref row, guidNewObjId))
                    if (row != null)
                    {
                        UltraGridCell rowCell = row.Cells["Regarding"];

                        if (!string.IsNullOrEmpty(noteText))
                        { 
                            rowCell.SetValue(noteText, true);
                            row.PerformAutoSize();
                        }
                        else if (rowCell.CanEnterEditMode)
                        {
                            row.Activate();
                            ultraGridRelated.ActiveCell = rowCell;
                            ultraGridRelated.Focus();
                            ultraGridRelated.PerformAction(UltraGridAction.EnterEditMode);
                        }
                    }
            }
            catch (Exception ex)
            {
                MesaUtils.ShowFormatedErrMsg("Unable to properly create a new note.", ex.Message);
            }

            ShowCounts();
        }

        /// <summary>
        /// Loads the object through the API and adds a row for it, filling only the columns the
        /// table has. Emails take their name as "Regarding"; notes and history take text from the
        /// bulk table when one is set, otherwise from the object's TNOTENOTE item. Nothing is added
        /// when the lookup returns an error message or no object.
        /// </summary>
        private void AddObjectToDataSet(Guid mesaObjId)
        {
            if (dtObjectsDest is null || mesaApiUI is null)
                return;

            MesaObject mesaObject = null;

            if (mesaApiUI.MesaObjectGet(mesaObjId, ref mesaObject).Length == 0 && mesaObject is not null)
            {
                DataRow newRow = dtObjectsDest.NewRow();

                string creatorName = mesaApiUI.UserObjects.GetRoleName(mesaObject.CreatorId);

                if (dtObjectsDest.Columns.Contains("objectid"))
                    newRow["objectid"] = mesaObjId;
                if (dtObjectsDest.Columns.Contains("type"))
                    newRow["type"] = mesaObject.ObjectType;
                if (dtObjectsDest.Columns.Contains("created"))
                    newRow["created"] = mesaObject.Created;
                if (dtObjectsDest.Columns.Contains("ownerid"))
                    newRow["ownerid"] = mesaObject.OwnerId;
                if (dtObjectsDest.Columns.Contains("creatorid"))
                    newRow["creatorid"] = mesaObject.CreatorId;
                if (dtObjectsDest.Columns.Contains("Creator"))
                    newRow["Creator"] = creatorName;

                if (dtObjectsDest.Columns.Contains("Linked Item") && dtObjectsDest.Columns.Contains("linkedType") &&
                    mesaUIForm is not null && mesaUIForm.ShowingNameType is not null)
                {
                    newRow["linkedType"] = mesaUIForm.ShowingNameType.Type;
                    newRow["Linked Item"] = mesaUIForm.ShowingNameType.Name;
                }

                if (mesaObject.ObjectType == (int) MesaObjectType.EMAIL)
                    newRow["Regarding"] = mesaObject.Name;
                else if (null != dtBulkItemsSrc)
                {
                    if (mesaObject.ObjectType == (int) MesaObjectType.NOTE ||
                        mesaObject.ObjectType == (int) MesaObjectType.HISTORY)
                        newRow["Regarding"] = GetObjectBulkItemString(mesaObjId, (int) MesaPropertyType.TNOTENOTE);
                }
                else
                {
                    string sItemText = string.Empty;
                    MesaObjectWorker.GetItemText(mesaObject, (int) MesaPropertyType.TNOTENOTE, out sItemText, 0);
                    newRow["Regarding"] = sItemText;
                }

                dtObjectsDest.Rows.Add(newRow);

                // Re-applies the descending "created" sort so the new row takes its place by date.
                ultraGridRelated.DisplayLayout.Bands[0].SortedColumns.Clear();
                ultraGridRelated.DisplayLayout.Bands[0].Columns["created"].SortIndicator = SortIndicator.Descending;
            }
        }

        private void ActivateTopRow()
        {
        }

        /// <summary>
        /// Only check boxes with an integer Tag filter rows; the box's checked state is negated so
        /// that clearing it hides that type.
        /// </summary>
        private void ultraCheck_CheckedChanged(object sender, EventArgs e)
        {
            if (sender is UltraCheckEditor)
            {
                UltraCheckEditor check = (UltraCheckEditor) sender;
                if (check.Tag != null)
                    ShowTypes((int) check.Tag, !check.Checked);
            }
        }

        private void ultraCheckLock_CheckedChanged(object sender, EventArgs e)
        {
            ReadOnly = ultraCheckLock.Checked;
        }

        /// <summary>
        /// Reading gives the lock button's state; setting it switches add, update and delete on the
        /// grid together and makes the note overlay read-only, without changing the lock button
        /// itself.
        /// </summary>
        public bool ReadOnly
        {
            get
            {
                return ultraCheckLock.Checked;
            }
            set
            {
                if (value)
                {
                    ultraGridRelated.DisplayLayout.Override.AllowAddNew = Infragistics.Win.UltraWinGrid.AllowAddNew.No;
                    ultraGridRelated.DisplayLayout.Override.AllowUpdate = DefaultableBoolean.False;
                    ultraGridRelated.DisplayLayout.Override.AllowDelete = DefaultableBoolean.False;
                }
                else
                {
                    ultraGridRelated.DisplayLayout.Override.AllowAddNew = Infragistics.Win.UltraWinGrid.AllowAddNew.Yes;
                    ultraGridRelated.DisplayLayout.Override.AllowUpdate = DefaultableBoolean.True;
                    ultraGridRelated.DisplayLayout.Override.AllowDelete = DefaultableBoolean.True;
                }
                txtNote.ReadOnly = value;

                this.Refresh();
            }
        }

        /// <summary>
        /// Only NOTE, EMAIL and HISTORY objects are added as rows, but counts are refreshed for any
        /// object with a non-empty id.
        /// </summary>
        public void AddToList(NameGuidType nameType)
        {
            if (nameType is not null && Guid.Empty != nameType.GuidId)
            {
                if (nameType.Type == (int)MesaObjectType.NOTE || nameType.Type == (int)MesaObjectType.EMAIL || nameType.Type == (int)MesaObjectType.HISTORY)
                    AddObjectToDataSet(nameType.GuidId);

                ShowCounts();
            }
        }

        /// <summary>
        /// Removes no row itself; only the counts are recalculated from what the grid now holds.
        /// </summary>
        public void RemoveMesaObjectFromList(NameGuidType nameType)
        {
            ShowCounts();
        }

        /// <summary>
        /// Locks the grid while data is loading and shows the busy picture; passing false unlocks
        /// it again.
        /// </summary>
        public void RetrievingData(bool retrieving)
        {
            ReadOnly = retrieving;

            picBoxBusy.Visible = retrieving;
            ShowCounts();
        }

        /// <summary>
        /// Icons are set only when Init ran before the control loaded.
        /// </summary>
        private void RelatedNotes_Load(object sender, EventArgs e)
        {
            if (mesaApiUI is not null)
            {
                ultraChkEmail.Appearance.Image = mesaApiUI.ImageManager.GetImage((int)MesaObjectType.EMAIL, ImageSize.Small);
                ultraChkHistory.Appearance.Image = mesaApiUI.ImageManager.GetImage((int)MesaObjectType.HISTORY, ImageSize.Small);
                ultraChkNotes.Appearance.Image = mesaApiUI.ImageManager.GetImage((int)MesaObjectType.NOTE, ImageSize.Small);
            }
        }

        /// <summary>
        /// Flips the stored setting by reading the stored value rather than the check box, then
        /// shows or hides the "Linked Item" column from the check box's current state.
        /// </summary>
        private void chkShowLinkedItems_Notes_Click(object sender, EventArgs e)
        {
            if (checkChangedEvent_Suppress)
                return;  //...... Exiting event handler: 'CheckChanged'

            if (sender is UltraCheckEditor)
            {
                int type = (int)MesaObjectType.NOTE;
                bool bChecked = ShowLinkedItems_GetSetting(type.ToString());
                ShowLinkedItems_SetSetting(!bChecked, type.ToString());

                UltraGridColumn col = null;
                if (InfragisticsWork.GetBandColumn(ultraGridRelated, "Linked Item", ref col))
                    col.Hidden = !chkShowLinkedItems_Notes.Checked;
            }
        }

        /// <summary>
        /// Inverts the stored NOTE setting without touching the check box or the column.
        /// </summary>
        public void ShowLinked_SwapSetting()
        {
            int objType = (int)MesaObjectType.NOTE;
            if (ShowLinkedItems_GetSetting(objType.ToString()))
                ShowLinkedItems_SetSetting(false, objType.ToString());
            else
                ShowLinkedItems_SetSetting(true, objType.ToString());
        }

        /// <summary>
        /// Changes the check box without flipping the stored setting, because the handler returns
        /// early while the flag is set.
        /// </summary>
        public void chkShowLinked_SetCheck(bool showLinked)
        {
            checkChangedEvent_Suppress = true;
            chkShowLinkedItems_Notes.Checked = showLinked;
            checkChangedEvent_Suppress = false;
        }

        /// <summary>
        /// The key name is the form's plugin type and the sub-type joined by a colon, and the value
        /// is "True" or "False".
        /// </summary>
        private void ShowLinkedItems_SetSetting(bool newSetting, string subType)
        {
            // Build the settings string
            int tabType = mesaUIForm.PluginType;
            string strName = tabType.ToString() + ":" + subType;
            string strValue = newSetting.ToString();

            mesaApiUI.RegistrySetKeyValue("ShowLinkedItemsInRelatedTabs", strName, strValue);
        }

        /// <summary>
        /// A missing value or anything other than the exact string "False" counts as true.
        /// </summary>
        private bool ShowLinkedItems_GetSetting(string subtype)
        {
            bool retVal = true;

            int tabType = mesaUIForm.PluginType;
            string strName = tabType.ToString() + ":" + subtype;
            string strValue = "";
            mesaApiUI.RegistryGetKeyValue("ShowLinkedItemsInRelatedTabs", strName, ref strValue);
            if (strValue == "False")
                retVal = false;

            return retVal;
        }

        /// <summary>
        /// Delete goes through DeleteSelectedRows so that BeforeRowsDeleted asks for confirmation
        /// and deletes the objects before the rows leave the grid.
        /// </summary>
        private void ultraToolbarsManager1_ToolClick(object sender, ToolClickEventArgs e)
        {
            string key = e.Tool.Key;
            if (key == "notesDelete")
                ultraGridRelated.DeleteSelectedRows();
            else if (key == "notesDetails")
                OpenNoteObject();
            else if (key == "notesProperties")
                ShowProperties();
            else if (key == "notesNew")
                CreateNewNoteWithPopup();

        }

        /// <summary>
        /// Details and Properties need exactly one selected row; Delete needs at least one.
        /// </summary>
        private void EnableMenuItems()
        {
            int numsel = ultraGridRelated.Selected.Rows.Count;
            bool bOneSel = (numsel == 1);

            InfragisticsWork.ToolBaseEnable(ultraToolbarsManager1, "notesDetails", bOneSel);
            InfragisticsWork.ToolBaseEnable(ultraToolbarsManager1, "notesProperties", bOneSel);

            InfragisticsWork.ToolBaseEnable(ultraToolbarsManager1, "notesDelete", numsel > 0);
        }

        private void ultraToolbarsManager1_BeforeToolDropdown(object sender, BeforeToolDropdownEventArgs e)
        {
            // Selects the row under the last mouse-down so the context menu acts on the row that
            // was right-clicked.
            FirstColumnClicked();  // ensure a selection

            EnableMenuItems();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls and wires their events: the grid fills the control and uses the
        /// toolbar manager's popup menu, whose tool keys "notesNew", "notesDelete", "notesDetails"
        /// and "notesProperties" are the ones ToolClick tests. The Faxes, Calls and Lock check
        /// boxes are created hidden, and every type check box starts checked.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance4 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance5 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance6 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance7 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance8 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance9 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance10 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance11 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance12 = new Infragistics.Win.Appearance();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RelatedNotes));
            Infragistics.Win.UltraWinToolbars.ButtonTool ButtonTool1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("notesNew");
            Infragistics.Win.Appearance appearance13 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance14 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool ButtonTool2 = new Infragistics.Win.UltraWinToolbars.ButtonTool("notesDelete");
            Infragistics.Win.Appearance appearance15 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool ButtonTool3 = new Infragistics.Win.UltraWinToolbars.ButtonTool("notesDetails");
            Infragistics.Win.UltraWinToolbars.ButtonTool ButtonTool4 = new Infragistics.Win.UltraWinToolbars.ButtonTool("notesProperties");
            Infragistics.Win.UltraWinToolbars.PopupMenuTool PopupMenuTool1 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("PopupMenuTool1");
            Infragistics.Win.UltraWinToolbars.ButtonTool ButtonTool5 = new Infragistics.Win.UltraWinToolbars.ButtonTool("notesNew");
            Infragistics.Win.UltraWinToolbars.ButtonTool ButtonTool6 = new Infragistics.Win.UltraWinToolbars.ButtonTool("notesDelete");
            Infragistics.Win.UltraWinToolbars.ButtonTool ButtonTool7 = new Infragistics.Win.UltraWinToolbars.ButtonTool("notesDetails");
            Infragistics.Win.UltraWinToolbars.ButtonTool ButtonTool8 = new Infragistics.Win.UltraWinToolbars.ButtonTool("notesProperties");
            this.dtpDate = new System.Windows.Forms.DateTimePicker();
            this.txtNote = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
            this.ultraGridRelated = new Infragistics.Win.UltraWinGrid.UltraGrid();
            this.ultraChkNotes = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            this.ultraChkHistory = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            this.ultraChkFaxes = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            this.ultraChkCalls = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            this.ultraChkEmail = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            this.ultraCheckLock = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            this.chkShowLinkedItems_Notes = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            this.panel1 = new System.Windows.Forms.Panel();
            this.picBoxBusy = new System.Windows.Forms.PictureBox();
            this.ultraToolbarsManager1 = new Infragistics.Win.UltraWinToolbars.UltraToolbarsManager(this.components);
            this._RelatedNotes_Toolbars_Dock_Area_Left = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this._RelatedNotes_Toolbars_Dock_Area_Right = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this._RelatedNotes_Toolbars_Dock_Area_Top = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this._RelatedNotes_Toolbars_Dock_Area_Bottom = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            ((System.ComponentModel.ISupportInitialize)(this.txtNote)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraGridRelated)).BeginInit();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picBoxBusy)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraToolbarsManager1)).BeginInit();
            this.SuspendLayout();
            // 
            // dtpDate
            // 
            this.dtpDate.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.dtpDate.Location = new System.Drawing.Point(770, 80);
            this.dtpDate.Name = "dtpDate";
            this.dtpDate.ShowUpDown = true;
            this.dtpDate.Size = new System.Drawing.Size(104, 20);
            this.dtpDate.TabIndex = 9;
            this.dtpDate.TabStop = false;
            this.dtpDate.ValueChanged += new System.EventHandler(this.dtpDate_ValueChanged);
            this.dtpDate.Leave += new System.EventHandler(this.dtpDate_Leave);
            this.dtpDate.KeyDown += new System.Windows.Forms.KeyEventHandler(this.dtpDate_KeyDown);
            // 
            // txtNote
            // 
            this.txtNote.Location = new System.Drawing.Point(765, 51);
            this.txtNote.Name = "txtNote";
            this.txtNote.Size = new System.Drawing.Size(102, 21);
            this.txtNote.TabIndex = 8;
            this.txtNote.TextChanged += new System.EventHandler(this.txtNote_TextChanged);
            this.txtNote.Leave += new System.EventHandler(this.txtNote_Leave);
            this.txtNote.KeyUp += new System.Windows.Forms.KeyEventHandler(this.txtNote_KeyUp);
            // 
            // ultraGridRelated
            // 
            this.ultraToolbarsManager1.SetContextMenuUltra(this.ultraGridRelated, "PopupMenuTool1");
            appearance1.BackColor = System.Drawing.SystemColors.Window;
            appearance1.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(122)))), ((int)(((byte)(150)))), ((int)(((byte)(223)))));
            this.ultraGridRelated.DisplayLayout.Appearance = appearance1;
            this.ultraGridRelated.DisplayLayout.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
            this.ultraGridRelated.DisplayLayout.CaptionVisible = Infragistics.Win.DefaultableBoolean.False;
            appearance2.BackColor = System.Drawing.SystemColors.ActiveBorder;
            appearance2.BackColor2 = System.Drawing.SystemColors.ControlDark;
            appearance2.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
            appearance2.BorderColor = System.Drawing.SystemColors.Window;
            this.ultraGridRelated.DisplayLayout.GroupByBox.Appearance = appearance2;
            appearance3.ForeColor = System.Drawing.SystemColors.GrayText;
            this.ultraGridRelated.DisplayLayout.GroupByBox.BandLabelAppearance = appearance3;
            this.ultraGridRelated.DisplayLayout.GroupByBox.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
            this.ultraGridRelated.DisplayLayout.GroupByBox.Hidden = true;
            appearance4.BackColor = System.Drawing.SystemColors.ControlLightLight;
            appearance4.BackColor2 = System.Drawing.SystemColors.Control;
            appearance4.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
            appearance4.ForeColor = System.Drawing.SystemColors.GrayText;
            this.ultraGridRelated.DisplayLayout.GroupByBox.PromptAppearance = appearance4;
            this.ultraGridRelated.DisplayLayout.MaxColScrollRegions = 1;
            this.ultraGridRelated.DisplayLayout.MaxRowScrollRegions = 1;
            appearance5.BackColor = System.Drawing.SystemColors.Window;
            appearance5.ForeColor = System.Drawing.SystemColors.ControlText;
            this.ultraGridRelated.DisplayLayout.Override.ActiveCellAppearance = appearance5;
            this.ultraGridRelated.DisplayLayout.Override.AllowRowFiltering = Infragistics.Win.DefaultableBoolean.True;
            this.ultraGridRelated.DisplayLayout.Override.BorderStyleCell = Infragistics.Win.UIElementBorderStyle.Dotted;
            this.ultraGridRelated.DisplayLayout.Override.BorderStyleRow = Infragistics.Win.UIElementBorderStyle.Dotted;
            appearance6.BackColor = System.Drawing.SystemColors.Window;
            this.ultraGridRelated.DisplayLayout.Override.CardAreaAppearance = appearance6;
            appearance7.BorderColor = System.Drawing.Color.Silver;
            appearance7.TextTrimming = Infragistics.Win.TextTrimming.EllipsisCharacter;
            this.ultraGridRelated.DisplayLayout.Override.CellAppearance = appearance7;
            this.ultraGridRelated.DisplayLayout.Override.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.EditAndSelectText;
            this.ultraGridRelated.DisplayLayout.Override.CellPadding = 0;
            appearance8.BackColor = System.Drawing.SystemColors.Control;
            appearance8.BackColor2 = System.Drawing.SystemColors.ControlDark;
            appearance8.BackGradientAlignment = Infragistics.Win.GradientAlignment.Element;
            appearance8.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
            appearance8.BorderColor = System.Drawing.SystemColors.Window;
            appearance8.ForeColor = System.Drawing.SystemColors.HighlightText;
            this.ultraGridRelated.DisplayLayout.Override.GroupByRowAppearance = appearance8;
            appearance9.TextHAlignAsString = "Left";
            this.ultraGridRelated.DisplayLayout.Override.HeaderAppearance = appearance9;
            this.ultraGridRelated.DisplayLayout.Override.HeaderClickAction = Infragistics.Win.UltraWinGrid.HeaderClickAction.SortMulti;
            this.ultraGridRelated.DisplayLayout.Override.HeaderStyle = Infragistics.Win.HeaderStyle.WindowsXPCommand;
            appearance10.BackColor = System.Drawing.SystemColors.Window;
            appearance10.BorderColor = System.Drawing.Color.Silver;
            this.ultraGridRelated.DisplayLayout.Override.RowAppearance = appearance10;
            appearance11.BackColor = System.Drawing.SystemColors.ControlLight;
            this.ultraGridRelated.DisplayLayout.Override.TemplateAddRowAppearance = appearance11;
            this.ultraGridRelated.DisplayLayout.ScrollBounds = Infragistics.Win.UltraWinGrid.ScrollBounds.ScrollToFill;
            this.ultraGridRelated.DisplayLayout.ScrollStyle = Infragistics.Win.UltraWinGrid.ScrollStyle.Immediate;
            this.ultraGridRelated.DisplayLayout.ViewStyleBand = Infragistics.Win.UltraWinGrid.ViewStyleBand.OutlookGroupBy;
            this.ultraGridRelated.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ultraGridRelated.Location = new System.Drawing.Point(0, 25);
            this.ultraGridRelated.Name = "ultraGridRelated";
            this.ultraGridRelated.Size = new System.Drawing.Size(878, 223);
            this.ultraGridRelated.TabIndex = 10;
            this.ultraGridRelated.BeforeEnterEditMode += new System.ComponentModel.CancelEventHandler(this.ultraGridRelated_BeforeEnterEditMode);
            this.ultraGridRelated.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ultraGridRelated_MouseDown);
            this.ultraGridRelated.AfterRowResize += new Infragistics.Win.UltraWinGrid.RowEventHandler(this.ultraGridRelated_AfterRowResize);
            this.ultraGridRelated.InitializeLayout += new Infragistics.Win.UltraWinGrid.InitializeLayoutEventHandler(this.ultraGridRelated_InitializeLayout);
            this.ultraGridRelated.AfterColRegionSize += new Infragistics.Win.UltraWinGrid.ColScrollRegionEventHandler(this.ultraGridRelated_AfterColRegionSize);
            this.ultraGridRelated.BeforeRowsDeleted += new Infragistics.Win.UltraWinGrid.BeforeRowsDeletedEventHandler(this.ultraGridRelated_BeforeRowsDeleted);
            this.ultraGridRelated.AfterColPosChanged += new Infragistics.Win.UltraWinGrid.AfterColPosChangedEventHandler(this.ultraGridRelated_AfterColPosChanged);
            this.ultraGridRelated.BeforeCellDeactivate += new System.ComponentModel.CancelEventHandler(this.ultraGridRelated_BeforeCellDeactivate);
            this.ultraGridRelated.InitializeRow += new Infragistics.Win.UltraWinGrid.InitializeRowEventHandler(this.ultraGridRelated_InitializeRow);
            this.ultraGridRelated.AfterRowRegionSize += new Infragistics.Win.UltraWinGrid.RowScrollRegionEventHandler(this.ultraGridRelated_AfterRowRegionSize);
            this.ultraGridRelated.DoubleClick += new System.EventHandler(this.ultraGridRelated_DoubleClick);
            this.ultraGridRelated.Validated += new System.EventHandler(this.ultraGridRelated_Validated);
            this.ultraGridRelated.AfterRowRegionScroll += new Infragistics.Win.UltraWinGrid.RowScrollRegionEventHandler(this.ultraGridRelated_AfterRowRegionScroll);
            this.ultraGridRelated.AfterColRegionScroll += new Infragistics.Win.UltraWinGrid.ColScrollRegionEventHandler(this.ultraGridRelated_AfterColRegionScroll);
            // 
            // ultraChkNotes
            // 
            this.ultraChkNotes.BackColor = System.Drawing.Color.Transparent;
            this.ultraChkNotes.BackColorInternal = System.Drawing.Color.Transparent;
            this.ultraChkNotes.Checked = true;
            this.ultraChkNotes.CheckState = System.Windows.Forms.CheckState.Checked;
            this.ultraChkNotes.Location = new System.Drawing.Point(159, 4);
            this.ultraChkNotes.Name = "ultraChkNotes";
            this.ultraChkNotes.Size = new System.Drawing.Size(116, 20);
            this.ultraChkNotes.TabIndex = 1;
            this.ultraChkNotes.Text = "Notes";
            this.ultraChkNotes.CheckedChanged += new System.EventHandler(this.ultraCheck_CheckedChanged);
            // 
            // ultraChkHistory
            // 
            this.ultraChkHistory.BackColor = System.Drawing.Color.Transparent;
            this.ultraChkHistory.BackColorInternal = System.Drawing.Color.Transparent;
            this.ultraChkHistory.Checked = true;
            this.ultraChkHistory.CheckState = System.Windows.Forms.CheckState.Checked;
            this.ultraChkHistory.Location = new System.Drawing.Point(294, 4);
            this.ultraChkHistory.Name = "ultraChkHistory";
            this.ultraChkHistory.Size = new System.Drawing.Size(107, 20);
            this.ultraChkHistory.TabIndex = 2;
            this.ultraChkHistory.Text = "History";
            this.ultraChkHistory.CheckedChanged += new System.EventHandler(this.ultraCheck_CheckedChanged);
            // 
            // ultraChkFaxes
            // 
            this.ultraChkFaxes.BackColor = System.Drawing.Color.Transparent;
            this.ultraChkFaxes.BackColorInternal = System.Drawing.Color.Transparent;
            this.ultraChkFaxes.Checked = true;
            this.ultraChkFaxes.CheckState = System.Windows.Forms.CheckState.Checked;
            this.ultraChkFaxes.Location = new System.Drawing.Point(574, 3);
            this.ultraChkFaxes.Name = "ultraChkFaxes";
            this.ultraChkFaxes.Size = new System.Drawing.Size(62, 20);
            this.ultraChkFaxes.TabIndex = 3;
            this.ultraChkFaxes.Text = "Faxes";
            this.ultraChkFaxes.Visible = false;
            this.ultraChkFaxes.CheckedChanged += new System.EventHandler(this.ultraCheck_CheckedChanged);
            // 
            // ultraChkCalls
            // 
            this.ultraChkCalls.BackColor = System.Drawing.Color.Transparent;
            this.ultraChkCalls.BackColorInternal = System.Drawing.Color.Transparent;
            this.ultraChkCalls.Checked = true;
            this.ultraChkCalls.CheckState = System.Windows.Forms.CheckState.Checked;
            this.ultraChkCalls.Location = new System.Drawing.Point(574, 2);
            this.ultraChkCalls.Name = "ultraChkCalls";
            this.ultraChkCalls.Size = new System.Drawing.Size(54, 20);
            this.ultraChkCalls.TabIndex = 4;
            this.ultraChkCalls.Text = "Calls";
            this.ultraChkCalls.Visible = false;
            this.ultraChkCalls.CheckedChanged += new System.EventHandler(this.ultraCheck_CheckedChanged);
            // 
            // ultraChkEmail
            // 
            this.ultraChkEmail.BackColor = System.Drawing.Color.Transparent;
            this.ultraChkEmail.BackColorInternal = System.Drawing.Color.Transparent;
            this.ultraChkEmail.Checked = true;
            this.ultraChkEmail.CheckState = System.Windows.Forms.CheckState.Checked;
            this.ultraChkEmail.Location = new System.Drawing.Point(429, 3);
            this.ultraChkEmail.Name = "ultraChkEmail";
            this.ultraChkEmail.Size = new System.Drawing.Size(105, 20);
            this.ultraChkEmail.TabIndex = 5;
            this.ultraChkEmail.Text = "EMail";
            this.ultraChkEmail.CheckedChanged += new System.EventHandler(this.ultraCheck_CheckedChanged);
            // 
            // ultraCheckLock
            // 
            appearance12.Image = resources.GetObject("appearance13.Image");
            appearance12.TextHAlignAsString = "Center";
            this.ultraCheckLock.Appearance = appearance12;
            this.ultraCheckLock.Location = new System.Drawing.Point(642, 2);
            this.ultraCheckLock.Name = "ultraCheckLock";
            this.ultraCheckLock.Size = new System.Drawing.Size(75, 23);
            this.ultraCheckLock.Style = Infragistics.Win.EditCheckStyle.Button;
            this.ultraCheckLock.TabIndex = 6;
            this.ultraCheckLock.Text = "Lock";
            this.ultraCheckLock.Visible = false;
            this.ultraCheckLock.CheckedChanged += new System.EventHandler(this.ultraCheckLock_CheckedChanged);
            // 
            // chkShowLinkedItems_Notes
            // 
            this.chkShowLinkedItems_Notes.BackColor = System.Drawing.Color.Transparent;
            this.chkShowLinkedItems_Notes.BackColorInternal = System.Drawing.Color.Transparent;
            this.chkShowLinkedItems_Notes.Checked = true;
            this.chkShowLinkedItems_Notes.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkShowLinkedItems_Notes.Location = new System.Drawing.Point(10, 4);
            this.chkShowLinkedItems_Notes.Name = "chkShowLinkedItems_Notes";
            this.chkShowLinkedItems_Notes.Size = new System.Drawing.Size(131, 20);
            this.chkShowLinkedItems_Notes.TabIndex = 25;
            this.chkShowLinkedItems_Notes.Text = "Show From Linked";
            this.chkShowLinkedItems_Notes.CheckedChanged += new System.EventHandler(this.chkShowLinkedItems_Notes_Click);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.picBoxBusy);
            this.panel1.Controls.Add(this.ultraChkCalls);
            this.panel1.Controls.Add(this.ultraChkEmail);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(878, 25);
            this.panel1.TabIndex = 30;
            // 
            // picBoxBusy
            // 
            this.picBoxBusy.Image = global::Mesa.Properties.Resources.flower;
            this.picBoxBusy.Location = new System.Drawing.Point(540, 5);
            this.picBoxBusy.Name = "picBoxBusy";
            this.picBoxBusy.Size = new System.Drawing.Size(15, 15);
            this.picBoxBusy.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.picBoxBusy.TabIndex = 33;
            this.picBoxBusy.TabStop = false;
            this.picBoxBusy.Visible = false;
            // 
            // ultraToolbarsManager1
            // 
            this.ultraToolbarsManager1.DesignerFlags = 1;
            this.ultraToolbarsManager1.DockWithinContainer = this;
            this.ultraToolbarsManager1.ShowFullMenusDelay = 500;
            appearance13.Image = global::Mesa.Properties.Resources.R1432;
            ButtonTool1.SharedProps.AppearancesLarge.Appearance = appearance13;
            appearance14.Image = global::Mesa.Properties.Resources.R1416;
            ButtonTool1.SharedProps.AppearancesSmall.Appearance = appearance14;
            ButtonTool1.SharedProps.Caption = "Add Note";
            appearance15.Image = global::Mesa.Properties.Resources.Delete;
            ButtonTool2.SharedProps.AppearancesSmall.Appearance = appearance15;
            ButtonTool2.SharedProps.Caption = "Delete";
            ButtonTool3.SharedProps.Caption = "Details";
            ButtonTool4.SharedProps.Caption = "Properties";
            PopupMenuTool1.SharedProps.Caption = "PopupMenuTool1";
            ButtonTool6.InstanceProps.IsFirstInGroup = true;
            ButtonTool7.InstanceProps.IsFirstInGroup = true;
            PopupMenuTool1.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            ButtonTool5,
            ButtonTool6,
            ButtonTool7,
            ButtonTool8});
            this.ultraToolbarsManager1.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            ButtonTool1,
            ButtonTool2,
            ButtonTool3,
            ButtonTool4,
            PopupMenuTool1});
            this.ultraToolbarsManager1.ToolClick += new Infragistics.Win.UltraWinToolbars.ToolClickEventHandler(this.ultraToolbarsManager1_ToolClick);
            this.ultraToolbarsManager1.BeforeToolDropdown += new Infragistics.Win.UltraWinToolbars.BeforeToolDropdownEventHandler(this.ultraToolbarsManager1_BeforeToolDropdown);
            // 
            // _RelatedNotes_Toolbars_Dock_Area_Left
            // 
            this._RelatedNotes_Toolbars_Dock_Area_Left.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._RelatedNotes_Toolbars_Dock_Area_Left.BackColor = System.Drawing.SystemColors.Control;
            this._RelatedNotes_Toolbars_Dock_Area_Left.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Left;
            this._RelatedNotes_Toolbars_Dock_Area_Left.ForeColor = System.Drawing.SystemColors.ControlText;
            this._RelatedNotes_Toolbars_Dock_Area_Left.Location = new System.Drawing.Point(0, 0);
            this._RelatedNotes_Toolbars_Dock_Area_Left.Name = "_RelatedNotes_Toolbars_Dock_Area_Left";
            this._RelatedNotes_Toolbars_Dock_Area_Left.Size = new System.Drawing.Size(0, 248);
            this._RelatedNotes_Toolbars_Dock_Area_Left.ToolbarsManager = this.ultraToolbarsManager1;
            // 
            // _RelatedNotes_Toolbars_Dock_Area_Right
            // 
            this._RelatedNotes_Toolbars_Dock_Area_Right.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._RelatedNotes_Toolbars_Dock_Area_Right.BackColor = System.Drawing.SystemColors.Control;
            this._RelatedNotes_Toolbars_Dock_Area_Right.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Right;
            this._RelatedNotes_Toolbars_Dock_Area_Right.ForeColor = System.Drawing.SystemColors.ControlText;
            this._RelatedNotes_Toolbars_Dock_Area_Right.Location = new System.Drawing.Point(878, 0);
            this._RelatedNotes_Toolbars_Dock_Area_Right.Name = "_RelatedNotes_Toolbars_Dock_Area_Right";
            this._RelatedNotes_Toolbars_Dock_Area_Right.Size = new System.Drawing.Size(0, 248);
            this._RelatedNotes_Toolbars_Dock_Area_Right.ToolbarsManager = this.ultraToolbarsManager1;
            // 
            // _RelatedNotes_Toolbars_Dock_Area_Top
            // 
            this._RelatedNotes_Toolbars_Dock_Area_Top.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._RelatedNotes_Toolbars_Dock_Area_Top.BackColor = System.Drawing.SystemColors.Control;
            this._RelatedNotes_Toolbars_Dock_Area_Top.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Top;
            this._RelatedNotes_Toolbars_Dock_Area_Top.ForeColor = System.Drawing.SystemColors.ControlText;
            this._RelatedNotes_Toolbars_Dock_Area_Top.Location = new System.Drawing.Point(0, 0);
            this._RelatedNotes_Toolbars_Dock_Area_Top.Name = "_RelatedNotes_Toolbars_Dock_Area_Top";
            this._RelatedNotes_Toolbars_Dock_Area_Top.Size = new System.Drawing.Size(878, 0);
            this._RelatedNotes_Toolbars_Dock_Area_Top.ToolbarsManager = this.ultraToolbarsManager1;
            // 
            // _RelatedNotes_Toolbars_Dock_Area_Bottom
            // 
            this._RelatedNotes_Toolbars_Dock_Area_Bottom.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._RelatedNotes_Toolbars_Dock_Area_Bottom.BackColor = System.Drawing.SystemColors.Control;
            this._RelatedNotes_Toolbars_Dock_Area_Bottom.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Bottom;
            this._RelatedNotes_Toolbars_Dock_Area_Bottom.ForeColor = System.Drawing.SystemColors.ControlText;
            this._RelatedNotes_Toolbars_Dock_Area_Bottom.Location = new System.Drawing.Point(0, 248);
            this._RelatedNotes_Toolbars_Dock_Area_Bottom.Name = "_RelatedNotes_Toolbars_Dock_Area_Bottom";
            this._RelatedNotes_Toolbars_Dock_Area_Bottom.Size = new System.Drawing.Size(878, 0);
            this._RelatedNotes_Toolbars_Dock_Area_Bottom.ToolbarsManager = this.ultraToolbarsManager1;
            // 
            // RelatedNotes
            // 
            this.Controls.Add(this.chkShowLinkedItems_Notes);
            this.Controls.Add(this.ultraCheckLock);
            this.Controls.Add(this.ultraChkNotes);
            this.Controls.Add(this.txtNote);
            this.Controls.Add(this.dtpDate);
            this.Controls.Add(this.ultraGridRelated);
            this.Controls.Add(this.ultraChkHistory);
            this.Controls.Add(this.ultraChkFaxes);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this._RelatedNotes_Toolbars_Dock_Area_Left);
            this.Controls.Add(this._RelatedNotes_Toolbars_Dock_Area_Right);
            this.Controls.Add(this._RelatedNotes_Toolbars_Dock_Area_Top);
            this.Controls.Add(this._RelatedNotes_Toolbars_Dock_Area_Bottom);
            this.Name = "RelatedNotes";
            this.Size = new System.Drawing.Size(878, 248);
            this.Load += new System.EventHandler(this.RelatedNotes_Load);
            ((System.ComponentModel.ISupportInitialize)(this.txtNote)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraGridRelated)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picBoxBusy)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraToolbarsManager1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
