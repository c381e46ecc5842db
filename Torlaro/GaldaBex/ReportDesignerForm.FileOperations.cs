/*
 * Loads report definitions from the server as XML into C1Report objects shown in _reportList, and
 * writes them back as one XML document together with their subreport links. It also builds the
 * field list for the current object type, keeps a persisted most-recent list of report IDs,
 * handles clipboard paste and adding or deleting reports, and stubs out ISite and IServiceProvider
 * for the form. The form-wide state is shared by all of these: _reportList, _reportInfo, _dirty,
 * _fields, _recentFiles and _dictReportInfo. _dictReportInfo must be filled by LoadReportInfo
 * before recent entries can appear. Saving brackets serialization with AfterDesigner and
 * BeforeDesigner on every report.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Design;
using System.Data;
using System.Xml;
using System.IO;
using System.Resources;
using System.Text;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Forms.Design;

using C1.Win.C1Command;
using C1.Win.C1Ribbon;
using C1.Win.C1ReportDesigner;
using C1.Win.C1Preview;

using C1.C1Report;

using Mesa;
using MesaUtilities;
using GaldaBex.Util;
using GartaTec;

namespace GaldaBex
{
	public partial class ReportDesignerForm : C1RibbonForm, ISite, IServiceProvider
	{
		#region members


		#endregion

		#region Update UI

		//-----------------------------------------------------------------------------
		private void UpdateUI()
		{
			// Every section refresher runs inside one Begin/End bracket, so UIUpdating stays true
			// for the whole pass. The false passed to each is the overrideUIUpdating flag, as the
			// UpdateUIFields(true) call in SaveReport names it.
			BeginUIUpdate();
			try
			{
				UpdateState();
				UpdateUIApplicationMenu(false);
				UpdateUIEdit(false);
				UpdateUIFont(false);
				UpdateUIData(false);
				UpdateUIFields(false);
				UpdateUITools(false);
				UpdateUIFormat(false);
				UpdateUIGrid(false);
				UpdateUIControlAlignment(false);
				UpdateUISize(false);
				UpdateUIPageSetup(false);
				UpdateUIPosition(false);
				UpdateUIPreviewPrint(false);
				UpdateUIZoom(false);
				UpdateUINavigation(false);
				UpdateUIPreviewTools(false);
				UpdateUIExport(false);
				UpdateUIPreviewStatusBar(false);
				UpdateCommands(false);
				UpdateFormCaption();
			}
			finally
			{
				// In a finally block so the counter always drops back, even if one refresher
				// throws; otherwise UIUpdating would stay true and FullUpdateUI would return early
				// from then on.
				EndUIUpdate();
			}
		}

		//-----------------------------------------------------------------------------
		/// <summary>
		/// Force an update of everything
		/// Works around the bug that forces the designer & propertygrid
		/// to correctly refresh their UI's
		/// </summary>
		//-----------------------------------------------------------------------------
		private void FullUpdateUI()
		{
			// Reentrancy guard: a full refresh requested while another update is running is
			// dropped rather than nested.
			if (UIUpdating)
				return;

			BeginUIUpdate();
			try
			{
				_designer.Refresh();
				// The selection is kept in a local, set to null and then restored, which makes the
				// property grid rebuild itself for the same objects.
				object[] a = _propGrid.SelectedObjects;
				_propGrid.SelectedObject = null;
				_propGrid.SelectedObjects = a;
			}
			finally
			{
				EndUIUpdate();
			}

			// Runs after EndUIUpdate has closed the first bracket; UpdateUI opens its own.
			UpdateUI();
		}

        private void SetDirty()
        {
            _dirty = true;
            FullUpdateUI();
        }

		/// <summary>
		/// Returns false when the name is already unique and nothing changes; returns true after
		/// renaming. For example, with another report named "Sales 2", a report also named "Sales
		/// 2" has its base reduced to "Sales" and then tries "Sales 1", which it takes if free. The
		/// loop ends because the list holds a finite number of names.
		/// </summary>
		private bool EnsureUniqueName(C1Report rpt)
		{
			if (IsUniqueName(rpt))
				return false;

			string src = rpt.ReportName;
			if (src == null || src.Length == 0)
				src = "Report";

			// Strips one trailing space-and-number suffix: "Invoice 12" becomes "Invoice", while
			// "Invoice" and "Invoice12" stay unchanged.
			string baseName = Regex.Replace(
                src, "(.+) [0-9]+$", "$1");

			int i = 1;
			for (; ; )
			{
				string unique = String.Format("{0} {1}", baseName, i);
				if (IsUniqueName(rpt, unique))
				{
					rpt.ReportName = unique;
					return true;
				}
				++i;
			}
		}

		private bool IsUniqueName(C1Report rpt)
		{
			return IsUniqueName(rpt, rpt.ReportName);
		}

		/// <summary>
		/// A null or empty name is never unique. The report itself is skipped through Equals, so it
		/// does not collide with its own name, and the comparison ignores case, so "sales" clashes
		/// with "Sales".
		/// </summary>
		private bool IsUniqueName(C1Report rpt, string name)
		{
			if (name == null || name.Length == 0)
				return false;

			foreach (ReportItem ri in _reportList.Items)
			{
				if (!ri._report.Equals(rpt))
				{
					if (String.Compare(name, ri._report.ReportName, true/*ignoreCase*/) == 0)
						return false;
				}
			}

			return true;
		}

		#endregion

		#region File operations

		//-----------------------------------------------------------------------------
		private bool NewFile()
		{
			return NewFile(false /*quiet*/);
		}

		//-----------------------------------------------------------------------------
		private bool NewFile(bool quiet)
		{
			// quiet skips the save prompt and drops unsaved changes; otherwise a Cancel, or a
			// failed save, stops the reset and returns false.
			if (!quiet && !DiscardChangesOK())
				return false;

			// Clears every piece of per-file state so the designer, preview and field list show no
			// trace of the previous report.
			lbFields.Items.Clear();
			_reportList.Items.Clear();
			_designer.Report = null;
			_fileName = String.Empty;
			_reportInfo = new ReportInfo();
			_dirty = false;
			_preview.Document = null;

			// The setter calls SetDesignMode only when the value actually changes.
			ReportDesignMode = true;
			ShowStatus("Ready");
			UpdateUI();
			return true;
		}

		//-----------------------------------------------------------------------------
		private void RecentFileClick(object sender, EventArgs e)
		{
            // The Tag holds the ReportInfo set in UpdateRecentFiles. OpenReport removes the entry
            // itself on failure, which the message reports; if the user cancels the save prompt it
            // returns true, so no warning appears.
            ReportInfo reportInfo = (ReportInfo)((RibbonListItem)sender).Tag;

            if (!OpenReport(reportInfo))
            {
                Warn(String.Format("Report '{0}' cannot be opened and has been removed from the recent file list.", reportInfo.Name));
            }
		}

        //-----------------------------------------------------------------------------
        private void AddRecentFile(ReportInfo reportInfo)
        {
            // IDs are stored as strings. A known ID is swapped with the first entry rather than
            // moved: for [A,B,C], opening C gives [C,B,A]. A new ID is inserted at the front after
            // the last entry is dropped once ten or more exist, so the list grows to at most ten.
            string szReportID = reportInfo.ReportID.ToString();

            int ix = _recentFiles.IndexOf(szReportID);
            if (ix != -1)
            {
                object sav = _recentFiles[0];
                _recentFiles[0] = _recentFiles[ix];
                _recentFiles[ix] = sav;
            }
            else
            {
                if (_recentFiles.Count > 9)
                    _recentFiles.RemoveAt(_recentFiles.Count - 1);

                _recentFiles.Insert(0, szReportID);
            }
            UpdateRecentFiles();

            // Persists after every change so the list survives restarts.
            GaldaBex.Util.AppSettings.SaveList(_mesaApiUi, "recentfiles", _recentFiles, false);
        }

        //-----------------------------------------------------------------------------
        private void DeleteRecentFile(int reportID)
        {
            // Updates the list, the ribbon and the stored setting together, as AddRecentFile does.
            _recentFiles.Remove(reportID.ToString());
            UpdateRecentFiles();

            GaldaBex.Util.AppSettings.SaveList(_mesaApiUi, "recentfiles", _recentFiles, false);
        }

        //-----------------------------------------------------------------------------
        // TFS 36656 - add fields not included in the data dictionary.
        private void LoadActivityFields()
        {
            // Fixed field names for object type 2, added to _fields without clearing it
            // (LoadFields clears it first) and sorted at the end.
            ReportField rf = new ReportField("alldayevent");
            _fields.Add(rf);

            rf = new ReportField("companyname");
            _fields.Add(rf);

            rf = new ReportField("companyphone");
            _fields.Add(rf);

            rf = new ReportField("contactname");
            _fields.Add(rf);

            rf = new ReportField("description");
            _fields.Add(rf);

            rf = new ReportField("duration");
            _fields.Add(rf);

            rf = new ReportField("enddate");
            _fields.Add(rf);

            rf = new ReportField("localtimeoffset");
            _fields.Add(rf);

            rf = new ReportField("phonenbr");
            _fields.Add(rf);

            rf = new ReportField("startdate");
            _fields.Add(rf);

            rf = new ReportField("starttime");
            _fields.Add(rf);

            rf = new ReportField("subject");
            _fields.Add(rf);

            rf = new ReportField("priority");
            _fields.Add(rf);

            rf = new ReportField("subtype");
            _fields.Add(rf);

            rf = new ReportField("timezone");
            _fields.Add(rf);

            rf = new ReportField("type");
            _fields.Add(rf);

            _fields.Sort();
        }

        //-----------------------------------------------------------------------------
        private string FieldTextToFriendlyName(string text)
        {
            // Two naming forms. Text containing the user prefix has it replaced and its
            // underscores turned into spaces, e.g. "Custom_MyUser_Home_Phone" gives "[My User]
            // Home Phone *". Other text is parsed as a custom address column; when that parse
            // gives object type -1, the builder stays empty.
            StringBuilder sb = new StringBuilder();

            if (text.Contains("Custom_MyUser_"))
            {
                sb.Append(text);
                sb.Replace("Custom_MyUser_", "[My User] ");
                sb.Replace("_", " ");
                sb.Append(" *");
            }
            else
            {
                string szColumnName;
                int intObjectType;
                int intPrimaryTable;
                int intSearchTable;
                int intSearchObjectType;
                // The parse fills all five outputs; the object type and search table are checked
                // against -1 below.
                VirtualRecordset.ParseCustomAddressColumnName(text, out szColumnName, out intObjectType, out intPrimaryTable, out intSearchTable, out intSearchObjectType);
                if (intObjectType != -1)
                {
                    // Do some real parsing..
                    sb.Length = 0;
                    SchemaItem schema;

                    // A search table adds its schema label followed by a dot as a prefix; a
                    // missing schema entry simply leaves the prefix out.
                    if (intSearchTable != -1)
                    {
                        schema = _mesaApiUi.Schema.ItemGet(intSearchTable, intSearchObjectType);
                        if (schema != null)
                        {
                            sb.AppendFormat("{0}.", schema.Label);
                        }
                    }

                    schema = _mesaApiUi.Schema.ItemGet(intObjectType, intPrimaryTable);
                    if (schema != null)
                    {
                        // The column part drops "Custom_" and turns underscores into spaces; the
                        // trailing " *" marks the field as virtual in the list.
                        sb.AppendFormat("{0}.{1}", schema.Label, szColumnName.Replace("Custom_", "").Replace("_", " "));
                        sb.Append(" *");
                    }
                }
            }

            // The first text seen for a friendly name wins; FriendlyNameToText uses this map to
            // turn a displayed name back into the column text.
            if (!_mapFriendlyNameToText.ContainsKey(sb.ToString()))
            {
                _mapFriendlyNameToText.Add(sb.ToString(), text);
            }

            return sb.ToString();
        }

        //-----------------------------------------------------------------------------
        private string FriendlyNameToText(string friendlyName)
        {
            // Unknown names give an empty string, not an exception.
            if (_mapFriendlyNameToText.ContainsKey(friendlyName))
            {
                return _mapFriendlyNameToText[friendlyName];
            }
            return string.Empty;
        }

        //-----------------------------------------------------------------------------
        private void LoadVirtualFields(int objecttype)
        {
            List<string> lstVirtualFields = null;

            FindObject.FindObject fo = new FindObject.FindObject(objecttype, (Mesa.MesaApi)_mesaApiUi);
            
            // Type 2 gets no virtual fields, type 4 uses the contacts recordset's list, and every
            // other type uses the generic virtual recordset's list, each built from the FindObject
            // fields.
            switch(objecttype)
            {
                case 2:
                    break;
                case 4:
                    lstVirtualFields = RecordsetContacts.GetVirtualFields(fo.Fields);
                    break;
                default:
                    // other virtual fields (i.e. display)
                    lstVirtualFields = VirtualRecordset.GetVirtualFields(fo.Fields);
                    break;
            }
            if (lstVirtualFields == null) return;

            foreach (string st in lstVirtualFields)
            {
                // TFS 40432 - Use friendlynames. FriendlyNameToText() used by RecordsetVirtual.FreeAddresses().
                // must match FriendlyName version to avoid duplicate: {d5990bca-099b-4eba-bf4f-60a5289cf3ca}
                ReportField rfVirtual = new ReportField(FieldTextToFriendlyName(st));
                // Virtual fields are added under their friendly names, so the list shows the same
                // text that FriendlyNameToText maps back.
                _fields.Add(rfVirtual);
            }

            _fields.Sort();
        }

		//-----------------------------------------------------------------------------
		private void LoadFields(int objecttype)
		{
			FindObject.FindObject fo = new FindObject.FindObject(
				objecttype, (Mesa.MesaApi)_mesaApiUi);

			// Both the column map and the displayed list are rebuilt from scratch for each object
			// type.
			_mapFields.Clear();
			_fields.Clear();

            // TFS 36656 - add fields not included in the data dictionary.
            if (2 == objecttype)
            {
                // Type 2 uses only the fixed activity list and returns before the data dictionary
                // fields and virtual fields are loaded.
                LoadActivityFields();
                return;
            }
            else
            {
                foreach (FindObject.Field field in fo.Fields)
                {
                    if (Report.IsFieldAllowed(field))
                    {
                        ReportField rfNew = new ReportField(field);

                        // The map keeps the first field per column name, while the list is
                        // deduplicated by ReportField equality, so the two can differ in size.
                        if (!_mapFields.ContainsKey(rfNew.ColumnName))
                        {
                            _mapFields.Add(rfNew.ColumnName, rfNew);
                        }

                        //Do not allow duplicate REPORT.ReportField entries. - TFS: {d5990bca-099b-4eba-bf4f-60a5289cf3ca}
                        if (!_fields.Contains(rfNew))
                        {
                            _fields.Add(rfNew);
                        }
                    }
                }
            }

			// Virtual fields go in after the dictionary fields and the list is then sorted again.
			LoadVirtualFields(objecttype);
		}

		//-----------------------------------------------------------------------------
		private void LoadFields(C1Report report)
		{
			if (report == null)
				return;

			// The report's Tag carries its object type. Convert.ToInt32 gives 0 for a null Tag and
			// throws for text that is not a number.
			int objecttype = Convert.ToInt32(report.Tag);
			LoadFields(objecttype);
		}

		//-----------------------------------------------------------------------------
		private void UpdateFields(C1Report report)
		{
			lbFields.BeginUpdate();
			try
			{
				// LoadFields(null) returns without touching _fields, hence the null check below,
				// so a missing report shows an empty list instead of stale fields.
				lbFields.Items.Clear();
				LoadFields(report);

				if (report != null)
				{
					foreach (ReportField rf in _fields)
						lbFields.Items.Add(rf);
				}
			}
			finally
			{
				lbFields.EndUpdate();
			}

		}

		//-----------------------------------------------------------------------------
		private void UpdateRecentFiles()
		{
			ReportInfo reportInfo;

			// Walks backwards from the end down to index 2, disposing each removed item; the first
			// two right-pane items are permanent.
			for (int ix = ramMain.RightPaneItems.Count - 1; ix > 1; ix--)
			{
				RibbonItem rbi = ramMain.RightPaneItems[ix];
				ramMain.RightPaneItems.RemoveAt(ix);
				rbi.Dispose();
			}

			// IDs missing from _dictReportInfo are skipped but stay in _recentFiles. The numbering
			// uses the list index, so a skipped entry leaves a gap, e.g. &1 then &3.
			for (int ix = 0; ix < _recentFiles.Count; ix++)
			{
				int reportID = Convert.ToInt32(_recentFiles[ix]);

				if (_dictReportInfo.ContainsKey(reportID))
				{
					reportInfo = _dictReportInfo[reportID];

					RibbonListItem rbi = new RibbonListItem();
					rbi.Click += new EventHandler(RecentFileClick);

					rbi.Tag = reportInfo;

					RibbonButton rbtn = new RibbonButton();
					// Only the first ten entries get a keyboard mnemonic and their section name;
					// longer lists can only come from stored settings, since AddRecentFile caps at
					// ten.
					if (ix < 10)
						rbtn.Text = String.Format("&{0}  [{1}] {2}", ix + 1, reportInfo.Section, reportInfo.Name);
					else
						rbtn.Text = String.Format("   {0}", reportInfo.Name);

					rbi.Items.Add(rbtn);

					ramMain.RightPaneItems.Add(rbi);
				}
			}
		}

		//-----------------------------------------------------------------------------
		private void InitRecentFiles()
		{
			// Entries show only for IDs already in _dictReportInfo, so LoadReportInfo must have
			// run first.
			_recentFiles = GaldaBex.Util.AppSettings.LoadList(_mesaApiUi, "recentfiles");
			UpdateRecentFiles();
		}

        //-----------------------------------------------------------------------------
        private void LoadReportInfo()
        {
            _dictReportInfo.Clear();

            DataSet ds = null;
            // A non-empty error string or an empty DataSet leaves the dictionary empty, which
            // hides all recent entries.
            string szErrMessage = _mesaApiUi.ReportingGetReportList(ref ds);

            if (string.Empty != szErrMessage) return;
            if (null == ds || ds.Tables.Count == 0) return;

            ReportInfo reportInfo;

            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                // Only the first table is read; Dictionary.Add throws if two rows share a
                // ReportID.
                reportInfo = new ReportInfo(dr);
                _dictReportInfo.Add(reportInfo.ReportID, reportInfo);
            }
        }

		//-----------------------------------------------------------------------------
		private bool OpenReport()
		{
			// Returns true when the user cancels, so callers treat a cancel as not failed.
			if (!DiscardChangesOK())
				return true;

			using (ReportGallery rg = new ReportGallery(_mesaApiUi, null))
			{
				rg.OpenReport = true;
				// Deleting from inside the gallery is reported back at once, so the recent list
				// and the open report's state stay in step.
				rg.ReportDeleted += new ReportDeletedEventHandler(repGallery_ReportDeleted);

                rg.ShowDialog(this);

                if (DialogResult.OK == rg.DialogResult)
                {
                    // The current report is closed only after the user confirms a selection.
                    DoClose();
                    return OpenReport(rg.SelectedReport);
                }
				
			}
			return true;
		}

		//-----------------------------------------------------------------------------
		private void repGallery_ReportDeleted(object sender, ReportDeletedEventArgs e)
		{
			// If the open report itself was deleted on the server, it is marked dirty so that
			// closing prompts the user to save it again.
			DeleteRecentFile(e.ReportID);

			if (_reportInfo != null && e.ReportID == _reportInfo.ReportID)
			{
				_dirty = true;
				UpdateFormCaption();
			}
		}

		//-----------------------------------------------------------------------------
		private bool OpenReport(ReportInfo reportInfo)
		{
			// null gives false; a cancelled save prompt gives true, so only a real failure returns
			// false.
			if (reportInfo == null ) return false;
            if (!DiscardChangesOK()) return true;

			bool retval = true;
			Cursor = Cursors.WaitCursor;
			try
			{
				OpenReportInternal(reportInfo, false /*bQuiet*/);
                // OpenReportInternal also adds the entry; this second call finds it at index 0 and
                // swaps it with itself, which changes nothing.
                AddRecentFile(reportInfo);
			}
			catch
			{
				// Any exception escaping the load removes the ID from the recent list, so a broken
				// entry is not offered again.
				DeleteRecentFile(reportInfo.ReportID);
				retval = false;
			}

			Cursor = Cursors.Default;
			return retval;
		}

		//-----------------------------------------------------------------------------
		// TFS 15666; always add fields for use by subreport relationships.
		// added routine to ADD to AddSortingFields().
		private void AddSortingFields(C1Report report)
		{
			// Three hidden footer fields that every report carries for subreport relationships.
			// Names already present are skipped, so calling this again on the same report adds
			// nothing.
			string[] aszFields = new string[] { "__cbSort1__", "__cbSort2__", "__cbSort3__" };

			// add back in fields, don't add fields that already exist in the report.
			foreach (string szField in aszFields)
			{
				if (!report.Fields.Contains(szField))
				{
					Field field = new Field();
					field.Name = szField;
					field.Section = SectionTypeEnum.Footer;
					field.Visible = false;

					report.Fields.Add(field);
				}
			}
		}

		//-----------------------------------------------------------------------------
		private void OpenReportInternal(ReportInfo reportInfo, bool quiet)
		{
			// Flow: fetch the XML by ID, parse it, ask the renderer for the report names, then
			// load each name into its own C1Report. An error outside the per-report loop goes to
			// CustomExceptionHandler and returns before _reportInfo is replaced.
			if (reportInfo == null) return;
			
			string szReportXml = string.Empty;

			try
			{
				_mesaApiUi.ReportingGetDefinition(reportInfo.ReportID, out szReportXml);
				// An empty definition shows an error and returns before the list is cleared, so
				// the current reports remain.
				if (szReportXml == string.Empty)
				{
					MesaUtils.ShowErrMsg(String.Format("Unable to open report."));
					return;
				}

				XmlDocument doc = new XmlDocument();
				doc.LoadXml(szReportXml);
				doc.GetElementsByTagName("Report");

				string[] aszReportNames = _reportRender.GetReportInfo(doc);

				// A null name list warns unless quiet and leaves the current list untouched.
				if (aszReportNames == null)
				{
					if (!quiet)
					{
						Warn(String.Format("Cannot find any reports. \r\nPlease make sure the file contains Reports and that the reports have Names."));
					}
					return;
				}

				_reportList.BeginUpdate();
				_reportList.Items.Clear();

				int nCount = aszReportNames.Length;
				for (int ix = 0; ix < nCount; ++ix)
				{
					ShowStatus(string.Format("Loading {0} of {1}: '{2}'",
						ix + 1, nCount, aszReportNames[ix]));
					C1Report rpt = new C1Report();
                    
					// Each report loads on its own; a failing one is warned about and skipped
					// while the rest still load.
					try
					{
						rpt.Load(doc, aszReportNames[ix]);

						// TFS 31818: always add sort fields, regardless of usage.
                        AddSortingFields(rpt);

						_reportList.Items.Add(new ReportItem(rpt));
					}
					catch (Exception excpt)
					{
						Warn(string.Format(
							"Failed to load report '{0}' because of the following error:\r\n" + 
							"{1}",
							aszReportNames[ix], excpt.Message));
					}
				}
				_reportList.EndUpdate();
				// FinishLoading can append subreports that were missing from the list, so _dirty
				// is cleared only after it has run.
				FinishLoading();
				_dirty = false;
				UpdateUI();

				// The first report is selected only if at least one loaded.
				if (_reportList.Items.Count > 0)
					_reportList.SelectedIndex = 0;
			}
			catch (Exception excpt)
			{
				CustomExceptionHandler.HandleException(excpt);
				return;
			}

			_reportInfo = reportInfo;
            
			// Protected reports keep both the Save action and the ribbon button disabled; the two
			// are set together so they agree.
			bool bIsProtected = IsProtected();

            _actions[ActionTypeEnum.Save].Enabled = !bIsProtected;
            rbtnSave.Enabled = !bIsProtected;

			UpdateFormCaption();

            AddRecentFile(_reportInfo);
		}

		//-----------------------------------------------------------------------------
		private void OpenReportInternal(int reportID, bool bQuiet)
		{
			// An unknown ID is ignored silently.
			if (!_dictReportInfo.ContainsKey(reportID)) return;
			OpenReportInternal(_dictReportInfo[reportID], bQuiet);
		}

		//-----------------------------------------------------------------------------
		private void OpenSubreport()
		{
			// Only the first selected field is used. Its subreport is matched by exact,
			// case-sensitive name, unlike the case-insensitive match in FinishLoading.
			Field[] fields = _designer.SelectedFields;
			if (fields.Length == 0)
				return;

			Field field = fields[0];
			if (field.Subreport == null)
				return;

			C1Report subreport = field.Subreport;

			for (int ix = 0; ix < _reportList.Items.Count; ++ix)
			{
				ReportItem ri = _reportList.Items[ix] as ReportItem;
				if (ri != null && ri._report.ReportName == subreport.ReportName)
				{
					_reportList.SelectedIndex = ix;
					break;
				}
			}
		}

		//-----------------------------------------------------------------------------
		private void FinishLoading()
		{
			// Add missing sub reports
			for (int ix = 0; ix < _reportList.Items.Count; ++ix)
			{
				// Each subreport field is relinked to the list's report of the same name, ignoring
				// case, so all references share one C1Report instance.
				foreach (Field field in (_reportList.Items[ix] as ReportItem)._report.Fields)
				{
					if (field.Subreport != null)
					{
						bool found = false;
						string subReportName = field.Subreport.ReportName;

						foreach (ReportItem ri in _reportList.Items)
						{
							if (String.Compare(ri._report.ReportName, subReportName, true) == 0)
							{
								field.Subreport = ri._report;
								found = true;
								break;
							}
						}
						if (!found)
						{
							// A subreport missing from the list is appended, and ix = -1 restarts
							// the scan at the first report after the loop's ++ix. Earlier fields
							// then relink to it, and its own nested subreports get scanned too.
							// Each restart adds one new name, so the scan ends.
							_reportList.Items.Add(new ReportItem(field.Subreport));
							ix = -1;
							break;
						}
					}
				}
			}
			// Shares the list and prepares each report for the designer, then switches to design
			// view.
			UpdateReportList();
			ReportDesignMode = true;
		}

		//-----------------------------------------------------------------------------
		private void UpdateReportList()
		{
			ArrayList rl = new ArrayList();
			foreach (ReportItem ri in _reportList.Items)
			{
				rl.Add(ri._report);
				// BeforeDesigner runs for every report before the shared array is handed out.
				BeforeDesigner(ri._report); // Update the reports anchors, etc.
			}

			C1Report[] reportList = (C1Report[])rl.ToArray(typeof(C1Report));
			foreach (ReportItem ri in _reportList.Items)
			{
				// Every report receives the same array, so a subreport can be resolved among its
				// siblings.
				ri._report.ReportList = reportList;
			}

			_reportList.UpdateIcons();
		}

		//-----------------------------------------------------------------------------
		private bool SaveToServer(ReportInfo reportInfo, string xml)
		{
			int reportID = reportInfo.ReportID;
			bool retVal;
			
			// reportID is passed by ref, so a new report (-1 from Save As) receives its server ID.
			// A false retVal only shows a message; the subreport pass and the info refresh below
			// still run.
			_mesaApiUi.ReportingSave(ref reportID, reportInfo.ObjectType, reportInfo.Name, reportInfo.Section, reportInfo.Description,
				reportInfo.PreviewID, reportInfo.Canned, reportInfo.Public, reportInfo.Protected, xml, out retVal);

			if (!retVal)
			{
				MessageBox.Show(@"This may be a canned report or you may not have rights to modify this report",
					_szAppName, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}

			reportInfo.ReportID = reportID;
            
            // TFS: {d5990bca-099b-4eba-bf4f-60a5289cf3ca}
            // Save Subreports - referencing report each time to ensure linkage transferred
            // after first time through on ReportingSaveSubreport.

            if (_reportList.Items.Count > 0)
            {
                // get the DateTime for deleting subreport changes afterward
                System.DateTime RefDate = DateTime.UtcNow;
                // The first report in the list is the root; -1 marks the top level with no parent
                // subreport. The same UTC time goes to every subreport save and to the delete call
                // after it.
                SaveSubReports(((ReportItem)_reportList.Items[0])._report, reportID, -1, RefDate);

                int intStatus;
                _mesaApiUi.ReportingDeleteSubreports(reportID, RefDate, out intStatus);
            }

            DataSet ds = null;
            _mesaApiUi.ReportingGetReportInfo(reportID, ref ds);
			// The local info is replaced only when the server returns exactly one table with one
			// row. The old entry is removed first because Dictionary.Add throws on a duplicate
			// key.
			if (ds != null && ds.Tables.Count == 1 && ds.Tables[0].Rows.Count == 1)
			{
				reportInfo = new ReportInfo(ds.Tables[0].Rows[0]);

				if (_dictReportInfo.ContainsKey(reportInfo.ReportID))
				{
					_dictReportInfo.Remove(reportInfo.ReportID);
				}
				
				_dictReportInfo.Add(reportInfo.ReportID, reportInfo);
					
				_reportInfo = reportInfo;

				UpdateFormCaption();
                AddRecentFile(_reportInfo);
			}

			return retVal;
		}

        /// <summary>
        /// Recursive walk over subreport fields. A subreport whose Tag does not parse as an integer
        /// is skipped together with its nested subreports. Each field starts from the parent ID
        /// passed in, and the ID returned by ref becomes the parent for its own children. The
        /// method returns true in all cases.
        /// </summary>
        private bool SaveSubReports(C1Report report, int reportID, int subreportID, DateTime timestamp)
        {
            // this fixes report problems in the GUI designer; each time a report was saved it would create
            // a new subreport link, we prefer to update same instance always - each time.
            foreach (Field field in report.Fields)
            {
                if (field.Subreport != null)
                {
                    int intSubreportID = subreportID;
        
                    // TFS: {d5990bca-099b-4eba-bf4f-60a5289cf3ca}
                    int nReportID = MesaUtilsBase.ParseInteger(field.Subreport.Tag, -1);

                    if (nReportID != -1)
                    {
                        bool bRetVal;
                        _mesaApiUi.ReportingSaveSubreport(reportID, ref intSubreportID, nReportID,
                            field.Subreport.ReportName, timestamp, out bRetVal);

                        // remember the latest newly assigned subreportID for the next sub in this level
                        // as well as all subs and their subs (next level iteration on above call).
                        if (bRetVal)
                            SaveSubReports(field.Subreport, reportID, intSubreportID, timestamp);
                    }
                }
            }

            return true;
        }
		//-----------------------------------------------------------------------------
		private bool SaveReport(bool prompt)
		{
			ReportInfo newReportInfo = null;
			// Save As: works on a copy with ID and PreviewID reset to -1, not canned, in section
			// "User Defined", under a server-made unique name. Cancelling the dialog returns false
			// before anything is written.
			if (prompt)
			{
				using (ReportInfoForm rif = new ReportInfoForm(true))
				{
					newReportInfo = new ReportInfo();
					_reportInfo.Copy(ref newReportInfo);
					newReportInfo.ReportID = -1;
					newReportInfo.PreviewID = -1;
					newReportInfo.Canned = false;
					newReportInfo.Section = "User Defined";

					string szUniqueReportName;
					_mesaApiUi.ReportingGetUniqueName(newReportInfo.Name, newReportInfo.Section, out szUniqueReportName);

					newReportInfo.Name = szUniqueReportName;
					if (rif.ShowDialog(_mesaApiUi, newReportInfo) != DialogResult.OK)
						return false;
				}
			}

			// AfterDesigner runs on every report before serializing; the finally block undoes it
			// with BeforeDesigner even if the save fails, so the two stay paired.
			foreach (ReportItem ri in _reportList.Items)
				AfterDesigner(ri._report);

			using (MemoryStream ms = new MemoryStream())
			{
				try
				{
					Cursor = Cursors.WaitCursor;
					// The XML goes to memory under a root "Reports", with a child element named by
					// _szCompanyName that holds the assembly Version, followed by each report in
					// list order. A null encoding makes XmlTextWriter write UTF-8 without an
					// encoding attribute.
					XmlTextWriter xtw = new XmlTextWriter(ms, null);
					xtw.Formatting = Formatting.Indented;
					xtw.Indentation = 2; // default is 2 anyway

					xtw.WriteStartDocument();
					xtw.WriteStartElement("Reports");

					// Also write a section that contains the company name.
					// That way a future production version may not be able to load the report
					xtw.WriteStartElement(_szCompanyName);
					xtw.WriteElementString("Version",
						MesaUtilsBase.GetAssemblyVersion().ToString());
					xtw.WriteEndElement();

					int rCount = _reportList.Items.Count;
					for (int ri = 0; ri < rCount; ++ri)
					{
						((ReportItem)_reportList.Items[ri])._report.Save(xtw, _embedImages /*embedImages*/, false /*exportMode*/);
					}

					xtw.WriteEndElement();
					xtw.Flush();
					// The stream is rewound so the reader starts at the beginning of what was just
					// written.
					ms.Position = 0;
					string xml = (new StreamReader(ms)).ReadToEnd();

					// !dlg
					if (newReportInfo == null)
					{
						// On a plain save, the object type is refreshed from the first report's
						// Tag, or -1 if the Tag does not parse.
						if (_reportList.Items.Count > 0)
						{
							ReportItem ri = (ReportItem)_reportList.Items[0];
							if (ri._report.Tag != null)
							{
								_reportInfo.ObjectType = MesaUtilsBase.ParseInteger(ri._report.Tag, -1);
							}
						}
					}
					bool saved = SaveToServer(newReportInfo == null ? _reportInfo : newReportInfo, xml);
					if (saved)
					{
						ShowStatus("Saved");
					}

					xtw.Close();
					// _dirty is cleared only on success; UpdateUI runs in both cases so the
					// caption and commands reflect the result.
					if (saved)
						_dirty = false;
					UpdateUI();
					if (!saved)
						return false;

				}
				catch (Exception excpt)
				{
                    Warn(excpt.Message);
					return false;
				}
				finally
				{
					foreach (ReportItem ri in _reportList.Items)
						BeforeDesigner(ri._report);
					Update();
					Cursor = Cursors.Default;
				}
			}

            _reportList.SelectedIndex = _reportList.SelectedIndex;

			// true forces the field refresh even if a UI update is in progress.
			UpdateUIFields(true/*overrideUIUpdating*/);

			return true;
		}

		//-----------------------------------------------------------------------------
		private bool DiscardChangesOK()
		{
			// Nothing to lose gives true straight away. Yes saves in place and returns that
			// result, so a failed save also blocks the pending action. No discards the changes and
			// Cancel aborts.
			if (!_dirty)
				return true;

			switch (MessageBox.Show(
				"Would you like to save the changes you made to this file?",
				_szAppName,
				MessageBoxButtons.YesNoCancel,
				MessageBoxIcon.Question))
			{
			case DialogResult.Yes:
				return SaveReport(false);

			case DialogResult.No:
				return true;

			case DialogResult.Cancel:
				return false;

			default:
				Debug.Assert(false, "Unreachable");
				return false;
			}
		}

		#endregion

		#region UI Controls aka rowning

		//-----------------------------------------------------------------------------
		private void ShowStatus()
		{
			ShowStatus(null);
		}

		//-----------------------------------------------------------------------------
		private void ShowStatus(string msg)
		{
			// Design view hides every right-pane status item. Preview shows all of them except the
			// render-error pair, whose visibility is left as it is. A null message keeps the
			// current text.
			if (ReportDesignMode)
			{
				foreach (RibbonItem rbi in sbMain.RightPaneItems)
				{
					rbi.Visible = false;
				}

				if (msg != null)
					rlblStatusBarText.Text = msg;
			}
			else
			{
				foreach (RibbonItem rbi in sbMain.RightPaneItems)
				{
					if (rbi != rbtnRenderError && rbi != rsepRenderError)
						rbi.Visible = true;
				}

				if (msg != null)
					rlblStatusBarText.Text = msg;

				UpdateUIPreviewStatusBar(true);
			}
			sbMain.Refresh();
		}

		#endregion

		#region Helper functions

		//-----------------------------------------------------------------------------
		// generate a unique name based on prefix
		//-----------------------------------------------------------------------------
		internal string GetUniqueFieldName(string prefix)
		{
			// Tries the bare prefix first, then prefix2, prefix3 and so on; "Field1" is never
			// produced. With "Field" taken and "Field2" free, the result is "Field2". A report
			// must be loaded in the designer.
			FieldCollection fieldCollection = _designer.Report.Fields;
			for (int ix = 1; ; ++ix)
			{
				string name = prefix;
				if (ix != 1)
					name += ix.ToString();

				if (!fieldCollection.Contains(name))
					return name;
			}
		}

		//-----------------------------------------------------------------------------
		private bool GetReportDataPresent(IDataObject data)
		{
			if (data == null)
				return false;

			// Reports travel through the clipboard under the custom format _cfReport.Name.
			return data.GetDataPresent(_cfReport.Name);
		}

		//-----------------------------------------------------------------------------
		private IDataObject BuildDataObject()
		{
			ReportItem ri = _reportList.SelectedItem;
			if (ri == null)
				return null;

			// The payload is the selected report's definition string; null when nothing is
			// selected.
			return new DataObject(_cfReport.Name, ri._report.ReportDefinition);
		}

		//-----------------------------------------------------------------------------
		private bool PasteDataObject(IDataObject obj)
		{
			// Data that is not a string under the report format is rejected with false.
			string xml = obj.GetData(_cfReport.Name) as string;
			if (xml == null)
				return false;

			C1Report rpt = new C1Report();
			rpt.ReportDefinition = xml;

			// A paste renames on collision; when _dragSource is set, the name is kept as it is.
			if (!_dragSource)
				EnsureUniqueName(rpt);

			ReportItem ri = new ReportItem(rpt);

			// In an unsorted list the report goes in at the item under the mouse, or at the end
			// when none is there; a sorted list places it itself.
			if (_reportList.Sorting == SortOrder.None)
			{
				Point clientPos = _reportList.PointToClient(Control.MousePosition);
				ListViewItem item = _reportList.GetItemAt(clientPos.X, clientPos.Y);
				int destIndex = (item == null) ? _reportList.Items.Count : item.Index;

				_reportList.Items.Insert(destIndex, ri);
			}
			else
			{
				_reportList.Items.Add(ri);
			}

			_reportList.SelectedIndex = ri.Index;
			_dirty = true;
			UpdateUI();
			// The pasted report joins the shared report array so subreport lookups can find it.
			UpdateReportList();

			return true;
		}

		#endregion

		#region Commands: Report tab

		//-----------------------------------------------------------------------------
        internal bool AddReportBack()
        {
            return true;
        }

        //-------------------------------------------------------------------------------
        private bool IsLanscape()
        {
                
            // The new report dialog defaults to landscape when the first report in the list is
            // landscape.
            if (_reportList != null && _reportList.Items.Count > 0 &&
                ((ReportItem) _reportList.Items[0])._report.Layout.Orientation ==
                OrientationEnum.Landscape)
            {
                return true;
            }
            return false;
        }
        //-----------------------------------------------------------------------------
		internal bool AddReport()
		{
			using (NewReport nr = new NewReport(_mesaApiUi, IsLanscape()))
			{
				// If the form is not shown yet, the dialog is centered on screen instead of over
				// the form.
				if (!Visible)
					nr.StartPosition = FormStartPosition.CenterScreen;

				DialogResult dr = nr.ShowDialog(this);
				// Only Cancel aborts; any other result goes on to add the report.
				if (DialogResult.Cancel == dr)
					return false;

				C1Report report = nr.Report;
				EnsureUniqueName(report);
				report.ReportInfo.Author = Environment.UserName;

				ListViewItem item = _reportList.Items.Add(new ReportItem(report));
				_reportList.SelectedIndex = item.Index;
				ReportDesignMode = true;

				// The hidden sorting fields are added to new reports as well as loaded ones.
				AddSortingFields(report);

				// When the new report is first in the list, _reportInfo is rebuilt from it as a
				// user-defined, private, unprotected report. (int)Tag requires the Tag to hold a
				// boxed int and throws otherwise.
				if (_reportList.SelectedIndex == 0)
				{
					_reportInfo.Name = nr.Report.ReportName;
					_reportInfo.ObjectType = (int)nr.Report.Tag;
					_reportInfo.Section = "User Defined";
					_reportInfo.Description = string.Empty;
					_reportInfo.PreviewID = -1;
					_reportInfo.Canned = false;
					_reportInfo.Public = false;
					_reportInfo.Protected = false;

					// For new reports, we store user Id in CreatedBy, and timestamp in CreationDate
					// This data will never change, even when the report is saved
					// Although, for most operations created by name is used for display
					_reportInfo.CreatedBy = _mesaApiUi.MyInformation.UserId;
					// Creation time is local time, while SaveToServer uses UTC for its subreport
					// timestamp.
					_reportInfo.CreationDate = DateTime.Now;
				}

				_dirty = true;
				UpdateUI();
				UpdateReportList();
				return true;
			}
		}

		//-----------------------------------------------------------------------------
		internal bool DeleteReport()
		{
			return DeleteReport(false /*quiet*/);
		}

		//-----------------------------------------------------------------------------
		internal bool DeleteReport(bool quiet)
		{
			return DeleteReport(_reportList.SelectedItem, quiet);
		}

		//-----------------------------------------------------------------------------
		private void RemoveSubreport(C1Report mainReport, C1Report removedReport)
		{
			// Matching fields are collected first and removed after the loop ends, so the
			// collection is not changed while it is being enumerated. Names are compared after
			// trimming, and every subreport is searched recursively, including those that match.
			List<Field> fieldsToRemove = new List<Field>();
			

			foreach (Field field in mainReport.Fields)
			{
				if (field.Subreport != null)
				{
					if (field.Subreport.ReportName.Trim() == removedReport.ReportName.Trim())
						fieldsToRemove.Add(field);
					
					RemoveSubreport(field.Subreport, removedReport);
				}
			}

			foreach (Field removeField in fieldsToRemove)
			{
				mainReport.Fields.Remove(removeField);
			}
		}

		//-----------------------------------------------------------------------------
		internal bool DeleteReport(ReportItem ri, bool quiet)
		{
			if (ri == null)
				return false;

			if (!quiet && DialogResult.Yes !=
                MessageBox.Show(
                    String.Format("Are you sure you want to delete the '{0}' report?\r\nThis action cannot be undone.", ri.ToString()
                    ),
                    _szAppName,
					MessageBoxButtons.YesNo,
					MessageBoxIcon.Question))
			{
				return false;
			}

			// The old index is kept so the selection stays at the same position, or moves to the
			// new last item; when the list becomes empty this gives -1.
			int selectedIndex = _reportList.SelectedIndex;

			_reportList.Items.Remove(ri);

            if (_reportList.Items.Count > 0)
            {
                // References to the deleted report are stripped from the tree under the first
                // remaining report.
                RemoveSubreport(((ReportItem)_reportList.Items[0])._report, ri._report);
            }

			int rCount = _reportList.Items.Count;
			_reportList.SelectedIndex = (selectedIndex < rCount) ? selectedIndex : rCount - 1;

			_dirty = true;
			UpdateReportList();
			UpdateUI();
			return true;
		}

		//-----------------------------------------------------------------------------
		private bool ReportDesignMode
		{
			get
			{
				return _reportDesignMode;
			}
			set
			{
				// SetDesignMode runs only on a real change, so setting the same mode again does
				// nothing.
				if (value == _reportDesignMode)
					return;

				SetDesignMode(value);
			}
		}

		//-----------------------------------------------------------------------------
		private bool UIUpdating
		{
			// A counter rather than a flag, so nested Begin/End pairs keep UIUpdating true until
			// the outermost End.
			get { return _UIUpdateCounter != 0; }
		}

		#endregion

		#region ISite implementation

		//-----------------------------------------------------------------------------
		IComponent ISite.Component
		{
			get
			{
				// The form acts as its own site component.
				return this;
			}
		}

		//-----------------------------------------------------------------------------
		IContainer ISite.Container
		{
			get
			{
				return components;
			}
		}

		//-----------------------------------------------------------------------------
		bool ISite.DesignMode
		{
			get
			{
				// Always false: the form is sited at run time, not in a designer.
				return false;
			}
		}

		//-----------------------------------------------------------------------------
		string ISite.Name
		{
			get
			{
				return String.Empty;
			}
			// Name is always empty, and assignments are ignored.
			set
			{
			}
		}

		#endregion

		#region IServiceProvider

		//-----------------------------------------------------------------------------
		object IServiceProvider.GetService(Type serviceType)
		{
			// No services are provided; every request returns null.
			return null;
		}

		#endregion

	}
}
