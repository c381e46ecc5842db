using System;
using System.Windows.Forms;

namespace Mesa
{
	public partial class ChartPagePresenter
	{
		/// <summary>
		/// Edits the chart's settings; a blank chart is stored as a new chart of the page.
		/// </summary>
		partial void CustomizeChart(ChartView chart)
		{
			using (ChartCustomizationForm form = new ChartCustomizationForm(chart.ChartXml, _mesaApi))
			{
				form.Chart_Title = chart.ChartName;
				if (form.ShowDialog(_parentForm) != DialogResult.OK)
				{
					return;
				}
				if (chart.ChartId == Guid.Empty)
				{
					chart.ChartId = _mesaApi.AddChart(form.Chart_Title);
					AddChange(ChartPageChange.Contents);
				}
				_mesaApi.SaveChart(chart.ChartId, form.Chart_Title, form.ChartXML);
				chart.ChartName = form.Chart_Title;
				LoadChart(chart);
			}
		}
	}
}
