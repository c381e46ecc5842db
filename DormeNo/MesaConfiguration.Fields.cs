namespace DormeNo
{
    public partial class MesaConfiguration
    {
        /// <summary>
        /// The add-in start class whose Application is the running Outlook. ShutDown clears it.
        /// </summary>
        private ThisAddIn _outlookApp = null;
    }
}
