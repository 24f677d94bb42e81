// Parts of the scenes' prefabs that the engine stand-in can't hold, as plain components the host puts on them: the attack
// clip's "AttackProgress" curve (no clip plays here) and a prefab button's persistent onClick (the stand-in's buttons keep
// runtime listeners only, which a copy doesn't take).
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Host
{
    /// <summary>Stands for the player's attack clip: while the animator's "IsAttack" is set, "AttackProgress" runs 0 to 1 and
    /// back as the clip's curve does (the clip loops); once it is cleared the curve falls back to 0.</summary>
    public class AttackClip : MonoBehaviour
    {
        public float Speed = 4f;   // curve units a second: a quarter of a second to the top
        float _step = 4f;

        void Update()
        {
            var animator = GetComponent<Animator>();
            bool attack = animator.GetBool("IsAttack");
            if (!attack) _step = Speed;
            float progress = animator.GetFloat("AttackProgress") + (attack ? _step : -Speed) * Time.deltaTime;
            if (progress >= 1f || progress <= 0f) _step = progress >= 1f ? -Speed : Speed;
            animator.SetFloat("AttackProgress", Mathf.Clamp01(progress));
        }
    }

    /// <summary>Stands for a prefab button's persistent onClick: each copy wires its own Button to Method of its own Target.</summary>
    public class PersistentClick : MonoBehaviour
    {
        public Component Target;
        public string Method;

        void Awake() => GetComponent<Button>().onClick.AddListener((UnityAction)Delegate.CreateDelegate(typeof(UnityAction), Target, Method));
    }
}
