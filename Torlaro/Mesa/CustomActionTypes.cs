using MesaUtilities;

namespace Mesa
{
	/// <summary>The object types that have custom actions (the prospect is the case object).</summary>
	public static class MesaObjects
	{
		public const int Lead = MesaTypesBase.Lead;
		public const int Prospect = MesaTypesBase.Case;
		public const int Opportunity = MesaTypesBase.Opportunity;
	}

	/// <summary>The fields a custom action sets.</summary>
	public enum MesaItems
	{
		Status = GenericFields.Status,
		AssignedToKey = ObjectField.AssignedTo
	}

	/// <summary>What one row of a custom action (its action column) does to the record.</summary>
	public enum CustomActionsInfo
	{
		/// <summary>The user takes ownership of the record.</summary>
		TakeOwner = 1,
		/// <summary>A history is recorded for the record.</summary>
		GenerateHistory = 2,
		/// <summary>The row's item type is set to the row's value.</summary>
		SetValue = 3,
		/// <summary>The record is closed (set inactive).</summary>
		Close = 5
	}
}
