// Stand-in for namespaces the project names in using directives without taking a type from them
// (UnityEngine.Rendering, UnityEngine.SocialPlatforms, UnityEngine.SocialPlatforms.Impl,
// UnityEngine.Pool, UnityEngine.UIElements).
namespace UnityEngine.Rendering { internal static class NamespaceMarker { } }
namespace UnityEngine.SocialPlatforms { internal static class NamespaceMarker { } }
namespace UnityEngine.SocialPlatforms.Impl { internal static class NamespaceMarker { } }
namespace UnityEngine.Pool { internal static class NamespaceMarker { } }
namespace UnityEngine.UIElements { internal static class NamespaceMarker { } }
