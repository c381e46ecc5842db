using System;
using Domain;
using Mesa.Config;
using MesaUtilities;
using Models;

namespace MesaApi
{
    /// <summary>
    /// The one REST request manager the client, its screens and the Outlook add-in share. It starts
    /// out pointed at the server of the last connection; callers repoint it through ServerAddress.
    /// </summary>
    public class OutlookRequestManager : CBRestRequestManager
    {
        private static volatile OutlookRequestManager _instance;
        private static readonly object syncRoot = new object();

        public static OutlookRequestManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (syncRoot)
                    {
                        if (_instance == null)
                        {
                            _instance = new OutlookRequestManager();
                        }
                    }
                }

                return _instance;
            }
        }

        private OutlookRequestManager()
            : base(new UserData())
        {
            CbServerInfo server = ClientConfig.Instance.GetServerByName(ClientConfig.Instance.LastServerConnected);
            if (server != null)
            {
                ServerAddress = ClientConfig.GetServerUrl(server).TrimEnd('/');
            }
        }

        /// <summary>
        /// The service address on the given machine: the port and instance of the configured
        /// server on that machine, else the default ones.
        /// </summary>
        public static string GetEndpointAddress(string machineName)
        {
            if (String.IsNullOrEmpty(machineName))
            {
                return String.Empty;
            }

            CbServerInfo server = ClientConfig.Instance.ServerList.Find(s => MesaUtilsBase.StringsAreEqual(s.MachineName, machineName));
            if (server == null)
            {
                server = new CbServerInfo { MachineName = machineName };
            }

            return ClientConfig.GetServerUrl(server).TrimEnd('/');
        }

        public Guid Login(string userName, string password, string appKey, string appLabel, ref Guid userId)
        {
            return base.Login(userName, password, appKey, appLabel, out userId);
        }

        public string GetAuthenticationKey(ref string errorMessage)
        {
            return base.GetAuthenticationKey(out errorMessage);
        }
    }
}
