using System;
using System.Data;
using MesaUtilities;

namespace Mesa.Security {
    public partial class SecurityControl {
        /// <summary>
        /// Lists the rights the chosen access level gives, for the chosen owner: the owner and the
        /// administrators have every right; everyone has every right (Public), view only (Read Only)
        /// or none (Private). A custom level lists its own rows, which start from these.
        /// </summary>
        private void SetSecurityBasedOnAccessAndOwner() {
            AccessLevel access = GetAccessLevel();

            if (access != AccessLevel.Custom && access != AccessLevel.NotSet && valid) {
                const int allRights = (int)(SecurityRights.View | SecurityRights.Relate | SecurityRights.Edit | SecurityRights.Delete);

                dtSecurity = null;
                InitializeSecurityTable();

                Guid owner = GetOwner();
                if (owner != Guid.Empty) {
                    AddLevelRow(mesaApiUi.UserObjects.GetRoleSQLId(owner), allRights);
                }

                Group admins = mesaApiUi.GetGroupList() != null ? mesaApiUi.GetGroupList().Find(g => g.Equals(Group.adminGroup)) : null;
                if (admins != null) {
                    AddLevelRow(admins.SqlId, allRights);
                }

                if (access == AccessLevel.Public) {
                    AddLevelRow(Group.everyoneGroup.SqlId, allRights);
                }
                else if (access == AccessLevel.ReadOnly) {
                    AddLevelRow(Group.everyoneGroup.SqlId, (int)SecurityRights.View);
                }
            }

            FillUserAccessList();
            EnableControls();
        }

        private void AddLevelRow(int roleSqlId, int rights) {
            if (roleSqlId >= 0 && dtSecurity.Select(string.Format("roleid = {0}", roleSqlId)).Length == 0) {
                DataRow dr = dtSecurity.NewRow();
                dr["roleid"] = roleSqlId;
                dr["rolerights"] = rights;
                dtSecurity.Rows.Add(dr);
            }
        }
    }
}
