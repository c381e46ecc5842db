/*
 * Declares two property-only contracts: a request that holds a secret, and a response that carries
 * an error code and text plus a user's identity fields and admin flag.
 */
namespace Torlaro
{
	using System;
	using System.ServiceModel;
	using System.ServiceModel.Web;

	public interface ICBAPIRequestSSOVerify
	{
		String Secret { get; set; }
	}

	public interface ICBAPIResponseSSOVerify
	{
		Int32 ErrorCode { get; set; }
		String ErrorText { get; set; }
		Guid UserID { get; set; }
		String Auth0UserID { get; set; }
		String Email { get; set; }
		String UserName { get; set; }
		String DisplayName { get; set; }
		Boolean IsAdmin { get; set; }

	}

}
