/*
 * Scatters wreck prefabs at random inside a flat disc around this object, tracks them in spawned,
 * and saves them through SaveController under a key built from the save module's HandlerId.
 * SetActive switches between Spawn and Despawn and also switches the linked IslandInfo. Load
 * rebuilds a saved layout through the SerialArray overload and marks the generator active without
 * rolling new wrecks. Save writes only active spawned objects, keyed by prefab name, so the names
 * in data must match the saved names for Load to find them.
 */
using System.Collections.Generic;
using System.Linq;
using GALMEZA.Game.GlobalMap;
using GALMEZA.Game.SaveLoadModule;
using UnityEngine;

[System.Serializable]
public class WreckData
{
    public Vector3 rotation;
    public float chance;
    public float count;
    public GameObject obj;
    public Material mat;
    public Vector3 scale = Vector3.one;
    public Vector3 additivePosition = Vector3.zero;
    public Vector3 randomRotation = Vector3.up*360f;

}

public class ShipWreckGenerator : MonoBehaviour {


    public WreckData[] data;


    public const string WRECK_KEY = "WRECK";

    public InstanceSave saveModule;
    public IslandInfo info;

    public float radius = 3f;


    private bool _isActive = false;

    public bool IsActive { get { return _isActive; } }

    public  List<GameObject> spawned;


    /// <summary>
    /// Because _isActive starts false, the SetActive(false) call only reaches info.SetActive and
    /// then returns early. It then registers a single island entry with Danger.Safe and PvP turned
    /// off.
    /// </summary>
    public void Initialize()
    {

        SetActive(false);
        Debug.LogError("[ShipWreckGenerator] info.Initialize");
        info.Initialize(new[]{
            new IslandInfo.IslandData()
            {
                Danger = IslandInfo.Danger.Safe,
                DisplayName ="Ship Wreck",
                PvpEnabled = false

            }


        });
    }
    public void SetActive(bool state)
    {
        // IslandInfo is updated before the same-state check, so it follows every call, even when
        // nothing is spawned or despawned.
        info.SetActive(state);
        if (_isActive == state)
        {
            Debug.LogWarning("Try Set Same State: " + state);
            return;
        }
        if (state)
        {
            Debug.LogWarning("Spawn: ");
            Spawn();
        }
        else
        {
            Debug.LogWarning("Despawn: ");
            Despawn();
        }

        _isActive = state;
    }

    [ContextMenu("Spawn")]
    public void Spawn()
    {
        foreach (var wreckData in data)
        {
            // count is a float, so a fractional count rounds up: 2.5 gives three attempts.
            for (int i = 0; i < wreckData.count; i++)
            {
                if (UnityEngine.Random.value < wreckData.chance)
                {
                    // Scaling by (1,0,1) flattens the random point onto the horizontal plane,
                    // which gives a disc of the set radius; additivePosition then offsets that
                    // point.
                    Vector3 pos = this.transform.position + (Vector3.Scale(UnityEngine.Random.insideUnitSphere*radius,
                                       Vector3.one - Vector3.up)) + wreckData.additivePosition;

                    GameObject inst = Instantiate(wreckData.obj, pos,Quaternion.Euler(wreckData.rotation));
                    // The random extra rotation is converted into the instance's local space and
                    // applied on top of the base rotation.
                    inst.transform.rotation *= Quaternion.Euler(inst.transform.InverseTransformVector(wreckData.randomRotation * UnityEngine.Random.value));

                    if (wreckData.mat != null)
                    {
                        // Renderer.materials returns a copy of the array, so the copy is edited
                        // and assigned back. Every slot receives the same material.
                        var materials = inst.GetComponent<Renderer>().materials;
                        for (var matIndex = 0; matIndex < materials.Length; matIndex++)
                        {
                           
                            materials[matIndex] =
                                wreckData.mat;
                        }
                        inst.GetComponent<Renderer>().materials = materials;
                    }


                    // Обход коллизии с другими объектами
                    BoxCollider box = inst.GetComponent<BoxCollider>();

                    // The prefab must have a BoxCollider. The instance's own box is filtered out
                    // of the overlap results.
                    var allHits = Physics.OverlapBox(inst.transform.position, box.size/2, inst.transform.rotation).Where(x => x != box).ToArray();
                    // Tries up to ten new positions. If all of them overlap, the wreck stays at
                    // the last position tried.
                    for (int j = 0; allHits.Length > 0 && j < 10; j++)
                    {
                        pos = this.transform.position + (Vector3.Scale(UnityEngine.Random.insideUnitSphere * radius,
                                      Vector3.one - Vector3.up));
                        inst.transform.position = pos + wreckData.additivePosition;
                        allHits = Physics.OverlapBox(inst.transform.position, box.size / 2, inst.transform.rotation, -1, QueryTriggerInteraction.Ignore).Where(x => x != box).ToArray();
                    }

                    // Parenting and tracking happen whether or not a free spot was found, so
                    // Despawn and Save still see the wreck.
                    inst.transform.parent = this.transform;


                    spawned.Add(inst);

                }
            }
            
        }
    }


    /// <summary>
    /// Rebuilds saved wrecks through SmartPool at their stored position and rotation, matching each
    /// one to a prefab by name. Entries with no matching prefab are skipped. This path does no
    /// chance roll and no overlap check.
    /// </summary>
    public  void Spawn(SerialArray arr)
    {
        foreach (var savedWreck  in arr.SerialObjects)
        {
            var findWreck = data.FirstOrDefault(x => x.obj.name == savedWreck.ObjectName);
            if (findWreck == null)
            {
                continue;
            }

            GameObject inst = AutoSingletonMonoBehaviour<SmartPool>.Instance.Spawn(findWreck.obj,
                savedWreck.Position, savedWreck.Rotation);

            if (findWreck.mat != null)
            {
                var materials = inst.GetComponent<Renderer>().materials;
                for (var matIndex = 0;
                    matIndex < materials.Length;
                    matIndex++)
                {

                    materials[matIndex] =
                        findWreck.mat;
                }
                inst.GetComponent<Renderer>().materials = materials;
            }

            inst.transform.parent = this.transform;


            spawned.Add(inst);


        }
    }



    /// <summary>
    /// Returns every tracked wreck that still exists to SmartPool, skips destroyed ones, and then
    /// clears the whole list.
    /// </summary>
    public void Despawn()
    {




        foreach (var wreck in spawned)
        {
            if (wreck)
            {
                AutoSingletonMonoBehaviour<SmartPool>.Instance.Despawn(wreck);
            }

        }
        spawned.Clear();
    }


    [ContextMenu("DestroyAll")]
    public void DestroyAll()
    {
        foreach (var wreck in spawned)
        {
            if (wreck)
            {
                DestroyImmediate(wreck);
            }

        }
        spawned.Clear();
    }








    /// <summary>
    /// Shows the spawn radius in the scene view.
    /// </summary>
    void OnDrawGizmos()
    {
        Gizmos.color = Color.black;

        Gizmos.DrawWireSphere(this.transform.position,radius);
       
    }

    public void Save()
    {
        // Only existing active objects are saved. Each name is cut at the first '(', so "Crate(Clone)" is
        // saved as "Crate" and matches the prefab name that Load looks up.
        var arr = new SerialArray
        (
            spawned.Where(x => x && x.activeSelf).Select(x =>
                new SerialObject(x, x.name.Split(new char[] { '(' })[0])).ToArray()
        );

        string json = JsonUtility.ToJson(arr);


        // The key combines the save module's HandlerId with WRECK_KEY and is stored separately for
        // each save slot.
        SaveController.WriteKey(saveModule.HandlerId + WRECK_KEY, json, SaveController.GlobalSaveId);

    }


    /// <summary>
    /// If this slot has saved wrecks, it rebuilds them, marks the generator active without calling
    /// SetActive (so no random wrecks are rolled), and returns true. Otherwise it returns false and
    /// changes nothing.
    /// </summary>
    public bool Load()
    {
        if (SaveController.HasKey(saveModule.HandlerId + WRECK_KEY, SaveController.GlobalSaveId))
        {
            var json = SaveController.GetKey<string>(saveModule.HandlerId + WRECK_KEY, SaveController.GlobalSaveId);

            var arr = JsonUtility.FromJson<SerialArray>(json);

            Spawn(arr);

            _isActive = true;
            info.SetActive(_isActive);

            return  true;



        }
        return false;
    }


    /// <summary>
    /// Removes only the stored layout; wrecks already spawned stay in the scene.
    /// </summary>
    public void Delete()
    {
        SaveController.DeleteKey(saveModule.HandlerId + WRECK_KEY,SaveController.GlobalSaveId);
    }
}
