/*
 * A grid of build pieces stored as a jagged array indexed [x][z][y]. It is created empty, around a
 * single piece, or from saved data whose prefabs are instantiated from Resources under
 * BuildPrimitives. ExpandMatrixWithElement grows the grid through ExpandMatrix and writes a piece
 * into Size.y stacked cells through SetElement, and RemoveElement clears every cell a piece holds.
 * Positions pass in and out as Vector3 in (x, y, z) order and are swapped when indexing, so cell
 * (1,0,2) is Elements[1][2][0].
 */
using System;
using GALMEZA.Game.SaveLoadModule;
using GALMEZA.Patterns;
using GALMEZA.Plugins.Splunk;
using UnityEngine;
using Object = UnityEngine.Object;

[Serializable]
public struct IntVector3
{
	public int z;
	public int x;
	public int y;
	
	public IntVector3(int x, int y, int z)
	{
		this.z = z;
		this.x = x;
		this.y = y;
	}
}



[Serializable]
public class Matrix<T> : Object where T : MonoBehaviour
{
	public int Id;
	public T[][][] Elements;
	public Quaternion MatrixRotation;
	public Matrix()
	{
		Elements = CreateMatrix(1,1,1);
	}
	public Matrix(int id, T item, Quaternion matrixRotation)
	{
		Id = id;
		Elements = CreateMatrix(1,1,1);
		Elements = FillMatrixWithElement(item, Elements);
		MatrixRotation = matrixRotation;
	}
	public Matrix(SerializableMatrix sm)
	{
		Debug.Log("[Matrix] -> Creating new. matrixID: " + sm.matrixID);
		// A zero matrixID returns early, leaving Id zero and Elements null.
		if (sm.matrixID == 0)
		{
			return;
		}
		Id = sm.matrixID;

        // Dimensions come from the first row and column of PlaceItemsMatrix, so the saved arrays
        // must be rectangular; cells with an empty item ID stay null.
        Elements = CreateMatrix(sm.PlaceItemsMatrix.Length,sm.PlaceItemsMatrix[0].Length,sm.PlaceItemsMatrix[0][0].Length);
        
        for (int i = 0; i < sm.PlaceItemsMatrix.Length; i++)
        {
            for (int j = 0; j < sm.PlaceItemsMatrix[i].Length; j++)
            {
                for (int k = 0; k < sm.PlaceItemsMatrix[i][j].Length; k++)
                {
                    if (string.IsNullOrEmpty(sm.itemID[i][j][k])) continue;
                    
                    GameObject go = Instantiate(Resources.Load("BuildPrimitives/" + DataBaseManager.GetResourcesPath(sm.itemID[i][j][k]))) as GameObject;
                    go.transform.position = sm.PlaceItemsMatrix[i][j][k];
                    go.transform.rotation = sm.rotation[i][j][k];   
                    
                    var matrixPart = go.GetComponent<IMatrixPart>();
                    
                    Elements[i][j][k] = matrixPart as T;
                    matrixPart.MatrixId = sm.matrixID;

                }
            }
        }
	}

	public Matrix(SaveLoadMatrix.MatrixPivot pivot, SaveLoadMatrix.MatrixData[] data, int matrixId)
	{
		if (matrixId == 0)
		{
			Debug.Log("[Matrix] -> What a fuck?!. matrixID: " + matrixId);
			return;
		}
		Id = matrixId;

		MatrixRotation = Quaternion.Euler(pivot.eulerRotation);
 
        // Saved MatrixSize is (x, y, z) and is passed as (x, z, y) to match storage order.
        Elements = CreateMatrix((int)pivot.MatrixSize.x,(int) pivot.MatrixSize.z,(int) pivot.MatrixSize.y);
        
        for (int i = 0; i < data.Length; i++)
        {
	        // This occupancy test runs before the empty-ID check and indexes without a range
	        // check, so every ParsedMatrixPosition must lie inside MatrixSize.
	        if (Elements[(int) data[i].ParsedMatrixPosition.x][(int) data[i].ParsedMatrixPosition.z][(int) data[i].ParsedMatrixPosition.y] != null)
	        {
		        Debug.LogError("[Matrix] Full House |"+ data[i].ObjectId +"|");
		        continue;
	        }
	        if (string.IsNullOrEmpty(data[i].ObjectId)) continue;

	        var prefabResources =
		        Resources.Load("BuildPrimitives/" + DataBaseManager.GetResourcesPath(data[i].ObjectId));
	        if (prefabResources == null)
	        {
		        Debug.LogError("[Matrix] Try to spawn Null |"+ data[i].ObjectId +"|");
		        continue;
	        }
	        
	        GameObject go = Instantiate(prefabResources) as GameObject;
	        go.transform.position = data[i].parsedPosition;
	        go.transform.rotation = Quaternion.Euler(data[i].eulerRotation);
                    
	        BuildObject matrixPart = go.GetComponent<BuildObject>();
	        matrixPart.ActivateColliders();
	        // The InstanceSave getter adds the component when it is missing, so this branch always
	        // restores the saved InstanceId as HandlerId.
	        if (matrixPart.InstanceSave)
	        {
		        matrixPart.InstanceSave.HandlerId = data[i].InstanceId;
	        }

	        // A piece with Size.y 3 at (1,0,2) fills Elements[1][2][0] through [1][2][2]; cells
	        // beyond the grid are reported to Splunk and skipped.
	        for (int j = 0; j < matrixPart.Size.y; j++)
	        {
		        if (Elements.CheckOutOfRange((int)data[i].ParsedMatrixPosition.x , (int)data[i].ParsedMatrixPosition.y + j, (int)data[i].ParsedMatrixPosition.z))
		        {
			        SplunkController.Instance.LogException(string.Format("[Out Of Range] Insert {0} (Swap Y And Z), i: {1} ; MatrixSize : {2}",data[i].ParsedMatrixPosition, j,  pivot.MatrixSize),string.Empty);
			        continue;
		        }
		        Elements[(int) data[i].ParsedMatrixPosition.x][(int) data[i].ParsedMatrixPosition.z][(int) data[i].ParsedMatrixPosition.y + j] = matrixPart as T;
	        }
	        
	        MatrixManager.DeactivateCombinesNearby(this as Matrix<BuildObject>, matrixPart, data[i].ParsedMatrixPosition);
	        matrixPart.MatrixId = matrixId;
        }
        
        // A second pass calls DeactivateCombinesNearby for every filled cell once the whole grid
        // is loaded. It turns indices [i][j][k] back into the vector (i, k, j), and a tall piece
        // is passed once per cell it fills.
        var matrix = Elements as BuildObject[][][];

        for (int i = 0; i < matrix.Length; i++)
        {
	        var slice = matrix[i];
	        for (int j = 0; j < slice.Length; j++)
	        {
		        for (int k = 0; k < slice[j].Length; k++)
		        {
			        if (slice[j][k] != null)
			        {

				        MatrixManager.DeactivateCombinesNearby(this as Matrix<BuildObject>,slice[j][k], new Vector3(i,k,j));
			        }

		        }
	        }
        }
	}

	/// <summary>
	/// Allocates an empty grid of newX slices, each with newZ rows of newY cells. Every slice has
	/// the same shape, which CheckOutOfRange and Size rely on when they read only index 0.
	/// </summary>
	public T[][][] CreateMatrix(int newX, int newZ, int newY)
	{
		T[][][] matrix = new T[newX][][];

		for (int i = 0; i < matrix.Length; i++)
		{
			matrix[i] = new T[newZ][];

			for (int j = 0; j < matrix[i].Length; j++)
			{
				matrix[i][j] = new T[newY];
			}
		}
		return matrix;
	}

	/// <summary>
	/// Writes the same element into every cell and returns the array it was given.
	/// </summary>
	public static T[][][] FillMatrixWithElement(T element, T[][][] matrix)
	{
		for (int i = 0; i < matrix.Length; i++)
		{
			for (int j = 0; j < matrix[i].Length; j++)
			{
				for (int k = 0; k < matrix[i][j].Length; k++)
				{
					matrix[i][j][k] = element;
				}
			}
		}

		return matrix;
	}

	/// <summary>
	/// Grows the grid only when the root position plus delta falls outside it; each axis with a
	/// nonzero delta then grows by its absolute value, even if that axis is still in range.
	/// Contents shift by |delta| on negative axes, so new cells appear at low indices: with length
	/// 2 in x, root at x=0 and xDelta -1, the length becomes 3, old slices move to 1 and 2, and x=0
	/// is free. World positions are not touched.
	/// </summary>
	public void ExpandMatrix(int xDelta, int yDelta, int zDelta, T rootItem)
	{
		var listOfFinded = Elements.FindPositions(rootItem);
		if (listOfFinded.Count == 0)
		{
			Debug.Log("Element not Found " + rootItem);
			return;
		}
		Vector3 finded = Elements.FindPositions(rootItem)[0];
		int newX = (int) finded.x + xDelta;
		int newZ = (int) finded.z + zDelta;
		int newY = (int) finded.y + yDelta;
		if (Elements.CheckOutOfRange(newX, newY, newZ))
		{
			int newMatrixX = Elements.Length + Mathf.Abs(xDelta);
			int newMatrixZ = Elements[0].Length + Mathf.Abs(zDelta);
			int newMatrixY = Elements[0][0].Length + Mathf.Abs(yDelta);
			T[][][] newMatrix = CreateMatrix(newMatrixX, newMatrixZ, newMatrixY);

			int newXadd = 0;
			if (xDelta < 0)
			{
				newXadd = xDelta * Math.Sign(xDelta);
			}
			
			int newZadd = 0;
			if (zDelta < 0)
			{
				newZadd = zDelta * Math.Sign(zDelta);
			}
			
			int newYadd = 0;
			if (yDelta < 0)
			{
				newYadd = yDelta * Math.Sign(yDelta);
			}

			for (int i = 0; i < Elements.Length; i++)
			{
				for (int j = 0; j < Elements[i].Length; j++)
				{
					for (int k = 0; k < Elements[i][j].Length; k++)
					{
						newMatrix[i + newXadd][j + newZadd][k + newYadd] = Elements[i][j][k];
					}
				}
			}

			Elements = newMatrix;
		}
	}

	/// <summary>
	/// Negative indices count as out of range; upper bounds come from the first slice and row only.
	/// </summary>
	public static bool CheckOutOfRange(int x, int y, int z, T[][][] matrix)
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

	public void ExpandMatrixWithElement(int xDelta, int yDelta, int zDelta, T newItem, T rootItem)
	{
		if (zDelta == 0 && xDelta == 0 && yDelta == 0)
		{
			throw new Exception("No delta");
		}
		
		Vector3 itemSize = Vector3.zero;
		BuildObject build = newItem as BuildObject;
		if (build)
		{
			itemSize = build.Size;
		}		
		
		
		
		// Extra upward growth makes room for tall pieces: Size.y 3 with yDelta 1 passes 1 + 2 = 3,
		// so cells root.y+1 to root.y+3 exist.
		ExpandMatrix(xDelta, yDelta + (int) Mathf.Clamp(itemSize.y -1 , 0, itemSize.y -1), zDelta, rootItem);
		// The root is looked up again because expansion toward negative axes moves it.
		Vector3 finded = Elements.FindPositions(rootItem)[0];

		int finalXPosition = (int) finded.x + xDelta;
		int finalYPosition = (int) finded.y + yDelta;
		int finalZPosition = (int) finded.z + zDelta;
		Debug.Log(string.Format("finalX _ {0}; finalY _ {1}; finalZ _ {2}", finalXPosition, finalYPosition, finalZPosition));
		// An occupied target cell prints the grid and throws instead of overwriting another piece.
		if (Elements[Mathf.Abs(finalXPosition)][Mathf.Abs(finalZPosition)][Mathf.Abs(finalYPosition)] != null)
		{
			MatrixManager.Instance.PrintMatrix(this);
			Debug.Log(string.Format("Final Pos [{0} {1} {2}]", Mathf.Abs(finalXPosition), Mathf.Abs(finalYPosition), Mathf.Abs(finalZPosition)));
			throw new Exception("Try to change existing");
		}
		SetElement(new Vector3(finalXPosition,finalYPosition,finalZPosition), build);
	}

	public void SetElement(Vector3 matrixPosition, BuildObject build)
	{
		Debug.Log("[Matrix] SetElement " + matrixPosition);
		// Cells past the grid are logged and skipped, leaving any in-range part of a tall piece
		// written.
		for (int i = 0; i < build.Size.y; i++)
		{
			if (!Elements.CheckOutOfRange((int) matrixPosition.x, (int)matrixPosition.y + i, (int) matrixPosition.z))
			{
				Elements[(int) matrixPosition.x][(int) matrixPosition.z][(int) matrixPosition.y + i] = build as T;
			}
			else
			{
				Debug.LogError("Out Of Range!");
				Debug.LogError("Matrix Size:" + Size);
				Debug.LogError("Incert Position:" + matrixPosition + i);
				SplunkController.Instance.LogException(string.Format("[Out Of Range] Insert ({0},{1},{2}), i: {3}; )",matrixPosition.x, matrixPosition.z, matrixPosition.y,i ),string.Empty);
			}
		}
	}

	public void RemoveElement(T element)
	{
	    // Clears every cell the element occupies, so a tall piece is removed whole.
	    var items = this.Elements.FindPositions(element);
	    foreach (var vectorPair in items)
	    {
	        Elements[(int) vectorPair.x][(int) vectorPair.z][(int) vectorPair.y] = null;
	    }
	}

	public void OutPut(T[][][] matrix)
	{
		for (int x = 0; x < matrix.Length; x++)
		{
			string line = x.ToString();
			for (int z = 0; z < matrix[x].Length; z++)
			{
				for (int y = 0; y < matrix[x][z].Length; y++)
				{
					line += "\t\t" + ((Elements.GetElement(x,z,y)) != null ? matrix[x][z][y].transform.position.ToString() : "NULL");
				}
			}
			Debug.Log(line);
		}
	}

	/// <summary>
	/// Returns counts in (x, y, z) order, reordering the [x][z][y] storage; a null grid gives zero.
	/// </summary>
	public Vector3 Size
	{
		get
		{
			if(Elements != null)
				return new Vector3(Elements.Length, Elements[0][0].Length, Elements[0].Length);
			else
				return Vector3.zero;
		}
		
	}

	public override string ToString()
	{
		return string.Format("Id: {0} , Elements: {1} ",Id,Elements);
	}
}
