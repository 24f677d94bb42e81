/*
 * A singleton entry point that forwards 2D effect requests to scene components. MoveIcon goes to
 * Effect2DMoveIcon together with the icon prefab, and PickupProgress goes to EffectPickupProgress.
 * CreateMove activates an existing object and animates it as a moving button. The small argument
 * classes carry each effect's data.
 */
using System;
using UnityEngine;
using GALMEZA.Patterns;

namespace GALMEZA.Effects2D
{
    internal class EffectController : Singleton<EffectController>
    {
        [SerializeField] private GameObject iconPrefab;
        [SerializeField] private Effect2DMoveIcon effectMoveIcon;
        [SerializeField] private EffectPickupProgress effectPickupingProgress;

        public void CreateEffect(Effect2DType type, IEffect2DArgs args)
        {
            // Any other type is ignored. args must be the concrete class the receiver casts to, or
            // that cast throws.
            switch (type)
            {
                case Effect2DType.MoveIcon:
                    effectMoveIcon.Init(args, iconPrefab);
                    break;
                case Effect2DType.PickupProgress:
                    effectPickupingProgress.Init(args);
                    break;
            }
        }

        public void CreateMove (GameObject go, Vector2 ViewportPosition, RectTransform dest)
        {
            Debug.Log ("CreateMove");
            go.SetActive(true);
            // Scales the object from 3 down to 1; the travel time comes from Effect2DMoveIcon,
            // which fixes it at 3 seconds.
            effectMoveIcon.Init(go, ViewportPosition, dest, 3f, 1);
        }
    }

    /// <summary>
    /// WorldPosition is projected through the main camera, Time is the fill duration in seconds,
    /// and Callback runs once the fill completes.
    /// </summary>
    public class PuckupProgressArgs : IEffect2DArgs
    {
        public string Name => $"Puckup progress effect";
        public Vector3 WorldPosition;
        public float Time;
        public Action Callback;
    }
    public class Effect2DMove
    {
        public Vector2 ViewportPosition;
        public GameObject Icon;
    }
}
