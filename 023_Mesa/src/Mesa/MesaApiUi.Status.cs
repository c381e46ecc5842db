using System;
using System.Data;
using MesaUtilities;
using Torlaro;
using Torlaro.RequestResponseParameters;

namespace Mesa
{
    /// <summary>
    /// The status of a process the server runs in the background (formula recalculation, import):
    /// its percentage done and the messages it wrote since the last one read.
    /// </summary>
    public partial class MesaApiUi
    {
        /// <summary>
        /// Reads the messages newer than lastMessageId (which moves on to the newest read) and the
        /// percentage done (-1 when not known).
        /// </summary>
        public void GetProcessStatus(Guid processId, ref int lastMessageId, out int percentComplete, out DataSet messages)
        {
            percentComplete = -1;
            messages = null;
            CBRequest request = BuildRequest(RequestType.Get, RequestMethodId.GetProcessStatus, 2);
            request.SetRequestParam(RequestParams_Get_GetProcessStatus.ProcessId, processId);
            request.SetRequestParam(RequestParams_Get_GetProcessStatus.LastMessageId, lastMessageId);
            CBResponse response;
            if (Request(request, 3, out response))
            {
                int highestMessageId = MesaUtilsBase.ParseInteger(response.GetRequestParam(ResponseParams_Get_GetProcessStatus.HighestMessageId), -1);
                if (highestMessageId > lastMessageId)
                {
                    lastMessageId = highestMessageId;
                }
                percentComplete = MesaUtilsBase.ParseInteger(response.GetRequestParam(ResponseParams_Get_GetProcessStatus.HighestPercentComplete), -1);
                messages = response.GetRequestParam(ResponseParams_Get_GetProcessStatus.Messages) as DataSet;
            }
        }

        /// <summary>As above, giving the newest non-empty message only.</summary>
        public void GetProcessStatus(Guid processId, ref int lastMessageId, out int percentComplete, out string statusMessage)
        {
            DataSet messages;
            GetProcessStatus(processId, ref lastMessageId, out percentComplete, out messages);
            statusMessage = string.Empty;
            if (MesaUtilsBase.DSHasTableAndRowCount(messages, 0, 0) && messages.Tables[0].Columns.Contains("message"))
            {
                DataTable table = messages.Tables[0];
                for (int i = table.Rows.Count - 1; i >= 0 && string.IsNullOrEmpty(statusMessage); i--)
                {
                    statusMessage = MesaUtilsBase.ParseString(table.Rows[i]["message"]);
                }
            }
        }

        /// <summary>Removes the process's status and messages from the server.</summary>
        public void ClearProcessStatus(Guid processId)
        {
            CBRequest request = BuildRequest(RequestType.Set, RequestMethodId.SetClearProcessStatus, 1);
            request.SetRequestParam(RequestParams_Set_ClearProcessStatus.ProcessId, processId);
            Request(request);
        }
    }
}
