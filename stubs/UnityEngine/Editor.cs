// Engine stand-in: namespaces src names in a using but takes nothing from (UnityEditor, UnityEngine.SocialPlatforms.Impl, UnityEngine.XR.WSA).
namespace UnityEditor { internal static class Placeholder { } }
namespace UnityEngine.SocialPlatforms.Impl { internal static class Placeholder { } }
namespace UnityEngine.XR.WSA { internal static class Placeholder { } }
