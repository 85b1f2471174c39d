using UnityEngine;
using SimpleJSON;

/// <summary>
/// PersistanceConstants.cs
/// handles all common handling with player prefrences an encapsulation
///
/// Methods:
///
/// 1- Persist (tested)
///     Persist a value given it's key
///     <param name="key">Key for storing values in preferences</param>
///     <param name="value">Value to be stored, Easily track all values persisted in the game</param>    
///     
/// 2- GetPersistedXxxValue
///     Retrieve persisted value to it's proper type (int, float, string)
///     <param name="key">key to retrive values from persistance</param>
///     <param name="defaultValue"> value to return if no valid values are saved</param>
///     <returns>
///         Value in values if exists otherwise default values passed
///     </returns>
///     
/// 3- Persist(key, JSONNode)
///     Persist a JSON value after compressing and encoding it in Base64
///     <param name="key">key to persist value with</param>
///     <param name="JSONValue">structure to be saved</param>    
///     
/// 4- GetPersistedJSONValue(key,defaultValue)
///     Retrieve a JSON structure after decoding and decompressing it back to SIMPLEJSON
///     JSONNode or default value if nothing is stored
///     <param name="defaultValue">Value to return if nothing is stored with the key</param>
///     
/// </summary>
public class SPersistanceManager {
	
	//===========================================================
	// Singleton Pattern implementation
	//===========================================================
	static SPersistanceManager instance = null;
	
	//===========================================================
	// Getters
	//===========================================================
    /// <summary>
    /// SPersistanceManager Instance
    /// use this instance across all your game
    ///     SPersistanceManager.Instance
    /// </summary>
	public static SPersistanceManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new SPersistanceManager();
			}

			return instance;
		}
	}
	
	private SPersistanceManager()
	{
			
	}

    /// <summary>
    /// Persist the value in preferences
    /// </summary>
    /// <param name="key">Key to PlyerPrefs to store and retrive value with</param>
    /// <param name="value">The value to store</param>
	public void Persist(string key, int value) {
		PlayerPrefs.SetInt( key, value);
	}

    /// <summary>
    /// Persist the value in preferences
    /// </summary>
    /// <param name="key">Key to PlyerPrefs to store and retrive value with</param>
    /// <param name="value">The value to store</param>
    public void Persist(string key, float value)
    {
        PlayerPrefs.SetFloat(key, value);
    }

    /// <summary>
    /// Persist the value in preferences
    /// </summary>
    /// <param name="key">Key to PlyerPrefs to store and retrive value with</param>
    /// <param name="value">The value to store</param>
    public void Persist(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
    }

    public void Persist(string key, JSONNode value)
    {
        PlayerPrefs.SetString(key, value.SaveToCompressedBase64());
    }

    /// <summary>
    /// Retrieve persisted value or returns default value in case not set before
    /// </summary>
    /// <param name="key">Key to PlyerPrefs to store and retrive value with</param>
    /// <param name="defaultValue">The value to be returned if such value is not persisted</param>
    /// <returns>The value if exists otherwise default value</returns>
	public int GetPersistedIntValue(string key, int defaultValue) {		
		return PlayerPrefs.GetInt(key, defaultValue);
	}

    /// <summary>
    /// Retrieve persisted value or returns default value in case not set before
    /// </summary>
    /// <param name="key">Key to PlyerPrefs to store and retrive value with</param>
    /// <param name="defaultValue">The value to be returned if such value is not persisted</param>
    /// <returns>The value if exists otherwise default value</returns>
    public float GetPersistedFloatValue(string key, float defaultValue)
    {
        return PlayerPrefs.GetFloat(key, defaultValue);	
    }
    

    /// <summary>
    /// Retrieve persisted value or returns default value in case not set before
    /// </summary>
    /// <param name="key">Key to PlyerPrefs to store and retrive value with</param>
    /// <param name="defaultValue">The value to be returned if such value is not persisted</param>
    /// <returns>The value if exists otherwise default value</returns>
    public string GetPersistedStringValue(string key, string defaultValue)
    {
        return PlayerPrefs.GetString(key, defaultValue);
    }

    /// <summary>
    /// Some features might rely on persisting complex structure (like json for all levels)
    /// </summary>
    /// <param name="key">key to PlyerPrefs to store and retrive value with</param>
    /// <param name="defaultValue">JSONNode structure to return if nothing is persisted</param>
    public SimpleJSON.JSONNode GetPersistedJSONValue(string key, SimpleJSON.JSONNode defaultValue)
    {
        string data = PlayerPrefs.GetString(key, string.Empty);

        if (string.IsNullOrEmpty(data))
        {
            return defaultValue;
        }
        else
        {
            return SimpleJSON.JSONNode.LoadFromCompressedBase64(data);
        }
        
    }

    public bool HasKey(string key)
    {
        return PlayerPrefs.HasKey(key);
    }

    public void DeleteKey(string key)
    {
        PlayerPrefs.DeleteKey(key);
    }
}
