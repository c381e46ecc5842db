/*
 * Shows a maximised window that reports which items were created or modified by chosen users in a
 * chosen date range, and fetches the data from the server on a BackgroundWorker. Load checks login
 * and permission, and InitForm then fills the user and item-type lists and attaches the worker
 * handlers. Refresh captures the query and fetches per-user, per-type counts into a "summary"
 * table; selecting summary rows fetches full item rows once as "objects", and later selections
 * filter that table locally through a DataView. The three list buttons hand items to the main
 * application. All results pass through the shared currentReportDataSet and are routed by
 * retrievalType, and only one fetch runs at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Text;

using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinEditors;
using Infragistics.Win.UltraWinGrid;

using MesaApi;
using MesaUtilities;

using MesaAdmin;
using CBViews;
using MesaUIMgr;
using Mesa.CBImportWizard;

namespace Mesa
{
	/// <summary>
	/// Needs a MesaApiUi for every server call and the main application window for opening and
	/// listing items; both come from the constructor.
	/// </summary>
	internal class ObjectReportForm : System.Windows.Forms.Form
	{
        /// <summary>
        /// Set in Load and acted on in Shown, so a form that fails the login or permission check
        /// closes after it first appears.
        /// </summary>
        private bool needToClose = false;
        /// <summary>
        /// Comma-separated user GUIDs, captured only when a summary fetch starts and reused by
        /// every later fetch.
        /// </summary>
        private string userList = string.Empty;
        /// <summary>
        /// Comma-separated item-type ids, captured together with userList.
        /// </summary>
        private string objectTypes = string.Empty;
        /// <summary>
        /// Written by the details grid's MouseDown and read by its DoubleClick, so a double-click
        /// acts on the row pressed just before it.
        /// </summary>
        private UltraGridRow activeClickedRow = null;
        /// <summary>
        /// Every server call, lookup and image request goes through this; the grid row handlers
        /// return early when it is null.
        /// </summary>
        private MesaApiUi mesaApiUI = null;
        /// <summary>
        /// Holds "summary", the "objects" table once merged, and the cached "SubTotalUsers" and
        /// "SubTotalObjects" tables.
        /// </summary>
        private System.Data.DataSet currentReportDataSet = null;
        /// <summary>
        /// Set when the summary grid lays out. DetailsRetrieved filters nothing while this is null.
        /// </summary>
        private UltraGridColumn summaryTypeCol = null;
        /// <summary>
        /// Filtered view over the "objects" table that backs the details grid. It is reset to null
        /// at the start of each fetch and rebuilt on the next filter.
        /// </summary>
        private System.Data.DataView dvListing = null;
        /// <summary>
        /// One worker serves all three fetch kinds. Its IsBusy flag gates new requests and disables
        /// the buttons.
        /// </summary>
        private BackgroundWorker worker = new BackgroundWorker();
        /// <summary>
        /// True when the query searches by modified date instead of created date; set from the Date
        /// Type option set when a summary fetch starts.
        /// </summary>
        private bool searchModified = false;
        /// <summary>
        /// Passed to the server as the flag that selects full item rows; it is false only for
        /// summary fetches.
        /// </summary>
        private bool allInformation = false;
        /// <summary>
        /// Start of the queried range, fixed when a summary fetch starts. It stays
        /// DateTime.MinValue until the first summary.
        /// </summary>
        private DateTime reportStartDate = DateTime.MinValue;
        /// <summary>
        /// End of the queried range, captured together with reportStartDate.
        /// </summary>
        private DateTime reportEndDate = DateTime.MinValue;
        /// <summary>
        /// Read in RunWorkerCompleted to route the result. It changes only while the worker is
        /// idle, so it always matches the fetch in flight.
        /// </summary>
        private RetrievalType retrievalType = RetrievalType.Summary;
        /// <summary>
        /// Chooses what ObjectListRetrieved returns. RefreshObjectList overwrites it before each
        /// use, so this starting value is never read.
        /// </summary>
        private ReturnObjectListType returnObjectListType = ReturnObjectListType.ListingSelected;

        /// <summary>
        /// Chooses both the server request and how RunWorkerCompleted handles the result: Summary
        /// replaces the dataset, while Details and ObjectList merge item rows into it.
        /// </summary>
        private enum RetrievalType
        {
            Summary,
            Details,
            ObjectList
        }

        /// <summary>
        /// The values must stay in the same order as the items of ultraOptionSetSubTotal, because
        /// CheckedIndex is cast directly to this enum.
        /// </summary>
        private enum SubTotalOptions
        {
            None,
            Users,
            Objects
        }

        /// <summary>
        /// All returns every fetched item, Listing returns the rows currently passing the details
        /// filter, and ListingSelected returns only the selected detail rows.
        /// </summary>
        private enum ReturnObjectListType
        {
            All,
            Listing,
            ListingSelected
        }

		private System.ComponentModel.Container components = null;
        private Infragistics.Win.Misc.UltraButton ultrabtnGetReport;
        /// <summary>
        /// Receives the items that are opened or listed from this form.
        /// </summary>
        private FenriNor mainApp;
        private ListView lvMesaUsers;
        private ColumnHeader col1;
        private ListView lvObjectTypes;
        private ColumnHeader columnHeader1;
        private Panel panel1;
        private Splitter splitter1;
        private UltraGrid ultraGridSummary;
        private UltraGrid ultraGridDetails;
        private GroupBox groupBox3;
        private Panel panel2;
        private Splitter splitter2;
        private Panel panel3;
        private Splitter splitter3;
        private Infragistics.Win.Misc.UltraButton ultrabtnReturnAll;
        private Infragistics.Win.Misc.UltraButton ultrabtnReturnListing;
        private Infragistics.Win.Misc.UltraButton ultraListingSelected;
        private GroupBox groupBox4;
        private UltraOptionSet ultraOptionSetSubTotal;
        private GroupBox groupBox5;
        private UltraOptionSet ultraOptionSetDateType;
        private UltraLabel ultraLabel1;
        private UltraLabel ultraLabel2;
        private UltraButton ultraButtonFilter;
        private Panel panel4;
        private Panel panel5;
        private UltraButton btnClose;
        private PictureBox picBoxBusy;
        private UltraLabel lblDateRange;
        private DateSelectorCtrl2 dateSelectorCtrl;

		/// <summary>
		/// Only stores the references. Login and permission are checked later in Load, so a null or
		/// logged-out API object is reported there instead of failing here.
		/// </summary>
		public ObjectReportForm(MesaApiUi mesaApiUI, FenriNor mainMesaApp)
		{
			InitializeComponent();

            this.mesaApiUI = mesaApiUI;
            this.mainApp = mainMesaApp;
		}

		/// <summary>
		/// Disposes the designer container when it exists, then lets the base form dispose its
		/// child controls.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Builds the layout and wires every event handler. The three list buttons start disabled
		/// until EnableButtons turns them on, the filter panel of user and type lists starts
		/// hidden, and the date label keeps its design text until the selector raises DateChanged.
		/// </summary>
		private void InitializeComponent()
		{
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinGrid.UltraGridBand ultraGridBand1 = new Infragistics.Win.UltraWinGrid.UltraGridBand("", -1);
            Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance4 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance5 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance6 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance7 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance8 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance9 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance10 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance11 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance12 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance13 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance14 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance15 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance16 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance17 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance18 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance19 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance20 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance21 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance22 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance23 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance24 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance25 = new Infragistics.Win.Appearance();
            Infragistics.Win.ValueListItem valueListItem1 = new Infragistics.Win.ValueListItem();
            Infragistics.Win.ValueListItem valueListItem2 = new Infragistics.Win.ValueListItem();
            Infragistics.Win.ValueListItem valueListItem3 = new Infragistics.Win.ValueListItem();
            Infragistics.Win.ValueListItem valueListItem4 = new Infragistics.Win.ValueListItem();
            Infragistics.Win.ValueListItem valueListItem5 = new Infragistics.Win.ValueListItem();
            Infragistics.Win.Appearance appearance26 = new Infragistics.Win.Appearance();
            this.ultrabtnGetReport = new Infragistics.Win.Misc.UltraButton();
            this.ultraGridSummary = new Infragistics.Win.UltraWinGrid.UltraGrid();
            this.lvMesaUsers = new System.Windows.Forms.ListView();
            this.col1 = new System.Windows.Forms.ColumnHeader();
            this.lvObjectTypes = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.panel1 = new System.Windows.Forms.Panel();
            this.ultraGridDetails = new Infragistics.Win.UltraWinGrid.UltraGrid();
            this.ultraLabel2 = new Infragistics.Win.Misc.UltraLabel();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.ultraLabel1 = new Infragistics.Win.Misc.UltraLabel();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.lblDateRange = new Infragistics.Win.Misc.UltraLabel();
            this.dateSelectorCtrl = new DateSelectorCtrl2();
            this.panel2 = new System.Windows.Forms.Panel();
            this.splitter2 = new System.Windows.Forms.Splitter();
            this.panel3 = new System.Windows.Forms.Panel();
            this.splitter3 = new System.Windows.Forms.Splitter();
            this.ultrabtnReturnListing = new Infragistics.Win.Misc.UltraButton();
            this.ultrabtnReturnAll = new Infragistics.Win.Misc.UltraButton();
            this.ultraListingSelected = new Infragistics.Win.Misc.UltraButton();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.ultraOptionSetSubTotal = new Infragistics.Win.UltraWinEditors.UltraOptionSet();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.ultraOptionSetDateType = new Infragistics.Win.UltraWinEditors.UltraOptionSet();
            this.ultraButtonFilter = new Infragistics.Win.Misc.UltraButton();
            this.panel4 = new System.Windows.Forms.Panel();
            this.picBoxBusy = new System.Windows.Forms.PictureBox();
            this.panel5 = new System.Windows.Forms.Panel();
            this.btnClose = new Infragistics.Win.Misc.UltraButton();
            ((System.ComponentModel.ISupportInitialize)(this.ultraGridSummary)).BeginInit();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraGridDetails)).BeginInit();
            this.groupBox3.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panel3.SuspendLayout();
            this.groupBox4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraOptionSetSubTotal)).BeginInit();
            this.groupBox5.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraOptionSetDateType)).BeginInit();
            this.panel4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picBoxBusy)).BeginInit();
            this.panel5.SuspendLayout();
            this.SuspendLayout();
            // 
            // ultrabtnGetReport
            // 
            this.ultrabtnGetReport.Location = new System.Drawing.Point(3, 3);
            this.ultrabtnGetReport.Name = "ultrabtnGetReport";
            this.ultrabtnGetReport.Size = new System.Drawing.Size(90, 23);
            this.ultrabtnGetReport.TabIndex = 0;
            this.ultrabtnGetReport.Text = "Refresh";
            this.ultrabtnGetReport.Click += new System.EventHandler(this.ultrabtnGetReport_Click);
            // 
            // ultraGridSummary
            // 
            this.ultraGridSummary.Cursor = System.Windows.Forms.Cursors.Default;
            appearance1.BackColor = System.Drawing.SystemColors.Window;
            appearance1.BorderColor = System.Drawing.Color.FromArgb(122, 150, 223);
            this.ultraGridSummary.DisplayLayout.Appearance = appearance1;
            ultraGridBand1.Header.Caption = "ab";
            this.ultraGridSummary.DisplayLayout.BandsSerializer.Add(ultraGridBand1);
            this.ultraGridSummary.DisplayLayout.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
            this.ultraGridSummary.DisplayLayout.CaptionVisible = Infragistics.Win.DefaultableBoolean.False;
            appearance2.BackColor = System.Drawing.SystemColors.ActiveBorder;
            appearance2.BackColor2 = System.Drawing.SystemColors.ControlDark;
            appearance2.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
            appearance2.BorderColor = System.Drawing.SystemColors.Window;
            this.ultraGridSummary.DisplayLayout.GroupByBox.Appearance = appearance2;
            appearance3.ForeColor = System.Drawing.SystemColors.GrayText;
            this.ultraGridSummary.DisplayLayout.GroupByBox.BandLabelAppearance = appearance3;
            this.ultraGridSummary.DisplayLayout.GroupByBox.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
            this.ultraGridSummary.DisplayLayout.GroupByBox.Hidden = true;
            appearance4.BackColor = System.Drawing.SystemColors.ControlLightLight;
            appearance4.BackColor2 = System.Drawing.SystemColors.Control;
            appearance4.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
            appearance4.ForeColor = System.Drawing.SystemColors.GrayText;
            this.ultraGridSummary.DisplayLayout.GroupByBox.PromptAppearance = appearance4;
            this.ultraGridSummary.DisplayLayout.MaxColScrollRegions = 1;
            this.ultraGridSummary.DisplayLayout.MaxRowScrollRegions = 1;
            appearance5.BackColor = System.Drawing.SystemColors.Window;
            appearance5.ForeColor = System.Drawing.SystemColors.ControlText;
            this.ultraGridSummary.DisplayLayout.Override.ActiveCellAppearance = appearance5;
            appearance6.BackColor = System.Drawing.SystemColors.Highlight;
            appearance6.ForeColor = System.Drawing.SystemColors.HighlightText;
            this.ultraGridSummary.DisplayLayout.Override.ActiveRowAppearance = appearance6;
            this.ultraGridSummary.DisplayLayout.Override.AllowDelete = Infragistics.Win.DefaultableBoolean.False;
            this.ultraGridSummary.DisplayLayout.Override.AllowRowFiltering = Infragistics.Win.DefaultableBoolean.True;
            this.ultraGridSummary.DisplayLayout.Override.BorderStyleCell = Infragistics.Win.UIElementBorderStyle.Dotted;
            this.ultraGridSummary.DisplayLayout.Override.BorderStyleRow = Infragistics.Win.UIElementBorderStyle.Dotted;
            appearance7.BackColor = System.Drawing.SystemColors.Window;
            this.ultraGridSummary.DisplayLayout.Override.CardAreaAppearance = appearance7;
            appearance8.BorderColor = System.Drawing.Color.Silver;
            appearance8.TextTrimming = Infragistics.Win.TextTrimming.EllipsisCharacter;
            this.ultraGridSummary.DisplayLayout.Override.CellAppearance = appearance8;
            this.ultraGridSummary.DisplayLayout.Override.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.EditAndSelectText;
            this.ultraGridSummary.DisplayLayout.Override.CellPadding = 0;
            appearance9.BackColor = System.Drawing.SystemColors.Control;
            appearance9.BackColor2 = System.Drawing.SystemColors.ControlDark;
            appearance9.BackGradientAlignment = Infragistics.Win.GradientAlignment.Element;
            appearance9.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
            appearance9.BorderColor = System.Drawing.SystemColors.Window;
            this.ultraGridSummary.DisplayLayout.Override.GroupByRowAppearance = appearance9;
            appearance10.TextHAlignAsString = "Center";
            this.ultraGridSummary.DisplayLayout.Override.HeaderAppearance = appearance10;
            this.ultraGridSummary.DisplayLayout.Override.HeaderClickAction = Infragistics.Win.UltraWinGrid.HeaderClickAction.SortMulti;
            this.ultraGridSummary.DisplayLayout.Override.HeaderStyle = Infragistics.Win.HeaderStyle.WindowsXPCommand;
            appearance11.BackColor = System.Drawing.SystemColors.Window;
            appearance11.BorderColor = System.Drawing.Color.Silver;
            this.ultraGridSummary.DisplayLayout.Override.RowAppearance = appearance11;
            appearance12.BackColor = System.Drawing.SystemColors.ControlLight;
            this.ultraGridSummary.DisplayLayout.Override.TemplateAddRowAppearance = appearance12;
            this.ultraGridSummary.DisplayLayout.ScrollBounds = Infragistics.Win.UltraWinGrid.ScrollBounds.ScrollToFill;
            this.ultraGridSummary.DisplayLayout.ScrollStyle = Infragistics.Win.UltraWinGrid.ScrollStyle.Immediate;
            this.ultraGridSummary.DisplayLayout.ViewStyleBand = Infragistics.Win.UltraWinGrid.ViewStyleBand.OutlookGroupBy;
            this.ultraGridSummary.Dock = System.Windows.Forms.DockStyle.Top;
            this.ultraGridSummary.Location = new System.Drawing.Point(0, 16);
            this.ultraGridSummary.Name = "ultraGridSummary";
            this.ultraGridSummary.Size = new System.Drawing.Size(563, 226);
            this.ultraGridSummary.TabIndex = 0;
            this.ultraGridSummary.InitializeRow += new Infragistics.Win.UltraWinGrid.InitializeRowEventHandler(this.ultraGridSummary_InitializeRow);
            this.ultraGridSummary.InitializeLayout += new Infragistics.Win.UltraWinGrid.InitializeLayoutEventHandler(this.ultraGridSummary_InitializeLayout);
            this.ultraGridSummary.KeyUp += new System.Windows.Forms.KeyEventHandler(this.ultraGridKeyUp);
            this.ultraGridSummary.AfterSelectChange += new Infragistics.Win.UltraWinGrid.AfterSelectChangeEventHandler(this.ultraGridSummary_AfterSelectChange);
            // 
            // lvMesaUsers
            // 
            this.lvMesaUsers.CheckBoxes = true;
            this.lvMesaUsers.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.col1});
            this.lvMesaUsers.Dock = System.Windows.Forms.DockStyle.Top;
            this.lvMesaUsers.Location = new System.Drawing.Point(0, 0);
            this.lvMesaUsers.Name = "lvMesaUsers";
            this.lvMesaUsers.Size = new System.Drawing.Size(189, 315);
            this.lvMesaUsers.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.lvMesaUsers.TabIndex = 0;
            this.lvMesaUsers.UseCompatibleStateImageBehavior = false;
            this.lvMesaUsers.View = System.Windows.Forms.View.Details;
            this.lvMesaUsers.KeyUp += new System.Windows.Forms.KeyEventHandler(this.lv_KeyUp);
            // 
            // col1
            // 
            this.col1.Text = "Users to Include in Query";
            this.col1.Width = 184;
            // 
            // lvObjectTypes
            // 
            this.lvObjectTypes.CheckBoxes = true;
            this.lvObjectTypes.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
            this.lvObjectTypes.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvObjectTypes.Location = new System.Drawing.Point(0, 322);
            this.lvObjectTypes.Name = "lvObjectTypes";
            this.lvObjectTypes.Size = new System.Drawing.Size(189, 107);
            this.lvObjectTypes.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.lvObjectTypes.TabIndex = 1;
            this.lvObjectTypes.UseCompatibleStateImageBehavior = false;
            this.lvObjectTypes.View = System.Windows.Forms.View.Details;
            this.lvObjectTypes.KeyUp += new System.Windows.Forms.KeyEventHandler(this.lv_KeyUp);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Items to Include in Query";
            this.columnHeader1.Width = 185;
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.Transparent;
            this.panel1.Controls.Add(this.ultraGridDetails);
            this.panel1.Controls.Add(this.ultraLabel2);
            this.panel1.Controls.Add(this.splitter1);
            this.panel1.Controls.Add(this.ultraGridSummary);
            this.panel1.Controls.Add(this.ultraLabel1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(196, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(563, 429);
            this.panel1.TabIndex = 19;
            // 
            // ultraGridDetails
            // 
            this.ultraGridDetails.Cursor = System.Windows.Forms.Cursors.Default;
            appearance13.BackColor = System.Drawing.SystemColors.Window;
            appearance13.BorderColor = System.Drawing.Color.FromArgb(122, 150, 223);
            this.ultraGridDetails.DisplayLayout.Appearance = appearance13;
            this.ultraGridDetails.DisplayLayout.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
            this.ultraGridDetails.DisplayLayout.CaptionVisible = Infragistics.Win.DefaultableBoolean.False;
            appearance14.BackColor = System.Drawing.SystemColors.ActiveBorder;
            appearance14.BackColor2 = System.Drawing.SystemColors.ControlDark;
            appearance14.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
            appearance14.BorderColor = System.Drawing.SystemColors.Window;
            this.ultraGridDetails.DisplayLayout.GroupByBox.Appearance = appearance14;
            appearance15.ForeColor = System.Drawing.SystemColors.GrayText;
            this.ultraGridDetails.DisplayLayout.GroupByBox.BandLabelAppearance = appearance15;
            this.ultraGridDetails.DisplayLayout.GroupByBox.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
            this.ultraGridDetails.DisplayLayout.GroupByBox.Hidden = true;
            appearance16.BackColor = System.Drawing.SystemColors.ControlLightLight;
            appearance16.BackColor2 = System.Drawing.SystemColors.Control;
            appearance16.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
            appearance16.ForeColor = System.Drawing.SystemColors.GrayText;
            this.ultraGridDetails.DisplayLayout.GroupByBox.PromptAppearance = appearance16;
            this.ultraGridDetails.DisplayLayout.MaxColScrollRegions = 1;
            this.ultraGridDetails.DisplayLayout.MaxRowScrollRegions = 1;
            appearance17.BackColor = System.Drawing.SystemColors.Window;
            appearance17.ForeColor = System.Drawing.SystemColors.ControlText;
            this.ultraGridDetails.DisplayLayout.Override.ActiveCellAppearance = appearance17;
            appearance18.BackColor = System.Drawing.SystemColors.Highlight;
            appearance18.ForeColor = System.Drawing.SystemColors.HighlightText;
            this.ultraGridDetails.DisplayLayout.Override.ActiveRowAppearance = appearance18;
            this.ultraGridDetails.DisplayLayout.Override.AllowDelete = Infragistics.Win.DefaultableBoolean.False;
            this.ultraGridDetails.DisplayLayout.Override.AllowRowFiltering = Infragistics.Win.DefaultableBoolean.True;
            this.ultraGridDetails.DisplayLayout.Override.BorderStyleCell = Infragistics.Win.UIElementBorderStyle.Dotted;
            this.ultraGridDetails.DisplayLayout.Override.BorderStyleRow = Infragistics.Win.UIElementBorderStyle.Dotted;
            appearance19.BackColor = System.Drawing.SystemColors.Window;
            this.ultraGridDetails.DisplayLayout.Override.CardAreaAppearance = appearance19;
            appearance20.BorderColor = System.Drawing.Color.Silver;
            appearance20.TextTrimming = Infragistics.Win.TextTrimming.EllipsisCharacter;
            this.ultraGridDetails.DisplayLayout.Override.CellAppearance = appearance20;
            this.ultraGridDetails.DisplayLayout.Override.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.EditAndSelectText;
            this.ultraGridDetails.DisplayLayout.Override.CellPadding = 0;
            appearance21.BackColor = System.Drawing.SystemColors.Control;
            appearance21.BackColor2 = System.Drawing.SystemColors.ControlDark;
            appearance21.BackGradientAlignment = Infragistics.Win.GradientAlignment.Element;
            appearance21.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
            appearance21.BorderColor = System.Drawing.SystemColors.Window;
            this.ultraGridDetails.DisplayLayout.Override.GroupByRowAppearance = appearance21;
            appearance22.TextHAlignAsString = "Left";
            this.ultraGridDetails.DisplayLayout.Override.HeaderAppearance = appearance22;
            this.ultraGridDetails.DisplayLayout.Override.HeaderClickAction = Infragistics.Win.UltraWinGrid.HeaderClickAction.SortMulti;
            this.ultraGridDetails.DisplayLayout.Override.HeaderStyle = Infragistics.Win.HeaderStyle.WindowsXPCommand;
            appearance23.BackColor = System.Drawing.SystemColors.Window;
            appearance23.BorderColor = System.Drawing.Color.Silver;
            this.ultraGridDetails.DisplayLayout.Override.RowAppearance = appearance23;
            appearance24.BackColor = System.Drawing.SystemColors.ControlLight;
            this.ultraGridDetails.DisplayLayout.Override.TemplateAddRowAppearance = appearance24;
            this.ultraGridDetails.DisplayLayout.ScrollBounds = Infragistics.Win.UltraWinGrid.ScrollBounds.ScrollToFill;
            this.ultraGridDetails.DisplayLayout.ScrollStyle = Infragistics.Win.UltraWinGrid.ScrollStyle.Immediate;
            this.ultraGridDetails.DisplayLayout.ViewStyleBand = Infragistics.Win.UltraWinGrid.ViewStyleBand.OutlookGroupBy;
            this.ultraGridDetails.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ultraGridDetails.Location = new System.Drawing.Point(0, 267);
            this.ultraGridDetails.Name = "ultraGridDetails";
            this.ultraGridDetails.Size = new System.Drawing.Size(563, 162);
            this.ultraGridDetails.TabIndex = 1;
            this.ultraGridDetails.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ultraGridDetails_MouseDown);
            this.ultraGridDetails.InitializeRow += new Infragistics.Win.UltraWinGrid.InitializeRowEventHandler(this.ultraGridDetails_InitializeRow);
            this.ultraGridDetails.DoubleClick += new System.EventHandler(this.ultraGridDetails_DoubleClick);
            this.ultraGridDetails.InitializeLayout += new Infragistics.Win.UltraWinGrid.InitializeLayoutEventHandler(this.ultraGridDetails_InitializeLayout);
            this.ultraGridDetails.KeyUp += new System.Windows.Forms.KeyEventHandler(this.ultraGridKeyUp);
            this.ultraGridDetails.AfterSelectChange += new Infragistics.Win.UltraWinGrid.AfterSelectChangeEventHandler(this.ultraGridDetails_AfterSelectChange);
            // 
            // ultraLabel2
            // 
            this.ultraLabel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.ultraLabel2.Location = new System.Drawing.Point(0, 250);
            this.ultraLabel2.Name = "ultraLabel2";
            this.ultraLabel2.Size = new System.Drawing.Size(563, 17);
            this.ultraLabel2.TabIndex = 4;
            this.ultraLabel2.Text = "Detailed List of Items Selected Above";
            // 
            // splitter1
            // 
            this.splitter1.BackColor = System.Drawing.Color.FromArgb(216, 228, 248);
            this.splitter1.Dock = System.Windows.Forms.DockStyle.Top;
            this.splitter1.Location = new System.Drawing.Point(0, 242);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(563, 8);
            this.splitter1.TabIndex = 2;
            this.splitter1.TabStop = false;
            // 
            // ultraLabel1
            // 
            this.ultraLabel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.ultraLabel1.Location = new System.Drawing.Point(0, 0);
            this.ultraLabel1.Name = "ultraLabel1";
            this.ultraLabel1.Size = new System.Drawing.Size(563, 16);
            this.ultraLabel1.TabIndex = 3;
            this.ultraLabel1.Text = "List of Torlaro Items Modified or Created that Match your Query";
            // 
            // groupBox3
            // 
            this.groupBox3.BackColor = System.Drawing.Color.Transparent;
            this.groupBox3.Controls.Add(this.lblDateRange);
            this.groupBox3.Controls.Add(this.dateSelectorCtrl);
            this.groupBox3.Location = new System.Drawing.Point(5, 32);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(292, 76);
            this.groupBox3.TabIndex = 5;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Date Range";
            // 
            // lblDateRange
            // 
            appearance25.TextHAlignAsString = "Center";
            appearance25.TextVAlignAsString = "Middle";
            this.lblDateRange.Appearance = appearance25;
            this.lblDateRange.Location = new System.Drawing.Point(10, 44);
            this.lblDateRange.Name = "lblDateRange";
            this.lblDateRange.Size = new System.Drawing.Size(273, 23);
            this.lblDateRange.TabIndex = 5;
            this.lblDateRange.Text = "Today";
            // 
            // dateSelectorCtrl
            // 
            this.dateSelectorCtrl.AllowWildcard = false;
            this.dateSelectorCtrl.BackColor = System.Drawing.Color.Transparent;
            this.dateSelectorCtrl.CurrentDateRange = DateRange.LastMonth;
            this.dateSelectorCtrl.Location = new System.Drawing.Point(10, 17);
            this.dateSelectorCtrl.Name = "dateSelectorCtrl";
            this.dateSelectorCtrl.Size = new System.Drawing.Size(273, 21);
            this.dateSelectorCtrl.TabIndex = 0;
            this.dateSelectorCtrl.DateChanged += new DateChangeEventHandler(this.dateSelectorCtrl_DateChanged);
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.Color.Transparent;
            this.panel2.Controls.Add(this.lvObjectTypes);
            this.panel2.Controls.Add(this.splitter2);
            this.panel2.Controls.Add(this.lvMesaUsers);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Left;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(189, 429);
            this.panel2.TabIndex = 24;
            this.panel2.Visible = false;
            // 
            // splitter2
            // 
            this.splitter2.BackColor = System.Drawing.Color.FromArgb(216, 228, 248);
            this.splitter2.Dock = System.Windows.Forms.DockStyle.Top;
            this.splitter2.Location = new System.Drawing.Point(0, 315);
            this.splitter2.Name = "splitter2";
            this.splitter2.Size = new System.Drawing.Size(189, 7);
            this.splitter2.TabIndex = 16;
            this.splitter2.TabStop = false;
            // 
            // panel3
            // 
            this.panel3.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel3.BackColor = System.Drawing.Color.Transparent;
            this.panel3.Controls.Add(this.panel1);
            this.panel3.Controls.Add(this.splitter3);
            this.panel3.Controls.Add(this.panel2);
            this.panel3.Location = new System.Drawing.Point(3, 110);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(759, 429);
            this.panel3.TabIndex = 25;
            // 
            // splitter3
            // 
            this.splitter3.BackColor = System.Drawing.Color.FromArgb(216, 228, 248);
            this.splitter3.Location = new System.Drawing.Point(189, 0);
            this.splitter3.Name = "splitter3";
            this.splitter3.Size = new System.Drawing.Size(7, 429);
            this.splitter3.TabIndex = 25;
            this.splitter3.TabStop = false;
            // 
            // ultrabtnReturnListing
            // 
            this.ultrabtnReturnListing.Enabled = false;
            this.ultrabtnReturnListing.Location = new System.Drawing.Point(195, 3);
            this.ultrabtnReturnListing.Name = "ultrabtnReturnListing";
            this.ultrabtnReturnListing.Size = new System.Drawing.Size(90, 23);
            this.ultrabtnReturnListing.TabIndex = 3;
            this.ultrabtnReturnListing.Text = " List Selected";
            this.ultrabtnReturnListing.Click += new System.EventHandler(this.ultrabtnReturnCurrentView_Click);
            // 
            // ultrabtnReturnAll
            // 
            this.ultrabtnReturnAll.Enabled = false;
            this.ultrabtnReturnAll.Location = new System.Drawing.Point(99, 3);
            this.ultrabtnReturnAll.Name = "ultrabtnReturnAll";
            this.ultrabtnReturnAll.Size = new System.Drawing.Size(90, 23);
            this.ultrabtnReturnAll.TabIndex = 2;
            this.ultrabtnReturnAll.Text = "List All";
            this.ultrabtnReturnAll.Click += new System.EventHandler(this.ultrabtnReturnAll_Click);
            // 
            // ultraListingSelected
            // 
            this.ultraListingSelected.Enabled = false;
            this.ultraListingSelected.Location = new System.Drawing.Point(291, 3);
            this.ultraListingSelected.Name = "ultraListingSelected";
            this.ultraListingSelected.Size = new System.Drawing.Size(90, 23);
            this.ultraListingSelected.TabIndex = 4;
            this.ultraListingSelected.Text = "View Selected";
            this.ultraListingSelected.Click += new System.EventHandler(this.ultraListingSelected_Click);
            // 
            // groupBox4
            // 
            this.groupBox4.BackColor = System.Drawing.Color.Transparent;
            this.groupBox4.Controls.Add(this.ultraOptionSetSubTotal);
            this.groupBox4.Location = new System.Drawing.Point(395, 32);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(83, 76);
            this.groupBox4.TabIndex = 8;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "SubTotal";
            // 
            // ultraOptionSetSubTotal
            // 
            this.ultraOptionSetSubTotal.BorderStyle = Infragistics.Win.UIElementBorderStyle.None;
            this.ultraOptionSetSubTotal.CheckedIndex = 0;
            valueListItem1.DataValue = "SubTotalNone";
            valueListItem1.DisplayText = "None";
            valueListItem2.DataValue = "SubTotalUsers";
            valueListItem2.DisplayText = "Users";
            valueListItem3.DataValue = "SubTotalObjects";
            valueListItem3.DisplayText = "Items";
            this.ultraOptionSetSubTotal.Items.AddRange(new Infragistics.Win.ValueListItem[] {
            valueListItem1,
            valueListItem2,
            valueListItem3});
            this.ultraOptionSetSubTotal.ItemSpacingVertical = 3;
            this.ultraOptionSetSubTotal.Location = new System.Drawing.Point(8, 18);
            this.ultraOptionSetSubTotal.Name = "ultraOptionSetSubTotal";
            this.ultraOptionSetSubTotal.Size = new System.Drawing.Size(70, 51);
            this.ultraOptionSetSubTotal.TabIndex = 0;
            this.ultraOptionSetSubTotal.Text = "None";
            this.ultraOptionSetSubTotal.ValueChanged += new System.EventHandler(this.ultraOptionSetSubTotal_ValueChanged);
            // 
            // groupBox5
            // 
            this.groupBox5.BackColor = System.Drawing.Color.Transparent;
            this.groupBox5.Controls.Add(this.ultraOptionSetDateType);
            this.groupBox5.Location = new System.Drawing.Point(300, 32);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.Size = new System.Drawing.Size(89, 76);
            this.groupBox5.TabIndex = 6;
            this.groupBox5.TabStop = false;
            this.groupBox5.Text = "Date Type";
            // 
            // ultraOptionSetDateType
            // 
            this.ultraOptionSetDateType.BorderStyle = Infragistics.Win.UIElementBorderStyle.None;
            this.ultraOptionSetDateType.CheckedIndex = 0;
            valueListItem4.DataValue = "";
            valueListItem4.DisplayText = "Created";
            valueListItem5.DataValue = "";
            valueListItem5.DisplayText = "Modified";
            this.ultraOptionSetDateType.Items.AddRange(new Infragistics.Win.ValueListItem[] {
            valueListItem4,
            valueListItem5});
            this.ultraOptionSetDateType.ItemSpacingVertical = 3;
            this.ultraOptionSetDateType.Location = new System.Drawing.Point(8, 18);
            this.ultraOptionSetDateType.Name = "ultraOptionSetDateType";
            this.ultraOptionSetDateType.Size = new System.Drawing.Size(68, 46);
            this.ultraOptionSetDateType.TabIndex = 0;
            this.ultraOptionSetDateType.Text = "Created";
            // 
            // ultraButtonFilter
            // 
            this.ultraButtonFilter.Location = new System.Drawing.Point(387, 3);
            this.ultraButtonFilter.Name = "ultraButtonFilter";
            this.ultraButtonFilter.Size = new System.Drawing.Size(90, 23);
            this.ultraButtonFilter.TabIndex = 4;
            this.ultraButtonFilter.Text = "Filter";
            this.ultraButtonFilter.Click += new System.EventHandler(this.ultraButtonFilter_Click);
            // 
            // panel4
            // 
            this.panel4.Controls.Add(this.picBoxBusy);
            this.panel4.Controls.Add(this.groupBox4);
            this.panel4.Controls.Add(this.ultrabtnGetReport);
            this.panel4.Controls.Add(this.panel3);
            this.panel4.Controls.Add(this.groupBox3);
            this.panel4.Controls.Add(this.groupBox5);
            this.panel4.Controls.Add(this.ultrabtnReturnListing);
            this.panel4.Controls.Add(this.ultraListingSelected);
            this.panel4.Controls.Add(this.ultrabtnReturnAll);
            this.panel4.Controls.Add(this.ultraButtonFilter);
            this.panel4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel4.Location = new System.Drawing.Point(0, 21);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(767, 544);
            this.panel4.TabIndex = 26;
            // 
            // picBoxBusy
            // 
            this.picBoxBusy.Image = global::Mesa.Properties.Resources.flower;
            this.picBoxBusy.Location = new System.Drawing.Point(483, 7);
            this.picBoxBusy.Name = "picBoxBusy";
            this.picBoxBusy.Size = new System.Drawing.Size(15, 15);
            this.picBoxBusy.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.picBoxBusy.TabIndex = 35;
            this.picBoxBusy.TabStop = false;
            this.picBoxBusy.Visible = false;
            // 
            // panel5
            // 
            this.panel5.Controls.Add(this.btnClose);
            this.panel5.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel5.Location = new System.Drawing.Point(0, 0);
            this.panel5.Name = "panel5";
            this.panel5.Size = new System.Drawing.Size(767, 21);
            this.panel5.TabIndex = 27;
            // 
            // btnClose
            // 
            appearance26.TextHAlignAsString = "Right";
            appearance26.TextVAlignAsString = "Middle";
            this.btnClose.Appearance = appearance26;
            this.btnClose.ButtonStyle = Infragistics.Win.UIElementButtonStyle.FlatBorderless;
            this.btnClose.Dock = System.Windows.Forms.DockStyle.Right;
            this.btnClose.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnClose.Location = new System.Drawing.Point(747, 0);
            this.btnClose.Name = "btnClose";
            this.btnClose.ShowFocusRect = false;
            this.btnClose.ShowOutline = false;
            this.btnClose.Size = new System.Drawing.Size(20, 21);
            this.btnClose.TabIndex = 16;
            this.btnClose.Text = "x";
            this.btnClose.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // ObjectReportForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackColor = System.Drawing.Color.FromArgb(216, 228, 248);
            this.ClientSize = new System.Drawing.Size(767, 565);
            this.Controls.Add(this.panel4);
            this.Controls.Add(this.panel5);
            this.MinimizeBox = false;
            this.Name = "ObjectReportForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "User Activity";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.ObjectReportForm_Load);
            this.Shown += new System.EventHandler(this.ObjectReportForm_Shown);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ObjectReportForm_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.ultraGridSummary)).EndInit();
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ultraGridDetails)).EndInit();
            this.groupBox3.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.groupBox4.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ultraOptionSetSubTotal)).EndInit();
            this.groupBox5.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ultraOptionSetDateType)).EndInit();
            this.panel4.ResumeLayout(false);
            this.panel4.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picBoxBusy)).EndInit();
            this.panel5.ResumeLayout(false);
            this.ResumeLayout(false);
		}

		#endregion

		/// <summary>
		/// Checks login, then permission. On failure, InitForm is skipped, so the lists stay empty
		/// and the worker handlers are never attached.
		/// </summary>
		private void ObjectReportForm_Load(object sender, System.EventArgs e)
        {
            // Stays empty when both checks pass; any text here means the form must close.
            string msg = string.Empty;
            // The null test comes first, so the permission call never runs on a missing API
            // object.
            if (mesaApiUI == null || !mesaApiUI.LoggedIn)
            {
                msg = "User not logged in.";
            }
            else if (!mesaApiUI.VerifyUserPermission(UserPermissions.rejoiNTActivityReports))
            {
                msg = "You do not have rights to view activity reports.";
            }

            if (!string.IsNullOrEmpty(msg))
            {
                MesaUtils.ShowErrMsg(msg);
                // The form is not closed here; Shown closes it once it has appeared.
                needToClose = true;
            }
            else
            {
                // Runs only after both checks pass, because it calls the API to fill the lists.
                this.InitForm();
            }
        }

        /// <summary>
        /// Shows the selector's description of the current range in the label under it.
        /// </summary>
        private void UpdateDateRange()
        {
            this.lblDateRange.Text = dateSelectorCtrl.GetDateRangeText();
        }

        /// <summary>
        /// Sets up the date selector, wires the worker and fills the two query lists. It runs once,
        /// from a successful Load.
        /// </summary>
        private void InitForm()
        {
            // The selector takes its first day of week from the API before its range list is
            // assigned.
            this.dateSelectorCtrl.FirstDayOfWeek = mesaApiUI.FirstDayOfWeek;

            //build datetime list for the search
            AddDateRanges();

            // Attached once here; InitForm runs only from Load.
            worker.WorkerSupportsCancellation = true;
            // Runs RefreshReportData on the worker thread.
            worker.DoWork += new DoWorkEventHandler(worker_DoWork);
            // Routes each result back on the UI thread according to retrievalType.
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);

            // Users are listed with their contact names; CheckedItems of this list later supplies
            // the GUIDs for the query.
            LookupData contactNames = mesaApiUI.UserObjects.GetUserListWithContactNames(false);
            mesaApiUI.FillListWithLookup(contactNames, ref lvMesaUsers, true, true);
            // Each type item is expected to carry an int Tag, which GetCurrentObjectTypeList
            // reads.
            mesaApiUI.FillObjectTypeList(ref lvObjectTypes);
        }

        /// <summary>
        /// Limits the selector to these ranges and lists them in the order they are added. The
        /// designer's starting range, LastMonth, is among them.
        /// </summary>
        private void AddDateRanges()
        {
            List<DateRange> list = new List<DateRange>();

            list.Add(DateRange.LastTwoWeeks);
            list.Add(DateRange.ThisWeek);
            list.Add(DateRange.ThisMonth);

            list.Add(DateRange.LastWeek);
            list.Add(DateRange.LastMonth);
            list.Add(DateRange.AllDays);

            list.Add(DateRange.LastSevenDays);
            list.Add(DateRange.LastFourteenDays);
            list.Add(DateRange.LastThirty);
            list.Add(DateRange.LastSixty);
            list.Add(DateRange.LastNinety);
            list.Add(DateRange.LastOneHundredEighty);
            list.Add(DateRange.LastYear);

            list.Add(DateRange.SixMonthsOut);
            list.Add(DateRange.ThisYear);
            list.Add(DateRange.LastTwoYears);
            list.Add(DateRange.FutureDates);

            this.dateSelectorCtrl.DateRangesToList = list;
        }

        /// <summary>
        /// Returns the GUIDs of the checked users, separated by commas, for example "g1,g2". Items
        /// without a NameGuidType tag are skipped. If nothing is checked, the result is an empty
        /// string.
        /// </summary>
        private string GetCurrentUserList()
        {
            // The capacity is only a starting size; the builder grows for longer lists.
            StringBuilder sbIDList = new StringBuilder(255);

            foreach (ListViewItem item in lvMesaUsers.CheckedItems)
            {
                // Items whose Tag is not a NameGuidType are skipped, so they never reach the
                // query.
                if (item.Tag is NameGuidType)
                {
                    // A comma goes only between ids, so the result has no leading or trailing
                    // separator.
                    if (sbIDList.Length > 0)
                    {
                        sbIDList.Append(",");
                    }

                    sbIDList.Append(((NameGuidType)item.Tag).GuidId.ToString());
                }
            }

            return sbIDList.ToString();
        }

        /// <summary>
        /// Shows the busy image. It is set to true when a fetch starts and back to false when a
        /// fetch completes without being cancelled.
        /// </summary>
        public void RetrievingData(bool retrieving)
        {
            this.picBoxBusy.Visible = retrieving;
        }

        /// <summary>
        /// Returns the checked type ids separated by commas; for example, checking 2 and 5 gives
        /// "2,5". If nothing is checked, the result is an empty string.
        /// </summary>
        private string GetCurrentObjectTypeList()
        {
            StringBuilder sbIDList = new StringBuilder(255);

            foreach (ListViewItem item in lvObjectTypes.CheckedItems)
            {
                // Only int tags are included; an item with any other tag is skipped.
                if (item.Tag is int)
                {
                    if (sbIDList.Length > 0)
                    {
                        sbIDList.Append(",");
                    }

                    sbIDList.Append(((int)item.Tag).ToString());
                }
            }

            return sbIDList.ToString();
        }

        /// <summary>
        /// Runs on each rebind. It adds the unbound TypeName and UserName columns that
        /// InitializeRow fills. A missing "type" or "count" column throws out of the try and leaves
        /// the later settings unapplied, but the layout is always resumed afterwards.
        /// </summary>
        private void ultraGridSummary_InitializeLayout(object sender, Infragistics.Win.UltraWinGrid.InitializeLayoutEventArgs e)
        {
            // Any exception from the column lookups below ends the setup early, but the layout is
            // still resumed after the catch.
            try
            {
                this.ultraGridSummary.SuspendLayout();

                // The summary tables are flat, so all settings apply to the first band only.
                Infragistics.Win.UltraWinGrid.UltraGridBand grpListing = e.Layout.Bands[0];

                //grid images
                this.ultraGridSummary.ImageList = mesaApiUI.ImageManager.GetImageList(ImageSize.Small);

                // The Exists check keeps a repeated layout pass from adding the unbound column
                // again.
                if (!grpListing.Columns.Exists("TypeName"))
                {
                    UltraGridColumn col = grpListing.Columns.Add("TypeName", "Type");
                    col.CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
                    col.Header.VisiblePosition = 0;
                }

                // UserName is filled by InitializeRow from creatorid in the None and Users modes.
                if (!grpListing.Columns.Exists("UserName"))
                {
                    UltraGridColumn col = grpListing.Columns.Add("UserName", "User");
                    col.CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
                    col.Header.VisiblePosition = 1;
                }

                grpListing.Override.BorderStyleRow = Infragistics.Win.UIElementBorderStyle.None;
                grpListing.Override.BorderStyleCell = Infragistics.Win.UIElementBorderStyle.None;
                grpListing.Override.BorderStyleHeader = Infragistics.Win.UIElementBorderStyle.None;
                grpListing.Override.HeaderClickAction = HeaderClickAction.SortMulti;
                grpListing.Override.CellAppearance.TextTrimming = Infragistics.Win.TextTrimming.EllipsisPath;

                //scroll style
                this.ultraGridSummary.DisplayLayout.Appearance.BackColor = System.Drawing.SystemColors.ControlLightLight;
                this.ultraGridSummary.DisplayLayout.ScrollStyle = ScrollStyle.Immediate;

                e.Layout.Override.RowSizing = Infragistics.Win.UltraWinGrid.RowSizing.AutoFree;
                e.Layout.Override.RowSizingAutoMaxLines = 10;
                // Clicking selects whole rows, and each change in selection raises
                // AfterSelectChange, which filters the details grid.
                e.Layout.Override.CellClickAction = CellClickAction.RowSelect;
                grpListing.Override.RowSelectorAppearance.BackColor = this.ultraGridSummary.DisplayLayout.Appearance.BackColor;
                grpListing.Override.RowSelectorAppearance.BorderColor = Color.FromArgb(122, 150, 223);

                // The raw type id is kept but hidden, because TypeName shows the readable name.
                grpListing.Columns["type"].Hidden = true;

                // creatorid is hidden but still read by InitializeRow and DetailsRetrieved. It is
                // checked with Exists because it is not assumed to be present.
                if (grpListing.Columns.Exists("creatorid"))
                {
                    grpListing.Columns["creatorid"].Hidden = true;
                }

                if (grpListing.Columns.Exists("ownerid"))
                {
                    grpListing.Columns["ownerid"].Hidden = true;
                }

                // Cached so DetailsRetrieved can read the type cell of the selected rows.
                summaryTypeCol = grpListing.Columns["type"];

                // Subtotal tables copy the summary's columns, so "count" exists in all three
                // bindings.
                grpListing.Columns["count"].Header.Caption = "Count";
                grpListing.Columns["count"].CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;

                this.ultraGridSummary.DisplayLayout.AutoFitStyle = AutoFitStyle.ResizeAllColumns;

                // Clears any sort left from an earlier binding, so rows keep their table order.
                grpListing.SortedColumns.Clear();
                grpListing.Columns["count"].ButtonDisplayStyle = ButtonDisplayStyle.OnMouseEnter;
                // TypeName is narrowed to 60 while AutoFitStyle resizes the other columns.
                grpListing.Columns["TypeName"].Width = 60;
            }
            catch { } // swallow exceptions

            //paint layout
            this.ultraGridSummary.ResumeLayout();
        }

        /// <summary>
        /// Configures the details grid each time it is bound. A missing required column throws into
        /// the catch and skips the settings after it, and the layout is resumed in every case.
        /// </summary>
        private void ultraGridDetails_InitializeLayout(object sender, Infragistics.Win.UltraWinGrid.InitializeLayoutEventArgs e)
        {
            try
            {
                this.ultraGridDetails.SuspendLayout();

                Infragistics.Win.UltraWinGrid.UltraGridBand grpListing = e.Layout.Bands[0];

                //grid images
                this.ultraGridDetails.ImageList = mesaApiUI.ImageManager.GetImageList(ImageSize.Small);

                grpListing.Override.BorderStyleRow = Infragistics.Win.UIElementBorderStyle.None;
                grpListing.Override.BorderStyleCell = Infragistics.Win.UIElementBorderStyle.None;
                grpListing.Override.BorderStyleHeader = Infragistics.Win.UIElementBorderStyle.None;
                grpListing.Override.HeaderClickAction = HeaderClickAction.SortMulti;
                grpListing.Override.CellAppearance.TextTrimming = Infragistics.Win.TextTrimming.EllipsisPath;

                //scroll style
                this.ultraGridDetails.DisplayLayout.Appearance.BackColor = System.Drawing.SystemColors.ControlLightLight;
                this.ultraGridDetails.DisplayLayout.ScrollStyle = Infragistics.Win.UltraWinGrid.ScrollStyle.Immediate;

                e.Layout.Override.RowSizing = Infragistics.Win.UltraWinGrid.RowSizing.AutoFree;
                e.Layout.Override.RowSizingAutoMaxLines = 10;
                e.Layout.Override.CellClickAction = CellClickAction.RowSelect;
                grpListing.Override.RowSelectorAppearance.BackColor = this.ultraGridDetails.DisplayLayout.Appearance.BackColor;
                grpListing.Override.RowSelectorAppearance.BorderColor = Color.FromArgb(122, 150, 223);

                // These columns are indexed without an Exists check. DoubleClick and
                // ObjectListRetrieved read objectid, type and subtype directly from the rows.
                grpListing.Columns["objectid"].Hidden = true;
                grpListing.Columns["type"].Hidden = true;
                grpListing.Columns["access"].Hidden = true;
                grpListing.Columns["priority"].Hidden = true;
                grpListing.Columns["subtype"].Hidden = true;

                if (grpListing.Columns.Exists("creatorid"))
                {
                    grpListing.Columns["creatorid"].Hidden = true;
                }

                if (grpListing.Columns.Exists("ownerid"))
                {
                    grpListing.Columns["ownerid"].Hidden = true;
                }

                grpListing.Columns["name"].Header.Caption = "Name";
                grpListing.Columns["name"].Header.VisiblePosition = 0;
                grpListing.Columns["name"].CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;

                // Unbound column filled by ultraGridDetails_InitializeRow with the creator's first
                // name.
                if (!grpListing.Columns.Exists("UserName"))
                {
                    UltraGridColumn col = grpListing.Columns.Add("UserName", "User");
                    col.Header.VisiblePosition = 1;
                    col.CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
                }

                grpListing.Columns["modified"].Header.Caption = "Modified";
                // The "g" format shows the short date with the short time.
                grpListing.Columns["modified"].Format = "g";
                grpListing.Columns["modified"].CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;

                grpListing.Columns["created"].Header.Caption = "Created";
                grpListing.Columns["created"].Format = "g";
                grpListing.Columns["created"].CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;

                this.ultraGridDetails.DisplayLayout.AutoFitStyle = AutoFitStyle.ResizeAllColumns;

                grpListing.Columns["modified"].SortIndicator = SortIndicator.Descending;
                grpListing.SortedColumns.Clear();
            }
            catch { } // swallow exceptions

            //paint layout
            this.ultraGridDetails.ResumeLayout();
        }

        /// <summary>
        /// Both casts assume "type" is an int and, outside Objects mode, that "creatorid" is a
        /// Guid. Objects-mode rows have no creatorid, which is why the name lookup runs only in the
        /// None and Users modes. The mode is read from the option set each time a row is
        /// initialised.
        /// </summary>
        private void ultraGridSummary_InitializeRow(object sender, Infragistics.Win.UltraWinGrid.InitializeRowEventArgs e)
        {
            // Returns before any cell is read, so a form without the API object shows raw rows
            // without names or icons.
            if (mesaApiUI == null)
            {
                return;
            }

            // A DBNull or non-int type cell throws an InvalidCastException here and stops the
            // handler for that row.
            int typ = (int)e.Row.Cells["type"].Value; // we know the type is an int value returned from the server
            string objectType = mesaApiUI.Schema.ObjectSingularNameGet(typ);
            string userName = string.Empty;

            // Each row gets the creator's full contact name in the None mode.
            if (SubTotalOptions.None == (SubTotalOptions)this.ultraOptionSetSubTotal.CheckedIndex)
            {
                Guid userId = (Guid)e.Row.Cells["creatorid"].Value;
                e.Row.Cells["UserName"].Value = mesaApiUI.UserObjects.GetContactFullNameFromUserId(userId);
            }

            if (SubTotalOptions.Users == (SubTotalOptions)this.ultraOptionSetSubTotal.CheckedIndex)
            {
                //subtotals by user cover all item types
                Guid userId = (Guid)e.Row.Cells["creatorid"].Value;
                // In Users mode the name is the only descriptive column, because
                // SetSummarySubTotal hides TypeName.
                e.Row.Cells["UserName"].Value = mesaApiUI.UserObjects.GetContactFullNameFromUserId(userId);

                // Replaces the looked-up type name, because a user subtotal spans every item type.
                objectType = "(all)";
            }

            // The type id also serves as the icon index for the image manager.
            int imgIndx = typ;
            if (SubTotalOptions.Users == (SubTotalOptions)this.ultraOptionSetSubTotal.CheckedIndex)
            {
                // Users-subtotal rows carry the user type, so they are shown with the contact
                // icon.
                imgIndx = typ == CBObjectTypes.ObjectTypeUser ? CBObjectTypes.ObjectTypeContact : typ;
            }

            // The icon goes on the row selector rather than on a cell.
            e.Row.RowSelectorAppearance.Image = mesaApiUI.ImageManager.GetImage(imgIndx, ImageSize.Small);
            e.Row.RowSelectorAppearance.ImageVAlign = Infragistics.Win.VAlign.Middle;

            // Written last, so the Users-mode "(all)" replaces the looked-up name.
            e.Row.Cells["TypeName"].Value = objectType;
        }

        /// <summary>
        /// Only the first name is shown. The cell stays empty when the user lookup fails.
        /// </summary>
        private void ultraGridDetails_InitializeRow(object sender, Infragistics.Win.UltraWinGrid.InitializeRowEventArgs e)
        {
            if (mesaApiUI == null)
            {
                return;
            }

            // Every details row is expected to carry a Guid creatorid; a DBNull cell throws here.
            Guid userId = (Guid)e.Row.Cells["creatorid"].Value;
            string firstName = string.Empty;
            string lastName = string.Empty;
            // The names are returned through ref parameters, and only a true result updates the
            // cell.
            if (mesaApiUI.GetUserInfoWithUserId(userId, ref firstName, ref lastName))
            {
                e.Row.Cells["UserName"].Value = firstName;
            }

            // The type id again serves as the icon index.
            int typ = (int)e.Row.Cells["type"].Value; // we know the type is an int value returned from the server

            e.Row.RowSelectorAppearance.Image = mesaApiUI.ImageManager.GetImage(typ, ImageSize.Small);
            e.Row.RowSelectorAppearance.ImageVAlign = Infragistics.Win.VAlign.Middle;
        }

        /// <summary>
        /// Every change to the summary selection, including a cleared selection, runs
        /// RefreshDetails.
        /// </summary>
        private void ultraGridSummary_AfterSelectChange(object sender, Infragistics.Win.UltraWinGrid.AfterSelectChangeEventArgs e)
        {
            this.RefreshDetails();
        }

        /// <summary>
        /// List All sends every fetched item, whatever rows are selected or filtered.
        /// </summary>
        private void ultrabtnReturnAll_Click(object sender, System.EventArgs e)
        {
            RefreshObjectList(ReturnObjectListType.All);
        }

        /// <summary>
        /// The button captioned "List Selected" sends every row that currently passes the details
        /// filter, not just the highlighted rows.
        /// </summary>
        private void ultrabtnReturnCurrentView_Click(object sender, System.EventArgs e)
        {
            RefreshObjectList(ReturnObjectListType.Listing);
        }

        /// <summary>
        /// The button captioned "View Selected" sends only the highlighted rows of the details
        /// grid.
        /// </summary>
        private void ultraListingSelected_Click(object sender, System.EventArgs e)
        {
            RefreshObjectList(ReturnObjectListType.ListingSelected);
        }

        /// <summary>
        /// Records the row under the cursor only if it is already the active row. A later
        /// double-click on headers or empty space then opens nothing.
        /// </summary>
        private void ultraGridDetails_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Cleared first, so a press outside any active row leaves nothing for DoubleClick to
            // open.
            activeClickedRow = null;

            // Hit-test failures are swallowed, which leaves activeClickedRow null.
            try
            {
                //get the element under the mouse
                Infragistics.Win.UIElement el = this.ultraGridDetails.DisplayLayout.UIElement.ElementFromPoint(new Point(e.X, e.Y));

                // A null element means the press landed outside the grid's UI elements.
                if (el != null)
                {
                    //get the row of the element under the mouse
                    UltraGridRow row = (UltraGridRow)el.GetContext(typeof(UltraGridRow));

                    // Requiring the active row means the first click of a double-click must
                    // already have activated the row.
                    if (row != null && row.IsActiveRow)
                    {
                        activeClickedRow = row;
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// User rows are opened as their linked contact. If no contact id is found, nothing opens.
        /// Holding Alt shows the properties of the item instead of opening it.
        /// </summary>
        private void ultraGridDetails_DoubleClick(object sender, System.EventArgs e)
        {
            // The error is shown and the method returns before any row is read.
            if (mainApp == null)
            {
                MesaUtils.ShowErrMsg("ERROR:  The application reference was not available.  Unable to list items.");
                return;
            }

            if (activeClickedRow != null)
            {
                // Parsing guards against DBNull or unexpected cell values. The type falls back to
                // 0 and is then rejected by the typ > 0 check.
                Guid gId = MesaUtilsBase.ParseGuid(activeClickedRow.Cells["objectid"].Value);
                int typ = MesaUtilsBase.ParseInteger(activeClickedRow.Cells["type"].Value, 0);
                int subtype = MesaUtilsBase.ParseInteger(activeClickedRow.Cells["subtype"].Value, 0);

                // The contact lookup replaces the id, and the type changes to contact so the main
                // application opens a contact.
                if (typ == CBObjectTypes.ObjectTypeUser)
                {
                    gId = mesaApiUI.UserObjects.GetContactIdFromUser(gId);
                    typ = CBObjectTypes.ObjectTypeContact;
                }

                // An empty id, for example from a user with no linked contact, or a non-positive
                // type opens nothing.
                if (gId != Guid.Empty && typ > 0)
                {
                    // The modifier state is read when the double-click is handled.
                    if ((Control.ModifierKeys & Keys.Alt) != 0)
                    {
                        mainApp.ShowObjectProperties(gId);
                        return;
                    }

                    // The name, id, type and subtype are wrapped together so the main application
                    // can open the item.
                    mainApp.OpenMesaObjectWithNameType(new NameGuidType(activeClickedRow.Cells["name"].Value.ToString(), gId, typ, subtype));
                }
            }
        }

        /// <summary>
        /// Rebinds the summary grid to the table for the chosen subtotal mode. The subtotal tables
        /// are built on first use. TypeName is hidden for user subtotals and UserName for item
        /// subtotals.
        /// </summary>
        private void SetSummarySubTotal()
        {
            // Does nothing before a summary has been retrieved, or when it returned no tables.
            if (currentReportDataSet != null && currentReportDataSet.Tables.Count > 0)
            {
                // CheckedIndex is cast to the enum, so the option order must match
                // SubTotalOptions.
                if (SubTotalOptions.None == (SubTotalOptions)this.ultraOptionSetSubTotal.CheckedIndex)
                {
                    // Table 0 is the renamed "summary" table. Rebinding re-runs InitializeLayout
                    // and InitializeRow for the new mode.
                    this.ultraGridSummary.DataSource = currentReportDataSet.Tables[0];
                    // Clearing the active row keeps the rebind from leaving a highlighted first
                    // row.
                    this.ultraGridSummary.ActiveRow = null;
                }
                else if (SubTotalOptions.Users == (SubTotalOptions)this.ultraOptionSetSubTotal.CheckedIndex)
                {
                    // The grid is unbound before the cache is checked; if no table is available,
                    // it stays unbound.
                    this.ultraGridSummary.DataSource = null;
                    // The check builds the subtotal table only the first time for this dataset and
                    // returns true in every path. The lookup by name then returns the cached
                    // table, or null when no summary exists.
                    if (VerifySubTotalUsersTable())
                    {
                        this.ultraGridSummary.DataSource = currentReportDataSet.Tables["SubTotalUsers"];
                    }

                    this.ultraGridSummary.ActiveRow = null;
                }
                else if (SubTotalOptions.Objects == (SubTotalOptions)this.ultraOptionSetSubTotal.CheckedIndex)
                {
                    // The Objects mode follows the same unbind, build and bind sequence as the
                    // Users mode.
                    this.ultraGridSummary.DataSource = null;
                    if (VerifySubTotalObjectsTable())
                    {
                        this.ultraGridSummary.DataSource = currentReportDataSet.Tables["SubTotalObjects"];
                    }

                    this.ultraGridSummary.ActiveRow = null;
                }

                //hide/show columns
                if (this.ultraGridSummary.DisplayLayout.Bands.Count > 0)
                {
                    // Column visibility is set after binding because InitializeLayout adds both
                    // unbound columns on the new band.
                    Infragistics.Win.UltraWinGrid.UltraGridBand ugb = this.ultraGridSummary.DisplayLayout.Bands[0];

                    if (ugb.Columns.Count > 0)
                    {
                        if (ugb.Columns.Exists("TypeName"))
                        {
                            // TypeName is hidden in Users mode, where every row shows "(all)".
                            ugb.Columns["TypeName"].Hidden = (SubTotalOptions.Users == (SubTotalOptions)this.ultraOptionSetSubTotal.CheckedIndex);
                        }

                        if (ugb.Columns.Exists("UserName"))
                        {
                            // UserName is hidden in Objects mode, where rows have no creatorid to
                            // look up.
                            ugb.Columns["UserName"].Hidden = (SubTotalOptions.Objects == (SubTotalOptions)this.ultraOptionSetSubTotal.CheckedIndex);
                        }
                    }
                }

                //set the text of the grid to show all items
                string txt = string.Empty;
                // The caption counts rows after rebinding; for example, 3 rows give "Summary - 3
                // Records".
                int rCnt = this.ultraGridSummary.Rows.Count;
                // The row count is read after rebinding, so it reflects the newly bound table.
                if (rCnt == 0)
                {
                    txt = "Summary - No Records";
                }
                else if (rCnt == 1)
                {
                    txt = "Summary - 1 Record";
                }
                else if (rCnt > 1)
                {
                    txt = string.Format("Summary - {0} Records", rCnt);
                }

                this.ultraGridSummary.Text = txt;
            }
        }

        /// <summary>
        /// Builds and caches a per-user subtotal table from "summary" on first use; later calls
        /// reuse it until a new summary replaces the dataset. Counts are summed per creatorid. For
        /// example, rows (u1, type 2, 3), (u1, type 5, 4) and (u2, type 2, 1) give u1 = 7 and u2 =
        /// 1. If there is no "summary" table, nothing is built and the caller binds null.
        /// </summary>
        private bool VerifySubTotalUsersTable()
        {
            // Without a "summary" table nothing is built and the SubTotalUsers lookup in the
            // caller returns null.
            if (currentReportDataSet != null && currentReportDataSet.Tables.Contains("summary"))
            {
                // The cache lives in the dataset itself, so replacing the dataset on the next
                // summary clears it.
                if (!currentReportDataSet.Tables.Contains("SubTotalUsers"))
                {
                    DataColumn colA = null;
                    DataColumn colB = null;
                    DataTable tblSummary = currentReportDataSet.Tables["summary"];
                    DataTable tblSubTotalUsers = new DataTable("SubTotalUsers");

                    // Copies every summary column by name and type, so the grid finds the same
                    // "type", "creatorid" and "count" columns as in None mode.
                    for (int i = 0; i < tblSummary.Columns.Count; i++)
                    {
                        colA = tblSummary.Columns[i];
                        colB = new DataColumn(colA.ColumnName, Type.GetType(colA.DataType.FullName));
                        tblSubTotalUsers.Columns.Add(colB);
                    }


                    int cnt = 0;
                    Guid uId = Guid.Empty;
                    DataRow row = null;
                    DataTable tblActivity = null;
                    string name = string.Empty;
                    Hashtable htDone = null;

                    // The table is added before it is filled, so an empty summary still caches an
                    // empty subtotal table.
                    currentReportDataSet.Tables.Add(tblSubTotalUsers);

                    tblActivity = currentReportDataSet.Tables["summary"];
                    // With no summary rows the loop is skipped and the subtotal table stays empty.
                    if (tblActivity.Rows.Count > 0)
                    {
                        // Keys already emitted, so each user yields exactly one row, in order of
                        // first appearance.
                        htDone = new Hashtable(tblActivity.Rows.Count);

                        // Each newly seen key rescans every row, so the work grows with the square
                        // of the row count. For example, 100 summary rows can take up to 10,000
                        // inner steps.
                        foreach (DataRow dataRow in tblActivity.Rows)
                        {
                            cnt = 0;
                            // Each summary row is expected to carry a Guid creatorid; DBNull would
                            // throw here.
                            uId = (Guid)dataRow["creatorid"];
                            if (!htDone.ContainsKey(uId))
                            {
                                htDone.Add(uId, uId);

                                foreach (DataRow item in tblActivity.Rows)
                                {
                                    if (uId == (Guid)item["creatorid"])
                                    {
                                        // Each count is unboxed as an int, so the server's count
                                        // column must hold int values.
                                        cnt += (int)item["count"];
                                    }
                                }

                                row = tblSubTotalUsers.NewRow();
                                // Every row here carries ObjectTypeUser, so InitializeRow shows
                                // "(all)" and a contact icon instead of an item type.
                                row["type"] = CBObjectTypes.ObjectTypeUser; // the type of objects in the list are users...
                                // The user's GUID is kept in creatorid, so DetailsRetrieved can
                                // filter detail rows by it.
                                row["creatorid"] = uId;
                                row["count"] = cnt;
                                // Columns that are not set stay DBNull in the subtotal row.
                                tblSubTotalUsers.Rows.Add(row);
                            }
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Same as the users subtotal, but grouped by type. With the rows above, type 2 = 4 and
        /// type 5 = 4. creatorid stays DBNull in these rows.
        /// </summary>
        private bool VerifySubTotalObjectsTable()
        {
            // Mirrors the users subtotal, but the grouping key is the int "type" column.
            if (currentReportDataSet != null && currentReportDataSet.Tables.Contains("summary"))
            {
                if (!currentReportDataSet.Tables.Contains("SubTotalObjects"))
                {
                    System.Data.DataColumn colA = null;
                    System.Data.DataColumn colB = null;
                    System.Data.DataTable tblSummary = currentReportDataSet.Tables["summary"];
                    System.Data.DataTable tblSubTotalObjects = new DataTable("SubTotalObjects");

                    for (int i = 0; i < tblSummary.Columns.Count; i++)
                    {
                        colA = tblSummary.Columns[i];
                        colB = new DataColumn(colA.ColumnName, Type.GetType(colA.DataType.FullName));
                        tblSubTotalObjects.Columns.Add(colB);
                    }

                    int cnt = 0;
                    int oType = 0;
                    DataRow row = null;

                    // As with users, the table is added before it is filled, so an empty result is
                    // still cached.
                    currentReportDataSet.Tables.Add(tblSubTotalObjects);

                    DataTable tblActivity = currentReportDataSet.Tables["summary"];
                    if (tblActivity.Rows.Count > 0)
                    {
                        Hashtable htDone = new Hashtable(tblActivity.Rows.Count);

                        foreach (DataRow dataRow in tblActivity.Rows)
                        {
                            cnt = 0;
                            // A boxed int is used as the Hashtable key; boxed ints with equal
                            // values count as the same key.
                            oType = (int)dataRow["type"];
                            if (!htDone.ContainsKey(oType))
                            {
                                htDone.Add(oType, oType);

                                foreach (DataRow item in tblActivity.Rows)
                                {
                                    // Every row with the same type contributes, whatever its
                                    // creator.
                                    if (oType == (int)item["type"])
                                    {
                                        cnt += (int)item["count"];
                                    }
                                }

                                row = tblSubTotalObjects.NewRow();
                                // Only "type" and "count" are set, so the Objects-mode filter in
                                // DetailsRetrieved uses the type alone.
                                row["type"] = (int)oType;
                                row["count"] = cnt;
                                tblSubTotalObjects.Rows.Add(row);
                            }
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Switching mode rebinds the summary grid, which clears its selection. The details grid
        /// keeps its last filter until new summary rows are selected.
        /// </summary>
        private void ultraOptionSetSubTotal_ValueChanged(object sender, System.EventArgs e)
        {
            this.SetSummarySubTotal();
        }

        /// <summary>
        /// Every action is disabled while a fetch runs. List All needs summary rows, List Selected
        /// needs detail rows, and View Selected needs a detail selection.
        /// </summary>
        private void EnableButtons()
        {
            // Refresh is disabled only while a fetch is running.
            this.ultrabtnGetReport.Enabled = !worker.IsBusy;
            // List All depends on summary rows, even though it sends the item rows.
            this.ultrabtnReturnAll.Enabled = (!worker.IsBusy && this.ultraGridSummary.Rows.Count > 0);
            this.ultrabtnReturnListing.Enabled = (!worker.IsBusy && this.ultraGridDetails.Rows.Count > 0);
            // View Selected needs at least one highlighted details row.
            this.ultraListingSelected.Enabled = (!worker.IsBusy && this.ultraGridDetails.Selected.Rows.Count > 0);
        }

        /// <summary>
        /// Ctrl+A replaces the selection with every row in the grid's top-level row collection.
        /// </summary>
        private void ultraGridKeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // The same handler serves both grids, so the grid is taken from sender.
            if (sender is UltraGrid)
            {
                if (e.KeyCode == Keys.A && e.Control == true)
                {
                    UltraGrid ug = sender as UltraGrid;

                    // The old selection is cleared first, so the result is exactly all rows.
                    // Selecting the summary grid this way also raises AfterSelectChange.
                    ug.Selected.Rows.Clear();

                    // The rows are copied into an array because AddRange takes an array.
                    UltraGridRow[] rowsArray = new UltraGridRow[ug.Rows.Count];
                    ug.Rows.CopyTo(rowsArray, 0);
                    ug.Selected.Rows.AddRange(rowsArray);
                }
            }
        }

        /// <summary>
        /// Ctrl+A highlights every item but does not check it. The query lists are built from
        /// checked items only.
        /// </summary>
        private void lv_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // Shared by both query lists.
            if (sender is ListView)
            {
                if (e.KeyCode == Keys.A && e.Control == true)
                {
                    ListView lv = sender as ListView;

                    // BeginUpdate and EndUpdate keep the list from repainting once for each item.
                    lv.BeginUpdate();
                    for (int i = 0; i < lv.Items.Count; i++)
                        lv.Items[i].Selected = true;

                    lv.EndUpdate();
                }
            }
        }

        /// <summary>
        /// Changes in the details selection affect only the View Selected button.
        /// </summary>
        private void ultraGridDetails_AfterSelectChange(object sender, Infragistics.Win.UltraWinGrid.AfterSelectChangeEventArgs e)
        {
            this.EnableButtons();
        }

        /// <summary>
        /// Shows or hides the panel holding the user and type lists; their checked items feed the
        /// next Refresh.
        /// </summary>
        private void ultraButtonFilter_Click(object sender, System.EventArgs e)
        {
            bool bVis = !panel2.Visible;
            panel2.Visible = bVis;
        }

        /// <summary>
        /// Closes a form whose Load check failed, once it has been shown.
        /// </summary>
        private void ObjectReportForm_Shown(object sender, EventArgs e)
        {
            if (needToClose)
            {
                this.Close();
            }
        }

        /// <summary>
        /// The application's helper closes the active form, and FormClosing cancels any running
        /// fetch.
        /// </summary>
        private void btnClose_Click(object sender, System.EventArgs e)
        {
            App_FenriNor.CloseActiveForm();
        }

        /// <summary>
        /// Starts a new summary with the current lists, date range and date type.
        /// </summary>
        private void ultrabtnGetReport_Click(object sender, System.EventArgs e)
        {
            RefreshSummary();
        }

        /// <summary>
        /// A summary is always fetched from the server; it never reuses cached data.
        /// </summary>
        private void RefreshSummary()
        {
            RefreshDataOnSeparateThread(RetrievalType.Summary);
        }

        private void SummaryRetrieved()
        {
            // Both grids are cleared first because a new summary dataset has no "objects" table
            // yet.
            this.ultraGridSummary.DataSource = null;
            // The details view is also unbound so it does not show rows from the previous dataset.
            this.ultraGridDetails.DataSource = null;
            this.ultraGridSummary.Text = "Summary";
            this.ultraGridDetails.Text = "Listing";

            // When this helper check on the new dataset fails, both grids stay unbound and the
            // captions keep their reset text.
            if (MesaUtilsBase.DSHasTableAndRowCount(currentReportDataSet, 0, 0))
            {
                SetSummarySubTotal();
            }

            // Enables the list buttons according to the new row counts.
            EnableButtons();
        }

        /// <summary>
        /// The first call fetches item rows in the background; later calls filter the table that is
        /// already loaded.
        /// </summary>
        private void RefreshDetails()
        {
            // With no summary rows selected, the details grid keeps whatever it showed before.
            if (this.ultraGridSummary.Selected.Rows.Count > 0)
            {
                // When a fetch starts, DetailsRetrieved runs later from RunWorkerCompleted instead
                // of now.
                if (!NeedToRetrieveDetails(RetrievalType.Details))
                {
                    DetailsRetrieved();
                }
            }
        }

        /// <summary>
        /// Returns true whenever the "objects" table is missing, even if the worker is busy and no
        /// fetch is started. The caller then does nothing for this request. This assumes a summary
        /// has already been retrieved, because currentReportDataSet is dereferenced without a null
        /// check.
        /// </summary>
        private bool NeedToRetrieveDetails(RetrievalType retrievalType)
        {
            // The "objects" table appears only after a Details or ObjectList fetch is merged, and
            // a new summary drops it again.
            bool retrieve = !(currentReportDataSet.Tables.Contains("objects"));

            if (retrieve)
            {
                // The retrieval kind is passed on, so the completion handler calls the matching
                // follow-up.
                RefreshDataOnSeparateThread(retrievalType);
            }

            return retrieve;
        }

        /// <summary>
        /// Builds one DataView filter that ORs a term for each selected summary row. The shape of
        /// each term depends on the subtotal mode. For example, in None mode, rows (type 2, user A)
        /// and (type 5, user B) give "(type = 2 AND creatorid = 'A') OR (type = 5 AND creatorid =
        /// 'B')". Nothing is filtered while summaryTypeCol is unset or "objects" has no rows.
        /// </summary>
        private void DetailsRetrieved()
        {
            if (summaryTypeCol != null && MesaUtilsBase.DSHasTableAndRowCount(currentReportDataSet, "objects", 0))
            {
                // Each selected summary row adds one parenthesised term, and the terms are joined
                // with OR.
                StringBuilder sbFilter = new StringBuilder(255);
                int typ = 0;
                Guid uId = Guid.Empty;

                // The current subtotal mode decides which columns each selected row contributes.
                foreach (UltraGridRow row in this.ultraGridSummary.Selected.Rows)
                {
                    if (sbFilter.Length > 0)
                    {
                        sbFilter.Append(" OR ");
                    }

                    if (SubTotalOptions.None == (SubTotalOptions)this.ultraOptionSetSubTotal.CheckedIndex)
                    {
                        // The cached column object is used here; "type" is the same column in all
                        // three summary tables.
                        typ = (int)row.Cells[summaryTypeCol].Value;
                        uId = (Guid)row.Cells["creatorid"].Value;
                        // The Guid string is quoted so the DataView expression compares it with
                        // the Guid creatorid column.
                        sbFilter.AppendFormat("(type = {0} AND creatorid = '{1}')", typ, uId.ToString());
                    }
                    else if (SubTotalOptions.Users == (SubTotalOptions)this.ultraOptionSetSubTotal.CheckedIndex)
                    {
                        uId = (Guid)row.Cells["creatorid"].Value;
                        // A user-subtotal row matches every type that user created or modified.
                        sbFilter.AppendFormat("(creatorid = '{0}')", uId.ToString());
                    }
                    else if (SubTotalOptions.Objects == (SubTotalOptions)this.ultraOptionSetSubTotal.CheckedIndex)
                    {
                        typ = (int)row.Cells[summaryTypeCol].Value;
                        // An item-subtotal row matches every user's items of that type.
                        sbFilter.AppendFormat("(type = {0})", typ);
                    }
                }

                // If the selection was cleared before the fetch finished, no filter is built and
                // the grid keeps its previous binding.
                if (sbFilter.Length > 0)
                {
                    // The view is created once per retrieval. RefreshDataOnSeparateThread resets
                    // it to null, so a new view binds to the table present after the latest merge.
                    if (dvListing == null)
                    {
                        // The view is created without a table and then pointed at the merged
                        // "objects" table.
                        dvListing = new System.Data.DataView();
                        dvListing.Table = currentReportDataSet.Tables["objects"];
                    }

                    //now filter the details grid using the filter
                    dvListing.RowFilter = sbFilter.ToString();

                    // Rebinding re-runs the details layout and row handlers on the filtered rows.
                    this.ultraGridDetails.DataSource = dvListing;
                    // Clears the active row, so no row is highlighted after rebinding.
                    this.ultraGridDetails.ActiveRow = null;
                    string txt = string.Empty;
                    // The caption follows the same wording as the summary, counting the rows that
                    // pass the filter.
                    int dCnt = this.ultraGridDetails.Rows.Count;
                    // The caption counts only rows that pass the filter, not the whole table.
                    if (dCnt == 0)
                    {
                        txt = "Listing - No Records";
                    }
                    else if (dCnt == 1)
                    {
                        txt = "Listing - 1 Record";
                    }
                    else if (dCnt > 1)
                    {
                        txt = string.Format("Listing - {0} Records", dCnt);
                    }

                    this.ultraGridDetails.Text = txt;
                }
            }

            EnableButtons();
        }

        /// <summary>
        /// The list kind is stored before a possible background fetch so the completion handler
        /// knows which list to build.
        /// </summary>
        private void RefreshObjectList(ReturnObjectListType returnObjectListType)
        {
            // Stored before any fetch, because ObjectListRetrieved may run later from
            // RunWorkerCompleted.
            this.returnObjectListType = returnObjectListType;
            // When "objects" is already present the list is built now; otherwise the completion
            // handler builds it.
            if (!NeedToRetrieveDetails(RetrievalType.ObjectList))
            {
                ObjectListRetrieved();
            }
        }

        /// <summary>
        /// Sends items to the main application. All merges the whole "objects" table. Listing walks
        /// the currently filtered details view. ListingSelected uses the selected grid rows. Rows
        /// without a Guid id, an int type and a string name are skipped, and subtype defaults to 0.
        /// </summary>
        private void ObjectListRetrieved()
        {
            // With no item rows, nothing is sent and no message is shown; only the buttons are
            // refreshed.
            if (MesaUtilsBase.DSHasTableAndRowCount(currentReportDataSet, "objects", 0))
            {
                int sType = 0;
                // A fresh container is built for each request, so lists from earlier requests are
                // not carried over.
                LookupData ld = new LookupData();

                switch (returnObjectListType)
                {
                    case ReturnObjectListType.All:
                        // Merging the whole table brings in every report column; the trim below
                        // cuts them back.
                        ld.DSObjects.Merge(currentReportDataSet.Tables["objects"]);
                        break;
                    case ReturnObjectListType.Listing:
                        if (this.ultraGridDetails.DataSource is System.Data.DataView)
                        {
                            System.Data.DataRow row = null;
                            // Reads the view currently bound to the details grid, so the rows
                            // follow the latest summary selection.
                            System.Data.DataView dv = (System.Data.DataView)this.ultraGridDetails.DataSource;
                            for (int i = 0; i < dv.Count; i++)
                            {
                                row = dv[i].Row;

                                // The type checks skip DBNull and rows of unexpected types instead
                                // of throwing.
                                if (row["objectid"] is Guid && row["type"] is int && row["name"] is string)
                                {
                                    sType = (row["subtype"] is int) ? (int)row["subtype"] : 0;
                                    ld.Add((Guid)row["objectid"], (int)row["type"], row["name"].ToString(), sType);
                                }
                            }
                        }
                        break;
                    case ReturnObjectListType.ListingSelected:
                        // Only rows highlighted in the details grid are included, in selection
                        // order.
                        foreach (UltraGridRow row in this.ultraGridDetails.Selected.Rows)
                        {
                            if (row.Cells["objectid"].Value is Guid && row.Cells["type"].Value is int && row.Cells["name"].Value is string)
                            {
                                sType = (row.Cells["subtype"].Value is int) ? (int)row.Cells["subtype"].Value : 0;
                                ld.Add((Guid)row.Cells["objectid"].Value, (int)row.Cells["type"].Value, row.Cells["name"].Value.ToString(), sType);
                            }
                        }
                        break;
                }

                // Trims the table to its first four columns, which removes the extra report
                // columns brought in by the All merge, and then adds a boolean "inactive" column.
                while (ld.DSObjects.Tables[0].Columns.Count > 4)
                {
                    // The column at index 4 is removed repeatedly until only four columns remain.
                    ld.DSObjects.Tables[0].Columns.RemoveAt(4);
                }

                // The extra column is added to the trimmed table before the list is handed to the
                // main application.
                ld.DSObjects.Tables[0].Columns.Add("inactive", typeof(bool));

                // Reached, for example, when Listing runs while the details grid is not bound to a
                // DataView.
                if (ld.Count == 0)
                {
                    MesaUtils.ShowInfoMsg("There are no items to return.");
                }
                else
                {
                    //take the login user id in the results and replace it with the contact id
                    mesaApiUI.UserObjects.UserLoginsToContacts(ld, out ld);

                    // The converted list goes to the main application's object list.
                    mainApp.ListLookupDataInObjectList(ld);
                }
            }

            EnableButtons();
        }

        /// <summary>
        /// Does nothing while a fetch is running, so requests made during that time are dropped.
        /// For a summary, the checked users, checked types and date type are captured here on the
        /// UI thread. Details and item-list fetches reuse those values, so they match the summary
        /// on screen even if the checkboxes have changed since.
        /// </summary>
        private void RefreshDataOnSeparateThread(RetrievalType retrievalType)
        {
            // The check runs on the UI thread, and only the UI thread starts the worker, so two
            // fetches never overlap.
            if (!worker.IsBusy)
            {
                // The view is dropped because a merge may replace the "objects" table it points
                // to.
                this.dvListing = null;
                // Recorded before the worker starts, and read again only in RunWorkerCompleted.
                this.retrievalType = retrievalType;
                RetrievingData(true);
                // Summary fetches ask for counts only; the other fetches ask for full item rows.
                allInformation = true;

                if (retrievalType == RetrievalType.Summary)
                {
                    allInformation = false;
                    // Reading the lists here keeps the worker thread from touching the controls.
                    userList = GetCurrentUserList();
                    objectTypes = GetCurrentObjectTypeList();
                    // Index 1 is the "Modified" option; index 0 searches by created date.
                    searchModified = (this.ultraOptionSetDateType.CheckedIndex == 1);
                    // Resolves the selector's range, or the two-week fallback, into concrete
                    // dates.
                    GetDateRange(out reportStartDate, out reportEndDate);
                }

                // RefreshReportData then runs on a pool thread with the captured fields.
                worker.RunWorkerAsync();
                // IsBusy is already true here, so every action button is disabled.
                this.EnableButtons();
            }
        }

        /// <summary>
        /// Exceptions thrown here surface as e.Error in RunWorkerCompleted.
        /// </summary>
        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // The result is stored before the cancellation check; a cancelled run still finishes
            // its server call.
            e.Result = RefreshReportData();
            if (worker.CancellationPending)
            {
                // Setting Cancel makes the completion handler see Cancelled, and it returns before
                // reading Result, which would throw for a cancelled run.
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Runs on the worker thread. The first returned table is renamed "summary" and the second
        /// "objects". A non-empty server message is thrown so it reaches RunWorkerCompleted as
        /// e.Error, unless cancellation is pending. When the user is not logged in, an empty
        /// dataset is returned.
        /// </summary>
        private DataSet RefreshReportData()
        {
            // A new dataset is created for each run, so a failed or cancelled run leaves the
            // shared dataset untouched.
            DataSet ds = new DataSet("ObjectUserReport");

            if (mesaApiUI != null && mesaApiUI.LoggedIn)
            {
                // The server fills ds through the ref parameter and returns an error text, which
                // is empty on success.
                string msg = mesaApiUI.ReportObjectsByUser(userList, reportStartDate, reportEndDate, objectTypes, true, allInformation, searchModified, ref ds);

                if (string.IsNullOrEmpty(msg))
                {
                    if (ds.Tables.Count > 0)
                    {
                        // The tables are renamed by position; everything else looks them up by
                        // these names.
                        ds.Tables[0].TableName = "summary";
                        if (ds.Tables.Count > 1)
                        {
                            ds.Tables[1].TableName = "objects";
                        }
                    }
                    else
                    {
                        // A reply with no tables is treated as an error.
                        msg = "Nothing returned from the Mesa server.";
                    }
                }

                // Errors are not thrown during cancellation, so closing the form raises no error
                // dialog.
                if (!string.IsNullOrEmpty(msg) && !worker.CancellationPending)
                {
                    throw new Exception(msg);
                }
            }

            return ds;
        }

        /// <summary>
        /// Falls back to the last two weeks when the selector yields no range.
        /// </summary>
        private void GetDateRange(out DateTime startDate, out DateTime endDate)
        {
            // The selector reports its range as nullable dates plus a validity flag.
            DateTime? start, end;
            bool valid = dateSelectorCtrl.GetDateRange(out start, out end);
            // A missing date becomes MinValue before the fallback is considered.
            startDate = start ?? DateTime.MinValue;
            endDate = end ?? DateTime.MinValue;
            if (!valid)
            {
                // The fallback overwrites both dates with the two-week range.
                MesaUtils.GetDateRange(ref startDate, ref endDate, DateRange.LastTwoWeeks);
            }
        }

        /// <summary>
        /// Runs on the UI thread. Cancelled results are thrown away. A Summary result replaces the
        /// whole dataset, which drops any cached subtotal tables and any merged "objects" table.
        /// Details and ObjectList results are merged into the existing dataset so later requests
        /// filter locally. When the fetch returns no object rows, nothing is merged, and the next
        /// request fetches again.
        /// </summary>
        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A cancelled run leaves the busy image and disabled buttons as they are; in this
            // form, cancellation is requested only while the form is closing.
            if (!e.Cancelled)
            {
                RetrievingData(false);

                if (e.Error != null)
                {
                    // The error is handed to the application's exception handler, and the buttons
                    // are re-enabled so the user can retry.
                    CustomExceptionHandler.HandleException(e.Error, false, true);
                    EnableButtons();
                }
                else
                {
                    // The dataset produced by RefreshReportData; the cast yields null only if
                    // Result holds something else.
                    System.Data.DataSet ds = e.Result as System.Data.DataSet;

                    switch (retrievalType)
                    {
                        case RetrievalType.Summary:
                            // The new dataset replaces the old one completely, including its
                            // cached subtotal tables.
                            currentReportDataSet = ds;
                            this.SummaryRetrieved();
                            break;
                        case RetrievalType.Details:
                            if (MesaUtilsBase.DSHasTableAndRowCount(ds, "objects", 0))
                            {
                                // Merges into the dataset of the summary that is still on screen,
                                // so later filters run locally.
                                currentReportDataSet.Merge(ds.Tables["objects"]);
                            }
                            // Runs even when nothing was merged; the helper check inside then
                            // skips filtering.
                            this.DetailsRetrieved();
                            break;
                        case RetrievalType.ObjectList:
                            if (MesaUtilsBase.DSHasTableAndRowCount(ds, "objects", 0))
                            {
                                currentReportDataSet.Merge(ds.Tables["objects"]);
                            }
                            // The stored returnObjectListType decides which items are sent.
                            this.ObjectListRetrieved();
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Requests cancellation; the completion handler then ignores the result.
        /// </summary>
        private void ObjectReportForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Cancellation is only requested; the close is not delayed waiting for the worker.
            if (worker.IsBusy)
            {
                worker.CancelAsync();
            }
        }

        /// <summary>
        /// Keeps the range label in step with the selector. The new range is used only at the next
        /// Refresh.
        /// </summary>
        private void dateSelectorCtrl_DateChanged(object sender, EventArgs e)
        {
            UpdateDateRange();
        }
    }
}
