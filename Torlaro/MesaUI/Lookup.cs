/*
 * Provides a pop-up dialog for choosing one object of a single type and assigning it to a
 * LookupCtrl. Typing fetches autocomplete suggestions, and Go or Return builds search conditions.
 * A background worker asks the request manager to run a stored query, and the tabular view loads
 * the server-side result set id it returns. A second worker frees that result set when the dialog
 * closes, and a flag defers the release while a load is still running. A "from linked" toggle,
 * saved per field under a registry key, swaps the typed search for items related to the object
 * passed in. OK, or a newly created object, goes through SaveAndClose, which checks for a circular
 * reference before assigning.
 */
#region Using directives

using Models;

using CBPresenter;

using Domain;

using FindObject;

using Infragistics.Win;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinEditors;
using Infragistics.Win.UltraWinToolbars;

using Infralution.Controls.VirtualTree;

using Mesa;

using MesaApi;

using MesaUtilities;

using SolvoTro;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

#endregion // Using directives

namespace MesaUI
{
	public class Lookup : Form
	{
		/// <summary>
		/// Shared request manager, used here for schema lookups, server registry reads and running
		/// the stored query.
		/// </summary>
		Domain.CBRestRequestManager _requestManager = MesaApi.OutlookRequestManager.Instance;
		LookupCtrl _lookupCtrl = null;
		bool _changesMade = false;
		Mesa.MesaApiUi _mesaApiUi = null;
		FindObject.FindObject _findobject = null;
		int _objectType = (int)ObjectTypes.UNSET;
		Guid _objectID = Guid.Empty;
		/// <summary>
		/// Built in the constructor from the field id with commas, brackets removed; names the
		/// per-field "RelatedTo" setting.
		/// </summary>
		string _registryKey;
		/// <summary>
		/// Runs DoLoadData off the UI thread; the constructor replaces this instance with one wired
		/// to DoLoadData and OnLoadDataCompleted.
		/// </summary>
		private BackgroundWorker _workerLoadData = new BackgroundWorker();
		/// <summary>
		/// Runs ClearResultSet off the UI thread when the dialog closes or after a deferred load
		/// finishes.
		/// </summary>
		private BackgroundWorker _workerClearResults = new BackgroundWorker();
		/// <summary>
		/// Set while a child dialog is open, so that losing activation to it does not close this
		/// form in WndProc.
		/// </summary>
		bool _skipAutoClose = false;
		private MRUFormPosition _mruSize;
		/// <summary>
		/// Non-empty only in linked mode; DoLoadData then skips the query and the view loads items
		/// related to this id.
		/// </summary>
		private Guid _relatedTo;
		/// <summary>
		/// Set by OnClosing when a worker is busy; OnLoadDataCompleted then releases the result set
		/// instead of displaying it.
		/// </summary>
		private bool _scheduleClearResults = false;

		private System.ComponentModel.IContainer components = null;
		private Infragistics.Win.Misc.UltraButton btnCancel;
		private Infragistics.Win.Misc.UltraButton btnOk;
		private Infragistics.Win.Misc.UltraButton btnNew;
		private TabularViewBaseSlim tabularView;
		private System.Windows.Forms.ToolStrip toolStrip;
		private System.Windows.Forms.ToolStripButton tsbRefresh;
		private System.Windows.Forms.ToolStripButton tsbChooseCols;
		private System.Windows.Forms.ToolStripLabel toolStripLabelRowCount;
		private System.Windows.Forms.ToolStripButton tsbSelectAll;
		private System.Windows.Forms.ToolStripButton tsbUnselectAll;
		private System.Windows.Forms.ToolStripLabel toolStripLabelCount;
		private System.Windows.Forms.Panel panelTop;
		private System.Windows.Forms.Button btnGo;
		private Infragistics.Win.UltraWinEditors.UltraComboEditor tbxSearch;
		private System.Windows.Forms.Label lblSearch;
		private ToolStripButton tsbFromLinked;

		public Lookup(Mesa.MesaApiUi mesaApiUi, Guid objectID, LookupCtrl lookupCtrl)
		{
			InitializeComponent();
			_lookupCtrl = lookupCtrl;
			_objectType = lookupCtrl.LookupType;
			_objectID = objectID;
			_mesaApiUi = mesaApiUi;
			
			btnNew.Visible = _objectType != (int)ObjectTypes.USER;

			StringBuilder sb = new StringBuilder();
			sb.AppendFormat("Lookup_{0}", _lookupCtrl.FieldId);
			// Example: the text "Lookup_[a,b]" becomes "Lookup_a_b". MRUFormPosition below
			// receives the same prefix without this cleanup.
			_registryKey = sb.ToString().Replace(",", "_").Replace("[", "").Replace("]", "");
			SchemaItem schemaItem = _requestManager.ItemGetFromFieldId(lookupCtrl.FieldId);
			if (schemaItem != null)
			{
				base.Text = schemaItem.Label;
			}
			
			_findobject = new FindObject.FindObject(_objectType, _mesaApiUi);

			toolStrip.Renderer = new CBToolStripRenderer();

			// Overrides the designer values (multi-select, summary view), because GetSelectedItem
			// yields a value only when exactly one row is selected.
			tabularView.AllowMultiSelect = false;
			tabularView.ShowScrollHint = true;
			tabularView.RowDoubleClick += OnTabularViewRowDoubleClick;
			tabularView.ViewType = Mesa.MesaApi.TabularViewType.MAXIMUMDATA;
			_workerLoadData = new BackgroundWorker();
			_workerLoadData.DoWork += DoLoadData;
			_workerLoadData.RunWorkerCompleted += OnLoadDataCompleted;

			_workerClearResults = new BackgroundWorker();
			_workerClearResults.DoWork += DoWorkClearResults;

			_mruSize = new MRUFormPosition(this, string.Format("Lookup_{0}", _lookupCtrl.FieldId));

			// Refresh and column choice stay disabled until OnLoadCompleted or linked mode enables
			// them.
			toolStrip.Enabled = true;
			tsbRefresh.Enabled = false;
			tsbChooseCols.Enabled = false;
		}

		public event EventHandler RowDoubleClicked;

		public bool AllowFromLinked
		{
			get
			{
				return tsbFromLinked.Visible;
			}
			set
			{
				tsbFromLinked.Visible = value;
			}
		}

		public int ObjectType
		{
			get { return _objectType; }
		}

		public bool ChangesMade
		{
			get{return _changesMade;}
		}

		private void OnTabularViewRowDoubleClick(object sender, EventArgs e)
		{
			if(RowDoubleClicked != null)
			{
				// Posts the event rather than raising it inline, so handlers run after the grid
				// finishes its double-click processing; the form is passed as sender.
				this.BeginInvoke(RowDoubleClicked,this, e);
			}
		}

		private void DoWorkClearResults(object sender, DoWorkEventArgs e)
		{
			ClearResultSet();
		}

		/// <summary>
		/// Holds user's selction
		/// </summary>
		public NameGuidType Selected
		{
			get
			{
				return this.GetSelectedItem();
			}
		}

		protected override CreateParams CreateParams
		{
			get 
			{
				CreateParams cp = base.CreateParams; 
				//Drop shadow
				cp.ClassStyle = cp.ClassStyle | 0x20000;
				return cp;
			}
		}

		protected override void WndProc(ref Message m)
		{
			switch (m.Msg)
			{
				// A WParam of zero means the form is losing activation. The lookup then closes
				// like a pop-up unless a child dialog has set _skipAutoClose.
				case 0x0086: //WM_NCACTIVATE:
					if ((long)m.WParam == 0 && !_skipAutoClose)
					{
						Close();
					}
					else
						base.WndProc(ref m);
					break;
				default:
					base.WndProc(ref m);
					break;
			}
		}

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			// Alt+S moves focus to the search box and consumes the key.
			if (keyData == (Keys.S | Keys.Alt))
			{
				tbxSearch.Focus();
				return true;
			}
			return base.ProcessCmdKey(ref msg, keyData);
		}

		protected override void OnResize(EventArgs e)
		{
			Invalidate();
			base.OnResize (e);
		}

		protected override void OnMouseClick(MouseEventArgs e)
		{
			base.OnMouseClick (e);
		}

		/// <summary>
		/// A 16-pixel strip along the bottom of the client area; with a client height of 563, Y
		/// becomes 547.
		/// </summary>
		private System.Drawing.Rectangle BottomGripBounds
		{
			get
			{
				Rectangle rc = this.ClientRectangle;
				rc.Y = rc.Bottom - 16;
				rc.Height = 16;
				return rc;
			}
		}

		/// <summary>
		/// The rightmost 8 pixels of the bottom strip; with a client width of 327, X becomes 319.
		/// </summary>
		private System.Drawing.Rectangle BottomRightGripBounds
		{
			get
			{
				Rectangle rc = BottomGripBounds;
				rc.X = rc.Width - 8;
				rc.Width = 8;
				return rc;
			}
		}

		private void OnLoad(object sender, EventArgs e)
		{
			// The view must be initialized before UpdateButtons reads its row count.
			tabularView.InitializeControl(_mesaApiUi, _objectType, Guid.Empty);
			UpdateButtons();
			tbxSearch.Focus();

			//-----------------------------------------
			//Load from linked setting (negation)
			//-----------------------------------------
			string samplesTypes = string.Empty;
			if(AllowFromLinked)
			{
				// FILEREF lookups pass true as the default to ParseBoolean; other types pass
				// false.
				bool defaultShowLinked = false;
				switch (_objectType)
				{
					case (int)ObjectTypes.FILEREF:
						defaultShowLinked = true;
						break;
				}
				samplesTypes = _requestManager.GetServerRegistryValue(_registryKey, "RelatedTo","");
				if(MesaUtils.ParseBoolean(samplesTypes, defaultShowLinked))
				{
					tsbFromLinked.Checked = true;
					tabularView.ShowFromLinked = tsbFromLinked.Checked;
					ShowFromLinkedItems();
				}
			}
		}

		private void OnButtonCancelClick(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}
		
		private void OnButtonOKClick(object sender, System.EventArgs e)
		{
			// Selected is read twice, and each read rebuilds the item from the current row
			// selection.
			if (_lookupCtrl == null 
				|| Selected == null) return;

			SaveAndClose(Selected);			
		}

		private void SaveAndClose(NameGuidType value)
		{
			bool doAssignment = true;
			//----------------------------------
			//Check for circular reference
			//----------------------------------
			if (_lookupCtrl.IsCircularReference(value.GuidId))
			{
				// Yes assigns anyway. No closes with OK without assigning. Cancel returns and
				// leaves the dialog open.
				DialogResult willCause = MesaUtils.ShowMsgBoxQuestionYesNo(
					"This value will cause a circular reference. Do you still want to use it?" );
				if (willCause == DialogResult.Cancel)
				{
					return;
				}
				if(willCause == DialogResult.No)
					doAssignment = false;
			}
			//----------------------------------
			//Ok to assign value
			//----------------------------------
			if (doAssignment)
			{
				_lookupCtrl.SetValue(value);
			}
			//----------------------------------
			//Close
			//----------------------------------
			DialogResult = DialogResult.OK;
			Close();
		}

		/// <summary>
		/// Reads the "name" and "objectid" columns of the single selected row. Zero or several
		/// selected rows, or an item that is not a DataRow, yield null.
		/// </summary>
		private NameGuidType GetSelectedItem()
		{
			NameGuidType selected = null;
			RowSelectionList rows = tabularView.SelectedRows;
			if (rows.Count == 1)
			{
				DataRow row = rows[0].Item as DataRow;

				if(row != null)
				{
					selected = new NameGuidType( MesaUtils.ParseString(row["name"], false), MesaUtils.ParseGuid(row["objectid"]), _objectType );
				}
			}
			return selected;
		}

		private void LoadDataNoWait(List<Condition> conditions)
		{
			// The indicator is shown even when the worker is busy; in that case the new conditions
			// are dropped rather than queued.
			tabularView.ShowLoadingIndicator(true);
			if(!_workerLoadData.IsBusy)
			{
				_workerLoadData.RunWorkerAsync(conditions);
			}
		}

		private void DoLoadData(object sender, DoWorkEventArgs e)
		{
			// In linked mode no query runs, and the empty string result leads OnLoadDataCompleted
			// to load with the related id instead.
			if(_relatedTo != Guid.Empty)
			{
				//--------------------
				//Bypass from linked
				//--------------------
				e.Result = string.Empty;
			}
			else
			{
				List<Condition> conditions = e.Argument as List<Condition>;
				e.Result = PerformLoadData(conditions);
			}
		}

		/// <summary>
		/// Runs on the worker thread. Null conditions return Guid.Empty without querying.
		/// </summary>
		private Guid PerformLoadData(List<Condition> conditions)
		{
			Guid _resultSetID = Guid.Empty ;
			if (conditions != null)
			{
				// Frees the previous result set before creating a new one. This call is outside
				// the try, so its exception reaches OnLoadDataCompleted as e.Error.
				ClearResultSet();
				string argList = FindObjectWorker.BuildArgumentList(_objectType, conditions);
				int recordCount = 0;
				try
				{
					CBChartFindResultsResponse response = _requestManager.RunStoredQueryForOutlook(argList, string.Empty);
					_resultSetID = response.resultSetId;
					recordCount = response.resultsCount;
				}
				catch (Exception x)
				{
					// A failed query is reported here and Guid.Empty is returned, so the view
					// loads an empty result.
					string source = string.Format("{0} {1}", nameof(Lookup), nameof(PerformLoadData));
					AddinExceptionHandler.HandleException(x, Guid.Empty, source, null);
				}
			}
			return _resultSetID;
		}

		private void OnLoadDataCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// A close requested while the clear worker or a load was busy sets this flag. The
			// finished load then starts the clear worker instead of showing its results.
			if(_scheduleClearResults)
			{
				if (e.Error == null)
				{
					Guid loadedID = MesaUtilities.MesaUtils.ParseGuid(e.Result);
					if (loadedID != Guid.Empty)
					{
						// Storing the id lets the clear worker free the result set this load just
						// created.
						tabularView.ResultSetID = loadedID;
					}
				}
				_workerClearResults.RunWorkerAsync();
			}
			else
			{
				tabularView.ShowLoadingIndicator(false);
				if(e.Error != null)
				{
					string source = string.Format("{0} {1}", nameof(Lookup), nameof(OnLoadDataCompleted));
					AddinExceptionHandler.HandleException(e.Error, false, true, Guid.Empty, source, null);
				}
				else
				{
					var _resultSetID = Guid.Empty;
					_resultSetID = MesaUtilities.MesaUtils.ParseGuid(e.Result);
					// RelatedTo must be set before LoadData so the view loads linked items rather
					// than a result set.
					if (tabularView.ShowFromLinked)
					{
						tabularView.RelatedTo = _relatedTo;
					}
					tabularView.LoadData(_resultSetID, _objectType);
					tabularView.Focus();
					tabularView.Select();
					// Go disabled this button; it is re-enabled only on the success path.
					btnGo.Enabled = true;
				}
			}
		}

		private void ClearResultSet()
		{
			//---------------------------
			// Clear the results that we retrieved previously
			//---------------------------
			if (_mesaApiUi != null && tabularView.ResultSetID!= Guid.Empty)
			{
				// A non-empty error string is thrown, which leaves ResultSetID unchanged.
				string error = _mesaApiUi.FindClearResults(tabularView.ResultSetID);
				if (!string.IsNullOrEmpty(error))
				{
					throw new Exception(error);
				}
				tabularView.ResultSetID = Guid.Empty;
			}
		}

		private void OnClosing(object sender, FormClosingEventArgs e)
		{
			// Frees the server-side result set when the dialog closes. If the clear worker or a
			// load is still running, the clear is deferred to OnLoadDataCompleted.
			if(!_workerClearResults.IsBusy && !_workerLoadData.IsBusy)
			{
				_workerClearResults.RunWorkerAsync();
			}
			else
			{
				_scheduleClearResults = true;
			}
		}

		/// <summary>
		/// Commence a refresh (update the view) by read the parameters again.
		/// </summary>
		private void OnRefresh(object sender, System.EventArgs e)
		{
			SoftRefresh();
		}

		/// <summary>
		/// The method can refresh the screen with the same parameters and update the view.
		/// </summary>
		private void SoftRefresh()
		{
			tabularView.SelectedRows.Clear();
			tabularView.SoftRefresh();
		}

		private void OnChooseColumns(object sender, System.EventArgs e)
		{
			// The flag surrounds the call so that deactivation while the column chooser is shown
			// does not auto-close the lookup.
			_skipAutoClose = true;
			tabularView.ChooseColumns();
			_skipAutoClose = false;
		}

		private void tsbSelectAll_Click(object sender, EventArgs e)
		{
			tabularView.CheckAll();
			UpdateButtons();
		}

		#region Button management

		private void tsbUnselectAll_Click(object sender, EventArgs e)
		{
			tabularView.UncheckAll();
			UpdateButtons();
		}

		private void UpdateButtons()
		{
			// Enables OK whenever rows exist, not when one is selected; OnButtonOKClick rechecks
			// the selection.
			btnOk.Enabled = (tabularView.RowCount > 0)? true : false;
		}

		private void OnTaularViewItemChecked(object sender, EventArgs e)
		{
			UpdateButtons();
		}

		private void OnLoadCompleted(object sender, EventArgs e)
		{
			string description = "";
			// Uses the singular name for exactly one row and the plural Name otherwise; 1234 rows
			// shows "1,234 " plus Name under the N0 group separator.
			if (tabularView.RowCount == 1 && _requestManager.GetSchemaObject(_objectType) != null)
			{
				description = _requestManager.GetSchemaObject(_objectType).SingularName;
			}
			else if (_requestManager.GetSchemaObject(_objectType) != null)
			{
				description = _requestManager.GetSchemaObject(_objectType).Name;
			}
		

			string rowNumberString = string.Format("{0:N0} {1}", tabularView.RowCount, description);
			toolStripLabelCount.Text = rowNumberString;
			// Selecting the first row lets OK or Enter pick it right away.
			tabularView.SelectFirstRow();
			UpdateButtons();

			toolStrip.Enabled = true;
			tsbRefresh.Enabled = true;
			tsbChooseCols.Enabled = true;
		}

		#endregion // Button management

		private List<Condition> BuildSearchConditions(int objectType, int itemType, string value)
		{
			// Recreated on every search, so conditions from earlier searches never accumulate.
			_findobject = new FindObject.FindObject(_objectType, _mesaApiUi);

			Field fieldTitle = new Field(objectType, itemType);
			Operator opEquals = DataTypeString.GetOperatorByName("Equals");
			_findobject.Conditions.Clear();
			// The value is read from the search box itself, compared with the Equals operator on
			// the given item field.
			_findobject.AppendCondition(new Condition(fieldTitle, opEquals, tbxSearch.Text, string.Empty, string.Empty, false));

			ActiveObjects stateName = ActiveObjects.ACTIVE;

			if (stateName == ActiveObjects.ALL)
			{
				//Do nothing
			}
			else
			{
				//Active
				opEquals = DataTypeString.GetOperator(0);
				Field fieldCboState = new Field(_objectType, 1, typeof(int));
				// Because stateName is ACTIVE, a second condition on field index 1 compares it
				// with ACTIVE's integer value.
				_findobject.AppendCondition(new Condition(fieldCboState, opEquals, ((int)stateName).ToString(), "", "", true));
			}

			return _findobject.Conditions;
		}

		private void Go()
		{
			// Disabled until OnLoadDataCompleted finishes a successful load; this blocks
			// overlapping searches from the button.
			btnGo.Enabled = false;
			try
			{
				List<Condition> conditions = BuildSearchConditions(this._objectType, (int)TemplateLayout.TITLE, this.tbxSearch.Text);
				LoadDataNoWait(conditions);
			}
			catch (Exception x)
			{
				string source = string.Format("{0} {1}", nameof(Lookup), nameof(Go));
				AddinExceptionHandler.HandleException(x, Guid.Empty, source, null);
			}
		}

		private void OnGo(object sender, EventArgs e)
		{
			Go();
		}

		private void OnButtonNew(object sender, EventArgs e)
		{
			// Stays set while the upload or QuickNew dialog is open, so their activation does not
			// close this form.
			_skipAutoClose = true;
			NameGuidType newObject = null;
			//------------------
			//Add attachment
			//------------------
			if (_objectType == (int)ObjectTypes.FILEREF)
			{
				newObject = _mesaApiUi.UploadAttachmentWithProgress(Guid.Empty, string.Empty, Guid.Empty);
			}
			//------------------
			//Launch based upon type
			//------------------
			else
			{
				using (QuickNew new_object = new QuickNew(_objectType, false))
				{
					new_object.Initialize(_mesaApiUi);
					if (new_object.ShowDialog(this) == DialogResult.OK)
					{
						newObject = new_object.CreatedItem;
					}
				}
			}

			//------------------
			//Assign to control
			//------------------
			if (newObject != null)
			{
				// The new object is assigned and the form closes through the same
				// circular-reference check as OK.
				SaveAndClose(newObject);
			}
			_skipAutoClose = false;
		}

		private void OnKeyUp(object sender, KeyEventArgs e)
		{
			// Return in the search box runs the search.
			if (e.KeyCode == Keys.Return)
			{
				this.Go();
			}
		}

		private void UpdateToolbarButtons()
		{
			// Column choice and refresh are enabled here only in linked mode; ClearList uses this
			// to disable them again.
			bool ready = _relatedTo != Guid.Empty;
			tsbChooseCols.Enabled = ready;
			tsbRefresh.Enabled = ready;
			tsbFromLinked.Enabled = true;
		}

		private void ShowFromLinkedItems()
		{
			// The search box is disabled and emptied so Go's conditions carry no text; _relatedTo
			// must be set before Go so DoLoadData skips the query.
			tbxSearch.Enabled = false;
			tbxSearch.Text = string.Empty;
			_relatedTo = _objectID;
			Go();
			UpdateToolbarButtons();
		}

		private void ClearList()
		{
			// Leaving linked mode resets the view and count label, then returns control to the
			// typed search.
			_relatedTo = Guid.Empty;
			tabularView.Clear();
			toolStripLabelCount.Text = string.Empty;
			UpdateToolbarButtons();
			tbxSearch.Enabled = true;
			tbxSearch.Focus();
		}

		private void OnFromLinked(object sender, System.EventArgs e)
		{
			//-------------------------------
			//Toggle functionality
			//-------------------------------
			tsbFromLinked.Checked = !tsbFromLinked.Checked;
			tabularView.ShowFromLinked = tsbFromLinked.Checked; 
			//-------------------------------
			//Update options cookie
			//-------------------------------
			_mesaApiUi.RegistrySetKeyValue(_registryKey,
				"RelatedTo",tsbFromLinked.Checked.ToString());

			//-------------------------------
			//Clear the available value
			//-------------------------------
			_relatedTo = Guid.Empty;
			//-------------------------------
			//Show linked?
			//-------------------------------
			if ( tsbFromLinked.Checked)
			{
				ShowFromLinkedItems();
			}
			else
			{
				ClearList();
			}
		}

		private void OnValueChanged(object sender, EventArgs e)
		{
			// Acts only on typed text; choosing a suggestion gives a non-negative SelectedIndex
			// and does not fetch again.
			if(tbxSearch.SelectedIndex < 0)
			{
				if(_objectType == (int)ObjectTypes.UNSET)
				{
					return;
				}

				try
				{
					string key = tbxSearch.Text.Trim();
					if(key.Length > 0)
					{
						//Look for the list
						DataSet autoComplete = _mesaApiUi.LookupGetAutoCompleteSugestions(_objectType, key); 
						if (MesaUtils.DSHasTableAndRowCount(autoComplete, 0, 0))
						{
							tbxSearch.Items.Clear();
							this.tbxSearch.BeginUpdate();
							foreach(DataRow row in autoComplete.Tables[0].Rows)
							{
								tbxSearch.Items.Add(MesaUtils.ParseString(row["name"], false));
							}
							// The caret and selection are saved before opening the dropdown and
							// restored after it, so typing continues where it was.
							int currentSelectStart = tbxSearch.SelectionStart;
							int currentSelectLength = tbxSearch.SelectionLength;

							tbxSearch.DropDown();
							tbxSearch.Select(currentSelectStart, currentSelectLength);
							this.tbxSearch.EndUpdate();
						}
					}
				}
				catch(Exception x)
				{
					string source = string.Format("{0} {1}", nameof(Lookup), nameof(OnValueChanged));
					AddinExceptionHandler.HandleException(x, Guid.Empty, source, null);
				}
			}
		}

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

		/// <summary>
		/// Designer layout. The constructor later overrides AllowMultiSelect, ShowScrollHint,
		/// ViewType and toolStrip.Enabled set here.
		/// </summary>
		private void InitializeComponent()
		{
			this.btnNew = new Infragistics.Win.Misc.UltraButton();
			this.btnCancel = new Infragistics.Win.Misc.UltraButton();
			this.btnOk = new Infragistics.Win.Misc.UltraButton();
			this.toolStrip = new System.Windows.Forms.ToolStrip();
			this.tsbFromLinked = new System.Windows.Forms.ToolStripButton();
			this.tsbRefresh = new System.Windows.Forms.ToolStripButton();
			this.tsbChooseCols = new System.Windows.Forms.ToolStripButton();
			this.toolStripLabelRowCount = new System.Windows.Forms.ToolStripLabel();
			this.tsbSelectAll = new System.Windows.Forms.ToolStripButton();
			this.tsbUnselectAll = new System.Windows.Forms.ToolStripButton();
			this.toolStripLabelCount = new System.Windows.Forms.ToolStripLabel();
			this.panelTop = new System.Windows.Forms.Panel();
			this.btnGo = new System.Windows.Forms.Button();
			this.tbxSearch = new Infragistics.Win.UltraWinEditors.UltraComboEditor();
			this.lblSearch = new System.Windows.Forms.Label();
			this.tabularView = new MesaUI.TabularViewBaseSlim();
			this.toolStrip.SuspendLayout();
			this.panelTop.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.tbxSearch)).BeginInit();
			this.SuspendLayout();
			// 
			// btnNew
			// 
			this.btnNew.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnNew.Location = new System.Drawing.Point(16, 528);
			this.btnNew.Name = "btnNew";
			this.btnNew.Size = new System.Drawing.Size(75, 23);
			this.btnNew.TabIndex = 4;
			this.btnNew.Text = "New...";
			this.btnNew.Click += new System.EventHandler(this.OnButtonNew);
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(240, 528);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.OnButtonCancelClick);
			// 
			// btnOk
			// 
			this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOk.Location = new System.Drawing.Point(159, 528);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(75, 23);
			this.btnOk.TabIndex = 2;
			this.btnOk.Text = "OK";
			this.btnOk.Click += new System.EventHandler(this.OnButtonOKClick);
			// 
			// toolStrip
			// 
			this.toolStrip.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.toolStrip.Enabled = false;
			this.toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbFromLinked,
            this.tsbRefresh,
            this.tsbChooseCols,
            this.toolStripLabelRowCount,
            this.tsbSelectAll,
            this.tsbUnselectAll,
            this.toolStripLabelCount});
			this.toolStrip.Location = new System.Drawing.Point(0, 45);
			this.toolStrip.Name = "toolStrip";
			this.toolStrip.Padding = new System.Windows.Forms.Padding(10, 0, 10, 0);
			this.toolStrip.Size = new System.Drawing.Size(303, 25);
			this.toolStrip.TabIndex = 3;
			this.toolStrip.Text = "toolStrip1";
			// 
			// tsbFromLinked
			// 
			this.tsbFromLinked.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbFromLinked.Image = global::MesaUI.Properties.Resources.FromLinked;
			this.tsbFromLinked.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbFromLinked.Name = "tsbFromLinked";
			this.tsbFromLinked.Size = new System.Drawing.Size(23, 22);
			this.tsbFromLinked.Text = "Linked only";
			this.tsbFromLinked.ToolTipText = "From linked";
			this.tsbFromLinked.Click += new System.EventHandler(this.OnFromLinked);
			// 
			// tsbRefresh
			// 
			this.tsbRefresh.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbRefresh.Image = global::MesaUI.Properties.Resources.Refresh;
			this.tsbRefresh.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbRefresh.Name = "tsbRefresh";
			this.tsbRefresh.Size = new System.Drawing.Size(23, 22);
			this.tsbRefresh.Text = "Refresh";
			this.tsbRefresh.Click += new System.EventHandler(this.OnRefresh);
			// 
			// tsbChooseCols
			// 
			this.tsbChooseCols.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbChooseCols.Image = global::MesaUI.Properties.Resources.CustomizeCols;
			this.tsbChooseCols.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbChooseCols.Name = "tsbChooseCols";
			this.tsbChooseCols.Size = new System.Drawing.Size(23, 22);
			this.tsbChooseCols.Text = "Choose Columns";
			this.tsbChooseCols.Click += new System.EventHandler(this.OnChooseColumns);
			// 
			// toolStripLabelRowCount
			// 
			this.toolStripLabelRowCount.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.toolStripLabelRowCount.Name = "toolStripLabelRowCount";
			this.toolStripLabelRowCount.Size = new System.Drawing.Size(0, 22);
			// 
			// tsbSelectAll
			// 
			this.tsbSelectAll.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbSelectAll.Image = global::MesaUI.Properties.Resources.SelectAll;
			this.tsbSelectAll.Name = "tsbSelectAll";
			this.tsbSelectAll.Size = new System.Drawing.Size(23, 22);
			this.tsbSelectAll.Text = "Select All";
			this.tsbSelectAll.Visible = false;
			this.tsbSelectAll.Click += new System.EventHandler(this.tsbSelectAll_Click);
			// 
			// tsbUnselectAll
			// 
			this.tsbUnselectAll.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbUnselectAll.Image = global::MesaUI.Properties.Resources.UnselectAll;
			this.tsbUnselectAll.Name = "tsbUnselectAll";
			this.tsbUnselectAll.Size = new System.Drawing.Size(23, 22);
			this.tsbUnselectAll.Text = "Unselect All";
			this.tsbUnselectAll.Visible = false;
			this.tsbUnselectAll.Click += new System.EventHandler(this.tsbUnselectAll_Click);
			// 
			// toolStripLabelCount
			// 
			this.toolStripLabelCount.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.toolStripLabelCount.Name = "toolStripLabelCount";
			this.toolStripLabelCount.Size = new System.Drawing.Size(0, 22);
			// 
			// panelTop
			// 
			this.panelTop.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.panelTop.Controls.Add(this.btnGo);
			this.panelTop.Controls.Add(this.toolStrip);
			this.panelTop.Controls.Add(this.tbxSearch);
			this.panelTop.Controls.Add(this.lblSearch);
			this.panelTop.Location = new System.Drawing.Point(12, 5);
			this.panelTop.Name = "panelTop";
			this.panelTop.Size = new System.Drawing.Size(303, 70);
			this.panelTop.TabIndex = 0;
			// 
			// btnGo
			// 
			this.btnGo.Location = new System.Drawing.Point(271, 11);
			this.btnGo.Name = "btnGo";
			this.btnGo.Size = new System.Drawing.Size(29, 21);
			this.btnGo.TabIndex = 2;
			this.btnGo.Text = "&Go";
			this.btnGo.UseVisualStyleBackColor = true;
			this.btnGo.Click += new System.EventHandler(this.OnGo);
			// 
			// tbxSearch
			// 
			this.tbxSearch.AutoCompleteMode = Infragistics.Win.AutoCompleteMode.Suggest;
			this.tbxSearch.DropDownButtonDisplayStyle = Infragistics.Win.ButtonDisplayStyle.Never;
			this.tbxSearch.Location = new System.Drawing.Point(48, 11);
			this.tbxSearch.Name = "tbxSearch";
			this.tbxSearch.Size = new System.Drawing.Size(217, 21);
			this.tbxSearch.TabIndex = 0;
			this.tbxSearch.ValueChanged += new System.EventHandler(this.OnValueChanged);
			this.tbxSearch.KeyUp += new System.Windows.Forms.KeyEventHandler(this.OnKeyUp);
			// 
			// lblSearch
			// 
			this.lblSearch.AutoSize = true;
			this.lblSearch.Location = new System.Drawing.Point(-2, 15);
			this.lblSearch.Name = "lblSearch";
			this.lblSearch.Size = new System.Drawing.Size(44, 13);
			this.lblSearch.TabIndex = 0;
			this.lblSearch.Text = "&Search:";
			// 
			// tabularView
			// 
			this.tabularView.AllowMultiSelect = true;
			this.tabularView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.tabularView.Location = new System.Drawing.Point(12, 76);
			this.tabularView.Name = "tabularView";
			this.tabularView.ShowScrollHint = false;
			this.tabularView.Size = new System.Drawing.Size(303, 433);
			this.tabularView.TabIndex = 1;
			this.tabularView.ViewType = Mesa.MesaApi.TabularViewType.SUMMARY;
			this.tabularView.ItemChecked += new System.EventHandler(this.OnTaularViewItemChecked);
			this.tabularView.LoadCompleted += new System.EventHandler(this.OnLoadCompleted);
			// 
			// Lookup
			// 
			this.AcceptButton = this.btnOk;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(327, 563);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnNew);
			this.Controls.Add(this.tabularView);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.panelTop);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(343, 184);
			this.Name = "Lookup";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Load += new System.EventHandler(this.OnLoad);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OnClosing);
			this.toolStrip.ResumeLayout(false);
			this.toolStrip.PerformLayout();
			this.panelTop.ResumeLayout(false);
			this.panelTop.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.tbxSearch)).EndInit();
			this.ResumeLayout(false);

		}
	}
}
