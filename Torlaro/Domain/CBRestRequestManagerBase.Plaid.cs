/*
 * Wraps the bank-feed remote methods: connecting, reconnecting and disconnecting linked items,
 * logging raw request and response bodies, fetching and paging transactions, and accepting,
 * undoing or changing the status of matches. Each method builds one request with GetRequest, adds
 * arguments in a fixed order, sends it through the overridable Request, calls HandleResponse and
 * then converts the first response entry with an as cast, a MesaUtilsBase parser or GetArray. Some
 * calls pass RequestType.Set, while those built from a method name alone go out as
 * RequestType.Get. The array-returning methods differ in how they treat a null array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MesaUtilities;
using MesaUtilities.EntityFramework;

namespace Domain
{
    public partial class CBRestRequestManagerBase
    {
        public bool GetOnlineBankingEnabled()
        {
            // No parameters are added; the session id and auth token attached by GetRequest are
            // the only identification sent.
            CBAPIRequest request = GetRequest("Get_GetOnlineBankingEnabled");
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response.Get(0));
        }

        public PlaidItem PlaidAccountConnect(PlaidItem item)
        {
            CBAPIRequest request = GetRequest(new RequestMethod()
            {
                MethodName = "Set_PlaidAccountConnect",
                RequestType = RequestType.Set
            });
            request.Add(item);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            // The item returned is the one read from the response, not the caller's argument; the
            // as cast gives null if the first entry is not a PlaidItem.
            return response.Get(0) as PlaidItem;
        }

        public void LogPlaidRequest(Guid requestlink, string requestContent)
        {
            CBAPIRequest request = GetRequest(new RequestMethod()
            {
                MethodName = "Set_LogPlaidRequset",
                RequestType = RequestType.Set
            });
            request.Add(requestlink);
            request.Add(requestContent);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// isError defaults to true, so a caller logging a successful response must pass false
        /// explicitly.
        /// </summary>
        public void LogPlaidResponse(string requestId, string responseContent, Guid requestlink, bool isError = true)
        {
            CBAPIRequest request = GetRequest(new RequestMethod()
            {
                MethodName = "Set_LogPlaidResponse",
                RequestType = RequestType.Set
            });
            // Sent in the order requestId, responseContent, isError, requestlink, which differs
            // from this method's parameter order; keep these Add calls in this order when changing
            // the signature.
            request.Add(requestId);
            request.Add(responseContent);
            request.Add(isError);
            request.Add(requestlink);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        public PlaidItem PlaidReconnectAccounts(PlaidItem item)
        {
            CBAPIRequest request = GetRequest(new RequestMethod()
            {
                MethodName = "Set_PlaidReconnectAccounts",
                RequestType = RequestType.Set
            });
            request.Add(item);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.Get(0) as PlaidItem;
        }


        public void DisconnectPlaidAccount(int accountId)
        {
            CBAPIRequest request = GetRequest("Set_PlaidAccountDisconnect", RequestType.Set);
            request.Add(accountId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        public string Plaid_GetTransactionIdForObject(Guid objectId)
        {
            CBAPIRequest request = GetRequest("Plaid_GetTransactionIdForObject");
            request.Add(objectId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseString(response.Get(0), false);
        }

        public PlaidTransactionModel GetPlaidTransaction(string plaidTransactionId, bool includeMatches,
            bool includeNonMatches = false, string searchText = "", int? TransactionType = null,
            Guid? billableObjectId = null, DateTime? startDate = null, DateTime? endDate = null, 
            string sortField = "", string sortDir = "", int pageSize = 300, int pageNumber = 1, bool findCbTransactions = false)
        {
            // All thirteen arguments are added in signature order, including nulls and empty
            // strings for unused filters, so every call has the same number of positions. With the
            // defaults a call asks for page 1 of up to 300 rows.
            CBAPIRequest request = GetRequest("Plaid_GetTransaction");
            request.Add(plaidTransactionId);
            request.Add(includeMatches);
            request.Add(includeNonMatches);
            request.Add(searchText);
            request.Add(TransactionType);
            request.Add(billableObjectId);
            request.Add(startDate);
            request.Add(endDate);
            request.Add(sortField);
            request.Add(sortDir);
            request.Add(pageSize);
            request.Add(pageNumber);
            request.Add(findCbTransactions);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.Get(0) as PlaidTransactionModel;
        }

        public List<PlaidTransactionModel> GetPlaidTransactions(int? cbAccountId, string plaidTransactionId ,
            string sortField = "", string sortDir = "", CBPlaidTranStatusType statusType = CBPlaidTranStatusType.NotSet,
            bool includeMatches = false, bool includeNonMatches = false, int pageSize = 500, int pageNumber = 1)
        {
            // Defaults ask for page 1 of up to 500 rows with statusType NotSet; statusType is
            // added as the enum itself, while ChangePlaidTransactionsStatus casts its enum to int
            // first.
            CBAPIRequest request = GetRequest("Plaid_GetTransactions");
            request.Add(cbAccountId);
            request.Add(plaidTransactionId);
            request.Add(sortField);
            request.Add(sortDir);
            request.Add(statusType);
            request.Add(includeMatches);
            request.Add(includeNonMatches);
            request.Add(pageSize);
            request.Add(pageNumber);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
            var transactionResults = response.GetArray<PlaidTransactionModel>(0);

            // A null array becomes a new empty list, so callers get a list in every non-throwing
            // case.
            return transactionResults == null ? new List<PlaidTransactionModel>() : transactionResults.ToList();
        }

        public int[] GetPlaidAccountIdsByItem(string itemId)
        {
            CBAPIRequest request = GetRequest("Plaid_GetAccountIdsByItem");
            request.Add(itemId);

            CBAPIResponse response = Request(request);
            HandleResponse(response);

            // Returned exactly as GetArray gives it, without the null-to-empty replacement used by
            // the list methods in this file.
            return response.GetArray<int>(0);
        }

        public List<PlaidTransactionExistsModel> PlaidTransactionIdsExist(string[] transactionIds)
        {
            CBAPIRequest request = GetRequest("Plaid_GetTransactionIdsExist");
            request.Add(transactionIds);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
            PlaidTransactionExistsModel[] transactionResults = response.GetArray<PlaidTransactionExistsModel>(0);

            // Null and zero-length arrays both become a new empty list, so the caller can iterate
            // without a null check.
            return transactionResults == null || transactionResults.Length == 0? new List<PlaidTransactionExistsModel>() : transactionResults.ToList();
        }

        /// <summary>
        /// Send the PlaidTransactionId and TransactionId which represents the item to be match and the PlaidTransactionId that represents the plaid transaction that will be used to match
        /// </summary>
        public bool AcceptPlaidTransactionMatch(PlaidMatchModel transactionToMatch, bool onlyValidate = false)
        {
            // The single match is wrapped in a one-item list so both entry points share one remote
            // call.
            var list = new List<PlaidMatchModel>();
            list.Add(transactionToMatch);
            return AcceptPlaidTransactionMatches(list, onlyValidate);
        }

        /// <summary>
        /// Send the PlaidTransactionId and TransactionId which represents the item to be match and the PlaidTransactionId that represents the plaid transaction that will be used to match
        /// </summary>
        public bool AcceptPlaidTransactionMatches(List<PlaidMatchModel> transactionsToMatch, bool onlyValidate = false)
        {
            CBAPIRequest request = GetRequest("Plaid_AcceptTransactionMatches", RequestType.Set);
            // A null transactionsToMatch throws NullReferenceException here before any request is
            // sent; an empty list is sent as an empty array.
            request.Add(transactionsToMatch.ToArray());
            request.Add(onlyValidate);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response.Get(0));
        }

        public bool UnmatchPlaidTransaction(string[] plaidTransactionIds)
        {
            CBAPIRequest request = GetRequest("Plaid_UnmatchPlaidTransactions", RequestType.Set);
            request.Add(plaidTransactionIds);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response.Get(0));
        }

        public bool ChangePlaidTransactionsStatus(string[] plaidTransactionIds, CBPlaidTransactionNewStatus transactionNewStatus)
        {
            CBAPIRequest request = GetRequest("Plaid_ChangeTransactionsStatus", RequestType.Set);
            request.Add(plaidTransactionIds);
            // The new status is sent as its underlying int value rather than as the enum.
            request.Add((int)transactionNewStatus);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response.Get(0));
        }
    }
}
