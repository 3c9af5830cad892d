/*
 * Shows the level-up popup: a sound, the profile thumbnail, the new level, the XP bar and up to
 * two reward entries (jewel and energy), handed to the attached ModuleItemSetter. When the popup
 * is disabled, it counts cards whose oepnLv equals the user's new level. If there are any, it
 * opens the PopupLevelUpCard canvas; otherwise it resumes the stage's init flow. The Continue
 * button only calls OnClose, so that hand-off happens in OnDisable.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;
using DG.Tweening;


public partial class PopupLevelUp : Popup
{
    public override void Awake()
    {
        instance = this;

        base.Awake();

        _btnContinue.onClick.AddListener(OnClickContinue);
        module = GetComponent<ModuleItemSetter>();

        // Exactly one title object is active: the Korean one when the country is "KR", the English
        // one for every other value.
        titleKor.SetActive(MNUserData.instance.country == "KR");
        titleEng.SetActive(MNUserData.instance.country != "KR");
    }

    public override void OnEnable()
    {
        base.OnEnable();

        MGSound.instance.playEff("tws_sfx_lobby_card_levelup", 1.0f, false);

        _profileThum.Init(MNSpecData.instance.GetCardData(MNUserData.instance.profile_img));
        Init();

        Effect();

        // The DeckAddLv option value is split on commas and its first two parts parsed as ints.
        // int.Parse throws if there are fewer than two parts or a part is not numeric.
        string[] n = MNSpecData.instance.GetOption(eOptionType.DeckAddLv).option_value.Split(',');
        int p1 = int.Parse(n[0]);
        int p2 = int.Parse(n[1]);
    }

    void DeckCopy()
    {
        // Queues a set-deck request with the current deck's slot list, deck index and general
        // index. The callback shows text 580 as a simple alert. The request is only sent when
        // SendFirstPacketInProtocolQueue runs.
        MNNetwork.instance.Protocol_user_set_deck_Req(MNUserData.instance.GetUserDeckData().slotList, MNUserData.instance.deck_idx, MNUserData.instance.GetUserDeckData().general_idx,
            () => OnCallBackNetClose());

        MNNetwork.instance.SendFirstPacketInProtocolQueue();
    }

    public void OnCallBackNetClose()
    {
        MNRes.instance.ShowSimpleAlert(MNSpecData.instance.GetText(580));
    }

    void OnDisable()
    {
        // Counts cards unlocked at exactly the current level; the count decides which screen comes
        // next.
        int k = 0;
        foreach (System.Collections.Generic.KeyValuePair<eCard, CardBasic> pair in MNSpecData.instance._cardDataDic)
        {

            if (pair.Value.oepnLv == MNUserData.instance.level)
            {
                k++;
            }
        }

        if (k > 0)
        {
            MNUI.instance.OnActiveCanvas(eCanavs.PopupLevelUpCard, true);
        }
        else
        {
            CvsStage.instance.ContinueInitFlow();
        }
    }


    public void OnClickContinue()
    {
        Debug.Log("@@ OnClickContinue ");
        OnClose();
    }

    private void Init()
    {
        //레벨업 보상
        _txtUserName.text = MNUserData.instance.nickname;
        _txtLevel.text = MNUserData.instance.level.ToString();
        _sliderXp.value = GameUtils.GetXpValue();

        List<ModuleItemSetterData> dataList = new List<ModuleItemSetterData>();
        List<int> rewardList = new List<int>();

        // Reward codes are queued in display order: 0 for jewel (only when add_jewel is positive)
        // and 1 for energy (whenever add_energy is zero or more). Nothing is queued unless
        // level_up is "Y".
        if (MNUserData.instance.level_up == "Y")
        {
            if (MNUserData.instance.add_jewel > 0)
            {
                rewardList.Add(0);
            }

            if (MNUserData.instance.add_energy >= 0)
            {
                rewardList.Add(1);
            }
        }

        // Two slots each take the front code of rewardList, and a slot is kept only if it got a
        // value string. Example: add_jewel 0 and add_energy 0 give rewardList [1], so slot 0 shows
        // energy "MAX", slot 1 stays empty and is dropped, and one entry is passed on.
        for (int i = 0; i < 2; i++)
        {
            ModuleItemSetterData item = new ModuleItemSetterData();
            item.index = i;

            if (rewardList.Count > 0)
            {
                if (rewardList[0] == 0)
                {
                    item.valueStr = "x" + MNUserData.instance.add_jewel;
                    item.imageFrontSpr = ResourceLoader.LoadSprite(SpriteName.img_icon_reward_jewel);
                    rewardList.RemoveAt(0);
                }
                else if (rewardList[0] == 1)
                {
                    // Energy always shows "MAX", whatever add_energy holds.
                    item.valueStr = "MAX";
                    item.imageFrontSpr = ResourceLoader.LoadSprite(SpriteName.img_icon_reward_energy);
                    rewardList.RemoveAt(0);
                }
            }

            if (item.valueStr != null && item.valueStr.Length > 0)
            {
                dataList.Add(item);
            }
        }

        module.SetDataList(dataList);
    }

    public void Effect()
    {
        
    }
}
