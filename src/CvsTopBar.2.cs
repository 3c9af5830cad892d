/*
 * Runs the lobby top bar: it shows the user's level, XP, nickname, gold, jewels and notice badges,
 * and animates rewards flying into it. A reward flight spawns a prefab at a start point, moves it
 * along a random curved path to the matching icon, then destroys it, plays a short burst and
 * starts a counter coroutine. Each counter steps the shown value from the pre-change amount up to
 * the amount held in MNUserData, so that stored value must already include the change when Add or
 * Use is called. Enabling the bar also enables the bottom bar and box slot canvases and pulses
 * visible badges; disabling it stops those pulses.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public partial class CvsTopBar : CanvasR
{
    /// <summary>
    /// Sets _vecScale, the resting scale that ScaleUp pulses around. createMoveSpeed is the
    /// shortest flight time in seconds; each flight takes between 0.85 and 1.35 seconds.
    /// </summary>
    public CvsTopBar()
    {
        _vecScale = new Vector3(1f, 1f, 1f);

        moveDelay = 0.3f;
        createMoveSpeed = 0.85f;

    }

    /// <summary>
    /// Publishes the static instance and starts with the touch blocker hidden, so input works until
    /// something calls TurnOnTouchBlocker.
    /// </summary>
    override public void Awake()
    {
        base.Awake();

        instance = this;

        _gameObject = gameObject;

        TurnOffTouchBlocker();
    }

    void OnEnable()
    {
        MNUI.instance.OnActiveCanvas(eCanavs.CvsBottomBar, true);
        MNUI.instance.OnActiveCanvas(eCanavs.CvsBoxSlot, true);

        RefreshUserInfo(false);

        // Each badge loops forever between its scale and 1.2 every 0.4 seconds. Whether a badge
        // pulses depends on its state before CheckMailbox and CheckDailyBonus run below.
        if (badgeNotice.activeSelf)
            badgeNotice.transform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.4f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);

        if (badgeMail.activeSelf)
            badgeMail.transform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.4f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);

        if (badgeDailyBonus.activeSelf)
            badgeDailyBonus.transform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.4f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);

        CheckMailbox();
        CheckDailyBonus();
    }

    void OnDisable()
    {
        // DORewind puts each badge back to the scale it had when its pulse began, and DOKill then
        // removes the tween. The next OnEnable therefore starts from normal size instead of a
        // mid-pulse size.
        badgeNotice.transform.DORewind();
        badgeNotice.transform.DOKill();
        badgeMail.transform.DORewind();
        badgeMail.transform.DOKill();
        badgeDailyBonus.transform.DORewind();
        badgeDailyBonus.transform.DOKill();
    }

    public void TurnOnTouchBlocker()
    {
        Debug.Log("!!!!!!!!!!!! TurnOnTouchBlocker");

        touchBlocker.SetActive(true);

    }
    public void TurnOffTouchBlocker()
    {
        Debug.Log("!!!!!!!!!!!! TurnOffTouchBlocker");

        touchBlocker.SetActive(false);
    }

    public void CreateBoxEffect(Vector3 startPos, int zerobasedSlot, int boxImgIndex, bool bExceptDQ = false)
    {
        // Quest progress is counted when the box is launched, not when it lands.
        GameUtils.IncreaseQuestProgress(eDQType.PutBoxSlot);


        var effect_obj = Instantiate<GameObject>(boxTailEffectPrefab);
        effect_obj.transform.SetParent(effectRoot);
        effect_obj.transform.localScale = new Vector3(40f, 40f, 40f);
        effect_obj.transform.position = startPos;
        effect_obj.transform.Find("img_icon_box").GetComponent<Image>().sprite = ResourceLoader.LoadBoxSpriteByIndex(boxImgIndex);
        effect_obj.transform.Find("img_icon_box").GetComponent<Image>().SetNativeSize();

        // effectShowingIndex holds the target slot for the whole flight and goes back to -1 in the
        // completion callback.
        effectShowingIndex = zerobasedSlot;

        // The grow to 80 and shrink back to 40 take 1 second in total. They run at the same time
        // as the 1 second DOMove below.
        var seq = DOTween.Sequence();
        seq.Append(effect_obj.transform.DOScale(80f, 0.5f));
        seq.Append(effect_obj.transform.DOScale(40f, 0.5f));

        seq.Play();



        // zerobasedSlot must be a valid index into CvsBoxSlot.instance.uIBoxes. The effect moves
        // in world space to that slot's position.
        effect_obj.transform.DOMove(CvsBoxSlot.instance.uIBoxes[zerobasedSlot].transform.position, 1.0f).OnComplete(() =>
        {

            Destroy(effect_obj);
            effectShowingIndex = -1;
            MGSound.instance.playEff("tws_sfx_lobby_box_get");

            // Unless bExceptDQ is set, the stage init flow resumes only after the box has landed.
            if (!bExceptDQ)
                CvsStage.instance.ContinueInitFlow();

        });

    }

    public void CreateBoxEffect(int zerobasedLevel, int zerobasedSlot, int boxImgIndex)
    {
        // Starts from the level ball's position. bExceptDQ keeps its false default, so this
        // overload always resumes the stage init flow.
        CreateBoxEffect(CvsStage.instance.levelBalls[zerobasedLevel].transform.position, zerobasedSlot, boxImgIndex);
    }

    void CreateCoinGoalEffect()
    {
        MGSound.instance.playEff("tws_sfx_lobby_get_jewel_gold");

        // The burst is placed on the gold icon. Its DOMove targets that same position, so the move
        // only serves as a 1 second timer before Destroy.
        var goal = Instantiate<GameObject>(coinGoalEffectPrefab);
        goal.transform.SetParent(effectRoot);
        goal.transform.localScale = new Vector3(30f, 30f, 30f);
        goal.transform.position = _tsGoldIcon.transform.position;

        goal.transform.DOMove(_tsGoldIcon.transform.position, 1.0f).OnComplete(() =>
        {
            Destroy(goal);
        });

        ScaleUp(_btnGold.transform);
    }


    /// <summary>
    /// Counts every gold flight and is never reset here. Its value is passed to
    /// Util.GetRandomPathMove, so each flight gets a different argument.
    /// </summary>
    int getGoldCnt = 0;
    public void CreateCoinTailEffect(Vector3 pos, int addGold = 0)
    {
        getGoldCnt++;
        var pick = Instantiate<GameObject>(coinTailEffectPrefab);
        pick.transform.SetParent(effectRoot);
        pick.transform.localScale = new Vector3(30f, 30f, 30f);
        pick.transform.position = pos;
        // SetParent keeps the world position by default. After this call, localPosition is in
        // pnTopbar's space, and the path below is built from localPosition values.
        pick.transform.SetParent(pnTopbar);



        // Catmull-Rom draws a smooth curve through the returned points. The duration is random
        // between createMoveSpeed and 0.5 seconds more.
        pick.transform.DOLocalPath(
            Util.GetRandomPathMove(pick.transform.localPosition, _tsGoldIcon.localPosition, getGoldCnt),
            UnityEngine.Random.Range(createMoveSpeed, createMoveSpeed + 0.5f),
            PathType.CatmullRom,
            PathMode.TopDown2D
        ).OnComplete(() =>
        {
            Destroy(pick);

            CreateCoinGoalEffect();
            // With the default addGold of 0, AddGold returns at once, so only the visuals play.
            AddGold(addGold);
        });
    }

    void CreateJewelGoalEffect()
    {
        MGSound.instance.playEff("tws_sfx_lobby_get_jewel_gold");

        var goal = Instantiate<GameObject>(jewelGoalEffectPrefab);
        goal.transform.SetParent(effectRoot);
        goal.transform.localScale = new Vector3(30f, 30f, 30f);
        goal.transform.position = _tsJewelIcon.transform.position;

        goal.transform.DOMove(_tsJewelIcon.transform.position, 1.0f).OnComplete(() =>
        {
            Destroy(goal);
        });

        ScaleUp(_btnGem.transform);
    }



    /// <summary>
    /// The jewel flight counter works like getGoldCnt.
    /// </summary>
    int getJewelCnt = 0;
    public void CreateJewelTailEffect(Vector3 pos, int addJewel = 0)
    {
        getJewelCnt++;
        var pick = Instantiate<GameObject>(jewelTailEffectPrefab);
        pick.transform.SetParent(effectRoot);
        pick.transform.localScale = new Vector3(30f, 30f, 30f);
        pick.transform.position = pos;
        pick.transform.SetParent(pnTopbar);



        pick.transform.DOLocalPath(
            Util.GetRandomPathMove(pick.transform.localPosition, _tsJewelIcon.localPosition, getJewelCnt),
            UnityEngine.Random.Range(createMoveSpeed, createMoveSpeed + 0.5f),
            PathType.CatmullRom,
            PathMode.TopDown2D
        ).OnComplete(() =>
        {
            Destroy(pick);

            CreateJewelGoalEffect();
            // As with gold, the default addJewel of 0 gives only the visuals.
            AddJewel(addJewel);

        });
    }

    void CreateEnergyGoalEffect()
    {
        MGSound.instance.playEff("tws_sfx_lobby_get_jewel_gold");

        var goal = Instantiate<GameObject>(energyGoalEffectPrefab);
        goal.transform.SetParent(effectRoot);
        goal.transform.localScale = new Vector3(30f, 30f, 30f);
        goal.transform.position = _tsEnergy.position;

        goal.transform.DOMove(_tsEnergy.position, 1.0f).OnComplete(() =>
        {
            Destroy(goal);
        });

        ScaleUp(_btnEnergy.transform);
    }

    /// <summary>
    /// The energy flight counter works like getGoldCnt.
    /// </summary>
    int getEnergyCnt = 0;

    public void CreateEnergyTailEffect(Vector3 startPosition, int addEnergy = 0)
    {
        getEnergyCnt++;
        var pick = Instantiate<GameObject>(energyTailEffectPrefab);
        pick.transform.SetParent(effectRoot);
        pick.transform.localScale = new Vector3(30f, 30f, 30f);
        pick.transform.position = startPosition;
        // The flight goes toward _tsEnergy, and the same local-space reparenting is done as for
        // gold.
        pick.transform.SetParent(pnTopbar);

        pick.transform.DOLocalPath(
            Util.GetRandomPathMove(pick.transform.localPosition, _tsEnergy.localPosition, getEnergyCnt),
            UnityEngine.Random.Range(createMoveSpeed, createMoveSpeed + 0.5f),
            PathType.CatmullRom,
            PathMode.TopDown2D
        ).OnComplete(() =>
        {
            Destroy(pick);
            CreateEnergyGoalEffect();
            AddEnergy(addEnergy);
        });
    }

    public void DespawnAllEffects()
    {

    }

    /// <summary>
    /// Static, so it is shared by every CvsTopBar. It is -1 when no box flight is running.
    /// </summary>
    public static int effectShowingIndex = -1;
    public bool CheckEffectShowing()
    {
        bool bRet = false;


        return bRet;
    }


    public void AddGold(int addGold)
    {
        // A zero amount shows no counter and no floating text.
        if (addGold == 0)
            return;

        // 금액이 같으면 넘김.
        if (_txtGold.text == Util.GetThousandCommaText(MNUserData.instance.gold))
            return;

        // The coroutine assumes MNUserData.instance.gold already includes addGold.
        StartCoroutine(UpdateAddGoldText(addGold));

        if (addGold != 0)
        {
            // A pooled "TXTGoods" object shows the signed amount at the gold text.
            MNObjectPool.Instance.PopFromPool("TXTGoods").GetComponent<TXTGoods>().Init(addGold, _txtGold.transform.position);
        }
    }

    /// <summary>
    /// The counter moves in steps of addGold/10, with a minimum step of 1. For example, with
    /// addGold 25 and a stored gold of 1000 the step is 2. The text shows 975, 977, and so on up to
    /// 999 over 13 ticks of 0.05 seconds, and RefreshGoldText then sets 1000. A negative addGold
    /// runs only one step before the refresh.
    /// </summary>
    IEnumerator UpdateAddGoldText(int addGold)
    {
        int gold = 0;
        while (true)
        {
            int cnt = addGold / 10;
            if (cnt <= 0)
                cnt = 1;

            _txtGold.text = Util.GetThousandCommaText(MNUserData.instance.gold - addGold + gold);
            gold += cnt;
            if (gold >= addGold)
            {
                RefreshGoldText();
                break;
            }

            yield return new WaitForSeconds(0.05f);
        }
    }

    /// <summary>
    /// Unlike AddGold, there is no check for an equal value. Every nonzero use plays a sound and
    /// pulses the text.
    /// </summary>
    public void UseGold(int useGold)
    {
        if (useGold == 0)
            return;

        ScaleUp(_txtGold.transform);

        StartCoroutine(UpdateUseGoldText(useGold));

        MGSound.instance.playEff("tws_sfx_common_use_jewel_gold");

        if (useGold != 0)
        {
            MNObjectPool.Instance.PopFromPool("TXTGoods").GetComponent<TXTGoods>().Init(-useGold, _txtGold.transform.position);
        }
    }

    /// <summary>
    /// Counts down from the pre-spend value, stored gold plus useGold. For example, with useGold 30
    /// and a stored gold of 70 the step is 3. The text shows 100, 97, and so on down to 73, and
    /// RefreshGoldText then shows 70.
    /// </summary>
    IEnumerator UpdateUseGoldText(int useGold)
    {
        int gold = 0;
        while (true)
        {
            int cnt = useGold / 10;
            if (cnt <= 0)
                cnt = 1;

            _txtGold.text = Util.GetThousandCommaText(MNUserData.instance.gold + useGold - gold);
            gold += cnt;
            if (gold >= useGold)
            {
                RefreshGoldText();
                break;
            }

            yield return new WaitForSeconds(0.05f);
        }
    }

    /// <summary>
    /// Works like AddGold, but with the jewel text and MNUserData.instance.jewel.
    /// </summary>
    public void AddJewel(int addJewel)
    {

        if (addJewel == 0)
            return;

        // 금액이 같으면 넘김.
        if (_txtGem.text == Util.GetThousandCommaText(MNUserData.instance.jewel))
            return;


        StartCoroutine(UpdateAddJewelText(addJewel));

        if (addJewel != 0)
        {
            MNObjectPool.Instance.PopFromPool("TXTGoods").GetComponent<TXTGoods>().Init(addJewel, _txtGem.transform.position);
        }
    }

    /// <summary>
    /// Uses the same stepping as UpdateAddGoldText, with the step at addJewel/10 and a minimum of
    /// 1.
    /// </summary>
    IEnumerator UpdateAddJewelText(int addJewel)
    {
        int jewel = 0;
        while (true)
        {
            int cnt = addJewel / 10;
            if (cnt <= 0)
                cnt = 1;

            _txtGem.text = Util.GetThousandCommaText(MNUserData.instance.jewel - addJewel + jewel);
            jewel += cnt;
            if (jewel >= addJewel)
            {
                RefreshJewelText();
                break;
            }

            yield return new WaitForSeconds(0.05f);
        }
    }
    /// <summary>
    /// Works like UseGold, but spends from the jewel display.
    /// </summary>
    public void UseJewel(int useJewel)
    {
        if (useJewel == 0)
            return;

        ScaleUp(_txtGem.transform);

        StartCoroutine(UpdateUseJewelText(useJewel));
        MGSound.instance.playEff("tws_sfx_common_use_jewel_gold");

        if (useJewel != 0)
        {
            MNObjectPool.Instance.PopFromPool("TXTGoods").GetComponent<TXTGoods>().Init(-useJewel, _txtGem.transform.position);
        }
    }

    /// <summary>
    /// Counts down from jewel plus useJewel to the stored jewel value, with the same step rule.
    /// </summary>
    IEnumerator UpdateUseJewelText(int useJewel)
    {
        int jewel = 0;
        while (true)
        {
            int cnt = useJewel / 10;
            if (cnt <= 0)
                cnt = 1;

            _txtGem.text = Util.GetThousandCommaText(MNUserData.instance.jewel + useJewel - jewel);
            jewel += cnt;
            if (jewel >= useJewel)
            {
                RefreshJewelText();
                break;
            }

            yield return new WaitForSeconds(0.05f);
        }
    }

    /// <summary>
    /// There is no check for an equal value here. The floating text appears at the EnergyBar count.
    /// </summary>
    public void AddEnergy(int addEnergy)
    {
        if (addEnergy == 0)
            return;

        StartCoroutine(UpdateAddEnergyText(addEnergy));

        if (addEnergy != 0)
        {
            MNObjectPool.Instance.PopFromPool("TXTGoods").GetComponent<TXTGoods>().Init(addEnergy, EnergyBar.instance._txtEnergyCount.transform.position);
        }
    }

    IEnumerator UpdateAddEnergyText(int addEnergy)
    {
        int energy = 0;
        while (true)
        {
            int cnt = addEnergy / 10;
            if (cnt <= 0)
                cnt = 1;

            // The energy count is shown as a plain number without thousand separators. When it
            // finishes, EnergyBar.RefreshEnergy sets the final display.
            EnergyBar.instance._txtEnergyCount.text = (MNUserData.instance.energy - addEnergy + energy).ToString();
            energy += cnt;
            if (energy >= addEnergy)
            {
                EnergyBar.instance.RefreshEnergy();
                break;
            }

            yield return new WaitForSeconds(0.05f);
        }
    }

    public void RefreshGoldText()
    {
        _txtGold.text = Util.GetThousandCommaText(MNUserData.instance.gold);
    }

    public void RefreshJewelText()
    {
        _txtGem.text = Util.GetThousandCommaText(MNUserData.instance.jewel);
    }

    public void RefreshNickNameText()
    {
        _txtCaUid.text = MNUserData.instance.nickname.ToString();
    }

    /// <summary>
    /// When isExceptGood is true, the gold and jewel texts stay as they are, for example while a
    /// counter coroutine is still stepping them.
    /// </summary>
    public void RefreshUserInfo(bool isExceptGood = false)
    {
        SpecLevel specLv = MNSpecData.instance.GetSpecLevel(MNUserData.instance.level);

        _sliderXP.value = GameUtils.GetXpValue();
        _txtLevel.text = MNUserData.instance.level.ToString();

        RefreshNickNameText();

        if(!isExceptGood)
        {
            _txtGold.text = Util.GetThousandCommaText(MNUserData.instance.gold);
            _txtGem.text = Util.GetThousandCommaText(MNUserData.instance.jewel);
        }

        _profileThum.Init(MNSpecData.instance.GetCardData(MNUserData.instance.profile_img));
    }

    public void CheckMailbox()
    {
        // Nothing happens while the bar is inactive. OnEnable calls this again, so the badge
        // catches up when the bar is shown.
        if (gameObject.activeSelf)
        {
            if (MNUserData.instance._msg_count > 0)
            {
                badgeMail.SetActive(true);
            }
            else
            {
                badgeMail.SetActive(false);
            }
        }
    }

    public void CheckDailyBonus()
    {
        if (gameObject.activeSelf)
        {
            // A userDailyInfo.state of 0 turns the badge on; any other value turns it off.
            if (MNUserData.instance.userDailyInfo.state == 0)
            {
                badgeDailyBonus.SetActive(true);
            }
            else
            {
                badgeDailyBonus.SetActive(false);
            }
        }
    }

    public void OnClickPopupTest()
    {
        MNUI.instance.OnActiveCanvas(eCanavs.PopupBoxReward, true);
    }

    /// <summary>
    /// DOKill stops any tween already running on the transform, so repeated calls restart the pulse
    /// instead of stacking. SetUpdate(true) makes the sequence ignore Time.timeScale. With
    /// _vecScale at 1, the scale goes to 1.15, then 0.9, then 1.0, taking 0.1 seconds each.
    /// </summary>
    public void ScaleUp(Transform ts)
    {
        ts.DOKill();
        Sequence seqScale = DOTween.Sequence();
        seqScale.SetUpdate(true);
        seqScale.Append(ts.DOScale(new Vector3(_vecScale.x + 0.15f, _vecScale.y + 0.15f, _vecScale.z + 0.15f), 0.1f));
        seqScale.Append(ts.DOScale(new Vector3(_vecScale.x - 0.1f, _vecScale.y - 0.1f, _vecScale.z - 0.1f), 0.1f));
        seqScale.Append(ts.DOScale(new Vector3(_vecScale.x, _vecScale.y, _vecScale.z), 0.1f));
    }

    /// <summary>
    /// Only one of the energy button and the challenge hearts is visible at a time. Enum values not
    /// handled here leave both as they are.
    /// </summary>
    public void SwitchTokenBar(eTicketType ticketType)
    {
        switch (ticketType)
        {
            case eTicketType.Energe:
                _btnEnergy.gameObject.SetActive(true);
                _challengeHearts.gameObject.SetActive(false);
                break;
            case eTicketType.Heart:
                _btnEnergy.gameObject.SetActive(false);
                _challengeHearts.gameObject.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// Registers the text and target object for the CHECK_PVP step of the BOARD tutorial.
    /// _middelBg's sizeDelta gives the size of the highlighted area.
    /// </summary>
    public void SetTutorialData()
    {

        MNTutorial.instance.SetDesc((int)eSequenceType.BOARD, (int)eTutorialProgress.CHECK_PVP, MNSpecData.instance.GetText("challenge_056"));
        MNTutorial.instance.SetTargetObj((int)eSequenceType.BOARD, (int)eTutorialProgress.CHECK_PVP, _middelBg.gameObject, _middelBg.rectTransform.sizeDelta);
    }
}
