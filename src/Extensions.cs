/*
 * Static helpers for a three-dimensional grid stored as a jagged array indexed [x][z][y], while
 * positions are given and returned as Vector3(x, y, z), so the order of y and z differs between
 * index and vector. Bounds checks guard each grid read and write: out-of-range reads give
 * default(T) and out-of-range writes return false. Box queries walk an inclusive cube of cells
 * through those guarded reads. Converters copy a BuildObject grid into parallel grids of
 * positions, names or rotations. The two GetNearestAvalibleDot overloads use MatrixManager lookups
 * and these grid helpers to pick the closest build dot of a given type whose target cell is free
 * and supported.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GALMEZA.Patterns;
using UnityEngine;
using Random = UnityEngine.Random;

public static class Extensions
{
    [ContextMenu("Randomize Weather")]
    public static T RandomWithPercants<T>(T[] data, float[] percents)
    {
        // A length mismatch only logs a warning; both loops still index percents by the length of
        // data.
        if (data.Length != percents.Length)
        {
            Debug.LogWarning("Different Length");
        }

        T element = default(T);
        float pick = Random.value;
        float summ = 0;
        for (int i = 0; i < data.Length; i++)
        {
            summ += percents[i];
        }

        pick *= summ;
        summ = 0;
        for (int i = 0; i < data.Length; i++)
        {
            summ += percents[i];
            if (pick < summ)
            {
                element = data[i];
                break;
            }
        }

        return element;
    }

    /// <summary>
    /// Returns true when the position lies outside the grid. x is checked against the outer length,
    /// z against matrix[0] and y against matrix[0][0], so every row is assumed to share those
    /// lengths. Fractions count: on an axis of length 3, x 2.5 is out of range because 2 &lt; 2.5.
    /// </summary>
    public static bool CheckOutOfRange<T>(this T[][][] matrix, Vector3 position)
    {
        if (position.x < 0 || position.z < 0 || position.y < 0)
        {
            return true;
        }

        if (matrix.Length - 1 < position.x)
        {
            return true;
        }

        if (matrix[0].Length - 1 < position.z)
        {
            return true;
        }

        if (matrix[0][0].Length - 1 < position.y)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Same test on integers; note the argument order here is (x, y, z), while GetElement and
    /// SetElement take (x, z, y).
    /// </summary>
    public static bool CheckOutOfRange<T>(this T[][][] matrix, int x, int y, int z)
    {
        if (x < 0 || z < 0 || y < 0)
        {
            return true;
        }

        if (matrix.Length - 1 < x)
        {
            return true;
        }

        if (matrix[0].Length - 1 < z)
        {
            return true;
        }

        if (matrix[0][0].Length - 1 < y)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Scans every cell in x, z, y order and records each cell equal to item as Vector3(x, y, z),
    /// reading inner lengths row by row; returns an empty list when nothing matches.
    /// </summary>
    public static List<Vector3> FindPositions<T>(this T[][][] matrix, T item) where T : MonoBehaviour
    {
        List<Vector3> positions = new List<Vector3>();
        for (int x = 0; x < matrix.Length; x++)
        {
            for (int z = 0; z < matrix[x].Length; z++)
            {
                for (int y = 0; y < matrix[x][z].Length; y++)
                {
                    if (matrix[x][z][y] == item)
                    {
                        positions.Add(new Vector3(x, y, z));
                    }
                }
            }
        }

        return positions;
    }

    /// <summary>
    /// Returns the first match in the same scan order, or Vector3.zero when item is absent, which
    /// looks the same as a match at cell (0, 0, 0).
    /// </summary>
    public static Vector3 FindPosition<T>(this T[][][] matrix, T item) where T : MonoBehaviour
    {
        for (int x = 0; x < matrix.Length; x++)
        {
            for (int z = 0; z < matrix[x].Length; z++)
            {
                for (int y = 0; y < matrix[x][z].Length; y++)
                {
                    if (matrix[x][z][y] == item)
                    {
                        return new Vector3(x, y, z);
                    }
                }
            }
        }

        return new Vector3();
    }

    /// <summary>
    /// Builds a grid of the same jagged shape holding each object's world position, with
    /// Vector3.zero in empty cells, so a zero entry alone does not prove the cell is empty.
    /// </summary>
    public static Vector3[][][] ToVector3(this BuildObject[][][] placeItems)
    {
        Vector3[][][] vectors = new Vector3[placeItems.Length][][];
        for (int x = 0; x < placeItems.Length; x++)
        {
            vectors[x] = new Vector3[placeItems[x].Length][];
            for (int z = 0; z < placeItems[x].Length; z++)
            {
                vectors[x][z] = new Vector3[placeItems[x][z].Length];
                for (int y = 0; y < placeItems[x][z].Length; y++)
                {
                    if (placeItems[x][z][y] != null)
                    {
                        vectors[x][z][y] = placeItems[x][z][y].transform.position;
                    }
                    else
                    {
                        vectors[x][z][y] = Vector3.zero;
                    }
                }
            }
        }

        return vectors;
    }

    /// <summary>
    /// Reads cell [x][z][y] and returns default(T) for any out-of-range index instead of throwing.
    /// </summary>
    public static T GetElement<T>(this T[][][] matrix, int x, int z, int y)
    {
        if (matrix.CheckOutOfRange(x, y, z))
        {
            return default(T);
        }

        return matrix[x][z][y];
    }

    /// <summary>
    /// Collects elements in the inclusive box from position - size to position + size on each axis,
    /// with the bounds truncated to int. Example: position (2, 0, 2) with size (1, 0, 1) visits x 1
    /// to 3, z 1 to 3 and y 0, nine cells. Cells outside the grid read as null and are skipped.
    /// </summary>
    public static T[] GetElements<T>(this T[][][] matrix, Vector3 position, Vector3 size)
        where T : MonoBehaviour
    {
        List<T> elements = new List<T>();
        for (int x = (int) (position.x - size.x); x < (int) (position.x + size.x) + 1; x++)
        {
            for (int z = (int) (position.z - size.z); z < (int) (position.z + size.z) + 1; z++)
            {
                for (int y = (int) (position.y - size.y); y < (int) (position.y + size.y) + 1; y++)
                {
                    // The Unity object bool conversion is false for null and for destroyed
                    // objects.
                    if (matrix.GetElement(x, z, y))
                    {
                        elements.Add(matrix.GetElement(x, z, y));
                    }
                }
            }
        }

        return elements.ToArray();
    }

    /// <summary>
    /// Components are truncated to int and passed in (x, z, y) order to match the [x][z][y] layout.
    /// </summary>
    public static T GetElement<T>(this T[][][] matrix, Vector3 vector)
    {
        return matrix.GetElement((int) vector.x, (int) vector.z, (int) vector.y);
    }

    public static bool SetElement<T>(this T[][][] matrix, T element, Vector3 vector)
    {
        return matrix.SetElement(element, (int) vector.x, (int) vector.z, (int) vector.y);
    }

    /// <summary>
    /// Writes only inside the grid, and the return value reports whether the write happened.
    /// </summary>
    public static bool SetElement<T>(this T[][][] matrix, T element, int x, int z, int y)
    {
        if (matrix.CheckOutOfRange(x, y, z))
        {
            return false;
        }

        matrix[x][z][y] = element;
        return true;
    }

    public static bool CheckElements<T>(this T[][][] matrix)
    {
        return false;
    }

    /// <summary>
    /// Maps each object to its GameObject name cut before the first '(', so "Wall(Clone)" gives
    /// "Wall", while "Wall (1)" keeps its trailing space; empty cells become string.Empty.
    /// </summary>
    public static string[][][] ToObjectId(this BuildObject[][][] elements)
    {
        string[][][] vectors = new string[elements.Length][][];
        for (int x = 0; x < elements.Length; x++)
        {
            vectors[x] = new string[elements[x].Length][];
            for (int z = 0; z < elements[x].Length; z++)
            {
                vectors[x][z] = new string[elements[x][z].Length];
                for (int y = 0; y < elements[x][z].Length; y++)
                {
                    if (elements[x][z][y] != null)
                    {
                        vectors[x][z][y] = elements[x][z][y].gameObject.name.Split('(')[0];
                    }
                    else
                    {
                        vectors[x][z][y] = string.Empty;
                    }
                }
            }
        }

        return vectors;
    }

    /// <summary>
    /// Copies world rotations; empty cells get new Quaternion(), whose components are all zero
    /// rather than Quaternion.identity.
    /// </summary>
    public static Quaternion[][][] ToRotation(this BuildObject[][][] elements)
    {
        Quaternion[][][] vectors = new Quaternion[elements.Length][][];
        for (int x = 0; x < elements.Length; x++)
        {
            vectors[x] = new Quaternion[elements[x].Length][];
            for (int z = 0; z < elements[x].Length; z++)
            {
                vectors[x][z] = new Quaternion[elements[x][z].Length];
                for (int y = 0; y < elements[x][z].Length; y++)
                {
                    if (elements[x][z][y] != null)
                    {
                        vectors[x][z][y] = elements[x][z][y].transform.rotation;
                    }
                    else
                    {
                        vectors[x][z][y] = new Quaternion();
                    }
                }
            }
        }

        return vectors;
    }

    /// <summary>
    /// Linear scan by squared distance, which ranks points the same as true distance without a
    /// square root; among equally near points the first wins, and an empty array returns
    /// Vector3.zero.
    /// </summary>
    public static Vector3 Nearest(this Vector3[] dots, Vector3 target)
    {
        var closestDistanceSqr = Mathf.Infinity;
        var distanceSqr = Mathf.Infinity;
        var closestIndex = -1;

        for (var i = 0; i < dots.Length; i++)
        {
            distanceSqr = (target - dots[i]).sqrMagnitude;
            if (distanceSqr < closestDistanceSqr)
            {
                closestDistanceSqr = distanceSqr;
                closestIndex = i;
            }
        }

        return closestIndex >= 0 ? dots[closestIndex] : new Vector3();
    }


    /// <summary>
    /// Same scan over hit points; an empty array returns a default RaycastHit.
    /// </summary>
    public static RaycastHit Nearest(this RaycastHit[] hits, Vector3 target)
    {
        var closestDistanceSqr = Mathf.Infinity;
        var distanceSqr = Mathf.Infinity;
        var closestIndex = -1;

        for (var i = 0; i < hits.Length; i++)
        {
            distanceSqr = (target - hits[i].point).sqrMagnitude;
            if (distanceSqr < closestDistanceSqr)
            {
                closestDistanceSqr = distanceSqr;
                closestIndex = i;
            }
        }

        return closestIndex >= 0 ? hits[closestIndex] : new RaycastHit();
    }

    /// <summary>
    /// Counts non-null cells in the same inclusive box as GetElements, treating out-of-range cells
    /// as empty. With size (1, 0, 1) the box is a 3 by 3 square on one layer, so the count is at
    /// most nine.
    /// </summary>
    public static int NotNullCount(this Matrix<BuildObject> matrix, Vector3 position, Vector3 size)
    {
        int count = 0;
        for (int x = (int) (position.x - size.x); x < (int) (position.x + size.x) + 1; x++)
        {
            for (int z = (int) (position.z - size.z); z < (int) (position.z + size.z) + 1; z++)
            {
                for (int y = (int) (position.y - size.y); y < (int) (position.y + size.y) + 1; y++)
                {
                    BuildObject element = matrix.Elements.GetElement(x, z, y);
                    if (element != null)
                    {
                        count++;
                    }
                }
            }
        }

        return count;
    }

    /// <summary>
    /// Gathers the box's objects that are of type T; the is test also drops nulls.
    /// </summary>
    public static List<T> NotNullElements<T>(this Matrix<BuildObject> matrix, Vector3 position, Vector3 size)
        where T : class
    {
        List<T> elements = new List<T>();
        for (int x = (int) (position.x - size.x); x < (int) (position.x + size.x) + 1; x++)
        {
            for (int z = (int) (position.z - size.z); z < (int) (position.z + size.z) + 1; z++)
            {
                for (int y = (int) (position.y - size.y); y < (int) (position.y + size.y) + 1; y++)
                {
                    BuildObject element = matrix.Elements.GetElement(x, z, y);
                    if (element is T)
                    {
                        elements.Add(element as T);
                    }
                }
            }
        }

        return elements;
    }

    /// <summary>
    /// Like NotNullElements, but pairs each match with its cell as Vector3(x, y, z).
    /// </summary>
    public static List<Pair<T, Vector3>> NotNullElementsPositions<T>(this Matrix<BuildObject> matrix, Vector3 position,
        Vector3 size) where T : class
    {
        List<Pair<T, Vector3>> elements = new List<Pair<T, Vector3>>();
        for (int x = (int) (position.x - size.x); x < (int) (position.x + size.x) + 1; x++)
        {
            for (int z = (int) (position.z - size.z); z < (int) (position.z + size.z) + 1; z++)
            {
                for (int y = (int) (position.y - size.y); y < (int) (position.y + size.y) + 1; y++)
                {
                    BuildObject element = matrix.Elements.GetElement(x, z, y);
                    if (element is T)
                    {
                        elements.Add(new Pair<T, Vector3>()
                        {
                            first = element as T,
                            second = new Vector3(x, y, z)
                        });
                    }
                }
            }
        }

        return elements;
    }

    /// <summary>
    /// Serializable two-field holder, used above to pair an element with its grid cell.
    /// </summary>
    [Serializable]
    public class Pair<T1, T2>
    {
        public T1 first;
        public T2 second;
    }

    [Serializable]
    public class GameObjectVector3Pair
    {
        public GameObject first;
        public Vector3 second;
    }

    /// <summary>
    /// Keeps only dots of the requested type, then returns the dot nearest to position whose grid
    /// cell is free and passes MatrixManager.IsStable, or null if none qualifies. A dot's world
    /// spot is the carcass position plus WorldLocalDelta turned and scaled by the root transform.
    /// </summary>
    public static CarcassDot GetNearestAvalibleDot(this CarcassDot[] dot, BuildData rootBuildObject, Vector3 position,
        BuildType type)
    {
        dot = dot.Where(x => x.BuildType == type).ToArray();
        // Debug.Assert only reports; an empty filtered array still falls through and returns null.
        Debug.Assert(dot.Length > 0, "Not Found Carcass");
        var closestDistanceSqr = Mathf.Infinity;
        var distanceSqr = Mathf.Infinity;
        var closestIndex = -1;
        var matrix = MatrixManager.Instance.FindMatrixById(rootBuildObject.MatrixId);
        for (var i = 0; i < dot.Length; i++)
        {
            Vector3 worldPosition =
                rootBuildObject.CarcassTransform.position +
                rootBuildObject.transform.TransformVector(dot[i].WorldLocalDelta);
            distanceSqr = (position - worldPosition).sqrMagnitude;
            if (distanceSqr < closestDistanceSqr)
            {
                // The root's grid cell plus the dot's MatrixLocalDelta is the cell the new piece
                // would fill. The checks run only for dots nearer than the current best, so a near
                // dot that is rejected lets a farther free one win.
                var rootPositionMatrix = matrix.Elements.FindPosition(rootBuildObject);
                if (matrix.Elements.GetElement(rootPositionMatrix + dot[i].MatrixLocalDelta) != null)
                {
                    continue;
                }

                if (!MatrixManager.Instance.IsStable(matrix, type, rootPositionMatrix + dot[i].MatrixLocalDelta))
                {
                    continue;
                }

                closestDistanceSqr = distanceSqr;
                closestIndex = i;
            }
        }

        return closestIndex < 0 ? null : dot[closestIndex];
    }

    /// <summary>
    /// Same nearest free dot search for connection dots, measured from each dot's BuildTransform
    /// and offset by Delta from the first grid cell that holds the root.
    /// </summary>
    public static ConnectionDot GetNearestAvalibleDot(this ConnectionDot[] dot, BuildData rootBuildObject, Vector3 position,
        BuildType type)
    {
        
        dot = dot.Where(x => x.BuildType == type).ToArray();
        Debug.Assert(dot.Length > 0, "Not Found Carcass");
        var closestDistanceSqr = Mathf.Infinity;
        var distanceSqr = Mathf.Infinity;
        var closestIndex = -1;
        var matrix = MatrixManager.Instance.FindMatrixById(rootBuildObject.MatrixId);
        for (var i = 0; i < dot.Length; i++)
        {
            distanceSqr = (position - dot[i].BuildTransform.position).sqrMagnitude;
            if (distanceSqr < closestDistanceSqr)
            {
                var rootPositionMatrix = matrix.Elements.FindPositions(rootBuildObject);
                if (rootPositionMatrix == null || rootPositionMatrix.Count == 0)
                {
                    Debug.Log("Not Found Root Positions");
                    continue;
                }
                
                if (matrix.Elements.GetElement(rootPositionMatrix.FirstOrDefault() + dot[i].Delta) != null)
                {
                    continue;
                }

                // For targets more than two layers up, the 3 by 3 square around the root's x and
                // z, one layer below the target, must hold at least three objects. Example: with
                // the root at y 0 and Delta.y 3, layer 2 is checked.
                if (dot[i].Delta.y > 2)
                {
                    
                    Debug.Log("Check matrix Final Dot " + (rootPositionMatrix.FirstOrDefault() + Vector3.up * (dot[i].Delta.y - 1 + 1)).ToString());
                    if (matrix.NotNullCount((rootPositionMatrix.FirstOrDefault() + Vector3.up * (dot[i].Delta.y - 1)),
                        Vector3.right + Vector3.forward) < 3)
                    {
                        continue;
                    }
                }

                closestDistanceSqr = distanceSqr;
                closestIndex = i;
            }
        }

        return closestIndex < 0 ? null : dot[closestIndex];
    }
}
