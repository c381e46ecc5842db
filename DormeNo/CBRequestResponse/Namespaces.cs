// Namespace the add-in's files import whose types stand in namespace Torlaro (Torlaro.dll holds no empty namespace).
namespace CBRequestResponse { }
