/*
 * The AI counterpart of PersonInput. While UpdateLook is on (an NPC attacking), the
 * character's animator looks at the last look target.
 */
using UnityEngine;

namespace GALMEZA.Game.Person
{
    public class AIPersonInput : MonoBehaviour
    {
        [SerializeField]
        private Animator _animator;

        public Vector3 LookTarget;

        public bool UpdateLook { get; set; }

        public void UpdateLookTarget(Vector3 target)
        {
            LookTarget = target;
        }

        private void OnAnimatorIK(int layerIndex)
        {
            if (!_animator)
            {
                _animator = GetComponentInChildren<Animator>();
            }
            _animator.SetLookAtWeight(UpdateLook ? 1f : 0f, 0f, 1f, 0f, 0.5f);
            if (UpdateLook)
            {
                _animator.SetLookAtPosition(LookTarget);
            }
        }
    }
}
