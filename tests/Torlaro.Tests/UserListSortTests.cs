/*
 * Checks two parts of the admin Users screen: a list-view comparer that sorts rows by one column,
 * and the permissions XML the screen saves. `SavedPermissions` drives a real `UsersForm` against a
 * `RecordingServer` and returns the XML from the one `SetUserPermissions` request it sent. The
 * last test records which right the Server Monitor and a data-view save each ask for. It then
 * checks that each right passes `HasSecurityRights` only for XML saved with its own box checked.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Infragistics.Win.UltraWinEditors;
using MesaAdmin;
using MesaUtilities;
using Torlaro.RequestResponseParameters;
using Xunit;

namespace Torlaro.Tests
{
    public class UserListSortTests
    {
        /// <summary>
        /// Column 0 holds the login and column 1 the name, so `SortColumn = 1` compares names.
        /// </summary>
        private static ListViewItem User(string login, string name)
        {
            return new ListViewItem(new[] { login, name });
        }

        [Fact]
        public void SortsTheClickedColumnIgnoringCaseAndTurnsForDescending()
        {
            var sorter = new StringColumnSorter { SortColumn = 1, Order = SortOrder.Ascending };
            // An ordinal compare would put "Carl" first, since uppercase letters sort before
            // lowercase; "bob" sorting first shows case is ignored.
            ListViewItem bob = User("a", "bob"), Carl = User("b", "Carl");

            Assert.True(sorter.Compare(bob, Carl) < 0);
            sorter.Order = SortOrder.Descending;
            Assert.True(sorter.Compare(bob, Carl) > 0);
            // With no order set, the comparer reports every pair as equal.
            sorter.Order = SortOrder.None;
            Assert.Equal(0, sorter.Compare(bob, Carl));
        }

        /// <summary>The permissions XML the Users screen sends for a user given the rights of the boxes named.</summary>
        internal static string SavedPermissions(params string[] boxes)
        {
            const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
            var server = new RecordingServer();
            using (var form = new UsersForm(server.SignedIn()))
            {
                // A selected user is set through reflection before the save runs.
                typeof(UsersForm).GetField("_selectedUserId", Private).SetValue(form, Guid.NewGuid());
                typeof(UsersForm).GetField("_bUserPermissionSet", Private).SetValue(form, true);
                foreach (string box in boxes)
                    ((UltraCheckEditor)typeof(UsersForm).GetField(box, Private).GetValue(form)).Checked = true;
                typeof(UsersForm).GetMethod("SaveUserPermissions", Private).Invoke(form, null);
            }
            // The XML is request parameter 1; `Single` fails the test if the save sent no such
            // request or more than one.
            return (string)server.Sent.Single(r => r.RequestMethodId == RequestMethodId.SetUserPermissions).GetRequestParam(1);
        }

        [Fact]
        public void TheServerMonitorStatisticsAndManageUsersRightsTheUsersScreenSavesOpenTheServerMonitorShowStatisticsAndSaveDataViews()
        {
            // The Server Monitor asks the server for its right.
            var server = new RecordingServer { Answer = r => r.RequestMethodId == RequestMethodId.VerifyUserPermissions ? RecordingServer.Reply(true) : null };
            Mesa.MesaApiUi api = server.SignedIn();
            using (var monitor = new Mesa.AdminToolsForm())
            {
                monitor.Init(ref api);
                monitor.Show();
            }
            // The right is parameter 0 of the one permission check the monitor sent while it
            // opened.
            var monitorRight = (UserPermissions)server.Sent.Single(r => r.RequestMethodId == RequestMethodId.VerifyUserPermissions).GetRequestParam(0);
            // Saving a search data view asks the service for its right.
            FieldInfo restField = typeof(Mesa.MesaApi).GetField("_requestManager", BindingFlags.Static | BindingFlags.NonPublic);
            // The static request manager is swapped for a recorder and restored in `finally`, so
            // later tests get the original even if `DataViewSave` throws.
            object restBefore = restField.GetValue(null);
            var rest = new RecordingRest(false);
            restField.SetValue(null, rest);
            try
            {
                api.DataViewSave(4, null);
            }
            finally
            {
                restField.SetValue(null, restBefore);
            }
            var dataViewRight = (UserPermissions)rest.Sent.Single(r => r.RequestMethod == "Get_HasPermissions")[0];
            // Each right passes for the box the Users screen saves it under (the server's statistics handler checks the stored XML, SecurityHelper, for Diagnostics) and not for another.
            string refused = SavedPermissions("ultraChkExportRights");
            // Each right must pass for XML saved with its own box (true) and fail for XML saved
            // with only the export box (false).
            foreach (var right in new[] { Tuple.Create(monitorRight, "ultraChkServerMonitor"), Tuple.Create(dataViewRight, "ultraChkManageUserRights"), Tuple.Create(UserPermissions.Diagnostics, "ultraChkDBStats") })
                Assert.Equal(new[] { true, false }, new[] { SavedPermissions(right.Item2), refused }.Select(xml => MesaUtils.HasSecurityRights(xml, right.Item1, false)));
        }
    }
}
