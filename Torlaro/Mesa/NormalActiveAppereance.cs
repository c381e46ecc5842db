/*
 * Pairs an Infragistics appearance for the normal state with one for the active state.
 */
using Infragistics.Win.UltraWinToolbars;
using Infragistics.Win;

namespace Mesa
{
	class NormalActiveAppereance
	{
		public Appearance Normal;
		public Appearance Active;

		public NormalActiveAppereance(Appearance normal, Appearance active)
		{
			Normal = normal;
			Active = active;
		}
	}
}
