using System;

namespace MesaUtilities
{
	/// <summary>
	/// A user signed in through single sign-on: the tokens and the claims read from them, or the
	/// reason sign-in failed (ErrorMessage).
	/// </summary>
	public class SSOUserProfile
	{
		public string ErrorMessage { get; set; }
		public string IdentityToken { get; set; }
		public string AccessToken { get; set; }
		public string RefreshToken { get; set; }
		public string DisplayName { get; set; }
		public string Email { get; set; }
		public string SSOUserID { get; set; }
		public string UserName { get; set; }
		public Guid CBUserID { get; set; }
		public bool IsAdmin { get; set; }
		public Guid CBSessionID { get; set; }
	}
}
