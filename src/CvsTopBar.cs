/*
 * Drives the top bar: it shows level, XP, nickname, profile thumbnail, gold, jewels, energy and
 * arena tickets from MNUserData, and animates changes to them through the static instance set in
 * Awake. Reward tail effects fly along a random curved path to the matching icon, and on arrival
 * call the Add methods, which play a goal effect, punch a scale and count the text toward the
 * stored total in steps. The Add and Use methods expect MNUserData to already hold the new amount,
 * because the count starts from the stored total minus or plus the change and ends by writing the
 * stored value. The bar hides itself when a scene named Stage loads and shows again for any other
 * scene, and every enable refreshes the texts and the mail and daily-bonus badges.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class CvsTopBar : CanvasR
{
  public static CvsTopBar instance;

  public UIProfileThum _profileThum;

  public Transform _tsGoldIcon;
  public Transform _tsJewelIcon;
  public Transform _tsEnergy;
  public Transform _tsArenaTicket;
  public Text _txtCaUid;
  public Text _txtLevel;
  public Text _txtGold;
  public Text _txJewel;
  public Text _txArenaTicket;
  public Button _btnEnergy;
  public Button _btnGold;
  public Button _btnJewel;
  public Button _btnArenaTicket;
  public Slider _sliderXP;

  public GameObject badgeNotice;
  public GameObject badgeMail;
  public GameObject badgeDailyBonus;

  public GameObject jewelTailEffectPrefab;
  public GameObject coinTailEffectPrefab;

  public GameObject jewelGoalEffectPrefab;
  public GameObject coinGoalEffectPrefab;
  public GameObject energyTailEffectPrefab;
  public GameObject energyGoalEffectPrefab;
  public GameObject boxTailEffectPrefab;

  /// <summary>
  /// Slot index of the box effect currently in flight, or -1 when none is; set by CreateBoxEffect
  /// and cleared when its move completes.
  /// </summary>
  static public int effectShowingIndex = -1;

  public Transform effectRoot;
  public GameObject touchBlocker;

  [SerializeField]
  private GameObject _discordBtn;
  [SerializeField]
  private GameObject _homeBtn;
  [SerializeField]
  private GameObject _backFullScreenBtn;

  /// <summary>
  /// Rest scale that ScaleUp punches around and returns to.
  /// </summary>
  private Vector3 _vecScale = new Vector3(1, 1, 1);

  /// <summary>
  /// Running counts of tail effects created, passed to Util.GetRandomPathMove as the third
  /// argument; they only ever increase.
  /// </summary>
  private int getGoldCnt;
  private int getJewelCnt;
  private int getEnergyCnt;

  private float moveDelay = 0.3f;
  /// <summary>
  /// Base flight time in seconds for tail effects; each flight picks a random duration between this
  /// and 0.5 seconds more, so 0.85 to 1.35.
  /// </summary>
  private float createMoveSpeed = 0.85f;

  public Transform pnTopbar;
  public GameObject _btnDaily;

  public override void Awake()
  {
    base.Awake();

    instance = this;
    _gameObject = gameObject;

    // Both handlers are removed again in OnDestroy so the singleton does not stay subscribed after
    // it is gone.
    SceneManager.sceneLoaded += OnLevelFinishedLoading;
    MNUI.instance.EventFullScreenLoaded += OnLoadedFullScreen;

    // The blocker starts off; TurnOnTouchBlocker and TurnOffTouchBlocker toggle it later.
    TurnOffTouchBlocker();
  }

  void OnEnable()
  {
    RefreshUserInfo();

    // Only badges already active get the looping 1.2x pulse; a badge that CheckMailbox or
    // CheckDailyBonus switches on below does not pulse until a later enable, since these checks
    // run first.
    if (badgeNotice.activeSelf == true)
    {
      badgeNotice.transform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.4f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);
    }

    if (badgeMail.activeSelf == true)
    {
      badgeMail.transform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.4f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);
    }

    if (badgeDailyBonus.activeSelf == true)
    {
      badgeDailyBonus.transform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.4f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);
    }

    // These run after the object is active, so their activeSelf guard passes here.
    CheckMailbox();
    CheckDailyBonus();
  }

  void OnDisable()
  {
    // Stops the pulses OnEnable starts, so each enable runs one pulse per badge.
    badgeNotice.transform.DOKill();
    // DOKill leaves the badge at whatever scale the yoyo had reached, so the scale is put back to
    // one before the next pulse starts from it.
    badgeNotice.transform.localScale = Vector3.one;
    badgeMail.transform.DOKill();
    badgeMail.transform.localScale = Vector3.one;
    badgeDailyBonus.transform.DOKill();
    badgeDailyBonus.transform.localScale = Vector3.one;
  }

  void OnDestroy()
  {
    SceneManager.sceneLoaded -= OnLevelFinishedLoading;

    // Unsubscribes from MNUI only while MNUI.instance exists, so teardown order does not matter
    // here.
    if (null != MNUI.instance)
    {
      MNUI.instance.EventFullScreenLoaded -= OnLoadedFullScreen;
    }
  }

  public void TurnOnTouchBlocker()
  {
    touchBlocker.SetActive(true);
  }

  public void TurnOffTouchBlocker()
  {
    touchBlocker.SetActive(false);
  }

    public void CreateBoxEffect(Vector3 startPos, int zerobasedSlot, int boxImgIndex, bool bExceptDQ = false)
    {
        // Quest progress for putting a box in a slot is counted as soon as the effect starts, not
        // when it lands.
        GameUtils.IncreaseQuestProgress(eDQType.PutBoxSlot);


        var effect_obj = Instantiate<GameObject>(boxTailEffectPrefab);
        effect_obj.transform.SetParent(effectRoot);
        // Scale sequence: 40 to 80 in 0.5s, then back to 40 in 0.5s, so the pulse lasts exactly as
        // long as the 1.0s move to the slot.
        effect_obj.transform.localScale = new Vector3(40f, 40f, 40f);
        effect_obj.transform.position = startPos;
        effect_obj.transform.Find("img_icon_box").GetComponent<Image>().sprite = ResourceLoader.LoadBoxSpriteByIndex(boxImgIndex);
        effect_obj.transform.Find("img_icon_box").GetComponent<Image>().SetNativeSize();

        // Marks the target slot as receiving a box while the effect flies; reset to -1 in the
        // completion callback.
        effectShowingIndex = zerobasedSlot;

        var seq = DOTween.Sequence();
        seq.Append(effect_obj.transform.DOScale(80f, 0.5f));
        seq.Append(effect_obj.transform.DOScale(40f, 0.5f));

        seq.Play();



        // The target is the slot's position at call time, so zerobasedSlot must index an existing
        // entry of CvsBoxSlot.instance.uIBoxes.
        effect_obj.transform.DOMove(CvsBoxSlot.instance.uIBoxes[zerobasedSlot].transform.position, 1.0f).OnComplete(() =>
        {

            Destroy(effect_obj);
            effectShowingIndex = -1;
            MGSound.instance.playEff("tws_sfx_lobby_box_get");

            // With bExceptDQ false the landing hands control back to the stage's init flow;
            // passing true only plays the effect and sound.
            if (!bExceptDQ)
                CvsStage.instance.ContinueInitFlow();

        });

    }

    /// <summary>
    /// Starts the flight at the level ball for zerobasedLevel; this overload never sets bExceptDQ,
    /// so it always continues the init flow on landing.
    /// </summary>
    public void CreateBoxEffect(int zerobasedLevel, int zerobasedSlot, int boxImgIndex)
    {
        CreateBoxEffect(CvsStage.instance.levelBalls[zerobasedLevel].transform.position, zerobasedSlot, boxImgIndex);
    }

  /// <summary>
  /// Spawns the arrival burst at the gold icon; the DOMove goes from the icon to itself, so it only
  /// serves as a one-second timer before the object is destroyed.
  /// </summary>
  void CreateCoinGoalEffect()
  {
    MGSound.instance.playEff("tws_sfx_lobby_get_jewel_gold");

    GameObject obj = Instantiate(coinGoalEffectPrefab);
    obj.transform.SetParent(effectRoot);
    obj.transform.localScale = new Vector3(30.0f, 30.0f, 30.0f);
    obj.transform.position = _tsGoldIcon.transform.position;
    obj.transform.DOMove(_tsGoldIcon.transform.position, 1).OnComplete(() => {
      Destroy(obj);
    });

    ScaleUp(_btnGold.transform);
  }

  public void CreateCoinTailEffect(Vector3 pos, int addGold = 0)
  {
    // The counter is incremented before building the path, so the first coin passes 1.
    ++getGoldCnt;
    GameObject obj = Instantiate(coinTailEffectPrefab);
    obj.transform.SetParent(effectRoot);
    obj.transform.localScale = new Vector3(30.0f, 30.0f, 30.0f);
    obj.transform.position = pos;

    //스테이지에서 생성된 이펙트가 홈으로 올 때 가려짐...(이펙트 레이어가 어차피 가장 위)
    obj.transform.SetParent(pnTopbar);
    obj.transform.DOPath
    (
      Util.GetRandomPathMove(obj.transform.position,
      _tsGoldIcon.position,
      getGoldCnt),
      UnityEngine.Random.Range(createMoveSpeed, createMoveSpeed + 0.5f),
      PathType.CatmullRom,
      PathMode.TopDown2D,
      1
    )
    .OnComplete(() => {
      Destroy(obj);
      // The coin tail plays its own goal effect before AddGold, so the burst shows even when
      // AddGold returns early, for example with addGold 0.
      CreateCoinGoalEffect();
      AddGold(addGold);
    });
  }

  void CreateJewelGoalEffect()
  {
    MGSound.instance.playEff("tws_sfx_lobby_get_jewel_gold");

    GameObject obj = Instantiate(jewelGoalEffectPrefab);
    obj.transform.SetParent(effectRoot);
    obj.transform.localScale = new Vector3(30.0f, 30.0f, 30.0f);
    obj.transform.position = _tsJewelIcon.transform.position;
    obj.transform.DOMove(_tsJewelIcon.transform.position, 1).OnComplete(() => {
      Destroy(obj);
    });
    ScaleUp(_btnJewel.transform);
  }

  /// <summary>
  /// Same flight as the coin tail, but on arrival the goal effect comes only from AddJewel, which
  /// skips it when the amount is 0 or the text already matches.
  /// </summary>
  public void CreateJewelTailEffect(Vector3 pos, int addJewel = 0)
  {
    ++getJewelCnt;
    GameObject obj = Instantiate(jewelTailEffectPrefab);
    obj.transform.SetParent(effectRoot);
    obj.transform.localScale = new Vector3(30.0f, 30.0f, 30.0f);
    obj.transform.position = pos;

    //스테이지에서 생성된 이펙트가 홈으로 올 때 가려짐...(이펙트 레이어가 어차피 가장 위)
    obj.transform.SetParent(pnTopbar);
    obj.transform.DOPath
    (
      Util.GetRandomPathMove(obj.transform.position,
      _tsJewelIcon.position,
      getJewelCnt),
      UnityEngine.Random.Range(createMoveSpeed, createMoveSpeed + 0.5f),
      PathType.CatmullRom,
      PathMode.TopDown2D,
      1
    )
    .OnComplete(() => {
      Destroy(obj);
      AddJewel(addJewel);
    });
  }

  void CreateEnergyGoalEffect()
  {
    MGSound.instance.playEff("tws_sfx_lobby_get_jewel_gold");

    GameObject obj = Instantiate(energyGoalEffectPrefab);
    obj.transform.SetParent(effectRoot);
    obj.transform.localScale = new Vector3(30.0f, 30.0f, 30.0f);
    obj.transform.position = _tsEnergy.position;

    obj.transform.DOMove(_tsEnergy.position, 1).OnComplete(() => {
      Destroy(obj);
    });
    ScaleUp(_btnEnergy.transform);
  }

  /// <summary>
  /// Same flight toward the energy icon; on arrival AddEnergy plays the goal effect and updates the
  /// energy text on EnergyBar.
  /// </summary>
  public void CreateEnergyTailEffect(Vector3 startPosition, int addEnergy = 0)
  {
    ++getEnergyCnt;
    GameObject obj = Instantiate(energyTailEffectPrefab);
    obj.transform.SetParent(effectRoot);
    obj.transform.localScale = new Vector3(30.0f, 30.0f, 30.0f);
    obj.transform.position = startPosition;

    //스테이지에서 생성된 이펙트가 홈으로 올 때 가려짐...(이펙트 레이어가 어차피 가장 위)
    obj.transform.SetParent(pnTopbar);
    obj.transform.DOPath
    (
      Util.GetRandomPathMove(obj.transform.position,
      _tsEnergy.position,
      getEnergyCnt),
      UnityEngine.Random.Range(createMoveSpeed, createMoveSpeed + 0.5f),
      PathType.CatmullRom,
      PathMode.TopDown2D,
      1
    )
    .OnComplete(() => {
      Destroy(obj);
      AddEnergy(addEnergy);
    });
  }

  /// <summary>
  /// Uses the energy goal prefab, placed on the arena ticket icon, and punches the ticket button.
  /// </summary>
  void CreateArenaTicketGoalEffect()
  {
    MGSound.instance.playEff("tws_sfx_lobby_get_jewel_gold", 1f, false);

    GameObject obj = Instantiate(energyGoalEffectPrefab);
    obj.transform.SetParent(effectRoot);
    obj.transform.localScale = new Vector3(30.0f, 30.0f, 30.0f);
    obj.transform.position = _tsArenaTicket.position;

    obj.transform.DOMove(_tsArenaTicket.position, 1).OnComplete(() =>
    {
      Destroy(obj);
    });
    ScaleUp(_btnArenaTicket.transform);
  }

  public void DespawnAllEffects()
  {
  }

  public bool CheckEffectShowing()
  {
    return false;
  }

  //이펙트 없이 즉시 증가할 때
  public void AddGold(int addGold)
  {
    if (addGold == 0)
    {
      return;
    }

    if (_txtGold.text == Util.GetThousandCommaText(MNUserData.instance.gold))
    {
      return;
    }

    CreateCoinGoalEffect();

    // The coroutine counts from gold minus addGold up to gold, then RefreshGoldText writes the
    // exact total.
    StartCoroutine(UpdateAddGoldText(addGold));

    if (addGold != 0)
    {
      GameObject txtGoodsObj = MNObjectPool.Instance.PopFromPool("TXTGoods");
      TXTGoods txtGoods = txtGoodsObj.GetComponent<TXTGoods>();
      // A pooled floating TXTGoods label shows the gained amount at the gold text.
      txtGoods.Init(addGold, _txtGold.transform.position, 24, true, null, 0f);
    }
  }

  IEnumerator UpdateAddGoldText(int addGold)
  {
    int gold = 0;

    while (true)
    {
      // Step is a tenth of the amount, at least 1. For addGold 25 the step is 2, so the text shows
      // total-25, total-23 and so on to total-1, then the counter reaches 26 and the exact total
      // is written; that takes about 0.6 seconds.
      int frameAdd = addGold / 10;

      // Amounts under 10, and negative ones, use step 1; a negative amount ends after one text
      // update because the counter 1 already exceeds it.
      if (frameAdd <= 0)
      {
        frameAdd = 1;
      }

      _txtGold.text = Util.GetThousandCommaText(MNUserData.instance.gold - addGold + gold);

      gold += frameAdd;

      if (gold >= addGold)
      {
        RefreshGoldText();
        break;
      }

      yield return new WaitForSeconds(0.05f);
    }
  }

  //이펙트 없이 즉시 감소할 때
  public void UseGold(int useGold)
  {
    if (useGold == 0)
    {
      return;
    }

    ScaleUp(_txtGold.transform);

    StartCoroutine(UpdateUseGoldText(useGold));

    MGSound.instance.playEff("tws_sfx_common_use_jewel_gold");

    if (useGold != 0)
    {
      GameObject txtGoodsObj = MNObjectPool.Instance.PopFromPool("TXTGoods");
      TXTGoods txtGoods = txtGoodsObj.GetComponent<TXTGoods>();
      txtGoods.Init(-useGold, _txtGold.transform.position, 24, true, null, 0f);
    }
  }

  IEnumerator UpdateUseGoldText(int useGold)
  {
    int gold = 0;

    while (true)
    {
      int frameAdd = useGold / 10;

      if (frameAdd <= 0)
      {
        frameAdd = 1;
      }

      // Counts down from gold plus useGold to the stored gold, using the same step rule and 0.05s
      // wait as the add case.
      _txtGold.text = Util.GetThousandCommaText(MNUserData.instance.gold + useGold - gold);

      gold += frameAdd;

      if (gold >= useGold)
      {
        RefreshGoldText();
        break;
      }

      yield return new WaitForSeconds(0.05f);
    }
  }

  //이펙트 없이 즉시 증가할 때
  public void AddJewel(int addJewel)
  {
    if (addJewel == 0)
    {
      return;
    }

    if (_txJewel.text == Util.GetThousandCommaText(MNUserData.instance.jewel))
    {
      return;
    }

    CreateJewelGoalEffect();

    StartCoroutine(UpdateAddJewelText(addJewel));

    if (addJewel != 0)
    {
      GameObject txtGoodsObj = MNObjectPool.Instance.PopFromPool("TXTGoods");
      TXTGoods txtGoods = txtGoodsObj.GetComponent<TXTGoods>();
      txtGoods.Init(addJewel, _txJewel.transform.position, 24, true, null, 0f);
    }
  }

  IEnumerator UpdateAddJewelText(int addJewel)
  {
    int jewel = 0;

    while (true)
    {
      int frameAdd = addJewel / 10;

      if (frameAdd <= 0)
      {
        frameAdd = 1;
      }

      // For addJewel 8 the step is 1, showing total-8 through total-1 before RefreshJewelText
      // writes the total.
      _txJewel.text = Util.GetThousandCommaText(MNUserData.instance.jewel - addJewel + jewel);

      jewel += frameAdd;

      if (jewel >= addJewel)
      {
        RefreshJewelText();
        break;
      }

      yield return new WaitForSeconds(0.05f);
    }
  }

  //이펙트 없이 즉시 감소할 때
  public void UseJewel(int useJewel)
  {
    if (useJewel == 0)
    {
      return;
    }

    ScaleUp(_txJewel.transform);

    StartCoroutine(UpdateUseJewelText(useJewel));

    MGSound.instance.playEff("tws_sfx_common_use_jewel_gold");

    if (useJewel != 0)
    {
      GameObject txtGoodsObj = MNObjectPool.Instance.PopFromPool("TXTGoods");
      TXTGoods txtGoods = txtGoodsObj.GetComponent<TXTGoods>();
      txtGoods.Init(-useJewel, _txJewel.transform.position, 24, true, null, 0f);
    }
  }

  IEnumerator UpdateUseJewelText(int useJewel)
  {
    int jewel = 0;

    while (true)
    {
      int frameAdd = useJewel / 10;

      if (frameAdd <= 0)
      {
        frameAdd = 1;
      }

      _txJewel.text = Util.GetThousandCommaText(MNUserData.instance.jewel + useJewel - jewel);

      jewel += frameAdd;

      if (jewel >= useJewel)
      {
        RefreshJewelText();
        break;
      }

      yield return new WaitForSeconds(0.05f);
    }
  }

  //이펙트 없이 즉시 증가할 때
  public void AddEnergy(int addEnergy)
  {
    if (addEnergy == 0)
    {
      return;
    }

    CreateEnergyGoalEffect();

    StartCoroutine(UpdateAddEnergyText(addEnergy));

    if (addEnergy != 0)
    {
      GameObject txtGoodsObj = MNObjectPool.Instance.PopFromPool("TXTGoods");
      TXTGoods txtGoods = txtGoodsObj.GetComponent<TXTGoods>();
      txtGoods.Init(addEnergy, EnergyBar.instance._txtEnergyCount.transform.position, 24, true, null, 0f);
    }
  }

  IEnumerator UpdateAddEnergyText(int addEnergy)
  {
    int energy = 0;

    while (true)
    {
      int frameAdd = addEnergy / 10;

      if (frameAdd <= 0)
      {
        frameAdd = 1;
      }

      // Energy is written as a plain number without thousand separators; the final value comes
      // from EnergyBar.RefreshEnergy.
      EnergyBar.instance._txtEnergyCount.text = (MNUserData.instance.energy - addEnergy + energy).ToString();

      energy += frameAdd;

      if (energy >= addEnergy)
      {
        EnergyBar.instance.RefreshEnergy();
        break;
      }

      yield return new WaitForSeconds(0.05f);
    }
  }

  //이펙트 없이 즉시 증가할 때
  public void AddArenaTicket(int addTicket)
  {
    if (addTicket == 0)
    {
      return;
    }

    CreateArenaTicketGoalEffect();

    StartCoroutine(UpdateAddArenaTicketText(addTicket));

    if (addTicket != 0)
    {
      GameObject txtGoodsObj = MNObjectPool.Instance.PopFromPool("TXTGoods");
      TXTGoods txtGoods = txtGoodsObj.GetComponent<TXTGoods>();
      txtGoods.Init(addTicket, _txArenaTicket.transform.position, 24, true, null, 0f);
    }
  }

  IEnumerator UpdateAddArenaTicketText(int addTicket)
  {
    int ticket = 0;

    while (true)
    {
      int frameAdd = addTicket / 10;

      if (frameAdd <= 0)
      {
        frameAdd = 1;
      }

      // The max comes from the ArenaMaxTicket option and stays fixed while only the current count
      // moves; e.g. stored 5 with addTicket 2 shows 3, then 4, then the refresh writes 5.
      _txArenaTicket.text = $"{MNUserData.instance.arena_ticket - addTicket + ticket}/{MNSpecData.instance.GetOption(eOptionType.ArenaMaxTicket).option_value}";

      ticket += frameAdd;

      if (ticket >= addTicket)
      {
        RefreshArenaTicketText();
        break;
      }

      yield return new WaitForSeconds(0.05f);
    }
  }

  //이펙트 없이 즉시 감소할 때
  public void UseArenaTicket(int useTicket)
  {
    if (useTicket == 0)
    {
      return;
    }

    ScaleUp(_txArenaTicket.transform);

    StartCoroutine(UpdateUseArenaTicketText(useTicket));

    MGSound.instance.playEff("tws_sfx_common_use_jewel_gold");

    if (useTicket != 0)
    {
      GameObject txtGoodsObj = MNObjectPool.Instance.PopFromPool("TXTGoods");
      TXTGoods txtGoods = txtGoodsObj.GetComponent<TXTGoods>();
      txtGoods.Init(-useTicket, _txArenaTicket.transform.position, 24, true, null, 0f);
    }
  }

  IEnumerator UpdateUseArenaTicketText(int useTicket)
  {
    int ticket = 0;

    while (true)
    {
      int frameAdd = useTicket / 10;

      if (frameAdd <= 0)
      {
        frameAdd = 1;
      }

      _txArenaTicket.text = $"{MNUserData.instance.arena_ticket + useTicket - ticket}/{MNSpecData.instance.GetOption(eOptionType.ArenaMaxTicket).option_value}";

      ticket += frameAdd;

      if (ticket >= useTicket)
      {
        RefreshArenaTicketText();
        break;
      }

      yield return new WaitForSeconds(0.05f);
    }
  }

  /// <summary>
  /// These refresh methods write the exact stored values and end each count-up or count-down, so
  /// the final text never depends on the step rounding.
  /// </summary>
  public void RefreshGoldText()
  {
    _txtGold.text = Util.GetThousandCommaText(MNUserData.instance.gold);
  }

  public void RefreshJewelText()
  {
    _txJewel.text = Util.GetThousandCommaText(MNUserData.instance.jewel);
  }

  public void RefreshArenaTicketText()
  {
    _txArenaTicket.text = $"{MNUserData.instance.arena_ticket}/{MNSpecData.instance.GetOption(eOptionType.ArenaMaxTicket).option_value}";
  }

  public void RefreshNickNameText()
  {
    _txtCaUid.text = MNUserData.instance.nickname.ToString();
  }

  /// <summary>
  /// Always refreshes XP, level, nickname and profile thumbnail; isExceptGood true leaves the gold,
  /// jewel and ticket texts alone so a running count is not overwritten.
  /// </summary>
  public void RefreshUserInfo(bool isExceptGood = false)
  {
    var cur = MNSpecData.instance.GetSpecLevel(MNUserData.instance.level);

    _sliderXP.value = GameUtils.GetXpValue();
    _txtLevel.text = MNUserData.instance.level.ToString();
    RefreshNickNameText();

    if (!isExceptGood)
    {
      _txtGold.text = Util.GetThousandCommaText(MNUserData.instance.gold);
      _txJewel.text = Util.GetThousandCommaText(MNUserData.instance.jewel);

      var ticket = MNSpecData.instance.GetOption(eOptionType.ArenaMaxTicket);
      _txArenaTicket.text = $"{MNUserData.instance.arena_ticket}/{ticket.option_value}";
    }

    _profileThum.Init(MNSpecData.instance.GetCardData(MNUserData.instance.profile_img), true);
  }

  public void CheckMailbox()
  {
    // Skips the update while the bar is hidden; OnEnable runs this check again when it is shown.
    if (gameObject.activeSelf == false)
    {
      return;
    }

    if (MNUserData.instance._msg_count > 0)
    {
      badgeMail.SetActive(true);
    }
    else
    {
      badgeMail.SetActive(false);
    }
  }

  public void CheckDailyBonus()
  {
    if (gameObject.activeSelf == false)
    {
      return;
    }

    // Daily bonus state 0 shows the badge; any other state hides it.
    if (MNUserData.instance.userDailyInfo.state == 0)
    {
      badgeDailyBonus.SetActive(true);
    }
    else
    {
      badgeDailyBonus.SetActive(false);
    }
  }

  public void OnClickPopupTest()
  {
    MNUI.instance.OnActiveCanvas(eCanavs.PopupBoxReward);
  }

  public void ScaleUp(Transform ts)
  {
    // Kills tweens targeting this transform first so repeated punches restart from the current
    // state instead of stacking.
    DG.Tweening.DOTween.Kill(ts);

    Sequence sequence = DOTween.Sequence();
    // SetUpdate(true) makes the punch ignore Time.timeScale.
    sequence.SetUpdate(true);
    // Scale goes 1.15, then 0.9, then back to 1.0, 0.1s each, for 0.3s in all.
    sequence.Append(ts.DOScale(new Vector3(_vecScale.x + 0.15f, _vecScale.y + 0.15f, _vecScale.z + 0.15f), 0.1f));
    sequence.Append(ts.DOScale(new Vector3(_vecScale.x - 0.10f, _vecScale.y - 0.10f, _vecScale.z - 0.10f), 0.1f));
    sequence.Append(ts.DOScale(new Vector3(_vecScale.x + 0.00f, _vecScale.y + 0.00f, _vecScale.z + 0.00f), 0.1f));
  }

  public void SwitchTokenBar(eTicketType ticketType)
  {
    // Only the Energy type changes anything, showing the energy button; every other type leaves
    // the bar as it is.
    switch (ticketType)
    {
    case eTicketType.Energy:
    {
      _btnEnergy.gameObject.SetActive(true);
    }
      break;
    default:
      break;
    }
  }

  /// <summary>
  /// The discord and home buttons are kept mutually exclusive.
  /// </summary>
  void ShowDiscoardBtn(bool show)
  {
    _discordBtn.SetActive(show);
    _homeBtn.SetActive(!show);
  }

  /// <summary>
  /// The back button and the profile thumbnail take each other's place.
  /// </summary>
  void ShowBackFullScreenBtn(bool show)
  {
    _backFullScreenBtn.SetActive(show);
    _profileThum.gameObject.SetActive(!show);
  }

  public void OnLoadedFullScreen(FullScreen loadedFullScreen)
  {
    if (null == loadedFullScreen)
    {
      return;
    }

    // The lobby shows the discord button and hides home; any other full screen shows home instead.
    ShowDiscoardBtn((eCanavs.CvsLobby == loadedFullScreen._eCanvasType));
  }

  public void OnClickBackButton()
  {
    // The pop runs only through the callback, so if MNUI decides the current full screen cannot be
    // closed, nothing happens.
    MNUI.instance.CheckAbleToDeactivateCurFullScreen(() =>
    {
      MNUI.instance.PopFullScreen();
    });
  }

  public void OnClickHomeButton()
  {
    MNUI.instance.CheckAbleToDeactivateCurFullScreen(() =>
    {
      // Clearing the stack before pushing the lobby leaves the lobby as the only full screen.
      MNUI.instance.ClearStack();
      MNUI.instance.StackFullScreen(eCanavs.CvsLobby);
    });
  }

  void OnLevelFinishedLoading(UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode loadMode)
  {
    // The scene name is compared ignoring case; hiding triggers OnDisable and showing triggers
    // OnEnable's refresh.
    if (string.Equals(scene.name, "Stage", StringComparison.OrdinalIgnoreCase))
    {
      gameObject.SetActive(false);
    }
    else
    {
      gameObject.SetActive(true);
    }
  }

  public void SetTutorialData()
  {

  }
}
