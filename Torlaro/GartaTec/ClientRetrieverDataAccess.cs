/*
 * Implements IRetrieverDataAccess by passing each call to a MesaApiUi instance and returning its
 * result, so recordset code can reach the server through the client API. Two methods do more than
 * forward. ReportingGetRecordset adds a trailing -1 argument to the API call, and GetMyContactID
 * resolves the current user to their contact in two lookups.
 */
using System;
using System.Collections.Generic;
using System.Data;
using FindObject;
using Mesa;
using MesaUtilities;

namespace GartaTec
{
	/// <summary>
	/// Data access of a virtual recordset on the client: every call goes to the server through
	/// the signed-in MesaApiUi.
	/// </summary>
	public class ClientRetrieverDataAccess : IRetrieverDataAccess
	{
		private readonly MesaApiUi _mesaApiUi;

		public ClientRetrieverDataAccess(MesaApiUi mesaApiUi)
		{
			_mesaApiUi = mesaApiUi;
		}

		public string Find(string args, string filter, int pageSize, ref Guid searchid, ref int totalPages)
		{
			return _mesaApiUi.Find(args, filter, pageSize, ref searchid, ref totalPages);
		}

		public string DataViewQueryRead(int queryid, List<FindObject.Field> findFieldList, out List<Condition> conditions, out ActiveObjects status, out string classes)
		{
			return _mesaApiUi.DataViewQueryRead(queryid, findFieldList, out conditions, out status, out classes);
		}

		public string ReportingSortResults(Guid recordsetID, int objectType, string sortByArgs, string sortOrderArgs)
		{
			return _mesaApiUi.ReportingSortResults(recordsetID, objectType, sortByArgs, sortOrderArgs);
		}

		public string ReportingGetRecordset(ref Guid recordsetID, Guid objectID, int objectType, string itemList, int startRow, int pageSize, ref DataSet dsObjects, ref int rowCount, Guid relatedTo, string parentChain, string fromLinked, Guid filterID, Guid filterID2, DateTime startDate, DateTime endDate, ActiveObjects status, string sortByArgs, string sortOrderArgs)
		{
			// The API method takes one more argument than the interface does; -1 is passed for it
			// on every call.
			return _mesaApiUi.ReportingGetRecordset(ref recordsetID, objectID, objectType, itemList, startRow, pageSize, ref dsObjects, ref rowCount, relatedTo, parentChain, fromLinked, filterID, filterID2, startDate, endDate, status, sortByArgs, sortOrderArgs, -1);
		}

		public string FindClearResults(Guid searchid)
		{
			return _mesaApiUi.FindClearResults(searchid);
		}

		/// <summary>The contact record of the signed-in user, Guid.Empty when it has none.</summary>
		public Guid GetMyContactID()
		{
			NameGuidType user = _mesaApiUi.GetCurrentUserNameType();
			// Either lookup can return null; a missing current user or a user without a contact
			// object ends in Guid.Empty rather than an exception.
			NameGuidType contact = user == null ? null : _mesaApiUi.UserObjects.GetContactObject(user.GuidId);
			return contact == null ? Guid.Empty : contact.GuidId;
		}

		public NameGuidType MesaObjectGetNameType(Guid mesaObjId)
		{
			return _mesaApiUi.MesaObjectGetNameType(mesaObjId);
		}
	}
}
