/*
 * Tints a UI element's mesh with a vertical blend from bottomColor at its lowest vertex to
 * topColor at its highest. ModifyMesh copies the mesh into a list of triangle vertices,
 * ModifyVertices recolours that list in place, and the mesh is rebuilt from it.
 */
using System.Collections.Generic;

namespace UnityEngine.UI
{
    [AddComponentMenu("UI/Effects/Gradient")]
    public class Gradient : BaseMeshEffect
    {
        [SerializeField] private Color topColor = Color.white;
        [SerializeField] private Color bottomColor = Color.black;
        [SerializeField] private float Center = 1.0f;

        public override void ModifyMesh(VertexHelper vertexHelper)
        {
            if (!IsActive())
                return;

            List<UIVertex> vertexes = new List<UIVertex>();
            vertexHelper.GetUIVertexStream(vertexes);

            ModifyVertices(vertexes);

            // The old geometry is cleared first so the rebuilt triangle list replaces it rather
            // than adding to it.
            vertexHelper.Clear();
            vertexHelper.AddUIVertexTriangleStream(vertexes);
        }

        public void ModifyVertices(List<UIVertex> vertexList)
        {
            if (!IsActive())
                return;

            int count = vertexList.Count;
            if (count == 0)
                return;
            
            float bottomY = vertexList[0].position.y;
            float topY = vertexList[0].position.y;

            // This pass finds the lowest and highest y. The else-if is enough because topY is
            // never below bottomY.
            for (int i = 1; i < count; i++)
            {
                float y = vertexList[i].position.y;
                
                if (y > topY)
                {
                    topY = y;
                }
                else if (y < bottomY)
                {
                    bottomY = y;
                }
            }

            float uiElementHeight = topY - bottomY;

            for (int i = 0; i < count; i++)
            {
                UIVertex uiVertex = vertexList[i];
                // The existing vertex colour is multiplied, not replaced. With Center 1, bottomY
                // -50 and topY 50, a vertex at y 0 gets t = 50/100 = 0.5, an even mix. Color.Lerp
                // clamps t to the range 0 to 1.
                uiVertex.color *= Color.Lerp(bottomColor, topColor, (uiVertex.position.y - bottomY*Center)/uiElementHeight);
                vertexList[i] = uiVertex;
            }
        }
    }
}
