using UnityEngine;

/// <summary>
/// The game's persistent key/value store over PlayerPrefs. A missing key reads as "", 0 or false.
/// </summary>
public static class Saver
{
	public static string Get(string Key)
	{
		return PlayerPrefs.GetString(Key, string.Empty);
	}

	public static int GetInt(string Key)
	{
		return PlayerPrefs.GetInt(Key, 0);
	}

	public static bool GetBoolean(string Key)
	{
		return PlayerPrefs.GetInt(Key, 0) != 0;
	}

	public static void Set(string Key, string Value)
	{
		PlayerPrefs.SetString(Key, Value);
	}

	public static void Set(string Key, bool Value)
	{
		PlayerPrefs.SetInt(Key, Value ? 1 : 0);
	}

	public static void Set(string Key, int Value)
	{
		PlayerPrefs.SetInt(Key, Value);
	}

	// Takes a float so tune values can be stored directly; ints convert implicitly.
	public static void SetInt(string Key, float Value)
	{
		PlayerPrefs.SetInt(Key, (int)Value);
	}

	public static void Save()
	{
		PlayerPrefs.Save();
	}
}
