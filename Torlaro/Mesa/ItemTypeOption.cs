namespace Mesa
{
    /// <summary>
    /// One object type offered as a related tab: its type, its position, and whether it is shown.
    /// </summary>
    public class ItemTypeOption
    {
        public ItemTypeOption(int objectType, int position, bool isChecked)
        {
            ObjectType = objectType;
            Position = position;
            Checked = isChecked;
        }

        public int ObjectType { get; set; }
        public int Position { get; set; }
        public bool Checked { get; set; }
    }
}
