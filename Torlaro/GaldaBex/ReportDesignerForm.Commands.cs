/*
 * Carries out the designer's ribbon commands against the shared design surface `_designer`, the
 * print preview pane `_preview` and the report list. Commands that edit the selected fields follow
 * one order: read `_designer.SelectedFields`, return if there are none, call
 * `_designer.UndoStack.SaveState()` once, change every field, then call `SetDirty()`. The single
 * saved state comes before any change, so the whole batch sits behind one undo entry. Preview
 * commands change zoom, page layout, paging and view history on `_preview`, and most
 * multi-property layout changes run inside a `C1PreviewPane.LayoutSection` scope.
 * `RibbonChangeCommitted`, `RibbonChangeCanceled` and `RibbonColorChanged` route ribbon edit and
 * colour events to these handlers. Font input that cannot be applied falls back to
 * `UpdateUIFont(true)`.
 */
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Text;
using System.Windows.Forms;
using System.Globalization;

using C1.C1Report;
using C1.Util.Win;
using C1.Framework.WinUtility;
using C1.Win.C1Command;
using C1.Win.C1Themes;
using MsgBox = C1.Win.C1Command.C1MessageBox;
using Line = C1.C1Report.Line;
using AboutForm = WelnoDex.AboutForm;

using Mesa;
using MesaUI;

using GaldaBex.Util;

using C1.Win.C1ReportDesigner;
using C1.Win.C1Ribbon;
using C1.Win.C1Preview;

namespace GaldaBex
{
	public partial class ReportDesignerForm : C1.Win.C1Ribbon.C1RibbonForm
	{
		/// <summary>
		/// Calls `SaveReport(false)` before ending the application. Its result is not checked, so
		/// the exit happens whatever it returns.
		/// </summary>
		private void DoCancelAndExit()
		{
			SaveReport(false);
			Application.Exit();
		}

		private bool DoNewReport()
		{
			// Open up add report. Return true if someone click ok
			return AddReport();
		}

		/// <summary>
		/// The switch back to the design view is done entirely by the `ReportDesignMode` property.
		/// </summary>
		private void DoDesign()
		{
			ReportDesignMode = true;
		}

		private void DoPreview()
		{
			// Make sure all reports are formated
			foreach (ReportItem ritem in _reportList.Items)
			{
				// Every report in the list goes through `BeforeDesigner` before the preview is
				// shown, not only the selected one.
				BeforeDesigner(ritem._report);
			}

			// reformat the existing report for preview
			_reportList.SelectedIndex = _reportList.SelectedIndex;
			// Preview mode is turned on only after all reports have been passed through
			// `BeforeDesigner` and the selection has been reassigned.
			ReportDesignMode = false;
		}

		private void DoGroupSort()
		{
			// Does nothing when no report is loaded in the designer. The report is marked dirty
			// only when the group editor returns OK.
			if (_designer.Report != null)
			{
				using (GroupEditorForm groupForm = new GroupEditorForm())
				{
					if (groupForm.ShowDialog(_designer.Report) == DialogResult.OK)
					{
						SetDirty();
					}
				}
			}
		}

		private void DoDatabase()
		{
			// nothing to do right now
		}

		private void DoReportInfo()
		{
			ReportItem report = _reportList.SelectedItem;
			// Returns when nothing is selected or the selected item carries no report object.
			if (report == null || report._report == null)
			{
				return;
			}

			using (ReportInfoForm dlg = new ReportInfoForm(false))
			{
				// The dialog edits `_reportInfo` in place. Its values are written back through
				// `ReportingUpdateReportInfo` only on OK and only when the dialog is not
				// read-only.
				if (dlg.ShowDialog(_mesaApiUi, _reportInfo) == DialogResult.OK && !dlg.ReadOnly)
				{
					_mesaApiUi.ReportingUpdateReportInfo(_reportInfo.ReportID, _reportInfo.Name, _reportInfo.Section, _reportInfo.Description, _reportInfo.Public, _reportInfo.Protected);
					UpdateFormCaption();
					UpdateRecentFiles();

					// Clears any pending field-creation tool after the report info has changed.
					_designer.CreateFieldInfo = null;
				}
			}
		}

		private void DoPreviewPrint()
		{
			_preview.Print();
		}

		private void DoSetFontName()
		{
			C1.C1Report.Field[] fields = _designer.SelectedFields;
			if (fields == null || fields.Length == 0)
			{
				return;
			}

			// The typed name is applied only if it equals an installed family name exactly. The
			// comparison is case-sensitive, so "arial" does not match a family named "Arial".
			string fontName = rcbFontName.Text;
			using (InstalledFontCollection font = new InstalledFontCollection())
			{
				foreach (FontFamily family in font.Families)
				{
					if (family.Name == fontName)
					{
						// One undo state is saved before the loop, so renaming the font of several
						// fields is a single undo step.
						_designer.UndoStack.SaveState();
						foreach (C1.C1Report.Field field in fields)
						{
							field.Font.Name = fontName;
						}

						SetDirty();
						return;
					}
				}
			}

			// Reached when no installed family matched the typed text. The fields are left
			// untouched and the ribbon font controls are refreshed.
			UpdateUIFont(true);
		}

		private void DoSetFontSize()
		{
			C1.C1Report.Field[] fields = _designer.SelectedFields;
			if (fields == null || fields.Length == 0)
			{
				return;
			}

			float size;
			// Tries the current culture first, then the invariant culture with `NumberStyles.Any`
			// as a fallback, so a size typed with a period decimal separator can still parse. Text
			// that neither attempt accepts leaves the fields unchanged and goes to
			// `UpdateUIFont(true)`.
			if (float.TryParse(rcbFontSize.Text, out size) ||
				float.TryParse(rcbFontSize.Text, NumberStyles.Any, CultureInfo.InvariantCulture, out size))
			{
				_designer.UndoStack.SaveState();
				foreach (C1.C1Report.Field field in fields)
				{
					field.Font.Size = size;
				}
				SetDirty();
			}
			else
			{
				UpdateUIFont(true);
			}
		}

		/// <summary>
		/// Dispatches on the clicked ribbon item. Each branch saves one undo state and then changes
		/// every selected field.
		/// </summary>
		private void DoFontStyle(RibbonItem item)
		{
			C1.C1Report.Field[] fields = _designer.SelectedFields;
			if (fields == null || fields.Length == 0)
			{
				return;
			}

			if (item == rbtnFontSizeDown)
			{
				_designer.UndoStack.SaveState();
				foreach (C1.C1Report.Field field in fields)
				{
					// Only fields larger than size 1 are shrunk, so a field at size 1 keeps its
					// size.
					if(field.Font.Size > 1)
						field.Font.Size--;
				}
			}
			else if (item == rbtnFontSizeUp)
			{
				_designer.UndoStack.SaveState();
				foreach (C1.C1Report.Field field in fields)
				{
					field.Font.Size++;
				}
			}
			else if (item == rbtnFontBold)
			{
				_designer.UndoStack.SaveState();
				foreach (C1.C1Report.Field field in fields)
				{
					// Bold, italic and underline are toggled per field, not set to a common value.
					// With one bold field and one plain field selected, the result is one plain
					// and one bold.
					field.Font.Bold = !field.Font.Bold;
				}
			}
			else if (item == rbtnFontItalic)
			{
				_designer.UndoStack.SaveState();
				foreach (C1.C1Report.Field field in fields)
				{
					field.Font.Italic = !field.Font.Italic;
				}
			}
			else if (item == rbtnFontUnderline)
			{
				_designer.UndoStack.SaveState();
				foreach (C1.C1Report.Field field in fields)
				{
					field.Font.Underline = !field.Font.Underline;
				}
			}
			else if (item == rbtnTextColor)
			{
				_designer.UndoStack.SaveState();
				foreach (C1.C1Report.Field field in fields)
				{
					field.ForeColor = rbtnTextColor.Color;
				}
			}
			else if (item == rbtnFillColor)
			{
				_designer.UndoStack.SaveState();
				foreach (C1.C1Report.Field field in fields)
				{
					field.BackColor = rbtnFillColor.Color;
				}
			}
			
			// Runs after whichever branch was taken, including an item that matched none of them.
			SetDirty();
		}

		private void DoSetBackColor()
		{
			// Fill colour goes to the selected fields when there are any. Otherwise it goes to the
			// selected section, and nothing happens when neither exists.
			C1.C1Report.Field[] fields = _designer.SelectedFields;

			// if a field is selected, apply color to the field
			if (fields != null && fields.Length != 0)
			{
				// Reuses the fill-colour branch of `DoFontStyle`, which does its own undo save and
				// `SetDirty()`.
				DoFontStyle(this.rbtnFillColor);
			}
			// apply to the selected section
			else
			{
				C1.C1Report.Section section = _designer.SelectedSection;
				if (section != null)
				{
					_designer.UndoStack.SaveState();
					section.BackColor = this.rbtnFillColor.Color;
					SetDirty();
				}
			}
		}

		private void DoTextAlign(RibbonItem item)
		{
			C1.C1Report.Field[] fields = _designer.SelectedFields;
			if (fields == null || fields.Length == 0)
			{
				return;
			}

			_designer.UndoStack.SaveState();
			foreach (C1.C1Report.Field field in fields)
			{
				TextHorzAlign h;
				TextVertAlign tv;
				// Splits the current alignment into horizontal and vertical parts, so only the
				// horizontal part changes and the vertical part is kept.
				GetAlign(field.Align, out h, out tv);

				if (item == rbtnTextAlignLeft)
				{
					// The matrix row is chosen by the field's vertical alignment. Columns 0 to 3
					// are used for the left, center, right and justify buttons.
					field.Align = s_TextAlignMatrix[(int)tv][0];
				}
				else if (item == rbtnTextAlignCenter)
				{
					field.Align = s_TextAlignMatrix[(int)tv][1];
				}
				else if (item == rbtnTextAlignRight)
				{
					field.Align = s_TextAlignMatrix[(int)tv][2];
				}
				else if (item == rbtnTextAlignJustify)
				{
					field.Align = s_TextAlignMatrix[(int)tv][3];
				}
			}

			SetDirty();
		}

		/// <summary>
		/// Arms the designer's field-creation tool by setting `_designer.CreateFieldInfo`, and
		/// stores the data for the new field in `_createInfo`.
		/// </summary>
		private void DoCreateField(RibbonItem item)
		{
			if (item == this.rbtnFieldArrow)
			{
				// The arrow button disarms the tool by clearing both the designer's creation info
				// and the local creation data.
				_designer.CreateFieldInfo = null;
				this._createInfo = null;
			}
			else if (item.Parent is RibbonMenu)
			{
				// For items inside a ribbon menu, the designer receives the menu itself. The new
				// field's data is the button's `Tag` if one is set, else its caption text.
				_designer.CreateFieldInfo = item.Parent;
				if (((RibbonButton)item).Tag != null)
				{
					this._createInfo = ((RibbonButton)item).Tag;
				}
				else
				{
					this._createInfo = ((RibbonButton)item).Text;
				}
			}
			else if (item == this.rbtnFieldUnboundPicture)
			{
				using (OpenFileDialog dlg = new OpenFileDialog())
				{
					dlg.DereferenceLinks = true;
					dlg.Filter = "All Image Files|*.bmp;*.png;*.gif;*.jpg;*.dib;*.ico;*.cur;*.wmf;*.emf" +
								 "|Bitmaps (*.bmp;*.dib)|*.bmp;*.dib" +
								 "|Icons & Cursors (*.ico;*.cur)|*.ico;*.cur" +
								 "|Web Images (*.gif;*.jpg;*.png)|*.gif;*.jpg;*.png" +
								 "|Metafiles (*.wmf;*.emf)|*.wmf;*.emf" +
								 "|All Files (*.*)|*.*";
					dlg.FileName = "*.bmp;*.dib;*.ico;*.cur;*.gif;*.jpg;*.wmf;*.emf;*.png";
					dlg.FilterIndex = 0;

					// On cancel, both the creation tool and `_createInfo` keep their previous
					// values.
					if (dlg.ShowDialog() == DialogResult.OK)
					{
						this._createInfo = dlg.FileName;
						_designer.CreateFieldInfo = this.rbtnFieldUnboundPicture;
					}
				}
			}
			else if (item == this.rbtnFieldCalculated)
			{
				using (ScriptEditorForm dlg = new ScriptEditorForm(_designer.Report, true))
				{
					if (dlg.ShowDialog() == DialogResult.OK)
					{
						// `_createInfo` takes the expression even when it is empty. The
						// calculated-field tool is armed only for a non-empty expression.
						this._createInfo = dlg.Expression;
						if (_createInfo != null && _createInfo.ToString().Length > 0)
						{
							_designer.CreateFieldInfo = this.rbtnFieldCalculated;
						}
					}
				}
			}
			else if (item == this.rbtnFieldLabel
			|| item == this.rbtnFieldLine
			|| item == this.rbtnFieldRectangle
			|| item == this.rbtnFieldPageBreak)
			{
				// Label, line, rectangle and page-break tools need no extra data, so only
				// `CreateFieldInfo` is set.
				_designer.CreateFieldInfo = item;
			}
			else if (item.Tag is C1.C1Report.Field)
			{
				_designer.CreateFieldInfo = item;
			}
		}

		private void DoPropertiesAlphabetical()
		{
			CategorizeProperties = false;
			// Refreshes the ribbon commands so the alphabetical/categorized buttons show the new
			// state.
			UpdateCommands(true);
		}

		private void DoPropertiesCategorized()
		{
			CategorizeProperties = true;
			UpdateCommands(true);
		}

		private void DoPropertiesFilter()
		{
			// Not supported yet
		}

		private void DoShowPropertyGrid()
		{
			// Shows the docked properties panel and moves keyboard focus to the property grid
			// before refreshing the tool buttons.
			this.dtpProperties.Show();
			this.ActiveControl = this._propGrid;
			UpdateUITools(true);
		}

		private void DoShowFieldList()
		{
			// Shows the docked fields panel and focuses its field list.
			this.dtpFields.Show();
			this.ActiveControl = lbFields;
			UpdateUITools(true);
		}

		private void DoStyles()
		{
			// The dialog works on the shared designer. This method does not call `SetDirty()`
			// itself.
			using (ReportStyleForm dlg = new ReportStyleForm(this))
			{
				dlg.Designer = _designer;
				dlg.ShowDialog();
			}
		}

		private void DoApplyStyleToSelection()
		{
			C1.C1Report.Field[] fields = _designer.SelectedFields;
			if (fields == null || fields.Length == 0)
			{
				return;
			}

			_designer.UndoStack.SaveState();
			// The last entry of `SelectedFields` is the style source. With fields A, B and C
			// selected, C's font, colours, alignment, borders, line settings and margins are
			// copied onto A and B.
			C1.C1Report.Field field = fields[fields.Length - 1];
			foreach (C1.C1Report.Field target in fields)
			{
				if (target != field)
				{
					target.Font = field.Font;
					target.ForeColor = field.ForeColor;
					target.BackColor = field.BackColor;
					target.Align = field.Align;
					target.PictureAlign = field.PictureAlign;
					target.BorderColor = field.BorderColor;
					target.BorderStyle = field.BorderStyle;
					target.LineWidth = field.LineWidth;
					target.LineSpacing = field.LineSpacing;
					target.MarginLeft = field.MarginLeft;
					target.MarginTop = field.MarginTop;
					target.MarginRight = field.MarginRight;
					target.MarginBottom = field.MarginBottom;
				}
			}

			SetDirty();
		}

		private void DoSnapToGrid()
		{
			// Mirrors the pressed state of the ribbon toggle into the designer grid.
			_designer.Grid.Snap = rbtnSnapToGrid.Pressed;
		}

		private void DoShowHideGrid()
		{
			_designer.Grid.Visible = rbtnShowGrid.Pressed;
		}

		private void DoGridProperties()
		{
			// Shows the same configuration dialog as `DoOptions`, then refreshes the whole UI.
			_appConfig.ShowDialog();
			UpdateUI();
		}

		/// <summary>
		/// Maps each ribbon button to one `AlignOperationEnum` operation on the selected fields. An
		/// unmatched item does nothing, and no `SetDirty()` call is made here.
		/// </summary>
		private void DoAlign(RibbonItem item)
		{
			if (item == this.rbtnAlignToGrid)
			{
				_designer.AlignSelectedFields(AlignOperationEnum.LeftTopToGrid);
			}
			else if (item == this.rbtnFormatAsTableRow)
			{
				_designer.AlignSelectedFields(AlignOperationEnum.FormatAsTableRow);
			}
			else if (item == this.rbtnAlignLeft)
			{
				_designer.AlignSelectedFields(C1.Win.C1ReportDesigner.AlignOperationEnum.Lefts);
			}
			else if (item == this.rbtnAlignCenter)
			{
				_designer.AlignSelectedFields(AlignOperationEnum.HorizontalCenters);
			}
			else if (item == this.rbtnAlignMiddle)
			{
				_designer.AlignSelectedFields(AlignOperationEnum.VerticalCenters);
			}
			else if (item == this.rbtnAlignRight)
			{
				_designer.AlignSelectedFields(AlignOperationEnum.Rights);
			}
			else if (item == this.rbtnAlignTop)
			{
				_designer.AlignSelectedFields(AlignOperationEnum.Tops);
			}
			else if (item == this.rbtnAlignBottom)
			{
				_designer.AlignSelectedFields(AlignOperationEnum.Bottoms);
			}
			else if (item == this.rbtnSendToBack)
			{
				_designer.AlignSelectedFields(AlignOperationEnum.SendToBack);
			}
			else if (item == this.rbtnBringToFront)
			{
				_designer.AlignSelectedFields(AlignOperationEnum.BringToFront);
			}
			else if (item == this.rbtnEqualHorizontalSpacing)
			{
				_designer.AlignSelectedFields(AlignOperationEnum.EqualHorizontalSpacing);
			}
			else if (item == this.rbtnIncreaseHorizontalSpacing)
			{
				_designer.AlignSelectedFields(AlignOperationEnum.IncreaseHorizontalSpacing);
			}
			else if (item == this.rbtnDecreaseHorizontalSpacing)
			{
				_designer.AlignSelectedFields(AlignOperationEnum.DecreaseHorizontalSpacing);
			}
			else if (item == this.rbtnEqualVerticalSpacing)
			{
				_designer.AlignSelectedFields(AlignOperationEnum.EqualVerticalSpacing);
			}
			else if (item == this.rbtnIncreaseVerticalSpacing)
			{
				_designer.AlignSelectedFields(AlignOperationEnum.IncreaseVerticalSpacing);
			}
			else if (item == this.rbtnDecreaseVerticalSpacing)
			{
				_designer.AlignSelectedFields(AlignOperationEnum.DecreaseVerticalSpacing);
			}
			else if (item == this.rbtnSizeToGrid)
			{
				_designer.AlignSelectedFields(AlignOperationEnum.SizeToGrid);
			}
			else if (item == this.rbtnWidthToNarrowest)
			{
				_designer.AlignSelectedFields(AlignOperationEnum.Narrowest);
			}
			else if (item == this.rbtnWidthToWidest)
			{
				_designer.AlignSelectedFields(AlignOperationEnum.Widest);
			}
			else if (item == this.rbtnHeightToShortest)
			{
				_designer.AlignSelectedFields(AlignOperationEnum.Shortest);
			}
			else if (item == this.rbtnHeightToTallest)
			{
				_designer.AlignSelectedFields(AlignOperationEnum.Tallest);
			}
		}

		private void DoSetLayoutOrientation(bool landscape)
		{
			// Changes only the layout orientation. The preview is re-rendered only while the form
			// is out of design mode.
			_designer.Report.Layout.Orientation = landscape ? OrientationEnum.Landscape : OrientationEnum.Portrait;
			SetDirty();

			// if preview is opened then rerender the preview
			if (!ReportDesignMode)
			{
				RenderPreview(false);
			}
		}

		private void DoPageSetup()
		{
			using (PageSetupDialog dlg = new PageSetupDialog())
			{
				dlg.PageSettings = _designer.Report.Document.DefaultPageSettings;
				// The margins are cloned before the metric scaling below changes them, so a
				// cancelled dialog can restore the original values.
				System.Drawing.Printing.Margins savedMargins = (System.Drawing.Printing.Margins)dlg.PageSettings.Margins.Clone();

				if (RegionInfo.CurrentRegion.IsMetric)
				{
					// This fixes the Page Settings Dialog Bug( Only asserts/exceptions on activate)
					// that does not convert to cm (and checks for negative values??)
					System.Drawing.Printing.Margins margins = dlg.PageSettings.Margins;
					// Each margin is multiplied by 2.54 and truncated, so a left margin of 100
					// becomes 254 before the dialog opens.
					margins.Left = (int)(margins.Left * 2.54);
					margins.Top = (int)(margins.Top * 2.54);
					margins.Right = (int)(margins.Right * 2.54);
					margins.Bottom = (int)(margins.Bottom * 2.54);
				}

				if (dlg.ShowDialog() == DialogResult.OK)
				{
					C1.C1Report.Layout layout = _designer.Report.Layout;

					// The layout is updated from the print document first. Paper size and
					// orientation are then copied explicitly from the dialog's page settings.
					layout.UpdateFromPrintDoc();
					layout.PaperSize = dlg.PageSettings.PaperSize.Kind;
					layout.Orientation = dlg.PageSettings.Landscape ? OrientationEnum.Landscape : OrientationEnum.Portrait;
					SetDirty();

					// if preview is opened then rerender the preview
					if (!ReportDesignMode)
					{
						RenderPreview(false);
					}
				}
				else
				{
					// On cancel, restores the margins saved before the metric scaling.
					dlg.PageSettings.Margins = savedMargins;
				}
			}
		}

		private void DoZoom(RibbonItem item)
		{
			if (item == rbtnZoomFitToWindow)
			{
				this._preview.ZoomMode = ZoomModeEnum.PageWidth;
			}
			else if(item.Parent as RibbonMenu == rbtnZoom)
			{
				string zoom = (string)item.Tag;
				// Menu items under `rbtnZoom` carry a string `Tag`. The characters after the first
				// four are parsed as a percentage, so a remainder of "150" gives a zoom factor of
				// 1.5. A tag that does not fit this form makes `int.Parse` throw.
				this._preview.ZoomFactor = (double)int.Parse(zoom.Substring(4)) / 100;
			}
			else if (item == rbtnZoomOnePage)
			{
				
				// One page uses a single continuous column and also fits the page width. The other
				// layouts set columns by rows: two pages 2×1, four 2×2, eight 4×2 and twelve 4×3.
				using (new C1PreviewPane.LayoutSection(this._preview))
				{
					this._preview.Continuous = true;
					this._preview.PageLayout = PageLayoutEnum.SinglePage;
					this._preview.Cols = 1;
					this._preview.Rows = 1;
					this._preview.ZoomMode = ZoomModeEnum.PageWidth;
				}
			}
			else if (item == rbtnZoomTwoPages)
			{
				
				using (new C1PreviewPane.LayoutSection(this._preview))
				{
					// Only the two-page thumbnail view stays continuous. The four-, eight- and
					// twelve-page views turn continuous scrolling off.
					this._preview.Continuous = true;
					this._preview.PageLayout = PageLayoutEnum.ThumbnailLayout;
					this._preview.Cols = 2;
					this._preview.Rows = 1;
				}
			}
			else if (item == rbtnZoomFourPages)
			{
				using (new C1PreviewPane.LayoutSection(this._preview))
				{
					this._preview.Continuous = false;
					this._preview.PageLayout = PageLayoutEnum.ThumbnailLayout;
					this._preview.Cols = 2;
					this._preview.Rows = 2;
				}
			}
			else if (item == rbtnZoomEightPages)
			{
				using (new C1PreviewPane.LayoutSection(this._preview))
				{
					this._preview.Continuous = false;
					this._preview.PageLayout = PageLayoutEnum.ThumbnailLayout;
					this._preview.Cols = 4;
					this._preview.Rows = 2;
				}
			}
			else if (item == rbtnZoomTwelvePages)
			{
				using (new C1PreviewPane.LayoutSection(this._preview))
				{
					this._preview.Continuous = false;
					this._preview.PageLayout = PageLayoutEnum.ThumbnailLayout;
					this._preview.Cols = 4;
					this._preview.Rows = 3;
				}
			}
		}

		private void DoNavigation(RibbonItem item)
		{
			if (item == rbtnPreviousView)
			{
				this._preview.HistoryBack();
			}
			else if (item == rbtnNextView)
			{
				this._preview.HistoryForward();
			}
			else if (item == rbtnFirstPage)
			{
				// `StartPageIdx` is zero-based, so the last page is `Pages.Count - 1`.
				this._preview.StartPageIdx = 0;
			}
			else if (item == rbtnPreviousPage)
			{
				this._preview.StartPageIdx--;
			}
			else if (item == rbtnNextPage)
			{
				this._preview.StartPageIdx++;
			}
			else if (item == rbtnLastPage)
			{
				this._preview.StartPageIdx = this._preview.Pages.Count - 1;
			}
		}

		private void DoSetPageNo()
		{
			int page;
			if (int.TryParse(rebPageNo.Text, out page))
			{
				// The page number is typed 1-based, so "3" becomes index 2. Non-numeric text is
				// ignored.
				this._preview.StartPageIdx = page - 1;
			}

		}

		private void DoPreviewTool(RibbonItem item)
		{
			if (item == rbtnHandTool)
			{
				this._preview.MouseMode = MouseModeEnum.Pan;
			}
			else if (item == rbtnTextSelectTool)
			{
				this._preview.MouseMode = MouseModeEnum.TextSelect;
			}
			else if (item == rbtnPreviewFind)
			{
				this.dtpPreviewFind.Show();

				// use the pre-render search content
				this.ActiveControl = (Control)((Control)ptspMain.Controls[0]).Controls[2];
				UpdateUIPreviewTools(true);
			}
		}

		private void DoPreviousViewDropDown()
		{
			rbtnPreviousView.Items.Clear();
			// Lists at most 10 earlier history entries, nearest first. With the current index at
			// 15, entries 14 down to 5 are added.
			for (int i = this._preview.CurrentHistoryEntryIndex - 1, count = 0;
				i >= 0 && count < 10;
				i-- , count++)
			{
				ViewHistoryItem history = this._preview.ViewHistory[i];
				RibbonButton b = new RibbonButton(history.Caption);
				// The history entry is kept in the button's `Tag` so `DoHistoryItem` can jump to
				// it.
				b.Tag = history;
				rbtnPreviousView.Items.Add(b);
			}
		}

		private void DoNextViewDropDown()
		{
			rbtnNextView.Items.Clear();
			// Walks forward from the entry after the current one, stopping at the end of the
			// history or after 10 entries.
			for (int i = this._preview.CurrentHistoryEntryIndex + 1, count = 0;
				i < this._preview.ViewHistory.Count && count < 10;
				i++, count++)
			{
				ViewHistoryItem history = this._preview.ViewHistory[i];
				RibbonButton b = new RibbonButton(history.Caption);
				b.Tag = history;
				rbtnNextView.Items.Add(b);
			}
		}

		private void DoHistoryItem(RibbonItem item)
		{
			// Items whose `Tag` is not a `ViewHistoryItem` are ignored.
			ViewHistoryItem history = item.Tag as ViewHistoryItem;
			if (history == null)
			{
				return;
			}

			this._preview.CurrentHistoryEntry = history;
		}

		private void DoPageLayout(RibbonItem item)
		{
			// Each button sets one combination of continuous scrolling and single or facing page
			// layout.
			if (item == rbtnViewSinglePage)
			{
				using (new C1PreviewPane.LayoutSection(this._preview))
				{
					this._preview.Continuous = false;
					this._preview.PageLayout = PageLayoutEnum.SinglePage;
				}
			}
			else if (item == rbtnViewContinuous)
			{
				using (new C1PreviewPane.LayoutSection(this._preview))
				{
					this._preview.Continuous = true;
					this._preview.PageLayout = PageLayoutEnum.SinglePage;
				}
			}
			else if (item == rbtnViewPagesFacing)
			{
				using (new C1PreviewPane.LayoutSection(this._preview))
				{
					this._preview.Continuous = false;
					this._preview.PageLayout = PageLayoutEnum.FacingPages;
				}
			}
			else if (item == rbtnViewPagesFacingContinuous)
			{
				using (new C1PreviewPane.LayoutSection(this._preview))
				{
					this._preview.Continuous = true;
					this._preview.PageLayout = PageLayoutEnum.FacingPages;
				}
			}
		}

		private void DoClosePrintPreview()
		{
			// Just Go Back to Design Mode
			ReportDesignMode = true;
		}

		private void DoPreviewExport(RibbonItem item)
		{

		}

		private void DoOptions()
		{
			_appConfig.ShowDialog();
			UpdateUI();
		}

		private void DoLinkSubreport()
		{
			using (LinkSubreportForm dlg = new LinkSubreportForm(_designer))
			{
				// The report is marked dirty only when the link dialog returns OK.
				if (dlg.ShowDialog() == DialogResult.OK)
				{
					SetDirty();
				}
			}
		}

		private void DoEditSubreport()
		{
			OpenSubreport();
		}

		private void DoShowSubreport()
		{
			// Toggles whether subreport content is drawn inside the designer.
			_designer.ShowSubreportContent = !_designer.ShowSubreportContent;
		}

		private void DoSelectAll()
		{
			// get the list of fields
			FieldCollection fields = (_designer.SelectedSection == null)
										? _designer.Report.Fields
										: _designer.SelectedSection.Fields;

			System.Collections.ArrayList al = new System.Collections.ArrayList();
			foreach (Field c1Field in fields)
			{
				al.Add(c1Field);
			}

			// Selects every field of the selected section or, when no section is selected, every
			// field of the report. The fields are copied into an array because `SelectedFields`
			// takes a `Field[]`.
			_designer.SelectedFields = (Field[])al.ToArray(typeof(Field));
		}

		private void DoAbout()
		{
			using (AboutForm dlg = new AboutForm())
			{
				dlg.ShowDialog();
			}
		}

		private void RibbonChangeCommitted(RibbonItem item)
		{
			// Routes committed edits from the font name, font size and page number boxes to their
			// handlers.
			if (item == rcbFontName)
			{
				DoSetFontName();
			}
			else if (item == rcbFontSize)
			{
				DoSetFontSize();
			}
			else if (item == rebPageNo)
			{
				DoSetPageNo();
			}
		}

		private void RibbonChangeCanceled(RibbonItem item)
		{
			// A cancelled font edit refreshes both font boxes from the current state.
			if (item == rcbFontName || item == rcbFontSize)
			{
				UpdateUIFont(true);
			}
		}

		private void RibbonColorChanged(RibbonColorPicker cb)
		{
			// Text colour is applied through `DoFontStyle`. Fill colour goes through
			// `DoSetBackColor`, which falls back to the selected section when no field is
			// selected.
			if (cb == rbtnTextColor)
			{
				DoFontStyle(cb);
			}
			else if (cb == rbtnFillColor)
			{
				DoSetBackColor();
			}
		}

	}
}
