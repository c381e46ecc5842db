/*
 * Builds the report web application and API base URLs, and a config file name for each host, from
 * the server's WebBaseUrl setting at construction. The config file names are exposed through
 * read-only properties. Only the scheme and host of that URL are kept, so any port or path is
 * dropped.
 */
using System;

using MesaUtilities;
using AlvaNo;

namespace Torlaro.Exago
{
	public class ExagoProcessor
	{
		public String ConfigFileName
		{
			get
			{
				return _configFileName;
			}
		}
		public string BaseConfigFileName
		{
			get
			{
				return _baseConfigFileName;
			}
		}

		private Guid _sessionId = Guid.Empty;
		private String _webAppBaseUrl = String.Empty;
		private String _apiBaseUrl = String.Empty;

		private string _configFileName = String.Empty;
		private string _baseConfigFileName = String.Empty;

		private string _connStr = String.Empty;

		private string _databaseName = String.Empty;
		#region CONSTRUCTORS

		public ExagoProcessor(TorlaroServerData _serverData, Guid? sessionId = null)
		{
			// A null or Guid.Empty session id leaves _sessionId at Guid.Empty.
			if (sessionId.HasValue && sessionId.Value != Guid.Empty)
			{
				this._sessionId = sessionId.Value;
			}

			this._baseConfigFileName = "WebReports";
			// The Uri constructor throws if the WebBaseUrl setting is not a valid absolute URI.
			Uri u = new Uri(_serverData.GetServerSetting("WebBaseUrl"));
			// DnsSafeHost is preferred and Host is the fallback; if both are empty, both URLs and
			// _configFileName stay empty.
			if (!string.IsNullOrEmpty(u.DnsSafeHost))
			{
				_apiBaseUrl = $"{u.Scheme}://{u.DnsSafeHost}/exagowebapi";
				_webAppBaseUrl = $"{u.Scheme}://{u.DnsSafeHost}/exago";
				// The first dot-separated label names the config file, so a host alpha.beta.gamma
				// gives alpha_WebReports.
				string[] splitHost = u.DnsSafeHost.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
				if (splitHost.Length > 0)
				{
					this._configFileName = $"{splitHost[0]}_WebReports";
				}
			}
			else if (!string.IsNullOrEmpty(u.Host))
			{
				_apiBaseUrl = $"{u.Scheme}://{u.Host}/exagowebapi";
				_webAppBaseUrl = $"{u.Scheme}://{u.Host}/exago";
				string[] splitHost = u.Host.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
				if (splitHost.Length > 0)
				{
					this._configFileName = $"{splitHost[0]}_WebReports";
				}
			}
		}
		#endregion
	}

}
