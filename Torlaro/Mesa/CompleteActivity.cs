using System;
using MesaUtilities;

namespace Mesa
{
	/// <summary>
	/// Texts shown when an activity is completed or listed with its details.
	/// </summary>
	public static class CompleteActivity
	{
		/// <summary>
		/// The name of the activity subtype, empty when the schema does not know it.
		/// </summary>
		public static string GetSubtypeDescription(MesaApiUi mesaApiUi, int subType)
		{
			if (mesaApiUi == null || mesaApiUi.Schema == null || subType < 0)
				return string.Empty;
			return mesaApiUi.Schema.SubTypeNameGet(MesaTypesBase.Activity, subType);
		}
	}
}
