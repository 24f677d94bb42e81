/*
 * Scripted player rig. On each IK pass it takes hand and head weights from animator parameters and
 * aims the hands at target transforms. When control is allowed, it turns camTrans from touch or
 * mouse axes within limits. LateUpdate eases cameraTrans toward the active camera point, and also
 * toward its rotation when control isn't allowed. Coroutines open a lid by turning boxTrans about
 * its local X axis. OpenChestFull hands the IK weights from the animator to script values that
 * fade to zero.
 */
using CnControls;
using System.Collections;
using UnityEngine;

public class Player_Scr : MonoBehaviour
{
    public enum AnimatorStateType { Up, Down }

    public enum CameraPointType { TPS = 0, FPS = 1, TwoLegs = 2 }

    public Animator anim;
    public Transform RHTarget;
    public Transform LHTarget;
    public Transform LookTarget;
    public Transform boxTrans;
    public Transform cameraTrans;
    public Transform[] camDots;
    private Transform camAct;
    private float _LHWeight;
    private float _RHWeight;
    private bool _isAllowControl;
    [SerializeField] private GameObject _chest;

    private float camSpeed = 4;
    private bool _IKRHActive = true;
    private bool _IKLHActive = true;

    private float handWeight;
    private float headWeight;

    [RangeAttribute(0, 50)] public float sens = 3;

    [RangeAttribute(-90, 90)] public float minLimit = -10;

    [RangeAttribute(-90, 90)] public float maxLimit = 80;

    public Transform camTrans;
    public Transform targetTrans;
    public Vector3 offset;
    [SerializeField] private float _minY;
    [SerializeField] private float _maxY;

    Vector3 newRot;
    IEnumerator crawling;

    private void Start()
    {
        // Begins at point 0, which CameraPointType names TPS.
        camAct = camDots[0];
        cameraTrans.SetParent(camDots[0]);
        crawling = Crawling();
    }

    void OnAnimatorIK()
    {
        handWeight = anim.GetFloat("WeightHands");
        headWeight = anim.GetFloat("WeightHead");

        // Overall weight from the animator, then body 0.6, head 0.8, eyes 1 and clamp 0.
        anim.SetLookAtWeight(headWeight, .6f, .8f, 1, 0);
        anim.SetLookAtPosition(LookTarget.position);

        // While a hand's flag is on it follows the animator weight; once OpenChestFull clears the
        // flag, the script weight that fades toward zero is used instead.
        if (_IKRHActive)
            SetIK(AvatarIKGoal.RightHand, handWeight, RHTarget);
        else
            SetIK(AvatarIKGoal.RightHand, _RHWeight, RHTarget);


        if (_IKLHActive)
            SetIK(AvatarIKGoal.LeftHand, handWeight, LHTarget);
        else
            SetIK(AvatarIKGoal.LeftHand, _LHWeight, LHTarget);

        if (_isAllowControl)
            RotateHead();
    }

    /// <summary>
    /// Position and rotation share one weight, so a hand is either fully placed or released on
    /// both.
    /// </summary>
    void SetIK(AvatarIKGoal goal, float weight, Transform target)
    {
        anim.SetIKPositionWeight(goal, weight);
        anim.SetIKPosition(goal, target.position);
        anim.SetIKRotationWeight(goal, weight);
        anim.SetIKRotation(goal, target.rotation);
    }

    void RotateHead()
    {
        // Pitch builds up in newRot.x, scaled by sens and frame time, and is clamped to
        // minLimit..maxLimit, which is -10..80 by default.
        newRot.x -= CnInputManager.GetAxis("MouseTouchY") * sens * Time.deltaTime;
        newRot.x = Mathf.Clamp(newRot.x, minLimit, maxLimit);

        // Yaw is rebuilt each pass from the camera's current yaw plus input. Values above 180
        // are taken as negative, so 350 becomes -10 before clamping to _minY.._maxY. Roll
        // stays 0 because newRot.z is never set.
        newRot.y = camTrans.eulerAngles.y + CnInputManager.GetAxis("MouseTouchX") * sens * Time.deltaTime;

        if (newRot.y > 180)
            newRot.y -= 360;
        newRot.y = Mathf.Clamp(newRot.y, _minY, _maxY);

        camTrans.eulerAngles = newRot;
    }

    void LateUpdate()
    {
        // Closes a fraction deltaTime*camSpeed of the remaining gap each frame; at 60 fps and
        // speed 4 that is about 6.7 percent, so the result depends on frame rate.
        cameraTrans.position = Vector3.Lerp(cameraTrans.position, camAct.position, Time.deltaTime * camSpeed);

        if (!_isAllowControl)
            cameraTrans.rotation = Quaternion.Lerp(cameraTrans.rotation, camAct.rotation, Time.deltaTime * camSpeed);
    }

    IEnumerator Crawling()
    {
        // Reads the vertical axis only once, when the coroutine starts.
        anim.SetFloat("Vert", Mathf.Clamp(CnInputManager.GetAxis("Vertical") * sens * Time.deltaTime, 0, 1));

        yield return new WaitForSeconds(5);

        anim.SetTrigger("Up");

        yield return new WaitForSeconds(5);

        // After ten seconds the camera switches to point 1, which CameraPointType names FPS.
        camAct = camDots[1];
        cameraTrans.SetParent(camDots[1]);
        anim.SetTrigger("Up");

        yield return new WaitForSeconds(5);

        camSpeed = 10;
        anim.SetTrigger("Up");

        yield return new WaitForSeconds(5);

        float newX = 0;
        // At 10 degrees a second the lid reaches -15 degrees in about 1.5 seconds.
        while (newX > -15)
        {
            yield return null;
            newX -= Time.deltaTime * 10;
            boxTrans.localEulerAngles = Vector3.right * newX;
        }
    }

    public void Move(float value)
    {
        anim.SetFloat("Vert", value);
    }

    public void SetTrigger(AnimatorStateType state)
    {
        anim.SetTrigger(state.ToString());
    }

    public void SetCameraPoint(CameraPointType pointType)
    {
        // The enum value is the index into camDots, so TwoLegs needs at least three points.
        camAct = camDots[(int)pointType];
        cameraTrans.SetParent(camDots[(int)pointType]);
    }

    public float GetDistanceToChest()
    {
        // Distance from the animator's object to the chest, in world units.
        return (anim.transform.position - _chest.transform.position).magnitude;
    }

    public void SetCameraSpeed(float speed)
    {
        camSpeed = speed;
    }

    public void SetRHIKState(bool isActive)
    {
        _IKRHActive = isActive;
    }

    /// <summary>
    /// Runs only through StartCoroutine; at 15 degrees a second it reaches -15 degrees in about one
    /// second.
    /// </summary>
    public IEnumerator OpenChest()
    {

        float newX = 0;
        while (newX > -15)
        {
            yield return null;
            newX -= Time.deltaTime * 15;
            boxTrans.localEulerAngles = Vector3.right * newX;
        }
    }

    public IEnumerator OpenChestFull()
    {
        float newX = 0;
        float smoothRate = 25;
        while (newX > -180)
        {
            yield return null;
            newX -= Time.deltaTime * smoothRate;
            // Past -25 degrees, and only on the first pass with both flags on, both hands move to
            // script weights starting at 1. From then on those weights ease toward 0 and the lid
            // speeds up from 25 to 150 degrees a second. The full 180 degrees therefore take about
            // 1 plus 1.03 seconds.
            if(newX < -25)
            {
                if (_IKLHActive && _IKRHActive)
                {
                    _IKLHActive = false;
                    _IKRHActive = false;
                    _RHWeight = 1;
                    _LHWeight = 1;
                }
                _LHWeight = Mathf.Lerp(_LHWeight, 0,  Time.deltaTime * 10);
                _RHWeight = Mathf.Lerp(_RHWeight, 0, Time.deltaTime * 10); 
                smoothRate = 150;
            }
            boxTrans.localEulerAngles = Vector3.right * newX;
        }
    }
}
