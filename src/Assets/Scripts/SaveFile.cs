/*
 * Static wrappers over Unity `PlayerPrefs`, overloaded by value type so callers save and load
 * strings, ints and floats through one name. `flush` calls `PlayerPrefs.Save` to write pending
 * values to storage.
 */
using UnityEngine;
using pumpkin.display;
using pumpkin.events;
using pumpkin.text;

[System.Serializable]
public class SaveFile : MonoBehaviour
{
	
	/// <summary>
	/// Returns `_defaultVal` when no value is stored under `_name`.
	/// </summary>
	public static string load(string _name, string _defaultVal) 
	{
		return PlayerPrefs.GetString(_name, _defaultVal);
	}
	
	public static int load(string _name, int _defaultVal) 
	{
		return PlayerPrefs.GetInt(_name, _defaultVal);
	}

	public static float load(string _name, float _defaultVal) 
	{
		return PlayerPrefs.GetFloat(_name, _defaultVal);
	}

	public static void save(string _name, string _val)
	{
		PlayerPrefs.SetString(_name, _val);
	}

	public static void save(string _name, int _val)
	{
		PlayerPrefs.SetInt(_name, _val);
	}

	public static void save(string _name, float _val)
	{
		PlayerPrefs.SetFloat(_name, _val);
	}

	public static void flush() {
		PlayerPrefs.Save();
	}
	
	public virtual void Main()
	{
	}
}
