/*
 * Recomputes the settings of the form's actions in one pass: Enabled, Pressed, Text, Color and
 * Value as each action uses them. It first fills _state with facts about the report list, design
 * versus preview mode, the designer's clipboard and undo abilities, the selected field count, any
 * preview render in progress, and focus. It then derives each action's settings from those flags
 * and from live reads of _designer, _preview, _propGrid and _reportList. In the formatting group,
 * the selected fields are merged so that a value shared by all of them is shown and a mixed value
 * is blanked or left unpressed. Most settings are rebuilt from scratch, so the method can run
 * after any change; _state must be filled before it is read, and Save's general rule is overridden
 * by the protection check afterward.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using C1.C1Report;
using C1.Win.C1ReportDesigner;
using C1.Win.C1Ribbon;
using C1.Win.C1Preview;

namespace GaldaBex
{
  public partial class ReportDesignerForm : C1RibbonForm, ISite, System.IServiceProvider
  {
    /// <summary>
    /// Takes no input and returns nothing. Its result is the side effects on _state and on the
    /// entries of _actions.
    /// </summary>
    private void UpdateState()
    {
      _state.HasReports = _reportList.Items.Count > 0;
      // SelectedIndex is -1 when nothing is selected, so a current report needs both a non-empty
      // list and a selection.
      _state.HasCurrReport = _state.HasReports && _reportList.SelectedIndex > -1;
      _state.DesignMode = ReportDesignMode;
      // The designer's clipboard handler, undo stack and selection count are read only when it
      // holds a report. Otherwise all four abilities are false.
      if (_state.DesignMode && (object) _designer.Report != null)
      {
        _state.DesignerCanCut = _designer.ClipboardHandler.CanCut;
        _state.DesignerCanPaste = _designer.ClipboardHandler.CanPaste;
        _state.DesignerCanRedo = _designer.UndoStack.CanRedo;
        _state.DesignerCanUndo = _designer.UndoStack.CanUndo;
        _state.SelectedFieldCount = _designer.SelectedFieldCount;
      }
      else
      {
        _state.DesignerCanCut = false;
        _state.DesignerCanPaste = false;
        _state.DesignerCanRedo = false;
        _state.DesignerCanUndo = false;
        // -1 makes every later "SelectedFieldCount > 0" and "> 1" test fail, which disables the
        // field-dependent actions outside design mode or without a report.
        _state.SelectedFieldCount = -1;
      }
      // _previewRenderingCount acts as a counter, so any nonzero value, not just 1, marks a render
      // in progress. Many file and export actions below are disabled while it is nonzero.
      _state.PreviewRendering = _previewRenderingCount != 0;
      _state.DesignerFocused = ((Control) _designer).Focused;
      _state.ReportListfocused = _reportList.Focused;
      // Converts the zoom factor to a whole percentage by truncation. For example, 1.5 gives 150
      // and 0.755 gives 75.5, which becomes 75. The result feeds the zoom label, the slider value
      // and the preset zoom buttons.
      int num = (int) ((double) _preview.ZoomFactor * 100.0);
      _actions[ActionTypeEnum.New].Enabled = !_state.PreviewRendering;
      _actions[ActionTypeEnum.Open].Enabled = !_state.PreviewRendering;
      _actions[ActionTypeEnum.Close].Enabled = !_state.PreviewRendering && _state.HasReports;
      _actions[ActionTypeEnum.Save].Enabled = !_state.PreviewRendering && _state.HasReports;
      _actions[ActionTypeEnum.SaveAs].Enabled = !_state.PreviewRendering && _state.HasReports;
      _actions[ActionTypeEnum.Import].Enabled = !_state.PreviewRendering;
      _actions[ActionTypeEnum.Export].Enabled = !_state.PreviewRendering && _state.HasCurrReport;
      if (IsProtected())
        _actions[ActionTypeEnum.Save].Enabled = false;
      // Alignment needs at least two selected fields in an unlocked designer. With one field there
      // is nothing to align to.
      bool canAlign = _state.DesignMode && _state.HasCurrReport && (!_designer.Locked && _state.SelectedFieldCount > 1);
      _actions[ActionTypeEnum.AlignBottom].Enabled = canAlign;
      _actions[ActionTypeEnum.AlignTop].Enabled = canAlign;
      _actions[ActionTypeEnum.AlignRight].Enabled = canAlign;
      _actions[ActionTypeEnum.AlignLeft].Enabled = canAlign;
      _actions[ActionTypeEnum.AlignMiddle].Enabled = canAlign;
      _actions[ActionTypeEnum.AlignCenter].Enabled = canAlign;
      bool canEditReport = _state.HasCurrReport && _state.DesignMode && !_state.PreviewRendering;
      _actions[ActionTypeEnum.ReportInfo].Enabled = canEditReport;
      _actions[ActionTypeEnum.Database].Enabled = canEditReport;
      _actions[ActionTypeEnum.GroupSort].Enabled = canEditReport;
      _actions[ActionTypeEnum.Preview].Enabled = _state.DesignMode && _state.HasCurrReport;
      // Cut, Copy and Delete all follow the designer's CanCut flag, while Paste follows CanPaste
      // and Undo and Redo follow the undo stack.
      _actions[ActionTypeEnum.Cut].Enabled = _state.DesignMode && _state.HasCurrReport && _state.DesignerCanCut;
      _actions[ActionTypeEnum.Copy].Enabled = _state.DesignMode && _state.HasCurrReport && _state.DesignerCanCut;
      _actions[ActionTypeEnum.Paste].Enabled = _state.DesignMode && _state.HasCurrReport && _state.DesignerCanPaste;
      _actions[ActionTypeEnum.Delete].Enabled = _state.DesignMode && _state.HasCurrReport && _state.DesignerCanCut;
      _actions[ActionTypeEnum.Undo].Enabled = _state.DesignMode && _state.HasCurrReport && _state.DesignerCanUndo;
      _actions[ActionTypeEnum.Redo].Enabled = _state.DesignMode && _state.HasCurrReport && _state.DesignerCanRedo;
      // The format-specific exports are offered only in preview mode, unlike the general Export
      // action, which depends only on a current report and no rendering.
      bool canExport = !_state.DesignMode && _state.HasCurrReport && !_state.PreviewRendering;
      _actions[ActionTypeEnum.ExportMore].Enabled = canExport;
      _actions[ActionTypeEnum.ExportXls].Enabled = canExport;
      _actions[ActionTypeEnum.ExportText].Enabled = canExport;
      _actions[ActionTypeEnum.ExportRtf].Enabled = canExport;
      _actions[ActionTypeEnum.ExportPdf].Enabled = canExport;
      _actions[ActionTypeEnum.ExportHtml].Enabled = canExport;
      // A positive count occurs only when the designer holds a report in design mode, because the
      // count is -1 otherwise. The branch can therefore safely index selectedFields[0].
      if (_state.DesignMode && _state.SelectedFieldCount > 0)
      {
        Field[] selectedFields = _designer.SelectedFields;
        string facename = selectedFields[0].Font.Name;
        // The first field's font, alignment and colors seed the nullable "common value" variables.
        // Each later field can only clear them to null, never set a new value.
        float? fontSize = new float?(selectedFields[0].Font.Size);
        bool? fontBold = new bool?(selectedFields[0].Font.Bold);
        bool? fontItalic = new bool?(selectedFields[0].Font.Italic);
        bool? fontUnderline = new bool?(selectedFields[0].Font.Underline);
        ReportDesignerForm.TextHorzAlign firstHorzAlign;
        ReportDesignerForm.TextVertAlign firstVertAlign;
        this.GetAlign(selectedFields[0].Align, out firstHorzAlign, out firstVertAlign);
        ReportDesignerForm.TextHorzAlign? horzAlign = new ReportDesignerForm.TextHorzAlign?(firstHorzAlign);
        ReportDesignerForm.TextVertAlign? vertAlign = new ReportDesignerForm.TextVertAlign?(firstVertAlign);
        Color? foreColor = new Color?(selectedFields[0].ForeColor);
        Color? backColor = new Color?(selectedFields[0].BackColor);
        // Starts at index 1 because index 0 supplied the seeds. A mismatch turns a value into null
        // (mixed). Once it is null, the lifted != comparison stays true, so it simply stays null.
        // Example: sizes 10, 10, 12 keep 10 at index 1 and become null at index 2.
        for (int index = 1; index < selectedFields.Length; ++index)
        {
          if (facename != selectedFields[index].Font.Name)
            facename = (string) null;
          if (fontSize != selectedFields[index].Font.Size)
            fontSize = new float?();
          if (fontBold != selectedFields[index].Font.Bold)
            fontBold = new bool?();
          if (fontItalic != selectedFields[index].Font.Italic)
            fontItalic = new bool?();
          if (fontUnderline != selectedFields[index].Font.Underline)
            fontUnderline = new bool?();
          ReportDesignerForm.TextHorzAlign fieldHorzAlign;
          ReportDesignerForm.TextVertAlign fieldVertAlign;
          // Each field's Align value is split into separate horizontal and vertical parts, so a
          // field can match on one axis and differ on the other.
          this.GetAlign(selectedFields[index].Align, out fieldHorzAlign, out fieldVertAlign);
          if (horzAlign != fieldHorzAlign)
            horzAlign = new ReportDesignerForm.TextHorzAlign?();
          if (vertAlign != fieldVertAlign)
            vertAlign = new ReportDesignerForm.TextVertAlign?();
          if (foreColor != selectedFields[index].ForeColor)
            foreColor = new Color?();
          if (backColor != selectedFields[index].BackColor)
            backColor = new Color?();
        }
        _actions[ActionTypeEnum.FontName].Enabled = true;
        // A mixed font name leaves facename null here, unlike FontSize, which uses string.Empty
        // when mixed.
        _actions[ActionTypeEnum.FontName].Text = facename;
        _actions[ActionTypeEnum.FontSize].Enabled = true;
        // A mixed size shows an empty box rather than the first field's size.
        _actions[ActionTypeEnum.FontSize].Text = !fontSize.HasValue ? string.Empty : fontSize.ToString();
        _actions[ActionTypeEnum.FontSizeDown].Enabled = true;
        _actions[ActionTypeEnum.FontSizeUp].Enabled = true;
        _actions[ActionTypeEnum.FontBold].Enabled = true;
        // Comparing with true leaves the button unpressed both when the style is off and when the
        // fields disagree (null).
        _actions[ActionTypeEnum.FontBold].Pressed = fontBold == true;
        _actions[ActionTypeEnum.FontItalic].Enabled = true;
        _actions[ActionTypeEnum.FontItalic].Pressed = fontItalic == true;
        _actions[ActionTypeEnum.FontUnderline].Enabled = true;
        _actions[ActionTypeEnum.FontUnderline].Pressed = fontUnderline == true;
        _actions[ActionTypeEnum.TextAlignLeft].Enabled = true;
        // When horizontal alignment is mixed, none of the four text-alignment buttons is pressed.
        // Vertical alignment is computed but not shown here.
        _actions[ActionTypeEnum.TextAlignLeft].Pressed = horzAlign == ReportDesignerForm.TextHorzAlign.Left;
        _actions[ActionTypeEnum.TextAlignCenter].Enabled = true;
        _actions[ActionTypeEnum.TextAlignCenter].Pressed = horzAlign == ReportDesignerForm.TextHorzAlign.Center;
        _actions[ActionTypeEnum.TextAlignRight].Enabled = true;
        _actions[ActionTypeEnum.TextAlignRight].Pressed = horzAlign == ReportDesignerForm.TextHorzAlign.Right;
        _actions[ActionTypeEnum.TextAlignJustify].Enabled = true;
        _actions[ActionTypeEnum.TextAlignJustify].Pressed = horzAlign == ReportDesignerForm.TextHorzAlign.Justify;
        // A mixed color disables the color action and clears its swatch to Color.Empty, unlike the
        // font buttons, which stay enabled when mixed.
        _actions[ActionTypeEnum.TextColor].Enabled = foreColor.HasValue;
        _actions[ActionTypeEnum.TextColor].Color = !foreColor.HasValue ? Color.Empty : foreColor.Value;
        _actions[ActionTypeEnum.FillColor].Enabled = backColor.HasValue;
        _actions[ActionTypeEnum.FillColor].Color = !backColor.HasValue ? Color.Empty : backColor.Value;
      }
      else
      {
        _actions[ActionTypeEnum.FontName].Enabled = false;
        _actions[ActionTypeEnum.FontName].Text = string.Empty;
        _actions[ActionTypeEnum.FontSize].Enabled = false;
        _actions[ActionTypeEnum.FontSize].Text = string.Empty;
        _actions[ActionTypeEnum.FontSizeDown].Enabled = false;
        _actions[ActionTypeEnum.FontSizeUp].Enabled = false;
        _actions[ActionTypeEnum.FontBold].Enabled = false;
        _actions[ActionTypeEnum.FontBold].Pressed = false;
        _actions[ActionTypeEnum.FontItalic].Enabled = false;
        _actions[ActionTypeEnum.FontItalic].Pressed = false;
        _actions[ActionTypeEnum.FontUnderline].Enabled = false;
        _actions[ActionTypeEnum.FontUnderline].Pressed = false;
        _actions[ActionTypeEnum.TextAlignLeft].Enabled = false;
        _actions[ActionTypeEnum.TextAlignLeft].Pressed = false;
        _actions[ActionTypeEnum.TextAlignCenter].Enabled = false;
        _actions[ActionTypeEnum.TextAlignCenter].Pressed = false;
        _actions[ActionTypeEnum.TextAlignRight].Enabled = false;
        _actions[ActionTypeEnum.TextAlignRight].Pressed = false;
        _actions[ActionTypeEnum.TextAlignJustify].Enabled = false;
        _actions[ActionTypeEnum.TextAlignJustify].Pressed = false;
        _actions[ActionTypeEnum.TextColor].Enabled = false;
        _actions[ActionTypeEnum.TextColor].Color = Color.Empty;
        // With no field selected, the fill color comes from the selected section. If there is no
        // section, FillColor is not assigned in this branch and keeps what it had before.
        Section selectedSection = _designer.SelectedSection;
        if ((object) selectedSection != null)
        {
          _actions[ActionTypeEnum.FillColor].Enabled = true;
          _actions[ActionTypeEnum.FillColor].Color = selectedSection.BackColor;
        }
      }
      _actions[ActionTypeEnum.Styles].Enabled = _state.DesignMode;
      _actions[ActionTypeEnum.ApplyStyleToSelection].Enabled = _state.DesignMode && _state.SelectedFieldCount > 1;
      _actions[ActionTypeEnum.FormatAsTableRow].Enabled = _state.DesignMode && _state.SelectedFieldCount > 1;
      _actions[ActionTypeEnum.SnapToGrid].Enabled = _state.DesignMode;
      // The grid toggles show the designer's current grid settings even when they are disabled
      // outside design mode.
      _actions[ActionTypeEnum.SnapToGrid].Pressed = _designer.Grid.Snap;
      _actions[ActionTypeEnum.ShowGrid].Enabled = _state.DesignMode;
      _actions[ActionTypeEnum.ShowGrid].Pressed = _designer.Grid.Visible;
      _actions[ActionTypeEnum.GridProperties].Enabled = _state.DesignMode;
      // Back and forward in the view history need an earlier or later entry. With 3 entries and
      // the index at 2, NextView is disabled because 2 < 2 is false.
      _actions[ActionTypeEnum.PreviousView].Enabled = !_state.DesignMode && _state.HasCurrReport && !_state.PreviewRendering && _preview.CurrentHistoryEntryIndex > 0;
      _actions[ActionTypeEnum.NextView].Enabled = !_state.DesignMode && _state.HasCurrReport && !_state.PreviewRendering && _preview.CurrentHistoryEntryIndex < _preview.ViewHistory.Count - 1;
      _actions[ActionTypeEnum.EditPageNo].Enabled = !_state.DesignMode && _state.HasCurrReport && (!_preview.Busy && _preview.Pages.Count > 0);
      // StartPageIdx is zero-based, so the first page displays as 1.
      _actions[ActionTypeEnum.EditPageNo].Text = (_preview.StartPageIdx + 1).ToString();
      _actions[ActionTypeEnum.LblPageCount].Enabled = !_state.DesignMode && _state.HasCurrReport && (!_preview.Busy && _preview.Pages.Count > 0);
      // With 12 pages the label reads "of 12". With no pages it is empty.
      _actions[ActionTypeEnum.LblPageCount].Text = _preview.Pages.Count > 0 ? string.Format("of {0}", (object) _preview.Pages.Count) : string.Empty;
      _actions[ActionTypeEnum.PreviousPage].Enabled = !_state.DesignMode && _state.HasCurrReport && (!_state.PreviewRendering && _preview.StartPageIdx > 0);
      _actions[ActionTypeEnum.FirstPage].Enabled = !_state.DesignMode && _state.HasCurrReport && (!_state.PreviewRendering && _preview.StartPageIdx > 0);
      // With no pages, Count - 1 is -1, so NextPage and LastPage stay disabled.
      _actions[ActionTypeEnum.NextPage].Enabled = !_state.DesignMode && _state.HasCurrReport && (!_state.PreviewRendering && _preview.StartPageIdx < _preview.Pages.Count - 1);
      _actions[ActionTypeEnum.LastPage].Enabled = !_state.DesignMode && _state.HasCurrReport && (!_state.PreviewRendering && _preview.StartPageIdx < _preview.Pages.Count - 1);
      _actions[ActionTypeEnum.PageSize].Enabled = _state.HasCurrReport && !_state.PreviewRendering;
      _actions[ActionTypeEnum.PageSetup].Enabled = _state.HasCurrReport && !_state.PreviewRendering;
      _actions[ActionTypeEnum.PagePortrait].Enabled = _state.HasCurrReport && !_state.PreviewRendering;
      // Short-circuiting means the report's orientation is read only when there is a current
      // report.
      _actions[ActionTypeEnum.PagePortrait].Pressed = _state.HasCurrReport && _designer.Report.Layout.Orientation == OrientationEnum.Portrait;
      _actions[ActionTypeEnum.PageLandscape].Enabled = _state.HasCurrReport && !_state.PreviewRendering;
      _actions[ActionTypeEnum.PageLandscape].Pressed = _state.HasCurrReport && _designer.Report.Layout.Orientation == OrientationEnum.Landscape;
      // Ordering and spacing need an unlocked designer. Ordering works on a single field, while
      // spacing needs at least two.
      if (_state.DesignMode && _state.HasCurrReport && !_designer.Locked)
      {
        _actions[ActionTypeEnum.BringToFront].Enabled = _state.SelectedFieldCount > 0;
        _actions[ActionTypeEnum.SendToBack].Enabled = _state.SelectedFieldCount > 0;
        _actions[ActionTypeEnum.EqualHorizontalSpacing].Enabled = _state.SelectedFieldCount > 1;
        _actions[ActionTypeEnum.EqualVerticalSpacing].Enabled = _state.SelectedFieldCount > 1;
        _actions[ActionTypeEnum.IncreaseHorizontalSpacing].Enabled = _state.SelectedFieldCount > 1;
        _actions[ActionTypeEnum.IncreaseVerticalSpacing].Enabled = _state.SelectedFieldCount > 1;
        _actions[ActionTypeEnum.DecreaseHorizontalSpacing].Enabled = _state.SelectedFieldCount > 1;
        _actions[ActionTypeEnum.DecreaseVerticalSpacing].Enabled = _state.SelectedFieldCount > 1;
      }
      else
      {
        _actions[ActionTypeEnum.BringToFront].Enabled = false;
        _actions[ActionTypeEnum.SendToBack].Enabled = false;
        _actions[ActionTypeEnum.EqualHorizontalSpacing].Enabled = false;
        _actions[ActionTypeEnum.EqualVerticalSpacing].Enabled = false;
        _actions[ActionTypeEnum.IncreaseHorizontalSpacing].Enabled = false;
        _actions[ActionTypeEnum.IncreaseVerticalSpacing].Enabled = false;
        _actions[ActionTypeEnum.DecreaseHorizontalSpacing].Enabled = false;
        _actions[ActionTypeEnum.DecreaseVerticalSpacing].Enabled = false;
      }
      _actions[ActionTypeEnum.PreviewPrint].Enabled = !_state.DesignMode && _state.HasCurrReport && !_state.PreviewRendering;
      _actions[ActionTypeEnum.ViewSinglePage].Enabled = !_state.DesignMode;
      // The four view buttons map the Continuous flag crossed with Single or Facing layout. At
      // most one is pressed, and none is pressed for any other PageLayout value.
      _actions[ActionTypeEnum.ViewSinglePage].Pressed = !_preview.Continuous && _preview.PageLayout == PageLayoutEnum.Single;
      _actions[ActionTypeEnum.ViewContinuous].Enabled = !_state.DesignMode;
      _actions[ActionTypeEnum.ViewContinuous].Pressed = _preview.Continuous && _preview.PageLayout == PageLayoutEnum.Single;
      _actions[ActionTypeEnum.ViewPagesFacing].Enabled = !_state.DesignMode;
      _actions[ActionTypeEnum.ViewPagesFacing].Pressed = !_preview.Continuous && _preview.PageLayout == PageLayoutEnum.Facing;
      _actions[ActionTypeEnum.ViewPagesFacingContinuous].Enabled = !_state.DesignMode;
      _actions[ActionTypeEnum.ViewPagesFacingContinuous].Pressed = _preview.Continuous && _preview.PageLayout == PageLayoutEnum.Facing;
      _actions[ActionTypeEnum.LblZoom].Enabled = true;
      // The label shows the truncated percentage, for example "150%".
      _actions[ActionTypeEnum.LblZoom].Text = string.Format("{0}%", (object) num);
      _actions[ActionTypeEnum.ZoomValue].Enabled = true;
      // Clamps the percentage into the zoom control's range, so a value above rtbZoom.Maximum
      // shows as Maximum and one below Minimum shows as Minimum.
      _actions[ActionTypeEnum.ZoomValue].Value = Math.Min(rtbZoom.Maximum, Math.Max(rtbZoom.Minimum, num));
      _actions[ActionTypeEnum.HandTool].Enabled = !_state.DesignMode;
      // The hand and text-select tools are shown pressed only in preview mode, even if the
      // preview's MouseMode is set while designing.
      _actions[ActionTypeEnum.HandTool].Pressed = !_state.DesignMode && _preview.MouseMode == MouseModeEnum.Pan;
      _actions[ActionTypeEnum.TextSelectTool].Enabled = !_state.DesignMode;
      _actions[ActionTypeEnum.TextSelectTool].Pressed = !_state.DesignMode && _preview.MouseMode == MouseModeEnum.Select;
      _actions[ActionTypeEnum.PreviewFind].Enabled = !_state.DesignMode && !_state.PreviewRendering;
      _actions[ActionTypeEnum.PropertiesAlphabetical].Enabled = true;
      _actions[ActionTypeEnum.PropertiesAlphabetical].Pressed = _propGrid.PropertySort == System.Windows.Forms.PropertySort.Alphabetical;
      _actions[ActionTypeEnum.PropertiesCategorized].Enabled = true;
      // Both categorized sort modes press the Categorized button, so only Alphabetical presses the
      // other one.
      _actions[ActionTypeEnum.PropertiesCategorized].Pressed = _propGrid.PropertySort == System.Windows.Forms.PropertySort.Categorized || _propGrid.PropertySort == System.Windows.Forms.PropertySort.CategorizedAlphabetical;
      _actions[ActionTypeEnum.PropertiesFilter].Enabled = true;
      _actions[ActionTypeEnum.PropertiesFilter].Pressed = _useFieldWrappers;
      _actions[ActionTypeEnum.NewReport].Enabled = _state.DesignMode;
      // The clipboard is queried on every call, so PasteReport follows clipboard changes made
      // outside the form as soon as the state is refreshed.
      _actions[ActionTypeEnum.PasteReport].Enabled = _state.DesignMode && !_state.PreviewRendering && this.GetReportDataPresent(Clipboard.GetDataObject());
      _actions[ActionTypeEnum.CutReport].Enabled = _state.DesignMode && !_state.PreviewRendering && _state.HasCurrReport;
      _actions[ActionTypeEnum.CopyReport].Enabled = _state.DesignMode && _state.HasCurrReport;
      _actions[ActionTypeEnum.DeleteReport].Enabled = _state.DesignMode && !_state.PreviewRendering && _state.HasCurrReport;
      // Manual reordering is blocked while the list is sorted. Moving down needs a selection that
      // is not the last item, so with 5 items, index 4 is disabled.
      _actions[ActionTypeEnum.MoveReportDown].Enabled = _state.DesignMode && !SortReportList && (!_state.PreviewRendering && _reportList.SelectedIndex >= 0 && _reportList.SelectedIndex < _reportList.Items.Count - 1);
      // Moving up needs a selection other than the first item. The -1 "no selection" value also
      // fails the "> 0" test.
      _actions[ActionTypeEnum.MoveReportUp].Enabled = _state.DesignMode && !SortReportList && (!_state.PreviewRendering && _reportList.SelectedIndex > 0);
      if (_state.DesignMode && _state.HasCurrReport && !_designer.Locked)
      {
        // Snapping to the grid works on one field or more, while the size-matching actions need
        // two or more to compare.
        _actions[ActionTypeEnum.AlignToGrid].Enabled = _state.SelectedFieldCount > 0;
        _actions[ActionTypeEnum.SizeToGrid].Enabled = _state.SelectedFieldCount > 0;
        _actions[ActionTypeEnum.HeightToShortest].Enabled = _state.SelectedFieldCount > 1;
        _actions[ActionTypeEnum.HeightToTallest].Enabled = _state.SelectedFieldCount > 1;
        _actions[ActionTypeEnum.WidthToNarrowest].Enabled = _state.SelectedFieldCount > 1;
        _actions[ActionTypeEnum.WidthToWidest].Enabled = _state.SelectedFieldCount > 1;
      }
      else
      {
        _actions[ActionTypeEnum.AlignToGrid].Enabled = false;
        _actions[ActionTypeEnum.SizeToGrid].Enabled = false;
        _actions[ActionTypeEnum.HeightToShortest].Enabled = false;
        _actions[ActionTypeEnum.HeightToTallest].Enabled = false;
        _actions[ActionTypeEnum.WidthToNarrowest].Enabled = false;
        _actions[ActionTypeEnum.WidthToWidest].Enabled = false;
      }
      _actions[ActionTypeEnum.ShowPropertyGrid].Enabled = _state.DesignMode;
      _actions[ActionTypeEnum.ShowFieldList].Enabled = _state.DesignMode;
      // The preset zoom and page-grid actions share one rule: preview mode with a current report.
      bool canZoom = !_state.DesignMode && _state.HasCurrReport;
      _actions[ActionTypeEnum.Zoom1000].Enabled = canZoom;
      _actions[ActionTypeEnum.Zoom500].Enabled = canZoom;
      _actions[ActionTypeEnum.Zoom200].Enabled = canZoom;
      _actions[ActionTypeEnum.Zoom150].Enabled = canZoom;
      _actions[ActionTypeEnum.Zoom100].Enabled = canZoom;
      _actions[ActionTypeEnum.Zoom75].Enabled = canZoom;
      _actions[ActionTypeEnum.Zoom50].Enabled = canZoom;
      _actions[ActionTypeEnum.Zoom25].Enabled = canZoom;
      _actions[ActionTypeEnum.Zoom10].Enabled = canZoom;
      _actions[ActionTypeEnum.ZoomFitToWindow].Enabled = canZoom;
      _actions[ActionTypeEnum.ZoomTwelvePages].Enabled = canZoom;
      _actions[ActionTypeEnum.ZoomEightPages].Enabled = canZoom;
      _actions[ActionTypeEnum.ZoomFourPages].Enabled = canZoom;
      _actions[ActionTypeEnum.ZoomMorePages].Enabled = canZoom;
      _actions[ActionTypeEnum.ZoomTwoPages].Enabled = canZoom;
      _actions[ActionTypeEnum.ZoomOnePage].Enabled = canZoom;
      _actions[ActionTypeEnum.Zoom].Enabled = canZoom;
      // One and two pages are pressed only in preview with a report. The four, eight and twelve
      // page buttons depend only on the preview's Rows and Cols.
      _actions[ActionTypeEnum.ZoomOnePage].Pressed = !_state.DesignMode && _state.HasCurrReport && _preview.Rows == 1 && _preview.Cols == 1;
      _actions[ActionTypeEnum.ZoomTwoPages].Pressed = !_state.DesignMode && _state.HasCurrReport && _preview.Rows == 1 && _preview.Cols == 2;
      _actions[ActionTypeEnum.ZoomFourPages].Pressed = _preview.Rows == 2 && _preview.Cols == 2;
      _actions[ActionTypeEnum.ZoomEightPages].Pressed = _preview.Rows == 2 && _preview.Cols == 4;
      _actions[ActionTypeEnum.ZoomTwelvePages].Pressed = _preview.Rows == 3 && _preview.Cols == 4;
      // Fit to window is pressed by the preview's zoom mode, not by a particular percentage.
      _actions[ActionTypeEnum.ZoomFitToWindow].Pressed = _preview.ZoomMode == ZoomModeEnum.WholePage;
      // The presets match the truncated percentage exactly, so a factor giving 99.9 yields 99 and
      // does not press Zoom100.
      _actions[ActionTypeEnum.Zoom10].Pressed = num == 10;
      _actions[ActionTypeEnum.Zoom25].Pressed = num == 25;
      _actions[ActionTypeEnum.Zoom50].Pressed = num == 50;
      _actions[ActionTypeEnum.Zoom75].Pressed = num == 75;
      _actions[ActionTypeEnum.Zoom100].Pressed = num == 100;
      _actions[ActionTypeEnum.Zoom150].Pressed = num == 150;
      _actions[ActionTypeEnum.Zoom200].Pressed = num == 200;
      _actions[ActionTypeEnum.Zoom500].Pressed = num == 500;
      _actions[ActionTypeEnum.Zoom1000].Pressed = num == 1000;
      // SelectAll and ShowSubreport test that the list has items, not that a report is selected.
      _actions[ActionTypeEnum.SelectAll].Enabled = _state.DesignMode && _reportList.Items.Count != 0;
      _actions[ActionTypeEnum.ShowSubreport].Enabled = _state.DesignMode && _reportList.Items.Count != 0;
      // The pressed state follows the designer's subreport setting in either mode.
      _actions[ActionTypeEnum.ShowSubreport].Pressed = _designer.ShowSubreportContent;
      // A positive count already implies design mode with a report, since it is -1 otherwise, so
      // subreport linking and editing need at least one selected field.
      _actions[ActionTypeEnum.LinkSubreport].Enabled = _state.DesignMode && _state.SelectedFieldCount > 0;
      _actions[ActionTypeEnum.EditSubreport].Enabled = _state.DesignMode && _state.SelectedFieldCount > 0;
    }
  }
}
