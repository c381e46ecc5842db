/*
 * Routes the report designer form's user input to its action methods. Inputs include ribbon
 * events, context-menu commands, preview property changes, the zoom track bar, and dragging data
 * fields from a list onto design sections. Ribbon events are first filtered by the UIUpdating flag
 * and then dispatched by event type, and clicks are matched either against specific buttons or
 * against the group or parent holding the item. Ribbon buttons and context-menu commands for cut,
 * copy, paste and delete end in the same Do*Fields methods, so both entry points share one
 * implementation. A field drag starts in the list's mouse handlers and ends in the designer's
 * DragOver and DragDrop handlers, which add a new report field at the drop point.
 */
using System;
using C1.Win.C1Ribbon;
using System.ComponentModel;
using System.Windows.Forms;
using GartaTec;
using System.Drawing;
using System.Drawing.Design;
using C1.C1Report;
using GaldaBex.Util;
using C1.Win.C1ReportDesigner;
using C1.Win.C1Command;
using I = Infragistics.Win.UltraWinEditors;
using C1.Win.C1Preview;
using A = Mesa.MesaApiUi;
using GaldaBex.Forms;
using GaldaBex.Properties;
using MesaUtilities;
using System.Linq;

namespace GaldaBex
{
    public partial class ReportDesignerForm : C1RibbonForm, ISite, IServiceProvider
    {
        #region UI Ribbon

        /// <summary>
        /// Items are compared by reference in order and the first matching branch wins. A click on
        /// an item that matches no branch does nothing. Some branches test a whole group or parent
        /// (fields, position, size, zoom, navigation, preview tools, export). Moving one of those
        /// above a specific button's test would send that button to the group handler if the button
        /// sits in that group.
        /// </summary>
        private void RibbonClick(RibbonItem item)
        {
            // New runs DoNew first and then DoNewReport, in that order.
            if (item == rbtnNew)
            {
                DoNew();
                DoNewReport();
            }
            else if (item == rbtnClose)
            {
                DoClose();
            }
            else if (item == rbtnOpen)
            {
                DoOpen();
            }
            else if (item == rbtnSave)
            {
                DoSave();
            }
            else if (item == rbtnSaveAs)
            {
                DoSaveAs();
            }
            else if (item == rbtnImport)
            {
                DoImport();
            }
            else if (item == rbtnExport)
            {
                DoExport();
            }
            else if (item == rbtnPreviewPrint)
            {
                DoPreviewPrint();
            }
            else if (item == rbtnCut1 || item == rbtnCut2 || item == rbtnCut3)
            {
                DoCutFields();
            }
            else if (item == rbtnCopy1 || item == rbtnCopy2 || item == rbtnCopy3)
            {
                DoCopyFields();
            }
            else if (item == rbtnPaste1 || item == rbtnPaste2 || item == rbtnPaste3)
            {
                DoPasteFields();
            }
            else if (item == rbtnDelete1 || item == rbtnDelete2 || item == rbtnDelete3)
            {
                DoDeleteFields();
            }
            else if (item == rbtnUndo1 || item == rbtnUndo2 || item == rbtnUndo3)
            {
                DoUndo();
            }
            else if (item == rbtnRedo1 || item == rbtnRedo2 || item == rbtnRedo3)
            {
                DoRedo();
            }
            else if (item == rbtnExit)
            {
                DoExit();
            }
            else if (item == rbtnSaveAndExit)
            {
                DoSaveAndExit();
            }
            else if (item == rbtnCancelAndExit)
            {
                DoCancelAndExit();
            }
            else if (item == rbtnPreview1 || item == rbtnPreview2 || item == rbtnPreview3)
            {
                DoPreview();
            }
            else if (item == rbtnGroupSort)
            {
                DoGroupSort();
            }
            else if (item == rbtnDatabase)
            {
                DoDatabase();
            }
            else if (item == rbtnReportInfo)
            {
                DoReportInfo();
            }
            else if (item.Group == rgFields)
            {
                DoCreateField(item);
            }
            else if (item == rbtnFontBold || item == rbtnFontItalic || item == rbtnFontUnderline)
            {
                DoFontStyle(item);
            }
            else if (item == rbtnFontSizeDown || item == rbtnFontSizeUp)
            {
                DoFontStyle(item);
            }
            else if (item == rbtnTextAlignLeft ||
                item == rbtnTextAlignCenter ||
                item == rbtnTextAlignRight ||
                item == rbtnTextAlignJustify)
            {
                DoTextAlign(item);
            }
            else if (item == rbtnShowPropertyGrid)
            {
                DoShowPropertyGrid();
            }
            else if (item == rbtnShowFieldList)
            {
                DoShowFieldList();
            }
            else if (item == rbtnStyles)
            {
                DoStyles();
            }
            else if (item == rbtnApplyStyleToSelection)
            {
                DoApplyStyleToSelection();
            }
            else if (item == rbtnShowGrid)
            {
                DoShowHideGrid();
            }
            else if (item == rbtnSnapToGrid)
            {
                DoSnapToGrid();
            }
            else if (item == rbtnGridProperties)
            {
                DoGridProperties();
            }
            else if (item == rbtnFormatAsTableRow || item.Parent as RibbonGroup == rgPosition || item.Parent as RibbonGroup == rgSize || item.Parent as RibbonGroup == rgControlAlignment)
            {
                DoAlign(item);
            }
            else if (item == rbtnPageLandscape1 || item == rbtnPageLandscape2)
            {
                DoSetLayoutOrientation(true);
            }
            else if (item == rbtnPagePortrait1 || item == rbtnPagePortrait2)
            {
                DoSetLayoutOrientation(false);
            }
            else if (item == rbtnPageSetup1 || item == rbtnPageSetup2)
            {
                DoPageSetup();
            }
            else if (item == rbtnPreviewPrint)
            {
                DoPreviewPrint();
            }
            else if (item.Parent as RibbonMenu == rbtnZoom || item.Parent as RibbonGroup == rgZoom || item.Parent as RibbonMenu == rbtnZoomMorePages)
            {
                DoZoom(item);
            }
            else if (item.Parent as RibbonItem == rbtnPreviousView || item.Parent as RibbonItem == rbtnNextView)
            {
                DoHistoryItem(item);
            }
            else if (item.Group == rgNavigation)
            {
                DoNavigation(item);
            }
            else if (item.Parent as RibbonGroup == rgPreviewTools)
            {
                DoPreviewTool(item);
            }
            else if (item == rbtnClosePrintPreview)
            {
                DoClosePrintPreview();
            }
            else if (item.Group == rgExport)
            {
                DoPreviewExport(item);
            }
            else if (item == rbtnOptions)
            {
                DoOptions();
            }
            else if (item == rbtnAbout)
            {
                DoAbout();
            }
        }

        /// <summary>
        /// Only the previous and next view buttons react to a drop-down, and every other item is
        /// ignored here.
        /// </summary>
        private void RibbonDropDown(RibbonItem item)
        {
            if (item == rbtnPreviousView)
            {
                DoPreviousViewDropDown();
            }
            else if (item == rbtnNextView)
            {
                DoNextViewDropDown();
            }
        }

        /// <summary>
        /// While UIUpdating is true, every ribbon event is dropped, so values set on ribbon items
        /// while that flag is on never reach the action methods. The item is cast with as, so an
        /// item of another type arrives as null.
        /// </summary>
        private void rbnMain_RibbonEvent(object sender, RibbonEventArgs e)
        {
            if (UIUpdating)
            {
                return;
            }

            switch (e.EventType)
            {
                case RibbonEventType.Click:
                    RibbonClick(e.Item as RibbonItem);
                    break;
                case RibbonEventType.ColorChanged:
                    RibbonColorChanged(e.Item as RibbonColorPicker);
                    break;
                case RibbonEventType.ChangeCommitted:
                    RibbonChangeCommitted(e.Item as RibbonItem);
                    break;
                case RibbonEventType.ChangeCanceled:
                    RibbonChangeCanceled(e.Item as RibbonItem);
                    break;
                case RibbonEventType.DropDown:
                    RibbonDropDown(e.Item as RibbonItem);
                    break;
            }
        }

        #endregion

        #region C1Command

        /// <summary>
        /// Handles context-menu commands for the report list, the property grid, subreports and
        /// selected fields. Bring to front and send to back call the designer's AlignSelectedFields
        /// directly instead of going through a Do method.
        /// </summary>
        private void chMain_CommandClick(object sender, CommandClickEventArgs e)
        {
            if (e.Command == cNewReport)
            {
                DoNewReport();
            }
            else if (e.Command == cPasteReport)
            {
                DoPasteReport();
            }
            else if (e.Command == cCutReport)
            {
                DoCutReport();
            }
            else if (e.Command == cCopyReport)
            {
                DoCopyReport();
            }
            else if (e.Command == cDeleteReport)
            {
                DoDeleteReport();
            }
            else if (e.Command == cMoveReportUp)
            {
                DoMoveReportUp();
            }
            else if (e.Command == cMoveReportDown)
            {
                DoMoveReportDown();
            }
            else if (e.Command == cPropertiesAlphabetical)
            {
                DoPropertiesAlphabetical();
            }
            else if (e.Command == cPropertiesCategorized)
            {
                DoPropertiesCategorized();
            }
            else if (e.Command == cPropertiesFilter)
            {
                DoPropertiesFilter();
            }
            else if (e.Command == cmLinkSubreport)
            {
                DoLinkSubreport();
            }
            else if (e.Command == cmEditSubreport)
            {
                DoEditSubreport();
            }
            else if (e.Command == cmShowSubreport)
            {
                DoShowSubreport();
            }
            else if (e.Command == cmSelectAll)
            {
                DoSelectAll();
            }
            else if (e.Command == cmCutField)
            {
                DoCutFields();
            }
            else if (e.Command == cmCopyField)
            {
                DoCopyFields();
            }
            else if (e.Command == cmPasteField)
            {
                DoPasteFields();
            }
            else if (e.Command == cmDeleteField)
            {
                DoDeleteFields();
            }
            else if (e.Command == cmBringToFront)
            {
                _designer.AlignSelectedFields(AlignOperationEnum.InFront);
            }
            else if (e.Command == cmSendToBack)
            {
                _designer.AlignSelectedFields(AlignOperationEnum.Behind);
            }
        }

        #endregion

        #region Preview PropertyChanged

        /// <summary>
        /// Any listed preview property change refreshes the status bar, navigation, preview tools
        /// and zoom controls, and any other property name is ignored. The status bar update
        /// receives true while the other three receive false.
        /// </summary>
        private void _preview_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Continuous":
                case "ZoomMode":
                case "Cols":
                case "Rows":
                case "PageLayout":
                case "MouseMode":
                case "ShowRulers":
                case "ZoomFactor":
                case "CurrentHistoryEntry":
                case "PreviewScrollPosition":
                case "HideMargins":
                case "HideMarginsState":
                case "StartPageIdx":
                    UpdateUIPreviewStatusBar(true);
                    UpdateUINavigation(false);
                    UpdateUIPreviewTools(false);
                    UpdateUIZoom(false);
                    break;
            }
        }

        #endregion

        #region UI Various methods

        /// <summary>
        /// The clicked item is passed so DoPageLayout can tell which layout was chosen.
        /// </summary>
        private void rbtnViewSinglePage_Click(object sender, EventArgs e)
        {
            DoPageLayout(sender as RibbonItem);
        }

        #endregion

        /// <summary>
        /// The track bar value is a percentage, so a value of 150 sets a zoom factor of 1.5. The
        /// UIUpdating check keeps slider moves made from code while that flag is on from being
        /// written back to the preview.
        /// </summary>
        private void rtbZoom_Scroll(object sender, EventArgs e)
        {
            if (UIUpdating)
            {
                return;
            }
            _preview.ZoomFactor = (double)(rtbZoom.Value) / 100;
        }

        #region On Designer Popup

        /// <summary>
        /// Before the context menu opens, the selection is adjusted to what lies under the mouse.
        /// </summary>
        private void cmDesigner_Popup(object sender, EventArgs e)
        {
            _designer.Focus();
            // Control.MousePosition is in screen coordinates, so it is converted to the designer's
            // client coordinates before the hit test.
            Point point = _designer.PointToClient(Control.MousePosition);
            var hti = _designer.HitTest(point.X, point.Y);
            var field = hti.Field;
            // Opening the menu over empty space clears the selection.
            if (field == null)
            {
                _designer.SelectedFields = null;
            }

            if (field != null)
            {
                // If the clicked field is already selected, the whole multi-selection is kept so
                // menu commands act on all of it. Otherwise the selection is replaced by that
                // single field.
                bool recordFoundField = false;
                foreach (var recordField in _designer.SelectedFields)
                {
                    if (recordField == field)
                    {
                        recordFoundField = true;
                        break;
                    }
                }
                if (!recordFoundField)
                {
                    _designer.SelectedFields = new Field[] { field };
                }
            }
            // Commands are updated only after the selection has been settled.
            UpdateCommands(true);
        }

        #endregion

        #region Lists

        /// <summary>
        /// Stores the press point and the selected index, which MouseMove compares against to
        /// decide whether a drag has started.
        /// </summary>
        private void lbFields_MouseDown(object sender, MouseEventArgs e)
        {
            _fieldsPointDown = new Point(e.X, e.Y);
            _fieldsIndexDown = ((ListBox)sender).SelectedIndex;
        }

        private void lbFields_MouseMove(object sender, MouseEventArgs e)
        {
            // A drag begins only while the left button is held, the item selected at press is
            // still selected, and the pointer has moved more than 3 pixels along either axis. For
            // example, a press at (10,10) and a pointer now at (12,14) gives max(2,4) = 4, which
            // is more than 3, so the drag starts. The list box itself is passed as the drag data.
            if ((Control.MouseButtons & MouseButtons.Left) != 0)
            {
                int index = lbFields.SelectedIndex;
                if (index > -1)
                {
                    if (index == _fieldsIndexDown)
                    {
                        if (Math.Max(Math.Abs(e.X - _fieldsPointDown.X), Math.Abs(e.Y - _fieldsPointDown.Y)) > 3)
                        {
                            lbFields.DoDragDrop(lbFields, DragDropEffects.Move);
                        }
                    }
                }
            }
        }

        #endregion

        #region _Designer Drag-and-drop field

        /// <summary>
        /// Shows the Move effect only when a list item is selected and the pointer is over a design
        /// section, otherwise the effect is left unchanged.
        /// </summary>
        private void _designer_DragOver(object sender, DragEventArgs e)
        {
            if (lbFields.SelectedIndex < 0)
            {
                return;
            }
            Point o = _designer.PointToClient(new Point(e.X, e.Y));
            C1.Win.C1ReportDesigner.HitTestInfo hit = _designer.HitTest(o.X, o.Y);
            if (hit.Section == null)
            {
                return;
            }
            e.Effect = DragDropEffects.Move;
        }

        /// <summary>
        /// Repeats DragOver's checks and also requires a selected report item with a loaded report.
        /// </summary>
        private void _designer_DragDrop(object sender, DragEventArgs e)
        {
            if (lbFields.SelectedIndex < 0)
            {
                return;
            }
            ReportItem reportItem = _reportList.SelectedItem;
            if (reportItem == null || reportItem._report == null)
            {
                return;
            }
            Point o = _designer.PointToClient(new Point(e.X, e.Y));
            C1.Win.C1ReportDesigner.HitTestInfo hit = _designer.HitTest(o.X, o.Y);
            if (hit.Section == null)
            {
                return;
            }
            // The new field is calculated, shows the list item's display text, and keeps the
            // ReportField column name in Tag. It is placed at the drop point in section
            // coordinates with the fixed drop size.
            Field field = new Field();
            // The field gets a provisional unique name before it is added, then is renamed from
            // its text once it is in the report's field collection.
            field.Name = GetUniqueFieldName("Field");
            field.Calculated = true;
            field.Text = lbFields.SelectedItem.ToString();
            field.Tag = ((ReportField)lbFields.SelectedItem).ColumnName;
            field.Section = hit.Section.Type;
            field.Left = hit.SectionX;
            field.Top = hit.SectionY;
            field.Width = cDropFieldWidth;
            field.Height = cDropFieldHeight;
            reportItem._report.Fields.Add(field);
            field.Name = GetUniqueFieldName(field.Text);
            // Refreshes the designer, selects the dropped field and gives the designer focus so
            // the new field can be edited straight away.
            _designer.Refresh();
            _designer.SelectedFields = new Field[] { field };
            ActiveControl = _designer;
        }

        #endregion

        #region On Shown close loading if needed

        /// <summary>
        /// If the loading thread exists, this waits up to 2000 ms for autoResetEvent. WaitOne's
        /// result is ignored, so the loading window closes after either the signal or the timeout,
        /// and then the form comes to front with the default cursor.
        /// </summary>
        private void OnShown(object sender, EventArgs e)
        {
            if (_th != null)
            {
                autoResetEvent.WaitOne(2000, false);
                _loadingDesigner?.SafeClose();
            }
            BringToFront();
            Cursor.Current = Cursors.Default;
        }

        #endregion

        #region Dispose

        /// <summary>
        /// Components are disposed only on an explicit dispose, and the base Dispose always runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
