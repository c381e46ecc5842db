// Namespaces the files import. Their types stand in MesaUtilities (MesaUtilsBase) and Mesa (CustomExceptionHandler).
namespace MesaUtilitiesBase
{
}

namespace MesaUtilitiesBase.ExceptionHandling
{
}

// Namespace the server and import files import; the schema they use is Mesa.MesaSchema.
namespace MesaSystem
{
}
