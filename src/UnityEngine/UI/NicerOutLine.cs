/*
 * Draws an outline around a UI graphic by adding eight offset copies of its vertices in the effect
 * colour, one for each of the four diagonal and four straight directions. ModifyMesh reads the
 * triangle stream from the VertexHelper, ModifyVertices extends it, and the result replaces the
 * original mesh. Each property setter marks the graphic's vertices dirty so the mesh is rebuilt
 * with the new value.
 */
using System.Collections.Generic;

namespace UnityEngine.UI
{
    [AddComponentMenu("UI/Effects/Nicer Outline")]
    public class NicerOutline : BaseMeshEffect
    {
        [SerializeField]
        private Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);

        [SerializeField]
        private Vector2 m_EffectDistance = new Vector2(1f, -1f);

        [SerializeField]
        private bool m_UseGraphicAlpha = true;

        public NicerOutline()
        {
        }

        public Color effectColor
        {
            get
            {
                return this.m_EffectColor;
            }
            set
            {
                this.m_EffectColor = value;
                if (graphic != null)
                {
                    graphic.SetVerticesDirty();
                }
            }
        }

        public Vector2 effectDistance
        {
            get
            {
                return this.m_EffectDistance;
            }
            set
            {
                // Each axis is clamped to the range -600 to 600, so (700, -1) becomes (600, -1).
                // The mesh is rebuilt only when the clamped value differs from the stored one.
                if (value.x > 600f)
                {
                    value.x = 600f;
                }
                if (value.x < -600f)
                {
                    value.x = -600f;
                }
                if (value.y > 600f)
                {
                    value.y = 600f;
                }
                if (value.y < -600f)
                {
                    value.y = -600f;
                }
                if (this.m_EffectDistance == value)
                {
                    return;
                }
                this.m_EffectDistance = value;
                if (graphic != null)
                {
                    graphic.SetVerticesDirty();
                }
            }
        }

        public bool useGraphicAlpha
        {
            get
            {
                return this.m_UseGraphicAlpha;
            }
            set
            {
                this.m_UseGraphicAlpha = value;
                if (graphic != null)
                {
                    graphic.SetVerticesDirty();
                }
            }
        }

        /// <summary>
        /// For each vertex in [start, end), an unchanged copy is appended to the list and the
        /// original slot is overwritten with the offset, tinted vertex. The outline therefore sits
        /// earlier in the list, and the untouched vertices move to the end, where they draw on top.
        /// </summary>
        protected void ApplyShadow(List<UIVertex> verts, Color32 color, int start, int end, float x, float y)
        {
            int capacity = verts.Count * 2;
            if (verts.Capacity < capacity)
            {
                verts.Capacity = capacity;
            }

            for (int i = start; i < end; i++)
            {
                UIVertex item = verts[i];
                verts.Add(item);

                Vector3 position = item.position;
                position.x += x;
                position.y += y;
                item.position = position;
                Color32 outlineColor = color;

                if (m_UseGraphicAlpha)
                {
                    // This reads the slot before it is overwritten below, so it uses the source
                    // vertex alpha. For example, an effect alpha of 128 on a vertex alpha of 51
                    // gives 128*51/255 = 25 with integer division.
                    outlineColor.a = (byte)((outlineColor.a * verts[i].color.a) / 255);
                }

                item.color = outlineColor;
                verts[i] = item;
            }
        }

        public override void ModifyMesh(VertexHelper vertexHelper)
        {
            if (!this.IsActive())
            {
                return;
            }
            
            List<UIVertex> verts = new List<UIVertex>();
            vertexHelper.GetUIVertexStream(verts);

            ModifyVertices(verts);

            vertexHelper.Clear();
            vertexHelper.AddUIVertexTriangleStream(verts);
        }

        public void ModifyVertices(List<UIVertex> verts)
        {
            if (!this.IsActive())
            {
                return;
            }
            
            var text = GetComponent<Text>();

            float ratio = 1;
            // Under best fit the offsets scale by the font size actually used over one less than
            // the maximum size. A size of 20 used with a maximum of 41 gives 0.5, which halves the
            // outline distance.
            if (text && text.resizeTextForBestFit)
            {
                // Calculate how much real estate the text vertexes are taking up in the graphic
                ratio = (float)text.cachedTextGenerator.fontSizeUsedForBestFit / (text.resizeTextMaxSize - 1);
            }

            float x = effectDistance.x * ratio;
            float y = effectDistance.y * ratio;

            // Each pass tints only the vertices the previous pass appended, which are always the
            // untouched originals. After the eight passes, n vertices have become eight outline
            // copies followed by the originals, 9n in all.
            int start = 0;
            int end = verts.Count;

            ApplyShadow(verts, effectColor, start, verts.Count, x, y);
            start = end;
            end = verts.Count;

            ApplyShadow(verts, effectColor, start, verts.Count, x, -y);
            start = end;
            end = verts.Count;

            ApplyShadow(verts, effectColor, start, verts.Count, -x, y);
            start = end;
            end = verts.Count;

            ApplyShadow(verts, effectColor, start, verts.Count, -x, -y);
            start = end;
            end = verts.Count;

            // The last four passes offset along one axis only, which fills the gaps between the
            // four diagonal copies.
            ApplyShadow(verts, effectColor, start, verts.Count, x, 0);
            start = end;
            end = verts.Count;

            ApplyShadow(verts, effectColor, start, verts.Count, -x, 0);
            start = end;
            end = verts.Count;

            ApplyShadow(verts, effectColor, start, verts.Count, 0, y);
            start = end;
            end = verts.Count;

            ApplyShadow(verts, effectColor, start, verts.Count, 0, -y);
        }
    }
}
