using System;
using System.Collections.Generic;
using MesaUtilities;

namespace Mesa
{
	/// <summary>
	/// How a chart aggregates the values of each group.
	/// </summary>
	public enum ChartAggregate
	{
		None,
		Count,
		Sum,
		Average,
		// The customization form's names for Sum and Average.
		FieldSubtotal = Sum,
		FieldAverage = Average
	}

	/// <summary>
	/// What a chart's groups are sorted by.
	/// </summary>
	public enum ChartSortBy
	{
		GroupName,
		Value
	}

	/// <summary>
	/// The settings of a chart (object type, stored query, group/series/value fields, date grouping,
	/// sorting), kept as the chart's XML (item 1443) and sent to the server with chart requests.
	/// </summary>
	[Serializable]
	public class MesaChartSettings
	{
		public string ChartName { get; set; } = string.Empty;
		public int ObjectType { get; set; } = -1;
		public int QueryId { get; set; } = -1;
		/// <summary>The field the chart groups by.</summary>
		public int GroupItemType { get; set; } = -1;
		public int SeriesField { get; set; } = -1;
		public int ValueField { get; set; } = -1;
		public ChartAggregate ValueFunction { get; set; } = ChartAggregate.Count;
		public int GroupDateInterval { get; set; }
		public DateUnits GroupDateUnit { get; set; } = DateUnits.None;
		public ChartSortBy SortBy { get; set; } = ChartSortBy.GroupName;
		public SortDirection SortType { get; set; } = SortDirection.ASC;
		/// <summary>Groups ("category" or "category|series") the user has hidden.</summary>
		public List<string> HiddenGroups { get; set; } = new List<string>();

		public MesaChartSettings()
		{
		}

		/// <summary>
		/// Reads the settings from the chart's XML; empty or unreadable XML leaves the defaults.
		/// </summary>
		public MesaChartSettings(string chartXml)
		{
			MesaChartSettings read = null;
			try
			{
				read = MesaUtilsBase.DeSerialize<MesaChartSettings>(chartXml);
			}
			catch (InvalidOperationException)
			{
			}

			if (read != null)
			{
				ChartName = read.ChartName;
				ObjectType = read.ObjectType;
				QueryId = read.QueryId;
				GroupItemType = read.GroupItemType;
				SeriesField = read.SeriesField;
				ValueField = read.ValueField;
				ValueFunction = read.ValueFunction;
				GroupDateInterval = read.GroupDateInterval;
				GroupDateUnit = read.GroupDateUnit;
				SortBy = read.SortBy;
				SortType = read.SortType;
				HiddenGroups = read.HiddenGroups ?? new List<string>();
			}
		}

		/// <summary>The category of the chart is its group field.</summary>
		public int CategoryField
		{
			get { return GroupItemType; }
		}

		/// <summary>
		/// The calculation applied to each group's values: the field subtotal and field average
		/// of the customization form are the sum and the average of the value field.
		/// </summary>
		public ChartAggregate FunctionType
		{
			get { return ValueFunction; }
		}

		/// <summary>
		/// A chart can be drawn when it has an object type and a group field, an aggregate, and a
		/// value field for the aggregates that need one.
		/// </summary>
		public bool ValidChart
		{
			get
			{
				if (ObjectType <= 0 || CategoryField <= 0)
					return false;
				switch (FunctionType)
				{
					case ChartAggregate.None:
						return false;
					case ChartAggregate.Sum:
					case ChartAggregate.Average:
						return ValueField > 0;
				}
				return true;
			}
		}

		public bool HasQueryID()
		{
			return QueryId > 0;
		}

		public bool GroupIsHidden(string category, string series, bool hasSeries)
		{
			if (HiddenGroups == null || HiddenGroups.Count == 0)
				return false;
			if (HiddenGroups.Contains(category))
				return true;
			return hasSeries && HiddenGroups.Contains(category + "|" + series);
		}

		/// <summary>
		/// Charts of one series of values (pie, doughnut, funnel, pyramid, cone) cannot split their
		/// groups by a series field; all other styles can.
		/// </summary>
		public static bool SupportsSeries(Infragistics.UltraChart.Shared.Styles.ChartType chartType)
		{
			switch (chartType)
			{
				case Infragistics.UltraChart.Shared.Styles.ChartType.PieChart:
				case Infragistics.UltraChart.Shared.Styles.ChartType.PieChart3D:
				case Infragistics.UltraChart.Shared.Styles.ChartType.DoughnutChart:
				case Infragistics.UltraChart.Shared.Styles.ChartType.DoughnutChart3D:
				case Infragistics.UltraChart.Shared.Styles.ChartType.FunnelChart:
				case Infragistics.UltraChart.Shared.Styles.ChartType.FunnelChart3D:
				case Infragistics.UltraChart.Shared.Styles.ChartType.PyramidChart:
				case Infragistics.UltraChart.Shared.Styles.ChartType.PyramidChart3D:
				case Infragistics.UltraChart.Shared.Styles.ChartType.ConeChart3D:
					return false;
			}
			return true;
		}
	}
}
