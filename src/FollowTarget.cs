/*
 * Each LateUpdate moves and turns this object toward a target, one axis at a time. The speeds are
 * per-frame blend fractions, not per-second rates: 1 snaps, 0 holds. For example, with x at 0
 * after removing Offset, a target x of 10 and a speed of 0.5, x becomes 5, and then Offset is
 * added back. With no target, the player is adopted when FollowPlayer is set.
 */
using GALMEZA.Game.Person;
using UnityEngine;

public class FollowTarget : MonoBehaviour {
    [SerializeField]
    private Transform _transform;

    public Vector3 Offset;
    public bool FollowPlayer;

    [Space(10)]
    public Vector3 PositionSyncSpeed = Vector3.one;

    public Vector3 RotationSyncSpeed = Vector3.one;
    
    public Transform TargetTransform {
        get { return _transform; }
        set { _transform = value; }
    }

    private void LateUpdate() {

        if (!TargetTransform) {
            if (FollowPlayer && PersonInput.HasInstance) {
                _transform = PersonInput.Instance.transform;
            }
            
            // The newly adopted target is followed from the next frame on.
            return;
        }

        Vector3 pos = transform.position - Offset;
        pos.x = Mathf.Lerp(pos.x, TargetTransform.position.x, PositionSyncSpeed.x);
        pos.y = Mathf.Lerp(pos.y, TargetTransform.position.y, PositionSyncSpeed.y);
        pos.z = Mathf.Lerp(pos.z, TargetTransform.position.z, PositionSyncSpeed.z);
        transform.position = pos + Offset;

        // LerpAngle takes the short way around 360 degrees on each Euler axis.
        Quaternion to = Quaternion.Euler(
            Mathf.LerpAngle(this.transform.rotation.eulerAngles.x, TargetTransform.rotation.eulerAngles.x,
                RotationSyncSpeed.x),
            Mathf.LerpAngle(this.transform.rotation.eulerAngles.y, TargetTransform.rotation.eulerAngles.y,
                RotationSyncSpeed.y),
            Mathf.LerpAngle(this.transform.rotation.eulerAngles.z, TargetTransform.rotation.eulerAngles.z,
                RotationSyncSpeed.z));

        transform.rotation = to;
    }
}
