namespace Mesa
{
    partial class ItemExplorerCtrl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel panelBottom;
        private MesaUI.CBTabStripControl cbTabStripControl;
        private Infragistics.Win.UltraWinEditors.UltraPictureBox picExpand;
        private Infragistics.Win.UltraWinEditors.UltraPictureBox picCollapse;
        private System.Windows.Forms.ImageList imageList;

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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ItemExplorerCtrl));
            this.panelBottom = new System.Windows.Forms.Panel();
            this.picExpand = new Infragistics.Win.UltraWinEditors.UltraPictureBox();
            this.picCollapse = new Infragistics.Win.UltraWinEditors.UltraPictureBox();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.cbTabStripControl = new MesaUI.CBTabStripControl();
            this.SuspendLayout();
            // 
            // panelBottom
            // 
            this.panelBottom.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelBottom.Location = new System.Drawing.Point(0, 30);
            this.panelBottom.Name = "panelBottom";
            this.panelBottom.Size = new System.Drawing.Size(531, 235);
            this.panelBottom.TabIndex = 2;
            // 
            // picExpand
            // 
            this.picExpand.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.picExpand.BorderShadowColor = System.Drawing.Color.Empty;
            this.picExpand.DefaultImage = global::Mesa.Properties.Resources.ExpandN;
            this.picExpand.Location = new System.Drawing.Point(506, 2);
            this.picExpand.Name = "picExpand";
            this.picExpand.Size = new System.Drawing.Size(19, 19);
            this.picExpand.TabIndex = 4;
            this.picExpand.MouseLeave += new System.EventHandler(this.OnButtonMouseLeave);
            this.picExpand.MouseEnter += new System.EventHandler(this.OnButtonMouseEnter);
            // 
            // picCollapse
            // 
            this.picCollapse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.picCollapse.BorderShadowColor = System.Drawing.Color.Empty;
            this.picCollapse.DefaultImage = global::Mesa.Properties.Resources.CollapseN;
            this.picCollapse.Location = new System.Drawing.Point(506, 2);
            this.picCollapse.Name = "picCollapse";
            this.picCollapse.Size = new System.Drawing.Size(19, 19);
            this.picCollapse.TabIndex = 5;
            this.picCollapse.MouseLeave += new System.EventHandler(this.OnButtonMouseLeave);
            this.picCollapse.MouseEnter += new System.EventHandler(this.OnButtonMouseEnter);
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList.Images.SetKeyName(0, "SearchView.gif");
            this.imageList.Images.SetKeyName(1, "CustomViews.gif");
            this.imageList.Images.SetKeyName(2, "History_16x16.gif");
            // 
            // cbTabStripControl
            // 
            this.cbTabStripControl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cbTabStripControl.HorizonalButtonSpace = 0;
            this.cbTabStripControl.Location = new System.Drawing.Point(3, 3);
            this.cbTabStripControl.Name = "cbTabStripControl";
            this.cbTabStripControl.SelectedIndex = 0;
            this.cbTabStripControl.SelectedTab = null;
            this.cbTabStripControl.Size = new System.Drawing.Size(528, 28);
            this.cbTabStripControl.TabHeaderHeight = 20;
            this.cbTabStripControl.TabIndex = 3;
            this.cbTabStripControl.SelectedTabChanged += new System.EventHandler(this.OnSelectedTabChanged);
            // 
            // ItemExplorerCtrl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.picExpand);
            this.Controls.Add(this.picCollapse);
            this.Controls.Add(this.cbTabStripControl);
            this.Controls.Add(this.panelBottom);
            this.Name = "ItemExplorerCtrl";
            this.Size = new System.Drawing.Size(531, 265);
            this.Load += new System.EventHandler(this.OnLoad);
            this.Layout += new System.Windows.Forms.LayoutEventHandler(this.OnLayout);
            this.Resize += new System.EventHandler(this.OnResize);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
