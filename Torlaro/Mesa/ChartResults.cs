/*
 * Carries one chart's output: view, data table, XML, name, error text and edit permission.
 */
using System.Data;

namespace Mesa
{
	public class ChartResults
	{
		public IChartView Chart { get; set; }
		public DataTable DataSource { get; set; }
		public string ChartXml { get; set; }
		public string ChartName { get; set; }
		public string Error { get; set; }
		public bool CanEdit { get; set; }
	}
}
