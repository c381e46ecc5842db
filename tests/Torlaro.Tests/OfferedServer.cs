using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Serialization.Formatters;

namespace Torlaro.Tests
{
    /// <summary>
    /// The one Remoting HTTP channel of the test process, offering RemoteServer at the address CBTransport
    /// reaches, as the server host does; each test hands it the server behind it.
    /// </summary>
    internal static class OfferedServer
    {
        private static RemoteServer remote;
        private static int port;

        /// <summary>Offers the server given; returns the channel's port.</summary>
        public static int Offer(ICBRequestResponseSvc server)
        {
            if (remote == null)
            {
                TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                port = ((IPEndPoint)listener.LocalEndpoint).Port;
                listener.Stop();
                IDictionary props = new Hashtable();
                props["name"] = "Torlaro.Tests";
                props["port"] = port;
                // The channel types are in System.Runtime.Remoting, which the tests reach through the program.
                Assembly remoting = Assembly.Load("System.Runtime.Remoting, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089");
                object sink = Activator.CreateInstance(remoting.GetType("System.Runtime.Remoting.Channels.BinaryServerFormatterSinkProvider"));
                sink.GetType().GetProperty("TypeFilterLevel").SetValue(sink, TypeFilterLevel.Full);
                ChannelServices.RegisterChannel((IChannel)Activator.CreateInstance(
                    remoting.GetType("System.Runtime.Remoting.Channels.Http.HttpServerChannel"), props, sink), false);
                remote = new RemoteServer();
                RemotingServices.Marshal(remote, Mesa.CBTransport.RemoteServerUri, typeof(RemoteServer));
            }
            remote.TorlaroServer = server;
            return port;
        }
    }
}
