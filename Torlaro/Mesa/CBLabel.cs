/*
 * Extends a Windows Forms label with an optional one-pixel solid border, drawn after the normal
 * label painting, and with a tooltip that is created on first need and attached only while
 * ShowTooltip is set and the tooltip text is non-empty; the label disposes that tooltip with
 * itself.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Mesa
{
	/// <summary>
	/// The program's label: a Windows Forms label that can draw a one-pixel border in its own
	/// colour and show a tooltip.
	/// </summary>
	public class CBLabel : System.Windows.Forms.Label
	{
		private bool _border;
		private Color _borderColor = Color.Empty;
		private bool _showTooltip;
		private string _toolTipText;
		private ToolTip _toolTip;

		[DefaultValue(false)]
		public bool Border
		{
			get { return _border; }
			set { _border = value; Invalidate(); }
		}

		public Color BorderColor
		{
			get { return _borderColor; }
			set { _borderColor = value; Invalidate(); }
		}

		[DefaultValue(false)]
		public bool ShowTooltip
		{
			get { return _showTooltip; }
			set { _showTooltip = value; UpdateToolTip(); }
		}

		[DefaultValue(null)]
		public string ToolTipText
		{
			get { return _toolTipText; }
			set { _toolTipText = value; UpdateToolTip(); }
		}

		/// <summary>
		/// Both setters call this, so ShowTooltip and ToolTipText may be set in either order;
		/// switching off only detaches the text and keeps the ToolTip instance for reuse.
		/// </summary>
		private void UpdateToolTip()
		{
			if (_showTooltip && !string.IsNullOrEmpty(_toolTipText))
			{
				if (_toolTip == null) _toolTip = new ToolTip();
				_toolTip.SetToolTip(this, _toolTipText);
			}
			else if (_toolTip != null)
			{
				_toolTip.SetToolTip(this, null);
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			// A BorderColor left at Color.Empty falls back to ForeColor.
			if (_border)
				ControlPaint.DrawBorder(e.Graphics, ClientRectangle, _borderColor.IsEmpty ? ForeColor : _borderColor, ButtonBorderStyle.Solid);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && _toolTip != null)
			{
				_toolTip.Dispose();
				_toolTip = null;
			}
			base.Dispose(disposing);
		}
	}
}
