/*
 * Runs a single sign-on login as soon as the form loads, then closes itself and leaves the outcome
 * for the caller to read. The load handler awaits the Auth0 helper's login for the organization ID
 * passed to the constructor and stores the returned profile. It turns a missing profile, or a
 * profile that carries an error, into an exception. ErrorMessage then reports, in order, a stored
 * handler error, a missing profile, or the profile's own error. HasError is true whenever any of
 * these is non-empty.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Auth0API;

namespace Mesa
{
    public class SSOLoginForm : Form
    {
        #region Private Variables

        private string _errorMessage;
        private MesaUtilities.SSOUserProfile _userProfile;
        private IContainer components;
        private Infragistics.Win.Misc.UltraLabel ultraLabel1;

        #endregion Private Variables

        #region Private Properties

        /// <summary>
        /// Stays null with the parameterless constructor, and then SSOLogin never calls the helper
        /// and returns null.
        /// </summary>
        private string _auth0OrganizationID { get; set; }

        #endregion Private Properties

        #region Public Properties

        public MesaUtilities.SSOUserProfile UserProfile
        {
            get { return _userProfile; }
        }

        /// <summary>
        /// A cancelled login still reads as an error here: the cancel path stores nothing, so the
        /// null or failed profile supplies the message.
        /// </summary>
        public string ErrorMessage
        {
            get
            {
                if (!string.IsNullOrEmpty(_errorMessage))
                    return _errorMessage;
                if (UserProfile == null)
                    return "User profile has not been loaded";
                if (!string.IsNullOrEmpty(UserProfile.ErrorMessage))
                    return UserProfile.ErrorMessage;
                return string.Empty;
            }
        }

        public bool HasError
        {
            get { return !string.IsNullOrEmpty(ErrorMessage); }
        }

        #endregion Public Properties

        #region Constructors

        public SSOLoginForm()
        {
            _userProfile = null;
            InitializeComponent();
        }

        public SSOLoginForm(string orgID)
        {
            _userProfile = null;
            _auth0OrganizationID = orgID;
            InitializeComponent();
        }

        #endregion Constructors

        #region Events

        private async void SSOLoginForm_Load(object sender, EventArgs e)
        {
            try
            {
                var p = await SSOLogin();
                _userProfile = p;
                // The profile is stored before this check, so a profile that carries an error can
                // still be read through UserProfile.
                if (p == null || !string.IsNullOrEmpty(p.ErrorMessage))
                    throw new Exception(p != null ? p.ErrorMessage : "User profile has not been loaded");
            }
            catch (Exception ex)
            {
                // Messages that start with UserCancel are treated as a cancel: they are neither
                // reported nor stored in _errorMessage.
                if (!ex.Message.StartsWith("UserCancel"))
                {
                    // This organization error is reported with a friendlier message wrapped in a
                    // DoNotLogException, but _errorMessage still keeps the raw text.
                    if (ex.Message.Contains("invalid_request: parameter organization is invalid"))
                    {
                        CustomExceptionHandler.HandleException(
                            new MesaUtilities.DoNotLogException(
                                "Login failed because of an invalid authorization key. If you continue to get this message, please contact Torlaro Support.",
                                ex));
                    }
                    else
                    {
                        CustomExceptionHandler.HandleException(ex);
                    }

                    _errorMessage = ex.Message;
                }
            }

            // Reached on success, failure and cancel alike, so the form always closes once loading
            // finishes.
            Close();
        }

        #endregion Events

        #region Private Methods

        private async System.Threading.Tasks.Task<MesaUtilities.SSOUserProfile> SSOLogin()
        {
            var auth0 = new Auth0APIHelper();

            MesaUtilities.SSOUserProfile p = null;
            if (!string.IsNullOrEmpty(_auth0OrganizationID))
                p = await auth0.LoginAsync(_auth0OrganizationID);
            return p;
        }
        #endregion Private Methods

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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SSOLoginForm));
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
            this.ultraLabel1.Text = "Please authenticate in the following window. This window will close automatically when login is complete.";
            // 
            // SSOLoginForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(420, 80);
            this.Name = "SSOLoginForm";
            this.Text = "Login";
            this.Load += new EventHandler(this.SSOLoginForm_Load);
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
