/*
 * A modal dialog that lists the reports returned by the API, with one tab per report section. Each
 * tab holds a tree view and a description or preview panel, all built in code. On load,
 * ReadReports fills _reports and LoadReports rebuilds every tab's tree from it, adding tabs for
 * sections it has not seen. Selecting a node updates the panel and the Next button. Next either
 * closes the dialog with the selection (open mode) or runs the ReportCriteria dialog and keeps its
 * results. A delete from the context menu or the Delete key goes through the API, then reads and
 * reloads the list, restores the selection and raises ReportDeleted.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Mesa;
using MesaUtilities;

namespace GartaTec 
	{
	public class ReportGallery : System.Windows.Forms.Form
		{
		#region Members

		private Mesa.MesaApiUi			_mesaApiUi;
		private ReportInfo				_selReport = null;
		private MRUFormPosition		_mruFormPos;
		private List<ReportInfo>		_reports = new List<ReportInfo>();
		/// <summary>
		/// Maps tab page Text to that tab's tree view so a report's Section can find its tree;
		/// LoadReports clears and refills it on every load.
		/// </summary>
		Dictionary<string, TreeView>	_treeViews = new System.Collections.Generic.Dictionary<string, TreeView>();
		/// <summary>
		/// Stays null until the criteria dialog is accepted in OnNext.
		/// </summary>
		private List<SubReportInfo>	_OneTimeSubreportInfo = null;
		private bool                  _bOpenReport = false;
      private IQueryBuilderInvoker  _queryBuilderInvoker;

		#endregion

		#region Constructor

		public ReportGallery(MesaApiUi mesaApiUi, IQueryBuilderInvoker queryBuilderInvoker)
			{
			_mesaApiUi = mesaApiUi;
         _queryBuilderInvoker = queryBuilderInvoker;

			// Required for Windows Form Designer support
			InitializeComponent();

			// Only the four designer tabs get their controls here; tabs for other sections are
			// built in LoadReports.
			this.CreateTabPageCtrls(this.tabGeneral);
			this.CreateTabPageCtrls(this.tabCalendar);
			this.CreateTabPageCtrls(this.tabLabels);
			this.CreateTabPageCtrls(this.tabEnvelopes);

			// Position the form
			_mruFormPos = new MRUFormPosition(this, "ReportGallery");
			}

		#endregion

		#region Report Deleted event

		public event ReportDeletedEventHandler ReportDeleted;

		/// <summary>
		/// Raises ReportDeleted only when a handler is attached; DoDelete calls it only after the
		/// API reports success.
		/// </summary>
		private void FireReportDeleted(int reportID)
			{
			if(ReportDeleted != null)
				{
				ReportDeletedEventArgs args = new ReportDeletedEventArgs(reportID);
				ReportDeleted(this, args);
				}
			}

		#endregion

		#region Accessors

      public bool OpenReport
      {
         get
         {
            return _bOpenReport;
         }
         set
         {
            _bOpenReport = value;
            // Both the button caption and the window title follow the mode, so setting this before
            // showing the form switches the dialog into its open-only behaviour used by OnNext.
            btnNext.Text = (_bOpenReport == true) ? "Open" : "Next";
            Text = (_bOpenReport == true) ? "Open Report" : "Report Gallery";
         }
      }

		#endregion

		#region Private methods

		/// <summary>
		/// Builds one tab's tree, label, description display and picture box. It links them in a
		/// Tag chain (tree to label, label to display, display to picture) that OnAfterSelect and
		/// SetSelectedNodeIndex walk with casts, so changing these Tag assignments breaks those
		/// methods.
		/// </summary>
		private void CreateTabPageCtrls(TabPage tabPage)
			{
			TreeView tv = new TreeView();
				{
				// setup TreeView control
				tv.Location = new System.Drawing.Point(20, 19);
				tv.Size = new System.Drawing.Size(240, 250);
				tv.TabIndex = 2;
				}

			// add a "description" label
			Label lblDescription = new Label();
				{
				lblDescription.AutoSize = true;
				lblDescription.Location = new System.Drawing.Point(290, 20);
				lblDescription.Size = new System.Drawing.Size(70, 13);
				lblDescription.TabIndex = 1;
				lblDescription.Text = "Description:";
				}

			// add the "description" display
			Label lblDescriptionDisplay = new Label();
				{
				lblDescriptionDisplay.Location = new System.Drawing.Point(290, 50);
				lblDescriptionDisplay.Size = new System.Drawing.Size(150, 210);
				lblDescriptionDisplay.TabIndex = 3;
				lblDescriptionDisplay.Text = string.Empty;
				lblDescriptionDisplay.Visible = false;
				}

			// add a "preview image" placeholder picture box
			PictureBox picPreview = new PictureBox();
				{
				picPreview.Location = new System.Drawing.Point(310, 50);
				picPreview.Size = new System.Drawing.Size(120, 190);
				picPreview.TabIndex = 3;
				picPreview.Visible = true;
				}

			// save the ctrls as object references within the other tab ctrls
			lblDescription.Tag = lblDescriptionDisplay;
			lblDescriptionDisplay.Tag = picPreview;

			// add controls
			tabPage.Controls.Add(lblDescription);
			tabPage.Controls.Add(lblDescriptionDisplay);
			tabPage.Controls.Add(picPreview);
			// The tree is added last. GetTreeView finds it by scanning for the first control of
			// exact type TreeView, so a tab must hold only one.
			tabPage.Controls.Add(tv);

			// build the tree view
			tv.ShowLines = false;
			tv.ShowRootLines = false;
			tv.FullRowSelect = true;

			tv.Tag = lblDescription;
			tv.AfterSelect += new TreeViewEventHandler(this.OnAfterSelect);
			tv.DoubleClick +=new EventHandler(OnTreeViewDoubleClick);
			tv.KeyDown +=new KeyEventHandler(OnTreeViewKeyDown);

			// build the context menu
			tv.ContextMenuStrip = new ContextMenuStrip();
			tv.ContextMenuStrip.Opening += new CancelEventHandler(ContextMenuStrip_Opening);

			ToolStripMenuItem deleteStripMenu_item = new ToolStripMenuItem();
				{
				deleteStripMenu_item.Text = "Delete Report";
				deleteStripMenu_item.Click += new EventHandler(OnDelete);
				// The IMAGE_INDEX values are used directly as positions in imageList, so they must
				// match its image order.
				deleteStripMenu_item.Image = imageList.Images[(int)ReportInfo.IMAGE_INDEX.eDeleteNarrow];
				}

			tv.ContextMenuStrip.Items.Add(deleteStripMenu_item);

			tv.ImageList = imageList;
			tv.ImageIndex = (int)ReportInfo.IMAGE_INDEX.eNormal;
			tv.SelectedImageIndex = (int)ReportInfo.IMAGE_INDEX.eSelected;

			// integrate treeview events
			tabPage.Enter += new EventHandler(OnTabPageEnter);
			}

		/// <summary>
		/// Cancelling the opening when nothing is selected keeps Delete Report from appearing
		/// without a target.
		/// </summary>
		private void ContextMenuStrip_Opening(object sender, CancelEventArgs e)
		{
			if(GetSelectedReport() == null)
			{
				e.Cancel = true;
				return;
			}
		}

		/// <summary>
		/// The selected index is saved before the reload because LoadReports clears every tree.
		/// Example: deleting the last of 3 nodes saves index 2; the reload leaves 2 nodes and
		/// SetSelectedNodeIndex clamps to Min(1, 2) = 1, the new last node. A "No" answer or a
		/// failed API delete returns before anything is reloaded or raised.
		/// </summary>
		private void DoDelete(bool bConfirm)
			{
			ReportInfo repInfo = GetSelectedReport();
			if(repInfo == null)
				{
				return;
				}

			// save selected item
			int selectedIndex = GetSelectedNodeIndex();

			// build name
			string name = string.Format("Are you sure you want to delete the {0} report?", repInfo.Name);

			// confirm
			if(bConfirm)
				{
				if(MessageBox.Show(name, "Torlaro", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
					{
					return;
					}
				}

			// delete from db
			bool bDeleted;
			// bDeleted false covers both a report that cannot be deleted and missing rights; the
			// lists stay as they were.
			_mesaApiUi.ReportingDelete(repInfo.ReportID, out bDeleted);
			if(bDeleted == false)
				{
				MessageBox.Show("Unable to delete report.\n\nIt may be a canned report or you may not have rights to delete this report.", "Torlaro", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return;
				}

			// re-read the reports out of the database
			ReadReports();

			// reload
			LoadReports();

			// update selected item after deleting to make sure it's still valid
			SetSelectedNodeIndex(selectedIndex);
			UpdateButtons();

			FireReportDeleted(repInfo.ReportID);
			}

		private void OnDelete(object sender, EventArgs e)
			{
			DoDelete(true);
			}

		private void OnTreeViewKeyDown(object sender, KeyEventArgs e)
			{
			if(e.KeyCode == Keys.Delete)
				{
				DoDelete(true);
				}
			}

		private void OnTreeViewDoubleClick(object sender, EventArgs e)
			{
			OnNext(sender, e);
			}

		private void UpdateButtons()
			{
			// Next needs a live API object, a login, the mailings permission and a selected
			// report, all checked again on every selection or tab change.
			btnNext.Enabled = (_mesaApiUi != null && _mesaApiUi.LoggedIn && _mesaApiUi.HasSecurityRights(UserPermissions.ePermitMailings) &&  GetSelectedReport() != null);
			}

		#endregion

		#region Accessors/Methods

		public ReportInfo SelectedReport
			{
			get
				{
				return _selReport;
				}
			}

		public List<SubReportInfo> OneTimeSubreportInfo
			{
			get
				{
				return _OneTimeSubreportInfo;
				}
			}

		#endregion

		#region Event handlers

		/// <summary>
		/// Finds the display controls by walking the Tag chain from the sender's tree. A PreviewID
		/// of -1 shows the report's description. Any other value switches the header to "Preview:"
		/// and shows that image from imageListPreview. An ID past the end of that list hides the
		/// picture, leaving the description hidden too.
		/// </summary>
		protected void OnAfterSelect( object sender, TreeViewEventArgs args )
			{
			// get tree control and current item
			TreeView tv = (TreeView)sender;
			TreeNode tn = tv.SelectedNode;

			// get the lblDescription ctrl
			Label lblDescriptionLabel = (Label)tn.TreeView.Tag;
			Label lblDescription = (Label)lblDescriptionLabel.Tag;

			// get the selected ReportInfo
			ReportInfo repInfo = (ReportInfo)tn.Tag;

			// update description
			lblDescription.Text = repInfo.Description;

			// if there's no preview, show the description
			bool bShowPreview = (repInfo.PreviewID != -1) ? true : false;

			// hide/display preview and description
			lblDescription.Visible = !bShowPreview;
			lblDescriptionLabel.Text = bShowPreview ? "Preview:" : "Description:";

			// update preview image
			if(bShowPreview == true)
				{
				PictureBox pic = (PictureBox)lblDescription.Tag;

				if(repInfo.PreviewID < imageListPreview.Images.Count)
					{
					pic.Image = imageListPreview.Images[repInfo.PreviewID];
					pic.Visible = true;
					}
				else
					{
					pic.Visible = false;
					}
				}

			UpdateButtons();
			}

		protected void OnTabPageEnter(object sender, EventArgs args)
			{
			SelectTreeview();
			UpdateButtons();
			}

		// get the tabPage's treeview
		private TreeView GetTreeView(TabPage page)
			{
			// Returns null for a tab that has no tree view.
			foreach (Control c in page.Controls)
				{
				if(c.GetType() == typeof(TreeView))
					{
					return (TreeView)c;
					}
				}
			return null;
			}

		// read reports list from database
		private bool ReadReports()
			{
			// Without the mailings permission, or when the API returns no tables, this returns
			// false and _reports keeps its previous contents, because it is cleared only after
			// data has arrived.
			if(_mesaApiUi == null || !_mesaApiUi.HasSecurityRights(UserPermissions.ePermitMailings))
				{
				return false;
				}

			// get the list of reports from the api
			DataSet ds = new DataSet();
			_mesaApiUi.ReportingGetReportList(ref ds);
			if(ds == null || ds.Tables.Count == 0)
				{
				return false;
				}

			// clear the list
			_reports.Clear();

			// Only the first table is read; each row becomes one ReportInfo.
			foreach(DataRow row in ds.Tables[0].Rows)
				{
				ReportInfo rep = new ReportInfo((DataRow) row);				
				_reports.Add(rep);
				}

			// success
			return true;
			}

		// return selected node from the tab page
		private TreeNode GetSelectedNode()
			{
			// get the selected tabPage
			TabPage selectedPage = tabGallery.SelectedTab;
			if(selectedPage == null)
				{
				return null;
				}

			// get the selected tabPage control
			TreeView treeView = GetTreeView(selectedPage);
			if(treeView == null)
				{
				return null;
				}

			return(treeView.SelectedNode);
			}

		// load the tree views from the data
		private bool LoadReports()
			{
			// Every tab must already hold a tree view, since GetTreeView's null result is used
			// without a check here. Tab texts must also be unique, because Dictionary.Add throws
			// on a duplicate key.
			Cursor.Current = Cursors.WaitCursor;

			// get the treeview for each tabpage
			_treeViews.Clear();
			foreach (TabPage page in tabGallery.TabPages)
				{
				TreeView tree = GetTreeView(page);
				tree.Nodes.Clear();
				_treeViews.Add(page.Text, tree);
				}

			// add the reports to each treeview
			foreach(ReportInfo rep in _reports)
				{
				// A section with no tab gets a new tab page whose Text is the section name. The
				// tab persists, so later loads find it through the first loop.
				if(_treeViews.ContainsKey(rep.Section) == false)
					{
					// if the tab is not found, we need to create it
					TabPage newTabPage = new TabPage();
					newTabPage.Text = rep.Section;
					tabGallery.TabPages.Add(newTabPage);

					CreateTabPageCtrls(newTabPage);
					// get the treeview for this tabpage
					TreeView tree = GetTreeView(newTabPage);
					_treeViews.Add(newTabPage.Text, tree);
					}

				// Always true at this point, since the block above registers any missing section.
				if(_treeViews.ContainsKey(rep.Section) == true)
					{
					// locate the appropriate treeview and add this report
					TreeView treeView = _treeViews[rep.Section];
					TreeNode treeNode = new TreeNode(rep.Name);
					treeNode.Tag = rep;
					
					string strAuthorName = string.Empty;

					// Use the company name for created by as needed
					if (rep.CreatedBy == Guid.Empty)
					{
						strAuthorName = "Torlaro Inc.";
					}
					else
					{
						NameGuidType author = _mesaApiUi.UserObjects.GetContactObject(rep.CreatedBy);
						if (author != null)
							strAuthorName = author.Name;
					}

					treeNode.ToolTipText = string.Format("Author: {0}", strAuthorName);
					treeView.Nodes.Add(treeNode);
					}
				}

			// keep lists sorted by name
			foreach (KeyValuePair<string, TreeView> pair in _treeViews)
				{
				// Sorting happens after all nodes are added, so node order and
				// GetSelectedNodeIndex positions are by node text, not API row order.
				pair.Value.Sort();
				}
			Cursor.Current = Cursors.Default;

			return true;
			}

		// find the index of the selected tree node
		private int GetSelectedNodeIndex()
			{
			// get the selected tabPage
			TabPage selectedPage = tabGallery.SelectedTab;
			if(selectedPage == null)
				{
				return -1;
				}

			// get the selected tabPage control
			TreeView treeView = GetTreeView(selectedPage);
			if(treeView == null)
				{
				return -1;
				}

			// get the selected tree node
			TreeNode tn = treeView.SelectedNode;
			if(tn == null)
				{
				return -1;
				}

			// All nodes are added at root level, so Index is the node's position in
			// treeView.Nodes.
			return(tn.Index);
			}

		// select an item in the tree node. force selection if invalid
		private void SetSelectedNodeIndex(int index)
			{
			// get the selected tabPage
			TabPage selectedPage = tabGallery.SelectedTab;
			if(selectedPage == null)
				{
				return;
				}

			// get the selected tabPage control
			TreeView treeView = GetTreeView(selectedPage);

			// set focus
			treeView.Select();

			// DoDelete passes the index only when a report was selected, so it is not negative
			// here; Math.Min pulls it back when the list shrank.
			if (treeView.Nodes.Count > 0)
			{
				// never use an index that is too high
				index = Math.Min(treeView.Nodes.Count - 1, index);

				// set the tree node
				treeView.SelectedNode = treeView.Nodes[index];
			}
			else
			{
				// update the description
				Label lblDescription = (Label)GetTreeView(selectedPage).Tag;
				// With an empty tree, the display label found through the Tag chain is cleared so
				// the deleted report's description does not linger.
				lblDescription = (Label)lblDescription.Tag;
				lblDescription.Text = string.Empty;
			}
			}

		private ReportInfo GetSelectedReport()
			{
			// get the selected tabPage
			TabPage selectedPage = tabGallery.SelectedTab;
			if(selectedPage == null)
				{
				return null;
				}

			// get the selected tabPage control
			TreeView treeView = GetTreeView(selectedPage);
			if(treeView == null)
				{
				return null;
				}

			TreeNode tn = treeView.SelectedNode;
			if(tn == null)
				{
				return null;
				}
	
			// The Tag is the ReportInfo set in LoadReports.
			return (ReportInfo)tn.Tag;
			}

		// set focus and selection
		private bool SelectTreeview()
			{
			TabPage selectedPage = tabGallery.SelectedTab;
			if(selectedPage == null)
				{
				return false;
				}

			TreeView treeView = GetTreeView(selectedPage);
			treeView.Select();
			if(treeView.Nodes.Count > 0)
				{
				// Setting SelectedNode raises AfterSelect, which refreshes the description or
				// preview for the first report.
				treeView.SelectedNode = treeView.Nodes[0];
				}

			return true;
			}

		#endregion

		#region Event handlers
		/// <summary>
		/// Double-clicking a tree node also lands here. The selection is stored first so
		/// SelectedReport is set in both modes. If the criteria dialog is cancelled, the gallery
		/// stays open.
		/// </summary>
		private void OnNext(object sender, System.EventArgs e)
			{
			_selReport = GetSelectedReport();

         if (_bOpenReport == true)
         {
				DialogResult = DialogResult.OK;
				Close();
				return;
         }

			using (ReportCriteria criteria = new ReportCriteria(_mesaApiUi, _selReport, _queryBuilderInvoker))
				{
				criteria.ShowDialog();
				if(criteria.DialogResult == DialogResult.OK)
					{
					// The criteria dialog's ReportInfo replaces the gallery selection, so callers
					// read the result from SelectedReport.
					_selReport = criteria.ReportInfo;
					_OneTimeSubreportInfo = criteria.OneTimeSubreportInfo;
					DialogResult = DialogResult.OK;
					Close();
					}
				}
			}

		/// <summary>
		/// Wired to the tab control's Enter, so moving focus into the tabs selects the first report
		/// of the current tab.
		/// </summary>
		private void OnTabEnter(object sender, System.EventArgs e)
			{
			SelectTreeview();
			UpdateButtons();
			}

		/// <summary>
		/// The order matters: data is read before the trees are built, and selection happens before
		/// the button state is computed. If ReadReports fails, LoadReports still runs, and the
		/// trees stay empty.
		/// </summary>
		private void OnLoad(object sender, System.EventArgs e)
			{
			ReadReports();
			LoadReports();
			SelectTreeview();
			UpdateButtons();
			}
		#endregion

		#region Designer-generated code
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
         this.components = new System.ComponentModel.Container();
         System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReportGallery));
         this.tabGallery = new System.Windows.Forms.TabControl();
         this.tabGeneral = new System.Windows.Forms.TabPage();
         this.tabCalendar = new System.Windows.Forms.TabPage();
         this.tabLabels = new System.Windows.Forms.TabPage();
         this.tabEnvelopes = new System.Windows.Forms.TabPage();
         this.btnNext = new System.Windows.Forms.Button();
         this.btnCancel = new System.Windows.Forms.Button();
         this.imageList = new System.Windows.Forms.ImageList(this.components);
         this.imageListPreview = new System.Windows.Forms.ImageList(this.components);
         this.tabGallery.SuspendLayout();
         this.SuspendLayout();
         // 
         // tabGallery
         // 
         this.tabGallery.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
         this.tabGallery.Controls.Add(this.tabGeneral);
         this.tabGallery.Controls.Add(this.tabCalendar);
         this.tabGallery.Controls.Add(this.tabLabels);
         this.tabGallery.Controls.Add(this.tabEnvelopes);
         this.tabGallery.Location = new System.Drawing.Point(12, 15);
         this.tabGallery.Name = "tabGallery";
         this.tabGallery.SelectedIndex = 0;
         this.tabGallery.Size = new System.Drawing.Size(476, 313);
         this.tabGallery.TabIndex = 1;
         this.tabGallery.Enter += new System.EventHandler(this.OnTabEnter);
         // 
         // tabGeneral
         // 
         this.tabGeneral.Location = new System.Drawing.Point(4, 22);
         this.tabGeneral.Name = "tabGeneral";
         this.tabGeneral.Padding = new System.Windows.Forms.Padding(3);
         this.tabGeneral.Size = new System.Drawing.Size(468, 287);
         this.tabGeneral.TabIndex = 0;
         this.tabGeneral.Text = "General";
         this.tabGeneral.UseVisualStyleBackColor = true;
         // 
         // tabCalendar
         // 
         this.tabCalendar.Location = new System.Drawing.Point(4, 22);
         this.tabCalendar.Name = "tabCalendar";
         this.tabCalendar.Padding = new System.Windows.Forms.Padding(3);
         this.tabCalendar.Size = new System.Drawing.Size(468, 287);
         this.tabCalendar.TabIndex = 1;
         this.tabCalendar.Text = "Calendar";
         this.tabCalendar.UseVisualStyleBackColor = true;
         // 
         // tabLabels
         // 
         this.tabLabels.Location = new System.Drawing.Point(4, 22);
         this.tabLabels.Name = "tabLabels";
         this.tabLabels.Size = new System.Drawing.Size(468, 287);
         this.tabLabels.TabIndex = 2;
         this.tabLabels.Text = "Labels";
         this.tabLabels.UseVisualStyleBackColor = true;
         // 
         // tabEnvelopes
         // 
         this.tabEnvelopes.Location = new System.Drawing.Point(4, 22);
         this.tabEnvelopes.Name = "tabEnvelopes";
         this.tabEnvelopes.Size = new System.Drawing.Size(468, 287);
         this.tabEnvelopes.TabIndex = 3;
         this.tabEnvelopes.Text = "Envelopes";
         this.tabEnvelopes.UseVisualStyleBackColor = true;
         // 
         // btnNext
         // 
         this.btnNext.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
         this.btnNext.Enabled = false;
         this.btnNext.Location = new System.Drawing.Point(326, 337);
         this.btnNext.Name = "btnNext";
         this.btnNext.Size = new System.Drawing.Size(75, 23);
         this.btnNext.TabIndex = 2;
         this.btnNext.Text = "&Next";
         this.btnNext.UseVisualStyleBackColor = true;
         this.btnNext.Click += new System.EventHandler(this.OnNext);
         // 
         // btnCancel
         // 
         this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
         this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
         this.btnCancel.Location = new System.Drawing.Point(409, 337);
         this.btnCancel.Name = "btnCancel";
         this.btnCancel.Size = new System.Drawing.Size(75, 23);
         this.btnCancel.TabIndex = 3;
         this.btnCancel.Text = "&Cancel";
         this.btnCancel.UseVisualStyleBackColor = true;
         // 
         // imageList
         // 
         this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
         this.imageList.TransparentColor = System.Drawing.Color.White;
         this.imageList.Images.SetKeyName(0, "Normal.bmp");
         this.imageList.Images.SetKeyName(1, "Selected.bmp");
         this.imageList.Images.SetKeyName(2, "Delete_SmallImage.PNG");
         // 
         // imageListPreview
         // 
         this.imageListPreview.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListPreview.ImageStream")));
         this.imageListPreview.TransparentColor = System.Drawing.Color.Fuchsia;
         this.imageListPreview.Images.SetKeyName(0, "Avery5160.bmp");
         this.imageListPreview.Images.SetKeyName(1, "Avery5161.bmp");
         this.imageListPreview.Images.SetKeyName(2, "Avery5163.bmp");
         this.imageListPreview.Images.SetKeyName(3, "Envelope No 10.bmp");
         // 
         // ReportGallery
         // 
         this.AcceptButton = this.btnNext;
         this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.CancelButton = this.btnCancel;
         this.ClientSize = new System.Drawing.Size(500, 367);
         this.Controls.Add(this.btnCancel);
         this.Controls.Add(this.btnNext);
         this.Controls.Add(this.tabGallery);
         this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
         this.MaximizeBox = false;
         this.MinimizeBox = false;
         this.Name = "ReportGallery";
         this.ShowInTaskbar = false;
         this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
         this.Text = "Report Gallery";
         this.Load += new System.EventHandler(this.OnLoad);
         this.tabGallery.ResumeLayout(false);
         this.ResumeLayout(false);

		}
		#endregion
	
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.TabControl tabGallery;
		private System.Windows.Forms.TabPage tabGeneral;
		private System.Windows.Forms.TabPage tabCalendar;
		private System.Windows.Forms.Button btnNext;
		private System.Windows.Forms.TabPage tabLabels;
		private System.Windows.Forms.TabPage tabEnvelopes;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.ImageList imageList;
		private System.Windows.Forms.ImageList imageListPreview;
		#endregion
		}
	}
