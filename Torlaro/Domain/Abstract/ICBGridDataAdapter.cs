using Models;
using MesaUtilities;
using System.Collections.Generic;

namespace Domain.Abstract
{
    /// <summary>  Exposes methods for configuring adapters for the CB grid workflow </summary>
    public interface ICBGridDataAdapter
    {
        List<CBGridFieldInformation> GetGridFieldInformation(int objectType);

        /// <summary>
        /// Builds field information only for the listed field ids, using the supplied field
        /// metadata.
        /// </summary>
        List<CBGridFieldInformation> GetGridFieldInformation(List<string> fieldIds, List<FieldInformation> fieldInformation);

        /// <summary>
        /// Both this method and ExecuteDataRequest take the same request type and return the same
        /// response type.
        /// </summary>
        CBGridDataResponse GenerateResultSet(CBGridDataRequest request);

        CBGridDataResponse ExecuteDataRequest(CBGridDataRequest request);
    }
}
