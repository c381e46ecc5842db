// Stand-in for ComponentOne's library (C1.Win.C1Preview): the preview controls and their view settings. Previewing is a renderer: a plain stand-in that lays out no pages.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace C1.Win.C1Preview
{
	public enum ZoomModeEnum { Custom, PageWidth, WholePage }
	public enum PageLayoutEnum { SinglePage, FacingPages, ThumbnailLayout, Single = SinglePage, Facing = FacingPages }
	public enum MouseModeEnum { Select, Pan, TextSelect = Select }

	/// <summary>A page once shown, to go back to.</summary>
	public class ViewHistoryItem
	{
		internal ViewHistoryItem(int pageIndex)
		{
			PageIndex = pageIndex;
		}
		internal int PageIndex { get; private set; }
		public string Caption { get { return string.Format("Page {0}", PageIndex + 1); } }
	}

	/// <summary>
	/// The pane showing a document's pages with its view settings; every setting change raises PropertyChanged.
	/// Plain stand-in: no pages are rendered.
	/// </summary>
	public class C1PreviewPane : Panel, ISupportInitialize, INotifyPropertyChanged
	{
		private object _document;
		private double _zoomFactor = 1.0;
		private ZoomModeEnum _zoomMode;
		private bool _continuous = true;
		private PageLayoutEnum _pageLayout;
		private int _cols = 1;
		private int _rows = 1;
		private MouseModeEnum _mouseMode;
		private int _startPageIdx;
		private int _historyIndex = -1;

		public C1PreviewPane()
		{
			Pages = new List<Image>();
			ViewHistory = new List<ViewHistoryItem>();
			BackColor = SystemColors.AppWorkspace;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>Keeps several setting changes together.</summary>
		public class LayoutSection : IDisposable
		{
			private readonly C1PreviewPane _pane;

			public LayoutSection(C1PreviewPane pane)
			{
				_pane = pane;
				_pane.SuspendLayout();
			}

			public void Dispose()
			{
				_pane.ResumeLayout();
				_pane.Invalidate();
			}
		}

		/// <summary>The document shown; a report set here is rendered.</summary>
		public object Document
		{
			get { return _document; }
			set
			{
				_document = value;
				Pages.Clear();
				ViewHistory.Clear();
				_historyIndex = -1;
				C1.C1Report.C1Report report = value as C1.C1Report.C1Report;
				if (report != null && !report.IsBusy)
					report.Render();
				Changed("Document");
			}
		}

		public List<Image> Pages { get; private set; }
		public List<ViewHistoryItem> ViewHistory { get; private set; }
		/// <summary>
		/// Always false in this stub, unlike the C1 pane, which reports true while its document is
		/// being generated.
		/// </summary>
		public bool Busy { get { return false; } }
		public bool IntegrateExternalTools { get; set; }

		public double ZoomFactor
		{
			get { return _zoomFactor; }
			set { _zoomFactor = value; _zoomMode = ZoomModeEnum.Custom; Changed("ZoomFactor"); }
		}

		public ZoomModeEnum ZoomMode
		{
			get { return _zoomMode; }
			set { _zoomMode = value; Changed("ZoomMode"); }
		}

		public bool Continuous
		{
			get { return _continuous; }
			set { _continuous = value; Changed("Continuous"); }
		}

		public PageLayoutEnum PageLayout
		{
			get { return _pageLayout; }
			set { _pageLayout = value; Changed("PageLayout"); }
		}

		public int Cols
		{
			get { return _cols; }
			set { _cols = value; Changed("Cols"); }
		}

		public int Rows
		{
			get { return _rows; }
			set { _rows = value; Changed("Rows"); }
		}

		public MouseModeEnum MouseMode
		{
			get { return _mouseMode; }
			set { _mouseMode = value; Changed("MouseMode"); }
		}

		/// <summary>Index of the first page shown, kept within the pages; each new page shown goes into the history.</summary>
		public int StartPageIdx
		{
			get { return _startPageIdx; }
			set
			{
				// Pages is never filled in this stub, so Count − 1 is −1 and every value clamps to
				// 0. For example, 5 gives Min(5, −1) = −1, then Max(0, −1) = 0. The first set
				// still adds a history entry, because _historyIndex starts at −1. The C1 pane
				// instead moves to a rendered page.
				int index = Math.Max(0, Math.Min(value, Pages.Count - 1));
				if (index == _startPageIdx && _historyIndex >= 0)
					return;
				_startPageIdx = index;
				ViewHistory.RemoveRange(_historyIndex + 1, ViewHistory.Count - _historyIndex - 1);
				ViewHistory.Add(new ViewHistoryItem(index));
				_historyIndex = ViewHistory.Count - 1;
				Changed("StartPageIdx");
			}
		}

		public int CurrentHistoryEntryIndex
		{
			get { return _historyIndex; }
		}

		public ViewHistoryItem CurrentHistoryEntry
		{
			get { return _historyIndex >= 0 ? ViewHistory[_historyIndex] : null; }
			set
			{
				int index = ViewHistory.IndexOf(value);
				if (index >= 0)
					GoToHistory(index);
			}
		}

		public void HistoryBack()
		{
			if (_historyIndex > 0)
				GoToHistory(_historyIndex - 1);
		}

		public void HistoryForward()
		{
			if (_historyIndex < ViewHistory.Count - 1)
				GoToHistory(_historyIndex + 1);
		}

		private void GoToHistory(int index)
		{
			_historyIndex = index;
			_startPageIdx = ViewHistory[index].PageIndex;
			Changed("CurrentHistoryEntry");
		}

		/// <summary>Plain stand-in: there are no rendered pages to print.</summary>
		public void Print()
		{
		}

		private void Changed(string propertyName)
		{
			Invalidate();
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		void ISupportInitialize.BeginInit() { }
		void ISupportInitialize.EndInit() { }
	}

	public class C1PreviewThumbnailView : ListView
	{
		public bool UseImageAsThumbnail { get; set; }
	}

	public class C1PreviewOutlineView : TreeView
	{
	}

	/// <summary>The find panel: a row holding a label, a button and the text box to type into.</summary>
	public class C1PreviewTextSearchPanel : Panel
	{
		public C1PreviewTextSearchPanel()
		{
			Panel row = new Panel();
			row.Dock = DockStyle.Top;
			row.Size = new Size(200, 26);
			Label label = new Label();
			label.Text = "Find:";
			label.AutoSize = true;
			label.Location = new Point(2, 6);
			Button search = new Button();
			search.Text = "Search";
			search.Bounds = new Rectangle(125, 1, 73, 24);
			search.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			TextBox text = new TextBox();
			text.Bounds = new Rectangle(40, 2, 80, 22);
			text.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			row.Controls.Add(label);
			row.Controls.Add(search);
			row.Controls.Add(text);
			Controls.Add(row);
		}
	}

	public class PreviewFileToolBar
	{
		internal PreviewFileToolBar()
		{
			Open = new ToolStripButton();
		}
		public ToolStripButton Open { get; private set; }
	}

	public class PreviewToolBars
	{
		internal PreviewToolBars()
		{
			File = new PreviewFileToolBar();
		}
		public PreviewFileToolBar File { get; private set; }
	}

	/// <summary>A preview pane with its tool bar, navigation panel (pages, outline) and find panel.</summary>
	public class C1PrintPreviewControl : Panel, ISupportInitialize
	{
		private readonly ToolStrip _toolStrip = new ToolStrip();
		private readonly TabControl _navigation = new TabControl();

		public C1PrintPreviewControl()
		{
			PreviewPane = new C1PreviewPane();
			PreviewOutlineView = new C1PreviewOutlineView();
			PreviewThumbnailView = new C1PreviewThumbnailView();
			PreviewTextSearchPanel = new C1PreviewTextSearchPanel();
			ToolBars = new PreviewToolBars();

			TabPage pages = new TabPage("Pages");
			pages.Controls.Add(PreviewThumbnailView);
			TabPage outline = new TabPage("Outline");
			outline.Controls.Add(PreviewOutlineView);
			_navigation.TabPages.Add(pages);
			_navigation.TabPages.Add(outline);
			_navigation.Dock = DockStyle.Left;
			_navigation.Width = 175;
			_toolStrip.Items.Add(ToolBars.File.Open);
			PreviewPane.Dock = DockStyle.Fill;

			Controls.Add(PreviewPane);
			Controls.Add(PreviewTextSearchPanel);
			Controls.Add(_navigation);
			Controls.Add(_toolStrip);
		}

		public C1PreviewPane PreviewPane { get; private set; }
		public C1PreviewOutlineView PreviewOutlineView { get; private set; }
		public C1PreviewThumbnailView PreviewThumbnailView { get; private set; }
		public C1PreviewTextSearchPanel PreviewTextSearchPanel { get; private set; }
		public PreviewToolBars ToolBars { get; private set; }

		public object Document
		{
			get { return PreviewPane.Document; }
			set { PreviewPane.Document = value; }
		}

		public bool NavigationPanelVisible
		{
			get { return _navigation.Visible; }
			set { _navigation.Visible = value; }
		}

		/// <summary>There is no status bar; the setting is kept.</summary>
		public bool StatusBarVisible { get; set; }

		void ISupportInitialize.BeginInit() { }
		void ISupportInitialize.EndInit() { }
	}
}
