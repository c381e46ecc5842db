using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using MesaUtilities;

namespace Mesa
{
	/// <summary>
	/// Loads the charts of one chart page from the server, applies chart actions and saves what
	/// changed on the page (its charts, layout and splitters).
	/// </summary>
	public partial class ChartPagePresenter
	{
		private readonly ChartPageHelper _page;
		private readonly MesaApiUi _mesaApi;
		private readonly Form _parentForm;
		private readonly bool _preview;
		private ChartPageChange _changes = ChartPageChange.None;

		public ChartPagePresenter(ChartPageHelper page, MesaApiUi mesaApi, Form parentForm, bool preview)
		{
			_page = page;
			_mesaApi = mesaApi;
			_parentForm = parentForm;
			_preview = preview;
		}

		public ChartPage PageInfo { get; set; }

		/// <summary>The charts have been loaded once.</summary>
		public bool HasLoaded { get; private set; }

		public void AddChange(ChartPageChange change)
		{
			_changes |= change;
		}

		/// <summary>
		/// The owner of a page may change it, and so may a user who may edit the application's design.
		/// A chart outside a page (preview, chart record) has no page to guard.
		/// </summary>
		public bool CanEditPage()
		{
			if (PageInfo == null)
			{
				return true;
			}
			return PageInfo.OwnerId == _mesaApi.GetCurrentUserId() || _mesaApi.HasSecurityRights(UserPermissions.EditAppDesign);
		}

		/// <summary>
		/// Sends the page's changes to the server; splitter positions are kept in the order the
		/// container reads them back (last container first). Nothing is sent without changes.
		/// </summary>
		public void SavePage()
		{
			if (_changes == ChartPageChange.None || PageInfo == null || _preview)
			{
				return;
			}
			if (CanEditPage())
			{
				List<Guid> chartIds = _page.Charts.ConvertAll(c => c.ChartId);
				_mesaApi.SaveChartPage(_changes, PageInfo, chartIds);
			}
			if ((_changes & ChartPageChange.Splitters) != 0)
			{
				List<int> positions = new List<int>();
				for (int i = _page.Containers.Count - 1; i >= 0; i--)
				{
					positions.Add(_page.Containers[i].SplitterDistance);
				}
				_mesaApi.SaveChartPageSplitters(PageInfo.ID, positions);
			}
			_changes = ChartPageChange.None;
		}

		public void ReloadCharts()
		{
			foreach (ChartView chart in _page.Charts)
			{
				LoadChart(chart);
			}
			HasLoaded = true;
		}

		/// <summary>
		/// Shows the chart's data: the preview computes it from the chart's current settings, a
		/// page chart from its stored chart. A blank chart shows nothing.
		/// </summary>
		public void LoadChart(ChartView chart)
		{
			ChartResults results = new ChartResults { Chart = chart, ChartName = chart.ChartName };
			try
			{
				if (_preview)
				{
					if (chart.ChartSettings.ValidChart)
					{
						results.DataSource = _mesaApi.GetChartData(chart.ChartSettings);
					}
					else
					{
						results.Error = "Choose what to chart to see a preview.";
					}
				}
				else if (chart.ChartId != Guid.Empty)
				{
					string chartName, chartXml;
					bool canEdit;
					results.DataSource = _mesaApi.GetChartDataById(chart.ChartId, out chartName, out chartXml, out canEdit);
					results.ChartName = chartName;
					results.ChartXml = chartXml;
					results.CanEdit = canEdit;
					chart.InitControl(chartXml);
					if (results.DataSource == null)
					{
						results.Error = "The chart has no data.";
					}
				}
			}
			catch (Exception ex)
			{
				results.Error = ex.Message;
			}
			chart.ShowResults(results);
		}

		/// <summary>
		/// Find, Search, Replace and Customize edit the chart (a blank chart becomes a new one); Remove
		/// leaves its place blank. Show Column Values writes (or no longer writes) each column's value,
		/// Show Hidden/All Columns shows the chart with the groups its settings hide, and Maximize opens
		/// the chart by itself in its record window. The Chart tab's commands do the same.
		/// </summary>
		public void DoAction(IChartView chart, ChartActionType action)
		{
			ChartView chartView = chart as ChartView;
			if (chartView == null)
			{
				return;
			}
			switch (action)
			{
				case ChartActionType.Find:
				case ChartActionType.Search:
				case ChartActionType.Replace:
				case ChartActionType.Customize:
				case ChartActionType.cgTreeListView_CustomizeList:
					if (!CanEditPage())
					{
						MesaUtils.ShowInfoMsg("You are not authorized to edit this chart page.");
						return;
					}
					CustomizeChart(chartView);
					break;
				case ChartActionType.Remove:
					if (!CanEditPage())
					{
						MesaUtils.ShowInfoMsg("You are not authorized to edit this chart page.");
						return;
					}
					chartView.ChartId = Guid.Empty;
					chartView.ChartName = string.Empty;
					AddChange(ChartPageChange.Contents);
					LoadChart(chartView);
					break;
				case ChartActionType.ShowColumnValues:
				case ChartActionType.cgTreeListView_ShowColumnValues:
					chartView.ShowValues = !chartView.ShowValues;
					chartView.Invalidate();
					break;
				case ChartActionType.ShowHiddenColumns:
				case ChartActionType.ShowAllColumns:
				case ChartActionType.cgTreeListView_ShowAllColumns:
					MesaChartSettings settings = new MesaChartSettings(chartView.ChartXml) { HiddenGroups = new List<string>() };
					chartView.ShowResults(new ChartResults { Chart = chartView, DataSource = _mesaApi.GetChartData(settings) });
					break;
				case ChartActionType.Maximize:
					((FenriNor)_mesaApi.MainForm).ShowMesaObject(new NameGuidType(chartView.ChartName, chartView.ChartId, MesaTypes.Graph, 0));
					break;
			}
		}

		/// <summary>
		/// Edits the chart in the chart customization form (ChartPagePresenter.Customize.cs).
		/// </summary>
		partial void CustomizeChart(ChartView chart);
	}
}
