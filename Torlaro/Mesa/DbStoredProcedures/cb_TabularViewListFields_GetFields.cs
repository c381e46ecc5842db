/*
 * Runs the cb_TabularViewListFields_GetFields stored procedure for one view id and exposes the
 * returned rows as a list of TabularViewListField objects. The query runs lazily on the first read
 * of TabularViewListFields, through Load and then RunProcedure, and the result is cached for later
 * reads.
 */
using System;
using System.Collections.Generic;

using System.Data;
using System.Data.SqlClient;
using Mesa.MesaData;
using Torlaro;
using MesaUtilities;

namespace Mesa.DbStoredProcedures
{
    public class cb_TabularViewListFields_GetFields
    {
        #region Private Members
        /// <summary>
        /// Stays null until RunProcedure has read the whole result set.
        /// </summary>
        List<TabularViewListField> _tabularViewListFields = null;
        #endregion

        #region Properties
        private MesaDAL Dal { get; set; }
        private int ViewId { get; set; }
        private bool IsLoaded { get; set; }
        public List<TabularViewListField> TabularViewListFields
        {
            get
            {
                // IsLoaded is set only when RunProcedure returns, so if the query throws, the flag
                // stays false and the next read tries again.
                if (!IsLoaded)
                {
                    Load();
                }

                return _tabularViewListFields;
            }
            private set
            {
                _tabularViewListFields = value;
            }
        }
        #endregion

        #region Constructor
        public cb_TabularViewListFields_GetFields(MesaDAL dal, int viewId)
        {
            // The view id is not checked; only a null data access object is rejected, and no
            // database work happens here.
            if (dal == null)
            {
                throw new ArgumentNullException();
            }

            Dal = dal;
            ViewId = viewId;
        }
        #endregion

        #region Private Methods

        private void Load()
        {
            IsLoaded = RunProcedure();
        }
        private bool RunProcedure()
        {
            // RunProc
            SqlParameter[] param = {
			        MesaDAL.MakeInParam("@viewid", ViewId)
            };
            // The reader is disposed at the end of the using block, even if mapping a row throws.
            using (SqlDataReader dr = Dal.RunProcReader("cb_TabularViewListFields_GetFields", param))
            {
                // Rows are collected in a local list and published only after the loop, so a
                // result with zero rows yields an empty list rather than null.
                List<TabularViewListField> list = new List<TabularViewListField>();
                while (dr.Read())
                {
                    // Each column is parsed by a MesaUtilsBase helper; fieldtype falls back to
                    // ListFieldType.Field and alignment to HorizontalAlignment.None, and the label
                    // column fills FieldName.
                    list.Add(new TabularViewListField()
                    {
                        FieldType = MesaUtilsBase.ParseEnumerator<ListFieldType>(dr["fieldtype"], ListFieldType.Field),
                        Position = MesaUtilsBase.ParseInteger(dr["position"]),
                        ObjectType = MesaUtilsBase.ParseInteger(dr["objecttype"]),
                        ItemType = MesaUtilsBase.ParseInteger(dr["itemtype"]),
                        FieldName = MesaUtilsBase.ParseString(dr["label"]),
                        FieldIdPosition = MesaUtilsBase.ParseInteger(dr["fieldidposition"]),
                        Format = MesaUtilsBase.ParseString(dr["format"]),
                        ColumnWidth = MesaUtilsBase.ParseString(dr["columnwidth"]),
                        CustomLabel = MesaUtilsBase.ParseString(dr["customlabel"]),
                        Alignment = MesaUtilsBase.ParseEnumerator<HorizontalAlignment>(dr["alignment"], HorizontalAlignment.None)
                    });
                }

                TabularViewListFields = list;
            }

            return true;
        }
        #endregion
    }
}
