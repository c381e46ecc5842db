namespace DormeNo
{
	public partial class Scan
	{
		/// <summary>
		/// The add-in start class whose Outlook session holds the folders scanned.
		/// </summary>
		ThisAddIn outlookApplication;
	}
}
