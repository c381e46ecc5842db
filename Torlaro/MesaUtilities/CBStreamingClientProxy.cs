using System;
using System.IO;
using System.ServiceModel;

namespace MesaUtilities
{
	/// <summary>Contract of the file streaming service: one streamed upload per call.</summary>
	[ServiceContract]
	public interface ICBStreamingService
	{
		[OperationContract]
		void Upload(StreamingUpload upload);
	}

	/// <summary>
	/// A file sent to the streaming service: the session, where the file goes and its size travel as
	/// headers, the open stream is the body and is read while it is sent.
	/// </summary>
	[MessageContract]
	public class StreamingUpload
	{
		[MessageHeader(MustUnderstand = true)]
		public Guid SessionId;

		[MessageHeader(MustUnderstand = true)]
		public string FilePath;

		[MessageHeader(MustUnderstand = true)]
		public long FileSize;

		[MessageBodyMember(Order = 1)]
		public Stream Data;
	}

	/// <summary>Client of the streaming service, on the endpoint configured for ICBStreamingService.</summary>
	public class CBStreamingClientProxy : ClientBase<ICBStreamingService>, ICBStreamingService
	{
		public void Upload(StreamingUpload upload)
		{
			Channel.Upload(upload);
		}
	}
}
