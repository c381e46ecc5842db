/*
 * Holds one schema entry (item and object type, label, lookup and control settings, SQL column
 * details and flags) and moves it between ADO.NET rows, data readers and code. An instance is
 * filled from a DataRow, from an IDataReader's current record, or from constructor arguments. The
 * row and reader paths assign a field only when its column is present, so anything the source
 * lacks keeps its initialiser or earlier value. ToDataRow writes the fields back to any row whose
 * table has matching columns. Copy clones an item through the private constructor, and equality
 * looks only at the object type and the item type.
 */
using System;
using System.Data;

namespace MesaUtilities
{
    /// <summary>
    /// Marks every instance field, including the backing fields of the auto-properties, for
    /// serialisation with the standard .NET formatters.
    /// </summary>
    [Serializable()]
    public class SchemaItem : IEquatable<SchemaItem>
    {
        //itemtype
        private int _itemtype;
        private int _objectType;
        /// <summary>
        /// Holds the option bits exactly as read, even when the control type is not 3. Only the
        /// LookupOptions getter hides them, so Copy still carries the hidden value.
        /// </summary>
        private int _lookupOptions;
        private int _validations;
        /// <summary>
        /// Comes from the bulktype column or from the constructor's bulkType argument. The value 3
        /// enables lookup options and hierarchy lookups.
        /// </summary>
        private int _ctrlType;
        private bool _isProtected;
        private int _columnLength;
        private int _columnPrecision;
        private bool _isRequired;
        private bool _trackChanges;

        /// <summary>
        /// String fields start empty rather than null, so a property still returns an empty string
        /// when its column was missing from the source.
        /// </summary>
        private string _label = string.Empty;
        /// <summary>
        /// -1 means no lookup type. IsHierarchyLookup requires a value above 0.
        /// </summary>
        private int _lookupType = -1;
        /// <summary>
        /// No constructor sets this field, so it stays -1 until a row or reader supplies a subtype
        /// column.
        /// </summary>
        private int _subType = -1;
        private string _ctsDataType = string.Empty;
        private string _tableName = string.Empty;
        private string _columnName = string.Empty;
        private string _sqlDataType = string.Empty;
        private string _controlName = string.Empty;
        private string _propertyName = string.Empty;

        /// <summary>
        /// Only Copy calls this constructor, and its object initialiser sets every field. Copy
        /// takes _isProtected directly, so the forced-protection rule has nothing to add here.
        /// </summary>
        private SchemaItem() { }

        /// <summary>
        /// A null row leaves every field at its initialiser: empty strings, -1 for lookup and sub
        /// type, and zero or false elsewhere.
        /// </summary>
        public SchemaItem(DataRow dr)
        {
            this.FromDataRow(dr);
        }

        /// <summary>
        /// Short form for lookups; every other setting gets the empty or -1 default.
        /// </summary>
        public SchemaItem(int type, int objectType, string label, int lookupType)
            : this(type, objectType, label, -1, lookupType, -1, string.Empty, false, string.Empty, string.Empty, string.Empty, -1, -1, false, false, string.Empty, string.Empty)
        { }

        /// <summary>
        /// tablename, columnname, sqldatatype, collength and colprecision are accepted but not
        /// stored, so those stay empty or zero.
        /// </summary>
        public SchemaItem(int id, int objectType, string label, int validations, int lookupType, int bulkType, string ctsDataType, bool isProtected,
                                    string tablename, string columnname, string sqldatatype, int collength, int colprecision, bool required, bool trackChanges,
                                    string controlName, string propertyName)
        {
            _itemtype = id;
            _objectType = objectType;
            _label = label;

            _validations = validations;

            _lookupType = lookupType;
            // bulkType becomes the control type, the same field that FromDataRow fills from the
            // bulktype column.
            _ctrlType = bulkType;
            _ctsDataType = ctsDataType;
            _isProtected = isProtected;
            _isRequired = required;
            _trackChanges = trackChanges;
            _controlName = controlName;
            _propertyName = propertyName;

            // Item types 1026 and 1211 are always protected, whatever the caller passes; the same
            // rule runs in both readers.
            if (!isProtected)
            {
                // For example, new SchemaItem(1026, 5, "x", 2) passes false for isProtected
                // through the short form, and this branch then sets it to true.
                if (id == 1026 || id == 1211)
                {
                    _isProtected = true;
                }
            }
        }

        /// <summary>
        /// Reads only the record the reader is on now and never calls Read, so the caller must
        /// position the reader first.
        /// </summary>
        public SchemaItem(IDataReader dataReader)
        {
            this.FromDataReader(dataReader);
        }

        /// <summary>
        /// Columns that are absent keep their current values, so a partial row only updates what it
        /// carries.
        /// </summary>
        public void FromDataRow(DataRow dr)
        {
            if (dr == null) return;

            if (dr.Table.Columns.Contains("type"))
            {
                // There is no itemtype fallback here, unlike FromDataReader. A row that has only
                // an itemtype column leaves the item type unchanged.
                this._itemtype = MesaUtilsBase.ParseInteger(dr["type"], 0);
            }

            if (dr.Table.Columns.Contains("label")) this._label = MesaUtilsBase.ParseString(dr["label"]);
            if (dr.Table.Columns.Contains("ctsdatatype")) this._ctsDataType = MesaUtilsBase.ParseString(dr["ctsdatatype"]);
            if (dr.Table.Columns.Contains("validations")) this._validations = MesaUtilsBase.ParseInteger(dr["validations"], 0);
            if (dr.Table.Columns.Contains("bulktype")) this._ctrlType = MesaUtilsBase.ParseInteger(dr["bulktype"], 0);
            if (dr.Table.Columns.Contains("objecttype")) this._objectType = MesaUtilsBase.ParseInteger(dr["objecttype"], 0);
            // lookuptype and subtype pass -1 as the fallback argument, the value their fields
            // start with. The other integer columns pass 0.
            if (dr.Table.Columns.Contains("lookuptype")) this._lookupType = MesaUtilsBase.ParseInteger(dr["lookuptype"], -1);
            if (dr.Table.Columns.Contains("subtype")) this._subType = MesaUtilsBase.ParseInteger(dr["subtype"], -1);
            if (dr.Table.Columns.Contains("protected")) this._isProtected = MesaUtilsBase.ParseBoolean(dr["protected"], false);

            // Must run after protected is read, so that a false value cannot clear the forced
            // protection.
            if (!_isProtected)
            {
                // For example, a row with type 1211 and protected false first stores false, and
                // this check turns it back to true. A row with protected true keeps true for any
                // type.
                if (_itemtype == 1026 ||
                    _itemtype == 1211)
                {
                    _isProtected = true;
                }
            }

            // The columns from here on come after the protection check but do not touch the fields
            // it reads, so they can be reordered freely.
            if (dr.Table.Columns.Contains("tablename")) this._tableName = MesaUtilsBase.ParseString(dr["tablename"]);
            if (dr.Table.Columns.Contains("columnname")) this._columnName = MesaUtilsBase.ParseString(dr["columnname"]);
            if (dr.Table.Columns.Contains("sqldatatype")) this._sqlDataType = MesaUtilsBase.ParseString(dr["sqldatatype"]);
            if (dr.Table.Columns.Contains("collength")) this._columnLength = MesaUtilsBase.ParseInteger(dr["collength"], 0);
            if (dr.Table.Columns.Contains("colprecision")) this._columnPrecision = MesaUtilsBase.ParseInteger(dr["colprecision"], 0);
            if (dr.Table.Columns.Contains("required")) this._isRequired = MesaUtilsBase.ParseBoolean(dr["required"], false);
            if (dr.Table.Columns.Contains("trackchanges")) this._trackChanges = MesaUtilsBase.ParseBoolean(dr["trackchanges"], false);
            if (dr.Table.Columns.Contains("ctrlname")) this._controlName = MesaUtilsBase.ParseString(dr["ctrlname"]);
            if (dr.Table.Columns.Contains("propertyname")) this._propertyName = MesaUtilsBase.ParseString(dr["propertyname"]);
            // Stores the value directly into the field even when bulktype is not 3, so the
            // setter's clamp of negative values does not apply here.
            if (dr.Table.Columns.Contains("lookupoptions")) this._lookupOptions = MesaUtilsBase.ParseInteger(dr["lookupoptions"], 0);
            // TaggingType and FormulaId are set only here and in Copy. A constructed item reads 0
            // for both, so IsTaggingField and IsFormulaField are false until a row supplies a
            // positive value.
            if (dr.Table.Columns.Contains("taggingType")) this.TaggingType = MesaUtilsBase.ParseInteger(dr["taggingType"], 0);
            if (dr.Table.Columns.Contains("formulaid")) this.FormulaId = MesaUtilsBase.ParseInteger(dr["formulaid"], 0);

        }

        /// <summary>
        /// Writes the label to both name and label; a column the table lacks is skipped.
        /// </summary>
        public void ToDataRow(ref DataRow dr)
        {
            // The row is changed in place; dr itself is never reassigned.
            if (dr == null)
                return;

            // Each cell receives an int, bool or string value. The column's DataType must accept
            // it, because the DataRow indexer converts the value on assignment.
            if (dr.Table.Columns.Contains("type")) dr["type"] = this._itemtype;
            if (dr.Table.Columns.Contains("name")) dr["name"] = this._label;
            if (dr.Table.Columns.Contains("label")) dr["label"] = this._label;
            if (dr.Table.Columns.Contains("ctsdatatype")) dr["ctsdatatype"] = this._ctsDataType;
            if (dr.Table.Columns.Contains("validations")) dr["validations"] = this._validations;
            if (dr.Table.Columns.Contains("bulktype")) dr["bulktype"] = this._ctrlType;
            if (dr.Table.Columns.Contains("objecttype")) dr["objecttype"] = this._objectType;
            if (dr.Table.Columns.Contains("lookuptype")) dr["lookuptype"] = this._lookupType;
            if (dr.Table.Columns.Contains("subtype")) dr["subtype"] = this._subType;
            if (dr.Table.Columns.Contains("protected")) dr["protected"] = this._isProtected;
            if (dr.Table.Columns.Contains("tablename")) dr["tablename"] = this._tableName;
            if (dr.Table.Columns.Contains("columnname")) dr["columnname"] = this._columnName;
            if (dr.Table.Columns.Contains("sqldatatype")) dr["sqldatatype"] = this._sqlDataType;
            if (dr.Table.Columns.Contains("collength")) dr["collength"] = this._columnLength;
            if (dr.Table.Columns.Contains("colprecision")) dr["colprecision"] = this._columnPrecision;
            if (dr.Table.Columns.Contains("required")) dr["required"] = this._isRequired;
            if (dr.Table.Columns.Contains("trackchanges")) dr["trackchanges"] = this._trackChanges;
            if (dr.Table.Columns.Contains("ctrlname")) dr["ctrlname"] = this._controlName;
            if (dr.Table.Columns.Contains("propertyname")) dr["propertyname"] = this._propertyName;
            // Writes through LookupOptions, so the stored value is 0 unless the control type is 3.
            if (dr.Table.Columns.Contains("lookupoptions")) dr["lookupoptions"] = this.LookupOptions;
            // FromDataReader never fills TaggingType or FormulaId, so an item built from a reader
            // writes 0 to these two cells.
            if (dr.Table.Columns.Contains("taggingType")) dr["taggingType"] = this.TaggingType;
            if (dr.Table.Columns.Contains("formulaid")) dr["formulaid"] = this.FormulaId;
        }

        /// <summary>
        /// Accepts type, or itemtype when type is absent. Unlike FromDataRow, it does not read
        /// taggingType or formulaid.
        /// </summary>
        public void FromDataReader(IDataReader dataReader)
        {
            if (dataReader == null) return;
            //Retrieve the record values for the record fields and store them in the corresponding public variables.
            int fields = dataReader.FieldCount; // get number of fields in the datareader 
            // The dictionary only answers whether a column exists; values are still fetched by
            // name through the reader's indexer. Its default comparer is case-sensitive, so a
            // column named "Type" does not match "type".
            System.Collections.Generic.Dictionary<string, int> columnNames = new System.Collections.Generic.Dictionary<string, int>(fields);// create the dictionary to store col names and ordinals
            for (int i = 0; i < fields; i++) // loop thru all fields of this table
            {
                string columnName = dataReader.GetName(i);
                // Duplicate column names keep the first ordinal.
                if (!columnNames.ContainsKey(columnName))
                {
                    columnNames.Add(columnName, i);
                }
            }
            if (columnNames.ContainsKey("type"))
            {
                this._itemtype = MesaUtilsBase.ParseInteger(dataReader["type"], 0);
            }
            else if (columnNames.ContainsKey("itemtype"))
            {
                this._itemtype = MesaUtilsBase.ParseInteger(dataReader["itemtype"], 0);
            }

            if (columnNames.ContainsKey("label")) this._label = MesaUtilsBase.ParseString(dataReader["label"]);
            if (columnNames.ContainsKey("ctsdatatype")) this._ctsDataType = MesaUtilsBase.ParseString(dataReader["ctsdatatype"]);
            if (columnNames.ContainsKey("validations")) this._validations = MesaUtilsBase.ParseInteger(dataReader["validations"], 0);
            if (columnNames.ContainsKey("bulktype")) this._ctrlType = MesaUtilsBase.ParseInteger(dataReader["bulktype"], 0);
            if (columnNames.ContainsKey("objecttype")) this._objectType = MesaUtilsBase.ParseInteger(dataReader["objecttype"], 0);
            if (columnNames.ContainsKey("lookuptype")) this._lookupType = MesaUtilsBase.ParseInteger(dataReader["lookuptype"], -1);
            if (columnNames.ContainsKey("subtype")) this._subType = MesaUtilsBase.ParseInteger(dataReader["subtype"], -1);
            if (columnNames.ContainsKey("protected")) this._isProtected = MesaUtilsBase.ParseBoolean(dataReader["protected"], false);

            // Runs at the same point as in FromDataRow: after protected is read and before the
            // remaining columns.
            if (!_isProtected)
            {
                if (_itemtype == 1026 ||
                    _itemtype == 1211)
                {
                    _isProtected = true;
                }
            }

            if (columnNames.ContainsKey("tablename")) this._tableName = MesaUtilsBase.ParseString(dataReader["tablename"]);
            if (columnNames.ContainsKey("columnname")) this._columnName = MesaUtilsBase.ParseString(dataReader["columnname"]);
            if (columnNames.ContainsKey("sqldatatype")) this._sqlDataType = MesaUtilsBase.ParseString(dataReader["sqldatatype"]);
            if (columnNames.ContainsKey("collength")) this._columnLength = MesaUtilsBase.ParseInteger(dataReader["collength"], 0);
            if (columnNames.ContainsKey("colprecision")) this._columnPrecision = MesaUtilsBase.ParseInteger(dataReader["colprecision"], 0);
            if (columnNames.ContainsKey("required")) this._isRequired = MesaUtilsBase.ParseBoolean(dataReader["required"], false);
            if (columnNames.ContainsKey("trackchanges")) this._trackChanges = MesaUtilsBase.ParseBoolean(dataReader["trackchanges"], false);
            if (columnNames.ContainsKey("ctrlname")) this._controlName = MesaUtilsBase.ParseString(dataReader["ctrlname"]);
            if (columnNames.ContainsKey("propertyname")) this._propertyName = MesaUtilsBase.ParseString(dataReader["propertyname"]);
            // Stores the value directly, as FromDataRow does, so the setter's negative clamp does
            // not apply.
            if (columnNames.ContainsKey("lookupoptions")) this._lookupOptions = MesaUtilsBase.ParseInteger(dataReader["lookupoptions"], 0);
        }

        /// <summary>
        /// ObjectPluralName and ObjectSingularName are not copied and stay null in the copy.
        /// </summary>
        public SchemaItem Copy()
        {
            // The private constructor reads nothing, so this initialiser alone decides the copy's
            // fields. A field that is added to the class but not listed here keeps its initialiser
            // value in the copy.
            SchemaItem schemaField = new SchemaItem()
            {
                _columnLength = this._columnLength,
                _columnName = this._columnName,
                _columnPrecision = this._columnPrecision,
                _ctrlType = this._ctrlType,
                _ctsDataType = this._ctsDataType,
                _itemtype = this._itemtype,
                _isProtected = this._isProtected,
                _isRequired = this._isRequired,
                _trackChanges = this._trackChanges,
                _label = this._label,
                _lookupType = this._lookupType,
                _objectType = this._objectType,
                _sqlDataType = this._sqlDataType,
                _subType = this._subType,
                _tableName = this._tableName,
                _validations = this._validations,
                _controlName = this._controlName,
                _propertyName = this._propertyName,
                _lookupOptions = this._lookupOptions,

                FormulaId = this.FormulaId,
                TaggingType = this.TaggingType
            };
            return schemaField;
        }

        /// <summary>
        /// Shared instance; setters such as Label change it for every user.
        /// </summary>
        public static readonly SchemaItem Empty = new SchemaItem(0, 0, string.Empty, 0);

        /// <summary>
        /// ItemType, ObjectType and LookupType have no setters. They change only through the
        /// constructors and the row and reader methods.
        /// </summary>
        public int ItemType { get { return _itemtype; } }
        /// <summary>
        /// Both ToString and ToDataRow's name and label cells follow a new value set here.
        /// </summary>
        public string Label { get { return this._label; } set { this._label = value; } }
        public int ObjectType { get { return _objectType; } }
        public int LookupType { get { return this._lookupType; } }

        /// <summary>
        /// Options only apply to control type 3; for other types reading gives 0. Negative values
        /// are stored as 0.
        /// </summary>
        public int LookupOptions
        {
            get
            {
                // For example, with _ctrlType 3 and stored options 5 this returns 5. With
                // _ctrlType 2 it returns 0, while the field still holds 5.
                return this._ctrlType == 3 ? this._lookupOptions : 0;
            }
            set
            {
                if (value < 0)
                {
                    this._lookupOptions = 0;
                    return;
                }
                this._lookupOptions = value;
            }
        }

        public int SubType { get { return this._subType; } }
        public int Validations { get { return _validations; } }
        public int CtrlType { get { return this._ctrlType; } }
        public string CtsDataType { get { return this._ctsDataType; } }

        /// <summary>
        /// The setter does not apply the forced rule. Setting false on a 1026 or 1211 item lasts
        /// until the object is read again from a row or reader.
        /// </summary>
        public bool IsProtected { get { return this._isProtected; } set { this._isProtected = value; } }

        /// <summary>
        /// These five column details come only from the tablename, columnname, sqldatatype,
        /// collength and colprecision columns, or from Copy.
        /// </summary>
        public string TableName { get { return this._tableName; } }
        public string ColumnName { get { return this._columnName; } }
        public string SqlDataType { get { return this._sqlDataType; } }
        public int ColumnLength { get { return this._columnLength; } }
        public int ColumnPrecision { get { return this._columnPrecision; } }
        public bool IsRequired { get { return this._isRequired; } set { this._isRequired = value; } }
        public bool TrackChanges { get { return this._trackChanges; } set { this._trackChanges = value; } }

        public string ControlName { get { return this._controlName; } }

        public string PropertyName { get { return this._propertyName; } }

        /// <summary>
        /// No source column feeds these and nothing in the class sets them, so they stay null until
        /// a caller assigns them.
        /// </summary>
        public string ObjectPluralName { get; set; }
        public string ObjectSingularName { get; set; }

        public int FormulaId { get; private set; }
        /// <summary>
        /// Only an id above 0 counts, so both 0 and negative values read as not a formula field;
        /// IsTaggingField follows the same rule.
        /// </summary>
        public bool IsFormulaField { get { return this.FormulaId > 0; } }
        public int TaggingType { get; private set; }
        public bool IsTaggingField { get { return this.TaggingType > 0; } }

        public Type GetCtsType()
        {
            // Passes the stored ctsdatatype string to MesaUtilsBase.GetType. The instance
            // IsNumeric depends on the Type returned here.
            return MesaUtilsBase.GetType(this._ctsDataType);
        }

        public System.Data.SqlDbType GetSqlDataType()
        {
            // Passes SqlDbType.NVarChar as the fallback argument along with the stored string,
            // which the constructors leave empty.
            return MesaUtilsBase.ParseEnumerator<SqlDbType>(this._sqlDataType, SqlDbType.NVarChar);
        }

        public override string ToString()
        {
            // Returns the label, which is an empty string on a default item.
            return this._label;
        }

        /// <summary>
        /// For example nvarchar with length 50 gives "nvarchar(50)"; precision is never added, and
        /// a length of 0 gives the bare type name.
        /// </summary>
        public string GetSqlTypeString()
        {
            // A null or empty type name gives an empty string, whatever the column length.
            if (!string.IsNullOrEmpty(_sqlDataType))
            {
                if (_columnLength > 0)
                {
                    return string.Format("{0}({1})", this._sqlDataType, this._columnLength);
                }
                else
                {
                    return string.Format("{0}", this._sqlDataType);
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// A hierarchy lookup is a type 3 control that looks up its own object type and has the
        /// Hierarchy option set.
        /// </summary>
        public bool IsHierarchyLookup()
        {
            // For example, control type 3, object type 12 and lookup type 12 with the Hierarchy
            // bit set returns true. A lookup type of -1 fails the second test before the object
            // types are compared. Because control type 3 is checked first, LookupOptions here
            // always equals the raw field.
            return
                (this._ctrlType == 3) &&
                (this._lookupType > 0) &&
                (this._objectType == this._lookupType) &&
                MesaUtilsBase.EnumHasSetting<LookupOptions>(this.LookupOptions, MesaUtilities.LookupOptions.Hierarchy);
        }

        public bool IsNumeric()
        {
            // A null Type matches none of the four comparisons and gives false.
            return SchemaItem.IsNumeric(this.GetCtsType());
        }

        /// <summary>
        /// Only decimal, int, double and long count; float, short and nullable types do not.
        /// </summary>
        public static bool IsNumeric(Type ctsType)
        {
            return
                ctsType == typeof(decimal) ||
                ctsType == typeof(int) ||
                ctsType == typeof(double) ||
                ctsType == typeof(long);
        }

        #region IEquatable<SchemaItem> Members

        /// <summary>
        /// Only ObjectType and ItemType are compared. GetHashCode is not overridden to match, so
        /// hash-based collections will not treat equal items as the same key.
        /// </summary>
        public bool Equals(SchemaItem other)
        {
            // Only the typed overload is provided, so Equals(object) keeps reference equality.
            // Items with different labels or tables are equal when both ids match; for example,
            // object type 4 with item type 7 equals any other 4/7 item.
            if (other == null)
            {
                return false;
            }
            return this.ObjectType == other.ObjectType && this.ItemType == other.ItemType;
        }

        #endregion
    }
}
