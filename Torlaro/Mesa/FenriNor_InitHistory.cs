/*
 * Drives back, forward and recent navigation from the history object, which holds the visited
 * objects and a position index. Entries before the position make up the back list, and entries
 * after it make up the forward list. The ribbon versions fill gallery items and skip entries whose
 * type is missing from the schema. BuildBackMenu instead reuses a fixed pool of buttons and hides
 * the ones it does not need. Opening or choosing an object updates the history and then refreshes
 * which buttons are enabled.
 */
using System;

using Infragistics.Win.UltraWinToolbars;

using MesaUtilities;
using MesaUI;
using CBViews;

namespace Mesa
{
	public partial class FenriNor
	{
		#region history
		internal void EnableHistoryButtons()
		{
			ToolBaseEnable("mnuNavigateRecent_RB", (mesaMruHistory.LookupDataMru.Count > 0));
			ToolBaseEnable("mnuNavigateForward_RB", mesaMruHistory.NextAllowed());
			ToolBaseEnable("mnuNavigateBack_RB", mesaMruHistory.BackAllowed());
		}

		/// <summary>
		/// Acts only on ViewHistorySelection events whose data is a valid NameGuidType.
		/// </summary>
		internal void mesaMruHistory_SelectedObject(object sender, EventArgs e)
		{
			if (e is MesaWorkEventArgs)
			{
				MesaWorkEventArgs wea = e as MesaWorkEventArgs;
				if (wea != null && wea.Data != null && wea.WorkType == MesaWorkType.ViewHistorySelection)
				{
					NameGuidType selectedObject = wea.Data as NameGuidType;
					if (selectedObject != null && selectedObject.IsValid())
					{
						LookupData lookupData = new LookupData();
						lookupData.PopulateWithSingleObject(selectedObject);
						bool detailSelectedItem = true;
						FenriNorListDirection viewDetailSource = new FenriNorListDirection(ListDirection.History, detailSelectedItem, lookupData);
						viewDetailSource.LookupDataToList.ShowIndex = 0;

						_viewSychGotoHistory = true;
						this.OpenMesaObjectWithNameType(selectedObject);
						EnableHistoryButtons();
					}
				}
			}
		}

		public void ReloadHistory()
		{
			ItemExplorer.ReloadHistory();
		}

		#endregion
		internal void BackGo()
		{
			mesaMruHistory.BackGo();
		}

		internal void NextGo()
		{
			mesaMruHistory.NextGo();
		}

		internal void AddOpenedMesaObjToMRU(NameGuidType nameType)
		{
			mesaMruHistory.AddHistory(nameType);
			EnableHistoryButtons();
		}

		#region Back Menus
		/// <summary>
		/// Lists entries before the position, nearest first: position 3 gives entries 2, 1 and 0.
		/// Item keys use the history index, not the place in the menu. Images are looked up by the
		/// object's Id, whereas BuildBackMenu looks them up by type.
		/// </summary>
		internal void BuildBackMenu_RB()
		{
			if (!ValidAPI || !mesaApiUi.LoggedIn || mesaMruHistory.LookupDataHistory.Count == 0)
				return;

			PopupGalleryTool popupTool = ultraToolbarsManager.Tools["mnuNavigateBack_RB"] as PopupGalleryTool;
			popupTool.Items.Clear();
			string key = string.Empty;

			NameGuidType objectNameId = null;
			// the current object is definitely the first item of the  history stack list on the main Ribbon Bar
			for (int procNum = mesaMruHistory.LookupDataHistory.PositionIndex - 1; procNum >= 0; procNum--)
			{
				objectNameId = mesaMruHistory.LookupDataHistory.Get(procNum);

				if (objectNameId != null && mesaApiUi.Schema.ObjectExists(objectNameId.Type))
				{
					key = String.Format("mnuNavigateBack_RB{0}", procNum);
					popupTool.Items.Add(new GalleryToolItem(key));
					GalleryToolItem item = popupTool.Items[key];

					item.Title = objectNameId.Name;
					item.Tag = objectNameId;

					// get the image for this object type
					item.Settings.Appearance.Image = mesaApiUi.ImageManager.GetImage(objectNameId.Id, ImageSize.Small, true);
				}
			}
		}


		/// <summary>
		/// Makes sure the popup lists MaxHistoryItems pooled buttons, mnuBack_0 upward, and
		/// rebuilds that list only when it is short. Back entries then fill the buttons nearest
		/// first, and the remaining buttons are hidden. For example, with 10 buttons and position
		/// 3, buttons 0 to 2 show entries 2, 1 and 0, and buttons 3 to 9 are hidden. Without a
		/// valid API, every button is hidden.
		/// </summary>
		internal void BuildBackMenu()
		{
			PopupMenuTool popupTool = ultraToolbarsManager.Tools["mnuNavigateBack"] as PopupMenuTool;
			int toolIndex = 0;
			if (popupTool.Tools.Count < mesaMruHistory.MaxHistoryItems)
			{
				popupTool.Tools.Clear();
				ButtonTool newToolBase = null;
				string key = string.Empty;
				for (int procNum = 0; procNum < mesaMruHistory.MaxHistoryItems; procNum++)
				{
					key = string.Format("mnuBack_{0}", procNum);
					if (!ultraToolbarsManager.Tools.Exists(key))
					{
						newToolBase = new ButtonTool(key);
						ultraToolbarsManager.Tools.Add(newToolBase);
					}
					popupTool.Tools.AddTool(key);
				}
			}

			if (ValidAPI)
			{
				if (ultraToolbarsManager.ImageListSmall == null)
				{
					ultraToolbarsManager.ImageListSmall = mesaApiUi.ImageManager.GetImageList(ImageSize.Small);
				}
				ButtonTool tempTool = null;

				NameGuidType objectNameId = null;
				// the current object is definitely the first item of the  history stack list on the main Ribbon Bar
				int historyIndex = (this.mesaMruHistory.LookupDataHistory.PositionIndex);
				for (int procNum = historyIndex - 1; procNum > -1; procNum--)
				{
					objectNameId = this.mesaMruHistory.LookupDataHistory.Get(procNum);
					if (objectNameId != null)
					{

						// Each non-null entry takes the next pooled button, so the entries before
						// the position have to fit within MaxHistoryItems.
						tempTool = ultraToolbarsManager.Tools[popupTool.Tools[toolIndex].Key] as ButtonTool;
						tempTool.SharedProps.Visible = true;
						tempTool.SharedProps.Caption = objectNameId.Name;
						tempTool.SharedProps.AppearancesSmall.Appearance.Image = mesaApiUi.ImageManager.GetImage(objectNameId.Type, ImageSize.Small);

						tempTool.SharedProps.Tag = objectNameId;
						toolIndex++;
					}
				}
			}

			for (int procNum = toolIndex; procNum < popupTool.Tools.Count; procNum++)
			{
				popupTool.Tools[procNum].SharedProps.Visible = false;
			}
		}

		#endregion

		#region Forward Menus
		/// <summary>
		/// Lists the entries after the position in list order: with 5 entries and position 2,
		/// entries 3 and 4 appear. When the position is the last entry, the gallery stays empty.
		/// </summary>
		internal void BuildForwardMenu_RB()
		{
			if (!ValidAPI || !mesaApiUi.LoggedIn || mesaMruHistory.LookupDataHistory.Count == 0)
				return;

			PopupGalleryTool popupTool = ultraToolbarsManager.Tools["mnuNavigateForward_RB"] as PopupGalleryTool;
			popupTool.Items.Clear();
			string key = string.Empty;

			NameGuidType objectNameId = null;
			GalleryToolItem tempTool = null;
			// the current object is definitely the last item of the forward history stack list on the main Ribbon Bar
			int historyIndex = (this.mesaMruHistory.LookupDataHistory.PositionIndex + 1);
			if ((historyIndex < this.mesaMruHistory.LookupDataHistory.Count) && (historyIndex > -1))
			{
				for (int procNum = historyIndex; procNum < this.mesaMruHistory.LookupDataHistory.Count; procNum++)
				{
					objectNameId = this.mesaMruHistory.LookupDataHistory.Get(procNum);

					if (objectNameId != null && mesaApiUi.Schema.ObjectExists(objectNameId.Type))
					{
						tempTool = new GalleryToolItem(String.Format("mnuNavigateForward_RB{0}", procNum));
						popupTool.Items.Add(tempTool);

						tempTool.Title = objectNameId.Name;
						tempTool.Tag = objectNameId;

						// get the image for this object type
						tempTool.Settings.Appearance.Image = mesaApiUi.ImageManager.GetImage(objectNameId.Id, ImageSize.Small, true);
					}
				}
			}
		}

		#endregion
	}
}
