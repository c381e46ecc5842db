/*
 * Runs a single sign-on logout when the form loads and closes itself afterwards. SSOLogoutAsync
 * treats a non-empty message from the Auth0 helper's LogoutAsync as a failure. On failure it
 * reports the message, stores its text for ErrorMessage and HasError, and returns false. An empty
 * message returns true.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Auth0API;

namespace Mesa
{
    public class SSOLogoutForm : Form
    {
        #region Private Variables

        private string _errorMessage;
        private IContainer components;
        private Infragistics.Win.Misc.UltraLabel ultraLabel1;

        #endregion Private Variables

        #region Public Properties

        public string ErrorMessage
        {
            get
            {
                if (!string.IsNullOrEmpty(_errorMessage))
                    return _errorMessage;
                return string.Empty;
            }
        }

        public bool HasError
        {
            get { return !string.IsNullOrEmpty(ErrorMessage); }
        }

        #endregion Public Properties

        #region Constructors

        public SSOLogoutForm()
        {
            InitializeComponent();
        }

        #endregion Constructors

        #region Events

        /// <summary>
        /// The boolean result is discarded here, so callers read HasError after the form closes.
        /// </summary>
        private async void SSOLogoutForm_Load(object sender, EventArgs e)
        {
            await SSOLogoutAsync();
            Close();
        }

        #endregion Events

        #region Public Methods

        /// <summary>
        /// Being public, it can also be awaited without showing the form, and the returned flag and
        /// _errorMessage then carry the result.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> SSOLogoutAsync()
        {
            try
            {
                var errMsg = await new Auth0APIHelper().LogoutAsync();
                if (!string.IsNullOrEmpty(errMsg))
                    throw new Exception(errMsg);
                return true;
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex);
                // Set only on failure and never reset, so a later successful call leaves an
                // earlier error in place.
                _errorMessage = ex.Message;
            }

            return false;
        }
        #endregion Public Methods

        #region Windows Form Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SSOLogoutForm));
            this.ultraLabel1 = new Infragistics.Win.Misc.UltraLabel();
            this.SuspendLayout();
            // 
            // ultraLabel1
            // 
            appearance1.BackColor = System.Drawing.SystemColors.Control;
            appearance1.BackColorAlpha = Infragistics.Win.Alpha.Transparent;
            appearance1.BorderAlpha = Infragistics.Win.Alpha.Transparent;
            appearance1.ForegroundAlpha = Infragistics.Win.Alpha.Opaque;
            appearance1.TextHAlignAsString = "Left";
            appearance1.TextVAlignAsString = "Middle";
            this.ultraLabel1.Appearance = appearance1;
            this.ultraLabel1.BorderStyleInner = Infragistics.Win.UIElementBorderStyle.Etched;
            this.ultraLabel1.Location = new System.Drawing.Point(12, 12);
            this.ultraLabel1.Name = "Message";
            this.ultraLabel1.Size = new System.Drawing.Size(400, 60);
            this.ultraLabel1.TabIndex = 3;
            this.ultraLabel1.Text = "This window will close automatically when logout is complete...";
            // 
            // SSOLogoutForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(420, 80);
            this.Name = "SSOLogoutForm";
            this.Text = "Logout";
            this.Load += new EventHandler(this.SSOLogoutForm_Load);
            this.ControlBox = false;
            this.Controls.Add(this.ultraLabel1);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.SizeGripStyle = SizeGripStyle.Show;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion Windows Form Designer generated code
    }
}
