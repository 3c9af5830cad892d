using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One editable enemy spawn row of the map tool: the enemy slot index, its star and its spawn
/// time. In a wave (wave) the row edits the wave's data; on the timeline an edit moves the spawn
/// (it is taken off the timeline with its old values and put back with the new ones).
/// </summary>
public class MapToolEnemyInfoCell : MonoBehaviour
{
    public InputField _inputIdx;
    public InputField _inputStar;
    public InputField _inputTime;
    public Button _btnRemove;

    [HideInInspector]
    public MapToolEnemyCellData _enemyData;
    [HideInInspector]
    public bool wave = false;

    void Awake()
    {
        _inputIdx.onEndEdit.AddListener(str =>
        {
            if (str.Length == 0) return;
            int idx = int.Parse(str);
            ChangeData(() => _enemyData.idx = idx);
        });
        _inputStar.onEndEdit.AddListener(str =>
        {
            if (str.Length == 0) return;
            int star = int.Parse(str);
            ChangeData(() => _enemyData.star = star);
        });
        _inputTime.onEndEdit.AddListener(str =>
        {
            if (str.Length == 0) return;
            double time = double.Parse(str);
            ChangeData(() => _enemyData.time = time);
        });
        _btnRemove.onClick.AddListener(OnClickRemove);
    }

    public void Init(MapToolEnemyCellData data)
    {
        _enemyData = data;
        _inputIdx.text = data.idx.ToString();
        _inputStar.text = data.star.ToString();
        _inputTime.text = data.time.ToString();
    }

    private void ChangeData(System.Action change)
    {
        if (wave)
        {
            change();
            return;
        }

        MapToolTimeLine.instance.RemoveEnemyCell(this);
        change();
        MapToolTimeLine.instance.PushEnemyData(data: _enemyData);
        MapToolEnemyInfo.instance.Refresh();
    }

    public void OnClickRemove()
    {
        if (wave)
        {
            MapToolWaveInfo.instance.RemovePopupCell(this);
        }
        else
        {
            MapToolEnemyInfo.instance.RemoveCell(this);
        }
    }
}
