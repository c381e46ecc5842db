/*
 * Saves field mappings and user mappings for the iManage link, and stores or reads per-user
 * iManage tokens, through the server's remote methods. Each method builds one request with
 * GetRequest, adds its arguments in a fixed order, sends it through the overridable Request and
 * passes the response to HandleResponse. None uses RequestType.Login, so every call carries the
 * current session id and auth token.
 */
using System;
using MesaUtilities;

namespace Domain
{
    public partial class CBRestRequestManagerBase
    {
        public void SaveIManageMapping(string imanageFields)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { RequestType = RequestType.Set, MethodName = "Set_SetServerSetting" });
            // Sent as a name/value pair: the setting name first, then the caller's mapping string
            // unchanged.
            request.Add("iManage_CB_Fields");
            request.Add(imanageFields);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        public void MapCBtoIManageUsers(IManageUserTokenModel[] userstoMap)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { RequestType = RequestType.Set, MethodName = "Set_MapCBtoIManageUsers" });
            request.Add(userstoMap);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        public IManageUserTokenModel GetImanageUserTokenByCBUserId(Guid userId)
        {
            CBAPIRequest request = GetRequest("Get_IManageUserTokenByCBUserId", RequestType.Get);
            request.Add(userId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            // The as cast yields null when the first response entry is not an
            // IManageUserTokenModel, so callers must handle a null token.
            return response.Get(0) as IManageUserTokenModel;
        }

        public IManageUserTokenModel GetImanageUserTokenByLoggedInUser()
        {
            CBAPIRequest request = GetRequest("Get_IManageUserTokenByCBUserId", RequestType.Get);
            // Reads UserData.UserId directly, so UserData must already be set by the constructor,
            // Login or SetUserDataWithSSOUserProfile, or this throws NullReferenceException.
            request.Add(UserData.UserId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.Get(0) as IManageUserTokenModel;
        }

        public void InsertUpdateImanageUserToken(string token, string refreshToken, DateTime tokenExpiration, string iManageUsername)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { RequestType = RequestType.Set, MethodName = "Set_InsertUpdateImanageUserToken" });
            // Added in the order token, refresh token, expiry, user name; reordering these Add
            // calls changes what each request position holds.
            request.Add(token);
            request.Add(refreshToken);
            request.Add(tokenExpiration);
            request.Add(iManageUsername);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }
    }
}
