// The placement mode of constructions. ContextMenuUIController.OnBuild (the player builds an item)
// spawns the item's piece from Resources "BuildPrimitives/…" before the player; each frame the piece snaps to the
// nearest free connection dot of its BuildType on a placed building (BuildData's CarcassAsset dots), else it stays
// before the player. Rotate turns it by its type's rotation step; AcceptPlaceItem places it, registers it with
// MatrixManager (a new building, or an element of the building it snaps to), takes one item from the inventory and
// leaves the mode; TurnOff leaves the mode without placing.
using System;
using System.Linq;
using Game.DataBase;
using Game.UI;
using GALMEZA.Patterns;
using UnityEngine;

public class BuildController : Singleton<BuildController>
{
    /// <summary>
    /// Optional; when it is null or has no entry for the piece's BuildType, Rotate falls back to a
    /// 90-degree turn about Y.
    /// </summary>
    [Tooltip("Rotation steps by BuildType")]
    public CarcassData CarcassData;
    public float PlaceDistance = 4f;
    /// <summary>
    /// Compared squared in Snap: with 3, the threshold starts at 9, so a dot at squared distance
    /// exactly 9 still snaps, because only a strictly greater distance is rejected.
    /// </summary>
    public float SnapDistance = 3f;

    /// <summary>
    /// Raised on every assignment to ActiveBuildObject, including null when a piece is placed or
    /// placing is cancelled.
    /// </summary>
    public static event Action<BuildObject> OnPlacingObjectChange;

    private BuildObject _activeBuildObject;
    private InventoryRecord _record;
    /// <summary>
    /// _placing and _dot are recomputed by each Snap and are both null when no dot lies within
    /// SnapDistance; AcceptPlaceItem reads them right after its own Snap.
    /// </summary>
    private PlacingData _placing;
    private CarcassDot _dot;
    /// <summary>
    /// The player's extra turn, built up by Rotate, reset by StartPlacing and applied last in both
    /// the snapped and the free rotation.
    /// </summary>
    private Quaternion _rotation = Quaternion.identity;

    public BuildObject ActiveBuildObject
    {
        get { return _activeBuildObject; }
        private set
        {
            _activeBuildObject = value;
            if (OnPlacingObjectChange != null) OnPlacingObjectChange(value);
        }
    }

    void OnEnable()
    {
        ContextMenuUIController.OnBuild += StartPlacing;
    }

    void OnDisable()
    {
        ContextMenuUIController.OnBuild -= StartPlacing;
    }

    public void StartPlacing(InventoryRecord record)
    {
        // Destroys any piece still being placed, so only one piece exists at a time.
        TurnOff();

        string name = DataBaseManager.IdToName(record.Id);
        var prefab = name == null ? null : Resources.Load<GameObject>("BuildPrimitives/" + DataBaseManager.GetResourcesPath(name));
        // When the name, the resource or its BuildObject is missing, the method logs and returns
        // before anything is spawned, leaving the mode off.
        if (prefab == null || prefab.GetComponent<BuildObject>() == null)
        {
            Debug.LogError("[BuildController] Construction not found: " + record.Id);
            return;
        }

        var go = Instantiate(prefab);
        go.name = name;
        go.SetActive(true);
        _record = record;
        _rotation = Quaternion.identity;
        ActiveBuildObject = go.GetComponent<BuildObject>();
        if (go.GetComponentInChildren<SleepingPlaceInteractable>(true) && AutoSingletonMonoBehaviour<HelperSystem.HelperController>.HasInstance) AutoSingletonMonoBehaviour<HelperSystem.HelperController>.Instance.EventListener.ReportEvent(HelperSystem.HelperEventType.BedPicked);
        // Snapping at once puts the new piece in place before its first frame instead of at the
        // prefab's position.
        Snap();
    }

    void Update()
    {
        if (ActiveBuildObject)
            Snap();
    }

    Transform Viewer
    {
        // Falls back to the controller's own transform when there is no PlayerAttack instance.
        get { return PlayerAttack.HasInstance ? PlayerAttack.Instance.transform : transform; }
    }

    public void Snap()
    {
        var piece = ActiveBuildObject;
        Vector3 aim = Viewer.position + Viewer.forward * PlaceDistance;

        _placing = null;
        _dot = null;
        // Squared distances avoid a square root; best shrinks with every closer dot, so the
        // nearest dot within range wins.
        float best = SnapDistance * SnapDistance;
        // Distinct makes a BuildData found in several cells of the flattened matrices get checked
        // once.
        foreach (var root in MatrixManager.Instance.MatrixList.SelectMany(m => m.Elements.SelectMany(z => z.SelectMany(y => y))).OfType<BuildData>().Distinct())
        {
            if (root == piece || !root.IsPlaced || root.CarcassAsset == null || root.GetPoint(piece.BuildType).Length == 0)
                continue;

            var dot = root.CarcassAsset.Dots.GetNearestAvalibleDot(root, aim, piece.BuildType);
            if (dot == null)
                continue;

            // The dot's offset is local to the building, so it is turned and scaled by the
            // building's transform before being added to the carcass position.
            Vector3 position = root.CarcassTransform.position + root.transform.TransformVector(dot.WorldLocalDelta);
            float distance = (position - aim).sqrMagnitude;
            if (distance > best)
                continue;

            best = distance;
            _dot = dot;
            _placing = new PlacingData { RootBuildData = root, NearVector = position };
        }

        if (_placing != null)
        {
            piece.transform.position = _placing.NearVector;
            piece.transform.rotation = _placing.RootBuildData.transform.rotation * _dot.WorldLocalRotation * _rotation;
        }
        else
        {
            piece.transform.position = aim;
            // Free placement keeps only the viewer's yaw, so the piece stays upright.
            piece.transform.rotation = Quaternion.Euler(0, Viewer.eulerAngles.y, 0) * _rotation;
        }
    }

    public void Rotate()
    {
        if (!ActiveBuildObject)
            return;

        var step = CarcassData == null ? null : CarcassData.RotationSteps.FirstOrDefault(x => x.BuildType == ActiveBuildObject.BuildType);
        // The step multiplies on the right and turns the piece about its own axes; with no step,
        // three calls give 270 degrees about Y.
        _rotation = _rotation * (step != null ? step.RotationStep : Quaternion.Euler(0, 90, 0));
        Snap();
    }

    public void AcceptPlaceItem()
    {
        var piece = ActiveBuildObject;
        if (!piece)
            return;

        Snap();
        // Registered as an element of the snapped building, or as a new building with a null root
        // when it is a BuildData that did not snap; other unsnapped pieces are not registered.
        if (_dot != null || piece is BuildData)
            MatrixManager.Instance.NewElement(_placing == null ? null : _placing.RootBuildData, piece, _dot);
        piece.Place(piece.InstanceSave, true);
        GameSignals.Player?.Fire(EventConstants.Player.PLACE_ITEM, _record.Id.ToString());

        // One item is used per placement; a count of 1 drops to 0 and removes the record.
        _record.Count--;
        if (_record.Count <= 0)
            DataBaseManager.Instance.RemoveInventoryRecord(_record);

        _record = null;
        // Cleared without destroying, so the placed piece stays and Update stops moving it.
        ActiveBuildObject = null;
        CloseUI();
    }

    public void TurnOff()
    {
        if (ActiveBuildObject)
        {
            Destroy(ActiveBuildObject.gameObject);
            ActiveBuildObject = null;
            CloseUI();
        }
        _record = null;
    }

    void CloseUI()
    {
        if (GameUIManager.Instance)
            GameUIManager.Instance.SetActiveController(ControllerNames.Gameplay);
    }
}
