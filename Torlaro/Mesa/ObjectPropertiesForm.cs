/*
 * Shows a dialog for one object, chosen by Guid, with its properties on a General tab and all its
 * fields in a read-only grid on a Fields tab. The constructor creates and initializes an items
 * model and stores the id. The Load handler calls GetAndShowObject, which fetches data into the
 * model, fills the labels, binds the grid, and closes the form when no object was loaded.
 * LoadProperties stores the object's name and type in _nameTypeToOpen, which the icon and the
 * NameTypeToOpen property then read. The Open button closes with OK and the Close button with
 * Cancel.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Collections.Generic;
using Infragistics.Win;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.UltraWinTree;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinSchedule;
using Infragistics.Win.UltraWinEditors;
using Mesa;
using MesaUtilities;
using System.Drawing;
using MesaApi;

namespace Mesa
{
	public class ObjectPropertiesForm : System.Windows.Forms.Form
	{
        private MRUFormPosition mruFormPosition;
        /// <summary>
        /// Filled by GetAndShowObject, then read by LoadProperties, LoadFields and the grid's
        /// InitializeRow handler.
        /// </summary>
        private CBModel.ItemsModel _model;
        private CBImageManager _imageManage;
        /// <summary>
        /// Guid.Empty means there is nothing to fetch, so GetAndShowObject skips the model call.
        /// </summary>
        private Guid _objectId = Guid.Empty;
		private Infragistics.Win.Misc.UltraButton ultrabtnClose;
		private Infragistics.Win.Misc.UltraButton ultrabtnOpen;
		private Infragistics.Win.UltraWinTabControl.UltraTabPageControl utpItems;
		private Infragistics.Win.UltraWinTabControl.UltraTabPageControl ultraTabPageControl1;
		private System.Windows.Forms.GroupBox groupBox3;
		private Infragistics.Win.UltraWinEditors.UltraTextEditor txtObjectName;
		private Infragistics.Win.UltraWinEditors.UltraTextEditor txtObjectID;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.GroupBox groupBox1;
		private Infragistics.Win.UltraWinEditors.UltraPictureBox ultraPictureBox1;
		private Infragistics.Win.UltraWinTabControl.UltraTabSharedControlsPage ultraTabSharedControlsPage1;
        private System.ComponentModel.IContainer components;
		private Infragistics.Win.UltraWinTabControl.UltraTabControl utpAdvanced;
		private Infragistics.Win.Misc.UltraLabel lblOwner;
		private Infragistics.Win.Misc.UltraLabel txtOtherKey;
		private Infragistics.Win.Misc.UltraLabel ultraLabel11;
		private Infragistics.Win.Misc.UltraLabel ultraLabel9;
		private Infragistics.Win.Misc.UltraLabel ultraLabel7;
		private Infragistics.Win.Misc.UltraLabel ultraLabel5;
		private Infragistics.Win.Misc.UltraLabel ultraLabel3;
		private Infragistics.Win.Misc.UltraLabel ultraLabel2;
		private Infragistics.Win.Misc.UltraLabel lblObjectType;
		private Infragistics.Win.Misc.UltraLabel lblPriority;
		private Infragistics.Win.Misc.UltraLabel lblSubType;
		private Infragistics.Win.Misc.UltraLabel lblAccess;
		private Infragistics.Win.Misc.UltraLabel lblModifiedDate;
		private Infragistics.Win.Misc.UltraLabel lblActiveStatus;
		private Infragistics.Win.Misc.UltraLabel lblCreatedDate;
		private Infragistics.Win.Misc.UltraLabel ultraLabel8;
		private Infragistics.Win.Misc.UltraLabel ultraLabel6;
		private Infragistics.Win.Misc.UltraLabel ultraLabel4;
		private Infragistics.Win.Misc.UltraLabel ultraLabel10;
		private Infragistics.Win.Misc.UltraLabel ultraLabel12;
		private Infragistics.Win.Misc.UltraLabel ultraLabel13;
		private Infragistics.Win.Misc.UltraLabel lblCreator;
		private Infragistics.Win.Misc.UltraLabel ultraLabel1;
        private UltraTextEditor txtImportId;
        private UltraGrid ultraGridAllItems;
        /// <summary>
        /// Stays null until LoadProperties runs, so ShowObjectIcon checks for null.
        /// </summary>
        private NameGuidType _nameTypeToOpen;
        /// <summary>
        /// InitializeComponent must run first so the controls exist. The model is initialized here
        /// but gets no data until the Load event.
        /// </summary>
        public ObjectPropertiesForm(MesaApiUi mesaApiUi, Guid mesaObjIdToShow)
		{
			InitializeComponent();
            _imageManage = mesaApiUi.ImageManager;
            _objectId = mesaObjIdToShow;
            _model = new CBModel.ItemsModel();
            _model.Initialize(mesaApiUi);
            mruFormPosition = new MRUFormPosition(this, "ObjectPropertiesForm");
        }
        /// <summary>
        /// Null if loading failed before LoadProperties assigned it.
        /// </summary>
        public NameGuidType NameTypeToOpen
        {
            get { return _nameTypeToOpen; }
        }
		private void ObjectPropertiesForm_Load(object sender, System.EventArgs e)
		{
            // A false result closes the dialog before it is shown with empty labels.
            if (!GetAndShowObject())
            {
                Close();
            }
        }
        /// <summary>
        /// Returns true only when the model ends up holding a non-empty ObjectId. Any exception
        /// goes to the shared handler and gives false instead of being rethrown.
        /// </summary>
        private bool GetAndShowObject()
        {
            bool re = false;
            try
            {
                if (Guid.Empty != _objectId)
                {
                    // LoadProperties and LoadFields read from the model, so this fetch must come
                    // before them.
                    _model.GetDataWait(_objectId);
                    LoadProperties();
                    LoadFields();
                }
                // Success is judged by the model, not by the requested id, so a fetch that leaves
                // ObjectId empty fails even without an exception.
                re = _model.ObjectId != Guid.Empty;
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex, false, true);
                re = false;
            }
            return re;
        }
        private void LoadFields()
        {
            // The grid gets the table directly; its columns are then set up in
            // ultraGridAllItems_InitializeLayout.
            DataTable fields = _model.GetAllFields();
            this.ultraGridAllItems.DataSource = fields;
        }
        private void LoadProperties()
        {
            this.txtOtherKey.Text = MesaUtilsBase.ParseString(_model.GetValue(ObjectField.Key));

            // An empty Guid is shown as a blank box instead of the all-zero Guid text.
            Guid importId = MesaUtilsBase.ParseGuid(_model.GetValue(ObjectField.ImportId));
            if (importId != Guid.Empty)
            {
                this.txtImportId.Text = importId.ToString();
            }
            else
            {
                this.txtImportId.Text = string.Empty;
            }

            // Set before the name, id and icon lines below, which all read it.
            this._nameTypeToOpen = _model.ToNameGuidType();
            this.txtObjectName.Text = this._nameTypeToOpen.Name;
            this.txtObjectID.Text = this._nameTypeToOpen.GuidId.ToString();
            //object type
            string objectTypeName = MesaSchema.Instance.ObjectSingularNameGet(this._nameTypeToOpen.Type);
            // For type 3 with singular name "Task" the label reads "Task  (3)". If the name is
            // empty, the format gives "  (3)" and TrimStart leaves "(3)".
            this.lblObjectType.Text = string.Format("{0}  ({1})", objectTypeName, this._nameTypeToOpen.Type).TrimStart();
            //subtype
            string subTypeName = string.Empty;
            // Subtype 0 is shown as "None  (0)" without asking the schema.
            if (this._nameTypeToOpen.SubType == 0)
            {
                subTypeName = "None";
            }
            else
            {
                subTypeName = MesaSchema.Instance.SubTypeNameGet(this._nameTypeToOpen.Type, this._nameTypeToOpen.SubType);
            }
            this.lblSubType.Text = string.Format("{0}  ({1})", subTypeName, this._nameTypeToOpen.SubType).TrimStart();

            // ViewUnpublished is passed as the fallback value for the parse.
            AccessLevel access = MesaUtilsBase.ParseEnumerator<AccessLevel>(_model.AccessLevel, AccessLevel.ViewUnpublished);
            this.lblAccess.Text = access.ToString().TrimStart();

            MesaObjectPriority priority = MesaUtilsBase.ParseEnumerator<MesaObjectPriority>(_model.GetValue(ObjectField.Priority), MesaObjectPriority.Low);
            this.lblPriority.Text = priority.ToString().TrimStart();

            // A DateTime.MinValue result is shown as "Unknown". Other dates use "g", the current
            // culture's short date and short time.
            DateTime dtDt = MesaUtilsBase.ParseDate(_model.GetValue(ObjectField.DateCreated));
            if (dtDt != DateTime.MinValue)
            {
                this.lblCreatedDate.Text = dtDt.ToString("g");
            }
            else
            {
                this.lblCreatedDate.Text = "Unknown";
            }


            dtDt = MesaUtilsBase.ParseDate(_model.GetValue(ObjectField.DateModified));
            if (dtDt != DateTime.MinValue)
            {
                this.lblModifiedDate.Text = dtDt.ToString("g");
            }
            else
            {
                this.lblModifiedDate.Text = "Unknown";
            }

            if (_model.Inactive)
            {
                this.lblActiveStatus.Text = "Inactive";
            }
            else
            {
                this.lblActiveStatus.Text = "Active";
            }


            this.ShowObjectIcon();

            // The "as" cast means a null value, or a value that is not a NameGuidType, is shown as
            // "Unknown".
            NameGuidType owner = _model.GetValue(ObjectField.OwnerId) as NameGuidType;
            if (owner != null)
            {
                this.lblOwner.Text = owner.Name;
            }
            else
            {
                this.lblOwner.Text = "Unknown";
            }

            NameGuidType creator = _model.GetValue(ObjectField.Creator) as NameGuidType;
            if (creator != null)
            {
                this.lblCreator.Text = creator.Name;
            }
            else
            {
                this.lblCreator.Text = "Unknown";
            }
        }

        private void ShowObjectIcon()
        {
            // Clears any previous image when there is no name and type to show.
            if (this._nameTypeToOpen == null)
            {
                this.ultraPictureBox1.Image = null;
                return;
            }
            this.ultraPictureBox1.Image = this._imageManage.GetImage(this._nameTypeToOpen.Type, ImageSize.Large);
        }
		/// <summary>
		/// Runs when the fields table is bound. Band 0 is that table.
		/// </summary>
		private void ultraGridAllItems_InitializeLayout(object sender, Infragistics.Win.UltraWinGrid.InitializeLayoutEventArgs e)
		{
			UltraGridBand mainBand = e.Layout.Bands[0];

			mainBand.Override.BorderStyleRow = UIElementBorderStyle.None;
			mainBand.Override.HeaderClickAction = Infragistics.Win.UltraWinGrid.HeaderClickAction.SortMulti;
			// Makes the grid read-only, overriding the EditAndSelectText click action set in the
			// designer.
			mainBand.Override.AllowUpdate = DefaultableBoolean.False;

			// All rows share one height. Rows grow to at most 10 lines of text.
			e.Layout.Override.RowSizing = RowSizing.Sychronized;
			e.Layout.Override.RowSizingAutoMaxLines = 10;

			
			//hide objectid column from user
			UltraGridColumn col = null;
			// Each block runs only when the helper reports the column, with col reused by ref. A
			// missing column is skipped.
			if (InfragisticsWork.GetBandColumn(mainBand, "objectid", ref col))
			{
				col.Hidden = true;
			}
			if (InfragisticsWork.GetBandColumn(mainBand, "label", ref col))
			{
				col.Header.Caption = "Name";
				// Positions 0, 1 and 2 order the columns as Name, Value, Type.
				col.Header.VisiblePosition = 0;
				col.SortIndicator = SortIndicator.None;
			}
			
			//set width of value column
			if (InfragisticsWork.GetBandColumn(mainBand, "val", ref col))
			{
				col.Width = 200;
				col.Header.VisiblePosition = 1;
				col.Header.Caption = "Value";
			}
			if (InfragisticsWork.GetBandColumn(mainBand, "type", ref col))
			{
				col.Header.Caption = "Type";
				col.Header.VisiblePosition = 2;
			}

		}

		private void ultraGridAllItems_InitializeRow(object sender, Infragistics.Win.UltraWinGrid.InitializeRowEventArgs e)
		{
            // The type cell is parsed with 0 as the fallback, so a missing or non-numeric type
            // skips the lookup. Only a positive lookup id puts a small icon on the label cell.
            int type = MesaUtilsBase.ParseInteger(e.Row.Cells["type"].Value, 0);
            if (type > 0)
            {
                int lookupId = MesaSchema.Instance.ItemGetLookupType(this._model.ObjectType, type);
                if (lookupId > 0)
                {
                    e.Row.Cells["label"].Appearance.Image = _imageManage.GetImage(lookupId, ImageSize.Small);
                }
            }
		}

        /// <summary>
        /// Reloads in place from whatever Guid text is in txtObjectID, which is not read-only,
        /// unlike the name box. The result is ignored, so a failed reload leaves the form open.
        /// </summary>
        private void ultraLabel12_DoubleClick(object sender, EventArgs e)
        {
            Guid guidId = MesaUtilsBase.ParseGuid(this.txtObjectID.Text);
            if (guidId != Guid.Empty)
            {
                _objectId = guidId;
                GetAndShowObject();
            }
        }

		private void ultrabtnClose_Click(object sender, System.EventArgs e)
		{
			// The designer gives this button DialogResult.OK, but this handler sets Cancel before
			// closing.
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

		private void ultrabtnOpen_Click(object sender, System.EventArgs e)
		{
			// OK is the result that tells Open apart from Close.
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// True only on an explicit Dispose; the designer's components are released before the
			// base form is disposed.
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
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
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
			Infragistics.Win.Appearance appearance47 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance48 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance49 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance50 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance51 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance22 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance23 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance24 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance25 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance26 = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinTabControl.UltraTab ultraTab1 = new Infragistics.Win.UltraWinTabControl.UltraTab();
			Infragistics.Win.Appearance appearance27 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance28 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance29 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance30 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance31 = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinTabControl.UltraTab ultraTab2 = new Infragistics.Win.UltraWinTabControl.UltraTab();
			Infragistics.Win.Appearance appearance32 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance33 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance34 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance35 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance36 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance37 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance38 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance39 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance40 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance41 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance42 = new Infragistics.Win.Appearance();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ObjectPropertiesForm));
            this.ultraTabPageControl1 = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
            this.lblModifiedDate = new Infragistics.Win.Misc.UltraLabel();
            this.lblActiveStatus = new Infragistics.Win.Misc.UltraLabel();
            this.lblCreatedDate = new Infragistics.Win.Misc.UltraLabel();
            this.txtOtherKey = new Infragistics.Win.Misc.UltraLabel();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.txtObjectName = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
            this.txtObjectID = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.ultraPictureBox1 = new Infragistics.Win.UltraWinEditors.UltraPictureBox();
            this.ultraLabel8 = new Infragistics.Win.Misc.UltraLabel();
            this.ultraLabel6 = new Infragistics.Win.Misc.UltraLabel();
            this.ultraLabel4 = new Infragistics.Win.Misc.UltraLabel();
            this.ultraLabel1 = new Infragistics.Win.Misc.UltraLabel();
            this.ultraLabel11 = new Infragistics.Win.Misc.UltraLabel();
            this.ultraLabel9 = new Infragistics.Win.Misc.UltraLabel();
            this.ultraLabel7 = new Infragistics.Win.Misc.UltraLabel();
            this.ultraLabel5 = new Infragistics.Win.Misc.UltraLabel();
            this.ultraLabel13 = new Infragistics.Win.Misc.UltraLabel();
            this.ultraLabel2 = new Infragistics.Win.Misc.UltraLabel();
            this.lblObjectType = new Infragistics.Win.Misc.UltraLabel();
            this.lblPriority = new Infragistics.Win.Misc.UltraLabel();
            this.lblSubType = new Infragistics.Win.Misc.UltraLabel();
            this.lblCreator = new Infragistics.Win.Misc.UltraLabel();
            this.lblAccess = new Infragistics.Win.Misc.UltraLabel();
            this.lblOwner = new Infragistics.Win.Misc.UltraLabel();
            this.ultraLabel12 = new Infragistics.Win.Misc.UltraLabel();
            this.ultraLabel10 = new Infragistics.Win.Misc.UltraLabel();
            this.ultraLabel3 = new Infragistics.Win.Misc.UltraLabel();
            this.txtImportId = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
            this.utpItems = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
            this.ultraGridAllItems = new Infragistics.Win.UltraWinGrid.UltraGrid();
            this.ultrabtnClose = new Infragistics.Win.Misc.UltraButton();
            this.ultrabtnOpen = new Infragistics.Win.Misc.UltraButton();
            this.ultraTabSharedControlsPage1 = new Infragistics.Win.UltraWinTabControl.UltraTabSharedControlsPage();
            this.utpAdvanced = new Infragistics.Win.UltraWinTabControl.UltraTabControl();
            this.ultraTabPageControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtObjectName)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtObjectID)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtImportId)).BeginInit();
            this.utpItems.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.utpAdvanced)).BeginInit();
            this.utpAdvanced.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraGridAllItems)).BeginInit();
            this.SuspendLayout();
            // 
            // ultraTabPageControl1
            // 
            this.ultraTabPageControl1.Controls.Add(this.lblModifiedDate);
            this.ultraTabPageControl1.Controls.Add(this.lblActiveStatus);
            this.ultraTabPageControl1.Controls.Add(this.lblCreatedDate);
            this.ultraTabPageControl1.Controls.Add(this.txtOtherKey);
            this.ultraTabPageControl1.Controls.Add(this.groupBox3);
            this.ultraTabPageControl1.Controls.Add(this.txtObjectName);
            this.ultraTabPageControl1.Controls.Add(this.txtObjectID);
            this.ultraTabPageControl1.Controls.Add(this.groupBox2);
            this.ultraTabPageControl1.Controls.Add(this.groupBox1);
            this.ultraTabPageControl1.Controls.Add(this.ultraPictureBox1);
            this.ultraTabPageControl1.Controls.Add(this.ultraLabel8);
            this.ultraTabPageControl1.Controls.Add(this.ultraLabel6);
            this.ultraTabPageControl1.Controls.Add(this.ultraLabel4);
            this.ultraTabPageControl1.Controls.Add(this.ultraLabel1);
            this.ultraTabPageControl1.Controls.Add(this.ultraLabel11);
            this.ultraTabPageControl1.Controls.Add(this.ultraLabel9);
            this.ultraTabPageControl1.Controls.Add(this.ultraLabel7);
            this.ultraTabPageControl1.Controls.Add(this.ultraLabel5);
            this.ultraTabPageControl1.Controls.Add(this.ultraLabel13);
            this.ultraTabPageControl1.Controls.Add(this.ultraLabel2);
            this.ultraTabPageControl1.Controls.Add(this.lblObjectType);
            this.ultraTabPageControl1.Controls.Add(this.lblPriority);
            this.ultraTabPageControl1.Controls.Add(this.lblSubType);
            this.ultraTabPageControl1.Controls.Add(this.lblCreator);
            this.ultraTabPageControl1.Controls.Add(this.lblAccess);
            this.ultraTabPageControl1.Controls.Add(this.lblOwner);
            this.ultraTabPageControl1.Controls.Add(this.ultraLabel12);
            this.ultraTabPageControl1.Controls.Add(this.ultraLabel10);
            this.ultraTabPageControl1.Controls.Add(this.ultraLabel3);
            this.ultraTabPageControl1.Controls.Add(this.txtImportId);
            this.ultraTabPageControl1.Location = new System.Drawing.Point(-10000, -10000);
            this.ultraTabPageControl1.Name = "ultraTabPageControl1";
            this.ultraTabPageControl1.Size = new System.Drawing.Size(381, 447);
            // 
            // lblModifiedDate
            // 
            this.lblModifiedDate.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            appearance1.BackColorAlpha = Infragistics.Win.Alpha.Transparent;
            appearance1.TextVAlignAsString = "Middle";
            this.lblModifiedDate.Appearance = appearance1;
            this.lblModifiedDate.Location = new System.Drawing.Point(143, 368);
            this.lblModifiedDate.Name = "lblModifiedDate";
            this.lblModifiedDate.Size = new System.Drawing.Size(228, 23);
            this.lblModifiedDate.TabIndex = 26;
            // 
            // lblActiveStatus
            // 
            this.lblActiveStatus.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            appearance2.BackColorAlpha = Infragistics.Win.Alpha.Transparent;
            appearance2.TextVAlignAsString = "Middle";
            this.lblActiveStatus.Appearance = appearance2;
            this.lblActiveStatus.Location = new System.Drawing.Point(144, 405);
            this.lblActiveStatus.Name = "lblActiveStatus";
            this.lblActiveStatus.Size = new System.Drawing.Size(228, 23);
            this.lblActiveStatus.TabIndex = 29;
            // 
            // lblCreatedDate
            // 
            this.lblCreatedDate.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            appearance3.BackColorAlpha = Infragistics.Win.Alpha.Transparent;
            appearance3.TextVAlignAsString = "Middle";
            this.lblCreatedDate.Appearance = appearance3;
            this.lblCreatedDate.Location = new System.Drawing.Point(143, 339);
            this.lblCreatedDate.Name = "lblCreatedDate";
            this.lblCreatedDate.Size = new System.Drawing.Size(228, 23);
            this.lblCreatedDate.TabIndex = 24;
            // 
            // txtOtherKey
            // 
            this.txtOtherKey.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            appearance4.BackColorAlpha = Infragistics.Win.Alpha.Transparent;
            appearance4.TextTrimming = Infragistics.Win.TextTrimming.EllipsisCharacter;
            appearance4.TextVAlignAsString = "Middle";
            this.txtOtherKey.Appearance = appearance4;
            this.txtOtherKey.Location = new System.Drawing.Point(143, 271);
            this.txtOtherKey.Name = "txtOtherKey";
            this.txtOtherKey.Size = new System.Drawing.Size(227, 23);
            this.txtOtherKey.TabIndex = 19;
            this.txtOtherKey.WrapText = false;
            // 
            // groupBox3
            // 
            this.groupBox3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox3.Location = new System.Drawing.Point(28, 397);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(343, 2);
            this.groupBox3.TabIndex = 27;
            this.groupBox3.TabStop = false;
            // 
            // txtObjectName
            // 
            this.txtObjectName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            appearance5.BackColor = System.Drawing.Color.Transparent;
            appearance5.BorderColor = System.Drawing.Color.Transparent;
            this.txtObjectName.Appearance = appearance5;
            this.txtObjectName.BackColor = System.Drawing.Color.Transparent;
            this.txtObjectName.Location = new System.Drawing.Point(143, 22);
            this.txtObjectName.Name = "txtObjectName";
            this.txtObjectName.ReadOnly = true;
            this.txtObjectName.Size = new System.Drawing.Size(227, 21);
            this.txtObjectName.TabIndex = 2;
            // 
            // txtObjectID
            // 
            this.txtObjectID.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            appearance6.BackColor = System.Drawing.Color.Transparent;
            appearance6.BorderColor = System.Drawing.Color.Transparent;
            this.txtObjectID.Appearance = appearance6;
            this.txtObjectID.BackColor = System.Drawing.Color.Transparent;
            this.txtObjectID.Location = new System.Drawing.Point(143, 49);
            this.txtObjectID.Name = "txtObjectID";
            this.txtObjectID.Size = new System.Drawing.Size(227, 21);
            this.txtObjectID.TabIndex = 4;
            // 
            // groupBox2
            // 
            this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox2.Location = new System.Drawing.Point(29, 331);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(343, 2);
            this.groupBox2.TabIndex = 22;
            this.groupBox2.TabStop = false;
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.groupBox1.Location = new System.Drawing.Point(28, 77);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(343, 2);
            this.groupBox1.TabIndex = 5;
            this.groupBox1.TabStop = false;
            // 
            // ultraPictureBox1
            // 
            this.ultraPictureBox1.BackColor = System.Drawing.Color.Transparent;
            this.ultraPictureBox1.BorderShadowColor = System.Drawing.Color.Empty;
            this.ultraPictureBox1.Location = new System.Drawing.Point(29, 30);
            this.ultraPictureBox1.Name = "ultraPictureBox1";
            this.ultraPictureBox1.Size = new System.Drawing.Size(32, 32);
            this.ultraPictureBox1.TabIndex = 0;
            // 
            // ultraLabel8
            // 
            appearance7.BackColorAlpha = Infragistics.Win.Alpha.Transparent;
            appearance7.TextVAlignAsString = "Middle";
            this.ultraLabel8.Appearance = appearance7;
            this.ultraLabel8.Location = new System.Drawing.Point(28, 368);
            this.ultraLabel8.Name = "ultraLabel8";
            this.ultraLabel8.Size = new System.Drawing.Size(109, 23);
            this.ultraLabel8.TabIndex = 25;
            this.ultraLabel8.Text = "Modified:";
            // 
            // ultraLabel6
            // 
            appearance8.BackColorAlpha = Infragistics.Win.Alpha.Transparent;
            appearance8.TextVAlignAsString = "Middle";
            this.ultraLabel6.Appearance = appearance8;
            this.ultraLabel6.Location = new System.Drawing.Point(29, 405);
            this.ultraLabel6.Name = "ultraLabel6";
            this.ultraLabel6.Size = new System.Drawing.Size(108, 23);
            this.ultraLabel6.TabIndex = 28;
            this.ultraLabel6.Text = "Active status:";
            // 
            // ultraLabel4
            // 
            appearance9.BackColorAlpha = Infragistics.Win.Alpha.Transparent;
            appearance9.TextVAlignAsString = "Middle";
            this.ultraLabel4.Appearance = appearance9;
            this.ultraLabel4.Location = new System.Drawing.Point(28, 339);
            this.ultraLabel4.Name = "ultraLabel4";
            this.ultraLabel4.Size = new System.Drawing.Size(109, 23);
            this.ultraLabel4.TabIndex = 23;
            this.ultraLabel4.Text = "Created:";
            // 
            // ultraLabel1
            // 
            appearance10.BackColorAlpha = Infragistics.Win.Alpha.Transparent;
            appearance10.TextVAlignAsString = "Middle";
            this.ultraLabel1.Appearance = appearance10;
            this.ultraLabel1.Location = new System.Drawing.Point(27, 300);
            this.ultraLabel1.Name = "ultraLabel1";
            this.ultraLabel1.Size = new System.Drawing.Size(110, 23);
            this.ultraLabel1.TabIndex = 20;
            this.ultraLabel1.Text = "Import ID:";
            // 
            // ultraLabel11
            // 
            appearance11.BackColorAlpha = Infragistics.Win.Alpha.Transparent;
            appearance11.TextVAlignAsString = "Middle";
            this.ultraLabel11.Appearance = appearance11;
            this.ultraLabel11.Location = new System.Drawing.Point(28, 271);
            this.ultraLabel11.Name = "ultraLabel11";
            this.ultraLabel11.Size = new System.Drawing.Size(110, 23);
            this.ultraLabel11.TabIndex = 18;
            this.ultraLabel11.Text = "Other:";
            // 
            // ultraLabel9
            // 
            appearance12.BackColorAlpha = Infragistics.Win.Alpha.Transparent;
            appearance12.TextVAlignAsString = "Middle";
            this.ultraLabel9.Appearance = appearance12;
            this.ultraLabel9.Location = new System.Drawing.Point(28, 242);
            this.ultraLabel9.Name = "ultraLabel9";
            this.ultraLabel9.Size = new System.Drawing.Size(110, 23);
            this.ultraLabel9.TabIndex = 16;
            this.ultraLabel9.Text = "Type:";
            // 
            // ultraLabel7
            // 
            appearance13.BackColorAlpha = Infragistics.Win.Alpha.Transparent;
            appearance13.TextVAlignAsString = "Middle";
            this.ultraLabel7.Appearance = appearance13;
            this.ultraLabel7.Location = new System.Drawing.Point(28, 213);
            this.ultraLabel7.Name = "ultraLabel7";
            this.ultraLabel7.Size = new System.Drawing.Size(110, 23);
            this.ultraLabel7.TabIndex = 14;
            this.ultraLabel7.Text = "Priority:";
            // 
            // ultraLabel5
            // 
            appearance14.BackColorAlpha = Infragistics.Win.Alpha.Transparent;
            appearance14.TextVAlignAsString = "Middle";
            this.ultraLabel5.Appearance = appearance14;
            this.ultraLabel5.Location = new System.Drawing.Point(28, 184);
            this.ultraLabel5.Name = "ultraLabel5";
            this.ultraLabel5.Size = new System.Drawing.Size(110, 23);
            this.ultraLabel5.TabIndex = 12;
            this.ultraLabel5.Text = "Class:";
            // 
            // ultraLabel13
            // 
            appearance15.BackColorAlpha = Infragistics.Win.Alpha.Transparent;
            appearance15.TextVAlignAsString = "Middle";
            this.ultraLabel13.Appearance = appearance15;
            this.ultraLabel13.Location = new System.Drawing.Point(28, 126);
            this.ultraLabel13.Name = "ultraLabel13";
            this.ultraLabel13.Size = new System.Drawing.Size(110, 23);
            this.ultraLabel13.TabIndex = 8;
            this.ultraLabel13.Text = "Creator:";
            // 
            // ultraLabel2
            // 
            appearance16.BackColorAlpha = Infragistics.Win.Alpha.Transparent;
            appearance16.TextVAlignAsString = "Middle";
            this.ultraLabel2.Appearance = appearance16;
            this.ultraLabel2.Location = new System.Drawing.Point(28, 97);
            this.ultraLabel2.Name = "ultraLabel2";
            this.ultraLabel2.Size = new System.Drawing.Size(110, 23);
            this.ultraLabel2.TabIndex = 6;
            this.ultraLabel2.Text = "Owner:";
            // 
            // lblObjectType
            // 
            this.lblObjectType.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            appearance17.BackColorAlpha = Infragistics.Win.Alpha.Transparent;
            appearance17.TextVAlignAsString = "Middle";
            this.lblObjectType.Appearance = appearance17;
            this.lblObjectType.Location = new System.Drawing.Point(143, 242);
            this.lblObjectType.Name = "lblObjectType";
            this.lblObjectType.Size = new System.Drawing.Size(227, 23);
            this.lblObjectType.TabIndex = 17;
            // 
            // lblPriority
            // 
            this.lblPriority.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            appearance18.BackColorAlpha = Infragistics.Win.Alpha.Transparent;
            appearance18.TextVAlignAsString = "Middle";
            this.lblPriority.Appearance = appearance18;
            this.lblPriority.Location = new System.Drawing.Point(143, 213);
            this.lblPriority.Name = "lblPriority";
            this.lblPriority.Size = new System.Drawing.Size(227, 23);
            this.lblPriority.TabIndex = 15;
            // 
            // lblSubType
            // 
            this.lblSubType.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            appearance19.BackColorAlpha = Infragistics.Win.Alpha.Transparent;
            appearance19.TextVAlignAsString = "Middle";
            this.lblSubType.Appearance = appearance19;
            this.lblSubType.Location = new System.Drawing.Point(143, 184);
            this.lblSubType.Name = "lblSubType";
            this.lblSubType.Size = new System.Drawing.Size(227, 23);
            this.lblSubType.TabIndex = 13;
            // 
            // lblCreator
            // 
            this.lblCreator.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            appearance20.BackColorAlpha = Infragistics.Win.Alpha.Transparent;
            appearance20.TextVAlignAsString = "Middle";
            this.lblCreator.Appearance = appearance20;
            this.lblCreator.Location = new System.Drawing.Point(143, 126);
            this.lblCreator.Name = "lblCreator";
            this.lblCreator.Size = new System.Drawing.Size(227, 23);
            this.lblCreator.TabIndex = 9;
            // 
            // lblAccess
            // 
            this.lblAccess.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            appearance21.BackColorAlpha = Infragistics.Win.Alpha.Transparent;
            appearance21.TextVAlignAsString = "Middle";
            this.lblAccess.Appearance = appearance21;
            this.lblAccess.Location = new System.Drawing.Point(143, 155);
            this.lblAccess.Name = "lblAccess";
            this.lblAccess.Size = new System.Drawing.Size(227, 23);
            this.lblAccess.TabIndex = 11;
            // 
            // lblOwner
            // 
            this.lblOwner.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            appearance47.BackColorAlpha = Infragistics.Win.Alpha.Transparent;
            appearance47.TextVAlignAsString = "Middle";
            this.lblOwner.Appearance = appearance47;
            this.lblOwner.Location = new System.Drawing.Point(143, 97);
            this.lblOwner.Name = "lblOwner";
            this.lblOwner.Size = new System.Drawing.Size(227, 23);
            this.lblOwner.TabIndex = 7;
            // 
            // ultraLabel12
            // 
            appearance48.BackColorAlpha = Infragistics.Win.Alpha.Transparent;
            appearance48.TextVAlignAsString = "Middle";
            this.ultraLabel12.Appearance = appearance48;
            this.ultraLabel12.Location = new System.Drawing.Point(74, 49);
            this.ultraLabel12.Name = "ultraLabel12";
            this.ultraLabel12.Size = new System.Drawing.Size(63, 21);
            this.ultraLabel12.TabIndex = 3;
            this.ultraLabel12.Text = "ID:";
            this.ultraLabel12.DoubleClick += new System.EventHandler(this.ultraLabel12_DoubleClick);
            // 
            // ultraLabel10
            // 
            appearance49.BackColorAlpha = Infragistics.Win.Alpha.Transparent;
            appearance49.TextVAlignAsString = "Middle";
            this.ultraLabel10.Appearance = appearance49;
            this.ultraLabel10.Location = new System.Drawing.Point(74, 22);
            this.ultraLabel10.Name = "ultraLabel10";
            this.ultraLabel10.Size = new System.Drawing.Size(63, 21);
            this.ultraLabel10.TabIndex = 1;
            this.ultraLabel10.Text = "Name:";
            // 
            // ultraLabel3
            // 
            appearance50.BackColorAlpha = Infragistics.Win.Alpha.Transparent;
            appearance50.TextVAlignAsString = "Middle";
            this.ultraLabel3.Appearance = appearance50;
            this.ultraLabel3.Location = new System.Drawing.Point(28, 155);
            this.ultraLabel3.Name = "ultraLabel3";
            this.ultraLabel3.Size = new System.Drawing.Size(110, 23);
            this.ultraLabel3.TabIndex = 10;
            this.ultraLabel3.Text = "Access:";
            // 
            // txtImportId
            // 
            appearance51.BackColor = System.Drawing.Color.Transparent;
            appearance51.BackColorAlpha = Infragistics.Win.Alpha.Transparent;
            this.txtImportId.Appearance = appearance51;
            this.txtImportId.AutoSize = false;
            this.txtImportId.BackColor = System.Drawing.Color.Transparent;
            this.txtImportId.BorderStyle = Infragistics.Win.UIElementBorderStyle.None;
            this.txtImportId.Location = new System.Drawing.Point(143, 300);
            this.txtImportId.Name = "txtImportId";
            this.txtImportId.ReadOnly = true;
            this.txtImportId.Size = new System.Drawing.Size(227, 23);
            this.txtImportId.TabIndex = 21;
            this.txtImportId.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
            // 
            // utpItems
            // 
            this.utpItems.Controls.Add(this.ultraGridAllItems);
            this.utpItems.Location = new System.Drawing.Point(1, 23);
            this.utpItems.Name = "utpItems";
            this.utpItems.Size = new System.Drawing.Size(381, 447);
            // 
            // ultraGridAllItems
            // 
            this.ultraGridAllItems.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            appearance22.BackColor = System.Drawing.SystemColors.Window;
            appearance22.BorderColor = System.Drawing.SystemColors.InactiveCaption;
            this.ultraGridAllItems.DisplayLayout.Appearance = appearance22;
            this.ultraGridAllItems.DisplayLayout.AutoFitStyle = Infragistics.Win.UltraWinGrid.AutoFitStyle.ResizeAllColumns;
            this.ultraGridAllItems.DisplayLayout.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
            this.ultraGridAllItems.DisplayLayout.CaptionVisible = Infragistics.Win.DefaultableBoolean.False;
            appearance23.BackColor = System.Drawing.SystemColors.ActiveBorder;
            appearance23.BackColor2 = System.Drawing.SystemColors.ControlDark;
            appearance23.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
            appearance23.BorderColor = System.Drawing.SystemColors.Window;
            this.ultraGridAllItems.DisplayLayout.GroupByBox.Appearance = appearance23;
            appearance24.ForeColor = System.Drawing.SystemColors.GrayText;
            this.ultraGridAllItems.DisplayLayout.GroupByBox.BandLabelAppearance = appearance24;
            this.ultraGridAllItems.DisplayLayout.GroupByBox.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
            this.ultraGridAllItems.DisplayLayout.GroupByBox.Hidden = true;
            appearance25.BackColor = System.Drawing.SystemColors.ControlLightLight;
            appearance25.BackColor2 = System.Drawing.SystemColors.Control;
            appearance25.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
            appearance25.ForeColor = System.Drawing.SystemColors.GrayText;
            this.ultraGridAllItems.DisplayLayout.GroupByBox.PromptAppearance = appearance25;
            this.ultraGridAllItems.DisplayLayout.MaxColScrollRegions = 1;
            this.ultraGridAllItems.DisplayLayout.MaxRowScrollRegions = 1;
            appearance26.BackColor = System.Drawing.SystemColors.Window;
            appearance26.ForeColor = System.Drawing.SystemColors.ControlText;
            this.ultraGridAllItems.DisplayLayout.Override.ActiveCellAppearance = appearance26;
            appearance27.BackColor = System.Drawing.SystemColors.Highlight;
            appearance27.ForeColor = System.Drawing.SystemColors.HighlightText;
            this.ultraGridAllItems.DisplayLayout.Override.ActiveRowAppearance = appearance27;
            this.ultraGridAllItems.DisplayLayout.Override.BorderStyleCell = Infragistics.Win.UIElementBorderStyle.Dotted;
            this.ultraGridAllItems.DisplayLayout.Override.BorderStyleRow = Infragistics.Win.UIElementBorderStyle.Dotted;
            appearance28.BackColor = System.Drawing.SystemColors.Window;
            this.ultraGridAllItems.DisplayLayout.Override.CardAreaAppearance = appearance28;
            appearance29.BorderColor = System.Drawing.Color.Silver;
            appearance29.TextTrimming = Infragistics.Win.TextTrimming.EllipsisCharacter;
            this.ultraGridAllItems.DisplayLayout.Override.CellAppearance = appearance29;
            this.ultraGridAllItems.DisplayLayout.Override.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.EditAndSelectText;
            this.ultraGridAllItems.DisplayLayout.Override.CellPadding = 0;
            appearance30.BackColor = System.Drawing.SystemColors.Control;
            appearance30.BackColor2 = System.Drawing.SystemColors.ControlDark;
            appearance30.BackGradientAlignment = Infragistics.Win.GradientAlignment.Element;
            appearance30.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
            appearance30.BorderColor = System.Drawing.SystemColors.Window;
            this.ultraGridAllItems.DisplayLayout.Override.GroupByRowAppearance = appearance30;
            appearance31.TextHAlignAsString = "Left";
            this.ultraGridAllItems.DisplayLayout.Override.HeaderAppearance = appearance31;
            this.ultraGridAllItems.DisplayLayout.Override.HeaderClickAction = Infragistics.Win.UltraWinGrid.HeaderClickAction.SortMulti;
            this.ultraGridAllItems.DisplayLayout.Override.HeaderStyle = Infragistics.Win.HeaderStyle.WindowsXPCommand;
            appearance32.BackColor = System.Drawing.SystemColors.Window;
            appearance32.BorderColor = System.Drawing.Color.Silver;
            this.ultraGridAllItems.DisplayLayout.Override.RowAppearance = appearance32;
            this.ultraGridAllItems.DisplayLayout.Override.RowSelectors = Infragistics.Win.DefaultableBoolean.False;
            appearance33.BackColor = System.Drawing.SystemColors.ControlLight;
            this.ultraGridAllItems.DisplayLayout.Override.TemplateAddRowAppearance = appearance33;
            this.ultraGridAllItems.DisplayLayout.ScrollBounds = Infragistics.Win.UltraWinGrid.ScrollBounds.ScrollToFill;
            this.ultraGridAllItems.DisplayLayout.ScrollStyle = Infragistics.Win.UltraWinGrid.ScrollStyle.Immediate;
            this.ultraGridAllItems.DisplayLayout.ViewStyleBand = Infragistics.Win.UltraWinGrid.ViewStyleBand.OutlookGroupBy;
            this.ultraGridAllItems.Location = new System.Drawing.Point(14, 14);
            this.ultraGridAllItems.Name = "ultraGridAllItems";
            this.ultraGridAllItems.Size = new System.Drawing.Size(352, 417);
            this.ultraGridAllItems.TabIndex = 0;
            this.ultraGridAllItems.Text = "ultraGrid1";
            this.ultraGridAllItems.InitializeRow += new Infragistics.Win.UltraWinGrid.InitializeRowEventHandler(this.ultraGridAllItems_InitializeRow);
            this.ultraGridAllItems.InitializeLayout += new Infragistics.Win.UltraWinGrid.InitializeLayoutEventHandler(this.ultraGridAllItems_InitializeLayout);
            // 
            // ultrabtnClose
            // 
            this.ultrabtnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.ultrabtnClose.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.ultrabtnClose.Location = new System.Drawing.Point(321, 491);
            this.ultrabtnClose.Name = "ultrabtnClose";
            this.ultrabtnClose.Size = new System.Drawing.Size(75, 23);
            this.ultrabtnClose.TabIndex = 2;
            this.ultrabtnClose.Text = "Close";
            this.ultrabtnClose.Click += new System.EventHandler(this.ultrabtnClose_Click);
            // 
            // ultrabtnOpen
            // 
            this.ultrabtnOpen.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.ultrabtnOpen.Location = new System.Drawing.Point(237, 491);
            this.ultrabtnOpen.Name = "ultrabtnOpen";
            this.ultrabtnOpen.Size = new System.Drawing.Size(75, 23);
            this.ultrabtnOpen.TabIndex = 1;
            this.ultrabtnOpen.Text = "Open";
            this.ultrabtnOpen.Click += new System.EventHandler(this.ultrabtnOpen_Click);
            // 
            // ultraTabSharedControlsPage1
            // 
            this.ultraTabSharedControlsPage1.Location = new System.Drawing.Point(-10000, -10000);
            this.ultraTabSharedControlsPage1.Name = "ultraTabSharedControlsPage1";
            this.ultraTabSharedControlsPage1.Size = new System.Drawing.Size(381, 447);
            // 
            // utpAdvanced
            // 
            appearance34.BackColor = System.Drawing.SystemColors.ControlLightLight;
            appearance34.BackColor2 = System.Drawing.SystemColors.ControlLightLight;
            appearance34.BackColorDisabled = System.Drawing.SystemColors.ControlLightLight;
            appearance34.BackColorDisabled2 = System.Drawing.SystemColors.ControlLightLight;
            this.utpAdvanced.ActiveTabAppearance = appearance34;
            this.utpAdvanced.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.utpAdvanced.Controls.Add(this.ultraTabSharedControlsPage1);
            this.utpAdvanced.Controls.Add(this.ultraTabPageControl1);
            this.utpAdvanced.Controls.Add(this.utpItems);
            this.utpAdvanced.Location = new System.Drawing.Point(12, 12);
            this.utpAdvanced.Name = "utpAdvanced";
            appearance35.BackColor = System.Drawing.SystemColors.ControlLightLight;
            appearance35.BackColor2 = System.Drawing.SystemColors.ControlLightLight;
            this.utpAdvanced.SelectedTabAppearance = appearance35;
            this.utpAdvanced.SharedControlsPage = this.ultraTabSharedControlsPage1;
            this.utpAdvanced.Size = new System.Drawing.Size(385, 473);
            this.utpAdvanced.TabIndex = 0;
            appearance36.BackColor = System.Drawing.SystemColors.ControlLightLight;
            appearance36.BackColor2 = System.Drawing.SystemColors.ControlLightLight;
            ultraTab1.ActiveAppearance = appearance36;
            appearance37.BackColor = System.Drawing.SystemColors.ControlLightLight;
            appearance37.BackColor2 = System.Drawing.SystemColors.ControlLightLight;
            ultraTab1.Appearance = appearance37;
            appearance38.BackColor = System.Drawing.SystemColors.ControlLightLight;
            appearance38.BackColor2 = System.Drawing.SystemColors.ControlLightLight;
            ultraTab1.ClientAreaAppearance = appearance38;
            appearance39.BackColor = System.Drawing.SystemColors.ControlLightLight;
            appearance39.BackColor2 = System.Drawing.SystemColors.ControlLightLight;
            ultraTab1.HotTrackAppearance = appearance39;
            appearance40.BackColor = System.Drawing.SystemColors.ControlLightLight;
            appearance40.BackColor2 = System.Drawing.SystemColors.ControlLightLight;
            ultraTab1.SelectedAppearance = appearance40;
            ultraTab1.TabPage = this.ultraTabPageControl1;
            ultraTab1.Text = "General";
            appearance41.BackColor = System.Drawing.SystemColors.ControlLightLight;
            appearance41.BackColor2 = System.Drawing.SystemColors.ControlLightLight;
            appearance42.BackColor = System.Drawing.SystemColors.ControlLightLight;
            appearance42.BackColor2 = System.Drawing.SystemColors.ControlLightLight;
            ultraTab2.ActiveAppearance = appearance41;
            ultraTab2.Appearance = appearance42;
            ultraTab2.TabPage = this.utpItems;
            ultraTab2.Text = "Fields";
            this.utpAdvanced.Tabs.AddRange(new Infragistics.Win.UltraWinTabControl.UltraTab[] {
            ultraTab1,
            ultraTab2});
            // 
            // ObjectPropertiesForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(411, 521);
            this.Controls.Add(this.ultrabtnClose);
            this.Controls.Add(this.ultrabtnOpen);
            this.Controls.Add(this.utpAdvanced);
            this.ForeColor = System.Drawing.Color.Black;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(427, 559);
            this.Name = "ObjectPropertiesForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Torlaro Item Properties";
            this.Load += new System.EventHandler(this.ObjectPropertiesForm_Load);
            this.ultraTabPageControl1.ResumeLayout(false);
            this.ultraTabPageControl1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtObjectName)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtObjectID)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtImportId)).EndInit();
            this.utpItems.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.utpAdvanced)).EndInit();
            this.utpAdvanced.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ultraGridAllItems)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion
	}
}
