/*
 * Context-menu tool that saves screenshots to persistentDataPath. CaptureObjects walks
 * ObjectsToCapture one object at a time. It instantiates objects that are not in a scene, or shows
 * only the current scene object. It waits a frame, captures, waits again, and then destroys the
 * temporary copy. TakeCubeMap rotates this transform through six face rotations, capturing one
 * each second. StartCapture and TakeCubeMap share _capture, so starting one stops the other.
 */
using System.Collections;
using UnityEngine;

public class ScreenShoter : MonoBehaviour
{
	public enum PathVariants
	{
		StreamingAssets,
		PersistentDataPath
	}

	[SerializeField]
	private int superSize = 4;
	public GameObject[] ObjectsToCapture;
	public Vector3 Rotation = new Vector3();

	IEnumerator _capture;

	public string Path;

	private int _screenNumber = 0;

	public string CubemapName = "Cubemap";
	public string[] CubeMpsNames = new[] { "Z+", "X+", "Z-", "X-", "Y+", "Y-" };

	/// <summary>
	/// This array pairs by index with CubeMpsNames. For example, index 1, "X+", turns 90° about Y,
	/// and index 4, "Y+", turns 270° about X.
	/// </summary>
	public Vector3[] Rotations = new Vector3[]
	{ Vector3.zero, Vector3.up*90f, Vector3.up*180f, Vector3.up*270f, Vector3.right*270f, Vector3.right*90f };

	[ContextMenu( "Start Capture" )]
	public void StartCapture()
	{
		if( _capture != null )
			StopCoroutine( _capture );
		_capture = CaptureObjects();
		StartCoroutine( _capture );
	}

	IEnumerator CaptureObjects()
	{
		Debug.Log( "Start Capture" );
		GameObject temp = null;
		for( int i = 0; i < ObjectsToCapture.Length; i++ )
		{
			GameObject obj = ObjectsToCapture[i];
			if( obj == null )
			{
				Debug.LogError( "NULL REF" );
				continue;

			}
			// A prefab asset has no scene name, so it is placed at the origin with Rotation. Scene
			// objects are shown on their own instead.
			if( string.IsNullOrEmpty(obj.scene.name) )
			{
				temp = Object.Instantiate(obj, Vector3.zero, 
						 Quaternion.Euler( Rotation) );
			}
			else
			{
				SetActiveObject( obj );
			}
			// The first frame lets the new or activated object render before the capture. The
			// second lets the capture finish before the copy is destroyed.
			yield return null;
			Application.CaptureScreenshot(Application.persistentDataPath + "/" + obj.name + ".PNG", 10);
			yield return null;
			if(temp!=null)
				Destroy( temp );
		}
		Debug.Log( "Capture Finished: " + Application.persistentDataPath );
	}

	void SetActiveObject( GameObject go )
	{
		foreach( GameObject o in ObjectsToCapture )
		{
			// This hides every other listed object, so only go appears in the shot.
			if( o ) o.SetActive( o == go ? true : false );
		}
	}

	[ContextMenu( "Take Screen" )]
	public void TakeScreen()
	{
		// The counter lives only in this component, so numbering starts from Screen0 each time the
		// component is created.
		string path = Application.persistentDataPath + "/Screen" + _screenNumber + ".PNG";
		Application.CaptureScreenshot( path, superSize);
		_screenNumber++;
		Debug.Log( Application.persistentDataPath );
	}

	[ContextMenu( "Take CubeMap" )]
	public void TakeCubeMap()
	{
		if( _capture != null )
			StopCoroutine( _capture );
		_capture = CubemapCapture();
		StartCoroutine( _capture );
	}

	public const string CUBEMAP_KEY = "/";

	IEnumerator CubemapCapture()
	{
		for( int i = 0; i < CubeMpsNames.Length; i++ )
		{
			string name = CubeMpsNames[i];
			transform.rotation = Quaternion.Euler( Rotations[i] );
			// For example, index 1 gives persistentDataPath + "/1CubemapX+(0.0, 0.7, 0.0,
			// 0.7).PNG", with the rotation written in its quaternion text form.
			string path = Application.persistentDataPath + CUBEMAP_KEY + i + 
				CubemapName + name + transform.rotation + ".PNG";
			Application.CaptureScreenshot( path, superSize );
			// Waiting one second per face gives each capture time to finish before the next
			// rotation.
			yield return new WaitForSeconds( 1.0f );
			Debug.Log( "TakeCubeMap :" + path );
		}
	}

}
