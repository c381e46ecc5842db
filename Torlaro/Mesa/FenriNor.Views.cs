using System;
using System.Windows.Forms;
using Infragistics.Win.UltraWinToolbars;
using MesaUtilities;
using SolvoTro;

namespace Mesa
{
    /// <summary>
    /// The main window's views: home page, dashboard, item explorer, settings and the active
    /// record window.
    /// </summary>
    public partial class FenriNor
    {
        internal ToolBase GetToolBase(string key)
        {
            ToolBase tool;
            GetToolBase(key, out tool);
            return tool;
        }

        /// <summary>Shows the home page, opening it when it is not open.</summary>
        internal void ShowHomePage()
        {
            foreach (Form child in MdiChildren)
            {
                if (child is HomePageForm)
                {
                    child.Activate();
                    return;
                }
            }
            HomePageForm homePage = new HomePageForm(mesaApiUi);
            homePage.MainForm = this;
            homePage.MdiParent = this;
            homePage.Show();
            homePage.SetSplitterPosition();
        }

        /// <summary>
        /// The home page is the first window of a session, unless the user checked its "Do not
        /// show on startup".
        /// </summary>
        internal void ShowHomePageAtStartUp()
        {
            if (HomePageForm.NotShownBefore && ValidAPI
                && !MesaUtilsBase.ParseBoolean(mesaApiUi.RegistryGetKeyValue("DefaultHomePage", "DontAutoShow"), false))
            {
                ShowHomePage();
            }
        }

        /// <summary>Shows the dashboard, opening it when it is not open.</summary>
        internal void ShowDashboard()
        {
            DashboardForm dashboard = GetDashboardForm();
            if (dashboard == null)
            {
                dashboard = new DashboardForm();
                dashboard.Initialize(this, mesaApiUi);
                dashboard.MdiParent = this;
                dashboard.Show();
            }
            else if (dashboard != ActiveMdiChild)
            {
                // Activating the active window again would set the ribbon's dashboard tab again,
                // which shows the dashboard again.
                dashboard.Activate();
            }
        }

        internal void ToggleObjectBrowser()
        {
            bool show = !ItemExplorerIsVisible();
            ItemExplorerShow(show);
            ToolBaseCheck("mnuViewObjectBrowser", show);
        }

        internal void ToggleViewInactiveObjects()
        {
            mesaApiUi.ShowInactiveObjects = !mesaApiUi.ShowInactiveObjects;
            ToolBaseCheck("mnuViewInactiveObjects", mesaApiUi.ShowInactiveObjects);
        }

        internal DialogResult OpenConfigurationForm()
        {
            using (ConfigurationForm form = new ConfigurationForm(mesaApiUi))
            {
                return form.ShowDialog(this);
            }
        }

        internal bool ActiveFormIsMesaUIForm()
        {
            return ActiveMdiChild is MesaUIForm;
        }

        /// <summary>
        /// The window state new record windows take: that of the active one, else maximized.
        /// </summary>
        internal FormWindowState ActiveMDIChildWindowState()
        {
            Form active = ActiveMdiChild;
            return active != null && active.WindowState != FormWindowState.Minimized ? active.WindowState : FormWindowState.Maximized;
        }

        /// <summary>Saves the active record window if it has changes.</summary>
        internal void SaveCurrentFrm()
        {
            MesaUIForm form = ActiveMdiChild as MesaUIForm;
            if (form != null)
            {
                form.SaveIfChanged();
            }
        }

        /// <summary>
        /// Closes the record windows of the given records (comma-separated ids).
        /// </summary>
        internal void CloseFormIfOpen(string mesaObjIds)
        {
            if (string.IsNullOrEmpty(mesaObjIds))
            {
                return;
            }
            foreach (string id in mesaObjIds.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                Guid mesaObjId;
                if (Guid.TryParse(id.Trim().Trim('\''), out mesaObjId))
                {
                    MesaUIForm form = GetMesaUiFormById(mesaObjId);
                    if (form != null)
                    {
                        form.Close();
                    }
                }
            }
        }

        internal void ToggleViewStatusBar()
        {
            statusBar.Visible = !statusBar.Visible;
            ToolBaseCheck("mnuViewStatusBar", statusBar.Visible);
        }

        /// <summary>Shows the progress of a long operation on the status bar.</summary>
        internal void InitStatusPanel(int minimum, int maximum, int value)
        {
            statusProgress.Minimum = minimum;
            statusProgress.Maximum = Math.Max(minimum, maximum);
            statusProgress.Value = Math.Min(Math.Max(value, statusProgress.Minimum), statusProgress.Maximum);
            statusProgress.Visible = true;
        }

        internal void SetStatusPanelValue(int value, bool refresh)
        {
            statusProgress.Value = Math.Min(Math.Max(value, statusProgress.Minimum), statusProgress.Maximum);
            if (refresh)
            {
                statusBar.Refresh();
            }
        }

        internal void HideStatusPanel()
        {
            statusProgress.Visible = false;
        }

        /// <summary>
        /// Creates a record of the type in the quick-new dialog and opens it when the user asks to.
        /// </summary>
        internal NameGuidType AddNewObject(int objectType)
        {
            if (!ValidAPI || objectType <= 0)
            {
                return null;
            }
            using (QuickNew newItemFrm = new QuickNew(objectType))
            {
                newItemFrm.ShowOpenItemOption = true;
                newItemFrm.Initialize(mesaApiUi);
                if (newItemFrm.ShowDialog(this) == DialogResult.OK)
                {
                    NameGuidType newItem = newItemFrm.CreatedItem;
                    if (newItem != null && newItemFrm.OpenNewItem)
                    {
                        ShowMesaObject(newItem);
                    }
                    return newItem;
                }
            }
            return null;
        }

        /// <summary>
        /// Creates a record of the type a New-menu entry names ("prefix_objectType").
        /// </summary>
        internal void CreateNewObjectFromFileNewMenuKey(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return;
            }
            int objectType;
            if (int.TryParse(key.Substring(key.LastIndexOf('_') + 1), out objectType))
            {
                AddNewObject(objectType);
            }
        }
    }
}
