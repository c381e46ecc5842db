using System.Data;
using System.Windows.Forms;
using Infralution.Controls.VirtualTree;

namespace MesaUI
{
	/// <summary>
	/// A flat grid of the rows of a table, filling its parent control; its presenter fills it.
	/// </summary>
	public class VirtualGrid : VirtualTree
	{
		/// <summary>The name the grid's settings are kept under.</summary>
		protected string _gridID = string.Empty;

		protected VirtualGridPresenter _presenter;

		public VirtualGrid(Control parentControl)
		{
			ShowRootRow = false;
			Dock = DockStyle.Fill;
			if (parentControl != null)
			{
				parentControl.Controls.Add(this);
			}
		}

		public string GridID
		{
			get { return _gridID; }
		}

		/// <summary>Shows the table's rows, one column per table column.</summary>
		public void SetData(DataTable table)
		{
			Columns.Clear();
			if (table != null)
			{
				foreach (DataColumn dataColumn in table.Columns)
				{
					Columns.Add(new Column { Name = dataColumn.ColumnName, Caption = dataColumn.Caption, DataField = dataColumn.ColumnName });
				}
			}
			DataSource = table;
		}
	}

	/// <summary>Reads the data of a VirtualGrid and gives it to the grid.</summary>
	public abstract class VirtualGridPresenter
	{
		protected VirtualGridPresenter(VirtualGrid view)
		{
			View = view;
		}

		protected VirtualGrid View { get; private set; }

		public abstract void Reload();
	}
}
