/*
 * Keeps track of the current boat and makes the pointer follow it. It reacts to boat activation
 * events, and it subscribes to them only while this component is enabled.
 */
using UnityEngine;

public class BoatManager : SingletonMonoBehaviour<BoatManager>
{
    public BoatController BoatController;

    public FollowTarget _PointerRoot;

    private void Awake()
    {
        if (_PointerRoot)
            _PointerRoot.gameObject.SetActive(true);

        SetActive(null, false);
    }

    private void OnEnable()
    {
        BoatController.OnSetActive += SetActive;
    }

    private void OnDisable()
    {
        BoatController.OnSetActive -= SetActive;
    }

    /// <summary>
    /// On activation, the first boat to report becomes BoatController and stays until it
    /// deactivates. The pointer still retargets to whichever boat reported last. On deactivation,
    /// BoatController is cleared only when the reporting boat is that same one.
    /// </summary>
    public void SetActive(BoatController bc, bool state)
    {
        if (state)
        {
            if (BoatController == null)
                BoatController = bc;

            if (_PointerRoot)
            {
                _PointerRoot.gameObject.SetActive(true);
                _PointerRoot.TargetTransform = bc.transform;
            }
        }
        else
        {
            if (bc == BoatController)
                BoatController = null;

        }

    }

}
