using System.Collections;
using System.Windows.Forms;

namespace DormeNo
{
    /// <summary>
    /// Keeps, for each line of a checked list of Outlook folders, the folder's "EntryID,StoreID".
    /// </summary>
    public class HashedCheckListBox
    {
        private readonly Hashtable entries = new Hashtable();

        /// <summary>
        /// Adds the folder name as a line of the list and keeps its ids under the line's position.
        /// </summary>
        public void SetValues(CheckedListBox list, string entryIdStoreId, int position, string name)
        {
            list.Items.Add(name);
            entries[position] = entryIdStoreId;
        }

        public string GetEntryId(CheckedListBox list, int position)
        {
            return Part(position, 0);
        }

        public string GetStoreId(CheckedListBox list, int position)
        {
            return Part(position, 1);
        }

        public void ClearList(CheckedListBox list)
        {
            list.Items.Clear();
            entries.Clear();
        }

        private string Part(int position, int index)
        {
            string value = entries[position] as string;
            if (value == null)
                return string.Empty;
            string[] parts = value.Split(',');
            return parts.Length > index ? parts[index] : string.Empty;
        }
    }
}
