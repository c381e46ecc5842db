/*
 * Implements a picker for CBFieldInfo values that looks like a combo box: a read-only text box for
 * the value's text, an icon painted at the left and a drop-down button at the right. Clicking the
 * button, or pressing Alt+Down in the text box, creates a fresh FieldListView over DataSource,
 * places it just below the control and shows it. The popup writes the chosen item through Value
 * and then triggers OnDropDownItemSelected, which repaints the icon and re-raises ItemSelected.
 * Every Layout event recomputes the child positions and sets the height from the text box.
 */
using System;

using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

using Infragistics.Win;
using Infragistics.Win.UltraWinEditors;
using Infralution.Controls;
using Mesa;
using CBPresenter;

namespace CBViews
{
	public class FieldsCtrl : System.Windows.Forms.UserControl
	{
		#region private
		/// <summary>
		/// The items offered in the drop-down. Its Count also limits the popup's height.
		/// </summary>
		private System.ComponentModel.BindingList<CBFieldInfo>	_fieldList = new System.ComponentModel.BindingList<CBFieldInfo>();
		private CBFieldInfo										_fieldSelected;
		private TextBox											_textBox;
		private FieldListView									_dropDown;
		#endregion

		#region public property
		public System.ComponentModel.BindingList<CBFieldInfo> DataSource
		{
			get{ return _fieldList; }
			// Each drop-down binds the list afresh, so a replaced list only shows the next time
			// the popup opens.
			set{ _fieldList = value; }
		}

        public CBFieldInfo Value
		{
			get { return _fieldSelected; }
			set
			{
				// Setting null clears the value but leaves the previous text in the text box. The
				// icon is repainted only when the control is invalidated.
				_fieldSelected = value;
				if (_fieldSelected != null)
				{
					this._textBox.Text = _fieldSelected.ToString();
				}
			}
		}
		#endregion

        /// <summary>
        /// Raised after a pick in the drop-down, once Value already holds the new item.
        /// </summary>
        public event EventHandler			ItemSelected = null;
        #region Designer Components
        private System.ComponentModel.IContainer components;
        private Infragistics.Win.UltraWinEditors.UltraPictureBox _picDropDown;
        #endregion

        /// <summary>
        /// The hover handlers swap these two onto the drop-down button: the normal background and
        /// the active background.
        /// </summary>
        private Infragistics.Win.Appearance appearanceNormal = new Infragistics.Win.Appearance();
        private Infragistics.Win.Appearance appearanceActive = new Infragistics.Win.Appearance();
        private Color						_foreColor = Color.White;
        private Color						_backColor = Color.White;
    
		//========================================================================
		//  Constructor
		//========================================================================
		public FieldsCtrl()
		{
			InitializeComponent();
			// The text box is read-only, so the value changes only through the drop-down. Its
			// KeyDown handler opens the list on Alt+Down.
			this._textBox = new TextBox();
			this._textBox.ReadOnly = true;

            this._textBox.BackColor = Color.White;
            this._textBox.BorderStyle = BorderStyle.None;
			this._textBox.KeyDown += new KeyEventHandler(OnKeyDown);

			this.Controls.Add(this._textBox);
			this.Controls.Add(this._picDropDown);

            appearanceNormal.ImageBackground = CBViews.Properties.Resources.ButtonBgN;
            appearanceActive.ImageBackground = CBViews.Properties.Resources.ButtonBgA;
            this.BackColor = Color.White;
           
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
		{
			switch(e.KeyCode)
			{
                case System.Windows.Forms.Keys.Down:
					// Only Alt+Down opens the list. A plain Down key is ignored.
					if( ( e.Modifiers & Keys.Alt ) == Keys.Alt)
					{
						FlyDropDown();
					}
					break;
			}
		}

		#region Current Paint and Layout
        protected override void OnPaintBackground(PaintEventArgs p)
		{
			// Use less clipping region to draw backgroundimage
			Rectangle rect = this.ClientRectangle;
			// Shrinking the clip by one pixel on each side keeps the background from painting over
			// the one-pixel border drawn in OnPaint.
			rect.Inflate(-1,-1);
			p.Graphics.SetClip(rect);
			base.OnPaintBackground (p);
		}
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs pe)
        {
            try
            {
                ControlPaint.DrawBorder(pe.Graphics, ClientRectangle, System.Drawing.SystemColors.ControlDark, ButtonBorderStyle.Solid);

                CBFieldInfo field = this.Value;
                if (field != null)
                {
                    Icon icon = null;
                    // CBFieldInfo.Empty gets no icon. Other values are drawn at x 0 and centred as
                    // a 16-pixel icon, so a height of 28 puts it at y 6.
                    if (field != CBFieldInfo.Empty)
                    {
                        icon = CopyMap._fieldIcons.GetIcon(field);
                    }


                    if (icon != null)
                    {

                        DrawingUtilities.DrawIcon(pe.Graphics, icon, 0, (Height - 16) / 2, false);
                    }
                }
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex, true);
            }
            base.OnPaint(pe);
        }

        private void CalcLayout()
		{
			// With a text box 20 high: the control becomes 28, the button 24x24 at x Width-26, y
			// 2. count reaches 2, so the text width is Width-72 (128 for Width 200), placed at x
			// 20 beside the icon and at y 4.
			this.Height = this._textBox.Height + 8;
			int buttonHeight = this.Height - 4;
			int buttonWidth = buttonHeight;
			int count = 1;
            _picDropDown.Height = buttonHeight;
            _picDropDown.Width = buttonWidth;
            _picDropDown.Location = new Point(this.Width - (buttonWidth + 2), 2);
            count++;
			this._textBox.Width = this.Width - (buttonWidth * count + 4 * count)	- 16;
			this._textBox.Location = new Point(20, (this.Height - this._textBox.Height) / 2);
		}

		private void OnLayout(object sender, LayoutEventArgs e)
		{
			CalcLayout();
		}
		#endregion

		#region Button Appearance
		private void OnButtonMouseEnter(object sender, EventArgs e)
		{
            // Shared with the leave handler. The sender is cast so only an UltraPictureBox changes
            // appearance.
            UltraPictureBox button = sender as UltraPictureBox;
			if (button != null)
			{
				button.Appearance = this.appearanceActive;
			}
		}

		private void OnButtonMouseLeave(object sender, EventArgs e)
		{
            UltraPictureBox button = sender as UltraPictureBox;
			if (button != null)
			{
				button.Appearance = this.appearanceNormal;
			}
		}
		#endregion

		#region Buttons' events
		private void OnDropDownBtnClick(object sender, EventArgs e)
		{
			FlyDropDown();
		}
		#endregion

		#region Support Functions
		private void FlyDropDown()
		{
			try
			{
				// A new popup is built on every open, and this field then refers to the latest
				// one.
				this._dropDown = new FieldListView(this);
				this._dropDown.ItemSelected += new EventHandler(this.OnDropDownItemSelected);

				
				// Initialize runs before sizing so the popup's selection matches Value when it
				// appears.
				this._dropDown.Initialize(this._fieldList);

				this._dropDown.StartPosition = FormStartPosition.Manual;
				// Location is in the parent's coordinates, so Parent.PointToScreen turns the
				// control's bottom-left corner into the popup's screen position. With no Parent,
				// the exception goes to CustomExceptionHandler.
				this._dropDown.Location = this.Parent.PointToScreen(new Point(this.Location.X, this.Location.Y + this.Height));
				// Width is the control's plus 4. Height is the smaller of the form's own height
				// (265 from the designer) and the item count times row height plus half a row.
				// With 5 items of 18 that gives 99; with 30 items it stays 265.
				this._dropDown.Size = new Size(this.Width + 4, System.Math.Min(this._dropDown.Size.Height, this._fieldList.Count * this._dropDown.RowHeight + this._dropDown.RowHeight / 2));

				this._dropDown.Show(this);
			}
			catch (Exception ex)
			{
				CustomExceptionHandler.HandleException(ex, true);
			}
		}
		private void OnDropDownItemSelected(object sender, EventArgs e)
		{
			try
			{
				// Invalidate makes OnPaint draw the icon for the newly assigned Value.
				this.Invalidate();
				if (this.ItemSelected != null)
				{
					this.ItemSelected(this, new EventArgs());
				}
			}
			catch (Exception ex)
			{
				CustomExceptionHandler.HandleException(ex, true);
			}
		}
		#endregion

		#region Disposal
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FieldsCtrl));
            this._picDropDown = new UltraPictureBox();
            this.SuspendLayout();
            // 
            // _picDropDown
            // 
            appearance1.Image = CBViews.Properties.Resources.DownArrow;
            appearance1.ImageBackground = CBViews.Properties.Resources.ButtonBgN;
            this._picDropDown.Appearance = appearance1;
            this._picDropDown.BorderShadowColor = Color.Empty;
            this._picDropDown.Image = ((object)(resources.GetObject("_picDropDown.Image")));
            this._picDropDown.ImageTransparentColor = Color.Fuchsia;
            this._picDropDown.Location = new Point(0, 0);
            this._picDropDown.Name = "_picDropDown";
            this._picDropDown.Size = new Size(100, 50);
            this._picDropDown.TabIndex = 0;
            this._picDropDown.MouseLeave += new System.EventHandler(this.OnButtonMouseLeave);
            this._picDropDown.Click += new System.EventHandler(this.OnDropDownBtnClick);
            this._picDropDown.MouseEnter += new System.EventHandler(this.OnButtonMouseEnter);
            // 
            // FieldsCtrl
            // 
            this.Name = "FieldsCtrl";
            this.Layout += new System.Windows.Forms.LayoutEventHandler(this.OnLayout);
            this.ResumeLayout(false);

		}
		#endregion
	}
}
