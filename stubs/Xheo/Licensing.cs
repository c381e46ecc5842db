// Stand-in for Xheo's licensing library. It stands for a licence server that is not here: the provider ALWAYS refuses, so no licence is ever granted.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Xheo.Licensing
{
	/// <summary>Refuses every request: no licence, trial or expiry check can pass through it.</summary>
	public class ExtendedLicenseProvider : LicenseProvider
	{
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
		{
			if (allowExceptions)
				throw new LicenseException(type, instance, "No licence: the licensing service is not available.");
			return null;
		}
	}

	public abstract class Limit
	{
	}

	public class TrialLimit : Limit
	{
		public DateTime Ends { get; set; } = DateTime.MinValue;
	}

	public class LimitCollection : List<Limit>
	{
	}

	public class ExtendedLicense : License
	{
		public override string LicenseKey { get { return string.Empty; } }
		public NameValueCollection Values { get; } = new NameValueCollection();
		public LimitCollection Limits { get; } = new LimitCollection();
		public override void Dispose() { }
	}
}
