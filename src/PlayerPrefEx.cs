/*
 * Wraps Unity PlayerPrefs with typed getters and setters, and stores lists, dictionaries and other
 * serializable objects as Base64 text produced by BinaryFormatter. init should run before other
 * calls: it sets the Mono reflection serializer variable, creates the formatter and stream, and
 * erases all prefs when the stored version marker differs from the current one. Each object method
 * assigns a new formatter and stream to the shared statics before using them. Getters fall back to
 * a default value, an empty collection or default(T) when the key is missing or holds an empty
 * string.
 */
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Collections.Generic;
using System;
public class PlayerPrefEx
{
    static BinaryFormatter _binaryFormatter;
    static MemoryStream _memoryStream;
    /// <summary>
    /// Version marker that init compares with the value stored under "_playerPrefEx";
    /// setPrefVersion only takes effect for init calls made after it.
    /// </summary>
    static string _playerPrefEx = "0.0.1 ";
    //-------------------------------------------------------------------------
    public static void init()
    {
        Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");
        _binaryFormatter = new BinaryFormatter();
        _memoryStream = new MemoryStream();
        // getString returns string.Empty for a missing key, so a first launch also fails this
        // comparison and runs the wipe; rewriting the marker afterwards lets the next init keep
        // the data.
        if (PlayerPrefEx.getString("_playerPrefEx") != PlayerPrefEx._playerPrefEx)
        {
            // DeleteAll removes every key in PlayerPrefs, including keys that were not written
            // through this class.
            PlayerPrefs.DeleteAll();
            PlayerPrefEx.setString("_playerPrefEx", PlayerPrefEx._playerPrefEx);
        }
    }

    public static void setPrefVersion(string ver)
    {
        PlayerPrefEx._playerPrefEx = ver;
    }
    public static string getPrefVersion()
    {
        return PlayerPrefEx._playerPrefEx;
    }

    public static void setBool(string key, bool inBool)
    {
        // bool.ToString yields "True" or "False", which is why getBool compares without regard to
        // case.
        PlayerPrefs.SetString(key, inBool.ToString());
    }

    public static bool getBool(string key, bool defaultValue = false)
    {
        bool value = defaultValue;
        if (PlayerPrefs.HasKey(key) && !String.IsNullOrEmpty(PlayerPrefs.GetString(key)))
        {
            // Any stored text other than "true" in some casing gives false rather than
            // defaultValue; for example, stored "abc" with defaultValue true returns false.
            // defaultValue is used only for a missing or empty key.
            if (PlayerPrefs.GetString(key).Equals("true", StringComparison.OrdinalIgnoreCase))
            {
                value = true;
            }
        }
        return value;
    }

    public static void setInt(string key, int inInt)
    {
        PlayerPrefs.SetInt(key, inInt);
    }

    public static int getInt(string key, int defaultInt = 0)
    {
        int value = defaultInt;
        // The HasKey check means a missing key returns defaultInt instead of PlayerPrefs' own
        // fallback of 0.
        if (PlayerPrefs.HasKey(key))
        {
            value = PlayerPrefs.GetInt(key);
        }

        return value;
    }

    public static void setString(string key, string inString)
    {
        PlayerPrefs.SetString(key, inString);
    }

    public static string getString(string key)
    {
        // A missing key and a stored empty string both come back as string.Empty, and callers
        // cannot tell the two apart.
        string value = string.Empty;
        if (PlayerPrefs.HasKey(key) && !String.IsNullOrEmpty(PlayerPrefs.GetString(key)))
        {
            value = PlayerPrefs.GetString(key);
        }

        return value;
    }

    /// <summary>
    /// Stores the Base64 form of _saveMe under key and returns that same text; Serialize throws if
    /// T is not serializable by BinaryFormatter.
    /// </summary>
    public static string ObjectToStr<T>(string key, T _saveMe)
    {
        _binaryFormatter = new BinaryFormatter();
        _memoryStream = new MemoryStream();
        _binaryFormatter.Serialize(_memoryStream, _saveMe);
        if (PlayerPrefs.GetString(key) != null)
        {
            PlayerPrefs.DeleteKey(key);
        }
        PlayerPrefs.SetString(key, Convert.ToBase64String(_memoryStream.GetBuffer()));
        return Convert.ToBase64String(_memoryStream.GetBuffer());
    }

    /// <summary>
    /// Reads what ObjectToStr wrote: a missing or empty key gives null, and the as cast also gives
    /// null when the stored object is not a T.
    /// </summary>
    public static T StrToObject<T>(string key) where T: class
    {
        _binaryFormatter = new BinaryFormatter();
        _memoryStream = new MemoryStream();
        T result = default(T);
        string value = PlayerPrefs.GetString(key);
        if (!String.IsNullOrEmpty(value))
        {
            _memoryStream = new MemoryStream(Convert.FromBase64String(value));
            result = _binaryFormatter.Deserialize(_memoryStream) as T;
        }
        return result;
    }

    /// <summary>
    /// Uses the same Base64 encoding as ObjectToStr; read the value back with getList using the
    /// same element type.
    /// </summary>
    public static void setList<T>(string key, List<T> inList)
    {
        _binaryFormatter = new BinaryFormatter();
        _memoryStream = new MemoryStream();
        _binaryFormatter.Serialize(_memoryStream, inList);
        if (PlayerPrefs.GetString(key) != null)
        {
            PlayerPrefs.DeleteKey(key);
        }
        PlayerPrefs.SetString(key, Convert.ToBase64String(_memoryStream.GetBuffer()));
    }

    public static List<T> getList<T>(string key)
    {
        _binaryFormatter = new BinaryFormatter();
        _memoryStream = new MemoryStream();
        List<T> value = null;
        // A missing or empty key gives a new empty list, not null. The explicit cast throws if the
        // stored data is not a List<T>, unlike the as cast in StrToObject.
        if (PlayerPrefs.HasKey(key) && (!String.IsNullOrEmpty(PlayerPrefs.GetString(key))))
        {
            _memoryStream = new MemoryStream(Convert.FromBase64String(PlayerPrefs.GetString(key)));
            value = (List<T>)_binaryFormatter.Deserialize(_memoryStream);
        }
        else
        {
            value = new List<T>();
        }
        return value;
    }

    /// <summary>
    /// Read the value back with getDic using the same key and value types; SetString replaces any
    /// previous value under key.
    /// </summary>
    public static void setDic<Tkey, TValue>(string key, Dictionary<Tkey, TValue> inDic)
    {
        _binaryFormatter = new BinaryFormatter();
        _memoryStream = new MemoryStream();
        _binaryFormatter.Serialize(_memoryStream, inDic);
        PlayerPrefs.SetString(key, Convert.ToBase64String(_memoryStream.GetBuffer()));
    }

    public static Dictionary<TKey, TValue> getDic<TKey, TValue>(string key)
    {
        _binaryFormatter = new BinaryFormatter();
        _memoryStream = new MemoryStream();
        Dictionary<TKey, TValue> value;
        // A missing or empty key gives a new empty dictionary; a stored value of another type
        // makes the cast throw.
        if (PlayerPrefs.HasKey(key) && !String.IsNullOrEmpty(PlayerPrefs.GetString(key)))
        {
            _memoryStream = new MemoryStream(Convert.FromBase64String(PlayerPrefs.GetString(key)));
			value = (Dictionary<TKey, TValue>)_binaryFormatter.Deserialize(_memoryStream);
        }
        else
        {
            value = new Dictionary<TKey, TValue>();
        }
        return value;
    }

    /// <summary>
    /// Uses the same encoding as setDic for any serializable value; read it back with either
    /// getClass overload.
    /// </summary>
    public static void setClass<T>(string key, T inClass)
    {
        _binaryFormatter = new BinaryFormatter();
        _memoryStream = new MemoryStream();
        _binaryFormatter.Serialize(_memoryStream, inClass);
		PlayerPrefs.SetString(key, Convert.ToBase64String(_memoryStream.GetBuffer()));
    }

    /// <summary>
    /// With no data under key this returns default(T), which is null for reference types and zero
    /// or empty for value types.
    /// </summary>
    public static T getClass<T>(string key)
    {
       _binaryFormatter = new BinaryFormatter();
        _memoryStream = new MemoryStream();
        T value;
        if (PlayerPrefs.HasKey(key) && !String.IsNullOrEmpty(PlayerPrefs.GetString(key)))
        {
            _memoryStream = new MemoryStream(Convert.FromBase64String(PlayerPrefs.GetString(key)));
            value = (T)_binaryFormatter.Deserialize(_memoryStream);
        }
        else
        {
            value = default(T);
        }
        return value;
    }
    /// <summary>
    /// defaultValue is returned as given when the key is missing or empty, and it is not written to
    /// PlayerPrefs.
    /// </summary>
    public static T getClass<T>(string key, T defaultValue)
    {
        _binaryFormatter = new BinaryFormatter();
        _memoryStream = new MemoryStream();
        T value;
        if (PlayerPrefs.HasKey(key) && !String.IsNullOrEmpty(PlayerPrefs.GetString(key)))
        {
            _memoryStream = new MemoryStream(Convert.FromBase64String(PlayerPrefs.GetString(key)));
            value = (T)_binaryFormatter.Deserialize(_memoryStream);
        }
        else
        {
            value = defaultValue;
        }
        return value;
    }
}
