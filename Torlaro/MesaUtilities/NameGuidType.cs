using System;
using System.Diagnostics;
using System.IO;
using System.Xml;

namespace MesaUtilities
{
    /// <summary>
    /// Name and GUID information
    /// </summary>
    [Serializable()]
    public class NameGuidType : IComparable
    {
        private string name = String.Empty;
        private Guid guidId = Guid.Empty;
        private Guid guidIdParent = Guid.Empty;
        private int type = 0;
        private int subType = 0;
        private bool inactive = false;

        /// <summary>
        /// Default constructor
        /// </summary>
        [DebuggerStepThrough]
        public NameGuidType() : base() { }

        /// <summary>
        /// Copy from other object, or empty if null passed in
        /// </summary>
        /// <param name="nameType"></param>
        public NameGuidType(NameGuidType nameType)
        {
            // Null yields a default instance rather than an exception, so callers can copy a
            // possibly missing item without a check.
            if (nameType != null)
                CopyFrom(nameType);
            else
                Clear();
        }

        /// <summary>
        /// Constructor with name and type, GUID is left empty
        /// </summary>
        /// <param name="objName"></param>
        /// <param name="typeToSet"></param>
        public NameGuidType(string objName, int typeToSet)
        {
            // Sub type and inactive keep their field defaults of 0 and false, and the parent GUID
            // stays empty.
            name = objName;
            guidId = Guid.Empty;
            type = typeToSet;
        }

        /// <summary>
        /// Constructor with name, GUID and type
        /// </summary>
        /// <param name="objName"></param>
        /// <param name="guidIdNew"></param>
        /// <param name="typeToSet"></param>
        public NameGuidType(string objName, Guid guidIdNew, int typeToSet)
        {
            name = objName;
            guidId = guidIdNew;
            type = typeToSet;
        }

        /// <summary>
        /// Constructor with name, GUID, type and sub type
        /// </summary>
        /// <param name="objName"></param>
        /// <param name="guidIdToSet"></param>
        /// <param name="typeToSet"></param>
        /// <param name="subTypeToSet"></param>
        public NameGuidType(string objName, Guid guidIdToSet, int typeToSet, int subTypeToSet)
        {
            name = objName;
            guidId = guidIdToSet;
            type = typeToSet;
            subType = subTypeToSet;
        }

        /// <summary>
        /// Constructor with name, GUID, type, sub type and inactive state
        /// </summary>
        /// <param name="objName"></param>
        /// <param name="guidIdToSet"></param>
        /// <param name="typeToSet"></param>
        /// <param name="subTypeToSet"></param>
        /// <param name="inactive"></param>
        public NameGuidType(string objName, Guid guidIdToSet, int typeToSet, int subTypeToSet, bool inactive)
        {
            name = objName;
            guidId = guidIdToSet;
            type = typeToSet;
            subType = subTypeToSet;
            this.inactive = inactive;
        }

        /// <summary>
        /// Is this type valid (a valid state of all properties)
        /// </summary>
        /// <returns>true if valid</returns>
        [DebuggerStepThrough]
        public bool IsValid()
        {
            // Both a positive type and a non-empty GUID are required; a name alone never makes an
            // item valid, and a type of 0 or below is always invalid.
            return (type > 0) && (Guid.Empty != guidId);
        }

        /// <summary>
        /// Redundant because of the fact we use three fields to denote uniqueness but need to handle single-field sorting and data key retrieval
        /// for UI components designed to only work with one key
        /// </summary>
        public int Id
        {
            // This exposes the type, not the GUID, so two items of the same type share an Id even
            // though Equals treats them as different.
            [DebuggerStepThrough]
            get { return type; }
        }

        /// <summary>
        /// Name from GUID and type
        /// </summary>
        public string Name
        {
            [DebuggerStepThrough]
            get { return name; }
            set
            {
                if (name != value)
                    name = value;
            }
        }

        /// <summary>
        /// Object type from GUID and type
        /// </summary>
        public int Type
        {
            [DebuggerStepThrough]
            get { return type; }
            set { type = value; }
        }

        /// <summary>
        /// Object sub type
        /// </summary>
        public int SubType
        {
            [DebuggerStepThrough]
            get { return subType; }
            set { subType = value; }
        }

        /// <summary>
        /// Guid.Empty is not a valid GUID
        /// </summary>
        public Guid GuidId
        {
            [DebuggerStepThrough]
            get { return guidId; }
            set { guidId = value; }
        }

        /// <summary>
        /// Parent GUID if item within a container
        /// </summary>
        public Guid GuidIdParent
        {
            [DebuggerStepThrough]
            get { return guidIdParent; }
            set { guidIdParent = value; }
        }

        /// <summary>
        /// Inactive state
        /// </summary>
        public bool Inactive
        {
            [DebuggerStepThrough]
            get { return inactive; }
            set { inactive = value; }
        }

        #region Implemented methods

        /// <summary>
        /// Compare one object to another
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(Object obj)
        {
            NameGuidType other = obj as NameGuidType;

            if (other == null)
                return false;

            // Equality rests on the GUID alone: name, type, sub type and inactive state are
            // ignored, and any two items with an empty GUID compare equal.
            return (this.GuidId == other.GuidId);
        }

        /// <summary>
        /// Get hash code
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // The hash comes from the GUID, matching Equals, so equal items hash alike.
            return guidId.GetHashCode();
        }

        /// <summary>
        /// Compare this object by name
        /// </summary>
        /// <param name="obj">object to compare against (expects NameGuidType)</param>
        /// <returns></returns>
        public int CompareTo(Object obj)
        {
            NameGuidType nameGuidType = obj as NameGuidType;

            // A non-NameGuidType or null argument sorts before this item.
            if (nameGuidType == null)
                return 1; // Not even comparable, so always order here

            // A null name sorts before every non-null name and equal to another null name, so
            // sorting never dereferences a null name on this side.
            if (this.name == null) // Oddly this should never happen, getting a handle on why is important too
                if (nameGuidType.name == null)
                    return 0; // At least the names are both null, so that signifies a comparison between two identical instances of null-named objects, so should return equal (which occurs under things like Sort(), for example
                else
                    return -1; // All other comparisons are sure to be greater than this one

            // The string comparison is culture-sensitive, and a null name on the other side counts
            // as smaller than any non-null name here.
            return this.name.CompareTo(nameGuidType.name);
        }
        #endregion // Implemented methods

        /// <summary>
        /// Friendly name
        /// </summary>
        /// <returns></returns>
        [DebuggerStepThrough]
        public override string ToString()
        {
            return name;
        }

        /// <summary>
        /// Clear existing values
        /// </summary>
        [DebuggerStepThrough]
        public void Clear()
        {
            SetDefaults();
        }

        /// <summary>
        /// Copy from supplied object or clear if null
        /// </summary>
        /// <param name="nameType"></param>
        [DebuggerStepThrough]
        public void CopyFrom(NameGuidType nameType)
        {
            if (nameType != null)
            {
                // The parent GUID is not copied, so a copy always keeps its own parent GUID, which
                // is empty when built through the copy constructor.
                name = nameType.name;
                guidId = nameType.GuidId;
                type = nameType.Type;
                subType = nameType.SubType;
                inactive = nameType.Inactive;
            }
            else
                SetDefaults();
        }

        /// <summary>
        /// Set default values
        /// </summary>
        [DebuggerStepThrough]
        public void SetDefaults()
        {
            // The parent GUID is left untouched, so clearing an item keeps its container link.
            name = String.Empty;
            guidId = Guid.Empty;
            type = 0;
            subType = 0;
            inactive = false;
        }
        #region XML Methods
        /// <summary>
        /// Generate XML from this object
        /// </summary>
        /// <returns>XML version of this object</returns>
        /// <remarks>
        /// Top-level tag is &lt;NameGuidType&gt;
        /// Child elements are:
        ///  &lt;ObjectId&gt; - guidId
        ///  &lt;Name&gt; - name
        ///  &lt;Type&gt; - type
        ///  &lt;SubType&gt; - subType
        ///  &lt;Inactive&gt; - inactive
        ///  </remarks>
        public string ToXml()
        {
            string xml = string.Empty;

            using (StringWriter stringWriter = new StringWriter())
            using (XmlTextWriter xmlWriter = new XmlTextWriter(stringWriter))
            {
                try
                {
                    xmlWriter.Formatting = Formatting.Indented;
                    // Standalone is declared as true in the XML header.
                    xmlWriter.WriteStartDocument(true);
                    xmlWriter.WriteStartElement("NameGuidType");
                    // The parent GUID is not written, so a round trip through FromXml loses it.
                    xmlWriter.WriteElementString("ObjectId", guidId.ToString());
                    xmlWriter.WriteElementString("Name", name);
                    xmlWriter.WriteElementString("Type", type.ToString());
                    xmlWriter.WriteElementString("SubType", subType.ToString());
                    // Boolean.ToString writes "True" or "False", which the reader parses back.
                    xmlWriter.WriteElementString("Inactive", inactive.ToString());
                    xmlWriter.WriteEndElement();
                    xmlWriter.WriteEndDocument();

                    // The writer is still open here; the content is read after WriteEndDocument
                    // has closed every element.
                    xml = stringWriter.ToString();
                }
                catch
                {
                    // The reset is discarded because the exception is rethrown at once.
                    xml = string.Empty;
                    throw;
                }
            }

            return xml;
        }

        /// <summary>
        /// Generate object from supplied XML
        /// </summary>
        /// <param name="xml">valid XML, see ToXml() method.</param>
        /// <returns>New NameGuidType object or null if not valid XML or GUID is invalid</returns>
        public static NameGuidType FromXml(string xml)
        {
            NameGuidType nameGuidType = null;

            if (!String.IsNullOrEmpty(xml))
            {
                using (StringReader stringReader = new StringReader(xml))
                using (XmlTextReader xmlReader = new XmlTextReader(stringReader))
                {
                    // DTDs are ignored and no resolver is set, so external entities in the input
                    // are never fetched.
                    xmlReader.DtdProcessing = DtdProcessing.Ignore;
                    xmlReader.XmlResolver = null;

                    try
                    {
                        Guid guidId = Guid.Empty;
                        string name = string.Empty;
                        int type = 0;
                        int subType = 0;
                        bool inactive = false;

                        while (xmlReader.Read())
                        {
                            if (xmlReader.NodeType == XmlNodeType.Element)
                            {
                                // Element names are matched case-insensitively, and elements are
                                // found at any depth, so a nested tag with one of these names also
                                // sets the value. When a name repeats, the last one wins.
                                switch (xmlReader.Name.ToLowerInvariant())
                                {
                                    case "objectid":
                                        // ReadString returns the text of the current element only;
                                        // an element with child elements gives partial text.
                                        guidId = MesaUtilsBase.ParseGuid(xmlReader.ReadString());
                                        break;
                                    case "name":
                                        name = xmlReader.ReadString();
                                        break;
                                    case "type":
                                        // An unparsable type or sub type falls back to 0 instead
                                        // of failing.
                                        type = MesaUtilsBase.ParseInteger(xmlReader.ReadString(), 0);
                                        break;
                                    case "subtype":
                                        subType = MesaUtilsBase.ParseInteger(xmlReader.ReadString(), 0);
                                        break;
                                    case "inactive":
                                        inactive = MesaUtilsBase.ParseBoolean(xmlReader.ReadString(), false);
                                        break;
                                }
                            }
                        }

                        // Without a non-empty GUID the result is null even when the other fields
                        // parsed, matching the IsValid rule that an empty GUID is not a valid
                        // identity.
                        if (guidId != Guid.Empty)
                            nameGuidType = new NameGuidType(name, guidId, type, subType, inactive);
                    }
                    catch
                    {
                        nameGuidType = null;
                        // Malformed XML surfaces as an exception from the reader; only a missing
                        // GUID, or null or empty input, produces null.
                        throw;
                    }
                }
            }

            return nameGuidType;
        }
        #endregion // XML Methods

        /// <summary>
        /// This shared instance is mutable through its setters, so a change made through Empty is
        /// seen by every user of it.
        /// </summary>
        public static readonly NameGuidType Empty = new NameGuidType();
    }
}
