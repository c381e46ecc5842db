using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Http;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Remoting.Messaging;
using MesaUtilities;
using Torlaro;

namespace Mesa
{
    /// <summary>
    /// Carries the API's requests to the server over .NET Remoting. The server offers its
    /// RemoteServer object under RemoteServerUri at the server's address (for example
    /// http://127.0.0.1/RemoteServer.rem, or http://host:port/instance/RemoteServer.rem); its
    /// TorlaroServer property is the ICBRequestResponseSvc that serves the requests. Requests and
    /// responses cross the channel with the binary formatter, so DataSets and typed lists pass.
    /// </summary>
    public class CBTransport
    {
        /// <summary>Object URI under which the server host offers its RemoteServer.</summary>
        public const string RemoteServerUri = "RemoteServer.rem";

        /// <summary>Port of the server when the configuration names none (that of ClientConfig).</summary>
        public const int DefaultPort = 80;

        private static readonly object channelLock = new object();
        private static IChannel httpChannel;
        private static IChannel tcpChannel;

        private readonly TransportMode transportMode;
        private ICBRequestResponseSvc server;

        public CBTransport(TransportMode transportMode)
        {
            this.transportMode = transportMode;
            RemoteServer = "localhost";
            InstanceName = string.Empty;
            Port = DefaultPort;
            URL = string.Empty;
        }

        /// <summary>Machine name of the server.</summary>
        public string RemoteServer { get; set; }

        /// <summary>Instance (virtual directory) of the server on its machine; may be empty.</summary>
        public string InstanceName { get; set; }

        public int Port { get; set; }

        /// <summary>Base address of the server (ClientConfig.GetServerUrl); empty means the one
        /// made of RemoteServer, Port and InstanceName.</summary>
        public string URL { get; set; }

        public bool IsSSLEnabled()
        {
            return BaseUrl().StartsWith("https://", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Sends one request. False when the server could not be reached or failed to serve it;
        /// the response then carries the server's error text if the server answered at all.
        /// </summary>
        public bool Request(CBRequest cbRequest, ref CBResponse cbResponse)
        {
            try
            {
                return Server().Request(cbRequest, ref cbResponse);
            }
            catch (Exception ex)
            {
                // The proxy is dropped, so the next request connects afresh.
                Trace.WriteLine(string.Format("CBTransport: request to {0} failed: {1}", ObjectUrl(), ex));
                server = null;
                cbResponse = CBResponse.Disconnected;
                return false;
            }
        }

        /// <summary>
        /// Drops the connection to the server; a later request connects again.
        /// </summary>
        public void Close()
        {
            server = null;
        }

        private string BaseUrl()
        {
            string url = URL;
            if (string.IsNullOrEmpty(url))
            {
                string host = string.IsNullOrEmpty(RemoteServer) ? "localhost" : RemoteServer.Trim();
                url = string.Format("http://{0}:{1}/", host, Port);
                if (!string.IsNullOrEmpty(InstanceName))
                {
                    url += InstanceName.Trim('/') + "/";
                }
            }
            return url;
        }

        private string ObjectUrl()
        {
            string url = BaseUrl();
            if (transportMode == TransportMode.RemoteTcp)
            {
                // The TCP channel has its own scheme; host, port and instance stay the same.
                url = "tcp://" + url.Substring(url.IndexOf("://", StringComparison.Ordinal) + 3);
            }
            if (!url.EndsWith("/"))
            {
                url += "/";
            }
            return url + RemoteServerUri;
        }

        private ICBRequestResponseSvc Server()
        {
            if (server == null)
            {
                RegisterChannel();
                RemoteServer remote = (RemoteServer)Activator.GetObject(typeof(RemoteServer), ObjectUrl());
                ICBRequestResponseSvc svc = remote.TorlaroServer;
                if (svc == null)
                {
                    throw new RemotingException("The server at " + ObjectUrl() + " offers no request service.");
                }
                server = svc;
            }
            return server;
        }

        /// <summary>
        /// Registers the client channel of the transport mode once per process.
        /// </summary>
        private void RegisterChannel()
        {
            lock (channelLock)
            {
                IDictionary props = new Hashtable();
                BinaryClientFormatterSinkProvider clientSink = new BinaryClientFormatterSinkProvider();

                if (transportMode == TransportMode.RemoteTcp)
                {
                    if (tcpChannel == null)
                    {
                        props["name"] = "CBTransportTcp";
                        tcpChannel = new TcpClientChannel(props, clientSink);
                        ChannelServices.RegisterChannel(tcpChannel, false);
                    }
                }
                else if (httpChannel == null)
                {
                    props["name"] = "CBTransportHttp";
                    clientSink.Next = new ResponseReader();
                    httpChannel = new HttpClientChannel(props, clientSink);
                    ChannelServices.RegisterChannel(httpChannel, false);
                }
            }
        }

        /// <summary>
        /// Sits between the formatter and Mono's HTTP transport. That transport hands the formatter the
        /// HTTP response stream, which the formatter reads to the end of the message but never closes;
        /// Mono keeps the connection busy until the stream is closed, so after two requests (the
        /// connection limit per host) every request would wait for its timeout. Here the response is read
        /// into memory and the HTTP stream closed, which frees the connection for the next request.
        /// </summary>
        private sealed class ResponseReader : IClientChannelSinkProvider, IClientChannelSink
        {
            private IClientChannelSink next;

            public IClientChannelSinkProvider Next { get; set; }

            public IClientChannelSink NextChannelSink { get { return next; } }

            public IDictionary Properties { get { return null; } }

            public IClientChannelSink CreateSink(IChannelSender channel, string url, object remoteChannelData)
            {
                return new ResponseReader { next = Next.CreateSink(channel, url, remoteChannelData) };
            }

            public void ProcessMessage(IMessage msg, ITransportHeaders requestHeaders, Stream requestStream,
                out ITransportHeaders responseHeaders, out Stream responseStream)
            {
                Stream httpStream;
                next.ProcessMessage(msg, requestHeaders, requestStream, out responseHeaders, out httpStream);
                responseStream = new MemoryStream();
                using (httpStream)
                {
                    httpStream.CopyTo(responseStream);
                }
                responseStream.Position = 0;
            }

            public void AsyncProcessRequest(IClientChannelSinkStack sinkStack, IMessage msg, ITransportHeaders headers, Stream stream)
            {
                // Mono's transport closes the response of an asynchronous call itself.
                next.AsyncProcessRequest(sinkStack, msg, headers, stream);
            }

            public void AsyncProcessResponse(IClientResponseChannelSinkStack sinkStack, object state, ITransportHeaders headers, Stream stream)
            {
                throw new NotSupportedException();
            }

            public Stream GetRequestStream(IMessage msg, ITransportHeaders headers)
            {
                return null;
            }
        }
    }
}
