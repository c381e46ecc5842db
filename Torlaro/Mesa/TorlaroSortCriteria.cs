using System;
using MesaUtilities;

namespace Mesa
{
	/// <summary>
	/// A column to sort a server list by, and the direction; the column must be one of the list's VALIDCOLUMNS.
	/// </summary>
	[Serializable]
	public abstract class TorlaroSortCriteria
	{
		private string _sortColumn = string.Empty;

		protected TorlaroSortCriteria()
		{
		}

		protected TorlaroSortCriteria(string sortColumn) : this(sortColumn, SortDirection.Ascending)
		{
		}

		protected TorlaroSortCriteria(string sortColumn, SortDirection sortDirection)
		{
			SortColumn = sortColumn;
			SortDirection = sortDirection;
		}

		/// <summary>The columns the list can be sorted by.</summary>
		public abstract string[] VALIDCOLUMNS { get; }

		/// <summary>
		/// The column, one of VALIDCOLUMNS (case ignored); any other name throws ArgumentException.
		/// </summary>
		public string SortColumn
		{
			get { return _sortColumn; }
			set
			{
				string column = Array.Find(VALIDCOLUMNS, c => MesaUtilsBase.StringsAreEqual(c, value));
				if (column == null)
				{
					throw new ArgumentException(string.Format("'{0}' is not a column this list can be sorted by.", value));
				}
				_sortColumn = column;
			}
		}

		public SortDirection SortDirection { get; set; }

		public override string ToString()
		{
			return _sortColumn + (SortDirection == SortDirection.Descending ? " DESC" : " ASC");
		}
	}
}
