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
        /// Customizing edits the chart; the other chart commands show it again.
        /// </summary>
        public void DoAction(ChartActionType action)
        {
            if (page == null)
                return;
            if (action == ChartActionType.cgTreeListView_CustomizeList || action == ChartActionType.Customize)
                page.Presenter.DoAction(chart, ChartActionType.Customize);
            else
                page.ReloadCharts();
        }
    }
}
