/*
 * Drives the overhead world-map camera. Touch drags pan a target point, the height value sets how
 * far the camera stands back along its view axis, and releasing a tap raycasts against map objects
 * to fill the island info panel. NeedPosition is the shared target: SetFocus writes its x and z,
 * SetHieght writes its y, and Update clamps it and eases the camera toward it. SetActive swaps
 * this camera with the first-person camera.
 */
using UnityEngine;
using GALMEZA.Reusable;
using GALMEZA.Patterns;
using GALMEZA.Game.Person;
using System;

namespace GALMEZA.Game.GlobalMap
{
    public class GlobalMapController : SingletonMonoBehaviour<GlobalMapController>
    {
        public Transform CameraTransform;
        public Transform PointerTransform;
        new public Camera camera;
        public GlobalMapUIController UiController;
        public InfoPanelUIController infoPanel;

        public RangedFloatValue Hieght = new RangedFloatValue(200, 1800, 1800);

        public float Speed = 10;
        public string Horizontal = "Screen Touch X";
        public string Vertical = "Screen Touch Y";

        public Vector3 ClampRoot = new Vector3(100, 0, 100);
        public Vector3 ClampSize = new Vector3(2800, 10000, 1800);

        Vector3 NeedPosition = new Vector3(1150, 1400, 700);

        // Use this for initialization
        void Start()
        {
            // The map starts hidden, so the first-person camera stays in use until SetActive(true)
            // is called.
            SetActive(false);
        }

        void OnEnable()
        {
            Hieght.OnValueChange += SetHieght;
            // Subscribing before this assignment means that, if the assignment raises
            // OnValueChange, SetHieght copies the new height into NeedPosition.y.
            Hieght.Percents = 1;
        }

        void OnDisable()
        {
            Hieght.OnValueChange -= SetHieght;
        }

        public void SetActive(bool state)
        {
            Debug.Log("[GlobalMap] SetActive " + state);

            camera.gameObject.SetActive(state);

            // The first-person camera is toggled opposite to the map camera, but only when a
            // PersonInput instance with a controller exists.
            if (SingletonMonoBehaviour<PersonInput>.HasInstance && SingletonMonoBehaviour<PersonInput>.Instance._controller)
                SingletonMonoBehaviour<PersonInput>.Instance._controller._firstPersonCamera._cameraTransform.gameObject.SetActive(!state);

            if (OnGlobalMapSetActive != null)
                OnGlobalMapSetActive(state);
        }

        public static event Action<bool> OnGlobalMapSetActive;

        public void CastRange(Vector3 position)
        {
            Ray ray = camera.ScreenPointToRay(position);

            Debug.Log("CastRange " + ray.origin);

            Debug.DrawRay(ray.origin, ray.direction * 100000, Color.white, 1f);


            RaycastHit hit;

            // The mask 1 << GlobalMap limits hits to that single layer, up to 100000 units away; a
            // miss passes null, which hides the info panel.
            if (Physics.Raycast(ray, out hit, 100000, 1 << (int)Layers.PhysicLayers.GlobalMap))
            {

                Debug.Log("Raycasted " + hit.transform.gameObject);

                Transform hitTransform = hit.transform;

                IslandInfo mapicon = hitTransform.GetComponentInParent<IslandInfo>() ?? hitTransform.GetComponent<IslandInfo>();

                infoPanel.SetInfo(mapicon);
            }
            else
            {
                infoPanel.SetInfo(null);
            }

        }

        public void SetFocus(Vector3 target)
        {
            NeedPosition.x = target.x;
            // Height (y) is left alone, so focusing keeps the current zoom.
            NeedPosition.z = target.z;
        }

        void SetHieght(float height)
        {
            NeedPosition.y = height;
        }

        public Vector3 PreviousPosition;
        public Vector3 PositionThreshold;
        // Update is called once per frame
        public void Update()
        {
            if (CnControls.CnInputManager.GetButtonUp("Map Screen Touch"))
            {
                CastRange(CnControls.CnInputManager.GetButtonPossition("Map Screen Touch"));
            }

            RenderSettings.fog = !camera.gameObject.activeSelf;



            // Pan speed grows with height. With Speed 10 and a full axis value, the target moves
            // 15 units per frame at Percents 1 (factor 1.5) or 5 at Percents 0 (factor 0.5),
            // opposite to the drag.
            NeedPosition += -CnControls.CnInputManager.GetAxis(Vertical) * Vector3.forward * Speed * (0.5f + Hieght.Percents);
            NeedPosition += -CnControls.CnInputManager.GetAxis(Horizontal) * Vector3.right * Speed * (0.5f + Hieght.Percents);

            NeedPosition = NeedPosition.Clamp(ClampRoot, ClampSize);

            // Scaling by (1,0,1) drops y, then the point backs off along the camera's forward by
            // NeedPosition.y. For example, target (1150,1400,700) with a straight-down camera
            // gives (1150,1400,700).
            var cameraPosition = Vector3.Scale(NeedPosition, Vector3.one - Vector3.up) + -CameraTransform.transform.forward * NeedPosition.y;
            // A factor of deltaTime*10 (about 0.17 at 60 fps) eases the camera toward the target
            // instead of snapping it there.
            CameraTransform.transform.position = Vector3.Lerp(CameraTransform.transform.position, cameraPosition, Time.deltaTime * 10);
        }
    }
}
