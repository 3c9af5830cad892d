using System;
using System.IO;
using UnityEngine;

// A fresh world for a test class: its own data folder, no objects, and the game's spec and user
// data managers filled the way MNNetwork fills them from the server's tables.
public static class GameData
{
    // A new empty folder under the temp folder.
    public static string NewFolder()
    {
        string dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    public static string FreshWorld()
    {
        string dir = NewFolder();
        EngineLoop.PersistentDataPath = dir;
        EngineLoop.Reset();
        MNSpecData.instance = null;
        MNUserData.instance = null;
        MNBattle.instance = null;
        Manger.instance = null;
        MGSound.instance = null;
        MNRes.instance = null;
        CMDontDestroyOnLoad.instance = null;
        CharacteristicManager.characteristicList.Clear();
        return dir;
    }

    // Points Resources at a folder of its own holding these files (path under Resources, text);
    // returns the previous path for the test to put back.
    public static string ResourcesWith(params string[] pathAndText)
    {
        string before = EngineLoop.ResourcesPath;
        string dir = NewFolder();
        for (int i = 0; i + 1 < pathAndText.Length; i += 2)
        {
            string file = Path.Combine(dir, pathAndText[i]);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, pathAndText[i + 1]);
        }
        EngineLoop.ResourcesPath = dir;
        return before;
    }

    // The managers as the logo scene's manager prefabs bring them.
    public static void Managers()
    {
        new GameObject("MNSpecData").AddComponent<MNSpecData>();
        new GameObject("MNUserData").AddComponent<MNUserData>();
    }

    // spec_card rows, as Protocol_spec_card_Res reads them.
    public static void SpecCards(string rowsJson)
    {
        PacketDataSpecCard packet = JsonUtility.FromJson<PacketDataSpecCard>("{\"result\":" + rowsJson + "}");
        foreach (PacketDataSpecCardItem item in packet.result)
        {
            CardBasic card = new CardBasic();
            card.ReplaceData(item);
            MNSpecData.instance._cardDataList.Add(card);
        }
        MNSpecData.instance.PushCardDataDic();
    }

    // spec_card_level rows, as SetSpecCardLevel reads them.
    public static void CardLevels(string rowsJson)
    {
        PacketDataSpecCardLevel packet = JsonUtility.FromJson<PacketDataSpecCardLevel>("{\"result\":" + rowsJson + "}");
        foreach (PacketDataSpecCardLevelItem item in packet.result)
        {
            MNSpecData.instance._specCardLevelList.Add(item.Level, new SpecCardLevel
            {
                Level = item.Level, Piece = item.Piece, Cost1 = item.Cost1, Cost2 = item.Cost2, Cost3 = item.Cost3, Cost4 = item.Cost4
            });
        }
    }

    // spec_option rows, as SetSpecOption reads them.
    public static void Option(eOptionType type, string value)
    {
        SpecOption option = new SpecOption();
        option.SetData(new PacketDataSpecOptionItem { option_id = type.ToString(), option_value = value });
        MNSpecData.instance.PushSpecOptionData(option);
    }
}
