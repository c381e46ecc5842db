// Stand-in for ComponentOne's library: namespaces the project's files name in usings without calling any of their types.
namespace C1.Win.C1Report { internal static class NamespaceMarker { } }
namespace C1.Win.C1Report.Export { internal static class NamespaceMarker { } }
namespace C1.Win.C1Report.RenderEngineProvider { internal static class NamespaceMarker { } }
namespace C1.Win.C1ReportDesigner.ActionUI { internal static class NamespaceMarker { } }
namespace C1.Win.C1Themes { internal static class NamespaceMarker { } }
namespace C1.Framework.WinUtility { internal static class NamespaceMarker { } }
namespace C1.Util.Win { internal static class NamespaceMarker { } }
