/*
 * Converts BasicField and BasicObject data into CBGridRowItem and CBGridRow objects, and parses
 * comma-separated "a:b" id strings into BasicField lists or integer dictionaries. Field names come
 * from field ids by swapping ':' for '_' and ',' for '.', and FieldNameToFieldId applies the
 * reverse swap.
 */
using MesaUtilities;
using System.Linq;
using Models;
using System.Collections.Generic;

namespace Domain.Concrete
{
    public static class CBDataAdapterExtensions
    {
        private static string FieldIdToFieldName(string fieldId)
        {
            // For example, "3:12,4:7" becomes "3_12.4_7".
            return fieldId.Replace(':', '_').Replace(',', '.');
        }

        private static string FieldNameToFieldId(string fieldName)
        {
            return fieldName.Replace('_', ':').Replace('.', ',');
        }

        public static string GetFieldName(this BasicField basicField)
        {
            if (!string.IsNullOrEmpty(basicField.FieldId))
            {
                return FieldIdToFieldName(basicField.FieldId);
            }
            return "";
        }

        /// <summary>
        /// Prefers the converted FieldId, falls back to DataField unchanged, and otherwise returns
        /// an empty string.
        /// </summary>
        public static string GetFieldName(this GridColumn gridColumn)
        {
            if (!string.IsNullOrEmpty(gridColumn.FieldId))
            {
                return FieldIdToFieldName(gridColumn.FieldId);
            }
            else if (!string.IsNullOrEmpty(gridColumn.DataField))
            {
                return gridColumn.DataField;
            }
            return "";
        }

        public static CBGridRowItem ToCBGridRowItem(this BasicField basicField)
        {
            return new CBGridRowItem
            {
                FieldId = basicField.FieldId,
                FieldName = basicField.GetFieldName(),
                DataValue = basicField.DataValue,
                DisplayValue = basicField.DisplayValue,
                IsUTC = basicField.IsUTC,
                ItemType = basicField.ItemType,
                LookupType = basicField.LookupType
            };
        }

        /// <summary>
        /// RowItems keep the order of Fields, and each new row starts with ChangeStatus 0.
        /// </summary>
        public static CBGridRow ToCBGridRow(this BasicObject basicObject)
        {
            return new CBGridRow
            {
                ObjectId = basicObject.ObjectId,
                RowItems = basicObject.Fields.Select(f => f.ToCBGridRowItem()).ToList(),
                ChangeStatus = 0
            };
        }

        public static List<CBGridRow> ToCBGridRowList(this List<BasicObject> objects)
        {
            return objects.Select(o => o.ToCBGridRow()).ToList();
        }

        /// <summary>
        /// Only entries whose ':' comes after the first character are kept, so "3:12,x,:5,4:7"
        /// yields two fields: (LookupType 3, ItemType 12) and (4, 7). Any parts after a second ':'
        /// are ignored.
        /// </summary>
        public static List<BasicField> ToBasicFieldList(this string fieldId)
        {
            return fieldId.Split(',')
                    .Where(id => id.IndexOf(':') > 0)
                    .Select(id =>
                    {
                        var arr = id.Split(':');
                        return new BasicField
                        {
                            LookupType = arr[0].ParseInteger(),
                            ItemType = arr[1].ParseInteger()
                        };
                    })
                    .ToList();
        }

        /// <summary>
        /// Uses the same filter as ToBasicFieldList, keyed by the first number: "3:12,4:7" gives
        /// {3→12, 4→7}. A repeated first number makes ToDictionary throw.
        /// </summary>
        public static Dictionary<int, int> ToFieldDictionary(this string fieldId)
        {
            return fieldId.Split(',')
                .Where(id => id.IndexOf(':') > 0)
                .Select(id => id.Split(':'))
                .ToDictionary(strings => strings[0].ParseInteger(), strings => strings[1].ParseInteger());
        }
    }
}
