namespace MesaUtilities
{
	/// <summary>
	/// The fixed item types every object has whose query values are not plain text (the query
	/// builder shows and stores them by their kind).
	/// </summary>
	public enum SimpleTypes
	{
		/// <summary>The active status.</summary>
		Activity = ObjectField.Status,
		/// <summary>The classes.</summary>
		Category = ObjectField.Class,
		Owner = ObjectField.Owner,
		Event = ObjectField.EventType,
		/// <summary>No fixed item type holds a location; kept apart from every ObjectField.</summary>
		Location = -2
	}
}
