/*
 * Moves the player's boat along a NavMesh path toward an island and keeps the trip state.
 * Initialize pulls the target back from the island and snaps it to the NavMesh. It sets the agent
 * destination and starts a coroutine that waits for path calculation. The coroutine then records a
 * PathData, saves it as XML under a fixed key and activates the time and visual controllers. When
 * PathTimeController raises OnTimeFinished, Finish deletes the saved key, clears Data and
 * deactivates both controllers. Analytics events mark the start and the end of a trip.
 */
using System.Collections;
using System.Linq.Expressions;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.AI;
using GALMEZA.Game.GlobalMap;
using static GALMEZA.Patterns.Base;

namespace GALMEZA.Game.GlobalMap
{
    public class PathManager : SingletonMonoBehaviour<PathManager>
    {
        public PathTimeController _timeContoller;
        public PathVisualController _visualContoller;

        public Vector3 offset = Vector3.one;

        public PathData Data;
        private const string PAT_MANAGER_KEY = "PATH_MANAGER";

        void OnEnable() {            
            // Paired with the removal in OnDisable, so the static event drops this handler while
            // the component is disabled.
            PathTimeController.OnTimeFinished += Finish;
        }
        void OnDisable() {
            PathTimeController.OnTimeFinished -= Finish;
        }
        public void Initialize(Vector3 start, Vector3 end, bool passive, IslandInfo info)
        {
            if (!SingletonMonoBehaviour<BoatManager>.Instance.BoatController)
            {
                Debug.LogError("!BoatManager.Instance BoatController");
                return;
            }
            Debug.Log("[PathManager] Initialize;");

            // Brings the target to the boat's height so the pull-back below runs horizontally.
            end.y = start.y;
            // Pulls the target back toward the start by (size.x + size.y) / 10. With the default
            // size (200, 0, 200) that is 20 units short of the island.
            end += (start - end).normalized * (info.size.x + info.size.y) / 10f ;
            
            NavMeshAgent boat = SingletonMonoBehaviour<BoatManager>.Instance.BoatController._agent;
            // Clears any previous route before the new destination is set.
            boat.ResetPath();

            Vector3 navMeshPosition;
            // If no NavMesh point is found, the method logs and returns, leaving Data and the
            // controllers unchanged.
            bool haveMapping = SingletonMonoBehaviour<BoatManager>.Instance.BoatController.SamplePosition(end, out navMeshPosition);
            
            if (haveMapping) {
                // When SetDestination returns false, no coroutine starts and nothing is logged.
                bool haveDestination = boat.SetDestination(navMeshPosition);

                if (haveDestination) {
                    // Stops an earlier wait so that only the latest request writes Data and
                    // activates the controllers.
                    if (_init != null) StopCoroutine(_init);
                    _init = WaitForPathPending(passive, info);
                    StartCoroutine(_init);
                }

            } else {
                Debug.LogError("Cant Find Path To: " + end);
                return;
            }
        }
        public void Update()
        {
            // Passing a null agent deactivates both controllers, but they still receive
            // UpdateController on every frame.
            if (!SingletonMonoBehaviour<BoatManager>.Instance.BoatController) {
                SetActive(null);
            }
            _visualContoller.UpdateController();
            _timeContoller.UpdateController();
        }
        public void SetActive(NavMeshAgent agent)
        {
            _timeContoller.SetActive(agent);
            _visualContoller.SetActive(agent);
        }
        void Finish()
        {
            Debug.Log("[PathManager] -> Finish!");
            // Kept before Data is cleared so that the analytics call can still read the
            // destination.
            PathData finished = Data;
            Delete(); Data = null;
            SetActive(null);
            // Destination is skipped by XML serialization, so a PathData that came from Load has
            // no destination and sends no finish event.
            if (finished != null && finished.Destination != null && finished.Destination.IslandDatas.Length > 0) {
                
            GoogleAnalyticsService.SendEvent("Game", "MapTravelFinish", "To: " + finished.Destination.IslandDatas[0].DisplayName, 0);
            }
        }
        /// <summary>
        /// Holds the running wait coroutine so that a new Initialize can stop it.
        /// </summary>
        private IEnumerator _init;
        IEnumerator WaitForPathPending(bool passive, IslandInfo info)
        {
            // wait Mapping...
            while (SingletonMonoBehaviour<BoatManager>.Instance.BoatController._agent.pathPending) {
                Debug.Log("[PathManager] -> PathPending...");
                yield return null;
            }

            Data = new PathData() {
                Passive = passive,
                Destination = info,
                Path = SingletonMonoBehaviour<BoatManager>.Instance.BoatController._agent.path.corners
            };
            // The trip is saved before the controllers are activated.
            Save();

            Debug.Log("[PathManager] -> SetActive.");
            _timeContoller.SetActive(SingletonMonoBehaviour<BoatManager>.Instance.BoatController._agent);
            _visualContoller.SetActive(SingletonMonoBehaviour<BoatManager>.Instance.BoatController._agent);
            
            // The start event is sent only when the island has at least one record, and it uses
            // the first record's DisplayName.
            if (info.IslandDatas.Length > 0) {
            GoogleAnalyticsService.SendEvent("Game", "MapTravelStart", "To: " + info.IslandDatas[0].DisplayName, 0);
            }
        }
        void Save()
        {
            string xml_string = XmlSerial.GetXML(Data);
            Debug.Log(xml_string);
            GALMEZA.Game.SaveLoadModule.SaveController.WriteKey(PAT_MANAGER_KEY, 
                                                           xml_string, 
                                                           GALMEZA.Game.SaveLoadModule.SaveController.GlobalSaveId);
        }
        PathData Load()
        {
            string xml_string = GALMEZA.Game.SaveLoadModule.SaveController.GetKey<string>(PAT_MANAGER_KEY, 
                                                                                     GALMEZA.Game.SaveLoadModule.SaveController.GlobalSaveId);
            return XmlSerial.GetObjectFromXML<PathData>(xml_string);
        }
        void Delete() {
            GALMEZA.Game.SaveLoadModule.SaveController.DeleteKey(PAT_MANAGER_KEY,
                                                            GALMEZA.Game.SaveLoadModule.SaveController.GlobalSaveId);
        }
        void OnApplicationPause(bool state) {
            // A false argument means the application is resuming.
            if (!state) Unpause();
        }
        void Unpause() {

            // The saved path is read only when no Data is in memory. An existing Data takes
            // priority over the saved one.
            if (Data == null) Data = Load();
            else return;

        }
        [ContextMenu("Nav mesh Move")]
        void NavMove() {
            // Editor context-menu helper that shifts the agent by offset.
            SingletonMonoBehaviour<BoatManager>.Instance.BoatController._agent.Move(offset);
        }
        [System.Serializable]
        public class PathData
        {
            public float RemainDistance;
            public bool Passive;
            public Vector3[] Path;
            /// <summary>
            /// XmlIgnore keeps this scene component reference out of the XML that Save writes.
            /// </summary>
            [System.Xml.Serialization.XmlIgnore]
            public IslandInfo Destination;
        }        
    }
}
