/*
 * A preview window for a Report that shows a C1 print preview. When the form is shown, the preview
 * is bound to the report's C1Report and a status message is shown. A background thread then puts
 * up a modal wait form while Initialize runs on the UI thread. After that, the wait form is closed
 * and the report is rendered. The rendered document is swapped into the preview at the same start
 * page. Closing the form sets _bClosing and cancels and closes the report, so a render still
 * running skips the document swap.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Threading;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using C1.C1Report;
using GartaTec;
using Mesa;
using MesaUtilities;

namespace GartaTec
{
  public class ReportPreview : System.Windows.Forms.Form
  {
    private System.ComponentModel.IContainer components;
    private C1.C1Report.C1Report _c1r;
    private C1.Win.C1Preview.C1PrintPreviewControl _ppv;
    private Report _report;
    private bool _bClosing = false;
    private MRUFormPosition _mruFormPos;
    private WaitForm _formWait = null;
    /// <summary>
    /// OnShown waits on this for at most 2000 ms before tearing down the wait form.
    /// </summary>
    public static AutoResetEvent autoResetEvent = new AutoResetEvent(false);
    private StatusStrip _statusStrip;


    public ReportPreview(Report report)
    {
      InitializeComponent();

      _mruFormPos = new MRUFormPosition(this, "PrintPreview");
      _report = report;
    }

    public bool CleanUpOnClosing
    {
      get
      {
        // Passes straight through to the wrapped report.
        return _report.CleanUpOnClosing;
      }
      set
      {
        _report.CleanUpOnClosing = value;
      }
    }

    private void OnFormLoad(object sender, EventArgs e)
    {
      // show C1PrintPreviewControl when form is loaded
      _ppv.Show();
    }


    /// <summary>
    /// Runs on the background thread; ShowDialog blocks that thread until the wait form is closed.
    /// </summary>
    private void DoWait()
    {
      _formWait = new WaitForm();
      _formWait.ShowDialog();
    }

    private void OnShown(object sender, EventArgs e)
    {
      // set report to the current C1Report
      _ppv.Document = _report.C1Report;

      // build the status bar
      ToolStripItem toolStripItem = _statusStrip.Items.Add("Preparing report...");

      // force re-draw
      _statusStrip.Update();

      // use a separate thread and lock us off until this thread exits to
      // avoid the annoying overlapping reentrant issue with BeginInvoke
      System.Threading.Thread ThreadWait = new Thread(new ThreadStart(DoWait));
      ThreadWait.IsBackground = true;

      // start wait thread
      ThreadWait.Start();
      // A false result or an exception returns without rendering; the finally block still clears
      // the status text and removes the wait form.
      try
      {
        // A report that failed to initialize is not rendered; the finally block still runs.
        if (!_report.Initialize())
          return;
      }
      catch(Exception ex)
      {
        CustomExceptionHandler.HandleException(ex, true);
        return;
      }
      finally
      {
        // clear status bar
        toolStripItem.Text = "";

        // wait for thread to run
        autoResetEvent.WaitOne(2000, false);

        // if not found, close thread ourselves
        if(_formWait != null)
        {
          // A non-null _formWait means the wait thread has created its form, so it is closed.
          _formWait.SafeClose();
        }
        else if(_formWait == null)
        {
          // No form means the wait thread has not created one yet, so the thread is aborted
          // instead.
          ThreadWait.Abort();
        }
      }

      // bring it to the front
      this.BringToFront();

      // render
      _report.Render();

      // we may have been aborted while rendering, so test here
      try
      {
        // OnClosing may have run during Render; after that, the preview document is left alone.
        if(_bClosing == false)
        {
          // save page index
          int index = _ppv.PreviewPane.StartPageIdx;

          // reset document
          _ppv.Document = _report.Document;

          // set it back to the same page
          _ppv.PreviewPane.StartPageIdx = index;
        }
      }
      catch(System.NullReferenceException)
      {
        // ignore DC wait events
      }
      catch(Exception ex)
      {
        CustomExceptionHandler.HandleException(ex);
      }
    }

    private void OnClosing(object sender, FormClosingEventArgs e)
    {
      // The flag is set before cancelling, so OnShown sees it once Render returns.
      _bClosing = true;
      _report.Cancel();
      _report.Close();
    }

    #region
    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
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

	
    #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReportPreview));
      this._c1r = new C1.C1Report.C1Report();
      this._ppv = new C1.Win.C1Preview.C1PrintPreviewControl();
      this._statusStrip = new System.Windows.Forms.StatusStrip();
      ((System.ComponentModel.ISupportInitialize)(this._c1r)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this._ppv)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this._ppv.PreviewPane)).BeginInit();
      this._ppv.SuspendLayout();
      this.SuspendLayout();
      // 
      // _c1r
      // 
      this._c1r.ReportDefinition = resources.GetString("_c1r.ReportDefinition");
      this._c1r.ReportName = "c1Report1";
      this._c1r.UsePrinterResolution = false;
      // 
      // _ppv
      // 
      this._ppv.Dock = System.Windows.Forms.DockStyle.Fill;
      this._ppv.Location = new System.Drawing.Point(0, 0);
      this._ppv.Name = "_ppv";
      this._ppv.NavigationPanelVisible = false;
      // 
      // _ppv.PreviewOutlineView
      // 
      this._ppv.PreviewOutlineView.Dock = System.Windows.Forms.DockStyle.Fill;
      this._ppv.PreviewOutlineView.Location = new System.Drawing.Point(0, 0);
      this._ppv.PreviewOutlineView.Name = "OutlineView";
      this._ppv.PreviewOutlineView.Size = new System.Drawing.Size(165, 427);
      this._ppv.PreviewOutlineView.TabIndex = 0;
      // 
      // _ppv.PreviewPane
      // 
      this._ppv.PreviewPane.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this._ppv.PreviewPane.Continuous = false;
      this._ppv.PreviewPane.IntegrateExternalTools = true;
      this._ppv.PreviewPane.TabIndex = 0;
      // 
      // _ppv.PreviewTextSearchPanel
      // 
      this._ppv.PreviewTextSearchPanel.Dock = System.Windows.Forms.DockStyle.Right;
      this._ppv.PreviewTextSearchPanel.Location = new System.Drawing.Point(530, 0);
      this._ppv.PreviewTextSearchPanel.MinimumSize = new System.Drawing.Size(200, 240);
      this._ppv.PreviewTextSearchPanel.Name = "PreviewTextSearchPanel";
      this._ppv.PreviewTextSearchPanel.Size = new System.Drawing.Size(200, 453);
      this._ppv.PreviewTextSearchPanel.TabIndex = 0;
      this._ppv.PreviewTextSearchPanel.Visible = false;
      // 
      // _ppv.PreviewThumbnailView
      // 
      this._ppv.PreviewThumbnailView.Dock = System.Windows.Forms.DockStyle.Fill;
      this._ppv.PreviewThumbnailView.Location = new System.Drawing.Point(0, 0);
      this._ppv.PreviewThumbnailView.Name = "ThumbnailView";
      this._ppv.PreviewThumbnailView.Size = new System.Drawing.Size(165, 427);
      this._ppv.PreviewThumbnailView.TabIndex = 0;
      this._ppv.PreviewThumbnailView.UseImageAsThumbnail = false;
      this._ppv.Size = new System.Drawing.Size(1095, 630);
      this._ppv.StatusBarVisible = false;
      this._ppv.TabIndex = 0;
      this._ppv.Text = "c1PrintPreviewControl1";
      // 
      // _ppv.ToolBars
      // 
      this._ppv.ToolBars.File.Open.Image = ((System.Drawing.Image)(resources.GetObject("_ppv.ToolBars.File.Open.Image")));
      this._ppv.ToolBars.File.Open.ImageTransparentColor = System.Drawing.Color.Magenta;
      this._ppv.ToolBars.File.Open.Name = "btnFileOpen";
      this._ppv.ToolBars.File.Open.Size = new System.Drawing.Size(32, 22);
      this._ppv.ToolBars.File.Open.Tag = "C1PreviewActionEnum.FileOpen";
      this._ppv.ToolBars.File.Open.ToolTipText = "Open File";
      this._ppv.ToolBars.File.Open.Visible = false;
      // 
      // _statusStrip
      // 
      this._statusStrip.Location = new System.Drawing.Point(0, 608);
      this._statusStrip.Name = "_statusStrip";
      this._statusStrip.Size = new System.Drawing.Size(1095, 22);
      this._statusStrip.TabIndex = 4;
      this._statusStrip.Text = "statusStrip1";
      // 
      // ReportPreview
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(1095, 630);
      this.Controls.Add(this._statusStrip);
      this.Controls.Add(this._ppv);
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.Name = "ReportPreview";
      this.Text = "Torlaro Print Preview";
      this.Load += new System.EventHandler(this.OnFormLoad);
      this.Shown += new System.EventHandler(this.OnShown);
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OnClosing);
      ((System.ComponentModel.ISupportInitialize)(this._c1r)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this._ppv.PreviewPane)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this._ppv)).EndInit();
      this._ppv.ResumeLayout(false);
      this._ppv.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion
    #endregion
  }
}
