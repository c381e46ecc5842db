/*
 * Implements IRetrieverDataAccess by passing find, data-view query, recordset and clear-results
 * calls to TorlaroServerData, along with the user given at construction. Find and FindClearResults
 * also send that user's UserId. ReportingSortResults, GetMyContactID and MesaObjectGetNameType do
 * not call the server; they return an empty string, Guid.Empty and null.
 */
using Mesa;
using MesaUtilities;
using System;
using System.Data;
using System.Collections.Generic;
using FindObject;
using GartaTec;

namespace Torlaro
{
    /// <summary>
    /// Data access implementation for GartaTec that uses the Server.
    /// </summary>
    [Serializable]
    public class ServerRetrieverDataAccess : IRetrieverDataAccess
    {
        /// <summary>
        /// Every call that reaches the server uses this user. The constructor sets it and nothing
        /// changes it afterwards.
        /// </summary>
        private LoggedInUser _loggedInUser;

        public ServerRetrieverDataAccess( LoggedInUser loggedInUser )
        {
            _loggedInUser = loggedInUser;
        }

        /// <summary>
        /// searchid and totalPages are passed by ref, so the server can update them for the
        /// caller's next page or clear request.
        /// </summary>
        public string Find( string args, string filter, int pageSize, ref Guid searchid, ref int totalPages )
        {
            return TorlaroServerData.Find( _loggedInUser, args, filter, pageSize, _loggedInUser.UserId, ref searchid, ref totalPages );
        }

        public string DataViewQueryRead( int queryid, List<FindObject.Field> findFieldList, out List<Condition> conditions, out ActiveObjects status, out string classes )
        {
            var conditionSet = new DataSet();
            conditions = new List<FindObject.Condition>();
            status = ActiveObjects.ActiveOrInactive;
            classes = string.Empty;

            // Receives the server's numeric status. It is cast to ActiveObjects only when no error
            // message comes back.
            int s = 0;
            string errorMessage = TorlaroServerData.GetDataViewQueryRead( _loggedInUser, queryid, ref s, ref classes, ref conditionSet );
            // On any server error the out values keep their defaults (no conditions,
            // ActiveOrInactive, empty classes), and the method returns the server's error message.
            if ( errorMessage == string.Empty )
            {
                // Builds the caller's conditions from the DataSet filled by the server, passing
                // the caller's field list and null as the first argument.
                conditions = FindObjectWorker.GetConditionsList( null, findFieldList, conditionSet );
                status = (ActiveObjects)s;
            }
            return errorMessage;
        }

        public string ReportingSortResults( Guid recordsetID, int objectType, string sortByArgs, string sortOrderArgs )
        {
            return string.Empty;
        }

        public string ReportingGetRecordset( ref Guid recordsetID, Guid objectID, int objectType, string itemList, int startRow, int pageSize, ref DataSet dsObjects, ref int rowCount, Guid relatedTo, string parentChain, string fromLinked, Guid filterID, Guid filterID2, DateTime startDate, DateTime endDate, ActiveObjects status, string sortByArgs, string sortOrderArgs )
        {
            // The ActiveObjects status is passed as its integer value. recordsetID, dsObjects and
            // rowCount are passed by ref, so the server's values reach the caller.
            return TorlaroServerData.GetRecordSet( _loggedInUser, ref recordsetID, objectID, objectType, itemList, startRow, pageSize, ref dsObjects, ref rowCount, relatedTo, parentChain, fromLinked, filterID, filterID2, startDate, endDate, (int)status, sortByArgs, sortOrderArgs, -1);
        }

        public string FindClearResults( Guid searchid  )
        {
            // Clears the results stored for this search id under the current user's id.
            return TorlaroServerData.FindClearResults( _loggedInUser, _loggedInUser.UserId, searchid );
        }

        public Guid GetMyContactID()
        {
            return Guid.Empty;
        }

        public MesaUtilities.NameGuidType MesaObjectGetNameType( Guid mesaObjId )
        {
            return null;
        }
    }
}
