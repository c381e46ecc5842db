using System;

namespace Mesa
{
    /// <summary>
    /// Time limits shared by the client's server calls.
    /// </summary>
    public static class Constants
    {
        /// <summary>How long one call to the REST service may take to send.</summary>
        public static readonly TimeSpan WaitTimeout = TimeSpan.FromMinutes(5);

        /// <summary>Milliseconds to wait for parallel server calls to finish.</summary>
        public const int TaskWaitInterval = 60000;
    }

    /// <summary>Object types the client names; the history type is the one the server's mail merge files under.</summary>
    public enum CbObjectTypes
    {
        History = (int)MesaUtilities.MesaObjectType.HISTORY,
        Query = 23,
        Report = 24
    }

    /// <summary>Operations of cb_DataView_Operation.</summary>
    public static class DataViewOperationType
    {
        public const int Clear = 1;
    }

    /// <summary>Operations of cb_QuickView_Operation.</summary>
    public enum DataAccessProcedure
    {
        QuickFormGetFields = 1,
        QuickFormSaveFields = 2
    }
}
