/*
 * Fills an arena matchup screen each time it is enabled, showing both decks and then both players'
 * names, scores, leader thumbnails, rank backgrounds and tier icons. Everything is read from the
 * MNUserData singleton, with card specs from MNSpecData and sprites from MNRes. In each deck row,
 * cell 0 shows the general card and cell i shows deck slot i-1.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIArenaEnter : MonoBehaviour
{
    [SerializeField]
    Text _txtMyName = null;
    [SerializeField]
    Text _txtUserName = null;
    [SerializeField]
    Text _txtMyScore = null;
    [SerializeField]
    Text _txtUserScore = null;
    [SerializeField]
    Image _imgMyThum = null;
    [SerializeField]
    Image _imgMyRateBg = null;
    [SerializeField]
    Image _imgUserThum = null;
    [SerializeField]
    Image _imgUserRateBg = null;

    [SerializeField]
    Image _imgMyTierIcon = null;
    [SerializeField]
    Image _imgUserTierIcon = null;

    [SerializeField]
    List<CellStageDeck> _myDeckList = new List<CellStageDeck>();

    [SerializeField]
    List<CellStageDeck> _enemyDeckList = new List<CellStageDeck>();


    /// <summary>
    /// Runs on every enable, so the screen reflects whatever arena opponent and deck data are
    /// current at that moment.
    /// </summary>
    void OnEnable()
    {
        RefreshMyDeck();
        RefreshEnemyDeck();
        RefreshUserInfo();
    }

    void RefreshUserInfo()
    {
        _txtMyName.text = MNUserData.instance.nickname;
        _txtMyScore.text = Util.GetThousandCommaText(MNUserData.instance._arenaMyScoreTemp);

        _txtUserName.text = MNUserData.instance._arenaUserData.nickName;
        _txtUserScore.text = Util.GetThousandCommaText(MNUserData.instance._arenaUserData.score);

        var cardInfo = MNSpecData.instance.GetCardData(MNUserData.instance.GetUserDeckData().general_idx);

        // If no card data is found, this side's thumbnail and rank background keep their previous
        // sprites.
        if (cardInfo != null)
        {
            _imgMyThum.sprite = MNRes.instance.GetThumSprite(cardInfo.eCard.ToString());
            // The card's rank minus one is the index, so rank 1 selects background 0.
            _imgMyRateBg.sprite = MNRes.instance.GetRateBgSprite(cardInfo.rank - 1);
        }

        cardInfo = MNSpecData.instance.GetCardData(MNUserData.instance._arenaUserData.generalIdx);
        if (cardInfo != null)
        {
            _imgUserThum.sprite = MNRes.instance.GetThumSprite(cardInfo.eCard.ToString());
            _imgUserRateBg.sprite = MNRes.instance.GetRateBgSprite(cardInfo.rank - 1);
        }

        // My tier icon is set before the opponent's because the branches below may copy this
        // sprite.
        _imgMyTierIcon.sprite = MNRes.instance.GetArenaTierIcon(MNUserData.instance._arenaMyInfo.result.pve_info.tier);

        // Only when my tier is 13 or more and the opponent's cauid is 0 does the opponent get the
        // tier 12 icon; e.g. tier 14 with cauid 0 gives icon 12, and in every other case both show
        // my icon.
        if (MNUserData.instance._arenaMyInfo.result.pve_info.tier >= 13)
        {
            if (MNUserData.instance._arenaUserData.cauid == 0)
            {
                _imgUserTierIcon.sprite = MNRes.instance.GetArenaTierIcon(12);
            }
            else
            {
                _imgUserTierIcon.sprite = _imgMyTierIcon.sprite;
            }
        }
        else
        {
            _imgUserTierIcon.sprite = _imgMyTierIcon.sprite;
        }
    }

    void RefreshMyDeck()
    {
        for (int i = 0; i < _myDeckList.Count; i++)
        {
            int cardIdx = 0;
            int lv = 0;

            // The cell is hidden only when i exceeds the slot count, so cells 0 through Count are
            // shown; with 3 slots, cell 3 reads slotList[2] and cell 4 is hidden.
            if (MNUserData.instance.GetUserDeckData().slotList.Count < i)
            {
                _myDeckList[i].gameObject.SetActive(false);
            }
            else
            {
                if (i == 0)
                {
                    cardIdx = MNUserData.instance.GetUserDeckData().general_idx;
                }
                else
                {
                    cardIdx = MNUserData.instance.GetUserDeckData().slotList[i - 1];
                }
                // My card level comes from my own card data by index, unlike the enemy deck, whose
                // levels are stored in the arena data.
                lv = MNUserData.instance.GetUserCardData(cardIdx).level;
                _myDeckList[i].gameObject.SetActive(true);
                _myDeckList[i].Init(cardIdx, lv, null, null);
            }

        }
    }

    void RefreshEnemyDeck()
    {
        for (int i = 0; i < _enemyDeckList.Count; i++)
        {
            int cardIdx = 0;
            int lv = 0;

            // The same rule applies here: the cell is hidden only when i exceeds the opponent's
            // deck count, so cell i reads entry i-1.
            if (MNUserData.instance._arenaUserData._userDeckList.Count < i)
            {
                _enemyDeckList[i].gameObject.SetActive(false);
            }
            else
            {
                if (i == 0)
                {
                    cardIdx = MNUserData.instance._arenaUserData.generalIdx;
                    lv = MNUserData.instance._arenaUserData.generalLv;
                }
                else
                {
                    cardIdx = MNUserData.instance._arenaUserData._userDeckList[i - 1].cardIdx;
                    lv = MNUserData.instance._arenaUserData._userDeckList[i - 1].lv;
                }

                _enemyDeckList[i].gameObject.SetActive(true);
                _enemyDeckList[i].Init(cardIdx, lv, null, null);
            }
        }
    }


}
