namespace AppConfig
{
    /// <summary>
    /// The application's exception handler (Mesa.CustomExceptionHandler) under the name the alert
    /// code uses.
    /// </summary>
    public class CustomExceptionHandler : Mesa.CustomExceptionHandler
    {
    }
}
