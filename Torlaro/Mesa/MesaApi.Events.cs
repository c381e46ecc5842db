using MesaUtilities;

namespace Mesa
{
    /// <summary>
    /// Requests from the screens to the main window, passed on through the MesaApiWork event.
    /// </summary>
    public partial class MesaApi
    {
        public void FireShowInTreeView(ShowInTreeArgs args)
        {
            FireWork(MesaWorkType.ShowInTreeView, args);
        }

        public void FireShowObject(ShowObjectArgs args)
        {
            FireWork(MesaWorkType.ShowObject, args);
        }

        public void FireMenuCommand(MenuCommandArgs args)
        {
            FireWork(MesaWorkType.MenuCommand, args);
        }

        private void FireWork(MesaWorkType workType, object data)
        {
            if (ValidApiWorkEvent())
            {
                MesaApiWork(this, new MesaWorkEventArgs(workType, data));
            }
        }
    }
}
