/*
 * Describes an object type by number, display name and image; equality and hashing use only
 * ObjectType, so Name and Image are ignored.
 */
using System;
using System.Drawing;

namespace Mesa
{
    public class LinkedTypeInfo : IEquatable<LinkedTypeInfo>
    {
        public int ObjectType;
        public string Name;
        public Image Image;

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Matches Equals, so hashed collections merge entries sharing a type number.
        /// </summary>
        public override int GetHashCode()
        {
            return ObjectType.GetHashCode();
        }

        public override bool Equals(Object obj)
        {
            // Any other type becomes null through the cast, so the result is false.
            return Equals(obj as LinkedTypeInfo);
        }

        public bool Equals(LinkedTypeInfo compareTo)
        {
            if (compareTo == null)
                return false;

            return compareTo.ObjectType == ObjectType;
        }
    }
}
