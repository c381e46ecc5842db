/*
 * Loads, holds and saves the client's connection settings and its list of known servers as an XML
 * file. `Instance` loads the shared object lazily. `Load` picks a file through `GetFilePath` and
 * deserializes it. If that throws, it falls back to a hand-written element reader for older files.
 * It then decrypts stored credentials, drops unusable server entries, and re-saves when the data
 * came from that fallback or from defaults. `Save` copies plaintext passwords and tokens into the
 * `Encrypted*` properties before serializing, because the plaintext ones are excluded from XML.
 * The static `UpdateConfiguration` and removal helpers all change that shared instance in memory
 * and leave saving to the caller.
 */
using MesaSecurity;
using MesaUtilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Serialization;

namespace Mesa.Config
{
	public class ClientConfig
	{
		/// <summary>
		/// Marked volatile so a thread passing the unlocked null check in `Instance` sees a fully
		/// published reference assigned by another thread.
		/// </summary>
		private static volatile ClientConfig _instance;
		private static object syncRoot = new object();
		private const string FILENAME = "ClientConfiguration.config";
		/// <summary>
		/// App setting name; when it parses as true, `GetFilePath` skips both per-user locations
		/// and uses the file beside the assembly.
		/// </summary>
		private const string ALWAYSUSELOCALFILEKEY = "UseLocalFile";
		private bool _logging;
		private bool _connectAutomatically;
		private bool _savePassword;
		private bool _connectLocal;
		private bool _developerTools;
		public static ClientConfig Instance
		{
			get
			{
				// Double-checked locking: the outer test avoids taking the lock once loaded, and
				// the inner test stops two threads that both saw null from each running `Load`.
				if (_instance == null)
				{
					lock (syncRoot)
					{
						if (_instance == null)
						{
							_instance = Load();
						}
					}
				}

				return _instance;
			}
		}

		private static string LEGACYFILEPATH => MesaUtilities.MesaUtilsBase.GetAssemblyDirectory(FILENAME);
		/// <summary>
		/// Tries the per-user AppData location first, then a folder named after the Windows user
		/// name, then the assembly directory. `Path.Combine` with `FILENAME` never yields an empty
		/// string, so with `checkExists` false (as `Save` passes) the AppData path is always
		/// returned unless the app setting is true. With true (as `Load` passes), the first
		/// existing file wins, and if none exists the assembly-directory path is returned for
		/// `Load` to test.
		/// </summary>
		private static string GetFilePath(bool checkExists)
		{
			if (!MesaUtilsBase.ParseBoolean(MesaUtilsBase.GetSafeAppSetting(ALWAYSUSELOCALFILEKEY), false))
			{
				// The original "Legacy" location of the file is near the binaries, where the
				// config does not have user permissions settings and writes can fail
				// because the install dir is Read-Only.

				string filePath = Path.Combine(GetAppDataDirectory(), FILENAME);
				if (!string.IsNullOrEmpty(filePath))
				{
					if (!checkExists || File.Exists(filePath))
					{
						return filePath;
					}
				}
				filePath = Path.Combine(GetLegacyTerminalServicesDirectory(), FILENAME);
				if (!string.IsNullOrEmpty(filePath))
				{
					if (!checkExists || File.Exists(filePath))
					{
						return filePath;
					}
				}
			}
			return LEGACYFILEPATH;
		}

		private static string GetAppDataDirectory()
		{
			// Creates the AppData folder and a subfolder named after a hash of the lower-cased
			// assembly directory, so each install location gets its own file regardless of path
			// casing; this runs, creating folders, even when only loading.
			string appDataDir = VerifyDirectory(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Torlaro");
			string binDir = MesaUtilsBase.EncryptSHA1(MesaUtilsBase.GetAssemblyDirectory().ToLower());
			// Any character of the hash string that is invalid in a file name or path is replaced
			// by an underscore before it becomes a folder name.
			string invalid = (new string(Path.GetInvalidFileNameChars()) + new string(Path.GetInvalidPathChars()));
			Regex reg = new Regex(string.Format("[{0}]", Regex.Escape(invalid)));
			binDir = reg.Replace(binDir, "_");
			return VerifyDirectory(appDataDir, binDir);
		}

		private static string GetLegacyTerminalServicesDirectory()
		{
			// Resolves "Users" through the same helper used for the assembly-directory file, then
			// appends the current Windows user name; unlike the AppData path, this folder is not
			// created here.
			string usersDir = MesaUtilsBase.GetAssemblyDirectory("Users");
			string userName = Environment.UserName;

			return Path.Combine(usersDir, userName);
		}

		private static string VerifyDirectory(string path, string directory)
		{
			// `Directory.CreateDirectory` also creates missing parent folders, and the combined
			// path is returned whether or not it already existed.
			string directoryPath = Path.Combine(path, directory);
			if (!Directory.Exists(directoryPath))
			{
				Directory.CreateDirectory(directoryPath);
			}

			return directoryPath;
		}

		/// <summary>
		/// `XmlSerializer` omits a property whose value equals its `DefaultValue`, and a missing
		/// element leaves the field initializer in place, so each initializer must match its
		/// attribute or saved values will change on reload.
		/// </summary>
		[DefaultValue("")]
		public string LastServerConnected
		{
			get { return _lastServerConnected; }
			set { _lastServerConnected = value; }
		}
		private string _lastServerConnected = string.Empty;

		[DefaultValue("")]
		public string LastOutlookServer
		{
			get { return _lastOutlookServer; }
			set { _lastOutlookServer = value; }
		}
		private string _lastOutlookServer = string.Empty;

		[DefaultValue(false)]
		public bool Logging
		{
			get { return _logging; }
			set { _logging = value; }
		}

		[DefaultValue(false)]
		public bool ConnectAutomatically
		{
			get { return _connectAutomatically; }
			set { _connectAutomatically = value; }
		}

		[DefaultValue(false)]
		public bool SavePassword
		{
			get { return _savePassword; }
			set { _savePassword = value; }
		}

		/// <summary>
		/// The default here is true, matched by the `true` initializer on `_allowMultipleInstance`
		/// below; the two must change together.
		/// </summary>
		[DefaultValue(true)]
		public bool AllowMultipleInstances
		{
			get { return _allowMultipleInstance; }
			set { _allowMultipleInstance = value; }
		}
		private bool _allowMultipleInstance = true;

		[DefaultValue(false)]
		public bool ConnectLocal
		{
			get { return _connectLocal; }
			set { _connectLocal = value; }
		}

		[DefaultValue(false)]
		public bool DeveloperTools
		{
			get { return _developerTools; }
			set { _developerTools = value; }
		}

		[DefaultValue(false)]
		public bool AlwaysGetFullSchema { get; set; }

		/// <summary>
		/// `XmlSerializer` needs this public parameterless constructor; `FromLegacy` and `Load`
		/// also use it to get a config with all defaults.
		/// </summary>
		public ClientConfig()
		{
			AlwaysGetFullSchema = false;
		}

		public List<CbServerInfo> ServerList
		{
			get { return _serverList; }
			// A null assignment, including one from deserialization, becomes an empty list, so
			// callers can iterate and add without null checks.
			set
			{
				if (value == null)
				{
					_serverList = new List<CbServerInfo>();
				}
				else
				{
					_serverList = value;
				}
			}
		}
		private List<CbServerInfo> _serverList = new List<CbServerInfo>();

		/// <summary>
		/// Linear scan returning the first entry whose `FriendlyName` matches per
		/// `StringsAreEqual`, or null when none does or the list is empty.
		/// </summary>
		public CbServerInfo GetServerByName(string friendlyName)
		{
			CbServerInfo cbsi = null;
			for (int x = 0; x < ServerList.Count; x++)
			{
				cbsi = ServerList[x];
				if (MesaUtilsBase.StringsAreEqual(cbsi.FriendlyName, friendlyName))
				{
					return cbsi;
				}
			}
			return null;
		}

		public string GetServerUrl(string friendlyName)
		{
			return GetServerUrl(GetServerByName(friendlyName));
		}

		public static string GetServerUrl(CbServerInfo server)
		{
			string url = string.Empty;
			if (server != null)
			{
				string urlFormat = string.Empty;
				string machineName = string.Empty;
				if (!string.IsNullOrEmpty(server.MachineName))
				{
					machineName = server.MachineName.Trim();
				}
				if (string.IsNullOrEmpty(machineName))
				{
					machineName = "localhost";
				}
				string instanceName = string.Empty;
				if (!string.IsNullOrEmpty(server.InstanceName))
				{
					instanceName = server.InstanceName.Trim();
				}
				if ((server.Port != 80) && (!string.IsNullOrEmpty(instanceName)))
				{
					urlFormat = "{3}://{0}:{2}/{1}/";
				}
				else if (server.Port != 80)
				{
					urlFormat = "{3}://{0}:{2}/";
				}
				else if (!string.IsNullOrEmpty(instanceName))
				{
					urlFormat = "{3}://{0}/{1}/";
				}
				else
				{
					urlFormat = "{3}://{0}/";
				}
				// Placeholders: {0} host, {1} instance, {2} port, {3} scheme.
				url = string.Format(urlFormat, machineName, instanceName, server.Port.ToString(), server.UseSSL ? "https" : "http");
			}
			return url;
		}

		public static CbServerInfo CreateServerInfo(string url)
		{
			return CreateServerInfo(url, "", "", null);
		}

		public static CbServerInfo CreateServerInfo(string url, string username)
		{
			return CreateServerInfo(url, username, "", null);
		}

		public static CbServerInfo CreateServerInfo(string url, SSOUserProfile userProfile)
		{
			return CreateServerInfo(url, "", "", userProfile);
		}

		public static CbServerInfo CreateServerInfo(string url, string username, string password, SSOUserProfile userProfile = null)
		{
			if (username == null)
			{
				username = "";
			}
			if (password == null)
			{
				password = "";
			}
			string name = url;
			if (url.StartsWith("http://"))
			{
				name = url.Substring("http://".Length);
			}
			else if (!url.StartsWith("https://"))
			{
				url = "http://" + url;
			}
			// `Uri` throws `UriFormatException` for malformed input; without an explicit port,
			// `Uri.Port` is 80 for http and 443 for https.
			Uri uri = new Uri(url);
			CbServerInfo serverInfo = new CbServerInfo
			{
				FriendlyName = name,
				MachineName = uri.Host,
				Port = uri.Port,
				UseSSL = uri.Scheme == Uri.UriSchemeHttps,
				UserName = username,
				Password = password,
				SSOUserProfile = userProfile
			};
			string instanceName = uri.AbsolutePath.Trim(new Char[] { '/' });
			// When the URL has no path, `InstanceName` keeps the `CbServerInfo` default "Torlaro",
			// so `GetServerUrl` will still add that segment.
			if (!string.IsNullOrEmpty(instanceName))
			{
				serverInfo.InstanceName = instanceName;
			}
			return serverInfo;
		}

		public static CbServerInfo UpdateConfiguration(string availableServer)
		{
			return UpdateConfiguration(availableServer, "", "");
		}

		public static CbServerInfo UpdateConfiguration(string availableServer, string username)
		{
			return UpdateConfiguration(availableServer, username, "");
		}

		public static CbServerInfo UpdateConfiguration(string availableServer, string username, string password)
		{
			return UpdateConfiguration(availableServer, username, password, null);
		}

		public static CbServerInfo UpdateConfiguration(string availableServer, SSOUserProfile userProfile)
		{
			return UpdateConfiguration(availableServer, "", "", null, userProfile);
		}

		public static CbServerInfo UpdateConfiguration(string availableServer, string username, string password, bool? savePassword, SSOUserProfile userProfile = null)
		{
			CbServerInfo newKnownServer = null;
			if (savePassword != null)
			{
				Instance.SavePassword = savePassword.Value;
			}

			if (!Instance.SavePassword)
			{
				password = "";
			}

			CbServerInfo knownServer = Instance.GetServerByName(availableServer);

			if (knownServer == null)
			{
				newKnownServer = CreateServerInfo(availableServer, username, password, userProfile);
				knownServer = Instance.GetServerByName(newKnownServer.FriendlyName);
			}

			if (knownServer != null)
			{
				// Discarding the parsed entry here makes the null return mean "an existing server
				// was updated".
				newKnownServer = null;
				availableServer = knownServer.FriendlyName;
				knownServer.UserName = username;
				knownServer.Password = password;
				knownServer.SSOUserProfile = userProfile;
			}
			else
			{
				availableServer = newKnownServer.FriendlyName;
				Instance.ServerList.Add(newKnownServer);
			}

			Instance.LastOutlookServer = availableServer;

			return newKnownServer;
		}

		/// <summary>
		/// `List.Remove` matches by `Equals`, which `CbServerInfo` does not override, so a
		/// different object with the same data is removed through the fallback instead: the first
		/// entry with an ordinally equal `FriendlyName`.
		/// </summary>
		public static void RemoveServerFromConfiguration(CbServerInfo serverInfo)
		{
			if (!Instance.ServerList.Remove(serverInfo))
			{
				// check for serverinfo.friendly name to find the right server.
				int serverIndex = Instance.ServerList.FindIndex((CbServerInfo a) => a.FriendlyName == serverInfo.FriendlyName);
				if (serverIndex >= 0)
				{
					Instance.ServerList.RemoveAt(serverIndex);
				}
			}
		}

		/// <summary>
		/// Prunes unusable entries and normalizes ports as a side effect before counting.
		/// </summary>
		public bool HasValidServers()
		{
			RemoveBlankServers();
			return ServerList.Count > 0;
		}

		/// <summary>
		/// Orders by `FriendlyName` through `CbServerInfo.CompareTo`.
		/// </summary>
		public void SortServers()
		{
			ServerList.Sort();
		}

		public void Save()
		{
			Save(true);
		}
		/// <summary>
		/// The public overload passes true: encrypted fields are refreshed from plaintext and
		/// invalid entries are dropped before serializing. On `UnauthorizedAccessException`, file
		/// access is reset and the write retried with false, since the encrypted fields were
		/// already filled by the first attempt. If the reset reports failure, the exception is
		/// rethrown.
		/// </summary>
		private void Save(bool encrypt)
		{
			string filePath = GetFilePath(false);

			try
			{
				if (encrypt)
				{
					EncryptPasswords();
					RemoveBlankServers();
				}
				MesaUtilsBase.SerializeToFile(filePath, (object)this);
			}
			catch (UnauthorizedAccessException ex)
			{
				if (MesaUtilsBase.SetNormalFileAccess(filePath))
				{
					Save(false);
				}
				else
				{
					throw ex;
				}
			}
		}

		/// <summary>
		/// Rewrites every entry's encrypted fields from current plaintext; an empty value, or a
		/// missing SSO profile for the tokens, clears the stored field. Plaintext `Password` and
		/// the profile are XML-ignored, so this is the only way credentials reach the file.
		/// </summary>
		private void EncryptPasswords()
		{
			CbServerInfo cbsi = null;
			string password = string.Empty;
			string accessToken = string.Empty;
			string idToken = string.Empty;
			string refreshToken = string.Empty;
			for (int x = 0; x < _serverList.Count; x++)
			{
				cbsi = _serverList[x];
				password = cbsi.Password;
				if (cbsi.SSOUserProfile != null)
				{
					accessToken = cbsi.SSOUserProfile.AccessToken;
					idToken = cbsi.SSOUserProfile.IdentityToken;
					refreshToken = cbsi.SSOUserProfile.RefreshToken;
				}
				else
				{
					accessToken = string.Empty;
					idToken = string.Empty;
					refreshToken = string.Empty;
				}
				if (!string.IsNullOrEmpty(password))
				{
					cbsi.EncryptedPassword = EncryptionHelper.GetEncryptedDPAPIString(password, "FenriNor");
				}
				else
				{
					cbsi.EncryptedPassword = string.Empty;
				}
				if (!string.IsNullOrEmpty(accessToken))
				{
					cbsi.EncryptedSSOAccessToken = EncryptionHelper.GetEncryptedDPAPIString(accessToken, "FenriNor");
				}
				else
				{
					cbsi.EncryptedSSOAccessToken = string.Empty;
				}
				if (!string.IsNullOrEmpty(idToken))
				{
					cbsi.EncryptedSSOIDToken = EncryptionHelper.GetEncryptedDPAPIString(idToken, "FenriNor");
				}
				else
				{
					cbsi.EncryptedSSOIDToken = string.Empty;
				}
				if (!string.IsNullOrEmpty(refreshToken))
				{
					cbsi.EncryptedSSORefreshToken = EncryptionHelper.GetEncryptedDPAPIString(refreshToken, "FenriNor");
				}
				else
				{
					cbsi.EncryptedSSORefreshToken = string.Empty;
				}
			}
		}

		/// <summary>
		/// Walks backwards so `RemoveAt` never shifts an index still to be visited. It drops null
		/// entries and those without a friendly or machine name, and turns port 0 into 80. A
		/// machine name ending in ":" plus its own port loses that suffix. Example: "srv:8080" with
		/// Port 8080 gives length 8-4-1=3, then `Remove(3,5)` leaves "srv".
		/// </summary>
		public void RemoveBlankServers()
		{
			CbServerInfo item = null;
			for (int x = ServerList.Count - 1; x >= 0; x--)
			{
				item = ServerList[x];
				if (item == null)
				{
					ServerList.RemoveAt(x);
					continue;
				}
				if (string.IsNullOrEmpty(item.FriendlyName) || string.IsNullOrEmpty(item.MachineName))
				{
					ServerList.RemoveAt(x);
					continue;
				}
				if (item.Port == 0)
				{
					item.Port = 80;
				}
				if (item.MachineName.EndsWith(":" + item.Port.ToString()))
				{
					int usedLength = item.MachineName.Length - item.Port.ToString().Length - 1;
					item.MachineName = item.MachineName.Remove(usedLength, item.Port.ToString().Length + 1);
				}
			}
		}

		/// <summary>
		/// Errors from the fallback reader are not caught here. A missing file or a fallback read
		/// marks the result for saving, and `Save` writes to the AppData path. A modern file found
		/// in another location is used in place and not copied there by this method.
		/// </summary>
		public static ClientConfig Load()
		{
			ClientConfig cc = null;
			bool fromLegacy = false;
			string filePath = GetFilePath(true);
			if (File.Exists(filePath))
			{
				try
				{
					cc = MesaUtilsBase.DeSerializeFromFile<ClientConfig>(filePath);
				}
				catch
				{
					fromLegacy = true;
					cc = FromLegacy(filePath);
				}
			}
			if (cc == null)
			{
				cc = new ClientConfig();
				fromLegacy = true;
			}
			if (cc != null)
			{
				// Decryption must run before `RemoveBlankServers` and any `Save`, since `Save`
				// re-encrypts from the plaintext fields this fills.
				cc.DecryptPasswords();
				cc.RemoveBlankServers();
				if (fromLegacy)
				{
					cc.Save();
				}
			}
			return cc;
		}

		/// <summary>
		/// Scans elements by name only, ignoring nesting. Each `ServerInfo` element starts a new
		/// entry that later server-level elements fill, so those elements must follow a
		/// `ServerInfo` element. Older names are mapped: `LoginId` to `UserName`,
		/// `ConnectAutomaticallyToLastServer` and `AllowMultipleInstance` to current properties.
		/// Unknown elements are skipped, and unparsable numbers or booleans keep the current value.
		/// </summary>
		private static ClientConfig FromLegacy(string filePath)
		{
			ClientConfig cc = new ClientConfig();
			using (FileStream filestream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
			{
				using (XmlTextReader reader = new XmlTextReader(filestream))
				{
					// With no resolver, the reader does not fetch external resources such as DTDs
					// referenced by the file.
					reader.XmlResolver = null;
					CbServerInfo cbsi = null;
					while (reader.Read())
					{
						if (reader.NodeType != XmlNodeType.Element)
						{
							continue;
						}
						switch (reader.Name)
						{
							case "ServerInfo":
								cbsi = new CbServerInfo();
								cc.ServerList.Add(cbsi);
								break;
							case "FriendlyName":
								cbsi.FriendlyName = reader.ReadString();
								break;
							case "MachineName":
								cbsi.MachineName = reader.ReadString();
								break;
							case "InstanceName":
								cbsi.InstanceName = reader.ReadString();
								break;
							case "LoginId":
								cbsi.UserName = reader.ReadString();
								break;
							case "EncryptedPassword":
								cbsi.EncryptedPassword = reader.ReadString();
								break;
							case "Port":
								cbsi.Port = MesaUtilsBase.ParseInteger(reader.ReadString(), cbsi.Port);
								break;
							case "LastServerConnected":
								cc.LastServerConnected = reader.ReadString();
								break;
							case "LastOutlookServer":
								cc.LastOutlookServer = reader.ReadString();
								break;
							case "ConnectAutomaticallyToLastServer":
								cc.ConnectAutomatically = MesaUtilsBase.ParseBoolean(reader.ReadString(), cc.ConnectAutomatically);
								break;
							case "SavePassword":
								cc.SavePassword = MesaUtilsBase.ParseBoolean(reader.ReadString(), cc.SavePassword);
								break;
							case "AllowMultipleInstance":
								cc.AllowMultipleInstances = MesaUtilsBase.ParseBoolean(reader.ReadString(), cc.AllowMultipleInstances);
								break;
							case "Logging":
								cc.Logging = MesaUtilsBase.ParseBoolean(reader.ReadString(), cc.Logging);
								break;
							case "ConnectLocal":
								cc.ConnectLocal = MesaUtilsBase.ParseBoolean(reader.ReadString(), cc.ConnectLocal);
								break;
							case "DeveloperTools":
								cc.DeveloperTools = MesaUtilsBase.ParseBoolean(reader.ReadString(), cc.DeveloperTools);
								break;
							case "EncryptedSSOAccessToken":
								cbsi.EncryptedSSOAccessToken = reader.ReadString();
								break;
							case "EncryptedSSOIDToken":
								cbsi.EncryptedSSOIDToken = reader.ReadString();
								break;
							case "EncryptedSSORefreshToken":
								cbsi.EncryptedSSORefreshToken = reader.ReadString();
								break;
						}
					}
				}
			}
			return cc;
		}

		/// <summary>
		/// Every entry leaves with a non-null `SSOUserProfile`, even without stored tokens. Each
		/// value is decrypted in its own try block, so one unreadable value becomes empty without
		/// affecting the password or the other tokens.
		/// </summary>
		private void DecryptPasswords()
		{
			CbServerInfo cbsi = null;
			string password = string.Empty;
			string accessToken = string.Empty;
			string idToken = string.Empty;
			string refreshToken = string.Empty;
			for (int x = 0; x < _serverList.Count; x++)
			{
				cbsi = _serverList[x];
				password = cbsi.EncryptedPassword;
				accessToken = cbsi.EncryptedSSOAccessToken;
				idToken = cbsi.EncryptedSSOIDToken;
				refreshToken = cbsi.EncryptedSSORefreshToken;
				if (cbsi.SSOUserProfile == null)
				{
					cbsi.SSOUserProfile = new SSOUserProfile();
				}
				try
				{
					if (!string.IsNullOrEmpty(password))
					{
						cbsi.Password = EncryptionHelper.GetDecryptedDPAPIString("FenriNor", password);
					}
					else
					{
						cbsi.Password = string.Empty;
					}
				}
				catch
				{
					cbsi.Password = string.Empty;
				}
				try
				{
					if (!string.IsNullOrEmpty(accessToken))
					{
						cbsi.SSOUserProfile.AccessToken = EncryptionHelper.GetDecryptedDPAPIString("FenriNor", accessToken);
					}
					else
					{
						cbsi.SSOUserProfile.AccessToken = string.Empty;
					}
				}
				catch
				{
					cbsi.SSOUserProfile.AccessToken = string.Empty;
				}
				try
				{
					if (!string.IsNullOrEmpty(idToken))
					{
						cbsi.SSOUserProfile.IdentityToken = EncryptionHelper.GetDecryptedDPAPIString("FenriNor", idToken);
					}
					else
					{
						cbsi.SSOUserProfile.IdentityToken = string.Empty;
					}
				}
				catch
				{
					cbsi.SSOUserProfile.IdentityToken = string.Empty;
				}
				try
				{
					if (!string.IsNullOrEmpty(refreshToken))
					{
						cbsi.SSOUserProfile.RefreshToken = EncryptionHelper.GetDecryptedDPAPIString("FenriNor", refreshToken);
					}
					else
					{
						cbsi.SSOUserProfile.RefreshToken = string.Empty;
					}
				}
				catch
				{
					cbsi.SSOUserProfile.RefreshToken = string.Empty;
				}
			}
		}
	}

	/// <summary>
	/// One saved server. `FriendlyName` and `InstanceName` default to "Torlaro", and the plaintext
	/// password, SSO profile and server version are kept out of the XML.
	/// </summary>
	public class CbServerInfo : IComparable<CbServerInfo>
	{
		private string _friendlyName = "Torlaro";
		[DefaultValue("Torlaro")]
		public string FriendlyName
		{
			get { return _friendlyName; }
			set { _friendlyName = value; }
		}

		string _machineName = string.Empty;
		[DefaultValue("")]
		public string MachineName
		{
			get { return _machineName; }
			set { _machineName = value; }
		}

		private string _instanceName = "Torlaro";
		[DefaultValue("Torlaro")]
		public string InstanceName
		{
			get { return _instanceName; }
			set { _instanceName = value; }
		}

		private int _port = 80;
		[XmlIgnore]
		public bool PortSpecified = false;
		[DefaultValue(80)]
		public int Port
		{
			get { return _port; }
			set
			{
				if (value != _port)
				{
					_port = value;
					PortSpecified = true;
				}
			}
		}

		[DefaultValue(false)]
		public bool UseSSL { get; set; }

		/// <summary>
		/// Runtime-only information; excluded from XML, so it is never saved or loaded.
		/// </summary>
		private Version _serverVersion;
		[XmlIgnore]
		public Version ServerVersion
		{
			get { return _serverVersion; }
			set { _serverVersion = value; }
		}

		private string _userName = string.Empty;
		[DefaultValue("")]
		public string UserName
		{
			get { return _userName; }
			set { _userName = value; }
		}

		private string _password = string.Empty;
		[DefaultValue("")]
		[XmlIgnore]
		public string Password
		{
			get { return _password; }
			set { _password = value; }
		}

		private string _encryptedPassword = string.Empty;
		[DefaultValue("")]
		public string EncryptedPassword
		{
			get { return _encryptedPassword; }
			set { _encryptedPassword = value; }
		}

		[DefaultValue("")]
		public string EncryptedSSOAccessToken
		{
			get { return _encryptedSSOAccessToken; }
			set { _encryptedSSOAccessToken = value; }
		}
		private string _encryptedSSOAccessToken = string.Empty;

		[DefaultValue("")]
		public string EncryptedSSORefreshToken
		{
			get { return _encryptedSSORefreshToken; }
			set { _encryptedSSORefreshToken = value; }
		}
		private string _encryptedSSORefreshToken = string.Empty;

		[DefaultValue("")]
		public string EncryptedSSOIDToken
		{
			get { return _encryptedSSOIDToken; }
			set { _encryptedSSOIDToken = value; }
		}
		private string _encryptedSSOIDToken = string.Empty;

		[XmlIgnore]
		public MesaUtilities.SSOUserProfile SSOUserProfile { get; set; }

		/// <summary>
		/// Any instance sorts after null; otherwise order is the culture-sensitive comparison of
		/// friendly names.
		/// </summary>
		public int CompareTo(CbServerInfo other)
		{
			if (other == null)
			{
				return 1;
			}
			return string.Compare(this._friendlyName, other.FriendlyName);
		}

		/// <summary>
		/// Returns the built URL rather than the friendly name, so string conversion of an entry
		/// shows its address.
		/// </summary>
		public override string ToString()
		{
			return ClientConfig.GetServerUrl(this);
		}

	}
}
