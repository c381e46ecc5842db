/*
 * Loads the server configuration and decides which license applies to it. A fixed license file
 * next to the assembly is tried first, and the license manager is asked for a license only when no
 * such file yields a license node. License values are then read through GetLicenseValue. It looks
 * in the fixed license node first, then in the managed license's values, then in built-in
 * fallbacks. The expiration and named-user checks run inside the constructor, before the
 * configuration is loaded.
 */
namespace VelvoBex
{
    using System;
    using System.ComponentModel;
    using System.Configuration;
    using System.IO;
    using System.Xml;

    [LicenseProvider(typeof(Xheo.Licensing.ExtendedLicenseProvider))]
    public class ServerConfigurationConfig
    {
        /// <summary>
        /// Stays true unless a decrypted fixed license file contains a Licenses/License node.
        /// </summary>
        private bool _allowNewLicense = true;
        /// <summary>
        /// Holds the License element from the fixed license file, or null when the license
        /// manager's license is used instead.
        /// </summary>
        private XmlNode _licenseNode;
        private License _license;
        /// <summary>
        /// Starts as a default instance so that license lookups during construction, which run
        /// before Load, still have an object to read fallbacks from.
        /// </summary>
        private MesaUtilities.ServerConfig _config = new MesaUtilities.ServerConfig();

        public bool AllowNewLicense
        {
            get
            {
                return this._allowNewLicense;
            }
        }

        /// <summary>
        /// Set only when the fixed license file exists. It stays false if decrypting or parsing
        /// that file throws before the node is checked.
        /// </summary>
        public bool IsFixedLicense { get; private set; }

        public MesaUtilities.ServerConfig Config
        {
            get { return _config; }
        }


        /// <summary>
        /// Any exception from the license checks or from loading is handed to the handler and does
        /// not escape. If the license work throws, Load is skipped and Config keeps its default
        /// instance.
        /// </summary>
        public ServerConfigurationConfig(bool isLocal)
        {
            try
            {
                this.LicenseWork();
                _config = MesaUtilities.ServerConfig.Load(isLocal);            
            }
            catch (System.Exception ex)
            {
                Mesa.CustomExceptionHandler.HandleException(ex, true);
            }
        }

        private void LicenseWork()
        {

            // A missing, undecryptable or malformed fixed license file, or one without a License
            // node, all leave new licensing allowed.
            try        
            {
                string path = MesaUtilities.MesaUtilsBase.GetAssemblyDirectory("Fixed.license");
                if (File.Exists(path))
                {
                    string decryptedText = MesaUtilities.CryptoHelper.Decrypt(path);
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.LoadXml(decryptedText);
                    this._licenseNode = xmlDoc.SelectSingleNode("Licenses/License");
                    this.IsFixedLicense = this._licenseNode != null;
                    this._allowNewLicense = this._licenseNode == null;
                }
                else
                {
                    this._allowNewLicense = true;
                }

            }
            catch
            {
                this._allowNewLicense = true;
            }

            if (this._allowNewLicense)
            {
                // Clears any node from a partly read file, so that lookups go only to the
                // validated license.
                this._licenseNode = null;
                try
                {
                    this._license = LicenseManager.Validate(typeof(ServerConfigurationConfig), this);
                }
                catch (Exception ex)
                {
                    Mesa.CustomExceptionHandler.HandleException(ex, true);
                }
            }

            // Both checks run whichever license source was chosen, and each throws a
            // LicenseException on failure.
            this.CheckExpirationDate();
            this.CheckLicensedUsers();
        }

        /// <summary>
        /// Rejects the license when the user count computed for the running major version comes out
        /// at zero or less.
        /// </summary>
        public void CheckLicensedUsers()
        {
            if (this.GetMaximumNamedUser() <= 0)
            {
                throw new LicenseException(this.GetType(), this, "Your license is not valid for this version of Torlaro");
            }
        }

        public void CheckExpirationDate()
        {
            DateTime expiration = MesaUtilities.MesaUtilsBase.ParseDate(this.GetLicenseValue("ExpirationDate"));
            // An expiration date equal to DateTime.MinValue counts as no expiry. Otherwise the
            // license fails from the day after the expiration date onward.
            if (expiration != DateTime.MinValue && DateTime.Today > expiration)
            {
                string message = "You trial license of Torlaro has expired.  Please visit http://www.torlaro.example to purchase the full license.";

                throw new LicenseException(this.GetType(), this, message);
            }
        }

        /// <summary>
        /// Counts the named users allowed for the running assembly's major version. For example,
        /// with UserVersions "4:10|5:20|6:5" and major version 5, only the entries 5 and 6 qualify,
        /// giving 20 + 5 = 25.
        /// </summary>
        public int GetMaximumNamedUser()
        {      
            int retval = 0;

            int currentVersion = MesaUtilities.MesaUtilsBase.GetAssemblyVersion().Major;
            string versions = this.GetLicenseValue("UserVersions");

            // the number of users per version are stored in the license as follows:
            // version1:named users|version2:named users|version3:named users

            if (!string.IsNullOrEmpty(versions))
            {
                string[] versionArray = versions.Split('|');
                string[] str = null;

                for (int i = 0; i < versionArray.Length; i++)
                {
                    str = versionArray[i].Split(':');
                    // Entries without a colon are skipped. Every entry whose version is at or
                    // above the running major version adds its count.
                    if (str.Length > 1 && MesaUtilities.MesaUtilsBase.ParseInteger(str[0], 0) >= currentVersion)
                    {
                        retval += MesaUtilities.MesaUtilsBase.ParseInteger(str[1], 0);
                    }
                }               
            }
            else
            {
                // Without UserVersions, the plain NamedUser value counts only for major versions
                // up to 4 or for trial licenses. Any other case returns 0, and CheckLicensedUsers
                // then rejects the license.
                if (currentVersion <=4 || this.IsTrial())
                {
                    retval = MesaUtilities.MesaUtilsBase.ParseInteger(this.GetLicenseValue("NamedUser"), 0);
                }
            }

            

            return retval;
        }

        /// <summary>
        /// Returns an attribute of the fixed license node when it is non-empty. Otherwise it
        /// returns the managed license's value for the key, and failing that a fallback chosen by
        /// the lower-cased key. Errors and nulls both come back as an empty string.
        /// </summary>
        public string GetLicenseValue(string key)
        {
            string retval = string.Empty;
            try
            {
                if (this._licenseNode != null)
                {
                    XmlAttribute attr = this._licenseNode.Attributes[key];
                    if (attr != null)
                    {
                        retval = attr.Value;
                    }
                }

                Xheo.Licensing.ExtendedLicense extendedLicense = null;
                if (string.IsNullOrEmpty(retval))
                {

                    // This is assigned only when the node lookup found nothing. That always holds
                    // whenever the fallback switch below is reached, so the expirationdate case
                    // sees the real license.
                    extendedLicense = this._license as Xheo.Licensing.ExtendedLicense;
                    if (extendedLicense != null && extendedLicense.Values != null)
                    {
                        retval = extendedLicense.Values[key];
                    }
                }

                if (string.IsNullOrEmpty(retval))
                {
                    switch (key.ToLower())
                    {

                        case "product":
                            retval = "PRO";
                            break;
                        case "initialserialnumber":
                            retval = this._config.InitialSerialNumber;
                            break;
                        case "initialactivationdate":
                            retval = this._config.InitialActivationDate.ToString();
                            break;
                        case "latestserialnumber":
                            retval = this._config.LatestSerialNumber;
                            break;
                        case "lastlicensingupdatedate":
                            retval = this._config.LastLicensingUpdateDate.ToString();
                            break;
                        case "expirationdate":
                            Xheo.Licensing.TrialLimit trialLimit = this.GetTrialLimit(extendedLicense);
                            if (trialLimit != null && trialLimit.Ends != DateTime.MinValue)
                            {
                                // Formats the trial end as a universal sortable string, so that
                                // CheckExpirationDate can parse it back.
                                retval = trialLimit.Ends.ToUniversalTime().ToString("u");
                            }
                            break;
                    }
                }


            }
            catch (Exception ex)
            {
                Mesa.CustomExceptionHandler.HandleException(ex);
                retval = string.Empty;
            }

            if (retval == null)
            {
                retval = string.Empty;
            }

            return retval;
        }

        public bool IsTrial()
        {
            return this.IsTrial(this._license as Xheo.Licensing.ExtendedLicense);
        }

        /// <summary>
        /// A license is a trial only if it carries a TrialLimit with a set end date.
        /// </summary>
        private bool IsTrial(Xheo.Licensing.ExtendedLicense extendedLicense)
        {
            Xheo.Licensing.TrialLimit trialLimit = this.GetTrialLimit(extendedLicense);
            return trialLimit != null && trialLimit.Ends != DateTime.MinValue;
        }

        /// <summary>
        /// Returns the first TrialLimit among the license's limits, or null if the license is null
        /// or has no such limit.
        /// </summary>
        private Xheo.Licensing.TrialLimit GetTrialLimit(Xheo.Licensing.ExtendedLicense extendedLicense)
        {
            if (extendedLicense != null)
            {
                Xheo.Licensing.TrialLimit trialLimit = null;
                for (int i = 0; i < extendedLicense.Limits.Count; i++)
                {
                    trialLimit = extendedLicense.Limits[i] as Xheo.Licensing.TrialLimit;
                    if (trialLimit != null)
                    {
                        return trialLimit;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Looks up the named section in the enterprise library configuration settings. When its
        /// storage provider is an XML file, the file path is resolved against the assembly
        /// directory. An empty string means the settings, the section or an XML file provider was
        /// not found.
        /// </summary>
        public static string GetConfigurationPath(string sectionName)
        {
            string fileName = string.Empty;


            Microsoft.Practices.EnterpriseLibrary.Configuration.ConfigurationSettings configSettings = ConfigurationManager.GetSection("enterpriselibrary.configurationSettings") as Microsoft.Practices.EnterpriseLibrary.Configuration.ConfigurationSettings;
            if (configSettings != null && configSettings.ConfigurationSections.Contains(sectionName))
            {

                Microsoft.Practices.EnterpriseLibrary.Configuration.XmlFileStorageProviderData XmlData = configSettings.ConfigurationSections[sectionName].StorageProvider as Microsoft.Practices.EnterpriseLibrary.Configuration.XmlFileStorageProviderData;
                if (XmlData != null)
                {
                    fileName = XmlData.Path;
                }
            }

            if (!string.IsNullOrEmpty(fileName))
            {
                return MesaUtilities.MesaUtilsBase.GetAssemblyDirectory(fileName);
            }

            return string.Empty;
        }

        public MesaUtilities.CBMail GetMailSettings()
        {
            // Delegates to the loaded configuration, or to the default instance if loading never
            // ran.
            return Config.GetMailSettings();
        }
    }
}
