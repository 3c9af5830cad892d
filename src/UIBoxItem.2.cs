/*
 * Fills three text fields with a reward box's name, count and index.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class UIBoxItem : MonoBehaviour
{
	public void Init( RewardBox rewardBox )
	{
		_rewardBox = rewardBox;

		_txtItemName.text = _rewardBox.name;
		_txtCount.text = "Count : " + _rewardBox.count;
		_txtIdx.text = "Idx : " + _rewardBox.index;
	}
}
