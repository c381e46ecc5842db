/*
 * Holds, for each object type name, which properties and which appearance properties the designer
 * supports, with browsable and read-only flags for each. A single static instance builds both maps
 * at type initialization, by walking an XML resource embedded in the assembly. Lookups return null
 * or false for anything not listed.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Diagnostics;
using System.Reflection;
using MesaUtilities;

namespace WelnoDex
{
    internal class FieldPropInfo
    {
        /// <summary>
        /// Defaults, when the XML omits the attributes, are browsable true and read-only false.
        /// </summary>
        public bool _browsable;
        public bool _readOnly;

        public FieldPropInfo(bool browsable, bool readOnly)
        {
            _browsable = browsable;
            _readOnly = readOnly;
        }
    }
    internal class FieldProperties
    {
        /// <summary>
        /// Created by the static initializer, so the XML is parsed once, on first use of the type.
        /// A failed load leaves the maps empty or partly filled.
        /// </summary>
        private static FieldProperties _singleton = new FieldProperties();
        private XmlDocument _xmlDocument;
        private Dictionary<string, Dictionary<string, FieldPropInfo>> _properties;
        private Dictionary<string, Dictionary<string, FieldPropInfo>> _appearance;
        /// <summary>
        /// Set by each Object element and read by the Property elements that follow it, so it
        /// depends on LoadNode visiting nodes in document order.
        /// </summary>
        private string _currObjectTypeName;  // used while processing Xml doc
        private FieldProperties()
        {
            _properties = new Dictionary<string, Dictionary<string, FieldPropInfo>>();
            _appearance = new Dictionary<string, Dictionary<string, FieldPropInfo>>();
            Load();
        }

        private bool Load()
        {
            // A missing resource is not an error: Load returns false and every lookup then reports
            // unsupported.
            Stream stream = this.GetType().Assembly.GetManifestResourceStream("WelnoDex.Resources.Properties.xml");
            if (stream == null)
            {
                return false;
            }
            _xmlDocument = new XmlDocument();
            _xmlDocument.Load(stream);
            // An exception while walking the tree shows a message and stops the load, keeping
            // whatever entries were added before it.
            try
            {
                // Load top node root
                LoadNode(_xmlDocument.DocumentElement);
            }
            catch (Exception x)
            {
                MesaUtils.ShowErrMsg(x.Message);
                return false;
            }
            return true;
        }
        internal void _AddProperty(Dictionary<string, Dictionary<string, FieldPropInfo>> dictionary, 
                                   string objectTypeName, string propertyName, XmlNode node)
        {
            Dictionary<string, FieldPropInfo> props;
            bool browsable = true;
            bool readOnly = false;

            XmlNode an = node.Attributes.GetNamedItem("browsable");
            if (an != null)
            {
                // Only the exact value "No" hides a property; any other value, such as "no" or
                // "false", leaves it browsable.
                browsable = an.Value == "No"? false: true;
            }
            XmlNode ro = node.Attributes.GetNamedItem("readonly");
            if (ro != null)
            {
                // Only the exact value "Yes" makes a property read-only.
                readOnly = ro.Value == "Yes" ? true : false;
            }
            FieldPropInfo info = new FieldPropInfo(browsable, readOnly);

            if (dictionary.ContainsKey(objectTypeName))
            {
                props = dictionary[objectTypeName];

            }
            else
            {
                props = new Dictionary<string, FieldPropInfo>();
                dictionary.Add(objectTypeName, props);
            }
            // A second entry with the same property name under the same type makes Add throw,
            // which ends the load through the catch in Load.
            props.Add(propertyName, info);
        }
        private void AddProperty(string objectTypeName, string propertyName, XmlNode node)
        {
            _AddProperty(_properties, objectTypeName, propertyName, node);
        }
        private void AddAppearanceProperty(string objectTypeName, string propertyName, XmlNode node)
        {
            _AddProperty(_appearance, objectTypeName, propertyName, node);
        }
        /// <summary>
        /// Visits a node before its children, so an Object's type name is set before its Property
        /// children are read. For example, &lt;Object type="X"&gt;&lt;Property name="Text"
        /// browsable="No"/&gt;&lt;Property name="Appearance"&gt;&lt;Property name="BackColor"
        /// readonly="Yes"/&gt;&lt;/Property&gt;&lt;/Object&gt; gives _properties["X"]["Text"] =
        /// (false, false) and _appearance["X"]["BackColor"] = (true, true).
        /// </summary>
        private void LoadNode(XmlNode node)
        {
            string strVal;
            switch (node.Name)
            {
                case "Object":
                    // A missing type or name attribute makes GetNamedItem return null, and reading
                    // its Value throws, ending the load.
                    _currObjectTypeName = node.Attributes.GetNamedItem("type").Value;
                    break;
                case "Property":
                    strVal = node.Attributes.GetNamedItem("name").Value;
                    // An "Appearance" property is not stored itself; each of its direct children
                    // goes into the appearance map, whatever its element name.
                    if (strVal == "Appearance")
                    {
                        if (node.HasChildNodes)
                        {
                            foreach (XmlNode child in node.ChildNodes)
                            {
                                strVal = child.Attributes.GetNamedItem("name").Value;
                                AddAppearanceProperty(_currObjectTypeName, strVal, child);
                            }
                        }
                        // Returning here skips the recursion below, so children of an Appearance
                        // node are never treated as ordinary properties and their own children are
                        // not visited.
                        return;
                    }
                    else
                    {
                        // A Property that comes before any Object has a null type name, and
                        // Dictionary rejects a null key by throwing.
                        AddProperty(_currObjectTypeName, strVal, node);
                    }
                    break;
                default:
                    break;
            }

            // Process each child node.
            if (node.HasChildNodes)
            {
                foreach (XmlNode child in node.ChildNodes)
                {
                    LoadNode(child);
                }
            }
        }
        public static FieldProperties Singleton
        {
            get { return _singleton; }
        }

        internal FieldPropInfo _GetPropInfo(Dictionary<string, Dictionary<string, FieldPropInfo>> dictionary,
                                   string objectTypeName, string propertyName)
        {
            // Returns null when either the type or the property is absent, so callers cannot tell
            // which of the two was missing.
            if (dictionary.ContainsKey(objectTypeName))
            {
                Dictionary<string, FieldPropInfo> propInfo = dictionary[objectTypeName];
                if (propInfo.ContainsKey(propertyName))
                {
                    return propInfo[propertyName];
                }
            }
            return null;
        }
        public FieldPropInfo GetPropertyInfo(string objectTypeName, string propertyName)
        {
            return _GetPropInfo(_properties, objectTypeName, propertyName);
        }
        public FieldPropInfo GetAppearancePropInfo(string objectTypeName, string propertyName)
        {
            return _GetPropInfo(_appearance, objectTypeName, propertyName);
        }


        public bool IsPropertySupported(string objectTypeName, string propertyName)
        {
            FieldPropInfo info = _GetPropInfo(_properties, objectTypeName, propertyName);
            if (info != null)
            {
                return true;
            }
            return false;
        }
        public bool IsAppearanceSupported(string objectTypeName, string propertyName)
        {
            FieldPropInfo info = _GetPropInfo(_appearance, objectTypeName, propertyName);
            if (info != null)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Does the same lookup as IsAppearanceSupported, against the appearance map.
        /// </summary>
        public bool IsAppearancePropertySupported(string objectTypeName, string propertyName)
        {
            FieldPropInfo info = _GetPropInfo(_appearance, objectTypeName, propertyName);
            if (info != null)
            {
                return true;
            }
            return false;
        }
    }
}
