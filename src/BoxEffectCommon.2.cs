/*
 * Plays a reward box's opening sequence one item at a time. SetDataList stores the item list,
 * resets the cursor and loads the box sprites. Each ShowEffect call then reveals the item at
 * showIndex: the first through the box "Open" animator trigger, later ones through "ReOpen". Both
 * routes go through SetImages, which fills the card visuals and starts a coroutine that waits out
 * the animation, shows the count text and, for intVal6 == 4 items, steps the card-count gauge.
 * isProcess is true from the start of a reveal until that coroutine ends, and the coroutine also
 * resets Time.timeScale to 1.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public partial class BoxEffectCommon : MonoBehaviour
{
    /// <summary>
    /// Static, so every instance shares it; it picks the box spec whose sprites RefreshBoxImage
    /// loads.
    /// </summary>
    public static int boxIndex = 1;

    /// <summary>
    /// Marks a reveal as in progress and sets showIndex to 0, so the next ShowEffect call starts
    /// with the box-opening path.
    /// </summary>
    public void SetDataList(List<ModuleItemSetterData> dataList, PopupBoxRewardCommon popupBoxRewardCommon)
    {
        isProcess = true;
        this.popupBoxRewardCommon = popupBoxRewardCommon;
        showIndex = 0;
        this.dataList.Clear();
        this.dataList = dataList;
        RefreshBoxImage();
    }

    public void RefreshBoxImage()
    {
        // When no spec exists for boxIndex, the sprites already on the three images are kept.
        SpecBoxInfo info = MNSpecData.instance.GetSpecBoxInfo(boxIndex);
        if (info != null)
        {
            Debug.Log("!!!! / " + info.BoxImg);
            // Sprite part 0 goes to the bottom image, part 1 to the closed top and part 2 to the
            // opened top.
            boxImageBottom.sprite = ResourceLoader.LoadBoxPartSprite(info.BoxImg, 0);
            boxImageTop.sprite = ResourceLoader.LoadBoxPartSprite(info.BoxImg, 1);
            boxImageTopOpened.sprite = ResourceLoader.LoadBoxPartSprite(info.BoxImg, 2);
        }
    }

    void OnEnable()
    {
        if (CvsTopBar.instance != null)
        {
            // Sizes every dim overlay to the top bar's sizeDelta; when no top bar instance exists,
            // the overlays keep their size.
            for (int i = 0; i < _rtDim.Length; i++)
            {
                _rtDim[i].sizeDelta = CvsTopBar.instance.GetComponent<RectTransform>().sizeDelta;
            }
        }
    }

    /// <summary>
    /// Returns true only once every item has been shown. For a list of three items, calls one to
    /// three reveal items 0, 1 and 2 and return false, and the fourth call returns true without
    /// showing anything.
    /// </summary>
    public bool ShowEffect()
    {
        Debug.Log("ShowEffect / " + dataList.Count + " // " + showIndex);
        if (showIndex >= dataList.Count) return true;

        // Keeps a copy of the index that OpenCardEffSound reads, because showIndex is incremented
        // below right after the reveal starts.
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

    void OpenCardEffSound()
    {
        // Each branch schedules one delayed sound on a DOTween sequence tagged "CardOpenEffSound",
        // and the sound plays only if Time.timeScale is exactly 1 when the delay ends.
        if (dataList.Count <= showCardIndex) return;
        // For intVal6 == 4 items, intVal 1 waits 1.5s and intVal 2 to 4 wait 0.5s, each with its
        // own clip; any other intVal plays nothing.
        if (dataList[showCardIndex].intVal6 == 4)
        {
            switch (dataList[showCardIndex].intVal)
            {
                case 1:
                    var rayCardOpen1 = DOTween.Sequence();
                    float delayCardOpen1 = 1.5f;
                    rayCardOpen1.InsertCallback(delayCardOpen1, delegate { if (Time.timeScale == 1f) { MGSound.instance.PlaySingleEff("tws_sfx_lobby_box_open_card_normal"); } }).SetId("CardOpenEffSound");
                    break;
                case 2:
                    var rayCardOpen2 = DOTween.Sequence();
                    float delayCardOpen2 = 0.5f;
                    rayCardOpen2.InsertCallback(delayCardOpen2, delegate { if (Time.timeScale == 1f) { MGSound.instance.PlaySingleEff("tws_sfx_lobby_box_open_card_rare"); } }).SetId("CardOpenEffSound");
                    break;
                case 3:
                    var rayCardOpen3 = DOTween.Sequence();
                    float delayCardOpen3 = 0.5f;
                    rayCardOpen3.InsertCallback(delayCardOpen3, delegate { if (Time.timeScale == 1f) { MGSound.instance.PlaySingleEff("tws_sfx_lobby_box_open_card_hero"); } }).SetId("CardOpenEffSound");
                    break;
                case 4:
                    var rayCardOpen4 = DOTween.Sequence();
                    float delayCardOpen4 = 0.5f;
                    rayCardOpen4.InsertCallback(delayCardOpen4, delegate { if (Time.timeScale == 1f) { MGSound.instance.PlaySingleEff("tws_sfx_lobby_box_open_card_legend"); } }).SetId("CardOpenEffSound");
                    break;
            }
        }
        else
        {
            // Other items use the normal clip, 2.1s after the first reveal and 1.5s after later
            // ones.
            if (showCardIndex == 0)
            {
                var raySound = DOTween.Sequence();
                float delayRayTime = 2.1f;
                raySound.InsertCallback(delayRayTime, delegate { if (Time.timeScale == 1f) { MGSound.instance.PlaySingleEff("tws_sfx_lobby_box_open_card_normal"); } }).SetId("CardOpenEffSound");
            }
            else
            {
                var raySound = DOTween.Sequence();
                float delayRayTime = 1.5f;
                raySound.InsertCallback(delayRayTime, delegate { if (Time.timeScale == 1f) { MGSound.instance.PlaySingleEff("tws_sfx_lobby_box_open_card_normal"); } }).SetId("CardOpenEffSound");
            }
        }
    }

    /// <summary>
    /// Every dataList read runs before the first yield, while showIndex still points at this item,
    /// because ShowEffect increments it as soon as StartCoroutine returns.
    /// </summary>
    IEnumerator processDelayForAni()
    {
        OpenCardEffSound();
        //3d 루프가있어서 아래의 시간으로 준다.
        if (dataList[showIndex].intVal == 4)
        {
            // An item with intVal 4 waits 3.5s before the count appears, and any other item waits
            // 2.8s.
            yield return new WaitForSeconds(3.5f);
        }
        else
        {
            yield return new WaitForSeconds(2.8f);
        }

        addCardCountText.gameObject.SetActive(true);

        isProcess = false;
        Time.timeScale = 1f;
    }

    /// <summary>
    /// parms must hold three boxed ints in the order start, end, max, because the casts below unbox
    /// them as int.
    /// </summary>
    IEnumerator processUpdatgeGauge(object[] parms)
    {
        OpenCardEffSound();
        int start = (int)(parms[0]);
        int end = (int)(parms[1]);
        int max = (int)(parms[2]);
        // The gauge stays hidden through the opening animation, then reappears on the first step
        // of the loop below.
        cardCountSlider.gameObject.SetActive(false);

        //3d 루프가있어서 아래의 시간으로 준다.
        if (dataList[showIndex].intVal == 4)
        {
            yield return new WaitForSeconds(3.5f);
        }
        else
        {
            yield return new WaitForSeconds(2.8f);
        }

        addCardCountText.gameObject.SetActive(true);

        // Redraws the gauge once every 0.2s with a small scale pulse. Example: intVal3 10, intVal2
        // 3 and intVal5 8 give start 7, end 10 and max 8, so the text steps 7/8, 8/8, 9/8 and
        // 10/8, and from 8/8 onward the ratio is at least 1.
        for (int i = start; i <= end; i++)
        {
            yield return new WaitForSeconds(0.2f);
            cardCountSlider.gameObject.SetActive(true);

            var sequence = DOTween.Sequence();
            sequence.Append(cardCountSlider.transform.DOScale(1.15f, 0.1f));
            sequence.Append(cardCountSlider.transform.DOScale(1f, 0.1f));
            sequence.Play();

            cardCountText.text = i + "" + "/" + max + "";
            cardCountText.color = Color.white;

            float ratio = (float)i / (float)max;
            cardCountSlider.value = ratio;

            upgradeAvailableObj.SetActive(false);

            // Once the count reaches max, the text turns yellow and the upgrade marker shows.
            if (ratio >= 1f)
            {
                cardCountText.color = Color.yellow;
                upgradeAvailableObj.SetActive(true);
            }
        }

        isProcess = false;
        Time.timeScale = 1f;
    }

    void SetImages()
    {
        if (dataList[showIndex].descStr != null)
        {
            nameText.text = dataList[showIndex].descStr;
        }

        rankText.gameObject.SetActive(true);

        // Rank text ids 209 to 212 apply only to intVal6 == 4 items with intVal 1 to 4; with
        // another intVal, the label keeps its previous text.
        if (dataList[showIndex].intVal6 == 4)
        {
            switch (dataList[showIndex].intVal)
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
            }
        }
        else
        {
            rankText.text = string.Empty;
        }

        if (dataList[showIndex].intVal6 == 4)
        {
            levelText.text = "Lv" + dataList[showIndex].intVal4 + "";
        }
        else
        {
            levelText.text = string.Empty;
        }

        upgradeAvailableObj.SetActive(false);
        // The added count text stays hidden until the coroutine reveals it after the animation
        // delay.
        addCardCountText.gameObject.SetActive(false);
        addCardCountText.text = "X" + Util.GetThousandCommaText(dataList[showIndex].intVal2);

        if (dataList[showIndex].intVal6 == 4)
        {
            cardCountSlider.gameObject.SetActive(true);
            // Start is the count before this reward (intVal3 minus intVal2), end is intVal3 and
            // max is intVal5, so the gauge first shows the old fill and then climbs.
            object[] parms = new object[3] { (dataList[showIndex].intVal3 - dataList[showIndex].intVal2), dataList[showIndex].intVal3, dataList[showIndex].intVal5 };

            cardCountText.text = (dataList[showIndex].intVal3 - dataList[showIndex].intVal2) + "/" + dataList[showIndex].intVal5;


            float ratio = (float)(dataList[showIndex].intVal3 - dataList[showIndex].intVal2) / (float)dataList[showIndex].intVal5;
            cardCountSlider.value = ratio;

            StartCoroutine(processUpdatgeGauge(parms));
        }
        else
        {
            cardCountSlider.gameObject.SetActive(false);
            StartCoroutine(processDelayForAni());
        }


        // commonBool decides whether the icon object is active, and the imageIcon check below
        // decides whether its Image component draws.
        cardHeroIconImage.gameObject.SetActive(dataList[showIndex].commonBool);
        countText.text = dataList[showIndex].intVal7.ToString();

        // Each card layer's Image is disabled when its sprite is null, so the layer draws nothing.
        if (dataList[showIndex].imageFrontSpr != null)
        {
            cardFrameImage.enabled = true;
            cardFrameImage.sprite = dataList[showIndex].imageFrontSpr;
        }
        else
        {
            cardFrameImage.enabled = false;
        }

        Debug.Log("******** / " + dataList[showIndex].imageMiddleFrontSpr);
        cardCharacterImage.gameObject.SetActive(true);
        if (dataList[showIndex].imageMiddleFrontSpr != null)
        {
            cardCharacterImage.enabled = true;
            cardCharacterImage.sprite = dataList[showIndex].imageMiddleFrontSpr;
        }
        else
        {
            cardCharacterImage.enabled = false;
        }

        if (dataList[showIndex].imageMiddleBackSpr != null)
        {
            cardPatternImage.enabled = true;
            cardPatternImage.sprite = dataList[showIndex].imageMiddleBackSpr;
        }
        else
        {
            cardPatternImage.enabled = false;
        }

        if (dataList[showIndex].imageBackSpr != null)
        {
            cardBgImage.enabled = true;
            cardBgImage.sprite = dataList[showIndex].imageBackSpr;
        }
        else
        {
            cardBgImage.enabled = false;
        }

        if (dataList[showIndex].imageIcon != null)
        {
            cardHeroIconImage.enabled = true;
            cardHeroIconImage.sprite = dataList[showIndex].imageIcon;
        }
        else
        {
            cardHeroIconImage.enabled = false;
        }
    }

    public void ShowOpenEffect()
    {
        isProcess = true;
        SetImages();

        MGSound.instance.playEff("tws_sfx_lobby_box_open");

        if (dataList[showIndex].intVal > 0)
        {
            // Builds the trigger name from intVal, so intVal 3 fires "Open3"; zero or a negative
            // value falls back to "Open1".
            boxMasterOpen.SetTrigger("Open" + dataList[showIndex].intVal + "");
        }
        else
        {
            boxMasterOpen.SetTrigger("Open1");
        }
    }


    public void ShowCardEffect()
    {
        isProcess = true;
        SetImages();

        MGSound.instance.playEff("tws_sfx_lobby_box_open");
        if (dataList[showIndex].intVal > 0)
        {
            // Same naming as ShowOpenEffect, but with "ReOpen" triggers for items after the first.
            boxMasterOpen.SetTrigger("ReOpen" + dataList[showIndex].intVal + "");
        }
        else
        {
            boxMasterOpen.SetTrigger("ReOpen1");
        }
    }
}
