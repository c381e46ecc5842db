namespace Mesa.Security
{
	/// <summary>
	/// The form's designer starts its control at ObjectSecurity.
	/// </summary>
	public enum SecurityType
	{
		ObjectSecurity,
		DefaultUserSecurity,
		ActivitySecurity,
		// Other names the callers use. The ribbon's access list of a record (Set) is the kind whose list
		// SecurityControl loads and saves.
		Set = ActivitySecurity,
		AllItems = DefaultUserSecurity
	}
}
