/*
 * Init keeps the given reward box and writes its name, count and index into three labels, the last
 * two with fixed text prefixes.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIBoxItem : MonoBehaviour
{
    public Text _txtItemName;
    public Text _txtCount;
    public Text _txtIdx;


    private RewardBox _rewardBox;

    public void Init(RewardBox rewardBox)
    {
        _rewardBox = rewardBox;
        _txtItemName.text = _rewardBox.name;
        _txtCount.text = "Count : " + _rewardBox.count;
        _txtIdx.text = "Idx : " + _rewardBox.index;
    }
}
