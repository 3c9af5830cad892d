/*
 * Shows a captain card's set effect and decides whether it is active by counting units that match
 * the captain. RefreshSkillInfo loads the card data and fills the thumbnail, skill icon and speech
 * bubble. It then counts matching units from the player's deck or from the current stage's enemy
 * list, dims or highlights the texts and icon, and writes the count and localized texts. The
 * result also goes through SetSetEffectActive into the static IsSetActive flag, so every instance
 * shares the outcome of the last refresh. The CardBasic overload converts its data and runs the
 * same path.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICaptSkillInfo : UICharSkillInfoCell
{
    /// <summary>
    /// Shared by all instances; it holds the result of whichever RefreshSkillInfo or
    /// SetSetEffectActive call ran last.
    /// </summary>
    public static bool IsSetActive;

    /// <summary>
    /// Text keys are built by plain string concatenation: for card name C, SET_EFFECT + C + 1 gives
    /// "SetEffect_C1" (the name), + 2 gives "SetEffect_C2" (the description format), and SET_EFFECT
    /// + TRIGGER + C gives "SetEffect_Trigger_C".
    /// </summary>
    readonly string SET_EFFECT = "SetEffect_";
    readonly string TRIGGER = "Trigger_";

    [SerializeField]
    Text _txtUnitCount;

    [SerializeField]
    Text _txtTriggerConditionDesc;

    [SerializeField]
    Text _txtActivated;

    [SerializeField]
    GameObject _activationEffect;

    [SerializeField]
    Image _imgCaptThumbnail;

    CardBasic _captInfo;
    int _conditionUnitCnt = 0;

    void Awake()
    {
        _bubbleCon = gameObject.GetComponentInChildren<SpeechBubbleController> ();
    }

    /// <summary>
    /// Returns true when the counted units reach the required count. It returns false without
    /// touching the UI if the object is inactive in the hierarchy or LogIsNull reports the card
    /// data, so a false result does not always mean the effect is inactive.
    /// </summary>
    public bool RefreshSkillInfo(UserCardData userCardData)
    {
        if (!gameObject.activeInHierarchy)
        {
            return false;
        }

        _userCardData = userCardData;
        _captInfo = MNSpecData.instance.GetCardData(userCardData.card_idx);

        if (MNAppEvent.instance.LogIsNull(_captInfo, null, eAppEventSDK.Firebase)) return false;

        var card = _captInfo.eCard.ToString();

        if (_imgCaptThumbnail != null)
        {
           var sprite = MNRes.instance.GetThumSprite(card + "_s");

           if (sprite != null )
            {
                _imgCaptThumbnail.sprite = sprite;
            }
            else
            {
                MNAppEvent.LogError("Missing Deck Captain's Thumbnail : " + card + "_s");
            }
        }

        if(_imgSkillThumb != null)
        {
            // Mg2Ay is one-based: subtracting one and clamping at zero maps 1 to sprite 0 and
            // keeps 0 or negative values at sprite 0.
            _imgSkillThumb.sprite = MNRes.instance._abilitySprites[Mathf.Clamp(_captInfo.Mg2Ay - 1, 0, 1000)];
        }

        if (_bubbleCon != null)
        {
            var title = MNSpecData.instance.GetText(SET_EFFECT + card + 1);
            var decs = string.Format(MNSpecData.instance.GetText(SET_EFFECT + card + 2), _captInfo.Mg3AyV);
            _bubbleCon.SetBubbleContent(decs, title, _iconMergeLv.sprite);
        }

        // The required unit count is truncated from the spec value; for example, 3.0 needs three
        // matching units.
        var conditionUnitCnt = (int)_captInfo.Mg2AyV;
        var unitCnt = 0;

        //유닛 체크
        if (!_userCardData.isEnemy)
        {
            // Player units are counted only when this card is the deck's current general.
            // Otherwise unitCnt stays 0, and the effect shows as active only if the required count
            // is 0 or less.
            if (CvsDeck.instance != null &&
            _userCardData.card_idx == CvsDeck.instance.GetCurrentGeneralIndex())
            {

                var equipedCards = CvsDeck.instance.GetEquipedUnitIntList().ToArray();

                for (int i = 0; i < equipedCards.Length; i++)
                {
                    var equipedCard = MNSpecData.instance.GetCardData(equipedCards[i]);

                    // Empty deck slots hold -1. Deina counts units with the Ranged trait; every
                    // other captain counts units of its own race.
                    if (equipedCards[i] != -1 &&
                        (
                            (_captInfo.eCard != eCard.Deina && _captInfo.race == equipedCard.race) ||
                            (_captInfo.eCard == eCard.Deina && equipedCard.trait == eUnitTrait.Ranged)
                        ))
                    {
                        unitCnt++;
                    }
                }
            }
        }
        else
        {
            /* 적 유저 */
            var stageData = MNSpecData.instance._stageData;

            if (stageData != null)
            {
                var enemyUnitData = stageData.specStageData.enemyInfoList;

                // Counting starts at index 1, so the first entry of the enemy list is never
                // counted.
                for (int i = 1; i < enemyUnitData.Length; i++)
                {
                    var equipedCard = MNSpecData.instance.GetCardData(enemyUnitData[i].cardType);

                    if((_captInfo.eCard != eCard.Deina && _captInfo.race == equipedCard.race) ||
                        (_captInfo.eCard == eCard.Deina && equipedCard.trait == eUnitTrait.Ranged))
                    {
                        unitCnt++;
                    }
                }
            }
        }

        // With an activation label present, the trigger-condition text is dimmed; without one, the
        // skill description is dimmed instead. Active means alpha 1 and no material on the icon;
        // inactive means alpha 0.4 and the gray material.
        if (_txtActivated != null)
        {
            if (unitCnt >= conditionUnitCnt)
            {
                _txtActivated.text = string.Format("{0}  <color=#2becff>{1}</color>", MNSpecData.instance.GetText(1706), MNSpecData.instance.GetText("Activated"));

                if(_txtSkillName != null)
                {
                    _txtSkillName.color = new Color(_txtSkillName.color.r, _txtSkillName.color.g, _txtSkillName.color.b, 1);
                }

                if (_txtTriggerConditionDesc != null)
                {
                    _txtTriggerConditionDesc.color = new Color(_txtTriggerConditionDesc.color.r, _txtTriggerConditionDesc.color.g, _txtTriggerConditionDesc.color.b, 1);
                }

                if (_imgSkillThumb)
                {
                    _imgSkillThumb.material = null;
                }
            }
            else
            {
                _txtActivated.text = string.Format("{0}  <color=#0e4caf>{1}</color>", MNSpecData.instance.GetText(1706), MNSpecData.instance.GetText("Deactivated"));

                if (_txtSkillName != null)
                {
                    _txtSkillName.color = new Color(_txtSkillName.color.r, _txtSkillName.color.g, _txtSkillName.color.b, 0.4f);
                }

                if (_txtTriggerConditionDesc != null)
                {
                    _txtTriggerConditionDesc.color = new Color(_txtTriggerConditionDesc.color.r, _txtTriggerConditionDesc.color.g, _txtTriggerConditionDesc.color.b, 0.4f);
                }

                if (_imgSkillThumb)
                {
                    _imgSkillThumb.material = MNRes.instance._grayMaterial;
                }
            }
        }
        else
        {
            if (unitCnt >= conditionUnitCnt)
            {
                if (_txtSkillName != null)
                {
                    _txtSkillName.color = new Color(_txtSkillName.color.r, _txtSkillName.color.g, _txtSkillName.color.b, 1);
                }

                if (_txtSkillDescription != null)
                {
                    _txtSkillDescription.color = new Color(_txtSkillDescription.color.r, _txtSkillDescription.color.g, _txtSkillDescription.color.b, 1);
                }

                if (_imgSkillThumb)
                {
                    _imgSkillThumb.material = null;
                }
            }
            else
            {
                if (_txtSkillName != null)
                {
                    _txtSkillName.color = new Color(_txtSkillName.color.r, _txtSkillName.color.g, _txtSkillName.color.b, 0.4f);
                }

                if (_txtSkillDescription != null)
                {
                    _txtSkillDescription.color = new Color(_txtSkillDescription.color.r, _txtSkillDescription.color.g, _txtSkillDescription.color.b, 0.4f);
                }

                if (_imgSkillThumb)
                {
                    _imgSkillThumb.material = MNRes.instance._grayMaterial;
                }
            }
        }

        SetSetEffectActive(unitCnt >= conditionUnitCnt);

        // The shown count is capped at the requirement: 5 matches against 3 prints 3/3 all in
        // cyan, while 1 against 3 prints 1/3 with the 1 in white.
        _txtUnitCount.text = string.Format(@"<color={2}>{0}</color><color=cyan>/{1}</color>",
                                           Mathf.Clamp(unitCnt,0, conditionUnitCnt),
                                           conditionUnitCnt,
                                           unitCnt >= conditionUnitCnt ? "cyan" : "white");

        if (_txtTriggerConditionDesc != null)
        {
            // The trigger text receives the raw requirement value as its {0} argument.
            _txtTriggerConditionDesc.text = string.Format(MNSpecData.instance.GetText(SET_EFFECT + TRIGGER + card), _captInfo.Mg2AyV);
        }

        if (_txtSkillName != null)
        {
            _txtSkillName.text = MNSpecData.instance.GetText(SET_EFFECT + card + 1);
        }

        if (_txtSkillDescription != null)
        {
            _txtSkillDescription.text = string.Format(MNSpecData.instance.GetText(SET_EFFECT + card + 2), _captInfo.Mg3AyV);
        }
        return unitCnt >= conditionUnitCnt;
    }

    public bool RefreshSkillInfo(CardBasic cardData)
    {
        // Converts the card through Util.CardBasicToUserCardData and runs the same refresh; the
        // converted data's isEnemy flag then decides which unit list is counted.
        return RefreshSkillInfo(Util.CardBasicToUserCardData(cardData));
    }

    /// <summary>
    /// Toggles the activation effect object only if one is assigned, but always updates the shared
    /// static flag.
    /// </summary>
    public void SetSetEffectActive(bool active)
    {
        if (_activationEffect != null)
        {
            _activationEffect.SetActive(active);
        }
        IsSetActive = active;
    }
}
