using System;
using MesaUtilities;

namespace Mesa
{
	/// <summary>
	/// A report server (Exago) failure. It is not written to the error log but to the Exago log under its transaction id.
	/// </summary>
	public class ExagoException : DoNotLogException
	{
		public ExagoException(string message, Guid logTransactionId) : base(message)
		{
			LogTransactionId = logTransactionId;
		}

		public ExagoException(string message, Exception innerException, Guid logTransactionId) : base(message, innerException)
		{
			LogTransactionId = logTransactionId;
		}

		/// <summary>Wraps a failure under its own message.</summary>
		public ExagoException(Exception innerException, Guid logTransactionId) : this(innerException.Message, innerException, logTransactionId)
		{
		}

		/// <summary>The Exago log transaction the failure belongs to.</summary>
		public Guid LogTransactionId { get; private set; }
	}
}
