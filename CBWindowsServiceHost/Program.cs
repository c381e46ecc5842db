using System;
using System.Collections;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Http;
using System.Runtime.Remoting.Lifetime;
using System.Runtime.Serialization.Formatters;
using System.Threading;
using Mesa;
using MesaUtilities;
using Torlaro;

namespace CBWindowsServiceHost
{
	/// <summary>
	/// Offers the server (TorlaroServer inside a RemoteServer) on a Remoting HTTP channel at
	/// http://host:port/RemoteServer.rem, where the client's CBTransport looks for it.
	/// Usage: CBWindowsServiceHost.exe [port]   (default: the client's default port)
	/// </summary>
	static class Program
	{
		static int Main(string[] args)
		{
			int port = args.Length > 0 ? int.Parse(args[0]) : CBTransport.DefaultPort;

			// The configuration beside the program names the database server; TorlaroServerData reads it again.
			ServerConfig config = ServerConfig.Load(true);

			IDictionary props = new Hashtable();
			props["name"] = "CBWindowsServiceHost";
			props["port"] = port;
			BinaryServerFormatterSinkProvider serverSink = new BinaryServerFormatterSinkProvider();
			serverSink.TypeFilterLevel = TypeFilterLevel.Full;
			ChannelServices.RegisterChannel(new HttpChannel(props, new BinaryClientFormatterSinkProvider(), serverSink), false);

			// The published object lives as long as the program.
			LifetimeServices.LeaseTime = TimeSpan.FromDays(36500);
			RemoteServer remoteServer = new RemoteServer();
			remoteServer.TorlaroServer = new TorlaroServer(true);
			RemotingServices.Marshal(remoteServer, CBTransport.RemoteServerUri, typeof(RemoteServer));

			Console.WriteLine("CBWindowsServiceHost listening on http://127.0.0.1:{0}/{1} (database {2} on {3})",
				port, CBTransport.RemoteServerUri, config.DatabaseName, config.DatabaseServerName);
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}
	}
}
