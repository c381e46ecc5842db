/*
 * Hosts the query builder value control as a DataGridView editing control for the value cell of a
 * query row. The grid's Tag holds the MesaApiUi, the current row's Field cell holds a
 * FindObject.Field, and its Value cell holds a QueryBuilderValue. PrepareEditingControlForEdit
 * configures the control for the row's field, and LoadFromValue then fills it from a stored value.
 * While either of them runs, _bLoadingValue is set, so OnValueChanged can hold back grid
 * notifications caused by the loading itself. Edits are reported back as a new QueryBuilderValue
 * built from the control.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;
using Mesa;
using MesaUtilities;
using FindObject;

class ValueEditingControl : Mesa.QueryBuilderValueCtrl, IDataGridViewEditingControl
{
    private DataGridView dataGridView;
    private int rowIndex;
    private bool valueChanged = false;
    /// <summary>
    /// Set while PrepareEditingControlForEdit or LoadFromValue is filling the control;
    /// OnValueChanged reads it to decide whether a change should mark the cell dirty.
    /// </summary>
    bool _bLoadingValue = false;

    public ValueEditingControl()
    {
    }

    /// <summary>
    /// Checks in a fixed order. A date value is handled alone and returns. A non-empty OwnerID
    /// selects that user and returns. A LookupID sets the lookup but falls through. An ActiveStatus
    /// other than -1 selects the status and returns. Otherwise non-empty Classes load the class
    /// control for the row's object type.
    /// </summary>
    public void LoadFromValue(QueryBuilderValue qbv)
    {
        _bLoadingValue = true;
        if (qbv == null)
            return;

        DateSelector = qbv.IsDateValue;
        // The date parts are reset first so values from an earlier load do not remain when the new
        // value uses a different date mode.
        Month = 0;
        Day = 0;
        Year = 0;
        StartDate = DateTime.MinValue;
        EndDate = DateTime.MinValue;
        Text = qbv.Text;
        IsDateWildcard = qbv.IsDateWildcard;

        try
        {
            if (DateSelector)
            {
                // A wildcard date keeps month, day and year; a custom date keeps direction, amount
                // and unit; any other date keeps explicit start and end dates with the stored
                // range.
                if (IsDateWildcard == true)
                {
                    Month = qbv.Month;
                    Day = qbv.Day;
                    Year = qbv.Year;
                    CurrentDateRange = MesaUtilities.DateRange.WildCardDate;
                    UpdateDate(MesaUtilities.DateRange.WildCardDate);
                }
                else if (qbv.IsCustomDate == true)
                {
                    CustomDateDirection = qbv.CustomDateDirection;
                    CustomDateAmount = qbv.CustomDateAmount;
                    CustomDateUnit = qbv.CustomDateUnit;
                    CurrentDateRange = MesaUtilities.DateRange.CustomDate;
                    UpdateDate(MesaUtilities.DateRange.CustomDate);
                }
                else
                {
                    StartDate = qbv.StartDate;
                    EndDate = qbv.EndDate;
                    CurrentDateRange = qbv.DateRange;
                    UpdateDate(qbv.DateRange);
                }
                return;
            }

            if (qbv.OwnerID != Guid.Empty)
            {
                // The owner drop-down must be filled with users before SelectOwnerID can find the
                // id among them.
                MesaApiUi mesaApiUi = (MesaApiUi)dataGridView.Tag;
                LoadDropDownUsers(mesaApiUi);
                SelectOwnerID(qbv.OwnerID);
                return;
            }

            if (qbv.LookupID != Guid.Empty)
            {
                MesaApiUi mesaApiUi = (MesaApiUi)dataGridView.Tag;
                SetLookupID(mesaApiUi.GetNameGuidType(qbv.LookupID));
            }
            if (qbv.ActiveStatus != -1)
            {
                LoadDropDownStatus();
                SelectActiveStatus(qbv.ActiveStatus);
                return;
            }

            if (qbv.Classes != string.Empty)
            {
                // The class list depends on the object type of the field chosen in the same row,
                // read from its Field cell.
                FindObject.Field fld = (FindObject.Field)dataGridView.CurrentRow.Cells[(int)RowCol.Field].Value;

                MesaApiUi mesaApiUi = (MesaApiUi)dataGridView.Tag;
                LoadClassControl(mesaApiUi, fld.ObjectType);
                SelectClasses(qbv.Classes);
            }

        }

        catch (Exception exc)
        {
            string sMsg = String.Format("{0} {1}", "QueryBuilderValueColumn", "LoadFromValue");
            // Exceptions are reported through the add-in handler with a context of the class and
            // method names, so loading errors do not reach the grid.
            MesaApi.AddinExceptionHandler.HandleException(exc, Guid.Empty, sMsg, null);
        }
        finally
        {
            // Runs on each exit from the try, including the early returns, so the flag is cleared
            // after every load that gets past the null check.
            _bLoadingValue = false;
        }

    }

    public MesaApiUi MesaApiUi
    {
        get
        {
            // Only valid once the grid has attached itself through EditingControlDataGridView,
            // since the API object is read from the grid's Tag.
            MesaApiUi mesaApiUi = (MesaApiUi)dataGridView.Tag;
            return mesaApiUi;
        }
    }

    #region IDataGridViewEditingControl Members
    public object EditingControlFormattedValue
    {
        get
        {
            // A new QueryBuilderValue is built from the control's current state on every read; the
            // setter does not change the control.
            return new QueryBuilderValue(this);
        }
        set
        {
            if (value is QueryBuilderValue)
            {
            }
        }

    }

    public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
    {
        return EditingControlFormattedValue;
    }

    public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
    {
        Font = dataGridViewCellStyle.Font;
    }

    public int EditingControlRowIndex
    {
        get
        {
            return rowIndex;
        }
        set
        {
            rowIndex = value;
        }
    }

    public bool EditingControlWantsInputKey(Keys key, bool dataGridViewWantsInputKey)
    {
        // The control keeps arrow, Home/End, paging, period, decimal and quote keys for its own
        // editing. For other keys it takes the key only if the grid does not want it; for example,
        // a key the grid wants returns false and goes to the grid.
        switch (key & Keys.KeyCode)
        {
            case Keys.Left:
            case Keys.Up:
            case Keys.Down:
            case Keys.Right:
            case Keys.Home:
            case Keys.End:
            case Keys.PageDown:
            case Keys.PageUp:
            case Keys.OemPeriod:
            case Keys.Decimal:
            case Keys.OemQuotes:
                return true;
        }

        return !dataGridViewWantsInputKey;
    }

    public void PrepareEditingControlForEdit(bool selectAll)
    {
        // Marks the control as loading so the drop-down and selector setup below does not report a
        // user edit.
        _bLoadingValue = true;

        FindObject.Field fld = (FindObject.Field)dataGridView.CurrentRow.Cells[(int)RowCol.Field].Value;
        if (fld != null)
        {
            MesaApiUi mesaApiUi = (MesaApiUi)dataGridView.Tag;

            ResetDropDown();
            // Drop-down values are fetched for every field, then used either as item values or, in
            // the default case, as the drop-down contents.
            List<SchemaItemValue> values = mesaApiUi.GetDropDownValues(fld.ObjectType, fld.ItemType);
            ItemValues = values;
            DateSelector = fld.DataType is DataTypeDate;
            ClassSelector = false;

            if (fld.IsLookup())
            {
                LookupField = true;
                LoadLookupControl(mesaApiUi, fld);
            }
            LoadItemValues();

            if (fld.DataType is DataTypeBoolean)
                LoadBooleanValues();

            // Status and owner items use drop-downs, class ids use the class selector, location
            // and name ids get no extra setup, and other item types use a drop-down only if the
            // field says so.
            switch (fld.ItemType)
            {
                case SchemaCache.ItemTypeStatus:
                    DropDownSelector = true;
                    LoadDropDownStatus();
                    break;
                case SchemaCache.ItemTypeClassId:
                    ClassSelector = true;
                    LoadClassControl(mesaApiUi, fld.ObjectType);
                    break;
                case SchemaCache.ItemTypeLocationId:
                    break;
                case SchemaCache.ItemTypeNameId:
                    break;
                case SchemaCache.ItemTypeOwner:
                // Both owner item types load the user list, though IsOwnerEmpty only checks the
                // first.
                case SchemaCache.ItemTypeOwner2:
                    DropDownSelector = true;
                    LoadDropDownUsers(mesaApiUi);
                    break;
                default:
                    if (fld.IsDropDown())
                    {
                        DropDownSelector = true;
                        LoadDropDownValues(values);
                    }
                    break;
            }
        }
        else
            DateSelector = false;

        _bLoadingValue = false;
    }

    public bool RepositionEditingControlOnValueChange
    {
        get
        {
            // Always false, so the grid never moves the control after a value change.
            bool changed = false;
            return changed;
        }
    }

    public System.Windows.Forms.DataGridView EditingControlDataGridView
    {
        get
        {
            return dataGridView;
        }
        set
        {
            dataGridView = value;
        }
    }

    public bool EditingControlValueChanged
    {
        get
        {
            return valueChanged;
        }
        set
        {
            valueChanged = value;
        }
    }

    public Cursor EditingPanelCursor
    {
        get
        {
            return Cursor;
        }
    }

    #endregion

    protected bool IsOwnerEmpty()
    {
        DataGridViewCellCollection rowCells = EditingControlDataGridView.CurrentRow.Cells;
        QueryBuilderValue value = (QueryBuilderValue)rowCells[(int)RowCol.Value].Value;
        FindObject.Field fld = (FindObject.Field)rowCells[(int)RowCol.Field].Value;
        bool bResult = false;

        // Only ItemTypeOwner counts; the result is true when the row's value is missing or has an
        // empty OwnerID, and false for every other field type.
        if (fld.ItemType == SchemaCache.ItemTypeOwner)
        {
            if (value == null || (value != null && value.OwnerID == Guid.Empty))
                bResult = true;
        }

        if (bResult == true)
            return true;
        else
            return false;
    }

    protected bool IsLookupEmpty()
    {
        DataGridViewCellCollection rowCells = EditingControlDataGridView.CurrentRow.Cells;
        QueryBuilderValue value = (QueryBuilderValue)rowCells[(int)RowCol.Value].Value;
        FindObject.Field fld = (FindObject.Field)rowCells[(int)RowCol.Field].Value;
        bool bResult = false;

        // True only for a lookup field whose row value is missing or has an empty LookupID.
        if (fld.IsLookup())
        {
            if (value == null || (value != null && value.LookupID == Guid.Empty))
                bResult = true;
        }

        if (bResult == true)
            return true;
        else
            return false;
    }

    /// <summary>
    /// Outside loading, every change sets valueChanged, marks the grid's current cell dirty and
    /// calls the base handler. While loading, the change goes on only if the row's field is an
    /// owner field with no owner and also a lookup field with no lookup id; for example, a status
    /// field during loading returns at the first test.
    /// </summary>
    protected override void OnValueChanged(object sender, System.EventArgs eventargs)
    {
        // Avoid firing first notification if existing owner is picked up (There was an unnecessary switch to text mode)
        if (_bLoadingValue && !IsOwnerEmpty())
            return;
        else if (_bLoadingValue && !IsLookupEmpty())
            return;

        valueChanged = true;
        this.EditingControlDataGridView.NotifyCurrentCellDirty(true);
        base.OnValueChanged(sender, eventargs);


    }
}
