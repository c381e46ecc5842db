// Object types, field ids and relationship values the importer's commit step writes into the live tables.
using MesaUtilities;

namespace Mesa
{
	/// <summary>Object types of the records the importer commits.</summary>
	public enum ImportTypes
	{
		/// <summary>Users: the security principals that own records and schedule activities.</summary>
		Security = (int)Concepts.User,
		Activity = MesaTypesBase.Activity,
		Contact = MesaTypesBase.Contact
	}

	/// <summary>The access value of a staged record (0 public, 1 read only, 3 default security).</summary>
	public enum ImportObjectAccess
	{
		/// <summary>Only the rights its security rows give.</summary>
		PrivateNoAssignedRights = 2
	}

	/// <summary>The modules (object types) whose fields the importer looks up by id.</summary>
	public enum TorlaroModules
	{
		Contact = MesaTypesBase.Contact
	}

	/// <summary>
	/// The contact fields of MesaUtilities.ContactFields with the mobile number fields the importer cleans.
	/// </summary>
	public class ContactFields : MesaUtilities.ContactFields
	{
		/// <summary>No number in the code; a schema without these fields skips the cleaning step.</summary>
		public const int Mobile = 1397;
		public const int MobileCleaned = 1398;
	}

	/// <summary>Activity fields that the Activities table keeps in columns (ids as in CBFieldId).</summary>
	public enum ActivityFields
	{
		DueDate = 1215,
		StartDate = 1216,
		EndDate = 1217,
		AllDayFlag = 1221,
		Color = 1231,
		CompletionDate = 1418
	}

	/// <summary>Relationship values of links between imported activities and other records.</summary>
	public enum Relationships
	{
		/// <summary>The record the activity is scheduled with.</summary>
		Organization = MesaObjectRelationships.ScheduledWith,
		ActivityScheduledBy = MesaObjectRelationships.ScheduleBy
	}
}
