using System.Drawing;
using System.Windows.Forms;
using C1.C1Report;

namespace GaldaBex
{
	/// <summary>
	/// One report of the designer's report list; the text is the report name.
	/// </summary>
	public class ReportItem : ListViewItem
	{
		public C1Report _report;

		public ReportItem(C1Report report)
			: base(report.ReportName)
		{
			_report = report;
		}

		public override string ToString()
		{
			return _report.ReportName;
		}
	}

	/// <summary>
	/// The designer's list of the reports in the open file, one selection at a time. Reports that
	/// hold a subreport show the subreport icon (UpdateIcons).
	/// </summary>
	public class ReportList : ListView
	{
		private const int IconReport = 0;
		private const int IconSubreport = 1;

		public ReportList()
		{
			View = View.List;
			MultiSelect = false;
			HideSelection = false;
			SmallImageList = new ImageList();
			SmallImageList.ImageSize = new Size(16, 16);
			SmallImageList.Images.Add(DrawIcon(false));
			SmallImageList.Images.Add(DrawIcon(true));
		}

		private static Bitmap DrawIcon(bool subreport)
		{
			Bitmap bmp = new Bitmap(16, 16);
			using (Graphics g = Graphics.FromImage(bmp))
			{
				g.FillRectangle(Brushes.White, 2, 1, 11, 14);
				g.DrawRectangle(Pens.DimGray, 2, 1, 11, 14);
				if (subreport)
					g.FillRectangle(Brushes.SteelBlue, 6, 7, 5, 5);
			}
			return bmp;
		}

		/// <summary>Index of the selected report, -1 when none; setting selects and shows it.</summary>
		public int SelectedIndex
		{
			get { return SelectedIndices.Count > 0 ? SelectedIndices[0] : -1; }
			set
			{
				SelectedIndices.Clear();
				if (value >= 0 && value < Items.Count)
				{
					Items[value].Selected = true;
					Items[value].Focused = true;
					Items[value].EnsureVisible();
				}
			}
		}

		public ReportItem SelectedItem
		{
			get { return SelectedItems.Count > 0 ? SelectedItems[0] as ReportItem : null; }
		}

		public void UpdateIcons()
		{
			foreach (ListViewItem item in Items)
			{
				ReportItem ri = item as ReportItem;
				if (ri == null) continue;
				bool hasSubreport = false;
				foreach (Field field in ri._report.Fields)
				{
					if (field.Subreport != null)
					{
						hasSubreport = true;
						break;
					}
				}
				ri.ImageIndex = hasSubreport ? IconSubreport : IconReport;
			}
		}
	}
}
