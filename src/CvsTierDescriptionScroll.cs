/*
 * Fills the tier description panel from MNUserData spec lists. Reward counts and minimum scores go
 * to the text at the same index, and names come from Util.GetTierName using 1-based tier numbers.
 * Each text array needs at least as many entries as its spec list.
 */
using UnityEngine;
using UnityEngine.UI;

public class CvsTierDescriptionScroll : MonoBehaviour
{
    [SerializeField]
    Text[] _txtReward;
    
    [SerializeField]
    Text[] _txtTierScore;
    
    [SerializeField]
    Text[] _txtTierName;

    /// <summary>
    /// 티어유저 점수 설정
    /// </summary>
    public void SetTierData()
    {
        for (int i = 0; i < MNUserData.instance._spec_pve_reward.Count; i++)
        {
            _txtReward[i].text = MNUserData.instance._spec_pve_reward[i].RwdCnt.ToString();
        }

        for (int i = 0; i < MNUserData.instance._spec_pve_tier.Count; i++)
        {
            _txtTierScore[i].text = MNUserData.instance._spec_pve_tier[i].MinScore.ToString();
        }

        for (int i = 0; i < _txtTierName.Length; i++)
        {
            _txtTierName[i].text = Util.GetTierName(i + 1);
        }
    }
}
