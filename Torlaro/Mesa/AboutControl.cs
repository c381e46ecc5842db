/*
 * Displays the fields of an AboutInfo as one multi-line label above an optional product link.
 * Setting AboutInfo rebuilds the label text, and a null value shows a not-connected message.
 */
using System;
using System.Windows.Forms;

namespace Mesa
{
	/// <summary>
	/// Shows an AboutInfo (version, server, user, connection) as label rows.
	/// </summary>
	public class AboutControl : UserControl
	{
		private readonly Label _text = new Label { Dock = DockStyle.Fill };
		private readonly LinkLabel _link = new LinkLabel { Dock = DockStyle.Bottom, Text = "Torlaro" };
		private AboutInfo _aboutInfo;

		public AboutControl()
		{
			// The Fill label is added before the Bottom link. Docking lays out the later-added
			// control first, so the link takes the bottom strip and the label fills the rest.
			Controls.Add(_text);
			Controls.Add(_link);
		}

		/// <summary>Whether the product link shows under the information.</summary>
		public bool ShowLink
		{
			get { return _link.Visible; }
			set { _link.Visible = value; }
		}

		public AboutInfo AboutInfo
		{
			get { return _aboutInfo; }
			set
			{
				_aboutInfo = value;
				_text.Text = value == null ? "Not connected." : string.Join(Environment.NewLine, new[]
				{
					"Version: " + value.Version,
					"Build date: " + value.BuildDate.ToShortDateString(),
					"Server: " + value.Server,
					"Instance: " + value.Instance,
					"Location: " + value.Location,
					"Login: " + value.LoginName + (value.ReadOnly ? " (read only)" : string.Empty),
					"Connection: " + value.ConnectionType,
					"SSL: " + value.SSLSeal
				});
			}
		}
	}
}
