/*
 * Fills the serialized skill cells for one card and tells them which merge level to show. Awake
 * subscribes each cell's OnMergeLvChanged to one shared delegate. SetData writes a SkillInfo and
 * then the stat and user data into each cell, and ends by firing that delegate with level 1. A
 * General card uses cells 0 and 1: its base skill and the talent of the card one index past it.
 * Any other type uses cells 0 to 3: two talents, then merge levels 2 and 3. Tab changes arrive
 * through OnDataUpdate and re-fire the delegate with the chosen level.
 */
using System.Collections.Generic;
using UnityEngine;

public class UISkillInfoContainer : MonoBehaviour, ITabChangeObserver
{
    [SerializeField] List<UICharSkillInfoCell> _skillInfoCellList = new List<UICharSkillInfoCell>();
    public static readonly string MGSKILL = "mgSkill_";
    public static readonly string TALENT_NAME = "talName_";
    public static readonly string TALENT_DESC = "talentdesc_";

    System.Action<eCard, int> _eventOnMergeLvChanged;

    CardBasic _statData;
    UserCardData _userCardInfo;

    void Awake()
    {
        foreach (var cell in _skillInfoCellList)
        {
            _eventOnMergeLvChanged += cell.OnMergeLvChanged;
        }
    }

    public void SetData(UserCardData userCardData, CardBasic StatData)
    {
        // An inactive panel returns before storing anything, so the previous card's data stays.
        if (gameObject.activeInHierarchy == false)
            return;


        _userCardInfo = userCardData;
        _statData = StatData;

        // One struct is reused for every cell and passed by value, so each SetInfo gets its own
        // copy, but fields not reassigned carry over to the next cell.
        SkillInfo info = new SkillInfo(false);
        if (_statData.type == eUnitType.General)
        {
            #region 장군 스킬 설정
            //1단계  기본 스킬
            string eCardString = _statData.eCard.ToString();
            // Only the first letter is lowered for talent name keys, e.g. a card named AbcDef
            // gives abcDef, while description keys use the fully lowercased name.
            string lowerName = char.ToLowerInvariant(eCardString[0]) + eCardString.Substring(1);

            info.IsGeneralInfo = true;
            info.IsGeneralSkill = true;
            info.Ecard = _statData.eCard;
            info.Name = MNSpecData.instance.GetText("General_Skill_" + eCardString);
            info.DescriptionFormat = MNSpecData.instance.GetText(TALENT_DESC + eCardString.ToLower() + "_01");
            info.IconIdx = _statData.Abty1;

            _skillInfoCellList[0].SetInfo(info);
            _skillInfoCellList[0].SetInfo(_statData, _userCardInfo);            

            //2단계  특성
            //강화된 장군 가져오기
            CardBasic GeneralPlusStatData = new CardBasic();
            // The talent cell is built from the card data whose index is one past this general's
            // eCard, with the user's data and team applied (team 1 for an enemy card, 0
            // otherwise).
            GeneralPlusStatData.CopyDataCompletely(MNSpecData.instance.GetCardData((int)_statData.eCard + 1));
            GeneralPlusStatData.ApplyUserData(_userCardInfo);
            GeneralPlusStatData.RefreshMergeStatsUI((eTeamType)(_userCardInfo.isEnemy ? 1 : 0));

            eCardString = GeneralPlusStatData.eCard.ToString();

            info.IsGeneralInfo = true;
            info.IsGeneralSkill = false;
            info.Ecard = GeneralPlusStatData.eCard;
            info.Name = MNSpecData.instance.GetText(TALENT_NAME + lowerName + "1");
            info.DescriptionFormat = MNSpecData.instance.GetText(TALENT_DESC + eCardString.ToLower() + "_01");
            // Falls back to the base skill's icon when the next card's Abty1 is 0.
            info.IconIdx = GeneralPlusStatData.Abty1 != 0 ? GeneralPlusStatData.Abty1 : info.IconIdx;

            _skillInfoCellList[1].SetInfo(info);
            _skillInfoCellList[1].SetInfo(GeneralPlusStatData, _userCardInfo);

            #endregion
        }
        else
        {
            #region 유닛, 마법 스킬설정
            //1,2단계는 특성스킬, 3,4단계는 전송 스킬
            string eCardString = _statData.eCard.ToString();
            string lowerName = char.ToLowerInvariant(eCardString[0]) + eCardString.Substring(1);

            string[] mergeStrArr = new string[4];
            // Four texts are read from keys mgSkill_<card>1 to 4: entries 0 and 1 are name and
            // description for merge level 2, entries 2 and 3 for level 3.
            string prefixSkillString = MGSKILL + _statData.eCard.ToString();
            for (int i = 0; i < mergeStrArr.Length; i++)
            {
                mergeStrArr[i] = MNSpecData.instance.GetText(prefixSkillString + (i + 1).ToString());
            }

            for (int i = 0; i < 2; i++)
            {
                // && binds tighter than ||, so this reads (i == 0 and Abty1 == 0) or (i == 1 and
                // Abty2 == 0); a zero ability blanks that cell with a fresh SkillInfo.
                if (i == 0 && _statData.Abty1 == 0 || i == 1 && _statData.Abty2 == 0)
                {
                    _skillInfoCellList[i].SetInfo(new SkillInfo(false));
                    continue;
                }

                //1, 2단계 특성 스킬
                info.Ecard = (eCard)_userCardInfo.card_idx;
                info.Name = MNSpecData.instance.GetText(TALENT_NAME + lowerName + (i + 1).ToString());
                info.MergeLv = 1;
                info.IconIdx = i == 0 ? _statData.Abty1 : _statData.Abty2;

                _skillInfoCellList[i].SetInfo(info);
                _skillInfoCellList[i].SetInfo(_statData, _userCardInfo);
            }

            //2단계
            info.MergeLv = 2;
            info.Ecard = (eCard)_userCardInfo.card_idx;
            info.Name = mergeStrArr[0];
            info.DescriptionFormat = mergeStrArr[1];
            info.IconIdx = _statData.Mg2Ay;

            _skillInfoCellList[2].SetInfo(info);
            _skillInfoCellList[2].SetInfo(_statData, _userCardInfo);

            //3단계
            info.MergeLv = 3;
            info.Ecard = (eCard)_userCardInfo.card_idx;
            info.Name = mergeStrArr[2];
            info.DescriptionFormat = mergeStrArr[3];
            info.IconIdx = _statData.Mg3Ay;

            _skillInfoCellList[3].SetInfo(info);
            _skillInfoCellList[3].SetInfo(_statData, _userCardInfo);

            #endregion
        }

        // Invoked without a null check, so it relies on Awake having subscribed at least one cell;
        // every cell starts on merge level 1.
        _eventOnMergeLvChanged((eCard)_userCardInfo.card_idx, 1);
    }


    void RefreshSkillInfo(int toggleIndex)
    {
        if (_eventOnMergeLvChanged != null)
        {
            // The tab index is zero-based while merge levels start at 1, e.g. toggle 2 shows level
            // 3.
            _eventOnMergeLvChanged((eCard)_userCardInfo.card_idx, toggleIndex + 1);
        }
    }

    public void OnDataUpdate(int index)
    {
        if (gameObject.activeInHierarchy)
            RefreshSkillInfo(index);
    }

    public void OnCardUpgrade()
    {
    }
}
