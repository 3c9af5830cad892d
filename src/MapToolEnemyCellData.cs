/// <summary>
/// One enemy spawn of a map-tool stage: which enemy (an index into the stage's enemyInfoList), at
/// what star and at what time in seconds. Saved with the stage by JsonUtility.
/// </summary>
[System.Serializable]
public class MapToolEnemyCellData
{
    public int idx;
    public int star;
    /// <summary>
    /// Double, because MapToolTimeLine stores it rounded with System.Math.Round.
    /// </summary>
    public double time;

    public MapToolEnemyCellData GetClone()
    {
        MapToolEnemyCellData data = new MapToolEnemyCellData();
        data.idx = idx;
        data.star = star;
        data.time = time;
        return data;
    }
}
