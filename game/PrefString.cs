/*
 * Stores one string preference under Key. It goes through ObscuredPrefs when secure is set and
 * through PlayerPrefs otherwise, and both paths treat null as an absent key.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class PrefString : PrefBase
{
    public PrefString(string key, bool secure = false) : base(key, secure) { }

    public string StringValue
    {
        get
        {
            if (secure)
            {
                // A missing key returns null instead of the library's empty default, so an unset
                // preference can be told apart from a stored empty string.
                if (!ObscuredPrefs.HasKey(Key))
                {
                    return null;
                }
                return ObscuredPrefs.GetString(Key);
            }
            if (!PlayerPrefs.HasKey(Key))
            {
                return null;
            }
            return PlayerPrefs.GetString(Key);
        }
        set
        {
            // Assigning null deletes the key, matching the getter's null for absent keys.
            if (value == null)
            {
                if (secure)
                {
                    ObscuredPrefs.DeleteKey(Key);
                }
                else
                {
                    PlayerPrefs.DeleteKey(Key);
                    PlayerPrefs.Save();
                }
                return;
            }
            if (secure)
            {
                ObscuredPrefs.SetString(Key, value);
            }
            else
            {
                PlayerPrefs.SetString(Key, value);
                // Writes to disk on each change rather than waiting for application quit.
                PlayerPrefs.Save();
            }
        }
    }
}
