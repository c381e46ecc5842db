using System;
using System.Collections.Generic;
using System.Linq;
using MesaUtilities;
using Mesa;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Net.Sockets;
using System.Data;
using System.Data.SqlClient;
using System.Security.Principal;
using System.Security.Permissions;
using System.Security;
using System.Runtime.Remoting.Lifetime;

namespace Torlaro
{
    /// <summary>
    /// This is the server that receives and sends requests and responses through the translators.
    /// </summary>
    [Serializable]
    public class TorlaroServer : MarshalByRefObject, ICBRequestResponseSvc
    {
        #region Variables

        bool _isLocal = false;
        TorlaroServerTranslator torlaroServerTranslator = null;

        #endregion

        #region Constructor

        public TorlaroServer(bool isLocal)
        {
            _isLocal = isLocal;
        }

        #endregion

        /// <summary>
        /// Creates the translator lazily on first use. A construction failure is handled here and
        /// reported as false instead of being thrown.
        /// </summary>
        private bool VerifyTranslator()
        {
            try
            {
                if (torlaroServerTranslator == null)
                {
                    torlaroServerTranslator = new TorlaroServerTranslator(_isLocal);
                }
            }
            catch (Exception exception)
            {
                Mesa.CustomExceptionHandler.HandleException(exception, true);
            }

            return (torlaroServerTranslator != null);
        }

        /// <summary>
        /// Handle the manipulation of requests
        /// </summary>
        /// <param name="cbRequest"></param>
        /// <param name="cbResponse"></param>
        /// <returns></returns>
        public bool Request(CBRequest cbRequest, ref CBResponse cbResponse)
        {
            if (cbRequest != null)
            {
                try
                {
                    if (!VerifyTranslator())
                    {
                        return false;
                    }
                    FixRequestParameters(ref cbRequest);

                    bool success = torlaroServerTranslator.Request(cbRequest, ref cbResponse);
                    FixResponseParameters(ref cbResponse);

                    return success;
                }
                catch (Exception exception)
                {
                    // 9999 is the generic code. 42 tells the client to log in again, and
                    // DoNotLogException supplies its own code.
                    int errorCode = 9999;
                    if (MesaUtilities.SecurityException.IsSecurityException(exception))
                    {
                        //SecurityException is an unrecoverable situation that should should cause the client to
                        //reconnect using existing credentials by login in again.
                        //SecurityException is a login status that say Security credentials cannot be verified.
                        errorCode = 42;
                    }
                    else if (exception is DoNotLogException)
                    {
                        //Don't Log Exception is a generic occurrence we can forget about
                        //because it is already reported in mulitple forms elsewhere. ie: CBLoginKey
                        //Currently, we are using it for this case and no other.
                        errorCode = ((DoNotLogException)exception).ErrorCode;
                    }

                    //Get Inner most exception
                    Exception innerException = exception;
                    while (innerException.InnerException != null)
                    {
                        innerException = innerException.InnerException;
                    }

                    string errorMessage = string.Empty;
                    // Licence messages are matched by their trailing text on the innermost
                    // exception and replaced with guidance for the user. Other exceptions report
                    // the outermost message.
                    if (innerException.GetType() == typeof(System.ComponentModel.LicenseException))
                    {
                        //Did not activate license or continue without activation.
                        if (innerException.Message.Trim().EndsWith("Did not activate license or continue without activation."))
                        {
                            errorMessage = "Your Torlaro Server has not been activated yet.  Please log onto your server and open the Torlaro Server Configurator to activate your software.";
                        }
                        else if (innerException.Message.Trim().EndsWith("The trial license has expired. Please visit http://www.vendor.example to purchase the full license."))
                        {
                            errorMessage = "You trial license of Torlaro has expired.  Please visit http://www.vendor.example to purchase the full license.  If you have already purchased a license, you can apply your serial number to your server using the Torlaro Server Configurator tool.";
                        }
                        else
                        {
                            errorMessage = innerException.Message;
                        }
                    }
                    else
                    {

                        errorMessage = exception.Message;
                    }

                    cbResponse = new CBResponse(errorCode, errorMessage);
                    Mesa.CustomExceptionHandler.HandleException(exception);
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Adjusts the DataTables being passed to the Server
        /// </summary>
        /// <param name="cbRequest"></param>
        private void FixRequestParameters(ref CBRequest cbRequest)
        {
            DataSet ds = null;
            DataTable dt = null;
            int i = 0;
            int j = 0;

            if (cbRequest != null)
            {
                for (i = 0; i < cbRequest.Count; i++)
                {
                    ds = (cbRequest.GetRequestParam(i) as DataSet);
                    if (ds != null)
                    {
                        //change datetimes
                        for (j = 0; j < ds.Tables.Count; j++)
                        {
                            dt = ds.Tables[j];
                            AdjustDataTable(ref dt, false);
                        }
                        cbRequest.SetRequestParam(i, ds);
                    }
                    else
                    {
                        dt = (cbRequest.GetRequestParam(i) as DataTable);
                        if (dt != null)
                        {
                            //change datetimes
                            AdjustDataTable(ref dt, false);
                            cbRequest.SetRequestParam(i, dt);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adjusts the DataTables of the Responses
        /// </summary>
        /// <param name="cbResponse"></param>
        private void FixResponseParameters(ref CBResponse cbResponse)
        {
            DataSet ds = null;
            DataTable dt = null;
            int i = 0;
            int j = 0;

            // Responses that carry error text are returned without date conversion.
            if (cbResponse != null && cbResponse.ErrorText.Length == 0)
            {
                for (i = 0; i < cbResponse.Count; i++)
                {
                    ds = (cbResponse.GetRequestParam(i) as DataSet);
                    if (ds != null)
                    {
                        //change datetimes
                        for (j = 0; j < ds.Tables.Count; j++)
                        {
                            dt = ds.Tables[j];
                            AdjustDataTable(ref dt, true);
                        }
                        cbResponse.SetRequestParam(i, ds);
                    }
                    else
                    {
                        dt = (cbResponse.GetRequestParam(i) as DataTable);
                        if (dt != null)
                        {
                            AdjustDataTable(ref dt, true);
                            cbResponse.SetRequestParam(i, dt);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adjusts the DataTable based on it's DateTimeMode and if it's coming from the
        /// network level of the SharedServer.  If the communication is local
        /// then the DateTimeMode will already be set and we won't need to adjust it.
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="local"></param>
        private void AdjustDataTable(ref DataTable dt, bool local)
        {
            DateTime val = DateTime.MinValue;
            int i = 0;
            int j = 0;
            List<int> arrColumns = new List<int>(dt.Columns.Count);
            DataColumn dtCol = null;
            for (i = 0; i < dt.Columns.Count; i++)
            {
                dtCol = (dt.Columns[i]);
                if (dtCol.DataType == typeof(System.DateTime))
                {
                    if (dtCol.DateTimeMode == DataSetDateTime.UnspecifiedLocal ||
                        dtCol.DateTimeMode == DataSetDateTime.Local)
                    {
                        arrColumns.Add(i);
                    }
                }
            }

            if (arrColumns.Count > 0)
            {
                DataRow dr = null;
                int curCol = -1;
                for (i = 0; i < dt.Rows.Count; i++)
                {
                    dr = dt.Rows[i];
                    for (j = 0; j < arrColumns.Count; j++)
                    {
                        curCol = arrColumns[j];
                        val = MesaUtilsBase.ParseDate(dr[curCol]);
                        if (!val.Equals(DateTime.MinValue))
                        {
                            if (local)
                            {
                                // Example: for a server at UTC+2, an incoming 10:00 value stored
                                // as 08:00 UTC is returned as 10:00 again.
                                dr[curCol] = val.ToLocalTime();
                            }
                            else
                            {
                                dr[curCol] = val.ToUniversalTime();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Discovery is not served here. The call is always logged and the logged message is
        /// returned.
        /// </summary>
        public string DiscoverServers(ref string xmlText)
        {
            string message = string.Empty;

            try
            {
                Mesa.CustomExceptionHandler.HandleException("DiscoverServers should not be called.  Found in TorlaroServer");
            }
            catch (Exception exception)
            {
                Mesa.CustomExceptionHandler.HandleException(exception);
                message = exception.Message;
            }

            return message;
        }

        /// <summary>
        /// There is no switch here.  We toggle state and send it down to any state dependent translators (Once they are built).
        /// </summary>
        /// <param name="serviceState"></param>
        /// <returns></returns>
        public string SetServerState(RequestResponseParameters.ServiceState serviceState)
        {
            string errorText = string.Empty;

            try
            {
                if (VerifyTranslator())
                {
                    //No Client Key Guid is sent in because this is a global state change.
                    torlaroServerTranslator.SetServerState(serviceState, Guid.Empty);
                }
            }
            catch (Exception exception)
            {
                Mesa.CustomExceptionHandler.HandleException(exception);
                errorText = exception.Message;
            }

            return errorText;
        }

        //Prevent Lease on .net Remoting objects from getting deleted except when program unloads
        //or something with extremely long timeout.
        //http://msdn.microsoft.com/en-us/library/system.marshalbyrefobject.initializelifetimeservice%28VS.80%29.aspx
        public override object InitializeLifetimeService()
        {
            ILease lease = (ILease)base.InitializeLifetimeService();
            // Lease times can be set only while the lease is still in its initial state. Seven
            // days for the initial lease, each renewal on call and sponsor waits keeps the
            // remoting object alive between infrequent calls.
            if (lease.CurrentState == LeaseState.Initial)
            {
                lease.InitialLeaseTime = TimeSpan.FromDays(7);
                lease.SponsorshipTimeout = TimeSpan.FromDays(7);
                lease.RenewOnCallTime = TimeSpan.FromDays(7);
            }
            return lease;
        }
    }
}
