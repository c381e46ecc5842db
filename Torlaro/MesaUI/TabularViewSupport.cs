/*
 * Caches default column widths read from the server, creates note records under a parent record,
 * and edits a tabular view's properties in a dialog. TabularViewWidthDefaults is one shared
 * instance whose dictionary holds a width per field key, so the server is asked once per key.
 * TorlaroNote.CreateNew first creates and links the note record, then writes its text, then
 * reports the parent as modified. EditPropertiesForm copies a TabularViewInfo into its controls
 * when built, and writes them back only when OK passes the name check.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using Mesa;
using MesaUtilities;

namespace MesaUI {
    /// <summary>
    /// Default widths of the grid's columns, as the server keeps them per field for the screen's
    /// width (read once per field).
    /// </summary>
    public class TabularViewWidthDefaults {
        static readonly TabularViewWidthDefaults _singleInstance = new TabularViewWidthDefaults();
        /// <summary>
        /// Holds -1 as well, so a field with no default or a failed read is not asked again.
        /// </summary>
        readonly Dictionary<string, int> _widths = new Dictionary<string, int>();

        public static TabularViewWidthDefaults SingleInstance {
            get { return _singleInstance; }
        }

        /// <summary>
        /// The default width of a column (by column name or field key), -1 when there is none.
        /// </summary>
        public int GetColWidthDefault(MesaApiUi mesaApiUi, string field) {
            if (string.IsNullOrEmpty(field))
                return -1;
            // The whole lookup, server call and store happen under the lock, so two threads asking
            // for the same field query the server at most once.
            lock (_widths) {
                int width;
                if (_widths.TryGetValue(field, out width))
                    return width;
                width = -1;
                if (mesaApiUi != null) {
                    DataSet set = null;
                    // The server is given the primary screen's width, so the cached width belongs
                    // to that width.
                    string err = mesaApiUi.TabularViewGetColWidthDefaults(field, Screen.PrimaryScreen.Bounds.Width, ref set);
                    if (string.IsNullOrEmpty(err) && set != null && set.Tables.Count > 0 && set.Tables[0].Rows.Count > 0) {
                        DataRow row = set.Tables[0].Rows[0];
                        // Takes the "width" column when the result has one, otherwise the last
                        // column of the first row.
                        object value = row.Table.Columns.Contains("width") ? row["width"] : row[row.Table.Columns.Count - 1];
                        width = MesaUtilsBase.ParseInteger(value, -1);
                    }
                }
                _widths[field] = width;
                return width;
            }
        }
    }

    /// <summary>
    /// Notes: a note is a record of its own, linked to the record it is about, that holds its text
    /// in the description item.
    /// </summary>
    public static class TorlaroNote {
        const int NameLength = 50;

        /// <summary>
        /// Creates a note with text under the parent record; throws when the server refuses.
        /// </summary>
        public static Guid CreateNew(MesaApiUi mesaApiUi, int parentObjectType, Guid parentObjectID, string text) {
            // The name is the first line of the trimmed text, cut to 50 characters: "  Call
            // back\r\nre fees" gives "Call back".
            string name = (text ?? string.Empty).Trim();
            int lineEnd = name.IndexOfAny(new char[] { '\r', '\n' });
            if (lineEnd >= 0)
                name = name.Substring(0, lineEnd);
            if (name.Length > NameLength)
                name = name.Substring(0, NameLength);

            Guid noteId = Guid.Empty;
            int noteType = (int)OutlookCommon.OutlookObjectKeys.TYPE_NOTE;
            // Must come before the text is written, because the item call needs the note id filled
            // in here.
            string err = mesaApiUi.MesaObjectInsertUpdateThenRelate(noteType, name, ref noteId, parentObjectType, parentObjectID, 0);
            if (!string.IsNullOrEmpty(err))
                throw new ApplicationException(err);
            err = mesaApiUi.ItemAddUpdate((int)OutlookCommon.OutlookObjectKeys.FIELD_NOTES_NOTE, text, noteId, noteType);
            if (!string.IsNullOrEmpty(err))
                throw new ApplicationException(err);
            // Reached only when both server calls succeed; a failure throws before the parent is
            // reported modified.
            mesaApiUi.FireObjectModified(parentObjectID);
            return noteId;
        }
    }

    /// <summary>
    /// Edits the name, description and sharing of a tabular view (written into the view info).
    /// </summary>
    public class EditPropertiesForm : Form {
        readonly TabularViewInfo _tabularViewInfo;
        TextBox _tbName;
        TextBox _tbDescription;
        CheckBox _cbPublic;
        CheckBox _cbProtected;
        CheckBox _cbDefault;
        Button _btnOK;
        Button _btnCancel;

        /// <param name="readOnly">Show the properties without letting them be changed.</param>
        public EditPropertiesForm(TabularViewInfo tabularViewInfo, bool readOnly) {
            _tabularViewInfo = tabularViewInfo ?? new TabularViewInfo();
            InitializeComponent();
            _tbName.Text = _tabularViewInfo.Name;
            _tbDescription.Text = _tabularViewInfo.Description;
            _cbPublic.Checked = _tabularViewInfo.Public;
            _cbProtected.Checked = _tabularViewInfo.Protected;
            _cbDefault.Checked = _tabularViewInfo.Default;
            // Either the caller's flag or the view's own IsReadOnly locks the form; with OK
            // disabled only Cancel closes it.
            if (readOnly || _tabularViewInfo.IsReadOnly) {
                _tbName.ReadOnly = true;
                _tbDescription.ReadOnly = true;
                _cbPublic.Enabled = _cbProtected.Enabled = _cbDefault.Enabled = false;
                _btnOK.Enabled = false;
            }
        }

        private void OnOK(object sender, EventArgs e) {
            // An empty or blank name shows a message and keeps the form open without touching the
            // view info.
            if (_tbName.Text.Trim().Length == 0) {
                MessageBox.Show(this, "Please enter a name.", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                DialogResult = DialogResult.None;
                return;
            }
            // The name is stored trimmed; the description is kept as typed.
            _tabularViewInfo.Name = _tbName.Text.Trim();
            _tabularViewInfo.Description = _tbDescription.Text;
            _tabularViewInfo.Public = _cbPublic.Checked;
            _tabularViewInfo.Protected = _cbProtected.Checked;
            _tabularViewInfo.Default = _cbDefault.Checked;
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Cancel carries DialogResult.Cancel, so it closes the form without writing anything back.
        /// </summary>
        private void InitializeComponent() {
            Label lblName = new Label { Text = "Name:", Location = new Point(12, 15), AutoSize = true };
            Label lblDescription = new Label { Text = "Description:", Location = new Point(12, 45), AutoSize = true };
            _tbName = new TextBox { Location = new Point(100, 12), Size = new Size(260, 20), MaxLength = 100 };
            _tbDescription = new TextBox { Location = new Point(100, 42), Size = new Size(260, 60), Multiline = true, MaxLength = 255 };
            _cbPublic = new CheckBox { Text = "Public (other users can use it)", Location = new Point(100, 110), AutoSize = true };
            _cbProtected = new CheckBox { Text = "Protected (only its owner changes it)", Location = new Point(100, 133), AutoSize = true };
            _cbDefault = new CheckBox { Text = "Default list", Location = new Point(100, 156), AutoSize = true };
            _btnOK = new Button { Text = "OK", Location = new Point(204, 185), Size = new Size(75, 25) };
            _btnCancel = new Button { Text = "Cancel", Location = new Point(285, 185), Size = new Size(75, 25), DialogResult = DialogResult.Cancel };
            _btnOK.Click += OnOK;

            this.SuspendLayout();
            this.Controls.AddRange(new Control[] { lblName, lblDescription, _tbName, _tbDescription, _cbPublic, _cbProtected, _cbDefault, _btnOK, _btnCancel });
            this.AcceptButton = _btnOK;
            this.CancelButton = _btnCancel;
            this.ClientSize = new Size(372, 222);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "List Properties";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
