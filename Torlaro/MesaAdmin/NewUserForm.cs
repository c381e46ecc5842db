/*
 * A dialog that either creates a user or edits an existing user's name, email and, when it is
 * missing, password, through the API object passed to the constructor. The constructor fills the
 * boxes from its arguments and uses the credentials-validation value to show a red notice and to
 * lock or unlock the password boxes. The OK button picks the create path or the update path from
 * UpdateUser. Both paths check the password before the email and stop at the first failure with a
 * message. On success the form writes back NewUser, or UserName and Email, sets DialogResult to OK
 * and closes.
 */
using System;
using System.Windows.Forms;

using Mesa;
using MesaUtilities;

using System.Text.RegularExpressions;
using System.ComponentModel.DataAnnotations;

namespace MesaAdmin
{
	/// <summary>
	/// Summary description for NewUserForm.
	/// </summary>
	public class NewUserForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Every server call goes through this object: the create and update calls, and the reads
		/// of the password-rule settings in IsValidPassword.
		/// </summary>
		Mesa.MesaApiUi _mesaApiUi;

		#region Controls
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.PictureBox pictureUser;
		private Infragistics.Win.UltraWinEditors.UltraTextEditor textboxUserName;
		private Infragistics.Win.UltraWinEditors.UltraTextEditor textboxEmail;
		private Infragistics.Win.UltraWinEditors.UltraTextEditor textboxPassword;
		private Infragistics.Win.UltraWinEditors.UltraTextEditor textboxConfirmPassword;
		private Infragistics.Win.Misc.UltraButton buttonCancel;
		private Infragistics.Win.Misc.UltraButton buttonConfirm;
		private Infragistics.Win.Misc.UltraLabel labelConfirmPassword;
		private Infragistics.Win.Misc.UltraLabel labelPassword;
		private Infragistics.Win.Misc.UltraLabel labelUserName;
		private Infragistics.Win.Misc.UltraLabel labelEmail;
		private System.Windows.Forms.Label userValidationMsg;
		#endregion

		#region Constructors

		/// <summary>
		/// Create a new instance	
		/// </summary>
		public NewUserForm(Mesa.MesaApiUi mesaApiUi, MesaUtilities.UserCredentialsValidation userValidation,System.Guid userId, string userName = "",string email = "", bool updateUser = false)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			_mesaApiUi = mesaApiUi;
            Validation = userValidation;
            UserId = userId;
            UserName = userName;
            Email = email;
            UpdateUser = updateUser;
            // The boxes start with the passed-in name and email. With the default arguments both
            // start empty, as for a brand-new user.
            this.textboxUserName.Text = UserName;
            this.textboxEmail.Text = Email;
            // DuplicateUser and MissingEmail lock the password boxes, so they stay empty.
            // IsValidPassword skips the regex rule for these cases so the empty password does not
            // block the update.
            if (this.Validation == UserCredentialsValidation.DuplicateUser)
            {
                this.userValidationMsg.Visible = true;
                this.userValidationMsg.Text = "There already exists an active user with the same User Name.\r\nPlease choose a different User Name.";
                this.textboxConfirmPassword.ReadOnly = true;
                this.textboxPassword.ReadOnly = true;
                
            }
            else if (this.Validation == UserCredentialsValidation.MissingPassword)
            {
                this.userValidationMsg.Visible = true;
                this.userValidationMsg.Text = "Password has not been set for this user.\r\nPlease update the password.";
                this.textboxConfirmPassword.ReadOnly = false;
                this.textboxPassword.ReadOnly = false;
            }
            else if (this.Validation == UserCredentialsValidation.MissingEmail)
            {
                this.userValidationMsg.Visible = true;
                this.userValidationMsg.Text = "Email has not been set for this user.\r\nPlease update the email.";
                this.textboxConfirmPassword.ReadOnly = true;
                this.textboxPassword.ReadOnly = true;
            }
            else
            {
                // For None, and for any other value not matched above, the notice stays hidden and
                // both password boxes can be edited.
                this.userValidationMsg.Visible = false;
                this.textboxConfirmPassword.ReadOnly = false;
                this.textboxPassword.ReadOnly = false;
            }
		}
		#endregion

        #region Public_Properties
        /// <summary>
        /// Assigned only by the create path, after both server calls succeed. It stays null after
        /// Cancel or in update mode.
        /// </summary>
        public Mesa.User NewUser { get; set; }
		public MesaUtilities.UserCredentialsValidation Validation { get; set; }
		public string UserName { get; set; }
		public string Email { get; set; }
		public bool UpdateUser { get; set; }
		/// <summary>
		/// Read only by the update path. The create path passes Guid.Empty to the server instead.
		/// </summary>
		public Guid UserId { get; set; }
		#endregion


		/// <summary>
		/// The dialog closes with OK after a successful create or update (also when the server
		/// cannot update the e-mail).
		/// </summary>
		private void buttonConfirm_Click_1(object sender, EventArgs e)
        {

            // Create mode ignores UserId. The Validation value matters there only through the
            // regex waiver in IsValidPassword.
            if (!UpdateUser)
            {
                ConfirmUser();
            }
			else
			{
				ValidateAndUpdateUserCredentials();
			}

        }

        void ConfirmUser()
        {
            try
            {
                // The && short-circuits, so the email is checked only after the password passes
                // and only one message is shown at a time. Failing either check makes no server
                // call and leaves the form open.
                if (IsValidPassword() && IsValidEmail())
                {
                    
                    // The password is set in a second call because it needs the RoleId returned by
                    // the create. Only trailing whitespace is trimmed from the email.
                    Mesa.User user = this._mesaApiUi.UsersCreateNew(System.Guid.Empty, this.textboxUserName.Text, this.textboxUserName.Text, "", this.textboxEmail.Text.TrimEnd());
                    string result = this._mesaApiUi.ChangePassword(user.RoleId, this.textboxPassword.Text, this.textboxEmail.Text.TrimEnd());
                    string message = "The User has been created.";
                    // A non-empty ChangePassword result is appended to the success message, e.g.
                    // "The User has been created. <result>".
                    if (!string.IsNullOrEmpty(result))
                    {
                        MesaUtils.ShowInfoMsg(string.Format("{0} {1}", message, result));
                    }
                    else
                    {
                        MesaUtils.ShowInfoMsg(message);
                    }
                    // NewUser is set just before DialogResult OK, so a caller that reads it after
                    // OK gets the created user.
                    this.NewUser = user;
                    this.DialogResult = System.Windows.Forms.DialogResult.OK;
                    this.Close();
                }
            }
            catch (Exception exception)
            {
                // If ChangePassword throws, the user has already been created and the form stays
                // open.
                CustomExceptionHandler.HandleException(exception, showErrorMsg: false, cancelAriseErrorMsgs: true);
            }
        }

		void ValidateAndUpdateUserCredentials()
        {
            // Marks that the name change, and the password change if one was needed, went through.
            // A later failure in the email step can then be reported as a partial success.
            bool userUpdated = false;
            try
            {
                // As in the create path, a failed check shows its message, makes no server call
                // and keeps the form open.
                if (IsValidPassword() && IsValidEmail())
                {
                    //First update the username
                    this._mesaApiUi.ChangeUserName(this.UserId, this.textboxUserName.Text.TrimEnd());
                    // Stores the untrimmed text, while the server received the trimmed name.
                    this.UserName = this.textboxUserName.Text;

                    string result = string.Empty;

                    //if user has no password, change password method will set the password and update the role
                    if (this.Validation == UserCredentialsValidation.MissingPassword)
                    {
                        // A typed password is sent only for MissingPassword. For other validations
                        // it is checked but never saved.
                        result = this._mesaApiUi.ChangePassword(this.UserId, this.textboxPassword.Text, this.textboxEmail.Text.TrimEnd());
                    }

                    userUpdated = true;

                    //Second update the email
                    this._mesaApiUi.ChangeUserEmail(this.UserId, this.textboxEmail.Text.TrimEnd());
                    // Like UserName, Email keeps the untrimmed box text.
                    this.Email = this.textboxEmail.Text;

                    // The update path shows no generic success message. A message appears only
                    // when ChangePassword returned text.
                    if (!string.IsNullOrEmpty(result))
                    {
                        MesaUtils.ShowInfoMsg(result);
                    }
                    this.DialogResult = System.Windows.Forms.DialogResult.OK;
                    this.Close();
                }
            }
            catch (Exception exception)
            {
                // The unsupported server is recognised only by the exception text. Email keeps its
                // old value in this case.
                if (userUpdated && exception.Message.Contains("Server request method") && exception.Message.Contains("is not supported yet!"))
                {
                    MesaUtilities.MesaUtils.ShowInfoMsg("The User has been updated. However, the connected server cannot perform email updates at this time.");
                    this.DialogResult = System.Windows.Forms.DialogResult.OK;
                    this.Close();
                }
                else
                {
                    // Any other failure, including one from ChangeUserName or ChangePassword, goes
                    // to the shared handler and the form stays open. Calls that ran before the
                    // failure may already have taken effect on the server.
                    CustomExceptionHandler.HandleException(exception, showErrorMsg: false, cancelAriseErrorMsgs: true);
                }
            }
        }
        

        /// <summary>
        /// Returns false right after showing one message. Mismatched boxes are reported before any
        /// rule check, and both server settings are read again on every call.
        /// </summary>
        bool IsValidPassword()
        {
            //Check if password and confirm password match
            if (!MesaUtilsBase.StringsAreEqual(this.textboxPassword.Text, this.textboxConfirmPassword.Text))
            {
                MesaUtils.ShowInfoMsg("Please check that your passwords match and try again.");
                return false;
            }

            //Check if the password follows password validation regex
            string passwordValidationRegex = this._mesaApiUi.GetServerSetting("PasswordValidationRegex");
            string passwordValidationRequirements = this._mesaApiUi.GetServerSetting("PasswordValidationDescription");

            //Remove html tags from requirements message , these tags are used for formatting. Replace them with a new line.
            passwordValidationRequirements = Regex.Replace(passwordValidationRequirements, @"<.*?>", "\n");

            // An empty or missing regex setting means only the match check above applies.
            if (!string.IsNullOrEmpty(passwordValidationRegex))
            {
                // IsMatch succeeds on a match anywhere in the password unless the server pattern
                // is anchored.
                if (!Regex.IsMatch(this.textboxPassword.Text, passwordValidationRegex))
                {
                    //validate only when the password is missing or there is no credentials issue
                    if(this.Validation == UserCredentialsValidation.MissingPassword || this.Validation == UserCredentialsValidation.None)
                    {
                        MesaUtils.ShowInfoMsg("Password does not match following requirements. " + passwordValidationRequirements);
                        return false;
                    }
                }
            }

            // Reached when the boxes match and the pattern passes, is not set, or is waived.
            return true;
        }

        bool IsValidEmail()
        {
            // Checked separately so an empty field gets its own message.
            if (string.IsNullOrEmpty(this.textboxEmail.Text))
            {
                MesaUtils.ShowInfoMsg("Please provide an email.");
                return false;
            }

            // Checks the address format only.
            if (!new EmailAddressAttribute().IsValid(this.textboxEmail.Text))
            {
                MesaUtils.ShowInfoMsg("Please provide a valid email for the user.");
                return false;
            }

            return true;
        }

		#region Windows Form Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Only a call from Dispose(), with disposing true, releases the other managed objects
			// before the base class cleans up.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer layout. AcceptButton makes Enter run the confirm handler, and CancelButton
		/// makes Esc close the form with Cancel without any handler. labelUserName and labelEmail
		/// share one Appearance object, so changing it restyles both labels.
		/// </summary>
		private void InitializeComponent()
		{
			Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NewUserForm));
			this.buttonCancel = new Infragistics.Win.Misc.UltraButton();
			this.pictureUser = new System.Windows.Forms.PictureBox();
			this.buttonConfirm = new Infragistics.Win.Misc.UltraButton();
			this.textboxUserName = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
			this.textboxEmail = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
			this.textboxPassword = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
			this.labelConfirmPassword = new Infragistics.Win.Misc.UltraLabel();
			this.textboxConfirmPassword = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
			this.labelPassword = new Infragistics.Win.Misc.UltraLabel();
			this.labelUserName = new Infragistics.Win.Misc.UltraLabel();
			this.labelEmail = new Infragistics.Win.Misc.UltraLabel();
			this.userValidationMsg = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.pictureUser)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.textboxUserName)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.textboxEmail)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.textboxPassword)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.textboxConfirmPassword)).BeginInit();
			this.SuspendLayout();
			// 
			// pictureUser
			// 
			this.pictureUser.Image = global::MesaAdmin.Properties.Resources.user_32;
			this.pictureUser.Location = new System.Drawing.Point(13, 15);
			this.pictureUser.Name = "pictureUser";
			this.pictureUser.Size = new System.Drawing.Size(32, 32);
			this.pictureUser.TabIndex = 18;
			this.pictureUser.TabStop = false;
			// 
			// labelUserName
			// 
			appearance3.BackColor = System.Drawing.Color.Transparent;
			appearance3.TextVAlignAsString = "Middle";
			this.labelUserName.Appearance = appearance3;
			this.labelUserName.Location = new System.Drawing.Point(70, 13);
			this.labelUserName.Name = "labelUserName";
			this.labelUserName.Size = new System.Drawing.Size(110, 23);
			this.labelUserName.TabIndex = 19;
			this.labelUserName.Text = "User name:";
			// 
			// textboxUserName
			// 
			this.textboxUserName.Location = new System.Drawing.Point(210, 16);
			this.textboxUserName.Name = "textboxUserName";
			this.textboxUserName.Size = new System.Drawing.Size(201, 21);
			this.textboxUserName.TabIndex = 20;
			// 
			// labelEmail
			// 
			appearance3.BackColor = System.Drawing.Color.Transparent;
			appearance3.TextVAlignAsString = "Middle";
			this.labelEmail.Appearance = appearance3;
			this.labelEmail.Location = new System.Drawing.Point(70, 40);
			this.labelEmail.Name = "labelEmail";
			this.labelEmail.Size = new System.Drawing.Size(110, 23);
			this.labelEmail.TabIndex = 19;
			this.labelEmail.Text = "Email:";
			// 
			// textboxEmail
			// 
			this.textboxEmail.Location = new System.Drawing.Point(210, 42);
			this.textboxEmail.Name = "textboxEmail";
			this.textboxEmail.Size = new System.Drawing.Size(201, 21);
			this.textboxEmail.TabIndex = 20;
			// 
			// labelPassword
			// 
			appearance2.BackColor = System.Drawing.Color.Transparent;
			appearance2.TextVAlignAsString = "Middle";
			this.labelPassword.Appearance = appearance2;
			this.labelPassword.Location = new System.Drawing.Point(70, 67);
			this.labelPassword.Name = "labelPassword";
			this.labelPassword.Size = new System.Drawing.Size(110, 23);
			this.labelPassword.TabIndex = 21;
			this.labelPassword.Text = "Password:";
			// 
			// textboxPassword
			// 
			this.textboxPassword.Location = new System.Drawing.Point(210, 68);
			this.textboxPassword.Name = "textboxPassword";
			this.textboxPassword.PasswordChar = '*';
			this.textboxPassword.Size = new System.Drawing.Size(201, 21);
			this.textboxPassword.TabIndex = 22;
			// 
			// labelConfirmPassword
			// 
			appearance1.BackColor = System.Drawing.Color.Transparent;
			appearance1.TextVAlignAsString = "Middle";
			this.labelConfirmPassword.Appearance = appearance1;
			this.labelConfirmPassword.Location = new System.Drawing.Point(70, 94);
			this.labelConfirmPassword.Name = "labelConfirmPassword";
			this.labelConfirmPassword.Size = new System.Drawing.Size(110, 23);
			this.labelConfirmPassword.TabIndex = 23;
			this.labelConfirmPassword.Text = "Confirm password:";
			// 
			// textboxConfirmPassword
			// 
			this.textboxConfirmPassword.Location = new System.Drawing.Point(210, 95);
			this.textboxConfirmPassword.Name = "textboxConfirmPassword";
			this.textboxConfirmPassword.PasswordChar = '*';
			this.textboxConfirmPassword.Size = new System.Drawing.Size(201, 21);
			this.textboxConfirmPassword.TabIndex = 24;
			// 
			// buttonConfirm
			// 
			this.buttonConfirm.Location = new System.Drawing.Point(210, 122);
			this.buttonConfirm.Name = "buttonConfirm";
			this.buttonConfirm.Size = new System.Drawing.Size(102, 23);
			this.buttonConfirm.TabIndex = 25;
			this.buttonConfirm.Text = "&Ok";
			this.buttonConfirm.Click += new System.EventHandler(this.buttonConfirm_Click_1);
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(318, 122);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(93, 23);
			this.buttonCancel.TabIndex = 26;
			this.buttonCancel.Text = "&Cancel";
			// 
			// userValidationMsg
			// 
			this.userValidationMsg.AutoSize = true;
			this.userValidationMsg.ForeColor = System.Drawing.Color.Red;
			this.userValidationMsg.Location = new System.Drawing.Point(10, 129);
			this.userValidationMsg.Name = "userValidationMsg";
			this.userValidationMsg.Size = new System.Drawing.Size(35, 13);
			this.userValidationMsg.TabIndex = 27;
			this.userValidationMsg.Text = "label1";
			this.userValidationMsg.Visible = false;
			// 
			// NewUserForm
			// 
			this.AcceptButton = this.buttonConfirm;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(447, 160);
			this.Controls.Add(this.pictureUser);
			this.Controls.Add(this.buttonConfirm);
			this.Controls.Add(this.textboxUserName);
			this.Controls.Add(this.textboxEmail);
			this.Controls.Add(this.textboxPassword);
			this.Controls.Add(this.labelConfirmPassword);
			this.Controls.Add(this.textboxConfirmPassword);
			this.Controls.Add(this.labelPassword);
			this.Controls.Add(this.labelUserName);
			this.Controls.Add(this.labelEmail);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.userValidationMsg);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "NewUserForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "New User";
			((System.ComponentModel.ISupportInitialize)(this.pictureUser)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.textboxUserName)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.textboxEmail)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.textboxPassword)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.textboxConfirmPassword)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
        
	}
}
