/*
 * Saves the game to per-slot binary files under the persistent data path. Placed build objects are
 * gathered in a dictionary keyed by id. SaveLocation writes the active ones with MatrixId zero
 * into the location file, and LoadLocation instantiates them from resources and hands each its
 * saved id. A static key-value buffer holds small values such as respawn times. GlobalSaveId picks
 * the files both stores use. Once the player starts, a coroutine saves at each SAVE_RATE interval.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;

namespace GALMEZA.Game.SaveLoadModule {
    public class SaveController : SingletonMonoBehaviour<SaveController> {
        public const string keysFileName = "SaveSlot";
        public const string resoursesPath = "BuildPrimitives/";
        public const string locationFileName = "Location";

        [SerializeField] public const float SAVE_RATE = 90;
        
        [SerializeField] public bool IsSessionSaved;
        public const string BACKUP_POSTFIX = "_Backup";
        /// <summary>
        /// Slot 99 is the default, and setting GlobalSaveId rebuilds both file stores for the new
        /// slot.
        /// </summary>
        private static int _globalSaveId = 99; //Global DEFAULT saveId slot
        /// <summary>
        /// It is built in the static initializer for the default slot, before any slot change.
        /// </summary>
        public static BinSaveToFile locationKeys = new BinSaveToFile(LoadPath + locationFileName + GlobalSaveId);
        static BinSaveToFile _savedKeys;

        public bool isDestroyOnSave = true;

        /// <summary>
        /// Keys become the saved handler ids, and Dictionary.Add throws if the same id is added
        /// twice.
        /// </summary>
        public Dictionary<int, BuildObject> objects = new Dictionary<int, BuildObject>();
        public String[] tirs = {"Cane", "Wooden", "Stone"};


        public void AddObject(BuildObject buildObject, int instanceId) {
            objects.Add(instanceId, buildObject);
        }


        public void SaveLocation(int saveID) {
            Hashtable objHash = new Hashtable();
            foreach (KeyValuePair<int, BuildObject> entry in objects) {
                // Inactive or destroyed entries are skipped, and so are those with a nonzero
                // MatrixId. The name is cut at the first '(', so 'Wall(Clone)' is stored as
                // 'Wall'.
                if (entry.Value != null && entry.Value.gameObject.activeSelf) {
                    if (entry.Value.MatrixId == 0)
                        objHash.Add(entry.Key, new SerialObject(entry.Value.gameObject, entry.Value.name.Split('(')[0]));
                }
            }

            // When this is on, every non-null entry is despawned, including those that were not
            // written.
            if (isDestroyOnSave) {
                foreach (KeyValuePair<int, BuildObject> entry in objects) {
                    if (entry.Value != null) SmartPool.Instance.Despawn(entry.Value.gameObject);
                }
            }

            // The file written is the one for the current GlobalSaveId.
            locationKeys.WriteAll(objHash);
            
            Debug.Log(objHash.Count+"[SaveController] ->SaveLocation Path : " + LoadPath + locationFileName + saveID);
        }


        //loading from existing file
        public void LoadLocation() {
            objects.Clear();
            var loc = locationKeys.Load() as Hashtable;
            if (loc == null) {
                Debug.LogError("[SaveController] -> Existing hash not found;");
                return;
            }

            GameObject spawn = null;
            foreach (DictionaryEntry pair in loc) {
                // Each key is the id saved for that object. It goes to the first IInstanceSave
                // found on the spawned object or its children before Place runs, so keys built
                // from it match the ones written earlier.
                SerialObject saved = (SerialObject) loc[pair.Key];

                // The resource path is the fixed folder plus a subpath looked up by object name.
                spawn = Instantiate(Resources.Load(resoursesPath + DataBaseManager.GetResourcesPath(saved.ObjectName)) as GameObject);
                spawn.transform.position = saved.Position;
                spawn.transform.rotation = saved.Rotation;
                spawn.name = saved.ObjectName;

                IInstanceSave instanceSaveable = spawn.GetComponent<IInstanceSave>();
                if (instanceSaveable == null) instanceSaveable = spawn.GetComponentInChildren<IInstanceSave>();
                if (instanceSaveable!=null) {instanceSaveable.HandlerId = (int)pair.Key;}

                BuildObject buildObject = spawn.GetComponent<BuildObject>();
                if (buildObject != null) buildObject.Place(instanceSaveable, true);
            }
        }
        
        public static string LoadPath {
            get { return Application.persistentDataPath + "/"; }
        }


        public static event Action<int> OnSave;
        public static event Action<int> OnLoad;

        public static string GetPath() {
            return LoadPath;
        }

        void OnEnable() {
            PlayerStats.OnPlayerStart+= OnPlayerStart;
        }

        void OnDisable() {
            PlayerStats.OnPlayerStart -= OnPlayerStart;
        }

        void OnApplicationPause(bool state) {
            // A pause triggers a save only after at least one timed save has happened this
            // session.
            if (state && IsSessionSaved) {
                SaveAll(GlobalSaveId);
            }
        }

         

        void OnPlayerStart() { 
            StartCoroutine(SaveEnumerator(SAVE_RATE));
            // The timed save starts for new games too; only a continued game loads existing data.
            if (!GlobalGameManager.IsNewGame) {
                LoadAll();
            }
        }
        
        IEnumerator SaveEnumerator(float waitTime) {
            // It waits one frame, then saves every waitTime seconds for as long as the coroutine
            // runs.
            yield return null;
            while (true) {
                yield return new WaitForSeconds(waitTime);
                SaveAll(GlobalSaveId);
                IsSessionSaved = true;
            }
        }
        // Must Be Called AFTER Scene Loading/Entirely Loaded in order to initialize all saveHandlers via OnLoad
        public void LoadAll() {
            //Always first Load events for objects to assing id (IInstanceSave)
            if (OnLoad!=null) OnLoad(GlobalSaveId);
            LoadLocation();
        }

        public static event Action levelLoaded;

        public void SaveAll(int saveID) {
            //Matrix and Buildings
            SaveLocation(saveID);
            // Location is saved before OnSave listeners write their keys, and the database
            // connection is closed around the cloud save and then reopened.
            if (OnSave != null) OnSave(saveID);
            DataBaseManager.GameDataBase.CloseConnection();

            CloudSavesLoader.Instance.Save(saveID);

            DataBaseManager.GameDataBase.CreateConnection();
        }

        #region KeyValueBuffer

        public static BinSaveToFile SavedKeys {
            get {
                // It is created lazily for the current slot if nothing has set it yet.
                if (_savedKeys == null) {
                    _savedKeys = new BinSaveToFile(LoadPath + keysFileName + GlobalSaveId);
                }

                return _savedKeys;
            }
            private set { _savedKeys = value; }
        }

        public static void WriteKey<T>(Dictionary<string, T> dictionary, int saveID) {
            foreach (KeyValuePair<string, T> keyValuePair in dictionary) {
                SavedKeys.SetKey(keyValuePair.Key, keyValuePair.Value);
            }

            // Each write variant flushes the whole buffer to the file right after setting its
            // keys.
            SavedKeys.WriteAll();
        }

        public static void WriteKey(Dictionary<string, float> allKeysToWrite, int saveID) {
            foreach (KeyValuePair<string, float> keyValuePair in allKeysToWrite) {
                SavedKeys.SetKey(keyValuePair.Key, keyValuePair.Value);
            }

            SavedKeys.WriteAll();
        }

        public static void WriteKey<T>(String key, T value, int saveID) {
            SavedKeys.SetKey(key, value);

            SavedKeys.WriteAll();
        }

        public static T GetKey<T>(String key, int saveID) where T : IComparable, IConvertible {
            object val = SavedKeys.GetKey(key);

            if (val != null) {
                // A stored value is converted to T, and a missing key returns default(T), which is
                // null for string.
                return (T) Convert.ChangeType(val, typeof(T));
            }
            else return default(T);
        }

        public static void DeleteKey(string key, int saveID) {
            SavedKeys.DeleteKey(key);
        }

        public static Boolean HasKey(String key, int saveID) {
            return SavedKeys.HasKey(key);
        }

        public void DeleteAllKeys(int saveID) {
            BinSaveToFile.DeleteFile(LoadPath + SaveController.keysFileName + saveID);
        }

        #endregion

        
            

        #region Saves

        public static bool IsAnySaveExist() {
            bool result = false;

            // Only slots 0 to 3 are checked, each by whether its key file exists, so the default
            // slot 99 is not counted.
            for (int i = 0; i < 4; i++) {
                result |= IsSaveExist(i);
            }

            return result;
        }

        public static bool IsSaveExist(int slotID) {
            return File.Exists(GetPath() + SaveController.keysFileName + slotID);
        }

        public static void DeleteSave() {
            for (int i = 0; i < 4; i++) {
                DeleteSave(i);
            }
        }

        /// <summary>
        /// Only the slot's key file is removed.
        /// </summary>
        public static void DeleteSave(int slotID) {
            if (IsSaveExist(slotID))
                File.Delete(GetPath() + SaveController.keysFileName + slotID);
        }

        #endregion

        public static event Action<int> OnSaveIdChange;

        public static int GlobalSaveId {
            get { return _globalSaveId; }
            // Both stores are pointed at the new slot's files before listeners are told.
            set {
                _globalSaveId = value;
                SavedKeys = new BinSaveToFile(LoadPath + keysFileName + GlobalSaveId);
                locationKeys = new BinSaveToFile(LoadPath + locationFileName + GlobalSaveId);

                if (OnSaveIdChange != null) OnSaveIdChange(value);
            }
        }
    }
}
