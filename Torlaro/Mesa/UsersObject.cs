/*
 * Caches the user, group and own-group lists, and the licensed user count, returned by
 * MesaApi.UsersGetRoles. It answers look-ups between user ids, contact ids, SQL ids, names and
 * role objects from those caches. The constructor calls Reload, which first calls
 * UsersCreateContacts, then clears the role lists and rebuilds them from the Users, Groups,
 * LicensedUsers and MyGroups tables. GetFullRoleList builds the combined role list lazily, and
 * AddRole, RemoveRole and UpdateGroup keep it in step with the user and group lists. Methods that
 * index _userList, _groupList or _myGroups without a null check need a Reload that returned data.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MesaUtilities;


namespace Mesa
{
	public class UsersObject
	{
		private MesaApi _mesaApi;

		internal UserList _userList;
		internal GroupList _groupList;
		RoleList _fullRoleList;
		/// <summary>
		/// Starts at -1 and is replaced only when UsersGetRoles returns a data set.
		/// </summary>
		internal int _licensedUserCount = -1;

		// Groups that the user is a member of
		internal GroupList _myGroups;

		public UsersObject(MesaApi mesaApi)
		{
			_mesaApi = mesaApi;
			Reload();
		}

		public void Reload()
		{
			// UsersCreateContacts runs before the roles are read, so the read sees its results.
			_mesaApi.UsersCreateContacts();

			_userList = null;
			_groupList = null;
			// Clearing the full list makes the next GetFullRoleList rebuild it from the new lists.
			// _myGroups and _licensedUserCount are not reset, so a reload that returns no data
			// keeps their old values while the other three lists stay null.
			_fullRoleList = null;
			DataSet dsRoles = _mesaApi.UsersGetRoles(0, true);
			if (dsRoles != null)
			{
				_userList = new UserList(dsRoles.Tables["Users"]);
				_groupList = new GroupList(dsRoles.Tables["Groups"]);
				// Reads the first row of LicensedUsers, so that table must hold at least one row.
				_licensedUserCount = dsRoles.Tables["LicensedUsers"].Rows[0]["UserCount"].ParseInteger(-1);
				_myGroups = new GroupList(dsRoles.Tables["MyGroups"]);
			}
		}

		/// <summary>
		/// Add a new role to the list.
		/// </summary>
		/// <param name="newRole">New role.</param>
		public void AddRole(Role newRole)
		{
			// A user role goes to _userList and a group role to _groupList, each then re-sorted.
			// The full list gets the role only if it has already been built, which keeps
			// GetFullRoleList's cache consistent.
			if (newRole != null)
			{
				if ((_userList != null) && (newRole.RoleType == RoleType.RoleType_User))
				{
					_userList.Add(newRole);
					_userList.Sort();
				}
				else if ((_groupList != null) && (newRole.RoleType == RoleType.RoleType_Group))
				{
					_groupList.Add(newRole);
					_groupList.Sort();
				}

				if (_fullRoleList != null)
				{
					_fullRoleList.Add(newRole);
					_fullRoleList.Sort();
				}
			}
		}

		public void RemoveRole(Role roleToRemove)
		{
			// Roles with SqlId 1 or less are never removed.
			if ((roleToRemove != null) && (roleToRemove.SqlId > 1))
			{
				if ((_userList != null) && (roleToRemove.RoleType == RoleType.RoleType_User))
				{
					_userList.Remove(roleToRemove);
				}
				else if ((_groupList != null) && (roleToRemove.RoleType == RoleType.RoleType_Group))
				{
					_groupList.Remove(roleToRemove);
				}

				if (_fullRoleList != null)
				{
					_fullRoleList.Remove(roleToRemove);
				}
			}
		}

		public void UpdateGroup(int oldSqlId, int newSqlId, string newName)
		{
			// Both ids must be above 1. Only the group list and the full list change, and each is
			// re-sorted after the rename.
			if ((oldSqlId > 1) && (newSqlId > 1))
			{
				if (_groupList != null)
				{
					_groupList.UpdateRole(oldSqlId, newSqlId, newName);
					_groupList.Sort();
				}

				if (_fullRoleList != null)
				{
					_fullRoleList.UpdateRole(oldSqlId, newSqlId, newName);
					_fullRoleList.Sort();
				}
			}
		}

		/// <summary>
		/// Returns null when no users are loaded. Each listed user gets state IN_OFFICE without a
		/// contact and BLACK_OFFICE with one, and inactive users are skipped unless showInactive is
		/// set.
		/// </summary>
		public LookupData GetUserListWithContactNames(bool showInactive)
		{
			LookupData userLookup = null;
			if (_userList != null)
			{
				userLookup = new LookupData();
				User user;

				int state = (int)USER_STATE.IN_OFFICE;

				for (int i = 0; i < _userList.Count; i++)
				{
					user = _userList[i];
					if (showInactive || !user.Inactive)
					{
						if (user.ContactId == System.Guid.Empty)
							state = (int)USER_STATE.IN_OFFICE;
						else
							state = (int)USER_STATE.BLACK_OFFICE;
						userLookup.Add(user.RoleId, state, user.Name, 0, user.Inactive);
					}
				}
			}
			return userLookup;
		}

		public Guid GetUserIdFromContact(Guid contactid)
		{
			Guid result = Guid.Empty;
			// Guid.Empty when no user has this contact.
			var user = _userList.GetByContactId(contactid);
			if (user != null)
				result = user.RoleId;
			return result;
		}

		public Guid GetContactIdFromUser(Guid userid)
		{
			Guid result = Guid.Empty;
			User u = _userList[userid];
			if (u != null)
				result = u.ContactId;
			return result;
		}

		public String GetContactFullNameFromUserId(Guid userid)
		{
			String result = string.Empty;
			User u = _userList[userid];
			if (u != null)
				result = u.Name;
			return result;
		}

		public NameGuidType GetRoleObject(Guid userid)
		{
			// Looks in users first, then groups.
			NameGuidType result = null;
			Role r = GetRoleInfoWithRoleId(userid);
			if (r != null)
				result = r.ToNameGuidType();
			return result;
		}

		public NameGuidType GetUserObject(Guid userid)
		{
			NameGuidType result = null;
			User u = _userList[userid];
			if (u != null)
				result = u.ToNameGuidType(UserNameType.USER_NAME);
			return result;
		}

		public NameGuidType GetUserObjectFromContact(Guid contactId)
		{
			NameGuidType result = null;
			User u = _userList.GetByContactId(contactId);
			if (u != null)
				result = u.ToNameGuidType(UserNameType.USER_NAME);
			return result;
		}

		public NameGuidType GetContactObject(Guid userid)
		{
			NameGuidType result = null;
			User u = _userList[userid];
			if (u != null)
				result = u.ToNameGuidType(UserNameType.CONTACT_NAME);
			return result;
		}


		/// <summary>
		/// Copies lookup entries, replacing each user-type entry with the USER_NAME form from
		/// GetUserObject. A user id not in _userList passes null to Add, and a null input gives a
		/// null output.
		/// </summary>
		public void UserToContactName(LookupData lookupData, out LookupData newLookupData)
		{
			newLookupData = null;
			if (lookupData != null)
			{
				newLookupData = new LookupData();
				NameGuidType ngt;
				for (int i = 0; i < lookupData.Count; i++)
				{
					ngt = lookupData[i];
					if (ngt.Type != (int)RoleType.RoleType_User)
					{
						newLookupData.Add(ngt);
					}
					else
					{
						newLookupData.Add(GetUserObject(ngt.GuidId));
					}
				}
			}
		}

		/// <summary>
		/// Entries that are user logins are replaced by the contact of the user; a user without a
		/// contact and every other entry are copied unchanged.
		/// </summary>
		public void UserLoginsToContacts(LookupData lookupData, out LookupData newLookupData)
		{
			newLookupData = null;
			if (lookupData != null)
			{
				newLookupData = new LookupData();
				NameGuidType ngt;
				User user;
				for (int i = 0; i < lookupData.Count; i++)
				{
					ngt = lookupData[i];
					// With no user list loaded, every entry is copied unchanged.
					user = _userList != null ? _userList[ngt.GuidId] : null;
					if (user != null && user.ContactId != Guid.Empty)
					{
						newLookupData.Add(new NameGuidType(user.Name, user.ContactId, MesaTypesBase.Contact, 0, user.Inactive));
					}
					else
					{
						newLookupData.Add(ngt);
					}
				}
			}
		}

		/// <summary>
		/// Is the contact the contact record of a user
		/// </summary>
		public Boolean IsUserContact(Guid contactId)
		{
			return _userList != null && _userList.GetByContactId(contactId) != null;
		}

		public User GetUserInfoWithUserId(Guid mesaUserId)
		{
			return _userList[mesaUserId];
		}

		public Boolean IsUser(Guid objectId)
		{
			return (GetUserInfoWithUserId(objectId) != null);
		}

		public int GetRoleSQLId(Guid roleId)
		{
			// -1 for an empty id or an id found in neither list; users are checked before groups.
			int sqlId = -1;
			if (roleId != Guid.Empty)
			{
				User user = GetUserInfoWithUserId(roleId);
				if (user != null)
				{
					sqlId = user.SqlId;
				}
				else
				{
					Group group = _groupList[roleId];
					if (group != null)
						sqlId = group.SqlId;
				}
			}
			return sqlId;
		}

		public String GetRoleName(Guid roleId)
		{
			Role role = GetRoleInfoWithRoleId(roleId);
			if (role != null)
				return role.Name;
			return string.Empty;
		}

		public Role GetRoleInfoWithRoleId(Guid roleId)
		{
			Role role = null;
			// Guid.Empty gives null without touching the lists; a user match wins over a group
			// with the same id.
			if (roleId != Guid.Empty)
			{
				User user = _userList[roleId];
				if (user != null)
				{
					role = user;
				}
				else
				{
					Group group = _groupList[roleId];
					if (group != null)
						role = group;
				}
			}
			return role;
		}

		public Role GetRoleInfoWithSqlId(int sqlId)
		{

			Role role = null;
			// Negative ids give null, while 0 is still looked up, first in users and then in
			// groups.
			if (sqlId >= 0)
			{
				role = _userList.GetBySqlId(sqlId);
				if (role == null)
				{
					role = _groupList.GetBySqlId(sqlId);
				}
			}
			return role;
		}

		/// <summary>
		/// Built once from all users and then all groups, and sorted. Later calls return the same
		/// instance until Reload clears it, and the add, remove and update methods edit it in
		/// place.
		/// </summary>
		public RoleList GetFullRoleList()
		{
			if (_fullRoleList != null)
				return _fullRoleList;

			_fullRoleList = new RoleList();
			var i = 0;
			for (i = 0; i < _userList.Count; i++) _fullRoleList.Add(_userList[i]);
			for (i = 0; i < _groupList.Count; i++) _fullRoleList.Add(_groupList[i]);

			_fullRoleList.Sort();

			return _fullRoleList;
		}

		/// <summary>
		/// Is the logged in user a member of the requested group
		/// </summary>
		/// <param name="groupId"></param>
		/// <returns></returns>
		internal Boolean IsMember(Guid groupId)
		{
			// Answers from _myGroups, which Reload fills only when roles were returned.
			return _myGroups[groupId] != null;
		}


		/// <summary>
		/// Treats objectIdToCheck first as a contact id: if some user has that contact, both ids
		/// are returned. Otherwise, if it is a user id, it is returned with that user's contact id,
		/// which may be Guid.Empty. Anything else yields two empty Guids.
		/// </summary>
		public void GetRoleIds(Guid objectIdToCheck, out Guid userId, out Guid contactId)
		{
			userId = GetUserIdFromContact(objectIdToCheck);
			if (userId != Guid.Empty)
			{
				contactId = objectIdToCheck;
			}
			else
			{
				if (IsUser(objectIdToCheck))
				{
					contactId = GetContactIdFromUser(objectIdToCheck);
					userId = objectIdToCheck;
				}
				else
				{
					contactId = Guid.Empty;
					userId = Guid.Empty;
				}
			}
		}
	}
}
