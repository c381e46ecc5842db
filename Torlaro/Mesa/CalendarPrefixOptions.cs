using System;

namespace Mesa
{
	/// <summary>
	/// The parts shown before an appointment's text in the calendar: bits of the "Calendar"/"Prefix"
	/// registry value that CalendarOptionsForm saves and CalendarForm reads.
	/// </summary>
	[Flags]
	public enum CalendarPrefixOptions
	{
		Subject = 1,
		Contact = 2,
		Type = 4,
		Company = 8,
		CompanyPhone = 16,
		Phone = 32
	}

	public partial class CalendarOptionsForm
	{
		/// <summary>The prefix bits under the names CalendarForm reads them by.</summary>
		public enum CalendarOptions
		{
			SUBJECT = (int)CalendarPrefixOptions.Subject,
			CONTACT_NAME = (int)CalendarPrefixOptions.Contact,
			SUBTYPE = (int)CalendarPrefixOptions.Type,
			COMPANY_NAME = (int)CalendarPrefixOptions.Company,
			COMPANY_PHONE = (int)CalendarPrefixOptions.CompanyPhone,
			PHONENBR = (int)CalendarPrefixOptions.Phone
		}
	}
}
