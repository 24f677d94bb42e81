/*
 * Runs the helper and tutorial message system as a singleton MonoBehaviour reached through
 * Instance. On awake it loads the message configuration and builds a fixed list of conditions and
 * a list of actions keyed by the same message IDs. Each frame, Update walks the conditions in
 * order. For the first condition that is available and not yet shown, it runs the action with the
 * same ID, records the ID in _showedMessages, and marks that message's linked messages as shown.
 * _showedMessages is the shared progress state: conditions read it through IsComplete, it is
 * written to save slots through SaveController, and it is replaced on load. The helper UI lives in
 * an additively loaded scene, which is loaded again whenever the active scene changes and that
 * scene is not loaded.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

using System;
using System.IO;
using System.Collections.Generic;

using GALMEZA.Game.SaveLoadModule;
using static GALMEZA.Patterns.Base;

using GameUI.Gestures;
using GameUI.Helper;
using HelperSystem.Conditions;
using HelperSystem.Actions;
using HelperSystem.Data;
using HelperSystem.Containers;

namespace HelperSystem
{
    public sealed class HelperController : AutoSingletonMonoBehaviour<HelperController>
    {
        /// <summary>
        /// The leading slash is needed because these names are appended directly to Unity's data
        /// path strings in LoadConfig.
        /// </summary>
        const string CONFIG_FILE_NAME = "/helperConfig.xml";
        const string CONFIG_RESOURCE_PATH = "Configurations/helperConfig";
        /// <summary>
        /// This file is read only at startup in LoadConfig; per-slot progress goes through the
        /// LOCAL_HELPER_PROGRESS key instead.
        /// </summary>
        const string CONFIG_PROGRESS_FILE_NAME = "/helperProgress.xml";

        const string HELPER_SCENE_NAME = "HelperInterface";
        const string GAME_SCENE_NAME = "GameScene";

        /// <summary>
        /// PlayerPrefs key that stores 1 for enabled and 0 for disabled.
        /// </summary>
        const string HELPER_STATE = "helper_state";
        const string LOCAL_HELPER_PROGRESS = "helperLocalProgress";
        
        /// <summary>
        /// IDs of messages already shown or marked done, in the order they were added. Update,
        /// IsComplete, save and load, and linked-message marking all share this one list.
        /// </summary>
        List<HelperMessageType> _showedMessages = new List<HelperMessageType>();
        /// <summary>
        /// Built once in OnAwake; the order of this list is the order Update tests conditions.
        /// </summary>
        List<AbstractHelperCondition> _conditions;
        List<AbstractHelperAction> _actions;
        /// <summary>
        /// Message configuration filled by LoadConfig; it is not null after LoadConfig returns.
        /// </summary>
        List<HelperMessageData> _messageData;

        HelperUIController _uiController;

        /// <summary>
        /// Scratch fields reused every frame; the Find lambda in Update captures _tempCondition.
        /// </summary>
        AbstractHelperCondition _tempCondition;
        AbstractHelperAction _tempAction;

        public bool IsHelperEnabled
        {
            get
            {
                // Defaults to 1, so the helper is on for a player who has never changed the
                // setting.
                return PlayerPrefs.GetInt(HELPER_STATE, 1) == 1;
            }
            private set
            {
                PlayerPrefs.SetInt(HELPER_STATE, value ? 1 : 0);
            }
        }

        /// <summary>
        /// Raised by Update right after a condition's action has executed, carrying that message's
        /// ID.
        /// </summary>
        public event Action<HelperMessageType> OnCompleteCondition;
        /// <summary>
        /// Raised through the RaiseOnCompleteAction callback that SetActions hands to every action.
        /// </summary>
        public event Action<HelperMessageType> OnCompleteAction;

        /// <summary>
        /// Created in OnAwake; conditions query it for events that have been received.
        /// </summary>
        public HelperEventListener EventListener { get; private set; }
        public bool IsShowing
        {
            get
            {
                // Reads the cached field rather than UIController, so it never searches the scene.
                // It reports false until a controller has been found.
                if (_uiController == null) 
                    return false;
                return _uiController.IsShowing;
            }
        }

        public HelperUIController UIController
        {
            get
            {
                // Unity's overloaded null check also treats a destroyed controller as absent, so
                // the scene is searched again after the helper scene has been reloaded.
                if (!_uiController) _uiController = GameObject.FindObjectOfType<HelperUIController>();
                return _uiController;
            }
        }        

        protected override void OnAwake()
        {
            // This only hides a controller that is already cached; a controller from a newly
            // loaded helper scene is hidden in OnSceneLoadedHandler.
            if (_uiController)
                _uiController.HideMessage();

            EventListener = new HelperEventListener();

            // The configuration must load before the lists are built. LoadConfig can also replace
            // _showedMessages with the contents of the progress file.
            LoadConfig();
            SetActions();
            SetConditions();            
        }
        
        private void OnEnable()
        {           
            // These subscriptions pair with the removals in OnDisable, so a disabled controller
            // stops reacting to scene changes and save-slot events.
            SceneManager.activeSceneChanged += OnActiveSceneChanged;

            SaveController.OnLoad += OnLoadHandler;
            SaveController.OnSave += OnSaveHandler;
        }

        private void OnDisable()
        {            
            SceneManager.activeSceneChanged -= OnActiveSceneChanged;

            SaveController.OnLoad -= OnLoadHandler;
            SaveController.OnSave -= OnSaveHandler;                       
        }      

        void OnLoadHandler(int id)
        {
            // The stored string is the XML that OnSaveHandler wrote for the same slot id.
            string json = SaveController.GetKey<string>(LOCAL_HELPER_PROGRESS, id);
            Debug.Log($"[HelperController] Loaded -> { json }");
            // An empty or absent entry starts the slot with no messages shown.
            if (string.IsNullOrEmpty(json))
            {
                _showedMessages = new List<HelperMessageType>();
            }
            else
            {
                _showedMessages =  XmlSerial.GetObjectFromXML<List<HelperMessageType>>(json);
            }

            // A loaded slot always ends with all four tutorial phases marked complete, so Update
            // no longer offers the tutorial after a load. For example, a slot holding [RunButton]
            // becomes [RunButton, TutorialPhase1, TutorialPhase2, TutorialPhase3, TutorialPhase4].
            if(!IsTutorialComplete())
            {
                CompleteTutorial();
            }
        }

        void OnSaveHandler(int id)
        {
            // Without a list, nothing is written and the slot keeps its previous value.
            if (_showedMessages == null)
                return;
            
            string data = XmlSerial.GetXML<List<HelperMessageType>>(_showedMessages);
            Debug.Log("[HelperController] Saved ->" + data);
            SaveController.WriteKey(LOCAL_HELPER_PROGRESS, data, id);
        }
        
        void OnActiveSceneChanged(Scene previousScene, Scene activeScene)
        {
            // Keeps the helper UI scene present alongside whichever scene becomes active. A
            // single-mode scene load unloads it, and this loads it again.
            if (!SceneManager.GetSceneByName(HELPER_SCENE_NAME).isLoaded)
            {
                LoadHelperScene();                
            }            
        }

        private void Update()
        {            
            // Until all four tutorial phases are shown, messages keep running even with the helper
            // switched off. The setting only silences hints after the tutorial.
            if (IsTutorialComplete() && !IsHelperEnabled)
                return;
            
            // Only one message is handled at a time; no condition is evaluated while the UI is
            // showing one.
            if (IsShowing)
                return;

            // The lists are built in OnAwake; this check guards any frame before they exist.
            if (_conditions == null || _actions == null)
                return;

            //all complete
            if (_showedMessages.Count == _conditions.Count)
                return;

            // Conditions are tested in list order, so earlier entries in SetConditions take
            // priority when several become available in the same frame.
            for (int i = 0; i < _conditions.Count; i++)
            {
                _tempCondition = _conditions[i];
                //check condition
                if (IsComplete(_tempCondition.GetHelperMessageID()))
                    continue;
                    
                //find action and do it                   
                if (_tempCondition.IsAvailable())
                {
                    // Takes the first action with a matching ID. A condition with no matching
                    // action is left unmarked and is tested again next frame.
                    _tempAction = _actions.Find(act => act.GetHelperMessageID() == _tempCondition.GetHelperMessageID());
                    if (_tempAction != null)
                    {
                        _tempAction.Execute();
                        // Recording the ID straight away makes IsComplete skip this condition from
                        // the next frame on.
                        _showedMessages.Add(_tempCondition.GetHelperMessageID());
                        CheckLinkedMessages(_tempCondition.GetHelperMessageID());
                        RaiseOnCompleteCondition(_tempCondition.GetHelperMessageID());
                        // Returning here limits Update to one executed action per frame.
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// LateUpdate runs after every Update in the frame, so the listener advances only after the
        /// conditions have read it this frame.
        /// </summary>
        private void LateUpdate()
        {
            //update event listener
            if(EventListener != null)            
                EventListener.UpdateLoop();           
        }

        /// <summary>
        /// A linear scan of the shown list. It is called for every condition each frame and from
        /// inside the conditions themselves.
        /// </summary>
        public bool IsComplete(HelperMessageType messageType)
        {
            for (int i = 0; i < _showedMessages.Count; i++)
                if (_showedMessages[i] == messageType)
                    return true;
            
            return false;
        }

        /// <summary>
        /// Interface for switch off/on helper eg. From game settings
        /// </summary>
        /// <param name="isEnabled"></param>
        public void SetHelperState(bool isEnabled)
        {
            // Stored in PlayerPrefs, so the choice survives restarts independently of any save
            // slot.
            IsHelperEnabled = isEnabled;
            EventListener.Clean();
        }

        public void CleanTutorial()
        {
            // Makes every message, including the tutorial phases, eligible again. The save slot
            // keeps its old list until the next OnSaveHandler call.
            _showedMessages = new List<HelperMessageType>();
            EventListener.Clean();
        }

        public bool IsTutorialComplete()
        {
            // True only when all four phase IDs are in the shown list. TutorialPhase4 comes from a
            // ConditionBasic entry; the other three come from their own condition classes.
            return IsComplete(HelperMessageType.TutorialPhase1) && IsComplete(HelperMessageType.TutorialPhase2) &&
                   IsComplete(HelperMessageType.TutorialPhase3) && IsComplete(HelperMessageType.TutorialPhase4);
        }

        /// <summary>
        /// Marks all four tutorial phases as shown without running their actions or raising any
        /// event.
        /// </summary>
        void CompleteTutorial()
        {
            _showedMessages.Add(HelperMessageType.TutorialPhase1);
            _showedMessages.Add(HelperMessageType.TutorialPhase2);
            _showedMessages.Add(HelperMessageType.TutorialPhase3);
            _showedMessages.Add(HelperMessageType.TutorialPhase4);
        }

        private void CheckLinkedMessages(HelperMessageType message)
        {
            // Linked IDs are only added to the list: their actions never run and no completion
            // event is raised for them. For example, showing WorkbenchSmithyPlaced adds
            // InventoryOpenWeapons, which Update then skips.
            var list = Containers.HelperLinkedMessages.GetLinkedMessages(message);            
            if (list != null)
            {
                foreach (var msg in list)
                {
                    // IDs already present are skipped, so each linked ID is added at most once
                    // here.
                    if(!IsComplete(msg))
                        _showedMessages.Add(msg);
                }
            }
        }

        #region [INTERFACE]

        /// <summary>
        /// ContextMenu lets this method be run from the component's menu in the Unity editor.
        /// </summary>
        [ContextMenu("Load scene")]
        private void LoadHelperScene()
        {
            Debug.Log("HELPER::SCENE LOADED");
            // An additive load keeps the current scene. The load completes on a later frame, so
            // subscribing after the call still receives its sceneLoaded event.
            SceneManager.LoadScene(HELPER_SCENE_NAME, LoadSceneMode.Additive);
            SceneManager.sceneLoaded += OnSceneLoadedHandler;
        }

        private void OnSceneLoadedHandler(Scene scene, LoadSceneMode mode)
        {
            // sceneLoaded fires for every scene; only the helper scene ends this one-shot
            // subscription.
            if (scene.name != HELPER_SCENE_NAME) return;
            SceneManager.sceneLoaded -= OnSceneLoadedHandler;

            if (!_uiController)
            {
                _uiController = GameObject.FindObjectOfType<HelperUIController>();
            }

            if (_uiController)
            {
                // The freshly loaded UI starts with no message showing.
                _uiController.HideMessage();
            }
        }

        private void LoadConfig()
        {
            // The configuration is looked up in order: a copy in persistent data, then one in
            // StreamingAssets, then the built-in Resources text asset, then an empty list. The
            // first source that yields data wins.
            string filePath = Application.persistentDataPath + CONFIG_FILE_NAME;
            if (File.Exists(filePath))
            {
                _messageData = XmlSerial.ReadXml<List<HelperMessageData>>(filePath);
            }

            if (_messageData == null)
            {
                // On platforms where StreamingAssets is packed inside the app archive, File.Exists
                // fails here and the Resources copy is used instead.
                filePath = Application.streamingAssetsPath + CONFIG_FILE_NAME;
                if (File.Exists(filePath))
                {
                    _messageData = XmlSerial.ReadXml<List<HelperMessageData>>(filePath);
                }
            }

            if (_messageData == null)
            {
                // Resources.Load takes the path relative to a Resources folder, without the file
                // extension.
                TextAsset textAsset = Resources.Load<TextAsset>(CONFIG_RESOURCE_PATH);
                if (textAsset != null)
                {
                    _messageData = XmlSerial.GetObjectFromXML<List<HelperMessageData>>(textAsset.text);
                }
            }

            // Guarantees that GetConfiguration always has a list to search.
            if (_messageData == null)
                _messageData = new List<HelperMessageData>();

            //progress
            filePath = Application.persistentDataPath + CONFIG_PROGRESS_FILE_NAME;
            // If the progress file exists, it replaces the in-memory shown list at startup; a
            // later slot load in OnLoadHandler replaces it again.
            if (File.Exists(filePath))
            {
                _showedMessages = XmlSerial.ReadXml<List<HelperMessageType>>(filePath);
            }

            Debug.Log("HELPER::DATA LOADED CNT:" + _messageData.Count);
        }
          

        public HelperMessageData GetConfiguration(HelperMessageType messageType)
        {
            // Returns the first entry whose MessageID matches. When none matches it logs an error
            // and returns null, so callers must handle null.
            HelperMessageData result = _messageData.Find(data => data.GetHelperMessageID() == messageType);
            if (result == null)
            {
                Debug.LogError("Helper Config Notfound!");
            }

            return result;
        }

        private void RaiseOnCompleteCondition(HelperMessageType messageType)
        {
            // The null check avoids invoking an event that has no subscribers.
            if (OnCompleteCondition != null)
                OnCompleteCondition.Invoke(messageType);
        }

        private void RaiseOnCompleteAction(HelperMessageType messageType)
        {
            // Actions report their own completion through this method. That is separate from
            // OnCompleteCondition, which Update raises right after calling Execute.
            if (OnCompleteAction != null)
                OnCompleteAction.Invoke(messageType);
        }

        void SetConditions()
        {
            // The order here is Update's priority order. Each condition's message ID needs an
            // action with the same ID in SetActions, or Update never marks it shown.
            _conditions = new List<AbstractHelperCondition>
            {          
                new ConditionTutorialPhase1(),
                new ConditionTutorialPhase2(),
                new ConditionTutorialPhase3(),
                new ConditionBasic(HelperMessageType.TutorialPhase4, GAME_SCENE_NAME, HelperEventType.TutorialPhase4, false),
                new ConditionBasic(HelperMessageType.InventoryOpened, GAME_SCENE_NAME, HelperEventType.OpenInventory),
                new ConditionBasic(HelperMessageType.StoreOpened, GAME_SCENE_NAME, HelperEventType.OpenStore),
                new ConditionBasic(HelperMessageType.OpenHud, GAME_SCENE_NAME, HelperEventType.OpenHud),                             
                new ConditionBasic(HelperMessageType.PlayerMenuOpened, GAME_SCENE_NAME, HelperEventType.OpenBackpack),                  
                new ConditionBasic(HelperMessageType.CraftOpened, GAME_SCENE_NAME, HelperEventType.OpenCraft),      
                new ConditionBasic(HelperMessageType.RunButton, GAME_SCENE_NAME, HelperEventType.Run),
                new ConditionBasic(HelperMessageType.CrouchButton, GAME_SCENE_NAME, HelperEventType.Crouch),            
                new ConditionBasic(HelperMessageType.BedPicked, GAME_SCENE_NAME, HelperEventType.BedPicked),                   
                new ConditionBasic(HelperMessageType.WallPicked, GAME_SCENE_NAME, HelperEventType.WallPicked),                   
                new ConditionBasic(HelperMessageType.RoofPicked, GAME_SCENE_NAME, HelperEventType.RoofPicked),           
                new ConditionBasic(HelperMessageType.PlayerLevelUp, GAME_SCENE_NAME, HelperEventType.PlayerLevelUp),           
                new ConditionPlayerUnderwater(GAME_SCENE_NAME),                  
                new ConditionNoInterface(HelperMessageType.StatsLowFood, GAME_SCENE_NAME, HelperEventType.StatsLowFood),                                       
                new ConditionNoInterface(HelperMessageType.StatsLowWarm, GAME_SCENE_NAME, HelperEventType.StatsLowWarm),                                  
                new ConditionNoInterface(HelperMessageType.StatsLowWater, GAME_SCENE_NAME, HelperEventType.StatsLowWater),
                new ConditionBasic(HelperMessageType.InventoryOpenConstructions, GAME_SCENE_NAME, HelperEventType.InventoryOpenConstructions),       
                new ConditionBasic(HelperMessageType.InventoryOpenEat, GAME_SCENE_NAME, HelperEventType.InventoryOpenEat),       
                new ConditionBasic(HelperMessageType.InventoryOpenWeapons, GAME_SCENE_NAME, HelperEventType.InventoryOpenWeapons),       
                new ConditionBasic(HelperMessageType.WorkbenchEatPlaced, GAME_SCENE_NAME, HelperEventType.WorkbenchEatPlaced),       
                new ConditionBasic(HelperMessageType.WorkbenchSmithyPlaced, GAME_SCENE_NAME, HelperEventType.WorkbenchSmithyPlaced),       
                new ConditionBasic(HelperMessageType.WorkbenchStonePlaced, GAME_SCENE_NAME, HelperEventType.WorkbenchStonePlaced),       
                new ConditionBasic(HelperMessageType.WorkbenchWoodPlaced, GAME_SCENE_NAME, HelperEventType.WorkbenchWoodPlaced),       
                new ConditionBasic(HelperMessageType.DetectResource, GAME_SCENE_NAME, HelperEventType.DetectResource),       
                new ConditionNoInterface(HelperMessageType.EquipBow, GAME_SCENE_NAME, HelperEventType.EqupBow),
                new ConditionNoInterface(HelperMessageType.EquipFishingRod, GAME_SCENE_NAME, HelperEventType.EquipFishingRod),
                new ConditionNoInterface(HelperMessageType.EquipBucket, GAME_SCENE_NAME, HelperEventType.EquipBucket),
                new ConditionNoInterface(HelperMessageType.EquipMeleeWeapon, GAME_SCENE_NAME, HelperEventType.EquipMeleeWeapon),               
                new ConditionBasic(HelperMessageType.FishingTap, GAME_SCENE_NAME, HelperEventType.FishingTap),               
                new ConditionBasic(HelperMessageType.FishingSwipe, GAME_SCENE_NAME, HelperEventType.FishingSwipe),               
                new ConditionBasic(HelperMessageType.CraftItemSelected, GAME_SCENE_NAME, HelperEventType.CraftItemSelected),               
                new ConditionPlayerHasItemToEquip(GAME_SCENE_NAME),   
            };
        }

        void SetActions()
        {
            // Update takes the first action with a matching ID, so an entry's position decides
            // which action runs when two entries share an ID.
            _actions = new List<AbstractHelperAction>()
            {
                new ActionTutorialPhase1(RaiseOnCompleteAction),
                new ActionTutorialPhase2(RaiseOnCompleteAction),
                new ActionTutorialPhase3(RaiseOnCompleteAction),
                new ActionTutorialPhase4(RaiseOnCompleteAction),
                new ActionBasic(RaiseOnCompleteAction, HelperMessageType.TutorialPhase4, false),
                new ActionBasic(RaiseOnCompleteAction, HelperMessageType.RunButton),
                new ActionBasic(RaiseOnCompleteAction, HelperMessageType.CrouchButton),         
                new ActionBasic(RaiseOnCompleteAction, HelperMessageType.StoreOpened),
                new ActionBasic(RaiseOnCompleteAction, HelperMessageType.CraftOpened),
                new ActionBasic(RaiseOnCompleteAction, HelperMessageType.InventoryOpened),
                new ActionBasic(RaiseOnCompleteAction, HelperMessageType.OpenHud),                             
                new ActionBasic(RaiseOnCompleteAction, HelperMessageType.PlayerMenuOpened),                  
                new ActionBasic(RaiseOnCompleteAction, HelperMessageType.BedPicked),                   
                new ActionBasic(RaiseOnCompleteAction, HelperMessageType.RoofPicked),                   
                new ActionBasic(RaiseOnCompleteAction, HelperMessageType.WallPicked),           
                new ActionBasic(RaiseOnCompleteAction, HelperMessageType.PlayerLevelUp),                            
                new ActionBasic(RaiseOnCompleteAction, HelperMessageType.PlayerUnderwater),                  
                new ActionBasic(RaiseOnCompleteAction, HelperMessageType.StatsLowFood),                                       
                new ActionBasic(RaiseOnCompleteAction, HelperMessageType.StatsLowWarm),                                  
                new ActionBasic(RaiseOnCompleteAction, HelperMessageType.StatsLowWater),  
                new ActionBasic(RaiseOnCompleteAction, HelperMessageType.InventoryOpenEat),                 
                new ActionBasic(RaiseOnCompleteAction, HelperMessageType.InventoryOpenWeapons),                 
                new ActionBasic(RaiseOnCompleteAction, HelperMessageType.InventoryOpenConstructions),                 
                new ActionBasic(RaiseOnCompleteAction, HelperMessageType.WorkbenchEatPlaced),                 
                new ActionBasic(RaiseOnCompleteAction, HelperMessageType.WorkbenchSmithyPlaced),                 
                new ActionBasic(RaiseOnCompleteAction, HelperMessageType.WorkbenchStonePlaced),                 
                new ActionBasic(RaiseOnCompleteAction, HelperMessageType.WorkbenchWoodPlaced),                 
                new ActionBasic(RaiseOnCompleteAction, HelperMessageType.DetectResource),                 
                new ActionBasic(RaiseOnCompleteAction, HelperMessageType.EquipBow),
                new ActionBasic(RaiseOnCompleteAction, HelperMessageType.EquipFishingRod),
                new ActionBasic(RaiseOnCompleteAction, HelperMessageType.EquipBucket),
                new ActionBasic(RaiseOnCompleteAction, HelperMessageType.EquipMeleeWeapon),
                new ActionBasic(RaiseOnCompleteAction, HelperMessageType.FishingTap),
                new ActionBasic(RaiseOnCompleteAction, HelperMessageType.FishingSwipe),
                new ActionBasic(RaiseOnCompleteAction, HelperMessageType.CraftItemSelected),  
                new ActionPlayerHasItemToEquip(RaiseOnCompleteAction, HelperMessageType.HasItemToEquip),   
            };
        }
        #endregion
    }
}
