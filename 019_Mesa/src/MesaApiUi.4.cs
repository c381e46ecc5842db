using System;
using System.Data;
using Infragistics.Win.UltraWinEditors;

namespace Mesa
{
    /// <summary>
    /// The stored queries (saved searches) of an object type, as QueryObjects for the screens.
    /// </summary>
    public partial class MesaApiUi
    {
        /// <summary>
        /// Fills a combo with the stored queries of an object type (the user's and the public ones),
        /// by description, with the QueryObject as the value.
        /// </summary>
        public void FillStoredQueryList(int objectType, ref UltraComboEditor combo)
        {
            combo.Items.Clear();
            DataSet queries = null;
            if (!LoggedIn || DataViewQueryList(objectType, true, ref queries).Length > 0 || queries == null || queries.Tables.Count == 0)
            {
                return;
            }
            foreach (DataRow row in queries.Tables[0].Rows)
            {
                QueryObject query = new QueryObject(this, objectType, row);
                combo.Items.Add(query, query.Description);
            }
        }

        /// <summary>
        /// The stored query with the given id, or null.
        /// </summary>
        public QueryObject DataViewQueryGet(int objectType, int queryId)
        {
            DataSet queries = null;
            if (!LoggedIn || DataViewQueryList(objectType, true, ref queries).Length > 0 || queries == null || queries.Tables.Count == 0)
            {
                return null;
            }
            foreach (DataRow row in queries.Tables[0].Rows)
            {
                QueryObject query = new QueryObject(this, objectType, row);
                if (query.ID == queryId)
                {
                    return query;
                }
            }
            return null;
        }
    }
}
