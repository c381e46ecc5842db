/*
 * Attribute placed on methods to tag them with a request type string.
 */
using System;
using Mesa;

namespace Torlaro
{
	[AttributeUsage( System.AttributeTargets.Method )]
	public class RequestResponseAttribute : Attribute
	{
		string requestType = string.Empty;

        public RequestResponseAttribute( string requestType )
        {
			this.requestType = requestType;
		}

		public string RequestType
		{
			get
			{
				return requestType;
			}
			set
			{
				// A null value is ignored, so the old value stays. The setter lowercases, but the
				// constructor stores its argument unchanged.
				if ( value != null )
				{
					requestType = value.ToLower();
				}
			}
		}
	}
}
