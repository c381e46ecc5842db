/*
 * Builds a modal editor around a private ChartView loaded from the given XML. A property grid
 * edits that view's settings object directly, and a style drop-down writes the chosen chart type
 * back to the view. Edits go straight into the view, so ChartXml reflects them whether the dialog
 * ends with OK or Cancel; only DialogResult tells the two apart.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Mesa
{
	/// <summary>
	/// The advanced properties of a chart: its style, name and every setting, edited in a property
	/// grid; on OK ChartXml holds the changed chart.
	/// </summary>
	public class ChartPropertiesForm : Form
	{
		private readonly ChartView chart = new ChartView();

		public ChartPropertiesForm(MesaApiUi mesaApiUi, string chartXml)
		{
			// This must run before the grid is built, because InitControl replaces ChartSettings
			// with a new object; a grid bound earlier would edit the discarded one.
			this.chart.InitControl(chartXml);
			this.Text = "Chart Properties";
			this.StartPosition = FormStartPosition.CenterParent;
			this.Size = new Size(380, 460);

			PropertyGrid grid = new PropertyGrid { Dock = DockStyle.Fill, SelectedObject = this.chart.ChartSettings };
			ComboBox cboStyle = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };
			foreach (object style in Enum.GetValues(typeof(Infragistics.UltraChart.Shared.Styles.ChartType)))
			{
				cboStyle.Items.Add(style);
			}
			// The current type is selected before the handler is attached, so this initial
			// selection does not write back to the chart.
			cboStyle.SelectedItem = this.chart.ChartType;
			cboStyle.SelectedIndexChanged += (s, e) => this.chart.ChartType = (Infragistics.UltraChart.Shared.Styles.ChartType)cboStyle.SelectedItem;

			FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, FlowDirection = FlowDirection.RightToLeft };
			Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
			Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
			buttons.Controls.AddRange(new Control[] { cancel, ok });

			// Controls added later are docked first, so the drop-down and the buttons claim the
			// top and bottom edges and the Fill grid takes the space left between them.
			this.Controls.Add(grid);
			this.Controls.Add(cboStyle);
			this.Controls.Add(buttons);
			this.AcceptButton = ok;
			this.CancelButton = cancel;
		}

		public string ChartXml
		{
			get { return this.chart.ChartXml; }
		}
	}
}
