/*
 * Describes one column of a tabular view: its field coordinates, a chain string, a position and a
 * format. Instances are built either from explicit values or from a DataRow whose missing columns
 * fall back to -1 or an empty string. Sorting uses only the position, while equality and Key use
 * the schema-built field id joined with the chain. ToArgs turns a column into one comma-separated
 * record that ends with a semicolon.
 */
using System;
using System.Data;
using System.Windows.Forms;
using MesaUtilities;
using Domain;
using MesaApi;


namespace MesaUI
{
    public class TabularViewColumnDetail : IComparable, IEquatable<TabularViewColumnDetail>
    {
        private int _objecttype;
        private int _fieldobjecttype;
        private int _fieldparentitem;
        private int _fielditemtype;
        private string _fieldID;
        private int _format;
        private int _position;
        private CBRestRequestManager _requestManager = OutlookRequestManager.Instance;
        private int _decimalPlaces = 2;
        private string _chain = string.Empty;

        public TabularViewColumnDetail(int objecttype, int fieldobjecttype, int fieldparentitem, int fielditemtype, string fieldchain, int position, bool pinned, int format)
        {
            _objecttype = objecttype;
            _fieldobjecttype = fieldobjecttype;
            _fieldparentitem = fieldparentitem;
            _fielditemtype = fielditemtype;
            _chain = fieldchain;
            // The field id is computed once here from the three field parts, which have no
            // setters, so it cannot drift out of sync with them.
            _fieldID = Mesa.MesaSchema.Instance.BuildFieldId(_fieldobjecttype, _fieldparentitem, _fielditemtype);
            _position = position;
            _format = format;
        }

        /// <summary>
        /// Each value is read by column name, so a row lacking a column still loads, with -1 for
        /// numbers and an empty string for the chain.
        /// </summary>
        public TabularViewColumnDetail(DataRow row)
        {
            _objecttype = GetIntValue(row, "objecttype");
            _fieldobjecttype = GetIntValue(row, "fieldobjecttype");
            _fieldparentitem = GetIntValue(row, "fieldparentitem");
            _fielditemtype = GetIntValue(row, "fielditemtype");
            _chain = GetStrValue(row, "chain");
            _fieldID = Mesa.MesaSchema.Instance.BuildFieldId(_fieldobjecttype, _fieldparentitem, _fielditemtype);
            _position = GetIntValue(row, "position");
            _format = GetIntValue(row, "format");
        }

        #region properties
        public int FieldObjectType
        {
            get { return _fieldobjecttype; }
        }

        public int ObjectType
        {
            get { return _objecttype; }
        }

        public int FieldParentItem
        {
            get { return _fieldparentitem; }
        }

        public int ItemType
        {
            get { return _fielditemtype; }
        }

        public int Position
        {
            get { return _position; }
            set { _position = value; }
        }

        public int Format
        {
            get { return _format; }
            set { _format = value; }
        }

        public int DecimalPlaces
        {
            get { return _decimalPlaces; }
            set { _decimalPlaces = value; }
        }

        #endregion properties

        #region IComparable Members

        /// <summary>
        /// Compares by Position alone, so sorting a list of columns gives display order. A null or
        /// any other type fails the type test and throws.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is TabularViewColumnDetail)
            {
                TabularViewColumnDetail profilewrapper = (TabularViewColumnDetail)obj;
                return _position.CompareTo(profilewrapper._position);
            }
            throw new ArgumentException("Object is not a ReportInfo");
        }

        #endregion

        #region IEquatable<TabularViewColumnDetail> Members

        /// <summary>
        /// Matches on field id plus chain only, so two columns that differ just in position or
        /// format count as equal.
        /// </summary>
        public bool Equals(TabularViewColumnDetail columnToCompare)
        {
            if (columnToCompare != null)
            {
                return MesaUtilsBase.StringsAreEqual(this.ToString(), columnToCompare.ToString());
            }
            return false;
        }

        #endregion

        /// <summary>
        /// Commas in the chain become %2C so it stays a single field. For example, values 1, 3, 5,
        /// 0, 7, chain "a,b" and format 0 give "1,3,5,0,7,a%2Cb,0;".
        /// </summary>
        public string ToArgs()
        {
            return string.Format("{0},{1},{2},{3},{4},{5},{6};", _objecttype, _position, _fieldobjecttype, _fieldparentitem, _fielditemtype, (_chain == null ? string.Empty : _chain.Replace(",", "%2C")), _format);
        }

        public override string ToString()
        {
            return $"{_fieldID};{_chain}";
        }

        public string Key
        {
            get { return ToString(); }
        }

        /// <summary>
        /// A missing column yields -1, and -1 is also passed to the parser as its fallback. A row
        /// without "position" therefore sorts ahead of every non-negative position.
        /// </summary>
        private int GetIntValue(DataRow row, string columnname)
        {
            if (row.Table.Columns.Contains(columnname))
            {
                return MesaUtilsBase.ParseInteger(row[columnname], -1);
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// A missing column yields an empty string rather than null.
        /// </summary>
        private string GetStrValue(DataRow row, string columnname)
        {
            if (row.Table.Columns.Contains(columnname))
            {
                return MesaUtilsBase.ParseString(row[columnname], false);
            }
            else
            {
                return string.Empty;
            }
        }

    }
}
