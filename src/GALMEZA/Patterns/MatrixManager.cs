/*
 * Keeps each building structure as a 3D grid of BuildObject cells whose id is the instance id of
 * the BuildData that started it, and handles placing, removing and collapsing pieces in those
 * grids. Placing goes through NewElement, which either starts a new grid or expands the root's
 * grid at the carcass dot's offset and then calls SetActiveCombines(false) between side
 * neighbours. Removal goes through DeleteElementWithDependencies, which takes the piece out and
 * then walks carcass dots recursively, dropping each unstable piece three cells down or destroying
 * it when the cell below is taken. IsStable judges support by counting occupied cells. Save and
 * Loading turn the grids into two database tables and back (one row per occupied cell, one pivot
 * per grid), driven by SaveController events.
 */
using static DataBaseManager;
using Game;
using GALMEZA.Game.SaveLoadModule;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;

namespace GALMEZA.Patterns
{
    /// <summary>
    /// Singleton; MatrixList is the only registry FindMatrixById searches, so a grid not added here
    /// is invisible to placement, deletion and saving.
    /// </summary>
    public class MatrixManager : Singleton<MatrixManager>
    {
        /// <summary>
        /// Loading clears and refills this list, so Matrix references held from before a load no
        /// longer match what is stored here.
        /// </summary>
        public List<Matrix<BuildObject>> MatrixList = new List<Matrix<BuildObject>>();
        /// <summary>
        /// Static, so all Build calls share it; each Build destroys the previous batch before
        /// creating a new one.
        /// </summary>
        private static List<GameObject> debugPrimitives = new List<GameObject>(10);
        /// <summary>
        /// Same value as the literal 3 cells that DropDownElement lowers a piece by in the grid.
        /// </summary>
        public const int MATRIX_SIZE_Y = 3;
        /// <summary>
        /// Same value as the literal 4 world units DropDownElement moves the transform, so one drop
        /// is 3 cells in the grid but 4 units in the scene.
        /// </summary>
        public const int WORLD_SIZE_Y = 4;

        /// <summary>
        /// The item's instance id becomes both the grid's Id and the item's MatrixId, which is how
        /// later placements against this root find the same grid.
        /// </summary>
        public void NewMatrix(BuildData placeItem)
        {
            Matrix<BuildObject> matrix = new Matrix<BuildObject>(placeItem.GetInstanceID(), placeItem, placeItem.transform.rotation);
            Debug.LogWarning("Crating New Matrix: " + placeItem.GetInstanceID());
            placeItem.MatrixId = placeItem.GetInstanceID();
            MatrixList.Add(matrix);
        }

        /// <summary>
        /// Linear search returning the first grid with this id, or null when none matches.
        /// </summary>
        public Matrix<BuildObject> FindMatrixById(int id)
        {
            return MatrixList.FirstOrDefault(matrix => matrix.Id == id);
        }

        /// <summary>
        /// Debug view: clears the previous batch, then creates one primitive per non-null cell
        /// whose BuildType is not Null, choosing the shape by type.
        /// </summary>
        public static void Build<T>(T[][][] matrix) where T : BuildObject
        {
            foreach (var item in debugPrimitives)
            {
                UnityEngine.Object.Destroy(item);
            }
            debugPrimitives.Clear();

            // Jagged order is [z][y][x]; each level's length is read on its own, so rows may
            // differ in length.
            for (int z = 0; z < matrix.Length; z++)
            {
                for (int y = 0; y < matrix[z].Length; y++)
                {
                    for (int x = 0; x < matrix[z][y].Length; x++)
                    {
                        GameObject primitive = null;
                        // Empty cells and Null-type entries create nothing and are not tracked in
                        // debugPrimitives.
                        if (matrix[z][y][x] == null) continue;
                        switch (matrix[z][y][x].BuildType)
                        {
                            case BuildType.Null:
                                continue;
                            case BuildType.Foundation:
                                primitive = GameObject.CreatePrimitive(PrimitiveType.Cube);
                                break;
                            case BuildType.Floor:
                                primitive = GameObject.CreatePrimitive(PrimitiveType.Cube);
                                break;
                            case BuildType.Wall:
                                primitive = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                                break;
                            case BuildType.Stairs:
                                primitive = GameObject.CreatePrimitive(PrimitiveType.Quad);
                                break;
                            case BuildType.Pole:
                                primitive = GameObject.CreatePrimitive(PrimitiveType.Cylinder);
                                break;
                            case BuildType.Roof:
                                primitive = GameObject.CreatePrimitive(PrimitiveType.Cube);
                                break;
                            // Unlisted types still get a cube so every non-Null element stays
                            // visible.
                            default:
                                primitive = GameObject.CreatePrimitive(PrimitiveType.Cube);
                                Debug.Log("Type not found.");
                                break;
                        }
                        debugPrimitives.Add(primitive);
                        // Indices are swapped: the y index becomes world X and the x index world
                        // Y, so cell [z=2][y=1][x=0] lands at (1, 0, 2).
                        primitive.transform.position = new Vector3(y, x, z);
                    }
                }
            }
        }

        public void PrintMatrix<T>(Matrix<T> matrix) where T : MonoBehaviour
        {
        }

        /// <summary>
        /// Attaches placeItem to rootItem's grid at the offset stored on dot. Without a dot or a
        /// root, the piece starts its own grid if it is a BuildData; any other piece is only logged
        /// and joins no grid.
        /// </summary>
        public void NewElement(BuildData rootItem, BuildObject placeItem, CarcassDot dot)
        {
            if (dot == null)
            {
                Debug.LogError("CREATE NEW MATRIX! NO CarcassDot");
            }
            if (dot == null || rootItem == null)
            {
                // Unity's object-to-bool conversion: true only when the cast succeeds and the
                // object has not been destroyed.
                if (placeItem as BuildData)
                {
                    Debug.LogError("CREATE NEW MATRIX! NO ROOT");
                    NewMatrix(placeItem as BuildData);
                }
                else
                {
                    Debug.LogError("CANT CREATE NEW MATRIX! NO DATA");
                }
                return;
            }
            Vector3 delta = dot.MatrixLocalDelta;

            Debug.Log("DELTA: " + (dot == null ? "NULL" : delta.ToString()));
            // MatrixId must name the root's grid so later DeleteElement and MoveDependencies calls
            // look in the same grid.
            placeItem.MatrixId = rootItem.MatrixId;
            placeItem.Parent = rootItem;
            // The result is used without a null check, so the root's MatrixId must name a grid in
            // MatrixList.
            Matrix<BuildObject> matrix = FindMatrixById(rootItem.MatrixId);
            // int casts truncate toward zero, e.g. delta (1.9, -0.5, 2) becomes cell offset (1, 0,
            // 2).
            matrix.ExpandMatrixWithElement((int)delta.x, (int)delta.y, (int)delta.z, placeItem, rootItem);
            PrintMatrix(matrix);

            // Uses the first cell the piece now occupies; if it is found nowhere, FirstOrDefault
            // yields Vector3.zero.
            DeactivateCombines(matrix, placeItem, matrix.Elements.FindPositions(placeItem).FirstOrDefault());
            placeItem.MatrixId = rootItem.MatrixId;
        }

        /// <summary>
        /// Only removes the piece from its grid; no stability pass runs, unlike
        /// DeleteElementWithDependencies.
        /// </summary>
        public void DeleteElement(BuildObject placeItem)
        {
            Matrix<BuildObject> matrix = FindMatrixById(placeItem.MatrixId);
            matrix.RemoveElement(placeItem);
        }

        /// <summary>
        /// The piece's cell is read first, while it is still in the grid, because FindPositions is
        /// what locates it.
        /// </summary>
        public void DeleteElementWithDependencies(BuildObject buildObject, Matrix<BuildObject> matrix = null)
        {
            if (matrix == null)
            {
                matrix = FindMatrixById(buildObject.MatrixId);
            }
            Vector3 buildDataMatrixPosition = matrix.Elements.FindPositions(buildObject).FirstOrDefault();
            
            matrix.RemoveElement(buildObject);
            
            // The cast gives null for pieces that are not BuildData; MoveDependencies then logs
            // and returns, leaving only the FindDependenciess pass below.
            MoveDependencies(buildObject as BuildData, buildDataMatrixPosition, matrix);

            // Only Wall and Pole return a list; other types give null and skip the loop.
            List<BuildObject> dependencies = FindDependenciess(matrix, buildObject, buildDataMatrixPosition);

            if (dependencies != null)
            {
                Debug.LogWarning("Build Object Dependencies " + dependencies.Count);
                foreach (var dependency in dependencies)
                {
                    // If the dependency is no longer in the grid, FirstOrDefault gives
                    // Vector3.zero, and MoveDependencies drops it only if it actually occupies the
                    // cell it is given.
                    MoveDependencies(dependency, matrix.Elements.FindPositions(dependency).FirstOrDefault(), matrix);
                }
            }
            PrintMatrix(matrix);
        }
        
        /// <summary>
        /// Collapse pass over the carcass dots of buildData: unstable non-BuildData pieces at those
        /// dots are removed and destroyed outright, and unstable BuildData pieces are then handed
        /// to MoveDependencies.
        /// </summary>
        public void DeleteDependencies(BuildData buildData, Vector3 buildDataMatrixPosition, Matrix<BuildObject> matrix = null)
        {
            if (buildData == null)
            {
                Debug.LogError("Build Data Not Found");
                return;
            }
            if (matrix == null)
            {
                matrix = FindMatrixById(buildData.MatrixId);
            }
            // Plain pieces are handled first, so the second loop reads the grid after they are
            // gone and skips their emptied cells.
            foreach (var carcassDot in buildData.CarcassAsset.Dots)
            {
                var pos = buildDataMatrixPosition + carcassDot.MatrixLocalDelta;
                BuildObject bo = matrix.Elements.GetElement(pos);
                if (bo == null)
                {
                    continue;
                }
                if (bo as BuildData)
                {
                    continue;
                }
                // Stability is checked at the dot's cell, the same cell bo was read from.
                if (IsStable(matrix, bo, buildDataMatrixPosition + carcassDot.MatrixLocalDelta))
                {
                    continue;
                }
                matrix.RemoveElement(bo);
                GameObject.Destroy(bo.gameObject);
            }
            
            foreach (var carcassDot in buildData.CarcassAsset.Dots)
            {
                var pos = buildDataMatrixPosition + carcassDot.MatrixLocalDelta;
                BuildObject bo = matrix.Elements.GetElement(pos);
                if (bo == null)
                {
                    continue;
                }
                BuildData bod = bo as BuildData;
                if (bod == null)
                {
                    continue;
                }

                if (IsStable(matrix, bod, pos))
                {
                    continue;
                }

                // MoveDependencies drops this BuildData and cascades through its own carcass dots.
                MoveDependencies(bod, pos, matrix);
            }
        }

        /// <summary>
        /// Returns false when the piece is stable and left as is; otherwise returns true whether it
        /// moved or was destroyed, so callers can't tell those apart from the result.
        /// </summary>
        public bool DropDownElement(Matrix<BuildObject> matrix, BuildObject buildData, Vector3 buildDataMatrixPosition)
        {
            if (!IsStable(matrix, buildData, buildDataMatrixPosition))
            {
                // Target is three cells straight down in grid space, e.g. (2, 5, 1) becomes (2, 2,
                // 1); the world move below is 4 units along the transform's own up.
                Vector3 posDelta = buildDataMatrixPosition - Vector3.up * 3;
                BuildObject occupant = matrix.Elements.GetElement(posDelta);
                if (occupant == null)
                {
                    Debug.LogWarning("Move " + buildData.BuildType + " To Free Position " + posDelta);
                    buildData.transform.position -= buildData.transform.up * 4;
                    // Removed from its old cells before being written to the new ones, so no
                    // reference stays at the old height.
                    matrix.RemoveElement(buildData);
                    matrix.Elements.SetElement(buildData, posDelta);
                    // Fills Size.y cells upward from the target, z = 0 rewriting the cell just
                    // set; e.g. Size.y = 2 fills posDelta and posDelta + up.
                    for (int z = 0; z < buildData.Size.y; z++)
                    {
                        matrix.Elements.SetElement(buildData, posDelta + Vector3.up * (z));
                    }
                }
                else
                {
                    Debug.LogError("Position Isnt Free " + posDelta);
                    // No room below: the piece leaves the grid and its GameObject is destroyed.
                    matrix.RemoveElement(buildData);
                    GameObject.Destroy(buildData.gameObject);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Recursive collapse from buildData: drop it if it is unstable, then drop unstable plain
        /// pieces at its carcass dots, then recurse into BuildData pieces found at those dots.
        /// </summary>
        public void MoveDependencies(BuildObject buildData, Vector3 buildDataMatrixPosition, Matrix<BuildObject> matrix, HashSet<BuildObject> visited = null)
        {
            if (buildData == null)
            {
                Debug.LogError("Build Data Not Found");
                return;
            }
            if (matrix == null)
            {
                matrix = FindMatrixById(buildData.MatrixId);
            }
            if (matrix == null)
            {
                Debug.Log("FindMatrixById" + buildData.MatrixId);
                return;
            }
            if (visited == null)
            {
                visited = new HashSet<BuildObject>();
            }
            // visited is passed through the recursion, so each object is processed once even when
            // carcass dots point back at each other.
            if (!visited.Add(buildData))
            {
                return;
            }

            // a deleted element is no longer in the matrix: only its dependencies move
            if (matrix.Elements.GetElement(buildDataMatrixPosition) == buildData)
            {
                // The drop result is ignored; the carcass walk below still uses the original
                // position.
                DropDownElement(matrix, buildData, buildDataMatrixPosition);
            }

            BuildData carcassOwner = buildData as BuildData;
            // Plain pieces have no carcass dots, so the walk stops at them.
            if (carcassOwner == null || carcassOwner.CarcassAsset == null)
            {
                return;
            }

            // First pass: non-BuildData pieces at each dot are dropped if unstable, and the result
            // is only logged.
            foreach (var carcassDot in carcassOwner.CarcassAsset.Dots)
            {
                var pos = buildDataMatrixPosition + carcassDot.MatrixLocalDelta;
                BuildObject bo = matrix.Elements.GetElement(pos);
                if (bo == null)
                {
                    continue;
                }
                if (bo as BuildData)
                {
                    continue;
                }

                Debug.Log("Droped Down " + bo + DropDownElement(matrix, bo, pos));
            }

            // Second pass reads the grid again, so a cell emptied by the first pass is skipped;
            // BuildData pieces recurse with the same visited set.
            foreach (var carcassDot in carcassOwner.CarcassAsset.Dots)
            {
                var pos = buildDataMatrixPosition + carcassDot.MatrixLocalDelta;
                BuildObject bo = matrix.Elements.GetElement(pos);
                if (bo == null)
                {
                    continue;
                }

                BuildData bod = bo as BuildData;
                if (bod == null)
                {
                    continue;
                }

                MoveDependencies(bod, buildDataMatrixPosition + carcassDot.MatrixLocalDelta, matrix, visited);
            }
        }

        /// <summary>
        /// Only Wall and Pole query the grid; every other type returns null, which callers must
        /// check.
        /// </summary>
        public List<BuildObject> FindDependenciess(Matrix<BuildObject> matrix, BuildObject buildObject, Vector3 matrixPosition)
        {
            switch (buildObject.BuildType)
            {
                case BuildType.Null:
                    break;
                case BuildType.Foundation:
                    return null;
                case BuildType.Floor:
                    return null;
                case BuildType.Wall:
                    // Query starts at matrixPosition + Size with the argument (1, 0, 1); e.g. a
                    // wall at (4, 0, 2) with Size (1, 3, 1) queries from (5, 3, 3).
                    var result = matrix.NotNullElements<BuildObject>(matrixPosition + buildObject.Size, Vector3.one - Vector3.up);
                    Debug.Log(buildObject.BuildType + " " + result);
                    return result;
                case BuildType.Stairs:
                    return null;
                case BuildType.Pole:
                    var res = matrix.NotNullElements<BuildObject>(matrixPosition + buildObject.Size, Vector3.one - Vector3.up);
                    // The logged position adds one extra up, so it is a cell above the position
                    // actually queried.
                    Debug.Log(buildObject.BuildType + " " + res.Count + " " + (matrixPosition + buildObject.Size + Vector3.up));
                    return res;
                case BuildType.Roof:
                    return null;
                default:
                    Debug.LogWarning("Type Not Found");
                    break;
            }
            // Reached only for Null and for types without a case.
            Debug.Log("Object Stable " + buildObject.BuildType);
            return null;
        }

        [Obsolete]
        public bool IsStable(Matrix<BuildObject> matrix, BuildObject buildObject, Vector3 matrixPosition)
        {
            // Only the piece's BuildType is used; the object itself plays no other part.
            return IsStable(matrix, buildObject.BuildType, matrixPosition);
        }

        /// <summary>
        /// Returns false only for a Foundation, Floor, Wall, Pole or Roof lacking support; every
        /// other type, Stairs and FarmFence included, is always stable.
        /// </summary>
        public bool IsStable(Matrix<BuildObject> matrix, BuildType BuildType, Vector3 matrixPosition)
        {
            switch (BuildType)
            {
                case global::BuildType.Null:
                    break;
                case global::BuildType.Foundation:

                    // Foundation queries its own layer rather than the one below, passing (2, 0,
                    // 2), and needs at least one occupied cell.
                    int counter = matrix.NotNullCount(matrixPosition, (Vector3.one - Vector3.up) * 2);
                    if (counter == 0)
                    {
                        return false;
                    }

                    break;
                case global::BuildType.Floor:
                    // Floor needs at least 3 occupied cells in the layer below, queried with (1,
                    // 0, 1); 2 supports makes it unstable.
                    int floorSupports = matrix.NotNullCount(matrixPosition - Vector3.up, Vector3.right + Vector3.forward);
                    if (floorSupports < 3)
                    {
                        return false;
                    }

                    break;
                case global::BuildType.Wall:
                    // Wall needs just one occupied cell in the layer below.
                    int wallSupports = matrix.NotNullCount(matrixPosition - Vector3.up, Vector3.one - Vector3.up);
                    if (wallSupports == 0)
                    {
                        return false;
                    }

                    break;
                case global::BuildType.Stairs:
                    break;
                case global::BuildType.Pole:
                    // Pole uses the same rule as Wall.
                    int poleSupports = matrix.NotNullCount(matrixPosition - Vector3.up, Vector3.one - Vector3.up);
                    if (poleSupports == 0)
                    {
                        return false;
                    }

                    break;
                case global::BuildType.Roof:
                    // Roof uses the same 3-support rule as Floor.
                    int roofSupports = matrix.NotNullCount(matrixPosition - Vector3.up, Vector3.right + Vector3.forward);
                    if (roofSupports < 3)
                    {
                        return false;
                    }
                    break;
                case global::BuildType.FarmFence:
                    break;
                default:
                    break;
            }
            return true;
        }

        #region Physics check

        /// <summary>
        /// Finds side neighbours in a (2, 0, 2) query around matrixPosition and calls
        /// SetActiveCombines(false) on both sides of each contact, with directions rotated by the
        /// grid's rotation.
        /// </summary>
        public static Vector3[] DeactivateCombines(Matrix<BuildObject> matrix, BuildObject buildObject, Vector3 matrixPosition)
        {
            // Keeps offsets whose x and z differ, which drops the piece's own cell and cells with
            // equal x and z offsets: (1, 0, 0) stays, (1, 0, 1) and (0, 0, 0) go.
            var edges = matrix.NotNullElementsPositions<BuildObject>(matrixPosition, (Vector3.right + Vector3.forward) * 2).Where(x => (x.second - matrixPosition).x != (x.second - matrixPosition).z).ToList();

            Vector3[] whatSideAttach = new Vector3[edges.Count];

            for (int i = 0; i < edges.Count; i++)
            {
                // This piece gets the direction from the neighbour toward itself; for a neighbour
                // at +x that is MatrixRotation * (-1, 0, 0), and the next loop gives the neighbour
                // (1, 0, 0).
                buildObject.SetActiveCombines(matrix.MatrixRotation * (matrixPosition - edges[i].second), false);
            }

            for (int i = 0; i < edges.Count; i++)
            {
                edges[i].first.SetActiveCombines(matrix.MatrixRotation * (edges[i].second - matrixPosition), false);
            }

            return whatSideAttach;
        }

        /// <summary>
        /// Same neighbour search as DeactivateCombines, but only this piece's side is changed;
        /// neighbours are untouched.
        /// </summary>
        public static void DeactivateCombinesNearby(Matrix<BuildObject> matrix, BuildObject buildObject, Vector3 matrixPosition)
        {
            var edges = matrix.NotNullElementsPositions<BuildObject>(matrixPosition, (Vector3.right + Vector3.forward) * 2).Where(x => (x.second - matrixPosition).x != (x.second - matrixPosition).z).ToList();
         
            for (int i = 0; i < edges.Count; i++)
            {
                buildObject.SetActiveCombines(matrix.MatrixRotation * (matrixPosition - edges[i].second), false);
            }
        }

        #endregion Physics check

        #region DataBase managment

        /// <summary>
        /// Subscribing here and unsubscribing in OnDisable keeps SaveController's static events
        /// from reaching a disabled manager; the two fetches make sure both tables exist and are
        /// cached before any save or load.
        /// </summary>
        void OnEnable()
        {
            SaveController.OnSave += Save;
            SaveController.OnLoad += Loading;
            GameDataBase.GetCachedTableOrCreate<SaveLoadMatrix.MatrixData>();
            GameDataBase.GetCachedTableOrCreate<SaveLoadMatrix.MatrixPivot>();
        }

        void OnDisable()
        {
            SaveController.OnSave -= Save;
            SaveController.OnLoad -= Loading;
        }

        /// <summary>
        /// If either table is null or empty, the current grids are left untouched. Otherwise
        /// MatrixList is replaced with one grid per pivot, each built from the rows sharing its
        /// MatrixId; rows whose MatrixId has no pivot are not loaded.
        /// </summary>
        public void Loading(int id)
        {
            List<SaveLoadMatrix.MatrixData> savedData = GameDataBase.GetCachedTableOrCreate<SaveLoadMatrix.MatrixData>();
            List<SaveLoadMatrix.MatrixPivot> pivots = GameDataBase.GetCachedTableOrCreate<SaveLoadMatrix.MatrixPivot>();

            if (savedData == null || savedData.Count == 0)
            {
                Debug.LogError("[MatrixManager] -> SAVED DATA NOT FOUND");
                return;
            }
            if (pivots == null || pivots.Count == 0)
            {
                Debug.LogError("[MatrixManager] -> SAVED Pivot NOT FOUND 2");
                return;
            }
            Debug.LogError("[MatrixManager] -> LOADING PIVOT: " + pivots.Count);
            Debug.LogError("[MatrixManager] -> LOADING DATA: " + savedData.Count);

            MatrixList.Clear();
            foreach (SaveLoadMatrix.MatrixPivot pivot in pivots)
            {
                Matrix<BuildObject> matrix = new Matrix<BuildObject>(pivot, savedData.Where(x => x.MatrixId == pivot.MatrixId).ToArray(), pivot.MatrixId);
                MatrixList.Add(matrix);
            }
        }

        /// <summary>
        /// Editor context-menu entry that loads with SaveController.GlobalSaveId.
        /// </summary>
        [ContextMenu("Load")]
        public void Load()
        {
            Loading(SaveController.GlobalSaveId);
        }

        /// <summary>
        /// Writes one MatrixData row per occupied cell and one MatrixPivot per grid, then rewrites
        /// both tables. With no grids it returns before writing, so the stored tables keep their
        /// previous contents.
        /// </summary>
        public void Save(int id)
        {
            if (MatrixList.Count == 0) return;
            // One lazy query per grid, so elements.Length always equals MatrixList.Count; it feeds
            // only the log line.
            var elements = MatrixList.Select(matrix => matrix.Elements.Where(x => x != null)).ToArray();
            Debug.Log("[MatrixManager] -> Save. Count: " + MatrixList.Count + " " + elements.Length);
            List<SaveLoadMatrix.MatrixData> data = new List<SaveLoadMatrix.MatrixData>(elements.Length);
            
            SaveLoadMatrix.MatrixPivot[] pivots = new SaveLoadMatrix.MatrixPivot[MatrixList.Count];
            int counter = 0;
            for (int i = 0; i < MatrixList.Count; i++)
            {
                var matrix = MatrixList[i];
                pivots[i] = new SaveLoadMatrix.MatrixPivot(matrix.Id, matrix.MatrixRotation.eulerAngles, matrix.Size.ToString());
                for (int z = 0; z < matrix.Elements.Length; z++)
                {
                    for (int y = 0; y < matrix.Elements[z].Length; y++)
                    {
                        for (int x = 0; x < matrix.Elements[z][y].Length; x++)
                        {
                            var element = matrix.Elements[z][y][x];
                            // A piece covering several cells produces one row for each of them.
                            if (element == null)
                            {
                                continue;
                            }
                            // The name is cut at the first '(' so a "Wall(Clone)" instance stores
                            // "Wall"; the grid position is written as (z,x,y), e.g.
                            // Elements[1][2][3] becomes "(1,3,2)"; InstanceId is 0 when
                            // InstanceSave is missing or destroyed.
                            data.Add(
                                new SaveLoadMatrix.MatrixData
                                (
                                matrix.Id,
                                element.gameObject.name.Split('(')[0],
                                element.transform.position,
                                element.transform.rotation.eulerAngles, 
                                string.Format("({0},{1},{2})", z, x, y),
                                element.InstanceSave ? element.InstanceSave.HandlerId : 0
                                ));
                            counter++;
                        }
                    }
                }
            }
            SaveLoadMatrix.Save(data, pivots);
            Debug.Log("[MatrixManager] -> SAVED");
        }

        #endregion
    }

    /// <summary>
    /// Persistence helpers: the database row types for cells and pivots, their save entry point,
    /// and generic XML file read and write.
    /// </summary>
    public static class SaveLoadMatrix
    {
        private static readonly string filename = "matrix.txt";
        private static string fullPath
        {
            get
            {
                return "Assets/StreamingAssets/" + filename;
            }
        }

        public static void Save(List<SerializableMatrix> serialMatrix)
        {
        }

        /// <summary>
        /// The data table is always rewritten, even with an empty list; the pivot table only when
        /// at least one pivot exists.
        /// </summary>
        public static void Save(List<MatrixData> data, MatrixPivot[] pivots)
        {
            GameDataBase.Rewrite(data);
            if (pivots.Length > 0) GameDataBase.Rewrite(pivots);
            else Debug.LogError("[SaveLoadMatrix] Try to save NULL");
        }

        /// <summary>
        /// Equals is reference equality, since MatrixData declares no == overload, so two separate
        /// rows with equal fields are not equal; the hash joins ObjectId and MatrixId as a string,
        /// e.g. "Wall" and 5 hash "Wall5".
        /// </summary>
        public class SameMatrix : IEqualityComparer<MatrixData>
        {
            public SameMatrix()
            {
            }

            public bool Equals(MatrixData b1, MatrixData b2)
            {
                if (b1 == b2)
                    return true;

                return false;
            }

            public int GetHashCode(MatrixData bx)
            {
                return (bx.ObjectId + bx.MatrixId).GetHashCode();
            }
        }

        /// <summary>
        /// One saved cell. Vectors are kept as strings and parsed back lazily into the cached
        /// fields.
        /// </summary>
        public class MatrixData
        {
            #region caching

            /// <summary>
            /// Vector3.zero doubles as "not parsed yet", so a value that really is zero is parsed
            /// again on every read.
            /// </summary>
            Vector3 _matrixPosition;
            Vector3 _eulerRotation;
            Vector3 _parsedPosition;

            #endregion caching

            /// <summary>
            /// Leaves strings empty and ids 0; InstanceId keeps its default 0.
            /// </summary>
            public MatrixData()
            {
                ObjectId = string.Empty;
                MatrixId = 0;
                Rotation = string.Empty;
                Position = string.Empty;
                MatrixPosition = string.Empty;
            }

            public MatrixData(int MatrixId, string ObjectId, Vector3 Position, Vector3 EulerRotation, string MatrixPosition, int InstanceId)
            {
                this.ObjectId = ObjectId;
                this.MatrixId = MatrixId;
                this.InstanceId = InstanceId;
                // F3 keeps three decimals, e.g. (1.23456, 0, 90) becomes "(1.235, 0.000, 90.000)".
                Rotation = EulerRotation.ToString("F3");
                this.Position = Position.ToString("F3");
                this.MatrixPosition = MatrixPosition;
            }

            public string ObjectId { get; set; }
            public int MatrixId { get; set; }
            public int InstanceId { get; set; }

            public string MatrixPosition { get; private set; }
            /// <summary>
            /// Ignore keeps SQLite4Unity3d from mapping this as a column; the setter fills only the
            /// cache and leaves the MatrixPosition string unchanged.
            /// </summary>
            [SQLite4Unity3d.Ignore]
            public Vector3 ParsedMatrixPosition
            {
                get
                {
                    if(_matrixPosition == Vector3.zero)
                    {
                        _matrixPosition = MatrixPosition.ToVector(default(Vector3));
                    }
                    return _matrixPosition;
                }
                set
                {
                    _matrixPosition = value;
                }
            }

            public string Rotation { get; private set; }
            /// <summary>
            /// Read-only parse of Rotation, cached with the same zero sentinel.
            /// </summary>
            public Vector3 eulerRotation
            {
                get
                {
                    if (_eulerRotation == Vector3.zero)
                    {
                        _eulerRotation = Rotation.ToVector(default(Vector3));
                    }
                    return _eulerRotation;
                }
            }

            public string Position { get; private set; }
            /// <summary>
            /// Read-only parse of Position, cached with the same zero sentinel.
            /// </summary>
            public Vector3 parsedPosition
            {
                get
                {
                    if (_parsedPosition == Vector3.zero)
                    {
                        _parsedPosition = Position.ToVector(default(Vector3)); 
                    }
                    return _parsedPosition;
                }
            }

            }

        /// <summary>
        /// One row per grid; MatrixId is the primary key, so the table holds at most one pivot per
        /// grid id.
        /// </summary>
        public class MatrixPivot
        {
            public MatrixPivot()
            {
                MatrixId = 0;
                Rotation = string.Empty;
                Size = string.Empty;
            }

            /// <summary>
            /// Size is stored as given; the rotation string uses F3 like MatrixData.
            /// </summary>
            public MatrixPivot(int MatrixId, Vector3 EulerRotation, string Size)
            {
                this.MatrixId = MatrixId;
                Rotation = EulerRotation.ToString("F3");
                this.Size = Size;
            }
            [SQLite4Unity3d.PrimaryKey]
            public int MatrixId { get; set; }

            public string Size { get; set; }
            Vector3 _cachedSize;

            /// <summary>
            /// Ignored by SQLite4Unity3d; setting it fills only the cache and leaves Size
            /// unchanged, and a zero cache is re-parsed on each read.
            /// </summary>
            [SQLite4Unity3d.Ignore]
            public Vector3 MatrixSize
            {
                get
                {
                    if (_cachedSize == Vector3.zero)
                    {
                        _cachedSize = Size.ToVector(default(Vector3));
                    }
                    return _cachedSize;
                }

                set
                {
                    _cachedSize = value;
                }
            }

            public string Rotation { get; private set; }
            Vector3 _eulerRotation;

            /// <summary>
            /// Read-only parse of Rotation with the zero sentinel.
            /// </summary>
            public Vector3 eulerRotation
            {
                get
                {
                    if (_eulerRotation == Vector3.zero)
                    {
                        _eulerRotation = Rotation.ToVector(default(Vector3));
                    }
                    return _eulerRotation;
                }
            }
        }

        /// <summary>
        /// Writes objectToWrite as XML to filePath, overwriting unless append is true; the writer
        /// is closed in finally even when serialization throws, and the exception still reaches the
        /// caller.
        /// </summary>
        public static void WriteToXmlFile<T>(string filePath, T objectToWrite, bool append = false) where T : new()
        {
            TextWriter writer = null;
            try
            {
                var serializer = new XmlSerializer(typeof(T));
                writer = new StreamWriter(filePath, append);
                serializer.Serialize(writer, objectToWrite);
            }
            finally
            {
                if (writer != null)
                    writer.Close();
            }
        }

        /// <summary>
        /// Any failure, such as a missing file or bad XML, is swallowed and yields a new T, so
        /// callers can't tell a failed read from an empty one.
        /// </summary>
        public static T ReadFromXmlFile<T>(string filePath) where T : new()
        {
            TextReader reader = null;
            try
            {
                var serializer = new XmlSerializer(typeof(T));
                reader = new StreamReader(filePath);
                return (T)serializer.Deserialize(reader);
            }
            catch (Exception)
            {
                return new T();
            }
            finally
            {
                if (reader != null)
                    reader.Close();
            }
        }
    }

    /// <summary>
    /// Jagged-array snapshot of one grid: per-cell item ids, rotations and vectors, plus the grid
    /// id.
    /// </summary>
    [Serializable]
    public struct SerializableMatrix
    {
        public string[][][] itemID;
        public int matrixID;
        public Quaternion[][][] rotation;
        public Vector3[][][] PlaceItemsMatrix;

        public SerializableMatrix(int matrixID, string[][][] itemID, Quaternion[][][] rotation, Vector3[][][] PlaceItemsMatrix)
        {
            this.itemID = itemID;
            this.matrixID = matrixID;
            this.rotation = rotation;
            this.PlaceItemsMatrix = PlaceItemsMatrix;
        }

        /// <summary>
        /// Converts only when the cells hold at least one BuildData; otherwise a warning is logged
        /// and every field is left null or 0.
        /// </summary>
        public SerializableMatrix(BuildObject[][][] elements, int matrixId)
        {
            BuildObject root = Find(elements);
            if (root == null)
            {
                Debug.LogWarning("Null Element");
                itemID = null;
                this.matrixID = 0;
                rotation = null;
                PlaceItemsMatrix = null;
                return;
            }
            this.itemID = elements.ToObjectId();
            this.matrixID = matrixId;
            this.rotation = elements.ToRotation();
            this.PlaceItemsMatrix = elements.ToVector3();
        }

        /// <summary>
        /// Rebuilding is left to Matrix's own constructor for this snapshot.
        /// </summary>
        public static Matrix<BuildObject> Cast(SerializableMatrix source)
        {
            return new Matrix<BuildObject>(source);
        }

        /// <summary>
        /// Scans in [z][y][x] order and returns the first BuildData, or null when there is none.
        /// </summary>
        public static BuildObject Find(BuildObject[][][] elements)
        {
            foreach (var row in elements)
            {
                foreach (var line in row)
                {
                    foreach (var element in line)
                    {
                        if (element != null && element is BuildData)
                        {
                            return element;
                        }
                    }
                }
            }
            return null;
        }

        public override string ToString()
        {
            return string.Format("{0},{1},{2}", typeof(SerializableMatrix).Name, matrixID, itemID);
        }
    }

    /// <summary>
    /// XmlRoot sets the root element name XmlSerializer uses for this type; both public fields are
    /// serialized.
    /// </summary>
    [Serializable]
    [XmlRoot("ListSerializableMatrix")]
    public class ListSerializableMatrix
    {
        public List<SerializableMatrix> SerializableMatrix;
        public SerializableMatrix[] SerializableMatrix2;
    }
}
