using System.Threading.Tasks;
using MesaUtilities;

namespace Auth0API
{
	public partial class Auth0APIHelper
	{
		/// <summary>
		/// Login for forms: runs Login (which drives the sign-in browser on its own STA thread)
		/// off the caller's thread, so the form keeps painting while it waits.
		/// </summary>
		public Task<SSOUserProfile> LoginAsync( string orgID )
		{
			return Task.Run( () => Login( orgID ) );
		}

		/// <summary>
		/// Logout for forms, run the same way; the result is Logout's: empty on success, else the
		/// error.
		/// </summary>
		public Task<string> LogoutAsync()
		{
			return Task.Run( () => Logout() );
		}
	}
}
