// Engine stand-in: drawing helpers that draw nothing here (Gizmos, GUI).
namespace UnityEngine
{
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
    }

    public static class GUI
    {
        public static void Label(Rect position, string text) { }
    }
}
