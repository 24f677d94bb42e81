/*
 * Keeps a square grid of water tiles, each paired with a ground tile, centred on a followed
 * transform. It moves pooled objects rather than creating new ones. Init sizes the grid. Each
 * frame, Update works out every cell's snapped position, and only for cells whose position changed
 * (or that have no tile yet) does it spawn missing objects once from SmartPool and move them.
 * Cells keep their objects, so the tile count stays at (raduis / scale) squared.
 */
using System.Collections.Generic;
using UnityEngine;
using GALMEZA.Patterns;

public class WaterManager : MonoBehaviour 

{
    public Transform FollowTransform;
	public GameObject WaterPrefab;
    public GameObject GroundPrefab;

    public Vector3 spawnOffset;
    public Vector3 spawnGroundOffset;

    public List<GameObject> spawned;
    public PairVector3GameObject[][] positionToSpawn;

    public Vector3 PositionToSpawn;

    public int raduis = 200;
    public int scale = 100;
    private List<GameObject> despawn = new List<GameObject>();
    public float delay = float.MinValue;

	// Use this for initialization
	void Start ()
	{
        Init();
	}

    [ContextMenu("Init")]
    void Init()
    {
        // Integer division sets the number of cells per side: the defaults 200 / 100 give a 2 x 2
        // grid, and a raduis below scale gives no cells.
        positionToSpawn = new PairVector3GameObject[raduis / scale][];
        for (int i = 0; i < positionToSpawn.Length; i++)
        {
            positionToSpawn[i] = new PairVector3GameObject[raduis / scale];
        }
    }
    // Update is called once per frame
    void Update()
    {
        if (!FollowTransform)
            return;

        if (Time.time < delay + 0.3f)
        {
            delay = Time.time;
            return;
        }
        if (positionToSpawn != null)
        {
            for (int i = 0; i < positionToSpawn.Length; i++)
            {
                for (int j = 0; j < positionToSpawn[i].Length; j++)
                {
                    // Vector3.Scale with (1, 0, 1) drops the height, and the cell offset minus
                    // half of raduis spreads the grid around the target. With the defaults, cell
                    // (0, 0) sits at -100, -100 and cell (1, 1) at 0, 0 from the snapped point.
                    Vector3 newPos = Vector3.Scale(FollowTransform.position.Round(scale), Vector3.forward + Vector3.right) +
                                     new Vector3(scale * i, 0, scale * j) - new Vector3(raduis / 2, 0, raduis / 2);

                    // Skipping unchanged cells that hold a tile means tiles move only when the snapped target
                    // position steps to a new value.
                    if (positionToSpawn[i][j].vector != newPos || positionToSpawn[i][j].go == null)
                    {
                        positionToSpawn[i][j].vector = newPos;
                        if (positionToSpawn[i][j].go == null)
                        {
                            positionToSpawn[i][j].go = SmartPool.Instance.Spawn(WaterPrefab);
                            positionToSpawn[i][j].go.transform.SetParent(transform);
                        }
                        if (positionToSpawn[i][j].ground == null)
                        {
                            positionToSpawn[i][j].ground = SmartPool.Instance.Spawn(GroundPrefab);
                            positionToSpawn[i][j].ground.transform.SetParent(transform);
                        }
                        positionToSpawn[i][j].ground.transform.position = newPos + spawnGroundOffset;
                        positionToSpawn[i][j].go.transform.position = newPos;
                    }
                }
            }
        }
    }
}
