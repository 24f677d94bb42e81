// Engine stand-in: the inspector and script attributes src puts on its code (no AttributeUsage limits: src puts them anywhere).
using System;

namespace UnityEngine
{
    public class PropertyAttribute : Attribute { public int order { get; set; } }
    public sealed class SerializeField : Attribute { }
    public sealed class HideInInspector : Attribute { }
    public class HeaderAttribute : PropertyAttribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
    public class SpaceAttribute : PropertyAttribute { public readonly float height; public SpaceAttribute() : this(8f) { } public SpaceAttribute(float height) { this.height = height; } }
    public class TooltipAttribute : PropertyAttribute { public readonly string tooltip; public TooltipAttribute(string tooltip) { this.tooltip = tooltip; } }
    public sealed class RangeAttribute : PropertyAttribute { public readonly float min, max; public RangeAttribute(float min, float max) { this.min = min; this.max = max; } }
    public sealed class ContextMenu : Attribute { public readonly string menuItem; public ContextMenu(string itemName) { menuItem = itemName; } }
    public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        /// <summary>
        /// Unity's RequireComponent also takes a third type, with a third field and a
        /// three-argument constructor. This stub holds at most two.
        /// </summary>
        public Type m_Type0, m_Type1;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
    }
    public sealed class AddComponentMenu : Attribute { public readonly string componentMenu; public AddComponentMenu(string menuName) { componentMenu = menuName; } }
    public sealed class CreateAssetMenuAttribute : Attribute { public string menuName { get; set; } public int order { get; set; } }
}

namespace UnityEngine.Serialization
{
    public class FormerlySerializedAsAttribute : Attribute
    {
        public string oldName { get; }
        public FormerlySerializedAsAttribute(string oldName) { this.oldName = oldName; }
    }
}
