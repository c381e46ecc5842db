/*
 * Connects the designer form's events to its report list, designer surface, property grid and
 * renderer. On load it records the executable path in the registry, moves a recent-connection list
 * from an older registry key into app settings when needed, restores app state, and may reopen the
 * most recent report. Keyboard shortcuts and Do* commands act only when the matching entry in
 * _actions is enabled; edit commands go to either the designer or the report list, whichever has
 * focus. BeforeDesigner and AfterDesigner use _mapFields to turn stored field texts into display
 * texts and back again around designer editing.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Security;
using System.Security.Permissions;
using System.Windows.Forms;
using System.ComponentModel;

using Microsoft.Win32;

using C1.C1Report;
using C1.Win.C1Report;

using C1.Win.C1Ribbon;
using C1.Win.C1Command;
using C1.Win.C1ReportDesigner;

using MesaUtilities;
using MesaApi;

using GartaTec;
using GaldaBex.Util;
using AppSettings = GaldaBex.Util.AppSettings;
using Mesa;
using C1.Win.C1Report.RenderEngineProvider;

namespace GaldaBex {
    /// <summary>
    /// Application form for the ReportDesigner.
    /// </summary>
    public partial class ReportDesignerForm : C1RibbonForm, ISite, IServiceProvider {

        #region ** initialize control

        void MainForm_Load(object sender, EventArgs e) {
            // The help file is looked up next to the running executable, so the .chm must ship in
            // the same folder.
            _help.HelpNamespace = Path.GetDirectoryName(Application.ExecutablePath) + "\\c1report.chm";

            ArrayList recentFiles;
            // CreateSubKey opens the key, or creates it if it is missing, so the executable path
            // is rewritten on every start; _borland is true only when an "OEM" value exists under
            // that key.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(_regKey)) {
                if (key != null) {
                    key.SetValue("ApplicationPath", Application.ExecutablePath);
                    _borland = key != null && key.GetValue("OEM") != null;
                }
            }

            // Recent connections come from app settings first; the registry list below is read
            // only when the settings list is empty.
            recentFiles = AppSettings.LoadList(_mesaApiUi, "recentconnections");
            //Iniial files not in the APP list so open from Key as before
            if (recentFiles.Count == 0) {
                string keyPath = @"Software\ComponentOne\C1ReportDesigner.2\Recent Connection List";
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(keyPath)) {
                    if (key != null) {
                        // The MRU value is one tab-separated string, and empty entries and repeats
                        // are dropped; for example "a\t\tb\ta" gives the list [a, b].
                        string[] files = (key.GetValue("MRU", string.Empty) as string).Split('\t');
                        foreach (string file in files) {
                            if (file.Length > 0 && !recentFiles.Contains(file))
                                recentFiles.Add(file);
                        }
                        // Once this saves a non-empty list, later starts find entries in app
                        // settings and skip this registry read.
                        AppSettings.SaveList(_mesaApiUi, "recentconnections", recentFiles, true);
                    }
                }
            }

            #region  *** Setup APP settings objects
            // App state is loaded here and saved again in MainForm_FormClosing, but only on the
            // path where the report has a file and DiscardChangesOK lets the close go ahead.
            _appConfig = new AppConfig(_mesaApiUi, this);
            _appConfig.LoadAppState();
            #endregion

            // initialize report list and designer
            SetDesignMode(true);
            LoadReportInfo();
            InitRecentFiles();
            LoadCustomFields();
            UpdateUI();
            _designer.Select();

            //Check to see if we are to auto load last report
            if (_loadOnStartUp && _recentFiles.Count > 0) {
                // The first recent entry is converted to an integer and opened by that number. Any
                // exception here, including a FormatException from a non-numeric entry, goes to
                // the exception handler, so the form still finishes loading.
                try {
                    OpenReportInternal(Convert.ToInt32(_recentFiles[0]), true);    // DE20041201
                } catch (Exception ex) {
                    CustomExceptionHandler.HandleException(ex);
                }
            }
        }
        /// <summary>
        /// There are two paths. When the report has no file (_noFile) and has changes, Cancel keeps
        /// the form open and No closes without saving. Yes, or having no changes at all, leads to
        /// SaveReport(true). With a file, DiscardChangesOK decides whether the close goes ahead.
        /// </summary>
        void MainForm_FormClosing(object sender, FormClosingEventArgs e) {
            // make sure user won't lose their work
            if (_noFile) {
                // if there are changes, ask to save them
                if (_dirty) {
                    DialogResult dr = Ask("Would you like to save the changes you made to this report?", MessageBoxButtons.YesNoCancel);
                    if (dr == DialogResult.Cancel) {
                        e.Cancel = true;
                        return;
                    } else if (dr == DialogResult.No) {
                        return;
                    }
                }

                // save new report with no file association
                SaveReport(true);
                // Returning here skips _appConfig.SaveAppState, so app state is not saved when the
                // report has no file.
                return;
            }
            if (!DiscardChangesOK()) {
                e.Cancel = true;
                return;
            }
            // save user settings
            _appConfig.SaveAppState();
        }

        void MainForm_KeyDown(object sender, KeyEventArgs e) {
            // The key code is combined with its modifier flags, so each case matches one exact
            // chord. For example, Ctrl+Shift+N gives N|Control|Shift, which matches only the
            // NewReport case and not Ctrl+N. e.Handled is set only when a command actually ran, so
            // a disabled shortcut is left unhandled.
            Keys key = e.KeyCode | e.Modifiers;
            switch (key) {
                case Keys.Escape:
                    // Escape only sets the renderer's Cancel flag while a preview render is busy;
                    // in every other state the key is left unhandled.
                    if (_state.PreviewRendering) {
                        if (_reportRender.IsBusy) {
                            _reportRender.Cancel = true; 
                            e.Handled = true;
                        }
                    }
                    break;
                case Keys.Delete:
                    // Delete is routed by focus: it deletes fields when the designer has focus and
                    // the whole report when the report list has focus; with neither focused,
                    // nothing happens.
                    if (_designer.Focused) {
                        if (_actions[ActionTypeEnum.Delete].Enabled) {
                            DoDeleteFields();
                            e.Handled = true;
                        }
                    } else if (_reportList.Focused) {
                        if (_actions[ActionTypeEnum.DeleteReport].Enabled) {
                            DoDeleteReport();
                            e.Handled = true;
                        }
                    }
                    break;

                // Edit commands
                case Keys.X | Keys.Control:
                // Shift+Delete is a second chord for cut, alongside Ctrl+X; Ctrl+Insert and
                // Shift+Insert below likewise repeat copy and paste.
                case Keys.Delete | Keys.Shift:
                    if (_designer.Focused) {
                        if (_actions[ActionTypeEnum.Cut].Enabled) {
                            DoCutFields();
                            e.Handled = true;
                        }
                    } else if (_reportList.Focused) {
                        if (_actions[ActionTypeEnum.CutReport].Enabled) {
                            DoCutReport();
                            e.Handled = true;
                        }
                    }
                    break;
                case Keys.C | Keys.Control:
                case Keys.Insert | Keys.Control:
                    if (_designer.Focused) {
                        if (_actions[ActionTypeEnum.Copy].Enabled) {
                            DoCopyFields();
                            e.Handled = true;
                        }
                    } else if (_reportList.Focused) {
                        if (_actions[ActionTypeEnum.CopyReport].Enabled) {
                            DoCopyReport();
                            e.Handled = true;
                        }
                    }
                    break;
                case Keys.V | Keys.Control:
                case Keys.Insert | Keys.Shift:
                    if (_designer.Focused) {
                        if (_actions[ActionTypeEnum.Paste].Enabled) {
                            DoPasteFields();
                            e.Handled = true;
                        }
                    } else if (_reportList.Focused) {
                        if (_actions[ActionTypeEnum.PasteReport].Enabled) {
                            DoPasteReport();
                            e.Handled = true;
                        }
                    }
                    break;
                case Keys.Z | Keys.Control:
                    // Undo is not routed by focus here; DoUndo itself chooses between the inline
                    // field editor and the designer's undo stack.
                    if (_actions[ActionTypeEnum.Undo].Enabled) {
                        DoUndo();
                        e.Handled = true;
                    }
                    break;
                case Keys.Y | Keys.Control:
                    if (_actions[ActionTypeEnum.Redo].Enabled) { 
                        DoRedo();
                        e.Handled = true;
                    }
                    break;

                // File commands
                case Keys.N | Keys.Control | Keys.Shift:
                    if (_actions[ActionTypeEnum.NewReport].Enabled) {
                        DoNewReport();
                        e.Handled = true;
                    }
                    break;
                // Ctrl+N is gated on the New action but runs DoNewReport right after DoNew, so the
                // fresh file gets a report added at once; Ctrl+Shift+N above only adds a report.
                case Keys.N | Keys.Control:
                    if (_actions[ActionTypeEnum.New].Enabled) {
                        DoNew();
                        DoNewReport();
                        e.Handled = true;
                    }
                    break;
                case Keys.O | Keys.Control:
                    if (_actions[ActionTypeEnum.Open].Enabled) {
                        DoOpen();
                        e.Handled = true;
                    }
                    break;
                case Keys.S | Keys.Control:
                    if (_actions[ActionTypeEnum.Save].Enabled) {
                        DoSave();
                        e.Handled = true;
                    }
                    break;
                case Keys.P | Keys.Control:
                    if (_actions[ActionTypeEnum.PreviewPrint].Enabled) {
                        DoPreviewPrint();
                        e.Handled = true;
                    }
                    break;
                case Keys.F5:
                    if (_actions[ActionTypeEnum.Preview].Enabled) {
                        DoPreview();
                        e.Handled = true;
                    }
                    break;
                
                // Home/Designer commands
                case Keys.B | Keys.Control:
                    if (_actions[ActionTypeEnum.FontBold].Enabled) {
                        // DoFontStyle receives the ribbon button that matches the key, so the
                        // shortcut and the button take the same code path.
                        DoFontStyle(rbtnFontBold);
                        e.Handled = true;
                    }
                    break;
                case Keys.I | Keys.Control:
                    if (_actions[ActionTypeEnum.FontItalic].Enabled) {
                        DoFontStyle(rbtnFontItalic);
                        e.Handled = true;
                    }
                    break;
                case Keys.U | Keys.Control:
                    if (_actions[ActionTypeEnum.FontUnderline].Enabled) {
                        DoFontStyle(rbtnFontUnderline);
                        e.Handled = true;
                    }
                    break;
                case Keys.G | Keys.Control:
                    if (_actions[ActionTypeEnum.ShowGrid].Enabled) {
                        DoShowHideGrid();
                        e.Handled = true;
                    }
                    break;
                // Alt+Left/Right and the browser back/forward keys both move between views through
                // the same ribbon buttons.
                case Keys.Alt | Keys.Left:
                case Keys.BrowserBack:
                    if (_actions[ActionTypeEnum.PreviousView].Enabled) {
                        DoNavigation(rbtnPreviousView);
                        e.Handled = true;
                    }
                    break;
                case Keys.Alt | Keys.Right:
                case Keys.BrowserForward:
                    if (_actions[ActionTypeEnum.NextView].Enabled) {
                        DoNavigation(rbtnNextView);
                        e.Handled = true;
                    }
                    break;
                case Keys.F4:
                    if (_actions[ActionTypeEnum.ShowPropertyGrid].Enabled) {
                        DoShowPropertyGrid();
                        e.Handled = true;
                    }
                    break;

                // Preview commands
                case Keys.F3:
                // F3 and Ctrl+F both open the preview find tool.
                case Keys.F | Keys.Control:
                    if (_actions[ActionTypeEnum.PreviewFind].Enabled) {
                        DoPreviewTool(rbtnPreviewFind);
                        e.Handled = true;
                    }
                    break;
            }
        }
        #endregion

        #region ** field mapping

        // prepare field names and texts for display in the designer
        void BeforeDesigner(C1.C1Report.C1Report report) {
            // Nothing is changed unless a report is passed in and the designer currently has a
            // report loaded.
            if (report == null)
                return;
            if (_designer.Report == null)
                return;

            LoadFields(report);
            foreach (Field field in report.Fields) {
                // sort fields are left as they are
                if (field.Name != null && field.Name.StartsWith("__cbSort"))
                    continue;

                // A field without text is only renamed. A subreport field gets "Subreport <report
                // name>" made unique, a field with a line slant gets a unique "Line" name, and any
                // other field without text keeps its name.
                if (field.Text == null) {
                    if (field.Subreport != null) {
                        field.Name = GetUniqueFieldName(string.Format("Subreport {0}", field.Subreport.ReportName));
                    } else if (field.LineSlant != LineSlantEnum.NoLine) {
                        field.Name = string.Empty;
                        field.Name = GetUniqueFieldName("Line");
                    }
                    continue;
                }

                // When the text is a key in _mapFields, the mapped column name is moved into Tag
                // so the next step can show the display text instead. Text containing "Custom_" is
                // turned into a friendly name instead.
                if (_mapFields.ContainsKey(field.Text)) {
                    field.Tag = _mapFields[field.Text].ColumnName;
                } else if (field.Text.Contains("Custom_")) {
                    field.Text = FieldTextToFriendlyName(field.Text);
                }

                // Names are chosen in this order: a mapped Tag gives the mapping's display string
                // as both text and name; a "Common" Tag keeps the text as the name; a calculated
                // field is named by its expression text; anything else is treated as a label. For
                // example, "Total:" becomes "Label Total", made unique.
                if (field.Tag != null && _mapFields.ContainsKey((string)field.Tag)) {
                    field.Text = _mapFields[(string)field.Tag].ToString();
                    field.Name = GetUniqueFieldName("Field");
                    field.Name = GetUniqueFieldName(field.Text);
                } else if (field.Tag != null && MesaUtilsBase.ParseString(field.Tag) == "Common") {
                    field.Name = string.Format("{0}", field.Text);
                } else if (field.Calculated) {
                    field.Name = field.Text;
                } else {
                    field.Name = GetUniqueFieldName("Label");
                    field.Name = GetUniqueFieldName(string.Format("Label {0}", field.Text.Replace(":", "")));
                }
            }
        }
        // restore field texts after editing in the designer
        void AfterDesigner(C1.C1Report.C1Report report) {
            if (report == null)
                return;

            // This reverses BeforeDesigner. A field whose Tag is a mapping key gets that key back
            // as its text and loses its Tag; otherwise a text ending in "*" is turned back from
            // its friendly form. Field names are left as they are.
            LoadFields(report);
            foreach (Field field in report.Fields) {
                if (field.Text == null)
                    continue;

                if (field.Tag != null && _mapFields.ContainsKey((string)field.Tag)) {
                    field.Text = (string)field.Tag;
                    field.Tag = null;
                } else if (field.Text.EndsWith("*")) {
                    field.Text = FriendlyNameToText(field.Text);
                }
            }
        }
        #endregion
        
        #region ** report list events
        /// <summary>
        /// Switches the designer to the report selected in the list. It clears any render error and
        /// any pending field placement, detaches the old report's Site, attaches the new report,
        /// then maps its fields for display. When nothing is selected, the designer is given null.
        /// </summary>
        void _reportList_SelectedIndexChanged(object sender, EventArgs e) {
            // cancel click to copy...
            ClearRenderError();

            // deactivate fields and report
            _designer.CreateFieldInfo = null;
            ReportDesignMode = true;

            // get new report
            C1.C1Report.C1Report report = (_reportList.SelectedItem != null ? _reportList.SelectedItem._report : null);

            // update field list
            UpdateFields(report);

            // change designer.report
            if (_designer.Report != null)
                _designer.Report.Site = null;

            // The three delegates send statement, expression and data-source editing requests from
            // the report to this form's handlers. Setting Site to this lets the report reach the
            // form through ISite/IServiceProvider.
            if (report != null) {
                report.EditStatement = new C1.C1Report.C1Report.EditExpressionDelegate(_editStatement);
                report.EditExpression = new C1.C1Report.C1Report.EditExpressionDelegate(_editExpression);
                report.EditDataSource = new C1.C1Report.C1Report.EditDataSourceDelegate(_editDataSource);
                report.Site = this;                     // DE20060116
            }

            // The designer holds the new report first, so BeforeDesigner names its fields uniquely
            // within it.
            _designer.Report = report;
            // Mapping runs after the assignment because BeforeDesigner returns early while
            // _designer.Report is null.
            BeforeDesigner(report);
        }
        void _reportList_DoubleClick(object sender, EventArgs e) {
            // preview
            DoPreview();
        }
        void _reportList_AfterLabelEdit(object sender, LabelEditEventArgs e) {
            // A null label is treated as empty. When IsUniqueName rejects the label, the edit is
            // cancelled, but the warning appears only for a non-empty label, so clearing the name
            // simply reverts it.
            string label = e.Label == null ? string.Empty : e.Label.Trim();
            ReportItem item = _reportList.Items[e.Item] as ReportItem;
            if (!IsUniqueName(item._report, label)) {
                if (label.Length > 0)
                    Warn("Sorry, report names must be unique. Please choose a different name.");
                e.CancelEdit = true;
                return;
            }
            (_reportList.Items[e.Item] as ReportItem)._report.ReportName = label;

            // The property grid, the dirty flag, the ribbon state and the list are refreshed so
            // every view shows the new name.
            _propGrid.Refresh();
            _dirty = true;

            UpdateUI();
            UpdateReportList();
        }
        void _reportList_MouseDown(object sender, MouseEventArgs e) {
            // save this for drag
            if (e.Button == MouseButtons.Left) {
                // The index and position at the left-button press are kept for MouseMove, which
                // starts a drag only if the same item is still selected.
                _downIndex = _reportList.SelectedIndex;
                _downPoint = new Point(e.X, e.Y);
            }
        }
        void _reportList_MouseMove(object sender, MouseEventArgs e) {
            if ((Control.MouseButtons & MouseButtons.Left) != 0) {
                if (_downIndex > -1 && _downIndex == _reportList.SelectedIndex) {
                    // A drag starts once the pointer moves more than 3 pixels along either axis
                    // from the press point; for example, moving from (10,10) to (14,10) starts
                    // one.
                    if (Math.Abs(_downPoint.X - e.X) > 3 || Math.Abs(_downPoint.Y - e.Y) > 3) {
                        ReportItem item = _reportList.SelectedItem;

                        // start drag/drop operation
                        _dragSource = true;
                        // _dragSource is true only while DoDragDrop blocks, which lets DragOver
                        // tell that the drag began in this list.
                        DragDropEffects dde = _reportList.DoDragDrop(BuildDataObject(), DragDropEffects.Copy | DragDropEffects.Move);
                        _dragSource = false;

                        // remove if moved
                        if (dde == DragDropEffects.Move) {
                            // The item captured before the drag is removed only when the drop
                            // ended as Move, so a move is a copy to the target followed by
                            // deleting the source.
                            DeleteReport(item, true);
                        }
                    }
                }
            }
        }
        void _reportList_DragOver(object sender, DragEventArgs e) {
            // dropping a report file?
            if ((e.AllowedEffect & DragDropEffects.Copy) != 0) {
                // A Copy-capable drag carrying exactly one file, with a matching extension, is
                // accepted as a file drop before any report data is considered.
                string[] files = e.Data.GetData("FileDrop") as string[];
                if (files != null && files.Length == 1 && Path.GetExtension(files[0]).ToLower().IndexOf('x') > -1) {
                    e.Effect = DragDropEffects.Copy;
                    return;
                }
            }

            // sorting a report list?
            if (GetReportDataPresent(e.Data)) {
                // For report data, holding Control gives Copy and otherwise Move. A drag within
                // this list while SortReportList is set is forced to Copy, so MouseMove does not
                // delete the source item afterwards.
                e.Effect = (ModifierKeys & Keys.Control) != 0 ? DragDropEffects.Copy : DragDropEffects.Move;
                if (_dragSource && SortReportList) {
                    e.Effect = DragDropEffects.Copy;
                }
            }
        }
        void _reportList_DragDrop(object sender, DragEventArgs e) {
            // open dropped report file
            if (e.Effect == DragDropEffects.Copy) {
                // A Copy drop carrying a ReportInfo under the "FileDrop" format is opened. Any
                // report data is pasted through PasteDataObject, the same path DoPasteReport uses.
                ReportInfo ri = e.Data.GetData("FileDrop") as ReportInfo;
                if (ri != null) {
                    OpenReport(ri);
                    return;
                }
            }
            if (GetReportDataPresent(e.Data)) {
                PasteDataObject(e.Data);
            }
        }
        #endregion

        #region ** designer events

        // update ui when selection changes
        void _designer_SelectionChanged(object sender, EventArgs e) {
            // update property grid
            Field[] fields = _designer.SelectedFields;
            // The property grid shows the first match in this order: the selected fields (wrapped
            // when _useFieldWrappers is set), the selected section, the report itself, or nothing.
            if (fields.Length > 0) {
                _propGrid.SelectedObjects = _useFieldWrappers ? FieldWrapper.Create(fields) : fields;
            } else if (_designer.SelectedSection != null) {
                _propGrid.SelectedObject = new SectionWrapper(_designer.SelectedSection);
            } else if (_designer.Report != null) {
                // The report Tag is parsed as an integer, with -1 when it cannot be parsed. The
                // value 2 selects ReportWrapper, and every other value, including a missing Tag,
                // selects ReportWrapperSort.
                if (MesaUtilsBase.ParseInteger(_designer.Report.Tag, -1) == 2) {
                    _propGrid.SelectedObject = new ReportWrapper(_fields, _designer.Report, _mesaApiUi);
                } else {
                    _propGrid.SelectedObject = new ReportWrapperSort(_fields, _designer.Report, _mesaApiUi);
                }
            } else {
                _propGrid.SelectedObject = null;
            }

            // no more place/draw
            _designer.CreateFieldInfo = null;

            // update UI
            UpdateUI();
        }
        // make sure the document is marked as dirty
        void _designer_ValuesChanged(object sender, EventArgs e) {
            // Any value change in the designer ends a pending field placement and marks the
            // document dirty through SetDirty.
            _designer.CreateFieldInfo = null;
            SetDirty();
        }
        // handle document loads (reset undo stack)
        void _designer_ReportChanged(object sender, EventArgs e) {
            // Clearing the undo stack when the report changes keeps Undo from restoring states
            // that belong to the previously shown report.
            _designer.UndoStack.Clear();
            UpdateUI();
        }
        void _designer_KeyDown(object sender, KeyEventArgs e) {
        }
        /// <summary>
        /// The label, line and rectangle buttons get their own name prefix; every other button,
        /// including null, gets "Field".
        /// </summary>
        string GetNamePrefix(RibbonItem btn) {
            if (btn == (RibbonItem)rbtnFieldLabel)
                return "Label";
            if (btn == (RibbonItem)rbtnFieldLine)
                return "Line";
            if (btn == (RibbonItem)rbtnFieldRectangle)
                return "Rectangle";
            return "Field";
        }
        // create new fields
        void _designer_CreateField(object sender, CreateFieldEventArgs e) {
            // save state for undo
            _designer.UndoStack.SaveState();

            // get item generating the CreateField event
            RibbonItem btn = e.CreateFieldInfo as RibbonItem;
            // Undo state is saved before the field is added, so one Undo removes it. The button
            // that started placement arrives as e.CreateFieldInfo, and _createInfo supplies the
            // content, which each branch below reads in its own way.
            string fieldName = GetUniqueFieldName(GetNamePrefix(btn));

            // create new field and select it
            FieldCollection fields = e.Section.Fields;
            // The field is added with a unique name and the placed bounds before its kind is set;
            // the branches below only adjust properties, except the clone branch, which replaces
            // the field.
            Field field = fields.Add(fieldName, null, e.FieldBounds);
            if (btn == (RibbonItem)rbtnFieldLabel) {
                field.Text = field.Name;
                field.Calculated = false;
            } else if (btn == (RibbonItem)rbtnFieldDataField || btn == (RibbonItem)rbtnFieldCalculated) {
                // A ReportField gives the display text as Text and Name and the column name as
                // Tag, the same shape BeforeDesigner produces, so AfterDesigner can later restore
                // the column name. Without _createInfo the text is "data" and the field is not
                // calculated.
                if (_createInfo is ReportField) {
                    ReportField ri = (ReportField)_createInfo;
                    field.Text = ri.ToString();
                    field.Tag = ri.ColumnName;
                    field.Name = field.Text;
                } else {
                    field.Text = _createInfo != null ? _createInfo.ToString() : "data";
                }
                field.Calculated = _createInfo != null;
            } else if (btn == (RibbonItem)rbtnFieldCommonCalculated) {
                // _createInfo must be non-null here, because its ToString result is passed
                // straight to CommonFields.SetupField.
                CommonFields.SetupField(_designer.Report, field, _createInfo.ToString());
            } else if (btn == (RibbonItem)rbtnFieldBoundPicture) {
                field.Picture = _createInfo;
                field.Calculated = false;
            } else if (btn == (RibbonItem)rbtnFieldCheckBox) {
                // Check boxes, bar codes and rich text follow one pattern: the field is bound to
                // _createInfo's text and calculated when _createInfo is set; otherwise it gets a
                // placeholder text and is not calculated.
                field.Text = _createInfo != null ? _createInfo.ToString() : "checkBox";
                field.Calculated = _createInfo != null;
                field.CheckBox = CheckBoxEnum.CheckBox;
            } else if (btn == (RibbonItem)rbtnFieldBarCode) {
                field.Text = _createInfo != null ? _createInfo.ToString() : "barCode";
                field.Calculated = _createInfo != null;
                field.BarCode = BarCodeEnum.Code39;
            } else if (btn == (RibbonItem)rbtnFieldRtf) {
                field.Text = _createInfo != null ? _createInfo.ToString() : "richText";
                field.Calculated = _createInfo != null;
                field.RTF = true;
            } else if (btn == (RibbonItem)rbtnFieldUnboundPicture) {
                field.Picture = _createInfo;
                field.Calculated = false;
            } else if (btn == (RibbonItem)rbtnFieldSubReport) {
                // The subreport is the list item whose text equals _createInfo, but never the
                // report being designed; when nothing matches, the field stays a plain field.
                foreach (ReportItem item in _reportList.Items) {
                    if (item.ToString() == (string)_createInfo && item._report != _designer.Report) {
                        field.Subreport = item._report;
                        field.CanGrow = true;
                        break;
                    }
                }
            } else if (btn == (RibbonItem)rbtnFieldPageBreak) {
                field.ForcePageBreak = ForcePageBreakEnum.After;
                field.Calculated = false;
            } else if (btn == (RibbonItem)rbtnFieldRectangle) {
                field.BorderStyle = BorderStyleEnum.Solid;
                field.Calculated = false;
            } else if (btn == (RibbonItem)rbtnFieldLine) {
                LineSlantEnum slant = LineSlantEnum.NoSlant;
                Rectangle rcc = e.ClientBounds;
                // A drag where one side is under 1/8 of the other, using integer division, keeps
                // NoSlant. For example, 100x10 fails 10 >= 12 and stays straight, while 100x40
                // passes. Otherwise a mouse ending nearest the top-left or bottom-right corner
                // gives Down, and any other corner gives Up.
                if (rcc.Width >= rcc.Height / 8 && rcc.Height >= rcc.Width / 8) {
                    Point pt = _designer.PointToClient(MousePosition);
                    bool leftSide = Math.Abs(pt.X - rcc.X) < Math.Abs(pt.X - rcc.Right);
                    bool topSide = Math.Abs(pt.Y - rcc.Y) < Math.Abs(pt.Y - rcc.Bottom);
                    slant = ((leftSide && topSide) || (!leftSide && !topSide)) ? LineSlantEnum.Down : LineSlantEnum.Up;
                }
                field.BorderStyle = BorderStyleEnum.Solid;
                field.LineSlant = slant;
                field.Calculated = false;
            } else if (btn.Tag is Field) {
                // clone existing field
                fields.Remove(field);
                // For a button carrying a Field in Tag, the field just added is removed and a
                // clone of the template is added instead, with a new unique name and the placed
                // bounds.
                field = (Field)btn.Tag;
                field = (Field)field.Clone();
                field.Name = GetUniqueFieldName("Field");
                field.Bounds = e.FieldBounds;

                // add clone to report
                fields.Add(field);
            }

            _dirty = true;

            // now that we have created a new control, we don't need this reference anymore
            _designer.CreateFieldInfo = null;
            // Clearing CreateFieldInfo first ends placement mode; the new or cloned field then
            // becomes the only selected field.
            _designer.SelectedFields = new Field[] { field };
            UpdateUI();

            // Placing a subreport refreshes the list icons, as cut, paste, delete and a change to
            // the Subreport property also do.
            if (btn == (RibbonItem)rbtnFieldSubReport) {
                _reportList.UpdateIcons();
            }
        }
        void _designer_DoubleClick(object sender, EventArgs e) {
            OpenSubreport();
        }
        void _propGrid_PropertyValueChanged(object s, System.Windows.Forms.PropertyValueChangedEventArgs e) {
            // update field names in combo boxes
            if (e.ChangedItem.PropertyDescriptor.Name == "Name") {
                _fieldPicker.Refresh();
            }

            // make sure report name is unique
            if (e.ChangedItem.PropertyDescriptor.Name == "ReportName") {
                // A ReportName change goes through EnsureUniqueName. When it returns true the grid
                // is invalidated so it redraws; in either case the list item text is copied from
                // the report.
                ReportItem ri = _reportList.SelectedItem;
                if (EnsureUniqueName(ri._report)) {
                    _propGrid.Invalidate();
                }
                ri.Text = ri._report.ReportName;
                UpdateReportList();
            }

            // update report list icons
            if (e.ChangedItem.PropertyDescriptor.Name == "Subreport") {
                _reportList.UpdateIcons();
            }

            // Every property change, whatever its name, redraws the designer, marks the document
            // dirty and updates the ribbon.
            _designer.Refresh();
            _dirty = true;
            UpdateUI();
        }
        #endregion

        #region ** report rendering
        void _reportRender_StartPage(object sender, ReportEventArgs e) {
            UpdateUI();
            // The status line names the report at each page start and mentions ESC, which the
            // KeyDown handler turns into a render cancel.
            ShowStatus(string.Format("Rendering '{0}' (Press ESC to Cancel)...", _reportRender.ReportName));
        }
        void _reportRender_EndReport(object sender, EventArgs e) {
            UpdateUI();
            ShowStatus("Ready");
        }
        void _reportRender_ReportError(object sender, ReportEventArgs e) {
            // build error message
            string errorMsg = rbtnRenderError.ToolTip;
            // Errors build up in the render-error button's tooltip. A message already present is
            // skipped, so an error repeated on many pages is listed once.
            if (errorMsg.IndexOf(e.Exception.Message) > -1) {
                return;
            }
            // The first error adds a header with the report name and the click-to-copy text, and
            // each new message is appended as a "- message" line. For example, two distinct errors
            // give the header plus two lines.
            if (errorMsg.Length == 0) {
                errorMsg = string.Format("** Report [{0}] contains errors:\r\n{1}", _reportRender.ReportName, _clickHereToCopy);
            }
            errorMsg += string.Format("\r\n- {0}", e.Exception.Message);

            // display button to show error
            SetRenderError(errorMsg);
        }
        #endregion

        #region ** user commands

        /// <summary>
        /// DoNew and DoClose both reset through NewFile.
        /// </summary>
        void DoNew() {
            NewFile();
        }
        void DoClose() {
            NewFile();
        }
        void DoOpen() {
            OpenReport();
        }
        /// <summary>
        /// The flag is false only here; DoSaveAs, DoSaveAndExit and closing a report without a file
        /// all pass true.
        /// </summary>
        void DoSave() {
            SaveReport(false);
        }
        void DoSaveAs() {
            SaveReport(true);
        }
        void DoImport() {
        }
        void DoExport() {
        }

        /// <summary>
        /// The clipboard gets the same data object that dragging uses, so paste and drop both go
        /// through PasteDataObject.
        /// </summary>
        void DoCopyReport() {
            if (_reportList.SelectedItem != null) {
                System.Windows.Forms.Clipboard.SetDataObject(BuildDataObject());
                UpdateUI();
            }
        }
        void DoCopyFields() {
            _designer.ClipboardHandler.Copy();
            UpdateUI();
        }
        void DoCutReport() {
            if (_reportList.SelectedItem != null) {
                System.Windows.Forms.Clipboard.SetDataObject(BuildDataObject());
                // Cut is a copy to the clipboard followed by DeleteReport(true).
                DeleteReport(true);
            }
        }
        void DoCutFields() {
            // Cut, paste and delete of fields all save undo state and mark the document dirty
            // before the change, then refresh the list icons and the ribbon.
            _designer.UndoStack.SaveState();
            _dirty = true;
            _designer.ClipboardHandler.Cut();
            _reportList.UpdateIcons();
            UpdateUI();
        }
        void DoPasteReport() {
            PasteDataObject(System.Windows.Forms.Clipboard.GetDataObject());
        }
        void DoPasteFields() {
            _designer.UndoStack.SaveState();
            _dirty = true;
            _designer.ClipboardHandler.Paste();
            _reportList.UpdateIcons();
            UpdateUI();
        }
        void DoDeleteFields() {
            _designer.UndoStack.SaveState();
            _dirty = true;
            _designer.ClipboardHandler.Delete();
            _reportList.UpdateIcons();
            UpdateUI();
        }
        void DoDeleteReport() {
            DeleteReport();
        }
        void DoMoveReportUp() {
            // The selected item and the one above it are both removed and reinserted in swapped
            // order between BeginUpdate and EndUpdate. For example, with index 2, the selected
            // item goes to 1 and the previous one to 2. An index of 0 or -1 does nothing.
            int index = _reportList.SelectedIndex;
            if (index > 0) {
                ReportItem prv = _reportList.Items[index - 1] as ReportItem;
                ReportItem sel = _reportList.Items[index] as ReportItem;
                _reportList.BeginUpdate();
                prv.Remove();
                sel.Remove();
                _reportList.Items.Insert(index - 1, sel);
                _reportList.Items.Insert(index, prv);
                _reportList.FocusedItem = sel;
                _reportList.EndUpdate();
                SetDirty();
            }
        }
        void DoMoveReportDown() {
            int index = _reportList.SelectedIndex;
            // This mirrors DoMoveReportUp; the last item cannot move down.
            if (index < _reportList.Items.Count - 1) {
                ReportItem nxt = _reportList.Items[index + 1] as ReportItem;
                ReportItem sel = _reportList.Items[index] as ReportItem;
                _reportList.BeginUpdate();
                nxt.Remove();
                sel.Remove();
                _reportList.Items.Insert(index, nxt);
                _reportList.Items.Insert(index + 1, sel);
                _reportList.FocusedItem = sel;
                _reportList.EndUpdate();
                SetDirty();
            }
        }
        void DoUndo() {
            // let the field editor handle undo if it is visible and focused
            TextBox tb = _designer.FieldEditor as TextBox;
            // While the inline field editor has focus, Ctrl+Z undoes typing there instead of
            // popping the designer's undo stack; DoRedo always uses the designer's stack.
            if (tb != null && tb.Focused) {
                tb.Undo();
            } else {
                _designer.UndoStack.Undo();
            }
        }
        void DoRedo() {
            _designer.UndoStack.Redo();
        }
        void DoExit() {
            // Close runs only when DiscardChangesOK agrees, and it still raises FormClosing.
            if (DiscardChangesOK()) {
                Close();
            }
        }
        void DoSaveAndExit() {
            // Application.Exit raises FormClosing for open forms, so the closing handler still
            // runs after this save.
            SaveReport(true);
            Application.Exit();
        }
        #endregion
    }
}
