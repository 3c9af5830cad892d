/*
 * Reads and writes numbered scenario scripts. LoadJsonSinario fills dataList from the Resources
 * text asset named Scenario plus ScenarioNumber, and SaveJsonSinario writes a list of name and
 * dialogue entries as indented JSON to that file name under the project's Resources folder. A
 * ScenarioNumber of 0 disables both, and saving an empty list does nothing.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;

[Serializable]
public class ContentsData
{
    public string Name;
    public string Dialogue;
}

[Serializable]
public class ContentsObjectData
{
    public ContentsData[] Constents;
}


[Serializable]
public class SynopsisManager : MonoBehaviour
{
    public int ScenarioNumber;

    [HideInInspector]
    public List<ContentsData> dataList = new List<ContentsData>();
    [HideInInspector]
    public ContentsObjectData objdata;

    public void SaveJsonSinario(List<ContentsData> read, string filename)
    {
        if (ScenarioNumber == 0)
        {
            return;
        }

        if (read.Count == 0)
        {
            return;
        }

        // Reuses the objdata field as the wrapper, overwriting its Constents.
        objdata.Constents = read.ToArray();

        string jdata = JsonUtility.ToJson(objdata, true);
        // In the editor Application.dataPath is the Assets folder, so the file lands where
        // Resources.Load looks for it.
        using (StreamWriter outStream = new StreamWriter(Application.dataPath + "/Resources/Scenario" + ScenarioNumber + ".txt"))
        {
            outStream.Write(jdata);
        }
    }

    public void LoadJsonSinario()
    {
        if(ScenarioNumber == 0)
        {
            return;
        }
        // Cleared first so that repeated loads replace the list rather than append to it.
        dataList.Clear();
        TextAsset text = Resources.Load<TextAsset>("Scenario" + ScenarioNumber);
        // The parsed wrapper is a local that shadows the objdata field, so the field is left
        // unchanged.
        ContentsObjectData objdata = JsonUtility.FromJson<ContentsObjectData>(text.ToString());
        foreach (ContentsData s in objdata.Constents)
        {
            dataList.Add(s);
        }
    }
}
