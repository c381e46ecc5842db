/*
 * Parses field identifiers written as "objecttype:itemtype" pairs separated by commas, where the
 * first pair is the field itself and each further pair is a link in Chain; ParseFieldList takes
 * several identifiers joined by semicolons. Initialize resets all state and fills ObjectType,
 * ItemType and Chain, with a few activity fields of object type 2 matched directly and given a
 * preset field type. From the parsed parts the class derives a reporting field id and a reporting
 * column name, caching each on first use, and looks up the field type in the data dictionary when
 * it is not already known. CBFieldIdAndSchema pairs a parsed id with a schema item and a type
 * string.
 */
using System;
using System.Collections.Generic;
using System.Text;
using MesaUtilities;
using Mesa;

namespace Torlaro
{
    /// <summary>
    /// this class will help parse and convert values of FieldItemType2
    /// see story 0002640 subreport in report for more detail on values
    /// of FieldItemType2. For fieldidtype=1 this is the chain of 
    /// foreign key fields to get a reference field out of another 
    /// object
    /// </summary>
    public class CBFieldId
    {
        /// <summary>
        /// Raw text as passed in; ObjectType, ItemType and Chain are derived from it.
        /// </summary>
        private string _fieldId = string.Empty;

        private int _objectType = 0;
        private int _itemType = 0;
        /// <summary>
        /// Each entry is (object type, item type) from one pair after the first; the list is
        /// cleared and refilled on reinitialisation.
        /// </summary>
        private List<KeyValuePair<int, int>> _chain = new List<KeyValuePair<int,int>>();

        /// <summary>
        /// Text forms of activity field ids; ParseActivityFields compares the whole identifier
        /// against these.
        /// </summary>
        private const string ACTIVITY_FIELD_SUBJECT = "2:1026";
        private const string ACTIVITY_FIELD_STARTDATE = "2:1216";
        private const string ACTIVITY_FIELD_ENDDATE = "2:1217";
        private const string ACTIVITY_FIELD_DUEDATE = "2:1215";
        private const string ACTIVITY_FIELD_ALLDAYEVENT = "2:1221";
        private const string ACTIVITY_FIELD_COLOR = "2:1231";
        private const string ACTIVITY_FIELD_CLASS = "2:2";
        private const string ACTIVITY_FIELD_INACTIVE = "2:1";
        private const string ACTIVITY_FIELD_COMPLETIONDATE = "2:1418";

        /// <summary>
        /// Invalid means not yet known; GetFieldType fills it on demand.
        /// </summary>
        private FieldType _fieldType = FieldType.Invalid;
        private string _reportingFieldId = string.Empty;
        private string _reportingColumnName = string.Empty;

        public string FieldId 
        { 
            get
            {
                return _fieldId;
            }
            set
            {
                // Assigning runs a full Initialize, so the chain and cached values are rebuilt.
                Initialize(value);
            }
        }
        public int ObjectType
        {
            get
            {
                return _objectType;
            }
        }
        public int ItemType
        {
            get
            {
                return _itemType;
            }
        }
        /// <summary>
        /// Returns the live list, so changes made through it alter this instance but do not clear
        /// the cached reporting id or column name.
        /// </summary>
        public List<KeyValuePair<int, int>> Chain
        {
            get
            {
                return _chain;
            }
        }
        public FieldType GetFieldType(MesaDAL dal)
        {
            // The lookup runs only while the type is unknown; a dictionary miss is stored as
            // Character, so later calls do not query again. Matched activity fields have their
            // type preset and never query.
            if (_fieldType == FieldType.Invalid)
            {
                _fieldType = DataDictionary.FieldTypeGet(dal, _objectType, _itemType);
                if(_fieldType == FieldType.Invalid)
                {
                    _fieldType = FieldType.Character;
                }
            }
            
            return _fieldType;
        }

        public string GetReportingFieldId()
        {
            // An empty result, such as from an unmatched activity field, is not kept and is
            // recomputed on each call.
            if (string.IsNullOrEmpty(_reportingFieldId))
            {
                _reportingFieldId = ConvertToReportingFieldId(this);
            }

            return _reportingFieldId;
        }
        public static string ConvertToReportingFieldId(CBFieldId fieldId)
        {
            StringBuilder fieldDescription = new StringBuilder();

            // Activity fields use fixed names instead of the numeric form.
            if (fieldId.ObjectType == 2)
            {
                return ConvertActivityFieldToReportingFieldId(fieldId);
            }

            if (fieldId != null)
            {
                int objectType = -1;
                int chainField = -1;
                int itemType = fieldId.ItemType;

                int lastProcessedIndex = 0;
                // Example: "53:10,7:20,8:30" has ObjectType 53, ItemType 10 and Chain
                // [(7,20),(8,30)]; the first link is folded into the head, giving objectType 7,
                // chainField 20, itemType 10 and a start index of 1.
                GetReportingFieldInfo(fieldId, out objectType, out chainField, out itemType, out lastProcessedIndex);

                fieldDescription.AppendFormat("{0},{1},{2}", objectType, chainField, itemType);

                for (int chainIndex = lastProcessedIndex; chainIndex < fieldId.Chain.Count; chainIndex++)
                {
                    KeyValuePair<int, int> field = fieldId.Chain[chainIndex];
                    // Remaining links are written item type first, so the example above gives
                    // "7,20,10,30:8"; a plain "4:100" gives "4,-1,100".
                    fieldDescription.AppendFormat(",{0}:{1}", field.Value, field.Key);
                }
            }

            return fieldDescription.ToString();
        }
        public static string ConvertActivityFieldToReportingFieldId(CBFieldId fieldId)
        {
            int objectType = 0;
            int itemType = 0;
            // Re-reads the raw text rather than ObjectType and ItemType; only the first two
            // colon-separated parts are used.
            SplitFieldId(fieldId.FieldId, out objectType, out itemType);

            if (objectType > 0)
            {
                // Item types without a case here, and any object type below 1, give an empty
                // string.
                switch (itemType)
                {
                    case 1026:
                        return "subject";
                    case 1216:
                        return "startdate";
                    case 1217:
                        return "enddate";
                    case 1215:
                        return "duedate";
                    case 1221:
                        return "alldayevent";
                    case 1231:
                        return "color";
                    case 2:
                        return "subtype";
                    case 1:
                        return "inactive";
                    case 1418:
                        return "completiondate";
                    case 1551:
                        return "type";
                }
            }

            return string.Empty;
        }

        public string GetReportingColumnName()
        {
            if (string.IsNullOrEmpty(_reportingColumnName))
            {
                _reportingColumnName = ConvertToReportingColumnName(this);
            }

            return _reportingColumnName;
        }
        public static string ConvertToReportingColumnName(CBFieldId fieldId)
        {
            if (fieldId.ObjectType == 2)
            {
                return ConvertActivityFieldToReportingColumnName(fieldId);
            }

            StringBuilder fieldDescription = new StringBuilder();

            if (fieldId != null)
            {
                int objectType = -1;
                int chainField = -1;
                int itemType = fieldId.ItemType;

                int lastProcessedIndex = 0;
                GetReportingFieldInfo(fieldId, out objectType, out chainField, out itemType, out lastProcessedIndex);

                // The linking field goes into the name only when there is one, e.g. "f_7_20_10"
                // for the example above versus "f_4_100" for "4:100".
                if (chainField > 0)
                {
                    fieldDescription.AppendFormat("f_{0}_{1}_{2}", objectType, chainField, itemType);
                }
                else
                {
                    fieldDescription.AppendFormat("f_{0}_{1}", objectType, itemType);
                }

                for (int chainIndex = lastProcessedIndex; chainIndex < fieldId.Chain.Count; chainIndex++)
                {
                    KeyValuePair<int, int> field = fieldId.Chain[chainIndex];
                    // Unlike the reporting id, links here are written object type first, so the
                    // example ends in "_f_8_30".
                    fieldDescription.AppendFormat("_f_{0}_{1}", field.Key, field.Value);
                }
            }

            return fieldDescription.ToString();
        }
        public static string ConvertActivityFieldToReportingColumnName(CBFieldId fieldId)
        {
            // Activity columns use the same name as the activity reporting id, e.g. "subject".
            return ConvertActivityFieldToReportingFieldId(fieldId);
        }
        private static void GetReportingFieldInfo(CBFieldId fieldId, out int objectType, out int chainField, out int itemType, out int firstChainIndex)
        {
            objectType = -1;
            chainField = -1;
            itemType = -1;
            firstChainIndex = 0;

            if (fieldId != null)
            {
                itemType = fieldId.ItemType;

                // For object type 53 with at least one link, the first link supplies objectType
                // and chainField and callers skip it; otherwise objectType stays as parsed and
                // chainField stays -1.
                if (fieldId.ObjectType == 53 && fieldId.Chain.Count > 0)
                {
                    firstChainIndex = 1;
                    KeyValuePair<int, int> chainItem = fieldId.Chain[0];

                    objectType = chainItem.Key;
                    chainField = chainItem.Value;
                }
                else
                {
                    objectType = fieldId.ObjectType;
                }
            }
        }

        public static List<CBFieldId> ParseFieldList(string fields)
        {
            List<CBFieldId> fieldList = null;

            // A null or empty string yields null rather than an empty list; an empty segment, as
            // in "a;;b", still adds an instance whose object and item types are 0.
            if (!string.IsNullOrEmpty(fields))
            {
                string[] fieldArray = fields.Split(';');
                if (fieldArray != null && fieldArray.Length > 0)
                {
                    fieldList = new List<CBFieldId>(fieldArray.Length);

                    foreach (string field in fieldArray)
                    {
                        fieldList.Add(new CBFieldId(field));
                    }
                }
            }

            return fieldList;
        }

        public CBFieldId(string fieldId)
        {
            Initialize(fieldId);
        }

        /// <summary>
        /// Reinitialising clears the chain and the cached type, key and column name, so
        /// calling this on an existing instance does not keep the earlier values.
        /// </summary>
        public void Initialize(string fieldId)
        {
            _fieldId = fieldId;
            _objectType = 0;
            _itemType = 0;
            _chain.Clear();
            _fieldType = FieldType.Invalid;
            _reportingFieldId = string.Empty;
            _reportingColumnName = string.Empty;

            // A matched activity id keeps its preset type and gets no chain.
            if (ParseActivityFields(fieldId))
            {
                return;
            }

            if (!string.IsNullOrEmpty(_fieldId))
            {
                string[] fields = _fieldId.Split(',');

                if (fields.Length > 0)
                {
                    SplitField(fields[0], out _objectType, out _itemType);

                    int fieldObjectType;
                    int fieldItemType;
                    KeyValuePair<int, int> chainItem;
                    // Pairs after the first become chain links; an empty link, as in "4:1,,5:2",
                    // is stored as (-1,-1).
                    for (int i = 1; i < fields.Length; i++)
                    {
                        SplitField(fields[i], out fieldObjectType, out fieldItemType);
                        chainItem = new KeyValuePair<int, int>(fieldObjectType, fieldItemType);
                        _chain.Add(chainItem);
                    }
                }
            }
        }

        private bool ParseActivityFields(string fieldId)
        {
            bool parsed = false;

            // Matching is on the exact text, so an activity id followed by a chain falls through
            // to the general parse.
            switch(fieldId)
            {
                case ACTIVITY_FIELD_SUBJECT:
                    {
                        _objectType = 2;
                        _itemType = 1026;
                        _fieldType = FieldType.Character;
                        parsed = true;
                        break;
                    }
                case ACTIVITY_FIELD_STARTDATE:
                    {
                        _objectType = 2;
                        _itemType = 1216;
                        _fieldType = FieldType.DateTime;
                        parsed = true;
                        break;
                    }
                case ACTIVITY_FIELD_ENDDATE:
                    {
                        _objectType = 2;
                        _itemType = 1217;
                        _fieldType = FieldType.DateTime;
                        parsed = true;
                        break;
                    }
                case ACTIVITY_FIELD_DUEDATE:
                    {
                        _objectType = 2;
                        _itemType = 1215;
                        _fieldType = FieldType.DateTime;
                        parsed = true;
                        break;
                    }
                case ACTIVITY_FIELD_COLOR:
                    {
                        _objectType = 2;
                        _itemType = 1231;
                        _fieldType = FieldType.Character;
                        parsed = true;
                        break;
                    }
            }

            return parsed;
        }
        private void SplitField(string field, out int objectType, out int itemType)
        {
            objectType = -1;
            itemType = -1;

            if (!string.IsNullOrEmpty(field))
            {
                SplitFieldId(field, out objectType, out itemType);
            }
        }
        public static void SplitFieldId(string fieldId, out int fieldObjectType, out int fieldItemType)
        {
            string[] fieldValues = fieldId.Split(':');

            // Fewer than two parts, as for text without a colon, give -1 for both; parts after the
            // second are ignored, and -1 is passed to ParseInteger as the fallback for a part that
            // does not parse.
            if (fieldValues != null && fieldValues.Length >= 2)
            {
                fieldObjectType = MesaUtilsBase.ParseInteger(fieldValues[0], -1);
                fieldItemType = MesaUtilsBase.ParseInteger(fieldValues[1], -1);
            }
            else
            {
                fieldObjectType = -1;
                fieldItemType = -1;
            }
        }
    }

    /// <summary>
    /// Holds a parsed field id together with its schema item and a field type string; the
    /// parameterless constructor leaves FieldId and FieldType null.
    /// </summary>
    public class CBFieldIdAndSchema
    {
        public CBFieldId FieldId { get; set; }
        public SchemaItem SchemaItem { get; set; }
        public string FieldType { get; set; }

        public CBFieldIdAndSchema()
        {
            SchemaItem = null;
        }

        public CBFieldIdAndSchema(CBFieldId fieldid, SchemaItem schemaitem, string fieldtype)
        {
            FieldId = fieldid;
            SchemaItem = schemaitem;
            FieldType = fieldtype;
        }
    }
}
