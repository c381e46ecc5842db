using System;
using Torlaro.RequestResponseParameters;

namespace Torlaro
{
    /// <summary>
    /// A request to the server: its kind, its method, the session it belongs to and its parameters.
    /// </summary>
    [Serializable]
    public class CBRequest : CBRequestBase
    {
        public CBRequest(RequestType requestType, RequestMethodId requestMethodId, int requestParmCount)
            : base(requestParmCount)
        {
            RequestType = requestType;
            RequestMethodId = requestMethodId;
        }

        public RequestType RequestType { get; set; }

        public RequestMethodId RequestMethodId { get; set; }

        /// <summary>
        /// Empty until the client has logged in.
        /// </summary>
        public Guid SessionId { get; set; }
    }

    /// <summary>
    /// The server's reply: its parameters, or an error code and text.
    /// </summary>
    [Serializable]
    public class CBResponse : CBRequestBase
    {
        private string errorText = string.Empty;

        /// <summary>The reply a request gets when the server cannot be reached.</summary>
        public static readonly CBResponse Disconnected = new CBResponse(-1, "Disconnected from the Torlaro server.");

        public CBResponse()
        {
        }

        public CBResponse(int errorCode, string errorText)
        {
            ErrorCode = errorCode;
            ErrorText = errorText;
        }

        /// <summary>
        /// 0 when the request succeeded (see ReturnCodes).
        /// </summary>
        public int ErrorCode { get; set; }

        /// <summary>
        /// Empty when the request succeeded; never null.
        /// </summary>
        public string ErrorText
        {
            get { return errorText; }
            set { errorText = value ?? string.Empty; }
        }
    }
}
