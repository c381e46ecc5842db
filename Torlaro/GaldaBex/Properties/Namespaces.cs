// Namespaces of the report designer that its files name in usings without calling any of their types.
namespace GaldaBex.Properties { internal static class NamespaceMarker { } }
namespace GaldaBex.Barcode { internal static class NamespaceMarker { } }
