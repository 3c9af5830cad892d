/*
 * Runs a scripted first-run tutorial. Game code calls LoadTutorial or one of the First*, Deck* and
 * Daily* entry points, and each step shows a dialogue, a tooltip, a looping finger animation and
 * dark panels that leave a hole over the control the player should touch. Steps chain in three
 * ways: through callbacks passed to the dialogue system, through coroutines that wait a fixed or
 * configured time, and through mouse clicks checked in Update. MNUserData.tutorial_step decides
 * which entry points act, and some steps write it back and send it through MNNetwork. Shared bool
 * flags make several steps run once per cycle, and some steps pause the game through
 * Time.timeScale while a dialogue or hint is up.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;

public class TutorialManager : MonoBehaviour
{
    /// <summary>
    /// Dialogue component on the scenario canvas. ActiveDialogue fetches and initialises it once,
    /// then keeps reusing it.
    /// </summary>
    DialogueManager dial;
    public GameObject _touchPrefab;
    /// <summary>
    /// The one finger object made from _touchPrefab. The first OnFingerGuide creates it and every
    /// later guide reuses it. _touchAim is its Animator.
    /// </summary>
    GameObject touchCreatePrefab;
    Animator _touchAim;
    public GameObject _uiToolTip;
    /// <summary>
    /// The one tooltip made from _uiToolTip on first use. Later calls move it between parents
    /// instead of creating another.
    /// </summary>
    GameObject uiToolTipCreatePrefab;

    /// <summary>
    /// Set by CheckToturialUser while tutorial_step is at most 6. The equip and daily steps do
    /// nothing unless it is true, and EndDailyTuto clears it.
    /// </summary>
    public static bool IsTutorialOn = false;

    /// <summary>
    /// Points at the first TutorialManager whose Start runs. Later instances leave it unchanged.
    /// </summary>
    public static TutorialManager instance;
    /// <summary>
    /// Highest detail value LoadTutorial has received for step 1.
    /// </summary>
    public int count;

    /// <summary>
    /// Tutorial canvas returned by MNUI. A non-null value means init has already run.
    /// </summary>
    CanvasR popup;

    public CvsTutorialTest Tuto;

    /// <summary>
    /// Once-only guard for Step_1_3. Step_1 resets it.
    /// </summary>
    public bool IsDrageOk;
    /// <summary>
    /// Once-only guard for Step_2. Step_1 resets it.
    /// </summary>
    bool IsSummonOn;
    /// <summary>
    /// Set by Step_2_2 when the merge phase starts and reset by Step_1.
    /// </summary>
    public bool IsDragOn;
    /// <summary>
    /// Flag shared by two paths. IsCheckMerge reports the first merge only while it is false, and
    /// Step_4_2 uses it to play dialogue 5 once. Step_1 and Step_4 reset it.
    /// </summary>
    bool IsCheckMergeOn;
    /// <summary>
    /// Lets Step_3 play dialogue 3 only on its first call.
    /// </summary>
    bool IsDialogueOn;
    /// <summary>
    /// True while the chest overlay from Step_4_1 is waiting. Either a click seen in Update or the
    /// 1.5 s timer then runs Step_4_2.
    /// </summary>
    bool IsOverlayOn;
    [HideInInspector]
    public bool IsDeckTutoCheck;
    /// <summary>
    /// True from FirstDeckInfo until OnDeckDial.
    /// </summary>
    public bool IsDeckTutorlalDeckBtnOn;
    private void Start()
    {
        // init runs for every instance, so even an instance that does not become instance
        // activates the tutorial canvas.
        if (instance == null)
        {
            instance = this;
        }
        init();
    }
    public void CheckToturialUser()
    {
        // Steps 1 through 6 count as tutorial in progress; any higher stored step means it is
        // finished.
        if (MNUserData.instance.tutorial_step <= 6)
        {
            IsTutorialOn = true;
        }
        else
        {
            IsTutorialOn = false;
        }
    }
    public void ActiveDialogue()
    {
        // The scenario canvas is activated on every call, but the DialogueManager is fetched and
        // initialised only the first time.
        CanvasR cvs = MNUI.instance.OnActiveCanvas(eCanavs.CvsSynario);
        if (dial == null)
        {
            dial = cvs.GetComponent<DialogueManager>();
            dial.init();
        }
    }
    public void GetDialogue(int idx, callback cal, float count = 0)
    {
        ActiveDialogue();
        // Callers pass the next tutorial step as cal, so the chain of steps continues through the
        // dialogue system.
        dial.Get_Synario_data(idx, cal, count);
    }
    public void OnPause(int num)
    {
        // A value of 0 freezes scaled time and 1 restores normal speed. The finger sequence
        // ignores the time scale, so it keeps moving while the game is paused.
        Time.timeScale = num;
    }
    public void OnToolTip(Transform parents, string txt)
    {
        if (uiToolTipCreatePrefab == null)
        {
            uiToolTipCreatePrefab = GameObject.Instantiate(_uiToolTip);
        }
        // SetParent keeps the world transform by default, so local position and scale are reset
        // afterwards: the tooltip sits 100 units above the parent's origin at unit scale.
        uiToolTipCreatePrefab.transform.SetParent(parents);
        uiToolTipCreatePrefab.transform.localPosition = new Vector3(0, 100, 0);
        uiToolTipCreatePrefab.transform.localScale = new Vector3(1, 1, 1);
        uiToolTipCreatePrefab.GetComponent<UITutorialAlert>().TxtDescription.text = txt;
        uiToolTipCreatePrefab.gameObject.SetActive(true);
    }
    public void OnFingerGuide(Transform parents, Vector3 startPos, Vector3 endPos, float duration)
    {
        // Killing by id stops the previous guide's loop, so only one sequence drives the shared
        // finger object.
        DOTween.Kill("ArrowMove");
        if (touchCreatePrefab == null)
        {
            touchCreatePrefab = GameObject.Instantiate(_touchPrefab);
            _touchAim = touchCreatePrefab.GetComponent<Animator>();
        }

        touchCreatePrefab.transform.SetParent(parents);
        touchCreatePrefab.transform.localPosition = startPos;
        touchCreatePrefab.transform.localScale = new Vector3(1, 1, 1);
        touchCreatePrefab.SetActive(true);

        // Each loop plays the press animation, waits 0.25 s, slides from startPos to endPos over 1
        // s, plays the release animation, then waits duration. LoopType.Restart sends it back to
        // startPos, so equal start and end give a tap in place. The -1 loops forever, and
        // SetUpdate(true) keeps it running while OnPause(0) holds.
        Sequence _effSequence;
        _effSequence = DOTween.Sequence().SetId("ArrowMove")
            .AppendCallback(() =>
            {
                SetTouchAnim("tutorial_touch_Down");
            })
            .AppendInterval(0.25f)
            .Append(touchCreatePrefab.transform.DOLocalMove(endPos, 1.0f))
            .AppendCallback(() =>
            {
                SetTouchAnim("tutorial_touch_Up");
            })
            .AppendInterval(duration)
            .SetLoops(-1, LoopType.Restart)
            .SetUpdate(true);
    }
    public void EndFingerGuide()
    {
        // Only hides the finger. Its sequence keeps looping until the next OnFingerGuide kills it,
        // and the check in SetTouchAnim stops the loop's callbacks from playing animations on the
        // hidden object.
        if (touchCreatePrefab != null)
        {
            touchCreatePrefab.SetActive(false);
        }
    }
    public void EndToolTip()
    {
        if (uiToolTipCreatePrefab != null)
            uiToolTipCreatePrefab.SetActive(false);
    }

    /// <summary>
    /// Called from the sequence callbacks, so it relies on OnFingerGuide having created the finger
    /// and its Animator.
    /// </summary>
    public void SetTouchAnim(string aniname)
    {
        if (touchCreatePrefab.activeInHierarchy)
        {
            _touchAim.Play(aniname);
        }
    }
    public void OnFocusing(int idx)
    {
    }
    public void LoadTutorial(int step, int detail)
    {
        Debug.Log("step : " + MNUserData.instance.tutorial_step);
        // Ignores any request whose step differs from the stored tutorial_step.
        if (step != MNUserData.instance.tutorial_step)
            return;

        // Each step also needs a particular last_stage: step 1 needs 0, step 2 needs 1, and steps
        // 3 and 4 need 2. detail then picks the sub-step. For example, LoadTutorial(1, 3) with
        // tutorial_step 1 and last_stage 0 runs Step_2. A detail with no matching branch does
        // nothing.
        switch (step)
        {
            case 1:
                if (MNUserData.instance.tutorial_step == 1 && MNUserData.instance.last_stage == 0)
                {
                    // count only ever rises. After details 0, 3 and 1 arrive it holds 3.
                    if (count <= detail)
                    {
                        count = detail;
                    }
                    if (detail == 0)
                    {
                        Step_0();
                    }
                    else if (detail == 1)
                    {
                        Step_1();
                    }
                    else if (detail == 2)
                    {
                        Step_1_3();
                    }
                    else if (detail == 3)
                    {
                        Step_2();
                    }
                    else if (detail == 4)
                    {
                        Step_2_2();
                    }
                    else if (detail == 5)
                    {
                        Step_2_4();
                    }

                }
                break;
            case 2:
                if (MNUserData.instance.tutorial_step == 2 && MNUserData.instance.last_stage == 1)
                {
                    if (detail == 1)
                        Step_3();
                    else if (detail == 2)
                        step_3_2();
                }
                break;
            case 3:
                if (MNUserData.instance.tutorial_step == 3 && MNUserData.instance.last_stage == 2)
                {
                    if (detail == 1)
                        Step_4();
                }
                break;
            case 4:
                if (MNUserData.instance.tutorial_step == 4 && MNUserData.instance.last_stage == 2)
                {
                    if (detail == 1)
                        Step_4_3();
                    else if (detail == 2)
                        Step_4_4();
                }
                break;
        }
    }

    public void init()
    {
        if (popup == null)
        {
            // Every step reads Tuto, so this lookup must happen before any step runs. Start and
            // Step_0 both make sure it has.
            popup = MNUI.instance.OnActiveCanvas(eCanavs.CvsTutorial);
            Tuto = popup.GetComponent<CvsTutorialTest>();
        }
    }

    public void Step_0()
    {
        init();
        Tuto.BlockImg.SetActive(true);
    }

    public void Step_1()
    {
        IsCheckMergeOn = false;
        IsDrageOk = false;
        IsSummonOn = false;
        IsDragOn = false;
        // The game is frozen before dialogue 1, whose callback Step_1_2 shows the first drag hint.
        // Step_1_3 later resumes time.
        OnPause(0);
        GetDialogue(1, Step_1_2);
        MNAppEvent.instance.FirstTimeUserExperiece_SendEvent("02-1. Tutorial: 1-1 Start", 1);
    }
    public void Step_1_2()
    {
        Tuto.BlockImg.SetActive(false);
        // Adding the card slot's local x and y to the first card's local position gives the card's
        // position in the slot's parent space. The finger then drags from there to 200 units
        // above.
        Vector3 pos = CvsBattle.instance._cardListRT[0].transform.localPosition + new Vector3(CvsBattle.instance._tsCardSlot.transform.localPosition.x, CvsBattle.instance._tsCardSlot.transform.localPosition.y);
        Debug.Log(pos + new Vector3(0, 1, 0));
        OnToolTip(Tuto.gameObject.transform, MNSpecData.instance.GetText(1565));
        OnFingerGuide(Tuto.pos, pos, pos + new Vector3(0, 200, 0), 1.0f);
        OverlayOn(1);
    }

    /// <summary>
    /// Copies the card slot's position and size onto InGameOverlay, then narrows it and shifts it
    /// right by amounts based on num card widths. With a slot 600 wide, cards 120 wide and num 2:
    /// num_w is 240, the width becomes 600 - 240 + 7 = 367, and x moves by 120 - 7 = 113.
    /// </summary>
    public void OverlayOn(int num)
    {
        Tuto.InGameOverlay.transform.localPosition = CvsBattle.instance._tsCardSlot.transform.localPosition;
        Tuto.InGameOverlay.GetComponent<RectTransform>().sizeDelta = CvsBattle.instance._tsCardSlot.GetComponent<RectTransform>().sizeDelta;
        float num_w = CvsBattle.instance._cardListRT[0].GetComponent<RectTransform>().sizeDelta.x * num;
        Tuto.InGameOverlay.GetComponent<RectTransform>().sizeDelta = new Vector2(Tuto.InGameOverlay.GetComponent<RectTransform>().sizeDelta.x - (num_w) + 3.5f*num, Tuto.InGameOverlay.GetComponent<RectTransform>().sizeDelta.y);
        Tuto.InGameOverlay.transform.localPosition = new Vector2(Tuto.InGameOverlay.transform.localPosition.x + (num_w*0.5f) - 3.5f * num, Tuto.InGameOverlay.transform.localPosition.y);
        Tuto.InGameOverlay.SetActive(true);
    }

    public void OverlayOff(int idx)
    {
        Tuto.InGameOverlay.SetActive(false);
    }
    public void Step_1_3()
    {
        // Runs once per Step_1 cycle. It clears the hint, blocks input, resumes time and calls
        // MNBattle.DrawTutoAi.
        if (IsDrageOk == false)
        {
            OverlayOff(0);
            Tuto.BlockImg.SetActive(true);
            EndFingerGuide();
            EndToolTip();
            OnPause(1);
            IsDrageOk = true;
            MNBattle.instance.DrawTutoAi();
            MNAppEvent.instance.FirstTimeUserExperiece_SendEvent("02-2. Tutorial: 1-1 Summon", 2);
        }
    }
    public void Step_2()
    {

        // Once-only: it pauses the game and plays dialogue 2, whose callback Step_2_1 shows the
        // merge drag.
        if (IsSummonOn == false)
        {
            Tuto.BlockImg.SetActive(false);
            OnPause(0);
            GetDialogue(2, Step_2_1);
            IsSummonOn = true;
        }
    }

    public void Step_2_1()
    {
        OverlayOn(2);
        OnToolTip(Tuto.gameObject.transform, MNSpecData.instance.GetText(1566));
        Vector3 pos = CvsBattle.instance._cardListRT[0].transform.localPosition + new Vector3(CvsBattle.instance._tsCardSlot.transform.localPosition.x, CvsBattle.instance._tsCardSlot.transform.localPosition.y);
        Vector3 pos2 = CvsBattle.instance._cardListRT[1].transform.localPosition + new Vector3(CvsBattle.instance._tsCardSlot.transform.localPosition.x, CvsBattle.instance._tsCardSlot.transform.localPosition.y);
        // The finger slides from the first card to the second, and the overlay leaves two cards
        // uncovered.
        OnFingerGuide(Tuto.pos, pos, pos2, 1.0f);
    }

    public void Step_2_2()
    {
        OverlayOn(1);
        Tuto.BlockImg.SetActive(true);

        EndFingerGuide();
        EndToolTip();
        OnPause(1);

        // The coroutine starts after OnPause(1). WaitForSeconds counts scaled time, so it would
        // never finish at a time scale of 0.
        StartCoroutine(Step_2_3());
        IsDragOn = true;
    }

    /// <summary>
    /// Acts only in stage idx 1. It returns true the first time the first card reaches star 2, then
    /// false until Step_1 or Step_4 clears IsCheckMergeOn.
    /// </summary>
    public bool IsCheckMerge()
    {
        if (MNBattle.instance._stageData.specStageData.idx == 1 && instance != null)
        {
            if (IsCheckMergeOn == false)
            {
                if (CvsBattle.instance._cardListRT[0].GetComponent<UICard>()._cardData._star == 2)
                {
                    IsCheckMergeOn = true;
                    return true;
                }
            }
        }
        return false;
    }
    public IEnumerator Step_2_3()
    {
        
        // The MergeDelay2 option must parse as a whole number of seconds. Otherwise Int32.Parse
        // throws and the merge hint never appears.
        yield return new WaitForSeconds(Int32.Parse(MNSpecData.instance.GetOption(eOptionType.MergeDelay2).option_value));
        Tuto.BlockImg.SetActive(false);
        OnToolTip(Tuto.gameObject.transform, MNSpecData.instance.GetText(1567));
        Vector3 pos = CvsBattle.instance._cardListRT[0].transform.localPosition + new Vector3(CvsBattle.instance._tsCardSlot.transform.localPosition.x, CvsBattle.instance._tsCardSlot.transform.localPosition.y);

        OnFingerGuide(Tuto.pos, pos, pos + new Vector3(0, 200, 0), 1.0f);


        MNAppEvent.instance.FirstTimeUserExperiece_SendEvent("02-3. Tutorial: 1-1 Merge", 3);
    }
    public void Step_2_4()
    {
        // Closes every step-1 hint and overlay and releases the input block.
        OverlayOff(0);
        Tuto.BlockImg.SetActive(false);
        EndFingerGuide();
        EndToolTip();
    }

    public void ClaarStep_1()
    {
        // Marks step 1 done locally, queues the server update and sends the first queued packet.
        MNUserData.instance.tutorial_step = 2;
        MNNetwork.instance.Protocol_New_game_set_tutorial_Req(MNUserData.instance.tutorial_step,null);

        MNNetwork.instance.SendFirstPacketInProtocolQueue();
        MNAppEvent.instance.FirstTimeUserExperiece_SendEvent("03. Stage 1-1 Cleared", 4);
    }
    public void Step_3()
    {
        Tuto.BlockImg.SetActive(false);
        EndFingerGuide();
        // The first call plays dialogue 3 and continues in Step_3_1. Later calls go straight to
        // Step_3_1.
        if (IsDialogueOn == false)
        {
            GetDialogue(3,Step_3_1);
            IsDialogueOn = true;
            MNAppEvent.instance.FirstTimeUserExperiece_SendEvent("03-1. Tutorial: 2-1 Start", 5);
        }
        else
            Step_3_1();
    }

    public void Step_3_1()
    {
        Tuto.BlockImg.SetActive(false);
        // Frames the level ball at index 1 with a hole centred 40 units below it. The upper and
        // lower panels use a point 35 units lower still.
        Vector3 pos = CvsStageInfo.instance._cellLevelBallList[1].transform.localPosition + new Vector3(0, -40, 0);
        Tuto.ArrowOverlay.SetActive(true);
        RaLOverlaySize(Tuto.OverlayArrowSize[0].transform, pos, new Vector2(138, 172), 8, 1);
        RaLOverlaySize(Tuto.OverlayArrowSize[1].transform, pos, new Vector2(138, 172), 8, -1);
        UaDOverlaySize(Tuto.OverlayArrowSize[2].transform, pos + new Vector3(0, -35, 0), new Vector2(138, 172), 8, 1);
        UaDOverlaySize(Tuto.OverlayArrowSize[3].transform, pos + new Vector3(0, -35, 0), new Vector2(138, 172), 8, -1);

        OnFingerGuide(Tuto.pos, pos, pos, 0.7f);
    }
    public void step_3_2()
    {
        // Battle button position: its local position plus the stage info panel's x and z, with y
        // taken from _tsStageMoveEndPos rather than from the panel.
        Vector3 pos = CvsStageInfo.instance._btnBattle.transform.localPosition + new Vector3(CvsStageInfo.instance._goStageInfo.transform.localPosition.x, CvsStageInfo.instance._tsStageMoveEndPos.localPosition.y, CvsStageInfo.instance._goStageInfo.transform.localPosition.z);

        RaLOverlaySize(Tuto.OverlayArrowSize[0].transform, pos, new Vector2(211, 165), 8, 1);
        RaLOverlaySize(Tuto.OverlayArrowSize[1].transform, pos, new Vector2(211, 165), 8, -1);
        UaDOverlaySize(Tuto.OverlayArrowSize[2].transform, pos, new Vector2(211, 165), 8, 1);
        UaDOverlaySize(Tuto.OverlayArrowSize[3].transform, pos, new Vector2(211, 165), 8, -1);

        OnFingerGuide(Tuto.pos, pos, pos, 0.7f);

        MNAppEvent.instance.FirstTimeUserExperiece_SendEvent("03-2. Tutorial: 2-1 Finished", 6);

    }
    public void Step_4()
    {
        Tuto.BlockImg.SetActive(false);
        // Cleared so that Step_4_2 can play dialogue 5.
        IsCheckMergeOn = false;
        EndFingerGuide();
        GetDialogue(4, Step_4_1);
        MNAppEvent.instance.FirstTimeUserExperiece_SendEvent("04-1. Tutorial: 3-1 Start", 8);

    }

    public void Step_4_1()
    {
        Tuto.ArrowOverlay.SetActive(true);
        // Arms both the click path in Update and the StartStep_4_2 timer; whichever comes first
        // moves on.
        IsOverlayOn = true;
        Vector3 pos = CvsBottomChest.instance._originalChestRootLocalPos + new Vector3(-270, 14);

        RaLOverlaySize(Tuto.OverlayArrowSize[0].transform, pos, new Vector2(458, 192), 8, 1);
        RaLOverlaySize(Tuto.OverlayArrowSize[1].transform, pos, new Vector2(458, 192), 8, -1);
        UaDOverlaySize(Tuto.OverlayArrowSize[2].transform, pos, new Vector2(458, 192), 8, 1);
        UaDOverlaySize(Tuto.OverlayArrowSize[3].transform, pos, new Vector2(458, 192), 8, -1);
        // Raises the stored step to 4 and sends it. This also enables Update's click path, which
        // requires step 4.
        MNUserData.instance.tutorial_step = 4;
        MNNetwork.instance.Protocol_New_game_set_tutorial_Req(MNUserData.instance.tutorial_step,null);
        MNNetwork.instance.SendFirstPacketInProtocolQueue();
        StartCoroutine(StartStep_4_2());
        MNAppEvent.instance.FirstTimeUserExperiece_SendEvent("04-2. Tutorial: 3-1 Finished", 9);
    }

    IEnumerator StartStep_4_2()
    {
        yield return new WaitForSeconds(1.5f);
        // Continues after 1.5 s unless a click has already run Step_4_2 and cleared IsOverlayOn.
        if (IsOverlayOn == true)
        {
            Step_4_2();
        }
    }

    public void Step_4_2()
    {
        Tuto.BlockImg.SetActive(false);
            // Dialogue 5 plays only while the chest overlay is still shown and IsCheckMergeOn is
            // false. Otherwise the code goes straight to Step_4_3.
            if(Tuto.ArrowOverlay.activeSelf== true && IsCheckMergeOn == false)
            {
                Tuto.ArrowOverlay.SetActive(false);
                GetDialogue(5, Step_4_3);
                IsOverlayOn = false;
                IsCheckMergeOn = true;
            MNAppEvent.instance.FirstTimeUserExperiece_SendEvent("04-3. Tutorial: 3-2 Start", 10);
            }
            else
                Step_4_3();
    }

    public void Step_4_3()
    {
        Tuto.BlockImg.SetActive(false);
        // Same framing as Step_3_1, applied to the level ball at index 2.
        Vector3 pos = CvsStageInfo.instance._cellLevelBallList[2].transform.localPosition + new Vector3(0, -40, 0);
        Tuto.ArrowOverlay.SetActive(true);
        RaLOverlaySize(Tuto.OverlayArrowSize[0].transform, pos, new Vector2(138, 172), 8, 1);
        RaLOverlaySize(Tuto.OverlayArrowSize[1].transform, pos, new Vector2(138, 172), 8, -1);
        UaDOverlaySize(Tuto.OverlayArrowSize[2].transform, pos + new Vector3(0, -35, 0), new Vector2(138, 172), 8, 1);
        UaDOverlaySize(Tuto.OverlayArrowSize[3].transform, pos + new Vector3(0, -35, 0), new Vector2(138, 172), 8, -1);

        OnFingerGuide(Tuto.pos, pos, pos, 0.7f);
    }

    public void Step_4_4()
    {
        // Same battle-button framing as step_3_2.
        Vector3 pos = CvsStageInfo.instance._btnBattle.transform.localPosition + new Vector3(CvsStageInfo.instance._goStageInfo.transform.localPosition.x, CvsStageInfo.instance._tsStageMoveEndPos.localPosition.y, CvsStageInfo.instance._goStageInfo.transform.localPosition.z);

        RaLOverlaySize(Tuto.OverlayArrowSize[0].transform, pos, new Vector2(211, 165), 8, 1);
        RaLOverlaySize(Tuto.OverlayArrowSize[1].transform, pos, new Vector2(211, 165), 8, -1);
        UaDOverlaySize(Tuto.OverlayArrowSize[2].transform, pos, new Vector2(211, 165), 8, 1);
        UaDOverlaySize(Tuto.OverlayArrowSize[3].transform, pos, new Vector2(211, 165), 8, -1);

        OnFingerGuide(Tuto.pos, pos, pos, 0.7f);
        MNAppEvent.instance.FirstTimeUserExperiece_SendEvent("04-4. Tutorial: 3-2 Finished", 11);

    }
    /// <summary>
    /// Places one side panel of the hole. With size 8, sizepos (138, 172) and checkArrow 1: num = 1
    /// + 7 × 0.5 = 4.5, x = pos.x - 621, width 1104 and height 1200, with y forced to 0. Its inner
    /// edge lands at pos.x - 621 + 552 = pos.x - 69, half the hole width from pos. A checkArrow of
    /// -1 mirrors it to the right. For any size the inner edge stays sizepos.x / 2 away.
    /// </summary>
    public void RaLOverlaySize(Transform obj, Vector3 pos, Vector2 sizepos, int size, int checkArrow)
    {
        obj.transform.localPosition = pos;
        Vector2 posx = obj.transform.localPosition;
        Vector2 sx = sizepos;
        float num = (1 + ((size - 1) * 0.5f))* checkArrow;
        obj.gameObject.transform.localPosition = new Vector2(posx.x - sx.x * num,0);
        obj.GetComponent<RectTransform>().sizeDelta = new Vector2(sx.x * size,1200);
        obj.gameObject.SetActive(true);
    }

    /// <summary>
    /// Vertical counterpart. With sizepos (138, 172), size 8 and checkArrow 1: y = pos.y - 774 and
    /// height 1376, so the inner edge sits at pos.y - 86, and the width matches the hole's 138. A
    /// checkArrow of -1 puts the panel above.
    /// </summary>
    public void UaDOverlaySize(Transform obj, Vector3 pos, Vector2 sizepos, int size, int checkArrow)
    {
        obj.transform.localPosition = pos;
        Vector2 posx = obj.transform.localPosition;
        Vector2 sx = sizepos;
        float num = (1 + ((size - 1) * 0.5f)) * checkArrow;
        obj.gameObject.transform.localPosition = new Vector2(posx.x, posx.y -sx.y * num);
        obj.GetComponent<RectTransform>().sizeDelta = new Vector2(sx.x, sx.y * size);
        obj.gameObject.SetActive(true);
    }
    public void FirstSkillOn()
    {
        // Skipped in PvP. The PlayerPrefs key limits this hint to once per device.
        if (MNUserData.instance.InGameType == eInGameType.PvP)
            return;

        if (PlayerPrefs.GetInt("FirstSkillOn",0) == 0)
        {
            OnToolTip(Tuto.gameObject.transform, MNSpecData.instance.GetText(1569));
            Vector3 v = CvsBattle.instance._btnHeroSkill.transform.localPosition+ CvsBattle.instance._rtBottomArea.transform.localPosition;
            OnFingerGuide(Tuto.pos, v, v, 0.7f);
            PlayerPrefs.SetInt("FirstSkillOn", 1);
        }
    }
    public void FirstWildCardOn()
    {
        if (MNUserData.instance.InGameType == eInGameType.PvP)
            return;
        if (CvsBattle.instance._cardListRT.Count == 0)
            return;
        // The key is written before the hint shows, so it never repeats. _battleEnd is checked
        // again afterwards and hides the guide if the battle ended meanwhile.
        if (PlayerPrefs.GetInt("FirstWildOn", 0) == 0)
        {
            if (MNUserData.instance._battleEnd == true)
            {
                return;
            }
            PlayerPrefs.SetInt("FirstWildOn", 1);
            OnToolTip(Tuto.gameObject.transform, MNSpecData.instance.GetText(1570));
            Vector3 pos = CvsBattle.instance._tsWildZone.transform.localPosition;
            Vector3 pos2 = CvsBattle.instance._cardListRT[0].transform.localPosition + new Vector3(CvsBattle.instance._tsCardSlot.transform.localPosition.x, CvsBattle.instance._tsCardSlot.transform.localPosition.y);

            OnFingerGuide(Tuto.pos, pos, pos2, 0.7f);
            if (MNUserData.instance._battleEnd == true)
            {
                EndGuide();
            }
        }
    }

    public void FirstWonderStonBox(Transform ts)
    {
        // Acts only at step 5. The finger is parented to ts at its origin and explicitly activated
        // after the guide starts.
        if (MNUserData.instance.tutorial_step == 5)
        {
            Tuto.ArrowOverlay.SetActive(true);
            Vector3 pos = CvsBottomChest.instance._originalChestRootLocalPos + new Vector3(-270, 14);

            RaLOverlaySize(Tuto.OverlayArrowSize[0].transform, pos, new Vector2(458, 192), 8, 1);
            RaLOverlaySize(Tuto.OverlayArrowSize[1].transform, pos, new Vector2(458, 192), 8, -1);
            UaDOverlaySize(Tuto.OverlayArrowSize[2].transform, pos, new Vector2(458, 192), 8, 1);
            UaDOverlaySize(Tuto.OverlayArrowSize[3].transform, pos, new Vector2(458, 192), 8, -1);
            Vector3 v = new Vector3(0, 0);
            OnFingerGuide(ts, v, v, 0.7f);
            touchCreatePrefab.SetActive(true);

        }
    }
    public void DeckForcesing()
    {
        // Deck button position, built like the battle button position but using _goMyDeck's x.
        Vector3 pos = CvsStageInfo.instance._btnDeck.transform.localPosition + new Vector3(CvsStageInfo.instance._goMyDeck.transform.localPosition.x, CvsStageInfo.instance._tsStageMoveEndPos.localPosition.y, CvsStageInfo.instance._goStageInfo.transform.localPosition.z);

        RaLOverlaySize(Tuto.OverlayArrowSize[0].transform, pos, new Vector2(211, 90), 15, 1);
        RaLOverlaySize(Tuto.OverlayArrowSize[1].transform, pos, new Vector2(211, 90), 15, -1);
        UaDOverlaySize(Tuto.OverlayArrowSize[2].transform, pos, new Vector2(211, 90), 15, 1);
        UaDOverlaySize(Tuto.OverlayArrowSize[3].transform, pos, new Vector2(211, 90), 15, -1);

        OnFingerGuide(Tuto.pos, pos, pos, 0.7f);
    }
    public void FirstDeckInfo()
    {
        // Acts only at step 6. It clears the guide and plays dialogue 6, then DeckOverlay asks
        // CvsDeck for the upgrade card.
        if (MNUserData.instance.tutorial_step == 6)
        {
            Tuto.ArrowOverlay.SetActive(false);
            EndGuide();
            IsDeckTutorlalDeckBtnOn = true;
            GetDialogue(6, DeckOverlay);
            MNAppEvent.instance.FirstTimeUserExperiece_SendEvent("07-1. Tutorial: 5-1 Start", 15);

        }
    }

    public void DeckOverlay()
    {
        if (CvsDeck.instance != null)
        {
            CvsDeck.instance.GetUpgradeCard();
        }
    }
    public void FirstDeck(Vector3 pos)
    {
            Vector3 pos2 = pos;
            OnFingerGuide(Tuto.pos, pos2, pos2, 0.7f);
        Tuto.ArrowOverlay.SetActive(true);

        RaLOverlaySize(Tuto.OverlayArrowSize[0].transform, pos2, new Vector2(140, 180), 15, 1);
        RaLOverlaySize(Tuto.OverlayArrowSize[1].transform, pos2, new Vector2(140, 180), 15, -1);
        UaDOverlaySize(Tuto.OverlayArrowSize[2].transform, pos2, new Vector2(140, 180), 15, 1);
        UaDOverlaySize(Tuto.OverlayArrowSize[3].transform, pos2, new Vector2(140, 180), 15, -1);

        // Scrolling is disabled so the framed card stays under the hole. DeckEditTuto turns it
        // back on.
        CvsDeck.instance._scrollView.gameObject.GetComponent<ScrollRect>().enabled = false;
    }

    public void DeckEditTuto(Vector3 Upgradepos, Vector3 LevelPos)
    {
        if(MNUserData.instance.tutorial_step == 6)
        { 
         CvsDeck.instance._scrollView.gameObject.GetComponent<ScrollRect>().enabled = true;
        IsDeckTutoCheck = true;
        // The hole goes at LevelPos shifted by (615, -159), and the focus marker 15 units below
        // Upgradepos.
        Vector3 pos2 = LevelPos + new Vector3(615, -159);
        EndFingerGuide();
        Tuto._goFocusing.transform.localPosition = Upgradepos + new Vector3(0, -15);
        Tuto._goFocusing.SetActive(true);

        RaLOverlaySize(Tuto.OverlayArrowSize[0].transform, pos2, new Vector2(160, 106), 15, 1);
        RaLOverlaySize(Tuto.OverlayArrowSize[1].transform, pos2, new Vector2(160, 106), 15, -1);
        UaDOverlaySize(Tuto.OverlayArrowSize[2].transform, pos2, new Vector2(160, 106), 15, 1);
        UaDOverlaySize(Tuto.OverlayArrowSize[3].transform, pos2, new Vector2(160, 106), 15, -1);
            // After 1.5 s, or earlier on a click seen in Update, OnDeckDial moves on.
            StartCoroutine(OverlayActiveFalse());
        }
    }

    public IEnumerator OverlayActiveFalse()
    {
        yield return new WaitForSeconds(1.5f);
        if ((IsDeckTutoCheck == true))
        {
            OnDeckDial();
        }
    }

    public void OnDeckDial()
    {
        // Cleared first so the timer and the click path together start dialogue 7 only once.
        IsDeckTutoCheck = false;
        Tuto.ArrowOverlay.SetActive(false);
        Tuto._goFocusing.SetActive(false);
        IsDeckTutorlalDeckBtnOn = false;
        GetDialogue(7, CheckWonderBoxTuto);
    }

    public void CheckWonderBoxTuto()
    {
        // Points the finger at the level-up button, offset by a fixed (530, -197).
        Vector3 pos = PopupCardInfo.instance._btnLevelUp.transform.localPosition + new Vector3(530, -197);
        Tuto.ArrowOverlay.SetActive(true);
        OnFingerGuide(Tuto.pos, pos, pos, 0.7f);
    }

    public void SetLevelUpEffect(Vector3 equipPos)
    {
        EndFingerGuide();
        EndToolTip();
        Tuto.ArrowOverlay.SetActive(false);
        // Input stays blocked for the 1 s that DeckEquipTuto waits before framing the equip
        // position.
        Tuto.BlockImg.SetActive(true);

        StartCoroutine(DeckEquipTuto(equipPos));
    }
    public IEnumerator DeckEquipTuto(Vector3 equipPos)
    {
        yield return new WaitForSeconds(1.0f);
        Tuto.BlockImg.SetActive(false);
        Tuto.ArrowOverlay.SetActive(false);
        EndGuide();
        Vector3 pos = equipPos + new Vector3(535, -211);
        RaLOverlaySize(Tuto.OverlayArrowSize[0].transform, pos, new Vector2(160, 106), 15, 1);
        RaLOverlaySize(Tuto.OverlayArrowSize[1].transform, pos, new Vector2(160, 106), 15, -1);
        UaDOverlaySize(Tuto.OverlayArrowSize[2].transform, pos, new Vector2(160, 106), 15, 1);
        UaDOverlaySize(Tuto.OverlayArrowSize[3].transform, pos, new Vector2(160, 106), 15, -1);
        OnFingerGuide(Tuto.pos, pos, pos, 0.7f);
        _touchPrefab.SetActive(true);
        Tuto.ArrowOverlay.SetActive(true);
    }

    public void EndEquipTutorial()
    {
        if (IsTutorialOn == true)
        {
            EndGuide();
            Tuto.ArrowOverlay.SetActive(false);
            DailyForcing();
            MNAppEvent.instance.FirstTimeUserExperiece_SendEvent("07-3. Tutorial: 5-3 Finished", 17);

        }
    }
    public void DailyForcing()
    {
        // Adds the button's local position to those of its parent and grandparent. Horizontal
        // panels use size 25 and vertical ones 15. For example, with an 80 hole and size 25, num =
        // 13, the offset is 1040, the width 2000, and the inner edge is 40 from pos.
        Vector3 pos = CvsTopBar.instance._btnDaily.transform.localPosition + CvsTopBar.instance._btnDaily.transform.parent.transform.localPosition + CvsTopBar.instance._btnDaily.transform.parent.transform.parent.transform.localPosition;

        RaLOverlaySize(Tuto.OverlayArrowSize[0].transform, pos, new Vector2(80, 80), 25, 1);
        RaLOverlaySize(Tuto.OverlayArrowSize[1].transform, pos, new Vector2(80, 80), 25, -1);
        UaDOverlaySize(Tuto.OverlayArrowSize[2].transform, pos, new Vector2(80, 80), 15, 1);
        UaDOverlaySize(Tuto.OverlayArrowSize[3].transform, pos, new Vector2(80, 80), 15, -1);

        OnFingerGuide(Tuto.pos, pos, pos, 0.7f);

        for (int i = 0; i < Tuto.OverlayArrowSize.Length; i++)
        {
            // Clears the material on every overlay panel image before the daily forcing overlay is
            // shown.
            Tuto.OverlayArrowSize[i].GetComponent<Image>().material = null;
        }

        Tuto.ArrowOverlay.SetActive(true);
    }

    public void EndForcingDaily()
    {
        if (IsTutorialOn == true)
        {
            EndGuide();
            // Clears the popup's outside-touch area that DailyPopupForcing set.
            PopupDailyBonusWeek.instance._rtOutTouchClose = null;
            Tuto.ArrowOverlay.SetActive(false);
        }
        MNAppEvent.instance.FirstTimeUserExperiece_SendEvent("08-1. Tutorial: 6-1 Start", 18);
    }

    public void DailyPopupForcing()
    {
        if (IsTutorialOn == true)
        {
            Tuto.ArrowOverlay.SetActive(true);
            Vector3 pos = PopupDailyBonusWeek.instance._cellList[0].transform.localPosition + new Vector3(64, 44, 0);
            RaLOverlaySize(Tuto.OverlayArrowSize[0].transform, pos, new Vector2(130, 160), 15, 1);
            RaLOverlaySize(Tuto.OverlayArrowSize[1].transform, pos, new Vector2(130, 160), 15, -1);
            UaDOverlaySize(Tuto.OverlayArrowSize[2].transform, pos, new Vector2(130, 160), 15, 1);
            UaDOverlaySize(Tuto.OverlayArrowSize[3].transform, pos, new Vector2(130, 160), 15, -1);
            OnFingerGuide(Tuto.pos, pos, pos, 0.7f);
            // Gives the popup its background rect as _rtOutTouchClose while the reward cell is
            // framed.
            PopupDailyBonusWeek.instance._rtOutTouchClose = PopupDailyBonusWeek.instance._goBackGround.GetComponent<RectTransform>();
        }
    }

    public void EndDailyTuto()
    {
        if (IsTutorialOn == true)
        {
            EndGuide();
            Tuto.ArrowOverlay.SetActive(false);
            // Final step: it turns off the tutorial for this session.
            IsTutorialOn = false;
        }
        MNAppEvent.instance.FirstTimeUserExperiece_SendEvent("08-2. Tutorial: 6-2 Daily Reward", 19);
    }
    
    public void Update()
    {
        // Nothing runs until user data exists.
        if (MNUserData.instance == null)
            return;
        if (MNUserData.instance.tutorial_step < 5)
        {
            // A click during step 4 with the chest overlay waiting advances to Step_4_2 before the
            // timer does.
            if (Input.GetMouseButtonDown(0))
            {
                if (IsOverlayOn == true)
                {
                    if(MNUserData.instance.tutorial_step == 4)
                        Step_4_2();
                }
            }
        }
        // The deck-edit click check runs at any step.
        if (Input.GetMouseButtonDown(0))
        {
            if (IsDeckTutoCheck == true)
            {
                OnDeckDial();
            }
        }
    }

    /// <summary>
    /// Hides the finger, tooltip, BlockImg and InGameOverlay. ArrowOverlay is left for callers to
    /// handle.
    /// </summary>
    public void EndGuide()
    {
        EndFingerGuide();
        EndToolTip();
        Tuto.BlockImg.SetActive(false);
        Tuto.InGameOverlay.SetActive(false);
    }
}
