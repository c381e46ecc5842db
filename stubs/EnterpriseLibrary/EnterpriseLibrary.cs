// Stand-in for Microsoft Enterprise Library (ExceptionHandling, Logging, Configuration): the policies, log writes and settings the project calls.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace Microsoft.Practices.EnterpriseLibrary.Logging
{
	/// <summary>Writes log entries to System.Diagnostics.Trace and to EnterpriseLibrary.log in the temp folder.</summary>
	public static class Logger
	{
		private static readonly object _lock = new object();

		public static string LogFilePath { get; set; } = Path.Combine(Path.GetTempPath(), "EnterpriseLibrary.log");

		public static void Write(object message) { Write(message, "General"); }

		public static void Write(object message, string category)
		{
			string line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}", DateTime.Now, category, message);
			Trace.WriteLine(line);
			try
			{
				lock (_lock) File.AppendAllText(LogFilePath, line + Environment.NewLine);
			}
			catch (IOException) { }
			catch (UnauthorizedAccessException) { }
		}
	}
}

namespace Microsoft.Practices.EnterpriseLibrary.ExceptionHandling
{
	public static class ExceptionPolicy
	{
		/// <summary>Logs the exception under the policy's name; returns whether the caller should rethrow (never, for the resume policies used).</summary>
		public static bool HandleException(Exception exceptionToHandle, string policyName)
		{
			if (exceptionToHandle == null) throw new ArgumentNullException(nameof(exceptionToHandle));
			Logging.Logger.Write(exceptionToHandle.ToString(), policyName);
			return false;
		}
	}
}

namespace Microsoft.Practices.EnterpriseLibrary.Configuration
{
	public class StorageProviderData
	{
		public string Name { get; set; }
	}

	public class XmlFileStorageProviderData : StorageProviderData
	{
		public string Path { get; set; }
	}

	public class ConfigurationSectionData
	{
		public string Name { get; set; }
		public StorageProviderData StorageProvider { get; set; }
	}

	public class ConfigurationSectionDataCollection
	{
		private readonly Dictionary<string, ConfigurationSectionData> _sections = new Dictionary<string, ConfigurationSectionData>();
		public bool Contains(string name) { return _sections.ContainsKey(name); }
		public ConfigurationSectionData this[string name] { get { return _sections.TryGetValue(name, out var s) ? s : null; } }
		public void Add(ConfigurationSectionData section) { _sections[section.Name] = section; }
	}

	/// <summary>The "enterpriselibrary.configurationSettings" section: where each named section is stored.</summary>
	public class ConfigurationSettings
	{
		public ConfigurationSectionDataCollection ConfigurationSections { get; } = new ConfigurationSectionDataCollection();
	}
}
