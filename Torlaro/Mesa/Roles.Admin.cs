using System;
using System.Data;
using MesaUtilities;

namespace Mesa
{
    /// <summary>
    /// The user's details the users screen shows and edits: its contact's name parts, e-mail address
    /// and description (columns of the user row when the server sends them).
    /// </summary>
    public partial class User
    {
        public string FullName { get; set; }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string Description { get; set; }

        /// <summary>The one fixed system administrator login.</summary>
        public bool IsSysAdmin
        {
            get { return RoleId == MesaTypesBase.SysAdminId; }
        }

        private void ReadDetails(DataRow row)
        {
            FullName = MesaUtilsBase.ParseString(Column(row, "fullname"), false);
            if (string.IsNullOrEmpty(FullName))
            {
                FullName = Name;
            }
            Email = MesaUtilsBase.ParseString(Column(row, "email"), false);
            Description = MesaUtilsBase.ParseString(Column(row, "description"), false);

            // Without name part columns the parts are split from the full name.
            string first, middle, last;
            MesaUtilsBase.ParseName(FullName ?? string.Empty, out first, out middle, out last);
            FirstName = MesaUtilsBase.ParseString(Column(row, "firstname"), false);
            MiddleName = MesaUtilsBase.ParseString(Column(row, "middlename"), false);
            LastName = MesaUtilsBase.ParseString(Column(row, "lastname"), false);
            if (string.IsNullOrEmpty(FirstName) && string.IsNullOrEmpty(LastName))
            {
                FirstName = first;
                MiddleName = middle;
                LastName = last;
            }
        }
    }

    /// <summary>
    /// The two groups every database has: everyone (the database's public role, SQL id 0) and the
    /// administrators (the CBAdministrators role the server tests membership of). They can be
    /// neither renamed, described nor deleted; all other groups are custom groups.
    /// </summary>
    public partial class Group
    {
        const string EveryoneGroupName = "public";
        const string AdminGroupName = "CBAdministrators";

        public static readonly Group everyoneGroup = new Group { SqlId = 0, Name = EveryoneGroupName };
        public static readonly Group adminGroup = new Group { SqlId = -1, Name = AdminGroupName };

        public string Description { get; set; }

        public bool IsSystemGroup
        {
            get
            {
                return SqlId == 0 || string.Equals(Name, EveryoneGroupName, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(Name, AdminGroupName, StringComparison.OrdinalIgnoreCase);
            }
        }

        public bool IsCustomGroup
        {
            get { return !IsSystemGroup; }
        }

        /// <summary>Group names are unique: a group equals another of the same name.</summary>
        public override bool Equals(object obj)
        {
            Group other = obj as Group;
            return other != null && string.Equals(Name, other.Name, StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode()
        {
            return (Name ?? string.Empty).ToUpperInvariant().GetHashCode();
        }
    }

    public partial class RoleList
    {
        public RoleList()
        {
        }

        /// <summary>
        /// Roles of a role search: each row a user or a group by its type column (RoleType).
        /// </summary>
        public RoleList(DataTable roles)
        {
            if (roles != null)
            {
                foreach (DataRow row in roles.Rows)
                {
                    object type = Column(row, "type") ?? Column(row, "roletype");
                    if (MesaUtilsBase.ParseInteger(type, (int)RoleType.User) == (int)RoleType.Group)
                    {
                        Add(new Group(row));
                    }
                    else
                    {
                        Add(new User(row));
                    }
                }
            }
        }

        private static object Column(DataRow row, string column)
        {
            return row.Table.Columns.Contains(column) ? row[column] : null;
        }

        public static implicit operator RoleList(UserList users)
        {
            RoleList roles = new RoleList();
            if (users != null)
            {
                roles.AddRange(users);
            }
            return roles;
        }

        public static implicit operator RoleList(GroupList groups)
        {
            RoleList roles = new RoleList();
            if (groups != null)
            {
                roles.AddRange(groups);
            }
            return roles;
        }
    }

    public partial class UserList
    {
        /// <summary>The users among the roles.</summary>
        public static implicit operator UserList(RoleList roles)
        {
            UserList users = new UserList();
            if (roles != null)
            {
                roles.ForEach(users.Add);
            }
            return users;
        }
    }

    public partial class GroupList
    {
        public bool ContainsCustomGroup
        {
            get { return Exists(g => g.IsCustomGroup); }
        }

        /// <summary>The groups among the roles.</summary>
        public static implicit operator GroupList(RoleList roles)
        {
            GroupList groups = new GroupList();
            if (roles != null)
            {
                roles.ForEach(groups.Add);
            }
            return groups;
        }
    }
}
