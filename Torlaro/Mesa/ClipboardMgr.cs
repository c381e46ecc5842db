using System;
using System.Collections.Generic;
using System.Linq;
using Infragistics.Win.UltraWinToolbars;
using Infragistics.Win.UltraWinListView;
using System.Windows.Forms;
using MesaUtilities;
using Infralution.Controls.VirtualTree;

namespace Mesa
{
  /// <summary>
  /// Manages the UI nature of the Clipboard and the pasting of the data
  /// </summary>
  public class ClipboardMgr
  {
    private FenriNor mainForm = null;
    /// <summary>
    /// Items that are pasted from the clipboard
    /// </summary>
    private LookupData CurrentItem = null;

    /// <summary>
    /// The clipboard items owned by the mgr
    /// They can be pasted via the Paste As Link menu
    /// or Drag-and-Drop
    /// </summary>
    private List<LookupData> ClipBoard_Items = new List<LookupData>();


    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="mainForm"></param>
    public ClipboardMgr(FenriNor mainForm)
    {
      this.mainForm = mainForm;
    }


    /// <summary>
    /// Paste the current clipboard item as a link on double click
    /// </summary>
    internal void Clipboard_UI_EventHandler_DoubleClick (object sender, EventArgs e) 
    {
      Clipboard_PasteAsLink();
    }

    /// <summary>
    /// An empty selection leaves CurrentItem unchanged, so the last chosen entry stays the paste
    /// target.
    /// </summary>
    public void Clipboard_UI_EventHandler_ItemSelectionChanged (object sender, ItemSelectionChangedEventArgs e)
    {
      string currentSelectedGuid = string.Empty;
      if (e.SelectedItems.First != null)
      {
        currentSelectedGuid = e.SelectedItems.First.Key;
        Clipboard_SelectByGuid(currentSelectedGuid);
      }
    }

    /// <summary>
    /// Set the current item to the one that the user has selected in the 
    /// selection box
    /// </summary>
    /// <param name="LookUpDataID"></param>
    private void Clipboard_SelectByGuid(string LookUpDataID)
    {
      foreach (LookupData lookupData in ClipBoard_Items)
      {
        if (lookupData != null)
        {
          // Keys are compared as strings because the list tiles store LookupDataId.ToString() as
          // their Key. The first match wins.
          if (lookupData.LookupDataId.ToString() == LookUpDataID)
          {
            CurrentItem = lookupData;
            break;
          }
        }
      }
    }

    /// <summary>
    /// TRUE if the clipboard contains an item
    /// </summary>
    public bool Clipboard_HasItem
    {
      get
      {
        if (CurrentItem != null)
          return true;
        else
          return false;
      }
    }
    /// <summary>
    /// Add a new item to the clipboard
    /// </summary>
    /// <param name="item"></param>
    public void Clipboard_AddItem(LookupData item)
    {
      if (item == null)
        return;

      Clipboard_Items_Add(item);
      EventHandler_OnItemAdded(item);
    }

    public void Clipboard_Clear()
    {
      // Clearing CurrentItem as well makes Clipboard_HasItem false until the next add.
      ClipBoard_Items.Clear();
      CurrentItem = null;
      EventHandler_OnClearAllItems();
    }

    /// <summary>
    /// Clip board has items to paste
    /// Can occur on paste or during a drag-drop
    /// </summary>
    public void Clipboard_PasteAsLink()
    {
      // The active tabular tree must be a VirtualTree, or this cast throws.
      VirtualTree vt = (VirtualTree)mainForm.ActiveTabularVirtualTree;

      if (vt.SelectedRows.Count == 0)
        return;

      Clipboard_PasteToOneItemAsLink();
    }

    /// <summary>
    /// Clipboard close 
    /// via context menu, for example
    /// </summary>
    public void ClipboardUI_Close()
    {
      Infragistics.Win.UltraWinToolbars.UltraToolbar clipboardToolBar = mainForm.GetToolBar("Clipboard");

      if (clipboardToolBar != null)
        clipboardToolBar.Visible = false;
    }

    /// <summary>
    /// Toggle the clipboard visibility
    /// </summary>
    public void ClipboardUI_Toggle()
    {
      Infragistics.Win.UltraWinToolbars.UltraToolbar clipboardToolBar = mainForm.GetToolBar("Clipboard");
      if (clipboardToolBar != null)
      {
        clipboardToolBar.Visible = !clipboardToolBar.Visible;
      }
    }

    private void Clipboard_Items_Add(LookupData item)
    {
      ClipBoard_Items.Add(item);
    }

    /// <summary>
    /// Get the item currently stored in the 
    /// clipboard
    /// </summary>
    /// <returns></returns>
    private LookupData ClipBoard_Items_GetCurrent()
    {
      // With no current item, an empty LookupData is returned. Its Count is 0, so the paste stops
      // at the count check below.
      if (CurrentItem != null)
        return CurrentItem;
      else
        return new LookupData();
    }



    private void Clipboard_OnLink()
    {
      VirtualTree vt = (VirtualTree)mainForm.ActiveTabularVirtualTree;
      foreach (Row row in vt.SelectedRows)
      {
        if (!row.Expanded)
          row.Expand();
        row.UpdateChildren(true, false);
      }
    }





    private void Clipboard_PasteToOneItemAsLink()
    {

      LookupData lookupData = ClipBoard_Items_GetCurrent();
      if (lookupData == null)
        return;

      if (lookupData.Count == 0)
        return;

      string itemsToBeRelatedIds = mainForm.ItemExplorerGetSelectedObjectListAsGuids();
      string clipboardGuidList = string.Empty;
      // All entries of the current item, from index 0 to Count, go in as one comma-separated guid
      // list.
      lookupData.GetDelimitedGuids(0, lookupData.Count, ",", ref clipboardGuidList);

      // Every selected explorer object is related to every clipboard guid.
      mainForm.mesaApiUi.MesaObjectRelateManyToMany(itemsToBeRelatedIds, clipboardGuidList, true);
      // Expanding and refreshing the selected rows makes the new links show under them.
      Clipboard_OnLink();
    }
    





    /// <summary>
    /// Clipboard has a new item
    /// </summary>
    /// <param name="lookupData"></param>
    private void Clipboard_UI_AddItem(MesaUtilities.LookupData lookupData)
    {
      int count = lookupData.Count;

      // An empty entry adds no tile.
      if (count == 0)
        return;
      // Single
      if (count == 1)
        Clipboard_UI_AddItem_One(lookupData);
      // Multiple
      else if (count > 1)
        Clipboard_UI_AddMulitpleItems(lookupData);
    }

    private void Clipboard_UI_AddMulitpleItems(MesaUtilities.LookupData lookupData)
    {
      UltraListView clipboardUI = mainForm.Clipboard;

      NameGuidType item = null;

      int count = lookupData.Count;

      if (count == 0)
        return;

      item = lookupData.Get(0);
      if (item == null)
        return;

      clipboardUI.ViewSettingsTiles.ImageList = mainForm.mesaApiUi.ImageManager.GetImageList(ImageSize.Medium);
      UltraListViewItem gridItem = new UltraListViewItem();
      int imageIndex = mainForm.mesaApiUi.ImageManager.GetImageIndex(item.Type, ImageSize.Medium);

      // The tile shows the first name and the count of the others. For example, "Alpha" with Count
      // 3 gives "Alpha ( + 2 items)".
      gridItem.Value = ((string)item.Name) + " ( + " + (count - 1).ToString() + " items)";
      // Single and multiple tiles use the same key form, so Clipboard_SelectByGuid can map either
      // back to its entry.
      gridItem.Key = lookupData.LookupDataId.ToString();
      gridItem.Appearance.Image = imageIndex;
      gridItem.Visible = true;

      // Inserting at index 0 puts the newest entry first.
      clipboardUI.Items.Insert(0, gridItem);
    }


    /// <summary>
    /// Add a new clipboard item
    /// </summary>
    /// <param name="lookupData"></param>
    private void Clipboard_UI_AddItem_One(MesaUtilities.LookupData lookupData)
    {
      UltraListView clipboardUI = mainForm.Clipboard;

      NameGuidType item = null;

      // Walking backwards while inserting at index 0 keeps the tiles in the same order as
      // lookupData.
      for (int x = lookupData.Count - 1; x >= 0; x--)
      {
        item = lookupData[x];
        if (item != null)
        {
          // The medium image list is set before taking an index, so the index refers to that list.
          clipboardUI.ViewSettingsTiles.ImageList = mainForm.mesaApiUi.ImageManager.GetImageList(ImageSize.Medium);
          int imageIndex = mainForm.mesaApiUi.ImageManager.GetImageIndex(item.Type, ImageSize.Medium);

          UltraListViewItem gridItem = new UltraListViewItem();
          gridItem.Key = lookupData.LookupDataId.ToString();
          gridItem.Value = item.ToString();
          gridItem.Appearance.Image = imageIndex;
          gridItem.Visible = true;

          clipboardUI.Items.Insert(0, gridItem);
        }
      }

    }

    private void Clipboard_UI_Clear()
    {
      mainForm.Clipboard.Items.Clear();
    }




    private void EventHandler_OnClearAllItems()
    {
      Clipboard_UI_Clear();
      mainForm.ToolBaseEnable("Paste", false);
    }

    private void EventHandler_OnItemAdded (LookupData item)
    {
      // The new item becomes the paste target whatever was selected before. The old selection is
      // cleared so the list doesn't show a different item as chosen.
      Clipboard_UI_ClearSelected();
      CurrentItem = item;

      Clipboard_UI_AddItem(item);

      // Enable the context menu which pastes it as a link
      mainForm.ToolBaseEnable("Paste", true);
    }

    private void Clipboard_UI_ClearSelected()
    {
      mainForm.Clipboard.SelectedItems.Clear();
    }

    /// <summary>
    /// Copies to the Windows Clipboard 
    /// </summary>
    /// <param name="items"></param>
    void WindowsClipboard_CopyTo(LookupData items)
    {
      System.Windows.Forms.Clipboard.SetText("TBA");
    }

  }
}
