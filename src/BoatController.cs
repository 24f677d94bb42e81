/*
 * Drives a boat the player can board. Each frame, Update settles the hull toward height zero,
 * decays its speed and pushes the Rigidbody. DetectColliders then decides whether the player is
 * close enough to count as aboard. A screen tap, routed through Init, adds a push along or against
 * the boat's heading and sets the yaw to steer toward. Occupancy is broadcast through OnSetActive
 * and mirrored on the NavMeshAgent. Use places the player on the deck and loads the global map
 * scene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.UI;
using GALMEZA.Game.Interact;
using GALMEZA.Game.Person;
using GALMEZA.Reusable;
using GALMEZA.Reusable.SceneLoader;
using UnityEngine;
using UnityEngine.AI;

[RequireComponent(typeof(Rigidbody))]
public class BoatController : InteractableBase
{
    Rigidbody _rigidbody;
    [SerializeField] BoxCollider _boxCollider;
    Quaternion _targetRotation;
    /// <summary>
    /// Signed speed: a positive value moves along transform.forward and a negative one moves
    /// backward; each tap adds PushPower and Update shrinks it toward zero.
    /// </summary>
    float _currentSpeed;
    const float ROTATION_FACTOR = 0.3f;
    /// <summary>
    /// Position saved after this frame's movement; Move and Sync subtract it from the current
    /// position to get the displacement that carries riders along.
    /// </summary>
    Vector3 _lastFramePosition;
    public int syncTimes = 0;

    public const int SyncTimes = 3;


    [Header("AutoPath"), SerializeField]
    public NavMeshAgent _agent;
    [Space(10)]
    public RangedFloatValue _durability = new RangedFloatValue(0, 100, 100);
    public float PushPower = 5f;
    [Range(0.0f, 1f)]
    public float BrakingFactor = 1f;
    [Range(0.0f, 1f)]
    public float AngularFactor = 0.3f;

    /// <summary>
    /// Transforms counted as aboard. CanInteract is true only while this holds no non-null entry,
    /// and Init accepts taps only while the player is listed here.
    /// </summary>
    [SerializeField] List<Transform> _nearTransforms = new List<Transform>();
    [SerializeField] Transform[] _nearTransformsDirty = new Transform[1];
    Collider[] _nearColliders = new Collider[3];
    public int LayerToCast = 30;

    /// <summary>
    /// The quaternion (0,1,0,0) is a 180 degree turn about Y, used to flip a heading when the boat
    /// is pushed backward.
    /// </summary>
    public static readonly Quaternion BackQuaternion = new Quaternion(0, 1, 0, 0);

    [SerializeField] Transform[] _syncTransforms = new Transform[0];

    [SerializeField] int navLayerShift = 3;

    public override bool CanInteract
    {
        get { return _nearTransforms.Count(x => x != null) <= 0; }
    }

    public override IconPath IconName { get { return IconPath.BoatIcon; } }

    public static event Action<BoatController, bool> OnSetActive;

    public override void Use()
    {
        SingletonMonoBehaviour<PersonInput>.Instance.transform.position = transform.position + transform.up * _boxCollider.size.y;
        SingletonMonoBehaviour<TipsController>.Instance.SetTip("Tap the screen to move.", false);
        StartCoroutine(SceneLoader.Loading("GlobalMap", () => { GameUIManager.Instance.SetActiveController(ControllerNames.GlobalMapController); }));
    }

    public Rigidbody BoatRigidbody
    {
        get
        {
            if (!_rigidbody)
            {
                _rigidbody = GetComponent<Rigidbody>();
            }
            return _rigidbody;
        }
    }

    private void OnEnable()
    {
        UserControl.OnClicked += Init;
    }

    private void OnDisable()
    {
        UserControl.OnClicked -= Init;
    }

    void Init( Vector3 screenPosition )
    {
        if( !_nearTransforms.Contains( SingletonMonoBehaviour<PersonInput>.Instance.transform ) )
        {
            return;
        }
        Debug.Log( "[BOAT INIT]" );
        // Example: with speed 0 and the player facing the way the bow points, PushPower 5 gives
        // speed 5; facing away gives -5, and repeated taps stack.
        _currentSpeed += PushPower * DetectDirection( SingletonMonoBehaviour<PersonInput>.Instance.transform );
        // When backing up, the player's heading is turned 180 degrees so the stern, which leads
        // the motion, ends up pointing where the player faces.
        _targetRotation = _currentSpeed > 0 ? SingletonMonoBehaviour<PersonInput>.Instance._controller._targetManager._targetRoot.rotation : SingletonMonoBehaviour<PersonInput>.Instance._controller._targetManager._targetRoot.rotation * BackQuaternion;
        _targetRotation = Quaternion.Euler( 0, _targetRotation.eulerAngles.y, 0 );
    }

    private float DetectDirection(Transform moverTransform)
    {
        // For unit vectors, |a+b|^2 - |a-b|^2 equals four times their dot product, so the result
        // is +1 when the mover faces within 90 degrees of the bow and -1 otherwise. Mathf.Sign
        // returns 1 for an exact zero.
        var dirAngle1 = (moverTransform.forward - transform.forward).sqrMagnitude;
        var dirAngle2 = (moverTransform.forward + transform.forward).sqrMagnitude;
        return Mathf.Sign(dirAngle2 - dirAngle1);
    }

    private void DetectColliders()
    {
        float magnitude = ((SingletonMonoBehaviour<PersonInput>.Instance.transform.position) - (transform.position + transform.up * _boxCollider.size.y)).magnitude;
        if( magnitude < 2 )
        {
            _nearTransformsDirty[0] = SingletonMonoBehaviour<PersonInput>.Instance.transform;
        }
        else
        {
            _nearTransformsDirty[0] = null;
        }

        int i = 0;
        // The index advances only when an entry is kept, because Remove shifts the later items
        // down into slot i; dropped riders are unparented from the boat.
        while( i < _nearTransforms.Count )
        {
            Transform t = _nearTransforms[i];
            if( _nearTransformsDirty.Contains( t ) )
            {
                i++;
            }
            else
            {
                t.SetParent( null );
                _nearTransforms.Remove( t );
            }
        }
        // An entry already listed is parented to the boat so it rides along; a newly added one is
        // only parented on the next frame's pass.
        foreach( var t in _nearTransformsDirty )
        {
            if( t == null )
            {
                continue;
            }
            if( _nearTransforms.Contains( t ) )
            {
                t.SetParent( transform );
            }
            else
            {
                _nearTransforms.Add( t );
            }
        }
        if( OnSetActive != null )
        {
            OnSetActive(this, !CanInteract );
        }
        SetActiveAgent( !CanInteract );
    }

    private void Update()
    {
        transform.position -= Vector3.up * transform.position.y * Time.deltaTime;
        // Lerp toward zero scales speed by (1 - deltaTime), so 5 becomes 4.9 at deltaTime 0.02.
        // Below 0.03 in magnitude, no more force is applied.
        _currentSpeed = Mathf.Lerp( _currentSpeed, 0, Time.deltaTime );
        if( Mathf.Abs( _currentSpeed ) > 0.03f )
        {
            RigidbodyMove();
        }
        _lastFramePosition = transform.position;

        DetectColliders();
    }

    private void Move( Transform moverTransform )
    {
        moverTransform.SetParent( transform );
        var dir = ( transform.position - _lastFramePosition );
        transform.rotation = Quaternion.Lerp( transform.rotation, _targetRotation, Time.deltaTime * Mathf.Abs( _currentSpeed ) * ROTATION_FACTOR );
        if( _nearTransforms.Contains( SingletonMonoBehaviour<PersonInput>.Instance.transform ) )
        {
            moverTransform.position += dir;
        }
        BoatRigidbody.MovePosition( transform.position + transform.forward * Time.deltaTime * _currentSpeed * BrakingFactor );
    }

    private void RigidbodyMove()
    {
        SetActiveAgent(false);
        // The turn fraction grows with speed: speed 5, deltaTime 0.02 and ROTATION_FACTOR 0.3 give
        // 0.03 of the remaining angle per frame.
        transform.rotation = Quaternion.Lerp( transform.rotation, _targetRotation, Time.deltaTime * Mathf.Abs( _currentSpeed ) * ROTATION_FACTOR );
        BoatRigidbody.AddForce( transform.forward * Time.deltaTime * _currentSpeed * BrakingFactor, ForceMode.VelocityChange );
    }

    public void NavMeshMove(Vector3 velocity)
    {
        SetActiveAgent(true);
        BoatRigidbody.AddForce( velocity * Time.deltaTime, ForceMode.VelocityChange );
    }

    public void Sync()
    {
        Debug.Log( "_syncTransforms: " + _syncTransforms.Length);
        foreach( var t in _syncTransforms )
        {
            var parent = t.parent;
            t.SetParent( transform );
            var dir = ( transform.position - _lastFramePosition );
            transform.rotation = Quaternion.Lerp( transform.rotation, _targetRotation, Time.deltaTime * Mathf.Abs( _currentSpeed ) * ROTATION_FACTOR );
            t.SetParent( parent );
            if( _nearTransforms.Contains( SingletonMonoBehaviour<PersonInput>.Instance.transform ) )
            {
                t.position += dir;
            }
        }
        // With nobody aboard, the counter rises from 0 to 3 over three calls. The fourth such call
        // replaces the list with a copy of the empty _nearTransforms and resets the counter. Any
        // call with riders resets it.
        if( _nearTransforms.Count == 0 )
        {
            if( syncTimes < SyncTimes )
            {
                syncTimes++;
            }
            else
            {
                _syncTransforms = _nearTransforms.ToArray();
                syncTimes = 0;
            }
        }
        else
        syncTimes = 0;
        Debug.Log( syncTimes + " _syncTransforms Past: " + _syncTransforms.Length);
    }

    private void OnDrawGizmos()
    {
        // DrawWireCube takes the full size, so the gizmo is half the collider's size, raised by a
        // tenth of its height.
        Gizmos.DrawWireCube( transform.position + _boxCollider.center + transform.up * _boxCollider.size.y / 10, _boxCollider.size / 2 );
    }

    public bool SamplePosition(Vector3 targetPosition, out Vector3 position)
    {
        NavMeshHit navHit;
        if( NavMesh.SamplePosition( targetPosition, out navHit, 10000, 1 << navLayerShift ) )
        {
            position = navHit.position;
            return true;
        }
        Debug.LogError( "[BoatController] Sample Position Not Found" );
        position = Vector3.zero;
        return false;
    }

    public void SetActiveAgent(bool state)
    {
        // ResetPath needs an agent placed on a NavMesh, so the path is cleared only in that case
        // before disabling.
        if (!state && _agent.isOnNavMesh)
        {
            _agent.ResetPath();
        }
        _agent.enabled = state;
    }
}
