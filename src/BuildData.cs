/*
 * Build pieces that carry a carcass asset of connection points and show pooled marker objects at
 * those points while a piece of a matching type is being placed. BuildData extends BuildObject:
 * its enable and disable hooks run the base wiring first, then hook
 * BuildController.OnPlacingObjectChange and the EnvironmentObject destroy event. Dot data is
 * authored on ConnectionDot entries, baked into a CarcassData asset from the editor, and
 * SetActiveDot reads only that asset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GALMEZA.Game.SaveLoadModule;
using GALMEZA.Patterns;
using UnityEngine;
using UnityEngine.Serialization;
using Object = UnityEngine.Object;

public class PlacingData
{
	public BuildData RootBuildData;
	public Vector3 NearVector;
}
[Serializable]
public class BuildData : BuildObject, IEnvironmentDestoyReaction
{
    [FormerlySerializedAs("ConnectionDots")] 
    [SerializeField]
    public CarcassData CarcassAsset;

    /// <summary>
    /// Finds this piece in its matrix by MatrixId and returns what GetElements yields for its first
    /// found position and the vector (2,0,2). Each entry is cast with as, so a cell holding a
    /// non-BuildData object comes back null, and indexing [0] throws if this piece is not in the
    /// matrix.
    /// </summary>
    public BuildData[] GetRoots(Vector3 size)
    {
        BuildObject[][][] reference = MatrixManager.Instance.FindMatrixById(MatrixId).Elements;
        Vector3 position = reference.FindPositions(this)[0];
        return reference.GetElements(position, new Vector3(2, 0, 2)).Select(x => x as BuildData).ToArray();

    }
    public CarcassDot[] GetPoint(BuildType type)
    {
        return CarcassAsset.Dots.Where(x => x.BuildType == type).ToArray();
    }
    
    [SerializeField] 
    public Transform CarcassTransform
    {
        get
        {
            
            // An unassigned or destroyed carcass transform falls back to this object's own
            // transform.
            if (_carcassTransform == null)
            {
                return transform;
            }

            return _carcassTransform;
        }
    }

    public ConnectionDot[] DotsData;

    /// <summary>
    /// Editor baking step: each ConnectionDot becomes a CarcassDot holding its transform's local
    /// position and rotation, its matrix Delta, its GameObject name and its type, and the result is
    /// saved as a new asset. Every DotsData entry needs a BuildTransform.
    /// </summary>
    [ContextMenu("SaveDots")]
    public void SaveDots()
    {
        var carcass = ScriptableObject.CreateInstance<CarcassData>();

        CarcassDot[] dotDatas = new CarcassDot[DotsData.Length];

        for (int i = 0; i < dotDatas.Length; i++)
        {
            dotDatas[i] = new CarcassDot();
            dotDatas[i].WorldLocalDelta = DotsData[i].BuildTransform.localPosition;
            dotDatas[i].WorldLocalRotation = DotsData[i].BuildTransform.localRotation;
            dotDatas[i].MatrixLocalDelta = DotsData[i].Delta;
            dotDatas[i].Name = DotsData[i].BuildTransform.gameObject.name;
            dotDatas[i].BuildType = DotsData[i]._buildType;
        }
       
        carcass.Dots = dotDatas;

        ScriptableObjectUtility.SaveAsset(carcass);
    }
    [SerializeField] private Transform _carcassTransform;
#region Placing
    [ContextMenu("Init Colliders")]
    protected new void InitColliders()
    {
        base.InitColliders();
    }
#endregion

    [ContextMenu("Debug Matrix Position")]
    protected new void DebugMatrixPosition()
    {
        var matrix = MatrixManager.Instance.FindMatrixById( MatrixId );
        List<Vector3> finds = matrix.Elements.FindPositions(this);
        Debug.Log(MatrixId + " " + finds);
    }

    private EnvironmentObject _eo;
    public EnvironmentObject Eo
    {
        get { return _eo ?? (_eo = GetComponent<EnvironmentObject>()); }
    }

    public GameObject VisualDotPrefab;
    public List<GameObject> VisualDots = new List<GameObject>();
    

    
    /// <summary>
    /// Because the base also subscribes to the same EnvironmentObject, its destruction invokes both
    /// the base handler and Remove.
    /// </summary>
    public override void OnEnable()
    {
        base.OnEnable();
        BuildController.OnPlacingObjectChange += SetActiveDot;
        if (Eo != null)
        {
            _eo.OnDestroyHandlerLocal += Remove;
        }
    }

    public override void OnDisable()
    {
        base.OnDisable();
        // Markers are despawned before unsubscribing, so pooled dots are not left in the scene
        // when the piece is disabled mid-placement.
        SetActiveDot(null);
        BuildController.OnPlacingObjectChange -= SetActiveDot;
        if (Eo != null)
        {
            _eo.OnDestroyHandlerLocal -= Remove;
        }
    }

    public void Remove()
    {
        MatrixManager.Instance.DeleteElement(this);
    }
    public void SetActiveDot(BuildObject obj)
    {
        // A null argument or this very piece means markers should go away: all go back to the
        // pool, and the list is cleared even when the pool instance is already gone.
        if (obj == null || obj == this)
        {
            for (int i = 0; i < VisualDots.Count; i++)
            {
                if(SmartPool.Instance)
                    SmartPool.Instance.Despawn(VisualDots[i]);
            }
            VisualDots.Clear();
            return;
        }

        if (CarcassAsset == null)
        {
            Debug.Log("Carcass Asset NotFound");
            return;
        }

        foreach (var currentDot in CarcassAsset.Dots.Where(x => x.BuildType == obj.BuildType))
        {
            var spawnedObject = SmartPool.Instance.Spawn(VisualDotPrefab);

            var buildObject = spawnedObject.GetComponent<BuildObject>();
            if(buildObject)
            {
                buildObject.Parent = this;
                buildObject.MatrixId = MatrixId;
            }

            VisualDots.Add(spawnedObject);
            // TransformVector applies rotation and scale but not position, so a delta of (1,0,0)
            // on a piece turned 90 degrees about Y with unit scale lands at
            // CarcassTransform.position + (0,0,-1).
            spawnedObject.transform.position = CarcassTransform.position + transform.TransformVector(currentDot.WorldLocalDelta);
        }
    }
}

[Serializable]
public class ConnectionDot
{
    /// <summary>
    /// name mirrors the type as text. The constructor sets it from the default enum value and the
    /// setter keeps it in step, but direct writes to _buildType leave it unchanged.
    /// </summary>
    string name;
    public BuildType _buildType;

    public BuildType BuildType
    {
        get { return _buildType; }
        set
        {
            _buildType = value;
            name = _buildType.ToString();
        }
    }

    public ConnectionDot()
    {
        name = _buildType.ToString();
    }
    
    public Transform BuildTransform;
    public Vector3 Delta;
}
