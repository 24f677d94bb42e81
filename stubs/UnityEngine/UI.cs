// Engine stand-in: UnityEngine.UI components that hold their values and invoke their listeners (nothing is drawn), UnityEvent, the layout groups (laid out once a frame) and the mesh types src's UI effects build on.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public abstract class UnityEventBase
    {
    }

    /// <summary>Runtime listeners only (no scene holds persistent ones here); Invoke calls them in the order they were added.</summary>
    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] readonly List<UnityAction> m_calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => m_calls.Add(call);
        public void RemoveListener(UnityAction call) => m_calls.Remove(call);
        public void RemoveAllListeners() => m_calls.Clear();
        public void Invoke() { foreach (var c in m_calls.ToArray()) c(); }
    }

    public abstract class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] readonly List<UnityAction<T0>> m_calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => m_calls.Add(call);
        public void RemoveListener(UnityAction<T0> call) => m_calls.Remove(call);
        public void RemoveAllListeners() => m_calls.Clear();
        public void Invoke(T0 arg0) { foreach (var c in m_calls.ToArray()) c(arg0); }
    }
}

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    [Flags]
    public enum DrivenTransformProperties
    {
        None = 0, All = -1,
        AnchoredPositionX = 2, AnchoredPositionY = 4, AnchoredPositionZ = 8, AnchoredPosition = 6,
        AnchorMinX = 256, AnchorMinY = 512, AnchorMaxX = 1024, AnchorMaxY = 2048, Anchors = 3840,
        PivotX = 16384, PivotY = 32768, Pivot = 49152
    }

    /// <summary>The rect transforms a layout drives (the editor locks them; here it is only a list).</summary>
    public struct DrivenRectTransformTracker
    {
        List<(Object driver, RectTransform rect, DrivenTransformProperties props)> m_driven;
        public void Add(Object driver, RectTransform rectTransform, DrivenTransformProperties drivenProperties) => (m_driven ??= new List<(Object, RectTransform, DrivenTransformProperties)>()).Add((driver, rectTransform, drivenProperties));
        public void Clear() => m_driven?.Clear();
    }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        public virtual Color color { get => m_Color; set => m_Color = value; }
        // nothing is drawn, so there is no mesh to rebuild
        public virtual void SetVerticesDirty() { }
    }

    public class MaskableGraphic : Graphic { }

    public class TextGenerator
    {
        readonly Text m_text;
        internal TextGenerator(Text text) { m_text = text; }
        /// <summary>No glyphs are laid out, so the text fits at its largest allowed size.</summary>
        public int fontSizeUsedForBestFit => m_text.resizeTextForBestFit ? m_text.resizeTextMaxSize : m_text.fontSize;
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";
        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
        public int fontSize = 14, resizeTextMaxSize = 40;
        public bool resizeTextForBestFit;
        public TextAnchor alignment = TextAnchor.UpperLeft;
        /// <summary>
        /// Each read builds a new generator, unlike Unity, which keeps one per Text.
        /// </summary>
        public TextGenerator cachedTextGenerator => new TextGenerator(this);
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] float m_FillAmount = 1f;
        public Sprite sprite { get; set; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
    }

    public class Selectable : UIBehaviour
    {
        public enum Transition { None, ColorTint, SpriteSwap, Animation }
        public bool interactable = true;
        public Graphic targetGraphic;
        public Transition transition = Transition.ColorTint;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }
    }

    public class Toggle : Selectable
    {
        public enum ToggleTransition { None, Fade }
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleTransition toggleTransition = ToggleTransition.Fade;
        public ToggleEvent onValueChanged = new ToggleEvent();
        [SerializeField] bool m_IsOn;
        /// <summary>A change invokes onValueChanged with the new value.</summary>
        public bool isOn { get => m_IsOn; set { if (m_IsOn == value) return; m_IsOn = value; onValueChanged.Invoke(value); } }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        [SerializeField] float m_MinValue, m_MaxValue = 1f, m_Value;
        public float minValue { get => m_MinValue; set { m_MinValue = value; Set(m_Value); } }
        public float maxValue { get => m_MaxValue; set { m_MaxValue = value; Set(m_Value); } }
        /// <summary>Kept within minValue..maxValue; a change invokes onValueChanged.</summary>
        public float value { get => m_Value; set => Set(value); }
        void Set(float v)
        {
            v = Mathf.Clamp(v, Mathf.Min(m_MinValue, m_MaxValue), Mathf.Max(m_MinValue, m_MaxValue));
            if (v == m_Value) return;
            m_Value = v;
            onValueChanged.Invoke(v);
        }
    }

    public class InputField : Selectable
    {
        public class SubmitEvent : UnityEvent<string> { }
        public SubmitEvent onEndEdit = new SubmitEvent();
        [SerializeField] string m_Text = "";
        /// <summary>
        /// Setting text only stores it. Unity's InputField also applies its character limit and
        /// invokes onValueChanged, an event this stub lacks.
        /// </summary>
        public string text { get => m_Text; set => m_Text = value ?? ""; }
    }

    public class ScrollRect : UIBehaviour { }

    public abstract class LayoutGroup : UIBehaviour
    {
        [NonSerialized] protected DrivenRectTransformTracker m_Tracker;
        protected override void OnDisable() => m_Tracker.Clear();
        public virtual void CalculateLayoutInputHorizontal() { }
        public abstract void CalculateLayoutInputVertical();
        public abstract void SetLayoutHorizontal();
        public abstract void SetLayoutVertical();
        // the canvas rebuilds its layouts after LateUpdate, before it draws: here once a frame
        void LateUpdate() { CalculateLayoutInputHorizontal(); SetLayoutHorizontal(); CalculateLayoutInputVertical(); SetLayoutVertical(); }
    }

    /// <summary>Places the active RectTransform children in a row from its left edge, each by its width, spacing apart.</summary>
    public class HorizontalLayoutGroup : LayoutGroup
    {
        public float spacing;
        /// <summary>
        /// Children keep their vertical position and height, whereas Unity's HorizontalLayoutGroup
        /// also places them along the vertical axis by its padding and child alignment.
        /// </summary>
        public override void CalculateLayoutInputVertical() { }
        public override void SetLayoutVertical() { }
        public override void SetLayoutHorizontal()
        {
            float x = ((RectTransform)transform).rect.x;
            for (int i = 0; i < transform.childCount; i++)
            {
                if (!(transform.GetChild(i) is RectTransform child) || !child.gameObject.activeSelf) continue;
                child.localPosition = new Vector3(x + child.pivot.x * child.rect.width, child.localPosition.y, child.localPosition.z);
                x += child.rect.width + spacing;
            }
        }
    }

    public struct UIVertex
    {
        public Vector3 position, normal;
        public Color32 color;
        public Vector2 uv0;
    }

    /// <summary>A UI mesh being built: vertices and triangle indices.</summary>
    public class VertexHelper
    {
        readonly List<UIVertex> m_verts = new List<UIVertex>();
        readonly List<int> m_indices = new List<int>();
        public void Clear() { m_verts.Clear(); m_indices.Clear(); }
        public void AddVert(UIVertex v) => m_verts.Add(v);
        public void AddTriangle(int idx0, int idx1, int idx2) { m_indices.Add(idx0); m_indices.Add(idx1); m_indices.Add(idx2); }
        /// <summary>One vertex per triangle corner.</summary>
        public void GetUIVertexStream(List<UIVertex> stream) { stream.Clear(); foreach (int i in m_indices) stream.Add(m_verts[i]); }
        public void AddUIVertexTriangleStream(List<UIVertex> verts)
        {
            int start = m_verts.Count;
            m_verts.AddRange(verts);
            for (int i = 0; i < verts.Count; i++) m_indices.Add(start + i);
        }
    }

    public abstract class BaseMeshEffect : UIBehaviour
    {
        public Graphic graphic => GetComponent<Graphic>();
        public abstract void ModifyMesh(VertexHelper vh);
    }
}
