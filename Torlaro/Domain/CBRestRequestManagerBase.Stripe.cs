/*
 * Saves StripeSettings on the server with one Set request that carries the whole settings object
 * as its only parameter.
 */
using MesaUtilities;

namespace Domain
{
    public partial class CBRestRequestManagerBase
    {
        public void SetStripeSettings(StripeSettings settings)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { RequestType = RequestType.Set, MethodName = "Set_SetStripeSettings" });
            request.Add(settings);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }
    }
}
