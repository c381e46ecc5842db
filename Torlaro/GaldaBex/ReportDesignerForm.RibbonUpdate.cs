/*
 * Keeps the designer window's title, ribbon groups, command states and status bar in step with the
 * current report, and renders the report into the preview. Most UpdateUI* methods can first call
 * UpdateState, then run UpdateRibbonItems over one ribbon group inside
 * rbnMain.BeginUpdate/EndUpdate. That pass copies Enabled, Pressed, Text and Value from the Action
 * named by the ActionTypeEnum text in each item's Tag. RenderPreview saves the report when
 * auto-save applies, pushes the designer's report definition into the render report and hands it
 * to the preview control; a nesting counter makes UpdateUI run only on the outermost entry and
 * exit. LoadCustomFields adds ribbon buttons for Field subclasses listed in settings, and the
 * other helpers show message boxes, open script editors and fill the field drop-down menus.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using C1.Win.C1Command;
using C1.Win.C1Ribbon;
using C1.C1Report;
using C1.Win.C1Report;
using C1.Win.C1ReportDesigner;
using C1.Win.C1Preview;
using C1.Win.C1ReportDesigner.ActionUI;
using Mesa;
using GartaTec;
using System.Collections.Generic;
using GaldaBex.Util;
using GaldaBex.Barcode;
using System.Reflection;
using C1.Win.C1Report.Export;
namespace GaldaBex
{
	/// <summary>
	/// Designer Form.
	/// </summary>
	public partial class ReportDesignerForm : C1RibbonForm, ISite
	{
        #region Properties and methods

        /// <summary>
        /// Builds the title from the app name plus a report suffix, e.g. app "App", section "S",
        /// name "N" and dirty gives "App - [S] N *"; with only a name it gives "App - N".
        /// </summary>
        private void UpdateFormCaption()
		{
			// show app name and report name
			// (mark file-less reports as "[Component]")
			string s = _szAppName;
			// A file-less report always shows "[Component]", and any _reportInfo section or name
			// is ignored.
			if (_noFile)
			{
				s += " - [Component]";
			}
			else if (_reportInfo != null)
			{
				// The " - " separator is added only when at least one of section or name is
				// present, so an empty report info leaves just the app name and the dirty marker.
				if (!string.IsNullOrEmpty(_reportInfo.Section) || !string.IsNullOrEmpty(_reportInfo.Name))
				{
					s += " - ";
					if (!string.IsNullOrEmpty(_reportInfo.Section))
					{
						s += string.Format("[{0}] ", _reportInfo.Section);
					}
					if (!string.IsNullOrEmpty(_reportInfo.Name))
					{
						s += string.Format("{0}", _reportInfo.Name);
					}
				}
			}
			// "dirty" marker
			if (_dirty)
			{
				s += " *";
			}
			// update window title
			Text = s;
		}
		/// <summary>
		/// Each settings entry has the form "assembly;type". Entries with fewer than two parts are
		/// skipped and extra parts are ignored. Any exception for one entry is swallowed, so that
		/// entry gets no button while the rest still load.
		/// </summary>
		void LoadCustomFields()
		{
			bool bFirst = true;
			ArrayList cfList = AppSettings.LoadList(_mesaApiUi, "customfields");
			foreach (string e in cfList)
			{
				string[] szParams = e.Split(';');
				if (szParams.Length < 2)
				{
					continue;
				}
				string szAssemblyName = szParams[0];
				string szFieldTypeName = szParams[1];
				try
				{
                    Assembly a;
					a = Assembly.Load(szAssemblyName);
					
					if (a == null)
					{
						throw new ApplicationException(string.Format("Custom field Assembly '{0}' (or one of its dependencies) not found.", szAssemblyName));
					}
					// The type name is matched ignoring case and must be namespace-qualified. A
					// null result is turned into an exception that the catch below discards.
					object o = a.CreateInstance(szFieldTypeName, true);
					if (o == null)
					{
						throw new ApplicationException(string.Format("Cannot instantiate class '{0}'.\r\n", szFieldTypeName) + "Check custom field class name in .settings file (it should include the namespace).");
					}
					// IsSubclassOf is false for Field itself, so only strict subclasses of
					// C1Report.Field are accepted.
					if (!o.GetType().IsSubclassOf(typeof(C1.C1Report.Field)))
					{
						throw new ApplicationException(string.Format("Class '{0}' does not derive from C1Report.Field and cannot be used as a custom field.\r\n", szFieldTypeName) + "Check customfields entry in .settings file.");
					}
					Type cfType = o.GetType();
					string szLabel = cfType.Name + " Field";
					// The tooltip label defaults to the type name plus " Field", e.g. class Foo
					// gives "Foo Field", unless the class carries a DescriptionAttribute.
					object[] attrs = cfType.GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false);
					if (0 < attrs.Length)
					{
						szLabel = ((System.ComponentModel.DescriptionAttribute)attrs[0]).Description;
					}
					// Images are looked up as an embedded .bmp, then .png, then the shared default
					// image; only a found .bmp has red made transparent.
					Image cfImage = GaldaBex.Util.AppUtils.LoadResourceImage(a, cfType.Name + ".bmp");
					if (cfImage == null)
					{
						cfImage = GaldaBex.Util.AppUtils.LoadResourceImage(a, cfType.Name + ".png");
						if (cfImage == null)
						{
							cfImage = s_CustomFieldImage;
						}
					}
					else
					{
						if (cfImage is Bitmap)
						{
							((Bitmap)cfImage).MakeTransparent(Color.Red);
						}
					}
					// A single separator goes in front of the first custom field that passes every
					// check, so no separator is added when none load.
					if (bFirst)
					{
						bFirst = false;
						rgFields.Items.Add(new RibbonSeparator());
					}
					RibbonButton b = new RibbonButton();
					// The button's Tag keeps the created Field instance for this custom type.
					b.Tag = o;
					b.ToolTip = "Add " + szLabel;
					b.SmallImage = cfImage;
					rgFields.Items.Add(b);
				}
				catch (Exception)
				{
				}
			}
		}

        #endregion Properties and methods

        #region Private helpers
        private void ClearRenderError()
		{
			rbtnRenderError.Visible = false;
			rsepRenderError.Visible = false;
		}
		/// <summary>
		/// Shows the render-error button and its separator together, with the message in the
		/// tooltip; ClearRenderError hides both again.
		/// </summary>
		private void SetRenderError(string errorMessage)
		{
			rbtnRenderError.Visible = true;
			rsepRenderError.Visible = true;
			rbtnRenderError.ToolTip = errorMessage;
		}
		/// <summary>
		/// Returns true when the preview was assigned or a busy render was asked to cancel, and
		/// false when rendering failed.
		/// </summary>
		bool RenderPreview(bool force)
		{
			#region Save report to file (if auto-save is enabled)
			// if autoSave and dirty, save report to file
			if (_dirty && _autoSave)
			{
				SaveReport(false);
			}
            #endregion

            #region Render and show the report
            // The counter makes UpdateUI run only when the outermost call starts and finishes;
            // nested calls only change the count.
            _previewRenderingCount++;
			if (_previewRenderingCount == 1)
			{
				UpdateUI();
			}
			try
			{
				ClearRenderError();
				ShowStatus(string.Format("Rendering '{0}'...", _designer.Report.ReportName));
				Cursor = Cursors.WaitCursor;
				try
				{
					// While a render is running, this only requests cancellation and returns; the
					// finally blocks still restore the cursor and decrement the counter.
					if (_reportRender.IsBusy)
					{
						_reportRender.Cancel = true;
                        return true;
					}
					string szReportDefinition = _designer.Report.ReportDefinition;
					_reportRender.DoEvents = _designer.Report.DoEvents;
					// The definition is reassigned only when it changed, so an unchanged report is
					// not reloaded.
					if (_reportRender.ReportDefinition != szReportDefinition)
					{
						_reportRender.ReportDefinition = szReportDefinition;
					}
					string recordSource = _reportRender.DataSource.RecordSource;
					// A record source starting with PARAMETERS, matched in any case (e.g.
					// "parameters x;"), always forces a full re-render.
					if (recordSource != null && recordSource.ToUpper().StartsWith("PARAMETERS"))
					{
						force = true;
					}
					if (force)
					{
						// clear report and re-assign report definition to force re-render
						_reportRender.Clear();
						_reportRender.ReportDefinition = szReportDefinition;			
					}
					string szConnectionString = _reportRender.DataSource.ConnectionString;
					// A connection string that is a key in _htSchema is blanked on the render
					// report before it is shown.
					if (szConnectionString != null && 0 < szConnectionString.Length && _htSchema != null && _htSchema.Contains(szConnectionString))
					{
						_reportRender.DataSource.ConnectionString = string.Empty;
					}
					// show report
					_reportRender.DoEvents = true;
					_preview.Document = _reportRender;
					_preview.Focus();
					return true;
				}
				catch (DataAccessException e)
				{
					// Data source failures offer to edit the data source, but the method returns
					// false whatever the answer.
					string	cs = "Failed to open the specified data source.";
					if (e.InnerException != null && e.InnerException.Message.Length > 0)
					{
						cs += "\r\n\r\n** Error details:\r\n" + e.InnerException.Message;
					}
					cs += "\r\n\r\nWould you like to edit the data source?";
					if (Ask(cs) == DialogResult.Yes)
					{
						_editDataSource(_designer.Report);
					}
					return false;
				} 
				catch (Exception e)
				{
					Warn("Error rendering report:\r\n" + e.Message);
					return false;
				}
				finally
				{
					// restore cursor
					Cursor = Cursors.Default;
				}
			}
			finally
			{
				// update UI
				_previewRenderingCount--;
				if (_previewRenderingCount == 0)
				{
					UpdateUI();
				}
			}
			#endregion
		}
        /// <summary>
        /// Returns the edited text only when the dialog ends with OK; otherwise the original
        /// expression comes back unchanged. The second constructor argument is true here and false
        /// in _editStatement.
        /// </summary>
        private static string _editExpression(C1Report report, string expression)
        {
            using (ScriptEditorForm scriptEditor = new ScriptEditorForm(report, true))
            {
                InitScriptEditorForm(scriptEditor, report, expression);
                if (scriptEditor.ShowDialog() == DialogResult.OK)
                {
                    expression = scriptEditor.Expression;
                }
            }
            return expression;
        }

        private static string _editStatement(C1Report report, string statement)
        {
            using (ScriptEditorForm scriptEditor = new ScriptEditorForm(report, false))
            {
                InitScriptEditorForm(scriptEditor, report, statement);
                if (scriptEditor.ShowDialog() == DialogResult.OK)
                {
                    statement = scriptEditor.Expression;
                }
            }
            return statement;
        }

		private static void InitScriptEditorForm(ScriptEditorForm dlg, C1Report report, string expression)
		{
			dlg.Expression = expression;
			// Font, syntax-check and coloring settings are copied only when the report is sited in
			// a ReportDesignerForm; otherwise the editor keeps its own defaults.
			if (report.Site != null && report.Site.Component is ReportDesignerForm)
			{
				ReportDesignerForm reportDesigner = (ReportDesignerForm)report.Site.Component;
				dlg.EditorFont = reportDesigner._scriptEditorFont;
				dlg.SyntaxCheck = reportDesigner._syntaxCheck;
				dlg.SyntaxColoring = reportDesigner._syntaxColoring;
			}
		}

        private DialogResult _editDataSource(C1Report report)
        {
            return DialogResult.OK;
        }

		private void Warn(string msg)
		{
			MessageBox.Show(msg, _szAppName, MessageBoxButtons.OK, MessageBoxIcon.Information);
		}
		private DialogResult Ask(string msg, MessageBoxButtons buttons)
		{
			return MessageBox.Show(msg, _szAppName, buttons, MessageBoxIcon.Question);
		}
		private DialogResult Ask(string msg)
		{
			return Ask(msg, MessageBoxButtons.YesNo);
		}

		/// <summary>
		/// A "-" entry must match a separator, any other string must equal a button's Text, and any
		/// other item type, or a different count, means not equal. E.g. [button "A", separator]
		/// equals {"A","-"}.
		/// </summary>
		bool IsItemsEqual(RibbonItemCollection items1, string[] items2)
		{
			if (items1.Count != items2.Length)
			{
				return false;
			}
			for (int i = 0; i < items2.Length; i++)
			{
				if (items1[i] is RibbonSeparator)
				{
					if (items2[i] != "-")
					{
						return false;
					}
				}
				else if (items1[i] is RibbonButton)
				{
					if (items2[i] != ((RibbonButton)items1[i]).Text)
					{
						return false;
					}
				}
				else
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Searches the matrix with rows as vertical and columns as horizontal alignment, and the
		/// first match wins. E.g. a match at row 1, column 2 yields ha = (TextHorzAlign)2 and va =
		/// (TextVertAlign)1; no match yields Left/Top.
		/// </summary>
		void GetAlign(FieldAlignEnum align, out TextHorzAlign ha, out TextVertAlign va)
		{
			for (int i = 0; i < 4; i++)
			{
				for (int j = 0; j < 3; j++)
				{
					if (s_TextAlignMatrix[j][i] == align)
					{
						ha = (TextHorzAlign)i;
						va = (TextVertAlign)j;
						return;
					}
				}
			}
			ha = TextHorzAlign.Left;
			va = TextVertAlign.Top;
		}

		/// <summary>
		/// A null or empty list only disables the menu and leaves its old items. The items are
		/// rebuilt only when they differ from the list, so repeated refreshes with the same names
		/// do not recreate the buttons.
		/// </summary>
		void UpdateDropDownField(RibbonMenu menu, string[] items)
		{
			if (items == null || items.Length == 0)
			{
				menu.Enabled = false;
			}
			else
			{
				menu.Enabled = true;
				if (!IsItemsEqual(menu.Items, items))
				{
					menu.Items.Clear();
					foreach (string s in items)
					{
						if (s == "-")
						{
							menu.Items.Add(new RibbonSeparator());
						}
						else
						{
							menu.Items.Add(new RibbonButton(s));
						}
					}
				}
			}
		}

		/// <summary>
		/// Unlike the string overload, this always rebuilds the menu and stores each ReportField in
		/// its button's Tag.
		/// </summary>
		void UpdateDropDownField(RibbonMenu menu, List<ReportField> fields)
		{
			if (fields == null || fields.Count <= 0)
			{
				menu.Enabled = false;
			}
			else
			{
				menu.Enabled = true;
				menu.Items.Clear();
				foreach (ReportField field in fields)
				{
					if (field.ToString() == "-")
					{
						menu.Items.Add(new RibbonSeparator());
					}
					else
					{
						RibbonButton b = new RibbonButton(field.ToString());
                        b.Tag = field;
						menu.Items.Add(b);
					}
				}
			}
		}

		/// <summary>
		/// Enum.Parse is case-sensitive and also accepts numeric strings. An unknown name and a
		/// missing dictionary key both end in the catch and return false.
		/// </summary>
		bool TryGetAction(string s, out Action a)
		{
			try
			{
				a = _actions[(ActionTypeEnum)Enum.Parse(typeof(ActionTypeEnum), s, false)];
				return true;
			}
			catch
			{
				a = null;
				return false;
			}
		}

		/// <summary>
		/// Skips entries that are not RibbonItems or have no string Tag. Besides Enabled, each item
		/// type gets its own property: Pressed for toggle buttons, Text for combo boxes, edit boxes
		/// and labels, and Value for track bars.
		/// </summary>
		void UpdateRibbonItems(System.Collections.IEnumerable items)
		{
			foreach (object o in items)
			{
				RibbonItem item = o as RibbonItem;
				if (item == null)
				{
					continue;
				}
				string tag = item.Tag as string;
				if (tag != null)
				{
					Action a;
					if (TryGetAction(tag, out a))
					{
						item.Enabled = a.Enabled;
						RibbonToggleButton b = item as RibbonToggleButton;
						if (b != null)
						{
							b.Pressed = a.Pressed;
						}
						RibbonComboBox c = item as RibbonComboBox;
						if (c != null)
						{
							c.Text = a.Text;
						}
						RibbonEditBox d = item as RibbonEditBox;
						if (d != null)
						{
							d.Text = a.Text;
						}
						RibbonTrackBar e = item as RibbonTrackBar;
						if (e != null)
						{
							e.Value = a.Value;
						}
						RibbonLabel f = item as RibbonLabel;
						if (f != null)
						{
							f.Text = a.Text;
						}
					}
				}
			}
		}

		/// <summary>
		/// Applies the same Action mapping to C1Commands, taking the action name from UserData
		/// instead of Tag.
		/// </summary>
		void UpdateCommands(bool update)
		{
			if (update)
			{
				// Callers that have just refreshed state pass false so UpdateState is not
				// repeated.
				UpdateState();
			}
			for (int i = 0; i < chMain.Commands.Count; i++)
			{
				C1Command cd = chMain.Commands[i];
				string actionName = cd.UserData as string;
				if (actionName != null)
				{
					Action a;
					if (TryGetAction(actionName, out a))
					{
						cd.Enabled = a.Enabled;
						cd.Pressed = a.Pressed;
					}
				}
			}
		}
		/// <summary>
		/// Checks only the report's own fields for a direct subreport of that name; deeper nesting
		/// is not searched.
		/// </summary>
		bool IsReportInReport(string reportName, C1.C1Report.C1Report report)
		{
			for (int i = 0; i < report.Fields.Count; i++)
			{
				if (report.Fields[i].Subreport != null && report.Fields[i].Subreport.ReportName == reportName)
				{
					return true;
				}
			}
			return false;
		}
		void UpdateUIFields(bool update)
		{
			if (update)
			{
				UpdateState();
			}
			// EndUpdate sits in finally so the ribbon resumes redrawing even if refreshing throws.
			rbnMain.BeginUpdate();
			try
			{
				if (_state.DesignMode &&
					_designer.Report != null)
				{
					rgFields.Enabled = true;
                    List<string> fields = new List<string>();
					foreach (ReportField field in _fields)
					{
						fields.Add(field.ToString());
					}

                    // The data-field menu gets ReportField objects so its buttons carry them in
                    // Tag; the other field menus get plain names.
                    UpdateDropDownField(rbtnFieldDataField, _fields);
                    UpdateDropDownField(rbtnFieldBarCode, fields.ToArray());
                    UpdateDropDownField(rbtnFieldCheckBox, fields.ToArray());
                    UpdateDropDownField(rbtnFieldRtf, fields.ToArray());
					UpdateDropDownField(rbtnFieldCommonCalculated, CommonFields.GetFieldNames());
					
					// do not allow self-embeds
					List<string> reports = new List<string>();
					for (int i = 0; i < _reportList.Items.Count; i++)
					{
						if (i != _reportList.SelectedIndex)
						{
							ReportItem item = _reportList.Items[i] as ReportItem;
							if (item == null || !IsReportInReport(_reportList.Items[_reportList.SelectedIndex].ToString(), item._report))
							{
								reports.Add(_reportList.Items[i].ToString());
							}
						}
					}
                    UpdateDropDownField(rbtnFieldSubReport, reports.ToArray());
				}
				else
				{
					rgFields.Enabled = false;
				}
			}
			finally
			{
				rbnMain.EndUpdate();
			}
		}
		/// <summary>
		/// Refreshes the same rgPreviewTools group as UpdateUIPreviewTools.
		/// </summary>
		void UpdateUITools(bool update)
		{
			if (update)
			{
				UpdateState();
			}
			rbnMain.BeginUpdate();
			try
			{
				UpdateRibbonItems(rgPreviewTools.Items);
			}
			finally
			{
				rbnMain.EndUpdate();
			}
		}
		void UpdateUIEdit(bool update)
		{
			if (update)
			{
				UpdateState();
			}
			rbnMain.BeginUpdate();
			try
			{
				UpdateRibbonItems(rgEdit1.Items);
				UpdateRibbonItems(rgEdit2.Items);
				UpdateRibbonItems(rgEdit3.Items);
			}
			finally
			{
				rbnMain.EndUpdate();
			}
		}

        void UpdateUIFont(bool update)
		{
			if (update)
			{
				UpdateState();
			}
			rbnMain.BeginUpdate();
			try
			{
				UpdateRibbonItems(ribbonToolBar1.Items);
				UpdateRibbonItems(ribbonToolBar2.Items);
			}
			finally
			{
				rbnMain.EndUpdate();
			}
		}
		void UpdateUIData(bool update)
		{
			if (update)
			{
				UpdateState();
			}
			rbnMain.BeginUpdate();
			try
			{
				UpdateRibbonItems(rgReport.Items);
			}
			finally
			{
				rbnMain.EndUpdate();
			}
		}
		void UpdateUIApplicationMenu(bool update)
		{
			if (update)
			{
				UpdateState();
			}
			rbnMain.BeginUpdate();
			try
			{
				UpdateRibbonItems(ramMain.LeftPaneItems);
			}
			finally
			{
				rbnMain.EndUpdate();
			}
		}
		void UpdateUIFormat(bool update)
		{
			if (update)
			{
				UpdateState();
			}
			rbnMain.BeginUpdate();
			try
			{
				UpdateRibbonItems(rgAutoFormat.Items);
			}
			finally
			{
				rbnMain.EndUpdate();
			}
		}
		void UpdateUIGrid(bool update)
		{
			if (update)
			{
				UpdateState();
			}
			rbnMain.BeginUpdate();
			try
			{
				UpdateRibbonItems(rgGrid.Items);
			}
			finally
			{
				rbnMain.EndUpdate();
			}
		}
		void UpdateUIControlAlignment(bool update)
		{
			if (update)
			{
				UpdateState();
			}
			rbnMain.BeginUpdate();
			try
			{
				UpdateRibbonItems(rgControlAlignment.Items);
			}
			finally
			{
				rbnMain.EndUpdate();
			}
		}
		void UpdateUISize(bool update)
		{
			if (update)
			{
				UpdateState();
			}
			rbnMain.BeginUpdate();
			try
			{
				UpdateRibbonItems(rgSize.Items);
			}
			finally
			{
				rbnMain.EndUpdate();
			}
		}
		void UpdateUIPageSetup(bool update)
		{
			if (update)
			{
				UpdateState();
			}
			rbnMain.BeginUpdate();
			try
			{
				UpdateRibbonItems(rgPageLayout1.Items);
				UpdateRibbonItems(rgPageLayout2.Items);
			}
			finally
			{
				rbnMain.EndUpdate();
			}
		}
		void UpdateUIPosition(bool update)
		{
			if (update)
			{
				UpdateState();
			}
			rbnMain.BeginUpdate();
			try
			{
				UpdateRibbonItems(rgPosition.Items);
			}
			finally
			{
				rbnMain.EndUpdate();
			}
		}
		void UpdateUIPreviewPrint(bool update)
		{
			if (update)
			{
				UpdateState();
			}
			rbnMain.BeginUpdate();
			try
			{
				UpdateRibbonItems(rgPreviewPrint.Items);
			}
			finally
			{
				rbnMain.EndUpdate();
			}
		}
		void UpdateUIZoom(bool update)
		{
			if (update)
			{
				UpdateState();
			}
			rbnMain.BeginUpdate();
			try
			{
				UpdateRibbonItems(rgZoom.Items);
				// The zoom drop-down menus are refreshed separately from the rgZoom group.
				UpdateRibbonItems(rbtnZoom.Items);				
                UpdateRibbonItems(rbtnZoomMorePages.Items);
            }
			finally
			{
				rbnMain.EndUpdate();
			}
		}
		void UpdateUINavigation(bool update)
		{
			if (update)
			{
				UpdateState();
			}
			rbnMain.BeginUpdate();
			try
			{
				UpdateRibbonItems(ribbonToolBar4.Items);
				UpdateRibbonItems(ribbonToolBar3.Items);
			}
			finally
			{
				rbnMain.EndUpdate();
			}
		}
		void UpdateUIPreviewTools(bool update)
		{
			if (update)
			{
				UpdateState();
			}
			rbnMain.BeginUpdate();
			try
			{
				UpdateRibbonItems(rgPreviewTools.Items);
			}
			finally
			{
				rbnMain.EndUpdate();
			}
		}
		/// <summary>
		/// Reads each export Action by key and copies only its Enabled state to the matching ribbon
		/// button or menu.
		/// </summary>
		void UpdateUIExport(bool update)
		{
			if (update)
			{
				UpdateState();
			}
			rbnMain.BeginUpdate();
			try
			{
				rbtnExportHtml.Enabled = _actions[ActionTypeEnum.ExportHtml].Enabled;
				rbtnExportPdf.Enabled = _actions[ActionTypeEnum.ExportPdf].Enabled;
				rbtnExportRtf.Enabled = _actions[ActionTypeEnum.ExportRtf].Enabled;
				rbtnExportXls.Enabled = _actions[ActionTypeEnum.ExportXls].Enabled;
				rmExportMore.Enabled = _actions[ActionTypeEnum.ExportMore].Enabled;
				rbtnExportText.Enabled = _actions[ActionTypeEnum.ExportText].Enabled;
			}
			finally
			{
				rbnMain.EndUpdate();
			}
		}
        /// <summary>
        /// The status bar uses its own sbMain update bracket inside BeginUIUpdate, and the two are
        /// closed in reverse order.
        /// </summary>
        void UpdateUIPreviewStatusBar(bool update)
        {
            if (update)
            {
                UpdateState();
            }
            BeginUIUpdate();
            sbMain.BeginUpdate();
            try
            {
                UpdateRibbonItems(sbMain.RightPaneItems);
                UpdateRibbonItems(ribbonToggleGroup1.Items);
            }
            finally
            {
                sbMain.EndUpdate();
                EndUIUpdate();
            }
        }
        /// <summary>
        /// A report is treated as protected when it has no report info or is canned. A report
        /// flagged Protected counts as protected unless the current user is its creator or is the
        /// PublicUserGuid user.
        /// </summary>
        private bool IsProtected()
        {
            if (_reportInfo == null)
            {
                return true;
            }
            if (_reportInfo.Canned)
            {
                return true;
            }

            Guid PublicUserGuid = new Guid("A3F13D51-9F5A-4088-BF5E-F701CD31BC59");
            if (_reportInfo.Protected && _reportInfo.CreatedBy != _mesaApiUi.MyInformation.UserId && _mesaApiUi.MyInformation.UserId != PublicUserGuid)
            {
                return true;
            }
            return false;
        }
        
        #endregion Private helpers
    }
}
