/*
 * Holds one searchable field for a viewer: integer type codes, a FieldType and a Chain of
 * SearchChainItem links, set by the caller through public properties. Every IsXxx property just
 * calls its GetIsXxx method, so the two always agree and are recomputed on each read. The flags
 * come from FieldType, ObjectType, ItemType and LookupType compared against Concepts and DataType
 * codes. Chain supplies the field id, read last item first, and its length and Address items
 * decide multi-editing and the parent field type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MesaUtilities;

namespace MesaUtilities
{
    /// <summary>
    /// Viewer search field
    /// </summary>
    public class SearchField
    {
        public string ctsType;

        public SearchField()
        {
            // Chain starts as an empty list so Count and indexing work at once; assigning null
            // through the public setter would make GetFieldId, GetIsMultiEditable and
            // GetParentFieldType throw.
            this.Chain = new List<SearchChainItem>();
        }

        /// <summary>
        /// Generate FieldId from chain
        /// </summary>
        /// <returns></returns>
        public string GetFieldId()
        {
            // Walks the chain from the last item to the first. For example, Chain[0] = {ObjectType
            // 5, LookupFieldType 7} and Chain[1] = {LinkedObjectType 12} give "[12],5:7".
            StringBuilder fieldId = new StringBuilder();
            for (int i = (this.Chain.Count - 1); i >= 0; i--)
            {
                SearchChainItem chain = this.Chain[i];
                // The comma goes only between entries, so an empty chain yields an empty string.
                if (fieldId.Length > 0)
                    fieldId.Append(",");

                // A positive LinkedObjectType replaces the pair with a bracketed form; zero or
                // negative falls back to "ObjectType:LookupFieldType".
                if (chain.LinkedObjectType > 0)
                    fieldId.AppendFormat("[{0}]", chain.LinkedObjectType);
                else
                    fieldId.AppendFormat("{0}:{1}", chain.ObjectType, chain.LookupFieldType);
            }

            return fieldId.ToString();
        }

        /// <summary>
        /// Not cached: GetFieldId runs on every read, so later edits to Chain show up immediately.
        /// </summary>
        public string FieldId
        {
            get
            {
                return this.GetFieldId();
            }
        }

        /// <summary>
        /// Is a date field
        /// </summary>
        public bool IsDateField
        {
            get
            {
                return this.GetIsDateField();
            }
        }

        public bool GetIsDateField()
        {
            // Date and DateTime both count, so IsDateField is true wherever IsDateTimeField is.
            switch (this.FieldType)
            {
                case MesaUtilities.FieldType.Date:
                case MesaUtilities.FieldType.DateTime:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Is a date time field
        /// </summary>
        public bool IsDateTimeField
        {
            get
            {
                return this.GetIsDateTimeField();
            }
        }

        public bool GetIsDateTimeField()
        {
            if (this.FieldType == MesaUtilities.FieldType.DateTime)
                return true;
            return false;
        }


        /// <summary>
        /// Is a phone number field
        /// </summary>
        public bool IsPhoneField
        {
            get
            {
                return this.GetIsPhoneField();
            }
        }

        public bool GetIsPhoneField()
        {
            // Any one of three tests is enough: a PhoneNumber field type, or the Phone concept
            // code on either ObjectType or LookupType.
            if (this.FieldType == MesaUtilities.FieldType.PhoneNumber)
                return true;
            else if (this.ObjectType == (int)MesaUtilities.Concepts.Phone)
                return true;
            else if (this.LookupType == (int)MesaUtilities.Concepts.Phone)
                return true;
            return false;
        }

        /// <summary>
        /// Is a postal address field
        /// </summary>
        public bool IsAddressField
        {
            get
            {
                return this.GetIsAddressField();
            }
        }

        public bool GetIsAddressField()
        {
            if (this.ObjectType == (int)MesaUtilities.Concepts.Address)
                return true;
            return false;
        }

        /// <summary>
        /// Is a email address field
        /// </summary>
        public bool IsEmailField
        {
            get
            {

                return this.GetIsEmailField();
            }
        }

        public bool GetIsEmailField()
        {
            if (this.ObjectType == (int)MesaUtilities.Concepts.Email)
                return true;
            else if (this.LookupType == (int)MesaUtilities.Concepts.Email)
                return true;
            return false;
        }

        /// <summary>
        /// Is a user field
        /// </summary>
        public bool IsUserField
        {
            get { return this.GetIsUserField(); }
        }

        public bool GetIsUserField()
        {
            // UserGroup items also pass here, so IsUserGroupField true implies IsUserField true.
            if (this.ItemType == (int)MesaUtilities.DataType.User ||
                this.ItemType == (int)MesaUtilities.DataType.UserGroup ||
                this.LookupType == (int)MesaUtilities.Concepts.User)
                return true;
            return false;
        }

        /// <summary>
        /// Is a user group field
        /// </summary>
        public bool IsUserGroupField
        {
            get { return this.GetIsUserGroupField(); }
        }

        public bool GetIsUserGroupField()
        {
            if (this.ItemType == (int)MesaUtilities.DataType.UserGroup)
                return true;
            return false;
        }

        /// <summary>
        /// Is a lookup or lookup collection
        /// </summary>
        public bool IsLookupField
        {
            get
            {
                return this.GetIsLookupField();
            }
        }

        public bool GetIsLookupField()
        {
            if (this.FieldType == MesaUtilities.FieldType.Lookup)
                return true;
            else if (this.FieldType == MesaUtilities.FieldType.LookupCollection)
                return true;
            return false;
        }

        /// <summary>
        /// Is a memo field
        /// </summary>
        public bool IsMemoField
        {
            get
            {
                return this.GetIsMemoField();
            }
        }

        public bool GetIsMemoField()
        {
            if (this.FieldType == MesaUtilities.FieldType.Memo)
                return true;
            return false;
        }

        /// <summary>
        /// Is a yes no (boolean) field
        /// </summary>
        public bool IsYesNoField
        {
            get
            {
                return this.GetIsYesNoField();
            }
        }

        public bool GetIsYesNoField()
        {
            if (this.FieldType == MesaUtilities.FieldType.YesNo)
                return true;
            return false;
        }

        public bool IsMultiEditable
        {
            get
            {
                return this.GetIsMultiEditable();
            }

        }

        public bool GetIsMultiEditable()
        {
            // Only a one-item chain, or a two-item chain whose second item is an Address object,
            // can go on; an empty chain or three or more items returns false.
            switch (this.Chain.Count)
            {
                case 1:
                    break;
                case 2:
                    if (this.Chain[1].ObjectType != (int)MesaUtilities.Concepts.Address)
                        return false;
                    break;
                default:
                    return false;

            }

            // YesNo and Collection item types pass directly. Any other item type passes only if
            // its code is numerically above DateTime, it is not TagCloud, and both FormulaId and
            // TaggingType are zero or negative, so the order of the DataType codes matters.
            if (this.ItemType == (int)MesaUtilities.DataType.YesNo ||
                this.ItemType == (int)MesaUtilities.DataType.Collection)
                return true;
            else if (this.ItemType > (int)MesaUtilities.DataType.DateTime &&
                this.ItemType != (int)MesaUtilities.DataType.TagCloud &&
                this.FormulaId <= 0 && this.TaggingType <= 0)
                return true;

            return false;

        }

        public int parentFieldType
        {
            get
            {
                return this.GetParentFieldType();
            }
        }

        public int GetParentFieldType()
        {
            // Returns the first item's LookupFieldType only for a two-item chain whose second item
            // is an Address; every other chain gives 0.
            switch (this.Chain.Count)
            {
                case 1:
                    break;
                case 2:
                    if (this.Chain[1].ObjectType == (int)MesaUtilities.Concepts.Address)
                        return this.Chain[0].LookupFieldType;
                    break;
            }

            return 0;
        }

        public bool IsProhibited { get; set; }
        public int ObjectType { get; set; }
        public int ItemType { get; set; }
        public int LookupType { get; set; }
        public FieldType FieldType { get; set; }

        /// <summary>
        /// Index order matters: GetIsMultiEditable and GetParentFieldType read positions 0 and 1,
        /// while GetFieldId emits them in reverse.
        /// </summary>
        public List<SearchChainItem> Chain { get; set; }

        public bool HasDropDownValues { get; set; }
        public int FormulaId { get; set; }

        /// <summary>
        /// Not 0, if tagging value
        /// </summary>
        public int TaggingType { get; set; }
        public int HighlightTagType { get; set; }
        public string Name { get; set; }

        public override string ToString()
        {
            // Returns Name as set, which is null until assigned.
            return this.Name;
        }
    }

    /// <summary>
    /// One link in a search field's chain: either a linked object type, used when positive, or an
    /// object type paired with a lookup field type.
    /// </summary>
    public class SearchChainItem
    {
        public SearchChainItem()
        {
        }

        public int ObjectType { get; set; }

        public int LookupFieldType { get; set; }

        public int LinkedObjectType { get; set; }
    }
}
