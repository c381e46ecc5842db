using System;

using MesaUtilities;

namespace Mesa
{
	/// <summary>
	/// Object types and item types the list and report code names through the data dictionary.
	/// </summary>
	public static partial class DataDictionary
	{
		public enum Objects
		{
			None = 0,
			Activity = MesaTypesBase.Activity,
			Company = MesaTypesBase.Company,
			Contact = MesaTypesBase.Contact,
			Event = MesaTypesBase.Event,
			Opportunity = MesaTypesBase.Opportunity
		}

		/// <summary>Fields every object has.</summary>
		public enum CommonFields
		{
			DateCreated = ObjectField.Created,
			OwnerId = ObjectField.Owner,
			Name = ObjectField.Name
		}

		/// <summary>Fields of an event; an event's fields start with its object type (5).</summary>
		public enum EventFields
		{
			StartDateTime = 501,
			EndDateTime = 502,
			Location = 503
		}

		/// <summary>The company a contact belongs to (its company look-up).</summary>
		public enum ContactFields
		{
			Company = MesaUtilities.ContactFields.CompanyLookup
		}

		/// <summary>Criteria fields that hold the id of a linked company or contact.</summary>
		public enum ReservedCriteriaTypes
		{
			CompanyId = ContactFields.Company,
			ContactId = 402
		}
	}
}
