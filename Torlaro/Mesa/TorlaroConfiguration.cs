/*
 * Wraps the shared ClientConfig.Instance server list for callers that want a success flag and a
 * message instead of exceptions. AddServer appends a server and, if no last-connected server is
 * recorded, makes it that server by friendly name. Save persists the configuration. Both methods
 * return false with the exception's message if the call throws.
 */
using System;
using Mesa.Config;

namespace Mesa
{
    public class TorlaroConfiguration
    {
        public TorlaroConfiguration()
        {
        }

        public int ServerCount
        {
            get { return ClientConfig.Instance.ServerList.Count; }
        }

        public bool AddServer(CbServerInfo serverInfo, out string errMsg)
        {
            errMsg = string.Empty;

            try
            {
                // If the add throws, LastServerConnected is left untouched; if only the later
                // assignment throws, the server stays in the list.
                ClientConfig.Instance.ServerList.Add(serverInfo);

                // Only the first server added while no name is recorded becomes the default; later
                // additions keep the existing value.
                if (string.IsNullOrEmpty(ClientConfig.Instance.LastServerConnected))
                {
                    ClientConfig.Instance.LastServerConnected = serverInfo.FriendlyName;
                }
            }
            catch (Exception ex)
            {
                errMsg = ex.Message;

                return false;
            }
            return true;
        }

        public bool Save(out string errMsg)
        {
            errMsg = string.Empty;

            try
            {
                ClientConfig.Instance.Save();

            }
            catch (Exception ex)
            {
                errMsg = ex.Message;

                return false;
            }

            return true;
        }
    }

}
