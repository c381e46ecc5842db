/*
 * Shows a RichTextBox dialog for editing a report expression or script, with OK and Cancel
 * buttons. On OK, when SyntaxCheck is on, the text goes through CheckSyntax, which counts double
 * quotes, parentheses and brackets and reports the first imbalance; an error keeps the dialog
 * open. Every text change reruns ColorSyntax. It resets all text to the editor's colour and, when
 * SyntaxColoring is on, paints each pair of quotes and the text between them dark red.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using C1.C1Report;

namespace GaldaBex
{
	/// <summary>
	/// Edits a report expression (a value) or a script statement. With SyntaxCheck, OK is refused
	/// while quotes, parentheses or brackets do not pair up; with SyntaxColoring, quoted strings
	/// are shown in colour.
	/// </summary>
	public class ScriptEditorForm : Form
	{
		private readonly C1Report _report;
		private readonly bool _isExpression;
		private readonly RichTextBox _editor;
		private bool _syntaxColoring = true;
		/// <summary>
		/// Set while ColorSyntax is changing the selection and colour, so any nested call made
		/// during that time returns at once.
		/// </summary>
		private bool _coloring;

		public ScriptEditorForm(C1Report report, bool isExpression)
		{
			_report = report;
			_isExpression = isExpression;
			SyntaxCheck = true;

			_editor = new RichTextBox();
			_editor.Dock = DockStyle.Fill;
			_editor.AcceptsTab = true;
			_editor.WordWrap = false;
			_editor.DetectUrls = false;
			_editor.TextChanged += delegate { ColorSyntax(); };

			Button ok = new Button();
			ok.Text = "OK";
			ok.DialogResult = DialogResult.OK;
			ok.Anchor = AnchorStyles.Right | AnchorStyles.Bottom;
			ok.SetBounds(314, 8, 75, 23);
			ok.Click += OnOk;
			Button cancel = new Button();
			cancel.Text = "Cancel";
			cancel.DialogResult = DialogResult.Cancel;
			cancel.Anchor = AnchorStyles.Right | AnchorStyles.Bottom;
			cancel.SetBounds(395, 8, 75, 23);
			Panel buttons = new Panel();
			buttons.Dock = DockStyle.Bottom;
			buttons.Height = 39;
			buttons.Controls.Add(ok);
			buttons.Controls.Add(cancel);

			Controls.Add(_editor);
			Controls.Add(buttons);
			// With no accept button, Enter is not taken by the form and stays with the editor.
			AcceptButton = null;
			CancelButton = cancel;
			ClientSize = new Size(480, 260);
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = isExpression ? "Expression Editor" : "Script Editor";
		}

		public string Expression
		{
			get { return _editor.Text; }
			// Null is stored as empty text, so the getter returns an empty string after a null
			// set.
			set { _editor.Text = value ?? string.Empty; }
		}

		public Font EditorFont
		{
			get { return _editor.Font; }
			set { if (value != null) _editor.Font = value; }
		}

		public bool SyntaxCheck { get; set; }

		public bool SyntaxColoring
		{
			get { return _syntaxColoring; }
			set { _syntaxColoring = value; ColorSyntax(); }
		}

		private void OnOk(object sender, EventArgs e)
		{
			if (!SyntaxCheck) return;
			string error = CheckSyntax(_editor.Text);
			if (error != null)
			{
				MessageBox.Show(this, error, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				// Setting DialogResult back to None cancels the close that the OK button's
				// DialogResult would otherwise cause, so the user's text stays in the editor.
				DialogResult = DialogResult.None;
			}
		}

		/// <summary>The first pairing error of quotes, parentheses and brackets, or null.</summary>
		public static string CheckSyntax(string text)
		{
			int parens = 0, brackets = 0;
			bool inString = false;
			foreach (char c in text ?? string.Empty)
			{
				// Each quote toggles string mode, and brackets inside a string are ignored, e.g. (
				// ")" ) passes. A doubled quote "" toggles twice and leaves the mode unchanged.
				if (c == '"') { inString = !inString; continue; }
				if (inString) continue;
				if (c == '(') parens++;
				else if (c == ')' && --parens < 0) return "A closing parenthesis has no opening one.";
				else if (c == '[') brackets++;
				else if (c == ']' && --brackets < 0) return "A closing bracket has no opening one.";
			}
			if (inString) return "A string is not closed (missing \").";
			if (parens > 0) return "A parenthesis is not closed.";
			if (brackets > 0) return "A bracket is not closed.";
			return null;
		}

		private void ColorSyntax()
		{
			if (_coloring || _editor == null) return;
			_coloring = true;
			// The selection is saved because SelectAll and Select move it; it is restored at the
			// end so the caret stays where the user left it.
			int start = _editor.SelectionStart, length = _editor.SelectionLength;
			_editor.SelectAll();
			_editor.SelectionColor = _editor.ForeColor;
			if (_syntaxColoring)
			{
				string text = _editor.Text;
				int open = -1;
				for (int i = 0; i < text.Length; i++)
				{
					if (text[i] != '"') continue;
					// Quotes pair up in order: the first opens and the next closes, and both are
					// coloured along with what lies between. For example, quotes at 2 and 6 select
					// 5 characters starting at 2. An unmatched last quote stays uncoloured.
					if (open < 0) { open = i; continue; }
					_editor.Select(open, i - open + 1);
					_editor.SelectionColor = Color.DarkRed;
					open = -1;
				}
			}
			_editor.Select(start, length);
			_coloring = false;
		}
	}
}
