using System;
using System.Windows.Forms;
using Mesa;

namespace MesaUI
{
    /// <summary>
    /// Shows a stored chart record as its chart.
    /// </summary>
    public class Plugin_Chart : WinViewBase
    {
        private readonly ChartView chart;
        private ChartPageHelper page;

        public Plugin_Chart()
        {
            chart = new ChartView { Dock = DockStyle.Fill };
            Controls.Add(chart);
        }

        public override void Initialize(MesaApiUi mesaApiUi)
        {
            base.Initialize(mesaApiUi);
            page = new ChartPageHelper(mesaApiUi, MainForm, ParentForm, false, true);
            page.AddChart(chart);
        }

        public override void SetCurrentItem(Guid objectId)
        {
            base.SetCurrentItem(objectId);
            chart.ChartId = objectId;
            RefreshMesaObject();
        }

        public override void RefreshMesaObject()
        {
            base.RefreshMesaObject();
            if (page != null)
                page.ReloadCharts();
        }

        /// <summary>
        /// The Chart tab's commands act on the chart as on a chart page's.
        /// </summary>
        public void DoAction(ChartActionType action)
        {
            if (page == null)
                return;
            page.Presenter.DoAction(chart, action);
        }
    }
}
