/*
 * A self-drawn chart control. InitControl or the ChartXml setter loads the settings and style, and
 * ShowResults hands over the server's table or error text. Each of these ends by invalidating, so
 * OnPaint redraws from the stored fields. OnPaint draws the border and title, prints the message
 * when there is nothing drawable, and otherwise dispatches to DrawPie or DrawBars. Both drawers
 * read cells through Value, which treats null cells as 0, and both cycle through the fixed
 * palette.
 */
using System;
using System.Data;
using System.Drawing;
using System.Xml;
using System.Windows.Forms;
using Infragistics.UltraChart.Shared.Styles;
using MesaUtilities;

namespace Mesa
{
	/// <summary>
	/// Draws one chart from the table the server computes for its settings: the first column holds
	/// the categories, each further column a series. Pie and doughnut styles draw the first series
	/// as a pie, bar styles draw horizontal bars, every other style draws columns.
	/// </summary>
	public class ChartView : UserControl, IChartView
	{
		private const string ChartTypeAttribute = "chartType";
		/// <summary>
		/// Colors are chosen by series index for bars and by row index for the pie, modulo the
		/// array length, so a ninth series reuses the first color.
		/// </summary>
		private static readonly Color[] SeriesColors =
		{
			Color.SteelBlue, Color.DarkOrange, Color.SeaGreen, Color.IndianRed, Color.MediumPurple,
			Color.Goldenrod, Color.CadetBlue, Color.Sienna
		};

		private bool selected;
		private DataTable data;
		/// <summary>
		/// An empty message means no error. OnPaint treats any non-empty text as an error to show
		/// in place of the chart.
		/// </summary>
		private string message = string.Empty;

		public ChartView()
		{
			this.SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint, true);
			this.BackColor = Color.White;
			this.ChartSettings = new MesaChartSettings();
			this.ChartName = string.Empty;
			this.ChartType = ChartType.ColumnChart;
		}

		public Guid ChartId { get; set; }

		public string ChartName { get; set; }

		public ChartType ChartType { get; set; }

		public MesaChartSettings ChartSettings { get; private set; }

		/// <summary>Each column (bar or slice) is drawn with its value.</summary>
		public bool ShowValues { get; set; }

		public bool Selected
		{
			get { return this.selected; }
			// Invalidates because the border depends on this flag: 3-pixel orange when selected,
			// 1-pixel gray otherwise.
			set
			{
				this.selected = value;
				this.Invalidate();
			}
		}

		/// <summary>
		/// The settings as XML, with the chart style as an attribute of the root (the server reads
		/// the settings and passes over the attribute).
		/// </summary>
		public string ChartXml
		{
			get
			{
				// The shown name is copied into the settings first, so a renamed chart serializes
				// under its current name.
				this.ChartSettings.ChartName = this.ChartName;
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(MesaUtilsBase.Serialize(this.ChartSettings));
				// InitControl reads this attribute back to restore the style.
				doc.DocumentElement.SetAttribute(ChartTypeAttribute, this.ChartType.ToString());
				return doc.OuterXml;
			}
			set { this.InitControl(value); }
		}

		/// <summary>
		/// Reads settings and style from the chart's XML; empty XML gives a new chart's defaults.
		/// A name in the XML replaces the shown name.
		/// </summary>
		public void InitControl(string chartXml)
		{
			this.ChartSettings = new MesaChartSettings(chartXml);
			if (!string.IsNullOrEmpty(this.ChartSettings.ChartName))
			{
				this.ChartName = this.ChartSettings.ChartName;
			}
			if (!string.IsNullOrEmpty(chartXml))
			{
				try
				{
					XmlDocument doc = new XmlDocument();
					doc.LoadXml(chartXml);
					// GetAttribute returns an empty string when the attribute is absent;
					// ColumnChart is the fallback handed to ParseEnumerator.
					this.ChartType = MesaUtilsBase.ParseEnumerator(doc.DocumentElement.GetAttribute(ChartTypeAttribute), ChartType.ColumnChart);
				}
				catch (XmlException)
				{
				}
			}
			this.Invalidate();
		}

		public void ShowResults(ChartResults results)
		{
			// A null result clears both the table and the message, leaving the empty state. A null
			// Error becomes empty, so message never holds null, which OnPaint's Length test relies
			// on.
			this.data = results == null ? null : results.DataSource;
			this.message = results == null ? string.Empty : (results.Error ?? string.Empty);
			if (results != null && !string.IsNullOrEmpty(results.ChartName))
			{
				this.ChartName = results.ChartName;
			}
			this.Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Graphics g = e.Graphics;
			Rectangle bounds = this.ClientRectangle;
			using (Pen border = new Pen(this.selected ? Color.Orange : Color.LightGray, this.selected ? 3 : 1))
			{
				g.DrawRectangle(border, bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1);
			}

			int titleHeight = this.Font.Height + 8;
			using (Font titleFont = new Font(this.Font, FontStyle.Bold))
			{
				// The placeholder appears only when no chart id is set and no data has arrived;
				// otherwise the name is shown, even if it is empty.
				string title = this.ChartId == Guid.Empty && this.data == null ? "(No chart: right-click to add one)" : this.ChartName;
				g.DrawString(title, titleFont, Brushes.Black, new RectangleF(4, 4, bounds.Width - 8, titleHeight));
			}

			Rectangle plot = new Rectangle(8, titleHeight + 4, bounds.Width - 16, bounds.Height - titleHeight - 12);
			// Text is drawn instead of a chart on an error, on no rows, on fewer than two columns
			// (no series beyond the category column), or on a plot under 20 pixels either way.
			// Without an error the message is empty, so nothing appears.
			if (this.message.Length > 0 || this.data == null || this.data.Rows.Count == 0 || this.data.Columns.Count < 2 || plot.Width < 20 || plot.Height < 20)
			{
				g.DrawString(this.message, this.Font, Brushes.DarkRed, plot);
				return;
			}

			switch (this.ChartType)
			{
				case ChartType.PieChart:
				case ChartType.DoughnutChart:
				case ChartType.PieChart3D:
				case ChartType.DoughnutChart3D:
					this.DrawPie(g, plot);
					break;
				default:
					this.DrawBars(g, plot, this.ChartType.ToString().Contains("Bar"));
					break;
			}
		}

		private static double Value(DataRow row, int column)
		{
			return row.IsNull(column) ? 0 : MesaUtilsBase.ParseDouble(row[column], 0);
		}

		private void DrawBars(Graphics g, Rectangle plot, bool horizontal)
		{
			// Series excludes column 0, the category labels. The guard in OnPaint ensures at least
			// one series and one category, so the divisions below never divide by zero.
			int series = this.data.Columns.Count - 1;
			int categories = this.data.Rows.Count;
			double max = 0;
			foreach (DataRow row in this.data.Rows)
			{
				for (int s = 1; s <= series; s++)
				{
					max = Math.Max(max, Value(row, s));
				}
			}
			// A table with no positive value gives a max of 0; using 1 instead keeps the scaling
			// division finite.
			if (max <= 0)
			{
				max = 1;
			}

			int labelSpace = this.Font.Height + 2;
			// Each category gets an equal slot along its axis, and 80% of that slot is split among
			// the series. Example: width 400, 4 categories and 2 series give a slot of 100 and
			// barSize 40, and the second bar of category 1 starts at 100 + 10 + 40 = 150.
			float slot = (horizontal ? plot.Height : plot.Width - 0f) / categories;
			float barSize = Math.Max(1f, slot * 0.8f / series);
			// Horizontal bars start at 30% of the width, with the labels to their left, and use at
			// most 70%. Vertical bars leave labelSpace at the bottom for the labels.
			float length = (horizontal ? plot.Width * 0.7f : plot.Height - labelSpace);
			for (int c = 0; c < categories; c++)
			{
				DataRow row = this.data.Rows[c];
				string label = Convert.ToString(row[0]);
				for (int s = 1; s <= series; s++)
				{
					// Bars scale linearly, so the largest value spans the full length.
					float size = (float)(Value(row, s) / max * length);
					float offset = c * slot + slot * 0.1f + (s - 1) * barSize;
					using (Brush brush = new SolidBrush(SeriesColors[(s - 1) % SeriesColors.Length]))
					{
						if (horizontal)
						{
							g.FillRectangle(brush, plot.X + plot.Width * 0.3f, plot.Y + offset, size, barSize);
						}
						else
						{
							g.FillRectangle(brush, plot.X + offset, plot.Bottom - labelSpace - size, barSize, size);
						}
						if (this.ShowValues)
						{
							// The value text goes at the end of a horizontal bar, or one label
							// height above the top of a vertical bar.
							g.DrawString(Value(row, s).ToString(), this.Font, Brushes.Black, horizontal ? plot.X + plot.Width * 0.3f + size : plot.X + offset, horizontal ? plot.Y + offset : plot.Bottom - 2 * labelSpace - size);
						}
					}
				}
				RectangleF labelBox = horizontal
					? new RectangleF(plot.X, plot.Y + c * slot, plot.Width * 0.3f, slot)
					: new RectangleF(plot.X + c * slot, plot.Bottom - labelSpace, slot, labelSpace);
				g.DrawString(label, this.Font, Brushes.Black, labelBox);
			}
		}

		private void DrawPie(Graphics g, Rectangle plot)
		{
			// Only column 1 is charted. Negative values count as zero in both the total and the
			// sweep, so when anything is drawn the slices add up to 360 degrees.
			double total = 0;
			foreach (DataRow row in this.data.Rows)
			{
				total += Math.Max(0, Value(row, 1));
			}
			if (total <= 0)
			{
				return;
			}

			// The pie takes at most half the width, so the legend fits to its right. Example: a
			// plot of 300 by 200 gives a diameter of 150.
			int diameter = Math.Min(plot.Width / 2, plot.Height);
			Rectangle pie = new Rectangle(plot.X, plot.Y, diameter, diameter);
			float start = 0;
			int legendY = plot.Y;
			for (int c = 0; c < this.data.Rows.Count; c++)
			{
				DataRow row = this.data.Rows[c];
				// Example: values 30 and 10 give sweeps of 270 and 90 degrees, each slice starting
				// where the previous one ended.
				float sweep = (float)(Math.Max(0, Value(row, 1)) / total * 360);
				using (Brush brush = new SolidBrush(SeriesColors[c % SeriesColors.Length]))
				{
					g.FillPie(brush, pie, start, sweep);
					g.FillRectangle(brush, pie.Right + 8, legendY + 2, 10, 10);
				}
				g.DrawString(Convert.ToString(row[0]) + (this.ShowValues ? ": " + Value(row, 1) : string.Empty), this.Font, Brushes.Black, pie.Right + 22, legendY);
				legendY += this.Font.Height + 2;
				start += sweep;
			}
		}
	}
}
