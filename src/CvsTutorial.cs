using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The guided tutorial screen (eCanavs.CvsTutorial). It plays MNTutorial's step table: for the
/// current (index, sequence) step it lights a mask over the step's target, shows the description
/// and the arrow, and sets the game speed. A step moves on with a tap, or, when the step is
/// isForceGoNext, only when the game calls ForceGoNext (the player did what the step asked).
/// After the index's last step MNTutorial ends the tutorial. The same screen carries the
/// blockers and overlays TutorialManager drives (CvsTutorialTest).
/// </summary>
public class CvsTutorial : CvsTutorialTest
{
    public static new CvsTutorial instance;

    public static int currentTutorialIndex = 0;
    public static int currentTutorialSequence = 0;

    [Header("Guide")]
    // The lit hole over the step's target.
    public RectTransform _rtMask;
    public GameObject _goDesc;
    public Text _txtDesc;
    // Description places for TOP, CENTER and BOTTOM.
    public Transform[] _tsDescPlaces = new Transform[0];
    public RectTransform _rtArrow;
    // Full-screen button that takes the taps of steps that move on with a tap.
    public Button _btnNext;

    private TutorialData _curData;
    private bool _stepShown = false;

    public override void Awake()
    {
        base.Awake();
        instance = this;

        if (_btnNext != null)
            _btnNext.onClick.AddListener(OnClickNext);
    }

    public void StartTutorial(int index)
    {
        currentTutorialIndex = index;
        currentTutorialSequence = 0;
        ShowStep();
    }

    /// <summary>
    /// Hides every blocker, overlay and guide part, so no earlier step's part stays up.
    /// </summary>
    public void NeutralizeAllBlocker()
    {
        if (BlockImg != null) BlockImg.SetActive(false);
        if (InGameOverlay != null) InGameOverlay.SetActive(false);
        if (ArrowOverlay != null) ArrowOverlay.SetActive(false);
        if (_goFocusing != null) _goFocusing.SetActive(false);
        if (OverlayArrowSize != null)
        {
            for (int i = 0; i < OverlayArrowSize.Length; i++)
                OverlayArrowSize[i].SetActive(false);
        }

        if (_rtMask != null) _rtMask.gameObject.SetActive(false);
        if (_goDesc != null) _goDesc.SetActive(false);
        if (_rtArrow != null) _rtArrow.gameObject.SetActive(false);
    }

    /// <summary>
    /// The game tells the tutorial that the player did what the current step asked.
    /// </summary>
    public void ForceGoNext()
    {
        GoNext();
    }

    public override void OnClose()
    {
        DOTween.Kill(this);
        _curData = null;
        Time.timeScale = 1f;
        NeutralizeAllBlocker();
        base.OnClose();
    }

    private void OnClickNext()
    {
        // Steps that wait for the player's action do not move on with a tap.
        if (_curData == null || !_stepShown || _curData.isForceGoNext)
            return;

        GoNext();
    }

    private void GoNext()
    {
        if (_curData != null && _curData.onTutoEndCB != null)
            _curData.onTutoEndCB();

        currentTutorialSequence++;
        ShowStep();
    }

    private void ShowStep()
    {
        DOTween.Kill(this);
        NeutralizeAllBlocker();
        _stepShown = false;

        _curData = MNTutorial.instance.GetTutorialData(currentTutorialIndex, currentTutorialSequence);
        if (_curData == null)
        {
            // Past the index's last step.
            Time.timeScale = 1f;
            MNTutorial.instance.EndTurorial();
            return;
        }

        TutorialData data = _curData;
        if (data.waitTick > 0f)
        {
            // The wait ignores the game speed, which the step itself may stop.
            DOTween.Sequence().InsertCallback(data.waitTick, () => ApplyStep(data)).SetUpdate(true).SetId(this);
        }
        else
        {
            ApplyStep(data);
        }
    }

    private void ApplyStep(TutorialData data)
    {
        if (data != _curData)
            return;

        Time.timeScale = data.timeScale;

        if (_rtMask != null)
        {
            _rtMask.gameObject.SetActive(true);
            Vector2 maskSize = data.maskSize;
            if (data.targetObj != null)
            {
                _rtMask.position = data.targetObj.transform.position;
                RectTransform targetRt = data.targetObj.GetComponent<RectTransform>();
                // Auto fits the mask to the target.
                if (data.maskType == MaskType.Auto && targetRt != null)
                    maskSize = targetRt.sizeDelta;
            }
            else
            {
                _rtMask.anchoredPosition = data.maskPos;
            }
            _rtMask.anchoredPosition += data.maskAdjustVec;
            _rtMask.sizeDelta = maskSize;
        }

        if (_goDesc != null && !string.IsNullOrEmpty(data.desc))
        {
            _goDesc.SetActive(true);
            _txtDesc.text = data.desc;

            Transform place = GetDescPlace(data.descPlace);
            if (place != null)
                _goDesc.transform.position = place.position;
        }

        if (_rtArrow != null && data.arrowTargetObj != null && data.arrowDirection != ArrowDirection.None)
        {
            _rtArrow.gameObject.SetActive(true);
            _rtArrow.position = data.arrowTargetObj.transform.position;
            _rtArrow.anchoredPosition += data.arrowAdjustVec;

            // The arrow bobs by its relative move, or stays still without one.
            if (data.arrowRelativeMoveVec != Vector2.zero)
            {
                Vector2 from = _rtArrow.anchoredPosition;
                Vector2 to = from + data.arrowRelativeMoveVec;
                DOTween.To(() => 0f, t => _rtArrow.anchoredPosition = Vector2.Lerp(from, to, t), 1f, 0.5f)
                    .SetLoops(-1, LoopType.Yoyo).SetUpdate(true).SetId(this);
            }
        }

        _stepShown = true;
    }

    private Transform GetDescPlace(TutorialDescPlace descPlace)
    {
        int placeIndex = -1;
        switch (descPlace)
        {
            case TutorialDescPlace.TOP: placeIndex = 0; break;
            case TutorialDescPlace.CENTER: placeIndex = 1; break;
            case TutorialDescPlace.BOTTOM: placeIndex = 2; break;
        }

        if (placeIndex < 0 || placeIndex >= _tsDescPlaces.Length)
            return null;

        return _tsDescPlaces[placeIndex];
    }
}
