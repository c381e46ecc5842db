using System;

namespace Torlaro
{
    /// <summary>
    /// Utility class for representing a change in a field. It contains the before field value"FieldOldValue" and
    /// the after field value"FieldNewValue".
    /// </summary>
    class FieldChange
    {
        public int ItemType { get; set; }
        public int ChildItemType { get; set; }
        public object OldValue { get; set; }
        public object NewValue { get; set; }

        #region Constructors

        /// <summary>
        /// Constructs FieldChange object
        /// </summary>
        public FieldChange()
            : this( -1 )
        {
        }

        /// <summary>
        /// Constructs FieldChange object
        /// </summary>
        /// <param name="itemType">ItemType of the field that has changed</param>
        public FieldChange( int itemType )
            : this( itemType, -1 )
        {
        }

        /// <summary>
        /// Constructs FieldChange object
        /// </summary>
        /// <param name="itemType">itemType of the field that has changed</param>
        /// <param name="childItemType">ItemChild of the field that has changed</param>
        public FieldChange( int itemType, int childItemType )
        {
            this.ItemType = itemType;
            this.ChildItemType = childItemType;
        }

        #endregion // constructors



        #region public methods

        /// <summary>
        /// Compares the specified object with this FieldChange
        /// </summary>
        /// <param name="obj">Object with which to compare</param>
        /// <returns>True if the objects are the same</returns>
        public override bool Equals( object obj )
        {
            FieldChange fieldChange = obj as FieldChange;

            if ( null == fieldChange )
            {
                return false;
            }

            // A child item type of zero or less acts as a wildcard, so 5:3 equals 5:-1 but not
            // 5:4.
            return this.ItemType == fieldChange.ItemType &&
                   ( this.ChildItemType <= 0 || fieldChange.ChildItemType <= 0 || this.ChildItemType == fieldChange.ChildItemType );
        }
        /// <summary>
        /// Gets a hash code for this object
        /// </summary>
        /// <returns>A hashcode</returns>
        public override int GetHashCode()
        {
            // Uses only the item type, since the child item type may act as a wildcard in Equals.
            return this.ItemType.GetHashCode();
        }
        /// <summary>
        /// Converts the FieldChange to string
        /// </summary>
        /// <returns>The string representation of the FieldChange</returns>
        public override string ToString()
        {
            // The child type shows only when positive, e.g. "12:4", otherwise "12".
            if ( this.ChildItemType > 0 )
            {
                return string.Format( "{0}:{1}", this.ItemType, this.ChildItemType );
            }
            else
            {
                return this.ItemType.ToString();
            }
        }

        #endregion // public methods

    }
}
