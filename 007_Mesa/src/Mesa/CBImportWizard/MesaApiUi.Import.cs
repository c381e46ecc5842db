using System;
using Torlaro;
using MesaUtilities;
using RequestResponseParameters = Torlaro.RequestResponseParameters;

namespace Mesa
{
    /// <summary>
    /// The import wizard's side of MesaApiUi: merging the duplicates a duplicate search found.
    /// </summary>
    public partial class MesaApiUi
    {
        /// <summary>
        /// Merges the duplicate groups of the settings' result set into one record each (the first record kept).
        /// Errors reach the caller.
        /// </summary>
        public void MergeDuplicates(DuplicateChecking settings)
        {
            CBRequest request = null;
            CBResponse response = null;
            BuildRequest(ref request, RequestResponseParameters.RequestType.Set,
                RequestResponseParameters.RequestMethodId.SetMergeDuplicates, 3);
            request.SetRequestParam(0, settings.ResultSetId);
            request.SetRequestParam(1, MergeSettings.FirstRecord);
            request.SetRequestParam(2, settings.ObjectType);
            Request(request, out response);
        }

        /// <summary>
        /// Merges the imported records of the settings' import with the existing records the duplicate search
        /// matched, as the settings' ImportMergeSettings say. Errors reach the caller.
        /// </summary>
        public void MergeDuplicatesImport(DuplicateChecking settings)
        {
            CBRequest request = null;
            CBResponse response = null;
            BuildRequest(ref request, RequestResponseParameters.RequestType.Set,
                RequestResponseParameters.RequestMethodId.SetMergeDuplicatesImport, 7);
            request.SetRequestParam(0, settings.ResultSetId);
            request.SetRequestParam(1, settings.ImportId);
            request.SetRequestParam(2, settings.ObjectType);
            request.SetRequestParam(3, settings.DuplicateFieldArgs);
            request.SetRequestParam(4, settings.AllowBlankFields);
            request.SetRequestParam(5, settings.ImportMergeSettings);
            request.SetRequestParam(6, MergeSettings.FirstRecord);
            Request(request, out response);
        }
    }
}
