using System;

using MesaUtilities;

namespace Mesa
{
	/// <summary>
	/// Item types of the fields every object has, and the activity scheduling fields. The system fields
	/// carry the numbers of MesaUtilities.ObjectField; the activity fields those of CBFieldId's activity fields.
	/// </summary>
	public enum MesaFieldType
	{
		ActiveStatus = ObjectField.Status,
		Subtype = ObjectField.Class,
		DateCreated = ObjectField.Created,
		DateModified = ObjectField.Modified,
		OwnerId = ObjectField.Owner,
		CreatorId = ObjectField.Creator,
		ObjectId = ObjectField.ObjectID,
		ObjectType = ObjectField.ObjectType,
		ImportId = ObjectField.ImportId,
		AccessProfileId = ObjectField.AccessLevel,
		Key = ObjectField.OtherKey,
		Priority = ObjectField.Priority,
		PrimaryName = ObjectField.Name,
		SchedulingActivityStartDate = 1216,
		SchedulingActivityEndDate = 1217,
		SchedulingActivityTargetDate = 1215,
		SchedulingActivityColor = 1231,
		SchedulingActivityAllDayEvent = 1221,
		SchedulingActivityCompletedDatetime = 1418,
		/// <summary>The organization a listing activity links to.</summary>
		ListingOrganizationId = 207,
		/// <summary>The file template format a security profile links to.</summary>
		FileTemplateFormatGuid = 5701
	}

	/// <summary>Object types and contact name fields the server tests item types against.</summary>
	public static class MesaEnums
	{
		public static class Type
		{
			public const int Activity = MesaTypesBase.Activity;
			public const int Contact = MesaTypesBase.Contact;
			public const int Phone = SystemObjectTypes.PhoneObjectId;
		}

		public static class DataItem
		{
			public const int ContactName = (int)ObjectField.Name;
			public const int ContactFirstName = ContactFields.FirstName;
			public const int ContactMiddleName = ContactFields.MiddleName;
			public const int ContactLastName = ContactFields.LastName;
			public const int ContactDefaultName = ContactFields.FullName;
		}
	}

	/// <summary>Item types of the activity and phone fields.</summary>
	public static class DataItem
	{
		public static class Activity
		{
			public const int Inactive = (int)MesaFieldType.ActiveStatus;
			public const int Type = (int)MesaFieldType.Subtype;
			public const int Modified = (int)MesaFieldType.DateModified;
			public const int StartDate = (int)MesaFieldType.SchedulingActivityStartDate;
			public const int EndDate = (int)MesaFieldType.SchedulingActivityEndDate;
			public const int DueDate = (int)MesaFieldType.SchedulingActivityTargetDate;
			public const int Color = (int)MesaFieldType.SchedulingActivityColor;
			public const int AllDayEvent = (int)MesaFieldType.SchedulingActivityAllDayEvent;
			public const int CompletedDate = (int)MesaFieldType.SchedulingActivityCompletedDatetime;
		}

		public static class Phone
		{
			/// <summary>The field a phone shows by default.</summary>
			public const int FormattedPhoneNumber = PhoneFields.FormattedNumber;
			public const int CleanPhoneNumber = PhoneFields.CleanNumber;
			public const int Extension = PhoneFields.Extension;
			public const int MaskId = PhoneFields.PhoneMaskId;
		}
	}

	/// <summary>Positions of the result sets a stored procedure returns.</summary>
	public enum TableIndices
	{
		Table0 = 0,
		Table1 = 1,
		Table2 = 2,
		Table3 = 3,
		Table4 = 4,
		Table5 = 5,
		Table6 = 6
	}

	/// <summary>Position of the data table in a result data set.</summary>
	public enum CBTableIndex
	{
		TableData = 0
	}

	/// <summary>Item types of the fields the report and export code treats specially.</summary>
	public enum ItemType
	{
		Active = ObjectField.Status,
		SubType = ObjectField.Class,
		FromLinkedObject = ObjectField.FromLinked,
		Activity_FromLinkedObject = ObjectField.FromLinked,
		FromLinkedObjectCity = ObjectField.FromLinkedType,
		// A user's preference group: its records are the user and the user's contact (UsersObject.GetRoleIds).
		PreferenceGroup = Concepts.User,
		ContactFName = MesaEnums.DataItem.ContactFirstName,
		ContactMName = MesaEnums.DataItem.ContactMiddleName,
		ContactLName = MesaEnums.DataItem.ContactLastName,
		ContactPrefix = 1501,
		ContactSuffix = 1502,
		// The selector field a form's Selector control shows (form designer).
		Selection = 1503,
		// A forecast's value fields and the rollup fields that sum them (form designer).
		FC_Percent = 1601,
		FC_Dollar = 1602,
		FC_Units = 1603,
		FC_PriorPercent = 1604,
		FC_PriorDollar = 1605,
		FC_PriorUnits = 1606,
		FC_Flag = 1607,
		FC_RollupPercent = 1611,
		FC_RollupDollar = 1612,
		FC_RollupUnits = 1613,
		FC_PriorWeekRollupPercent = 1614,
		FC_PriorWeekRollupDollar = 1615,
		FC_PriorWeekRollupUnits = 1616,
		FC_RollupFlag = 1617
	}

	public static class MesaBase
	{
		/// <summary>Object types whose fields continue into a linked object.</summary>
		public enum BaseObjectType
		{
			/// <summary>Listing activity.</summary>
			LISTING = MesaTypesBase.Activity,
			/// <summary>Contact.</summary>
			RECORD = MesaTypesBase.Contact,
			/// <summary>Profile.</summary>
			SECURITY = 57
		}
	}

	/// <summary>Look-up kinds of a field; a master look-up lists every user and contact.</summary>
	public enum MesaLookupType
	{
		None = 0,
		Master = 5
	}

	/// <summary>Object types of the linked child entities.</summary>
	public enum MesaEntityTypes
	{
		Phone = SystemObjectTypes.PhoneObjectId,
		Address = SystemObjectTypes.AddressObjectId,
		Email = EmailAddressFields.ObjectType
	}

	/// <summary>The inactive status filter values.</summary>
	public enum CBActiveStatus
	{
		Active = 0,
		Inactive = 1,
		Either = 2
	}

	/// <summary>Active status of a report's records.</summary>
	public enum ActiveStatus
	{
		Active = CBActiveStatus.Active,
		Inactive = CBActiveStatus.Inactive,
		All = CBActiveStatus.Either
	}

	/// <summary>The editions a licence gives.</summary>
	public static class ProductEditions
	{
		public const Edition Free = Edition.None;
		public const Edition Professional = Edition.Professional;
	}

	/// <summary>Items of an object's property row.</summary>
	public enum ObjectItem
	{
		/// <summary>Rows of the properties table that hold the reserved fields.</summary>
		ReservedFieldsCount = 0,
		Name = ObjectField.Name
	}

	public enum MesaBaseItems
	{
		Name = ObjectField.Name
	}

	/// <summary>The settings sections of a user's stored settings.</summary>
	public enum SettingSectionType
	{
		Misc = SettingsType.Miscellaneous
	}

	/// <summary>An object's priority.</summary>
	public enum ObjectPriority
	{
		None = MesaSchema.Priority.None,
		Low = MesaSchema.Priority.Low,
		Medium = MesaSchema.Priority.Medium,
		High = MesaSchema.Priority.High
	}

	/// <summary>Item types of the parts of an object a field can show.</summary>
	public static class ComponentType
	{
		/// <summary>The object's own id.</summary>
		public const int Object = (int)ObjectField.ObjectID;
	}

	/// <summary>The data a record set is read from.</summary>
	public enum DataAdapterType
	{
		ActiveDataAdapter = 0
	}

	/// <summary>Fields of a user object.</summary>
	public enum UserAttribute
	{
		Description = 2701
	}

	/// <summary>Parameter positions of the stored procedures whose parameters the server fills by index.</summary>
	public static class StoredProcedures
	{
		public static class cb_Security_SetSecurity
		{
			public enum Parameters
			{
				ObjectIds,
				Access,
				OwnerId,
				OwnerSqlId,
				SecurityRights
			}
		}
	}

	public static class MesaDefinitions
	{
		public enum TorlaroFindInactive
		{
			ActiveOnly = 0,
			IncludeInactive = 1
		}
	}
}

namespace MesaUtilities
{
	/// <summary>
	/// Object type numbers the server names. The stored types take MesaTypesBase's numbers; the types of
	/// the vertical products have their numbers from 100 up.
	/// </summary>
	public static partial class ObjectType
	{
		public const int Undefined = 0;
		public const int Calendar = MesaTypesBase.Calendar;
		public const int Activity = MesaTypesBase.Activity;
		public const int cbotPerson = MesaTypesBase.Contact;
		public const int cbotevent = MesaTypesBase.Event;
		public const int cbotnotepad = MesaTypesBase.Notes;
		public const int cbotAbstractAttachment = MesaTypesBase.Attachment;
		public const int Group = 19;
		public const int KnowledgeBase = 15;
		public const int Action = 26;
		public const int RmaAction = 20;
		public const int cbotEmail = (int)MesaObjectType.Email;
		public const int cbotLetterTemplate = 23;
		public const int cbotURL_REFERENCEDOCUMENT = 24;
		public const int cbotFilter = 25;
		public const int cbotClaim = 100;
		public const int cbotResource = 101;
		public const int cbotMedicalService = 102;
		public const int cbotClaimPhysician = 103;
		public const int cbotItemReview = 104;
		public const int cbotDefense = 105;
		public const int cbotBillReview = 106;
		public const int cbotprobr = 107;
		public const int cbotpaydr = 108;
		public const int cbotbcdr = 109;
		public const int cbotprnf = 110;
		public const int cbotpanf = 111;
		public const int cbotbcnf = 112;
		public const int cbotpwrr = 113;
		public const int cbotalt_invoice = 114;
		public const int cbotpolicy = 115;
		public const int cbotpawr = 116;
		public const int cbotbcwr = 117;
	}

	/// <summary>Object types of the child entities (phones, addresses, linked items) and the reserved attribute fields.</summary>
	public static class SystemObjectTypes
	{
		public const int PhoneObjectId = PhoneFields.ObjectType;
		public const int AddressObjectId = 53;
		public const int ObjectXRefObjectId = EmailAddressFields.ObjectType;

		public enum Attributes
		{
			InActive = ObjectField.Status,
			CBUserID = ObjectField.Owner,
			SecurityRightsOwnerID = ObjectField.Creator,
			SecurityRightsAccessLevel = ObjectField.AccessLevel,
			ETag = ObjectField.OtherKey,
			GeneratedTime = ObjectField.Created,
			CBCompanyID = ObjectField.ImportId
		}
	}
}
