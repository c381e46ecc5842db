/*
 * Converts objects to XML elements and back by reflection, driven by property descriptors on the
 * way out and by public properties on the way in. Serialize asks CBTypeConverter for an object's
 * CBPropertyDescriptor list and writes one child element per serializable non-null value,
 * recursing into class-typed values and writing leaf values as text, with type and assembly
 * attributes on the root only. DeSerialize either creates the root object from those attributes or
 * fills one the caller supplies, then matches child element names to properties, filling nested
 * objects in place and setting leaf values through setters. GetStringFromValue and
 * GetValueFromString are a matched pair, so colors, fonts and enums are read back in the format
 * they were written in.
 */
using System;
using System.IO;
using System.Xml;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using Mesa;
using GotDotNet.XPath;

namespace MesaUtilities
{
    public class XmlSerializerCB
    {
        /// <summary>
        /// Used only to create elements, which are never added to it, so a caller placing the
        /// result in another XmlDocument has to import it into that document first.
        /// </summary>
        static XmlDocument xmlDoc = new XmlDocument();
        static FontConverter fontConverter = new FontConverter();

        /// <summary>
        /// A null descriptor marks the root, so the element is named after the runtime type and
        /// carries the type and assembly attributes; a null object gives a null element.
        /// </summary>
        public static XmlElement Serialize(object objectToSerialize)
        {
            return XmlSerializerCB.Serialize(objectToSerialize, null);
        }

        private static XmlElement Serialize(object objectToSerialize, CBPropertyDescriptor property)
        {
            // Leaf types get a null collection here, which sends the next call to the inner-text
            // branch.
            PropertyDescriptorCollection properties = XmlSerializerCB.GetProperties(objectToSerialize, property);
            return Serialize(objectToSerialize, properties, property);
        }

        private static XmlElement Serialize(object objectToSerialize, PropertyDescriptorCollection properties, CBPropertyDescriptor property)
        {
            XmlElement xmlElement = null;

            if (objectToSerialize != null)
            {
                Type objectType = objectToSerialize.GetType();

                string elementName = string.Empty;

                // Nested elements take the property name, because DeSerialize later finds the
                // property with GetProperty on the element name.
                if (property == null)
                {
                    elementName = objectType.Name;
                }
                else
                {
                    elementName = property.Name;
                }

                xmlElement = xmlDoc.CreateElement(elementName);

                // Only the root needs these attributes: when reading, nested values are matched by
                // their declared property type.
                if (property == null)
                {
                    xmlElement.SetAttribute("type", objectType.FullName);
                    xmlElement.SetAttribute("assembly", objectType.Assembly.ManifestModule.Name);
                }

                // An object whose collection is empty is also written as text, through
                // GetStringFromValue.
                if (properties != null && properties.Count > 0)
                {
                    object propertyValue = null;
                    XmlElement xmlPropertyElement = null;
                    CBPropertyDescriptor propertyDescriptor = null;

                    for (int i = 0; i < properties.Count; i++)
                    {
                        // Entries that are not CBPropertyDescriptor, are not serializable, or hold
                        // null write no element, so on reading the target keeps whatever value
                        // that property already had.
                        propertyDescriptor = properties[i] as CBPropertyDescriptor;

                        if (propertyDescriptor != null && propertyDescriptor.IsSerializable)
                        {
                            propertyValue = propertyDescriptor.GetValue(objectToSerialize);

                            if (propertyValue != null)
                            {
                                xmlPropertyElement = Serialize(propertyValue, propertyDescriptor);

                                if (xmlPropertyElement != null)
                                {
                                    xmlElement.AppendChild(xmlPropertyElement);
                                }
                            }
                        }
                    }
                }
                else
                {
                    xmlElement.InnerText = XmlSerializerCB.GetStringFromValue(objectToSerialize);
                }
            }

            return xmlElement;
        }

        public static object DeSerialize(string xml)
        {
            object deSerializedObject = null;

            if (!string.IsNullOrEmpty(xml))
            {
                // The reader resolves nothing external, and MoveToContent puts it on the root
                // element, skipping the declaration and comments, since DeSerializeObject does
                // nothing unless the reader is on an element.
                StringReader stringReader = new StringReader(xml);
                XmlTextReader xmlReader = new XmlTextReader(stringReader);
                xmlReader.XmlResolver = null;

                xmlReader.MoveToContent();

                // Null or empty xml returns null without reading.
                deSerializedObject = XmlSerializerCB.DeSerialize(xmlReader);
            }

            return deSerializedObject;
        }

        public static object DeSerialize(XmlReader reader)
        {
            return XmlSerializerCB.DeSerializeObject(reader, null);
        }

        public static void DeSerialize(string xml, string xpath, object deSerializedObject)
        {
            if (!string.IsNullOrEmpty(xml))
            {
                StringReader stringReader = new StringReader(xml);
                XPathReader xpathReader = new XPathReader(stringReader, xpath);

                // The object is filled from the first node that matches the xpath rather than from
                // the document root.
                xpathReader.ReadUntilMatch();

                XmlSerializerCB.DeSerialize(xpathReader, deSerializedObject);
            }
        }

        public static void DeSerialize(string xml, object deSerializedObject)
        {
            if (!string.IsNullOrEmpty(xml))
            {
                StringReader stringReader = new StringReader(xml);
                XmlTextReader xmlReader = new XmlTextReader(stringReader);
                xmlReader.XmlResolver = null;

                xmlReader.MoveToContent();

                XmlSerializerCB.DeSerialize(xmlReader, deSerializedObject);
            }
        }

        public static void DeSerialize(XmlReader reader, object deSerializedObject)
        {
            XmlSerializerCB.DeSerializeObject(reader, deSerializedObject);
        }

        private static object DeSerializeObject(XmlReader reader, object deSerializedObject)
        {
            // A reader that is not on an element returns the given object unchanged, which is null
            // for the DeSerialize(XmlReader) overload.
            if (reader != null && reader.NodeType == XmlNodeType.Element)
            {
                Type objectType = null;

                if (deSerializedObject == null)
                {
                    string type = reader.GetAttribute("type");
                    string assembly = reader.GetAttribute("assembly");

                    // The name must equal its own file-name part, so "Mesa.dll" passes while
                    // "..\Mesa.dll" throws; a missing attribute passes this test but fails the
                    // next one.
                    if (assembly != null && !string.Equals(Path.GetFileName(assembly), assembly, StringComparison.Ordinal))
                    {
                        throw new XmlException("The assembly attribute must be a module file name without a path: " + assembly);
                    }

                    // Only the program's own types are created, named as Serialize names them.
                    if (!string.Equals(assembly, typeof(XmlSerializerCB).Assembly.ManifestModule.Name, StringComparison.Ordinal))
                    {
                        throw new XmlException("The assembly attribute must name the program's own module: " + assembly);
                    }

                    // The name is read from the module file and the assembly then loaded by that
                    // name.
                    AssemblyName an = AssemblyName.GetAssemblyName(assembly);
                    Assembly a = Assembly.Load(an);

                    // The type needs a public parameterless constructor for CreateInstance.
                    objectType = a.GetType(type);

                    deSerializedObject = Activator.CreateInstance(objectType);
                }
                else
                {
                    objectType = deSerializedObject.GetType();
                }

                // Read moves to the first child; each nested DeSerialize call must leave the
                // reader past its own element, and the loop ends at the first node that is not an
                // element, such as the parent's end tag.
                if (reader.Read())
                {
                    PropertyInfo propertyInfo = null;

                    while (reader.NodeType == XmlNodeType.Element)
                    {
                        // An element with no matching public property gives null and is skipped
                        // whole.
                        propertyInfo = objectType.GetProperty(reader.Name);

                        XmlSerializerCB.DeSerialize(reader, propertyInfo, deSerializedObject);
                    }
                }
            }

            return deSerializedObject;
        }

        private static void DeSerialize(XmlReader reader, PropertyInfo property, object mainObject)
        {
            if (reader != null && reader.NodeType == XmlNodeType.Element)
            {
                if (property == null)
                {
                    reader.Skip();
                }
                else
                {
                    Type propertyType = property.PropertyType;
                    object propertyValue = null;

                    // Class-typed properties other than string and Font are filled in place: the
                    // getter's existing instance is used and never replaced, and a null instance
                    // makes the whole element skip.
                    if (XmlSerializerCB.HasProperties(propertyType))
                    {
                        propertyValue = property.GetValue(mainObject, null);

                        if (propertyValue != null)
                        {
                            PropertyInfo propertyInfo = null;

                            if (reader.Read())
                            {
                                while (reader.NodeType == XmlNodeType.Element)
                                {
                                    propertyInfo = propertyType.GetProperty(reader.Name);

                                    XmlSerializerCB.DeSerialize(reader, propertyInfo, propertyValue);
                                }
                                // Consumes this element's end tag so the parent loop sees the next
                                // sibling.
                                if (reader.NodeType == XmlNodeType.EndElement)
                                {
                                    reader.Read();
                                    return;
                                }
                            }
                        }
                        else
                        {
                            reader.Skip();
                        }
                    }
                    else
                    {
                        // ReadElementString takes the text and moves past the end tag; for a
                        // property with no setter the parsed value is thrown away.
                        string value = reader.ReadElementString();
                        propertyValue = XmlSerializerCB.GetValueFromString(value, propertyType);
                        if (property.GetSetMethod() != null)
                        {
                            property.SetValue(mainObject, propertyValue, null);
                        }
                    }
                }
            }
        }

        private static string GetStringFromValue(object objectToSerialize)
        {
            string stringValue = string.Empty;

            if (objectToSerialize != null)
            {
                Type objectType = objectToSerialize.GetType();

                // A Color built from 255, 0, 0 gives "#FF0000", while a named color is written by
                // its name.
                if (objectToSerialize is Color)
                {
                    stringValue = ColorTranslator.ToHtml((Color)objectToSerialize);
                }
                else if (objectType.IsEnum)
                {
                    // The boxed enum is unboxed as int, so this holds for enums whose underlying
                    // type is int; DateUnits.Days is written as "2".
                    stringValue = ((int)objectToSerialize).ToString();
                }
                else if (objectToSerialize is Font)
                {
                    stringValue = fontConverter.ConvertToInvariantString((Font)objectToSerialize);
                }
                else
                {
                    stringValue = MesaUtilsBase.ParseString(objectToSerialize);
                }
            }

            return stringValue;
        }

        private static object GetValueFromString(string value, Type conversionType)
        {
            object objectValue = null;

            // Empty text or a null type gives null, so an empty element never reaches a converter.
            if (!string.IsNullOrEmpty(value) && conversionType != null)
            {
                if (conversionType == typeof(Color))
                {
                    objectValue = ColorTranslator.FromHtml(value);
                }
                else if (conversionType == typeof(Font))
                {
                    objectValue = fontConverter.ConvertFromInvariantString(value);
                }
                else if (conversionType == typeof(Guid))
                {
                    objectValue = MesaUtilsBase.ParseGuid(value);
                }
                else if (conversionType.IsEnum)
                {
                    // Enum text is the integer written by GetStringFromValue; the boxed number
                    // from ParseInteger, with -1 passed as the fallback, goes to the setter as is.
                    objectValue = MesaUtilsBase.ParseInteger(value, -1);
                }
                else
                {
                    // This overload of ChangeType parses with the current culture, so numeric and
                    // date text depends on the culture the reading thread runs under.
                    objectValue = Convert.ChangeType(value, conversionType);
                }
            }

            return objectValue;
        }

        private static bool HasProperties(Type objectType)
        {
            // Decides which values get child elements and which get text: string, Font, value
            // types and enums are leaves, every other class is walked through its properties.
            return (objectType != null && objectType.IsClass && objectType != typeof(string) && objectType != typeof(Color) && objectType != typeof(Font));
        }

        private static PropertyDescriptorCollection GetProperties(object objectToSerialize, CBPropertyDescriptor property)
        {
            PropertyDescriptorCollection properties = null;

            if (objectToSerialize != null && HasProperties(objectToSerialize.GetType()))
            {
                // The descriptor of the parent property is passed with the object, so the property
                // list can differ by where the object sits.
                properties = CBTypeConverter.GetProperties(property, objectToSerialize, true);
            }

            return properties;
        }
    }
}
