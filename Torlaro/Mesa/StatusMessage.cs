using System;

namespace Mesa
{
	/// <summary>
	/// A progress message the server's long-running work posts on its Service Broker conversation
	/// ("CBStatusMessage", XML-serialized); the client polls them with GetLatestMessages.
	/// </summary>
	[Serializable]
	public class StatusMessage
	{
	}
}
