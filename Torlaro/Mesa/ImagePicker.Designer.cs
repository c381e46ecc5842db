using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Infragistics.Shared;
using Infragistics.Win;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinListView;
using Infragistics.Win.UltraWinToolbars;

namespace Mesa
{
    /// <summary>
	/// Summary description for ImagePicker.
	/// </summary>
	public class ImagePicker : System.Windows.Forms.Form
	{
        private int objectType;
        private System.Reflection.Assembly curAssembly;
        /// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
        private Infragistics.Win.Misc.UltraLabel ultraLabel1;
        private Infragistics.Win.Misc.UltraButton btnCancel;
        private Infragistics.Win.Misc.UltraButton btnOK;
        private Infragistics.Win.UltraWinListView.UltraListView lvIcons;
        private Infragistics.Win.Misc.UltraButton btnReset;

        /// <summary>
        /// Gets and sets the Module Id of the selected image
        /// </summary>
        public string ImageId
        {
            set
            {
                this.imageId = value;
                this.SelectImageId();
            }
            get
            {
                return this.GetSelectedImageId();
            }
        }

        /// <summary>
        /// The type of object the picker is set for
        /// </summary>
        /// <value></value>
        public int ObjectType
        {
            get
            {
                return this.objectType;
            }
            set
            {
                this.objectType = value;
                this.btnReset.Enabled = (this.objectType > 0);
            }
        }

        /// <summary>
        /// Default Constructor
        /// </summary>
        public ImagePicker()
            : this(0)
		{
		}

        private string imageId = string.Empty;

        /// <summary>
        /// Initializes a new class instance
        /// </summary>
        /// <param name="objectType">Type of dialog to show icons for</param>
        public ImagePicker(int objectType)
        {
            //
            // Required for Windows Form Designer support
            //
            this.InitializeComponent();

            // Set the object type.
            this.ObjectType = objectType;

            // Get the assembly.
            this.curAssembly = this.GetType().Assembly;

            // No drawing a focus rect around the items.
            this.lvIcons.DrawFilter = new NoFocusRectDrawFilter();

            // Make the select color less transparent.
            this.lvIcons.ItemSettings.SelectedAppearance.BackColorAlpha = Infragistics.Win.Alpha.Opaque;

            // Set the proper column and row spacing.
            this.lvIcons.ViewSettingsThumbnails.Spacing = new System.Drawing.Size(1, 1);
        }

        private void ImagePicker_Load(object sender, System.EventArgs e)
        {
            this.LoadImages();
        }

        private void LoadImages()
        {
            this.lvIcons.BeginUpdate();

            // Clear the icons list
            this.lvIcons.Items.Clear();

            System.Collections.Generic.List<String> resourceNames = this.GetResourceNames();
            string curResourceName = string.Empty;
            System.Drawing.Image curImage = null;
            string curId = string.Empty;

            // Loop over resource names and load them into the control
            for (int i = 0; i < resourceNames.Count; i++)
            {
                curResourceName = resourceNames[i];

                using (System.IO.Stream stream = this.curAssembly.GetManifestResourceStream(curResourceName))
                {
                    if (stream != null)
                    {
                        curId = this.GetResourceID(curResourceName);
                        using (System.Drawing.Image srcImage = System.Drawing.Image.FromStream(stream))
                        {
                            curImage = new System.Drawing.Bitmap(srcImage);
                        }

                        if (!this.lvIcons.Items.Exists(curId))
                        {
                            this.lvIcons.Items.Add(curId, null).Appearance.Image = curImage;
                        }
                    }
                }
            }

            // Set the view style to thumbnails
            this.lvIcons.View = Infragistics.Win.UltraWinListView.UltraListViewStyle.Thumbnails;

            // Set the active image to the currently selected image
            this.SelectImageId();

            this.lvIcons.EndUpdate();
        }

        private string GetResourceID(string resourceName)
        {
            // Strip the file extension off of the resource name
            string curResourceName = resourceName.Substring(0, resourceName.Length - "48.gif".Length);

            // Find the position of the last "." in resource name plus 1 character
            int iStartPos = curResourceName.LastIndexOf('.') + 1;
            return curResourceName.Substring(iStartPos, curResourceName.Length - iStartPos);
        }

        private System.Collections.Generic.List<String> GetResourceNames()
        {
            System.Collections.Generic.List<String> retVal = new System.Collections.Generic.List<String>();
            string[] resourceList = this.curAssembly.GetManifestResourceNames();
            string tempString = string.Empty;

            for (int i = 0; i < resourceList.Length; i++)
            {
                tempString = resourceList[i].ToLower();

                // Make sure all resources are both the correct type, and are properly
                // named. The "images" wanted are as follows:
                // Mesa.MesaTypeImages.[moduleid]48.gif.
                // There are also images "Mesa.MesaTypeImages.[moduleid]32.gif", but we
                // don't need those.

                // There are new images added which end with 48Classic.gif, also don't need them in this.
                if (tempString.StartsWith("mesa.mesatypeimages.") && tempString.EndsWith("48.gif"))
                {
                    retVal.Add(resourceList[i]);
                }
            }

            return retVal;
        }

        private void SelectImageId()
        {
            if (this.lvIcons.Items.Count > 0 && !string.IsNullOrEmpty(this.imageId))
            {
                this.lvIcons.SelectedItems.Clear();

                if (this.lvIcons.Items.Exists(this.imageId))
                {
                    this.lvIcons.SelectedItems.Add(this.lvIcons.Items[this.imageId]);
                    this.lvIcons.ActiveItem = this.lvIcons.Items[this.imageId];
                    this.lvIcons.Items[this.imageId].BringIntoView();
                }
            }
        }

        private string GetSelectedImageId()
        {
            if (this.lvIcons.SelectedItems.Count > 0)
            {
                imageId = this.lvIcons.SelectedItems[0].Key;
            }

            return this.imageId;
        }

        /// <summary>
        /// Resets the Mesa Type image of the picker.  If ObjectType is 0, this does nothing.
        /// </summary>
        public void ResetImage()
        {
            if (this.objectType > 0)
            {
                string reset = "0";

                if (this.objectType < 1000)
                {
                    reset = this.objectType.ToString();
                }

                ImageId = reset;
            }
        }

        private void btnOK_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

        private void lvIcons_ItemDoubleClick(object sender, Infragistics.Win.UltraWinListView.ItemDoubleClickEventArgs e)
        {
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.Close();
        }

        private void btnReset_Click(object sender, System.EventArgs e)
        {
            this.ResetImage();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.ultraLabel1 = new Infragistics.Win.Misc.UltraLabel();
            this.btnCancel = new Infragistics.Win.Misc.UltraButton();
            this.btnOK = new Infragistics.Win.Misc.UltraButton();
            this.lvIcons = new Infragistics.Win.UltraWinListView.UltraListView();
            this.btnReset = new Infragistics.Win.Misc.UltraButton();
            ((System.ComponentModel.ISupportInitialize)(this.lvIcons)).BeginInit();
            this.SuspendLayout();
            // 
            // ultraLabel1
            // 
            this.ultraLabel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ultraLabel1.Location = new System.Drawing.Point(12, 12);
            this.ultraLabel1.Name = "ultraLabel1";
            this.ultraLabel1.Size = new System.Drawing.Size(434, 16);
            this.ultraLabel1.TabIndex = 0;
            this.ultraLabel1.Text = "&Select an icon from the list below:";
            this.ultraLabel1.WrapText = false;
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(371, 398);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "Cancel";
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(290, 398);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 3;
            this.btnOK.Text = "OK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // lvIcons
            // 
            this.lvIcons.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lvIcons.ItemSettings.HideSelection = false;
            this.lvIcons.ItemSettings.SelectionType = Infragistics.Win.UltraWinListView.SelectionType.Single;
            this.lvIcons.Location = new System.Drawing.Point(12, 34);
            this.lvIcons.Name = "lvIcons";
            this.lvIcons.Size = new System.Drawing.Size(434, 351);
            this.lvIcons.TabIndex = 1;
            this.lvIcons.ItemDoubleClick += new Infragistics.Win.UltraWinListView.ItemDoubleClickEventHandler(this.lvIcons_ItemDoubleClick);
            // 
            // btnReset
            // 
            this.btnReset.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnReset.Location = new System.Drawing.Point(12, 398);
            this.btnReset.Name = "btnReset";
            this.btnReset.Size = new System.Drawing.Size(95, 23);
            this.btnReset.TabIndex = 2;
            this.btnReset.Text = "Reset to Default";
            this.btnReset.Click += new System.EventHandler(this.btnReset_Click);
            // 
            // ImagePicker
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(458, 433);
            this.Controls.Add(this.btnReset);
            this.Controls.Add(this.lvIcons);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.ultraLabel1);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(290, 225);
            this.Name = "ImagePicker";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Set Icon";
            this.Load += new System.EventHandler(this.ImagePicker_Load);
            ((System.ComponentModel.ISupportInitialize)(this.lvIcons)).EndInit();
            this.ResumeLayout(false);

        }
    }

	/// <summary>
	/// Used to remove the focus rect that Infragistics usually adds to the list view items.
	/// </summary>
	public class NoFocusRectDrawFilter : Infragistics.Win.IUIElementDrawFilter
	{
		bool Infragistics.Win.IUIElementDrawFilter.DrawElement(Infragistics.Win.DrawPhase drawPhase, ref Infragistics.Win.UIElementDrawParams drawParams)
		{
			// Skip drawing the focus rect.
			return drawPhase == Infragistics.Win.DrawPhase.BeforeDrawFocus;
		}

		Infragistics.Win.DrawPhase Infragistics.Win.IUIElementDrawFilter.GetPhasesToFilter(ref Infragistics.Win.UIElementDrawParams drawParams)
		{
			return Infragistics.Win.DrawPhase.BeforeDrawFocus;
		}

	}
}
