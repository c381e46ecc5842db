/*
 * Declares the callback signature that receives a CBBatchJob and the set of states a batch
 * work-queue thread can be in.
 */
using System.Data.SqlClient;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Formatters.Soap;
using Torlaro;
using Mesa;

namespace Torlaro
{
	//BatchJobEventHandler delegate declaration.
	public delegate void BatchJobEventHandler(CBBatchJob cbBatchJob);

	public enum BatchWorkQueueThreadState
	{
		Ready,
		Starting,
		Running,
		Suspended,
		Cancel,
		Error,
		Stopped
	}
}
