using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Mesa
{
	/// <summary>
	/// One chart page as the container builds it: its tab key, the split containers and charts
	/// placed on it, and the presenter that loads, changes and saves its charts. The chart
	/// customization form uses one for its preview chart.
	/// </summary>
	public class ChartPageHelper : IChartPageView
	{
		private readonly List<ChartView> _charts = new List<ChartView>();
		private readonly bool _showChartMenu;

		/// <param name="preview">The charts show their current settings instead of stored charts.</param>
		/// <param name="showChartMenu">Each chart offers its actions on a context menu.</param>
		public ChartPageHelper(MesaApiUi mesaApi, IMainForm mainApp, Form parentForm, bool preview, bool showChartMenu)
		{
			_showChartMenu = showChartMenu;
			Presenter = new ChartPagePresenter(this, mesaApi, parentForm, preview);
			Containers = new List<SplitContainer>();
		}

		public string Key { get; set; }

		public ChartPagePresenter Presenter { get; private set; }

		public List<SplitContainer> Containers { get; set; }

		public List<ChartView> Charts
		{
			get { return _charts; }
		}

		public void AddChart(ChartView chart)
		{
			_charts.Add(chart);
			if (_showChartMenu)
			{
				ContextMenuStrip menu = new ContextMenuStrip();
				menu.Items.Add("Customize...", null, (s, e) => Presenter.DoAction(chart, ChartActionType.Customize));
				menu.Items.Add("Remove", null, (s, e) => Presenter.DoAction(chart, ChartActionType.Remove));
				menu.Items.Add("Refresh", null, (s, e) => Presenter.LoadChart(chart));
				chart.ContextMenuStrip = menu;
			}
		}

		public void ClearCharts()
		{
			_charts.Clear();
		}

		public void ReloadCharts()
		{
			Presenter.ReloadCharts();
		}

		public IChartView GetFirstBlankChart()
		{
			return _charts.Find(c => c.ChartId == Guid.Empty);
		}

		public IChartView GetSelectedChart()
		{
			return _charts.Find(c => c.Selected);
		}

		public void DeselectAllCharts()
		{
			foreach (ChartView chart in _charts)
			{
				chart.Selected = false;
			}
		}
	}
}
