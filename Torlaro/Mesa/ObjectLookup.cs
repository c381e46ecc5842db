using System.Windows.Forms;

namespace Mesa
{
	/// <summary>
	/// The lookup list a DataRetriever fills page by page; while a page is fetched it shows the wait cursor.
	/// </summary>
	public class ObjectLookup : UserControl
	{
		public bool ShowBusyIndicator
		{
			get { return UseWaitCursor; }
			set { UseWaitCursor = value; }
		}
	}
}
