namespace Mesa
{
	/// <summary>
	/// The program's check box for yes/no fields.
	/// </summary>
	public class YesNoBox : System.Windows.Forms.CheckBox
	{
	}
}
