/*
 * Drives the reward-box opening sequence. It takes a list of rewards, picks the box sprites from
 * the static boxIndex, and then steps through the list. Each step fires an animator trigger, fills
 * the name, rank, level and card gauge, and starts a coroutine that reveals the labels after a
 * delay. Callers poll ShowEffect to advance, and it returns true once showIndex has passed the end
 * of the list. isProcess is set when a step starts and cleared when its coroutine ends, which also
 * sets Time.timeScale back to 1. An exchanged entry first shows its Change copy, and an animation
 * event then switches the display to the entry itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Firebase;
using UnityEngine;
using UnityEngine.UI;
using WStone;

public class BoxEffectCommon : MonoBehaviour
{
    /// <summary>
    /// Shared by every instance. RefreshBoxImage reads it to pick the box sprites, so it must be
    /// set before a list is loaded or a wait effect starts.
    /// </summary>
    public static int boxIndex = 1;

    public Animator boxMasterOpen;
    [SerializeField] RewardItem _rewardItem;
    public GameObject newObj;
    public GameObject upgradeAvailableObj;
    public Text nameText;
    public Text rankText;
    public Text levelText;
    public Text cardCountText;
    public Text exchangeMsg;
    public Slider cardCountSlider;
    public Image cardHeroIconImage;
    public Image boxImageBottom;
    public Image boxImageTop;
    public Image boxImageTopOpened;
    public PopupRewardCommon popupRewardCommon;
    public Text countText;
    public int showIndex = 0;
    public int showCardIndex = 0;
    /// <summary>
    /// True while a reveal step is running. It is set when a list or a step starts and cleared at
    /// the end of the reveal coroutines.
    /// </summary>
    public bool isProcess = false;
    public List<RewardBoxCommon> dataList = new List<RewardBoxCommon>();
    public RectTransform[] _rtDim;
    [SerializeField] AnimationEventReceiver _changeAniEvent;
    /// <summary>
    /// The reward shown for an exchanged entry, built from the entry's Change fields in
    /// OpenExchangedGoods.
    /// </summary>
    RewardBoxCommon _changeCurrencyData;
    public GameObject[] _rateParticleList;

    void Start()
    {
        // Subscribed here and removed in OnDestroy, so the animation checkpoint does not call into
        // a destroyed component.
        _changeAniEvent.OnArriveCheckPointDelegate += OnAniEventChangeGold;
    }

    void OnDestroy()
    {
        _changeAniEvent.OnArriveCheckPointDelegate -= OnAniEventChangeGold;
    }

    public void SetDataList(List<RewardBoxCommon> dataList, PopupRewardCommon popupRewardCommon)
    {
        isProcess = true;
        this.popupRewardCommon = popupRewardCommon;
        // Clear empties the list object held until now. The caller's list is then kept by
        // reference, so later changes to it show up here.
        this.dataList.Clear();
        this.dataList = dataList;
        RefreshBoxImage();
    }

    /// <summary>
    /// Resets the reveal so the next ShowEffect plays the box-open step for the first item. Each
    /// list row becomes a reward entry as PopupBoxRewardCommon fills it: intVal6 the goods type,
    /// intVal2 the count, intVal the card rank, intVal3 the pieces and intVal4 the level.
    /// </summary>
    public void SetDataList(List<ModuleItemSetterData> dataList, PopupBoxRewardCommon popupBoxRewardCommon)
    {
        List<RewardBoxCommon> rewards = new List<RewardBoxCommon>();
        foreach (ModuleItemSetterData data in dataList)
        {
            rewards.Add(new RewardBoxCommon { ItemTypeIdx = data.intVal6, Count = data.intVal2, rank = data.intVal, piece = data.intVal3, level = data.intVal4 });
        }
        // The null popup replaces any popup stored earlier. The shared overload also sets
        // isProcess and refreshes the box sprites.
        SetDataList(rewards, (PopupRewardCommon)null);
        showIndex = 0;
    }

    public void RefreshBoxImage()
    {
        print(boxIndex);
        // The box spec is tried first and the reward-box spec second. Either one gives the image
        // key used to load the bottom, top and opened-top parts.
        var boxInfo = MNSpecData.instance.GetSpecBoxInfo(boxIndex);
        if (boxInfo != null)
        {
            boxImageBottom.sprite = ResourceLoader.LoadBoxPartSprite(boxInfo.BoxImg, (int)eBoxPartType.Bottom);
            boxImageTop.sprite = ResourceLoader.LoadBoxPartSprite(boxInfo.BoxImg, (int)eBoxPartType.Top);
            boxImageTopOpened.sprite = ResourceLoader.LoadBoxPartSprite(boxInfo.BoxImg, (int)eBoxPartType.TopOpened);
            return;
        }

        var rewardBoxInfo = MNSpecData.instance.GetSpecRewardBoxInfo(boxIndex);
        if (rewardBoxInfo != null)
        {
            boxImageBottom.sprite = ResourceLoader.LoadBoxPartSprite(rewardBoxInfo.BoxImg, (int)eBoxPartType.Bottom);
            boxImageTop.sprite = ResourceLoader.LoadBoxPartSprite(rewardBoxInfo.BoxImg, (int)eBoxPartType.Top);
            boxImageTopOpened.sprite =
                ResourceLoader.LoadBoxPartSprite(rewardBoxInfo.BoxImg, (int)eBoxPartType.TopOpened);
            return;
        }

        // Neither spec matched, so the three images keep the sprites they showed before.
        Debug.LogError($"Can't find reward box info. box_index = {boxIndex}");
    }

    public void ResetRateParticle()
    {
        for (int i = 0; i < _rateParticleList.Length; i++)
            _rateParticleList[i].SetActive(false);
    }

    /// <summary>
    /// Each enable hides the labels, the gauge and the exchange animation and restarts from the
    /// first entry, so a reused popup does not show old text.
    /// </summary>
    void OnEnable()
    {
        showIndex = 0;
        nameText.gameObject.SetActive(false);
        rankText.gameObject.SetActive(false);
        levelText.gameObject.SetActive(false);
        cardCountSlider.gameObject.SetActive(false);
        exchangeMsg.gameObject.SetActive(false);
        _changeAniEvent.gameObject.SetActive(false);
    }

    public void ShowWaitEffect()
    {
        // Clears the list and the step state before the idle 'Wait' animation, so the rewards must
        // be set after this call and before OpenContinue.
        ShowOpenWaitEffect();
        MGSound.instance.playEff("tws_sfx_lobby_box_open", 1);
        boxMasterOpen.SetTrigger("Wait");
    }

    /// <summary>
    /// Leaves the waiting state: it stops the idle box tween, sets the animator speed back to 1 and
    /// plays the open step for the current entry. dataList must hold at least one entry here, or
    /// the indexing throws.
    /// </summary>
    public void OpenContinue()
    {
        isProcess = true;
        BoxOpenAniCallBack.instance.IdleBoxTween(false);
        boxMasterOpen.speed = 1;
        SetImages();
        ShowOpenEffect();
    }

    public void ShowOpenWaitEffect()
    {
        isProcess = false;
        dataList.Clear();
        showIndex = 0;
        showCardIndex = showIndex;
        upgradeAvailableObj.SetActive(false);
        cardCountSlider.gameObject.SetActive(false);
        RefreshBoxImage();
    }

    /// <summary>
    /// Returns true once every entry has been shown; otherwise it plays the next step and returns
    /// false. Index 0 uses the 'Open' triggers and later entries use the 'ReOpen' triggers. Both
    /// step methods also advance showIndex themselves.
    /// </summary>
    public bool ShowEffect()
    {
        Debug.Log("ShowEffect / " + dataList.Count + " // " + showIndex);
        if (showIndex >= dataList.Count) return true;

        // showCardIndex holds the entry that the sound and card lookups read, because showIndex
        // moves on during the step.
        showCardIndex = showIndex;

        if (showIndex == 0)
        {
            ShowOpenEffect();
        }
        else
        {
            ShowCardEffect();
        }
        showIndex++;
        return false;
    }

    /// <summary>
    /// Returns false before any step has run and true once showIndex has passed the list. Otherwise
    /// it plays the current index through ShowCardEffect and returns false.
    /// </summary>
    public bool IsShownEffect()
    {
        if (showIndex == 0)
            return false;
        Debug.Log("ShowEffect / " + dataList.Count + " // " + showIndex);
        if (showIndex >= dataList.Count)
            return true;

        showCardIndex = showIndex;
        if (showIndex == 0)
            ShowOpenEffect();
        else ShowCardEffect();

        return false;
    }

    /// <summary>
    /// Schedules the reveal sound on a DOTween sequence tagged 'CardOpenEffSound', so pending
    /// sounds can be killed by that id. Type 4 entries pick the clip and delay from their rank:
    /// rank 1 plays after 1.5s, ranks 2 to 4 after 0.5s, and any other rank plays no sound. Other
    /// types use the normal clip, after 2.1s for the first entry and 1.5s for later ones.
    /// </summary>
    void OpenCardEffSound()
    {
        if (dataList.Count <= showCardIndex)
            return;
        if (dataList[showCardIndex].ItemTypeIdx == 4)
        {
            switch (dataList[showCardIndex].rank)
            {
                case 1:
                    DOTween.Sequence().InsertCallback(1.5f, () =>
                    {
                        // The sound is dropped if time is sped up or paused when the callback
                        // fires.
                        if (Time.timeScale == 1)
                            MGSound.instance.PlaySingleEff("tws_sfx_lobby_box_open_card_normal", 1);
                    }).SetId("CardOpenEffSound");
                    break;
                case 2:
                    DOTween.Sequence().InsertCallback(0.5f, () =>
                    {
                        if (Time.timeScale == 1)
                            MGSound.instance.PlaySingleEff("tws_sfx_lobby_box_open_card_rare", 1);
                    }).SetId("CardOpenEffSound");
                    break;
                case 3:
                    DOTween.Sequence().InsertCallback(0.5f, () =>
                    {
                        if (Time.timeScale == 1)
                            MGSound.instance.PlaySingleEff("tws_sfx_lobby_box_open_card_hero", 1);
                    }).SetId("CardOpenEffSound");
                    break;
                case 4:
                    DOTween.Sequence().InsertCallback(0.5f, () =>
                    {
                        if (Time.timeScale == 1)
                            MGSound.instance.PlaySingleEff("tws_sfx_lobby_box_open_card_legend", 1);
                    }).SetId("CardOpenEffSound");
                    break;
                default:
                    break;
            }
        }
        else
        {
            if (showCardIndex == 0)
            {
                DOTween.Sequence().InsertCallback(2.1f, () =>
                {
                    if (Time.timeScale == 1)
                        MGSound.instance.PlaySingleEff("tws_sfx_lobby_box_open_card_normal", 1);
                }).SetId("CardOpenEffSound");
            }
            else
            {
                DOTween.Sequence().InsertCallback(1.5f, () =>
                {
                    if (Time.timeScale == 1)
                        MGSound.instance.PlaySingleEff("tws_sfx_lobby_box_open_card_normal", 1);
                }).SetId("CardOpenEffSound");
            }
        }
    }

    /// <summary>
    /// Reveal for plain goods: it waits out the animation, shows the name if one was found, then
    /// ends the step.
    /// </summary>
    IEnumerator processDelayForAni()
    {
        OpenCardEffSound();
        // Rank 4 gets 3.5s instead of 2.8s. WaitForSeconds counts scaled time, so a raised
        // Time.timeScale shortens both waits.
        if (dataList[showCardIndex].rank == 4)
        {
            yield return new WaitForSeconds(3.5f);
        }
        else
        {
            yield return new WaitForSeconds(2.8f);
        }

        // GetCurrencyName returns an empty string for unlisted types, and in that case the name
        // label stays hidden.
        if (!string.IsNullOrEmpty(nameText.text))
            nameText.gameObject.SetActive(true);
        isProcess = false;
        Time.timeScale = 1;
    }

    /// <summary>
    /// Card reveal. parms holds the start count, the end count and the count needed for the next
    /// level, as built by OpenGoods. After the animation delay the labels appear, and the gauge
    /// ticks one count every 0.08s with a small scale pulse, from start to end inclusive.
    /// </summary>
    IEnumerator processUpdatgeGauge(params object[] parms)
    {
        OpenCardEffSound();
        int start = (int)parms[0];
        int end = (int)parms[1];
        int max = (int)parms[2];
        cardCountSlider.gameObject.SetActive(false);
        if (dataList[showCardIndex].rank == 4)
            yield return new WaitForSeconds(3.5f);
        else yield return new WaitForSeconds(2.8f);

        if (!string.IsNullOrEmpty(nameText.text))
            nameText.gameObject.SetActive(true);
        rankText.gameObject.SetActive(true);
        levelText.gameObject.SetActive(true);
        cardCountSlider.gameObject.SetActive(true);
        for (int i = start; i <= end; i++)
        {
            yield return new WaitForSeconds(0.08f);
            cardCountSlider.gameObject.SetActive(true);
            Sequence sequence = DOTween.Sequence();
            sequence.Append(cardCountSlider.transform.DOScale(1.15f, 0.04f));
            sequence.Append(cardCountSlider.transform.DOScale(1f, 0.04f));
            sequence.Play();
            // Example: start 3, end 7 and max 5 give 0.6 and 0.8 with the whole text white, then
            // 1.0, 1.2 and 1.4 with only '/5' white and the upgrade marker on.
            float curValue = (float)i / max;
            cardCountSlider.value = curValue;
            if (curValue >= 1)
            {
                cardCountText.text = string.Format("{0}<color=white>/{1}</color>", i, max);
                upgradeAvailableObj.SetActive(true);
            }
            else
            {
                cardCountText.text = string.Format("<color=white>{0}/{1}</color>", i, max);
                upgradeAvailableObj.SetActive(false);
            }
        }

        isProcess = false;
        Time.timeScale = 1;
        // Played only after the gauge finishes, so the reward item's animation follows the
        // count-up.
        _rewardItem.CheckAndPlayAni();
    }

    /// <summary>
    /// Reveal for an exchanged entry. isCard decides whether rank 4 gets the longer wait and
    /// whether the rank label shows. After the reveal the exchange animation runs, its checkpoint
    /// event switches the reward item to the entry itself, and the message names the entry's own
    /// goods type.
    /// </summary>
    IEnumerator processExchange(bool isCard)
    {
        // Local copy of the entry index, taken when the coroutine starts, because the showIndex
        // field moves on before the message is written.
        int showIndex = showCardIndex;
        OpenCardEffSound();
        if (isCard && dataList[showCardIndex].rank == 4)
            yield return new WaitForSeconds(3.5f);
        else yield return new WaitForSeconds(2.8f);

        if (!string.IsNullOrEmpty(nameText.text))
            nameText.gameObject.SetActive(true);
        if (isCard)
            rankText.gameObject.SetActive(true);
        _rewardItem.CheckAndPlayAni();
        Time.timeScale = 1;
        // Timeline: 0.6s after the reveal the name hides and the exchange animation starts, the
        // message appears 1s later, and the animation is hidden 1.8s after that.
        yield return new WaitForSeconds(0.6f);
        nameText.gameObject.SetActive(false);
        _changeAniEvent.gameObject.SetActive(true);
        yield return new WaitForSeconds(1f);
        exchangeMsg.gameObject.SetActive(true);
        exchangeMsg.text = string.Format(MNSpecData.instance.GetText("RewardExchange"),
            GetCurrencyName((eGoodsType)dataList[showIndex].ItemTypeIdx));
        yield return new WaitForSeconds(1.8f);
        _changeAniEvent.gameObject.SetActive(false);
        isProcess = false;
        Time.timeScale = 1;
    }

    /// <summary>
    /// Resets every label, then fills them for the entry at showIndex. The entry's isChanged flag
    /// chooses the exchanged path.
    /// </summary>
    void SetImages()
    {
        upgradeAvailableObj.SetActive(false);
        nameText.gameObject.SetActive(false);
        rankText.gameObject.SetActive(false);
        levelText.gameObject.SetActive(false);
        cardCountSlider.gameObject.SetActive(false);
        exchangeMsg.gameObject.SetActive(false);

        if (!dataList[showIndex].isChanged)
        {
            OpenGoods();
        }
        else
        {
            OpenExchangedGoods();
        }
    }

    /// <summary>
    /// Fills the labels for the entry at showIndex and starts its reveal coroutine. Type 4 takes
    /// the card path with rank, level and gauge, and any other type gets only a currency name. A
    /// card whose data is not found starts no coroutine, so isProcess stays true.
    /// </summary>
    void OpenGoods()
    {
        if (dataList[showIndex].ItemTypeIdx != 4)
        {
            nameText.text = GetCurrencyName((eGoodsType)dataList[showIndex].ItemTypeIdx);
            rankText.gameObject.SetActive(false);
            levelText.gameObject.SetActive(false);
            cardCountSlider.gameObject.SetActive(false);
            StartCoroutine(processDelayForAni());
        }
        #region GetCardInfo
        else
        {
            var cardData = MNSpecData.instance.GetCardData(dataList[showCardIndex].ItemIdx);
            if (cardData != null)
            {
                nameText.text = MNSpecData.instance.GetText(cardData.eCard.ToString());
                var cardRank = cardData.rank;
                switch (cardRank)
                {
                    case 1:
                        rankText.text = MNSpecData.instance.GetText(209);
                        break;
                    case 2:
                        rankText.text = MNSpecData.instance.GetText(210);
                        break;
                    case 3:
                        rankText.text = MNSpecData.instance.GetText(211);
                        break;
                    case 4:
                        rankText.text = MNSpecData.instance.GetText(212);
                        break;
                    default:
                        break;
                }

                int cur_lv = 0;
                int needcount = 0;
                int lastcount = 0;
                int originCount = dataList[showIndex].Count;
                // Holding fewer pieces than were just gained means the gain crossed a level-up, so
                // the gauge is drawn against the previous level. Example: at level 3 with piece 2,
                // Count 5 and 10 needed at level 2, it shows Lv2 and counts from 7 to 12 of 10. In
                // the other branch, with piece 8, Count 3 and 10 needed, it counts from 5 to 8 of
                // 10.
                if (dataList[showIndex].piece - dataList[showIndex].Count < 0)
                {
                    cur_lv = dataList[showIndex].level - 1;
                    needcount = GameUtils.GetNeedCardCountForUpgrade(dataList[showIndex].level - 1);
                    lastcount = dataList[showIndex].piece +
                                GameUtils.GetNeedCardCountForUpgrade(dataList[showIndex].level - 1);
                }
                else
                {
                    cur_lv = dataList[showIndex].level;
                    needcount = GameUtils.GetNeedCardCountForUpgrade(dataList[showIndex].level);
                    lastcount = dataList[showIndex].piece;
                }

                levelText.text = "Lv" + cur_lv;
                // Start, end and needed counts for processUpdatgeGauge. The slider and text are
                // preset to the start value, so the first frame already shows it.
                object[] parm = new object[3] { lastcount - originCount, lastcount, needcount };
                cardCountText.text = (lastcount - originCount)+ "/" + needcount;
                var curValue = (float)(lastcount - originCount) / needcount;
                cardCountSlider.value = curValue;
                StartCoroutine(processUpdatgeGauge(parm));
            }
        }
        #endregion

        // Entries left after this one: with 5 entries and showIndex 1, it shows 3.
        countText.text = (dataList.Count - showIndex - 1).ToString();
        _rewardItem.SetData(dataList[showIndex], showIndex);
    }

    /// <summary>
    /// Like OpenGoods, but for an exchanged entry. The reward item first shows a copy built from
    /// the entry's Change type and count, keeping its ItemIdx and rank. The card path shows name,
    /// rank and level without the gauge.
    /// </summary>
    void OpenExchangedGoods()
    {
        _changeCurrencyData = new RewardBoxCommon();
        _changeCurrencyData.ItemTypeIdx = dataList[showIndex].ChangeItemTypeIdx;
        _changeCurrencyData.ItemIdx = dataList[showIndex].ItemIdx;
        _changeCurrencyData.Count = dataList[showIndex].ChangeItemCount;
        _changeCurrencyData.rank = dataList[showIndex].rank;
        if (dataList[showIndex].ChangeItemTypeIdx != 4)
        {
            nameText.text = GetCurrencyName((eGoodsType)dataList[showIndex].ChangeItemTypeIdx);
            rankText.gameObject.SetActive(false);
            levelText.gameObject.SetActive(false);
            cardCountSlider.gameObject.SetActive(false);
            StartCoroutine(processExchange(false));
        }
        #region GetCardInfo
        else
        {
            var cardData = MNSpecData.instance.GetCardData(dataList[showCardIndex].ItemIdx);
            if (cardData != null)
            {
                // The entry's rank is overwritten with the card's own rank. That rank then selects
                // the 3.5s wait and the rank-numbered animator trigger in the step methods.
                dataList[showCardIndex].rank = cardData.rank;
                nameText.text = MNSpecData.instance.GetText(cardData.eCard.ToString());
                var cardRank = cardData.rank;
                switch (cardRank)
                {
                    case 1:
                        rankText.text = MNSpecData.instance.GetText(209);
                        break;
                    case 2:
                        rankText.text = MNSpecData.instance.GetText(210);
                        break;
                    case 3:
                        rankText.text = MNSpecData.instance.GetText(211);
                        break;
                    case 4:
                        rankText.text = MNSpecData.instance.GetText(212);
                        break;
                    default:
                        break;
                }

                int cur_lv = dataList[showIndex].level;
                levelText.text = "Lv" + cur_lv;
                StartCoroutine(processExchange(true));
            }
        }
        #endregion

        countText.text = (dataList.Count - showIndex - 1).ToString();
        _rewardItem.SetData(_changeCurrencyData, showIndex);
    }

    /// <summary>
    /// Plays the first open animation. The trigger name carries the entry's rank, read after
    /// SetImages so an exchanged card's updated rank is used, and a rank of 0 or below falls back
    /// to 'Open1'.
    /// </summary>
    public void ShowOpenEffect()
    {
        isProcess = true;
        SetImages();
        MGSound.instance.playEff("tws_sfx_lobby_box_open", 1);
        if (dataList[showIndex].rank > 0)
        {
            boxMasterOpen.SetTrigger("Open" + dataList[showIndex].rank);
        }
        else boxMasterOpen.SetTrigger("Open1");

        showIndex++;
    }

    /// <summary>
    /// Same as ShowOpenEffect, but with the 'ReOpen' triggers used for entries after the first.
    /// </summary>
    public void ShowCardEffect()
    {
        isProcess = true;
        SetImages();
        MGSound.instance.playEff("tws_sfx_lobby_box_open", 1);
        if(dataList[showIndex].rank>0)
            boxMasterOpen.SetTrigger("ReOpen" + dataList[showIndex].rank);
        else boxMasterOpen.SetTrigger("ReOpen1");
        showIndex++;
    }

    /// <summary>
    /// Runs at the exchange animation's checkpoint. The step has already advanced showIndex, so
    /// showIndex - 1 is the entry on screen, and the reward item is switched from the Change copy
    /// to that entry.
    /// </summary>
    public void OnAniEventChangeGold(AnimatorClipInfo clipInfo, int idx)
    {
        rankText.gameObject.SetActive(false);
        levelText.gameObject.SetActive(false);
        _rewardItem.SetData(dataList[showIndex - 1], showIndex - 1);
    }

    /// <summary>
    /// Names six goods types through text ids. Any other type yields an empty string, which keeps
    /// the name label hidden.
    /// </summary>
    string GetCurrencyName(eGoodsType goodsType)
    {
        switch (goodsType)
        {
            case eGoodsType.Gold:
                return MNSpecData.instance.GetText(385);
            case eGoodsType.Jewel:
                return MNSpecData.instance.GetText(384);
            case eGoodsType.Energy:
                return MNSpecData.instance.GetText(386);
            case eGoodsType.WSDouble:
                return MNSpecData.instance.GetText(1044);
            case eGoodsType.WS:
                return MNSpecData.instance.GetText(1063);
            case eGoodsType.StarWS:
                return MNSpecData.instance.GetText(1064);
        }

        return string.Empty;
    }
}
