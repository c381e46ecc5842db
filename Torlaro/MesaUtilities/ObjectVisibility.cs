namespace MesaUtilities
{
	/// <summary>Which object types a type list returns: the request passes it as an int.</summary>
	public enum ObjectVisibility
	{
		Internal
	}
}
