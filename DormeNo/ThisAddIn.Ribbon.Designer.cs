namespace DormeNo
{
    partial class ReadRibbon : Microsoft.Office.Tools.Ribbon.RibbonBase
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public ReadRibbon()
            : base(Globals.Factory.GetRibbonFactory())
        {
            this.InitializeComponent();
        }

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

        private void InitializeComponent()
        {
            this.TabReadMessage = this.Factory.CreateRibbonTab();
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
            this.TabReadMessage.SuspendLayout();
            this.group3.SuspendLayout();
            this.TorlaroExplorerTab.SuspendLayout();
            this.group1.SuspendLayout();
            this.group2.SuspendLayout();
            this.SuspendLayout();
            // 
            // TabReadMessage
            // 
            this.TabReadMessage.ControlId.ControlIdType = Microsoft.Office.Tools.Ribbon.RibbonControlIdType.Office;
            this.TabReadMessage.ControlId.OfficeId = "TabReadMessage";
            this.TabReadMessage.Groups.Add(this.group3);
            this.TabReadMessage.Label = "TabReadMessage";
            this.TabReadMessage.Name = "TabReadMessage";
            // 
            // group3
            // 
            this.group3.Items.Add(this.button1);
            this.group3.Items.Add(this.BtnTimeEntry);
            this.group3.Items.Add(this.button2);
            this.group3.Items.Add(this.button3);
            this.group3.Label = "Torlaro";
            this.group3.Name = "group3";
            this.group3.Position = this.Factory.RibbonPosition.AfterOfficeId("GroupRespond");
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
            this.button3.Image = global::ZenreZo.Properties.Resources.icons8_delete_48;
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
            this.group1.Label = "This Email";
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
            // ReadRibbon
            // 
            this.Name = "ReadRibbon";
            this.RibbonType = "Microsoft.Outlook.Mail.Read";
            this.Tabs.Add(this.TabReadMessage);
            this.Tabs.Add(this.TorlaroExplorerTab);
            this.Load += new Microsoft.Office.Tools.Ribbon.RibbonUIEventHandler(this.ReadRibbon_Load);
            this.TabReadMessage.ResumeLayout(false);
            this.TabReadMessage.PerformLayout();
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

        internal Microsoft.Office.Tools.Ribbon.RibbonTab TabReadMessage;
        internal Microsoft.Office.Tools.Ribbon.RibbonGroup group3;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton button1;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton button2;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton button3;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton BtnTimeEntry;
        internal Microsoft.Office.Tools.Ribbon.RibbonTab TorlaroExplorerTab;
        internal Microsoft.Office.Tools.Ribbon.RibbonGroup group1;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton BtnAttachTo;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton BtnLinkNew;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton BtnRemove;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton button4;
        internal Microsoft.Office.Tools.Ribbon.RibbonGroup group2;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton BtnProperties;
    }
}
