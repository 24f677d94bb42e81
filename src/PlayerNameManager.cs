/*
 * Loads the player's name from cloud storage into an input field on start and saves it back once
 * it passes validation. Both directions use Encoding.Default for the bytes.
 */
using UnityEngine.UI;
using System.Text;
using UnityEngine;

public class PlayerNameManager : MonoBehaviour 
{
	public const string NAME_KEY = "PLAYER_NAME";

	public InputField InputField; 
	void Start () 
	{
		AutoSingletonMonoBehaviour<CloudServicesManager>.Instance.LoadData (NAME_KEY, LoadResult);
	}

	void LoadResult(GP_SpanshotLoadResult result)
	{
		GooglePlaySavedGamesManager.ActionGameSaveResult -= LoadResult;
		Debug.Log("ActionGameSaveResult: " + result.Message);
		if (result.isSuccess) 
		{
			InputField.text =  Encoding.Default.GetString(result.Snapshot.bytes);
		} 
		else 
		{
			InputField.text = "BAD CONNECTION";
		}
	}

	public void Check(InputField inputField)
	{
		string str = inputField.text;
		for (int i = 0; i < inputField.text.Length; i++) {
			// Any non-alphanumeric character, or more than 12 characters, shows an error text and
			// starts a new load, whose result replaces that text with the stored name.
			if (!char.IsLetterOrDigit (inputField.text, i) || str.Length >12) {
				InputField.text = "WRONG INPUT"; 
				Debug.Log ("Wrong Name");
				Start ();
				return;
			} 
		}
		AutoSingletonMonoBehaviour<CloudServicesManager>.Instance.SaveData (NAME_KEY, Encoding.Default.GetBytes(str));
	}
}
