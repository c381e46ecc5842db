/*
 * Creates WCF client proxies for ICBService and passes each request to the service channel.
 * GetProxy uses the configuration-based constructor when no address is given. Otherwise it builds
 * a REST-style WebHttpBinding for that address. In both cases it sets the send timeout before
 * returning the proxy.
 */
using MesaUtilities;
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.Xml;

namespace Domain
{
    public class CBRestClientProxy : ClientBase<ICBService>, ICBService
    {
        public static CBRestClientProxy GetProxy(string remoteAddress)
        {
            CBRestClientProxy Service;

            // A null or empty address uses the parameterless constructor, which reads the endpoint
            // from application configuration.
            if (String.IsNullOrEmpty(remoteAddress))
            {
                Service = new CBRestClientProxy();
            }
            else
            {
                WebHttpBinding binding = new WebHttpBinding()
                {
                    Name = "webHttpBindingDev",
                    MaxBufferSize = Int32.MaxValue,
                    MaxReceivedMessageSize = (long)Int32.MaxValue
                };

                // Raising every reader quota to Int32.MaxValue keeps deeply nested or very large
                // messages from being rejected while they are parsed.
                binding.ReaderQuotas = new XmlDictionaryReaderQuotas()
                {
                    MaxDepth = Int32.MaxValue,
                    MaxStringContentLength = Int32.MaxValue,
                    MaxArrayLength = Int32.MaxValue,
                    MaxBytesPerRead = Int32.MaxValue,
                    MaxNameTableCharCount = Int32.MaxValue
                };

                var Endpoint = new EndpointAddress(remoteAddress);
                // WebHttpBehavior is needed to make calls in REST style over a WebHttpBinding.
                Service = new CBRestClientProxy(binding, Endpoint)
                {
                    Endpoint = { Behaviors = { new WebHttpBehavior() } }
                };
            }

            // This runs for both branches, so configured and explicit proxies get the same send
            // timeout.
            if (Service.Endpoint.Binding != null) { Service.Endpoint.Binding.SendTimeout = Mesa.Constants.WaitTimeout; }

            return Service;
        }

        public CBRestClientProxy()
        { }

        public CBRestClientProxy(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress)
        {
            
        }

        public CBAPIResponse Request(CBAPIRequest request)
        {
            // This sends the request over the channel for the endpoint chosen in GetProxy.
            return Channel.Request(request);
        }
    }
}
