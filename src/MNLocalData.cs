using System.IO;
using UnityEngine;

/// <summary>
/// Values kept in small files of their own under Application.persistentDataPath, one file a key.
/// For now that is how many times the nickname was changed.
/// </summary>
public class MNLocalData
{
    private static MNLocalData _instance;

    public static MNLocalData instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new MNLocalData();
            }

            return _instance;
        }
    }

    public string setNicknameCountKey = DefineKey.FileName_SET_NICKNAME_COUNT;

    private int _setNicknameCount = 0;

    /// <summary>
    /// Each change is written to its file at once.
    /// </summary>
    public int setNicknameCount
    {
        get { return _setNicknameCount; }
        set
        {
            _setNicknameCount = value;
            SaveFile(setNicknameCountKey);
        }
    }

    /// <summary>
    /// Reads the key's file; a missing or unreadable file leaves the value at 0.
    /// </summary>
    public void LoadFile(string key)
    {
        string path = GetPath(key);
        int value = 0;
        if (File.Exists(path))
        {
            int.TryParse(File.ReadAllText(path).Trim(), out value);
        }

        if (key == setNicknameCountKey)
        {
            _setNicknameCount = value;
        }
    }

    public void SaveFile(string key)
    {
        if (key == setNicknameCountKey)
        {
            File.WriteAllText(GetPath(key), _setNicknameCount.ToString());
        }
    }

    private string GetPath(string key)
    {
        return Path.Combine(Application.persistentDataPath, key);
    }
}
