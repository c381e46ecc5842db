using MesaUtilities;

namespace Mesa
{
	/// <summary>
	/// Item types every object has.
	/// </summary>
	public enum MesaItemTypes
	{
		Name = ObjectField.Name
	}
}
