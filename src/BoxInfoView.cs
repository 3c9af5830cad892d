/*
 * Fills a box-information panel from a SpecBoxInfo: a localized title and description built around
 * the box's name text, the box icon, and up to four rank-probability rows. The probability table
 * is picked by the player's level plus the box's AddProbLv, and each rank row is shown only when
 * its chance is above zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class BoxInfoView : MonoBehaviour
{
    [SerializeField]
    private Text _title;

    [SerializeField]
    private Text _desc;

    [SerializeField]
    private GameObject[] _probabilityRoot;

    [SerializeField]
    private Text[] _probability;

    [SerializeField]
    private Image _boxIcon;
    
    public void SetData(SpecBoxInfo boxInfo)
    {
        _title.text = string.Format(MNSpecData.instance.GetText("item_info"), MNSpecData.instance.GetText("newbox_" + boxInfo.BoxIdx));
        _desc.text = string.Format(MNSpecData.instance.GetText("box_desc_top"), MNSpecData.instance.GetText("newbox_" + boxInfo.BoxIdx), boxInfo.ReCnt, boxInfo.CardTotal);
        _boxIcon.sprite = ResourceLoader.LoadBoxSpriteByIndex(boxInfo.BoxImg);

        // Example: a level-12 player opening a box with AddProbLv 3 reads the table for level 15.
        var level = MNUserData.instance.level + boxInfo.AddProbLv;
        SpecBoxProbability probability = MNSpecData.instance.GetSpectBoxProbability(level);

        // Rank values are in ten-thousandths of a percent: 12345 times 0.0001 gives 1.2345, shown
        // to two decimals with a percent sign. The _probability and _probabilityRoot entries pair
        // up by index, so both arrays need at least four elements.
        if (probability.Rank1 > 0)
        {
            _probability[0].text = $"{Util.Round(probability.Rank1 * 0.0001f, 2):0.00}%";
            _probabilityRoot[0].SetActive(true);
        }
        else
        {
            _probabilityRoot[0].SetActive(false);
        }

        if (probability.Rank2 > 0)
        {
            _probability[1].text = $"{Util.Round(probability.Rank2 * 0.0001f, 2):0.00}%";
            _probabilityRoot[1].SetActive(true);
        }
        else
        {
            _probabilityRoot[1].SetActive(false);
        }

        if (probability.Rank3 > 0)
        {
            _probability[2].text = $"{Util.Round(probability.Rank3 * 0.0001f, 2):0.00}%";
            _probabilityRoot[2].SetActive(true);
        }
        else
        {
            _probabilityRoot[2].SetActive(false);
        }

        if (probability.Rank4 > 0)
        {
            _probability[3].text = $"{Util.Round(probability.Rank4 * 0.0001f, 2):0.00}%";
            _probabilityRoot[3].SetActive(true);
        }
        else
        {
            _probabilityRoot[3].SetActive(false);
        }
    }
}
