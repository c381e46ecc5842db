/*
 * Defines serializable request and response shapes for listing objects with their field values and
 * field metadata. A request gives the object type, paging and which fields to return; a result
 * carries the matched BasicObject items and FieldInformation entries keyed by item type. Lookup
 * helpers on the result and on BasicObject scan their lists in order and return the first match or
 * null, with BasicObject.GetField choosing its list by item type number. The field classes form a
 * small hierarchy from BasicField through LinkedField to address and phone variants, and drop-down
 * choices are held in DropDownInformation and DropDownValue.
 */
using System;
using System.Collections.Generic;

namespace MesaUtilities
{
    #region OBJECLIST REQUEST AND RESULTS
    /// <summary>
    /// Class fot OBJECT LIST api request
    /// </summary>
    [Serializable]
    public partial class ObjectListRequest
    {
        public int ObjectType { get; set; }

        public Guid ResultsId { get; set; }

        public int StartIndex { get; set; }

        public int PageSize { get; set; }

        /// <summary>
        /// The list properties on this class have no initializer, so they stay null until assigned.
        /// </summary>
        public List<Guid> ObjectIds { get; set; }

        public bool IncludeFieldInformation { get; set; }

        public bool IncludeDropDownValues { get; set; }

        public List<ObjectField> PropertyFields { get; set; }

        /// <summary>
        /// List of Program, Activity and CR Fields used in addition to the default list. Use this is you need a specific list of fields 
        /// The framework will combine the default list of fields + PropertyFields collection to get the full list of fields to return
        /// </summary>
        public List<int> Fields { get; set; }

        /// <summary>
        /// List of Linked Fields, inserted Fields to return. This is used to create dynamic SQL select statementt
        /// </summary>
        /// <value>The linked fields.</value>
        public List<int> LinkedFields { get; set; }
    }

    /// <summary>
    /// Class of OBJECTLIST result
    /// </summary>
    [Serializable]
    public class ObjectListResult
    {
        /// <summary>
        /// Both lists start null since there is no constructor; the lookup methods scan a list only
        /// when CollectionIsNullOrEmpty reports false.
        /// </summary>
        public List<FieldInformation> FieldInformation { get; set; }

        public List<BasicObject> Objects { get; set; }

        /// <summary>
        /// Linear scan that returns the first object with a matching ObjectId, so later duplicates
        /// are never reached; returns null when none match.
        /// </summary>
        public BasicObject GetObject(Guid objectId)
        {
            if (!Objects.CollectionIsNullOrEmpty())
            {
                foreach (BasicObject item in Objects)
                {
                    if (item.ObjectId == objectId)
                        return item;
                }
            }

            return null;
        }

        /// <summary>
        /// Chains GetObject and BasicObject.GetField; null means either the object or the field on
        /// it was not found, and the two cases are not told apart.
        /// </summary>
        public BasicField GetField(Guid objectId, int itemType)
        {
            var o = GetObject(objectId);

            if (o != null)
                return o.GetField(itemType);

            return null;
        }

        /// <summary>
        /// Matches on ItemType alone and ignores ObjectType, so when entries for different object
        /// types share an ItemType the first one wins.
        /// </summary>
        public FieldInformation GetFieldInfo(int itemType)
        {
            if (!this.FieldInformation.CollectionIsNullOrEmpty())
            {
                foreach (FieldInformation item in this.FieldInformation)
                {
                    if (item.ItemType == itemType)
                        return item;
                }
            }

            return null;
        }
    }
    #endregion

    #region OBJECTLIST DATA OBJECTS
    [Serializable]
    public partial class BasicObject
    {
        public Guid ObjectId { get; set; }

        public int ObjectType { get; set; }

        public string Name { get; set; }

        public bool Inactive { get; set; }

        public List<BasicField> Fields { get; set; }

        public List<BasicField> AdditionalProperties { get; set; }

        /// <summary>
        /// Both lists are created here, unlike the request and result classes, so a new object can
        /// be filled without null checks.
        /// </summary>
        public BasicObject()
        {
            this.Fields = new List<BasicField>();
            this.AdditionalProperties = new List<BasicField>();
        }

        public BasicField GetField(int itemType)
        {
            // Item types below 100 are searched in AdditionalProperties and 100 or above in
            // Fields: 99 goes to AdditionalProperties and 100 to Fields, and a field placed in the
            // other list is not found.
            if (itemType < 100)
            {
                if (!AdditionalProperties.CollectionIsNullOrEmpty())
                {
                    foreach (BasicField item in AdditionalProperties)
                    {
                        if (item.ItemType == itemType)
                            return item;
                    }
                }
            }
            else
            {
                if (!Fields.CollectionIsNullOrEmpty())
                {
                    foreach (BasicField item in Fields)
                    {
                        if (item.ItemType == itemType)
                            return item;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns null both when no field matches and when the matched field's DisplayValue is
        /// null.
        /// </summary>
        public string GetDisplayValue(int itemType)
        {
            var field = GetField(itemType);

            if (field != null)
                return field.DisplayValue;

            return null;
        }

        /// <summary>
        /// As with GetDisplayValue, null can mean a missing field or a null DataValue.
        /// </summary>
        public string GetDataValue(int itemType)
        {
            var field = GetField(itemType);

            if (field != null)
                return field.DataValue;

            return null;
        }
    }

    /// <summary>
    /// Metadata for one field type; the constructor presets BulkType to Generic and Adjustment to
    /// None, and every other member keeps its type default.
    /// </summary>
    [Serializable]
    public class FieldInformation
    {
        #region PRIVATE MEMBERS

        private string _fieldId = string.Empty;

        #endregion

        #region CONSTRUCTORS

        public FieldInformation()
        {
            this.BulkType = ItemCtrlType.Generic;
            this.Adjustment = FieldAdjustors.None;
        }

        #endregion

        public string FieldId
        {
            get
            {
                //For New (unsaved) Linked child objects (e.g. address), we don't have the fieldid info loaded, just ObjectType, so Fieldid will calculate objecttype:itemtype (e.g. 60:125)
                //However if we already have the fieldid string we will use that.
                if (string.IsNullOrEmpty(_fieldId))
                    return string.Format("{0}:{1}", ObjectType, ItemType);

                return _fieldId;
            }
            // Setting null or empty makes the getter fall back to the computed ObjectType:ItemType
            // form again.
            set { _fieldId = value; }
        }

        public int ObjectType { get; set; }

        public int ItemType { get; set; }

        public string Label { get; set; }

        public bool Required { get; set; }

        public bool ReadOnly { get; set; }

        public bool IsNote { get; set; }

        public string DataType { get; set; }

        public ItemCtrlType BulkType { get; set; }

        public int LookupType { get; set; }

        public FieldAdjustors Adjustment { get; set; }

        public DropDownValue[] DropDownValues { get; set; }

        public bool IsFormula { get; set; }

        public int TaggingType { get; set; }

        public int HighlightTagType { get; set; }

        public string CtsDataType { get; set; }

        public int Validations { get; set; }

        public string DisplayText { get; set; }

        public string Value { get; set; }

        public bool IsAutoIncrement { get; set; }

        public int AutoIncrementLength { get; set; }

        public int AutoIncrementCurrentMax { get; set; }

        public string FormatString { get; set; }

        public bool IsHTMLEditor { get; set; }

        public string ColumnWidth { get; set; }

        public string CustomLabel { get; set; }

        public MesaUtilities.HorizontalAlignment Alignment { get; set; }
    }

    [Serializable]
    public partial class BasicField
    {
        /// <summary>
        /// Base value holder; DataValue and DisplayValue are separate strings, and this class keeps
        /// no link between them.
        /// </summary>
        public int ItemType { get; set; }

        public string DataValue { get; set; }

        public string DisplayValue { get; set; }
    }

    /// <summary>
    /// Adds a Label to BasicField and is the base for AddressField and PhoneField.
    /// </summary>
    [Serializable]
    public class LinkedField : BasicField
    {
        public string Label { get; set; }
    }

    [Serializable]
    public class AddressField : LinkedField
    {
        public string Line1 { get; set; }

        public string Line2 { get; set; }

        public string Line3 { get; set; }

        public string City { get; set; }

        public string County { get; set; }

        public string State { get; set; }

        public string ZipCode { get; set; }

        public string Country { get; set; }
    }

    [Serializable]
    public class PhoneField : LinkedField
    {
        public int CountryCodeId { get; set; }

        public int CountryCode { get; set; }

        public string PhoneMask { get; set; }

        /// <summary>
        /// Alias for DisplayValue with no storage of its own, so setting either one changes both;
        /// DataValue is not touched.
        /// </summary>
        public string PhoneNumber
        {
            get { return this.DisplayValue; }
            set { DisplayValue = value; }
        }
    }

    [Serializable]
    public class DropDownInformation
    {
        public int ObjectType { get; set; }

        public int ItemType { get; set; }

        public bool ForceDropDown { get; set; }

        public DropDownValue[] Values { get; set; }
    }

    [Serializable]
    public class DropDownValue
    {
        /// <summary>
        /// Builds a new instance on every read, so changing one returned separator does not affect
        /// others; its Value is left null.
        /// </summary>
        public static DropDownValue Separator
        {
            get { return new DropDownValue { IsSeparator = true, DisplayText = "-------------------" }; }
        }

        public bool IsSeparator { get; set; }

        public string Value { get; set; }

        public string DisplayText { get; set; }
    }

    [Serializable]
    public class LinkedObject
    {
        public Guid ObjectId { get; set; }

        public int ObjectType { get; set; }

        public string Name { get; set; }

        public int LinkedLevel { get; set; }

        public int LinkedCount { get; set; }
    }
    #endregion
}
