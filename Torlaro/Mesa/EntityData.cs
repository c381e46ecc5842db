/*
 * Carries the field values of one object, identified by an integer type and a Guid, in
 * serializable form. FieldData is an immutable pair of a field id and a value. The list is created
 * with the object and has no setter, so callers fill it through ArrayFieldData, which returns that
 * same list.
 */
using System;
using System.Collections;

namespace Mesa
{
    /// <summary>
    /// Holds the field data of a single object.
    /// </summary>
    [Serializable]
    public class EntityData
    {
        private int _objectType;
        private Guid _objectID;
        /// <summary>
        /// Untyped, so nothing checks that entries are FieldData. For the object to serialize,
        /// every entry must itself be serializable.
        /// </summary>
        private ArrayList _arrayFieldData = new ArrayList();

        public EntityData(int objectType, Guid objectID)
        {
            _objectType = objectType;
            _objectID = objectID;
        }

        public int ObjectType
        {
            get { return _objectType; }
        }

        public Guid ObjectID
        {
            get { return _objectID; }
        }

        public ArrayList ArrayFieldData
        {
            get { return _arrayFieldData; }
        }
    }

    /// <summary>
    /// A field id and its value.
    /// </summary>
    [Serializable]
    public struct FieldData
    {
        private string _fieldID;
        private object _value;

        /// <summary>
        /// Both fields are set only here, so a FieldData never changes after construction. A
        /// default(FieldData) has a null id and a null value.
        /// </summary>
        public FieldData(string fieldID, object value)
        {
            _fieldID = fieldID;
            _value = value;
        }

        public string FieldID
        {
            get { return _fieldID; }
        }

        public object Value
        {
            get { return _value; }
        }
    }
}
