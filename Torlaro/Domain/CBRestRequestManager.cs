/*
 * Sends API requests through a proxy kept per server address.
 */
using System;
using System.Collections.Concurrent;
using Models;

namespace Domain
{
	public class CBRestRequestManager : CBRestRequestManagerBase
	{
		public string ServerAddress { get; set; } = String.Empty;

		private readonly ConcurrentDictionary<string, CBRestClientProxy> _proxies = new ConcurrentDictionary<string, CBRestClientProxy>();

		public CBRestRequestManager(UserData userData)
			: base(userData)
		{

		}

		private CBRestClientProxy GetProxy()
		{
			return CBRestClientProxy.GetProxy(ServerAddress);
		}

		public override CBAPIResponse Request(CBAPIRequest request)
		{
			// Proxies are cached by the current ServerAddress, so changing it makes the next
			// Request fetch and cache a proxy for the new address while keeping the old one.
			if (!_proxies.ContainsKey(ServerAddress))
			{
				_proxies[ServerAddress] = GetProxy();
			}

			return _proxies[ServerAddress].Request(request);
		}
	}
}
