using System;
using System.Collections.Generic;
using System.Reflection;
using Mesa;
using MesaUtilities;
using Torlaro.RequestResponseParameters;

namespace Torlaro.Tests
{
    /// <summary>The server's side of the request path: keeps the requests and answers each as Answer says (no data unless set).</summary>
    internal sealed class RecordingServer : ICBRequestResponseSvc
    {
        public readonly List<CBRequest> Sent = new List<CBRequest>();
        public Func<CBRequest, CBResponse> Answer = r => new CBResponse();

        public bool Request(CBRequest cbRequest, ref CBResponse cbResponse)
        {
            lock (Sent) Sent.Add(cbRequest);
            cbResponse = Answer(cbRequest) ?? new CBResponse();
            return true;
        }

        public string DiscoverServers(ref string xmlText) { return string.Empty; }

        public string SetServerState(ServiceState serviceState) { return string.Empty; }

        /// <summary>An answer carrying the values given, slot by slot.</summary>
        public static CBResponse Reply(params object[] values)
        {
            CBResponse response = new CBResponse();
            response.InitRequestParams(values.Length);
            for (int i = 0; i < values.Length; i++)
                response.SetRequestParam(i, values[i]);
            return response;
        }

        /// <summary>A signed-in API whose transport has reached this server.</summary>
        public MesaApiUi SignedIn()
        {
            CBTransport transport = new CBTransport(TransportMode.RemoteHttp);
            typeof(CBTransport).GetField("server", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(transport, this);
            MesaApiUi api = new MesaApiUi();
            typeof(Mesa.MesaApi).GetField("cbTransport", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(api, transport);
            api.sessionId = Guid.NewGuid();
            return api;
        }
    }

    /// <summary>The REST path's service: keeps the requests and answers each with what Answers gives for its method, else the value given.</summary>
    internal sealed class RecordingRest : Domain.CBRestRequestManager
    {
        public readonly List<Domain.CBAPIRequest> Sent = new List<Domain.CBAPIRequest>();
        public readonly Dictionary<string, Func<Domain.CBAPIRequest, object>> Answers = new Dictionary<string, Func<Domain.CBAPIRequest, object>>();
        private readonly object value;

        public RecordingRest(object value) : base(new Models.UserData())
        {
            this.value = value;
        }

        public override Domain.CBAPIResponse Request(Domain.CBAPIRequest request)
        {
            Sent.Add(request);
            Func<Domain.CBAPIRequest, object> answer;
            Domain.CBAPIResponse response = new Domain.CBAPIResponse();
            response.Add(Answers.TryGetValue(request.RequestMethod, out answer) ? answer(request) : value);
            return response;
        }
    }
}
