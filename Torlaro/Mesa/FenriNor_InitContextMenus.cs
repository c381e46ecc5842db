/*
 * Fills context and toolbar popup menus from the current selection, the schema and the report
 * list. Every menu entry is a tool registered in the shared toolbars manager under a string key,
 * and a popup only lists keys, so each builder either removes an old tool with the same key and
 * adds a new one, or reuses a tool that already exists. The first BuildSubTypeMenu overload works
 * out the object type and current subtype from the selection and hands them to the second, which
 * fills the menu. SearchForButtons walks a popup tree and turns popups that have no children into
 * state buttons.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Infragistics.Win.UltraWinToolbars;
using Infralution.Controls.VirtualTree;

using GartaTec;
using MesaUtilities;
using MesaUI;


namespace Mesa
{
	public partial class FenriNor
	{
		#region Menu Action Handlers

		/// <summary>
		/// With nothing selected, both entries are disabled. With several rows selected, both are
		/// enabled, because the rows may be in mixed states. With one row, only the entry that
		/// flips its current state is enabled. If that single row is not a DataRow, or its type
		/// lookup returns null, both entries keep their earlier state.
		/// </summary>
		internal void EnableSetInactiveMenus()
		{
			TabularVirtualTree tree = ActiveTabularVirtualTree;
			int count = ItemExplorerGetSelectedCount();
			if (count <= 0)
			{
				ToolBaseEnable("mnuContextSetInactive", false);
				ToolBaseEnable("mnuContextSetActive", false);
			}
			else if (count == 1)
			{
				DataRow selRow = tree.SelectedItem as DataRow;
				if (selRow != null)
				{
					Guid objectId = MesaUtilsBase.ParseGuid(selRow["objectid"]);
					NameGuidType typeId = mesaApiUi.MesaObjectGetNameType(objectId);
					if (typeId == null)
						return;

					bool setActiveMenu = !typeId.Inactive;
					ToolBaseEnable("mnuContextSetInactive", setActiveMenu);
					ToolBaseEnable("mnuContextSetActive", !setActiveMenu);
				}
			}
			else
			{
				ToolBaseEnable("mnuContextSetInactive", true);
				ToolBaseEnable("mnuContextSetActive", true);
			}
		}

		/// <summary>
		/// Leaves the sub-type popup enabled, with its default arrow and an empty item list.
		/// </summary>
		internal void EnableSubTypeMenu()
		{
			PopupMenuTool tool;
			if (GetToolPopupMenu("mnuContextSubType", out tool))
			{
				tool.SharedProps.Enabled = true;
				tool.DropDownArrowStyle = DropDownArrowStyle.Default;
				tool.Tools.Clear();
			}
		}

		#endregion

		/// <summary>
		/// Returns false and leaves the menu alone when there is no tool, no logged-in API, or no
		/// report permission. Otherwise it clears the menu and returns true, even when no reports
		/// come back. An objectType of -1 accepts every report. The "MesaUIForm" context uses
		/// different key prefixes so that its tools do not share keys with the other menus in the
		/// same manager.
		/// </summary>
		internal bool BuildPrintSubMenu(int objectType, PopupMenuTool tool, string context, bool showSections)
		{
			if (tool == null || mesaApiUi == null || !mesaApiUi.LoggedIn || !mesaApiUi.HasSecurityRights(UserPermissions.CanUseReports))
				return false;

			tool.Tools.Clear();
			ReportInfo reportInfo = null;
			List<string> sectionNames = new List<string>();
			List<ReportInfo> reportInfoList = new List<ReportInfo>();
			DataSet ds = new DataSet();
			mesaApiUi.ReportingGetReportList(ref ds);
			if (MesaUtilsBase.DSHasTableAndRowCount(ds))
			{
				foreach (DataRow row in ds.Tables[0].Rows)
				{
					reportInfo = new ReportInfo(row);
					if (objectType == -1 || reportInfo.ObjectType == objectType)
					{
						reportInfoList.Add(reportInfo);

						// Sections are kept in the order they are first seen, and duplicates are
						// skipped. "General" reports are placed directly in the top-level menu.
						if (showSections && reportInfo.Section != "General" && !sectionNames.Contains(reportInfo.Section))
						{
							sectionNames.Add(reportInfo.Section);
						}
					}
				}

				// Create an dropdown for each section the reports belong to
				string sectionName;
				foreach (string name in sectionNames)
				{
					if (context == "MesaUIForm")
					{
						sectionName = string.Format("ReportMesaUIForm_Section_{0}", name);
					}
					else
					{
						sectionName = string.Format("Report_Section_{0}", name);
					}

					PopupMenuTool section = new PopupMenuTool(sectionName);
					section.SharedProps.Caption = name;
					// Removing a tool with the same key first lets each rebuild replace the
					// section rather than add a second tool under a key the manager already holds.
					if (tool.ToolbarsManager.Tools.Exists(sectionName))
					{
						tool.ToolbarsManager.Tools.Remove(tool.ToolbarsManager.Tools[sectionName]);
					}
					tool.ToolbarsManager.Tools.Add(section);
					tool.Tools.AddTool(sectionName);
				}

				ToolBase toolBase;
				PopupMenuTool parentTool;
				ButtonTool tempButtonTool;
				foreach (ReportInfo report in reportInfoList)
				{
					if (showSections && report.Section != "General")
					{
						if (context == "MesaUIForm")
						{
							sectionName = string.Format("ReportMesaUIForm_Section_{0}", report.Section);
						}
						else
						{
							sectionName = string.Format("Report_Section_{0}", report.Section);
						}

						if (tool.ToolbarsManager.Tools.Exists(sectionName))
						{
							parentTool = tool.ToolbarsManager.Tools[sectionName] as PopupMenuTool;
						}
						else
						{
							continue;
						}
					}
					else
					{
						parentTool = tool;
					}

					if (context == "MesaUIForm")
					{
						toolBase = new ButtonTool(string.Format("ReportMesaUIForm_ID_{0}", report.ReportID));
					}
					else
					{
						toolBase = new ButtonTool(string.Format("Report_ID_{0}", report.ReportID));
					}

					tempButtonTool = toolBase as ButtonTool;

					// The button's shared tag carries the report together with the context string
					// it was built for.
					ReportInfoContext instance = new ReportInfoContext();
					instance.context = context;
					instance.reportInfo = report;
					tempButtonTool.SharedProps.Tag = instance;

					tempButtonTool.SharedProps.Caption = report.Name;

					if (tool.ToolbarsManager.Tools.Exists(toolBase.Key))
					{
						tool.ToolbarsManager.Tools.Remove(tool.ToolbarsManager.Tools[toolBase.Key]);
					}
					tool.ToolbarsManager.Tools.Add(toolBase);
					parentTool.Tools.AddTool(toolBase.Key);
				}
			}
			return true;
		}

		/// <summary>
		/// The object type comes from the tool's Tag. When that is 0 and rows are selected, the
		/// first selected item supplies both the type and the current subtype. Each selected row is
		/// then checked: a different type resets objectType to 0 and stops the scan, and a
		/// different subtype resets currentSubType to 0, where it stays. For example, selected
		/// subtypes 3, 3, 5 give currentSubType 0.
		/// </summary>
		internal bool BuildSubTypeMenu(PopupMenuTool tool, int subType, string keyPrefix, bool useImages)
		{
			int objectType = MesaUtilsBase.ParseInteger(tool.Tag, 0);
			int currentSubType = 0;

			TabularVirtualTree tree = ActiveTabularVirtualTree;
			if (objectType == 0 && tree.SelectedItems.Count > 0)
			{
				NameGuidType typeId = ItemExplorerGetFirstSelectedNameGuidType();
				if (typeId != null)
				{
					objectType = typeId.Type;
					currentSubType = typeId.SubType;

					foreach (Row treeRow in tree.SelectedRows)
					{
						NameGuidType item = ItemExplorerGetNameGuidType(treeRow);
						if (item != null)
						{
							if (item.Type != objectType)
							{
								objectType = 0;
								break;
							}
							else if (currentSubType > 0 && item.SubType != currentSubType)
							{
								currentSubType = 0;
							}
						}
					}
				}
			}

			return BuildSubTypeMenu(tool, objectType, subType, keyPrefix, currentSubType, useImages);
		}

		/// <summary>
		/// Each subtype of objectType under subType becomes a nested popup if it has subtypes of
		/// its own, and a button otherwise. A negative subType adds none. Keys are keyPrefix_id, so
		/// prefix "mnuSubType" with id 7 gives "mnuSubType_7". Returns true when the menu ends up
		/// with at least one item; otherwise the drop-down arrow is hidden.
		/// </summary>
		internal bool BuildSubTypeMenu(PopupMenuTool tool, int objectType, int subType, string keyPrefix, int currentSubType, bool useImages)
		{
			bool add = false;
			if (tool != null)
			{
				tool.Tools.Clear();

				if (mesaApiUi != null && mesaApiUi.Schema != null)
				{
					List<SchemaSubType> subTypeList = null;
					if (subType >= 0)
						subTypeList = mesaApiUi.Schema.SubTypeArrayGet(objectType, subType);

					if (subTypeList != null && subTypeList.Count > 0)
					{
						ToolBase toolBase = null;
						SchemaSubType schemaSubType = null;
						string key = string.Empty;
						for (int index = 0; index < subTypeList.Count; index++)
						{
							schemaSubType = subTypeList[index] as SchemaSubType;
							if (schemaSubType != null)
							{
								key = string.Format("{0}_{1}", keyPrefix, schemaSubType.Id);

								if (ultraToolbarsManager.Tools.Exists(key))
								{
									ultraToolbarsManager.Tools.Remove(ultraToolbarsManager.Tools[key]);
								}

								if (mesaApiUi.Schema.HasSubTypes(objectType, schemaSubType.Id))
								{
									toolBase = new PopupMenuTool(key);
									(toolBase as PopupMenuTool).DropDownArrowStyle = DropDownArrowStyle.SegmentedStateButton;
								}
								else
								{
									toolBase = new ButtonTool(key);
								}

								toolBase.SharedProps.Caption = schemaSubType.Name;

								// A nested popup built here has objectType in its Tag, and the
								// first overload reads it back through ParseInteger.
								toolBase.Tag = objectType;

								if (useImages)
								{
									toolBase.SharedProps.AppearancesSmall.Appearance.Image = mesaApiUi.ImageManager.GetImage(schemaSubType.Name, ImageSize.Small);
								}
								else if (subType == 0 || tool.SharedProps.AppearancesSmall.Appearance.Image != null)
								{
									if (schemaSubType.Id == currentSubType || mesaApiUi.Schema.IsChildSubType(objectType, schemaSubType.Id, currentSubType))
									{
										toolBase.SharedProps.AppearancesSmall.Appearance.Image = mesaApiUi.ImageManager.GetDefaultImage(ImageSize.Small);
									}
								}

								ultraToolbarsManager.Tools.Add(toolBase);

								tool.Tools.AddTool(key);
							}

						}  // for each subtype
					}
				}

				// At the top level without images, one shared "Clear Class" button is created once
				// and reused. It is placed last and starts a new group.
				if (subType == 0 && tool.Tools.Count > 0 && !useImages)
				{
					if (!ultraToolbarsManager.Tools.Exists("mnuSubType_0"))
					{
						ButtonTool clearTool = new ButtonTool("mnuSubType_0");
						clearTool.SharedProps.Caption = "Clear Class";
						ultraToolbarsManager.Tools.Add(clearTool);
					}
					tool.Tools.AddTool("mnuSubType_0");
					tool.Tools["mnuSubType_0"].InstanceProps.IsFirstInGroup = true;
				}

				if (tool.Tools.Count > 0)
				{
					add = true;
				}
				else
				{
					tool.DropDownArrowStyle = DropDownArrowStyle.None;
				}
			}
			return add;
		}


		/// <summary>
		/// Adds one button for each object type listed under the current permissions. A button is
		/// created only when its key is new, so its caption and image are set only on that first
		/// creation.
		/// </summary>
		internal void BuildNewRelatedMenu()
		{
			PopupMenuTool tool = (PopupMenuTool)ultraToolbarsManager.Tools["mnuContextNewRelated"];
			if (tool == null)
				return;

			NameGuidType parentType = ItemExplorerGetFirstSelectedNameGuidType();
			if (parentType == null)
				return;

			int parentObjectType = parentType.Type;
			if (mesaApiUi == null || !mesaApiUi.LoggedIn || mesaApiUi.Schema == null)
				return;

			List<SchemaObject> objectList = mesaApiUi.Schema.ObjectListGet(ShowModes.CurrentPermissions);
			if (objectList == null)
				return;

			tool.Tools.Clear();

			ButtonTool childTool = null;
			int objectType = 0;
			string key = string.Empty;
			for (int index = 0; index < objectList.Count; index++)
			{
				objectType = objectList[index].Id;

				key = string.Format("mnuContextNewRelated_{0}", objectType);
				if (!ultraToolbarsManager.Tools.Exists(key))
				{
					childTool = new ButtonTool(key);
					childTool.SharedProps.Caption = mesaApiUi.Schema.ObjectSingularNameGet(objectType);
					childTool.SharedProps.AppearancesSmall.Appearance.Image = mesaApiUi.ImageManager.GetImage(objectType, ImageSize.Small);
					ultraToolbarsManager.Tools.Add(childTool);
				}

				tool.Tools.AddTool(key);
			}

		}


		#region Search Menu

		/// <summary>
		/// Recursive. A popup with no children is swapped in the manager for a state button with
		/// the same key, caption, tag and checked state. A popup with children saves its child keys
		/// first and converts each child; every child must be a PopupMenuTool, as the cast
		/// requires. It then clears its list and adds the same keys back in their original order,
		/// so the list points at the tools now registered under those keys.
		/// </summary>
		internal void SearchForButtons(Infragistics.Win.UltraWinToolbars.PopupMenuTool popupTool)
		{
			if (popupTool.Tools.Count == 0)
			{
				string key = popupTool.Key;
				string caption = popupTool.SharedProps.Caption;
				object tag = popupTool.Tag;
				bool check = popupTool.Checked;
				Infragistics.Win.UltraWinToolbars.StateButtonTool stateTool = new Infragistics.Win.UltraWinToolbars.StateButtonTool(key);
				ultraToolbarsManager.Tools.Remove(ultraToolbarsManager.Tools[key]);
				ultraToolbarsManager.Tools.Add(stateTool);
				stateTool.SharedProps.Caption = caption;
				stateTool.Tag = tag;
				stateTool.Checked = check;
				stateTool.MenuDisplayStyle = Infragistics.Win.UltraWinToolbars.StateButtonMenuDisplayStyle.DisplayToolImage;
			}
			else
			{
				string[] stringArray = new string[popupTool.Tools.Count];
				for (int index = 0; index < popupTool.Tools.Count; index++)
				{
					stringArray[index] = popupTool.Tools[index].Key;
				}

				for (int index = popupTool.Tools.Count - 1; index >= 0; index--)
				{
					SearchForButtons((Infragistics.Win.UltraWinToolbars.PopupMenuTool)popupTool.Tools[index]);
				}

				popupTool.Tools.Clear();
				popupTool.Tools.AddToolRange(stringArray);
			}
		}

		#endregion
	}
}
