using System.Collections.Generic;
using System.Drawing;

namespace CBPresenter
{
    /// <summary>
    /// One item type of the picker: its name, small image and type id.
    /// </summary>
    public class ObjectTypeInfo
    {
        public string Name { get; set; }
        public Image Image { get; set; }
        public int ObjectType { get; set; }

        /// <summary>
        /// The name, as the lists that hold the info itself (the copy map's type lists) show it.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// The view the object type picker presenter fills.
    /// </summary>
    public interface IObjectTypePickerView
    {
        /// <summary>
        /// Shows the types; selectedObjectType is selected when listed (-1 selects none).
        /// </summary>
        void LoadObjectTypes(List<ObjectTypeInfo> objectTypes, int selectedObjectType);
    }
}
