using System;
using System.Drawing;
using System.Windows.Forms;
using Infralution.Controls.VirtualTree;
using Mesa;
using TabularViewType = Mesa.MesaApi.TabularViewType;

namespace MesaUI
{
	/// <summary>
	/// The record list of a look-up: the records of a search's result set (or the records linked to
	/// one record) in the columns stored for the view, without the full record grid's tool bars.
	/// A checked record is a selected one.
	/// </summary>
	public class TabularViewBaseSlim : UserControl
	{
		private readonly TabularVirtualTree _virtualTree = new TabularVirtualTree();
		private readonly Label _lblLoading = new Label();
		private MesaApiUi _mesaApiUi;

		public TabularViewBaseSlim()
		{
			_virtualTree.Dock = DockStyle.Fill;
			_virtualTree.RowDoubleClick += (s, e) => OnEvent(RowDoubleClick);
			_virtualTree.LoadCompleted += (s, e) => { ShowLoadingIndicator(false); OnEvent(LoadCompleted); };
			_virtualTree.SelectionChanged += (s, e) => OnEvent(ItemChecked);
			_lblLoading.Text = "Loading...";
			_lblLoading.TextAlign = ContentAlignment.MiddleCenter;
			_lblLoading.Dock = DockStyle.Top;
			_lblLoading.Visible = false;
			Controls.Add(_virtualTree);
			Controls.Add(_lblLoading);
		}

		public event EventHandler RowDoubleClick;
		public event EventHandler LoadCompleted;
		public event EventHandler ItemChecked;

		public TabularViewType ViewType { get; set; } = TabularViewType.Lookup;

		public bool AllowMultiSelect
		{
			get { return _virtualTree.AllowMultiSelect; }
			set { _virtualTree.AllowMultiSelect = value; }
		}

		public bool ShowScrollHint
		{
			get { return _virtualTree.ShowScrollHint; }
			set { _virtualTree.ShowScrollHint = value; }
		}

		public bool ShowFromLinked
		{
			get { return _virtualTree.ShowFromLinked; }
			set { _virtualTree.ShowFromLinked = value; }
		}

		/// <summary>The record whose linked records are listed, Guid.Empty for a search's results.</summary>
		public Guid RelatedTo
		{
			get { return _virtualTree.RelatedTo; }
			set { _virtualTree.RelatedTo = value; }
		}

		/// <summary>The result set listed; setting it empty frees the one read.</summary>
		public Guid ResultSetID
		{
			get { return _virtualTree.ResultsetID; }
			set { _virtualTree.ResultsetID = value; }
		}

		public RowSelectionList SelectedRows
		{
			get { return _virtualTree.SelectedRows; }
		}

		public int RowCount
		{
			get { return _virtualTree.RowCount; }
		}

		/// <summary>Takes the API and the object type, and makes the view's stored columns.</summary>
		public void InitializeControl(MesaApiUi mesaApiUi, int objectType, Guid relatedTo)
		{
			_mesaApiUi = mesaApiUi;
			_virtualTree.MesaApiUi = mesaApiUi;
			_virtualTree.ObjectType = objectType;
			_virtualTree.RelatedTo = relatedTo;
			_virtualTree.LoadFields();
			_virtualTree.ReadColumnDetail(-1, objectType, (int)ViewType, 0);
			_virtualTree.AutoFitColumns = _virtualTree.Columns.Count == 1;
		}

		/// <summary>Lists the records of the result set, or the related record's when RelatedTo is set.</summary>
		public void LoadData(Guid resultSetID, int objectType)
		{
			_virtualTree.ObjectType = objectType;
			if (resultSetID == Guid.Empty && RelatedTo == Guid.Empty)
			{
				Clear();
				OnEvent(LoadCompleted);
				return;
			}
			ShowLoadingIndicator(true);
			_virtualTree.SearchID = resultSetID;
			_virtualTree.HardRefresh(RelatedTo, ShowFromLinked);
		}

		/// <summary>Empties the list and frees its result set.</summary>
		public void Clear()
		{
			_virtualTree.CloseRecordset();
			_virtualTree.SearchID = Guid.Empty;
			_virtualTree.DataSource = null;
		}

		public void SoftRefresh()
		{
			_virtualTree.SoftRefresh();
		}

		/// <summary>Lets the user choose the view's columns, then lists the records in them.</summary>
		public void ChooseColumns()
		{
			if (_mesaApiUi == null)
				return;
			TabularViewInfo info = new TabularViewInfo();
			info.ObjectType = _virtualTree.ObjectType;
			using (TabularViewChooseColumns chooseColumns = new TabularViewChooseColumns(_mesaApiUi, info, _virtualTree.Fields, Mesa.MesaApi.TabularViewSize.Small,
				_virtualTree.ColumnDetail, _virtualTree.ShowFromLinked, _virtualTree.SortBy, _virtualTree.SortOrder, _virtualTree.FilterOptions))
			{
				if (chooseColumns.ShowDialog(this) == DialogResult.OK)
				{
					_virtualTree.CreateGridColumns();
					_virtualTree.SoftRefresh();
				}
			}
		}

		public void CheckAll()
		{
			_virtualTree.SelectAllRows();
		}

		public void UncheckAll()
		{
			_virtualTree.SelectedRows.Clear();
		}

		public void SelectFirstRow()
		{
			Row root = _virtualTree.RootRow;
			Row first = root != null && RowCount > 0 ? root.ChildRowByIndex(0) : null;
			_virtualTree.SelectedRow = first;
		}

		public void ShowLoadingIndicator(bool show)
		{
			_lblLoading.Visible = show;
			_virtualTree.UseWaitCursor = show;
		}

		private void OnEvent(EventHandler handler)
		{
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}
	}
}
