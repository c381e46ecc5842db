/*
 * Turns a CBChartResponse (chart settings, a chart data table and a raw data table) into a
 * FlotChartModel for a Flot chart. PrepareChartModel first maps the chart type through
 * ConvertCBChartToFlotChart and fills the label and error info. It then lays out the tables as
 * series in one of several shapes chosen by that type and builds matching plot options. Column 0
 * of each table is the category or label, and later columns hold values.
 */
using MesaUtilities;
using Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace Domain
{
	public class FlotChartProcessor : IChartProcessor
	{
		public object PrepareChartModel(CBChartResponse chartInformation)
		{
			FlotChartModel retVal = new FlotChartModel();

			ChartType chartType = chartInformation.ChartSettings.ChartType;
			// hasSeries only changes the result for the bar and line families; a result of None
			// skips all data building below.
			FlotChartType flotChartType = ConvertCBChartToFlotChart(chartType, chartInformation.ChartSettings.HasSeries);
			FlotAdditionalInfo flotAdditionalInfo = new FlotAdditionalInfo();
			flotAdditionalInfo.chartType = flotChartType.ToString();
			flotAdditionalInfo.objectType = chartInformation.ChartSettings.ObjectType;
			flotAdditionalInfo.errorText = chartInformation.ChartSettings.ErrorText;
			flotAdditionalInfo.chartLabel = chartInformation.ChartSettings.ChartName;
			flotAdditionalInfo.xLabel = String.Empty;
			flotAdditionalInfo.yLabel = String.Empty;
			retVal.flotAdditionalInfo = flotAdditionalInfo;

			// An unmapped chart type or any error text leaves flotData empty and never sets
			// flotRawData or flotOptions, so the model carries only the additional info.
			if (flotChartType != FlotChartType.None && string.IsNullOrEmpty(flotAdditionalInfo.errorText))
			{
				FlotData flotData = new FlotData();
				FlotRawData flotRawData = new FlotRawData();
				List<FlotData> lstFlotData = new List<FlotData>();
				List<FlotRawData> lstFlotRawData = new List<FlotRawData>();
				List<object> tickBox = new List<object>();
				List<object> xyData = new List<object>();
				List<object> dataArray = new List<object>();
				string ticksText = "";
				string text = "";

				

				// Line: column 0 is the x category and column 1 the value, and row i becomes tick
				// [i, label] and point [i, value] in one series. Example: rows (East, 7) and
				// (*CBNone*, 2) give ticks [0, East] and [1, None] and points [0, 7] and [1, 2].
				if (flotChartType == FlotChartType.Line)
				{
					flotData.label = chartInformation.ChartDataTable.Columns[1].ToString();
					flotRawData.label = chartInformation.ChartRawDataTable.Columns[1].ToString();
					flotData.curvedLines = new { active = true };
					int loopCounter = 0;
					foreach (DataRow dr in chartInformation.ChartDataTable.Rows)
					{
						ticksText = "";
						DateTime ticksDate;
						// Labels that parse as dates are shown in the current culture's short date
						// form, and the *CBNone* marker is shown as None; every branch below
						// repeats this rule.
						if (DateTime.TryParse(dr.ItemArray[0].ToString(), out ticksDate))
						{
							ticksText = ticksDate.ToShortDateString();
						}
						else
						{
							ticksText = dr.ItemArray[0].ToString();
							ticksText = (ticksText == "*CBNone*") ? "None" : ticksText;
						}
						tickBox.Add(new object[] { loopCounter, ticksText });
						xyData.Add(new object[] { loopCounter, dr.ItemArray[1].ParseInteger(0) });
						loopCounter++;
					}
					flotData.data = xyData.ToArray();
					lstFlotData.Add(flotData);

					loopCounter = 0;
					// The raw series keeps column 0 as text and column 1 unconverted, as [label,
					// value] pairs.
					foreach (DataRow dr in chartInformation.ChartRawDataTable.Rows)
					{
						dataArray.Add(new object[] { dr.ItemArray[0].ToString(), dr.ItemArray[1] });
						loopCounter++;
					}
					flotRawData.data = dataArray.ToArray();
					lstFlotRawData.Add(flotRawData);
				}
				else if (flotChartType == FlotChartType.Tree || flotChartType == FlotChartType.Donut || flotChartType == FlotChartType.Pyramid || flotChartType == FlotChartType.Funnel)
				{
					DataTable ChartDataTable = chartInformation.ChartDataTable;
					DataTable ChartRawDataTable = chartInformation.ChartRawDataTable;
					// Funnel and pyramid sort both tables by column 1 in descending order so the
					// largest segment comes first. ToTable takes a sorted copy, but the Sort stays
					// set on the input tables' DefaultView.
					if (flotChartType == FlotChartType.Funnel || flotChartType == FlotChartType.Pyramid)
					{
						ChartDataTable.DefaultView.Sort = ChartDataTable.Columns[1].ColumnName + " desc";
						ChartDataTable = ChartDataTable.DefaultView.ToTable();

						ChartRawDataTable.DefaultView.Sort = ChartRawDataTable.Columns[1].ColumnName + " desc";
						ChartRawDataTable = ChartRawDataTable.DefaultView.ToTable();
					}

					int loopCounter = 0;
					foreach (DataRow dr in ChartDataTable.Rows)
					{
						text = "";
						DateTime dataDate;
						if (DateTime.TryParse(dr.ItemArray[0].ToString().ToString(), out dataDate))
						{
							text = dataDate.ToShortDateString();
						}
						else
						{
							text = dr.ItemArray[0].ToString();
							text = (text == "*CBNone*") ? "None" : text;
						}
						// Each row becomes its own single-value series, one slice or segment,
						// labelled from column 0.
						flotData = new FlotData();
						flotData.label = text;
						flotData.data = dr.ItemArray[1].ParseInteger(0);
						lstFlotData.Add(flotData);
						loopCounter++;
					}

					loopCounter = 0;
					foreach (DataRow dr in ChartRawDataTable.Rows)
					{
						flotRawData = new FlotRawData();
						flotRawData.label = dr.ItemArray[0].ToString();
						flotRawData.data = dr.ItemArray[1];
						lstFlotRawData.Add(flotRawData);
						loopCounter++;
					}
				}
				else if ((flotChartType == FlotChartType.StackedBar && chartInformation.ChartSettings.HasSeries) ||
					flotChartType == FlotChartType.Scatter ||
					flotChartType == FlotChartType.FilledLine ||
					flotChartType == FlotChartType.LineArea)
				{
					// Series layout: column 0 supplies the ticks, and each later column is one
					// series named by its header, with [rowIndex, value] points. Example: columns
					// Month, A and B over two rows give ticks [0, m0] and [1, m1], plus series A
					// and B with two points each.
					int xAxisLoopCounter = 0;
					int serLoopCounter = 0;
					foreach (DataColumn dc in chartInformation.ChartDataTable.Columns)
					{
						if (xAxisLoopCounter == 0)
						{
							serLoopCounter = 0;
							foreach (DataRow dr in chartInformation.ChartDataTable.Rows)
							{
								ticksText = "";
								DateTime ticksDate;
								if (DateTime.TryParse(dr.ItemArray[xAxisLoopCounter].ToString(), out ticksDate))
								{
									ticksText = ticksDate.ToShortDateString();
								}
								else
								{
									ticksText = dr.ItemArray[xAxisLoopCounter].ToString();
									ticksText = (ticksText == "*CBNone*") ? "None" : ticksText;
								}
								tickBox.Add(new object[] { serLoopCounter, ticksText });
								serLoopCounter++;
							}
							xAxisLoopCounter++;
							continue;
						}

						flotData = new FlotData();
						// xyData is reused, and ToArray below takes a snapshot, so this Clear does
						// not touch series already added.
						xyData.Clear();
						flotData.label = (dc.ColumnName == "*CBNone*" ? "None" : dc.ColumnName);
						flotData.curvedLines = new { active = true };

						serLoopCounter = 0;
						foreach (DataRow dr in chartInformation.ChartDataTable.Rows)
						{
							xyData.Add(new object[] { serLoopCounter, dr.ItemArray[xAxisLoopCounter].ParseInteger(0) });
							serLoopCounter++;
						}
						flotData.data = xyData.ToArray();

						lstFlotData.Add(flotData);
						xAxisLoopCounter++;
					}

					xAxisLoopCounter = 0;
					serLoopCounter = 0;
					// rawTicks keeps the column 0 text of each raw row, filled on the first column
					// pass and used as the x label for every later column.
					string[] rawTicks = new string[chartInformation.ChartRawDataTable.Rows.Count];
					foreach (DataColumn dc in chartInformation.ChartRawDataTable.Columns)
					{
						if (xAxisLoopCounter == 0)
						{
							serLoopCounter = 0;
							foreach (DataRow dr in chartInformation.ChartRawDataTable.Rows)
							{
								rawTicks[serLoopCounter] = dr.ItemArray[xAxisLoopCounter].ToString();
								serLoopCounter++;
							}
							xAxisLoopCounter++;
							continue;
						}

						flotRawData = new FlotRawData();
						dataArray.Clear();
						flotRawData.label = dc.ColumnName;

						serLoopCounter = 0;
						foreach (DataRow dr in chartInformation.ChartRawDataTable.Rows)
						{
							// DBNull cells become 0 in the raw series.
							dataArray.Add(new object[] { rawTicks[serLoopCounter].ToString(), (dr.ItemArray[xAxisLoopCounter] == DBNull.Value) ? 0 : dr.ItemArray[xAxisLoopCounter] });
							serLoopCounter++;
						}
						flotRawData.data = dataArray.ToArray();

						lstFlotRawData.Add(flotRawData);
						xAxisLoopCounter++;
					}
				}
				else if (flotChartType == FlotChartType.Bar)
				{
					// Bar: each row becomes its own series holding one point [i, value] and the
					// tick [i, label], so SetColors later counts one series per bar.
					int loopCounter = 0;
					foreach (DataRow dr in chartInformation.ChartDataTable.Rows)
					{
						flotData = new FlotData();
						xyData.Clear();
						ticksText = "";
						DateTime ticksDate;
						if (DateTime.TryParse(dr.ItemArray[0].ToString(), out ticksDate))
						{
							ticksText = ticksDate.ToShortDateString();
						}
						else
						{
							ticksText = dr.ItemArray[0].ToString();
							ticksText = (ticksText == "*CBNone*") ? "None" : ticksText;
						}
						flotData.label = ticksText.ToString();
						flotData.curvedLines = new { active = true };
						tickBox.Add(new object[] { loopCounter, ticksText });
						xyData.Add(new object[] { loopCounter, dr.ItemArray[1].ParseInteger(0) });
						loopCounter++;

						flotData.data = xyData.ToArray();
						lstFlotData.Add(flotData);
					}

					loopCounter = 0;
					foreach (DataRow dr in chartInformation.ChartRawDataTable.Rows)
					{
						flotRawData = new FlotRawData();
						dataArray.Clear();
						flotRawData.label = dr.ItemArray[0].ToString();
						dataArray.Add(new object[] { dr.ItemArray[0].ToString(), dr.ItemArray[1] });
						loopCounter++;
						flotRawData.data = dataArray.ToArray();
						lstFlotRawData.Add(flotRawData);
					}
				}
				else if (flotChartType == FlotChartType.StackedBar && !chartInformation.ChartSettings.HasSeries)
				{
					// Stacked bar without series: one tick at x 0, labelled by column 1's header.
					// Every row becomes a series with a single point at x 0, and stack in the
					// options piles them into one bar. Example: rows (Open, 5) and (Closed, 3)
					// give series [[0, 5]] and [[0, 3]], stacked at x 0.
					ticksText = "";
					DateTime dateChecker;
					if (DateTime.TryParse(chartInformation.ChartDataTable.Columns[1].ColumnName, out dateChecker))
					{
						ticksText = dateChecker.ToShortDateString();
					}
					else
					{
						ticksText = chartInformation.ChartDataTable.Columns[1].ColumnName;
						ticksText = (ticksText == "*CBNone*") ? "None" : ticksText;
					}
					tickBox.Add(new object[] { 0, ticksText });

					int loopCounter = 0;
					foreach (DataRow dr in chartInformation.ChartDataTable.Rows)
					{
						flotData = new FlotData();
						xyData.Clear();
						ticksText = "";
						DateTime ticksDate;
						if (DateTime.TryParse(dr.ItemArray[0].ToString(), out ticksDate))
						{
							ticksText = ticksDate.ToShortDateString();
						}
						else
						{
							ticksText = dr.ItemArray[0].ToString();
							ticksText = (ticksText == "*CBNone*") ? "None" : ticksText;
						}
						flotData.label = ticksText.ToString();
						flotData.curvedLines = new { active = true };
						xyData.Add(new object[] { 0, dr.ItemArray[1].ParseInteger(0) });
						loopCounter++;

						flotData.data = xyData.ToArray();
						lstFlotData.Add(flotData);
					}

					loopCounter = 0;
					foreach (DataRow dr in chartInformation.ChartRawDataTable.Rows)
					{
						flotRawData = new FlotRawData();
						dataArray.Clear();
						flotRawData.label = dr.ItemArray[0].ToString();
						dataArray.Add(new object[] { dr.ItemArray[0].ToString(), dr.ItemArray[1] });
						loopCounter++;
						flotRawData.data = dataArray.ToArray();
						lstFlotRawData.Add(flotRawData);
					}
				}

				retVal.flotData = lstFlotData.ToArray();
				retVal.flotRawData = lstFlotRawData.ToArray();

				FlotOptions flotOptions = new FlotOptions();
				// Only the series options depend on the type; SetColors always receives the number
				// of FlotData series built above.
				switch (flotChartType)
				{
					case FlotChartType.Bar:
					case FlotChartType.StackedBar:
					case FlotChartType.FilledLine:
						// stack is true only for StackedBar; Bar and FilledLine use the same bar
						// settings without stacking, 0.8 wide and centred on each tick.
						flotOptions.series.stack = flotChartType == FlotChartType.StackedBar;
						flotOptions.series.bars.show = true;
						flotOptions.series.bars.barWidth = 0.8;
						flotOptions.series.bars.align = "center";
						flotOptions.series.bars.horizontal = false;
						flotOptions.series.bars.fill = true;
						flotOptions.xaxis = new FlotXAxis();
						flotOptions.xaxis.show = true;
						flotOptions.xaxis.ticks = tickBox.ToArray();
						flotOptions.SetColors(lstFlotData.Count);
						break;
					case FlotChartType.Line:
					case FlotChartType.Scatter:
					case FlotChartType.LineArea:
						// Among the line types only Scatter is stacked and filled; all of them
						// draw 3-wide lines over the tick labels.
						flotOptions.series.stack = flotChartType == FlotChartType.Scatter;
						flotOptions.series.lines.show = true;
						flotOptions.series.lines.lineWidth = 3;
						flotOptions.series.lines.fill = flotChartType == FlotChartType.Scatter;
						flotOptions.xaxis = new FlotXAxis();
						flotOptions.xaxis.show = true;
						flotOptions.xaxis.ticks = tickBox.ToArray();
						flotOptions.SetColors(lstFlotData.Count);
						break;
					case FlotChartType.Tree:
					case FlotChartType.Donut:
						flotOptions.series.pie.show = true;
						// innerRadius 0.3 turns the pie into a ring for Donut, while Tree draws a
						// full pie.
						flotOptions.series.pie.innerRadius = (flotChartType == FlotChartType.Donut) ? 0.3 : 0;
						flotOptions.SetColors(lstFlotData.Count);
						break;
					case FlotChartType.Pyramid:
					case FlotChartType.Funnel:
						flotOptions.series.pyramids.show = true;
						flotOptions.series.pyramids.active = true;
						// Pyramid and Funnel share the pyramids settings and differ only in this
						// mode string.
						flotOptions.series.pyramids.mode = (flotChartType == FlotChartType.Pyramid) ? "pyramid" : "funnel";
						flotOptions.series.pyramids.label = new { show = true, align = "left", color = "Black", font = "0.8em Arial" };
						flotOptions.grid = new FlotGrid();
						flotOptions.SetColors(lstFlotData.Count);
						break;
				}
				retVal.flotOptions = flotOptions;
			}
			else
			{
				retVal.flotData = new FlotData[0];
			}

			return retVal;
		}


		/// <summary>
		/// Maps the source chart type onto the Flot layouts. hasSeries matters only for the first
		/// bar group and the line group. Types not listed fall to None, which makes
		/// PrepareChartModel skip all data.
		/// </summary>
		public FlotChartType ConvertCBChartToFlotChart(ChartType chartType, bool hasSeries)
		{
			FlotChartType retVal = FlotChartType.None;

			switch (chartType)
			{
				case ChartType.vertBarChart: //Bar_Chart
				case ChartType.vertStackedBarChart: //Stacked_Bar_Chart
				case ChartType.summaryVertBarChart: //Summary_Bar_Chart
				case ChartType.summaryVertStackedBarChart: //Stacked_Summary_Bar_Chart
				case ChartType.horzBarChart: //Horizontal_Bar_Chart
				case ChartType.horzStackedBarChart: //Horizontal_Stacked_Bar_Chart
					retVal = (hasSeries) ? FlotChartType.StackedBar : FlotChartType.Bar;
					break;

				case ChartType.salesFunnelChart: //Sales_Funnel
				case ChartType.salesFunnelStackedChart: //Stacked_Sales_Funnel
				case ChartType.funnelChart: //Funnel_Chart
				case ChartType.funnelStackedChart: //Stacked_Funnel_Chart
				case ChartType.summaryHorzBarChart: //Horizontal_Summary_Bar_Chart
				case ChartType.summaryHorzStackedBarChart: //Horizontal_Stacked_Summary_Bar_Chart
					// These types map to StackedBar whatever hasSeries is, so without series they
					// reach the single-bar stacked branch of PrepareChartModel.
					retVal = FlotChartType.StackedBar;
					break;

				case ChartType.lineChart: //Trend_Line
				case ChartType.filledLine: //Filled_Line_Chart
				case ChartType.velocityChart: //Velocity_Line
				case ChartType.filledLineVelocity: //Filled_Line_Velocity
				case ChartType.groupLineChart: //Grouped_Line
				case ChartType.groupFilledLineChart: //Grouped_Filled_Line
				case ChartType.lineAreaChart: //Line_Area_Chart
				case ChartType.lineAreaChartGroup: //Grouped_Line_Area_Chart
					retVal = (hasSeries) ? FlotChartType.LineArea : FlotChartType.Line;
					break;

				case ChartType.xyScatter: //Scatter_Chart
				case ChartType.xyScatterGroup: //Grouped_Scatter_Chart
				case ChartType.xyLine: //Scatter_Pattern_Line
				case ChartType.xyGroupLine: //Grouped_Scatter_Pattern_Line
					retVal = FlotChartType.Scatter;
					break;

				case ChartType.pieChart: //Pie_Chart
				case ChartType.funnelLargeStrongChart: //Sized_Funnel_Chart
					retVal = FlotChartType.Tree;
					break;

				case ChartType.donutChart: //Donut_Chart
				case ChartType.largeStrongDonutChart: //Sized_Donut_Chart
					retVal = FlotChartType.Donut;
					break;

				case ChartType.pyramidChart: //Pyramid_Chart
				case ChartType.priorityPyramid: //Priority_Pyramid
				case ChartType.waspProductionChart: //Wasp_Funnel
					retVal = FlotChartType.Pyramid;
					break;

				case ChartType.pyramidSectionRounded: //Rounded_Funnel
				case ChartType.priorityPyramidLeak: //Priority_Pyramid_Leak
					retVal = FlotChartType.Funnel;
					break;

				default:
					break;
			}
			return retVal;
		}
	}
}
