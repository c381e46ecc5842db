/*
 * A modal form lists the data files stored on the server for one import type and lets the user
 * accept one or delete several. Load fills the import type combo, sets its starting value and then
 * binds the grid to the list that MesaApiUi returns for that type. Each rebind, whether from Load
 * or from a later combo change, raises the grid's layout and row events, which shape the columns,
 * compute size text and preselect a row. Selection events keep the OK and Remove buttons in step
 * with the grid. The caller sets SelectedFile and TypeOfImport before the form loads, and
 * afterwards reads SelectedFile, SelectedName and DeletedFiles.
 */
using System;
using System.Windows.Forms;
using MesaUIMgr;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win;
using MesaUtilities;
using System.Collections.Generic;

namespace Mesa.CBImportWizard
{
	/// <summary>
	/// This dialog lists the data files already on the server for one import type. The user can
	/// pick one to load or delete the selected files.
	/// </summary>
	public class SelectServerFileDialog : System.Windows.Forms.Form
	{
		#region Private Members

		private MRUFormPosition _mruPosition;
		/// <summary>
		/// The id of the row to activate and select when rows are first loaded. Guid.Empty means no
		/// row is preselected, and only InitializeRow reads it.
		/// </summary>
		private System.Guid _selectedFile = System.Guid.Empty;
		/// <summary>
		/// The starting import type, applied to the combo once in Load. It stays UNKNOWN unless the
		/// constructor or the TypeOfImport setter changes it.
		/// </summary>
		private UploadFileType _initialImportType = UploadFileType.UNKNOWN;
		private System.Collections.Generic.List<System.Guid> _deletedFiles;
		private MesaApiUi _mesaApiUI;
		/// <summary>
		/// Stays false until Load has bound the first file list. ValueChanged checks it.
		/// </summary>
		private bool _isLoaded = false;

		#endregion Private Members

		#region Constructor and Load Event

		/// <summary>
		/// InitializeComponent runs first so that the controls exist before the fields and the
		/// position helper refer to this form.
		/// </summary>
		public SelectServerFileDialog( MesaApiUi mesaApiUI, UploadFileType typeOfImport )
		{
			InitializeComponent();

			_mesaApiUI = mesaApiUI;
			_initialImportType = typeOfImport;
			_mruPosition = new MRUFormPosition( this, "SelectServerFileDialog" );
		}

		/// <summary>
		/// The order matters here. The combo must hold its items before its Value is set, and the
		/// value must be set before GetServerDataFiles, because that method reads the type back
		/// from the combo through TypeOfImport.
		/// </summary>
		private void SelectServerFileDialog_Load( object sender, System.EventArgs e )
		{
			CBImportWizard.LoadImportTypes( this.ultraCboImportType );
			this.ultraCboImportType.Value = _initialImportType;

			GetServerDataFiles();
			_isLoaded = true;
		}

		#endregion Constructor and Load Event

		#region Data Loading

		/// <summary>
		/// The import type comes from the combo, not from _initialImportType. Assigning a new
		/// DataSource raises InitializeLayout and then InitializeRow for each row, and the buttons
		/// are refreshed afterwards because the earlier selection may be gone.
		/// </summary>
		private void GetServerDataFiles()
		{
			this.gridDataFiles.DataSource = _mesaApiUI.Import_GetServerDataFiles( TypeOfImport );

			EnableButtons();
		}

		#endregion Data Loading

		#region Button Event Handles

		/// <summary>
		/// btnCancel is also the form's CancelButton and carries DialogResult.Cancel, so pressing
		/// Escape ends the dialog the same way.
		/// </summary>
		private void ButtonCancelClick( object sender, System.EventArgs e )
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

		private void CommandOKClick( object sender, System.EventArgs e )
		{
			ProcessSelection( true );
		}

		#endregion Button Event Handles

		#region DataSource Grid Event Handlers

		#region Process Selection

		/// <summary>
		/// The dialog closes with OK only when a row is active. SelectedFile and SelectedName read
		/// that same active row, so the caller gets the file that was active at close. With no
		/// active row and showMessage false, the method does nothing.
		/// </summary>
		private void ProcessSelection( bool showMessage )
		{
			if ( this.gridDataFiles.ActiveRow != null )
			{
				this.DialogResult = DialogResult.OK;
				this.Close();
			}
			else if ( showMessage )
			{
				MesaUtilities.MesaUtils.ShowErrMsg( "Please select a data file to load" );
			}
		}

		private void gridDataFiles_DoubleClickRow( object sender, Infragistics.Win.UltraWinGrid.DoubleClickRowEventArgs e )
		{
			// A double-click outside any row stays silent; only the OK button reports a missing
			// selection.
			ProcessSelection( false );
		}

		#endregion Process Selection

		#region Process Deletions

		private void ButtonRemoveSelectedFileClick( object sender, System.EventArgs e )
		{
			// Confirmation and the server delete happen in BeforeRowsDeleted.
			this.gridDataFiles.DeleteSelectedRows();
		}

		/// <summary>
		/// The grid's own delete prompt is turned off so that only the message built here is shown.
		/// Answering No sets Cancel, which leaves the rows in the grid and sends nothing to the
		/// server.
		/// </summary>
		private void gridDataFiles_BeforeRowsDeleted( object sender, Infragistics.Win.UltraWinGrid.BeforeRowsDeletedEventArgs e )
		{
			e.DisplayPromptMsg = false;

			string msg = string.Empty;

			// A single row gives a message naming the type and the file. Several rows give only a
			// count, so deleting 3 rows asks "Are you sure you want to delete the 3 import data
			// files?".
			if ( e.Rows.Length == 1 )
			{
				string fileName = MesaUtilities.MesaUtils.ParseString( e.Rows[ 0 ].Cells[ "file_name" ].Value );
				string importType = MesaUtilities.MesaUtils.GetEnumDescription( TypeOfImport );

				msg = string.Format( "Are you sure you want to delete the {0} file {1}?", importType, fileName );
			}
			else
			{
				msg = string.Format( "Are you sure you want to delete the {0} import data files?", e.Rows.Length );
			}

			if ( MesaUtils.ShowMsgBoxQuestionYesNo( msg ) == DialogResult.Yes )
			{
				System.Collections.Generic.List<System.Guid> fileIdsToDelete
					= new System.Collections.Generic.List<System.Guid>( e.Rows.Length );

				System.Guid fileId = System.Guid.Empty;

				for ( int ctr = 0; ctr < e.Rows.Length; ctr++ )
				{
					fileId = MesaUtilities.MesaUtils.ParseGuid( e.Rows[ ctr ].Cells[ "id" ].Value );
					fileIdsToDelete.Add( fileId );
				}

				// Ids are added to any earlier list, so DeletedFiles holds the ids from every
				// confirmed deletion. It stays null until a deletion has been confirmed.
				if ( _deletedFiles == null )
					_deletedFiles = new List<Guid>();
				_deletedFiles.AddRange( fileIdsToDelete );
				// The server delete runs here, before the grid removes the rows.
				_mesaApiUI.Import_DeleteTables( fileIdsToDelete, true );

				EnableButtons();
			}
			else
			{
				e.Cancel = true;
			}
		}

		#endregion Process Deletions

		#region Initializing the Grid

		/// <summary>
		/// The "users" list maps each role's RoleId to its Name, and "importtypes" maps each enum
		/// value to its description. The one variable userList holds each list in turn. If
		/// GetFullRoleList returns null, the "users" list is still added but left empty, and
		/// because it now exists, later calls never fill it.
		/// </summary>
		private void CreateValueLists()
		{
			// Users of the system
			Infragistics.Win.ValueList userList = null;

			// Each list is built only once, so rebinding the grid after an import type change does
			// not add duplicates.
			if ( !this.gridDataFiles.DisplayLayout.ValueLists.Exists( "users" ) )
			{
				if ( this.gridDataFiles.DisplayLayout.Bands[ 0 ].Columns.Exists( "ownerid" ) )
				{
					userList = this.gridDataFiles.DisplayLayout.ValueLists.Add( "users" );

					Mesa.RoleList roleList = _mesaApiUI.UserObjects.GetFullRoleList();

					if ( roleList != null )
					{
						for ( int ctr = 0; ctr < roleList.Count; ctr++ )
						{
							userList.ValueListItems.Add( roleList[ ctr ].RoleId, roleList[ ctr ].Name );
						}

						userList.SortStyle = Infragistics.Win.ValueListSortStyle.Ascending;
					}
				}
			}

			// Types of import available
			if ( !this.gridDataFiles.DisplayLayout.ValueLists.Exists( "importtypes" ) )
			{
				if ( this.gridDataFiles.DisplayLayout.Bands[ 0 ].Columns.Exists( "importtype" ) )
				{
					userList = this.gridDataFiles.DisplayLayout.ValueLists.Add( "importtypes" );

					foreach ( UploadFileType ft in System.Enum.GetValues( typeof( UploadFileType ) ) )
					{
						// The keys are the enum's integer values, so the importtype cell values
						// must be integers for the descriptions to show.
						userList.ValueListItems.Add( ( int ) ft, MesaUtilities.MesaUtils.GetEnumDescription( ft ) );
					}

					userList.SortStyle = Infragistics.Win.ValueListSortStyle.Ascending;
				}
			}
		}

		private void gridDataFiles_InitializeLayout( object sender, Infragistics.Win.UltraWinGrid.InitializeLayoutEventArgs e )
		{
			// The value lists must exist before the owner and file type columns look them up by
			// key below.
			CreateValueLists();

			this.gridDataFiles.DisplayLayout.Override.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;

			Infragistics.Win.UltraWinGrid.UltraGridBand theBand = null;

			// Each column block runs only when GetBandColumn reports that the column was found. A
			// data source that lacks a column simply skips its setup and does not advance pos.
			if ( InfragisticsWork.GetBand0( this.gridDataFiles, ref theBand ) == true )
			{
				Infragistics.Win.UltraWinGrid.UltraGridColumn theColumn = null;
				int pos = 0;

				if ( InfragisticsWork.GetBandColumn( theBand, "id", ref theColumn ) == true )
				{
					theColumn.Hidden = true;
				}

				if ( InfragisticsWork.GetBandColumn( theBand, "file_name", ref theColumn ) == true )
				{
					theColumn.Header.Caption = "Name";
					// pos advances only for columns that exist, so the visible order has no gaps.
					theColumn.Header.VisiblePosition = pos++;
				}

				if ( InfragisticsWork.GetBandColumn( theBand, "ownerid", ref theColumn ) == true )
				{
					theColumn.Header.Caption = "Owner";
					theColumn.ValueList = this.gridDataFiles.DisplayLayout.ValueLists[ "users" ];
					theColumn.ButtonDisplayStyle = Infragistics.Win.UltraWinGrid.ButtonDisplayStyle.OnCellActivate;
					theColumn.Header.VisiblePosition = pos++;
					// The owner column is sized to its content once the value list has been
					// attached, so it fits the role names rather than the raw ids.
					theColumn.PerformAutoResize(); 
				}

				if ( InfragisticsWork.GetBandColumn( theBand, "upload_date", ref theColumn ) == true )
				{
					theColumn.Header.Caption = "Upload Date";
					theColumn.Header.VisiblePosition = pos++;
					// The grid has AllowUpdate set to False, so this style only changes how the
					// date is drawn.
					theColumn.Style = Infragistics.Win.UltraWinGrid.ColumnStyle.DateTimeWithoutDropDown;
				}

				if ( InfragisticsWork.GetBandColumn( theBand, "file_size", ref theColumn ) == true )
				{
					// The raw byte count stays in the data for InitializeRow to read, while the
					// user sees only the formatted text column.
					theColumn.Hidden = true;

					if ( InfragisticsWork.GetBandColumn( theBand, "file_size_text", ref theColumn ) == false )
					{
						// This unbound column is filled by InitializeRow. The column is reused
						// when it already exists, because the layout is rebuilt each time the data
						// source changes.
						theColumn = theBand.Columns.Add( "file_size_text" );
					}

					theColumn.Header.Caption = "File Size";
					theColumn.Header.VisiblePosition = pos++;
				}

				if ( InfragisticsWork.GetBandColumn( theBand, "importtype", ref theColumn ) == true )
				{
					theColumn.Header.Caption = "File Type";
					theColumn.ValueList = this.gridDataFiles.DisplayLayout.ValueLists[ "importtypes" ];
					theColumn.ButtonDisplayStyle = Infragistics.Win.UltraWinGrid.ButtonDisplayStyle.OnCellActivate;
					theColumn.Header.VisiblePosition = pos++;
				}
			}
		}

		private void gridDataFiles_InitializeRow( object sender, Infragistics.Win.UltraWinGrid.InitializeRowEventArgs e )
		{
			if ( e.Row.Cells.Exists( "file_size" ) && e.Row.Cells.Exists( "file_size_text" ) )
			{
				// The byte count is shown as whole kilobytes. For example, 1,536,000 bytes / 1024
				// = 1500, shown as "1,500 KB". Math.Round rounds halves to even, so 1536 bytes
				// (1.5) gives 2 and 2560 bytes (2.5) also gives 2.
				double size = Math.Round( ( double ) MesaUtilities.MesaUtils.ParseInteger( e.Row.Cells[ "file_size" ].Value, 0 ) / 1024.0 );
				e.Row.Cells[ "file_size_text" ].Value = string.Format( "{0} KB", size.ToString( "N0" ) );
			}

			// Initialize the selected row
			if ( !e.ReInitialize )
			{
				// Preselection runs only on a row's first initialization, so a re-initialized row
				// does not grab the selection back. Activating the row raises AfterRowActivate,
				// which refreshes the buttons.
				if ( _selectedFile != Guid.Empty )
				{
					if ( MesaUtilities.MesaUtils.ParseGuid( e.Row.Cells[ "id" ].Value ) == _selectedFile )
					{
						e.Row.Activate();
						e.Row.Selected = true;
					}
				}
			}
		}

		#endregion Initializing the Grid

		#region Button Enabling

		/// <summary>
		/// The caption is singular only when exactly one row is selected. It is plural for zero
		/// rows and for two or more.
		/// </summary>
		private void EnableButtons()
		{
			if ( this.gridDataFiles.Selected.Rows.Count == 1 )
				btnRemoveSelectedFile.Text = "Remove Selected File";
			else
				btnRemoveSelectedFile.Text = "Remove Selected Files";

			// Remove needs at least one selected row, while OK needs an active row. These can
			// differ under extended selection.
			btnRemoveSelectedFile.Enabled = this.gridDataFiles.Selected.Rows.Count > 0;
			btnOK.Enabled = ( this.gridDataFiles.ActiveRow != null );
		}

		#endregion Button Enabling

		#region Selection Changes

		private void gridDataFiles_AfterSelectChange( object sender, Infragistics.Win.UltraWinGrid.AfterSelectChangeEventArgs e )
		{
			EnableButtons();
		}

		private void gridDataFiles_AfterRowActivate( object sender, EventArgs e )
		{
			// Select the current ActiveRow if nothing is yet selected
			if ( this.gridDataFiles.ActiveRow != null )
			{
				// Activating a row, for example with the keyboard, does not always select it.
				// Selecting it here keeps the Remove button in step with the active row.
				if ( this.gridDataFiles.Selected.Rows.Count == 0 )
				{
					this.gridDataFiles.ActiveRow.Selected = true;
				}
			}

			EnableButtons();
		}

		#endregion Selection Changes

		#endregion DataSource Grid Event Handlers

		#region Combo Box Event Handlers

		private void ultraCboImportType_ValueChanged( object sender, System.EventArgs e )
		{
			// Setting the combo's value in Load raises ValueChanged. Without this guard, the files
			// would be fetched twice on open.
			if ( _isLoaded )
			{
				GetServerDataFiles();
			}
		}

		#endregion Combo Box Event Handlers

		#region Properties

		/// <summary>
		/// Returns the same list that the delete handler appends to, not a copy. It is null when no
		/// deletion has been confirmed.
		/// </summary>
		public List<Guid> DeletedFiles
		{
			get
			{
				return _deletedFiles;
			}
		}

		/// <summary>
		/// Returns the file_name of the active row, or an empty string when no row is active.
		/// </summary>
		public string SelectedName
		{
			get
			{
				string name = string.Empty;

				if ( this.gridDataFiles.ActiveRow != null )
				{
					name = MesaUtilities.MesaUtils.ParseString( this.gridDataFiles.ActiveRow.Cells[ "file_name" ].Value );
				}

				return name;
			}
		}

		/// <summary>
		/// The getter reads the active row and returns Guid.Empty when there is none. The setter
		/// only takes effect if it is called before the rows are first loaded.
		/// </summary>
		public System.Guid SelectedFile
		{
			// The id is parsed from the hidden "id" column of the active row.
			get
			{
				System.Guid guid = Guid.Empty;

				if ( this.gridDataFiles.ActiveRow != null )
				{
					guid = MesaUtilities.MesaUtils.ParseGuid( this.gridDataFiles.ActiveRow.Cells[ "id" ].Value );
				}

				return guid;
			}

			set
			{
				_selectedFile = value;
			}
		}

		/// <summary>
		/// The getter reads the combo box. The setter only changes the starting value that Load
		/// applies, so it has no effect after the dialog has loaded.
		/// </summary>
		public UploadFileType TypeOfImport
		{
			// Reads the combo's current value through CBImportWizard.GetImportType, so after Load
			// this reflects the user's choice rather than _initialImportType.
			get
			{
				return CBImportWizard.GetImportType( this.ultraCboImportType );
			}

			set
			{
				_initialImportType = value;
			}
		}

		#endregion Properties

		/// <summary>
		/// components is disposed only when disposing is true. The base Form disposes the child
		/// controls.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if ( disposing && components != null )
			{
				components.Dispose();
			}

			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Settings made here shape the code above. Extended row selection allows several rows to
		/// be removed at once, AllowAddNew and AllowUpdate keep the grid read-only, and
		/// AcceptButton makes Enter run CommandOKClick. Every grid, button and combo event handler
		/// in this class is attached here.
		/// </summary>
		private void InitializeComponent()
		{
			Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
			Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding1 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
			Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding2 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
			Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding3 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
			Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding4 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
			Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
			this.colName = new Infralution.Controls.VirtualTree.Column();
			this.colUploadDate = new Infralution.Controls.VirtualTree.Column();
			this.colFileSize = new Infralution.Controls.VirtualTree.Column();
			this.colOwner = new Infralution.Controls.VirtualTree.Column();
			this.btnOK = new Infragistics.Win.Misc.UltraButton();
			this.btnCancel = new Infragistics.Win.Misc.UltraButton();
			this.gridDataFiles = new Infragistics.Win.UltraWinGrid.UltraGrid();
			this.btnRemoveSelectedFile = new Infragistics.Win.Misc.UltraButton();
			this.rowBindingBizObj_ServerDataFile = new Infralution.Controls.VirtualTree.ObjectRowBinding();
			this.ultraGbxFiles = new Infragistics.Win.Misc.UltraGroupBox();
			this.ultraCboImportType = new Infragistics.Win.UltraWinEditors.UltraComboEditor();
			this.ultraLabel12 = new Infragistics.Win.Misc.UltraLabel();
			((System.ComponentModel.ISupportInitialize)(this.gridDataFiles)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ultraGbxFiles)).BeginInit();
			this.ultraGbxFiles.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.ultraCboImportType)).BeginInit();
			this.SuspendLayout();
			// 
			// colName
			// 
			this.colName.Caption = "Name";
			this.colName.DataField = "Name";
			this.colName.Name = "colName";
			this.colName.Width = 119;
			// 
			// colUploadDate
			// 
			this.colUploadDate.Caption = "Upload Date";
			this.colUploadDate.DataField = "UploadDate";
			this.colUploadDate.Name = "colUploadDate";
			this.colUploadDate.Width = 119;
			// 
			// colFileSize
			// 
			this.colFileSize.Caption = "File Size";
			this.colFileSize.DataField = "FileSize";
			this.colFileSize.Name = "colFileSize";
			this.colFileSize.Width = 119;
			// 
			// colOwner
			// 
			this.colOwner.Caption = "Owner";
			this.colOwner.DataField = "Owner";
			this.colOwner.Name = "colOwner";
			this.colOwner.Width = 119;
			// 
			// btnOK
			// 
			this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnOK.Location = new System.Drawing.Point(364, 286);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.TabIndex = 1;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.CommandOKClick);
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(445, 286);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 2;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.ButtonCancelClick);
			// 
			// gridDataFiles
			// 
			appearance1.BackColor = System.Drawing.SystemColors.ControlLightLight;
			appearance1.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(122)))), ((int)(((byte)(150)))), ((int)(((byte)(223)))));
			this.gridDataFiles.DisplayLayout.Appearance = appearance1;
			this.gridDataFiles.DisplayLayout.AutoFitStyle = Infragistics.Win.UltraWinGrid.AutoFitStyle.ResizeAllColumns;
			this.gridDataFiles.DisplayLayout.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
			this.gridDataFiles.DisplayLayout.Override.AllowAddNew = Infragistics.Win.UltraWinGrid.AllowAddNew.No;
			this.gridDataFiles.DisplayLayout.Override.AllowUpdate = Infragistics.Win.DefaultableBoolean.False;
			this.gridDataFiles.DisplayLayout.Override.BorderStyleCell = Infragistics.Win.UIElementBorderStyle.None;
			this.gridDataFiles.DisplayLayout.Override.BorderStyleRow = Infragistics.Win.UIElementBorderStyle.None;
			this.gridDataFiles.DisplayLayout.Override.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
			this.gridDataFiles.DisplayLayout.Override.HeaderClickAction = Infragistics.Win.UltraWinGrid.HeaderClickAction.SortMulti;
			this.gridDataFiles.DisplayLayout.Override.RowSelectors = Infragistics.Win.DefaultableBoolean.False;
			this.gridDataFiles.DisplayLayout.Override.SelectTypeRow = Infragistics.Win.UltraWinGrid.SelectType.Extended;
			this.gridDataFiles.DisplayLayout.ScrollBounds = Infragistics.Win.UltraWinGrid.ScrollBounds.ScrollToLastItem;
			this.gridDataFiles.Dock = System.Windows.Forms.DockStyle.Fill;
			this.gridDataFiles.Location = new System.Drawing.Point(6, 19);
			this.gridDataFiles.Name = "gridDataFiles";
			this.gridDataFiles.Size = new System.Drawing.Size(496, 177);
			this.gridDataFiles.TabIndex = 0;
			this.gridDataFiles.DoubleClickRow += new Infragistics.Win.UltraWinGrid.DoubleClickRowEventHandler(this.gridDataFiles_DoubleClickRow);
			this.gridDataFiles.BeforeRowsDeleted += new Infragistics.Win.UltraWinGrid.BeforeRowsDeletedEventHandler(this.gridDataFiles_BeforeRowsDeleted);
			this.gridDataFiles.InitializeRow += new Infragistics.Win.UltraWinGrid.InitializeRowEventHandler(this.gridDataFiles_InitializeRow);
			this.gridDataFiles.InitializeLayout += new Infragistics.Win.UltraWinGrid.InitializeLayoutEventHandler(this.gridDataFiles_InitializeLayout);
			this.gridDataFiles.AfterRowActivate += new System.EventHandler(this.gridDataFiles_AfterRowActivate);
			this.gridDataFiles.AfterSelectChange += new Infragistics.Win.UltraWinGrid.AfterSelectChangeEventHandler(this.gridDataFiles_AfterSelectChange);
			// 
			// btnRemoveSelectedFile
			// 
			this.btnRemoveSelectedFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnRemoveSelectedFile.Location = new System.Drawing.Point(12, 286);
			this.btnRemoveSelectedFile.Name = "btnRemoveSelectedFile";
			this.btnRemoveSelectedFile.Size = new System.Drawing.Size(137, 23);
			this.btnRemoveSelectedFile.TabIndex = 3;
			this.btnRemoveSelectedFile.Text = "Remove Selected Files";
			this.btnRemoveSelectedFile.Click += new System.EventHandler(this.ButtonRemoveSelectedFileClick);
			// 
			// rowBindingBizObj_ServerDataFile
			// 
			this.rowBindingBizObj_ServerDataFile.CellBindings.Add(objectCellBinding1);
			this.rowBindingBizObj_ServerDataFile.CellBindings.Add(objectCellBinding2);
			this.rowBindingBizObj_ServerDataFile.CellBindings.Add(objectCellBinding3);
			this.rowBindingBizObj_ServerDataFile.CellBindings.Add(objectCellBinding4);
			this.rowBindingBizObj_ServerDataFile.ChildProperty = "Children";
			objectCellBinding1.Column = this.colName;
			objectCellBinding1.Field = "Name";
			objectCellBinding2.Column = this.colUploadDate;
			objectCellBinding2.Field = "UploadDate";
			objectCellBinding3.Column = this.colFileSize;
			objectCellBinding3.Field = "FileSize";
			objectCellBinding4.Column = this.colOwner;
			objectCellBinding4.Field = "Owner";
			this.rowBindingBizObj_ServerDataFile.Name = "rowBindingBizObj_ServerDataFile";
			this.rowBindingBizObj_ServerDataFile.ParentProperty = "Parent";
			this.rowBindingBizObj_ServerDataFile.TypeName = "Mesa.CBImportWizard.ServerDataFile";
			// 
			// ultraGbxFiles
			// 
			this.ultraGbxFiles.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.ultraGbxFiles.ContentPadding.Bottom = 3;
			this.ultraGbxFiles.ContentPadding.Left = 3;
			this.ultraGbxFiles.ContentPadding.Right = 3;
			this.ultraGbxFiles.ContentPadding.Top = 3;
			this.ultraGbxFiles.Controls.Add(this.gridDataFiles);
			this.ultraGbxFiles.Location = new System.Drawing.Point(12, 68);
			this.ultraGbxFiles.Name = "ultraGbxFiles";
			this.ultraGbxFiles.Size = new System.Drawing.Size(508, 202);
			this.ultraGbxFiles.TabIndex = 0;
			this.ultraGbxFiles.Text = "Select a file, then click OK";
			// 
			// ultraCboImportType
			// 
			this.ultraCboImportType.DropDownStyle = Infragistics.Win.DropDownStyle.DropDown;
			this.ultraCboImportType.Location = new System.Drawing.Point(18, 41);
			this.ultraCboImportType.MinimumSize = new System.Drawing.Size(215, 21);
			this.ultraCboImportType.Name = "ultraCboImportType";
			this.ultraCboImportType.Size = new System.Drawing.Size(215, 21);
			this.ultraCboImportType.TabIndex = 4;
			this.ultraCboImportType.ValueChanged += new System.EventHandler(this.ultraCboImportType_ValueChanged);
			// 
			// ultraLabel12
			// 
			appearance2.TextVAlignAsString = "Middle";
			this.ultraLabel12.Appearance = appearance2;
			this.ultraLabel12.Location = new System.Drawing.Point(18, 12);
			this.ultraLabel12.MinimumSize = new System.Drawing.Size(225, 23);
			this.ultraLabel12.Name = "ultraLabel12";
			this.ultraLabel12.Size = new System.Drawing.Size(225, 23);
			this.ultraLabel12.TabIndex = 6;
			this.ultraLabel12.Text = "Type of import";
			// 
			// SelectServerFileDialog
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(532, 321);
			this.Controls.Add(this.ultraLabel12);
			this.Controls.Add(this.ultraCboImportType);
			this.Controls.Add(this.btnRemoveSelectedFile);
			this.Controls.Add(this.ultraGbxFiles);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(339, 221);
			this.Name = "SelectServerFileDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Select a Previously Uploaded File";
			this.Load += new System.EventHandler(this.SelectServerFileDialog_Load);
			((System.ComponentModel.ISupportInitialize)(this.gridDataFiles)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ultraGbxFiles)).EndInit();
			this.ultraGbxFiles.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.ultraCboImportType)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		#region Private Members
		// Required designer variable.
		private System.ComponentModel.IContainer components = null;
		private Infragistics.Win.Misc.UltraButton btnOK;
		private Infragistics.Win.Misc.UltraButton btnCancel;
		private Infragistics.Win.Misc.UltraButton btnRemoveSelectedFile;
		/// <summary>
		/// The handlers expect the bound rows to carry the columns id, file_name, ownerid,
		/// upload_date, file_size and importtype. The unbound file_size_text column is added to
		/// them during layout.
		/// </summary>
		private Infragistics.Win.UltraWinGrid.UltraGrid gridDataFiles;
		private Infralution.Controls.VirtualTree.ObjectRowBinding rowBindingBizObj_ServerDataFile;
		private Infralution.Controls.VirtualTree.Column colName;
		private Infralution.Controls.VirtualTree.Column colUploadDate;
		private Infralution.Controls.VirtualTree.Column colFileSize;
		private Infralution.Controls.VirtualTree.Column colOwner;
		private Infragistics.Win.Misc.UltraGroupBox ultraGbxFiles;
		/// <summary>
		/// Holds the current import type. TypeOfImport reads it, and changing it after Load rebinds
		/// the grid.
		/// </summary>
		private Infragistics.Win.UltraWinEditors.UltraComboEditor ultraCboImportType;
		private Infragistics.Win.Misc.UltraLabel ultraLabel12;
		#endregion
	}
}
