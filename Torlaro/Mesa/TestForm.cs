/*
 * Fixed-size dialog titled "Calendar Options" that holds a single list view in details mode, with
 * its columns resized to fit. It stores the API object passed to its constructor.
 */
using MesaApi;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Mesa
{
    public class TestForm : Form
    {
        MesaApiUi _mesaApiUi;

        public TestForm(MesaApiUi mesaApiUi)
        {
            // The designer controls are created before the API object is stored.
            InitializeComponent();
            _mesaApiUi = mesaApiUi;
        }

        private void TestForm_Load(object sender, EventArgs e)
        {
        }

        #region Designer

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.ultraListView1 = new Infragistics.Win.UltraWinListView.UltraListView();
            ((System.ComponentModel.ISupportInitialize)(this.ultraListView1)).BeginInit();
            this.SuspendLayout();
            // 
            // ultraListView1
            // 
            this.ultraListView1.Location = new System.Drawing.Point(299, 256);
            this.ultraListView1.Name = "ultraListView1";
            this.ultraListView1.Size = new System.Drawing.Size(121, 97);
            this.ultraListView1.TabIndex = 0;
            this.ultraListView1.Text = "ultraListView1";
            this.ultraListView1.View = Infragistics.Win.UltraWinListView.UltraListViewStyle.Details;
            this.ultraListView1.ViewSettingsDetails.AutoFitColumns = Infragistics.Win.UltraWinListView.AutoFitColumns.ResizeAllColumns;
            // 
            // TestForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(749, 475);
            this.Controls.Add(this.ultraListView1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(469, 395);
            this.Name = "TestForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Calendar Options";
            this.Load += new System.EventHandler(this.TestForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.ultraListView1)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        #endregion

        /// <summary>
        /// Created by the designer as a details-mode list placed at a fixed position in the dialog.
        /// </summary>
        private Infragistics.Win.UltraWinListView.UltraListView ultraListView1;
        private System.ComponentModel.IContainer components;
    }
}
