using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One enemy spawn on the map tool's timeline: the enemy slot index and its star. Its place on the
/// timeline (its spawn time) is set by MapToolTimeInterval.
/// </summary>
public class MapToolEnemyCell : MonoBehaviour
{
    public Text _txtIdx;
    public Text _txtStar;

    [HideInInspector]
    public MapToolEnemyCellData enemyData;
    [HideInInspector]
    public RectTransform rtCell;

    void Awake()
    {
        rtCell = GetComponent<RectTransform>();
    }

    public void Init(MapToolEnemyCellData data)
    {
        enemyData = data;
        if (rtCell == null)
            rtCell = GetComponent<RectTransform>();

        _txtIdx.text = data.idx.ToString();
        _txtStar.text = data.star.ToString();
    }
}
