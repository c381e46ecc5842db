/*
 * Collects the names, show and hide flags, icon and deletion tracking for a new item type, and
 * exposes them as properties the caller reads after OK. With createNow, Confirm builds a one-row
 * table from those properties and saves it through MesaApiUi. On success it adds the type to the
 * schema and raises the type-added notice before closing. Without createNow, OK only closes the
 * dialog. A failed create keeps the dialog open, so the user can retry or cancel.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using MesaUtilities;

namespace Mesa
{
    /// <summary>
    /// Asks for a new item (object) type: its plural and singular names, where it is offered, its
    /// icon and whether its deletions are tracked. With createNow the type is created on the server
    /// at once and ObjectType holds its id; otherwise the caller saves it with its other changes.
    /// </summary>
    public class AddObjectForm : Form
    {
        private readonly bool _createNow;
        private readonly MesaApiUi _mesaApiUi;

        private TextBox textboxPlural;
        private TextBox textboxSingular;
        private CheckBox checkShowNew;
        private CheckBox checkShowCopyTo;
        private CheckBox checkHideSearch;
        private CheckBox checkHideLinked;
        private CheckBox checkTrackDeletion;
        private PictureBox pictureIcon;
        private Button buttonIcon;
        private Button buttonOK;
        private Button buttonCancel;

        public AddObjectForm(bool createNow, MesaApiUi mesaApiUi)
        {
            _createNow = createNow;
            _mesaApiUi = mesaApiUi;
            // Starts empty rather than null, so the picker, the saved icon column and the schema
            // entry get an empty key when no icon is chosen.
            ImageKey = string.Empty;
            InitializeComponent();
        }

        /// <summary>The created type's id (createNow only).</summary>
        public int ObjectType { get; private set; }

        public string NamePlural
        {
            get { return textboxPlural.Text.Trim(); }
        }

        public string NameSingular
        {
            get { return textboxSingular.Text.Trim(); }
        }

        /// <summary>The show bits, as the item manager stores them: New menu 16, Copy to 128.</summary>
        public int ShowMode
        {
            get { return (checkShowNew.Checked ? (int)ShowModes.AllowNew : 0) + (checkShowCopyTo.Checked ? (int)ShowModes.AllowNewRelated : 0); }
        }

        /// <summary>The hide bits, as the item manager stores them (a checked box clears its bit): search 4, linked items 1.</summary>
        public int HideMode
        {
            // With neither box checked both bits are set, 4 + 1 = 5; with both checked the result
            // is 0.
            get { return (checkHideSearch.Checked ? 0 : (int)HideModes.FindWindow) + (checkHideLinked.Checked ? 0 : (int)HideModes.RelatedList); }
        }

        public string ImageKey { get; private set; }

        public bool TrackDeletion
        {
            get { return checkTrackDeletion.Checked; }
        }

        private void InitializeComponent()
        {
            Label labelPlural = new Label { Text = "Name (plural):", Location = new Point(12, 15), AutoSize = true };
            textboxPlural = new TextBox { Location = new Point(120, 12), Width = 220 };
            Label labelSingular = new Label { Text = "Name (singular):", Location = new Point(12, 43), AutoSize = true };
            textboxSingular = new TextBox { Location = new Point(120, 40), Width = 220 };
            checkShowNew = new CheckBox { Text = "New menu", Location = new Point(120, 70), AutoSize = true, Checked = true };
            checkShowCopyTo = new CheckBox { Text = "Copy to", Location = new Point(230, 70), AutoSize = true };
            checkHideSearch = new CheckBox { Text = "Search", Location = new Point(120, 94), AutoSize = true };
            checkHideLinked = new CheckBox { Text = "Linked items", Location = new Point(230, 94), AutoSize = true };
            checkTrackDeletion = new CheckBox { Text = "Track deletions", Location = new Point(120, 118), AutoSize = true };
            Label labelIcon = new Label { Text = "Icon:", Location = new Point(12, 148), AutoSize = true };
            pictureIcon = new PictureBox { Location = new Point(120, 145), Size = new Size(32, 32), SizeMode = PictureBoxSizeMode.Zoom };
            buttonIcon = new Button { Text = "Change...", Location = new Point(160, 148), Width = 80 };
            buttonOK = new Button { Text = "OK", Location = new Point(184, 190), Width = 75, Enabled = false };
            buttonCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(265, 190), Width = 75 };

            textboxPlural.TextChanged += (s, e) => UpdateOK();
            textboxSingular.TextChanged += (s, e) => UpdateOK();
            buttonIcon.Click += (s, e) => PickIcon();
            buttonOK.Click += (s, e) => Confirm();

            ClientSize = new Size(352, 225);
            Controls.AddRange(new Control[] { labelPlural, textboxPlural, labelSingular, textboxSingular, checkShowNew, checkShowCopyTo,
                checkHideSearch, checkHideLinked, checkTrackDeletion, labelIcon, pictureIcon, buttonIcon, buttonOK, buttonCancel });
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "New Item Type";
        }

        private void UpdateOK()
        {
            // Names are trimmed, so a name of spaces alone keeps OK disabled. Because OK is also
            // the AcceptButton, Enter does nothing until both names are filled.
            buttonOK.Enabled = NamePlural.Length > 0 && NameSingular.Length > 0;
        }

        private void PickIcon()
        {
            using (ImagePicker picker = new ImagePicker())
            {
                picker.ImageId = ImageKey;
                if (picker.ShowDialog(this) == DialogResult.OK)
                {
                    // A null id from the picker becomes empty, which keeps ImageKey non-null and
                    // clears the preview.
                    ImageKey = picker.ImageId ?? string.Empty;
                    pictureIcon.Image = string.IsNullOrEmpty(ImageKey) ? null : _mesaApiUi.ImageManager.GetImage(ImageKey, ImageSize.Large);
                }
            }
        }

        private void Confirm()
        {
            if (_createNow)
            {
                try
                {
                    ObjectType = CreateObjectType();
                }
                catch (Exception ex)
                {
                    MesaUtils.ShowFormatedErrMsg("The item type was not created.", ex.Message);
                    // Returning without setting DialogResult leaves the dialog open.
                    return;
                }
                // CreateObjectType gives 0 in several cases: the saved table comes back null or
                // empty, it has no id column, or ParseInteger cannot read the id. So 0 or less
                // counts as not created.
                if (ObjectType <= 0)
                {
                    MesaUtils.ShowErrMsg("The item type was not created.");
                    return;
                }
                // The schema holds the new type (as the server's does once it adds it) and the main window offers it.
                _mesaApiUi.Schema.AddObject(new SchemaObject(ObjectType, NamePlural, NameSingular, HideMode, ShowMode, ImageKey, TrackDeletion));
                // Fired after the schema holds the type, so handlers that look it up can find it.
                _mesaApiUi.FireObjectTypeAdded(ObjectType);
            }
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Saves the type as one added row of the item manager's table; the server gives back its id.
        /// </summary>
        private int CreateObjectType()
        {
            DataTable items = new DataTable("items");
            items.Columns.Add("id", typeof(int));
            items.Columns.Add("name", typeof(string));
            items.Columns.Add("singularname", typeof(string));
            items.Columns.Add("hidemode", typeof(int));
            items.Columns.Add("showmode", typeof(int));
            items.Columns.Add("icon", typeof(string));
            items.Columns.Add("trackdeletion", typeof(bool));

            DataRow row = items.NewRow();
            // The id is left as DBNull for the server to fill in. Adding the row gives it the
            // Added state.
            row["id"] = DBNull.Value;
            row["name"] = NamePlural;
            row["singularname"] = NameSingular;
            row["hidemode"] = HideMode;
            row["showmode"] = ShowMode;
            row["icon"] = ImageKey;
            row["trackdeletion"] = TrackDeletion;
            items.Rows.Add(row);

            // Passed by ref, so the id is read from whatever table the call leaves in items, which
            // may be a different table or null.
            _mesaApiUi.SaveItemChanges(ref items);

            return items != null && items.Rows.Count > 0 && items.Columns.Contains("id")
                ? MesaUtilsBase.ParseInteger(items.Rows[0]["id"], 0) : 0;
        }
    }
}
