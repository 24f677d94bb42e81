/*
 * Lifecycle of a placeable piece. Its colliders and selected behaviours stay disabled until Place
 * enables them and optionally registers the piece with SaveController. When its EnvironmentObject
 * is destroyed, it deletes itself and its dependencies from the MatrixManager matrix.
 * SetActiveCombines hides connector objects toward neighbouring pieces. MatrixId and Size tie the
 * piece to a Matrix, where Size.y is the number of stacked cells it fills.
 */
using System;
using System.Collections.Generic;
using GALMEZA.Game.SaveLoadModule;
using GALMEZA.Patterns;
using UnityEngine;

[Serializable]
public class BuildObject : MonoBehaviour , IMatrixPart
{
	public int MatrixId
	{
		get { return _matrixId;}
		set { _matrixId = value; }
	}
	
	
	public BuildData Parent;
	[SerializeField] public BuildType BuildType;

	
	[Header("Important: Set Size! ")] [Tooltip("Bug: Wrong Matrix Incert! ")] 
	[SerializeField] public Vector3 Size = Vector3.up;
	[Tooltip("Leave it ZERO!")][SerializeField]
	private int _matrixId;

	public string[] Tags;
	public Extensions.GameObjectVector3Pair[] combineDeactivate;
	
	[Header("Important: Use \"InitColliders\"!")]
	[SerializeField]protected List<Collider> _colliders;
	
	Quaternion quaternion180Y = new Quaternion(0,1,0,0);
	Quaternion quaternion90Y = Quaternion.Euler(0, 90, 0);
	public void SetActiveCombines(Vector3 worldSpaceCombines, bool state = false)
	{	
		// The quaternion (0,1,0,0) is a 180 degree turn about Y, which negates x and z, so (2,0,0)
		// becomes (-2,0,0).
		worldSpaceCombines = quaternion180Y * worldSpaceCombines;
		
		if (worldSpaceCombines == Vector3.zero)
		{
			Debug.LogWarning("[BuildObject] Found My Self" );
			return;
		}
		
		Extensions.GameObjectVector3Pair found = null;
		foreach (var pair in combineDeactivate)
		{
			// Each pair's offset is doubled and moved into world space with this transform's
			// rotation and scale, then compared after Base.Round to 0.1; only the first match is
			// hidden. With no rotation and unit scale, a second of (-1,0,0) matches the (-2,0,0)
			// above.
			Vector3 combineDelta = transform.TransformVector(pair.second * 2);
			if (Base.Round(combineDelta, 0.1f) == Base.Round(worldSpaceCombines, 0.1f))
			{
				found = pair;
				break;
			}
		}
		
		if (found != null && found.first != null )
		{
			found.first.SetActive(false);
		}
	}

	private void Reset()
	{
		
	}

	#region Placing
	[ContextMenu("Init Colliders")]
	protected void InitColliders()
	{
		// Collects child colliders and disables them, so an unplaced piece does not collide until
		// ActivateColliders turns them back on.
		_colliders = new List<Collider>();
		_colliders.AddRange(GetComponentsInChildren<Collider>());
		foreach (var col in _colliders)
		{
			col.enabled = false;
		}
	}
	
	public void ActivateColliders()
	{	
		foreach (var col in _colliders)
		{
			if(col != null)
				col.enabled = true;
		}
	}

	public  bool IsPlaced
	{
		get
		{
			return _isPlaced;
		}
	}

	bool _isPlaced = false;
	
	 public void Place(IInstanceSave saveObject, bool add = true)
	 {
		 _isPlaced = true;
		 ActivateBehaviours();
		 ActivateColliders();
		 if (add)
		 {
			 AddToSave(saveObject);
		 }
	 }
	

	
	public void AddToSave(IInstanceSave saveObject)
	{
		if (saveObject == null)
		{
			saveObject = this.GetComponent<IInstanceSave>();
		}

		// Without an IInstanceSave component, the Unity instance ID is used as the save key.
		int id = saveObject != null ? saveObject.HandlerId : GetInstanceID();
		SaveController.Instance.AddObject(this, id);
	}
	#endregion
	
	[Tooltip("Behaviours That activates after place")]
	[SerializeField]
	private MonoBehaviour[] _activateBehaviours;

	public void ActivateBehaviours()
	{
		for (int i = 0; i < _activateBehaviours.Length; i++)
		{
			if (_activateBehaviours[i] != null)
			{
				_activateBehaviours[i].enabled = true;
			}
		}
	}

	public virtual void OnEnable()
	{
		EnvironmentObject eo = GetComponent<EnvironmentObject>();
		if (eo != null)
		{
			eo.OnDestroyHandlerLocal += OnEnvironmentDestroy;
		}
	}

	public virtual void OnDisable()
	{
		EnvironmentObject eo = GetComponent<EnvironmentObject>();
		if (eo != null)
		{
			eo.OnDestroyHandlerLocal -= OnEnvironmentDestroy;
		}
	}

	public void OnEnvironmentDestroy()
	{
		Debug.Log("OnEnvironmentDestroy");
		MatrixManager.Instance.DeleteElementWithDependencies(this, null);
	}


	public InstanceSave InstanceSave
	{
		get
		{
			// Never returns null on a live object: a missing InstanceSave component is added, so
			// reading this property can change the GameObject.
			if (__instanceSave == null)
			{
				__instanceSave = GetComponent<InstanceSave>();	
			}

			if (__instanceSave == null)
			{
				__instanceSave = gameObject.AddComponent<InstanceSave>();
			}

			return __instanceSave;
		}
		
	}
	
	
	[Header("Save Instance")]
	[SerializeField] 
	private InstanceSave __instanceSave;
	[ContextMenu("Debug Matrix Position")]
	protected void DebugMatrixPosition()
	{
		var matrix = MatrixManager.Instance.FindMatrixById( MatrixId );
		Vector3 finds = matrix.Elements.FindPosition(this);
		Debug.Log(MatrixId + " " + finds);
	}
}
