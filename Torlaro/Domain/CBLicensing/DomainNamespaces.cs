// Namespaces the 012 files import whose types they use stand elsewhere.
namespace Domain.CBLicensing { }
namespace Domain.CBRequestManagers { }
namespace Domain.Extensions { }
namespace Domain.Managers { }
namespace Domain.Widgets { }
namespace Domain.GalreTec.BillingConfHelper { }
namespace MesaAPIMessages.MemberInformation { }
namespace Torlaro.Common { }
namespace Torlaro.Models.Services { }
