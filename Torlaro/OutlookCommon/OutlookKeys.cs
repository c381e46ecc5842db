namespace OutlookCommon
{
    /// <summary>
    /// Object and item type numbers the record grid writes back with (the "f_{object type}_{item}"
    /// column names of TabularViewBase follow the same numbers: notes 14, attachments 17).
    /// </summary>
    public enum OutlookObjectKeys
    {
        OBJTYPE_ACTIVITY = MesaUtilities.MesaTypesBase.Activity,
        OBJTYPE_COMPANY = MesaUtilities.MesaTypesBase.Company,
        /// <summary>The notes linked to a record, as its notes tab lists them (a number chosen apart from the notes type).</summary>
        OBJTYPE_NOTELINK = 6,
        OBJTYPE_NOTES = 14,
        TYPE_NOTE = OBJTYPE_NOTES,
        TYPE_ATTACH = 17,

        /// <summary>The description item, which holds a note's text.</summary>
        FIELD_NOTES_NOTE = 1211,
        FIELD_ACTIVITY_STARTDATE = 1216,
        FIELD_ACTIVITY_ENDDATE = 1217,
        /// <summary>The path of an attachment's file.</summary>
        FIELD_FILE_PATH = 1250
    }

    /// <summary>
    /// Subtypes the record grid creates or saves with.
    /// </summary>
    public enum OutlookSubTypeKeys
    {
        /// <summary>A company that is not of a special kind.</summary>
        COMP_STANDARD = 0,
        APPT_STANDARD = (int)Mesa.MesaSchema.ReservedSubType.Appointment,
        TASK_TASK = (int)Mesa.MesaSchema.ReservedSubType.Task
    }
}
