namespace Mesa
{
    partial class AdminToolBatchesCtrl
    {
        private System.ComponentModel.IContainer components = null;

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
            this.components = new System.ComponentModel.Container();
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
            this.ultraBtnTerminateAll = new Infragistics.Win.Misc.UltraButton();
            this.ultraChkShowProgress = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            this.ultraBtnTerminateBatch = new Infragistics.Win.Misc.UltraButton();
            this.ultraBtnUnpauseAll = new Infragistics.Win.Misc.UltraButton();
            this.ultraChkPauseBatch = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            this.txtBatchStatus = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
            this.ultraChkPauseService = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            this.ultraBtnPauseAll = new Infragistics.Win.Misc.UltraButton();
            this.lvBatchStatus = new System.Windows.Forms.ListView();
            this.colDescription = new System.Windows.Forms.ColumnHeader();
            this.colProgress = new System.Windows.Forms.ColumnHeader();
            this.colStatus = new System.Windows.Forms.ColumnHeader();
            this.colSubmittedTime = new System.Windows.Forms.ColumnHeader();
            this.colStopTime = new System.Windows.Forms.ColumnHeader();
            this.colUserName = new System.Windows.Forms.ColumnHeader();
            this.panel1 = new System.Windows.Forms.Panel();
            this.numUpDnTestCount = new System.Windows.Forms.NumericUpDown();
            this.ultraBtnTest = new Infragistics.Win.Misc.UltraButton();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.timerShowProgress = new System.Windows.Forms.Timer(this.components);
            this.panel2 = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.txtBatchStatus)).BeginInit();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numUpDnTestCount)).BeginInit();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // ultraBtnTerminateAll
            // 
            this.ultraBtnTerminateAll.Location = new System.Drawing.Point(300, 7);
            this.ultraBtnTerminateAll.Name = "ultraBtnTerminateAll";
            this.ultraBtnTerminateAll.Size = new System.Drawing.Size(90, 23);
            this.ultraBtnTerminateAll.TabIndex = 3;
            this.ultraBtnTerminateAll.Text = "Terminate All";
            this.ultraBtnTerminateAll.Click += new System.EventHandler(this.ultraBtnTerminateAll_Click);
            // 
            // ultraChkShowProgress
            // 
            appearance1.TextHAlignAsString = "Center";
            this.ultraChkShowProgress.Appearance = appearance1;
            this.ultraChkShowProgress.Checked = true;
            this.ultraChkShowProgress.CheckState = System.Windows.Forms.CheckState.Checked;
            this.ultraChkShowProgress.Location = new System.Drawing.Point(396, 8);
            this.ultraChkShowProgress.Name = "ultraChkShowProgress";
            this.ultraChkShowProgress.Size = new System.Drawing.Size(90, 23);
            this.ultraChkShowProgress.Style = Infragistics.Win.EditCheckStyle.Button;
            this.ultraChkShowProgress.TabIndex = 4;
            this.ultraChkShowProgress.Text = "Show Progress";
            this.ultraChkShowProgress.CheckedChanged += new System.EventHandler(this.ultraChkShowProgress_CheckedChanged);
            // 
            // ultraBtnTerminateBatch
            // 
            this.ultraBtnTerminateBatch.Location = new System.Drawing.Point(588, 7);
            this.ultraBtnTerminateBatch.Name = "ultraBtnTerminateBatch";
            this.ultraBtnTerminateBatch.Size = new System.Drawing.Size(90, 23);
            this.ultraBtnTerminateBatch.TabIndex = 6;
            this.ultraBtnTerminateBatch.Text = "Terminate";
            this.ultraBtnTerminateBatch.Click += new System.EventHandler(this.ultraBtnTerminateBatch_Click);
            // 
            // ultraBtnUnpauseAll
            // 
            this.ultraBtnUnpauseAll.Location = new System.Drawing.Point(204, 7);
            this.ultraBtnUnpauseAll.Name = "ultraBtnUnpauseAll";
            this.ultraBtnUnpauseAll.Size = new System.Drawing.Size(90, 23);
            this.ultraBtnUnpauseAll.TabIndex = 2;
            this.ultraBtnUnpauseAll.Text = "Unpause All";
            this.ultraBtnUnpauseAll.Click += new System.EventHandler(this.ultraBtnUnpauseAll_Click);
            // 
            // ultraChkPauseBatch
            // 
            appearance2.TextHAlignAsString = "Center";
            this.ultraChkPauseBatch.Appearance = appearance2;
            this.ultraChkPauseBatch.Location = new System.Drawing.Point(492, 8);
            this.ultraChkPauseBatch.Name = "ultraChkPauseBatch";
            this.ultraChkPauseBatch.Size = new System.Drawing.Size(90, 23);
            this.ultraChkPauseBatch.Style = Infragistics.Win.EditCheckStyle.Button;
            this.ultraChkPauseBatch.TabIndex = 5;
            this.ultraChkPauseBatch.Text = "Pause";
            this.ultraChkPauseBatch.CheckedChanged += new System.EventHandler(this.ultraChkPauseBatch_CheckedChanged);
            // 
            // txtBatchStatus
            // 
            this.txtBatchStatus.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtBatchStatus.Location = new System.Drawing.Point(0, 0);
            this.txtBatchStatus.Multiline = true;
            this.txtBatchStatus.Name = "txtBatchStatus";
            this.txtBatchStatus.ReadOnly = true;
            this.txtBatchStatus.Size = new System.Drawing.Size(867, 241);
            this.txtBatchStatus.TabIndex = 2;
            this.txtBatchStatus.WordWrap = false;
            // 
            // ultraChkPauseService
            // 
            appearance3.TextHAlignAsString = "Center";
            this.ultraChkPauseService.Appearance = appearance3;
            this.ultraChkPauseService.Location = new System.Drawing.Point(12, 8);
            this.ultraChkPauseService.Name = "ultraChkPauseService";
            this.ultraChkPauseService.Size = new System.Drawing.Size(90, 23);
            this.ultraChkPauseService.Style = Infragistics.Win.EditCheckStyle.Button;
            this.ultraChkPauseService.TabIndex = 0;
            this.ultraChkPauseService.Text = "Pause Service";
            this.ultraChkPauseService.CheckedChanged += new System.EventHandler(this.ultraChkPauseService_CheckedChanged);
            // 
            // ultraBtnPauseAll
            // 
            this.ultraBtnPauseAll.Location = new System.Drawing.Point(108, 7);
            this.ultraBtnPauseAll.Name = "ultraBtnPauseAll";
            this.ultraBtnPauseAll.Size = new System.Drawing.Size(90, 23);
            this.ultraBtnPauseAll.TabIndex = 1;
            this.ultraBtnPauseAll.Text = "Pause All";
            this.ultraBtnPauseAll.Click += new System.EventHandler(this.ultraBtnPauseAll_Click);
            // 
            // lvBatchStatus
            // 
            this.lvBatchStatus.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lvBatchStatus.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colDescription,
            this.colProgress,
            this.colStatus,
            this.colSubmittedTime,
            this.colStopTime,
            this.colUserName});
            this.lvBatchStatus.FullRowSelect = true;
            this.lvBatchStatus.HideSelection = false;
            this.lvBatchStatus.Location = new System.Drawing.Point(0, 36);
            this.lvBatchStatus.Name = "lvBatchStatus";
            this.lvBatchStatus.Size = new System.Drawing.Size(867, 135);
            this.lvBatchStatus.TabIndex = 9;
            this.lvBatchStatus.UseCompatibleStateImageBehavior = false;
            this.lvBatchStatus.View = System.Windows.Forms.View.Details;
            this.lvBatchStatus.SelectedIndexChanged += new System.EventHandler(this.lvBatchStatus_SelectedIndexChanged);
            // 
            // colDescription
            // 
            this.colDescription.Text = "Description";
            this.colDescription.Width = 159;
            // 
            // colProgress
            // 
            this.colProgress.Text = "Progress";
            this.colProgress.Width = 97;
            // 
            // colStatus
            // 
            this.colStatus.Text = "Status";
            this.colStatus.Width = 105;
            // 
            // colSubmittedTime
            // 
            this.colSubmittedTime.Text = "Submitted Time";
            this.colSubmittedTime.Width = 139;
            // 
            // colStopTime
            // 
            this.colStopTime.Text = "Stop Time";
            this.colStopTime.Width = 134;
            // 
            // colUserName
            // 
            this.colUserName.Text = "User Name";
            this.colUserName.Width = 110;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.numUpDnTestCount);
            this.panel1.Controls.Add(this.ultraChkPauseBatch);
            this.panel1.Controls.Add(this.ultraBtnTerminateAll);
            this.panel1.Controls.Add(this.ultraChkShowProgress);
            this.panel1.Controls.Add(this.lvBatchStatus);
            this.panel1.Controls.Add(this.ultraBtnTerminateBatch);
            this.panel1.Controls.Add(this.ultraChkPauseService);
            this.panel1.Controls.Add(this.ultraBtnUnpauseAll);
            this.panel1.Controls.Add(this.ultraBtnPauseAll);
            this.panel1.Controls.Add(this.ultraBtnTest);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(867, 174);
            this.panel1.TabIndex = 0;
            // 
            // numUpDnTestCount
            // 
            this.numUpDnTestCount.Location = new System.Drawing.Point(780, 9);
            this.numUpDnTestCount.Maximum = new decimal(new int[] {
            1000000,
            0,
            0,
            0});
            this.numUpDnTestCount.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numUpDnTestCount.Name = "numUpDnTestCount";
            this.numUpDnTestCount.Size = new System.Drawing.Size(84, 20);
            this.numUpDnTestCount.TabIndex = 8;
            this.numUpDnTestCount.Value = new decimal(new int[] {
            200,
            0,
            0,
            0});
            this.numUpDnTestCount.Visible = false;
            // 
            // ultraBtnTest
            // 
            this.ultraBtnTest.Location = new System.Drawing.Point(684, 7);
            this.ultraBtnTest.Name = "ultraBtnTest";
            this.ultraBtnTest.Size = new System.Drawing.Size(90, 23);
            this.ultraBtnTest.TabIndex = 7;
            this.ultraBtnTest.Text = "Test";
            this.ultraBtnTest.Visible = false;
            this.ultraBtnTest.Click += new System.EventHandler(this.ultraBtnTest_Click);
            // 
            // splitter1
            // 
            this.splitter1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.splitter1.Location = new System.Drawing.Point(0, 174);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(867, 1);
            this.splitter1.TabIndex = 1;
            this.splitter1.TabStop = false;
            // 
            // timerShowProgress
            // 
            this.timerShowProgress.Interval = 2000;
            this.timerShowProgress.Tick += new System.EventHandler(this.timerShowProgress_Tick);
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.txtBatchStatus);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel2.Location = new System.Drawing.Point(0, 175);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(867, 241);
            this.panel2.TabIndex = 3;
            // 
            // AdminToolBatchesCtrl
            // 
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.panel2);
            this.Name = "AdminToolBatchesCtrl";
            this.Size = new System.Drawing.Size(867, 416);
            this.Load += new System.EventHandler(this.AdminToolBatchesCtrl_Load);
            ((System.ComponentModel.ISupportInitialize)(this.txtBatchStatus)).EndInit();
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numUpDnTestCount)).EndInit();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private Infragistics.Win.Misc.UltraButton ultraBtnTerminateAll;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor ultraChkShowProgress;
        private Infragistics.Win.Misc.UltraButton ultraBtnTerminateBatch;
        private Infragistics.Win.Misc.UltraButton ultraBtnUnpauseAll;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor ultraChkPauseBatch;
        private Infragistics.Win.UltraWinEditors.UltraTextEditor txtBatchStatus;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor ultraChkPauseService;
        private Infragistics.Win.Misc.UltraButton ultraBtnPauseAll;
        private System.Windows.Forms.ListView lvBatchStatus;
        private System.Windows.Forms.ColumnHeader colDescription;
        private System.Windows.Forms.ColumnHeader colProgress;
        private System.Windows.Forms.ColumnHeader colStatus;
        private System.Windows.Forms.ColumnHeader colSubmittedTime;
        private System.Windows.Forms.ColumnHeader colStopTime;
        private System.Windows.Forms.ColumnHeader colUserName;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Splitter splitter1;
        private System.Windows.Forms.Timer timerShowProgress;
        private Infragistics.Win.Misc.UltraButton ultraBtnTest;
        private System.Windows.Forms.NumericUpDown numUpDnTestCount;
        private System.Windows.Forms.Panel panel2;
    }
}
