/*
 * Holds license settings as a string-to-string map that goes to and from an encrypted file holding
 * one Licenses/License XML element, whose attributes are the entries. LoadLicense decrypts and
 * reads that element, and CreateXmlFragment and EncryptData write it back. Every value loaded or
 * set passes through SetValue and ProcessValue, which drop empty values and the culture-formatted
 * DateTime.MinValue text instead of storing them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml;

namespace MesaUtilities
{
    public class LicenseHelper
    {
        #region PUBLIC VARIBLES
        /// <summary>
        /// Public and mutable, so entries added straight to it skip the filtering that SetValue
        /// applies.
        /// </summary>
        public Dictionary<string, string> licenseKeys = new Dictionary<string, string>();
        #endregion

        #region PUBLIC FUNCTIONS

        public void LoadLicense(string path)
        {
            // Cleared first, so a missing file or a file with no License node leaves the map empty
            // rather than holding earlier values.
            licenseKeys.Clear();
            if (File.Exists(path))
            {
                string content = CryptoHelper.Decrypt(path);
                XmlDocument tempDoc = new XmlDocument();
                tempDoc.LoadXml(content);
                XmlNode tempNode = null;
                XmlAttribute tempAttrib = null;
                tempNode = tempDoc.SelectSingleNode("Licenses/License");
                if (tempNode != null)
                {
                    // Only the first Licenses/License node is read, and each of its attributes
                    // goes through SetValue, so empty attributes are not loaded.
                    for (int i = 0; i < tempNode.Attributes.Count; i++)
                    {
                        tempAttrib = tempNode.Attributes[i];
                        SetValue(tempAttrib.Name, tempAttrib.Value);
                    }
                }
            }
        }

        public void EncryptData(string destinationFile)
        {
            string xmlString = CreateXmlFragment();
            CryptoHelper.Encrypt(xmlString, destinationFile);
        }

        public string CreateXmlFragment()
        {
            StringBuilder b = new StringBuilder();
            XmlWriter xmlwriter = XmlWriter.Create(b);
            xmlwriter.WriteStartDocument();
            xmlwriter.WriteStartElement("Licenses");
            xmlwriter.WriteStartElement("License");
            string val = null;
            foreach (string key in licenseKeys.Keys)
            {
                // Values are read through GetValue, so an entry that is empty or equals the
                // MinValue text is left out of the XML.
                val = GetValue(key);

                if (!string.IsNullOrEmpty(val))
                {
                    //With XMLWriter we don't have to encode the field for the attributes. The XMLWriter automatically encodes the data for because We only have Attributes and not XML
                    xmlwriter.WriteAttributeString(key, val);
                }
            }
            //Close all the open elements
            xmlwriter.WriteEndElement();
            xmlwriter.WriteEndElement();
            xmlwriter.WriteEndDocument();
            // Closing flushes the writer into the StringBuilder; reading b before this could
            // return incomplete XML.
            xmlwriter.Close();

            return b.ToString();
        }

        /// <summary>
        /// A missing key returns an empty string, never null.
        /// </summary>
        public string GetValue(string key)
        {
            string val = string.Empty;
            if (licenseKeys.ContainsKey(key))
            {
                val = ProcessValue(licenseKeys[key]);
            }
            return val;
        }

        public string ProcessValue(string val)
        {
            if (!string.IsNullOrEmpty(val))
            {
                var min = System.DateTime.MinValue;
                // Compares against DateTime.MinValue formatted in the current culture, e.g.
                // 1/1/0001 12:00:00 AM under en-US, so the text treated as empty depends on the
                // culture.
                if (!min.ToString().Equals(val))
                {
                    return val;
                }
            }

            return string.Empty;
        }

        public void SetValue(string key, object value)
        {
            if (value is DateTime)
            {
                DateTime val = (DateTime)value;
                if (val != DateTime.MinValue)
                {
                    // Other dates are stored as UTC in the universal sortable form, e.g.
                    // 2024-03-05 14:30:00Z; MinValue becomes empty and so removes the key.
                    SetValue(key, val.ToUniversalTime().ToString("u"));
                }
                else
                {
                    SetValue(key, string.Empty);
                }
            } else
            {
                SetValue(key, value.ParseString());
            }
        }

        /// <summary>
        /// A null or empty key is ignored; an empty processed value deletes an existing key or
        /// skips adding a new one, so SetValue never leaves an empty value in the map.
        /// </summary>
        public void SetValue(string key, string value)
        {
            if (!string.IsNullOrEmpty(key))
            {
                value = ProcessValue(value);
                if (licenseKeys.ContainsKey(key))
                {
                    //If we are passing in empty value then remove the key+value
                    if (string.IsNullOrEmpty(value))
                    {
                        licenseKeys.Remove(key);
                    }
                    else
                    {
                        licenseKeys[key] = value;
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(value))
                    {
                        licenseKeys.Add(key, value);
                    }
                }
            }
        }
        #endregion
    }
}
