/*
 * Flattens a chart model's category, optional subcategory and measures into one seven-column
 * DataTable. The constructor copies the roles out of the model. ToDataTable then emits at most one
 * category row, at most one subcategory row and one row per distinct measure. A null model gives
 * an empty table.
 */
using System.Collections.Generic;
using System.Data;

namespace Mesa.DbTableTypes
{
	public class CbChartRolesTable : ITableSqlParameter
	{
		private MesaUtilities.CBChartRole Category { get; set; }
		private MesaUtilities.CBChartRole SubCategory { get; set; }
		private HashSet<MesaUtilities.CBChartMeasureRole> MeasuredBy { get; set; } = new HashSet<MesaUtilities.CBChartMeasureRole>();
		public string TypeName => "CbChartRolesTable";

		public CbChartRolesTable()
		{
		}

		public CbChartRolesTable(MesaUtilities.CBChartModel chartModel)
		{
			//check for null
			if (chartModel != null)
			{
				this.Category = chartModel.Category;
				// SubCategory is copied only when the model reports one; otherwise it stays null
				// and no row is written for it.
				if (chartModel.HasSubCategory)
				{
					this.SubCategory = chartModel.SubCategory;
				}
				if (!MesaUtilities.MesaUtilsBase.CollectionIsNullOrEmpty(chartModel.MeasuredBy))
				{
					this.MeasuredBy.UnionWith(chartModel.MeasuredBy);
				}
			}
		}

		public DataTable ToDataTable()
		{
			var table = new DataTable();
			table.Columns.Add("chartId", typeof(System.Guid));
			table.Columns.Add("columnId", typeof(int));
			table.Columns.Add("chartRole", typeof(int));
			table.Columns.Add("measureAggregate", typeof(int));
			table.Columns.Add("sortOrder", typeof(int));
			table.Columns.Add("dateFrequencyInterval", typeof(int));
			table.Columns.Add("dateFrequency", typeof(int));

			// A role with no FieldId is treated as unset and gives no row. Category and
			// subcategory rows carry a fixed measureAggregate of -1 and a sortOrder of 0.
			if (this.Category != null && !string.IsNullOrEmpty(this.Category.FieldId))
			{
				table.Rows.Add(this.Category.ChartId, this.Category.ColumnId, this.Category.ChartRole, -1, 0, this.Category.DateFrequencyInterval, (int)this.Category.DateFrequency);
			}
			if (this.SubCategory != null && !string.IsNullOrEmpty(this.SubCategory.FieldId))
			{
				table.Rows.Add(this.SubCategory.ChartId, this.SubCategory.ColumnId, this.SubCategory.ChartRole, -1, 0, this.SubCategory.DateFrequencyInterval, (int)this.SubCategory.DateFrequency);
			}
			// Measure rows fill the date columns with -1 and DBNull instead. For example, a
			// category with FieldId set, no subcategory and two measures gives three rows.
			foreach (var measure in this.MeasuredBy)
			{
				table.Rows.Add(measure.ChartId, measure.ColumnId, measure.ChartRole, measure.MeasureAggregate, measure.SortOrder, -1, System.DBNull.Value);
			}

			return table;
		}
	}
}
