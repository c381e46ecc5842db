/*
 * A small fixed dialog with a static message and a marquee bar, which animates without a measured
 * value; with ControlBox off, its title bar has no close button.
 */
using System.Drawing;
using System.Windows.Forms;

namespace DormeNo
{
    /// <summary>
    /// Shown while the add-in logs in on a background worker; the helper closes it when the login
    /// has finished.
    /// </summary>
    public class LoggingProgress : Form
    {
        private Label lblMessage;
        private ProgressBar progressBar;

        public LoggingProgress()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.lblMessage = new System.Windows.Forms.Label();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.SuspendLayout();
            // 
            // lblMessage
            // 
            this.lblMessage.Location = new System.Drawing.Point(12, 12);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new System.Drawing.Size(280, 20);
            this.lblMessage.Text = "Logging in to the Torlaro server...";
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(12, 38);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(280, 18);
            this.progressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            // 
            // LoggingProgress
            // 
            this.ClientSize = new System.Drawing.Size(304, 68);
            this.Controls.Add(this.lblMessage);
            this.Controls.Add(this.progressBar);
            this.ControlBox = false;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "LoggingProgress";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Torlaro";
            this.ResumeLayout(false);
        }
    }
}
