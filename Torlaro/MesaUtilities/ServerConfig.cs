using System;
using System.Data.SqlClient;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace MesaUtilities
{
   /// <summary>
   /// Torlaro server-wide configuration settings.
   /// </summary>
   [XmlRoot(Namespace = "ServerConfig")]
   public class ServerConfig
   {
      #region Private Fields
      /// <summary>
      /// Every load, save and existence check combines this single file name with the chosen
      /// directory, so the file for local and parent-directory lookups has the same name.
      /// </summary>
      private const string FILENAME = "ServerConfiguration.config";

      #region Log File Fields

      /// <summary>
      /// Standard filename used for Server exception log.
      /// </summary>
      public const string EXCEPTIONLOGFILENAME = "Exception.log";

      /// <summary>
      /// Server exception log configuration file.
      /// </summary>
      public const string EXCEPTIONLOGCONFIGFILE = "loggingDistributorConfiguration.config";

      /// <summary>
      /// Standard filename used for Server service log.
      /// </summary>
      public const string SERVICELOGFILENAME = "Traces.svclog";

      /// <summary>
      /// Windows service host configuration file.
      /// </summary>
      public const string SERVICELOGCONFIGFILE = @"Mobile\CBWindowsServiceHost.exe.config";

      /// <summary>
      /// Web service log configuration file.
      /// </summary>
      public const string SERVICELOGWEBCONFIGFILE = @"Mobile\Web.config";

      /// <summary>
      /// Web service web site configuration file.
      /// </summary>
      public const string WEB_WEBCONFIGFILE = @"..\Web\Web.config";

      /// <summary>
      /// Standard filename used for CRM exception log.
      /// </summary>
      public const string CRMEXCEPTIONLOGFILENAME = "CrmException.log";

      /// <summary>
      /// CRM exception log configuration file.
      /// </summary>
      public const string CRMEXCEPTIONLOGCONFIGFILE = @"Mobile\loggingDistributorConfiguration.config";

      #endregion

      #endregion

      #region Private Static Fields

      /// <summary>
      /// Building an XmlSerializer for a type generates serialization code, so one shared instance
      /// avoids repeating that cost on every Load. It is only used for reading here.
      /// </summary>
      private static XmlSerializer _cbSettingsSerializer = new XmlSerializer(typeof(ServerConfig));

      #endregion

      #region Private Fields

      /// <summary>
      /// This stays empty until Load assigns it. A new instance's parameterless Save therefore
      /// gives Path.Combine("", FILENAME), which is a relative path resolved against the current
      /// working directory. As a private field it is never written to the file.
      /// </summary>
      private string _configurationDirectory = string.Empty;
      /// <summary>
      /// A file with no MailPort element keeps 25.
      /// </summary>
      private int _mailPort = 25;
      private bool _mailAuthorizationRequired;
      private bool _mailInitialized;
      private bool _notificationServiceInitialized;
      /// <summary>
      /// XmlSerializer treats a public bool named after a property plus "Specified" as that
      /// property's presence flag. It writes the element only when the flag is true and sets the
      /// flag when the element is read. The flags themselves are not written as elements.
      /// </summary>
      public bool MailPortSpecified;
      public bool MailAuthorizationRequiredSpecified;
      public bool MailInitializedSpecified;
      /// <summary>
      /// The property setters below also raise these flags, so any assignment in code marks the
      /// value as present.
      /// </summary>
      public bool NotificationServiceInitializedSpecified;

      #endregion

      #region Public Properties

      /// <summary>
      /// Gets or sets the exago report designer user profile directory.
      /// </summary>
      /// <value>The exago report designer user profile directory.</value>
      public string ExagoConfigDirectory { get; set; }

      /// <summary>
      /// Gets or sets the location of the server files.
      /// </summary>
      /// <value>The torlaro file location.</value>
      public string TorlaroFileLocation { get; set; }

      /// <summary>
      /// Url of the Torlaro PDF Generator Service
      /// </summary>
      public string TorlaroPdfServiceUrl { get; set; }

      /// <summary>
      /// Gets or sets the endpoint URL.
      /// </summary>
      /// <value>The endpoint URL.</value>
      public string EndpointUrl { get; set; }

      /// <summary>
      /// FromLegacy does not read this, so a legacy-format file leaves it at 0.
      /// </summary>
      public long MaxEmailSize { get; set; }

      /// <summary>
      /// Date of the very first Torlaro server boot (for trial and activation calculations)
      /// </summary>
      public DateTime InitialActivationDate { get; set; }

      /// <summary>
      /// The constructor gives this DateTime.Now, so when the element is absent from the file, the
      /// value is the time the file was loaded.
      /// </summary>
      public DateTime LastLicensingUpdateDate { get; set; }

      /// <summary>
      /// Torlaro version serial number during the very first Torlaro server boot
      /// (for trial and activation calculations)
      /// </summary>
      public string InitialSerialNumber { get; set; }

      /// <summary>
      /// Torlaro version serial number during the last Torlaro server boot
      /// (for trial and activation calculations)
      /// </summary>
      public string LatestSerialNumber { get; set; }

      /// <summary>
      /// ADO.NET compatible data source server instance name.
      /// </summary>
      public string DatabaseServerName { get; set; }

      /// <summary>
      /// Database name containing all Torlaro related tables.
      /// </summary>
      public string DatabaseName { get; set; }

      /// <summary>
      /// SQL Server username used to access database.
      /// </summary>
      public string UserId { get; set; }

      /// <summary>
      /// SQL Server username password.
      /// </summary>
      public string Password { get; set; }

      /// <summary>
      /// SMTP Mail Server name.
      /// </summary>
      public string MailServerName { get; set; }

      /// <summary>
      /// SMTP Mail Server port number.
      /// </summary>
      public int MailPort
      {
         get { return _mailPort; }
         // Raising the flag here matters because GetMailSettings copies the port only when it is
         // flagged. An unflagged 25 is never passed on.
         set
         {
            _mailPort = value;
            MailPortSpecified = true;
         }
      }

      /// <summary>
      /// Does the SMTP server require user credentials?
      /// </summary>
      public bool MailAuthorizationRequired
      {
         get { return _mailAuthorizationRequired; }
         // Raises the flag, so a stored false is written out and stays distinct from a missing
         // value.
         set
         {
            _mailAuthorizationRequired = value;
            MailAuthorizationRequiredSpecified = true;
         }
      }

      /// <summary>
      /// SMTP username.
      /// </summary>
      public string MailUserId { get; set; }

      /// <summary>
      /// SMTP password.
      /// </summary>
      public string MailPassword { get; set; }

      /// <summary>
      /// Torlaro "from" name text used in sent e-mails.
      /// </summary>
      public string MailTorlaroMailAdministrator { get; set; }

      /// <summary>
      /// Torlaro "from" email text used in sent e-mails.
      /// </summary>
      public string MailTorlaroMailAdministratorEMail { get; set; }

      /// <summary>
      /// Does configuration exist for mail sending?
      /// </summary>
      public bool MailInitialized
      {
         get { return _mailInitialized; }
         // Raising the flag stops Load from inferring this value from MailServerName.
         set
         {
            _mailInitialized = value;
            MailInitializedSpecified = true;
         }
      }

      /// <summary>
      /// Has notification service been initialized?
      /// </summary>
      public bool NotificationServiceInitialized
      {
         get { return _notificationServiceInitialized; }
         // Raises the flag, so a stored false is written out.
         set
         {
            _notificationServiceInitialized = value;
            NotificationServiceInitializedSpecified = true;
         }
      }

      #endregion

      #region Constructor

      /// <summary>
      /// Initializes a new instance of the <see cref="ServerConfig"/> class.
      /// </summary>
      public ServerConfig()
      {
         // XmlSerializer runs this constructor before reading elements. Any element missing from
         // the file keeps these defaults, and Load uses them unchanged when no file can be read.
         InitialActivationDate = DateTime.Now;
         LastLicensingUpdateDate = DateTime.Now;
         DatabaseServerName = @"(local)\Torlaro";
         DatabaseName = "Torlaro";
         UserId = "Torlaro";
         Password = "PLACEHOLDER_PASSWORD";
      }

      #endregion

      #region Serialization

      #region Save

      /// <summary>
      /// Save this instance.
      /// </summary>
      public void Save()
      {
         Save(_configurationDirectory);
      }

      /// <summary>
      /// Save to specified directory.
      /// </summary>
      /// <param name="configDirectory">The config directory.</param>
      public void Save(string configDirectory)
      {
         // configDirectory is whatever Load recorded, or the caller's value. An empty value gives
         // a path relative to the working directory.
         string filePath = Path.Combine(configDirectory, FILENAME);

         try
         {
            MesaUtilsBase.SerializeToFile(filePath, this);
         }
         catch (UnauthorizedAccessException uae)
         {
            // Writing to a file marked read-only raises UnauthorizedAccessException. When
            // SetNormalFileAccess reports success, the write is tried exactly once more, and a
            // second failure propagates.
            if (MesaUtilsBase.SetNormalFileAccess(filePath))
            {
               MesaUtilsBase.SerializeToFile(filePath, this);
            }
            else
            {
               // If file access could not be changed, the original exception leaves Save.
               throw uae;
            }
         }
      }

      #endregion

      #region Load

      /// <summary>
      /// Check for existence of configuration file.
      /// </summary>
      /// <param name="isLocal">true is file is local to executing apps; else false</param>
      /// <returns>true for exists; else false</returns>
      public static bool ConfigExists(bool isLocal)
      {
         // isLocal chooses between the assembly directory and its parent. See GetConfigDirectory.
         return (ConfigExists(GetConfigDirectory(isLocal)));
      }

      /// <summary>
      /// Check for existence of configuration file.
      /// </summary>
      /// <param name="configDirectory">The config directory.</param>
      /// <returns>true for exists; else false</returns>
      public static bool ConfigExists(string configDirectory)
      {
         string filePath = Path.Combine(configDirectory, FILENAME);

         return (File.Exists(filePath));
      }

      /// <summary>
      /// Loads the specified settings.
      /// </summary>
      /// <param name="isLocal">true is file is local to executing apps; else false</param>
      /// <returns>Server settings</returns>
      public static ServerConfig Load(bool isLocal)
      {
         return (Load(GetConfigDirectory(isLocal)));
      }

      /// <summary>
      /// Loads the specified settings.
      /// </summary>
      /// <param name="configDirectory">The configuration directory.</param>
      /// <returns>Server settings</returns>
      public static ServerConfig Load(string configDirectory)
      {
         ServerConfig settings = null;
         string filePath = Path.Combine(configDirectory, FILENAME);

         // A missing file is not an error. It falls through to a default instance.
         if (File.Exists(filePath))
         {
            try
            {
               using (Stream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
               {
                  // If the root deserializes to anything other than ServerConfig, `as` yields null
                  // and the defaults are used.
                  settings = _cbSettingsSerializer.Deserialize(fileStream) as ServerConfig;
               }
            }
            catch (Exception ex)
            {
               // Any failure of the current-format reader goes to the flat legacy reader. That
               // reader throws again when the root is already named ServerConfig, so such a file
               // ends Load with an exception rather than defaults.
               settings = FromLegacy(filePath, ex);
            }
            // A file without a MailInitialized element gets the value inferred from the server
            // name. For example, a stored MailServerName gives true, and null or empty gives
            // false. Setting it here also raises MailInitializedSpecified, so the next Save writes
            // it.
            if (settings != null && !settings.MailInitializedSpecified)
            {
               settings.MailInitialized = !string.IsNullOrEmpty(settings.MailServerName);
            }
         }

         // Use default version when no settings could be loaded
         if (settings == null)
         {
            settings = new ServerConfig();
         }

         // Recorded on defaults too, so a parameterless Save writes to the directory that was
         // searched, even if no file was there.
         settings._configurationDirectory = configDirectory;

         return settings;
      }

      /// <summary>
      /// This reads elements by local tag name at any depth, ignoring nesting. Unknown elements are
      /// skipped. Missing ones keep constructor defaults, and when a name repeats, the last
      /// occurrence wins. Values go through the property setters, so every element found raises its
      /// Specified flag.
      /// </summary>
      private static ServerConfig FromLegacy(string filePath, Exception originalException)
      {
         ServerConfig settings = new ServerConfig();
         using (FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
         using (XmlTextReader xmlReader = new XmlTextReader(fileStream))
         {
            // With no resolver, DTDs or entities referenced by the file are not fetched.
            xmlReader.XmlResolver = null;
            bool firstElementRead = true;
            while (xmlReader.Read())
            {
               if (xmlReader.NodeType == XmlNodeType.Element)
               {
                  // Only the document's root element is checked here.
                  if (firstElementRead)
                  {
                     // A root named ServerConfig is the current format, which the serializer
                     // already rejected. It cannot be recovered by name matching, so the original
                     // error is kept as the inner exception.
                     if (xmlReader.Name == "ServerConfig")
                     {
                        // The XmlSerializer said the file is incompatible, then quit
                        throw new Exception("Error loading Server Configuration", originalException);
                     }
                     else
                     {
                        firstElementRead = false;
                     }
                  }
                  // Name includes any namespace prefix, so a prefixed element such as "x:UserId"
                  // matches no case and is ignored.
                  switch (xmlReader.Name)
                  {
                     case "DatabaseServerName":
                        settings.DatabaseServerName = xmlReader.ReadString();
                        break;
                     case "DatabaseName":
                        settings.DatabaseName = xmlReader.ReadString();
                        break;
                     case "UserId":
                        settings.UserId = xmlReader.ReadString();
                        break;
                     case "Password":
                        settings.Password = xmlReader.ReadString();
                        break;
                     case "InitialSerialNumber":
                        settings.InitialSerialNumber = xmlReader.ReadString();
                        break;
                     case "LatestSerialNumber":
                        settings.LatestSerialNumber = xmlReader.ReadString();
                        break;
                     case "InitialActivationDate":
                        settings.InitialActivationDate = MesaUtilsBase.ParseDate(xmlReader.ReadString());
                        break;
                     case "LastLicensingUpdateDate":
                        settings.LastLicensingUpdateDate = MesaUtilsBase.ParseDate(xmlReader.ReadString());
                        break;
                     case "MailServerName":
                        settings.MailServerName = xmlReader.ReadString();
                        break;
                     case "MailPort":
                        // An unparseable port falls back to 25. Because the property setter raises
                        // MailPortSpecified, that 25 is then passed to the mail settings.
                        settings.MailPort = MesaUtilsBase.ParseInteger(xmlReader.ReadString(), 25);
                        break;
                     case "MailAuthorizationRequired":
                        settings.MailAuthorizationRequired = MesaUtilsBase.ParseBoolean(xmlReader.ReadString(), false);
                        break;
                     case "MailUserId":
                        settings.MailUserId = xmlReader.ReadString();
                        break;
                     case "MailPassword":
                        settings.MailPassword = xmlReader.ReadString();
                        break;
                     case "MailTorlaroMailAdministrator":
                        settings.MailTorlaroMailAdministrator = xmlReader.ReadString();
                        break;
                     case "MailTorlaroMailAdministratorEMail":
                        settings.MailTorlaroMailAdministratorEMail = xmlReader.ReadString();
                        break;
                     case "MailInitialized":
                        // Assigning through the property raises MailInitializedSpecified, so Load
                        // skips its inference from MailServerName.
                        settings.MailInitialized = MesaUtilsBase.ParseBoolean(xmlReader.ReadString(), false);
                        break;
                     case "TorlaroFileLocation":
                        settings.TorlaroFileLocation = xmlReader.ReadString();
                        break;
                     case "NotificationServiceInitialized":
                        settings.NotificationServiceInitialized = MesaUtilsBase.ParseBoolean(xmlReader.ReadString(), false);
                        break;
                     case "TorlaroPdfServiceUrl":
                        settings.TorlaroPdfServiceUrl = xmlReader.ReadString();
                        break;
                     case "EndpointUrl":
                        settings.EndpointUrl = xmlReader.ReadString();
                        break;
                  }
               }
            }
         }

         return settings;
      }
      #endregion

      #endregion

      #region Private Methods

      /// <summary>
      /// Local means the directory of the executing assembly. Otherwise it is that directory's
      /// parent (".."), so both locations use the same FILENAME.
      /// </summary>
      private static string GetConfigDirectory(bool isLocal)
      {
         if (isLocal)
         {
            return (MesaUtilsBase.GetAssemblyDirectory());
         }
         else
         {
            return (MesaUtilsBase.GetAssemblyDirectory(@".."));
         }
      }

      #endregion

      #region Public Methods

      /// <summary>
      /// Gets the SQL Server Connection String using the settings stored within the ServerConfig.
      /// </summary>
      /// <returns>SQL connection string for pass-through.</returns>
      public string GetConnectionString()
      {
         // Uses the stored UserId and Password. The overload lets callers connect as someone else
         // against the same server and database.
         return GetConnectionString(UserId, Password);
      }

      /// <summary>
      /// Gets the SQL Server Connection String using the server and database stored within the ServerConfig.
      /// </summary>
      /// <param name="userName">SQL Server user name.</param>
      /// <param name="password">SQL Server user password.</param>
      /// <returns>SQL connection string for pass-through.</returns>
      public string GetConnectionString(string userName, string password)
      {
         // The builder quotes values containing ';' or quotes, so such a password stays one
         // keyword value. With the defaults this starts "Data Source=(local)\Torlaro;Initial
         // Catalog=Torlaro;User ID=Torlaro;…".
         SqlConnectionStringBuilder sqlBuilder = new SqlConnectionStringBuilder() {
            DataSource = DatabaseServerName,
            InitialCatalog = DatabaseName,
            UserID = userName,
            Password = password
         };

         return sqlBuilder.ToString();
      }

      /// <summary>
      /// Retrieve mail settings.
      /// </summary>
      /// <returns>CB specific mail settings</returns>
      public CBMail GetMailSettings()
      {
         CBMail cbMail = null;

         // This returns null when mail is not initialized, so callers must handle a null result.
         if (MailInitialized)
         {
            cbMail = new CBMail();
            cbMail.Host = MailServerName;
            // An unflagged port is left to CBMail's own default instead of 25.
            if (MailPortSpecified)
            {
               cbMail.Port = MailPort;
            }
            // Stored credentials are passed only when authorization is required. Otherwise
            // MailUserId and MailPassword are ignored even if set.
            if (MailAuthorizationRequired)
            {
               cbMail.UserName = MailUserId;
               cbMail.Password = MailPassword;
            }
         }

         return cbMail;
      }

      #region Log Files

      #region Updating

      /// <summary>
      /// Update the "real" log configuration files with the settings to be stored in the server
      /// configuration file.
      /// </summary>
      /// <param name="installDirectory">Server install directory</param>
      /// <param name="filesDirectory">Server files directory</param>
      public static void UpdateServerLogFilePaths(string installDirectory, string filesDirectory)
      {
         // The three files are updated independently. Each update does nothing when its file or
         // target node is missing.
         UpdateExceptionLogPath(installDirectory, filesDirectory);
         UpdateServiceLogPath(installDirectory, filesDirectory);
         UpdateServiceExceptionLogPath(installDirectory, filesDirectory);
      }

      /// <summary>
      /// Update Server (business logic) Exception log location in configuration file.
      /// </summary>
      /// <param name="installDirectory">Server install directory</param>
      /// <param name="filesDirectory">Server files directory</param>
      public static void UpdateExceptionLogPath(string installDirectory, string filesDirectory)
      {
         string logFilePath = String.Empty;
         // filesDirectory used to be for the complete file path of the log file.  For backward support,
         // we'll assume that if it's missing an extension, it's a path and go default filename
         if (String.IsNullOrEmpty(Path.GetExtension(filesDirectory)))
         {
            // For example, "D:\Files" becomes "D:\Files\Exception.log", while
            // "D:\Files\Server.log" is kept as given. A directory whose name contains a dot, such
            // as "Files.v2", is therefore treated as a file path.
            logFilePath = Path.Combine(filesDirectory, EXCEPTIONLOGFILENAME);
         }
         else
         {
            logFilePath = filesDirectory;
         }
         string configFilePath = Path.Combine(installDirectory, EXCEPTIONLOGCONFIGFILE);

         SetExceptionLog(logFilePath, configFilePath);
      }

      /// <summary>
      /// Retrieve Server (business logic) exception log location.
      /// </summary>
      /// <param name="installDirectory">Server install directory</param>
      /// <returns>Path (with filename) of server exception log</returns>
      public static string GetExceptionLogPath(string installDirectory)
      {
         // This returns the fileName currently set on the Flat File Sink, or an empty string when
         // the config file, the sink or the attribute is missing.
         XmlAttribute fileNameAttr = GetExceptionLogAttribute(Path.Combine(installDirectory, EXCEPTIONLOGCONFIGFILE));

         if (fileNameAttr != null)
         {
            return fileNameAttr.Value;
         }
         return string.Empty;
      }

      /// <summary>
      /// Write out log file path to LoggingDistributorConfiguration config file
      /// </summary>
      /// <param name="logFilePath">Log file's complete path</param>
      /// <param name="configFilePath">Configuration file's complete path</param>
      private static void SetExceptionLog(string logFilePath, string configFilePath)
      {
         XmlAttribute fileNameAttr = null;
         try
         {
            // A missing file, sink or attribute means nothing is written. Malformed XML throws out
            // of this method, because only access errors are caught.
            fileNameAttr = GetExceptionLogAttribute(configFilePath);
            if (fileNameAttr != null)
            {
               fileNameAttr.Value = logFilePath;
               fileNameAttr.OwnerDocument.Save(configFilePath);
            }
         }
         catch (UnauthorizedAccessException)
         {
            // The retry saves the document already loaded and changed, and only when the attribute
            // was found. If access cannot be changed, the failure is swallowed.
            if (MesaUtilsBase.SetNormalFileAccess(configFilePath) && fileNameAttr != null)
            {
               fileNameAttr.OwnerDocument.Save(configFilePath);
            }
         }
      }

      /// <summary>
      /// Access the log path attribute
      /// </summary>
      /// <param name="configFilePath">Configuration file's complete path</param>
      /// <returns>XML node attribute containing log file's complete path</returns>
      private static XmlAttribute GetExceptionLogAttribute(string configFilePath)
      {
         // The returned attribute keeps its OwnerDocument, which the caller saves back to the same
         // path.
         var doc = new XmlDocument();
         if (File.Exists(configFilePath))
         {
            doc.Load(configFilePath);
            var manager = new XmlNamespaceManager(doc.NameTable);
            // XPath 1.0 has no default namespace, so elements in this namespace must be addressed
            // through a prefix. The unprefixed outer steps match elements that are in no
            // namespace.
            manager.AddNamespace("e", @"http://www.microsoft.com/practices/enterpriselibrary/08-31-2004/loggingdistributor");
            // Path for Exception Handling
            string strPath = @"//loggingDistributorConfiguration/xmlSerializerSection/e:enterpriseLibrary.loggingDistributorSettings/e:sinks/e:sink[@name='Flat File Sink']";
            var fileNameNode = doc.SelectSingleNode(strPath, manager);
            if (fileNameNode != null)
            {
               // This is null when the sink has no fileName attribute.
               return fileNameNode.Attributes["fileName"];
            }
         }
         return null;
      }

      /// <summary>
      /// Write out log file path to service log configuration file
      /// </summary>
      /// <param name="configFilePath">Log configuration file's complete path</param>
      /// <param name="logFilePath">Log file's complete path</param>
      public static void UpdateServiceLogPathConfig(string configFilePath, string logFilePath)
      {
         XmlDocument doc = new XmlDocument();

         try
         {
            if (File.Exists(configFilePath))
            {
               doc.Load(configFilePath);
               // The per-source trace listener is tried first. The sharedListeners layout is used
               // only when it is missing, and only the first matching node is changed.
               string strPath = @"//configuration/system.diagnostics/sources/source[@name='System.ServiceModel']/listeners/add[@name='traceListener']";
               XmlNode node = doc.SelectSingleNode(strPath);
               if (node == null)
               {
                  strPath = @"//configuration/system.diagnostics/sharedListeners/add[@name='ServiceModelListener']";
                  node = doc.SelectSingleNode(strPath);
               }
               if (node != null)
               {
                  // initializeData holds the path the listener writes to. Without it, the file is
                  // left untouched.
                  XmlAttribute pathAttr = node.Attributes["initializeData"];
                  if (pathAttr != null)
                  {
                     pathAttr.Value = logFilePath;
                     doc.Save(configFilePath);
                  }
               }
            }
         }
         catch (UnauthorizedAccessException)
         {
            // The retry saves the document as modified before the exception. If access cannot be
            // changed, the failure is swallowed.
            if (MesaUtilsBase.SetNormalFileAccess(configFilePath))
            {
               doc.Save(configFilePath);
            }
         }
      }

      /// <summary>
      /// Update Service (WCF) Exception log location in configuration file.
      /// </summary>
      /// <param name="installDirectory">Server install directory</param>
      /// <param name="filesDirectory">Server files directory</param>
      private static void UpdateServiceExceptionLogPath(string installDirectory, string filesDirectory)
      {
         // Unlike UpdateExceptionLogPath, filesDirectory is always treated as a directory here,
         // with the fixed file name appended.
         string logFilePath = Path.Combine(filesDirectory, CRMEXCEPTIONLOGFILENAME);
         string configFilePath = Path.Combine(installDirectory, CRMEXCEPTIONLOGCONFIGFILE);

         SetExceptionLog(logFilePath, configFilePath);
      }

      /// <summary>
      /// Write out log file path to service log configuration files
      /// </summary>
      /// <param name="installDirectory">Server install directory</param>
      /// <param name="filesDirectory">Server files directory</param>
      public static void UpdateServiceLogPath(string installDirectory, string filesDirectory)
      {
         // The same Traces.svclog path is written to both the Windows service host config and the
         // Mobile web config.
         string logFilePath = Path.Combine(filesDirectory, SERVICELOGFILENAME);
         UpdateServiceLogPathConfig(Path.Combine(installDirectory, SERVICELOGCONFIGFILE), logFilePath);
         UpdateServiceLogPathConfig(Path.Combine(installDirectory, SERVICELOGWEBCONFIGFILE), logFilePath);
      }

      #endregion
      #endregion

      #region Web.Config

      /// <summary>
      /// Update machine name in all web.config files in the web directory tree.
      /// </summary>
      /// <param name="installDirectory">Server install directory</param>
      /// <param name="machineName">Server machine name</param>
      public static void UpdateMachineName(string installDirectory, string machineName)
      {
         // Three different files get three different edits: the remoting channel machineName, the
         // WCF base address prefix, and the web client endpoint address.
         string webClientsConfigFilePath = Path.Combine(installDirectory, @"web.config");
         string wcfConfigFilePath = Path.Combine(installDirectory, SERVICELOGWEBCONFIGFILE);
         string serviceConfigFilePath = Path.Combine(installDirectory, WEB_WEBCONFIGFILE);

         SetMachineName(webClientsConfigFilePath, machineName);
         SetWcfPrefix(wcfConfigFilePath, machineName);
         SetWebClientEndpoint(serviceConfigFilePath, machineName);
      }

      /// <summary>
      /// Fetch the machine name that's being used by the Client/Server Architecture.
      /// It's stored in the remoting channel of web.config.
      /// </summary>
      /// <param name="installDirectory">Server install directory</param>
      /// <returns>A string containing the machine name; string.Empty if not configured.</returns>
      public static string GetMachineName(string installDirectory)
      {
         XmlElement machineElement = GetMachineNameElement(Path.Combine(installDirectory, "web.config"));
         if (machineElement != null)
         {
            // GetAttribute returns an empty string when the attribute is absent, so both "not
            // configured" cases give string.Empty.
            return machineElement.GetAttribute("machineName");
         }
         return string.Empty;
      }

      /// <summary>
      /// Set the machine name in the specified web.config file.
      /// </summary>
      /// <param name="configFilePath">Complete path to web.config file.</param>
      /// <param name="value">A string containing the machine name to use for the Client/Server Architecture.</param>
      private static void SetMachineName(string configFilePath, string value)
      {
         XmlElement remotingElement = GetMachineNameElement(configFilePath);

         try
         {
            if (remotingElement != null)
            {
               // A null or empty name removes the attribute instead of writing an empty value.
               if (!string.IsNullOrEmpty(value))
               {
                  remotingElement.SetAttribute("machineName", value);
               }
               else
               {
                  remotingElement.RemoveAttribute("machineName");
               }
               remotingElement.OwnerDocument.Save(configFilePath);
            }
         }
         catch (UnauthorizedAccessException)
         {
            if (MesaUtilsBase.SetNormalFileAccess(configFilePath))
            {
               if (remotingElement != null)
               {
                  remotingElement.OwnerDocument.Save(configFilePath);
               }
            }
         }
      }

      /// <summary>
      /// Access the element containing machineName.
      /// </summary>
      /// <param name="configFilePath">Complete filepath to web.config for web clients</param>
      /// <returns>Remoting channel element containing machineName</returns>
      private static XmlElement GetMachineNameElement(string configFilePath)
      {
         var doc = new XmlDocument();
         if (File.Exists(configFilePath))
         {
            doc.Load(configFilePath);
            string strPath = @"//configuration/system.runtime.remoting/application/channels/channel";
            // Only the first channel is used. When there is no such node, or it is not an element,
            // the result is null and nothing is changed.
            return doc.SelectSingleNode(strPath) as XmlElement;
         }
         return null;
      }

      /// <summary>
      /// Set the WCF prefix in the specified web.config file.
      /// </summary>
      /// <param name="configFilePath">Complete path to web.config file.</param>
      /// <param name="machineName">A string containing the machine name to use for the Client/Server Architecture.</param>
      private static void SetWcfPrefix(string configFilePath, string machineName)
      {
         XmlDocument doc = new XmlDocument();
         if (File.Exists(configFilePath))
         {
            try
            {
               doc.Load(configFilePath);
               string strPath = @"//configuration/system.serviceModel/serviceHostingEnvironment/baseAddressPrefixFilters/add";
               if (doc.SelectSingleNode(strPath) is XmlElement prefixElement)
               {
                  string prefix = string.Format("http://{0}:80", machineName);
                  prefixElement.SetAttribute("prefix", prefix);
                  doc.Save(configFilePath);
               }
            }
            catch (UnauthorizedAccessException)
            {
               if (MesaUtilsBase.SetNormalFileAccess(configFilePath))
               {
                  if (doc != null)
                  {
                     doc.Save(configFilePath);
                  }
               }
            }
         }
      }

      /// <summary>
      /// Set the endpoint for web client in specified web.config file.
      /// </summary>
      /// <param name="configFilePath">Complete path to web.config file.</param>
      /// <param name="machineName">A string containing the machine name to use for the Client/Server Architecture.</param>
      private static void SetWebClientEndpoint(string configFilePath, string machineName)
      {
         if (File.Exists(configFilePath))
         {
            XmlDocument doc = new XmlDocument();
            try
            {
               doc.Load(configFilePath);
               string strPath = @"//configuration/system.serviceModel/client/endpoint";
               if (doc.SelectSingleNode(strPath) is XmlElement clientEndpoint)
               {
                  string address = string.Format("http://{0}/Mobile/crm/api", machineName);
                  clientEndpoint.SetAttribute("address", address);
                  doc.Save(configFilePath);
               }
            }
            catch (UnauthorizedAccessException)
            {
               if (MesaUtilsBase.SetNormalFileAccess(configFilePath))
               {
                  if (doc != null)
                  {
                     doc.Save(configFilePath);
                  }
               }
            }
         }
      }

      #endregion

      #endregion
   }
}
