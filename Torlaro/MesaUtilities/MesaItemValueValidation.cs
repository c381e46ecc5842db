using System;

namespace MesaUtilities
{
	/// <summary>
	/// Value-check flags combined bitwise. Percent is 3, both percent bits, so (v &amp; Percent) !=
	/// 0 is true for either one.
	/// </summary>
	[Flags]
	public enum MesaItemValueValidation
	{
		None = 0,
        PercentInteger0To100 = 1,
        PercentDouble = 2,
        Percent = 3,  //PercentInteger0To100 + PercentDouble
		StringGuid = 4,
        DateTime = 8,
        DuplicateCheckingField = 16,
        URL = 32,
        HTMLEditor = 64,
		cbivFlag_IsDateRange = 128,
		/// <summary>
		/// This alias shares DateTime's bit, 8, as DuplicateCheck shares 16.
		/// </summary>
		DateHourMinTimezone = DateTime,
		DuplicateCheck = DuplicateCheckingField
	}
}
