using System;
using System.Drawing;
using System.Windows.Forms;

namespace Mesa
{
    /// <summary>
    /// The splash window SplashManager shows on its own thread while the client connects: the
    /// product name and a line of progress text.
    /// </summary>
    public class Form_Splash : Form
    {
        private readonly Label lblTitle;
        private readonly Label lblMessage;

        public Form_Splash()
        {
            lblTitle = new Label();
            lblTitle.Dock = DockStyle.Top;
            lblTitle.Height = 60;
            lblTitle.Font = new Font(FontFamily.GenericSansSerif, 20f, FontStyle.Bold);
            lblTitle.TextAlign = ContentAlignment.MiddleCenter;
            lblTitle.Text = "Torlaro";

            lblMessage = new Label();
            lblMessage.Dock = DockStyle.Fill;
            lblMessage.TextAlign = ContentAlignment.MiddleCenter;
            lblMessage.Text = "Starting...";

            Controls.Add(lblMessage);
            Controls.Add(lblTitle);
            ClientSize = new Size(360, 120);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            ControlBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            TopMost = true;
            Text = "Torlaro";
        }

        /// <summary>
        /// Shows the progress text; safe to call from any thread.
        /// </summary>
        public void SetMessage(string text)
        {
            if (IsDisposed)
            {
                return;
            }
            if (InvokeRequired)
            {
                BeginInvoke(new Action<string>(SetMessage), text);
                return;
            }
            lblMessage.Text = text;
        }

        /// <summary>
        /// Closes the window on its own thread (called through Invoke).
        /// </summary>
        public void KillMe(object sender, EventArgs e)
        {
            Close();
        }
    }
}
