using System;

namespace MesaUtilities
{
    /// <summary>
    /// Track the changes to a NameGuidType
    /// </summary>
    public class NameGuidTypeChange
    {
        /// <summary>
        /// Create with just the NameGuidType, which will create copy of type
        /// </summary>
        /// <param name="nameGuidType">NameGuidType to base change upon (copied internally)</param>
        public NameGuidTypeChange(NameGuidType nameGuidType)
        {
            // With null input NameType stays null, and Update then never applies anything.
            if (nameGuidType != null)
                NameType = new NameGuidType(nameGuidType);
        }

        /// <summary>
        /// Create with just the NameGuidType, which will create copy of type, and the changes it represents
        /// </summary>
        /// <param name="nameGuidType">NameGuidType to base change upon (copied internally)</param>
        /// <param name="changes">Changes to track</param>
        public NameGuidTypeChange(NameGuidType nameGuidType, NameGuidTypeChanges changes)
        {
            if (nameGuidType != null)
                NameType = new NameGuidType(nameGuidType);

            // Changes are recorded even when the item is null, although Update will then ignore
            // them.
            SetChanged(changes);
        }

        /// <summary>
        /// Create a NameGuidTypeChange object with two instances of a NameGuidType, the original and the changed and the type of changes
        /// </summary>
        /// <param name="nameTypeOriginal">NameGuidType as it was in the source</param>
        /// <param name="nameTypeChanged">NameGuidType as it has become after changed in the tree</param>
        public NameGuidTypeChange(NameGuidType nameTypeOriginal, NameGuidType nameTypeChanged)
        {
            // Base object upon one with changes (most up-to-date)
            if (nameTypeChanged != null)
                NameType = new NameGuidType(nameTypeChanged);

            // Calculate what has changed

            if (nameTypeChanged.Name != nameTypeOriginal.Name)
                SetChanged(NameGuidTypeChanges.NameChanged);

            // Only name, sub type and inactive state are compared; type and GUID differences are
            // never recorded. A null original or changed item throws here, because the null check
            // above covers only the copy.
            if (nameTypeChanged.SubType != nameTypeOriginal.SubType)
                SetChanged(NameGuidTypeChanges.SubtypeChanged);

            if (nameTypeChanged.Inactive != nameTypeOriginal.Inactive)
                SetChanged(NameGuidTypeChanges.InactiveChanged);
        }

        /// <summary>
        /// Update supplied object with these changes
        /// </summary>
        /// <param name="nameTypeToUpdate">Object to update, a copy of the one used in the constructor</param>
        /// <returns></returns>
        public bool Update(ref NameGuidType nameTypeToUpdate)
        {
            bool modified = false;

            // Changes apply only to an item with the same GUID; a mismatch leaves it untouched and
            // returns false.
            if ((NameType != null) && (nameTypeToUpdate != null) && (nameTypeToUpdate.GuidId == NameType.GuidId))
            {
                if (HasChanged(NameGuidTypeChanges.InactiveChanged)) { nameTypeToUpdate.Inactive = NameType.Inactive; modified = true; }
                if (HasChanged(NameGuidTypeChanges.NameChanged)) { nameTypeToUpdate.Name = NameType.Name; modified = true; }
                if (HasChanged(NameGuidTypeChanges.SubtypeChanged)) { nameTypeToUpdate.SubType = NameType.SubType; modified = true; }
            }

            return modified;
        }

        /// <summary>
        /// Set new changes
        /// </summary>
        /// <param name="nameGuidTypeChanges">changes to remember</param>
        public void SetChanged(NameGuidTypeChanges nameGuidTypeChanges)
        {
            // Flags accumulate by OR, so a change once set is never cleared by this method.
            Changes |= (int)nameGuidTypeChanges;
        }

        /// <summary>
        /// Have any of the supplied changes changed
        /// </summary>
        /// <param name="nameGuidTypeChanges">Changes (bit-mask combinations) to check</param>
        /// <returns>true, if any of the represented changes present</returns>
        public bool HasChanged(NameGuidTypeChanges nameGuidTypeChanges)
        {
            // None, or any mask with no bits in common with Changes, returns false.
            return ((Changes & (int)nameGuidTypeChanges) != 0x00);
        }

        /// <summary>
        /// Have any of the supplied changes changed
        /// </summary>
        /// <param name="changes">Changes (bit-mask combinations) to check</param>
        /// <returns>true, if any of the supplied changes were valid and occurred</returns>
        public bool HasAnyChanged(params NameGuidTypeChanges[] changes)
        {
            // A null array counts as changed, while an empty array combines to None and returns
            // false.
            bool hasAnyChanged = true;
            if (changes != null)
            {
                NameGuidTypeChanges change = NameGuidTypeChanges.None;
                for (int i = 0; i < changes.Length; i++)
                    change |= changes[i];

                // The flags are combined into one mask, so this is true if any single one is
                // present.
                hasAnyChanged = HasChanged(change);
            }

            return hasAnyChanged;
        }

        /// <summary>
        /// Have all of the supplied changes changed
        /// </summary>
        /// <param name="changes">Changes (bit-mask combinations) to check</param>
        /// <returns>true, only if all of the supplied changes were valid and occurred</returns>
        public bool HasAllChanged(params NameGuidTypeChanges[] changes)
        {
            // Both a null array and an empty array return true, because nothing has to be checked.
            bool hasAnyChanged = true;
            if (changes != null)
                for (int i = 0; i < changes.Length; i++)
                {
                    // Each entry is tested separately, so an entry that is itself a combined mask
                    // needs only one of its bits to pass.
                    hasAnyChanged = HasChanged(changes[i]);
                    if (!hasAnyChanged)
                        return hasAnyChanged;
                }

            return hasAnyChanged;
        }

        /// <summary>
        /// Bit-mask of NameGuidTypeChanges
        /// </summary>
        public int Changes;

        /// <summary>
        /// Object the change refers to.
        /// </summary>
        public NameGuidType NameType;
    }
}
