using System;
using System.Collections.Generic;
using System.Data;
using MesaUtilities;
using Torlaro;
using Torlaro.RequestResponseParameters;

namespace Mesa
{
    /// <summary>
    /// Users, groups and security, as the administration screens manage them. Changes to users
    /// and groups are also made to the cached lists of UserObjects.
    /// </summary>
    public partial class MesaApiUi
    {
        /// <summary>The users of the server (cached; UsersReload refreshes).</summary>
        public UserList GetUserList()
        {
            return UserObjects._userList;
        }

        /// <summary>The groups of the server (cached; UsersReload refreshes).</summary>
        public GroupList GetGroupList()
        {
            return UserObjects._groupList;
        }

        /// <summary>
        /// Creates a user (for the contact, when one is given) and sets its e-mail address.
        /// </summary>
        public User UsersCreateNew(Guid contactId, string userName, string fullName, string otherKey, string email)
        {
            CBRequest request = BuildRequest(RequestType.Set, RequestMethodId.CreateNewUsers, 5);
            request.SetRequestParam(0, contactId);
            request.SetRequestParam(1, userName);
            request.SetRequestParam(2, fullName);
            request.SetRequestParam(3, otherKey);
            request.SetRequestParam(4, false);
            CBResponse response;
            User user = null;
            if (Request(request, 1, out response))
            {
                user = response.GetRequestParam(0) as User;
            }
            if (user != null)
            {
                UserObjects.AddRole(user);
                if (!string.IsNullOrEmpty(email))
                {
                    ChangeUserEmail(user.RoleId, email);
                    user.Email = email;
                }
            }
            return user;
        }

        public Group UsersCreateNewGroup(string groupName)
        {
            CBRequest request = BuildRequest(RequestType.Set, RequestMethodId.SetUsersCreateNewGroup, 1);
            request.SetRequestParam(0, groupName);
            CBResponse response;
            Group group = null;
            if (Request(request, 1, out response))
            {
                group = response.GetRequestParam(0) as Group;
            }
            if (group != null)
            {
                UserObjects.AddRole(group);
            }
            return group;
        }

        /// <summary>
        /// Renames a group; sqlId is the group's id after the rename.
        /// </summary>
        public string UserRenameGroup(Guid groupId, string newName, out int sqlId)
        {
            sqlId = -1;
            try
            {
                int oldSqlId = UserObjects.GetRoleSQLId(groupId);
                CBRequest request = BuildRequest(RequestType.Set, RequestMethodId.SetUsersRenameGroup, 2);
                request.SetRequestParam(0, groupId);
                request.SetRequestParam(1, newName);
                CBResponse response;
                if (Request(request, 1, out response))
                {
                    sqlId = MesaUtilsBase.ParseInteger(response.GetRequestParam(0), -1);
                    UserObjects.UpdateGroup(oldSqlId, sqlId, newName);
                }
                return string.Empty;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// Adds (or removes) every given user to (from) every given group.
        /// </summary>
        public void UsersSetMultipleGroups(UserList users, GroupList groups, bool add)
        {
            CBRequest request = BuildRequest(RequestType.Set, RequestMethodId.SetUsersSetMultipleGroups, 3);
            request.SetRequestParam(0, users);
            request.SetRequestParam(1, groups);
            request.SetRequestParam(2, add);
            Request(request);
        }

        /// <summary>
        /// Adds (or removes) one user to (from) one group.
        /// </summary>
        public void UsersSetGroup(Guid userId, Guid groupId, bool add)
        {
            User user = UserObjects.GetUserInfoWithUserId(userId);
            Group group = UserObjects.GetRoleInfoWithRoleId(groupId) as Group;
            if (user == null || group == null)
            {
                return;
            }
            UserList users = new UserList();
            users.Add(user);
            GroupList groups = new GroupList();
            groups.Add(group);
            UsersSetMultipleGroups(users, groups, add);
        }

        /// <summary>
        /// Deletes a user; deleteContact also deletes the user's contact record.
        /// </summary>
        public string UsersDelete(Guid userId, bool deleteContact)
        {
            try
            {
                Role role = UserObjects.GetRoleInfoWithRoleId(userId);
                CBRequest request = BuildRequest(RequestType.Set, RequestMethodId.DeleteUsers, 2);
                request.SetRequestParam(0, userId);
                request.SetRequestParam(1, deleteContact);
                Request(request);
                UserObjects.RemoveRole(role);
                return string.Empty;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        public string UsersGetUser(Guid userId, bool findInactive, ref DataSet user)
        {
            return GetTable(RequestMethodId.UsersGetUser, ref user, userId, findInactive);
        }

        /// <summary>The groups a user belongs to.</summary>
        public string UsersGetGroups(Guid userId, ref DataTable groups)
        {
            return GetTable(RequestMethodId.GetUsersGetGroups, ref groups, userId);
        }

        /// <summary>The users of a group.</summary>
        public string GroupsGetUsers(int groupSqlId, ref DataTable users)
        {
            return GetTable(RequestMethodId.GetGroupsGetUsers, ref users, groupSqlId);
        }

        /// <summary>Links a user to a contact record.</summary>
        public string UsersSetContact(Guid userId, Guid contactId)
        {
            return SetRequest(RequestMethodId.SetSetContact, userId, contactId);
        }

        /// <summary>Changes a user's name; the server's refusal is thrown.</summary>
        public void ChangeUserName(Guid userId, string userName)
        {
            CBRequest request = BuildRequest(RequestType.Set, RequestMethodId.ChangeUserName, 2);
            request.SetRequestParam(0, userId);
            request.SetRequestParam(1, userName);
            Request(request);
        }

        /// <summary>Changes a user's e-mail address; the server's refusal is thrown.</summary>
        public void ChangeUserEmail(Guid userId, string emailAddress)
        {
            CBRequest request = BuildRequest(RequestType.Set, RequestMethodId.ChangeUserEmail, 2);
            request.SetRequestParam(0, userId);
            request.SetRequestParam(1, emailAddress);
            Request(request);
        }

        public string SetUserAsAdmin(Guid userId, bool isAdmin)
        {
            return SetRequest(RequestMethodId.SetUserAsAdmin, userId, isAdmin);
        }

        /// <summary>Stores a user's permissions (the XML of the permissions screen).</summary>
        public string SaveUserPermissions(Guid userId, string permissionsXml)
        {
            return SetRequest(RequestMethodId.SetUserPermissions, userId, permissionsXml);
        }

        /// <summary>Removes every record right given to a user.</summary>
        public string ClearAllUserObjectRights(Guid userId)
        {
            return SetRequest(RequestMethodId.ClearAllUserObjectRights, userId);
        }

        /// <summary>
        /// The security new records of a user get: access level, owner and the role access table.
        /// </summary>
        public void GetDefaultSecurity(Guid userId, out AccessLevel access, out Guid owner, out DataTable roleAccess)
        {
            access = AccessLevel.unassigned;
            owner = Guid.Empty;
            roleAccess = null;
            CBRequest request = BuildRequest(RequestType.Get, RequestMethodId.GetDefaultSecurity, 1);
            request.SetRequestParam(0, userId);
            CBResponse response;
            if (Request(request, 3, out response))
            {
                access = (AccessLevel)response.GetRequestParam(0);
                owner = MesaUtilsBase.ParseGuid(response.GetRequestParam(1));
                roleAccess = response.GetRequestParam(2) as DataTable;
            }
        }

        /// <summary>Sets the default security of a user's new records.</summary>
        public void SetSecurityForUser(Guid userId, Guid owner, AccessLevel access, DataTable roleAccess)
        {
            CBRequest request = BuildRequest(RequestType.Set, RequestMethodId.SetSecurityForUser, 4);
            request.SetRequestParam(0, userId);
            request.SetRequestParam(1, owner);
            request.SetRequestParam(2, access);
            request.SetRequestParam(3, roleAccess);
            Request(request);
        }

        public string SetSecurityOnObject(Guid mesaObjId, Guid owner, AccessLevel access, DataTable roleAccess)
        {
            return SetSecurityOnObject(new List<Guid> { mesaObjId }, owner, access, roleAccess);
        }

        /// <summary>Sets owner and access of records; returns the error text.</summary>
        public string SetSecurityOnObject(List<Guid> mesaObjIds, Guid owner, AccessLevel access, DataTable roleAccess)
        {
            return SetRequest(RequestMethodId.SetSecurityOnObject, mesaObjIds, owner, access, roleAccess);
        }

        /// <summary>
        /// Sends a Set request whose parameters are the given values in order; returns the error text.
        /// </summary>
        private string SetRequest(RequestMethodId methodId, params object[] parameters)
        {
            try
            {
                CBRequest request = BuildRequest(RequestType.Set, methodId, parameters.Length);
                for (int i = 0; i < parameters.Length; i++)
                {
                    request.SetRequestParam(i, parameters[i]);
                }
                Request(request);
                return string.Empty;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// Sends a Get request and reads the one table or data set it returns; returns the error text.
        /// </summary>
        private string GetTable<T>(RequestMethodId methodId, ref T result, params object[] parameters) where T : class
        {
            try
            {
                CBRequest request = BuildRequest(RequestType.Get, methodId, parameters.Length);
                for (int i = 0; i < parameters.Length; i++)
                {
                    request.SetRequestParam(i, parameters[i]);
                }
                CBResponse response;
                if (Request(request, 1, out response))
                {
                    result = response.GetRequestParam(0) as T;
                }
                return string.Empty;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// The custom actions (programs run on records) of the given kind.
        /// </summary>
        public DataTable GetCustomActionInformation(CustomActions customActions)
        {
            DataTable actions = null;
            string error = GetTable(RequestMethodId.GetCustomActionInformation, ref actions, (int)customActions);
            if (error.Length > 0)
            {
                AddinExceptionHandler.ShowErrMsg(error);
            }
            return actions;
        }

        /// <summary>Stores the changed rows of the custom actions table.</summary>
        public void SetCustomActionInformation(DataTable changedActions)
        {
            CBRequest request = BuildRequest(RequestType.Set, RequestMethodId.SetCustomActionInformation, 1);
            request.SetRequestParam(0, changedActions);
            Request(request);
        }

        /// <summary>
        /// Stores the changed rows of the item manager (object types); changes comes back as the
        /// server saved it, with the ids of new rows, and is applied to the client's schema.
        /// </summary>
        public void SaveItemChanges(ref DataTable changes)
        {
            CBRequest request = BuildRequest(RequestType.Set, RequestMethodId.SetSaveItemChanges, 1);
            request.SetRequestParam(0, changes);
            CBResponse response;
            if (Request(request, 1, out response))
            {
                DataTable saved = response.GetRequestParam(0) as DataTable;
                if (saved != null)
                {
                    changes = saved;
                }
                Schema.ApplySchemaChanges(changes, false);
                Schema.InitMesaObjectList();
            }
        }

        /// <summary>
        /// Checks whether a user can sign in with the given user name: the server tells what is
        /// missing (password, e-mail) or whether the licensed user count would be exceeded.
        /// </summary>
        public UserCredentialsValidation ValidateUserCredentials(Guid userId, string userName)
        {
            CBRequest request = BuildRequest(RequestType.Get, RequestMethodId.ValidateUserCredentials, 2);
            request.SetRequestParam(0, userId);
            request.SetRequestParam(1, userName);
            CBResponse response;
            if (Request(request, 1, out response))
            {
                return (UserCredentialsValidation)response.GetRequestParam(0);
            }
            return UserCredentialsValidation.UserInvalid;
        }
    }
}
