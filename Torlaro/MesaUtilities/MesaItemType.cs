namespace MesaUtilities
{
	/// <summary>
	/// Object and item types the import wizard names: the objects it imports into, the dependent
	/// (child) objects a field of a record creates, and the Company items it leaves out.
	/// </summary>
	public enum MesaItemType
	{
		Company = MesaTypesBase.Company,
		/// <summary>The search work object; its item types below 100 are not fields of its own.</summary>
		SearchWork = 14,
		Address = Concepts.Address,
		Mail = Concepts.Email,
		CompanyPosition = 55,
		Tag = 56,
		CompanySet = 57,
		Subsidiary = 1027,
		CompanySubCategory = 1028
	}
}
