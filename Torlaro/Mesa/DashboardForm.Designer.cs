using Infragistics.Win.Misc;
using System.Drawing;
using System.Windows.Forms;
using MesaUtilities;

namespace Mesa
{
  public class DashboardForm : Form
  {
    /// <summary>
    /// Constructor
    /// </summary>
    public DashboardForm()
    {
      InitializeComponent();
    }

    public void Initialize(FenriNor mainApp, MesaApiUi mesaApiUi)
    {
      chartContainer.Initialize(mainApp, mesaApiUi);
    }

    public void Save()
    {
      chartContainer.SaveToServer();
    }

    public void RefreshCharts()
    {
      chartContainer.ReloadCurrentPage();
    }

    /// <summary>
    /// Handle a tool key in the form "prefix_Action_NumberOfCharts_Options"
    /// </summary>
    /// <param name="fullKey"></param>
    internal void ProcessKey(string fullKey)
    {
      string[] parts = fullKey.Split(new char[] { '_' });
      string action = string.Empty;
      int numberOfCharts = -1;
      ChartPageOptions options = default(ChartPageOptions);

      if (parts.Length > 1)
        action = parts[1];
      if (parts.Length > 2)
        numberOfCharts = MesaUtilsBase.ParseInteger(parts[2], -1);
      if (parts.Length > 3)
        options = MesaUtilsBase.ParseEnumerator<ChartPageOptions>(parts[3], default(ChartPageOptions));

      switch (action)
      {
        case "NewChart":
        case "NewCharts":
          if (numberOfCharts > 0)
            chartContainer.Presenter.NewPage(true, numberOfCharts, options);
          break;
        case "AddTab":
          chartContainer.Presenter.NewPage(true);
          break;
        case "RemoveTab":
          chartContainer.Presenter.DeleteCurrentPage();
          break;
        case "RenameTab":
          chartContainer.Presenter.RenameCurrentPage();
          break;
        case "SetChart":
        case "SetCharts":
          if (numberOfCharts > 0)
            chartContainer.SetNumberOfCharts(numberOfCharts, options);
          break;
        case "AddChart":
          chartContainer.AddChart();
          break;
        case "Replace":
          chartContainer.DoAction(ChartActionType.Replace);
          break;
        case "Maximize":
          chartContainer.DoAction(ChartActionType.Maximize);
          break;
        case "Remove":
          chartContainer.DoAction(ChartActionType.Remove);
          break;
        case "Customize":
          chartContainer.DoAction(ChartActionType.Customize);
          break;
        case "ShowAllColumns":
          chartContainer.DoAction(ChartActionType.ShowAllColumns);
          break;
        case "ShowColumnValues":
          chartContainer.DoAction(ChartActionType.ShowColumnValues);
          break;
        case "SystemPage":
          chartContainer.Presenter.ToggleCurrentPageAsSystem();
          break;
      }
    }

    public void AddTab(int numberOfCharts, ChartPageOptions options)
    {
      chartContainer.Presenter.NewPage(true, numberOfCharts, options);
    }

    public void DeleteTab()
    {
      chartContainer.Presenter.DeleteCurrentPage();
    }

    public void RenameTab()
    {
      chartContainer.Presenter.RenameCurrentPage();
    }

    public void SetNumberOfCharts(int numberOfCharts, ChartPageOptions options)
    {
      chartContainer.SetNumberOfCharts(numberOfCharts, options);
    }

    public void AddChart()
    {
      chartContainer.AddChart();
    }

    private void btnClose_Click(object sender, System.EventArgs e)
    {
      Close();
    }

    private void DashboardForm_FormClosing(object sender, FormClosingEventArgs e)
    {
      Save();
    }

    private void DashboardForm_Shown(object sender, System.EventArgs e)
    {
      chartContainer.LoadFirstPage();
    }

    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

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
      Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
      this.panel1 = new System.Windows.Forms.Panel();
      this.btnClose = new Infragistics.Win.Misc.UltraButton();
      this.chartContainer = new ChartPageContainerView();
      this.panel1.SuspendLayout();
      this.SuspendLayout();
      // 
      // panel1
      // 
      this.panel1.Controls.Add(this.btnClose);
      this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
      this.panel1.Location = new System.Drawing.Point(0, 0);
      this.panel1.Name = "panel1";
      this.panel1.Size = new System.Drawing.Size(538, 23);
      this.panel1.TabIndex = 32;
      // 
      // btnClose
      // 
      appearance1.TextHAlignAsString = "Right";
      appearance1.TextVAlignAsString = "Middle";
      this.btnClose.Appearance = appearance1;
      this.btnClose.ButtonStyle = Infragistics.Win.UIElementButtonStyle.OfficeXPButton;
      this.btnClose.Dock = System.Windows.Forms.DockStyle.Right;
      this.btnClose.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.btnClose.Location = new System.Drawing.Point(518, 0);
      this.btnClose.Name = "btnClose";
      this.btnClose.ShowFocusRect = false;
      this.btnClose.ShowOutline = false;
      this.btnClose.Size = new System.Drawing.Size(20, 23);
      this.btnClose.TabIndex = 16;
      this.btnClose.Text = "x";
      this.btnClose.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
      this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
      // 
      // chartContainer
      // 
      this.chartContainer.DefaultChartNumber = 6;
      this.chartContainer.Dock = System.Windows.Forms.DockStyle.Fill;
      this.chartContainer.Location = new System.Drawing.Point(0, 23);
      this.chartContainer.Name = "chartContainer";
      this.chartContainer.NewPageName = "Dashboard Page";
      this.chartContainer.PageType = ChartPageType.Dashboard;
      this.chartContainer.Size = new System.Drawing.Size(538, 371);
      this.chartContainer.TabIndex = 33;
      // 
      // DashboardForm
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(538, 394);
      this.Controls.Add(this.chartContainer);
      this.Controls.Add(this.panel1);
      this.Name = "DashboardForm";
      this.ShowIcon = false;
      this.Text = "Dashboard";
      this.Shown += new System.EventHandler(this.DashboardForm_Shown);
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DashboardForm_FormClosing);
      this.panel1.ResumeLayout(false);
      this.ResumeLayout(false);

    }





    #endregion

    private UltraButton btnClose;
    private ChartPageContainerView chartContainer;
    private Panel panel1;

  }
}
