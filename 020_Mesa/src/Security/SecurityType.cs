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
		// Other names the callers use.
		Set = ObjectSecurity,
		AllItems = DefaultUserSecurity
	}
}
