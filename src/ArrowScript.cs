/*
 * Moves an arrow either along an arc that homes on a target or along a ballistic flight bent by
 * gravity that ends at the first raycast hit or after a timeout. LaunchTo picks one of the two
 * coroutines, and FollowTargetSimple reuses Throw along the arrow's up axis. When a homing flight
 * arrives, the callback runs, the arrow is parented to the target and given to SmartPool to
 * despawn. launchForce and _Mass, both set by Initialize, set flight speed and gravity scale, and
 * the trail is shown only while the arrow flies.
 */
using GALMEZA;
using System.Collections;
using UnityEngine;
using GALMEZA.Game;
using UnityEngine.EventSystems;

public class ArrowScript : MonoBehaviour
{
    [SerializeField]
    private TrailRenderer trailRenderer;
    [SerializeField]
    private LineRenderer _lineRenderer;

    /// <summary>
    /// Working state for FollowTarget: virtPos is the point on the straight line to the target, and
    /// actPos is that point raised by the arc height.
    /// </summary>
    private Vector3 startPos;
    private Vector3 virtPos;
    private Vector3 actPos;
    private float startDistance;
    private float curDistance;

    /// <summary>
    /// Holds the running homing coroutine so that it can stop itself when it arrives.
    /// </summary>
    private IEnumerator _followTarget;

    public float launchForce = 10;
    [SerializeField, Range(0, 10)]
    private float FollowHeight = 10;

    public float _Mass = 0.15f;
    [ContextMenu("Init")]
    private void Reset()
    {
        if (!trailRenderer)
        {
            trailRenderer = GetComponentInChildren<TrailRenderer>();
        }
        if (!_lineRenderer)
        {
            _lineRenderer = GetComponentInChildren<LineRenderer>();
        }
    }
    public void LaunchTo(EnvironmentObject eo = null, System.Action<EnvironmentObject, Transform> callback = null)
    {
        // A null or destroyed EnvironmentObject converts to false, so the flight falls back to a
        // plain throw with no target.
        _followTarget = eo ? FollowTarget(eo, callback) : FollowTargetSimple(callback);
        StartCoroutine(_followTarget);
    }

    private IEnumerator FollowTarget(EnvironmentObject eo, System.Action<EnvironmentObject, Transform> callback)
    {
        Transform targetTrans = eo.transform;

        trailRenderer.enabled = true;
        startPos = transform.position;
        virtPos = startPos;
        curDistance = Mathf.Infinity;

        // The homing loop ends once within 1 unit of the target, and virtPos advances launchForce
        // units per second.
        while (curDistance > 1)
        {
            // Recomputed every frame from the fixed start to the target's current position, so the
            // arc rescales if the target moves.
            startDistance = Vector3.Distance(startPos, targetTrans.position);
            virtPos = Vector3.MoveTowards(virtPos, targetTrans.position, Time.deltaTime * launchForce);
            curDistance = Vector3.Distance(virtPos, targetTrans.position);
            // Arc height is FollowHeight * sin(PI * progress): at the start the ratio is 1 and the
            // height is 0, at halfway the ratio is 0.5 and sin(PI/2)=1 gives the full height, and
            // near arrival the height falls back toward 0.
            actPos = virtPos + Vector3.up * FollowHeight * Mathf.Sin(Mathf.PI * (1 - curDistance / startDistance));
            // LookRotation points forward along the motion, and the extra 90 degrees about local X
            // turns the arrow's up axis onto that direction, the same axis that FollowTargetSimple
            // throws along.
            transform.rotation = Quaternion.LookRotation(actPos - transform.position) * Quaternion.Euler(90, 0, 0);
            transform.position = actPos;
            yield return null;
        }
        if (callback != null)
        {
            callback(eo, transform);
        }
        trailRenderer.enabled = false;
        // Parenting makes the arrow stick to the target and move with it until the pool takes it
        // back.
        transform.parent = targetTrans;
        Debug.Log("[ArrowScript]" + targetTrans.name);
        AutoSingletonMonoBehaviour<SmartPool>.Instance.Despawn(gameObject, 3);
        // Stops and clears its own handle so that _followTarget no longer refers to a finished
        // coroutine.
        StopCoroutine(_followTarget);
        _followTarget = null;

    }

    /// <summary>
    /// The gravity value is stored in _Mass, which Throw multiplies with Physics.gravity.
    /// </summary>
    public void Initialize(float speed,float gravity)
    {
        launchForce = speed;
        _Mass = gravity;
    }

    private IEnumerator FollowTargetSimple(System.Action<EnvironmentObject, Transform> callback)
    {
        // Throws along the arrow's up axis with the default arguments: all layers, a 5 second
        // timeout, triggers ignored. The callback runs after either a hit or a timeout, always
        // with a null EnvironmentObject.
        yield return Throw(transform.up);
        if (callback != null) callback(null, transform);
    }

    public IEnumerator _throw;

    /// <summary>
    /// Stops any throw still running so that only one coroutine moves the arrow.
    /// QueryTriggerInteraction.Collide lets trigger colliders count as hits.
    /// </summary>
    public void StartThrow(Vector3 direction, int layer, System.Action<Transform> callback)
    {
        if (_throw != null)
        {

            StopCoroutine(_throw);
            _throw = null;
        }
        _throw = Throw(direction, 5, layer, callback, QueryTriggerInteraction.Collide);
        StartCoroutine(_throw);
    }

    public void TrailSetActive(bool state)
    {
        if (trailRenderer)
            trailRenderer.enabled = state;
    }

    /// <summary>
    /// With no positions, or null, the line is hidden; otherwise it draws one vertex per position,
    /// in the order given.
    /// </summary>
    public void LineSetActive(params Vector3[] position)
    {
        if (_lineRenderer)
        {
            if (position == null || position.Length == 0)
            {
                _lineRenderer.enabled = false;
                return;
            }
            _lineRenderer.enabled = true;
            _lineRenderer.positionCount = position.Length;
            _lineRenderer.SetPositions(position);
        }
    }
    private IEnumerator Throw(Vector3 direction, float timeOut = 5, int layer = -1, System.Action<Transform> callback = null, QueryTriggerInteraction triggerInteraction = QueryTriggerInteraction.Ignore)
    {
        TrailSetActive(true);
    
        // Initial velocity; direction is not normalized, so its length scales the speed.
        Vector3 move = direction * launchForce;

        var _startTime = Time.time;

        Debug.DrawRay(transform.position, move * move.magnitude, Color.red, 1);

        RaycastHit _hit;

        // Casts along the current velocity only as far as one frame's travel, for example 10 *
        // 0.02 = 0.2 units, so a hit is found before the arrow steps through it.
        while (!Physics.Raycast(transform.position, move, out _hit, move.magnitude * Time.deltaTime, layer, triggerInteraction))
        {
            yield return null;
            Debug.DrawRay(transform.position, move * move.magnitude, Color.red);

            // Velocity is updated before position. With _Mass 0.15 and gravity of 9.81 down, the
            // arrow gains about 1.47 units per second of downward speed each second.
            move += Physics.gravity * _Mass * Time.deltaTime;
            transform.position += move * Time.deltaTime;
            transform.rotation = Quaternion.LookRotation(move);

            // The timeout counts from the start of the throw. On expiry the callback gets null in
            // place of a hit transform.
            if (Time.time - _startTime > timeOut)
            {
                Debug.Log("Throw End By Time Out");
                if (callback != null) callback(null);
                TrailSetActive(false);
                yield break;
            }
        }
        // Gets the Transform of the collider that the ray hit.
        if (callback != null) callback(_hit.transform);
        TrailSetActive(false);
    }


}
