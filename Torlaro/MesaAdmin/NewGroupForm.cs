/*
 * A dialog that asks for a group name and creates the group through the API object given to its
 * constructor. Confirm reads the text box and rejects an empty name with a message. Otherwise it
 * calls UsersCreateNewGroup, stores the result in Group, sets DialogResult to OK and closes.
 * Cancel closes without setting DialogResult. Any exception during creation goes to the custom
 * handler, and the form stays open.
 */
using System;
using System.Windows.Forms;

using Mesa;

namespace MesaAdmin
{
    public class NewGroupForm : System.Windows.Forms.Form
    {

        #region Local_variables
        /// <summary>
        /// Only used on confirm, to create the group.
        /// </summary>
        Mesa.MesaApiUi _mesaApiUi;
        #endregion

        #region Controls
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label groupname;
        private System.Windows.Forms.TextBox groupNameTextBox;
        private System.Windows.Forms.Button buttonConfirm;
        private System.Windows.Forms.Button buttonCancel;
        #endregion

        #region Public_Properties
        /// <summary>
        /// Assigned only after a successful creation, so it stays null if the user cancels or
        /// creation throws.
        /// </summary>
        public Mesa.Group Group { get; set; }

        /// <summary>
        /// Keeps the last text read on confirm, even when that text was empty or creation failed.
        /// </summary>
        public string GroupName { get; set; }
        #endregion

        #region Constructor
        public NewGroupForm (Mesa.MesaApiUi mesaApiUi)
        {
            InitializeComponent();
            _mesaApiUi = mesaApiUi;
        }
        #endregion

        #region Events
        /// <summary>
        ///  Saves the group name and closes the form
        /// </summary>
        void buttonConfirm_Click(object sender, EventArgs e)
        {
            try
            {
                GroupName = this.groupNameTextBox.Text;

                // Only the exact empty string is rejected, so a name of spaces is passed to the
                // API.
                if (this.GroupName == string.Empty)
                {
                    MesaUtilities.MesaUtils.ShowInfoMsg("The Group name cannot be empty");
                }
                else
                {
                    Group group = this._mesaApiUi.UsersCreateNewGroup(this.GroupName);
                    this.Group = group;
                    MesaUtilities.MesaUtils.ShowInfoMsg("The Group has been created.");
                    // Setting OK before closing lets the caller tell a created group from a
                    // cancel.
                    this.DialogResult = System.Windows.Forms.DialogResult.OK;
                    this.Close();
                }
            }
            catch (Exception exception)
            {
                // The form is not closed here, so the user can edit the name and try again.
                CustomExceptionHandler.HandleException(exception, showErrorMsg: false, cancelAriseErrorMsgs: true);
            }


        }

        /// <summary>
        ///  Cancel's the operation and closes the form
        /// </summary>
        void buttonCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }
        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                // components is never assigned in this class, so in practice only the base
                // disposal runs.
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NewGroupForm));
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.groupname = new System.Windows.Forms.Label();
            this.groupNameTextBox = new System.Windows.Forms.TextBox();
            this.buttonConfirm = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::MesaAdmin.Properties.Resources.group_32;
            this.pictureBox1.Location = new System.Drawing.Point(12, 12);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(35, 32);
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            // 
            // groupname
            // 
            this.groupname.AutoSize = true;
            this.groupname.Location = new System.Drawing.Point(66, 31);
            this.groupname.Name = "groupname";
            this.groupname.Size = new System.Drawing.Size(70, 13);
            this.groupname.TabIndex = 1;
            this.groupname.Text = "Group Name:";
            // 
            // groupNameTextBox
            // 
            this.groupNameTextBox.Location = new System.Drawing.Point(160, 28);
            this.groupNameTextBox.Name = "groupNameTextBox";
            this.groupNameTextBox.Size = new System.Drawing.Size(237, 20);
            this.groupNameTextBox.TabIndex = 2;
            // 
            // buttonConfirm
            // 
            this.buttonConfirm.Location = new System.Drawing.Point(160, 79);
            this.buttonConfirm.Name = "buttonConfirm";
            this.buttonConfirm.Size = new System.Drawing.Size(120, 23);
            this.buttonConfirm.TabIndex = 3;
            this.buttonConfirm.Text = "Ok";
            this.buttonConfirm.UseVisualStyleBackColor = true;
            this.buttonConfirm.Click += new System.EventHandler(this.buttonConfirm_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new System.Drawing.Point(286, 79);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(111, 23);
            this.buttonCancel.TabIndex = 4;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // NewGroupForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(428, 119);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonConfirm);
            this.Controls.Add(this.groupNameTextBox);
            this.Controls.Add(this.groupname);
            this.Controls.Add(this.pictureBox1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Name = "NewGroupForm";
            this.Text = "NewGroupForm";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

    }
}
