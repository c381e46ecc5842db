namespace GartaTec
{
	public partial class ReportField
	{
		/// <summary>Whether the field is offered to the user; a field made for a screen sets it.</summary>
		public bool Visible;
	}
}
