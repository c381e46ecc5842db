/*
 * Draws the SplitContainer's splitter bar itself: a control-coloured fill with a light line along
 * its top row and a dark line along its bottom row. Nothing is drawn while Panel2 is collapsed or
 * while SuspentResizeBarPaint is set.
 */
using System.Drawing;
using System.Windows.Forms;

using Infragistics.Win;
using Infragistics.Win.UltraWinListView;


namespace Mesa
{
	public class CBSplitContainer : SplitContainer
	{
		bool _suspendResizeBarPaint;

		public CBSplitContainer()
		{
			// With UserPaint on, OnPaint below does the drawing, double buffered, and ResizeRedraw
			// repaints the whole control on every resize.
			this.SetStyle(ControlStyles.AllPaintingInWmPaint, true); 
			this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true); 
			this.SetStyle(ControlStyles.UserPaint, true);
			this.SetStyle(ControlStyles.ResizeRedraw, true);
		}

		[System.Diagnostics.DebuggerStepThrough]
		protected override void OnPaint(PaintEventArgs e)
		{
			if (this.Panel2Collapsed == false)
			{
				if (_suspendResizeBarPaint == false)
				{
					//Fill the resize rectangle
					e.Graphics.FillRectangle(SystemBrushes.Control, this.SplitterRectangle);

					// draw first line
					e.Graphics.DrawLine(System.Drawing.SystemPens.ControlLight,
						new Point(this.SplitterRectangle.X, this.SplitterRectangle.Y),
						new Point(this.SplitterRectangle.Width, this.SplitterRectangle.Y));

					// draw bottom line
					int secondLine = this.SplitterRectangle.Y + this.SplitterRectangle.Height - 1;
					// secondLine is the last pixel row inside the splitter: Y 100 and Height 4
					// give 103.
					e.Graphics.DrawLine(System.Drawing.SystemPens.ControlDark,
						new Point(this.SplitterRectangle.X, secondLine),
						new Point(this.SplitterRectangle.Width, secondLine));
				}
			}
		}

		public bool SuspentResizeBarPaint
		{
			get
			{
				return _suspendResizeBarPaint;
			}
			set
			{
				_suspendResizeBarPaint = value;
			}
		}

		/// <summary>
		/// Base is not called, so handlers attached to KeyUp are not raised by this control.
		/// </summary>
		protected override void OnKeyUp(KeyEventArgs e)
		{
			// Ignore key up
		}
	}
}
