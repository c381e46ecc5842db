// Namespaces that the server's files import but whose types stand elsewhere (or under namespace Mesa/MesaUtilities/Torlaro).
namespace MesaCommunication { }
namespace AlvaNo.FaxUsage { }
namespace AlvaNo.Import { }
namespace CBServer { }
namespace RequestResponse { }
namespace TorlaroReqRespLib { }
namespace MergeDataLib { }
namespace CBInterfaces { }
namespace CBRequestResponseObjects { }
namespace TorlaroWebBase { }
namespace TorbeRixExtension { }
namespace Torlaro.CommonSQL { }
namespace Mesa.MesaData { }
namespace MesaUtilities.Communication { }
namespace MesaSystem { }
