/*
 * Pairs an API method name with a request type; the parameterless constructor defaults the type to
 * Get.
 */
namespace Domain
{
	public class RequestMethod
	{
		public string MethodName { get; set; }
		public RequestType RequestType { get; set; }

		public RequestMethod()
		{
			RequestType = Domain.RequestType.Get;
		}

		public RequestMethod(string methodName, RequestType requestType)
		{
			MethodName = methodName;
			RequestType = requestType;
		}
	}
}
