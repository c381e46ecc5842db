/*
 * Lists the stored mail merge templates of one object type and returns the chosen template's id.
 * OnLoad fills the type box, sets _loaded, and then fetches the templates once. Each later type
 * change fetches them again from OutlookRequestManager. Each row's Tag holds its template id.
 * Accept copies that id into _selectedTemplateId before closing with OK, by either the Open button
 * or a double-click.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Mesa;
using MesaUtilities;

namespace MesaUI
{
    /// <summary>
    /// Picks an e-mail merge template stored on the server: the templates of the chosen object type
    /// (or of SingleObjectType only) are listed by name; OK gives SelectedTemplateId.
    /// </summary>
    public class OpenTemplateView : Form
    {
        private readonly MesaApiUi _mesaApi;
        /// <summary>
        /// Any value of 0 or more fixes the list to that type, because LoadTypes tests &gt;= 0.
        /// </summary>
        private int _singleObjectType = -1;
        /// <summary>
        /// Stays -1 unless Accept runs with exactly one selected row.
        /// </summary>
        private int _selectedTemplateId = -1;
        /// <summary>
        /// False while LoadTypes selects the first type. The SelectedIndexChanged that this raises
        /// then skips fetching, so OnLoad's own LoadTemplates call is the only fetch.
        /// </summary>
        private bool _loaded;

        private Label _lblType;
        private ComboBox _cboType;
        private ListView _lvTemplates;
        private ColumnHeader _colName;
        private ColumnHeader _colDescription;
        private ColumnHeader _colSection;
        private Label _lblStatus;
        private Button _btnOK;
        private Button _btnCancel;

        public OpenTemplateView(MesaApiUi mesaApi)
        {
            _mesaApi = mesaApi;
            InitializeComponent();
        }

        /// <summary>Object type whose templates alone are offered; -1 lets the user choose the type.</summary>
        public int SingleObjectType
        {
            get { return _singleObjectType; }
            set { _singleObjectType = value; }
        }

        /// <summary>Id of the chosen template, -1 when none was chosen.</summary>
        public int SelectedTemplateId
        {
            get { return _selectedTemplateId; }
        }

        /// <summary>An object type of the type list.</summary>
        private class TypeItem
        {
            public TypeItem(int objectType, string name)
            {
                ObjectType = objectType;
                Name = name;
            }

            public int ObjectType { get; private set; }

            public string Name { get; private set; }

            public override string ToString()
            {
                return Name;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            LoadTypes();
            _loaded = true;
            LoadTemplates();
        }

        private void LoadTypes()
        {
            _cboType.Items.Clear();
            if (_singleObjectType >= 0)
            {
                _cboType.Items.Add(new TypeItem(_singleObjectType, _mesaApi.Schema.ObjectNameGet(_singleObjectType, false)));
                // Disabled so the user cannot switch away from the fixed type.
                _cboType.Enabled = false;
            }
            else
            {
                foreach (SchemaObject obj in _mesaApi.MailMergeGetObjectTypes())
                {
                    // Falls back to Name when SingularName is empty.
                    _cboType.Items.Add(new TypeItem(obj.Id, obj.SingularName.Length > 0 ? obj.SingularName : obj.Name));
                }
            }
            if (_cboType.Items.Count > 0)
            {
                // With no types, nothing is selected and LoadTemplates stops at its null check.
                _cboType.SelectedIndex = 0;
            }
        }

        /// <summary>Lists the templates of the selected type (the user's and the public ones).</summary>
        private void LoadTemplates()
        {
            // Clearing first and then updating the buttons disables Open. This means no row from a
            // previous type can be accepted while the fetch runs or after it fails.
            _lvTemplates.Items.Clear();
            UpdateButtons();
            TypeItem type = _cboType.SelectedItem as TypeItem;
            if (!_loaded || type == null)
            {
                return;
            }

            MergeTemplateInfo[] templates = null;
            try
            {
                this.Cursor = Cursors.WaitCursor;
                templates = global::MesaApi.OutlookRequestManager.Instance.EMailMergeGetTemplatesList(type.ObjectType, false, string.Empty);
            }
            catch (Exception ex)
            {
                // The list stays empty and the error replaces the status text. The finally block
                // still restores the cursor.
                _lblStatus.Text = "The templates could not be read: " + ex.Message;
                return;
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }

            _lvTemplates.BeginUpdate();
            try
            {
                if (templates != null)
                {
                    foreach (MergeTemplateInfo template in templates)
                    {
                        ListViewItem item = new ListViewItem(template.Name);
                        item.SubItems.Add(template.Description);
                        item.SubItems.Add(template.Section);
                        // Accept casts this Tag back to int.
                        item.Tag = template.TemplateID;
                        _lvTemplates.Items.Add(item);
                    }
                }
            }
            finally
            {
                _lvTemplates.EndUpdate();
            }
            // The status line is cleared when at least one template was listed.
            _lblStatus.Text = (_lvTemplates.Items.Count == 0) ? "No templates are stored for this type." : string.Empty;
        }

        private void UpdateButtons()
        {
            // MultiSelect is off, so this is true whenever any row is selected.
            _btnOK.Enabled = _lvTemplates.SelectedItems.Count == 1;
        }

        private void Accept()
        {
            // A double-click reaches here without going through the button's enabled state, so the
            // selection is checked again.
            if (_lvTemplates.SelectedItems.Count != 1)
            {
                return;
            }
            _selectedTemplateId = (int)_lvTemplates.SelectedItems[0].Tag;
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void OnTypeChanged(object sender, EventArgs e)
        {
            LoadTemplates();
        }

        private void OnTemplateSelectionChanged(object sender, EventArgs e)
        {
            UpdateButtons();
        }

        private void OnTemplateDoubleClick(object sender, EventArgs e)
        {
            Accept();
        }

        private void OnOKClick(object sender, EventArgs e)
        {
            Accept();
        }

        private void InitializeComponent()
        {
            this._lblType = new Label();
            this._cboType = new ComboBox();
            this._lvTemplates = new ListView();
            this._colName = new ColumnHeader();
            this._colDescription = new ColumnHeader();
            this._colSection = new ColumnHeader();
            this._lblStatus = new Label();
            this._btnOK = new Button();
            this._btnCancel = new Button();
            this.SuspendLayout();

            this._lblType.AutoSize = true;
            this._lblType.Location = new Point(9, 15);
            this._lblType.Name = "lblType";
            this._lblType.Text = "Type:";

            this._cboType.DropDownStyle = ComboBoxStyle.DropDownList;
            this._cboType.Location = new Point(60, 12);
            this._cboType.Name = "cboType";
            this._cboType.Size = new Size(200, 21);
            this._cboType.SelectedIndexChanged += new EventHandler(this.OnTypeChanged);

            this._colName.Text = "Name";
            this._colName.Width = 180;
            this._colDescription.Text = "Description";
            this._colDescription.Width = 220;
            this._colSection.Text = "Section";
            this._colSection.Width = 100;

            this._lvTemplates.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this._lvTemplates.Columns.AddRange(new ColumnHeader[] { this._colName, this._colDescription, this._colSection });
            this._lvTemplates.FullRowSelect = true;
            this._lvTemplates.HideSelection = false;
            this._lvTemplates.MultiSelect = false;
            this._lvTemplates.View = View.Details;
            this._lvTemplates.Location = new Point(12, 41);
            this._lvTemplates.Name = "lvTemplates";
            this._lvTemplates.Size = new Size(520, 250);
            this._lvTemplates.SelectedIndexChanged += new EventHandler(this.OnTemplateSelectionChanged);
            this._lvTemplates.DoubleClick += new EventHandler(this.OnTemplateDoubleClick);

            this._lblStatus.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this._lblStatus.Location = new Point(9, 303);
            this._lblStatus.Name = "lblStatus";
            this._lblStatus.Size = new Size(350, 17);

            this._btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this._btnOK.Enabled = false;
            this._btnOK.Location = new Point(376, 299);
            this._btnOK.Name = "btnOK";
            this._btnOK.Size = new Size(75, 23);
            this._btnOK.Text = "Open";
            this._btnOK.Click += new EventHandler(this.OnOKClick);

            this._btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this._btnCancel.DialogResult = DialogResult.Cancel;
            this._btnCancel.Location = new Point(457, 299);
            this._btnCancel.Name = "btnCancel";
            this._btnCancel.Size = new Size(75, 23);
            this._btnCancel.Text = "Cancel";

            this.AcceptButton = this._btnOK;
            this.CancelButton = this._btnCancel;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(544, 334);
            this.Controls.Add(this._lblType);
            this.Controls.Add(this._cboType);
            this.Controls.Add(this._lvTemplates);
            this.Controls.Add(this._lblStatus);
            this.Controls.Add(this._btnOK);
            this.Controls.Add(this._btnCancel);
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Name = "OpenTemplateView";
            this.Text = "Open Template";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
