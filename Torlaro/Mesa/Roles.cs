using System;
using System.Collections.Generic;
using System.Data;
using MesaUtilities;

namespace Mesa
{
    /// <summary>
    /// Kinds of security roles; a role's NameGuidType carries its kind as its type.
    /// </summary>
    public enum RoleType
    {
        RoleType_User = 1,
        RoleType_Group = 2,
        User = RoleType_User,
        Group = RoleType_Group,
        UserGroup = RoleType_Group
    }

    /// <summary>Which name of a user a NameGuidType shows.</summary>
    public enum UserNameType
    {
        USER_NAME,
        CONTACT_NAME,
        FullName
    }

    /// <summary>Image state of a user in user lists: with or without a linked contact.</summary>
    public enum USER_STATE
    {
        IN_OFFICE = 0,
        BLACK_OFFICE = 1
    }

    /// <summary>
    /// A security role (user or group) as the server's role tables list it: one row with the
    /// columns roleid, sqlid, name and inactive.
    /// </summary>
    [Serializable]
    public class Role : IComparable<Role>
    {
        public Role(RoleType roleType)
        {
            RoleType = roleType;
            Name = string.Empty;
        }

        public Role(RoleType roleType, DataRow row)
            : this(roleType)
        {
            RoleId = MesaUtilsBase.ParseGuid(Column(row, "roleid"));
            SqlId = MesaUtilsBase.ParseInteger(Column(row, "sqlid"), -1);
            Name = MesaUtilsBase.ParseString(Column(row, "name"), false);
            Inactive = MesaUtilsBase.ParseBoolean(Column(row, "inactive"), false);
        }

        public Guid RoleId { get; set; }
        public int SqlId { get; set; }
        public string Name { get; set; }
        public bool Inactive { get; set; }
        public RoleType RoleType { get; set; }

        public virtual NameGuidType ToNameGuidType()
        {
            return new NameGuidType(Name, RoleId, (int)RoleType, 0, Inactive);
        }

        /// <summary>Roles sort by name, ignoring case.</summary>
        public int CompareTo(Role other)
        {
            return other == null ? 1 : string.Compare(Name, other.Name, StringComparison.OrdinalIgnoreCase);
        }

        protected static object Column(DataRow row, string column)
        {
            return row.Table.Columns.Contains(column) ? row[column] : null;
        }
    }

    /// <summary>
    /// A user; besides the role columns its row has username, otherkey, contactid (the
    /// contact record of the user; its name is the role's name) and isadmin.
    /// </summary>
    [Serializable]
    public partial class User : Role
    {
        public User()
            : base(RoleType.RoleType_User)
        {
        }

        public User(DataRow row)
            : base(RoleType.RoleType_User, row)
        {
            UserName = MesaUtilsBase.ParseString(Column(row, "username"), false);
            OtherKey = MesaUtilsBase.ParseString(Column(row, "otherkey"), false);
            ContactId = MesaUtilsBase.ParseGuid(Column(row, "contactid"));
            IsAdmin = MesaUtilsBase.ParseBoolean(Column(row, "isadmin"), false);
            ReadDetails(row);
        }

        public string UserName { get; set; }
        public bool IsAdmin { get; set; }
        public string OtherKey { get; set; }
        public Guid ContactId { get; set; }

        /// <summary>
        /// The user as a user (login name), as its contact (full name) or by full name.
        /// </summary>
        public NameGuidType ToNameGuidType(UserNameType nameType)
        {
            if (nameType == UserNameType.CONTACT_NAME && ContactId != Guid.Empty)
            {
                return new NameGuidType(Name, ContactId, (int)RoleType, 0, Inactive);
            }
            string name = nameType == UserNameType.USER_NAME && !string.IsNullOrEmpty(UserName) ? UserName : Name;
            return new NameGuidType(name, RoleId, (int)RoleType, 0, Inactive);
        }
    }

    [Serializable]
    public partial class Group : Role
    {
        public Group()
            : base(RoleType.RoleType_Group)
        {
        }

        public Group(DataRow row)
            : base(RoleType.RoleType_Group, row)
        {
            Description = MesaUtilsBase.ParseString(Column(row, "description"), false);
        }
    }

    /// <summary>
    /// Roles of any kind, found by position, by id or by SQL id.
    /// </summary>
    [Serializable]
    public partial class RoleList : RoleList<Role>
    {
    }

    [Serializable]
    public class RoleList<T> : List<T> where T : Role
    {
        public T this[Guid roleId]
        {
            get { return Find(r => r.RoleId == roleId); }
        }

        /// <summary>Sorts by name.</summary>
        public new void Sort()
        {
            base.Sort((a, b) => a.CompareTo(b));
        }

        public T GetBySqlId(int sqlId)
        {
            return Find(r => r.SqlId == sqlId);
        }

        /// <summary>
        /// Gives the role with the old SQL id its new id and name.
        /// </summary>
        public void UpdateRole(int oldSqlId, int newSqlId, string newName)
        {
            T role = GetBySqlId(oldSqlId);
            if (role != null)
            {
                role.SqlId = newSqlId;
                role.Name = newName;
            }
        }
    }

    [Serializable]
    public partial class UserList : RoleList<User>
    {
        public UserList()
        {
        }

        public UserList(DataTable users)
        {
            if (users != null)
            {
                foreach (DataRow row in users.Rows)
                {
                    Add(new User(row));
                }
            }
        }

        public User GetByContactId(Guid contactId)
        {
            return contactId == Guid.Empty ? null : Find(u => u.ContactId == contactId);
        }

        public void Add(Role role)
        {
            User user = role as User;
            if (user != null)
            {
                base.Add(user);
            }
        }

        public void Remove(Role role)
        {
            User user = role as User;
            if (user != null)
            {
                base.Remove(user);
            }
        }
    }

    [Serializable]
    public partial class GroupList : RoleList<Group>
    {
        public GroupList()
        {
        }

        public GroupList(DataTable groups)
        {
            if (groups != null)
            {
                foreach (DataRow row in groups.Rows)
                {
                    Add(new Group(row));
                }
            }
        }

        public void Add(Role role)
        {
            Group group = role as Group;
            if (group != null)
            {
                base.Add(group);
            }
        }

        public void Remove(Role role)
        {
            Group group = role as Group;
            if (group != null)
            {
                base.Remove(group);
            }
        }
    }
}
