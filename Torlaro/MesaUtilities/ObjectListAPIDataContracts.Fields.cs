using System.Collections.Generic;

namespace MesaUtilities
{
    public partial class ObjectListRequest
    {
        /// <summary>
        /// Full field ids ("objectType:itemType" or lookup chains) to return, for fields the
        /// item types of <see cref="Fields"/> cannot name.
        /// </summary>
        public List<string> FieldIds { get; set; }
    }

    public partial class BasicField
    {
        /// <summary>The field's full id ("objectType:itemType", lookup chains joined by commas).</summary>
        public string FieldId { get; set; }

        /// <summary>The object type the field is looked up through.</summary>
        public int LookupType { get; set; }

        /// <summary>The date value is stored in UTC.</summary>
        public bool IsUTC { get; set; }
    }
}

namespace MesaUtilities
{
    public partial class BasicObject
    {
        /// <summary>
        /// The field with the given full id, looked up in Fields and then in AdditionalProperties;
        /// null when neither holds it.
        /// </summary>
        public BasicField GetField(string fieldId)
        {
            if (string.IsNullOrEmpty(fieldId))
                return null;
            if (!Fields.CollectionIsNullOrEmpty())
            {
                foreach (BasicField item in Fields)
                {
                    if (item.FieldId == fieldId)
                        return item;
                }
            }
            if (!AdditionalProperties.CollectionIsNullOrEmpty())
            {
                foreach (BasicField item in AdditionalProperties)
                {
                    if (item.FieldId == fieldId)
                        return item;
                }
            }
            return null;
        }

        public string GetDisplayValue(string fieldId)
        {
            var field = GetField(fieldId);
            return field != null ? field.DisplayValue : null;
        }

        public string GetDataValue(string fieldId)
        {
            var field = GetField(fieldId);
            return field != null ? field.DataValue : null;
        }
    }
}
