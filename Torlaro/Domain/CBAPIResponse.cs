/*
 * A response envelope that adds an error text and an error code.
 */
using System.Runtime.Serialization;

namespace Domain
{
	[DataContract(Namespace = "www.Torlaro.com")]
	public class CBAPIResponse : CBAPIRequestResponseBase
	{
		[DataMember]
		public string ErrorText { get; set; }

		[DataMember]
		public int ErrorCode { get; set; }
	}
}
