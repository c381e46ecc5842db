/*
 * Signs a user in and out of Auth0 from a desktop app and turns the returned claims into an
 * SSOUserProfile. Login, Logout and GetUserInfo each start a new STA thread that runs its own WPF
 * dispatcher. The async Auth0Client call runs on that dispatcher, its outcome comes back through a
 * TaskCompletionSource, and the caller blocks on Task.Result until it arrives. Exceptions on the
 * worker become error results instead of propagating, so callers see failures as message text. The
 * constructor reads configuration, changes process-wide TLS settings and builds the one client all
 * calls share.
 */
using System;
using System.Collections.Generic;
using IdentityModel.OidcClient;
using IdentityModel.OidcClient.Results;
using MesaUtilities;
using Auth0.OidcClient;
using IdentityModel.OidcClient.Browser;
using System.Configuration;
using System.Net;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace Auth0API
{
	public partial class Auth0APIHelper
	{
		private readonly string _domain;
		private readonly string _clientId;
		/// <summary>
		/// Custom claim types. GetUserInfo and LoginToAuth0 each match on these separately, so a
		/// new claim must be added to both.
		/// </summary>
		private const string _namespaceCBUserId = "https://torlaro.com/cbuserid";
		private const string _namespaceIsAdmin = "https://torlaro.com/isadmin";
		private const string _namespaceSessionId = "https://torlaro.com/sessionid";
		private readonly Auth0Client _client;

		public Auth0APIHelper()
		{
			_domain = ConfigurationManager.AppSettings["auth0:Domain"];
			_clientId = ConfigurationManager.AppSettings["auth0:ClientId"];
			// If either setting is blank, construction fails with a generic message before any TLS
			// setting is changed.
			if( string.IsNullOrWhiteSpace( _domain ) || string.IsNullOrWhiteSpace(_clientId)) 
			{ 
				throw new Exception( "Cannot make the authorization request. If you continue to see this error, please contact Torlaro Support." ); 
			}
			// This changes ServicePointManager for the whole process, not just for this client.
			SetSecurityLevel();
			var options = new Auth0ClientOptions
			{
				Domain = _domain,
				ClientId = _clientId,
				Browser = new WebBrowserBrowser( "Authenticating...", 1024, 768 )
			};
			_client = new Auth0Client(options);
			// Copies the login redirect into the logout redirect on the same options object the
			// client was built from.
			options.PostLogoutRedirectUri = options.RedirectUri;
		}

		/// <summary>
		/// Never returns null. A null from LoginToAuth0 is replaced by a profile that carries a
		/// generic error message.
		/// </summary>
		public SSOUserProfile Login( string orgID )
		{
			SSOUserProfile user = LoginToAuth0( orgID );
			if( user == null )
			{
				user = new SSOUserProfile { ErrorMessage = "There was an unknown error during authentication." };
			}
			return user;
		}

		/// <summary>
		/// Returns an empty string on success. Otherwise it returns the exception message or, if
		/// that is empty, the browser result name, such as "UserCancel".
		/// </summary>
		public string Logout()
		{
			string msg = string.Empty;
			LogoutResult result = new LogoutResult();
			var tcs = new TaskCompletionSource<LogoutResult>();

			// The embedded browser runs on this STA thread. Dispatcher.Run pumps messages until
			// the finally block shuts the dispatcher down.
			var t = new Thread( () =>
			{
				Dispatcher dispatcher = Dispatcher.CurrentDispatcher;
				dispatcher.InvokeAsync( async () =>
				{
					try
					{
						LogoutResult ret = new LogoutResult
						{
							BrowserResultType = await _client.LogoutAsync()
						};
						tcs.SetResult( ret );
					}
					catch (Exception ex)
					{
						var errorResult = new LogoutResult
						{
							Error = ex.Message,
							BrowserResultType = BrowserResultType.UnknownError
						};
						tcs.SetResult(errorResult);
					}
					finally
					{
						// Runs in finally, so Dispatcher.Run ends and the thread exits whether or
						// not the call threw.
						dispatcher.BeginInvokeShutdown( DispatcherPriority.Normal );
					}
				} );
				Dispatcher.Run();
			} );

			t.SetApartmentState( ApartmentState.STA );
			t.Start();
			// Blocks until the worker sets the result. The catch block makes sure failures also
			// set it, so this wait cannot hang on an exception.
			result = tcs.Task.Result;
			if( result.BrowserResultType != BrowserResultType.Success )
			{
				if( !string.IsNullOrEmpty( result.Error ) ) msg = result.Error;
				else msg = result.BrowserResultType.ToString();
			}
			return msg;
		}

		/// <summary>
		/// Needs an access token, such as the AccessToken from a successful Login. Errors come back
		/// in ErrorMessage and are never thrown.
		/// </summary>
		public SSOUserProfile GetUserInfo(string accessToken)
		{
			var ret = new SSOUserProfile();
			UserInfoResult result = null;
			var tcs = new TaskCompletionSource<UserInfoResult>();

			var t = new Thread(() =>
			{
				Dispatcher dispatcher = Dispatcher.CurrentDispatcher;
				dispatcher.InvokeAsync(async () =>
				{
					try
					{
						UserInfoResult tmpRet = await _client.GetUserInfoAsync(accessToken);
						tcs.SetResult(tmpRet);
					}
					catch (Exception ex)
					{
						var errorResult = new UserInfoResult { Error = ex.Message };
						tcs.SetResult(errorResult);
					}
					finally
					{
						dispatcher.BeginInvokeShutdown(DispatcherPriority.Normal);
					}
				});
				Dispatcher.Run();
			});

			t.SetApartmentState(ApartmentState.STA);
			t.Start();
			if (tcs.Task.Result != null)
			{
				result = tcs.Task.Result;
			}
			// Also covers a task that completes with a null result, which is reported with the
			// default message.
			if (result == null || result.IsError)
			{
				string userPF = "Unknown error getting user information";
				if (result != null && !string.IsNullOrEmpty(result.Error)) userPF = result.Error;
				ret.ErrorMessage = userPF;
			}
			else
			{
				// Each matching claim overwrites the last one. If both "nickname" and
				// "display_name" are present, the one listed later wins, whereas LoginToAuth0
				// prefers display_name.
				foreach (var claim in result.Claims)
				{
					switch (claim.Type)
					{
						case "display_name":
						case "nickname":
							ret.DisplayName = claim.Value;
							break;
						case "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/emailaddress":
						case "email":
							ret.Email = claim.Value;
							break;
						case "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/nameidentifier":
						case "sub":
							ret.SSOUserID = claim.Value;
							break;
						case "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/name":
						case "name":
							ret.UserName = claim.Value;
							break;
						case _namespaceCBUserId:
							ret.CBUserID = MesaUtilsBase.ParseGuid( claim.Value );
							break;
						case _namespaceIsAdmin:
							ret.IsAdmin = MesaUtilsBase.ParseBoolean( claim.Value, false );
							break;
						case _namespaceSessionId:
							ret.CBSessionID = MesaUtilsBase.ParseGuid( claim.Value );
							break;
					}
				}
			}
			return ret;
		}

		private SSOUserProfile LoginToAuth0( string orgID )
		{
			var ret = new SSOUserProfile();
			LoginResult result = null;
			var tcs = new TaskCompletionSource<LoginResult>();

			var t = new Thread( () =>
			{
				Dispatcher dispatcher = Dispatcher.CurrentDispatcher;
				dispatcher.InvokeAsync( async () =>
				{
					try
					{
						// Built on the worker thread, so it is created inside the try and any
						// failure becomes an error result.
						Dictionary<string,string> extraParameters = GetExtraParametersForLogin( orgID );
						LoginResult tmpRet = await _client.LoginAsync( extraParameters );
						
						tcs.SetResult(tmpRet);
					}
					catch (Exception ex)
					{
						// The message-only LoginResult constructor marks the result as an error,
						// so it takes the IsError branch below.
						var errorResult = new LoginResult( ex.Message );
						tcs.SetResult(errorResult);
					}
					finally
					{
						dispatcher.BeginInvokeShutdown( DispatcherPriority.Normal );
					}
				} );
				Dispatcher.Run();
			} );

			t.SetApartmentState( ApartmentState.STA );
			t.Start();
			if( tcs.Task.Result != null )
			{
				result = tcs.Task.Result;
			}
			if( result.IsError )
			{
				string userPF = !string.IsNullOrEmpty(result.Error) ? result.Error : "Unknown error during authentication";
				ret.ErrorMessage = userPF;
			}
			else
			{
				// If the principal is not a ClaimsIdentity, identity is null and every lookup
				// below yields null through the ?. operators.
				var identity = result.User.Identity as ClaimsIdentity;
				ret.IdentityToken = result.IdentityToken;
				ret.AccessToken = result.AccessToken;
				ret.RefreshToken = result.RefreshToken;
				ret.DisplayName = identity?.FindFirst( c => c.Type == "display_name")?.Value;
				// The primary claim type is used first and its fallback only when it is blank. For
				// example, with no display_name and nickname "jdoe", DisplayName becomes "jdoe".
				if( string.IsNullOrWhiteSpace( ret.DisplayName ) ) ret.DisplayName = identity?.FindFirst(c => c.Type == "nickname")?.Value;
				ret.Email = identity?.FindFirst(c => c.Type == "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/emailaddress")?.Value;
				if( string.IsNullOrWhiteSpace( ret.Email ) ) ret.Email = identity?.FindFirst( c => c.Type == "email" )?.Value;
				ret.SSOUserID = identity?.FindFirst(c => c.Type == "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/nameidentifier")?.Value;
				if( string.IsNullOrWhiteSpace( ret.SSOUserID ) ) ret.SSOUserID = identity?.FindFirst( c => c.Type == "sub" )?.Value;
				// Uses whatever claim type the identity treats as its name, and falls back to the
				// plain "name" claim if that is blank.
				ret.UserName = identity?.FindFirst(c => c.Type == identity.NameClaimType)?.Value;
				if( string.IsNullOrWhiteSpace( ret.UserName ) ) ret.UserName = identity?.FindFirst( c => c.Type == "name" )?.Value;
				ret.CBUserID = MesaUtilsBase.ParseGuid(identity?.FindFirst( c => c.Type == _namespaceCBUserId )?.Value);
				ret.IsAdmin = MesaUtilsBase.ParseBoolean(identity?.FindFirst( c => c.Type == _namespaceIsAdmin)?.Value, false);
				ret.CBSessionID = MesaUtilsBase.ParseGuid(identity?.FindFirst( c => c.Type == _namespaceSessionId)?.Value);
			}
			return ret;
		}

		private Dictionary<string,string> GetExtraParametersForLogin( string orgID )
		{
			var extraParameters = new Dictionary<string,string>
			{
				{ "organization", orgID },
				{ "prompt", "login" }
			};
			return extraParameters;
		}

		private void SetSecurityLevel()
		{
			// The OR adds TLS 1.1 and 1.2 to the protocols already enabled and leaves the rest as
			// they were. The AND with the complement then removes only SSL 3.
			ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
			ServicePointManager.SecurityProtocol &= ~SecurityProtocolType.Ssl3;
		}
	}

	/// <summary>
	/// Defaults to UnknownError with an empty Error. A result reads as success only after
	/// BrowserResultType has been set from LogoutAsync.
	/// </summary>
	public class LogoutResult
	{
		public BrowserResultType BrowserResultType { get; set; }
		public string Error { get; set; }

		public LogoutResult()
		{
			BrowserResultType = BrowserResultType.UnknownError;
			Error = string.Empty;
		}
	}
}
