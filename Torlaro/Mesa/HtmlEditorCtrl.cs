/*
 * Edits HTML in a WebBrowser that is switched into design mode, with an Infragistics toolbar and
 * menu bar, a custom context menu and a hidden plain-text box. Loading takes two steps: LoadHtml
 * stores the text and blanks the browser, and OnDocumentCompleted writes the text in, splices in
 * the style blocks, snapshots the body for IsDirty and turns design mode on. A 200 ms timer then
 * keeps syncing the toolbar state from the cached mshtml document. The updating flag is meant to
 * keep OnToolValueChanged to changes the user makes. Tool clicks go through OnToolClick to
 * ExecCommand calls, the field, link and picture dialogs, and saving to a file or to the server,
 * with CheckForSave guarding against lost changes.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Web;
using System.Runtime.InteropServices;
using System.IO;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using HtmlAgilityPack;
using Infragistics.Win.UltraWinToolbars;
using FindObject;
using MesaUtilities;

namespace Mesa
{
	/// <summary>
	/// Rich-text editor built on a WebBrowser in design mode. It has an Infragistics toolbar, a
	/// plain-text view, field insertion, and saving to the server or to files.
	/// </summary>
	public class HtmlEditorCtrl : System.Windows.Forms.UserControl
	{
		#region Events & Event Args

		/// <summary>
		/// Passed to EnterKeyEvent subscribers. Setting Cancel to true stops the editor from acting
		/// on that Enter key press.
		/// </summary>
		public class EnterKeyEventArgs : EventArgs
		{
			/// <summary>
			/// Defaults to false. A handler that never sets Cancel leaves the browser to handle
			/// Enter as usual. All subscribers share one args object, so the value left by the last
			/// handler to write it is what Body_KeyDown uses.
			/// </summary>
			private bool _cancel = false;
			public bool Cancel
			{
				get { return _cancel; }
				set { _cancel = value; }
			}
		}
		/// <summary>
		/// Raised only by SaveToServer, after PrepareToSave has put the current document text into
		/// the template info that the args carry.
		/// </summary>
		public event SaveTemplateEventHandler SaveTemplate;
		/// <summary>
		/// DocumentLoaded fires at the end of every outer OnDocumentCompleted, whether or not
		/// pending text was written, and before design mode is switched back on.
		/// </summary>
		public delegate void DocumentLoadedDelegate(object sender, EventArgs args);
		public delegate void TickDelegate();
		/// <summary>
		/// Raised from timer_Tick only while ReadyState is Complete, after the toolbar has been
		/// synced to the selection.
		/// </summary>
		public event TickDelegate Tick;
		/// <summary>
		/// Forwarded from the browser's Navigated event after the control's BackColor has been
		/// applied to the new body.
		/// </summary>
		public event System.Windows.Forms.WebBrowserNavigatedEventHandler Navigated;
		/// <summary>
		/// Raised from Body_KeyDown for Enter without Shift.
		/// </summary>
		public event System.EventHandler<EnterKeyEventArgs> EnterKeyEvent;
		public event DocumentLoadedDelegate DocumentLoaded;
		#endregion
		#region Private Vars
		/// <summary>
		/// Cached DOM of the current page, used by the query methods, ReadyState and the selection
		/// helpers. It is replaced in OnDocumentCompleted whenever a navigation produces a new DOM.
		/// It is null only until SetupBrowser assigns it, and ReadyState reports Uninitialized in
		/// that case.
		/// </summary>
		private mshtml.IHTMLDocument2 doc;
		/// <summary>
		/// Tracks whether Body_KeyDown is attached to the current body. OnDocumentCompleted resets
		/// it after each write because the written page has a new body, and the next timer tick
		/// reattaches the handler through SetupKeyListener.
		/// </summary>
		private bool setup = false;
		/// <summary>
		/// Starts true, so tool value changes raised before the first completed timer tick are not
		/// applied to the document. OnToolValueChanged returns at once whenever this is true.
		/// </summary>
		private bool updating = true;
		/// <summary>
		/// Pending HTML set by LoadHtml and consumed by OnDocumentCompleted. The style helpers edit
		/// this field in place through ref before it is written.
		/// </summary>
		private string _newDocumentText;
		/// <summary>
		/// Target path for Save to File. OpenFile and the save dialog set it. New and server loads
		/// clear it, so the next Save asks for a path.
		/// </summary>
		private string fileName;
		/// <summary>
		/// Passed to the object-type, field, open and save-as dialogs, and used by CanSave to check
		/// the user's edit rights.
		/// </summary>
		private MesaApiUi _mesaApiUi;
		/// <summary>
		/// Template being edited. LoadTemplate replaces it, and null input gives a fresh empty one.
		/// PrepareToSave writes the document text into its HtmlText.
		/// </summary>
		private MergeTemplateInfo _templateInfo = new MergeTemplateInfo();
		/// <summary>
		/// When true, ReadyState reports Closed, which stops the timer sync, BackColor application
		/// and the format queries that check for Complete.
		/// </summary>
		private bool _formClosing = false;
		/// <summary>
		/// Re-entry guard for OnDocumentCompleted.
		/// </summary>
		private bool bInDocumentedCompleted;
		/// <summary>
		/// Set by InsertLink and the two picture methods while their dialogs are open. A second
		/// request during that time does nothing.
		/// </summary>
		private bool processing = false;
		/// <summary>
		/// Read at every load. When true, AddEditorStyleSheet leaves out the .cbfield block, so
		/// fields get no grey highlight.
		/// </summary>
		private bool _hideFieldStyleSheet = false;
		/// <summary>
		/// Defaults to true. OnLoad may replace it with the registry value, and the DOM form of
		/// RemoveSingleSpaceBetweenParagraphsStyle clears it.
		/// </summary>
		private bool _singleLineAfterParagraphs = true;
		/// <summary>
		/// The body HTML at the last load or save to file, used as the baseline for IsDirty.
		/// </summary>
		private string startBodyHtml = string.Empty;
		#endregion
		#region Const Var

		/// <summary>
		/// The ".cbfield" and ".cbSingleLine" markers are used later to find these blocks and
		/// remove them again.
		/// </summary>
		private const string FIELD_STYLESHEET = "<STYLE type=text/css> <!-- .cbfield { background-color: #bbbbbb } .cberror { background-color: #ff0000 } --> </STYLE>";
		/// <summary>
		/// Zeroes the top and bottom margins of P and .cbSingleLine, so paragraphs sit on adjacent
		/// lines. AddSingleSpaceBetweenParagraphsStyle looks for the text "P, .cbSingleLine" to
		/// avoid adding a second copy.
		/// </summary>
		private const string STYLE_P_NO_MARGINS = "<style type=\"text/css\"> <!-- P, .cbSingleLine {margin-top:0;margin-bottom:0} --></style>";
		/// <summary>
		/// Same rules as STYLE_P_NO_MARGINS but without the style tag, because it is assigned to
		/// styleSheet.cssText.
		/// </summary>
		private const string STYLE_INNER_P_NO_MARGINS = "<!-- P, .cbSingleLine {margin-top:0;margin-bottom:0} -->";
		#endregion
		#region DLL Imports

		/// <summary>
		/// Win32 call used by GetCurrentElement to read the system caret position.
		/// </summary>
		[DllImport("user32.dll")]
		public static extern bool GetCaretPos(ref Point pt);

		#endregion
		#region Properties

		/// <summary>
		/// Opt-in set by the host. It decides whether the paragraph-spacing style is injected on
		/// load and whether the Single Line menu item is shown.
		/// </summary>
		public bool UserSingleLineSetting { get; set; }

		/// <summary>
		/// Setting this makes ReadyState report Closed from then on, whatever the browser reports.
		/// </summary>
		internal bool FormClosing
		{

			get
			{
				return _formClosing;
			}
			set
			{
				_formClosing = value;
			}
		}
		/// <summary>
		/// Takes effect at the next load, because the style block is added only while pending text
		/// is being written.
		/// </summary>
		public bool HideFieldStyleSheet
		{
			get
			{
				return _hideFieldStyleSheet;
			}
			set
			{
				_hideFieldStyleSheet = value;
			}
		}
		/// <summary>
		/// Empty when the document came from the server or from New, and set once a file has been
		/// opened or saved.
		/// </summary>
		[Browsable(false)]
		public string FileName
		{
			get
			{
				return fileName;
			}
		}
		/// <summary>
		/// Name of the current template info. A fresh template from New has no name set here.
		/// </summary>
		public string TemplateName
		{
			get
			{
				return _templateInfo.Name;
			}
		}
		/// <summary>
		/// Stored on the template info. InsertField treats a value of 0 or less as unset, and both
		/// save paths stamp it on the body as cbObjectType.
		/// </summary>
		public int ObjectType
		{
			get
			{
				return _templateInfo.ObjectType;
			}
			set
			{
				_templateInfo.ObjectType = value;
			}
		}
		public MesaApiUi MesaApiUi
		{
			get
			{
				return _mesaApiUi;
			}
			set
			{
				_mesaApiUi = value;
			}
		}
		/// <summary>
		/// Setting true hides the MainMenu toolbar and false shows it. Either way the toolbar stops
		/// being the main menu bar. If no toolbar has that key, the setter does nothing.
		/// </summary>
		public bool HideMainMenu
		{
			get
			{
				// True only when the MainMenu toolbar exists and is hidden.
				return (ultraToolbarsManager.Toolbars.Exists("MainMenu") && !ultraToolbarsManager.Toolbars["MainMenu"].Visible);
			}
			set
			{
				if (ultraToolbarsManager.Toolbars.Exists("MainMenu"))
				{
					ultraToolbarsManager.Toolbars["MainMenu"].IsMainMenuBar = false;
					ultraToolbarsManager.Toolbars["MainMenu"].Visible = !value;
				}
			}
		}
		#endregion
		#region Constructor
		/// <summary>
		/// The order matters. InitializeComponent creates webBrowser and the timer. The handlers
		/// are attached next. The timer starts but does nothing until ReadyState is Complete.
		/// SetupBrowser then creates the first document and loads the empty page through Clear.
		/// </summary>
		public HtmlEditorCtrl()
		{
			InitializeComponent();
			SetupEvents();
			SetupTimer();
			SetupBrowser();
		}
		#endregion
		#region Public Methods
		/// <summary>
		/// The browser's visibility is flipped rather than set from bShow, so calls must alternate
		/// between true and false to keep exactly one view visible. No text is copied between the
		/// two views here.
		/// </summary>
		public void ShowPlainTextEditor(bool bShow)
		{
			plainTextEditor.Visible = bShow;
			webBrowser.Visible = !webBrowser.Visible;
			if (bShow)
			{
				plainTextEditor.Focus();
			}
			ToggleToolbarOption(bShow);
		}
		/// <summary>
		/// The setter puts the caret after the last character, with no selection.
		/// </summary>
		public string PlainTextEditorText
		{
			get {return plainTextEditor.Text;}
			set
			{
				plainTextEditor.Text = value;
				plainTextEditor.Select(plainTextEditor.Text.Length, 0);
			}
		}
		/// <summary>
		/// LoadHtml only queues the text, so Document and BodyHtml still show the old page until
		/// DocumentCompleted has run.
		/// </summary>
		public void LoadHtml(string contents)
		{
			SetDesignMode(false);
			_newDocumentText = contents;
			// The HTML is not loaded here. Setting DocumentText starts a navigation to an empty
			// page, and OnDocumentCompleted writes _newDocumentText into it once that page is
			// ready. Design mode is switched off first and only switched back on after the write.
			webBrowser.DocumentText = string.Empty;
			
		}
		/// <summary>
		/// Returns the browser's DocumentText as it is. Unlike GetDocumentText it does not remove
		/// the .cbfield style first, so the editor's injected styles can appear in the result.
		/// </summary>
		public string GetRawHtml()
		{
			return webBrowser.DocumentText;
		}

		[Browsable(false)]
		public string InnerText
		{
			// Reads through Document.Body with no null check, unlike BodyText, so it needs a
			// loaded page.
			get{ return webBrowser.Document.Body.InnerText;}
		}
		/// <summary>
		/// A key that does not match any tool is ignored.
		/// </summary>
		public void ShowTool(string key, bool bVisible)
		{
			ToolBase tool = GetTool(key);
			if (tool != null)
			{
				tool.SharedProps.Visible = bVisible;
			}
		}
		/// <summary>
		/// Replaces the current text selection, or inserts at the caret when the range is empty,
		/// with plain text that is not parsed as HTML.
		/// </summary>
		public void ReplaceSelection(string text)
		{
			mshtml.IHTMLDocument2 doc2 = webBrowser.Document.DomDocument as mshtml.IHTMLDocument2;
			// The cast gives null when a control, not text, is selected. Nothing is replaced in
			// that case.
			mshtml.IHTMLTxtRange sel = doc2.selection.createRange() as mshtml.IHTMLTxtRange;
			if (sel != null)
			{
				sel.text = text;
			}	
		}
		/// <summary>
		/// Runs the browser's Unselect command on the current document.
		/// </summary>
		public void ClearSelection()
		{
			webBrowser.Document.ExecCommand("Unselect", false, null);
		}
		#endregion
		#region Private Methods
		/// <summary>
		/// In plain-text mode, Print stays usable because Print copies the plain text into the
		/// browser before printing.
		/// </summary>
		private void ToggleToolbarOption(bool bPlainTextEditor)
		{
			foreach (ToolBase tool in ultraToolbarsManager.Tools)
			{
				if (bPlainTextEditor)
				{
					// In plain-text mode every tool except Print is disabled.
					tool.SharedProps.Enabled = tool.Key != "mnuPrint";
				}
				else{ tool.SharedProps.Enabled = true;}
			}
		}
		/// <summary>
		/// DocumentCompleted and ContextMenuShowing are attached in SetupBrowser instead, because
		/// the document must exist first.
		/// </summary>
		private void SetupEvents()
		{
			this.webBrowser.Navigated += new System.Windows.Forms.WebBrowserNavigatedEventHandler(OnWebBrowserNavigated);
			this.webBrowser.GotFocus += new System.EventHandler(OnWebBrowserGotFocus);
		}

		/// <summary>
		/// Moves focus into the body, so typing goes into the document instead of the browser
		/// frame.
		/// </summary>
		private void OnWebBrowserGotFocus(object sender, EventArgs e)
		{
			SuperFocus();
		}

		/// <summary>
		/// Each navigation brings a new body, so the stored background colour is reapplied before
		/// outside handlers run.
		/// </summary>
		private void OnWebBrowserNavigated(object sender, System.Windows.Forms.WebBrowserNavigatedEventArgs e)
		{
			SetBackgroundColor(this.BackColor);
			if (Navigated != null)
			{
				Navigated(this, e);
			}
		}
		/// <summary>
		/// The timer starts as soon as the control is built, so ticks before the first load simply
		/// find ReadyState not Complete.
		/// </summary>
		private void SetupTimer()
		{
			timer.Interval = 200;
			timer.Tick += new EventHandler(timer_Tick);
			timer.Start();
		}
		/// <summary>
		/// Failures are reported through AddinExceptionHandler and not rethrown, so the control can
		/// be left without its document handlers.
		/// </summary>
		private void SetupBrowser()
		{
			try
			{
				// Assigning DocumentText creates a document so Document is not null when the
				// handlers are attached. Clear then starts the first real load.
				this.webBrowser.DocumentText = string.Empty;
				this.doc = webBrowser.Document.DomDocument as mshtml.IHTMLDocument2;
				this.webBrowser.Document.ContextMenuShowing += new System.Windows.Forms.HtmlElementEventHandler(OnDocumentContextMenuShowing);
				this.webBrowser.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(OnDocumentCompleted);
				Clear();
			}
			catch(Exception ex)
			{
				MesaApi.AddinExceptionHandler.HandleException(ex, false, true, System.Guid.Empty, string.Format("{0} {1}", "HtmlEditorCtrl", "SetupBrowser"));
			}
		}

		/// <summary>
		/// designMode is set through the Visual Basic runtime's late binding on the ActiveX
		/// document, not through the managed HtmlDocument.
		/// </summary>
		public void SetDesignMode(bool OnOff)
		{
			if (OnOff)
			{
				// designMode is set late-bound on the ActiveX document with the strings "On" and
				// "Off".
				NewLateBinding.LateSetComplex(NewLateBinding.LateGet(webBrowser.ActiveXInstance, null, "Document", new object[0], null, null, null), null, "designMode", new object[] { "On" }, null, null, false, true);
			}
			else
			{
				NewLateBinding.LateSetComplex(NewLateBinding.LateGet(webBrowser.ActiveXInstance, null, "Document", new object[0], null, null, null), null, "designMode", new object[] { "Off" }, null, null, false, true);
			}
		}

		private void OnDocumentCompleted(object sender, System.Windows.Forms.WebBrowserDocumentCompletedEventArgs e)
		{
			// Document.Write and the DoEvents call below can raise DocumentCompleted again before
			// this handler returns. This flag makes those nested calls return at once, so the
			// pending text is written only once.
			if (bInDocumentedCompleted)
				return;
			bInDocumentedCompleted=true;
			// Each navigation creates a new DOM document. The cached doc and the context-menu
			// handler must be moved to it, or the query methods and the custom menu would keep
			// using the old document.
			if (!this.webBrowser.Document.DomDocument.Equals(this.doc))
			{
				this.doc = this.webBrowser.Document.DomDocument as mshtml.IHTMLDocument2;
				this.webBrowser.Document.ContextMenuShowing += new System.Windows.Forms.HtmlElementEventHandler(OnDocumentContextMenuShowing);
			}
			if (!string.IsNullOrEmpty(_newDocumentText))
			{
				// The style blocks are spliced into the text before Document.Write. startBodyHtml
				// is read only after the write, so the injected styles are part of the clean
				// baseline and do not make the document look dirty.
				AddEditorStyleSheet(ref _newDocumentText);
				// The paragraph-spacing block is added only for hosts that enable
				// UserSingleLineSetting.
				if (UserSingleLineSetting)
				{
					AddSingleSpaceBetweenParagraphsStyle(ref _newDocumentText);
				}
				// Write runs on the empty page made by LoadHtml, so the written text becomes the
				// whole document.
				webBrowser.Document.Write(_newDocumentText);
				// Cleared because the written page has a new body. The next timer tick attaches
				// Body_KeyDown to it.
				setup = false;
				startBodyHtml = BodyHtml;
			}
			if (DocumentLoaded != null)
				DocumentLoaded(this, new EventArgs());
			// Design mode is switched on even when no text was pending, so every completed page
			// ends up editable.
			SetDesignMode(true);
			System.Windows.Forms.Application.DoEvents();

			bInDocumentedCompleted=false;
		}
		/// <summary>
		/// Does nothing while no document or body exists, so focus events that arrive during
		/// loading are harmless.
		/// </summary>
		private void SuperFocus()
		{
			if (this.webBrowser.Document != null && this.webBrowser.Document.Body != null)
			{
				this.webBrowser.Document.Body.Focus();
			}
		}
		/// <summary>
		/// Browsable, so the colour can be set in the designer and is also applied to the document
		/// body.
		/// </summary>
		[Browsable(true)]
		public override System.Drawing.Color BackColor 
		{
			get
			{
				return base.BackColor;
			}
			set
			{
				base.BackColor = value;
				// Before loading completes, the colour is only stored. OnWebBrowserNavigated
				// applies it to the body afterwards.
				if (this.ReadyState == ReadyState.Complete)
				{
					SetBackgroundColor(value);
				}
			}
		}
		/// <summary>
		/// Replaces the body's whole inline style with a background-color rule built from
		/// Color.Name. For example, Color.White is written as "background-color: White".
		/// </summary>
		private void SetBackgroundColor(Color value)
		{
			if (this.webBrowser.Document != null && this.webBrowser.Document.Body != null)
			{
				this.webBrowser.Document.Body.Style = string.Format("background-color: {0}", value.Name);
			}
		}
		/// <summary>
		/// Loads a minimal document. Its "&lt;/head&gt;" gives the style helpers a place to insert
		/// their blocks.
		/// </summary>
		public void Clear()
		{
			LoadHtml("<html><head></head><body></body></html>");
		}
		/// <summary>
		/// Exposes the live HtmlDocument. Callers that change it bypass IsDirty's baseline only
		/// until the next comparison.
		/// </summary>
		[Browsable(false)]
		public System.Windows.Forms.HtmlDocument Document
		{
			get
			{
				return webBrowser.Document;
			}
		}
		[Browsable(false)]
		public string DocumentTitle
		{
			get
			{
				return webBrowser.DocumentTitle;
			}
		}
		/// <summary>
		/// The getter gives an empty string when there is no document, no body or no inner HTML.
		/// The setter checks only Body, so it needs Document to exist.
		/// </summary>
		[Browsable(false)]
		public string BodyHtml
		{
			get
			{
				if (this.webBrowser.Document != null && this.webBrowser.Document.Body != null)
				{
					if (this.webBrowser.Document.Body.InnerHtml == null)
					{
						return string.Empty;
					}
					return this.webBrowser.Document.Body.InnerHtml;
				}
				else{ return string.Empty;}
			}
			set
			{
				if (this.webBrowser.Document.Body != null)
				{		
					this.webBrowser.Document.Body.InnerHtml = value;
				}
			}
		}
		/// <summary>
		/// Same guards as BodyHtml. Setting InnerText replaces the body with plain text, with any
		/// markup escaped.
		/// </summary>
		[Browsable(false)]
		public string BodyText
		{
			get
			{
				if (this.webBrowser.Document != null && this.webBrowser.Document.Body != null)
				{
					return this.webBrowser.Document.Body.InnerText;
				}
				else
				{
					return string.Empty;
				}
			}
			set
			{
				if (this.webBrowser.Document.Body != null)
				{		
					this.webBrowser.Document.Body.InnerText = value;
				}
			}
		}
		/// <summary>
		/// These checks ask the cached document whether each command is currently enabled for the
		/// selection. doc must already be set.
		/// </summary>
		public bool CanUndo()
		{
			return doc.queryCommandEnabled("Undo");
		}
		public bool CanRedo()
		{
			return doc.queryCommandEnabled("Redo");
		}
		public bool CanCut()
		{
			return doc.queryCommandEnabled("Cut");
		}
		public bool CanCopy()
		{
			return doc.queryCommandEnabled("Copy");
		}
		public bool CanPaste()
		{
			return doc.queryCommandEnabled("Paste");
		}
		public bool CanDelete()
		{
			return doc.queryCommandEnabled("Delete");
		}
		/// <summary>
		/// Follows the Field tool's visibility, so hiding mnuField with ShowTool also hides the
		/// context menu's Insert Field item.
		/// </summary>
		public bool CanInsertField()
		{
			bool canInsertField = false;
			ToolBase tool = GetTool("mnuField");
			if (tool != null)
			{
				canInsertField = tool.SharedProps.Visible;
			}
			return canInsertField;
		}
		/// <summary>
		/// These report whether the formatting is active at the current selection, using the cached
		/// document.
		/// </summary>
		public bool IsJustifyLeft()
		{
			return doc.queryCommandState("JustifyLeft");
		}
		public bool IsJustifyRight()
		{
			return doc.queryCommandState("JustifyRight");
		}
		public bool IsJustifyCenter()
		{
			return doc.queryCommandState("JustifyCenter");
		}
		public bool IsJustifyFull()
		{
			return doc.queryCommandState("JustifyFull");
		}
		public bool IsBold()
		{
			return doc.queryCommandState("Bold");
		}
		public bool IsItalic()
		{
			return doc.queryCommandState("Italic");
		}
		public bool IsUnderline()
		{
			return doc.queryCommandState("Underline");
		}
		public bool IsOrderedList()
		{
			return doc.queryCommandState("InsertOrderedList");
		}
		public bool IsUnorderedList()
		{
			return doc.queryCommandState("InsertUnorderedList");
		}
		/// <summary>
		/// Shown at the mouse position relative to this control. contextMenuStrip_Opening refreshes
		/// the item states first.
		/// </summary>
		private void OnDocumentContextMenuShowing(object sender, System.Windows.Forms.HtmlElementEventArgs e)
		{
			// The browser's own menu is suppressed and this control's menu is shown at the mouse
			// position.
			e.ReturnValue = false;
			contextMenuStrip.Show(this, e.ClientMousePosition);
		}
		/// <summary>
		/// Returns null for a missing key, so callers can skip tools that the toolbar does not
		/// define.
		/// </summary>
		private ToolBase GetTool(string key)
		{
			if (!ultraToolbarsManager.Tools.Exists(key))
			{
				return null;
			}
			else
			{
				// Any failure while looking up the tool is reported as a missing tool.
				try {return this.ultraToolbarsManager.Tools[key];} catch (Exception) {return null;}
			}
		}
		/// <summary>
		/// Each toggle is updated only if its tool exists and is a StateButtonTool. The link button
		/// is never shown as checked, and it is enabled only when CreateLink is available for the
		/// selection.
		/// </summary>
		private void UpdateFormat()
		{
			// update toolbars
			StateButtonTool btn = this.GetTool("toolBold") as StateButtonTool;
			if (btn != null)
			{
				btn.Checked = IsBold();
			}
			btn = this.GetTool("toolUnderline") as StateButtonTool;
			if (btn != null)
			{
				btn.Checked = IsUnderline();
			}
			btn = this.GetTool("toolItalic") as StateButtonTool;
			if (btn != null)
			{
				btn.Checked = IsItalic();
			}
			btn = this.GetTool("toolAlignLeft") as StateButtonTool;
			if (btn != null)
			{
				btn.Checked = IsJustifyLeft();
			}
			btn = this.GetTool("toolCenter") as StateButtonTool;
			if (btn != null)
			{
				btn.Checked = IsJustifyCenter();
			}
			btn = this.GetTool("toolAlignRight") as StateButtonTool;
			if (btn != null)
			{
				btn.Checked = IsJustifyRight();
			}
			btn = this.GetTool("mnuLink") as StateButtonTool;
			if (btn != null)
			{
				btn.Checked = false;
				btn.SharedProps.Enabled = doc.queryCommandEnabled("CreateLink");
			}
			UpdateFontComboBox();
			UpdateFontSizeComboBox();
			UpdateFontColor();
		}
		/// <summary>
		/// Every 200 ms, once the document is complete, the toolbar is synced to the selection.
		/// updating stays true for the whole tick, so OnToolValueChanged ignores the changes made
		/// here.
		/// </summary>
		private void timer_Tick(object sender, EventArgs e)
		{
			
			if (this.ReadyState == ReadyState.Complete)
			{
				this.updating = true;
				this.SetupKeyListener();
				this.UpdateFormat();
				if (this.Tick!=null)
					this.Tick();
				this.updating = false;
			}
		}
		/// <summary>
		/// NA maps to 0, which is shown in the size box. Any other unmapped value shows 7.
		/// </summary>
		private int FontSizeToDec(FontSize fontSize)
		{
			// FontSize.Three gives 3, which the size box shows as "3".
			int newFontSize = 3;
			switch (fontSize)
			{
				case FontSize.One:
					newFontSize = 1;
					break;
				case FontSize.Two:
					newFontSize = 2;
					break;
				case FontSize.Three:
					newFontSize = 3;
					break;
				case FontSize.Four:
					newFontSize = 4;
					break;
				case FontSize.Five:
					newFontSize = 5;
					break;
				case FontSize.Six:
					newFontSize = 6;
					break;
				case FontSize.Seven:
					newFontSize = 7;
					break;
				case FontSize.NA:
					newFontSize = 0;
					break;
			    default:
					newFontSize = 7;
					break;
			}
			return newFontSize;
		}
		/// <summary>
		/// Reads the tool through the indexer, not GetTool, so the toolFontSize tool must exist.
		/// </summary>
		private void UpdateFontSizeComboBox()
		{
			ComboBoxTool tool = this.ultraToolbarsManager.Tools["toolFontSize"] as ComboBoxTool;
			if (tool != null)
			{
				updating = true;
				tool.Text = FontSizeToDec(this.FontSize).ToString();
				updating = false;
			}
		}
		/// <summary>
		/// The font box is written only when the name differs, so an unchanged font raises no value
		/// change. A null FontName, while loading or when the query gives no string, leaves the box
		/// unchanged.
		/// </summary>
		private void UpdateFontComboBox()
		{
			System.Drawing.FontFamily ff = FontName;
			FontListTool tool = this.ultraToolbarsManager.Tools["toolFont"] as FontListTool;
			if (ff != null && tool != null)
			{
				string name = ff.Name;
				if (name != tool.Text)
				{
					updating = true;
					tool.Text = name;
					updating = false;
				}
			}
		}
		private void UpdateFontColor()
		{
			// The caller's value is saved and put back, so this method leaves updating true when
			// it is called from inside a timer tick.
			bool lastValue = updating;
			updating = true;

			PopupColorPickerTool tool = this.ultraToolbarsManager.Tools["toolForeColor"] as PopupColorPickerTool;
			if (tool != null)
			{
				tool.SelectedColor = this.EditorForeColor;
			}
			
			updating = lastValue;
		}
		/// <summary>
		/// This runs from the timer because the body exists only after the load completes. The
		/// setup flag stops the handler from being attached more than once.
		/// </summary>
		private void SetupKeyListener()
		{
			if (!setup)
			{
				this.webBrowser.Document.Body.KeyDown += new System.Windows.Forms.HtmlElementEventHandler(Body_KeyDown);
				setup = true;
			}
		}
		/// <summary>
		/// Listens on the body, not the browser control, so keys are caught while the user is
		/// editing inside the document.
		/// </summary>
		private void Body_KeyDown(object sender, System.Windows.Forms.HtmlElementEventArgs e)
		{
			// Key code 13 is Enter. Shift+Enter is never intercepted. If any subscriber sets
			// Cancel, ReturnValue is set to false and the browser's own Enter handling is
			// suppressed.
			if (e.KeyPressedCode == 13 && !e.ShiftKeyPressed)
			{
				bool cancel = false;
				if (EnterKeyEvent != null)
				{
					EnterKeyEventArgs args = new EnterKeyEventArgs();

					EnterKeyEvent(this, args);
					cancel = args.Cancel;
				}
				e.ReturnValue = !cancel;
			}
		}
		/// <summary>
		/// Pastes a line break at the selection, then collapses the range to its end and selects
		/// it, so the caret sits after the break.
		/// </summary>
		public void EmbedBr()
		{
			  mshtml.IHTMLTxtRange range = doc.selection.createRange() as mshtml.IHTMLTxtRange;
			  range.pasteHTML("<br/>");
			  range.collapse(false);
			  range.select();
		}
		/// <summary>
		/// The clipboard text is pasted as HTML, so any markup in it is parsed rather than shown as
		/// text.
		/// </summary>
		private void SuperPaste()
		{
			if (System.Windows.Forms.Clipboard.ContainsText())
			{
			 	mshtml.IHTMLTxtRange range = doc.selection.createRange() as mshtml.IHTMLTxtRange;
				range.pasteHTML(Clipboard.GetText(System.Windows.Forms.TextDataFormat.Text));
				range.collapse(false);
				range.select();
			}
		}
		/// <summary>
		/// Printing in plain-text mode overwrites the HTML body with the text box contents, and the
		/// HTML is not restored afterwards.
		/// </summary>
		public void Print()
		{
			int iOldSelectionStart = 0;
			int iOldSelectionLength = 0;
			
			// In plain-text mode the whole HTML body is replaced with the plain text so the
			// browser can print it. Afterwards the text box selection is restored.
			if (plainTextEditor.Visible)
			{
				iOldSelectionStart = plainTextEditor.SelectionStart;
				iOldSelectionLength = plainTextEditor.SelectionLength;
				SelectAll();
				ReplaceSelection(plainTextEditor.Text);
				ClearSelection();
			}

			webBrowser.Document.ExecCommand("Print", true, null);

			if (plainTextEditor.Visible)
			{
				ActiveControl = plainTextEditor;
				plainTextEditor.Select(iOldSelectionStart, iOldSelectionLength);
				plainTextEditor.Focus();
			}
		}
		/// <summary>
		/// Opens the browser's own preview dialog for the current document. The plain-text view is
		/// not copied in first.
		/// </summary>
		public void PrintWithPreview()
		{
			webBrowser.ShowPrintPreviewDialog();
		}
		public void InsertParagraph()
		{
			webBrowser.Document.ExecCommand("InsertParagraph", false, null);
		}
		/// <summary>
		/// This runs the InsertHorizontalRule command, so it inserts a horizontal rule, not a line
		/// break.
		/// </summary>
		public void InsertBreak()
		{
			webBrowser.Document.ExecCommand("InsertHorizontalRule", false, null);
		}
		public void SelectAll()
		{
			webBrowser.Document.ExecCommand("SelectAll", false, null);
		}
		public void Undo()
		{
			webBrowser.Document.ExecCommand("Undo", false, null);
		}
		public void Redo()
		{
			webBrowser.Document.ExecCommand("Redo", false, null);
		}
		public void Cut()
		{
			webBrowser.Document.ExecCommand("Cut", false, null);
		}
		public void Paste()
		{
			webBrowser.Document.ExecCommand("Paste", false, null);
		}
		public void Copy()
		{
			webBrowser.Document.ExecCommand("Copy", false, null);
		}
		public void OrderedList()
		{
			webBrowser.Document.ExecCommand("InsertOrderedList", false, null);
		}
		public void UnorderedList()
		{
			webBrowser.Document.ExecCommand("InsertUnorderedList", false, null);
		}
		public void JustifyLeft()
		{
			webBrowser.Document.ExecCommand("JustifyLeft", false, null);
		}
		public void JustifyRight()
		{
			webBrowser.Document.ExecCommand("JustifyRight", false, null);
		}
		public void JustifyCenter()
		{
			webBrowser.Document.ExecCommand("JustifyCenter", false, null);
		}
		public void JustifyFull()
		{
			webBrowser.Document.ExecCommand("JustifyFull", false, null);
		}
		public void Bold()
		{
			webBrowser.Document.ExecCommand("Bold", false, null);
		}
		public void Italic()
		{
			webBrowser.Document.ExecCommand("Italic", false, null);
			
		}
		public void Underline()
		{
			webBrowser.Document.ExecCommand("Underline", false, null);
		}
		public void Delete()
		{
			webBrowser.Document.ExecCommand("Delete", false, null);
		}
		/// <summary>
		/// Passing true shows the browser's own image dialog.
		/// </summary>
		public void InsertImage()
		{
			webBrowser.Document.ExecCommand("InsertImage", true, null);
		}
		public void Indent()
		{
			webBrowser.Document.ExecCommand("Indent", false, null);
		}
		public void Outdent()
		{
			webBrowser.Document.ExecCommand("Outdent", false, null);
		}
		/// <summary>
		/// Builds a FontFamily from the tool's text. The FontName setter then sends only its Name
		/// to the browser.
		/// </summary>
		private void SetFontName()
		{
			FontListTool tool = this.ultraToolbarsManager.Tools["toolFont"] as FontListTool;
			if (tool != null)
			{
				FontName = new System.Drawing.FontFamily(tool.Text);
			}
		}
		/// <summary>
		/// Values 1 to 7 map directly. Anything else, such as 0 or 8, gives NA, which the FontSize
		/// setter then sends as 7.
		/// </summary>
		private FontSize DecToFontSize(int fontsize)
		{
			int result;

			result = fontsize;
			switch (result)
			{
				case 1:
					return FontSize.One;
				case 2:
					return FontSize.Two;
				case 3:
					return FontSize.Three;
				case 4:
					return FontSize.Four;
				case 5:
					return FontSize.Five;
				case 6:
					return FontSize.Six;
				case 7:
					return FontSize.Seven;
			}
			return FontSize.NA;
		}
		/// <summary>
		/// Runs only for user changes, because OnToolValueChanged returns early while updating is
		/// true.
		/// </summary>
		private void SetFontSize()
		{
			ComboBoxTool tool = this.GetTool("toolFontSize") as ComboBoxTool;
			if (tool != null)
			{
				// tool.Value holds a boxed decimal taken from the value list. It must be unboxed
				// to decimal before the int conversion, because casting a boxed decimal straight
				// to int throws InvalidCastException.
				this.FontSize = DecToFontSize((int)(decimal)tool.Value);
			}
		}
		/// <summary>
		/// The picker's colour goes through EditorForeColor, which drops alpha before sending it to
		/// the browser.
		/// </summary>
		private void SetFontColor()
		{
			PopupColorPickerTool tool = this.ultraToolbarsManager.Tools["toolForeColor"] as PopupColorPickerTool;
			if (tool != null)
			{
				EditorForeColor = tool.SelectedColor;
			}

		}
		/// <summary>
		/// With an empty URL the browser's link dialog opens with nothing filled in.
		/// </summary>
		public void InsertHyperlink()
		{
			this.InsertHyperlink(string.Empty);
		}
		/// <summary>
		/// Passing true shows the browser's link dialog. The url argument is the value handed to
		/// CreateLink.
		/// </summary>
		public void InsertHyperlink(string url)
		{
			webBrowser.Document.ExecCommand("CreateLink", true, url);
		}
		/// <summary>
		/// A missing document reads as Uninitialized, and FormClosing forces Closed whatever the
		/// browser reports. Any unrecognised readyState string maps to Uninitialized.
		/// </summary>
		[Browsable(false)]
		public ReadyState ReadyState
		{
			get
			{
				if (doc == null)
				{
					return ReadyState.Uninitialized;
				}
				else if (_formClosing)
				{
					return ReadyState.Closed;
				}
				else
				{
					switch (doc.readyState.ToLower())
					{
						case "uninitialized":
							return ReadyState.Uninitialized;
						case "loading":
							return ReadyState.Loading;
						case "loaded":
							return ReadyState.Loaded;
						case "interactive":
							return ReadyState.Interactive;
						case "complete":
							return ReadyState.Complete;
						default:
							return ReadyState.Uninitialized;
					}
				}
			}
		}
		/// <summary>
		/// Any selection type other than "text" or "control", such as "none", maps to None.
		/// </summary>
		[Browsable(false)]
		public SelectionType SelectionType
		{
			get
			{
				
				switch (doc.selection.type.ToLower())
				{
					case "text":
						return SelectionType.Text;
					case "control":
						return SelectionType.Control;
					default:
						return SelectionType.None;
				}
			}
		}
		/// <summary>
		/// The getter gives NA until the document is Complete. Otherwise the command value is
		/// compared as a string, so "3" gives Three and any other value gives NA.
		/// </summary>
		[Browsable(false)]
		public FontSize FontSize
		{
			get
			{
				if (this.ReadyState != ReadyState.Complete)
				{
					return FontSize.NA;
				}
				switch (doc.queryCommandValue("FontSize").ToString())
				{
					case "1":
						return FontSize.One;
					case "2":
						return FontSize.Two;
					case "3":
						return FontSize.Three;
					case "4":
						return FontSize.Four;
					case "5":
						return FontSize.Five;
					case "6":
						return FontSize.Six;
					case "7":
						return FontSize.Seven;
					default:
						return FontSize.NA;
				}
			}
			set
			{
				// NA and any value outside One to Seven are sent to the browser as size 7.
				int fontsize = 7;
				switch (value)
				{
					case Mesa.FontSize.One:
						fontsize = 1;
						break;
					case Mesa.FontSize.Two:
						fontsize = 2;
						break;
					case Mesa.FontSize.Three:
						fontsize = 3;
						break;
					case Mesa.FontSize.Four:
						fontsize = 4;
						break;
					case Mesa.FontSize.Five:
						fontsize = 5;
						break;
					case Mesa.FontSize.Six:
						fontsize = 6;
						break;
					case Mesa.FontSize.Seven:
						fontsize = 7;
						break;
					default:
						fontsize = 7;
						break;
				}
				// The FontSize command takes the HTML size 1 to 7 as text, for example "4".
				webBrowser.Document.ExecCommand("FontSize", false, fontsize.ToString());

			}
		}
		/// <summary>
		/// The getter gives null while loading or when the command value is not a string.
		/// FontFamily's constructor throws ArgumentException for a family that is not installed.
		/// </summary>
		[Browsable(false)]
		public System.Drawing.FontFamily FontName
		{
			get
			{
				if (this.ReadyState != ReadyState.Complete)
				{
					return null;
				}
				// The browser reports the font at the current selection. The as-cast turns any
				// non-string result into null.
				string font = doc.queryCommandValue("FontName") as string;
				if (font == null)
				{
					return null;
				}
				else
				{
					return new FontFamily(font);
				}
			}
			set
			{
				if (value != null)
				{
					// A null value sends nothing. Otherwise only the family name goes to the
					// browser.
					webBrowser.Document.ExecCommand("FontName", false, value.Name);
				}
			}
		}
		[Browsable(false)]
		public System.Drawing.Color EditorForeColor
		{
			get
			{
				// Black is returned until the document is Complete, so the colour picker has a
				// value during loading.
				if (this.ReadyState != ReadyState.Complete)
				{
					return Color.Black;
				}
				// The raw command value goes through ConvertToColor, which accepts the "#RRGGBB"
				// or numeric form.
				return ConvertToColor(doc.queryCommandValue("ForeColor").ToString());
			}
			set
			{
				// Alpha is dropped. Color.FromArgb(255, 128, 0) is sent as "#FF8000".
				string color = string.Format("#{0:X2}{1:X2}{2:X2}", value.R, value.G, value.B);
				webBrowser.Document.ExecCommand("ForeColor", false, color);
			}
		}
		[Browsable(false)]
		public System.Drawing.Color EditorBackColor
		{
			get
			{
				if (this.ReadyState != ReadyState.Complete)
				{
					// White is returned until loading completes. BackColor here is the highlight
					// colour of the selected text, not the page colour.
					return Color.White;
				}
				return ConvertToColor(doc.queryCommandValue("BackColor").ToString());
			}
			set
			{
				string color = string.Format("#{0:X2}{1:X2}{2:X2}", value.R, value.G, value.B);
				// Same "#RRGGBB" format as EditorForeColor, with alpha dropped.
				webBrowser.Document.ExecCommand("BackColor", false, color);
			}
		}
		/// <summary>
		/// The dialog starts at the colour under the selection. The document is changed only if the
		/// user clicks OK.
		/// </summary>
		public void SelectForeColor()
		{
			Color temp = EditorForeColor;
			if (ShowColorDialog(ref temp))
			{
				EditorForeColor = temp;
			}
		}
		/// <summary>
		/// Same flow as SelectForeColor, using the text highlight colour.
		/// </summary>
		public void SelectBackColor()
		{
			Color temp = EditorBackColor;
			if (ShowColorDialog(ref temp))
			{
				EditorBackColor = temp;
			}
		}
		/// <summary>
		/// Converts a colour from queryCommandValue. Hex form: "#FF8000" gives R=255, G=128, B=0.
		/// Numeric form puts red in the low byte: "16711680" (0xFF0000) gives R=0, G=0, B=255. An
		/// empty string gives black. Text that is neither form makes Convert throw.
		/// </summary>
		private static System.Drawing.Color ConvertToColor(string clrs)
		{
			int red;
			int blue;
			int green;

			if (clrs == string.Empty)
			{
				return Color.Black;
			}
			if (clrs.StartsWith("#"))
			{
				// Parses the hex digits after "#", for example "FF8000" gives 0xFF8000.
				int temp = Convert.ToInt32(clrs.Substring(1), 16);
				
				red = (temp >> 0x10) & 0xff;
				blue = (temp >> 8) & 0xff;
				green = temp & 0xff;
			}
			else
			{
				// Plain decimal text is parsed as an integer with red in the low byte.
				int temp = Convert.ToInt32(clrs);
				red = temp & 0xff;
				blue = (temp >> 8) & 0xff;
				green = (temp >> 0x10) & 0xff;
			}
			// The middle argument is the variable named blue, which holds the green byte in both
			// branches. The last argument, named green, holds the blue byte.
			return Color.FromArgb(red, blue, green);
		}
		/// <summary>
		/// Only the basic palette is offered. The ref colour is changed, and true returned, only
		/// when the user clicks OK.
		/// </summary>
		private bool ShowColorDialog(ref Color color)
		{
			using (ColorDialog d = new ColorDialog())
			{
				d.SolidColorOnly = true;
				d.AllowFullOpen = false;
				d.AnyColor = false;
				d.FullOpen = false;
				d.CustomColors = null;
				d.Color = color;
				if (d.ShowDialog(this) == DialogResult.OK)
				{
					color = d.Color;
					return true;
				}
			}
			return false;
		}
		private void InsertLink()
		{
			if (!processing)
			{
				// processing blocks re-entry while a dialog from this action is open. Processsing
				// exposes it to callers.
				processing = true;
				InsertHyperlink();
				processing = false;
			}

		}
		/// <summary>
		/// Reads the caret through mshtml's display services. InsertField treats the result as
		/// browser client coordinates and converts it with PointToScreen.
		/// </summary>
		private Point GetCaretLocation()
		{
			mshtml.tagPOINT p = new mshtml.tagPOINT();

			mshtml.IDisplayServices ds = doc as mshtml.IDisplayServices;
			mshtml.IHTMLCaret caret;
			ds.GetCaret(out caret);
			caret.GetLocation(out p, 0);
			Point pt = new Point(p.x, p.y);
			return pt;
		}
		/// <summary>
		/// Pastes markup at the selection, then collapses to the end and selects it, so the caret
		/// ends up after the inserted HTML.
		/// </summary>
		private void PasteHTML(string html)
		{
			mshtml.IHTMLTxtRange range = doc.selection.createRange() as mshtml.IHTMLTxtRange;
			range.pasteHTML(html);
			range.collapse(false);
			range.select();
		}
		/// <summary>
		/// Called from the field dialog's Selected event, so the span is pasted at the selection as
		/// it is when the user picks a field.
		/// </summary>
		private void InsertField(Field field)
		{
			StringBuilder builder = new StringBuilder();

			// The field span is not editable, so the browser treats it as a single unit. The
			// cbfield class gives it the grey background from FIELD_STYLESHEET, and CBfieldID
			// holds the reporting arguments. The visible text is the label between << and >>.
			builder.AppendFormat("<SPAN class=cbfield contentEditable=false CBfieldID='{0}'>", field.ToReportingArgs());
			builder.AppendFormat("&lt;&lt;{0}&gt;&gt;</SPAN>", field.FullLabel);
			PasteHTML(builder.ToString());
		}
		private void InsertField()
		{
			// If no object type is set, the user is asked to choose one. The second check stops
			// here when that dialog was cancelled or failed.
			if (ObjectType <= 0)
			{
				DisplayObjectTypeDlg();
			}
			if (ObjectType <= 0)
			{
				return;
			}
			try
			{
				Point pt = GetCaretLocation();
				// The dialog is placed 20 pixels below the caret, so it opens under the current
				// line. For a caret at (100, 40), the dialog goes to browser point (100, 60).
				Point pt2 = new Point(pt.X, pt.Y + 20);
	
				// Each Insert Field request creates a new modeless dialog, so several can be open
				// at once.
				HTMLEditorFields dlg = new HTMLEditorFields(_mesaApiUi, ObjectType);
				dlg.Selected += new HTMLEditorFieldSelected(this.OnFieldsDlgSelected);
				dlg.StartPosition = FormStartPosition.Manual;
				dlg.Location = this.webBrowser.PointToScreen(pt2);
				// The dialog is not modal. The field is inserted later, from the Selected event,
				// at whatever the selection is at that moment.
				dlg.Show(this);
			}
			catch(Exception ex)
			{
				MesaApi.AddinExceptionHandler.HandleException(ex, System.Guid.Empty, string.Format("{0} {1}", "HtmlEditorCtrl", "InsertField"));
			}
		}
		/// <summary>
		/// ObjectType changes only when the user clicks OK. Cancel or a reported failure leaves it
		/// as it was, and InsertField then stops.
		/// </summary>
		private void DisplayObjectTypeDlg()
		{
			try
			{
				using (HtmlEditorObjectType dlg = new HtmlEditorObjectType(_mesaApiUi))
				{
					if (dlg.ShowDialog(this) == DialogResult.OK)
					{
						ObjectType = dlg.ObjectType;
					}
				}
			}
			catch (Exception ex)
			{
				MesaApi.AddinExceptionHandler.HandleException(ex, System.Guid.Empty, string.Format("{0} {1}", "HtmlEditorCtrl", "DisplayObjectTypeDlg"));
			}
		}
		private void OnFieldsDlgSelected(Field field)
		{
			InsertField(field);
		}
		/// <summary>
		/// Read-only view of the processing flag set by the link and picture actions.
		/// </summary>
		[Browsable(false)]
		public bool Processsing
		{
			get
			{
				return processing;
			}
		}
		/// <summary>
		/// Returns the element only when exactly the kind of control selection holds an IMG first.
		/// Text selections and other elements give null, and the picture methods then create a new
		/// image.
		/// </summary>
		private mshtml.IHTMLElement GetSelImage()
		{
			mshtml.IHTMLDocument2 lDoc = webBrowser.Document.DomDocument as mshtml.IHTMLDocument2;
			mshtml.IHTMLSelectionObject sel = lDoc.selection;
			// The cast gives a control range only when an element is selected. A text selection
			// gives null here.
			mshtml.IHTMLControlRange imgrange = lDoc.selection.createRange() as mshtml.IHTMLControlRange;
			if (imgrange == null)
			{
				return null;
			}
			if (imgrange.length > 0)
			{
				if (imgrange.item(0).tagName == "IMG")
				{
					return imgrange.item(0);
				}
			}
			return null;
		}
		/// <summary>
		/// Finds the element under the system caret point by hit-testing the document at that
		/// point.
		/// </summary>
		private HtmlElement GetCurrentElement()
		{
			Point pt = new Point();
			// GetCaretPos returns the system caret position in client coordinates of the window
			// that owns the caret.
			GetCaretPos(ref pt);
			HtmlElement el = webBrowser.Document.GetElementFromPoint(pt);
			return el;
		}
		/// <summary>
		/// Starts from the element under the caret and searches it and its container children for
		/// the tag.
		/// </summary>
		private HtmlElement GetCurrentElement(string tagName)
		{
			HtmlElement el = GetCurrentElement(tagName, GetCurrentElement());
			return el;
		}
		/// <summary>
		/// Compares exact upper-case tag names as the browser reports them. Only P, DIV and SPAN
		/// count as containers for the search below.
		/// </summary>
		private bool HtmlContainer(HtmlElement element)
		{
			if (element.TagName == "P"
				|| element.TagName == "DIV"
				|| element.TagName == "SPAN")
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// The search returns the element itself if the tag matches. Otherwise it goes depth-first
		/// through the children, but only inside P, DIV and SPAN.
		/// </summary>
		private HtmlElement GetCurrentElement(string tagName, HtmlElement element)
		{
			HtmlElement stopElement = null;

			if (element != null)
			{
				if (element.TagName.ToUpper() == tagName.ToUpper())
				{
					return element;
				}
				else
				{
					if (HtmlContainer(element))
					{
						foreach (HtmlElement child in element.Children)
						{
							stopElement = GetCurrentElement(tagName, child);
							if (stopElement != null)
							{
								return stopElement;
							}
						}
					}
				}
			}
			return null;
		}
		/// <summary>
		/// Null gives a blank template and an empty page. In both cases the Save to Server button
		/// is re-enabled or disabled for the new template's edit rights.
		/// </summary>
		private void LoadTemplate(MergeTemplateInfo template)
		{
			if (template == null)
			{
				_templateInfo = new MergeTemplateInfo();
				Clear();
			}
			else
			{
				_templateInfo = template;
				LoadHtml(_templateInfo.HtmlText);
			}
			EnableSaveControls();
		}
		/// <summary>
		/// File.CreateText creates or overwrites the file and writes UTF-8. The attributes stamped
		/// on the body are part of the written text.
		/// </summary>
		private void SaveFile(string filename)
		{
			System.Version lAssemblyVersion = MesaUtilsBase.GetAssemblyVersion();

			// The object type and program version are stamped on the body so they are saved with
			// the file. The encoding is set to UTF-8 before the text is read.
			doc.body.setAttribute("cbObjectType", MesaUtilsBase.ParseString(ObjectType), 0);
			doc.body.setAttribute("cbVersion", lAssemblyVersion.ToString(), 0);

			using (StreamWriter f = File.CreateText(filename))
			{
				webBrowser.Document.Encoding = "UTF-8";
				f.Write(this.GetDocumentText());
				f.Close();
			}
		}
		/// <summary>
		/// Save with a known path writes without asking. Save As, or Save with no path, always
		/// shows the dialog first.
		/// </summary>
		private void SaveFile(bool forceFileDialog)
		{
			if (string.IsNullOrEmpty(fileName) || forceFileDialog)
			{
				// fileName is cleared before the dialog, so cancelling leaves it empty and nothing
				// is written.
				fileName = string.Empty;
				string path;

				using (SaveFileDialog dlg = new SaveFileDialog())
				{
					dlg.OverwritePrompt = true;
					dlg.DefaultExt = "html";
					dlg.Filter = "HTML File (*.htm;*.html)|*.htm;*.html";
					if (MesaUtils.GetRegistryValue("DefaultPath", "TemplateDirectory", out path))
					{
						dlg.InitialDirectory = path;
					}
					if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
					{
						fileName = dlg.FileName;
					}
				}
			}

			if (!string.IsNullOrEmpty(fileName))
			{
				SaveFile(fileName);
				// Reset only after a write was attempted. The removed style block is in the head,
				// so the new baseline is the same body HTML that IsDirty compares against.
				startBodyHtml = BodyHtml;
			}
		}
		/// <summary>
		/// Both save paths read their text through this method.
		/// </summary>
		private string GetDocumentText()
		{
			// This changes the live document. The .cbfield style element is removed before the
			// text is read, so saved HTML never has it, and field highlighting stays off in the
			// editor until the next load adds it back.
			this.RemoveEditorStyleSheet();
			return webBrowser.DocumentText;
		}
		/// <summary>
		/// Removes every style element whose markup contains ".cbfield", including copies that came
		/// in with the loaded document.
		/// </summary>
		private void RemoveEditorStyleSheet()
		{
			HtmlElementCollection elements = webBrowser.Document.GetElementsByTagName("sTyLe");

			if (elements != null)
			{
				// The loop walks backwards because removing an element shrinks the live
				// collection. Going from the end keeps the indexes still to be visited valid.
				for (int i = elements.Count - 1; i >= 0; i--)
				{
					HtmlElement element = elements[i];
					if (element.OuterHtml.Contains(".cbfield"))
					{
						element.OuterHtml = string.Empty;
					}
				}
			}
		}
		/// <summary>
		/// For "&lt;html&gt;&lt;head&gt;&lt;/head&gt;&lt;body&gt;&lt;/body&gt;&lt;/html&gt;" the
		/// search finds "&lt;/head&gt;" at index 12, and the block is inserted there, inside the
		/// head.
		/// </summary>
		private void AddEditorStyleSheet(ref string htmlText)
		{
			if (!_hideFieldStyleSheet)
			{
				// The block is added only if no .cbfield text is already present, so documents
				// saved with it do not get a second copy. If there is no </head>, nothing is
				// inserted.
				if (htmlText.IndexOf(".cbfield", StringComparison.CurrentCultureIgnoreCase) < 0)
				{
					int index = htmlText.IndexOf("</head>", StringComparison.CurrentCultureIgnoreCase);

					if (index >= 0)
					{
						htmlText = htmlText.Insert(index, HtmlEditorCtrl.FIELD_STYLESHEET);
					}
				}
			}
		}
		/// <summary>
		/// Runs only on load, from OnDocumentCompleted, while the text is still a string and has
		/// not been written to the browser.
		/// </summary>
		private void AddSingleSpaceBetweenParagraphsStyle(ref string htmlText)
		{
			// Any existing cbSingleLine block is stripped first, so the text ends up with at most
			// one such block, even when the preference is now off.
			RemoveSingleSpaceBetweenParagraphsStyle(ref htmlText);

			if (_singleLineAfterParagraphs)
			{
				if (htmlText.IndexOf("P, .cbSingleLine",
					 StringComparison.CurrentCultureIgnoreCase) < 0)
				{
					int index = htmlText.IndexOf("</head>", StringComparison.CurrentCultureIgnoreCase);

					if (index >= 0)
					{
						htmlText = htmlText.Insert(index, HtmlEditorCtrl.STYLE_P_NO_MARGINS);
					}
				}
			}
		}
		/// <summary>
		/// Changes the live document instead of text, and is used when the Single Line toggle is
		/// switched on while editing.
		/// </summary>
		private void AddSingleSpaceBetweenParagraphsStyle()
		{
			if (_singleLineAfterParagraphs)
			{
				RemoveSingleSpaceBetweenParagraphsStyle();
				HtmlElementCollection elements = webBrowser.Document.GetElementsByTagName("head");

				if (elements != null)
				{
					HtmlElement head;

					if (elements.Count > 0)
					{
						// Only the first head element gets the style.
						head = elements[0];

						HtmlElement style = webBrowser.Document.CreateElement("style");
						mshtml.IHTMLStyleElement styleElement = (mshtml.IHTMLStyleElement)style.DomElement;

						styleElement.type = "text/css";
						styleElement.styleSheet.cssText = HtmlEditorCtrl.STYLE_INNER_P_NO_MARGINS;
						head.AppendChild(style);
					}
					// This restores the flag that RemoveSingleSpaceBetweenParagraphsStyle cleared
					// at the start of this method.
					_singleLineAfterParagraphs = true;
				}
			}
		}
		/// <summary>
		/// The flag is cleared whenever the style collection exists, even if no matching block was
		/// found.
		/// </summary>
		private void RemoveSingleSpaceBetweenParagraphsStyle()
		{
			HtmlElementCollection elements = webBrowser.Document.GetElementsByTagName("sTyLe");

			if (elements != null)
			{
				for (int i = elements.Count - 1; i >= 0; i--)
				{
					HtmlElement element = elements[i];

					if (element.OuterHtml.Contains(".cbSingleLine"))
					{
						element.OuterHtml = string.Empty;
					}
				}
				_singleLineAfterParagraphs = false;
			}
		}
		/// <summary>
		/// Parses the text with HtmlAgilityPack. The XPath "//style" selects every style element at
		/// any depth.
		/// </summary>
		private void RemoveSingleSpaceBetweenParagraphsStyle(ref string htmlText)
		{
			bool removed = false;
			HtmlAgilityPack.HtmlDocument doc = new HtmlAgilityPack.HtmlDocument();
			doc.LoadHtml(htmlText);
			try
			{
				HtmlNodeCollection nodes = doc.DocumentNode.SelectNodes("//style");

				if (nodes != null)
				{
					for (int i = nodes.Count - 1; i >= 0; i--)
					{
						HtmlNode node = nodes[i];

						if (node.OuterHtml.Contains(".cbSingleLine"))
						{
							node.Remove();
							removed = true;
						}
					}
				}
				// The text is re-serialized only when something was removed, so input without the
				// block passes through exactly as it came in.
				if (removed)
				{
					htmlText = doc.DocumentNode.OuterHtml;
				}
			}
			catch(Exception ex)
			{
				MesaApi.AddinExceptionHandler.HandleException(ex, System.Guid.Empty, string.Format("{0} {1}", "HtmlEditorCtrl", "RemoveSingleSpaceBetweenParagraphsStyle"));
			}
		}
		/// <summary>
		/// Stamps the same body attributes as SaveFile. The attributes sit on the body element, not
		/// in its inner HTML, so they do not affect IsDirty.
		/// </summary>
		private void PrepareToSave()
		{
			System.Version lAssemblyVersion = MesaUtilsBase.GetAssemblyVersion();

			doc.body.setAttribute("cbObjectType", MesaUtilsBase.ParseString(ObjectType), 0);
			doc.body.setAttribute("cbVersion", lAssemblyVersion.ToString(), 0);
			webBrowser.Document.Encoding = "UTF-8";
			// The stored text is the whole document without the .cbfield block. The same call also
			// removes that block from the editor.
			_templateInfo.HtmlText = GetDocumentText();
		}
		/// <summary>
		/// With no SaveTemplate subscriber nothing is sent, but PrepareToSave has still changed the
		/// document and the template info.
		/// </summary>
		private void SaveToServer(SaveType saveType)
		{
			PrepareToSave();
			if (SaveTemplate != null)
			{
				SaveTemplateEventArgs args = new SaveTemplateEventArgs(_templateInfo);
				args.Type = saveType;
				SaveTemplate(this, args);
			}
		}
		/// <summary>
		/// The document is reloaded only after the save dialog returns OK.
		/// </summary>
		private void SaveAsToServer()
		{
			PrepareToSave();
			// TemplateID is reset before the dialog receives the template info.
			_templateInfo.TemplateID = -1;
			using (SaveTemplateView dlg = new SaveTemplateView(this.MesaApiUi, _templateInfo))
			{
				if (dlg.ShowDialog(this.ParentForm) == DialogResult.OK)
				{
					ReloadTemplate();
				}
			}
		}
		public void ReloadTemplate()
		{
			// Marshals to the UI thread, because this can be called from handlers such as
			// OnSaveDone.
			if (this.InvokeRequired)
			{
				this.Invoke(new MethodInvoker(ReloadTemplate));
			}
			else
			{
				// Reloading goes through LoadHtml, which puts the .cbfield block back and takes a
				// new IsDirty baseline.
				LoadTemplate(_templateInfo);
			}
		}
		private void OnSaveDone(object sender, EventArgs e)
		{
			ReloadTemplate();
		}
		/// <summary>
		/// The comparison is ordinal against startBodyHtml, the snapshot taken at load or at save
		/// to file.
		/// </summary>
		private bool IsDirty()
		{
			//we trim end because then editor seems to trim these. If all we have are trailing spaces then naturally there is error
  			string currentBodyHtml = this.BodyHtml.TrimEnd(' ');
			if (this.startBodyHtml.CompareTo(currentBodyHtml) != 0)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Asks only when the body changed and the user may save. Yes saves to the server, No
		/// discards, and only Cancel returns false.
		/// </summary>
		public bool CheckForSave()
		{
			//Returns false if we should cancel
			bool lReturnValue = true;
			DialogResult result;

			if (IsDirty() && CanSave() )
			{
				result = MesaUtils.ShowMsgBoxQuestionYesNoCancel("Would you like to save the changes to your file?");
				switch (result)
				{
					case DialogResult.Cancel:
						lReturnValue = false;
						break;
					case DialogResult.Yes:
						this.SaveToServer(SaveType.Save);
						break;
				}
			}
			return lReturnValue;
		}
		/// <summary>
		/// The editor is cleared only if the user did not cancel the save prompt.
		/// </summary>
		private void OpenNewFile()
		{
			if (CheckForSave())
			{
				LoadTemplate(null);
				fileName = string.Empty;
			}
		}
		/// <summary>
		/// Uses the selected image, if any, to prefill the dialog. Without one, the new image is
		/// appended at the end of the body, not at the caret.
		/// </summary>
		private void InsertPictureFile()
		{
			if (!processing)
			{
				processing = true;
				mshtml.IHTMLElement elImage = GetSelImage();
				using (OpenFileDialog OpenFile = new OpenFileDialog())
				{
					OpenFile.CheckFileExists = true;
					OpenFile.CheckPathExists = true;
					OpenFile.Multiselect = false;

					OpenFile.Filter = "All Pictures (*.gif;*.jpg;*.png;*.bmp;*.wmf;*.dib)|*.gif;*.jpg;*.png;*.bmp;*.wmf;*.dib"
					+ "|Web Image Formats (*.gif;*.jpg;*.jpeg;*.png)|*.gif;*.jpg;*.jpeg;*.png"
					+ "|GIF (*.gif)|*.gif"
					+ "|JPEG (*.jpg;*.jpeg)|*.jpg;*.jpeg"
					+ "|PNG (*.png)|*.png"
					+ "|Bitmap Files (*.bmp)|*.bmp"
					+ "|Windows Metafiles (*.wmf)|*.wmf";
					if (elImage != null)
					{
						string path = elImage.getAttribute("src", 0) as string;
						if (!string.IsNullOrEmpty(path))
						{
							if (path.ToLower().StartsWith("file:///"))
							{
								path = path.Remove(0, 8);
							}
							path = System.Web.HttpUtility.UrlDecode(path).Replace("/", "\\");
							if (File.Exists(path))
							{
								OpenFile.FileName = path;
							}
						}
					}
					if (OpenFile.ShowDialog() == DialogResult.OK)
					{
						if (elImage == null)
						{
							HtmlElement imgTag = webBrowser.Document.CreateElement("img");
							webBrowser.Document.Body.AppendChild(imgTag);
							imgTag.SetAttribute("src", "file:///" + System.Web.HttpUtility.UrlPathEncode(OpenFile.FileName.Replace("\\", "/")));
						}
						else
						{
							elImage.setAttribute("src", "file:///" + System.Web.HttpUtility.UrlPathEncode(OpenFile.FileName.Replace("\\", "/")), 0);
						}
					}
				}
				processing = false;
			}
		}
		private void InsertPictureLinked()
		{
			if (!processing)
			{
				processing = true;
				mshtml.IHTMLElement elImage = GetSelImage();
				string path = "http://";

				using (TextInputForm dlg = new TextInputForm())
				{
					dlg.SelectInputText = false;
					dlg.Label = "Image location:";
					dlg.AllowBlankText = false;
					dlg.Directions = "Enter the location of the linked image.";
					string initPath = string.Empty;
					if (elImage != null)
					{
						initPath = elImage.getAttribute("src", 0) as string;
					}
					if (string.IsNullOrEmpty(initPath) || initPath.ToLower().StartsWith("file:"))
					{
						dlg.Title = "Insert Linked Image";
						dlg.InputText = path;
					}
					else
					{
						dlg.Title = "Edit Linked Image";
						dlg.InputText = initPath;
					}
					if (dlg.ShowDialog() == DialogResult.OK)
					{
						if (elImage == null)
						{
							HtmlElement imgTag = webBrowser.Document.CreateElement("img");
							webBrowser.Document.Body.AppendChild(imgTag);
							// The text is path-encoded before it is stored, so spaces become %20.
							imgTag.SetAttribute("src", System.Web.HttpUtility.UrlPathEncode(dlg.InputText));
						}
						else
						{
							elImage.setAttribute("src", System.Web.HttpUtility.UrlPathEncode(dlg.InputText), 0);
						}
					}
				}
				processing = false;
			}
		}
		/// <summary>
		/// Shows the raw DocumentText, which includes any style blocks the editor injected. The
		/// text box is read-only.
		/// </summary>
		private void ViewSource()
		{
			using (Form dlg = new Form())
			{
				dlg.Text = "Page Source";
				dlg.ShowInTaskbar = false;
				// The control's direct parent must be a Form, or this cast throws.
				dlg.Icon = ((Form)this.Parent).Icon;
				dlg.StartPosition = FormStartPosition.CenterParent;
				dlg.Size = new Size(600, 450);
				TextBox txt = new TextBox();
				txt.ReadOnly = true;
				txt.Multiline = true;
				txt.ScrollBars = ScrollBars.Both;
				txt.Dock = DockStyle.Fill;
				txt.Text = webBrowser.DocumentText;
				dlg.Controls.Add(txt);
				dlg.ShowDialog(this);
			}
		}
		/// <summary>
		/// The toggle's Checked state has already flipped when this runs, so it gives the new
		/// setting.
		/// </summary>
		private void SingleLine()
		{
			StateButtonTool tool = this.GetTool("mnuSingleLine") as StateButtonTool;
			if (tool != null)
			{
				if (tool.Checked)
				{
					// The flag must be true before the call, because
					// AddSingleSpaceBetweenParagraphsStyle does nothing while it is false.
					_singleLineAfterParagraphs = true;
					this.AddSingleSpaceBetweenParagraphsStyle();
				}
				else
				{
					this.RemoveSingleSpaceBetweenParagraphsStyle();
				}
				// Stored as the text "true" or "false", which OnLoad reads back with ParseBoolean.
				MesaUtilities.MesaUtils.SetRegistryValue("HTMLEditor", "SingleLine", tool.Checked ? "true" : "false");
			}

		}
		/// <summary>
		/// The load, including the save prompt, goes through LoadTemplate(int).
		/// </summary>
		private void OpenFromServer()
		{
			using (MesaUI.OpenTemplateView dlg = new MesaUI.OpenTemplateView(_mesaApiUi))
			{
				if (DialogResult.OK == dlg.ShowDialog(this.ParentForm))
				{
					LoadTemplate(dlg.SelectedTemplateId);
				}
			}
		}
		/// <summary>
		/// Returns without loading if the user cancels the save prompt. fileName is cleared only
		/// when the server load succeeds, and failures are reported instead of thrown.
		/// </summary>
		public void LoadTemplate(int templateId)
		{
			if (CheckForSave())
			{
				try
				{
					LoadTemplate(global::MesaApi.OutlookRequestManager.Instance.GetMailMergeTemplate(templateId));
					fileName = string.Empty;
				}
				catch (Exception ex)
				{
					MesaApi.AddinExceptionHandler.HandleException(ex, System.Guid.Empty, string.Format("{0} {1}", "HtmlEditorCtrl", "LoadTemplate"));
				}
			}
		}
		/// <summary>
		/// File.ReadAllText detects the encoding from a byte-order mark and otherwise reads UTF-8.
		/// The path is kept for later Save to File.
		/// </summary>
		private void OpenFile()
		{
			if (!CheckForSave())
			{
				return;
			}
			using (OpenFileDialog dlg = new OpenFileDialog())
			{
				string path;
				dlg.Filter = "HTML File (*.htm;*.html)|*.htm;*.html";
				if (MesaUtils.GetRegistryValue("DefaultPath", "TemplateDirectory", out path))
				{
					dlg.InitialDirectory = path;
				}
				if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				{
					fileName = dlg.FileName;
					LoadHtml(File.ReadAllText(fileName));
				}
			}
		}
		#endregion
		#region Event Handlers
		/// <summary>
		/// Keys not listed here, such as popup menus, mnuProperties and tester, do nothing when
		/// clicked.
		/// </summary>
		private void OnToolClick(object sender, ToolClickEventArgs e)
		{
			switch (e.Tool.Key)
			{
				case "mnuNew":
					OpenNewFile();
					break;
				case "mnuOpenFromServer":
					OpenFromServer();
					break;
				case "mnuOpen":
					OpenFile();
					break;
				case "mnuSaveToServer":
					SaveToServer(SaveType.Save);
					break;
				case "mnuSaveAsToServer":
					SaveAsToServer();
					break;
				case "mnuSave":
					SaveFile(false);
					break;
				case "mnuSaveAs":
					SaveFile(true);
					break;
				case "mnuPrintPreview":
					PrintWithPreview();
					break;
				case "mnuPrint":
					Print();
					break;
				case "mnuExit":
					if (ParentForm != null)
					{
						ParentForm.Close();
					}
					break;
				case "toolCut":
					Cut();
					break;
				case "toolCopy":
					Copy();
					break;
				case "toolPaste":
					Paste();
					break;
				case "toolUndo":
					Undo();
					break;
				case "toolRedo":
					Redo();
					break;
				case "toolBold":
					Bold();
					break;
				case "toolItalic":
					Italic();
					break;
				case "toolUnderline":
					Underline();
					break;
				case "toolAlignLeft":
					JustifyLeft();
					break;
				case "toolCenter":
					JustifyCenter();
					break;
				case "toolAlignRight":
					JustifyRight();
					break;
				case "toolNumbering":
					OrderedList();
					break;
				case "toolBullets":
					UnorderedList();
					break;
				case "toolOutdent":
					Outdent();
					break;
				case "toolIndent":
					Indent();
					break;
				case "mnuLink":
					InsertLink();
					break;
				case "mnuPictureFile":
					InsertPictureFile();
					break;
				case "mnuPictureLinked":
					InsertPictureLinked();
					break;
				case "mnuField":
					InsertField();
					break;
				case "mnuViewSource":
					ViewSource();
					break;
				case "mnuSingleLine":
					SingleLine();
					break;
			}
		}
		/// <summary>
		/// Changes made by the code while updating is true are ignored. Only changes the user makes
		/// are applied to the document.
		/// </summary>
		private void OnToolValueChanged(object sender, ToolEventArgs e)
		{
			if (updating)
				return;
			switch (e.Tool.Key)
			{
				case "toolFont":
					SetFontName();
					break;
				case "toolFontSize":
					SetFontSize();
					break;
				case "toolForeColor":
					SetFontColor();
					break;
			}
		}
		/// <summary>
		/// Runs after every template load, so the button follows the current template's edit
		/// rights.
		/// </summary>
		private void EnableSaveControls()
		{
			if (ultraToolbarsManager.Tools.Exists("mnuSaveToServer"))
			{
				ultraToolbarsManager.Tools["mnuSaveToServer"].SharedProps.Enabled = CanSave();
			}
		}
		/// <summary>
		/// With a valid API, CanEdit gets the current user's id and admin flag.
		/// </summary>
		private bool CanSave()
		{
			// Saving is allowed when there is no template info or no valid API. Otherwise the
			// template's CanEdit rule decides.
			bool lCanSave = true;

			if ((_templateInfo != null) && MesaApi.ValidAPI(_mesaApiUi))
				lCanSave = _templateInfo.CanEdit(_mesaApiUi.MyInformation.UserId, _mesaApiUi.IsUserAdmin());
			return lCanSave;
		}
		private void OnContextMnuCopy(object sender, EventArgs e)
		{
			Copy();
		}
		private void OnContextMnuPaste(object sender, EventArgs e)
		{
			Paste();
		}
		private void OnContextMnuInsertField(object sender, EventArgs e)
		{
			InsertField();
		}
		private void OnContextMnuCut(object sender, EventArgs e)
		{
			Cut();
		}
		private void OnContextMnuDelete(object sender, EventArgs e)
		{
			Delete();
		}
		/// <summary>
		/// The items are recomputed every time the menu opens, so they follow the selection at that
		/// moment.
		/// </summary>
		private void contextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e)
		{
			cutToolStripMenuItem1.Enabled = CanCut();
			copyToolStripMenuItem2.Enabled = CanCopy();
			pasteToolStripMenuItem3.Enabled = CanPaste();
			deleteToolStripMenuItem.Enabled = CanDelete();
			insertFieldToolStripMenuItem.Visible = CanInsertField();
		}
		/// <summary>
		/// Runs once when the control loads, after the constructor has already started loading the
		/// empty page.
		/// </summary>
		private void OnLoad(object sender, EventArgs e)
		{
			string value = string.Empty;

			// The saved preference replaces the default of true. The menu toggle is shown only
			// when UserSingleLineSetting is set.
			if (MesaUtils.GetRegistryValue("HTMLEditor", "SingleLine", out value))
			{
				// ParseBoolean reads the "true" or "false" text written by SingleLine.
				_singleLineAfterParagraphs = MesaUtilsBase.ParseBoolean(value);
			}
			StateButtonTool tool = this.GetTool("mnuSingleLine") as StateButtonTool;
			if (tool != null)
			{
				tool.Checked = _singleLineAfterParagraphs;
				tool.SharedProps.Visible = UserSingleLineSetting;
			}
		}
		#endregion
		#region CleanUp

		/// <summary>
		/// Disposes the designer container, which holds the context menu, the timer and the
		/// toolbars manager created with it.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion
		#region Windows Form Designer generated code
		
		/// <summary>
		/// Owns the components created with it in InitializeComponent.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// The design-mode HTML surface. Almost every public method goes through its Document.
		/// </summary>
		private System.Windows.Forms.WebBrowser webBrowser;
		private System.Windows.Forms.ToolStripButton toolStripButton1;
		private System.Windows.Forms.ToolStripButton toolStripButton2;
		private System.Windows.Forms.ToolStripMenuItem copyToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem pasteToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem pasteToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem cutToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem copyToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem pasteToolStripMenuItem2;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem cutToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem copyToolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem pasteToolStripMenuItem3;
        private System.Windows.Forms.ToolStripMenuItem deleteToolStripMenuItem;
        private System.Windows.Forms.Timer timer;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsManager ultraToolbarsManager;
        private System.Windows.Forms.Panel HtmlEditorCtrl_Fill_Panel;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _HtmlEditorCtrl_Toolbars_Dock_Area_Left;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _HtmlEditorCtrl_Toolbars_Dock_Area_Right;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _HtmlEditorCtrl_Toolbars_Dock_Area_Top;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _HtmlEditorCtrl_Toolbars_Dock_Area_Bottom;
        /// <summary>
        /// Docked in the same panel as the browser and hidden at first. ShowPlainTextEditor swaps
        /// between the two.
        /// </summary>
        private Infragistics.Win.UltraWinEditors.UltraTextEditor plainTextEditor;
        private System.Windows.Forms.ToolStripMenuItem insertFieldToolStripMenuItem;

		/// <summary>
		/// Builds two toolbars: "toolbarEmail" on row 1, and "MainMenu" on row 0 as the main menu
		/// bar. The shared tool definitions go into the manager, and each toolbar or menu adds
		/// instances by key, which is why several keys are created more than once. ToolClick,
		/// ToolValueChanged, the context menu clicks and Load are wired here. The font size list
		/// holds decimal values 1 to 7, which is why SetFontSize unboxes a decimal.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			Infragistics.Win.Appearance appearance14 = new Infragistics.Win.Appearance();
			UltraToolbar ultraToolbar1 = new UltraToolbar("toolbarEmail");
			ButtonTool buttonTool1 = new ButtonTool("mnuSaveToServer");
			ButtonTool buttonTool2 = new ButtonTool("mnuPrint");
			ButtonTool buttonTool3 = new ButtonTool("toolCut");
			ButtonTool buttonTool4 = new ButtonTool("toolCopy");
			ButtonTool buttonTool5 = new ButtonTool("toolPaste");
			ButtonTool buttonTool6 = new ButtonTool("toolUndo");
			ButtonTool buttonTool7 = new ButtonTool("toolRedo");
			FontListTool fontListTool1 = new FontListTool("toolFont");
			ComboBoxTool comboBoxTool1 = new ComboBoxTool("toolFontSize");
			PopupColorPickerTool popupColorPickerTool1 = new PopupColorPickerTool("toolForeColor");
			StateButtonTool stateButtonTool1 = new StateButtonTool("toolBold", "");
			StateButtonTool stateButtonTool2 = new StateButtonTool("toolItalic", "");
			StateButtonTool stateButtonTool3 = new StateButtonTool("toolUnderline", "");
			StateButtonTool stateButtonTool4 = new StateButtonTool("mnuLink", "");
			PopupMenuTool popupMenuTool1 = new PopupMenuTool("mnuPicturePopup");
			StateButtonTool stateButtonTool5 = new StateButtonTool("toolAlignLeft", "");
			StateButtonTool stateButtonTool6 = new StateButtonTool("toolCenter", "");
			StateButtonTool stateButtonTool7 = new StateButtonTool("toolAlignRight", "");
			ButtonTool buttonTool8 = new ButtonTool("toolNumbering");
			ButtonTool buttonTool9 = new ButtonTool("toolBullets");
			ButtonTool buttonTool10 = new ButtonTool("toolOutdent");
			ButtonTool buttonTool11 = new ButtonTool("toolIndent");
			UltraToolbar ultraToolbar2 = new UltraToolbar("MainMenu");
			PopupMenuTool popupMenuTool2 = new PopupMenuTool("mnuFile");
			PopupMenuTool popupMenuTool3 = new PopupMenuTool("mnuEdit");
			PopupMenuTool popupMenuTool4 = new PopupMenuTool("mnuView");
			PopupMenuTool popupMenuTool5 = new PopupMenuTool("mnuFormat");
			PopupMenuTool popupMenuTool6 = new PopupMenuTool("mnuInsert");
			ButtonTool buttonTool12 = new ButtonTool("toolCut");
			Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HtmlEditorCtrl));
			ButtonTool buttonTool13 = new ButtonTool("toolCopy");
			Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
			ButtonTool buttonTool14 = new ButtonTool("toolPaste");
			Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
			FontListTool fontListTool2 = new FontListTool("toolFont");
			ComboBoxTool comboBoxTool2 = new ComboBoxTool("toolFontSize");
			Infragistics.Win.ValueList valueList1 = new Infragistics.Win.ValueList(0);
			Infragistics.Win.ValueListItem valueListItem1 = new Infragistics.Win.ValueListItem();
			Infragistics.Win.ValueListItem valueListItem2 = new Infragistics.Win.ValueListItem();
			Infragistics.Win.ValueListItem valueListItem3 = new Infragistics.Win.ValueListItem();
			Infragistics.Win.ValueListItem valueListItem4 = new Infragistics.Win.ValueListItem();
			Infragistics.Win.ValueListItem valueListItem5 = new Infragistics.Win.ValueListItem();
			Infragistics.Win.ValueListItem valueListItem6 = new Infragistics.Win.ValueListItem();
			Infragistics.Win.ValueListItem valueListItem7 = new Infragistics.Win.ValueListItem();
			PopupColorPickerTool popupColorPickerTool2 = new PopupColorPickerTool("toolForeColor");
			StateButtonTool stateButtonTool8 = new StateButtonTool("toolBold", "");
			Infragistics.Win.Appearance appearance4 = new Infragistics.Win.Appearance();
			StateButtonTool stateButtonTool9 = new StateButtonTool("toolItalic", "");
			Infragistics.Win.Appearance appearance5 = new Infragistics.Win.Appearance();
			StateButtonTool stateButtonTool10 = new StateButtonTool("toolUnderline", "");
			Infragistics.Win.Appearance appearance6 = new Infragistics.Win.Appearance();
			StateButtonTool stateButtonTool11 = new StateButtonTool("toolAlignLeft", "");
			Infragistics.Win.Appearance appearance7 = new Infragistics.Win.Appearance();
			StateButtonTool stateButtonTool12 = new StateButtonTool("toolCenter", "");
			Infragistics.Win.Appearance appearance8 = new Infragistics.Win.Appearance();
			StateButtonTool stateButtonTool13 = new StateButtonTool("toolAlignRight", "");
			Infragistics.Win.Appearance appearance9 = new Infragistics.Win.Appearance();
			ButtonTool buttonTool15 = new ButtonTool("toolNumbering");
			Infragistics.Win.Appearance appearance10 = new Infragistics.Win.Appearance();
			ButtonTool buttonTool16 = new ButtonTool("toolBullets");
			Infragistics.Win.Appearance appearance11 = new Infragistics.Win.Appearance();
			ButtonTool buttonTool17 = new ButtonTool("toolOutdent");
			Infragistics.Win.Appearance appearance12 = new Infragistics.Win.Appearance();
			ButtonTool buttonTool18 = new ButtonTool("toolIndent");
			Infragistics.Win.Appearance appearance13 = new Infragistics.Win.Appearance();
			ButtonTool buttonTool19 = new ButtonTool("mnuSave");
			ButtonTool buttonTool20 = new ButtonTool("mnuPrint");
			Infragistics.Win.Appearance appearance15 = new Infragistics.Win.Appearance();
			ButtonTool buttonTool21 = new ButtonTool("toolUndo");
			Infragistics.Win.Appearance appearance16 = new Infragistics.Win.Appearance();
			ButtonTool buttonTool22 = new ButtonTool("toolRedo");
			Infragistics.Win.Appearance appearance17 = new Infragistics.Win.Appearance();
			StateButtonTool stateButtonTool14 = new StateButtonTool("mnuLink", "");
			Infragistics.Win.Appearance appearance18 = new Infragistics.Win.Appearance();
			ButtonTool buttonTool23 = new ButtonTool("mnuNew");
			ButtonTool buttonTool24 = new ButtonTool("mnuOpen");
			ButtonTool buttonTool25 = new ButtonTool("mnuSaveAs");
			ButtonTool buttonTool26 = new ButtonTool("mnuPrintPreview");
			ButtonTool buttonTool27 = new ButtonTool("mnuExit");
			PopupMenuTool popupMenuTool7 = new PopupMenuTool("mnuPicturePopup");
			Infragistics.Win.Appearance appearance19 = new Infragistics.Win.Appearance();
			ButtonTool buttonTool28 = new ButtonTool("mnuPictureFile");
			ButtonTool buttonTool29 = new ButtonTool("mnuPictureLinked");
			PopupMenuTool popupMenuTool8 = new PopupMenuTool("mnuEdit");
			ButtonTool buttonTool30 = new ButtonTool("toolUndo");
			ButtonTool buttonTool31 = new ButtonTool("toolRedo");
			ButtonTool buttonTool32 = new ButtonTool("toolCut");
			ButtonTool buttonTool33 = new ButtonTool("toolCopy");
			ButtonTool buttonTool34 = new ButtonTool("toolPaste");
			ButtonTool buttonTool35 = new ButtonTool("toolIndent");
			ButtonTool buttonTool36 = new ButtonTool("toolOutdent");
			PopupMenuTool popupMenuTool9 = new PopupMenuTool("mnuFormat");
			FontListTool fontListTool3 = new FontListTool("toolFont");
			ComboBoxTool comboBoxTool3 = new ComboBoxTool("toolFontSize");
			PopupColorPickerTool popupColorPickerTool3 = new PopupColorPickerTool("toolForeColor");
			StateButtonTool stateButtonTool15 = new StateButtonTool("toolBold", "");
			StateButtonTool stateButtonTool16 = new StateButtonTool("toolItalic", "");
			StateButtonTool stateButtonTool17 = new StateButtonTool("toolUnderline", "");
			StateButtonTool stateButtonTool18 = new StateButtonTool("toolAlignLeft", "");
			StateButtonTool stateButtonTool19 = new StateButtonTool("toolCenter", "");
			StateButtonTool stateButtonTool20 = new StateButtonTool("toolAlignRight", "");
			PopupMenuTool popupMenuTool10 = new PopupMenuTool("mnuFile");
			ButtonTool buttonTool37 = new ButtonTool("mnuNew");
			ButtonTool buttonTool38 = new ButtonTool("mnuOpenFromServer");
			ButtonTool buttonTool39 = new ButtonTool("mnuOpen");
			ButtonTool buttonTool40 = new ButtonTool("mnuSaveToServer");
			ButtonTool buttonTool41 = new ButtonTool("mnuSaveAsToServer");
			ButtonTool buttonTool42 = new ButtonTool("mnuSave");
			ButtonTool buttonTool43 = new ButtonTool("mnuSaveAs");
			ButtonTool buttonTool44 = new ButtonTool("mnuPrintPreview");
			ButtonTool buttonTool45 = new ButtonTool("mnuPrint");
			ButtonTool buttonTool46 = new ButtonTool("mnuProperties");
			ButtonTool buttonTool47 = new ButtonTool("mnuExit");
			PopupMenuTool popupMenuTool11 = new PopupMenuTool("mnuInsert");
			StateButtonTool stateButtonTool21 = new StateButtonTool("mnuLink", "");
			PopupMenuTool popupMenuTool12 = new PopupMenuTool("mnuPicturePopup");
			ButtonTool buttonTool48 = new ButtonTool("mnuField");
			PopupMenuTool popupMenuTool13 = new PopupMenuTool("mnuView");
			ButtonTool buttonTool49 = new ButtonTool("mnuViewSource");
			StateButtonTool stateButtonTool22 = new StateButtonTool("mnuSingleLine", "");
			ButtonTool buttonTool50 = new ButtonTool("mnuViewSource");
			ButtonTool buttonTool51 = new ButtonTool("tester");
			ButtonTool buttonTool52 = new ButtonTool("mnuField");
			ButtonTool buttonTool53 = new ButtonTool("mnuSaveToServer");
			Infragistics.Win.Appearance appearance20 = new Infragistics.Win.Appearance();
			ButtonTool buttonTool54 = new ButtonTool("mnuSaveAsToServer");
			ButtonTool buttonTool55 = new ButtonTool("mnuOpenFromServer");
			ButtonTool buttonTool56 = new ButtonTool("mnuProperties");
			Infragistics.Win.Appearance appearance21 = new Infragistics.Win.Appearance();
			ButtonTool buttonTool57 = new ButtonTool("mnuPictureFile");
			ButtonTool buttonTool58 = new ButtonTool("mnuPictureLinked");
			StateButtonTool stateButtonTool23 = new StateButtonTool("mnuSingleLine", "");
			this.toolStripButton2 = new System.Windows.Forms.ToolStripButton();
			this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
			this.cutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.copyToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
			this.pasteToolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
			this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.pasteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.pasteToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
			this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.cutToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
			this.copyToolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
			this.pasteToolStripMenuItem3 = new System.Windows.Forms.ToolStripMenuItem();
			this.deleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.insertFieldToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.timer = new System.Windows.Forms.Timer(this.components);
			this.HtmlEditorCtrl_Fill_Panel = new System.Windows.Forms.Panel();
			this.plainTextEditor = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
			this.webBrowser = new System.Windows.Forms.WebBrowser();
			this._HtmlEditorCtrl_Toolbars_Dock_Area_Left = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
			this.ultraToolbarsManager = new Infragistics.Win.UltraWinToolbars.UltraToolbarsManager(this.components);
			this._HtmlEditorCtrl_Toolbars_Dock_Area_Right = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
			this._HtmlEditorCtrl_Toolbars_Dock_Area_Top = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
			this._HtmlEditorCtrl_Toolbars_Dock_Area_Bottom = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
			this.contextMenuStrip.SuspendLayout();
			this.HtmlEditorCtrl_Fill_Panel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.plainTextEditor)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ultraToolbarsManager)).BeginInit();
			this.SuspendLayout();
			// 
			// toolStripButton2
			// 
			this.toolStripButton2.Name = "toolStripButton2";
			this.toolStripButton2.Size = new System.Drawing.Size(23, 23);
			// 
			// toolStripButton1
			// 
			this.toolStripButton1.Name = "toolStripButton1";
			this.toolStripButton1.Size = new System.Drawing.Size(23, 23);
			// 
			// cutToolStripMenuItem
			// 
			this.cutToolStripMenuItem.Name = "cutToolStripMenuItem";
			this.cutToolStripMenuItem.Size = new System.Drawing.Size(32, 19);
			// 
			// copyToolStripMenuItem1
			// 
			this.copyToolStripMenuItem1.Name = "copyToolStripMenuItem1";
			this.copyToolStripMenuItem1.Size = new System.Drawing.Size(32, 19);
			// 
			// pasteToolStripMenuItem2
			// 
			this.pasteToolStripMenuItem2.Name = "pasteToolStripMenuItem2";
			this.pasteToolStripMenuItem2.Size = new System.Drawing.Size(32, 19);
			// 
			// copyToolStripMenuItem
			// 
			this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
			this.copyToolStripMenuItem.Size = new System.Drawing.Size(32, 19);
			// 
			// pasteToolStripMenuItem
			// 
			this.pasteToolStripMenuItem.Name = "pasteToolStripMenuItem";
			this.pasteToolStripMenuItem.Size = new System.Drawing.Size(32, 19);
			// 
			// pasteToolStripMenuItem1
			// 
			this.pasteToolStripMenuItem1.Name = "pasteToolStripMenuItem1";
			this.pasteToolStripMenuItem1.Size = new System.Drawing.Size(32, 19);
			this.pasteToolStripMenuItem1.Text = "Paste";
			// 
			// contextMenuStrip
			// 
			this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.cutToolStripMenuItem1,
				this.copyToolStripMenuItem2,
				this.pasteToolStripMenuItem3,
				this.deleteToolStripMenuItem,
				this.insertFieldToolStripMenuItem});
			this.contextMenuStrip.Name = "contextMenuStrip1";
			this.contextMenuStrip.Size = new System.Drawing.Size(141, 114);
			this.contextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip_Opening);
			// 
			// cutToolStripMenuItem1
			// 
			this.cutToolStripMenuItem1.Name = "cutToolStripMenuItem1";
			this.cutToolStripMenuItem1.Size = new System.Drawing.Size(140, 22);
			this.cutToolStripMenuItem1.Text = "Cut";
			this.cutToolStripMenuItem1.Click += new System.EventHandler(this.OnContextMnuCut);
			// 
			// copyToolStripMenuItem2
			// 
			this.copyToolStripMenuItem2.Name = "copyToolStripMenuItem2";
			this.copyToolStripMenuItem2.Size = new System.Drawing.Size(140, 22);
			this.copyToolStripMenuItem2.Text = "Copy";
			this.copyToolStripMenuItem2.Click += new System.EventHandler(this.OnContextMnuCopy);
			// 
			// pasteToolStripMenuItem3
			// 
			this.pasteToolStripMenuItem3.Name = "pasteToolStripMenuItem3";
			this.pasteToolStripMenuItem3.Size = new System.Drawing.Size(140, 22);
			this.pasteToolStripMenuItem3.Text = "Paste";
			this.pasteToolStripMenuItem3.Click += new System.EventHandler(this.OnContextMnuPaste);
			// 
			// deleteToolStripMenuItem
			// 
			this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
			this.deleteToolStripMenuItem.Size = new System.Drawing.Size(140, 22);
			this.deleteToolStripMenuItem.Text = "Delete";
			this.deleteToolStripMenuItem.Click += new System.EventHandler(this.OnContextMnuDelete);
			// 
			// insertFieldToolStripMenuItem
			// 
			this.insertFieldToolStripMenuItem.Name = "insertFieldToolStripMenuItem";
			this.insertFieldToolStripMenuItem.Size = new System.Drawing.Size(140, 22);
			this.insertFieldToolStripMenuItem.Text = "Insert Field...";
			this.insertFieldToolStripMenuItem.Click += new System.EventHandler(this.OnContextMnuInsertField);
			// 
			// HtmlEditorCtrl_Fill_Panel
			// 
			this.HtmlEditorCtrl_Fill_Panel.Controls.Add(this.plainTextEditor);
			this.HtmlEditorCtrl_Fill_Panel.Controls.Add(this.webBrowser);
			this.HtmlEditorCtrl_Fill_Panel.Cursor = System.Windows.Forms.Cursors.Default;
			this.HtmlEditorCtrl_Fill_Panel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.HtmlEditorCtrl_Fill_Panel.Location = new System.Drawing.Point(0, 50);
			this.HtmlEditorCtrl_Fill_Panel.Name = "HtmlEditorCtrl_Fill_Panel";
			this.HtmlEditorCtrl_Fill_Panel.Size = new System.Drawing.Size(627, 100);
			this.HtmlEditorCtrl_Fill_Panel.TabIndex = 1;
			// 
			// plainTextEditor
			// 
			this.plainTextEditor.AcceptsReturn = true;
			this.plainTextEditor.AlwaysInEditMode = true;
			appearance14.BackColor = System.Drawing.SystemColors.Window;
			this.plainTextEditor.Appearance = appearance14;
			this.plainTextEditor.BackColor = System.Drawing.SystemColors.Window;
			this.plainTextEditor.Dock = System.Windows.Forms.DockStyle.Fill;
			this.plainTextEditor.Font = new System.Drawing.Font("Courier New", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.plainTextEditor.Location = new System.Drawing.Point(0, 0);
			this.plainTextEditor.Multiline = true;
			this.plainTextEditor.Name = "plainTextEditor";
			this.plainTextEditor.Scrollbars = System.Windows.Forms.ScrollBars.Vertical;
			this.plainTextEditor.Size = new System.Drawing.Size(627, 100);
			this.plainTextEditor.TabIndex = 10;
			this.plainTextEditor.Visible = false;
			// 
			// webBrowser
			// 
			this.webBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
			this.webBrowser.Location = new System.Drawing.Point(0, 0);
			this.webBrowser.MinimumSize = new System.Drawing.Size(20, 20);
			this.webBrowser.Name = "webBrowser";
			this.webBrowser.Size = new System.Drawing.Size(627, 100);
			this.webBrowser.TabIndex = 2;
			// 
			// _HtmlEditorCtrl_Toolbars_Dock_Area_Left
			// 
			this._HtmlEditorCtrl_Toolbars_Dock_Area_Left.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
			this._HtmlEditorCtrl_Toolbars_Dock_Area_Left.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(158)))), ((int)(((byte)(190)))), ((int)(((byte)(245)))));
			this._HtmlEditorCtrl_Toolbars_Dock_Area_Left.DockedPosition = DockedPosition.Left;
			this._HtmlEditorCtrl_Toolbars_Dock_Area_Left.ForeColor = System.Drawing.SystemColors.ControlText;
			this._HtmlEditorCtrl_Toolbars_Dock_Area_Left.Location = new System.Drawing.Point(0, 50);
			this._HtmlEditorCtrl_Toolbars_Dock_Area_Left.Name = "_HtmlEditorCtrl_Toolbars_Dock_Area_Left";
			this._HtmlEditorCtrl_Toolbars_Dock_Area_Left.Size = new System.Drawing.Size(0, 100);
			this._HtmlEditorCtrl_Toolbars_Dock_Area_Left.ToolbarsManager = this.ultraToolbarsManager;
			// 
			// ultraToolbarsManager
			// 
			this.ultraToolbarsManager.AlwaysShowMenusExpanded = Infragistics.Win.DefaultableBoolean.True;
			this.ultraToolbarsManager.DesignerFlags = 1;
			this.ultraToolbarsManager.DockWithinContainer = this;
			this.ultraToolbarsManager.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.ultraToolbarsManager.LockToolbars = true;
			this.ultraToolbarsManager.RuntimeCustomizationOptions = RuntimeCustomizationOptions.None;
			this.ultraToolbarsManager.ShowFullMenusDelay = 500;
			this.ultraToolbarsManager.ShowQuickCustomizeButton = false;
			this.ultraToolbarsManager.Style = ToolbarStyle.Office2003;
			this.ultraToolbarsManager.ToolClick += new ToolClickEventHandler(this.OnToolClick);
			this.ultraToolbarsManager.ToolValueChanged += new ToolEventHandler(this.OnToolValueChanged);
			ultraToolbar1.DockedColumn = 0;
			ultraToolbar1.DockedRow = 1;
			ultraToolbar1.FloatingLocation = new System.Drawing.Point(66, 298);
			ultraToolbar1.FloatingSize = new System.Drawing.Size(487, 46);
			buttonTool3.InstanceProps.IsFirstInGroup = true;
			buttonTool6.InstanceProps.IsFirstInGroup = true;
			comboBoxTool1.InstanceProps.Width = 45;
			stateButtonTool1.InstanceProps.IsFirstInGroup = true;
			stateButtonTool4.InstanceProps.IsFirstInGroup = true;
			popupMenuTool1.InstanceProps.DisplayStyle = ToolDisplayStyle.ImageAndText;
			stateButtonTool5.InstanceProps.IsFirstInGroup = true;
			buttonTool8.InstanceProps.IsFirstInGroup = true;
			ultraToolbar1.NonInheritedTools.AddRange(new ToolBase[] {
				buttonTool1,
				buttonTool2,
				buttonTool3,
				buttonTool4,
				buttonTool5,
				buttonTool6,
				buttonTool7,
				fontListTool1,
				comboBoxTool1,
				popupColorPickerTool1,
				stateButtonTool1,
				stateButtonTool2,
				stateButtonTool3,
				stateButtonTool4,
				popupMenuTool1,
				stateButtonTool5,
				stateButtonTool6,
				stateButtonTool7,
				buttonTool8,
				buttonTool9,
				buttonTool10,
				buttonTool11});
			ultraToolbar1.Settings.FillEntireRow = Infragistics.Win.DefaultableBoolean.True;
			ultraToolbar1.Text = "toolbarEmail";
			ultraToolbar2.DockedColumn = 0;
			ultraToolbar2.DockedRow = 0;
			ultraToolbar2.IsMainMenuBar = true;
			ultraToolbar2.NonInheritedTools.AddRange(new ToolBase[] {
				popupMenuTool2,
				popupMenuTool3,
				popupMenuTool4,
				popupMenuTool5,
				popupMenuTool6});
			ultraToolbar2.Text = "MainMenu";
			this.ultraToolbarsManager.Toolbars.AddRange(new UltraToolbar[] {
				ultraToolbar1,
				ultraToolbar2});
			appearance1.Image = resources.GetObject("appearance1.Image");
			buttonTool12.SharedProps.AppearancesSmall.Appearance = appearance1;
			buttonTool12.SharedProps.Caption = "Cut";
			buttonTool12.SharedProps.Category = "Edit";
			appearance2.Image = resources.GetObject("appearance2.Image");
			buttonTool13.SharedProps.AppearancesSmall.Appearance = appearance2;
			buttonTool13.SharedProps.Caption = "Copy";
			buttonTool13.SharedProps.Category = "Edit";
			appearance3.Image = resources.GetObject("appearance3.Image");
			buttonTool14.SharedProps.AppearancesSmall.Appearance = appearance3;
			buttonTool14.SharedProps.Caption = "Paste";
			buttonTool14.SharedProps.Category = "Edit";
			fontListTool2.SharedProps.Caption = "Font";
			fontListTool2.SharedProps.Category = "Format";
			fontListTool2.Text = "Arial";
			comboBoxTool2.SharedProps.Caption = "Font Size";
			comboBoxTool2.SharedProps.Category = "Format";
			comboBoxTool2.SharedProps.Width = 40;
			comboBoxTool2.Text = "2";
			valueListItem1.DataValue = new decimal(new int[] { 1, 0, 0, 0 });
			valueListItem1.DisplayText = "1";
			valueListItem2.DataValue = new decimal(new int[] { 2, 0, 0, 0 });
			valueListItem2.DisplayText = "2";
			valueListItem3.DataValue = new decimal(new int[] { 3, 0, 0, 0 });
			valueListItem3.DisplayText = "3";
			valueListItem4.DataValue = new decimal(new int[] { 4, 0, 0, 0 });
			valueListItem4.DisplayText = "4";
			valueListItem5.DataValue = new decimal(new int[] { 5, 0, 0, 0 });
			valueListItem5.DisplayText = "5";
			valueListItem6.DataValue = new decimal(new int[] { 6, 0, 0, 0 });
			valueListItem6.DisplayText = "6";
			valueListItem7.DataValue = new decimal(new int[] { 7, 0, 0, 0 });
			valueListItem7.DisplayText = "7";
			valueList1.ValueListItems.AddRange(new Infragistics.Win.ValueListItem[] {
				valueListItem1,
				valueListItem2,
				valueListItem3,
				valueListItem4,
				valueListItem5,
				valueListItem6,
				valueListItem7});
			comboBoxTool2.ValueList = valueList1;
			popupColorPickerTool2.SharedProps.Caption = "Font Color";
			popupColorPickerTool2.SharedProps.Category = "Format";
			appearance4.Image = resources.GetObject("appearance4.Image");
			stateButtonTool8.SharedProps.AppearancesSmall.Appearance = appearance4;
			stateButtonTool8.SharedProps.Caption = "Bold";
			stateButtonTool8.SharedProps.Category = "Format";
			appearance5.Image = resources.GetObject("appearance5.Image");
			stateButtonTool9.SharedProps.AppearancesSmall.Appearance = appearance5;
			stateButtonTool9.SharedProps.Caption = "Italic";
			stateButtonTool9.SharedProps.Category = "Format";
			appearance6.Image = resources.GetObject("appearance6.Image");
			stateButtonTool10.SharedProps.AppearancesSmall.Appearance = appearance6;
			stateButtonTool10.SharedProps.Caption = "Underline";
			stateButtonTool10.SharedProps.Category = "Format";
			appearance7.Image = resources.GetObject("appearance7.Image");
			stateButtonTool11.SharedProps.AppearancesSmall.Appearance = appearance7;
			stateButtonTool11.SharedProps.Caption = "Align Left";
			stateButtonTool11.SharedProps.Category = "Format";
			appearance8.Image = resources.GetObject("appearance8.Image");
			stateButtonTool12.SharedProps.AppearancesSmall.Appearance = appearance8;
			stateButtonTool12.SharedProps.Caption = "Center";
			stateButtonTool12.SharedProps.Category = "Format";
			appearance9.Image = resources.GetObject("appearance9.Image");
			stateButtonTool13.SharedProps.AppearancesSmall.Appearance = appearance9;
			stateButtonTool13.SharedProps.Caption = "Align Right";
			stateButtonTool13.SharedProps.Category = "Format";
			appearance10.Image = resources.GetObject("appearance10.Image");
			buttonTool15.SharedProps.AppearancesSmall.Appearance = appearance10;
			buttonTool15.SharedProps.Caption = "Numbering";
			buttonTool15.SharedProps.Category = "Format";
			buttonTool15.SharedProps.Visible = false;
			appearance11.Image = resources.GetObject("appearance11.Image");
			buttonTool16.SharedProps.AppearancesSmall.Appearance = appearance11;
			buttonTool16.SharedProps.Caption = "Bullets";
			buttonTool16.SharedProps.Category = "Format";
			buttonTool16.SharedProps.Visible = false;
			appearance12.Image = resources.GetObject("appearance12.Image");
			buttonTool17.SharedProps.AppearancesSmall.Appearance = appearance12;
			buttonTool17.SharedProps.Caption = "Decrease Indent";
			buttonTool17.SharedProps.Category = "Edit";
			appearance13.Image = resources.GetObject("appearance13.Image");
			buttonTool18.SharedProps.AppearancesSmall.Appearance = appearance13;
			buttonTool18.SharedProps.Caption = "Increase Indent";
			buttonTool18.SharedProps.Category = "Edit";
			buttonTool19.SharedProps.Caption = "Save to File";
			buttonTool19.SharedProps.Category = "File";
			appearance15.Image = resources.GetObject("appearance15.Image");
			buttonTool20.SharedProps.AppearancesSmall.Appearance = appearance15;
			buttonTool20.SharedProps.Caption = "Print";
			buttonTool20.SharedProps.Category = "File";
			appearance16.Image = resources.GetObject("appearance16.Image");
			buttonTool21.SharedProps.AppearancesSmall.Appearance = appearance16;
			buttonTool21.SharedProps.Caption = "Undo";
			buttonTool21.SharedProps.Category = "Edit";
			appearance17.Image = resources.GetObject("appearance17.Image");
			buttonTool22.SharedProps.AppearancesSmall.Appearance = appearance17;
			buttonTool22.SharedProps.Caption = "Redo";
			buttonTool22.SharedProps.Category = "Edit";
			appearance18.Image = resources.GetObject("appearance18.Image");
			stateButtonTool14.SharedProps.AppearancesSmall.Appearance = appearance18;
			stateButtonTool14.SharedProps.Caption = "Hyperlink...";
			stateButtonTool14.SharedProps.Category = "Insert";
			stateButtonTool14.SharedProps.Shortcut = System.Windows.Forms.Shortcut.CtrlK;
			buttonTool23.SharedProps.Caption = "New";
			buttonTool23.SharedProps.Category = "File";
			buttonTool24.SharedProps.Caption = "Open from File...";
			buttonTool24.SharedProps.Category = "File";
			buttonTool25.SharedProps.Caption = "Save to File As...";
			buttonTool25.SharedProps.Category = "File";
			buttonTool26.SharedProps.Caption = "Print Preview";
			buttonTool26.SharedProps.Category = "File";
			buttonTool27.SharedProps.Caption = "Exit";
			buttonTool27.SharedProps.Category = "File";
			appearance19.Image = resources.GetObject("appearance19.Image");
			popupMenuTool7.SharedProps.AppearancesSmall.Appearance = appearance19;
			popupMenuTool7.SharedProps.Caption = "Picture";
			popupMenuTool7.SharedProps.Category = "Insert";
			popupMenuTool7.Tools.AddRange(new ToolBase[] {
				buttonTool28,
				buttonTool29});
			popupMenuTool8.SharedProps.Caption = "Edit";
			popupMenuTool8.SharedProps.Category = "Edit";
			buttonTool32.InstanceProps.IsFirstInGroup = true;
			buttonTool35.InstanceProps.IsFirstInGroup = true;
			popupMenuTool8.Tools.AddRange(new ToolBase[] {
				buttonTool30,
				buttonTool31,
				buttonTool32,
				buttonTool33,
				buttonTool34,
				buttonTool35,
				buttonTool36});
			popupMenuTool9.SharedProps.Caption = "Format";
			popupMenuTool9.SharedProps.Category = "Format";
			stateButtonTool15.InstanceProps.IsFirstInGroup = true;
			stateButtonTool18.InstanceProps.IsFirstInGroup = true;
			popupMenuTool9.Tools.AddRange(new ToolBase[] {
				fontListTool3,
				comboBoxTool3,
				popupColorPickerTool3,
				stateButtonTool15,
				stateButtonTool16,
				stateButtonTool17,
				stateButtonTool18,
				stateButtonTool19,
				stateButtonTool20});
			popupMenuTool10.SharedProps.Caption = "File";
			popupMenuTool10.SharedProps.Category = "File";
			buttonTool40.InstanceProps.IsFirstInGroup = true;
			buttonTool42.InstanceProps.IsFirstInGroup = true;
			buttonTool44.InstanceProps.IsFirstInGroup = true;
			buttonTool46.InstanceProps.IsFirstInGroup = true;
			popupMenuTool10.Tools.AddRange(new ToolBase[] {
				buttonTool37,
				buttonTool38,
				buttonTool39,
				buttonTool40,
				buttonTool41,
				buttonTool42,
				buttonTool43,
				buttonTool44,
				buttonTool45,
				buttonTool46,
				buttonTool47});
			popupMenuTool11.SharedProps.Caption = "Insert";
			popupMenuTool11.SharedProps.Category = "Insert";
			popupMenuTool11.Tools.AddRange(new ToolBase[] {
				stateButtonTool21,
				popupMenuTool12,
				buttonTool48});
			popupMenuTool13.SharedProps.Caption = "View";
			popupMenuTool13.SharedProps.Category = "View";
			popupMenuTool13.Tools.AddRange(new ToolBase[] {
				buttonTool49,
				stateButtonTool22});
			buttonTool50.SharedProps.Caption = "Source";
			buttonTool50.SharedProps.Category = "View";
			buttonTool51.SharedProps.Caption = "tester";
			buttonTool52.SharedProps.Caption = "Field...";
			buttonTool52.SharedProps.Shortcut = System.Windows.Forms.Shortcut.CtrlF9;
			appearance20.Image = MesaUI.Properties.Resources.Save;
			buttonTool53.SharedProps.AppearancesSmall.Appearance = appearance20;
			buttonTool53.SharedProps.Caption = "Save";
			buttonTool53.SharedProps.Category = "File";
			buttonTool53.SharedProps.Shortcut = System.Windows.Forms.Shortcut.CtrlS;
			buttonTool54.SharedProps.Caption = "Save As...";
			buttonTool54.SharedProps.Category = "File";
			buttonTool55.SharedProps.Caption = "Open";
			buttonTool55.SharedProps.Category = "File";
			appearance21.Image = MesaUI.Properties.Resources.Properties;
			buttonTool56.SharedProps.AppearancesSmall.Appearance = appearance21;
			buttonTool56.SharedProps.Caption = "Properties...";
			buttonTool56.SharedProps.Category = "File";
			buttonTool57.SharedProps.Caption = "From File...";
			buttonTool57.SharedProps.Category = "Insert";
			buttonTool58.SharedProps.Caption = "Linked Image...";
			buttonTool58.SharedProps.Category = "Insert";
			stateButtonTool23.SharedProps.Caption = "Single Line";
			stateButtonTool23.SharedProps.Category = "View";
			this.ultraToolbarsManager.Tools.AddRange(new ToolBase[] {
				buttonTool12,
				buttonTool13,
				buttonTool14,
				fontListTool2,
				comboBoxTool2,
				popupColorPickerTool2,
				stateButtonTool8,
				stateButtonTool9,
				stateButtonTool10,
				stateButtonTool11,
				stateButtonTool12,
				stateButtonTool13,
				buttonTool15,
				buttonTool16,
				buttonTool17,
				buttonTool18,
				buttonTool19,
				buttonTool20,
				buttonTool21,
				buttonTool22,
				stateButtonTool14,
				buttonTool23,
				buttonTool24,
				buttonTool25,
				buttonTool26,
				buttonTool27,
				popupMenuTool7,
				popupMenuTool8,
				popupMenuTool9,
				popupMenuTool10,
				popupMenuTool11,
				popupMenuTool13,
				buttonTool50,
				buttonTool51,
				buttonTool52,
				buttonTool53,
				buttonTool54,
				buttonTool55,
				buttonTool56,
				buttonTool57,
				buttonTool58,
				stateButtonTool23});
			// 
			// _HtmlEditorCtrl_Toolbars_Dock_Area_Right
			// 
			this._HtmlEditorCtrl_Toolbars_Dock_Area_Right.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
			this._HtmlEditorCtrl_Toolbars_Dock_Area_Right.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(158)))), ((int)(((byte)(190)))), ((int)(((byte)(245)))));
			this._HtmlEditorCtrl_Toolbars_Dock_Area_Right.DockedPosition = DockedPosition.Right;
			this._HtmlEditorCtrl_Toolbars_Dock_Area_Right.ForeColor = System.Drawing.SystemColors.ControlText;
			this._HtmlEditorCtrl_Toolbars_Dock_Area_Right.Location = new System.Drawing.Point(627, 50);
			this._HtmlEditorCtrl_Toolbars_Dock_Area_Right.Name = "_HtmlEditorCtrl_Toolbars_Dock_Area_Right";
			this._HtmlEditorCtrl_Toolbars_Dock_Area_Right.Size = new System.Drawing.Size(0, 100);
			this._HtmlEditorCtrl_Toolbars_Dock_Area_Right.ToolbarsManager = this.ultraToolbarsManager;
			// 
			// _HtmlEditorCtrl_Toolbars_Dock_Area_Top
			// 
			this._HtmlEditorCtrl_Toolbars_Dock_Area_Top.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
			this._HtmlEditorCtrl_Toolbars_Dock_Area_Top.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(158)))), ((int)(((byte)(190)))), ((int)(((byte)(245)))));
			this._HtmlEditorCtrl_Toolbars_Dock_Area_Top.DockedPosition = DockedPosition.Top;
			this._HtmlEditorCtrl_Toolbars_Dock_Area_Top.ForeColor = System.Drawing.SystemColors.ControlText;
			this._HtmlEditorCtrl_Toolbars_Dock_Area_Top.Location = new System.Drawing.Point(0, 0);
			this._HtmlEditorCtrl_Toolbars_Dock_Area_Top.Name = "_HtmlEditorCtrl_Toolbars_Dock_Area_Top";
			this._HtmlEditorCtrl_Toolbars_Dock_Area_Top.Size = new System.Drawing.Size(627, 50);
			this._HtmlEditorCtrl_Toolbars_Dock_Area_Top.ToolbarsManager = this.ultraToolbarsManager;
			// 
			// _HtmlEditorCtrl_Toolbars_Dock_Area_Bottom
			// 
			this._HtmlEditorCtrl_Toolbars_Dock_Area_Bottom.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
			this._HtmlEditorCtrl_Toolbars_Dock_Area_Bottom.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(158)))), ((int)(((byte)(190)))), ((int)(((byte)(245)))));
			this._HtmlEditorCtrl_Toolbars_Dock_Area_Bottom.DockedPosition = DockedPosition.Bottom;
			this._HtmlEditorCtrl_Toolbars_Dock_Area_Bottom.ForeColor = System.Drawing.SystemColors.ControlText;
			this._HtmlEditorCtrl_Toolbars_Dock_Area_Bottom.Location = new System.Drawing.Point(0, 150);
			this._HtmlEditorCtrl_Toolbars_Dock_Area_Bottom.Name = "_HtmlEditorCtrl_Toolbars_Dock_Area_Bottom";
			this._HtmlEditorCtrl_Toolbars_Dock_Area_Bottom.Size = new System.Drawing.Size(627, 0);
			this._HtmlEditorCtrl_Toolbars_Dock_Area_Bottom.ToolbarsManager = this.ultraToolbarsManager;
			// 
			// HtmlEditorCtrl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.HtmlEditorCtrl_Fill_Panel);
			this.Controls.Add(this._HtmlEditorCtrl_Toolbars_Dock_Area_Left);
			this.Controls.Add(this._HtmlEditorCtrl_Toolbars_Dock_Area_Right);
			this.Controls.Add(this._HtmlEditorCtrl_Toolbars_Dock_Area_Top);
			this.Controls.Add(this._HtmlEditorCtrl_Toolbars_Dock_Area_Bottom);
			this.Name = "HtmlEditorCtrl";
			this.Size = new System.Drawing.Size(627, 150);
			this.Load += new System.EventHandler(this.OnLoad);
			this.contextMenuStrip.ResumeLayout(false);
			this.HtmlEditorCtrl_Fill_Panel.ResumeLayout(false);
			this.HtmlEditorCtrl_Fill_Panel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.plainTextEditor)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ultraToolbarsManager)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion
        
    }
}
