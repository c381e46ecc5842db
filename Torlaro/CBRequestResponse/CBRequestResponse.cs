// The request/response files import namespace CBRequestResponse; its types (CBRequest, CBResponse,
// CBRequestBase, ICBRequestResponseSvc) are declared in namespace Torlaro, where the server and
// RemoteServer use them without that import.
namespace CBRequestResponse
{
}
