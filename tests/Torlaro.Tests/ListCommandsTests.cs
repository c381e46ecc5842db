using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Domain;
using FindObject;
using Infralution.Controls.VirtualTree;
using Mesa;
using MesaUtilities;
using Models;
using Torlaro.RequestResponseParameters;
using Xunit;

namespace Torlaro.Tests
{
    // The item explorer's list commands as the main window's menu runs them, signed in over stand-ins:
    // the request path's server answers the children of a row (or nothing), the REST path lists the
    // records of a search.
    [Collection("MesaSchema")]
    public class ListCommandsTests : IDisposable
    {
        private const int Contacts = 9120;
        private const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public;

        private class Server : ICBRequestResponseSvc
        {
            public readonly List<CBRequest> Sent = new List<CBRequest>();
            public Func<CBRequest, CBResponse> Answer = r => new CBResponse();

            public bool Request(CBRequest cbRequest, ref CBResponse cbResponse)
            {
                lock (Sent)
                {
                    Sent.Add(cbRequest);
                }
                cbResponse = Answer(cbRequest);
                return true;
            }

            public string DiscoverServers(ref string xmlText) { return string.Empty; }
            public string SetServerState(ServiceState serviceState) { return string.Empty; }
        }

        /// <summary>The REST path: a search finds Ann and Bob (result set Found); other requests get an empty DataSet.</summary>
        private class Rest : CBRestRequestManager
        {
            public static readonly Guid Found = Guid.NewGuid();
            public Rest() : base(new UserData()) { }

            public override CBAPIResponse Request(CBAPIRequest request)
            {
                CBAPIResponse response = new CBAPIResponse();
                if (request.RequestMethod == "Get_RunStoredQueryForOutlook")
                {
                    response.Add(new CBChartFindResultsResponse { resultSetId = Found, resultsCount = 2 });
                }
                else if (request.RequestMethod == "Get_Recordset")
                {
                    response.Add(new DataSet { Tables = { Rows(Contacts.ToString(), Guid.Empty, Ann, Bob) } });
                    response.Add(Found);
                    response.Add(2);
                }
                else if (request.RequestMethod == "Get_UsersGetRoles")
                {
                    DataTable licensed = new DataTable("LicensedUsers");
                    licensed.Columns.Add("UserCount", typeof(int));
                    licensed.Rows.Add(1);
                    response.Add(new DataSet { Tables = { new DataTable("Users"), new DataTable("Groups"), licensed, new DataTable("MyGroups") } });
                }
                else
                {
                    response.Add(new DataSet { Tables = { new DataTable() } });
                }
                return response;
            }
        }

        private static readonly Guid Ann = Guid.NewGuid(), Bob = Guid.NewGuid();

        private static DataTable Rows(string table, Guid parent, params Guid[] ids)
        {
            DataTable rows = new DataTable(table);
            rows.Columns.Add("objectid", typeof(Guid));
            rows.Columns.Add("parentobjectid", typeof(Guid));
            rows.Columns.Add("name", typeof(string));
            rows.Columns.Add("type", typeof(int));
            foreach (Guid id in ids)
            {
                rows.Rows.Add(id, parent, id.ToString(), Contacts);
            }
            return rows;
        }

        private readonly MesaApiUi api = AppMain.mesaApiUi;
        private readonly Server server = new Server();
        private readonly FieldInfo restField = typeof(Mesa.MesaApi).GetField("_requestManager", Any);
        private readonly FieldInfo imagesRestField = typeof(CBImageManager).GetField("_requestManager", Any);
        private readonly object restBefore;
        private FenriNor main;

        public ListCommandsTests()
        {
            MesaSchema.Instance.AddObject(new SchemaObject(Contacts, "Contacts", "Contact", 0, 0, null, false));
            restBefore = restField.GetValue(null);
            Rest rest = new Rest();
            restField.SetValue(null, rest);
            imagesRestField.SetValue(CBImageManager.Instance, rest);
            CBTransport transport = new CBTransport(TransportMode.Http);
            typeof(CBTransport).GetField("server", Any).SetValue(transport, server);
            typeof(Mesa.MesaApi).GetField("cbTransport", Any).SetValue(api, transport);
            api.sessionId = Guid.NewGuid();
        }

        public void Dispose()
        {
            if (main != null && !main.IsDisposed)
            {
                FenriNor.ExitingApp = true;
                main.Dispose();
            }
            FenriNor.ExitingApp = false;
            api.sessionId = Guid.Empty;
            typeof(Mesa.MesaApi).GetField("cbTransport", Any).SetValue(api, null);
            restField.SetValue(null, restBefore);
            imagesRestField.SetValue(CBImageManager.Instance, restBefore);
            MesaSchema.Instance.Clear();
        }

        /// <summary>The main window as AppMain opens it, its explorer's search list showing Ann and Bob.</summary>
        private MesaUI.TabularVirtualTree SearchList()
        {
            main = new FenriNor(false);
            main.mesaMruHistory = new MesaMruHistory(20);
            main.itemExplorer.MruHistory = main.mesaMruHistory;
            main.Show();
            Application.DoEvents();
            main.ItemExplorerRunSearch(Contacts, new List<Condition>(), ResultActions.Replace);
            MesaUI.ItemListForm list = main.ItemExplorerGetCurrentSearchList();
            for (DateTime end = DateTime.Now.AddSeconds(20); list.RowCount < 2 && DateTime.Now < end; )
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
            return list.TabularVirtualTree;
        }

        private void Click(string key)
        {
            typeof(Infragistics.Win.UltraWinToolbars.UltraToolbarsManager).GetMethod("PerformToolClick", Any)
                .Invoke(main.ultraToolbarsManager, new object[] { main.ultraToolbarsManager.Tools[key] });
        }

        private CBRequest[] SentOf(RequestMethodId method)
        {
            lock (server.Sent)
            {
                return server.Sent.Where(r => r.RequestMethodId == method).ToArray();
            }
        }

        [Fact]
        public void BatchDeleteOfTheWholeListSendsTheListsResultSet()
        {
            MesaUI.TabularVirtualTree tree = SearchList();
            tree.SelectAllRows();

            // The user answers Yes to "Delete the 2 selected items?".
            using (Timer yes = new Timer { Interval = 100 })
            {
                yes.Tick += (s, e) => Application.OpenForms.OfType<Form_MessageBox>().ToList().ForEach(box => box.DialogResult = DialogResult.Yes);
                yes.Start();
                Click("mnuBatchDelete");
            }

            CBRequest delete = SentOf(RequestMethodId.BatchDelete).Single();
            Assert.Equal(new object[] { Rest.Found, true }, new[] { delete.GetRequestParam(1), delete.GetRequestParam(2) });
        }

        [Fact]
        public void UnlinkSendsTheSelectedRowAndTheRowItIsListedUnder()
        {
            Guid carl = Guid.NewGuid();
            server.Answer = r =>
            {
                CBResponse response = new CBResponse();
                if (r.RequestMethodId == RequestMethodId.TabularGetSlimLinkedRecordset && (Guid)r.GetRequestParam(0) == Ann)
                {
                    response.InitRequestParams(2);
                    response.SetRequestParam(0, new DataSet { Tables = { Rows("slimlinked", Ann, carl) } });
                    response.SetRequestParam(1, Guid.NewGuid());
                }
                return response;
            };
            MesaUI.TabularVirtualTree tree = SearchList();
            main.ItemExplorerGetCurrentSearchList().Detail = true;   // the rows open to their related records
            tree.RootRow.ChildRowByIndex(0).ChildRowByIndex(0).Selected = true;

            Click("Context_Unlink");

            CBRequest unlink = SentOf(RequestMethodId.MesaObjectRelateManyToMany).Single();
            Assert.Equal(new object[] { Ann.ToString(), carl.ToString(), false }, new[] { unlink.GetRequestParam(0), unlink.GetRequestParam(1), unlink.GetRequestParam(2) });
        }
    }
}
