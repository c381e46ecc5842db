using System;
using System.Collections.Generic;
using System.Data;
using FindObject;
using MesaUtilities;

namespace GartaTec
{
	/// <summary>
	/// Where a virtual recordset gets its data: the server itself (ServerRetrieverDataAccess) or
	/// the client through its request API (ClientRetrieverDataAccess). Each call returns an empty
	/// string on success, else the error text.
	/// </summary>
	public interface IRetrieverDataAccess
	{
		string Find(string args, string filter, int pageSize, ref Guid searchid, ref int totalPages);
		string DataViewQueryRead(int queryid, List<FindObject.Field> findFieldList, out List<Condition> conditions, out ActiveObjects status, out string classes);
		string ReportingSortResults(Guid recordsetID, int objectType, string sortByArgs, string sortOrderArgs);
		string ReportingGetRecordset(ref Guid recordsetID, Guid objectID, int objectType, string itemList, int startRow, int pageSize, ref DataSet dsObjects, ref int rowCount, Guid relatedTo, string parentChain, string fromLinked, Guid filterID, Guid filterID2, DateTime startDate, DateTime endDate, ActiveObjects status, string sortByArgs, string sortOrderArgs);
		string FindClearResults(Guid searchid);
		Guid GetMyContactID();
		NameGuidType MesaObjectGetNameType(Guid mesaObjId);
	}
}
