/*
 * Performs the server calls for accounting sync: reading and saving stored authentication,
 * comparing or pushing one object, listing accounts and tax codes, and starting a mass push of
 * billing codes. Each method builds a request with GetRequest, adds arguments in order, sends it
 * through the overridable Request, calls HandleResponse and reads response position 0. Several
 * requests set only MethodName and keep the RequestMethod default type, while
 * SetQuickbooksOauth2Authentication and MassPushQB_BillingCodes set RequestType explicitly.
 */
using MesaUtilities;
using MesaUtilities.EntityFramework;
using System;
namespace Domain
{
    public partial class CBRestRequestManagerBase
    {
        public QuickbooksAuthentication GetQuickbooksAuthentication()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_QuickbooksAuthentication" });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            // The as cast gives null when position 0 is not a QuickbooksAuthentication.
            return response[0] as QuickbooksAuthentication;
        }

        public void SetQuickbooksAuthentication(QuickbooksAuthentication qbAuth)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_QuickbooksAuthentication" });
            request.Add(qbAuth);
            CBAPIResponse response = Request(request);

            HandleResponse(response);
        }


        public void SetQuickbooksOauth2Authentication(QuickbooksAuthentication qbAuth)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { RequestType = RequestType.Set, MethodName = "Set_QuickbooksOauth2Authentication" });
            request.Add(qbAuth);
            CBAPIResponse response = Request(request);

            HandleResponse(response);
        }

        /// <summary>
        /// Returns a QuickbooksResult with the results of a compare
        /// </summary>
        public QuickbooksResult QuickbooksCompare(int ObjectType, Guid ObjectId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Crm_CompareWithQuickbooks" });
            request.Add(ObjectType);
            request.Add(ObjectId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            // The as cast gives null when position 0 is not a QuickbooksResult.
            return response[0] as QuickbooksResult;
        }


        /// <summary>
        /// Returns a QuickbooksResult with the results of pushing an object to quickbooks
        /// Called when we are creating a new object.
        /// </summary>
        public QuickbooksResult QuickbooksAdd(int ObjectType, Guid ObjectId, string QuickbooksId = "")
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_AddToQuickbooks" });
            request.Add(ObjectType);
            request.Add(ObjectId);

            // QuickbooksId is added only when non-empty, so the request has two or three
            // parameters and never an empty third one.
            if(!String.IsNullOrEmpty(QuickbooksId))
            {
                request.Add(QuickbooksId);
            }

            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as QuickbooksResult;
        }

        public CBKeyValuePair[] QuickbooksAccounts(qbClassification qb)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_QuickbooksAccounts" });
            // The classification is added as the enum value itself.
            request.Add(qb);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<CBKeyValuePair>(0);
        }

        public CBKeyValuePair[] QuickbooksTaxCodes()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_QuickbooksTaxCodes" });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<CBKeyValuePair>(0);
        }

        public Guid MassPushQB_BillingCodes(Guid resultsId)
        {
            // Sent as RequestType.Run; only a Guid comes back, not per-item results.
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Run_MassPushQB_BillingCodes", RequestType = RequestType.Run });
            request.Add(resultsId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseGuid(response[0]); // progresId
        }
    }
}
