/*
 * Converts localized text lists to and from an XML file with one text element per entry, each
 * language stored as an attribute. It also stores spec data JSON per network type in a file passed
 * through Util.Encrypt, with the file's version kept in PlayerPrefs.
 */
using System.IO;
using System.Xml;
using System.Collections.Generic;

public static class SpecDataXML
{
    public static string localPath;
	
    public static void WriteLocalized(List<SpecLocalized> localList, string path)
	{
		XmlDocument vDoc = new XmlDocument();	
		XmlElement vRoot = vDoc.CreateElement("SpecLocalized");
		
		vDoc.AppendChild(vRoot);
		
		for(int i = 0 ; i < localList.Count ; ++i)
		{
            XmlElement vText = vDoc.CreateElement("text");
            vText.SetAttribute("index", localList[i].index.ToString());
            vText.SetAttribute("indexName", localList[i].indexName);
            vText.SetAttribute("eng", localList[i].eng);
            vText.SetAttribute("kor", localList[i].kor);
            vText.SetAttribute("thai", localList[i].thai);
            vText.SetAttribute("vtn", localList[i].vtn);
            vRoot.AppendChild(vText);
		}
		vDoc.Save(path);
	}
	
	/// <summary>
	/// With XmlResolver set to null, no external resources are fetched while loading; each child of
	/// the SpecLocalized root is read as a text element.
	/// </summary>
	public static List<SpecLocalized> ReadLocalized(string path)
	{
		XmlDocument vDoc = new XmlDocument();
		vDoc.XmlResolver = null;
		vDoc.Load(path);
		
		XmlElement vRoot = vDoc["SpecLocalized"];
		
        List<SpecLocalized> vLocalList = new List<SpecLocalized>();
		
		foreach(XmlElement s in vRoot.ChildNodes)
		{
            SpecLocalized vSpecLocalized = new SpecLocalized();
            vSpecLocalized.index = System.Convert.ToInt32(s.GetAttribute("index"));
            vSpecLocalized.indexName = s.GetAttribute("indexName");
            vSpecLocalized.eng = s.GetAttribute("eng");
            vSpecLocalized.kor = s.GetAttribute("kor");
            vSpecLocalized.thai = s.GetAttribute("thai");
            vSpecLocalized.vtn = s.GetAttribute("vtn"); 

    		vLocalList.Add(vSpecLocalized);
		}
		return vLocalList;
	}

    /// <summary>
    /// Writes only when the stored version is lower: with version 3 stored, version 4 is written
    /// and recorded, and a second call with 4 does nothing.
    /// </summary>
    public static void SaveSpecDataJson(MNNetwork.NetWork_Type eNetWorkType, int version, string jsonStr)
    {
        if (PlayerPrefEx.getInt("SpecData_Version_" + eNetWorkType.ToString(), 0) < version)
        {
            File.WriteAllText(Manger.instance.pathSpecData + eNetWorkType.ToString() + ".json", Util.Encrypt(jsonStr));
            PlayerPrefEx.setInt("SpecData_Version_" + eNetWorkType.ToString(), version);
        }
    }
    /// <summary>
    /// Returns null when the stored version is below the requested one or no file exists: with 4
    /// stored, requests for 4 or lower read the file, and a request for 5 gets null.
    /// </summary>
    public static string LoadSpecDataJson(MNNetwork.NetWork_Type eNetWorkType, int version)
    {
        if (PlayerPrefEx.getInt("SpecData_Version_" + eNetWorkType.ToString(), 0) < version)
        {
            return null;
        }

        if (File.Exists(Manger.instance.pathSpecData + eNetWorkType.ToString() + ".json"))
        {
            return Util.Decrypt(File.ReadAllText(Manger.instance.pathSpecData + eNetWorkType.ToString() + ".json"));
        }
        else
        {
            return null;
        }
    }
}
