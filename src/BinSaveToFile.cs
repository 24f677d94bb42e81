/*
 * Keeps a Hashtable of keys and values and saves it to one file with BinaryFormatter.
 * CurrentRecords loads the file lazily on first access and falls back to an empty table. SetKey,
 * GetKey, DeleteKey and HasKey change only that in-memory table, so nothing reaches disk until
 * WriteAll is called.
 */
using System.Collections;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public class BinSaveToFile
{
    public string FilePath;
    /// <summary>
    /// Backing cache for CurrentRecords. It stays null until the property is first read, so a table
    /// assigned here before then is used instead of the file contents.
    /// </summary>
    public Hashtable _currentRecords;
    public BinSaveToFile(string filePath)
    {
        FilePath = filePath;
    }

    public static void DeleteFile(string filePath)
    {
        try
        {
            File.Delete(filePath);
        }
        catch (System.Runtime.Serialization.SerializationException ex)
        {
            Debug.Log("Exeption: " + ex.Message);
            throw;
        }
    }

    /// <summary>
    /// FileMode.Create truncates any existing file, so the whole table is rewritten on each call.
    /// With no argument the cached table is written, which first loads the file if nothing has been
    /// read yet.
    /// </summary>
    public void WriteAll(Hashtable records = null)
    {
        if (records == null)
            records = CurrentRecords;

        FileStream stream = new FileStream(FilePath, FileMode.Create);
        BinaryFormatter binaryFormatter = new BinaryFormatter();
        try
        {
            binaryFormatter.Serialize(stream, records);
        }
        catch (System.Runtime.Serialization.SerializationException ex)
        {
            Debug.Log("Exeption: " + ex.Message);
            throw;
        }
        finally
        {
            stream.Close();
        }
    }

    public Hashtable CurrentRecords
    {
        get
        {
            if (_currentRecords == null)
            {
                _currentRecords = Load() as Hashtable;
            }
            
            // This second check covers Load returning something that is not a Hashtable: the as
            // cast gives null and an empty table is used instead.
            if (_currentRecords == null)
            {
                _currentRecords = new Hashtable();
            }
            return _currentRecords;
        }
    }

    /// <summary>
    /// Any existing entry is removed first, because Hashtable.Add throws on a duplicate key; the
    /// net effect is an insert-or-replace.
    /// </summary>
    public void SetKey(string key, object value)
    {
        if (CurrentRecords != null)
        {
            if (CurrentRecords.ContainsKey(key))
                CurrentRecords.Remove(key);
        }

        CurrentRecords.Add(key, value);
    }

    public object GetKey(string key)
    {

        if (CurrentRecords != null)
        {
            foreach (DictionaryEntry pair in CurrentRecords)
            {
                if ((string)pair.Key == key)
                    return pair.Value;
            }
        }
        return null;
    }

    public void DeleteKey(string key)
    {
        if (CurrentRecords != null)
        {
            CurrentRecords.Remove(key);
        }
    }

    public bool HasKey(string key)
    {
        return CurrentRecords.ContainsKey(key);
    }


    public object Load()
    {
        // OpenOrCreate creates an empty file when none exists, so a first run loads an empty table
        // instead of throwing.
        FileStream stream = new FileStream(FilePath, FileMode.OpenOrCreate);
        object savesContainer = new Hashtable();
        try
        {
            // Files of zero or one byte are not deserialized, and the empty table created above is
            // returned.
            if (stream.Length > 1)
            {
                BinaryFormatter binaryFormatter = new BinaryFormatter();
                savesContainer = binaryFormatter.Deserialize(stream);
            }

        }
        catch (System.Runtime.Serialization.SerializationException ex)
        {
            Debug.Log("Exeption: " + ex.Message);
            throw;
        }
        finally
        {
            stream.Close();
        }

        return savesContainer;
    }
}
