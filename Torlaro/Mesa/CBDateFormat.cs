using System;

namespace Mesa
{
	/// <summary>
	/// A date display format: its kind and the .NET format string that shows it.
	/// </summary>
	[Serializable]
	public class CBDateFormat
	{
		public static readonly CBDateFormat ShortDate = new CBDateFormat(CBDateFomatValue.ShortDate, "d");
		public static readonly CBDateFormat GeneralDateAndTime = new CBDateFormat(CBDateFomatValue.GeneralDateTime, "g");

		public CBDateFormat(CBDateFomatValue value, string formatString)
		{
			Value = value;
			FormatString = formatString;
		}

		public CBDateFomatValue Value { get; private set; }

		public string FormatString { get; private set; }

		public override string ToString()
		{
			return FormatString;
		}
	}
}
