namespace Mesa
{
	/// <summary>
	/// The program's number field; NumericFormat names how its value is shown.
	/// </summary>
	public class CBNumberControl : System.Windows.Forms.TextBox
	{
		public enum NumericFormat
		{
			Numeric,
			Currency,
			Percent
		}
	}
}
