#region Using Directives


using System;
using System.Data;
using System.Windows.Forms;

using Infragistics.Shared;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinEditors;
using Infragistics.Win.UltraWinSchedule;
using Infragistics.Win.UltraWinToolbars;
using Infragistics.Win.UltraWinMaskedEdit;
#endregion

using MesaUtilities;

namespace Mesa
{
    #region Class InfragisticsWork

    public class InfragisticsWork
    {
        #region Constructor

        public InfragisticsWork()
        {
        }

        #endregion

        #region Ultra Controls Date/Time
        public static void SetForDateAndTime(ref UltraDateTimeEditor ultra, bool allowDateEditing)
        {
            // "g" shows the short date with the short time. TabNavigation makes Tab move between
            // the date and time sections before leaving the control.
            ultra.FormatString = "g";
            ultra.TabNavigation = Infragistics.Win.UltraWinMaskedEdit.MaskedEditTabNavigation.NextSection;
            ultra.NullText = String.Empty;

            if (allowDateEditing)
            {
                // The input mask is only applied when editing is allowed, so the editor otherwise
                // keeps its existing mask.
                ultra.MaskInput = "mm/dd/yyyy h:mm tt";                   
            }
        }

        public static void SetUltraDateTime(ref UltraDateTimeEditor ultraDateTime, object dateTime) 
        {
            // Values that are not DateTime, or that fall before the editor's MinDate, are not
            // assigned. They clear the editor only when it allows nulls; otherwise the previous
            // value stays.
            if (dateTime is DateTime && (DateTime)dateTime >= ultraDateTime.MinDate)
            {
                ultraDateTime.Value = (DateTime)dateTime;     
            }
            else if (ultraDateTime.Nullable)
            {
                ultraDateTime.Value = DBNull.Value;
            }
        }

        #endregion

        #region Ultra Controls Combo Box
        public static void SelectUltraCboItem(ref Infragistics.Win.UltraWinEditors.UltraComboEditor ultraCbo, int dataValue, bool setFirstIfNotFound)
        {
            if (ultraCbo.Items.Count == 0)
            {
                return;
            }

            int selectedIndex = -1;
            for (int i = 0; i < ultraCbo.Items.Count; i++)
            {
                ValueListItem item = ultraCbo.Items[i];
                // Only items whose DataValue is a boxed int can match. Items holding other numeric
                // types or strings are skipped even when the number is equal.
                if (item.DataValue is int && (int)item.DataValue == dataValue)
                {
                    selectedIndex = i;
                    break;
                }
            }

            // When nothing matches and no fallback is requested, the current selection is left
            // unchanged.
            if (-1 == selectedIndex && setFirstIfNotFound && ultraCbo.Items.Count > 0)
            {
                // select the first item if one is available
                selectedIndex = 0;
            }

            if (selectedIndex >= 0 && selectedIndex < ultraCbo.Items.Count)
            {
                ultraCbo.SelectedIndex = selectedIndex;
            }
        }

        /// <summary>
        /// Returns false, with dataVal set to 0, when the list is empty, nothing is selected, or
        /// the selected value is not an int.
        /// </summary>
        public static bool GetUltraCboDataVal(ref UltraComboEditor ultraCbo, out int dataVal)
        {
            bool retVal = false;
            dataVal = 0;
            if (ultraCbo.Items.Count < 1)
            {
                return retVal;
            }

            if (null == ultraCbo.SelectedItem)
            {
                return retVal;
            }

            if (ultraCbo.SelectedItem.DataValue is int)
            {
                dataVal = (int)ultraCbo.SelectedItem.DataValue;
                retVal = true;
            }

            return retVal;
        }
        #endregion

        #region Ultra Controls Grid
        
        /// <summary>
        /// Sets the Grid to allow the user to
        /// use CTRL + A to select all visible rows
        /// </summary>
        /// <param name="ultraGrid">The current grid</param>
        public static void SetUltraGridSelectAllEvent(ref UltraGrid ultraGrid)
        {
            // connect the key down event for this grid
            ultraGrid.KeyDown += new KeyEventHandler(ultraGrid_SelectAllKeyDown);        
        }

        /// <summary>
        /// Static handler shared by every grid wired through SetUltraGridSelectAllEvent, so the
        /// grid is taken from the sender. Calling the setup twice on one grid attaches the handler
        /// twice.
        /// </summary>
        private static void ultraGrid_SelectAllKeyDown(object sender, KeyEventArgs e)
        {
            // check for CTRL + A
            if (e.KeyCode == Keys.A && e.Control)
            {
                UltraGrid grid = sender as UltraGrid;
                if (grid != null)
                {
                    // select all the rows
                    InfragisticsWork.SelectAllRows(ref grid, true);
                }
            }
        }

        /// <summary>
        /// Used to select or deselect all visible rows in a grid
        /// </summary>
        /// <param name="ultraGrid">The grid to operate on</param>
        /// <param name="select">True to select all rows, False to deselect all rows</param>
        public static void SelectAllRows(ref UltraGrid ultraGrid, bool select)
        {
            // select all the rows
            for (int i = 0; i < ultraGrid.Rows.Count; i++)
            {
                // change the select state of the row
                ultraGrid.Rows[i].Selected = select;
            }        
        }

        /// <summary>
        /// Safely returns a grid column for a specified band
        /// </summary>
        /// <param name="band">The band to search in</param>
        /// <param name="key">The key to find in the band</param>
        /// <param name="grdCol">The output grid column, or null</param>
        /// <returns>True if the grid column is found, otherwise False</returns>
        public static bool GetBandColumn(UltraGridBand band, string key, ref UltraGridColumn grdCol)
        {
            // When the key is missing, grdCol keeps whatever value the caller passed in, so
            // callers should rely on the return value and not on the reference.
            bool retVal = false;
            if (null != band && band.Columns.Exists(key))
            {
                retVal = (null != (grdCol = band.Columns[key]));
            }

            return retVal;
        }

        /// <summary>
        /// Safely returns a grid column for the grid's root band
        /// </summary>
        /// <param name="grid">The grid to search in</param>
        /// <param name="key">The key to find in the grid's root band</param>
        /// <param name="grdCol">The output grid column, or null</param>
        /// <returns>True if the grid column is found, otherwise False</returns>
        public static bool GetBandColumn(UltraGrid grid, string key, ref UltraGridColumn grdCol)
        {
            bool retVal = false;
            if (null != grid)
            {
                // Indexes band 0 directly, so a grid with no bands reaches the indexer. GetBand0
                // checks the band count first.
                UltraGridBand rootBand = grid.DisplayLayout.Bands[0];
                if (null != rootBand)
                {
                    retVal = GetBandColumn(rootBand, key, ref grdCol);
                }
            }

            return retVal;
        }
        /// <summary>
        /// Converts the Enter key into a tab key
        /// </summary>
        /// <param name="grid">The grid to work on</param>
        public static void ChangeEnterToTab(UltraGrid grid)
        {
            GridKeyActionMapping newKeyAction = null;
            GridKeyActionMapping curKeyAction = null;

            // change the standard navigation to remove the enter key and replace it with the tab key
            for (int i = 0; i < grid.KeyActionMappings.Count; i++)
            {
                // Only the mappings present when the loop starts are copied, because Count is read
                // on each pass and the added Return mappings never use the Tab key. Each Tab
                // mapping adds one Return mapping with the same action, states and modifier-key
                // rules. Existing Return mappings are left in place.
                curKeyAction = grid.KeyActionMappings[i];
                if (curKeyAction.KeyCode == Keys.Tab)
                {
                    // create this mapping for the Return key
                    newKeyAction = new GridKeyActionMapping(Keys.Return,
                        curKeyAction.ActionCode,
                        curKeyAction.StateDisallowed,
                        curKeyAction.StateRequired,
                        curKeyAction.SpecialKeysDisallowed,
                        curKeyAction.SpecialKeysRequired);
                    // add the new key action
                    grid.KeyActionMappings.Add(newKeyAction);                            
                }
            }
        }

        /// <summary>
        /// Returns the database row associated with the grid row
        /// </summary>
        /// <param name="gridRow">The grid row to return the data row for</param>
        /// <returns>The data row, or null</returns>
        public static DataRow GetDataRow(UltraGridRow gridRow)
        {
            // The list object may be a DataRow, for example when bound to a list of rows, or a
            // DataRowView when bound through a DataView or DataTable. Any other list object gives
            // null.
            DataRow dataRow = null;

            // get the database row from the source row
            dataRow = gridRow.ListObject as DataRow;
            if (null == dataRow)
            {
                DataRowView drView = gridRow.ListObject as DataRowView;
                if (null != drView)
                {
                    dataRow = drView.Row;
                }
            }

            return dataRow;
        }

        /// <summary>
        /// Creates a new grid column in a specified band
        /// </summary>
        /// <param name="band">The band to add the column to</param>
        /// <param name="key">The key of the new column</param>
        /// <param name="caption">The caption to use when visible</param>
        /// <returns>A grid column if the parameters are valid, otherwise null</returns>
        public static UltraGridColumn CreateColumn(UltraGridBand band, string key, string caption)
        {
            UltraGridColumn gridColumn = null;
            // A null band or an empty or null key gives null. An existing column with this key is
            // returned as it is, and its caption is not changed.
            if (null != band && null != key && key.Length != 0)
            {
                if (!band.Columns.Exists(key))
                {
                    gridColumn = band.Columns.Add(key, caption);
                }
                else
                {
                    gridColumn = band.Columns[key];
                }
            }

            return gridColumn;
        }

        /// <summary>
        /// Sets the format and alignment of a root band grid column
        /// </summary>
        /// <param name="grid">The grid to search in</param>
        /// <param name="columnKey">The key of the grid's root column to setup</param>
        /// <param name="numberFormat">The format of the cell</param>
        /// <param name="horizontalAlign">The alignment of the cell</param>
        public static void SetColumnFormat(UltraGrid grid, string columnKey, string numberFormat, MesaUtilities.MesaObjectListHAlign horizontalAlign)
        {
            UltraGridColumn gridColumn = null;
            if (InfragisticsWork.GetBandColumn(grid, columnKey, ref gridColumn))
            {
                // An empty format string leaves the column's existing format unchanged.
                if (numberFormat.Length > 0)
                {
                    gridColumn.Format = numberFormat;
                }
                // Alignment values without a case here leave the current alignment unchanged.
                switch (horizontalAlign)
                {
                    case MesaObjectListHAlign.Left:
                    {
                        gridColumn.CellAppearance.TextHAlign = HAlign.Left;
                        break;
                    }
                    case MesaObjectListHAlign.Right:
                    {
                        gridColumn.CellAppearance.TextHAlign = HAlign.Right;
                        break;
                    }
                    case MesaObjectListHAlign.Center:
                    {
                        gridColumn.CellAppearance.TextHAlign = HAlign.Center;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Sets the caption of a root band grid column
        /// </summary>
        /// <param name="grid">The grid to search in</param>
        /// <param name="columnKey">The key of the grid's root column to setup</param>
        /// <param name="caption">The caption to set</param>
        public static void SetColumnHeaderCaption(UltraGrid grid, string columnKey, string caption)
        {
            UltraGridColumn gridColumn = null;
            if (InfragisticsWork.GetBandColumn(grid, columnKey, ref gridColumn))
            {
                gridColumn.Header.Caption = caption;
            }
        }

        /// <summary>
        /// Hides a root band grid column
        /// </summary>
        /// <param name="grid">The grid to search in</param>
        /// <param name="columnKey">The key of the grid's root column to hide</param>
        /// <param name="hide">True to hide the column, False to show it</param>
        public static void HideColumn(UltraGrid grid, string columnKey, bool hide)
        {
            UltraGridColumn gridColumn = null;
            if (InfragisticsWork.GetBandColumn(grid, columnKey, ref gridColumn) && null != gridColumn)
            {
                gridColumn.Hidden = hide;
            }
        }

        /// <summary>
        /// Sets a root band grid column to be activateable 
        /// </summary>
        /// <param name="grid">The grid to search in</param>
        /// <param name="columnKey">The key of the grid's root column to activate</param>
        /// <param name="activateMode">The activation to apply to the column's cells</param>
        public static void ActivateOnly(UltraGrid grid, string columnKey, Activation activateMode)
        {
            UltraGridColumn gridColumn = null;
            if (InfragisticsWork.GetBandColumn(grid, columnKey, ref gridColumn))
            {
                gridColumn.CellActivation = activateMode;
            }
        }

        /// <summary>
        /// Changes the position of the root band grid column
        /// </summary>
        /// <param name="grid">The grid to search in</param>
        /// <param name="columnKey">The key of the grid's root column to reposition</param>
        /// <param name="position">The position to place the root band grid column</param>
        public static void SetVisiblePosition(UltraGrid grid, string columnKey, int position)
        {
            UltraGridColumn gridColumn = null;
            UltraGridBand rootBand = null;
            if (InfragisticsWork.GetBand0(grid, ref rootBand) && InfragisticsWork.GetBandColumn(rootBand, columnKey, ref gridColumn))
            {
                // Any exception from setting the visible position is ignored, leaving the column
                // where it was.
                try
                {
                    // A position of -1 moves the column to the last slot, which is the root band's
                    // column count minus one.
                    if (-1 == position)
                    {
                        position = rootBand.Columns.Count - 1;
                    }
                    gridColumn.Header.VisiblePosition = position;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Formats a root band grid column to be a percentage
        /// </summary>
        /// <param name="grid">The grid to search in</param>
        /// <param name="columnKey">The key of the grid's root column to format</param>
        /// <param name="caption">The column header's caption to use</param>
        /// <param name="nullText">The text to show for empty cells</param>
        public static void FormatPercentColumn(UltraGrid grid, string columnKey, string caption, string nullText)
        {
            UltraGridColumn gridColumn = null;
            if (InfragisticsWork.GetBandColumn(grid, columnKey, ref gridColumn))
            {
                // Looks the column up again by key in the root band. The "D" format and right
                // alignment are applied before the percent mask settings.
                SetColumnFormat(grid, columnKey, "D", MesaObjectListHAlign.Right);
                gridColumn.Header.Caption = caption;
                gridColumn.NullText = nullText;
                // The mask allows up to three digits, and MinValue and MaxValue keep the value
                // from 0 to 100. A space prompt character with IncludeBoth shows the literal
                // percent sign and the prompt in the displayed text.
                gridColumn.MaskInput = "nnn%";
                gridColumn.MaxValue = 100;
                gridColumn.MinValue = 0;
                gridColumn.PromptChar = ' ';
                gridColumn.MaskDisplayMode = MaskMode.IncludeBoth;
            }        
        }

        /// <summary>
        /// Safely returns the grid's first band
        /// </summary>
        /// <param name="grid">The grid to work on</param>
        /// <param name="band">The band if all parameters are valid, otherwise left unchanged</param>
        /// <returns>True if band is set, otherwise False</returns>
        public static bool GetBand0(UltraGrid grid, ref UltraGridBand band)
        {
            // The band is only assigned when the grid has a layout with at least one band.
            // Otherwise the caller's value is returned as it was, so a non-null value passed in
            // makes this return true.
            if (null != grid && null != grid.DisplayLayout && grid.DisplayLayout.Bands.Count > 0)
            {
                band = grid.DisplayLayout.Bands[0];
            }
            return (null != band);
        }

        /// <summary>
        /// Sorts a root band grid column 
        /// </summary>
        /// <param name="grid">The grid to sort in</param>
        /// <param name="itemType">The item type whose root column is sorted</param>
        public static void SortColumn(UltraGrid grid, int itemType)
        { 
            // Item types of zero or less are ignored. A positive type is used as the column key in
            // its decimal text form, so 7 looks for the column "7".
            if (itemType > 0)
            {
                UltraGridColumn gridColumn = null;
                if (InfragisticsWork.GetBandColumn(grid, itemType.ToString(), ref gridColumn))
                {
                    gridColumn.SortIndicator = SortIndicator.Ascending;
                }
            }
        }

        #endregion

        #region Ultra Controls Tool Bar

        /// <summary>
        /// Returns the specified toolbar item (if it exists)
        /// </summary>
        /// <param name="toolManager">The toolbar manager</param>
        /// <param name="toolKey">The key of the item to retrieve</param>
        /// <returns>The toolbar item, or null</returns>
        public static ToolBase GetToolBase(UltraToolbarsManager toolManager, string toolKey)
        {
            ToolBase toolBase = null;
            // Tool keys are checked with Exists before indexing, so a missing key gives null and
            // not an exception.
            if (toolManager.Tools.Exists(toolKey))
            {
                toolBase = toolManager.Tools[toolKey];
            }
            return toolBase;
        }

        /// <summary>
        /// Sets an output variable to the toolbar item (if it exists)
        /// </summary>
        /// <param name="toolManager">The toolbar manager</param>
        /// <param name="toolKey">The key of the item to retrieve</param>
        /// <param name="toolBaseItem">The output variable</param>
        /// <returns>True if the output variable is set, otherwise False</returns>
        public static bool GetToolBase(UltraToolbarsManager toolManager, string toolKey, ref ToolBase toolBaseItem)
        {
            toolBaseItem = InfragisticsWork.GetToolBase(toolManager, toolKey);
            return (null != toolBaseItem);
        }

        /// <summary>
        /// Returns the specified toolbar item
        /// </summary>
        /// <param name="toolManager">The toolbar manager</param>
        /// <param name="toolKey">The name of the item to retrieve</param>
        /// <param name="comboBox">If success, this will be the specified item cast as an Infragistics ComboBoxTool</param>
        /// <returns>True if the item was successfully cast, false otherwise</returns>
        public static bool GetToolComboBox(UltraToolbarsManager toolManager, string toolKey, out ComboBoxTool comboBox)
        {
            comboBox = null;
            ToolBase toolBase = null;
            if (InfragisticsWork.GetToolBase(toolManager, toolKey, ref toolBase))
            {
                // The as cast gives null when the tool exists but is of another type, so the
                // method returns false in that case too.
                comboBox = toolBase as ComboBoxTool;
            }
            return (null != comboBox);
        }

        /// <summary>
        /// Returns the specified toolbar item
        /// </summary>
        /// <param name="toolManager">The toolbar manager</param>
        /// <param name="toolKey">The name of the item to retrieve</param>
        /// <param name="stateButton">If success, this will be the specified item cast as an Infragistics StateButtonTool</param>
        /// <returns>True if the item was successfully cast, false otherwise</returns>
        public static bool GetToolStateButton(UltraToolbarsManager toolManager, string toolKey, out StateButtonTool stateButton)
        {
            stateButton = null;
            ToolBase toolBase = null;
            if (InfragisticsWork.GetToolBase(toolManager, toolKey, ref toolBase))
            {
                stateButton = toolBase as StateButtonTool;
            }
            return (null != stateButton);
        }

        /// <summary>
        /// Returns the specified toolbar item
        /// </summary>
        /// <param name="toolManager">The toolbar manager</param>
        /// <param name="toolKey">The name of the item to retrieve</param>
        /// <param name="popupTool">If success, this will be the specified item cast as an Infragistics PopupMenuTool</param>
        /// <returns>True if the item was successfully cast, false otherwise</returns>
        public static bool GetToolPopupMenu(UltraToolbarsManager toolManager, string toolKey, out PopupMenuTool popupTool)
        {
            popupTool = null;
            ToolBase toolBase = null;
            if (InfragisticsWork.GetToolBase(toolManager, toolKey, ref toolBase))
            {
                popupTool = toolBase as PopupMenuTool;
            }
            return (null != popupTool);
        }

        /// <summary>
        /// Hides the toolbar item
        /// </summary>
        /// <param name="toolManager">The toolbar manager</param>
        /// <param name="toolBaseKey">The name of the item to hide</param>
        public static void ToolBaseHide(UltraToolbarsManager toolManager, string toolBaseKey, bool hide)
        {
			ToolBase toolBaseItem = null;
			if (InfragisticsWork.GetToolBase(toolManager, toolBaseKey, ref toolBaseItem))
			{
				// SharedProps is shared by every instance of the tool, so the visibility change
				// applies wherever the tool appears.
				toolBaseItem.SharedProps.Visible = !hide;
			}
        }

        /// <summary>
        /// Enables (or disables) the toolbar item
        /// </summary>
        /// <param name="toolManager">The toolbar manager</param>
        /// <param name="toolBaseKey">The name of the item to enable or disable</param>
        public static void ToolBaseEnable(UltraToolbarsManager toolManager, string toolBaseKey, bool enable)
        {
			ToolBase toolBaseItem = null;
			if (GetToolBase(toolManager, toolBaseKey, ref toolBaseItem))
			{
				toolBaseItem.SharedProps.Enabled = enable;
			}
        }

        /// <summary>
        /// Returns if the toolbar item is enabled
        /// </summary>
        /// <param name="toolManager">The toolbar manager</param>
        /// <param name="toolBaseKey">The name of the item to check</param>
        /// <returns>True if the item is enabled, otherwise False</returns>
        public static bool ToolBaseIsEnabled(UltraToolbarsManager toolManager, string toolBaseKey)
        {
            // A missing tool reports as disabled.
            bool retVal = false;
            ToolBase toolBase = null;
			if (GetToolBase(toolManager, toolBaseKey, ref toolBase))
			{
                retVal = toolBase.SharedProps.Enabled;
            }

            return retVal;
        }

        /// <summary>
        /// Checks (or unchecks) the toolbar item
        /// </summary>
        /// <param name="toolManager">The toolbar manager</param>
        /// <param name="toolBaseKey">The name of the item to check or uncheck</param>
        public static void ToolBaseCheck(UltraToolbarsManager toolManager, string toolBaseKey, bool check)
        {
			StateButtonTool toolStateButton = null;
			// Only StateButtonTool items can be checked. Keys for other tool types are ignored.
			if (GetToolStateButton(toolManager, toolBaseKey, out toolStateButton))
			{
				toolStateButton.Checked = check;
			}
        }

        /// <summary>
        /// Returns if the toolbar item is checked
        /// </summary>
        /// <param name="toolManager">The toolbar manager</param>
        /// <param name="toolBaseKey">The name of the item to check</param>
        /// <returns>True if the item is checked, otherwise False</returns>
        public static bool ToolBaseIsChecked(UltraToolbarsManager toolManager, string toolBaseKey)
        {
            // A missing tool, or one that is not a state button, reports as unchecked.
            bool retVal = false;
            StateButtonTool stateButton = null;
			if (GetToolStateButton(toolManager, toolBaseKey, out stateButton))
			{
                retVal = stateButton.Checked;
            }

            return retVal;
        }

        #endregion

        #region Ultra Schedule
        /// <summary>
        /// Reduces a positive span to one whole number in its largest non-zero unit: days, then
        /// hours, then minutes. Smaller parts are dropped, so 1 day 5 hours gives 1 Days and 2
        /// hours 45 minutes gives 2 Hours. A span of zero or less returns false with 0 Minutes.
        /// </summary>
        public static bool GetDisplayIntervalFromTimeSpan(TimeSpan timeSpan, out int interval, out DisplayIntervalUnits units)
        {
            bool retVal = false;
            interval = 0;
            units = DisplayIntervalUnits.Minutes;

            if (timeSpan > TimeSpan.Zero)
            {
                retVal = true;
                // Days is checked first so any span of a day or more is counted in days, even when
                // hours and minutes are also set.
                if (timeSpan.Days == 0)
                {
                    // if there is no day, maybe there are hours
                    if (timeSpan.Hours == 0)
                    {
                        // A span under one minute still passes the positive check and yields an
                        // interval of 0 minutes while returning true.
                        interval = timeSpan.Minutes;
                        units = DisplayIntervalUnits.Minutes;
                    }
                    else
                    {
                        interval = timeSpan.Hours;
                        units = DisplayIntervalUnits.Hours;
                    }
                }
                else
                {
                    interval = timeSpan.Days;
                    units = DisplayIntervalUnits.Days;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Builds a reminder whose lead time is the gap from the reminder time up to the start
        /// time. For example, a start at 10:00 and a reminder at 9:30 give 30 Minutes. Returns null
        /// when the reminder time is not before the start time.
        /// </summary>
        public static Reminder GetReminder(DateTime startDateTime, DateTime reminderDateTime)
        {
            Reminder dailyApptReminder = null;
            
            // The subtraction order makes the span positive only when the reminder comes before
            // the start.
            TimeSpan timeSpan = startDateTime - reminderDateTime;
            int interval = 0;
            DisplayIntervalUnits units = DisplayIntervalUnits.Minutes;
            if (InfragisticsWork.GetDisplayIntervalFromTimeSpan(timeSpan, out interval, out units))
            {
                dailyApptReminder = new Reminder();
                dailyApptReminder.DisplayInterval = interval;
                dailyApptReminder.DisplayIntervalUnits = units;
            }

            return dailyApptReminder;
        }

        #endregion
    }

    #endregion
}
