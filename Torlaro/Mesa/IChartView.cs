using System;

namespace Mesa
{
	/// <summary>
	/// A chart shown on a chart page: the stored chart it shows and what it was last given to show.
	/// </summary>
	public interface IChartView
	{
		/// <summary>The stored chart shown; Guid.Empty for a blank place on the page.</summary>
		Guid ChartId { get; set; }
		string ChartName { get; set; }
		/// <summary>The chart's settings as stored (item 1443).</summary>
		string ChartXml { get; set; }
		MesaChartSettings ChartSettings { get; }
		bool Selected { get; set; }
		void ShowResults(ChartResults results);
	}

	/// <summary>
	/// A page of charts: the key of its tab and the presenter that loads and saves it.
	/// </summary>
	public interface IChartPageView
	{
		string Key { get; }
		ChartPagePresenter Presenter { get; }
	}
}
