/*
 * Keeps one process-wide reference to the main FenriNor form, which callers set through MainForm,
 * and closes that form's currently active tabbed MDI tab on request.
 */
using System.Net.Mail;
using System.Windows.Forms;

namespace Mesa
{
    public static class App_FenriNor
    {
        #region Properties

        private static FenriNor mainForm;
        public static FenriNor MainForm
        {
            get { return mainForm; }
            set { mainForm = value; }
        }

        #endregion

        #region Methods

        public static void CloseActiveForm()
        {
            // Does nothing until MainForm is set, or when no tab is active.
            if (MainForm != null && MainForm.ultraTabbedMdiManager1.ActiveTab != null)
            {
                MainForm.ultraTabbedMdiManager1.ActiveTab.Close();
            }
        }

        #endregion

    }
}
