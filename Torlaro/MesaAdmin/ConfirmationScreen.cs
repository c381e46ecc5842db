/*
 * A modal dialog that keeps OK disabled until the user types the action's words. IsConfirmed
 * compares the trimmed box text with ActionText, ignoring case, and decides whether OK is enabled.
 * It runs after every edit of the box and again whenever ActionText is set, so the order in which
 * the caller sets the text and the user types does not matter. Each button closes the dialog with
 * its own DialogResult.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MesaAdmin
{
    /// <summary>
    /// Asks to confirm an action that cannot be undone: OK is enabled only once the action text has
    /// been typed.
    /// </summary>
    public class ConfirmationScreen : Form
    {
        private Label labelDescription;
        private Label labelAction;
        private TextBox textboxConfirm;
        private Button buttonOK;
        private Button buttonCancel;
        private string _actionText = string.Empty;

        public ConfirmationScreen()
        {
            labelDescription = new Label { Location = new Point(12, 12), Size = new Size(400, 90) };
            labelAction = new Label { Location = new Point(12, 108), Size = new Size(400, 20) };
            textboxConfirm = new TextBox { Location = new Point(12, 132), Width = 400 };
            buttonOK = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(256, 166), Width = 75, Enabled = false };
            buttonCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(337, 166), Width = 75 };
            // This runs after every edit, including deleting characters, so OK turns off again as
            // soon as the text stops matching.
            textboxConfirm.TextChanged += (s, e) => buttonOK.Enabled = IsConfirmed;

            ClientSize = new Size(424, 201);
            Controls.AddRange(new Control[] { labelDescription, labelAction, textboxConfirm, buttonOK, buttonCancel });
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
        }

        public string Caption
        {
            get { return Text; }
            set { Text = value; }
        }

        public string DescriptiveText
        {
            get { return labelDescription.Text; }
            set { labelDescription.Text = value; }
        }

        /// <summary>The words to type to confirm, e.g. "delete this login".</summary>
        public string ActionText
        {
            get { return _actionText; }
            set
            {
                _actionText = value ?? string.Empty;
                labelAction.Text = string.Format("Type \"{0}\" to confirm:", _actionText);
                // With an empty ActionText, an empty or blank box already matches, so OK is
                // enabled at once.
                buttonOK.Enabled = IsConfirmed;
            }
        }

        private bool IsConfirmed
        {
            // For example, with ActionText "delete this login", typing "  Delete This Login "
            // matches after trimming and ignoring case, but "delete this login." does not.
            get { return string.Equals(textboxConfirm.Text.Trim(), _actionText, StringComparison.OrdinalIgnoreCase); }
        }
    }
}
