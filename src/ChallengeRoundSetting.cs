/*
 * Runs the pre-battle phase of a challenge round. From the saved progress it picks hero selection,
 * card selection or a ready-to-battle view, and every frame it updates the remaining-time label
 * and checks for timeout. Deck edits from the selection view arrive through the two delegates
 * subscribed in Awake and are passed to the user deck view. They come back through the OnFinish
 * callbacks, which update the shared card list in MNUserData, send it with CardListSaveRequest and
 * re-evaluate the state. When heart is 0, time runs out or the last round is finished, a result
 * request is sent and its callback opens the result popup.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public partial class ChallengeRoundSetting : MonoBehaviour
{
    /// <summary>
    /// The chosen state only decides which view UpdateState shows; the views are switched at once.
    /// </summary>
    public enum State
    {
        CardDeckSetting,
        HeroDeckSetting,
        ReadyToBattle,
    }

    // The round list holds one entry per round; the last round's entry is at index 9.
    public const int MAX_ROUND = 10;

    [SerializeField] private ChallengeUserDeck _userDeckView;
    [SerializeField] private ChallengeDeckSelection _deckSelectionView;
    [SerializeField] private ChallengeRoundInfo _roundInfoView;
    [SerializeField] private Button _enterBattleButton;
    [SerializeField] private Text _enterBattleButtonText;
    [SerializeField] private Button _giveupButton;
    [SerializeField] private GameObject _commonButtons;
    [SerializeField] private Text _remainTime;
    [SerializeField] private Text _stageTitle;

    /// <summary>
    /// Written by UpdateState before it switches the view.
    /// </summary>
    private State _currenteState;
    /// <summary>
    /// Keeps Update from sending the timeout result request more than once per expiry.
    /// StartChallengeBattleTimer resets it.
    /// </summary>
    private bool _timeout = false;

    private void Awake()
    {
        // These subscriptions are paired with the removals in OnDestroy, so the selection view
        // keeps no callbacks into a destroyed object.
        _deckSelectionView.UseCardDelegate += OnUseDeckCard;
        _deckSelectionView.BoostCardDelegate += OnUseBoostCard;
    }

    private void OnDestroy()
    {
        _deckSelectionView.UseCardDelegate -= OnUseDeckCard;
        _deckSelectionView.BoostCardDelegate -= OnUseBoostCard;
    }

    private void OnEnable()
    {
        StartChallengeBattleTimer();
    }

    private void Update()
    {
        // The label is refreshed each frame only after the challenge has started. Before that,
        // StartChallengeBattleTimer writes it once.
        if (MNUserData.instance._challengeInfo.start_time > 0)
            _remainTime.text = string.Format(MNSpecData.instance.GetText("arena_005"), Util.GetReplaceTime2(MNUserData.instance._challengeExpire_time));

        if (MNUserData.instance._challengeInfo.start_time > 0 && 0 >= MNUserData.instance._challengeExpire_time && !_timeout)
        {
            // The flag is set before the request, so later frames skip this block while the reply
            // is pending.
            _timeout = true;
            MNNetwork.instance.Protocol_challenge_result_Req(() => { CvsChallenge.instance.OpenResultPopup(); });
            // Every request in this class is followed by SendFirstPacketInProtocolQueue.
            MNNetwork.instance.SendFirstPacketInProtocolQueue();
        }
    }

    public void Refresh()
    {
        // Refresh only disables both buttons and applies their disabled look.
        SetButtonState(false);
    }

    public void StartChallengeBattleTimer()
    {
        if (MNUserData.instance._challengeInfo.start_time == 0)
            _remainTime.text = string.Format(MNSpecData.instance.GetText("arena_005"), Util.GetReplaceTime2(MNUserData.instance._challengeExpire_time));
        // This resets or starts the pulsing style for the current remaining time. The _timeout
        // reset lets a new expiry trigger the result request again.
        EffectRemainTimeText();
        _timeout = false;
    }

    public void StartStageSetting()
    {
        var currentRound = MNUserData.instance._challengeInfo.round;
        var nextRound = MNUserData.instance._challengeInfo.round_next;
        // The title uses round_next. Modes 1 to 4 append a bracketed label, and any other mode
        // leaves _stageTitle as it was.
        var titleMsg = string.Format(MNSpecData.instance.GetText("challenge_020"), nextRound);
        _enterBattleButtonText.text = titleMsg;

        if (MNUserData.instance._challengeInfo.mode == 1)
            _stageTitle.text = titleMsg + string.Format("[{0}]", MNSpecData.instance.GetText("challenge_004"));
        else if (MNUserData.instance._challengeInfo.mode == 2)
            _stageTitle.text = titleMsg + string.Format("[{0}]", MNSpecData.instance.GetText("challenge_005"));
        else if (MNUserData.instance._challengeInfo.mode == 3)
            _stageTitle.text = titleMsg + string.Format("[{0}]", MNSpecData.instance.GetText("challenge_006"));
        else if (MNUserData.instance._challengeInfo.mode == 4)
            _stageTitle.text = titleMsg + string.Format("[{0}]", MNSpecData.instance.GetText("challenge_007"));

        var isEndChallenge = false;
        StartChallengeBattleTimer();

        // The challenge counts as ended only on round 10 when the tenth round entry has clear ==
        // 2.
        if (currentRound == MAX_ROUND && MNUserData.instance._challengeRoundList[9].clear == 2)
            isEndChallenge = true;

        // The first matching branch wins. Even rounds go to card selection unless the challenge
        // has ended. Round 1 with an empty deck goes to hero selection, and fewer than 6 cards
        // goes to card selection. If heart is 0, the result request is sent. Otherwise the view is
        // ready to battle. For example, round 3 with 6 cards and heart 2 ends up in ReadyToBattle.
        if (nextRound % 2 == 0 && !isEndChallenge)
            UpdateState(State.CardDeckSetting);
        else if (nextRound == 1 && MNUserData.instance._challengeMyCardDeckList.Count == 0)
            UpdateState(State.HeroDeckSetting);
        else if (MNUserData.instance._challengeMyCardDeckList.Count < 6)
            UpdateState(State.CardDeckSetting);
        else if (MNUserData.instance._challengeInfo.heart == 0)
        {
            MNNetwork.instance.Protocol_challenge_result_Req(CvsChallenge.instance.OpenResultPopup);
            MNNetwork.instance.SendFirstPacketInProtocolQueue();
        }
        else if (nextRound != 1 || nextRound != MAX_ROUND)
        {
            UpdateState(State.ReadyToBattle);
            // On a normal round that is not a restart, the deck is saved first and the shop opens
            // in the save callback. Otherwise the shop opens at once.
            if (isEndChallenge == false && CvsChallenge.instance.IsReStarted == false)
            {
                CardListSaveRequest(() =>
                {
                    OpenGoblinShop(isEndChallenge);
                });
            }
            else
            {
                OpenGoblinShop(isEndChallenge);
            }

        }
    }

    public void OpenGoblinShop(bool isEndChallenge)
    {
        // When shop data exist, touches are blocked for 1 s before the shop popup shows.
        if (MNSpecData.instance._challengeGShopDataList.Count > 0)
        {
            Debug.LogWarning("===== 고블린 상점 팝업 노출");
            CvsTopBar.instance.TurnOnTouchBlocker();
            Util.CallFuncAfterTime(1f, () =>
            {
                CvsTopBar.instance.TurnOffTouchBlocker();
                MNUI.instance.OnActiveCanvas(eCanavs.PopupChallengeGoblinShop, true);
            });
        }
        // The callback is registered even when the shop list is empty. It requests the result only
        // when the challenge has ended.
        CvsChallenge.instance.SetGoblinShopCallFunc(() =>
        {
            if (isEndChallenge)
            {
                Debug.LogWarning("===== 챌린지결과");
                MNNetwork.instance.Protocol_challenge_result_Req(CvsChallenge.instance.OpenResultPopup);
                MNNetwork.instance.SendFirstPacketInProtocolQueue();
            }
        });
    }

    public void SetButtonState(bool enable)
    {
        _giveupButton.interactable = enable;
        _enterBattleButton.interactable = enable;
        // Both buttons need a BtnScale component. Interactability, the scale effect and the sprite
        // all follow the same flag.
        _giveupButton.GetComponent<BtnScale>().enabled = enable;
        _enterBattleButton.GetComponent<BtnScale>().enabled = enable;

        if (enable)
        {
            _giveupButton.image.sprite = ResourceLoader.LoadSprite(SpriteName.img_btn_red);
            _enterBattleButton.image.sprite = ResourceLoader.LoadSprite(SpriteName.img_btn_green);
        }
        else
        {
            _giveupButton.image.sprite = ResourceLoader.LoadSprite(SpriteName.img_btn_disable);
            _enterBattleButton.image.sprite = ResourceLoader.LoadSprite(SpriteName.img_btn_disable);
        }
    }

    public void ResetRoundSetting()
    {
        _userDeckView.ResetDeck();
    }

    private void UpdateState(State state)
    {
        // Unknown values only log an error and leave the views as they were.
        _currenteState = state;

        switch (_currenteState)
        {
            case State.HeroDeckSetting:
                ChangeViewHeroDeckSetting();
                break;
            case State.CardDeckSetting:
                ChangeViewCardDeckSetting();
                break;
            case State.ReadyToBattle:
                ChangeViewReadyForBattle();
                break;
            default:
                Debug.LogError("Unknown challenge stage setting state.");
                break;
        }
    }

    private void ChangeViewHeroDeckSetting()
    {
        _commonButtons.SetActive(false);
        // This differs from the card-selection view only in the selection mode. Both hide the
        // round panel and disable the buttons.
        _deckSelectionView.SetHeroSelectionMode();
        _deckSelectionView.RefreshCard(false, false);
        _deckSelectionView.gameObject.SetActive(true);
        _roundInfoView.gameObject.SetActive(false);
        SetButtonState(false);
    }

    private void ChangeViewCardDeckSetting()
    {
        _commonButtons.SetActive(false);
        _deckSelectionView.SetCardSelectionMode();
        _deckSelectionView.RefreshCard(false, false);
        _deckSelectionView.gameObject.SetActive(true);
        _roundInfoView.gameObject.SetActive(false);
        SetButtonState(false);
    }

    private void ChangeViewReadyForBattle()
    {
        // The stage index is mode × 10000 + round × 100 + 1..3. For example, mode 2 on round 5
        // gives dummies 20501, 20502 and 20503.
        int curStage = MNUserData.instance._challengeInfo.round_next;
        int stageIdx = (int)MNUserData.instance._challSelectedMode * 10000;
        stageIdx += curStage * 100;

        MNUserData.instance._selectStageDummyList.Clear();
        MNUserData.instance._selectStageDummyList.Add(stageIdx + 1);
        MNUserData.instance._selectStageDummyList.Add(stageIdx + 2);
        MNUserData.instance._selectStageDummyList.Add(stageIdx + 3);

        // Random.Range with int bounds excludes the maximum, so this adds 1, 2 or 3 and picks one
        // of the three dummy stages.
        stageIdx += UnityEngine.Random.Range(1, 4);
        MNUserData.instance.SetChallengeStageIdx(stageIdx);

        _commonButtons.SetActive(true);
        // The buttons are disabled only on round 10 when the tenth round entry has clear == 2.
        if (curStage != MAX_ROUND || MNUserData.instance._challengeRoundList[9].clear != 2)
            SetButtonState(true);
        else
            SetButtonState(false);

        _roundInfoView.gameObject.SetActive(true);
        _roundInfoView.RefreshRoundInfo();
        _deckSelectionView.gameObject.SetActive(false);


        // Card 0 becomes the general, and its spec's SkIdx2 becomes the deck skill. The remaining
        // cards fill slotList in order, so 6 cards give 5 slots. The list must not be empty here.
        var general_idx = MNUserData.instance._challengeMyCardDeckList[0].card_idx;
        MNUserData.instance._challengeMyDeckData.deck_idx = 0;
        MNUserData.instance._challengeMyDeckData.general_idx = general_idx;
        var cardSpec = MNSpecData.instance.GetCardData(general_idx);
        MNUserData.instance._challengeMyDeckData.skill_idx = cardSpec.SkIdx2;
        MNUserData.instance._challengeMyDeckData.slotList.Clear();

        for (var i = 1; i < MNUserData.instance._challengeMyCardDeckList.Count; i++)
        {
            var card_idx = MNUserData.instance._challengeMyCardDeckList[i].card_idx;
            MNUserData.instance._challengeMyDeckData.slotList.Add(card_idx);
        }
    }

    private void OnUseDeckCard(UIDeckCard selectedCard)
    {
        // A full deck turns the chosen card into a swap; otherwise the card is added to the next
        // slot.
        if (_userDeckView.IsFullSocket())
            _userDeckView.SwapCard(selectedCard, OnFinishSwapCard);
        else
            _userDeckView.UseCard(selectedCard, OnFinishUseCard);
    }

    private void OnUseBoostCard(int boostLevel, int targetCount, ChallengeBoostCard boostCard)
    {
        // A targetCount of 100 selects the boost-all path; any other value boosts a single card.
        if (targetCount != 100)
            _userDeckView.BoostLevelCard(boostLevel, targetCount, boostCard, OnFinishBoostCard);
        else 
            _userDeckView.BoostLevelCardAll(boostLevel, targetCount, boostCard, OnFinishBoostCardAll);
    }

    private void OnFinishUseCard(int slotIndex, UserCardData usedCard)
    {
        // The card is appended only when slotIndex is at or past the current count, so the list
        // grows in slot order. Otherwise only an error is logged, and the save below still runs.
        if (MNUserData.instance._challengeMyCardDeckList.Count <= slotIndex)
            MNUserData.instance._challengeMyCardDeckList.Add(usedCard);
        else
            Debug.LogError("(OnFinishUseCard) Invalid slot index = " + slotIndex);

        int currentRound = MNUserData.instance._challengeInfo.round;
        // round is 1-based, so round 3 reads index 2. That entry is passed by ref with the card
        // list to Util.UserCardDataToSpecChallengeRound.
        SpecChallengeRound specChallengeRound = MNUserData.instance._challengeRoundList[currentRound - 1];
        Util.UserCardDataToSpecChallengeRound(MNUserData.instance._challengeMyCardDeckList, ref specChallengeRound);

        // The save runs with StartTimer as its callback. The state change below happens right
        // away, without waiting for the reply.
        CardListSaveRequest(StartTimer);

        if (_userDeckView.IsFullSocket())
            UpdateState(State.ReadyToBattle);
        else
            UpdateState(State.CardDeckSetting);
    }

    private void OnFinishSwapCard(int slotIndex, UserCardData oldCard, UserCardData newCard)
    {
        int count = MNUserData.instance._challengeMyCardDeckList.Count;
        for (int i = 0; i < count; i++)
        {
            // Only the first card with a matching card_idx is replaced. If none matches, the list
            // stays as it was.
            if (MNUserData.instance._challengeMyCardDeckList[i].card_idx == oldCard.card_idx)
            {
                MNUserData.instance._challengeMyCardDeckList[i] = newCard;
                break;
            }
        }

        int currentRound = MNUserData.instance._challengeInfo.round;
        SpecChallengeRound specChallengeRound = MNUserData.instance._challengeRoundList[currentRound - 1];
        Util.UserCardDataToSpecChallengeRound(MNUserData.instance._challengeMyCardDeckList, ref specChallengeRound);

        CardListSaveRequest(StartTimer);

        if (_userDeckView.IsFullSocket())
            UpdateState(State.ReadyToBattle);
    }

    private void OnFinishBoostCard(int slotIndex, int boostLevel, UserCardData targatCard)
    {
        int count = MNUserData.instance._challengeMyCardDeckList.Count;
        for (int i = 0; i < count; i++)
        {
            if (MNUserData.instance._challengeMyCardDeckList[i].card_idx == targatCard.card_idx)
            {
                // Only the first matching card gains the levels. RefreshCard afterwards makes the
                // deck view show them.
                MNUserData.instance._challengeMyCardDeckList[i].level += boostLevel;
                break;
            }
        }

        _userDeckView.RefreshCard();

        int currentRound = MNUserData.instance._challengeInfo.round;
        SpecChallengeRound specChallengeRound = MNUserData.instance._challengeRoundList[currentRound - 1];
        Util.UserCardDataToSpecChallengeRound(MNUserData.instance._challengeMyCardDeckList, ref specChallengeRound);

        CardListSaveRequest(StartTimer);

        if (_userDeckView.IsFullSocket())
            UpdateState(State.ReadyToBattle);
    }

    private void OnFinishBoostCardAll(int boostLevel)
    {
        for (int i =0; i < MNUserData.instance._challengeMyCardDeckList.Count; i++)
            MNUserData.instance._challengeMyCardDeckList[i].level += boostLevel;

        _userDeckView.RefreshCard();

        int currentRound = MNUserData.instance._challengeInfo.round;
        SpecChallengeRound specChallengeRound = MNUserData.instance._challengeRoundList[currentRound - 1];
        Util.UserCardDataToSpecChallengeRound(MNUserData.instance._challengeMyCardDeckList, ref specChallengeRound);

        // With a null callback, StartTimer does not run after a boost-all save.
        CardListSaveRequest(null);

        if (_userDeckView.IsFullSocket())
            UpdateState(State.ReadyToBattle);
    }

    private void CardListSaveRequest(System.Action onCallback)
    {
        int currentRound = MNUserData.instance._challengeInfo.round_next;
        int cardCount = MNUserData.instance._challengeMyCardDeckList.Count;
        // heart is the card count on round 1 and 1 on later rounds. For example, round 1 with 4
        // cards sends 4, and round 3 sends 1.
        int heart = currentRound == 1 ? cardCount : 1;

        // A fresh round record is built from the card list, tagged with round_next rather than
        // round.
        var challengeRoundData = new SpecChallengeRound();
        challengeRoundData.round = (byte)currentRound;
        Util.UserCardDataToSpecChallengeRound(MNUserData.instance._challengeMyCardDeckList, ref challengeRoundData);

        var battlecardData = MNSpecData.instance.GetCardData(challengeRoundData.general_idx);
        // The skill comes from the general's SkIdx2 and is set only when that card's data is
        // found.
        if (battlecardData != null)
            challengeRoundData.skill_idx = (short)battlecardData.SkIdx2;
        MNNetwork.instance.Protocol_challenge_set_deck_Req(challengeRoundData, heart, onCallback);
        MNNetwork.instance.SendFirstPacketInProtocolQueue();
    }

    private void StartTimer()
    {
        int currentRound = MNUserData.instance._challengeInfo.round_next;
        int cardCount = MNUserData.instance._challengeMyCardDeckList.Count;
        int heart = currentRound == 1 ? cardCount : 1;

        // 챌린지 시작
        if (currentRound == 1 && heart == 6)
        {
            // The two-day timer starts only on round 1 with six cards. It is given the difference
            // between requiredTimeForTwoDay and the remaining expire time.
            int leftSec = MNTimeControl.instance.requiredTimeForTwoDay - MNUserData.instance._challengeExpire_time;
            MNTimeControl.instance.StartTimeData(TimeType.TwoDay, leftSec);
        }

        EffectRemainTimeText();
    }

    private bool HasBoostCard()
    {
        int count = MNUserData.instance._challengeMyCardDeckList.Count;
        for (int i = 0; i < count; i++)
        {
            int cardIdx = MNUserData.instance._challengeMyCardDeckList[i].card_idx;
            if (cardIdx == 47 || cardIdx == 48 || cardIdx == 49 ||
                cardIdx == 50 || cardIdx == 51 || cardIdx == 52)
                return true;
        }
        return false;
    }

    private void EffectRemainTimeText()
    {
        // Color, scale and running tweens are reset first, so repeated calls never stack pulse
        // loops.
        _remainTime.color = Color.white;
        _remainTime.transform.localScale = new Vector3(1f, 1f, 1f);
        _remainTime.transform.DOKill();

        // The pulse starts only after the challenge has begun and when the expire time is 1800 or
        // less. Update never calls this method, so the pulse appears only on timer start or a deck
        // save.
        if (0 < MNUserData.instance._challengeInfo.start_time && 1800 >= MNUserData.instance._challengeExpire_time)
        {
            _remainTime.color = new Color32(255, 75, 50, 255);
            // The label scales between 1 and 1.2 in 1 s legs, with no end to the loop.
            _remainTime.transform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 1f)
                .SetLoops(-1, LoopType.Yoyo)
                .SetEase(Ease.InBounce);
        }
    }
}
