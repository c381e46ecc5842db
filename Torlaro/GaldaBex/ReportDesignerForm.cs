/*
 * Hosts a ribbon-driven report designer that switches between a design view (the C1 report
 * designer with its reports, properties and fields pages) and a preview view (the C1 preview pane
 * with its pages, outline and find pages). The constructor starts a background thread that shows a
 * loading dialog modally while InitializeComponent builds the controls on the UI thread, then
 * applies the menu font, picks the starting docking page and ribbon tab, and fills the font-size
 * list. SetDesignMode is the single switch between the two views: it records which docking page
 * and ribbon tab were showing in the mode being left, flips the visibility of the controls, pages
 * and tabs of both modes, and restores the remembered page of the mode being entered. Entering
 * design cancels a busy background render, and entering preview clears the pane and starts a new
 * render when a report is loaded. BeginUIUpdate and EndUIUpdate keep a nesting counter that other
 * members can read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Threading;

using C1.C1Report;
using C1.Win.C1Command;
using C1.Win.C1Preview;
using C1.Win.C1Ribbon;
using C1.Win.C1ReportDesigner;

using Infragistics.Win.UltraWinEditors;

using Mesa;

using GartaTec;
using GaldaBex.Util;
using GaldaBex.Forms;

namespace GaldaBex
{
    public partial class ReportDesignerForm : C1RibbonForm, ISite, IServiceProvider
    {
        #region Constants

        /// <summary>
        /// Ends in CR LF, so any text appended after it starts on a new line.
        /// </summary>
        private const string _clickHereToCopy = "(click here to copy the error list to the clipboard)\r\n";
        /// <summary>
        /// Upper bound on the number of recent-file entries held, nine.
        /// </summary>
        private const int cMaxRecentFilesCount = 9;
        private const int DRAG_THRESHOLD = 3;
        /// <summary>
        /// Report geometry is in twips, 1440 per inch, so 2880 is 2 inches and 480 below is 1/3
        /// inch.
        /// </summary>
        private const double cDropFieldWidth = 2880d; // 2 inch
        private const double cDropFieldHeight = 480d;  // 1/3 inch
        internal const string _szCompanyName = "Torlaro";
        internal const string _szAppName = "Torlaro Report Designer";
        internal const string _regKey = @"Software\ComponentOne\C1ReportDesigner.2";
        /// <summary>
        /// Uses the file-dialog filter format: description and pattern pairs joined by '|'.
        /// </summary>
        internal const string _fileFilter = "Report Definition Files (*.xml)|*.xml|All Files|*.*";
        /// <summary>
        /// Several entries share an extension (three *.htm, two *.pdf, two *.rtf, two *.txt), so
        /// the chosen format can be told apart only by its position in this list, not by the
        /// extension of the file name.
        /// </summary>
        internal const string _exportFilter = "Paged HTML (*.htm)|*.htm|" +
            "Drilldown HTML (*.htm)|*.htm|Plain HTML (*.htm)|*.htm|" +
            "PDF (system fonts) (*.pdf)|*.pdf|PDF (embedded fonts) (*.pdf)|*.pdf|" +
            "Rich Text Format (*.rtf)|*.rtf|RTF (fixed positioning) (*.rtf)|*.rtf|" +
            "Microsoft Excel 97 (*.xls)|*.xls|Microsoft Excel 2007 - OpenXml (*.xlsx)|*.xlsx|" +
            "Tag Image File Format (*.tif)|*.tif|" +
            "Text (*.txt)|*.txt|Single Page Text (*.txt)|*.txt|" +
            "Compressed Metafile (*.zip)|*.zip";

        private static System.Drawing.Image s_CustomFieldImage;
        /// <summary>
        /// Sizes offered in the font-size combo box; the constructor adds one ribbon button per
        /// entry, in array order.
        /// </summary>
        private static readonly float[] cFontSizes;
        /// <summary>
        /// Static, so it is shared by every instance; each constructed form overwrites it with the
        /// current system menu font.
        /// </summary>
        public static System.Drawing.Font DefaultAppFont;
        #endregion

        #region Fields

        // file name storage
        private string _fileName = string.Empty;

        private bool _borland;

        // Track the dirtiness of the current report
        private bool _dirty;

        private object _createInfo;

        // Options
        internal bool _loadOnStartUp = true;
        internal bool _autoSave;
        internal bool _embedImages = true;
        internal int _defaultExportIndex = 2;
        internal string _defaultStyleName = string.Empty;
        internal bool _useFieldWrappers = true;
        internal bool _syntaxCheck = true;
        internal bool _syntaxColoring = true;
        internal System.Drawing.Font _scriptEditorFont = new System.Drawing.Font("Courier New", 9f);

        private GartaTec.ReportInfo _reportInfo = new GartaTec.ReportInfo();
        private bool _noFile;

        private Dictionary<string, ReportField> _mapFields = new Dictionary<string, ReportField>();
        private List<ReportField> _fields = new List<ReportField>();

        private Hashtable _htSchema;

        // Used to hold configuration information about the app
        internal AppConfig _appConfig;

        // for dragging fields from ribbon
        private int _downIndex;
        private System.Drawing.Point _downPoint;

        // for dragging fields to report
        private bool _dragSource;
        private System.Drawing.Point _fieldsPointDown;
        private int _fieldsIndexDown;

        /// <summary>
        /// GetFormat returns the same clipboard format for the same name each time, registering it
        /// on first use, so report data copied under this name can be recognised when pasted.
        /// </summary>
        private System.Windows.Forms.DataFormats.Format _cfReport = System.Windows.Forms.DataFormats.GetFormat("cfC1Report");

        // using to track of rendering the preview with method RenderPreview
        private int _previewRenderingCount;

        /// <summary>
        /// Null until assigned elsewhere; nothing in the constructor sets it.
        /// </summary>
        private State _state;
        private ArrayList _recentFiles = null;

        /// <summary>
        /// Starts true, matching the designer being the view shown first; SetDesignMode is the
        /// member here that changes it.
        /// </summary>
        private bool _reportDesignMode = true;

        /// <summary>
        /// These three remember what was showing in each mode when it was left, so SetDesignMode
        /// can bring the same page or tab back on return.
        /// </summary>
        private C1DockingTabPage _lastDesignPage;
        private C1DockingTabPage _lastPreviewPage;
        private RibbonTab _lastDesignTab = null;

        /// <summary>
        /// Raised by BeginUIUpdate and lowered by EndUIUpdate; each Begin must be matched by one
        /// End, so nested sections bring it back to zero only after the outermost End.
        /// </summary>
        private int _UIUpdateCounter = 0;

        // mesa api ui
        private MesaApiUi _mesaApiUi;

        // the thread object
        Thread _th;
        /// <summary>
        /// Built with this form and the key "ReportDesigner", right after the loading thread
        /// starts.
        /// </summary>
        private MRUFormPosition _mruFormPos;

        // the loading report designer
        private LoadingDesigner _loadingDesigner;
        public static AutoResetEvent autoResetEvent;

        private Actions _actions = new Actions();
        private Dictionary<int, GartaTec.ReportInfo> _dictReportInfo = new Dictionary<int, GartaTec.ReportInfo>();
        private Dictionary<string, string> _mapFriendlyNameToText = new Dictionary<string, string>();

        /// <summary>
        /// Rows are indexed by the vertical alignment (top, middle, bottom) and columns by the
        /// left, center, right and justify alignment buttons.
        /// </summary>
        private static readonly C1.C1Report.FieldAlignEnum[][] s_TextAlignMatrix =
            new C1.C1Report.FieldAlignEnum[][]
            {
                new C1.C1Report.FieldAlignEnum[4] { FieldAlignEnum.LeftTop, FieldAlignEnum.CenterTop, FieldAlignEnum.RightTop, FieldAlignEnum.JustTop },
                new C1.C1Report.FieldAlignEnum[4] { FieldAlignEnum.LeftMiddle, FieldAlignEnum.CenterMiddle, FieldAlignEnum.RightMiddle, FieldAlignEnum.JustMiddle },
                new C1.C1Report.FieldAlignEnum[4] { FieldAlignEnum.LeftBottom, FieldAlignEnum.CenterBottom, FieldAlignEnum.RightBottom, FieldAlignEnum.JustBottom }
            };

        #endregion

        #region Controls

        private System.ComponentModel.IContainer components;
        private C1StatusBar sbMain;
        private C1.Win.C1Ribbon.C1Ribbon rbnMain;
        private RibbonApplicationMenu ramMain;
        private RibbonConfigToolBar ribbonConfigToolBar1;
        private RibbonQat ribbonQat1;
        /// <summary>
        /// Design-mode ribbon tab; SetDesignMode shows it, rtArrange and rtPageSetup together and
        /// hides them together.
        /// </summary>
        private RibbonTab rtDesign;
        private RibbonGroup rgReport;
        private RibbonButton rbtnNew;
        private RibbonButton rbtnOpen;
        private RibbonButton rbtnClose;
        private RibbonButton rbtnSave;
        private RibbonButton rbtnSaveAs;
        private RibbonSeparator ribbonSeparator1;
        private RibbonButton rbtnImport;
        private RibbonButton rbtnExport;
        private RibbonButton rbtnExit;
        private RibbonButton rbtnCancelAndExit;
        private RibbonButton rbtnSaveAndExit;
        private RibbonButton rbtnOptions;
        private RibbonListItem ribbonListItem1;
        private RibbonLabel ribbonLabel1;
        private RibbonListItem ribbonListItem2;
        private RibbonSeparator ribbonSeparator2;
        private RibbonButton rbtnGroupSort;
        private RibbonButton rbtnDatabase;
        private RibbonTab rtArrange;
        private RibbonGroup rgEdit1;
        private RibbonButton rbtnPaste1;
        private RibbonButton rbtnCut1;
        private RibbonButton rbtnCopy1;
        private RibbonSeparator ribbonSeparator3;
        private RibbonGroup rgFont;
        private RibbonToolBar ribbonToolBar1;
        private RibbonFontComboBox rcbFontName;
        private RibbonComboBox rcbFontSize;
        private RibbonSeparator ribbonSeparator5;
        private RibbonButton rbtnFontSizeUp;
        private RibbonButton rbtnFontSizeDown;
        private RibbonToolBar ribbonToolBar2;
        private RibbonToggleButton rbtnFontBold;
        private RibbonToggleButton rbtnFontItalic;
        private RibbonToggleButton rbtnFontUnderline;
        private RibbonColorPicker rbtnTextColor;
        private RibbonColorPicker rbtnFillColor;
        private RibbonGroup rgPosition;
        /// <summary>
        /// The only ribbon tab shown in preview mode; its visibility is always the opposite of the
        /// three design tabs.
        /// </summary>
        private RibbonTab rtPreview;
        private RibbonGroup rgPreviewPrint;
        private RibbonButton rbtnPreviewPrint;
        private RibbonGroup rgZoom;
        private RibbonGroup rgNavigation;
        private RibbonToolBar ribbonToolBar3;
        private RibbonEditBox rebPageNo;
        private RibbonLabel rlblPageCount;
        private RibbonGroup rgPreviewTools;
        private RibbonToggleButton rbtnHandTool;
        private RibbonToggleButton rbtnTextSelectTool;
        private RibbonTrackBar rtbZoom;
        private RibbonLabel rlblZoom;
        private RibbonSeparator ribbonSeparator9;
        private RibbonToggleGroup ribbonToggleGroup1;
        private RibbonToggleButton rbtnViewSinglePage;
        private RibbonToggleButton rbtnViewContinuous;
        private RibbonToggleButton rbtnViewPagesFacing;
        private RibbonToggleButton rbtnViewPagesFacingContinuous;
        private RibbonButton rbtnBringToFront;
        private RibbonButton rbtnSendToBack;
        private RibbonButton rbtnAlignLeft;
        private RibbonButton rbtnEqualHorizontalSpacing;
        private RibbonButton rbtnIncreaseHorizontalSpacing;
        private RibbonButton rbtnDecreaseHorizontalSpacing;
        private RibbonButton rbtnEqualVerticalSpacing;
        private RibbonButton rbtnIncreaseVerticalSpacing;
        private RibbonButton rbtnDecreaseVerticalSpacing;
        private RibbonGroup rgSize;
        private RibbonButton rbtnReportInfo;
        private C1CommandDock c1CommandDock1;
        private C1DockingTab c1DockingTab1;
        /// <summary>
        /// dtpReports, dtpProperties and dtpFields are tab-visible only in design mode; dtpPages,
        /// dtpOutline and dtpPreviewFind only in preview mode.
        /// </summary>
        private C1DockingTabPage dtpReports;
        private C1DockingTabPage dtpProperties;
        private C1DockingTabPage dtpPages;
        private C1DockingTabPage dtpOutline;
        private C1CommandHolder chMain;
        private C1.Win.C1Command.C1Command cNewReport;
        private System.Windows.Forms.ImageList ilchMain;
        private C1.Win.C1Command.C1Command cDeleteReport;
        private C1ToolBar c1ToolBar1;
        private C1CommandLink c1CommandLink1;
        private C1CommandLink c1CommandLink2;
        private C1ToolBar c1ToolBar2;
        private C1CommandLink c1CommandLink3;
        private C1.Win.C1Command.C1Command cPropertiesCategorized;
        private C1.Win.C1Command.C1Command cPropertiesAlphabetical;
        private C1.Win.C1Command.C1Command cPropertiesFilter;
        private C1CommandLink c1CommandLink4;
        private C1CommandLink c1CommandLink5;
        private C1PreviewThumbnailView ptvMain;
        private C1PreviewOutlineView povMain;
        /// <summary>
        /// Visible only in preview mode; SetDesignMode clears its Document before each new preview
        /// render.
        /// </summary>
        private C1PreviewPane _preview;
        /// <summary>
        /// Visible only in design mode; its Visible value is also how SetDesignMode tells which
        /// mode is being left.
        /// </summary>
        private C1.Win.C1ReportDesigner.C1ReportDesigner _designer;
        private C1.Win.C1Command.C1Command cMoveReportUp;
        private C1.Win.C1Command.C1Command cMoveReportDown;
        private System.Windows.Forms.PropertyGrid _propGrid;
        private C1.Win.C1Command.C1Command cmLinkSubreport;
        private C1.Win.C1Command.C1Command cmEditSubreport;
        private C1.Win.C1Command.C1Command cmShowSubreport;
        private C1.Win.C1Command.C1Command cmSelectAll;
        private C1.Win.C1Command.C1Command cmCutField;
        private C1.Win.C1Command.C1Command cmCopyField;
        private C1.Win.C1Command.C1Command cmPasteField;
        private C1.Win.C1Command.C1Command cmDeleteField;
        private C1.Win.C1Command.C1Command cmBringToFront;
        private C1.Win.C1Command.C1Command cmSendToBack;
        private RibbonGroup rgFields;
        private RibbonButton rbtnFieldArrow;
        private RibbonSeparator ribbonSeparator12;
        private RibbonMenu rbtnFieldDataField;
        private RibbonButton rbtnFieldLabel;
        private RibbonSeparator ribbonSeparator13;
        /// <summary>
        /// This and the other field menus have their drop-down arrows hidden in the constructor.
        /// </summary>
        private RibbonMenu rbtnFieldCheckBox;
        private RibbonMenu rbtnFieldBarCode;
        private RibbonMenu rbtnFieldRtf;
        private RibbonButton rbtnFieldCalculated;
        private RibbonMenu rbtnFieldCommonCalculated;
        private RibbonButton rbtnFieldUnboundPicture;
        private RibbonMenu rbtnFieldBoundPicture;
        private RibbonButton rbtnFieldLine;
        private RibbonButton rbtnFieldRectangle;
        private RibbonMenu rbtnFieldSubReport;
        private RibbonButton rbtnFieldPageBreak;
        private ReportList _reportList;
        private FieldPicker _fieldPicker;
        /// <summary>
        /// Background renderer; SetDesignMode checks IsBusy and sets Cancel on it when going back
        /// to design.
        /// </summary>
        private C1.C1Report.C1Report _reportRender;
        private RibbonLabel rlblStatusBarText;
        private RibbonButton rbtnRenderError;
        private RibbonSeparator rsepRenderError;
        private RibbonButton rbtnDelete1;
        private C1CommandLink c1CommandLink20;
        private C1CommandLink c1CommandLink21;
        private C1.Win.C1Command.C1Command cPasteReport;
        private C1.Win.C1Command.C1Command cCutReport;
        private C1.Win.C1Command.C1Command cCopyReport;
        private C1CommandLink c1CommandLink22;
        private C1CommandLink c1CommandLink23;
        private C1CommandLink c1CommandLink24;
        private RibbonButton rbtnPreview1;
        private RibbonSeparator ribbonSeparator11;
        private RibbonButton rbtnUndo1;
        private RibbonButton rbtnRedo1;
        private RibbonSeparator ribbonSeparator8;
        private RibbonToggleButton rbtnTextAlignLeft;
        private RibbonToggleButton rbtnTextAlignCenter;
        private RibbonToggleButton rbtnTextAlignRight;
        private RibbonToggleButton rbtnTextAlignJustify;
        private RibbonSeparator ribbonSeparator4;
        private RibbonGroup rgTools;
        private RibbonButton rbtnShowPropertyGrid;
        private RibbonGroup rgEdit2;
        private RibbonButton rbtnPreview2;
        private RibbonSeparator ribbonSeparator111;
        private RibbonButton rbtnPaste2;
        private RibbonButton rbtnCut2;
        private RibbonButton rbtnCopy2;
        private RibbonButton rbtnDelete2;
        private RibbonSeparator ribbonSeparator31;
        private RibbonButton rbtnUndo2;
        private RibbonButton rbtnRedo2;
        private RibbonGroup rgAutoFormat;
        private RibbonButton rbtnStyles;
        private RibbonSeparator ribbonSeparator6;
        private RibbonButton rbtnApplyStyleToSelection;
        private RibbonGroup rgGrid;
        private RibbonToggleButton rbtnSnapToGrid;
        private RibbonToggleButton rbtnShowGrid;
        private RibbonButton rbtnGridProperties;
        private RibbonGroup rgControlAlignment;
        private RibbonButton rbtnAlignToGrid;
        private RibbonButton rbtnAlignRight;
        private RibbonButton rbtnAlignTop;
        private RibbonButton rbtnAlignBottom;
        private RibbonButton rbtnSizeToGrid;
        private RibbonButton rbtnHeightToTallest;
        private RibbonButton rbtnHeightToShortest;
        private RibbonButton rbtnWidthToWidest;
        private RibbonButton rbtnWidthToNarrowest;
        private RibbonTab rtPageSetup;
        private RibbonGroup rgEdit3;
        private RibbonButton rbtnPreview3;
        private RibbonSeparator ribbonSeparator1111;
        private RibbonButton rbtnPaste3;
        private RibbonButton rbtnCut3;
        private RibbonButton rbtnCopy3;
        private RibbonButton rbtnDelete3;
        private RibbonSeparator ribbonSeparator311;
        private RibbonButton rbtnUndo3;
        private RibbonButton rbtnRedo3;
        private RibbonGroup rgPageLayout1;
        private RibbonSplitButton rbtnPageSize1;
        private RibbonToggleButton rbtnPagePortrait1;
        private RibbonToggleButton rbtnPageLandscape1;
        private RibbonSeparator ribbonSeparator14;
        private RibbonButton rbtnPageSetup1;
        private RibbonGroup rgPageLayout2;
        private RibbonSplitButton rbtnPageSize2;
        private RibbonToggleButton rbtnPagePortrait2;
        private RibbonToggleButton rbtnPageLandscape2;
        private RibbonSeparator ribbonSeparator141;
        private RibbonButton rbtnPageSetup2;
        private RibbonMenu rbtnZoom;
        private RibbonMenu rbtnZoomMorePages;
        private RibbonToggleButton rbtnZoomOnePage;
        private RibbonToggleButton rbtnZoomTwoPages;
        private RibbonGroup rgExport;
        private RibbonSplitButton rbtnExportXls;
        private RibbonSplitButton rbtnExportPdf;
        private RibbonSplitButton rbtnExportHtml;
        private RibbonButton rbtnExportRtf;
        private RibbonButton rbtnExportText;
        private RibbonMenu rmExportMore;
        private RibbonGroup rgClosePreview;
        private RibbonButton rbtnClosePrintPreview;
        private RibbonToggleButton rbtnZoomFitToWindow;
        private RibbonSeparator ribbonSeparator10;
        private RibbonToggleButton rbtnZoom10;
        private RibbonToggleButton rbtnZoom25;
        private RibbonToggleButton rbtnZoom50;
        private RibbonToggleButton rbtnZoom75;
        private RibbonToggleButton rbtnZoom100;
        private RibbonToggleButton rbtnZoom150;
        private RibbonToggleButton rbtnZoom200;
        private RibbonToggleButton rbtnZoom500;
        private RibbonToggleButton rbtnZoom1000;
        private RibbonToggleButton rbtnZoomFourPages;
        private RibbonToggleButton rbtnZoomEightPages;
        private RibbonToggleButton rbtnZoomTwelvePages;
        private RibbonButton rbtnExportPdf2;
        private RibbonButton rbtnExportPdfEmbedFonts;
        private RibbonButton rbtnExportHtml2;
        private RibbonButton rbtnExportHtmlPaged;
        private RibbonButton rbtnExportHtmlDrillDown;
        private RibbonButton rbtnExportXls2;
        private RibbonButton rbtnExportXlsx;
        private RibbonButton rbtnExportTIFF;
        private RibbonButton rbtnExportRtfLabels;
        private RibbonButton rbtnExportToTextSinglePage;
        private RibbonButton rbtnExportCompressedMetafile;
        private System.Windows.Forms.HelpProvider _help;
        private C1DockingTabPage dtpFields;
        private System.Windows.Forms.ListBox lbFields;
        private RibbonButton rbtnShowFieldList;
        private RibbonButton rbtnAbout;
        private RibbonButton rbtnAlignCenter;
        private RibbonButton rbtnAlignMiddle;
        private RibbonButton rbtnFormatAsTableRow;
        private C1ContextMenu cmReport;
        private C1CommandLink c1CommandLink6;
        private C1CommandLink c1CommandLink25;
        private C1CommandLink c1CommandLink26;
        private C1CommandLink c1CommandLink27;
        private C1CommandLink c1CommandLink7;
        private C1CommandLink c1CommandLink8;
        private C1CommandLink c1CommandLink9;
        private C1ContextMenu cmDesigner;
        private C1CommandLink c1CommandLink11;
        private C1CommandLink c1CommandLink12;
        private C1CommandLink c1CommandLink13;
        private C1CommandLink c1CommandLink14;
        private C1CommandLink c1CommandLink15;
        private C1CommandLink c1CommandLink16;
        private C1CommandLink c1CommandLink17;
        private C1CommandLink c1CommandLink18;
        private C1CommandLink c1CommandLink19;
        private RibbonButton rbtnFirstPage;
        private RibbonButton rbtnPreviousPage;
        private RibbonButton rbtnNextPage;
        private RibbonButton rbtnLastPage;
        private RibbonToolBar ribbonToolBar4;
        private RibbonSplitButton rbtnPreviousView;
        private RibbonSplitButton rbtnNextView;
        private RibbonSeparator ribbonSeparator7;
        private C1DockingTabPage dtpPreviewFind;
        private C1PreviewTextSearchPanel ptspMain;
        private RibbonButton rbtnPreviewFind;

        #endregion

        #region Constructors

        /// <summary>
        /// Runs on the UI thread; the loading notice and its thread are set up first so the notice
        /// can appear while the slow control setup below is still running.
        /// </summary>
        public ReportDesignerForm(MesaApiUi mesaApiUi)
        {
            _mesaApiUi = mesaApiUi;
            // Loading..., need to start the loading thread; the notice exists before it, so that
            // OnShown can close it however late the thread shows it
            _loadingDesigner = new LoadingDesigner();
            // A background thread does not keep the process alive, so the application can still
            // exit if the dialog on this thread is never closed.
            _th = new Thread(new ThreadStart(DoLoadingReportDesigner));
            _th.IsBackground = true;
            _th.Start();
            _mruFormPos = new MRUFormPosition(this, "ReportDesigner");
            // Set before InitializeComponent so the wait cursor covers the slow control
            // construction.
            Cursor.Current = Cursors.WaitCursor;
            
            InitializeComponent();
            
            // Assigned before the form's Font below, which reads it.
            DefaultAppFont = SystemInformation.MenuFont;
            // With scaling off, replacing the form font next does not rescale the designed layout
            // to the new font size.
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;

            // set replacement font for all existing C1 controls
            this.Font = DefaultAppFont;

            // Just to avoid nulls in code.
            _lastPreviewPage = dtpPages;
            _lastDesignPage = dtpReports;
            // Makes the reports page the active docking page at start-up.
            _lastDesignPage.Show();
            // Recorded now so the first return from preview selects the Design tab even if the
            // user never left design mode through SetDesignMode.
            _lastDesignTab = rtDesign;

            // One entry per size, in array order, so the list order follows cFontSizes exactly.
            for (int i = 0; i < cFontSizes.Length; i++)
            {
                rcbFontSize.Items.Add(new RibbonButton(cFontSizes[i].ToString()));
            }

            UpdateFormCaption();

            // drop down arrows disabled
            rbtnFieldDataField.ArrowVisible = false;
            rbtnFieldBarCode.ArrowVisible = false;
            rbtnFieldBoundPicture.ArrowVisible = false;
            rbtnFieldCheckBox.ArrowVisible = false;
            rbtnFieldSubReport.ArrowVisible = false;
            rbtnFieldRtf.ArrowVisible = false;
            rbtnFieldSubReport.ArrowVisible = false;
            rbtnFieldCommonCalculated.ArrowVisible = false;

            // show waiting cursor
            Cursor.Current = Cursors.WaitCursor;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Hidden from property grids; it only hands out the main ribbon.
        /// </summary>
        [Browsable(false)]
        public C1.Win.C1Ribbon.C1Ribbon Ribbon
        {
            get 
            { 
                return rbnMain; 
            }
        }

        public C1.Win.C1ReportDesigner.C1ReportDesigner Designer
        {
            get 
            { 
                return _designer; 
            }
        }

        /// <summary>
        /// True only for CategorizedAlphabetical; a grid left in Categorized or NoSort order also
        /// reads false. Setting false selects Alphabetical.
        /// </summary>
        public bool CategorizeProperties
        {
            get
            {
                return _propGrid.PropertySort == System.Windows.Forms.PropertySort.CategorizedAlphabetical;
            }
            set
            {
                _propGrid.PropertySort = value ?
                    System.Windows.Forms.PropertySort.CategorizedAlphabetical :
                    System.Windows.Forms.PropertySort.Alphabetical;
            }
        }

        /// <summary>
        /// Read-only view of the option field, which starts true.
        /// </summary>
        public bool UseFieldWrappers
        {
            get { return _useFieldWrappers; }
        }

        /// <summary>
        /// Reads true for any sort order other than None, so Descending also reads true; setting
        /// true always selects Ascending.
        /// </summary>
        public bool SortReportList
        {
            get { return (_reportList.Sorting != System.Windows.Forms.SortOrder.None); }
            set { _reportList.Sorting = value ? System.Windows.Forms.SortOrder.Ascending : System.Windows.Forms.SortOrder.None; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Runs on _th. ShowDialog blocks this thread and runs its own message loop until the
        /// dialog is closed, so the notice stays responsive while the UI thread is busy elsewhere.
        /// </summary>
        private void DoLoadingReportDesigner()
        {
            _loadingDesigner.ShowDialog();
        }

        /// <summary>
        /// No range check; a missing End leaves the counter above zero.
        /// </summary>
        private void BeginUIUpdate()
        {
            this._UIUpdateCounter++;
        }

        private void EndUIUpdate()
        {
            this._UIUpdateCounter--;
        }

        /// <summary>
        /// Passing true shows the designer, false shows the preview. Calling it with the mode
        /// already shown still records and re-shows the current page, which leaves the view
        /// unchanged.
        /// </summary>
        private void SetDesignMode(bool value)
        {
            // Stops a render still in progress, so it does not keep working for a preview pane
            // that is about to be hidden.
            if (value && this._reportRender.IsBusy)
            {
                this._reportRender.Cancel = true;
            }

            // Stored before UpdateUI runs, so the update sees the new mode.
            this._reportDesignMode = value;
            this.UpdateUI();

            // The designer's visibility has not been changed yet, so it still tells which mode is
            // being left. For example, leaving design with the Properties page showing stores
            // dtpProperties, and a later SetDesignMode(true) shows it again. If none of the three
            // pages is visible, the earlier value is kept.
            if (this._designer.Visible)
            {
                if (this.dtpReports.Visible)
                {
                    this._lastDesignPage = this.dtpReports;
                }
                else if (this.dtpProperties.Visible)
                {
                    this._lastDesignPage = this.dtpProperties;
                }
                else if (this.dtpFields.Visible)
                {
                    this._lastDesignPage = this.dtpFields;
                }

                // The ribbon tab is recorded only when leaving design, because preview mode has a
                // single tab.
                this._lastDesignTab = this.rbnMain.SelectedTab;
            }
            else
            {
                // Same recording for preview, with the same rule that an earlier value is kept
                // when no preview page is visible.
                if (this.dtpPages.Visible)
                {
                    this._lastPreviewPage = this.dtpPages;
                }
                else if (this.dtpOutline.Visible)
                {
                    this._lastPreviewPage = this.dtpOutline;
                }
                else if (this.dtpPreviewFind.Visible)
                {
                    this._lastPreviewPage = this.dtpPreviewFind;
                }
            }

            // Holds back layout so the many visibility changes below cause one layout pass at
            // ResumeLayout instead of one per change.
            this.SuspendLayout();

            this._designer.Visible = value;
            this.dtpReports.TabVisible = value;
            this.dtpProperties.TabVisible = value;
            this.dtpFields.TabVisible = value;

            this._preview.Visible = !value;
            this.dtpOutline.TabVisible = !value;
            this.dtpPages.TabVisible = !value;
            this.dtpPreviewFind.TabVisible = !value;

            // The three design tabs and the preview tab are always set to opposite states, so
            // exactly one set is visible after this step.
            this.rtDesign.Visible = value;
            this.rtArrange.Visible = value;
            this.rtPageSetup.Visible = value;
            this.rtPreview.Visible = !value;

            this.ResumeLayout();

            // Pages are shown only after ResumeLayout, when their tabs have been made visible; the
            // null checks fall back to the first page of each mode.
            if (value)
            {
                if (this._lastDesignPage == null)
                {
                    this.dtpReports.Show();
                }
                else
                {
                    this._lastDesignPage.Show();
                }

                if (this._lastDesignTab != null)
                {
                    // Restores the tab recorded when design was last left, or the Design tab set
                    // in the constructor.
                    this.rbnMain.SelectedTab = this._lastDesignTab;
                }

                // Calls the selection handler directly so selection-dependent state is refreshed
                // as if the selection had just changed.
                this._designer_SelectionChanged(this, EventArgs.Empty);
                this.ShowStatus();
            }
            else
            {
                if (this._lastPreviewPage == null)
                {
                    this.dtpPages.Show();
                }
                else
                {
                    this._lastPreviewPage.Show();
                }

                // Drops the previous document so an old preview is not shown while the new render
                // runs.
                this._preview.Document = null;

                // With no report loaded nothing is rendered, and the preview pane stays empty.
                if (this._designer.Report != null)
                {
                    this.RenderPreview(false);
                }
            }

            // Repaints invalidated areas right away instead of waiting for the next paint message,
            // so the switch shows at once.
            this.Update();
        }

        #endregion
    }
}
