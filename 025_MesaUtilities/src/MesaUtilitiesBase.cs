// Namespaces the files import. Their types stand in MesaUtilities (MesaUtilsBase) and Mesa (CustomExceptionHandler).
namespace MesaUtilitiesBase
{
}

namespace MesaUtilitiesBase.ExceptionHandling
{
}
