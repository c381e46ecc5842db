using System;
using System.Drawing;
using System.Windows.Forms;
using C1.Win.C1Command;
using C1.Win.C1Preview;
using C1.Win.C1Ribbon;

namespace GaldaBex
{
    public partial class ReportDesignerForm
    {
        /// <summary>
        /// The sizes the font size box offers, the image of custom fields that embed none of their own (a blank
        /// placeholder) and the signal the loading notice gives once it shows.
        /// </summary>
        static ReportDesignerForm()
        {
            cFontSizes = new float[] { 8f, 9f, 10f, 10.5f, 11f, 12f, 14f, 16f, 18f, 20f, 22f, 24f, 26f, 28f, 36f, 48f, 72f };
            s_CustomFieldImage = new Bitmap(16, 16);
            autoResetEvent = new System.Threading.AutoResetEvent(false);
        }

        /// <summary>
        /// Sets an item's text and the name of the action (ActionTypeEnum) that UpdateRibbonItems syncs it with.
        /// </summary>
        private static T RItem<T>(T item, string text, string action) where T : RibbonItem
        {
            item.Text = text;
            item.Tag = action;
            return item;
        }

        private static C1.Win.C1Command.C1Command Cmd(C1.Win.C1Command.C1Command command, string text, string action)
        {
            command.Text = text;
            command.UserData = action;
            return command;
        }

        private static C1CommandLink Link(C1CommandLink link, C1.Win.C1Command.C1Command command)
        {
            link.Command = command;
            return link;
        }

        /// <summary>
        /// Builds the ribbon (application menu, Design, Arrange, Page Setup and Preview tabs), the status
        /// bar, the docked tabs (reports, properties, fields; pages, outline, find), the design surface,
        /// the preview and the commands of the report list and designer context menus.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();

            this.rbnMain = new C1.Win.C1Ribbon.C1Ribbon();
            this.ramMain = new RibbonApplicationMenu();
            this.ribbonConfigToolBar1 = new RibbonConfigToolBar();
            this.ribbonQat1 = new RibbonQat();
            this.sbMain = new C1StatusBar();

            // application menu
            this.rbtnNew = RItem(new RibbonButton(), "&New", "New");
            this.rbtnOpen = RItem(new RibbonButton(), "&Open...", "Open");
            this.rbtnClose = RItem(new RibbonButton(), "&Close", "Close");
            this.rbtnSave = RItem(new RibbonButton(), "&Save", "Save");
            this.rbtnSaveAs = RItem(new RibbonButton(), "Save &As...", "SaveAs");
            this.ribbonSeparator1 = new RibbonSeparator();
            this.rbtnImport = RItem(new RibbonButton(), "&Import...", "Import");
            this.rbtnExport = RItem(new RibbonButton(), "&Export...", "Export");
            this.rbtnOptions = RItem(new RibbonButton(), "Op&tions...", null);
            this.rbtnAbout = RItem(new RibbonButton(), "A&bout...", null);
            this.rbtnSaveAndExit = RItem(new RibbonButton(), "Save and E&xit", null);
            this.rbtnCancelAndExit = RItem(new RibbonButton(), "Cancel and Exit", null);
            this.rbtnExit = RItem(new RibbonButton(), "E&xit", null);
            this.ramMain.LeftPaneItems.Add(this.rbtnNew);
            this.ramMain.LeftPaneItems.Add(this.rbtnOpen);
            this.ramMain.LeftPaneItems.Add(this.rbtnClose);
            this.ramMain.LeftPaneItems.Add(this.rbtnSave);
            this.ramMain.LeftPaneItems.Add(this.rbtnSaveAs);
            this.ramMain.LeftPaneItems.Add(this.ribbonSeparator1);
            this.ramMain.LeftPaneItems.Add(this.rbtnImport);
            this.ramMain.LeftPaneItems.Add(this.rbtnExport);
            this.ramMain.LeftPaneItems.Add(this.rbtnOptions);
            this.ramMain.LeftPaneItems.Add(this.rbtnAbout);
            this.ramMain.LeftPaneItems.Add(this.rbtnSaveAndExit);
            this.ramMain.LeftPaneItems.Add(this.rbtnCancelAndExit);
            this.ramMain.LeftPaneItems.Add(this.rbtnExit);
            // the right pane keeps its first two items (title and separator); the recent reports follow
            this.ribbonListItem1 = new RibbonListItem();
            this.ribbonLabel1 = RItem(new RibbonLabel(), "Recent Reports", null);
            this.ribbonListItem1.Items.Add(this.ribbonLabel1);
            this.ribbonListItem2 = new RibbonListItem();
            this.ribbonSeparator2 = new RibbonSeparator();
            this.ribbonListItem2.Items.Add(this.ribbonSeparator2);
            this.ramMain.RightPaneItems.Add(this.ribbonListItem1);
            this.ramMain.RightPaneItems.Add(this.ribbonListItem2);

            // Design tab
            this.rtDesign = new RibbonTab();
            this.rtDesign.Text = "Design";
            this.rgEdit1 = RItem(new RibbonGroup(), "Edit", null);
            this.rbtnPreview1 = RItem(new RibbonButton(), "Preview", "Preview");
            this.ribbonSeparator11 = new RibbonSeparator();
            this.rbtnPaste1 = RItem(new RibbonButton(), "Paste", "Paste");
            this.rbtnCut1 = RItem(new RibbonButton(), "Cut", "Cut");
            this.rbtnCopy1 = RItem(new RibbonButton(), "Copy", "Copy");
            this.rbtnDelete1 = RItem(new RibbonButton(), "Delete", "Delete");
            this.ribbonSeparator3 = new RibbonSeparator();
            this.rbtnUndo1 = RItem(new RibbonButton(), "Undo", "Undo");
            this.rbtnRedo1 = RItem(new RibbonButton(), "Redo", "Redo");
            AddItems(this.rgEdit1.Items, this.rbtnPreview1, this.ribbonSeparator11, this.rbtnPaste1, this.rbtnCut1, this.rbtnCopy1,
                this.rbtnDelete1, this.ribbonSeparator3, this.rbtnUndo1, this.rbtnRedo1);

            this.rgFont = RItem(new RibbonGroup(), "Font", null);
            this.ribbonToolBar1 = new RibbonToolBar();
            this.rcbFontName = RItem(new RibbonFontComboBox(), string.Empty, "FontName");
            this.rcbFontSize = RItem(new RibbonComboBox(), string.Empty, "FontSize");
            this.ribbonSeparator5 = new RibbonSeparator();
            this.rbtnFontSizeUp = RItem(new RibbonButton(), "A+", "FontSizeUp");
            this.rbtnFontSizeDown = RItem(new RibbonButton(), "A-", "FontSizeDown");
            AddItems(this.ribbonToolBar1.Items, this.rcbFontName, this.rcbFontSize, this.ribbonSeparator5, this.rbtnFontSizeUp, this.rbtnFontSizeDown);
            this.ribbonToolBar2 = new RibbonToolBar();
            this.rbtnFontBold = RItem(new RibbonToggleButton(), "B", "FontBold");
            this.rbtnFontItalic = RItem(new RibbonToggleButton(), "I", "FontItalic");
            this.rbtnFontUnderline = RItem(new RibbonToggleButton(), "U", "FontUnderline");
            this.ribbonSeparator8 = new RibbonSeparator();
            this.rbtnTextAlignLeft = RItem(new RibbonToggleButton(), "Left", "TextAlignLeft");
            this.rbtnTextAlignCenter = RItem(new RibbonToggleButton(), "Center", "TextAlignCenter");
            this.rbtnTextAlignRight = RItem(new RibbonToggleButton(), "Right", "TextAlignRight");
            this.rbtnTextAlignJustify = RItem(new RibbonToggleButton(), "Justify", "TextAlignJustify");
            this.ribbonSeparator4 = new RibbonSeparator();
            this.rbtnTextColor = RItem(new RibbonColorPicker(), "Text", "TextColor");
            this.rbtnFillColor = RItem(new RibbonColorPicker(), "Fill", "FillColor");
            this.rbtnFillColor.Color = Color.Transparent;
            AddItems(this.ribbonToolBar2.Items, this.rbtnFontBold, this.rbtnFontItalic, this.rbtnFontUnderline, this.ribbonSeparator8,
                this.rbtnTextAlignLeft, this.rbtnTextAlignCenter, this.rbtnTextAlignRight, this.rbtnTextAlignJustify,
                this.ribbonSeparator4, this.rbtnTextColor, this.rbtnFillColor);
            AddItems(this.rgFont.Items, this.ribbonToolBar1, this.ribbonToolBar2);

            this.rgReport = RItem(new RibbonGroup(), "Report", null);
            this.rbtnReportInfo = RItem(new RibbonButton(), "Report Info", "ReportInfo");
            this.rbtnGroupSort = RItem(new RibbonButton(), "Sorting and Grouping", "GroupSort");
            this.rbtnDatabase = RItem(new RibbonButton(), "Data Source", "Database");
            this.rbtnDatabase.Visible = false;
            AddItems(this.rgReport.Items, this.rbtnReportInfo, this.rbtnGroupSort, this.rbtnDatabase);

            this.rgFields = RItem(new RibbonGroup(), "Fields", null);
            this.rbtnFieldArrow = RItem(new RibbonButton(), "Select", null);
            this.ribbonSeparator12 = new RibbonSeparator();
            this.rbtnFieldDataField = RItem(new RibbonMenu(), "Data Field", null);
            this.rbtnFieldLabel = RItem(new RibbonButton(), "Label", null);
            this.ribbonSeparator13 = new RibbonSeparator();
            this.rbtnFieldCheckBox = RItem(new RibbonMenu(), "Check Box", null);
            this.rbtnFieldBarCode = RItem(new RibbonMenu(), "Bar Code", null);
            this.rbtnFieldRtf = RItem(new RibbonMenu(), "RTF", null);
            this.rbtnFieldCalculated = RItem(new RibbonButton(), "Calculated", null);
            this.rbtnFieldCommonCalculated = RItem(new RibbonMenu(), "Common Fields", null);
            this.rbtnFieldUnboundPicture = RItem(new RibbonButton(), "Picture", null);
            this.rbtnFieldBoundPicture = RItem(new RibbonMenu(), "Bound Picture", null);
            this.rbtnFieldLine = RItem(new RibbonButton(), "Line", null);
            this.rbtnFieldRectangle = RItem(new RibbonButton(), "Rectangle", null);
            this.rbtnFieldSubReport = RItem(new RibbonMenu(), "Subreport", null);
            this.rbtnFieldPageBreak = RItem(new RibbonButton(), "Page Break", null);
            AddItems(this.rgFields.Items, this.rbtnFieldArrow, this.ribbonSeparator12, this.rbtnFieldDataField, this.rbtnFieldLabel,
                this.ribbonSeparator13, this.rbtnFieldCheckBox, this.rbtnFieldBarCode, this.rbtnFieldRtf, this.rbtnFieldCalculated,
                this.rbtnFieldCommonCalculated, this.rbtnFieldUnboundPicture, this.rbtnFieldBoundPicture, this.rbtnFieldLine,
                this.rbtnFieldRectangle, this.rbtnFieldSubReport, this.rbtnFieldPageBreak);

            this.rgTools = RItem(new RibbonGroup(), "Tools", null);
            this.rbtnShowPropertyGrid = RItem(new RibbonButton(), "Properties", "ShowPropertyGrid");
            this.rbtnShowFieldList = RItem(new RibbonButton(), "Field List", "ShowFieldList");
            AddItems(this.rgTools.Items, this.rbtnShowPropertyGrid, this.rbtnShowFieldList);
            AddItems(this.rtDesign.Groups, this.rgEdit1, this.rgFont, this.rgReport, this.rgFields, this.rgTools);

            // Arrange tab
            this.rtArrange = new RibbonTab();
            this.rtArrange.Text = "Arrange";
            this.rgEdit2 = RItem(new RibbonGroup(), "Edit", null);
            this.rbtnPreview2 = RItem(new RibbonButton(), "Preview", "Preview");
            this.ribbonSeparator111 = new RibbonSeparator();
            this.rbtnPaste2 = RItem(new RibbonButton(), "Paste", "Paste");
            this.rbtnCut2 = RItem(new RibbonButton(), "Cut", "Cut");
            this.rbtnCopy2 = RItem(new RibbonButton(), "Copy", "Copy");
            this.rbtnDelete2 = RItem(new RibbonButton(), "Delete", "Delete");
            this.ribbonSeparator31 = new RibbonSeparator();
            this.rbtnUndo2 = RItem(new RibbonButton(), "Undo", "Undo");
            this.rbtnRedo2 = RItem(new RibbonButton(), "Redo", "Redo");
            AddItems(this.rgEdit2.Items, this.rbtnPreview2, this.ribbonSeparator111, this.rbtnPaste2, this.rbtnCut2, this.rbtnCopy2,
                this.rbtnDelete2, this.ribbonSeparator31, this.rbtnUndo2, this.rbtnRedo2);

            this.rgAutoFormat = RItem(new RibbonGroup(), "Auto Format", null);
            this.rbtnStyles = RItem(new RibbonButton(), "Styles", "Styles");
            this.ribbonSeparator6 = new RibbonSeparator();
            this.rbtnApplyStyleToSelection = RItem(new RibbonButton(), "Apply Style", "ApplyStyleToSelection");
            this.rbtnFormatAsTableRow = RItem(new RibbonButton(), "Format as Table Row", "FormatAsTableRow");
            AddItems(this.rgAutoFormat.Items, this.rbtnStyles, this.ribbonSeparator6, this.rbtnApplyStyleToSelection, this.rbtnFormatAsTableRow);

            this.rgGrid = RItem(new RibbonGroup(), "Grid", null);
            this.rbtnSnapToGrid = RItem(new RibbonToggleButton(), "Snap to Grid", "SnapToGrid");
            this.rbtnShowGrid = RItem(new RibbonToggleButton(), "Show Grid", "ShowGrid");
            this.rbtnGridProperties = RItem(new RibbonButton(), "Grid Properties", "GridProperties");
            AddItems(this.rgGrid.Items, this.rbtnSnapToGrid, this.rbtnShowGrid, this.rbtnGridProperties);

            this.rgControlAlignment = RItem(new RibbonGroup(), "Control Alignment", null);
            this.rbtnAlignToGrid = RItem(new RibbonButton(), "To Grid", "AlignToGrid");
            this.rbtnAlignLeft = RItem(new RibbonButton(), "Left", "AlignLeft");
            this.rbtnAlignCenter = RItem(new RibbonButton(), "Center", "AlignCenter");
            this.rbtnAlignRight = RItem(new RibbonButton(), "Right", "AlignRight");
            this.rbtnAlignTop = RItem(new RibbonButton(), "Top", "AlignTop");
            this.rbtnAlignMiddle = RItem(new RibbonButton(), "Middle", "AlignMiddle");
            this.rbtnAlignBottom = RItem(new RibbonButton(), "Bottom", "AlignBottom");
            AddItems(this.rgControlAlignment.Items, this.rbtnAlignToGrid, this.rbtnAlignLeft, this.rbtnAlignCenter, this.rbtnAlignRight,
                this.rbtnAlignTop, this.rbtnAlignMiddle, this.rbtnAlignBottom);

            this.rgPosition = RItem(new RibbonGroup(), "Position", null);
            this.rbtnBringToFront = RItem(new RibbonButton(), "Bring to Front", "BringToFront");
            this.rbtnSendToBack = RItem(new RibbonButton(), "Send to Back", "SendToBack");
            this.rbtnEqualHorizontalSpacing = RItem(new RibbonButton(), "Equal Horizontal", "EqualHorizontalSpacing");
            this.rbtnIncreaseHorizontalSpacing = RItem(new RibbonButton(), "Increase Horizontal", "IncreaseHorizontalSpacing");
            this.rbtnDecreaseHorizontalSpacing = RItem(new RibbonButton(), "Decrease Horizontal", "DecreaseHorizontalSpacing");
            this.rbtnEqualVerticalSpacing = RItem(new RibbonButton(), "Equal Vertical", "EqualVerticalSpacing");
            this.rbtnIncreaseVerticalSpacing = RItem(new RibbonButton(), "Increase Vertical", "IncreaseVerticalSpacing");
            this.rbtnDecreaseVerticalSpacing = RItem(new RibbonButton(), "Decrease Vertical", "DecreaseVerticalSpacing");
            AddItems(this.rgPosition.Items, this.rbtnBringToFront, this.rbtnSendToBack, this.rbtnEqualHorizontalSpacing,
                this.rbtnIncreaseHorizontalSpacing, this.rbtnDecreaseHorizontalSpacing, this.rbtnEqualVerticalSpacing,
                this.rbtnIncreaseVerticalSpacing, this.rbtnDecreaseVerticalSpacing);

            this.rgSize = RItem(new RibbonGroup(), "Size", null);
            this.rbtnSizeToGrid = RItem(new RibbonButton(), "To Grid", "SizeToGrid");
            this.rbtnHeightToTallest = RItem(new RibbonButton(), "To Tallest", "HeightToTallest");
            this.rbtnHeightToShortest = RItem(new RibbonButton(), "To Shortest", "HeightToShortest");
            this.rbtnWidthToWidest = RItem(new RibbonButton(), "To Widest", "WidthToWidest");
            this.rbtnWidthToNarrowest = RItem(new RibbonButton(), "To Narrowest", "WidthToNarrowest");
            AddItems(this.rgSize.Items, this.rbtnSizeToGrid, this.rbtnHeightToTallest, this.rbtnHeightToShortest,
                this.rbtnWidthToWidest, this.rbtnWidthToNarrowest);
            AddItems(this.rtArrange.Groups, this.rgEdit2, this.rgAutoFormat, this.rgGrid, this.rgControlAlignment, this.rgPosition, this.rgSize);

            // Page Setup tab
            this.rtPageSetup = new RibbonTab();
            this.rtPageSetup.Text = "Page Setup";
            this.rgEdit3 = RItem(new RibbonGroup(), "Edit", null);
            this.rbtnPreview3 = RItem(new RibbonButton(), "Preview", "Preview");
            this.ribbonSeparator1111 = new RibbonSeparator();
            this.rbtnPaste3 = RItem(new RibbonButton(), "Paste", "Paste");
            this.rbtnCut3 = RItem(new RibbonButton(), "Cut", "Cut");
            this.rbtnCopy3 = RItem(new RibbonButton(), "Copy", "Copy");
            this.rbtnDelete3 = RItem(new RibbonButton(), "Delete", "Delete");
            this.ribbonSeparator311 = new RibbonSeparator();
            this.rbtnUndo3 = RItem(new RibbonButton(), "Undo", "Undo");
            this.rbtnRedo3 = RItem(new RibbonButton(), "Redo", "Redo");
            AddItems(this.rgEdit3.Items, this.rbtnPreview3, this.ribbonSeparator1111, this.rbtnPaste3, this.rbtnCut3, this.rbtnCopy3,
                this.rbtnDelete3, this.ribbonSeparator311, this.rbtnUndo3, this.rbtnRedo3);
            this.rgPageLayout1 = RItem(new RibbonGroup(), "Page Layout", null);
            this.rbtnPageSize1 = RItem(new RibbonSplitButton(), "Size", "PageSize");
            this.rbtnPagePortrait1 = RItem(new RibbonToggleButton(), "Portrait", "PagePortrait");
            this.rbtnPageLandscape1 = RItem(new RibbonToggleButton(), "Landscape", "PageLandscape");
            this.ribbonSeparator14 = new RibbonSeparator();
            this.rbtnPageSetup1 = RItem(new RibbonButton(), "Page Setup", "PageSetup");
            AddItems(this.rgPageLayout1.Items, this.rbtnPageSize1, this.rbtnPagePortrait1, this.rbtnPageLandscape1,
                this.ribbonSeparator14, this.rbtnPageSetup1);
            AddItems(this.rtPageSetup.Groups, this.rgEdit3, this.rgPageLayout1);

            // Preview tab
            this.rtPreview = new RibbonTab();
            this.rtPreview.Text = "Preview";
            this.rgPreviewPrint = RItem(new RibbonGroup(), "Print", null);
            this.rbtnPreviewPrint = RItem(new RibbonButton(), "Print", "PreviewPrint");
            this.rgPreviewPrint.Items.Add(this.rbtnPreviewPrint);
            this.rgPageLayout2 = RItem(new RibbonGroup(), "Page Layout", null);
            this.rbtnPageSize2 = RItem(new RibbonSplitButton(), "Size", "PageSize");
            this.rbtnPagePortrait2 = RItem(new RibbonToggleButton(), "Portrait", "PagePortrait");
            this.rbtnPageLandscape2 = RItem(new RibbonToggleButton(), "Landscape", "PageLandscape");
            this.ribbonSeparator141 = new RibbonSeparator();
            this.rbtnPageSetup2 = RItem(new RibbonButton(), "Page Setup", "PageSetup");
            AddItems(this.rgPageLayout2.Items, this.rbtnPageSize2, this.rbtnPagePortrait2, this.rbtnPageLandscape2,
                this.ribbonSeparator141, this.rbtnPageSetup2);

            this.rgZoom = RItem(new RibbonGroup(), "Zoom", null);
            this.rbtnZoom = RItem(new RibbonMenu(), "Zoom", "Zoom");
            this.rbtnZoomFitToWindow = RItem(new RibbonToggleButton(), "Fit to Window", "ZoomFitToWindow");
            this.ribbonSeparator10 = new RibbonSeparator();
            this.rbtnZoom10 = RItem(new RibbonToggleButton(), "10%", "Zoom10");
            this.rbtnZoom25 = RItem(new RibbonToggleButton(), "25%", "Zoom25");
            this.rbtnZoom50 = RItem(new RibbonToggleButton(), "50%", "Zoom50");
            this.rbtnZoom75 = RItem(new RibbonToggleButton(), "75%", "Zoom75");
            this.rbtnZoom100 = RItem(new RibbonToggleButton(), "100%", "Zoom100");
            this.rbtnZoom150 = RItem(new RibbonToggleButton(), "150%", "Zoom150");
            this.rbtnZoom200 = RItem(new RibbonToggleButton(), "200%", "Zoom200");
            this.rbtnZoom500 = RItem(new RibbonToggleButton(), "500%", "Zoom500");
            this.rbtnZoom1000 = RItem(new RibbonToggleButton(), "1000%", "Zoom1000");
            AddItems(this.rbtnZoom.Items, this.rbtnZoomFitToWindow, this.ribbonSeparator10, this.rbtnZoom10, this.rbtnZoom25,
                this.rbtnZoom50, this.rbtnZoom75, this.rbtnZoom100, this.rbtnZoom150, this.rbtnZoom200, this.rbtnZoom500, this.rbtnZoom1000);
            this.rbtnZoomOnePage = RItem(new RibbonToggleButton(), "One Page", "ZoomOnePage");
            this.rbtnZoomTwoPages = RItem(new RibbonToggleButton(), "Two Pages", "ZoomTwoPages");
            this.rbtnZoomMorePages = RItem(new RibbonMenu(), "More Pages", "ZoomMorePages");
            this.rbtnZoomFourPages = RItem(new RibbonToggleButton(), "Four Pages", "ZoomFourPages");
            this.rbtnZoomEightPages = RItem(new RibbonToggleButton(), "Eight Pages", "ZoomEightPages");
            this.rbtnZoomTwelvePages = RItem(new RibbonToggleButton(), "Twelve Pages", "ZoomTwelvePages");
            AddItems(this.rbtnZoomMorePages.Items, this.rbtnZoomFourPages, this.rbtnZoomEightPages, this.rbtnZoomTwelvePages);
            AddItems(this.rgZoom.Items, this.rbtnZoom, this.rbtnZoomOnePage, this.rbtnZoomTwoPages, this.rbtnZoomMorePages);

            this.rgNavigation = RItem(new RibbonGroup(), "Navigation", null);
            this.ribbonToolBar3 = new RibbonToolBar();
            this.rbtnFirstPage = RItem(new RibbonButton(), "|<", "FirstPage");
            this.rbtnPreviousPage = RItem(new RibbonButton(), "<", "PreviousPage");
            this.rebPageNo = RItem(new RibbonEditBox(), string.Empty, "EditPageNo");
            this.rlblPageCount = RItem(new RibbonLabel(), string.Empty, "LblPageCount");
            this.rbtnNextPage = RItem(new RibbonButton(), ">", "NextPage");
            this.rbtnLastPage = RItem(new RibbonButton(), ">|", "LastPage");
            AddItems(this.ribbonToolBar3.Items, this.rbtnFirstPage, this.rbtnPreviousPage, this.rebPageNo, this.rlblPageCount,
                this.rbtnNextPage, this.rbtnLastPage);
            this.ribbonToolBar4 = new RibbonToolBar();
            this.rbtnPreviousView = RItem(new RibbonSplitButton(), "Previous View", "PreviousView");
            this.ribbonSeparator7 = new RibbonSeparator();
            this.rbtnNextView = RItem(new RibbonSplitButton(), "Next View", "NextView");
            AddItems(this.ribbonToolBar4.Items, this.rbtnPreviousView, this.ribbonSeparator7, this.rbtnNextView);
            AddItems(this.rgNavigation.Items, this.ribbonToolBar3, this.ribbonToolBar4);

            this.rgPreviewTools = RItem(new RibbonGroup(), "Tools", null);
            this.rbtnHandTool = RItem(new RibbonToggleButton(), "Hand Tool", "HandTool");
            this.rbtnTextSelectTool = RItem(new RibbonToggleButton(), "Text Select", "TextSelectTool");
            this.rbtnPreviewFind = RItem(new RibbonButton(), "Find", "PreviewFind");
            AddItems(this.rgPreviewTools.Items, this.rbtnHandTool, this.rbtnTextSelectTool, this.rbtnPreviewFind);

            this.rgExport = RItem(new RibbonGroup(), "Export", null);
            this.rbtnExportXls = RItem(new RibbonSplitButton(), "Excel", "ExportXls");
            this.rbtnExportXls2 = RItem(new RibbonButton(), "Microsoft Excel 97", null);
            this.rbtnExportXlsx = RItem(new RibbonButton(), "Microsoft Excel 2007 - OpenXml", null);
            AddItems(this.rbtnExportXls.Items, this.rbtnExportXls2, this.rbtnExportXlsx);
            this.rbtnExportPdf = RItem(new RibbonSplitButton(), "PDF", "ExportPdf");
            this.rbtnExportPdf2 = RItem(new RibbonButton(), "PDF (system fonts)", null);
            this.rbtnExportPdfEmbedFonts = RItem(new RibbonButton(), "PDF (embedded fonts)", null);
            AddItems(this.rbtnExportPdf.Items, this.rbtnExportPdf2, this.rbtnExportPdfEmbedFonts);
            this.rbtnExportHtml = RItem(new RibbonSplitButton(), "HTML", "ExportHtml");
            this.rbtnExportHtml2 = RItem(new RibbonButton(), "Plain HTML", null);
            this.rbtnExportHtmlPaged = RItem(new RibbonButton(), "Paged HTML", null);
            this.rbtnExportHtmlDrillDown = RItem(new RibbonButton(), "Drilldown HTML", null);
            AddItems(this.rbtnExportHtml.Items, this.rbtnExportHtml2, this.rbtnExportHtmlPaged, this.rbtnExportHtmlDrillDown);
            this.rbtnExportRtf = RItem(new RibbonButton(), "RTF", "ExportRtf");
            this.rbtnExportText = RItem(new RibbonButton(), "Text", "ExportText");
            this.rmExportMore = RItem(new RibbonMenu(), "More", "ExportMore");
            this.rbtnExportTIFF = RItem(new RibbonButton(), "Tag Image File Format", null);
            this.rbtnExportRtfLabels = RItem(new RibbonButton(), "RTF (fixed positioning)", null);
            this.rbtnExportToTextSinglePage = RItem(new RibbonButton(), "Single Page Text", null);
            this.rbtnExportCompressedMetafile = RItem(new RibbonButton(), "Compressed Metafile", null);
            AddItems(this.rmExportMore.Items, this.rbtnExportTIFF, this.rbtnExportRtfLabels, this.rbtnExportToTextSinglePage,
                this.rbtnExportCompressedMetafile);
            AddItems(this.rgExport.Items, this.rbtnExportXls, this.rbtnExportPdf, this.rbtnExportHtml, this.rbtnExportRtf,
                this.rbtnExportText, this.rmExportMore);

            this.rgClosePreview = RItem(new RibbonGroup(), "Close", null);
            this.rbtnClosePrintPreview = RItem(new RibbonButton(), "Close Print Preview", null);
            this.rgClosePreview.Items.Add(this.rbtnClosePrintPreview);
            AddItems(this.rtPreview.Groups, this.rgPreviewPrint, this.rgPageLayout2, this.rgZoom, this.rgNavigation,
                this.rgPreviewTools, this.rgExport, this.rgClosePreview);

            this.rbnMain.ApplicationMenu = this.ramMain;
            this.rbnMain.Tabs.Add(this.rtDesign);
            this.rbnMain.Tabs.Add(this.rtArrange);
            this.rbnMain.Tabs.Add(this.rtPageSetup);
            this.rbnMain.Tabs.Add(this.rtPreview);
            this.rbnMain.RibbonEvent += new RibbonEventHandler(this.rbnMain_RibbonEvent);

            // status bar: the status text left; render error, page views and zoom right
            this.rlblStatusBarText = RItem(new RibbonLabel(), "Ready", null);
            this.sbMain.LeftPaneItems.Add(this.rlblStatusBarText);
            this.rbtnRenderError = RItem(new RibbonButton(), "Errors", null);
            this.rbtnRenderError.Visible = false;
            this.rsepRenderError = new RibbonSeparator();
            this.rsepRenderError.Visible = false;
            this.ribbonToggleGroup1 = new RibbonToggleGroup();
            this.rbtnViewSinglePage = RItem(new RibbonToggleButton(), "Single Page", "ViewSinglePage");
            this.rbtnViewContinuous = RItem(new RibbonToggleButton(), "Continuous", "ViewContinuous");
            this.rbtnViewPagesFacing = RItem(new RibbonToggleButton(), "Pages Facing", "ViewPagesFacing");
            this.rbtnViewPagesFacingContinuous = RItem(new RibbonToggleButton(), "Facing Continuous", "ViewPagesFacingContinuous");
            AddItems(this.ribbonToggleGroup1.Items, this.rbtnViewSinglePage, this.rbtnViewContinuous, this.rbtnViewPagesFacing,
                this.rbtnViewPagesFacingContinuous);
            this.rbtnViewSinglePage.Click += new EventHandler(this.rbtnViewSinglePage_Click);
            this.rbtnViewContinuous.Click += new EventHandler(this.rbtnViewSinglePage_Click);
            this.rbtnViewPagesFacing.Click += new EventHandler(this.rbtnViewSinglePage_Click);
            this.rbtnViewPagesFacingContinuous.Click += new EventHandler(this.rbtnViewSinglePage_Click);
            this.ribbonSeparator9 = new RibbonSeparator();
            this.rlblZoom = RItem(new RibbonLabel(), "100%", "LblZoom");
            this.rtbZoom = RItem(new RibbonTrackBar(), string.Empty, "ZoomValue");
            this.rtbZoom.Minimum = 10;
            this.rtbZoom.Maximum = 500;
            this.rtbZoom.Value = 100;
            this.rtbZoom.Scroll += new EventHandler(this.rtbZoom_Scroll);
            AddItems(this.sbMain.RightPaneItems, this.rbtnRenderError, this.rsepRenderError, this.ribbonToggleGroup1,
                this.ribbonSeparator9, this.rlblZoom, this.rtbZoom);
            this.sbMain.Dock = DockStyle.Bottom;

            // commands of the report list and designer context menus
            this.chMain = new C1CommandHolder();
            this.cNewReport = Cmd(new C1.Win.C1Command.C1Command(), "&New Report", "NewReport");
            this.cDeleteReport = Cmd(new C1.Win.C1Command.C1Command(), "&Delete Report", "DeleteReport");
            this.cCutReport = Cmd(new C1.Win.C1Command.C1Command(), "Cu&t Report", "CutReport");
            this.cCopyReport = Cmd(new C1.Win.C1Command.C1Command(), "&Copy Report", "CopyReport");
            this.cPasteReport = Cmd(new C1.Win.C1Command.C1Command(), "&Paste Report", "PasteReport");
            this.cMoveReportUp = Cmd(new C1.Win.C1Command.C1Command(), "Move &Up", "MoveReportUp");
            this.cMoveReportDown = Cmd(new C1.Win.C1Command.C1Command(), "Move Do&wn", "MoveReportDown");
            this.cPropertiesCategorized = Cmd(new C1.Win.C1Command.C1Command(), "Categorized", "PropertiesCategorized");
            this.cPropertiesAlphabetical = Cmd(new C1.Win.C1Command.C1Command(), "Alphabetical", "PropertiesAlphabetical");
            this.cPropertiesFilter = Cmd(new C1.Win.C1Command.C1Command(), "Filter", "PropertiesFilter");
            this.cmLinkSubreport = Cmd(new C1.Win.C1Command.C1Command(), "&Link Subreport...", "LinkSubreport");
            this.cmEditSubreport = Cmd(new C1.Win.C1Command.C1Command(), "&Edit Subreport", "EditSubreport");
            this.cmShowSubreport = Cmd(new C1.Win.C1Command.C1Command(), "&Show Subreport Content", "ShowSubreport");
            this.cmSelectAll = Cmd(new C1.Win.C1Command.C1Command(), "Select &All", "SelectAll");
            this.cmCutField = Cmd(new C1.Win.C1Command.C1Command(), "Cu&t", "Cut");
            this.cmCopyField = Cmd(new C1.Win.C1Command.C1Command(), "&Copy", "Copy");
            this.cmPasteField = Cmd(new C1.Win.C1Command.C1Command(), "&Paste", "Paste");
            this.cmDeleteField = Cmd(new C1.Win.C1Command.C1Command(), "&Delete", "Delete");
            this.cmBringToFront = Cmd(new C1.Win.C1Command.C1Command(), "&Bring to Front", "BringToFront");
            this.cmSendToBack = Cmd(new C1.Win.C1Command.C1Command(), "Send to Bac&k", "SendToBack");
            foreach (C1.Win.C1Command.C1Command command in new C1.Win.C1Command.C1Command[] {
                this.cNewReport, this.cDeleteReport, this.cCutReport, this.cCopyReport, this.cPasteReport, this.cMoveReportUp,
                this.cMoveReportDown, this.cPropertiesCategorized, this.cPropertiesAlphabetical, this.cPropertiesFilter,
                this.cmLinkSubreport, this.cmEditSubreport, this.cmShowSubreport, this.cmSelectAll, this.cmCutField,
                this.cmCopyField, this.cmPasteField, this.cmDeleteField, this.cmBringToFront, this.cmSendToBack })
            {
                this.chMain.Commands.Add(command);
            }
            this.chMain.CommandClick += new CommandClickEventHandler(this.chMain_CommandClick);
            this.ilchMain = new ImageList(this.components);

            this.cmReport = new C1ContextMenu();
            this.cmReport.Items.Add(this.c1CommandLink6 = Link(new C1CommandLink(), this.cNewReport));
            this.cmReport.Items.Add(this.c1CommandLink25 = Link(new C1CommandLink(), this.cCutReport));
            this.cmReport.Items.Add(this.c1CommandLink26 = Link(new C1CommandLink(), this.cCopyReport));
            this.cmReport.Items.Add(this.c1CommandLink27 = Link(new C1CommandLink(), this.cPasteReport));
            this.cmReport.Items.Add(this.c1CommandLink7 = Link(new C1CommandLink(), this.cDeleteReport));
            this.cmReport.Items.Add(this.c1CommandLink8 = Link(new C1CommandLink(), this.cMoveReportUp));
            this.cmReport.Items.Add(this.c1CommandLink9 = Link(new C1CommandLink(), this.cMoveReportDown));
            this.cmReport.Popup += delegate { UpdateCommands(true); };

            this.cmDesigner = new C1ContextMenu();
            this.cmDesigner.Items.Add(this.c1CommandLink11 = Link(new C1CommandLink(), this.cmLinkSubreport));
            this.cmDesigner.Items.Add(this.c1CommandLink12 = Link(new C1CommandLink(), this.cmEditSubreport));
            this.cmDesigner.Items.Add(this.c1CommandLink13 = Link(new C1CommandLink(), this.cmShowSubreport));
            this.cmDesigner.Items.Add(this.c1CommandLink14 = Link(new C1CommandLink(), this.cmSelectAll));
            this.cmDesigner.Items.Add(this.c1CommandLink15 = Link(new C1CommandLink(), this.cmCutField));
            this.cmDesigner.Items.Add(this.c1CommandLink16 = Link(new C1CommandLink(), this.cmCopyField));
            this.cmDesigner.Items.Add(this.c1CommandLink17 = Link(new C1CommandLink(), this.cmPasteField));
            this.cmDesigner.Items.Add(this.c1CommandLink18 = Link(new C1CommandLink(), this.cmDeleteField));
            this.cmDesigner.Items.Add(this.c1CommandLink19 = Link(new C1CommandLink(), this.cmBringToFront));
            this.cmDesigner.Items.Add(this.c1CommandLink20 = Link(new C1CommandLink(), this.cmSendToBack));
            this.cmDesigner.Popup += new EventHandler(this.cmDesigner_Popup);

            // docked tabs: reports, properties, fields (design); pages, outline, find (preview)
            this.c1CommandDock1 = new C1CommandDock();
            this.c1CommandDock1.Dock = DockStyle.Left;
            this.c1CommandDock1.Width = 240;
            this.c1DockingTab1 = new C1DockingTab();
            this.c1DockingTab1.Dock = DockStyle.Fill;
            this.c1CommandDock1.Controls.Add(this.c1DockingTab1);

            this.dtpReports = new C1DockingTabPage();
            this.dtpReports.Text = "Reports";
            this._reportList = new ReportList();
            this._reportList.Dock = DockStyle.Fill;
            this._reportList.LabelEdit = true;
            this._reportList.AllowDrop = true;
            this._reportList.ContextMenuStrip = this.cmReport;
            this._reportList.SelectedIndexChanged += new EventHandler(this._reportList_SelectedIndexChanged);
            this._reportList.DoubleClick += new EventHandler(this._reportList_DoubleClick);
            this._reportList.AfterLabelEdit += new LabelEditEventHandler(this._reportList_AfterLabelEdit);
            this._reportList.MouseDown += new MouseEventHandler(this._reportList_MouseDown);
            this._reportList.MouseMove += new MouseEventHandler(this._reportList_MouseMove);
            this._reportList.DragOver += new DragEventHandler(this._reportList_DragOver);
            this._reportList.DragDrop += new DragEventHandler(this._reportList_DragDrop);
            this.c1ToolBar1 = new C1ToolBar();
            this.c1ToolBar1.Items.Add(this.c1CommandLink1 = Link(new C1CommandLink(), this.cNewReport));
            this.c1ToolBar1.Items.Add(this.c1CommandLink2 = Link(new C1CommandLink(), this.cDeleteReport));
            this.c1ToolBar1.Items.Add(this.c1CommandLink21 = Link(new C1CommandLink(), this.cMoveReportUp));
            this.c1ToolBar1.Items.Add(this.c1CommandLink22 = Link(new C1CommandLink(), this.cMoveReportDown));
            this.dtpReports.Controls.Add(this._reportList);
            this.dtpReports.Controls.Add(this.c1ToolBar1);

            this.dtpProperties = new C1DockingTabPage();
            this.dtpProperties.Text = "Properties";
            this._propGrid = new PropertyGrid();
            this._propGrid.Dock = DockStyle.Fill;
            this._propGrid.ToolbarVisible = false;
            this._propGrid.PropertyValueChanged += new PropertyValueChangedEventHandler(this._propGrid_PropertyValueChanged);
            this._fieldPicker = new FieldPicker();
            this._fieldPicker.Dock = DockStyle.Top;
            this.c1ToolBar2 = new C1ToolBar();
            this.c1ToolBar2.Items.Add(this.c1CommandLink3 = Link(new C1CommandLink(), this.cPropertiesCategorized));
            this.c1ToolBar2.Items.Add(this.c1CommandLink4 = Link(new C1CommandLink(), this.cPropertiesAlphabetical));
            this.c1ToolBar2.Items.Add(this.c1CommandLink5 = Link(new C1CommandLink(), this.cPropertiesFilter));
            this.c1ToolBar2.Items.Add(this.c1CommandLink23 = Link(new C1CommandLink(), this.cmLinkSubreport));
            this.c1ToolBar2.Items.Add(this.c1CommandLink24 = Link(new C1CommandLink(), this.cmSelectAll));
            this.dtpProperties.Controls.Add(this._propGrid);
            this.dtpProperties.Controls.Add(this._fieldPicker);
            this.dtpProperties.Controls.Add(this.c1ToolBar2);

            this.dtpFields = new C1DockingTabPage();
            this.dtpFields.Text = "Fields";
            this.lbFields = new ListBox();
            this.lbFields.Dock = DockStyle.Fill;
            this.lbFields.IntegralHeight = false;
            this.lbFields.MouseDown += new MouseEventHandler(this.lbFields_MouseDown);
            this.lbFields.MouseMove += new MouseEventHandler(this.lbFields_MouseMove);
            this.dtpFields.Controls.Add(this.lbFields);

            this.dtpPages = new C1DockingTabPage();
            this.dtpPages.Text = "Pages";
            this.ptvMain = new C1PreviewThumbnailView();
            this.ptvMain.Dock = DockStyle.Fill;
            this.dtpPages.Controls.Add(this.ptvMain);
            this.dtpOutline = new C1DockingTabPage();
            this.dtpOutline.Text = "Outline";
            this.povMain = new C1PreviewOutlineView();
            this.povMain.Dock = DockStyle.Fill;
            this.dtpOutline.Controls.Add(this.povMain);
            this.dtpPreviewFind = new C1DockingTabPage();
            this.dtpPreviewFind.Text = "Find";
            this.ptspMain = new C1PreviewTextSearchPanel();
            this.ptspMain.Dock = DockStyle.Fill;
            this.dtpPreviewFind.Controls.Add(this.ptspMain);
            this.c1DockingTab1.Controls.Add(this.dtpReports);
            this.c1DockingTab1.Controls.Add(this.dtpProperties);
            this.c1DockingTab1.Controls.Add(this.dtpFields);
            this.c1DockingTab1.Controls.Add(this.dtpPages);
            this.c1DockingTab1.Controls.Add(this.dtpOutline);
            this.c1DockingTab1.Controls.Add(this.dtpPreviewFind);

            // the design surface and the preview share the rest of the form; one is shown at a time
            this._designer = new C1.Win.C1ReportDesigner.C1ReportDesigner();
            this._designer.Dock = DockStyle.Fill;
            this._designer.AllowDrop = true;
            this._designer.ContextMenuStrip = this.cmDesigner;
            this._designer.SelectionChanged += new EventHandler(this._designer_SelectionChanged);
            this._designer.ValuesChanged += new EventHandler(this._designer_ValuesChanged);
            this._designer.ReportChanged += new EventHandler(this._designer_ReportChanged);
            this._designer.KeyDown += new KeyEventHandler(this._designer_KeyDown);
            this._designer.CreateField += new C1.Win.C1ReportDesigner.CreateFieldEventHandler(this._designer_CreateField);
            this._designer.DoubleClick += new EventHandler(this._designer_DoubleClick);
            this._designer.DragOver += new DragEventHandler(this._designer_DragOver);
            this._designer.DragDrop += new DragEventHandler(this._designer_DragDrop);
            this._fieldPicker.Designer = this._designer;

            this._preview = new C1PreviewPane();
            this._preview.Dock = DockStyle.Fill;
            this._preview.Visible = false;
            this._preview.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this._preview_PropertyChanged);

            this._reportRender = new C1.C1Report.C1Report();
            this._reportRender.StartPage += new C1.C1Report.ReportEventHandler(this._reportRender_StartPage);
            this._reportRender.EndReport += new EventHandler(this._reportRender_EndReport);
            this._reportRender.ReportError += new C1.C1Report.ReportEventHandler(this._reportRender_ReportError);

            this._help = new HelpProvider();

            // the form
            this.SuspendLayout();
            this.Controls.Add(this._designer);
            this.Controls.Add(this._preview);
            this.Controls.Add(this.c1CommandDock1);
            this.Controls.Add(this.sbMain);
            this.Controls.Add(this.rbnMain);
            this.ClientSize = new Size(1100, 760);
            this.KeyPreview = true;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = _szAppName;
            this.Load += new EventHandler(this.MainForm_Load);
            this.FormClosing += new FormClosingEventHandler(this.MainForm_FormClosing);
            this.KeyDown += new KeyEventHandler(this.MainForm_KeyDown);
            this.Shown += new EventHandler(this.OnShown);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private static void AddItems(RibbonItemCollection items, params RibbonItem[] add)
        {
            foreach (RibbonItem item in add)
            {
                items.Add(item);
            }
        }
    }
}
