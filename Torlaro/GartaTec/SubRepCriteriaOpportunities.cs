/*
 * Lays out a panel with a custom-date selector and an active-status combo box, each with a label.
 * InitializeComponent creates and places these controls, and Dispose releases the designer's
 * component container.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using FindObject;
using Mesa;

namespace GartaTec
{
	public class SubRepCriteriaOpportunities : UserControl
	{
        private System.ComponentModel.IContainer components;
        private Label lblCustom;
        private Label label1;
        private ComboBox cbxActiveStatus;
        private DateSelectorCtrl2 dateCustom;
        public SubRepCriteriaOpportunities()
		{
			// Builds and places the controls; no event handlers are attached.
			InitializeComponent();
		}
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Only the designer container is disposed here; the base call disposes the child
			// controls.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.lblCustom = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.cbxActiveStatus = new System.Windows.Forms.ComboBox();
            this.dateCustom = new Mesa.DateSelectorCtrl2();
            this.SuspendLayout();
            // 
            // lblCustom
            // 
            this.lblCustom.AutoSize = true;
            this.lblCustom.Location = new System.Drawing.Point(219, 51);
            this.lblCustom.Name = "lblCustom";
            this.lblCustom.Size = new System.Drawing.Size(45, 13);
            this.lblCustom.TabIndex = 2;
            this.lblCustom.Text = "Custom:";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(219, 99);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(71, 13);
            this.label1.TabIndex = 12;
            this.label1.Text = "Active status:";
            // 
            // cbxActiveStatus
            // 
            this.cbxActiveStatus.FormattingEnabled = true;
            this.cbxActiveStatus.Location = new System.Drawing.Point(219, 118);
            this.cbxActiveStatus.Name = "cbxActiveStatus";
            this.cbxActiveStatus.Size = new System.Drawing.Size(185, 21);
            this.cbxActiveStatus.TabIndex = 15;
            // 
            // dateCustom
            // 
            this.dateCustom.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.dateCustom.BackColor = System.Drawing.Color.Transparent;
            this.dateCustom.Location = new System.Drawing.Point(219, 71);
            this.dateCustom.Name = "dateCustom";
            this.dateCustom.ShowDateRange = false;
            this.dateCustom.Size = new System.Drawing.Size(185, 21);
            this.dateCustom.TabIndex = 17;
            // 
            // SubRepCriteriaOpportunities
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.dateCustom);
            this.Controls.Add(this.cbxActiveStatus);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.lblCustom);
            this.Name = "SubRepCriteriaOpportunities";
            this.Size = new System.Drawing.Size(466, 270);
            this.ResumeLayout(false);
            this.PerformLayout();

		}

		#endregion
	}
}
