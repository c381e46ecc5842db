// Stand-in for Auth0's OidcClient library (the sign-in SDK). There is no sign-in service here: every sign-in, sign-out and user-info call ends in an error result.
using System.Threading;
using System.Threading.Tasks;
using IdentityModel.OidcClient;
using IdentityModel.OidcClient.Browser;
using IdentityModel.OidcClient.Results;

namespace Auth0.OidcClient
{
	public class Auth0ClientOptions
	{
		public string Domain { get; set; }
		public string ClientId { get; set; }
		public IBrowser Browser { get; set; }
		public string RedirectUri { get; set; }
		public string PostLogoutRedirectUri { get; set; }
	}

	public class Auth0Client
	{
		internal const string NoService = "Sign-in is not available: there is no sign-in service.";

		public Auth0Client(Auth0ClientOptions options) { Options = options; }

		public Auth0ClientOptions Options { get; }

		public Task<LoginResult> LoginAsync(object extraParameters = null, CancellationToken cancellationToken = default(CancellationToken))
		{
			return Task.FromResult(new LoginResult(NoService));
		}

		public Task<BrowserResultType> LogoutAsync(bool federated = false, object extraParameters = null, CancellationToken cancellationToken = default(CancellationToken))
		{
			return Task.FromResult(BrowserResultType.UnknownError);
		}

		public Task<UserInfoResult> GetUserInfoAsync(string accessToken)
		{
			return Task.FromResult(new UserInfoResult { Error = NoService });
		}
	}

	/// <summary>The sign-in browser window; with no sign-in service it opens nothing and reports an error.</summary>
	public class WebBrowserBrowser : IBrowser
	{
		public WebBrowserBrowser(string title, int width, int height) { Title = title; Width = width; Height = height; }

		public string Title { get; }
		public int Width { get; }
		public int Height { get; }

		public Task<BrowserResult> InvokeAsync(BrowserOptions options, CancellationToken cancellationToken = default(CancellationToken))
		{
			return Task.FromResult(new BrowserResult { ResultType = BrowserResultType.UnknownError, Error = Auth0Client.NoService });
		}
	}
}
