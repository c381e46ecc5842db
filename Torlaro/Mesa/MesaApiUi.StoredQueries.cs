using System;
using System.Data;
using Infragistics.Win.UltraWinEditors;
using Torlaro;
using Torlaro.RequestResponseParameters;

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
        /// The stored query with the given id, read from the server by its id (also one that is
        /// not in the type's list), or null.
        /// </summary>
        public QueryObject DataViewQueryGet(int objectType, int queryId)
        {
            if (!LoggedIn)
            {
                return null;
            }
            try
            {
                CBRequest request = BuildRequest(RequestType.Get, RequestMethodId.DataViewQueryGet, 1);
                request.SetRequestParam(RequestParams_Get_DataViewQueryGet.queryId, queryId);
                CBResponse response;
                DataTable query = Request(request, 1, out response) ? response.GetRequestParam(ResponseParms_Get_DataViewQueryGet.query) as DataTable : null;
                return query != null && query.Rows.Count > 0 ? new QueryObject(this, objectType, query.Rows[0]) : null;
            }
            catch (Exception ex)
            {
                AddinExceptionHandler.HandleException(ex, Guid.Empty, "MesaApiUi DataViewQueryGet");
                return null;
            }
        }
    }
}
