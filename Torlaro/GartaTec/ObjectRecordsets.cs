/*
 * Defines VirtualRecordset subclasses for activity, contact, company, asset and lead reports, each
 * passing its arguments unchanged to the base constructor. Only the activities recordset adds
 * members. StartDateTime and EndDateTime fetch the row at Position through RetrieveElement and
 * convert its startdate or enddate column to a DateTime. They fall back to a default when the row,
 * column or value is missing or the value cannot be parsed. EndDateTime falls back to
 * StartDateTime, so an activity with no end gets its start as its end.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MesaUtilities;

namespace GartaTec
{
	/// <summary>
	/// The recordset of activity reports: the current row's start and end (the "startdate" and
	/// "enddate" columns the designer offers for activities), which the report's detail section is
	/// checked against the report's date range with.
	/// </summary>
	public class RecordsetActivities : VirtualRecordset
	{
		/// <summary>
		/// Arguments go to VirtualRecordset in the same order; startDate and endDate are nullable.
		/// </summary>
		public RecordsetActivities(IRetrieverDataAccess dataAccess, int objectType, List<ReportField> fields, int queryID,
			List<FindObject.Field> findFields, Guid objectID, Guid resultsetID, Guid relatedTo, string parentChain,
			string fromLinked, Guid filterID, Guid filterID2, DateTime? startDate, DateTime? endDate,
			ActiveObjects status, string sortBy, string sortOrder)
			: base(dataAccess, objectType, fields, queryID, findFields, objectID, resultsetID, relatedTo, parentChain,
				fromLinked, filterID, filterID2, startDate, endDate, status, sortBy, sortOrder)
		{
		}

		/// <summary>The current activity's start; DateTime.MinValue when it has none.</summary>
		public DateTime StartDateTime
		{
			// MinValue marks a missing start and sorts before every real date.
			get { return CurrentDate("startdate", DateTime.MinValue); }
		}

		/// <summary>The current activity's end; its start when it has none.</summary>
		public DateTime EndDateTime
		{
			// A missing end takes the start, e.g. a start of 10:00 with a null enddate gives 10:00
			// for both; with no start either, both are MinValue.
			get { return CurrentDate("enddate", StartDateTime); }
		}

		private DateTime CurrentDate(string column, DateTime missing)
		{
			DataRow row;
			// The order of these tests matters. The row is fetched first, and the column is
			// checked before indexing so a table without it does not throw. DBNull is then caught
			// before any conversion.
			if (!RetrieveElement(Position, out row) || !row.Table.Columns.Contains(column) || row[column] == DBNull.Value)
				return missing;
			DateTime value;
			// A DateTime value is returned as it is; any other value is turned into text and
			// parsed with the current culture, and text that does not parse yields missing.
			return row[column] is DateTime ? (DateTime)row[column]
				: DateTime.TryParse(Convert.ToString(row[column]), out value) ? value : missing;
		}
	}

	/// <summary>The recordset of contact reports.</summary>
	public class RecordsetContacts : VirtualRecordset
	{
		/// <summary>
		/// Adds no members; everything is passed to VirtualRecordset.
		/// </summary>
		public RecordsetContacts(IRetrieverDataAccess dataAccess, int objectType, List<ReportField> fields, int queryID,
			List<FindObject.Field> findFields, Guid objectID, Guid resultsetID, Guid relatedTo, string parentChain,
			string fromLinked, Guid filterID, Guid filterID2, DateTime? startDate, DateTime? endDate,
			ActiveObjects status, string sortBy, string sortOrder)
			: base(dataAccess, objectType, fields, queryID, findFields, objectID, resultsetID, relatedTo, parentChain,
				fromLinked, filterID, filterID2, startDate, endDate, status, sortBy, sortOrder)
		{
		}
	}

	/// <summary>The recordset of company reports.</summary>
	public class RecordsetCompanies : VirtualRecordset
	{
		/// <summary>
		/// The same forwarding constructor as the other recordsets, used for companies.
		/// </summary>
		public RecordsetCompanies(IRetrieverDataAccess dataAccess, int objectType, List<ReportField> fields, int queryID,
			List<FindObject.Field> findFields, Guid objectID, Guid resultsetID, Guid relatedTo, string parentChain,
			string fromLinked, Guid filterID, Guid filterID2, DateTime? startDate, DateTime? endDate,
			ActiveObjects status, string sortBy, string sortOrder)
			: base(dataAccess, objectType, fields, queryID, findFields, objectID, resultsetID, relatedTo, parentChain,
				fromLinked, filterID, filterID2, startDate, endDate, status, sortBy, sortOrder)
		{
		}
	}

	/// <summary>The recordset of asset reports.</summary>
	public class RecordsetAssets : VirtualRecordset
	{
		/// <summary>
		/// The same forwarding constructor, used for assets.
		/// </summary>
		public RecordsetAssets(IRetrieverDataAccess dataAccess, int objectType, List<ReportField> fields, int queryID,
			List<FindObject.Field> findFields, Guid objectID, Guid resultsetID, Guid relatedTo, string parentChain,
			string fromLinked, Guid filterID, Guid filterID2, DateTime? startDate, DateTime? endDate,
			ActiveObjects status, string sortBy, string sortOrder)
			: base(dataAccess, objectType, fields, queryID, findFields, objectID, resultsetID, relatedTo, parentChain,
				fromLinked, filterID, filterID2, startDate, endDate, status, sortBy, sortOrder)
		{
		}
	}

	/// <summary>The recordset of lead reports.</summary>
	public class RecordsetLeads : VirtualRecordset
	{
		/// <summary>
		/// The same forwarding constructor, used for leads.
		/// </summary>
		public RecordsetLeads(IRetrieverDataAccess dataAccess, int objectType, List<ReportField> fields, int queryID,
			List<FindObject.Field> findFields, Guid objectID, Guid resultsetID, Guid relatedTo, string parentChain,
			string fromLinked, Guid filterID, Guid filterID2, DateTime? startDate, DateTime? endDate,
			ActiveObjects status, string sortBy, string sortOrder)
			: base(dataAccess, objectType, fields, queryID, findFields, objectID, resultsetID, relatedTo, parentChain,
				fromLinked, filterID, filterID2, startDate, endDate, status, sortBy, sortOrder)
		{
		}
	}
}
