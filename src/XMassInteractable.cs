/*
 * Runs a 24-hour growing cycle on an object and makes its drop collectible when the cycle ends.
 * Using the object starts a cycle if none is running, saves the end time under XMAS_KEY plus this
 * instance's handler id, and plays the audio event; using it while audio is playing only stops the
 * sound. While the key exists, the world canvas shows a countdown and a progress fill, updated on
 * each PlayerStats.OnPlayerUpdate. When the time has passed, the key is deleted, the material
 * overlay eases back and the DropBase is set to pickupable and kept on use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GALMEZA.Game.Interact;
using UnityEngine;
using GALMEZA.Game.SaveLoadModule;
using GALMEZA.Reusable.Scriptable;

public class XMassInteractable : GALMEZA.Game.Interact.InteractableBase
{
    public AudioSource _source;
    public AudioSource Source
    {
        get
        {
            if (_source == null)
                _source = GetComponent<AudioSource>();

            if (_source == null)
                _source = gameObject.AddComponent<AudioSource>();

            return _source;
        }
    }
    public AudioEvent _AudioEvent;

    public Material MaterialLerp;
    public IEnumerator _lerpTo;
    public GameItems.DropBase _dropBase;
    public GameItems.DropBase DropBase
    {
        get
        {
            if (_dropBase == null)
                _dropBase = GetComponent<GameItems.DropBase>();

            if (_dropBase == null)
                _dropBase = gameObject.AddComponent<GameItems.DropBase>();

            return _dropBase;
        }
    }

    public GameObject worldTimeCanvas;
    public const float WAIT_HOURS = 24f;

    [SerializeField]
    private SimpleWorldCanvas _canvas;
    public const string XMAS_KEY = "XMAS_TREE_TIME";
    public DateTime _growTime;

    [SerializeField]
    private InstanceSave _instanceSave;

    public InstanceSave InstanceSave
    {
        get
        {
            if (_instanceSave == null)
                _instanceSave = GetComponent<InstanceSave>();

            if (_instanceSave == null)
                _instanceSave = gameObject.AddComponent<InstanceSave>();

            return _instanceSave;
        }
    }

    public override IconPath IconName
    {
        get
        {
            return IconPath.XMass;
        }
    }

    public override bool CanInteract
    {
        get
        {
            return gameObject.activeInHierarchy;
        }
    }

    public override float InteractTime
    {
        get
        {
            return 0.25f;
        }
    }

    public override void Use()
    {
        if (Source.isPlaying)
        {
            Source.Stop();
            return;
        }

        if (!IsGrowing)
            InitializeProcess();
        if (_AudioEvent != null)
            _AudioEvent.Play(Source);
    }

    public void Lerp(float value)
    {
        if (_lerpTo != null)
            StopCoroutine(_lerpTo);

        _lerpTo = LerpTo(value);
        StartCoroutine(_lerpTo);
    }
    public IEnumerator LerpTo(float value)
    {
        Debug.Log("Lerp started: " + value);
        Vector4 start = MaterialLerp.GetVector("_OverlayDirection");
        // Each frame moves y by deltaTime/60 of the remaining gap and stops within 0.1 of the
        // target; at 60 frames per second that is 1/3600 of the gap per frame, so going from 10 to
        // 0 takes several minutes.
        while (Math.Abs(start.y - value) > 0.1f)
        {
            start.y = Mathf.Lerp(start.y, value, Time.deltaTime / 60f);
            MaterialLerp.SetVector("_OverlayDirection", start);
            yield return null;
        }
        Debug.Log("Lerp finished: " + value);
    }
    public void InitializeProcess()
    {
        Debug.Log("InitializeFarm");
        InitializePlant();
        SetTime();
    }
    public void OnEnable()
    {
        PlayerStats.OnPlayerUpdate += UpdateProgress;
        // Puts the object on the Interactable layer so the trigger's overlap and the click
        // raycasts can find it.
        GALMEZA.Patterns.Base.SetLayer(gameObject, (int)Layers.PhysicLayers.Interactable);
    }
    public void Start()
    {
        Initialize();
    }
    public override void Initialize()
    {
        base.Initialize();
        CheckSavedData();
    }
    public override void OnStateEnter()
    {
        // Entering this state with a drop that is kept on use but not pickupable clears the saved
        // cycle.
        if (DropBase.DontDestroyOnUse && !DropBase.IsPickupAble)
        {
            GoogleAnalyticsService.SendEvent("Farm", "Pickuped");
            Delete();
        }
    }
    public void OnDisable()
    {
        PlayerStats.OnPlayerUpdate -= UpdateProgress;
    }
    public void SetTime()
    {
        GrowTime = TimeManager.CurrentDateTime.AddHours(WAIT_HOURS);
    }
    public void CheckSavedData()
    {
        // After a reload with a saved key, the overlay eases toward 10 and the canvas is restored
        // without resetting the end time.
        if (InstanceSave && IsGrowing)
        {
            Lerp(10);
            InitializePlant();
        }
    }
    public void InitializePlant()
    {
        if (_canvas == null)
        {
            var canv = AutoSingletonMonoBehaviour<SmartPool>.Instance.Spawn(worldTimeCanvas, transform.position, Quaternion.identity);
            canv.transform.SetParent(transform);
            _canvas = canv.GetComponent<SimpleWorldCanvas>();
            _canvas.Init(Camera.main);
        }
        GoogleAnalyticsService.SendEvent("XmassTree", "IsGrowing", IsGrowing.ToString());
        _canvas.gameObject.SetActive(true);
    }

    public void UpdateProgress()
    {
        if (IsGrowing)
        {
            var timeDiff = GrowTime - TimeManager.CurrentDateTime;
            if (timeDiff.TotalSeconds > 0)
            {
                // Splitting at the dot drops the fractional seconds, so "05:30:12.3456789" shows
                // as "05:30:12".
                var text = timeDiff.ToString().Split('.')[0];
                _canvas.SetText(text);
                // The fill is the elapsed share of 24 hours: 6 hours left is 21600 s, and
                // 21600/3600/24 = 0.25, giving a fill of 0.75.
                _canvas.SetFill(1f - (float)timeDiff.TotalSeconds / 3600f / WAIT_HOURS);
            }
            else if (IsGrowing)
            {
                // Delete removes the key inside this check, so IsGrowing turns false and later
                // updates skip the whole block.
                if (!DropBase.IsPickupAble)
                {
                    Lerp(0);
                    Delete();
                    DropBase.Initialize(string.Empty, true);
                }
                DropBase.DontDestroyOnUse = true;
                DropBase.IsPickupAble = true;
            }
        }
    }

    public DateTime GrowTime
    {
        get
        {
            // Read from the save only while the cached value is still the default; UpdateProgress
            // reads it only after IsGrowing confirms the key exists.
            if (_growTime == default(DateTime))
                _growTime = DateTime.Parse(SaveController.GetKey<string>(XMAS_KEY + InstanceSave.HandlerId, SaveController.GlobalSaveId));
            return _growTime;
        }
        set
        {
            _growTime = value;
            SaveController.WriteKey(XMAS_KEY + InstanceSave.HandlerId, value.ToString(), SaveController.GlobalSaveId);
        }
    }

    public bool IsGrowing
    {
        get
        {
            // Growth is tracked by whether the saved key exists, not by the time stored in it.
            return SaveController.HasKey(XMAS_KEY + InstanceSave.HandlerId, SaveController.GlobalSaveId);
        }
    }

    private void Delete()
    {
        if (_canvas)
        {
            _canvas.gameObject.SetActive(false);
        }
        SaveController.DeleteKey(XMAS_KEY + InstanceSave.HandlerId, SaveController.GlobalSaveId);
    }
}
