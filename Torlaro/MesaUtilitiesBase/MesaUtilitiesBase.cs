// Namespaces the files import whose types stand elsewhere: MesaUtilsBase in MesaUtilities, CustomExceptionHandler and MesaSchema in Mesa.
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

// Namespaces of MesaUtilities that the files import; the types they use stand in MesaUtilities.
namespace MesaUtilities.Communication { }
namespace MesaUtilities.DocumentOpener { }
namespace MesaUtilities.Interfaces { }
namespace MesaUtilities.Extensions { }
namespace MesaUtilities.Sage { }
namespace MesaUtilities.Enums { }
namespace MesaUtilities.WebServices.Enums { }
namespace MesaUtilities.Licensing { }
namespace MesaUtilities.DataObj { }
