namespace DormeNo
{
    public partial class AddinWorker
    {
        /// <summary>
        /// The add-in start class; its Application gives the current Outlook user.
        /// </summary>
        private ThisAddIn _outlookApp;
    }
}
