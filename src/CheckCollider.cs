/*
 * Once a second, in edit mode as well as play, tests a box beside this object for colliders on one
 * physics layer and keeps _root active only while the box is empty. The gizmo draws the same box,
 * green when empty and red otherwise.
 */
using static Layers;
using UnityEngine;

[ExecuteInEditMode]
public class CheckCollider : MonoBehaviour
{
    [SerializeField]
    private GameObject _root;
    [SerializeField]
    private Vector3 _bounds;
    [SerializeField]
    private Vector3 _offset;

    public PhysicLayers PhysicLayers = PhysicLayers.Ground;
    private Collider[] _colliders = new Collider[3];

    public int DefaultValue;
    public int Count;
    private float _lastframe;
    private readonly WaitForSeconds _second = new WaitForSeconds(WAIT);
    private const float WAIT = 1f;

    public void Update()
    {
        if (!_root)
            return;

        if (Time.time < _lastframe + WAIT)
            return;

        _lastframe = Time.time;

        // The centre is half the bounds past the transform plus the offset, so the transform marks
        // the box's lower corner; bounds (2,2,2) with no offset put the centre at
        // position+(1,1,1). The three-slot buffer caps Count at 3.
        Count = Physics.OverlapBoxNonAlloc(
            transform.position + _bounds / 2 + _offset,
            _bounds / 2,
            _colliders,
            Quaternion.identity,
            1 << (int)PhysicLayers,
            QueryTriggerInteraction.Ignore);

        _root.SetActive(Count == 0);
    }

    private void OnDrawGizmos()
    {
        if (_root && _root.activeInHierarchy)
        {
            if (Count == 0)
                Gizmos.color = Color.green - Color.black * .8f;
            else
                Gizmos.color = Color.red - Color.black * .8f;

            Gizmos.DrawCube(transform.position + _bounds / 2 + _offset, _bounds);
        }
    }
}
