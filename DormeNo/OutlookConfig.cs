/*
 * Holds the add-in's on/off and auto-attach options and keeps them with XmlSerializer, which needs
 * the public parameterless constructor and public read-write properties. Load returns the defaults
 * when no file exists, and Save writes the whole object, creating the folder first.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace DormeNo
{
    /// <summary>
    /// The add-in's own settings, kept as XML in the user's Torlaro application data folder.
    /// </summary>
    public class OutlookConfig
    {
        private const string FileName = "OutlookConfig.xml";

        /// <summary>
        /// XmlSerializer also runs these initialisers before it reads, so a property missing from
        /// the file keeps its default.
        /// </summary>
        public bool EnabledAddIn { get; set; } = true;
        public bool AutoAttachIncoming { get; set; } = true;
        public bool AutoAttachIncomingCC { get; set; }
        public bool AutoAttachOutgoing { get; set; } = true;
        public bool AutoAttachOutgoingCC { get; set; }
        public bool AutoAttachOutgoingBCC { get; set; }
        public bool AutoLogin { get; set; }
        public bool WorkOffline { get; set; }

        private static string ConfigPath
        {
            get
            {
                // The path is per Windows user, for example the user's application data folder,
                // then Torlaro, then the user name, then OutlookConfig.xml.
                string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Torlaro", Environment.UserName);
                return Path.Combine(folder, FileName);
            }
        }

        /// <summary>
        /// The saved settings, or the defaults when none were saved yet.
        /// </summary>
        public static OutlookConfig Load()
        {
            string path = ConfigPath;
            if (!File.Exists(path))
                return new OutlookConfig();
            using (FileStream stream = File.OpenRead(path))
            {
                // Load does not catch errors, so a file that exists but cannot be deserialised
                // makes it throw.
                return (OutlookConfig)new XmlSerializer(typeof(OutlookConfig)).Deserialize(stream);
            }
        }

        public void Save()
        {
            string path = ConfigPath;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // File.Create overwrites an existing file.
            using (FileStream stream = File.Create(path))
            {
                new XmlSerializer(typeof(OutlookConfig)).Serialize(stream, this);
            }
        }
    }
}
