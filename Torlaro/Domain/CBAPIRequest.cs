/*
 * A request envelope serialized as a data contract, carrying the session id, auth token, method
 * name and request type; its ordered parameters come from the shared base class.
 */
using System;
using System.Runtime.Serialization;

namespace Domain
{
	[DataContract(Namespace = "www.Torlaro.com")]
	public class CBAPIRequest : CBAPIRequestResponseBase
	{
		[DataMember]
		public Guid SessionId { get; set; }

		[DataMember]
		public string AuthToken { get; set; }

		[DataMember]
		public string RequestType { get; set; }

		[DataMember]
		public string RequestMethod { get; set; }

		public CBAPIRequest(Guid sessionId, RequestMethod requestMethod, string authToken)
		{
			// RequestType is stored as the enum's ToString text, so it is serialized as a name
			// rather than a number.
			SessionId = sessionId;
			RequestMethod = requestMethod.MethodName;
			RequestType = requestMethod.RequestType.ToString();
			AuthToken = authToken;
		}
	}
}
