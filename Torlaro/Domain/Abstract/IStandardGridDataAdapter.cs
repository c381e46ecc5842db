using Models;
using MesaUtilities;
using System.Collections.Generic;

namespace Domain.Abstract
{
    /// <summary>  Exposes methods for configuring adapters for the standard grid workflow </summary>
    public interface IStandardGridDataAdapter
    {
        List<StandardGridFieldInformation> GetGridFieldInformation(int objectType);

        /// <summary>
        /// Overload that builds field information from explicit field ids instead of from an object
        /// type.
        /// </summary>
        List<StandardGridFieldInformation> GetGridFieldInformation(List<string> fieldIds, List<FieldInformation> fieldInformation);

        /// <summary>
        /// This mirrors the CB grid adapter but uses the standard grid request and response types.
        /// </summary>
        StandardGridDataResponse GenerateResultSet(StandardGridDataRequest request);

        StandardGridDataResponse ExecuteDataRequest(StandardGridDataRequest request);
    }
}
