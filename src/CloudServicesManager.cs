/*
 * Persistent singleton that saves and loads Google Play saved-game snapshots by key. SaveData
 * converts strings and ints to bytes and creates a snapshot titled with the key, but only while
 * Google Play is connected. LoadData stores a callback under the key and requests the snapshot.
 * KeyLoaded, subscribed only while the component is enabled, matches the loaded snapshot's title
 * back to that callback. HasData and LoadAvalibleData work from the list of available saves and
 * fetch it when it is empty.
 */
using System;
using System.Collections.Generic;
using SA.Android.GMS.Snaps;
using SA.Common.Pattern;
using UnityEngine;
using System.Linq;
using Game.DataBase;
using GALMEZA.Game;

public class CloudServicesManager : AutoSingletonMonoBehaviour<CloudServicesManager>
{
    public override bool DontDestroy
    {
        get
        {
            return true;
        }
    }

    public bool IsActive
    {
        get { return GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED; }
    }


    /// <summary>
    /// Pending load callbacks keyed by snapshot title; each entry is removed when its snapshot
    /// arrives, and all are dropped on a failed load or on ClearCallbacks.
    /// </summary>
    public Dictionary<string, Action<GP_SpanshotLoadResult>> waitForLoad = new Dictionary<string, Action<GP_SpanshotLoadResult>>();
    

    public void ShowSavedGamesUI()
    {
        int maxNumberOfSavedGamesToShow = 5;
        GooglePlaySavedGamesManager.Instance.ShowSavedGamesUI("See My Saves", maxNumberOfSavedGamesToShow, true, true);
    }

    public void SaveData(string saveKey, string data)
    {
        Debug.Log("[CloudSaver] -> " + saveKey + " " + data);
        // Uses the platform's default encoding, so the loader must decode with the same encoding
        // to get the text back.
        SaveData(saveKey, System.Text.Encoding.Default.GetBytes(data));
    }

    public void SaveData(string saveKey, int data)
    {
        Debug.Log("[CloudSaver] -> " + saveKey + " " + data);
        // BitConverter writes the four bytes in the machine's byte order.
        SaveData(saveKey, BitConverter.GetBytes(data));
    }

    public void SaveData(string saveKey, byte[] data)
    {
        // When not connected, the save is dropped without notice.
        if (IsActive == false)
            return;

        SA_StatusBar.text = "New  Game Save Requested, Creating new save..";


        Debug.Log("New  Game Save Requested, Creating new save..");

        string description = "Modified data at: " + TimeManager.CurrentDateTime.ToString("MM/dd/yyyy H:mm:ss");
        Texture2D coverPlaceholder = new Texture2D(1, 1);


        // One-shot handler: ActionGameSaveResult unsubscribes itself when the result arrives.
        GooglePlaySavedGamesManager.ActionGameSaveResult += ActionGameSaveResult;

        GooglePlaySavedGamesManager.Instance.CreateNewSnapshot(saveKey, description, coverPlaceholder,
            data, 0);
    }
    
    void ActionGameSaveResult(GP_SpanshotLoadResult result)
    {
        GooglePlaySavedGamesManager.ActionGameSaveResult -= ActionGameSaveResult;
        Debug.Log("[CloudServicesManager] -> ActionGameSaveResult: " + result.Message);
    }

    void OnEnable()
    {
        GooglePlaySavedGamesManager.ActionGameSaveLoaded += KeyLoaded;
    }

    void OnDisable()
    {
        GooglePlaySavedGamesManager.ActionGameSaveLoaded -= KeyLoaded;
    }

    public void ClearCallbacks()
    {
        waitForLoad.Clear();
    }
    
    public void LoadData(string key, Action<GP_SpanshotLoadResult> callback)
    {
        Debug.Log("[CloudServicesManager] -> Loading Saved Games... " + key);
        // If a load for this key is already pending, the first callback is kept and this one is
        // never called; the snapshot request is still sent.
        if (waitForLoad.ContainsKey(key) == false)
        { 
            waitForLoad.Add(key, callback);
        }
        GooglePlaySavedGamesManager.Instance.LoadSpanshotByName(key);
    }
    void KeyLoaded(GP_SpanshotLoadResult result)
    {
        // use result.Snapshot
        if (result.isSuccess)
        {

            // The title is the key given to CreateNewSnapshot, so it is matched against the keys
            // LoadData stored.
            string saveName = result.Snapshot.meta.Title;

            Debug.Log("[CloudServicesManager] -> Loaded: " + saveName);

            if (waitForLoad.ContainsKey(saveName))
            {
                if (waitForLoad[saveName] != null)
                    waitForLoad[saveName].Invoke(result);
                waitForLoad.Remove(saveName);
            }
            else
            {
                Debug.LogError("[CloudServicesManager] -> Action Not Found: " + saveName);
            }

        }
        else
        {
            SA_StatusBar.text = "Games Save Failed";
            // A failed result names no snapshot: every waiting load gets the failure.
            var waiting = waitForLoad.Values.ToList();
            waitForLoad.Clear();
            foreach (var callback in waiting)
                if (callback != null)
                    callback.Invoke(result);
        }
    }

    public bool HasData(string saveKey, Action<GooglePlayResult> callback)
    {
        // With no saves listed yet, it starts fetching them and returns true without checking the
        // key; only the callback signals that the list has arrived.
        if (GooglePlaySavedGamesManager.Instance.AvailableGameSaves.Count == 0)
        {
            LoadAvalibleData(callback);
        }
        else
        {
            
            var data = GooglePlaySavedGamesManager.Instance.AvailableGameSaves.FirstOrDefault(x => x.Title == saveKey);
            return data != null;
        }
        return true;
    }

    /// <summary>
    /// Does nothing, and never calls the callback, when not connected.
    /// </summary>
    public void LoadAvalibleData(Action<GooglePlayResult> callback)
    {
        if (IsActive == false)
            return;

        Debug.Log("LoadAvailableSavedGames... ");

        if (callback != null)
        {
            Action<GooglePlayResult> once = null;
            // The wrapper removes itself before calling back, so the callback runs once per
            // request.
            once = res => { GooglePlaySavedGamesManager.ActionAvailableGameSavesLoaded -= once; callback(res); };
            GooglePlaySavedGamesManager.ActionAvailableGameSavesLoaded += once;
        }

        GooglePlaySavedGamesManager.ActionAvailableGameSavesLoaded += AvailableKeysLoaded;
        GooglePlaySavedGamesManager.Instance.LoadAvailableSavedGames();

    }

    /// <summary>
    /// Unsubscribes itself, then logs each available save's metadata or shows a failure dialog.
    /// </summary>
    void AvailableKeysLoaded(GooglePlayResult res)
    {
        GooglePlaySavedGamesManager.ActionAvailableGameSavesLoaded -= AvailableKeysLoaded;
        if (res.IsSucceeded)
        {
            foreach (var meta in GooglePlaySavedGamesManager.Instance.AvailableGameSaves)
            {
                Debug.Log("Meta.Title: " + meta.Title);
                Debug.Log("Meta.Description: " + meta.Description);
                Debug.Log("Meta.CoverImageUrl: " + meta.CoverImageUrl);
                Debug.Log("Meta.LastModifiedTimestamp: " + meta.LastModifiedTimestamp);

            }

        }
        else
        {
            AndroidMessage.Create("Fail", "Available Game Saves Load failed");
        }
    }


}
