/*
 * Fills one skill row of a character's info panel from a SkillInfo value and drives its tooltip
 * bubble. Awake caches the shared ability and merge-level sprite arrays, registers
 * OnClickSkillInfo as the bubble's condition callback and records the row's sibling index.
 * SetInfo(CardBasic, UserCardData) must run before a click, because the click handler rebuilds the
 * tooltip text from that stored card data. SetInfo(SkillInfo) picks the thumbnail and merge icon,
 * and OnMergeLvChanged greys the thumbnail until the card reaches the skill's merge level.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public partial class UICharSkillInfoCell : MonoBehaviour
{
    [SerializeField] protected Text _txtSkillName;
    [SerializeField] protected Text _txtSkillDescription;
    [SerializeField] protected Image _iconMergeLv;
    [SerializeField] protected Image _imgSkillThumb;
    [SerializeField] protected Button _infoButton;
    [SerializeField] protected Sprite[] _captSkillSprites;
    // Tint of a skill thumbnail whose merge level is not reached yet.
    [SerializeField] protected Color _deactivatedColor = Color.gray;
    
    protected CardBasic _statData;      //스킬정보 툴팁에서 설명을 변경하기 위해서 필요한 카드 데이터
    protected UserCardData _userCardData; //스킬정보 툴팁에서 설명을 변경하기 위해서 필요한 카드 데이터
    SkillInfo _skillInfo;
    protected SpeechBubbleController _bubbleCon;

    Sprite[]    _skillIconList;
    Sprite[]    _mergeSpriteList;
    int         _cellIdx;

    void Awake()
    {   
        _skillIconList  = MNRes.instance._abilitySprites;
        _mergeSpriteList    = MNRes.instance._mergeLvSprites;

        // Marks the cell as empty, so OnMergeLvChanged ignores it until SetInfo assigns a real
        // skill.
        _skillInfo.Ecard = eCard.None;     

        _bubbleCon = gameObject.GetComponentInChildren<SpeechBubbleController>();
        _bubbleCon.SetCondition(OnClickSkillInfo);

        // The sibling index later picks which entry of the ability info list the tooltip shows, so
        // the row order in the hierarchy matters.
        _cellIdx        = transform.GetSiblingIndex();
    }

    public void SetInfo(CardBasic specCardInfo, UserCardData userCardInfo)
    {
        _userCardData   = userCardInfo;
        _statData       = specCardInfo;
    }

    public void SetInfo(SkillInfo skillInfo)  
    {
        if (skillInfo.Ecard == eCard.None)
        {
            gameObject.SetActive(false);
            return;
        }

        if (!skillInfo.IsGeneralInfo)
        {
            // An out-of-range icon index is only logged here; the sprite lookup further down still
            // clamps it.
            if (skillInfo.IconIdx < 0 || skillInfo.IconIdx >= _skillIconList.Length)
            {
                MNAppEvent.LogError("Skill icon index Out of Range");
            }
        }        

        gameObject.SetActive(true);
        _skillInfo = skillInfo;

        // General-info rows keep whatever merge icon the cell already shows, while other rows use
        // the sprite for their own merge level.
        _bubbleCon.SetBubbleContent(_skillInfo.Description, _skillInfo.Name, _skillInfo.IsGeneralInfo? _iconMergeLv.sprite : GetMergeSprite(_skillInfo.MergeLv));        
        if (skillInfo.IsGeneralSkill)
        {
            int spriteIdx = 0;

            // Any character not listed here falls back to sprite 0.
            switch (skillInfo.Ecard)
            {
            case eCard.Randolf:
                spriteIdx = 0;
                break;
            case eCard.Garon:
                spriteIdx = 1;
                break;
            case eCard.Vayne:
                spriteIdx = 2;
                break;
            case eCard.Deina:
                spriteIdx = 3;
                break;
            }
            _imgSkillThumb.sprite = _captSkillSprites[spriteIdx];
        }
        else
        {
            // IconIdx is 1-based, so IconIdx 3 selects _skillIconList[2]; 0 or a negative value
            // clamps to the first sprite, and a value past the end clamps to the last.
            _imgSkillThumb.sprite = _skillIconList[Mathf.Clamp(_skillInfo.IconIdx - 1, 0, _skillIconList.Length - 1)];  //List에서 Index가 1이 기본이다.
        }        
        
        if (!skillInfo.IsGeneralInfo)
        {
            _iconMergeLv.sprite = GetMergeSprite(_skillInfo.MergeLv);
        }        
    }

    public void OnMergeLvChanged(eCard charIdx, int mergeLv)
    {
        //일반 스킬은 일반 스킬 갱신시 갱신.
        //액티브, 패시브 스킬은 넘어온 charIdx에 따라서 갱신.
        if (_skillInfo.Ecard == eCard.None || _skillInfo.Ecard != charIdx)
            return;

        // The thumbnail is full colour once the card's merge level reaches the skill's, so a skill
        // with MergeLv 3 stays grey at card level 2 and lights up at 3.
        if (_skillInfo.MergeLv <= mergeLv)
        {
            _imgSkillThumb.material = null;
            _imgSkillThumb.color = Color.white;
        }
        else
        {
            _imgSkillThumb.material = MNRes.instance._grayMaterial;
            _imgSkillThumb.color = _deactivatedColor;
        }
    }

    /// <summary>
    /// Always returns true; the text is rebuilt on each click from the card data stored by
    /// SetInfo(CardBasic, UserCardData).
    /// </summary>
    public bool OnClickSkillInfo()
    {        
        if (_skillInfo.IsGeneralInfo)
        {
            if (_skillInfo.IsGeneralSkill)
            {
                string text = Util.GetGeneralSkillInfo(_statData, _userCardData);
                _bubbleCon.SetBubbleText(text);
            }
            else
            {
                var combSkillDesc = _statData.GetMGSkillDescParam();
                _bubbleCon.SetBubbleText(string.Format(_skillInfo.DescriptionFormat, combSkillDesc[0]));
            }
        }
        else
        {
            // Merge-skill parameters are indexed from level 2: MergeLv 2 uses entry 0, and MergeLv
            // 4 uses entry 2.
            if (_skillInfo.MergeLv >= 2)
            {
                var combSkillDesc = _statData.GetMGSkillDescParam();
                _bubbleCon.SetBubbleText(string.Format(_skillInfo.DescriptionFormat, combSkillDesc[_skillInfo.MergeLv - 2]));
            }
            else
            {
                // Below merge level 2, the text comes from the card's ability list, indexed by
                // this cell's sibling index.
                List<string> abilityInfos = Util.GetAbilityInfos(_statData, _statData.hp, _statData.attack, 0);        
                _bubbleCon.SetBubbleText(abilityInfos[_cellIdx]);
            }            
        }

        return true;
    }

    Sprite GetMergeSprite(int mergeLv)
    {
        // Merge levels are 1-based, so level 1 uses the first sprite.
        return _mergeSpriteList[mergeLv - 1];
    }
}
