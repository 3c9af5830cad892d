/*
 * Shows one card slot of a stage's deck, either the player's or the enemy's, and opens a card info
 * popup on click. Init fills the thumbnail, rank and trait art from the card spec. The stored
 * enemy or elite data decides what the popup shows.
 */
using UnityEngine;
using UnityEngine.UI;

public class CellStageDeck : MonoBehaviour
{
    public Image _imgThum;
    public Image _imgRate;
    public Image _imgTrait;
    public Image _imgRateBg;
    public Text _txtLevel;
    public eTeamType _teamType;
    public CardBasic _cardBasic;
    public MapToolCarLvCellData _enemyData;

    public MapToolEliteData _elteData;
    public Button _button;


    private void Awake()
    {
        _button.onClick.AddListener(OnClickButton);

    }

    public void OnClickButton()
    {
        MNUI.instance.OnActiveCanvas(eCanavs.PopupCardInfo, true, null);
        // Own cards use the user's saved card. Enemy slots prefer elite data, then enemy data;
        // with neither, the popup opens without being filled.
        if (_teamType == eTeamType.My)
        {
            PopupCardInfo.instance.Init(MNUserData.instance.GetUserCardData(_cardBasic.index), eInGameType.Adventure, true, null, null);
        }
        else
        {
            if (_elteData != null)
            {
                PopupCardInfo.instance.InitForElite(_elteData);
            }
            else if (_enemyData != null)
            {
                UserCardData ucd = new UserCardData(_enemyData);
                PopupCardInfo.instance.Init(
                    ucd,
                    eInGameType.Adventure,
                    false,
                    null, null);
            }

        }

    }

    public void Init(int idx, int lv, MapToolCarLvCellData enemyData = null, MapToolEliteData elteData = null)
    {
        // A card index of 0 marks an empty slot, which is hidden.
        if (idx == 0)
        {
            gameObject.SetActive(false);
            return;
        }
        gameObject.SetActive(true);
        CardBasic cardBasic = MNSpecData.instance.GetCardData(idx);
        _cardBasic = cardBasic;
        _enemyData = enemyData;
        _elteData = elteData;
        string iconStr = cardBasic.eCard.ToString() + "_s";
        _imgThum.sprite = MNRes.instance.GetThumSprite(iconStr);
        // Rank and trait are one-based, so rank 1 maps to sprite index 0.
        _imgRateBg.sprite = MNRes.instance.GetRateBgSmall(cardBasic.rank - 1);
        _txtLevel.text = lv.ToString();

        _imgRate.sprite = MNRes.instance.GetRateSprite(cardBasic.rank - 1);
        _imgTrait.sprite = MNRes.instance.GetTraitIcon((int)cardBasic.trait - 1);
    }
}
