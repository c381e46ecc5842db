using System;
using System.Windows.Forms;
using System.Drawing;
using Infragistics.Win;
using MesaUtilities;

namespace Mesa
{
    public partial class NavBar : UserControl
    {
        public NavBar()
        {
            InitializeComponent();  
        }
        public void Initialize(Image icon, string objTypeName)
        {
            picIcon.Image = icon;
            lblItemType.Text = objTypeName;
        }
        /// <summary>
        /// This only toggles the name label: true hides it and false shows it.
        /// </summary>
        public void ShowStatusImage(bool show)
        {
            // If you want to show wait image, set Show to true. The name of the 
            // object won't be displayed
            ultraLblObjName.Visible = !show;
        }
        /// <summary>
        /// A null or empty name falls back to the item type text, indented by three spaces.
        /// </summary>
        public void Update(string objectName)
        {
            if (!string.IsNullOrEmpty(objectName))
            {
                ultraLblObjName.Text = objectName;
            }
            else
            {
                // No object was retrieved. Set name of object to plugin type name
                ultraLblObjName.Text = "   " + this.lblItemType.Text;
            }
        }

        private void ultraButton1_Click(object sender, EventArgs e)
        {
            App_FenriNor.CloseActiveForm();
        }
    }
}
