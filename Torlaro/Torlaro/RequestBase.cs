namespace Torlaro
{
    /// <summary>
    /// Request kinds as RequestResponseAttribute names them.
    /// </summary>
    public static class RequestBase
    {
        public const string Get = "get";
    }
}
