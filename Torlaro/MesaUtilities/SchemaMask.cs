using System;

namespace MesaUtilities
{
	/// <summary>
	/// A phone mask of a country (a row of the masks table).
	/// </summary>
	[Serializable]
	public class SchemaMask
	{
		public string CountryName { get; set; } = string.Empty;

		public string CountryCode { get; set; } = string.Empty;

		public string Mask { get; set; } = string.Empty;

		public string DataValue { get; set; } = string.Empty;

		public override string ToString()
		{
			return CountryName;
		}
	}
}
