/*
 * Builds the main window as the application does and checks that every tool, ribbon tab, ribbon
 * group and toolbar key its code uses exists, with the kind of tool the code expects. Further
 * tests cover the connect menu, the quick search gallery, the find window's Search tab, the status
 * bar tool, the Administration tab and the home page activity fetch. The key check does not run
 * that code but reads its method bodies. Read decodes IL into instructions, SwitchCases gathers
 * the labels of a chain of string comparisons, and KeyUses pairs string literals with the lookup
 * calls they are passed to. Tests that register schema objects or swap the static request managers
 * or AppMain.mesaApiUi undo this in Dispose or in a finally block, because other tests in the
 * "MesaSchema" collection share that state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Windows.Forms;
using Infragistics.Win.UltraWinToolbars;
using Mesa;
using Mesa.Config;
using MesaUtilities;
using Torlaro.RequestResponseParameters;
using Xunit;
using SearchType = Mesa.Search.SearchType;

namespace Torlaro.Tests
{
    // The main window is created as AppMain creates it; its code names the tools it dispatches and looks up.
    [Collection("MesaSchema")]
    public class MainWindowToolsTests : IDisposable
    {
        public void Dispose()
        {
            // xUnit calls this after each test on a fresh instance, so schema objects a test
            // registered on the shared singleton do not reach the next test of the collection.
            MesaSchema.Instance.Clear();
        }

        /// <summary>The main window as AppMain creates it, with every ribbon tab selected once as a user would
        /// (selecting the Reports, Mail Merge, Administration and Home Page tabs builds their groups) and a
        /// record's tab shown as for an opened contact (which adds its change tracking group).</summary>
        private static FenriNor CreateMainWindow()
        {
            FenriNor form = new FenriNor(false);
            Ribbon ribbon = form.ultraToolbarsManager.Ribbon;
            // The tabs are copied to a list first, so a selection handler that changes the
            // collection cannot disturb the loop.
            foreach (RibbonTab tab in ribbon.Tabs.ToList())
            {
                if (tab.Key != "Calendar" && tab.Key != "Dashboard")   // these two open their windows (a session's)
                    ribbon.SelectedTab = tab;
            }
            form.ribbonBarMgr.RibbonBar_Tabs_SetContextTab("Contact", MesaTypes.Contact);
            return form;
        }

        /// <summary>
        /// Each failure is added to one list and asserted once at the end, so a single run reports
        /// every missing key and where it was used, not only the first.
        /// </summary>
        [Fact]
        public void EveryKeyTheMainWindowDispatchesOrLooksUpHasAToolOfTheKindItIsUsedAs()
        {
            List<string> missing = new List<string>();
            using (FenriNor form = CreateMainWindow())
            {
                // The tool lookup tries the root tool collection first and then every group of
                // every tab. It returns null when neither has the key, and IsInstanceOfType(null)
                // is false, so an absent tool fails its check.
                UltraToolbarsManager mgr = form.ultraToolbarsManager;
                // a root tool, or a tool the code put straight into a ribbon group (as the change tracking group's)
                Func<string, ToolBase> tool = key => mgr.Tools.Exists(key) ? mgr.Tools[key]
                    : mgr.Ribbon.Tabs.SelectMany(t => t.Groups).SelectMany(g => g.Tools).FirstOrDefault(t => t.Key == key);
                Func<string, bool> hasTab = key => mgr.Ribbon.Tabs.Exists(key);
                // Groups are searched across all tabs because the code looks up a group by its key
                // alone, without naming its tab.
                Func<string, bool> hasGroup = key => mgr.Ribbon.Tabs.Any(t => t.Groups.Exists(key));

                foreach (KeyUse use in KeyUses())
                {
                    bool ok;
                    // Tab, group and toolbar uses only need the key to exist. A tool use must also
                    // be of its recorded type: a key cast to StateButtonTool fails when the tool
                    // is a plain ButtonTool.
                    switch (use.Kind)
                    {
                        case "tab": ok = hasTab(use.Key); break;
                        case "group": ok = hasGroup(use.Key); break;
                        case "toolbar": ok = mgr.Toolbars.Exists(use.Key); break;
                        default: ok = use.ToolType.IsInstanceOfType(tool(use.Key)); break;
                    }
                    // Each entry reads as key, then the expected tool type's name or the kind,
                    // then Type.Method of the code that used it.
                    if (!ok)
                        missing.Add(string.Format("{0} as {1} ({2})", use.Key, use.ToolType != null ? use.ToolType.Name : use.Kind, use.Where));
                }

                // MenuMgr.EventHandler_MenuKey: each command (the case labels that share one body) has a tool.
                foreach (List<string> labels in SwitchCases(typeof(MenuMgr).GetMethod("EventHandler_MenuKey")).Values)
                    if (!labels.Any(k => tool(k) != null))
                        missing.Add(string.Join("/", labels) + " (EventHandler_MenuKey)");
                // MenuMgr.BeforeToolDropdown: each key is a tool that drops down.
                foreach (string key in SwitchCases(typeof(MenuMgr).GetMethod("BeforeToolDropdown")).Values.SelectMany(l => l))
                    if (!(tool(key) is PopupToolBase || tool(key) is ComboBoxTool))
                        missing.Add(key + " as a drop-down (BeforeToolDropdown)");
                // FenriNor.AfterRibbonTabSelected: each tab it builds or opens on exists.
                foreach (string key in SwitchCases(typeof(FenriNor).GetMethod("AfterRibbonTabSelected", BindingFlags.NonPublic | BindingFlags.Instance)).Values.SelectMany(l => l))
                    if (!hasTab(key))
                        missing.Add(key + " as tab (AfterRibbonTabSelected)");
            }
            // The message puts each missing entry on its own line; the test passes only when the
            // list is empty.
            Assert.True(missing.Count == 0, string.Join(Environment.NewLine, missing));
        }

        /// <summary>The item the toolbars manager built for a tool, in the window's menus, ribbon and toolbars.</summary>
        private static ToolStripItem BuiltItem(Control control, string key)
        {
            // Depth-first search of the control tree that returns the first match. Within a
            // ToolStrip it checks each item and the direct drop-down items of each item, so items
            // nested deeper inside a drop-down are not found there. It returns null when nothing
            // matches.
            ToolStrip strip = control as ToolStrip;
            if (strip != null)
            {
                foreach (ToolStripItem item in strip.Items)
                {
                    // Built items are matched by Name against the tool key, which is how these
                    // tests find the items the manager created.
                    if (item.Name == key)
                        return item;
                    ToolStripDropDownItem menu = item as ToolStripDropDownItem;
                    if (menu != null && menu.HasDropDownItems && menu.DropDownItems.Cast<ToolStripItem>().Any(i => i.Name == key))
                        return menu.DropDownItems.Cast<ToolStripItem>().First(i => i.Name == key);
                }
            }
            // Recursing into child controls reaches a ToolStrip anywhere in the form, such as the
            // ribbon's or a docked toolbar's.
            foreach (Control child in control.Controls)
            {
                ToolStripItem found = BuiltItem(child, key);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>What RibbonBarMgr.RibbonBar_Init does with the ribbon's search manager once signed in.</summary>
        private static RibbonBarSearchMgr InitSearchAsAtSignIn(FenriNor form)
        {
            // The manager's references are assigned before Init is called, because Init runs with
            // them as sign-in leaves them.
            RibbonBarSearchMgr search = form.ribbonBarMgr.ribbonBarSearchMgr;
            search.ultraToolbarsManager = form.ultraToolbarsManager;
            search.mesaApiUi = form.mesaApiUi;
            search.Form_Search = form;
            search.Init();
            return search;
        }

        [Fact]
        public void TheConnectMenuIsBuiltAgainEachTimeItDropsDown()
        {
            // The first server is in the list before the window exists; the second is added only
            // after the window is shown. Both must appear, so the menu has to be rebuilt when it
            // drops down rather than built once.
            CbServerInfo first = ClientConfig.CreateServerInfo("crmhost:18090");
            CbServerInfo added = ClientConfig.CreateServerInfo("otherhost:18090");
            ClientConfig.Instance.ServerList.Add(first);
            try
            {
                using (FenriNor form = new FenriNor(false))
                {
                    // Showing the form and pumping messages lets the toolbars manager create its
                    // ToolStrip items, which BuiltItem then searches for.
                    form.Show();
                    Application.DoEvents();
                    ClientConfig.Instance.ServerList.Add(added);   // a server added once the window is open

                    ToolStripDropDownItem connect = (ToolStripDropDownItem)BuiltItem(form, "mnuFileConnectRB");
                    ((ToolStripDropDownItem)connect.OwnerItem).ShowDropDown();   // the application menu
                    connect.ShowDropDown();   // MenuMgr.BeforeToolDropdown lists the servers again
                    // The captions are read while the menu is still open, before it is hidden
                    // again.
                    List<string> servers = connect.DropDownItems.Cast<ToolStripItem>().Select(i => i.Text).ToList();
                    ((ToolStripDropDownItem)connect.OwnerItem).HideDropDown();
                    Assert.Contains(first.FriendlyName, servers);
                    Assert.Contains(added.FriendlyName, servers);
                }
            }
            finally
            {
                // The finally block removes both servers from the shared ClientConfig list even
                // when an assertion fails, so other tests do not see them.
                ClientConfig.Instance.ServerList.Remove(first);
                ClientConfig.Instance.ServerList.Remove(added);
            }
        }

        [Fact]
        public void AGalleryItemPickedReachesTheMenuManager()
        {
            using (FenriNor form = new FenriNor(false))
            {
                RibbonBarSearchMgr search = InitSearchAsAtSignIn(form);   // fills the quick search's date ranges
                form.ultraToolbarsManager.Tools["QuickSearch_DateSelector"].SharedProps.Visible = true;   // as for a date field
                form.Show();
                Application.DoEvents();
                // The selector exists as a built item only after Show and DoEvents have run.
                ToolStripDropDownItem dates = (ToolStripDropDownItem)BuiltItem(form, "QuickSearch_DateSelector");

                dates.ShowDropDown();
                // Gallery items are named "QuickSearchDateRange_" followed by the enum's integer
                // value. Single fails unless exactly one item matches.
                dates.DropDownItems.Cast<ToolStripItem>().Single(i => i.Name == "QuickSearchDateRange_" + (int)DateRange.ThisQuarter).PerformClick();
                dates.HideDropDown();
                // The click travels from the gallery through the menu manager to the search
                // manager's current date range.
                Assert.Equal(DateRange.ThisQuarter, search.QuickSearch_DateRange_Current);
            }
        }

        [Fact]
        public void TheQuickSearchFindsItsToolsInTheHomeTabAtSignIn()
        {
            using (FenriNor form = new FenriNor(false))
            {
                InitSearchAsAtSignIn(form);

                // The tools are read from the Main tab's rgQuickSearch group rather than from the
                // root collection, because that is where Init finds them.
                ToolsCollection quickSearch = form.ultraToolbarsManager.Ribbon.Tabs["Main"].Groups["rgQuickSearch"].Tools;
                PopupGalleryTool dates = (PopupGalleryTool)quickSearch["QuickSearch_DateSelector"];
                // Init fills the date selector's items even though the window is never shown.
                Assert.NotEmpty(dates.Items);
                Assert.False(dates.SharedProps.Visible);   // shown for date fields only
                Assert.False(quickSearch["QuickSearch_ValidValues"].SharedProps.Visible);
            }
        }

        /// <summary>The REST request manager as the search reads a type's fields: its data view lists the name field.</summary>
        private class DataViewRest : Domain.CBRestRequestManager
        {
            /// <summary>
            /// The base constructor needs user data; an empty UserData is enough for these
            /// requests.
            /// </summary>
            public DataViewRest() : base(new Models.UserData()) { }

            /// <summary>
            /// Only Get_DataView gets an answer; any other request returns an empty response.
            /// </summary>
            public override Domain.CBAPIResponse Request(Domain.CBAPIRequest request)
            {
                Domain.CBAPIResponse response = new Domain.CBAPIResponse();
                if (request.RequestMethod == "Get_DataView")
                {
                    System.Data.DataTable view = new System.Data.DataTable();
                    view.Columns.Add("fieldobjecttype", typeof(int));
                    view.Columns.Add("fielditemtype", typeof(int));
                    // The single row repeats the requested object type from the request's first
                    // parameter and gives item type 1026. That value becomes the condition's field
                    // item type asserted below.
                    view.Rows.Add((int)request[0], 1026);
                    response.Add(new System.Data.DataSet { Tables = { view } });
                    // The data set is followed by a true value as the response's second entry.
                    response.Add(true);
                }
                return response;
            }
        }

        [Fact]
        public void TheFindWindowsSearchTabListsTheTypesAndATextConditionCarriesItsOperator()
        {
            // Two types are registered in the shared schema so the find window's type gallery has
            // something to list; Dispose removes them.
            MesaSchema.Instance.AddObject(new SchemaObject(9120, "Contacts", "Contact", 0, 0, null, false));
            MesaSchema.Instance.AddObject(new SchemaObject(9121, "Companies", "Company", 0, 0, null, false));
            // Both private request manager fields are found by reflection, and their values are
            // saved before the swap so the finally block can put them back.
            FieldInfo restField = typeof(Mesa.MesaApi).GetField("_requestManager", BindingFlags.NonPublic | BindingFlags.Static);
            FieldInfo imageRestField = typeof(CBImageManager).GetField("_requestManager", BindingFlags.NonPublic | BindingFlags.Instance);
            object restBefore = restField.GetValue(null), imageRestBefore = imageRestField.GetValue(CBImageManager.Instance);
            MesaApiUi apiBefore = AppMain.mesaApiUi;
            restField.SetValue(null, new DataViewRest());
            // The image manager gets the same fake, so any request made through it also reaches
            // DataViewRest.
            imageRestField.SetValue(CBImageManager.Instance, restField.GetValue(null));
            AppMain.mesaApiUi = new RecordingServer().SignedIn();
            try
            {
                using (FenriNor form = new FenriNor(false))
                {
                    RibbonBarSearchMgr search = InitSearchAsAtSignIn(form);
                    // Opening the find window for type 9121 has to return true and make the
                    // ribbon's Search tab visible.
                    Assert.True(form.ShowFindWindow(9121));   // as the tray's Find Company
                    Assert.True(form.ultraToolbarsManager.Ribbon.Tabs["Search"].Visible);

                    PopupGalleryTool types = (PopupGalleryTool)form.ultraToolbarsManager.Tools["Search_ObjectType"];
                    // The titles are sorted before the comparison, so only the set of types is
                    // checked and not the gallery's order.
                    Assert.Equal(new[] { "Company", "Contact" }, types.Items.Cast<GalleryToolItem>().Select(i => i.Title).OrderBy(t => t));
                    Assert.Equal("Company", types.SharedProps.Caption);
                    ((TextBoxTool)form.ultraToolbarsManager.Tools["Search_Text"]).Text = "Acme";
                    FindObject.Field field;
                    FindObject.Operator op;
                    string value, value2, value3;
                    search.Search_GetSearchInfo(SearchType.Search, out field, out op, out value, out value2, out value3);   // as Search_Go builds its condition
                    // The condition must carry the chosen type 9121, item type 1026 from
                    // DataViewRest's data view, operator value 0 and the typed text.
                    Assert.Equal(new object[] { 9121, 1026, 0, "Acme" }, new object[] { field.ObjectType, field.ItemType, op.Op, value });
                }
            }
            finally
            {
                // Restoring in the finally block keeps the substitutes from leaking into later
                // tests when an assertion fails.
                AppMain.mesaApiUi = apiBefore;
                restField.SetValue(null, restBefore);
                imageRestField.SetValue(CBImageManager.Instance, imageRestBefore);
            }
        }

        [Fact]
        public void TheViewTabsStatusBarToolStartsCheckedAsTheStatusBarShows()
        {
            using (FenriNor form = new FenriNor(false))
            {
                form.Show();
                Assert.True(form.statusBar.Visible);
                // The status bar is visible after Show, so its View tool must already start
                // checked.
                Assert.True(form.ToolBaseIsChecked("mnuViewStatusBar"));
            }
        }

        [Fact]
        public void TheAdministrationTabGetsItsGroupsOnceAndKeepsTheItemToCustomize()
        {
            using (FenriNor form = new FenriNor(false))
            {
                Ribbon ribbon = form.ultraToolbarsManager.Ribbon;
                RibbonTab admin = ribbon.Tabs["Admin"];
                // The Admin tab is selected, then Main, then Admin again, so its tab-selected
                // handler runs twice.
                ribbon.SelectedTab = admin;
                ribbon.SelectedTab = ribbon.Tabs["Main"];
                ribbon.SelectedTab = admin;

                // The exact list of four groups, in order, shows that the second selection added
                // no duplicate groups.
                Assert.Equal(new[] { "Admin_Customize", "AuditLog", "Admin_Tools", "mobileDevices" }, admin.Groups.Select(g => g.Key));
                Assert.Equal(new[] { "ModificationLogView", "DeleteLogView", "AuditLogSettings" }, admin.Groups["AuditLog"].Tools.Select(t => t.Key));
                // Exactly one Admin_MobileOptions tool across all groups shows that the tool was
                // not added twice.
                Assert.Equal(1, admin.Groups.SelectMany(g => g.Tools).Count(t => t.Key == "Admin_MobileOptions"));
                Assert.True(admin.Groups.Single(g => g.Tools.Exists("Admin_ItemToCustomize")).Visible);
            }
        }

        [Fact]
        public void TheHomePagesActivitiesAreFetchedForThisWeekWhenTheChosenRangeStartsBeforeTheSqlMinimum()
        {
            // Every request gets a data set with one empty "activities" table, so the grid has
            // nothing to show and only the sent request matters.
            RecordingServer server = new RecordingServer { Answer = r => RecordingServer.Reply(new System.Data.DataSet { Tables = { new System.Data.DataTable("activities") } }) };
            // The chosen start date in the year 1700 is what makes the grid fall back to this
            // week's range.
            using (HomePageActivities grid = new HomePageActivities { DateRange = DateRange.SelectedStartEndDate, StartDate = new DateTime(1700, 1, 1), EndDate = DateTime.Today })
            {
                // The signed-in recording server is put into the grid's private API field, so
                // RetrieveActivities sends its request there.
                typeof(HomePageActivities).GetField("_mesaApiUi", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(grid, server.SignedIn());
                grid.RetrieveActivities();
            }
            DateTime start = default(DateTime), end = default(DateTime);
            // GetDateRange fills start and end by reference with this week's bounds, the same
            // values the grid uses.
            MesaUtils.GetDateRange(ref start, ref end, DateRange.ThisWeek);
            CBRequest fetch = server.Sent.Single(r => r.RequestMethodId == RequestMethodId.CrmActivitiesGet);
            // The fetch's minimum start date must be one day before the start of this week.
            Assert.Equal(start.AddDays(-1), fetch.GetRequestParam((int)RequestParms_Get_ActivitiesGet.minStartDate));
        }

        #region reading the main window's code

        /// <summary>
        /// Key is the string literal and Kind is "tab", "group", "toolbar" or "tool". Where is
        /// Type.Method of the code that used the key. ToolType is set only for tools.
        /// </summary>
        private class KeyUse
        {
            public string Key, Kind, Where;
            public Type ToolType;
        }

        /// <summary>
        /// Operand holds an absolute branch target, a variable index, a string, a method or a type.
        /// It stays null for operands that are skipped and for tokens that fail to resolve.
        /// </summary>
        private class Instruction
        {
            public OpCode Op;
            public object Operand;
            public int Offset;
        }

        /// <summary>
        /// Maps each opcode's Value to its OpCode. Two-byte opcodes carry 0xFE in their high byte,
        /// which is why Read builds its lookup key the same way.
        /// </summary>
        private static readonly Dictionary<short, OpCode> opCodes = typeof(OpCodes).GetFields(BindingFlags.Public | BindingFlags.Static)
            .Select(f => (OpCode)f.GetValue(null)).ToDictionary(o => o.Value);

        /// <summary>
        /// Decodes a method body into its instructions one after another. A method with no body,
        /// such as an abstract or extern one, yields an empty list.
        /// </summary>
        private static List<Instruction> Read(MethodBase method)
        {
            List<Instruction> list = new List<Instruction>();
            MethodBody body = method.GetMethodBody();
            if (body == null)
                return list;
            byte[] il = body.GetILAsByteArray();
            Module module = method.Module;
            // The declaring type's and the method's generic arguments are passed so that tokens
            // which refer to generic parameters can resolve.
            Type[] typeArgs = method.DeclaringType.IsGenericType ? method.DeclaringType.GetGenericArguments() : null;
            Type[] methodArgs = method.IsGenericMethod ? method.GetGenericArguments() : null;
            int i = 0;
            while (i < il.Length)
            {
                Instruction ins = new Instruction { Offset = i };
                short value = il[i++];
                // A 0xFE byte begins a two-byte opcode. Its second byte is combined with 0xFE00 to
                // form the key used in opCodes.
                if (value == 0xFE)
                    value = unchecked((short)(0xFE00 | il[i++]));
                ins.Op = opCodes[value];
                switch (ins.Op.OperandType)
                {
                    case OperandType.InlineNone: break;
                    // The target is the offset after the one-byte operand plus the signed
                    // displacement: an operand at offset 10 holding -5 gives 10 + 1 - 5 = 6.
                    case OperandType.ShortInlineBrTarget: ins.Operand = i + 1 + (sbyte)il[i]; i += 1; break;
                    case OperandType.ShortInlineI: i += 1; break;
                    // The local or argument index is kept so that SwitchCases can tell apart the
                    // variables being compared.
                    case OperandType.ShortInlineVar: ins.Operand = (int)il[i]; i += 1; break;
                    case OperandType.InlineVar: ins.Operand = (int)BitConverter.ToUInt16(il, i); i += 2; break;
                    // As with the short form, the four-byte displacement is counted from the end
                    // of the operand.
                    case OperandType.InlineBrTarget: ins.Operand = i + 4 + BitConverter.ToInt32(il, i); i += 4; break;
                    case OperandType.InlineString: ins.Operand = module.ResolveString(BitConverter.ToInt32(il, i)); i += 4; break;
                    case OperandType.InlineMethod:
                        // When a method token cannot be resolved, Operand stays null and KeyUses
                        // treats the instruction as no call.
                        try { ins.Operand = module.ResolveMethod(BitConverter.ToInt32(il, i), typeArgs, methodArgs); } catch (ArgumentException) { }
                        i += 4;
                        break;
                    case OperandType.InlineType:
                        try { ins.Operand = module.ResolveType(BitConverter.ToInt32(il, i), typeArgs, methodArgs); } catch (ArgumentException) { }
                        i += 4;
                        break;
                    // A switch operand is a four-byte count followed by that many four-byte
                    // targets, so 3 targets skip 4 + 12 = 16 bytes. The targets are not kept.
                    case OperandType.InlineSwitch: i += 4 + 4 * BitConverter.ToInt32(il, i); break;
                    case OperandType.InlineI8:
                    case OperandType.InlineR: i += 8; break;
                    // Every remaining operand type takes four bytes, such as field, token,
                    // signature and 32-bit integer operands.
                    default: i += 4; break;
                }
                list.Add(ins);
            }
            return list;
        }

        /// <summary>The labels of the method's (largest) string switch, by the offset of the body they jump to.</summary>
        private static Dictionary<int, List<string>> SwitchCases(MethodInfo method)
        {
            // The comparisons are grouped by the variable they test, and then by the offset they
            // jump to.
            Dictionary<string, Dictionary<int, List<string>>> switches = new Dictionary<string, Dictionary<int, List<string>>>();
            List<Instruction> code = Read(method);
            // The loop starts at 1 and stops two instructions before the end, because each step
            // reads the instructions just before and just after it.
            for (int i = 1; i + 2 < code.Count; i++)
            {
                MethodBase call = code[i + 1].Operand as MethodBase;
                bool jumpIfEqual = code[i + 2].Op == OpCodes.Brtrue || code[i + 2].Op == OpCodes.Brtrue_S;
                // Looks for the pattern of loading a variable, loading a string, calling string
                // equality and jumping on true. This is how a chain of string comparisons appears
                // in a method body.
                if (code[i].Op == OpCodes.Ldstr && call != null && call.Name == "op_Equality" && call.DeclaringType == typeof(string) && jumpIfEqual)
                {
                    // The variable is named by its load opcode and its index, so "ldloc.s" with
                    // index 5 gives "ldloc.s5", and "ldloc.0", whose operand is null, stays
                    // "ldloc.0".
                    string value = code[i - 1].Op.Name + code[i - 1].Operand;   // the variable switched on
                    if (!switches.ContainsKey(value))
                        switches[value] = new Dictionary<int, List<string>>();
                    // Labels that jump to the same offset share one body, so they end up in the
                    // same list and count as one command.
                    int target = (int)code[i + 2].Operand;
                    if (!switches[value].ContainsKey(target))
                        switches[value][target] = new List<string>();
                    switches[value][target].Add((string)code[i].Operand);
                }
            }
            // Picks the variable compared with the most labels in total. First throws when the
            // method has no such comparison, which then fails the calling test.
            return switches.Values.OrderByDescending(s => s.Values.Sum(l => l.Count)).First();
        }

        /// <summary>
        /// Every literal key the main window's managers and the window itself hand to a lookup of a tool (with the
        /// kind they cast it to, or that the lookup names), a gallery fill, a ribbon tab, group or toolbar. A key
        /// also tested with Exists in the same method is optional unless it is cast to a kind.
        /// </summary>
        private static IEnumerable<KeyUse> KeyUses()
        {
            // The window and its four managers are read, together with the types nested directly
            // in them.
            Type[] owners = { typeof(FenriNor), typeof(MenuMgr), typeof(RibbonBarMgr), typeof(RibbonBarSearchMgr), typeof(ClipboardMgr) };
            IEnumerable<Type> types = owners.Concat(owners.SelectMany(t => t.GetNestedTypes(BindingFlags.NonPublic | BindingFlags.Public)));
            // DeclaredOnly limits each type to its own methods, so inherited ones are not read.
            const BindingFlags all = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly;
            foreach (Type type in types)
            {
                // Constructors are read too, since tools can be looked up while a manager is being
                // set up.
                foreach (MethodBase method in type.GetMethods(all).Cast<MethodBase>().Concat(type.GetConstructors(all)))
                {
                    if (method.Name == "InitializeRibbon")   // the designer's own declarations
                        continue;
                    List<Instruction> code = Read(method);
                    List<KeyUse> uses = new List<KeyUse>();
                    // Holds "kind:key" for each key this method checks with Exists, so guarded
                    // lookups can be left out below.
                    HashSet<string> tested = new HashSet<string>();
                    // The string literals loaded since the last call, which are the candidate
                    // arguments of the next call.
                    List<string> strings = new List<string>();
                    for (int i = 0; i < code.Count; i++)
                    {
                        if (code[i].Op == OpCodes.Ldstr)
                        {
                            strings.Add((string)code[i].Operand);
                            continue;
                        }
                        FlowControl flow = code[i].Op.FlowControl;
                        if (code[i].Op.Name.StartsWith("st") || flow == FlowControl.Branch || flow == FlowControl.Cond_Branch || flow == FlowControl.Return)
                            strings.Clear();   // a key stored or branched over is not an argument
                        MethodBase call = code[i].Operand as MethodBase;
                        if (call == null)
                            continue;
                        // The first pending literal becomes the key, and the list is cleared so
                        // that a literal counts for one call only.
                        string key = strings.FirstOrDefault();
                        strings.Clear();
                        if (key == null)
                            continue;
                        // An isinst or castclass right after the call gives the tool kind the code
                        // expects. A cast to a type that is not a tool is ignored.
                        Type next = (i + 1 < code.Count && (code[i + 1].Op == OpCodes.Isinst || code[i + 1].Op == OpCodes.Castclass)) ? code[i + 1].Operand as Type : null;
                        if (next != null && !typeof(ToolBase).IsAssignableFrom(next))
                            next = null;
                        string where = type.Name + "." + method.Name;
                        Type owner = call.DeclaringType;
                        // For a generic keyed collection, the first type argument is taken as the
                        // item type, which decides the kind below.
                        Type item = owner.IsGenericType ? owner.GetGenericArguments()[0] : null;   // a keyed collection of items
                        string kind = owner == typeof(RibbonTabCollection) || item == typeof(RibbonTab) ? "tab"
                            : owner == typeof(RibbonGroupCollection) || item == typeof(RibbonGroup) ? "group"
                            : owner == typeof(UltraToolbarsCollection) || item == typeof(UltraToolbar) ? "toolbar"
                            : typeof(ToolsCollection).IsAssignableFrom(owner) || item == typeof(ToolBase) ? "tool" : null;
                        // An Exists check only marks the key as guarded. Indexer reads, AddTool
                        // and InsertTool record a use, with ToolBase as the kind when no cast
                        // follows.
                        if (kind != null && call.Name == "Exists")
                            tested.Add(kind + ":" + key);
                        else if (kind != null && (call.Name == "get_Item" || call.Name == "AddTool" || call.Name == "InsertTool"))
                            uses.Add(new KeyUse { Key = key, Kind = kind, Where = where, ToolType = kind == "tool" ? next ?? typeof(ToolBase) : null });
                        else if (owner == typeof(FenriNor) || owner == typeof(RibbonBarMgr) || owner == typeof(RibbonBarSearchMgr))
                        {
                            Type typed = null;
                            switch (call.Name)
                            {
                                case "GetToolStateButton":
                                case "ToolBaseCheck":
                                case "ToolBaseIsChecked": typed = typeof(StateButtonTool); break;
                                case "GetToolComboBox": typed = typeof(ComboBoxTool); break;
                                case "GetToolPopupMenu": typed = typeof(PopupMenuTool); break;
                                case "FillGalleryObjectList":
                                case "InsertIntoGalleryObjectList": typed = typeof(PopupGalleryTool); break;
                                case "GetToolRibbonTab":
                                case "RibbonBar_Tabs_SetContextTab":
                                case "RibbonBar_Tabs_CloseContextTab": uses.Add(new KeyUse { Key = key, Kind = "tab", Where = where }); break;
                                case "GetToolBar": uses.Add(new KeyUse { Key = key, Kind = "toolbar", Where = where }); break;
                            }
                            if (typed != null)
                                uses.Add(new KeyUse { Key = key, Kind = "tool", Where = where, ToolType = typed });
                        }
                    }
                    // Because && binds tighter than ||, a use is kept when it is a tool cast to a
                    // specific type or its key was never guarded. For example, Tools["x"] inside
                    // an Exists("x") check with no cast is dropped, but the same lookup cast to
                    // StateButtonTool is kept.
                    foreach (KeyUse use in uses)
                        if (use.ToolType != typeof(ToolBase) && use.Kind == "tool" || !tested.Contains(use.Kind + ":" + use.Key))
                            yield return use;
                }
            }
        }

        #endregion
    }
}
