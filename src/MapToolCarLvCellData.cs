/// <summary>
/// One enemy card of a map-tool stage with its level and ability levels (the stage's
/// enemyInfoList). Saved with the stage by JsonUtility and in PlayerPrefEx lists.
/// </summary>
[System.Serializable]
public class MapToolCarLvCellData
{
    public eCard cardType;
    public int lv;
    public int abil1;
    public int abil2;
}
