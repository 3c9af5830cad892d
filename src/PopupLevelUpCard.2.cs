/*
 * Shows the cards unlocked at the user's new level, reached from PopupLevelUp when at least one
 * card's oepnLv matches. Init rebuilds newCardList from scratch. It gathers matching card indexes
 * and builds display data (frame, thumbnail, race pattern, rank background) for at most four of
 * them, which it passes to the attached ModuleItemSetter. Disabling the popup resumes the stage's
 * init flow.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;

public partial class PopupLevelUpCard : Popup
{
    public override void Awake()
    {
        base.Awake();

        _btnContinue.onClick.AddListener(OnClickContinue);
        module = GetComponent<ModuleItemSetter>();

        titleKor.SetActive(MNUserData.instance.country == "KR");
        titleEng.SetActive(MNUserData.instance.country != "KR");
    }

    public override void OnEnable()
    {
        base.OnEnable();

        Init();
    }

    void OnDisable()
    {
        CvsStage.instance.ContinueInitFlow();
    }

    public void OnClickContinue()
    {
        OnClose();
    }

    private void Init()
    {
        // Cleared on every enable, so newCardList holds only the cards added by this level-up.
        MNUserData.instance.newCardList.Clear();

        List<int> cardIndexList = new List<int>();
        List<ModuleItemSetterData> dataList = new List<ModuleItemSetterData>();

        //카드 보상
        foreach (KeyValuePair<eCard, CardBasic> pair in MNSpecData.instance._cardDataDic)
        {
            if (pair.Value.oepnLv == MNUserData.instance.level)
            {
                cardIndexList.Add(pair.Value.index);
            }
        }

        //첫화면에서 카드 표현
        for (int k = 0; k < Mathf.Min(cardIndexList.Count, 4); k++)
        {
            // The loop runs at most four times, so with six matching cards only the first four in
            // dictionary order are shown or added to newCardList.
            ModuleItemSetterData item = new ModuleItemSetterData();
            item.index = k;

            // Indexes of zero or less are skipped, and an item without a thumbnail is never added
            // to the list.
            if (cardIndexList.Count > 0 && cardIndexList[k] > 0)
            {
                CardBasic c = MNSpecData.instance.GetCardData(cardIndexList[k]);

                if (c != null)
                {
                    MNUserData.instance.newCardList.Add(c.index);
                    // The deck notification icon is refreshed once per added card, after
                    // newCardList has grown.
                    CvsBottomBar.instance.deckNotiIcon.Init();

                    Sprite frameSpr = GameUtils.GetCardFrameSprite(c.rank, (CardType)c.type);
                    // First looks for the "<eCard>_00" thumbnail and falls back to the bare eCard
                    // name when that sprite is missing.
                    Sprite cardSpr = MNRes.instance.GetThumSprite(c.eCard + "_00");

                    if (cardSpr == null)
                    {
                        cardSpr = MNRes.instance.GetThumSprite(c.eCard.ToString());
                    }

                    Sprite heroPatternSpr = null;
                    Sprite heroBackSpr = null;

                    // Trait values start at 1, and the icon lookup is zero-based, so trait 1 maps
                    // to icon 0.
                    Sprite traitSpr = MNRes.instance.GetTraitIcon((int)(c.trait - 1));

                    // General cards use a 324x458 front at 0.4 scale with hero pattern and
                    // background sprites. Other cards use 258x320 at 0.5 with the normal ones.
                    // Rank is shifted to zero-based for the background lookup.
                    if (c.type == eUnitType.General)
                    {
                        item.imageFrontSize = new Vector2(324f, 458f);
                        item.imageFrontScale = 0.4f;

                        heroPatternSpr = MNRes.instance.GetRatePatternSprite(GameUtils.GetPatternType(c.race, true));
                        heroBackSpr = MNRes.instance.GetRateHeroBgSprite(c.rank - 1);

                        item.imageBackSize = UIDeckCard.SIZE_HERO_PATTERN;
                        item.imageBackScale = 0.41f;
                    }
                    else
                    {
                        item.imageFrontSize = new Vector2(258f, 320f);
                        item.imageFrontScale = 0.5f;

                        heroPatternSpr = MNRes.instance.GetRatePatternSprite(GameUtils.GetPatternType(c.race, false));
                        heroBackSpr = MNRes.instance.GetRateBgSprite(c.rank - 1);

                        item.imageBackSize = UIDeckCard.SIZE_NORMAL_PATTERN;
                        item.imageBackScale = 0.4f;
                    }

                    item.imageFrontSpr = frameSpr;
                    
                    item.imageMiddleFrontSpr = cardSpr;
                    item.imageMiddleBackSpr = heroPatternSpr;
                    item.imageMiddleBackScale = 0.4f;
                    
                    item.imageBackSpr = heroBackSpr;
                }
            }

            // Entries without a card thumbnail are left out, so the list can be shorter than the
            // loop count.
            if (item.imageMiddleFrontSpr != null)
            {
                dataList.Add(item);
            }
        }

        module.SetDataList(dataList);
    }
}
