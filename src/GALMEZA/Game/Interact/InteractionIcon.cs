/*
 * The pooled icon over an interactable. Init gives it the material of the interactable's
 * IconPath; SetFill shows the hold-to-use progress (0..1) in the material's "_Value".
 */
using UnityEngine;

namespace GALMEZA.Game.Interact
{
    public class InteractionIcon : MonoBehaviour
    {
        public const string FILL = "_Value";

        Renderer _renderer;
        Renderer Renderer { get { return _renderer ? _renderer : (_renderer = GetComponent<Renderer>()); } }

        public void Init(Material material)
        {
            if (Renderer && material)
                Renderer.material = material;
            SetFill(1.05f);
        }

        public void SetFill(float value)
        {
            if (Renderer)
                Renderer.material.SetFloat(FILL, value);
        }
    }
}
