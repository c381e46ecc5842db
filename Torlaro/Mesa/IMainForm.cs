namespace Mesa
{
    /// <summary>
    /// What the API asks of the main window: reconnect after a lost session, or close.
    /// </summary>
    public interface IMainForm
    {
        void DoReconnect();
        void Exit();
    }

    /// <summary>
    /// Calls from the Mesa UI parts back into the main application.
    /// </summary>
    public interface IAuxAppMain
    {
        void PreCreateVirtualTreeCtrl();
    }
}
