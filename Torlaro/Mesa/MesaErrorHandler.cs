namespace Mesa
{
    /// <summary>
    /// The main window's error handling for the API of the current session (a new one per
    /// sign-in); AttemptAutoLogin tells whether a lost session may be signed in again silently.
    /// </summary>
    public class MesaErrorHandler
    {
        private readonly MesaApiUi _mesaApiUi;

        public MesaErrorHandler(ref MesaApiUi mesaApiUi)
        {
            _mesaApiUi = mesaApiUi;
            AttemptAutoLogin = true;
        }

        public bool AttemptAutoLogin { get; set; }
    }
}
