/*
 * Connection modes with fixed codes 0 to 6; Invalid is 0, and Http is another name for RemoteHttp,
 * 5.
 */
namespace MesaUtilities
{
    public enum TransportMode
    {
        Invalid = 0,
        Preferred = 1,
        Local = 2,
        RemoteTcp = 3,
        RemoteWebService = 4,
        RemoteHttp = 5,
        RemoteHttpErrorSink = 6,
        Http = RemoteHttp
    }
}
