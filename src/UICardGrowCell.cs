/*
 * Drives one row of a card's two-ability growth panel, tracking a local ability level from 0 to
 * MAX_LEVEL (5) that starts from the level its parent container reports. The container calls
 * SetParentContainter, SetInfo and ResetInfo. Pressing the upgrade button asks the container to
 * spend a point; on success, the cell raises its local level and refreshes the slider, label and
 * pulsing button. Tapping the info icon opens a speech bubble whose text is recomputed from the
 * container's card data, previewing the next level when an upgrade is possible. A coroutine blocks
 * further taps on the info icon until the bubble closes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using MovementEffects;

public class UICardGrowCell : MonoBehaviour
{

    /// <summary>
    /// Per-instance DOTween id ("BTN_YOYO" plus the instance id), so each cell's button pulse can
    /// be checked and killed without affecting other cells.
    /// </summary>
    private string TWEEN_ID;
    private readonly int MAX_LEVEL = 5;

    [SerializeField]
    Text _txtTitle;

    [SerializeField]
    Text _txtDescription;

    [SerializeField]
    Text _txtSkillLv;

    [SerializeField]
    Image _iconSkillThumb;

    [SerializeField]
    Image _iconMergeLv;

    [SerializeField]
    Button _statUpgradeButton;

    [SerializeField]
    Button _infoButton;

    [SerializeField]
    Slider _slider;

    UICardGrowContainer _parentContainer;
    SpeechBubbleController _bubbleCon;
    SkillInfo _skillInfo;

    int _cellIndex;
    int _skillLevel;
    Sprite[] _skillIconList;
    Sprite[] _mergeSpriteList;
    Image _infoImageComponent;
    Image _upgradeBtnImage;

    /// <summary>
    /// True only while the container has spare points and this row is below level 5.
    /// </summary>
    public bool IsUpgradable
    {
        get
        {
            return _parentContainer.PointLeft > 0 && _skillLevel < MAX_LEVEL;
        }
    }

    void Awake()
    {
        _statUpgradeButton.onClick.AddListener(OnClickUpgradeButton);
        _bubbleCon = gameObject.GetComponentInChildren<SpeechBubbleController> ();
        // The bubble calls OnClickSkillInfo as its condition, so the text is rebuilt each time the
        // bubble opens.
        _bubbleCon.SetCondition( OnClickSkillInfo );
        _skillIconList = MNRes.instance._abilitySprites;
        _mergeSpriteList = MNRes.instance._mergeLvSprites;
        _infoImageComponent = _infoButton.GetComponent<Image>();
        // The pulse animates the button's first child image, not the button itself.
        _upgradeBtnImage = _statUpgradeButton.transform.GetChild(0).GetComponent<Image>();
        TWEEN_ID = "BTN_YOYO" + GetInstanceID();
    }

    void Start ()
    {
    }

    public void SetParentContainter(UICardGrowContainer parent, int cellIndex)
    {
        _parentContainer = parent;
        _cellIndex = cellIndex;
    }

    public void SetInfo(SkillInfo skillInfo)
    {
        // Out-of-range icon indexes are only logged; the clamp below keeps the index in the list.
        if (skillInfo.IconIdx < 0 || skillInfo.IconIdx >= _skillIconList.Length)
        {
            MNAppEvent.LogError("LvAy icon index Out of Range");
        }
        _skillInfo = skillInfo;
        // MergeLv is one-based: merge level 1 selects sprite 0.
        _bubbleCon.SetBubbleContent(skillInfo.Description, skillInfo.Name, _mergeSpriteList[skillInfo.MergeLv-1]);
        _iconMergeLv.sprite = _mergeSpriteList[skillInfo.MergeLv-1];
        _iconSkillThumb.sprite = _skillIconList[Mathf.Clamp(skillInfo.IconIdx, 0, _skillIconList.Length - 1)];
    }

    public void RefreshInfo()
    {
        SetSliderValue(_skillLevel);
        _txtSkillLv.text = _skillLevel.ToString();
        SetButtonActive(IsUpgradable);
    }

    public void ResetInfo()
    {
        // Starts again from the saved level; ResetContainer clears the container's pending points
        // in the same pass.
        _skillLevel = _parentContainer.GetCurrentAbilLv(_cellIndex);
        RefreshInfo();
    }

    public void OnClickUpgradeButton()
    {
        // Upgrades only while this row's bubble is open and the container has accepted the point.
        // The level rise stays local until the container saves it.
        if( true == _bubbleCon.IsShowing && _parentContainer.OnClickAbil(_cellIndex))
        {
            _skillLevel++;
            RefreshInfo();
            // Rebuilds the text of the open bubble for the new level.
            OnClickSkillInfo();
            MGSound.instance.playEff("tws_sfx_lobby_card_skill_up", 1f, false, -1f);
        }
    }
    bool OnClickSkillInfo()
    {
        // SkeletonWarrior's first ability passes "1" as {0} and the value as {1}. Haste's first
        // ability is multiplied by 100; for example, LvAy1V 0.05 at level 2 with a point left
        // shows 0.05*3*100 = 15.
        if (_parentContainer._statData.eCard == eCard.SkeletonWarrior && _cellIndex == 0)
        {
            if (IsUpgradable)
            {
                var desc = string.Format(_skillInfo.DescriptionFormat, 1.ToString(), _parentContainer._statData.LvAy1V * (_skillLevel + 1));
                _bubbleCon.SetBubbleText(string.Format("{0}\n{1}", desc, MNSpecData.instance.GetText(1683)));
            }
            else
            {
                _bubbleCon.SetBubbleText(string.Format(_skillInfo.DescriptionFormat, 1.ToString(),
                                                       _cellIndex == 0 ?
                                                           _parentContainer._statData.LvAy1V * _skillLevel :
                                                           _parentContainer._statData.LvAy2V * _skillLevel));
            }
        }
        else if (_parentContainer._statData.eCard == eCard.Haste && _cellIndex == 0)
        {
            if (IsUpgradable)
            {
                var desc = string.Format(_skillInfo.DescriptionFormat, _parentContainer._statData.LvAy1V * (_skillLevel + 1) *100f);
                _bubbleCon.SetBubbleText(string.Format("{0}\n{1}", desc, MNSpecData.instance.GetText(1683)));
            }
            else
            {
                _bubbleCon.SetBubbleText(string.Format(_skillInfo.DescriptionFormat, _parentContainer._statData.LvAy1V * _skillLevel*100f));
            }
        }
        else
        {
            if (IsUpgradable)
            {
                // While an upgrade is possible, the value is shown for the next level and text
                // 1683 is appended on a second line; for example, cell 1 with LvAy2V 4 at level 2
                // shows 12. Otherwise the current level is used.
                var desc = string.Format(_skillInfo.DescriptionFormat,
                                                  _cellIndex == 0 ?
                                                     _parentContainer._statData.LvAy1V * (_skillLevel + 1) :
                                                     _parentContainer._statData.LvAy2V * (_skillLevel + 1));

                _bubbleCon.SetBubbleText(string.Format("{0}\n{1}", desc, MNSpecData.instance.GetText(1683)));
            }
            else
            {
                _bubbleCon.SetBubbleText(string.Format(_skillInfo.DescriptionFormat,
                                                  _cellIndex == 0 ?
                                                     _parentContainer._statData.LvAy1V * _skillLevel :
                                                     _parentContainer._statData.LvAy2V * _skillLevel));
            }
        }
        // Starts the tap guard for the info icon.
        Timing.RunCoroutine(UpgradeModeCheck());
        return true;
    }

    IEnumerator<float> UpgradeModeCheck()
    {
        // Waits one frame before the info icon stops taking raycasts, then polls every frame until
        // the bubble closes and turns raycasts back on.
        yield return Timing.WaitForOneFrame;
        _infoImageComponent.raycastTarget = false;
        while ( _bubbleCon.IsShowing )
        {
            yield return Timing.WaitForOneFrame;
        }
        _infoImageComponent.raycastTarget = true;
    }



    public void SetButtonActive(bool isActive)
    {
        // Level 5 forces the button off whatever the caller passes.
        if(_skillLevel >= MAX_LEVEL )
        {
            isActive = false;
        }
        _statUpgradeButton.gameObject.SetActive(isActive);

        // Rebuilds the id when this runs before Awake has set it.
        if (string.IsNullOrEmpty(TWEEN_ID))
        {
            MNAppEvent.LogError("Initialize error");
            TWEEN_ID = "BTN_YOYO" + GetInstanceID();
        }

        if (isActive)
        {
            // The check stops repeated refreshes from stacking sequences. The loop scales from 1
            // to 1.12 and back over one second and restarts forever.
            if (!DOTween.IsTweening(TWEEN_ID))
            {
                _upgradeBtnImage.transform.localScale = new Vector3(1f, 1f, 1f);
                Sequence seq = DOTween.Sequence();
                seq.SetId(TWEEN_ID).SetLoops(-1, LoopType.Restart)
                   .Append
                   (
                       _upgradeBtnImage.transform.DOScale(1.12f, 0.5f)
                   ).SetEase(Ease.InCirc)
                   .Append
                   (
                       _upgradeBtnImage.transform.DOScale(1f, 0.5f)
                   ).SetEase(Ease.OutCirc);
            }
        }
        else
        {
            // Killing the pulse can leave the image mid-scale, so the scale is set back to 1.
            DOTween.Kill(TWEEN_ID);
            _upgradeBtnImage.transform.localScale = new Vector3(1f, 1f, 1f);
        }
    }

    void SetSliderValue(int abilityLv)
    {
        // For example, level 3 gives a slider value of 3/5 = 0.6.
        _slider.value = (float)abilityLv / (float)MAX_LEVEL;
    }

}
