using System;
using System.Threading.Tasks;
using IdentityModel.OidcClient.Browser;

namespace Auth0API
{
	public partial class Auth0APIHelper
	{
		/// <summary>
		/// Logout for callers on the UI thread: awaits the client's logout there instead of on a
		/// thread of its own. Returns an empty string on success, else the error (or the result
		/// type's name), as Logout does.
		/// </summary>
		public async Task<string> LogoutAsync()
		{
			LogoutResult result = new LogoutResult();
			try
			{
				result.BrowserResultType = await _client.LogoutAsync();
			}
			catch (Exception ex)
			{
				result.Error = ex.Message;
				result.BrowserResultType = BrowserResultType.UnknownError;
			}

			if( result.BrowserResultType != BrowserResultType.Success )
			{
				return !string.IsNullOrEmpty( result.Error ) ? result.Error : result.BrowserResultType.ToString();
			}
			return string.Empty;
		}
	}
}
