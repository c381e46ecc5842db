namespace Mesa
{
	/// <summary>
	/// The findInactive argument of the related-object lookups: 0 leaves inactive objects out (the
	/// server's default when the user does not show inactive objects), FindInactive returns them too.
	/// </summary>
	public enum LookupChildFoundInactiveOptions
	{
		FindInactive = 1
	}
}
