/*
 * Defines a label whose text cannot be set from outside, which paints a border that falls back to
 * black and maps its control name to a tree item type. The constructor and ResetControlProperties
 * both run InitializeComponent, which sets a transparent background, the border, a black border
 * colour and empty text.
 */
namespace WelnoDex
{
    using System;
    using System.Drawing;
    using System.Drawing.Design;
    using System.Windows.Forms;
    using System.Windows.Forms.Design;
    using System.ComponentModel;
    using MesaUI;
    using MesaUtilitiesBase;
    using Mesa;
    using System.ComponentModel.Design;

	[Designer(typeof(PropertyLabelControlDesigner))]

    public class PropertyLabel : Label
    {

        public override string Text
        {
            get
            {
                return base.Text;
            }
            // The value is ignored, so callers and the designer cannot change the text; only
            // InitializeComponent writes base.Text.
            set
            {
            }
        }

        [DefaultValue(true)]
        public new bool Border
        {
            get
            {
                return base.Border;
            }
            set
            {
                base.Border = value;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // A cleared border colour is set back to black before the base paint runs, so the
            // border is still drawn.
            if (this.BorderColor == Color.Empty)
            {
                this.BorderColor = Color.Black;
            }
            base.OnPaint(e);
        }



        public PropertyLabel()
        {
            // This call is required by the Windows.Forms Form Designer.
            InitializeComponent();


        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.BackColor = Color.Transparent;
            this.Border = true;
            this.BorderColor = Color.Black;
            base.Text = String.Empty;
            this.ResumeLayout(false);
        }

        public void ResetControlProperties( Point location, Size size )
        {
            // Restores the defaults before the new location and size are applied.
            InitializeComponent();
            this.Location = location;
            this.Size = size;
        }

        public int GetItemType()
        {
            // A positive result is cached in _itemType. Names are compared in lower case, so
            // "PropOwner" gives PropLabelOwner. A name that matches no case leaves _itemType
            // unchanged, so the lookup runs again on the next call.
            if (this._itemType <= 0)
            {
                switch (this.Name.ToLower())
                {
                    case "propowner":
                        this._itemType = (int)TreeControl.ItemTypes.PropLabelOwner;
                        break;

                    case "propcreatedate":
                        this._itemType = (int)TreeControl.ItemTypes.PropLabelCreateDate;
                        break;

                    case "propmodifieddate":
                    // This name also maps to the modified-date type.
                    case "ultracalcbolastactivity":
                        this._itemType = (int)TreeControl.ItemTypes.PropLabelModifiedDate;
                        break;

                }
            }

            return this._itemType;
        }
    }

	#region PropertyLabelControlDesigner class



	#endregion
}
