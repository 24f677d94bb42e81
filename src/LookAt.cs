/*
 * Each LateUpdate blends forward toward the direction from the target to this object, by
 * Time.deltaTime * Speed per frame. At 60 fps, a Speed of 10 gives about 0.17 per frame. With no
 * target, the player is adopted when FollowPlayer is set.
 */
using GALMEZA.Game.Person;
using UnityEngine;

public class LookAt : MonoBehaviour {
    [SerializeField]
    private Transform _targetTransform;

    public bool FollowPlayer;
    public float Speed = 10;

    public Transform TargetTransform {
        get { return _targetTransform; }
        set { _targetTransform = value; }
    }

    private void LateUpdate() {
        if (!TargetTransform) {
            if (FollowPlayer && PersonInput.HasInstance) {
                _targetTransform = PersonInput.Instance.transform;
            }
            
            return;
        }
        Vector3 dir = this.transform.position - _targetTransform.position; 
        this.transform.forward = Vector3.Lerp(this.transform.forward, dir, Time.deltaTime * Speed);
    }
}
