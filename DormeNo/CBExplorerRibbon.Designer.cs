namespace DormeNo
{
    partial class CBExplorerRibbon : Microsoft.Office.Tools.Ribbon.RibbonBase
    {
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
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.TabMail = this.Factory.CreateRibbonTab();
            this.group3 = this.Factory.CreateRibbonGroup();
            this.button1 = this.Factory.CreateRibbonButton();
            this.button2 = this.Factory.CreateRibbonButton();
            this.button3 = this.Factory.CreateRibbonButton();
            this.BtnTimeEntry = this.Factory.CreateRibbonButton();
            this.TorlaroExplorerTab = this.Factory.CreateRibbonTab();
            this.group1 = this.Factory.CreateRibbonGroup();
            this.BtnAttachTo = this.Factory.CreateRibbonButton();
            this.BtnLinkNew = this.Factory.CreateRibbonButton();
            this.BtnRemove = this.Factory.CreateRibbonButton();
            this.button4 = this.Factory.CreateRibbonButton();
            this.group2 = this.Factory.CreateRibbonGroup();
            this.BtnProperties = this.Factory.CreateRibbonButton();
            this.TabMail.SuspendLayout();
            this.group3.SuspendLayout();
            this.TorlaroExplorerTab.SuspendLayout();
            this.group1.SuspendLayout();
            this.group2.SuspendLayout();
            this.SuspendLayout();
            // 
            // TabMail
            // 
            this.TabMail.ControlId.ControlIdType = Microsoft.Office.Tools.Ribbon.RibbonControlIdType.Office;
            this.TabMail.ControlId.OfficeId = "TabMail";
            this.TabMail.Groups.Add(this.group3);
            this.TabMail.Label = "TabMail";
            this.TabMail.Name = "TabMail";
            // 
            // group3
            // 
            this.group3.Items.Add(this.button1);
            this.group3.Items.Add(this.BtnTimeEntry);
            this.group3.Items.Add(this.button2);
            this.group3.Items.Add(this.button3);
            this.group3.Label = "Torlaro";
            this.group3.Name = "group3";
            this.group3.Position = this.Factory.RibbonPosition.AfterOfficeId("GroupMailRespond");
            // 
            // button1
            // 
            this.button1.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.button1.Image = global::ZenreZo.Properties.Resources.icons8_attach_30;
            this.button1.Label = "Attach";
            this.button1.Name = "button1";
            this.button1.ShowImage = true;
            this.button1.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.button1_Click);
            // 
            // button2
            // 
            this.button2.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.button2.Image = global::ZenreZo.Properties.Resources.icons8_plus_30;
            this.button2.Label = "New Item";
            this.button2.Name = "button2";
            this.button2.ShowImage = true;
            this.button2.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.button2_Click);
            // 
            // button3
            // 
            this.button3.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.button3.Image = global::ZenreZo.Properties.Resources.icons8_delete_30;
            this.button3.Label = "Remove";
            this.button3.Name = "button3";
            this.button3.ShowImage = true;
            this.button3.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.button3_Click);
            // 
            // BtnTimeEntry
            // 
            this.BtnTimeEntry.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.BtnTimeEntry.Image = global::ZenreZo.Properties.Resources.icons8_us_dollar_30;
            this.BtnTimeEntry.Label = "Time Entry";
            this.BtnTimeEntry.Name = "BtnTimeEntry";
            this.BtnTimeEntry.ShowImage = true;
            this.BtnTimeEntry.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.BtnTimeEntry_Click);
            // 
            // TorlaroExplorerTab
            // 
            this.TorlaroExplorerTab.Groups.Add(this.group1);
            this.TorlaroExplorerTab.Groups.Add(this.group2);
            this.TorlaroExplorerTab.Label = "Torlaro";
            this.TorlaroExplorerTab.Name = "TorlaroExplorerTab";
            // 
            // group1
            // 
            this.group1.Items.Add(this.BtnAttachTo);
            this.group1.Items.Add(this.button4);
            this.group1.Items.Add(this.BtnLinkNew);
            this.group1.Items.Add(this.BtnRemove);
            this.group1.Label = "Emails";
            this.group1.Name = "group1";
            // 
            // BtnAttachTo
            // 
            this.BtnAttachTo.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.BtnAttachTo.Image = global::ZenreZo.Properties.Resources.icons8_attach_30;
            this.BtnAttachTo.Label = "Attach";
            this.BtnAttachTo.Name = "BtnAttachTo";
            this.BtnAttachTo.ShowImage = true;
            this.BtnAttachTo.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.BtnAttachTo_Click);
            // 
            // BtnLinkNew
            // 
            this.BtnLinkNew.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.BtnLinkNew.Image = global::ZenreZo.Properties.Resources.icons8_plus_30;
            this.BtnLinkNew.Label = "New Item";
            this.BtnLinkNew.Name = "BtnLinkNew";
            this.BtnLinkNew.ShowImage = true;
            this.BtnLinkNew.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.BtnLinkNew_Click);
            // 
            // BtnRemove
            // 
            this.BtnRemove.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.BtnRemove.Image = global::ZenreZo.Properties.Resources.icons8_delete_30;
            this.BtnRemove.Label = "Remove";
            this.BtnRemove.Name = "BtnRemove";
            this.BtnRemove.ShowImage = true;
            this.BtnRemove.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.BtnRemove_Click);
            // 
            // button4
            // 
            this.button4.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.button4.Image = global::ZenreZo.Properties.Resources.icons8_us_dollar_30;
            this.button4.Label = "Time Entry";
            this.button4.Name = "button4";
            this.button4.ShowImage = true;
            this.button4.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.button4_Click);
            // 
            // group2
            // 
            this.group2.Items.Add(this.BtnProperties);
            this.group2.Label = "Torlaro";
            this.group2.Name = "group2";
            // 
            // BtnProperties
            // 
            this.BtnProperties.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.BtnProperties.Image = global::ZenreZo.Properties.Resources.icons8_settings_30;
            this.BtnProperties.Label = "Settings";
            this.BtnProperties.Name = "BtnProperties";
            this.BtnProperties.ShowImage = true;
            this.BtnProperties.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.BtnProperties_Click);
            // 
            // CBExplorerRibbon
            // 
            this.Name = "CBExplorerRibbon";
            this.RibbonType = "Microsoft.Outlook.Explorer";
            this.Tabs.Add(this.TabMail);
            this.Tabs.Add(this.TorlaroExplorerTab);
            this.Load += new Microsoft.Office.Tools.Ribbon.RibbonUIEventHandler(this.Ribbon1_Load);
            this.TabMail.ResumeLayout(false);
            this.TabMail.PerformLayout();
            this.group3.ResumeLayout(false);
            this.group3.PerformLayout();
            this.TorlaroExplorerTab.ResumeLayout(false);
            this.TorlaroExplorerTab.PerformLayout();
            this.group1.ResumeLayout(false);
            this.group1.PerformLayout();
            this.group2.ResumeLayout(false);
            this.group2.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
