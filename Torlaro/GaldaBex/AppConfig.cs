/*
 * Keeps the report designer's options, held in the form's fields, in step with per-user values
 * under one server registry key. LoadAppState reads each value and keeps the form's current value
 * when it is missing or doesn't parse. SaveAppState writes all nine values back as
 * invariant-culture strings. ShowDialog offers six of them as check boxes seeded from the form,
 * and on OK copies them back and saves; the export index, style name and script font are only
 * loaded and saved.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Mesa;

namespace GaldaBex
{
	/// <summary>
	/// The report designer's options (the form's internal option fields): kept per user in the server
	/// registry under "ReportDesigner", loaded when the designer opens, saved when it closes and edited
	/// with ShowDialog.
	/// </summary>
	internal class AppConfig
	{
		private const string RegistryKey = "ReportDesigner";
		private readonly MesaApiUi _mesaApiUi;
		private readonly ReportDesignerForm _form;

		public AppConfig(MesaApiUi mesaApiUi, ReportDesignerForm form)
		{
			_mesaApiUi = mesaApiUi;
			_form = form;
		}

		private string Read(string name)
		{
			// A null value becomes empty, so the parsing helpers below fall back to their defaults
			// instead of failing.
			return _mesaApiUi.RegistryGetKeyValue(RegistryKey, name) ?? string.Empty;
		}

		private bool ReadBool(string name, bool defaultValue)
		{
			bool value;
			// bool.TryParse accepts "True" or "False" in any case, which is what Write stores for
			// a bool; anything else, empty included, gives defaultValue.
			return bool.TryParse(Read(name), out value) ? value : defaultValue;
		}

		private void Write(string name, object value)
		{
			// The invariant culture keeps the index and the font text readable the same way
			// whatever the user's regional settings are.
			_mesaApiUi.RegistrySetKeyValue(RegistryKey, name, Convert.ToString(value, CultureInfo.InvariantCulture));
		}

		/// <summary>Reads the options; an option never saved keeps the form's default.</summary>
		public void LoadAppState()
		{
			_form._loadOnStartUp = ReadBool("LoadOnStartUp", _form._loadOnStartUp);
			_form._autoSave = ReadBool("AutoSave", _form._autoSave);
			_form._embedImages = ReadBool("EmbedImages", _form._embedImages);
			_form._useFieldWrappers = ReadBool("UseFieldWrappers", _form._useFieldWrappers);
			_form._syntaxCheck = ReadBool("SyntaxCheck", _form._syntaxCheck);
			_form._syntaxColoring = ReadBool("SyntaxColoring", _form._syntaxColoring);
			int index;
			// Parsed with the invariant culture to match Write; a missing or non-numeric value
			// leaves the form's index as it was.
			if (int.TryParse(Read("DefaultExportIndex"), NumberStyles.Integer, CultureInfo.InvariantCulture, out index))
				_form._defaultExportIndex = index;
			string style = Read("DefaultStyleName");
			// An empty value counts as never saved, so an empty style name that was saved also
			// loads as the form's default.
			if (style.Length > 0)
				_form._defaultStyleName = style;
			string font = Read("ScriptEditorFont");
			if (font.Length > 0)
			{
				try
				{
					// Reads the text written by ConvertToInvariantString in SaveAppState, so a
					// saved font comes back the same.
					_form._scriptEditorFont = (Font)new FontConverter().ConvertFromInvariantString(font);
				}
				catch (Exception)
				{
					// an unreadable font keeps the default
				}
			}
		}

		public void SaveAppState()
		{
			Write("LoadOnStartUp", _form._loadOnStartUp);
			Write("AutoSave", _form._autoSave);
			Write("EmbedImages", _form._embedImages);
			Write("UseFieldWrappers", _form._useFieldWrappers);
			Write("SyntaxCheck", _form._syntaxCheck);
			Write("SyntaxColoring", _form._syntaxColoring);
			Write("DefaultExportIndex", _form._defaultExportIndex);
			Write("DefaultStyleName", _form._defaultStyleName);
			Write("ScriptEditorFont", new FontConverter().ConvertToInvariantString(_form._scriptEditorFont));
		}

		/// <summary>Edits the options; OK keeps and saves them.</summary>
		public DialogResult ShowDialog()
		{
			using (Form dlg = new Form())
			{
				dlg.Text = "Options";
				dlg.FormBorderStyle = FormBorderStyle.FixedDialog;
				dlg.MaximizeBox = dlg.MinimizeBox = false;
				dlg.ShowInTaskbar = false;
				dlg.StartPosition = FormStartPosition.CenterParent;
				dlg.ClientSize = new Size(320, 230);
				// The check boxes sit 24 pixels apart, from 12 down to 132, above the buttons at
				// 195 in the 230-high client area.
				CheckBox loadOnStartUp = AddCheck(dlg, "&Open the last report on start-up", _form._loadOnStartUp, 12);
				CheckBox autoSave = AddCheck(dlg, "&Save changes without asking", _form._autoSave, 36);
				CheckBox embedImages = AddCheck(dlg, "&Embed images in report definitions", _form._embedImages, 60);
				CheckBox useFieldWrappers = AddCheck(dlg, "Show only the &common field properties", _form._useFieldWrappers, 84);
				CheckBox syntaxCheck = AddCheck(dlg, "Check script s&yntax", _form._syntaxCheck, 108);
				CheckBox syntaxColoring = AddCheck(dlg, "&Colour script syntax", _form._syntaxColoring, 132);
				Button ok = new Button();
				ok.Text = "OK";
				ok.DialogResult = DialogResult.OK;
				ok.SetBounds(152, 195, 75, 23);
				Button cancel = new Button();
				cancel.Text = "Cancel";
				cancel.DialogResult = DialogResult.Cancel;
				cancel.SetBounds(233, 195, 75, 23);
				dlg.Controls.AddRange(new Control[] { ok, cancel });
				dlg.AcceptButton = ok;
				dlg.CancelButton = cancel;

				// The designer form owns the dialog, so CenterParent places it over that form.
				DialogResult result = dlg.ShowDialog(_form);
				if (result == DialogResult.OK)
				{
					_form._loadOnStartUp = loadOnStartUp.Checked;
					_form._autoSave = autoSave.Checked;
					_form._embedImages = embedImages.Checked;
					_form._useFieldWrappers = useFieldWrappers.Checked;
					_form._syntaxCheck = syntaxCheck.Checked;
					_form._syntaxColoring = syntaxColoring.Checked;
					// Only OK saves; Cancel leaves both the form's fields and the registry
					// unchanged.
					SaveAppState();
				}
				return result;
			}
		}

		private static CheckBox AddCheck(Form dlg, string text, bool value, int top)
		{
			CheckBox box = new CheckBox();
			box.Text = text;
			box.Checked = value;
			// Left 12 and width 296 leave a 12-pixel margin on each side of the 320-wide client
			// area.
			box.SetBounds(12, top, 296, 20);
			dlg.Controls.Add(box);
			return box;
		}
	}
}
