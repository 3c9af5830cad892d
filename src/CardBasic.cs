/*
 * Holds one card's stat record and turns it into battle or display values. A record is filled from
 * a spec packet by ReplaceData, from another record by CopyData or CopyDataCompletely, and from
 * player data by CopySmallCardData and ApplyUserData. RefreshMergeStats computes in-game stats in
 * place. RefreshMergeStatsUI reloads the spec by index, then runs level lookup, merge scaling
 * (CalcMergeLvStat), per-card ability bonuses (CalcCardAbilityStat), attribute bonuses and
 * CalcLastStat in that fixed order. Both refresh paths rewrite attack and hp from star, lv and the
 * user ability levels, so those must be set before either is called. GetMGSkillDescParam,
 * GetLvAbilMgIcon and GetUserAbilStat read the same fields to build skill text parameters and
 * ability icons.
 */
using System.Collections.Generic;
using UnityEngine;

// <summary>
// 카드 데이타.
// </summary>
[System.Serializable]
public class CardBasic
{
    /// <summary>
    /// Spec key of the card. RefreshMergeStatsUI reloads the spec record by it, and both refresh
    /// methods pass it to the level and user-card lookups.
    /// </summary>
    public int index = 0;

    /// <summary>
    /// Card kind. Every per-card switch below branches on it: the early returns, ability bonuses,
    /// last stats, description parameters and icons.
    /// </summary>
    public eCard eCard;

    /// <summary>
    /// Passed to the StatsAttribute loaders when the attack and hp attribute bonuses are computed.
    /// </summary>
    public eUnitTrait trait;

    /// <summary>
    /// Only Unit, Magic, Strongpoint and General cards get their stats refreshed. Strongpoint also
    /// gets the tower hp bonus, and General skips both hp attribute bonuses in the UI path.
    /// </summary>
    public eUnitType type;

    public int rank = 0;

    /// <summary>
    /// Set only by ReplaceData and CopyDataCompletely; CopyData leaves it as it is.
    /// </summary>
    public int oepnLv = 0;

    /// <summary>
    /// Merge level. 0 and 1 leave stats unscaled, and 2 and 3 pick mergeStatPer2 or mergeStatPer3.
    /// The bonuses in CalcCardAbilityStat apply only once star reaches their thresholds.
    /// </summary>
    public int star = 0;

    public DeckFilterType race;

    /// <summary>
    /// SkeletonWarrior and DarkBat gain one extra summon at star 2 or more.
    /// </summary>
    public int summonCount = 0;

    /// <summary>
    /// Raised by the Reaper and Lightning abilities, by the summon range attribute in the UI path,
    /// and by Garon's set effect in CalcLastStat.
    /// </summary>
    public float summonRange = 0;

    public eSummonPos summonPos;

    public eSummonPos targetPos;

    public int attackMaxCount = 0;

    public float detectRange = 0;

    public float attackRange = 0;

    public float explosiveRange = 0;

    public float moveSpeed = 0;

    /// <summary>
    /// Not set by ReplaceData and copied only by CopyDataCompletely.
    /// </summary>
    public float hitRange = 0;

    /// <summary>
    /// Merge multipliers for two stars, read by position. Element 0 scales hp and element 1 scales
    /// attack, in the order ReplaceData adds them. Merge scaling needs both elements to be present.
    /// </summary>
    public List<float> mergeStatPer2 = new List<float>();

    /// <summary>
    /// Same layout as mergeStatPer2, used at three stars.
    /// </summary>
    public List<float> mergeStatPer3 = new List<float>();

    /// <summary>
    /// Card level passed to the attack and hp level lookups. CopyData keeps it, so it survives a
    /// spec reload.
    /// </summary>
    public int lv = 0;

    public int hp = 0;

    public int attack = 0;

    /// <summary>
    /// Copied by both copy methods but not set by ReplaceData.
    /// </summary>
    public int attackMin = 0;

    public float attackReady = 0;

    /// <summary>
    /// The attribute loader replaces this value rather than adding to it. The Archer, Rogue and
    /// Sniper abilities subtract from it.
    /// </summary>
    public float attackSpeed = 0;

    public float criticalRate = 0;

    public float criticalDamage = 0;

    /// <summary>
    /// 스킬 추가 정보.
    /// </summary>
    public int SkIdx1 = 0;

    public int SkIdx2 = 0;

    public int Abty1 = 0;
    public int Abty2 = 0;

    /// <summary>
    /// Deck cards of the same race (for Deina: Ranged cards) needed to switch on a hero's deck set
    /// effect (CharEntity.IsActiveDeckSetEffect). The card spec has no column for it, so every card
    /// keeps this value.
    /// </summary>
    public int synergy = 3;

    public eSummonPos IptTgt;  // 타겟 위치.

    public float IptZone = 0;  // 타겟 거리.

    public int TgtCnt = 0;  // 타겟 갯수.

    public float IptTime = 0; // 적용 시간.

    public float SkPer1 = 0;

    public float SkPer2 = 0;

    public float SkPer3 = 0;

    public float SkPer4 = 0;

    public int Mg2Ay = 0; // 2단 어빌 단계.

    public float Mg2AyV = 0; // 2단 어빌 조정치.

    public int Mg3Ay = 0; // 3단 어빌 단계.

    public float Mg3AyV = 0; // 3단 어빌 조정치.

    public int LvAy1 = 0; // 레벨 어빌 종류1.

    public float LvAy1V = 0; // 레벨 어빌 조정치1.

    public int LvAy2 = 0; // 레벨 어빌 종류2.

    public float LvAy2V = 0; // 레벨 어빌 조정치2.

    public int AtkLvup = 0; // 공격력 UP량.

    public int HpLvup = 0; // 체력 UP량.

    /// <summary>
    /// Level of the first user ability. It is multiplied by LvAy1V wherever the first ability's
    /// bonus is computed (see GetUserAbilStat).
    /// </summary>
    public int UserAbilLv1;
    /// <summary>
    /// Level of the second user ability, paired with LvAy2V.
    /// </summary>
    public int UserAbilLv2;
    /// <summary>
    /// Fallback description parameters. GetMGSkillDescParam puts this same array instance into each
    /// result slot that no card case replaces, so every caller shares it.
    /// </summary>
    private string[] defaultParam = { "Test", string.Empty, string.Empty,string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty };

    /// <summary>
    /// Copies only identity, merge level and level. All stats keep their current values until they
    /// are reloaded, for example by RefreshMergeStatsUI, which fills stats from the spec and keeps
    /// star and lv.
    /// </summary>
    public void CopySmallCardData(SmallCardData data)
    {
        this.index = data.index;
        this.star = data.star;
        this.eCard = data.eCard;
        this.lv = data.lv;
    }

    /// <summary>
    /// Copies the spec-side stats from another record. It leaves star, oepnLv, hitRange, lv,
    /// UserAbilLv1, UserAbilLv2 and synergy untouched. That is what lets RefreshMergeStatsUI reset
    /// stats from the spec while keeping the player's merge level, level and ability levels.
    /// </summary>
    public void CopyData(CardBasic data)
    {
        this.index = data.index;

        this.eCard = data.eCard;

        this.type = data.type;

        this.rank = data.rank;
        
        this.race = data.race;

        this.trait = data.trait;

        this.summonCount = data.summonCount;

        this.summonRange = data.summonRange;

        this.summonPos = data.summonPos;

        this.targetPos = data.targetPos;

        this.attackMaxCount = data.attackMaxCount;

        this.detectRange = data.detectRange;

        this.attackRange = data.attackRange;

        this.explosiveRange = data.explosiveRange;

        this.moveSpeed = data.moveSpeed;

        this.hp = data.hp;

        this.attack = data.attack;

        this.attackMin = data.attackMin;

        this.attackReady = data.attackReady;

        this.attackSpeed = data.attackSpeed;

        this.criticalRate = data.criticalRate;

        this.criticalDamage = data.criticalDamage;

        // Clearing and then using AddRange copies the elements into this record's own list, so
        // later changes to one record's multipliers do not reach the other.
        this.mergeStatPer2.Clear();

        this.mergeStatPer2.AddRange(data.mergeStatPer2);

        this.mergeStatPer3.Clear();

        this.mergeStatPer3.AddRange(data.mergeStatPer3);

        this.SkIdx1 = data.SkIdx1;

        this.SkIdx2 = data.SkIdx2;

        this.Abty1 = data.Abty1;
        this.Abty2 = data.Abty2;

        this.IptTgt = data.IptTgt;  // 타겟 위치.

        this.IptZone = data.IptZone;  // 타겟 거리.

        this.TgtCnt = data.TgtCnt;  // 타겟 갯수.

        this.IptTime = data.IptTime; // 적용 시간.

        this.SkPer1 = data.SkPer1;

        this.SkPer2 = data.SkPer2;

        this.SkPer3 = data.SkPer3;

        this.SkPer4 = data.SkPer4;

        this.Mg2Ay = data.Mg2Ay; // 2단 어빌 단계.

        this.Mg2AyV = data.Mg2AyV; // 2단 어빌 조정치.

        this.Mg3Ay = data.Mg3Ay; // 3단 어빌 단계.

        this.Mg3AyV = data.Mg3AyV; // 3단 어빌 조정치.

        this.LvAy1 = data.LvAy1; // 레벨 어빌 종류1.

        this.LvAy1V = data.LvAy1V; // 레벨 어빌 조정치1.

        this.LvAy2 = data.LvAy2; // 레벨 어빌 종류2.

        this.LvAy2V = data.LvAy2V; // 레벨 어빌 조정치2.

        this.AtkLvup = data.AtkLvup;

        this.HpLvup = data.HpLvup;
    }

    /// <summary>
    /// Copies every field that CopyData copies, plus star, oepnLv, hitRange, lv and both user
    /// ability levels. Neither synergy nor defaultParam is copied.
    /// </summary>
    public void CopyDataCompletely(CardBasic data)
    {
        this.index = data.index;

        this.eCard = data.eCard;

        this.type = data.type;

        this.rank = data.rank;

        this.race = data.race;

        this.trait = data.trait;

        this.star = data.star;

        this.oepnLv = data.oepnLv;

        this.summonCount = data.summonCount;

        this.summonRange = data.summonRange;

        this.summonPos = data.summonPos;

        this.targetPos = data.targetPos;

        this.attackMaxCount = data.attackMaxCount;

        this.detectRange = data.detectRange;

        this.attackRange = data.attackRange;

        this.explosiveRange = data.explosiveRange;

        this.moveSpeed = data.moveSpeed;

        this.hitRange = data.hitRange;

        this.lv = data.lv;

        this.hp = data.hp;

        this.attack = data.attack;

        this.attackMin = data.attackMin;

        this.attackReady = data.attackReady;

        this.attackSpeed = data.attackSpeed;

        this.criticalRate = data.criticalRate;

        this.criticalDamage = data.criticalDamage;

        this.mergeStatPer2.Clear();

        this.mergeStatPer2.AddRange(data.mergeStatPer2);

        this.mergeStatPer3.Clear();

        this.mergeStatPer3.AddRange(data.mergeStatPer3);

        this.SkIdx1 = data.SkIdx1;

        this.SkIdx2 = data.SkIdx2;

        this.Abty1 = data.Abty1;
        this.Abty2 = data.Abty2;

        this.IptTgt = data.IptTgt;  // 타겟 위치.

        this.IptZone = data.IptZone;  // 타겟 거리.

        this.TgtCnt = data.TgtCnt;  // 타겟 갯수.

        this.IptTime = data.IptTime; // 적용 시간.

        this.SkPer1 = data.SkPer1;

        this.SkPer2 = data.SkPer2;

        this.SkPer3 = data.SkPer3;

        this.SkPer4 = data.SkPer4;

        this.Mg2Ay = data.Mg2Ay; // 2단 어빌 단계.

        this.Mg2AyV = data.Mg2AyV; // 2단 어빌 조정치.

        this.Mg3Ay = data.Mg3Ay; // 3단 어빌 단계.

        this.Mg3AyV = data.Mg3AyV; // 3단 어빌 조정치.

        this.LvAy1 = data.LvAy1; // 레벨 어빌 종류1.

        this.LvAy1V = data.LvAy1V; // 레벨 어빌 조정치1.

        this.LvAy2 = data.LvAy2; // 레벨 어빌 종류2.

        this.LvAy2V = data.LvAy2V; // 레벨 어빌 조정치2.

        this.AtkLvup = data.AtkLvup;

        this.HpLvup = data.HpLvup;

        this.UserAbilLv1 = data.UserAbilLv1;
        this.UserAbilLv2 = data.UserAbilLv2;
    }

    /// <summary>
    /// Fills the record from a spec packet, converting names and codes to enums through Util. It
    /// does not set star, lv, attackMin, hitRange or the user ability levels.
    /// </summary>
    public void ReplaceData(PacketDataSpecCardItem item)
    {
        this.index = item.Idx;

        this.eCard = Util.ReplaceEnumCard(item.Name);

        // The trait arrives as a number and is cast straight to the enum.
        this.trait = (eUnitTrait)item.Trait;

        this.type = Util.ReplaceUnitType(item.Type);

        this.rank = item.Rank;

        this.oepnLv = item.OpenLv;

        this.race = Util.ReplaceRaceType(item.Race);

        this.summonCount = item.SmCnt;

        this.summonRange = item.SmRng;

        this.summonPos = Util.ReplaceSummonPos(item.SmPos);

        this.targetPos = Util.ReplaceSummonPos(item.TgtPos);

        this.attackMaxCount = item.AtkMaxCnt;

        this.detectRange = item.DtectRng;

        this.attackRange = item.AtkRng;

        this.explosiveRange = item.ExsRng;

        this.moveSpeed = item.MvSpd;
        
        this.hp = item.Hp;

        this.attack = item.Atk;

        this.attackReady = item.AtkRdy;

        this.attackSpeed = item.AtkSpd;

        this.criticalRate = item.CtlRate;

        this.criticalDamage = item.CtlDmg;

        // The lists are appended to, not cleared. Hp multipliers go in first and attack
        // multipliers second, so on a new record element 0 is hp and element 1 is attack. A second
        // call on the same record appends again, and the first values stay at positions 0 and 1.
        this.mergeStatPer2.Add(item.MgHp2);

        this.mergeStatPer3.Add(item.MgHp3);

        this.mergeStatPer2.Add(item.MgAtk2);

        this.mergeStatPer3.Add(item.MgAtk3);

        this.SkIdx1 = item.SkIdx1;

        this.SkIdx2 = item.SkIdx2;

        this.Abty1 = item.Abty1;

        this.Abty2 = item.Abty2;

        // The skill target position uses the same conversion as the summon and target positions
        // above.
        this.IptTgt = Util.ReplaceSummonPos(item.IptTgt);  // 타겟 위치.

        this.IptZone = item.IptZone;  // 타겟 거리.

        this.TgtCnt = item.TgtCnt;  // 타겟 갯수.

        this.IptTime = item.IptTime; // 적용 시간.

        this.SkPer1 = item.SkPer1;

        this.SkPer2 = item.SkPer2;

        this.SkPer3 = item.SkPer3;

        this.SkPer4 = item.SkPer4;

        this.Mg2Ay = item.Mg2Ay; // 2단 어빌 단계.

        this.Mg2AyV = item.Mg2AyV; // 2단 어빌 조정치.

        this.Mg3Ay = item.Mg3Ay; // 3단 어빌 단계.

        this.Mg3AyV = item.Mg3AyV; // 3단 어빌 조정치.

        this.LvAy1 = item.LvAy1; // 레벨 어빌 종류1.

        this.LvAy1V = item.LvAy1V; // 레벨 어빌 조정치1.

        this.LvAy2 = item.LvAy2; // 레벨 어빌 종류2.

        this.LvAy2V = item.LvAy2V; // 레벨 어빌 조정치2.

        this.AtkLvup = item.AtkLvup;

        this.HpLvup = item.HpLvup;
    }

    /// <summary>
    /// Takes the level and both ability levels from the player's card data. These feed the level
    /// lookups and ability bonuses in the refresh methods.
    /// </summary>
    public void ApplyUserData(UserCardData userCardData)
    {
        lv = userCardData.level;
        UserAbilLv1 = userCardData.ability_lv1;
        UserAbilLv2 = userCardData.ability_lv2;
    }

    /// <summary>
    /// 특성 스텟 계산.
    /// </summary>
    public void RefreshMergeStats(eTeamType teamType)
    {
        // Computes in-game attack and hp in place from the level tables, attribute bonuses and
        // merge multipliers. The spec is not reloaded first, so attackSpeed, criticalRate and
        // criticalDamage are adjusted from their current values, and a second call applies their
        // bonuses again. Crystal, GaronAxe, DarkSlimeB and DarkSlimeC return with no change.
        if (this.eCard == eCard.Crystal) return;
        else if (this.eCard == eCard.GaronAxe) return;
        else if (this.eCard == eCard.DarkSlimeB || this.eCard == eCard.DarkSlimeC) return;

        // Cards of any other unit type are left untouched.
        if (this.type == eUnitType.Unit || this.type == eUnitType.Magic ||
            this.type == eUnitType.Strongpoint || this.type == eUnitType.General)
        {
            // The player's own cards, and every card in PvP, get the full stat build with
            // attribute bonuses. Enemy cards outside PvP get only level stats. Other team types go
            // straight to merge scaling.
            if (teamType == eTeamType.My || MNUserData.instance.InGameType == eInGameType.PvP)
            {
                // The level argument is lv for Strongpoint cards or enemy cards and -1 otherwise.
                // What the lookup does with -1 is decided inside Util.GetAttackLv.
                this.attack = Util.GetAttackLv(index, (this.type == eUnitType.Strongpoint || teamType == eTeamType.Enemy) ? this.lv : -1, true, MNUserData.instance.InGameType);

                // All three attack attribute bonuses are computed from the level attack before any
                // is added, then summed and rounded once. For example, 12.4 + 7.3 + 0 = 19.7
                // rounds to 20.
                int attackStats = Util.RoundToInt(StatsAttribute.Attack_AttributeLoad(this.trait, this.attack) +
                                                  StatsAttribute.Merge_Attack_AttributeLoad(this.trait, this.star, this.attack) +
                                                  StatsAttribute.Master_Attack_Attribute(this.trait, this.attack));

                this.attack += attackStats;

                this.hp = Util.GetHpLv(index, (this.type == eUnitType.Strongpoint || teamType == eTeamType.Enemy) ? this.lv : -1, true, MNUserData.instance.InGameType);

                // The tower hp bonus is added only when a battle instance exists and is not in
                // test mode. It comes before the hp attribute bonuses, so those are computed on hp
                // that already includes it.
                if (MNBattle.instance != null && !MNBattle.instance.TEST_MODE && type == eUnitType.Strongpoint)
                    hp += GameUtils.GetTowerHpUserLvBonus();

                // Each hp bonus is truncated to int on its own, so 10.9 + 5.9 adds 15. Attack, by
                // contrast, is rounded after summing.
                this.hp += (int)StatsAttribute.Hp_AttributeLoad(this.trait, this.hp) +
                                 (int)StatsAttribute.Merge_Hp_AttributeLoad(this.trait, this.star, this.hp);


				// Attack speed is replaced by the loader's result, while the two crit values below
				// are increased by theirs.
				this.attackSpeed = StatsAttribute.AttackSpeed_AttributeLoad(this.attackSpeed);

                this.criticalRate += StatsAttribute.Critical_Percent_AttributeLoad(this.criticalRate);

                this.criticalDamage += StatsAttribute.Critical_Damage_AttributeLoad(this.criticalDamage);

                // Ability levels are refreshed from the player's saved card only for the player's
                // own team. If no saved card is found, they keep their values.
                if (teamType == eTeamType.My)
                {
                    var userCardData = MNUserData.instance.GetUserCardData(MNUserData.instance.InGameType, index);
                    if (userCardData != null)
                    {
                        UserAbilLv1 = userCardData.ability_lv1;
                        UserAbilLv2 = userCardData.ability_lv2;
                    }
                }
            }
            else if (teamType == eTeamType.Enemy)
            {
                // Both branches of the condition pass lv, so enemy cards use their own level here.
                this.attack = Util.GetAttackLv(index, (this.type == eUnitType.Strongpoint ? this.lv : this.lv), true, MNUserData.instance.InGameType);

                this.hp = Util.GetHpLv(index, (this.type == eUnitType.Strongpoint ? this.lv : this.lv), true, MNUserData.instance.InGameType);
            }

            // Merge scaling: stars 0 and 1 skip it, star 2 uses mergeStatPer2, star 3 uses
            // mergeStatPer3, and any other value falls back to mergeStatPer2. Results are floored,
            // e.g. hp 1000 × 1.5 = 1500 and attack 200 × 1.25 = 250.
            List<float> attByMerge = this.mergeStatPer2;
            if (this.star != 1 && this.star != 0)
            {
                if (this.star == 2)
                {
                    attByMerge = this.mergeStatPer2;
                }
                else if (this.star == 3)
                {
                    attByMerge = this.mergeStatPer3;
                }

                // Element 0 is the hp multiplier and element 1 the attack multiplier. A list with
                // fewer than two elements throws here.
                this.hp = Mathf.FloorToInt(this.hp * attByMerge[0]);

                this.attack = Mathf.FloorToInt(this.attack * attByMerge[1]);
            }
        }
    }

    /// <summary>
    /// 특성 스텟 계산.
    /// </summary>
    public void RefreshMergeStatsUI(eTeamType teamType)
    {
        // Builds the stats shown in the UI. CopyData first reloads the spec record, so repeated
        // calls start from the same base while star, lv and ability levels are kept. Level stats,
        // merge scaling, ability bonuses, attribute bonuses and CalcLastStat then follow in that
        // order. Crystal and GaronAxe return unchanged.
        if (this.eCard == eCard.Crystal) return;
        if (this.type == eUnitType.Unit || this.type == eUnitType.Magic ||
            this.type == eUnitType.Strongpoint || this.type == eUnitType.General)
        {
            if (this.eCard == eCard.GaronAxe) return;

            // Overwrites attack, hp, ranges, crits and the merge lists with spec values, so stats
            // from an earlier refresh do not carry over.
            CopyData(MNSpecData.instance.GetCardData(index));

            if (teamType == eTeamType.My)
            {
                UserCardData userCardData = MNUserData.instance.GetUserCardData(MNUserData.instance.InGameType, index);
                if (userCardData != null)
                {
                    // Ability levels are taken from saved data only when at least one is nonzero.
                    // A saved 0/0 leaves the current values in place.
                    if (userCardData.ability_lv1 != 0 ||
                        userCardData.ability_lv2 != 0)
                    {
                        UserAbilLv1 = userCardData.ability_lv1;
                        UserAbilLv2 = userCardData.ability_lv2;
                    }
                }

                attack = Util.GetAttackLv(index, (type == eUnitType.Strongpoint ? lv : lv), true, MNUserData.instance.InGameType);
                hp = Util.GetHpLv(index, (type == eUnitType.Strongpoint ? lv : lv), true, MNUserData.instance.InGameType);

                // Merge scaling must come before the ability and attribute bonuses, because the
                // Heal bonus and the attribute bonuses below read the scaled attack and hp.
                CalcMergeLvStat();
                CalcCardAbilityStat();

                var reinforceStat = 0;
                // ElvenBallistar adds a percentage of attack, taken from the spec of the card
                // whose enum value is one lower. This happens only while
                // UICaptSkillInfo.IsSetActive is true. Example: attack 500 with that card's Mg3AyV
                // 20 gives 500 × 20 × 0.01 = 100.
                if (eCard == eCard.ElvenBallistar && UICaptSkillInfo.IsSetActive == true)
                {
                    var nextElvenBallistarData = MNSpecData.instance.GetCardData(eCard - 1);
                    reinforceStat = Util.RoundToInt(attack * nextElvenBallistarData.Mg3AyV * 0.01f);
                }

                int attackStats = Util.RoundToInt(StatsAttribute.Attack_AttributeLoad(trait, attack) +
                                                  StatsAttribute.Merge_Attack_AttributeLoad(trait, star, attack) +
                                                  StatsAttribute.Master_Attack_Attribute(trait, attack));

                // Haste gets no attack attribute bonus. The reinforce amount is still added, but
                // it is 0 for every card except ElvenBallistar.
                if (eCard == eCard.Haste)
                {
                    attackStats = 0;
                }
                
                attack += attackStats + reinforceStat;

                // The hp extras are summed from the hp computed so far and added once, so each
                // bonus is based on the same hp. The merge hp bonus goes to cards that are neither
                // General nor Strongpoint, the tower bonus to Strongpoint, and the hp attribute
                // bonus to every type except General.
                int extraHpStats = 0;
                if (type != eUnitType.General && type != eUnitType.Strongpoint)
                {
                    extraHpStats += Util.RoundToInt(StatsAttribute.Merge_Hp_AttributeLoad(trait, star, hp));
                }

                if (type == eUnitType.Strongpoint)
                {
					extraHpStats += GameUtils.GetTowerHpUserLvBonus();
                }

                if (type != eUnitType.General)
                {
                    extraHpStats += Util.RoundToInt(StatsAttribute.Hp_AttributeLoad(trait, hp));
                }

				hp += extraHpStats;

                attackSpeed = StatsAttribute.AttackSpeed_AttributeLoad(attackSpeed);

                criticalRate += StatsAttribute.Critical_Percent_AttributeLoad(criticalRate);

                criticalDamage += StatsAttribute.Critical_Damage_AttributeLoad(criticalDamage);

                // Unlike RefreshMergeStats, the UI path also adds the summon range attribute.
                summonRange += StatsAttribute.Summons_Ranged_AttributeLoad();

                // Runs last because the magic cards' hp there is derived from the final attack.
                CalcLastStat();
            }
            else if (teamType == eTeamType.Enemy)
            {
                // An enemy at level 0 is treated as level 1 for the lookups.
                if (this.lv == 0)
                    this.lv = 1;

                // Enemy cards get level stats, merge scaling and ability bonuses, but no attribute
                // bonuses and no CalcLastStat.
                attack = Util.GetAttackLv(index, lv, true, MNUserData.instance.InGameType);

                hp = Util.GetHpLv(index, lv, true, MNUserData.instance.InGameType);

                CalcMergeLvStat();
                CalcCardAbilityStat();
            }
        }
    }

    /// <summary>
    /// Uses the same star selection as the merge step in RefreshMergeStats but rounds instead of
    /// flooring. Hp 1000 × 1.2346 gives 1235 here, where RefreshMergeStats would give 1234.
    /// </summary>
    private void CalcMergeLvStat()
    {
        List<float> attByMerge = mergeStatPer2;
        if (star != 1 && star != 0)
        {
            if (star == 2)
            {
                attByMerge = mergeStatPer2;
            }
            else if (star == 3)
            {
                attByMerge = mergeStatPer3;
            }

            hp = Util.RoundToInt((hp * attByMerge[0]));

            attack = Util.RoundToInt((attack * attByMerge[1]));
        }
    }

    /// <summary>
    /// Writes result only when star is at least mergeLv; otherwise the stat keeps its value. The
    /// caller evaluates result before the check, so an expression built on the current stat acts as
    /// an addition and anything else as a replacement.
    /// </summary>
    private void SetAbilStatAtMergeLv(int mergeLv, ref int targetStat, int result)
    {
        if(star >= mergeLv)
        {
            targetStat = result;
        }
    }

    /// <summary>
    /// Float counterpart of the overload above, with the same threshold rule.
    /// </summary>
    private void SetAbilStatAtMergeLv(int mergeLv, ref float targetStat, float result)
    {
        if (star >= mergeLv)
        {
            targetStat = result;
        }
    }


    //어빌리티로 상승시키는 스탯만 반영하시면 됩니다. (MasterTower에서 올리는 스탯은 각 클래스에서 처리)
    private void CalcCardAbilityStat()
    {
        // Each case applies bonuses gated by star. The added amount is usually Mg2AyV or Mg3AyV
        // plus the matching LvAy value times the user ability level. Cards without a case are
        // unchanged. Calls run in order, so a later call on the same stat builds on the earlier
        // result.
        switch (eCard)
        {
            case eCard.Assassin:
                SetAbilStatAtMergeLv(1, ref this.criticalDamage, this.criticalDamage + LvAy2V * UserAbilLv2);
                break;

            case eCard.Reaper:
                SetAbilStatAtMergeLv(2, ref this.summonRange, this.summonRange + Mg2AyV + LvAy1V * UserAbilLv1);
                break;

            case eCard.Ghost:
                SetAbilStatAtMergeLv(2, ref this.IptZone, this.IptZone + Mg2AyV);
                break;

            case eCard.SkeletonWarrior:
                SetAbilStatAtMergeLv(2, ref this.summonCount, this.summonCount + 1);
                break;

            case eCard.DeathHunter:
                SetAbilStatAtMergeLv(2, ref this.detectRange, this.detectRange + Mg2AyV + LvAy1V * UserAbilLv1);
                break;

            case eCard.DarkBat:
                SetAbilStatAtMergeLv(1, ref this.moveSpeed, this.moveSpeed + LvAy1V * UserAbilLv1);
                SetAbilStatAtMergeLv(2, ref this.summonCount, this.summonCount + 1);
                break;

            case eCard.Necromancer:
                SetAbilStatAtMergeLv(3, ref this.SkPer4, this.SkPer4 + GetUserAbilStat(2));
                break;

            case eCard.OrcWarrior:
                // The cast applies to LvAy2V before the multiply, so LvAy2V 2.5 at ability level 4
                // adds 8, not 10. Mg3AyV is truncated the same way.
                SetAbilStatAtMergeLv(3, ref this.hp,  this.hp + (int)Mg3AyV + (int)LvAy2V * UserAbilLv2);
                break;

            case eCard.OrcBomber:
                SetAbilStatAtMergeLv(2, ref this.moveSpeed, this.moveSpeed + Mg2AyV + LvAy1V * UserAbilLv1);
                break;

            case eCard.TaurenSlayer:
                SetAbilStatAtMergeLv(1, ref this.criticalDamage, this.criticalDamage + LvAy1V * UserAbilLv1);
                SetAbilStatAtMergeLv(3, ref this.hp, this.hp + (int)Mg3AyV + (int)LvAy2V * UserAbilLv2);
                break;

            case eCard.Wolfrider:
                SetAbilStatAtMergeLv(3, ref this.criticalDamage, this.criticalDamage + LvAy2V * UserAbilLv2);
                SetAbilStatAtMergeLv(3, ref this.criticalRate, this.criticalRate + Mg3AyV);
                break;

            case eCard.TrollArcher:
                SetAbilStatAtMergeLv(2, ref this.criticalRate, this.criticalRate + Mg2AyV + LvAy1V * UserAbilLv1);
                break;

            case eCard.Catapult:
                SetAbilStatAtMergeLv(2, ref this.moveSpeed, this.moveSpeed + Mg2AyV + LvAy1V * UserAbilLv1);
                break;

            case eCard.Voodooist:
                SetAbilStatAtMergeLv(3, ref this.criticalDamage, this.criticalDamage + LvAy2V * UserAbilLv2);
                SetAbilStatAtMergeLv(3, ref this.criticalRate, this.criticalRate + Mg3AyV);
                break;

            case eCard.Guard:
                SetAbilStatAtMergeLv(2, ref this.moveSpeed, this.moveSpeed + Mg2AyV + LvAy1V * UserAbilLv1);
                break;

            case eCard.Knight:
                SetAbilStatAtMergeLv(1, ref this.criticalDamage, this.criticalDamage + LvAy1V * UserAbilLv1);
                break;

            case eCard.Spearman:
                SetAbilStatAtMergeLv(2, ref this.attack, this.attack + (int)Mg2AyV + (int)LvAy1V * UserAbilLv1);
                break;

            case eCard.Archer:
                // For these cards the bonus is subtracted from attackSpeed, e.g. 1.5 - 0.2 - 0.05
                // × 2 = 1.2.
                SetAbilStatAtMergeLv(2, ref this.attackSpeed, this.attackSpeed - Mg2AyV - LvAy1V * UserAbilLv1);
                break;

            case eCard.Rogue:
                SetAbilStatAtMergeLv(2, ref this.attackSpeed, this.attackSpeed - Mg2AyV - LvAy1V * UserAbilLv1);
                break;

            case eCard.Haste:
                SetAbilStatAtMergeLv(2, ref this.TgtCnt, this.TgtCnt + (int)Mg2AyV);
                // The star-3 IptTime call reads the value left by the star-1 call. IptTime 5 at lv
                // 3 with SkPer3 0.5 gives 6.5. At star 3, with Mg3AyV 1, LvAy2V 0.2 and ability
                // level 5, it becomes 8.5.
                SetAbilStatAtMergeLv(1, ref this.IptTime, this.IptTime + lv * SkPer3);
                SetAbilStatAtMergeLv(3, ref this.IptTime, this.IptTime + Mg3AyV + LvAy2V * UserAbilLv2);
                break;

            case eCard.Meteor:
                SetAbilStatAtMergeLv(1, ref this.criticalRate, this.criticalRate + LvAy2V * UserAbilLv2);
                SetAbilStatAtMergeLv(3, ref this.criticalDamage, this.criticalDamage + Mg3AyV);
                break;

            case eCard.Poison:
                SetAbilStatAtMergeLv(2, ref this.criticalRate, this.criticalRate + Mg2AyV + LvAy1V * UserAbilLv1);
                SetAbilStatAtMergeLv(3, ref this.criticalDamage, this.criticalDamage + Mg3AyV + LvAy2V * UserAbilLv2);
                break;

            case eCard.Heal:
                // At star 2 or more, hp is replaced rather than increased: it becomes attack ×
                // (Mg2AyV + LvAy1V × UserAbilLv1) percent, truncated. For example, attack 200 with
                // 30 + 2 × 5 gives 80.
                SetAbilStatAtMergeLv(2, ref this.hp, (int)(this.attack * (Mg2AyV + LvAy1V * UserAbilLv1) * 0.01));
                // Heal's target count bonus needs only star 1, and its cast truncates LvAy2V
                // before the multiply.
                SetAbilStatAtMergeLv(1, ref this.TgtCnt, this.TgtCnt + (int)LvAy2V * UserAbilLv2);
                break;

            case eCard.Blackhole:
                SetAbilStatAtMergeLv(2, ref this.IptTime, this.IptTime + Mg2AyV + LvAy1V * UserAbilLv1);
                break;

            case eCard.Blizzard:
                SetAbilStatAtMergeLv(2, ref this.IptTime, this.IptTime + LvAy1V * UserAbilLv1);
                break;

            case eCard.RainofFire:
                SetAbilStatAtMergeLv(2, ref this.SkPer2, this.SkPer2 + Mg2AyV + LvAy1V * UserAbilLv1);
                break;

            case eCard.Eruption:
                SetAbilStatAtMergeLv(2, ref this.criticalRate, this.criticalRate + Mg2AyV + LvAy1V * UserAbilLv1);
                SetAbilStatAtMergeLv(3, ref this.criticalDamage, this.criticalDamage + Mg3AyV + LvAy2V * UserAbilLv2);
                break;

            case eCard.Lightning:
                SetAbilStatAtMergeLv(2, ref this.summonRange, this.summonRange + LvAy1V * UserAbilLv1);
                SetAbilStatAtMergeLv(3, ref this.IptTime, this.IptTime + Mg3AyV + LvAy2V * UserAbilLv2);
                SetAbilStatAtMergeLv(2, ref this.TgtCnt, this.TgtCnt + (int)Mg2AyV);
                break;

            case eCard.Wyvern:
                SetAbilStatAtMergeLv(2, ref this.criticalRate, this.criticalRate + LvAy1V * UserAbilLv1);
                SetAbilStatAtMergeLv(2, ref this.TgtCnt, this.TgtCnt + (int)Mg2AyV);
                // Mg2AyV raises both the target count and the attack count at star 2.
                SetAbilStatAtMergeLv(2, ref this.attackMaxCount, this.attackMaxCount + (int)Mg2AyV);
                break;

            case eCard.Sniper:
                SetAbilStatAtMergeLv(2, ref this.attackSpeed, this.attackSpeed - Mg2AyV - LvAy1V * UserAbilLv1);
                break;
        }
    }

    //최종 스탯에 반영할 어빌리티 스탯
    private void CalcLastStat()
    {
        // The CastleDamMagic option is parsed as an integer percent on every call, whatever the
        // card. int.Parse throws if the option text is not an integer.
        int gaourdAddTowerKeySkillValue = int.Parse(MNSpecData.instance.GetOption(eOptionType.CastleDamMagic).option_value);

        switch (eCard)
        {
            // For these magic cards at star 1 or more, hp is replaced by a share of the final
            // attack: the option percent plus the magic tower attribute. For example, attack 300
            // with option 50 and attribute 0.1 gives 300 × 0.6 = 180.
            case eCard.Meteor:
            case eCard.Lightning:
            case eCard.Blizzard:
            case eCard.RainofFire:
            case eCard.Eruption:
            case eCard.Blackhole:
            case eCard.Tornado:
            case eCard.Poison:
                SetAbilStatAtMergeLv(1, ref this.hp, Util.RoundToInt(this.attack * ((gaourdAddTowerKeySkillValue * 0.01f) + StatsAttribute.Masic_Tower_Attack_AttributeLoad())));
                break;
            case eCard.Vayne:
            case eCard.Heal:
                break;
            // Randolf and Garon get their Mg3AyV bonus, on IptTime and summonRange respectively,
            // only while UICaptSkillInfo.IsSetActive is true; star is not checked.
            case eCard.Randolf:
                if (UICaptSkillInfo.IsSetActive == true)
                {
                    this.IptTime += this.Mg3AyV;
                }
                break;
            case eCard.Garon:
                if (UICaptSkillInfo.IsSetActive == true)
                {
                    this.summonRange += this.Mg3AyV;
                }
                break;
            case eCard.CannonTower:
            case eCard.Reinforce:
            case eCard.Haste:
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Returns two arrays of formatted values for the skill descriptions. Slot 0 is built mostly
    /// from the two-star values (Mg2AyV, first ability) and slot 1 mostly from the three-star
    /// values (Mg3AyV, second ability). Fields are read as they stand, so the text reflects
    /// whichever refresh ran last. Float values follow the current culture when formatted with
    /// ToString.
    /// </summary>
    public string[][] GetMGSkillDescParam()
    {
        // Both slots start as the same defaultParam instance. Cards with no case, and cards that
        // set only slot 0, return that instance in the untouched slots.
        string[][] result = { defaultParam, defaultParam };

        switch (eCard)
        {
            case eCard.Assassin:
                result[0] = new string[] { (Mg2AyV + LvAy1V * UserAbilLv1).ToString() };
                result[1] = new string[] { 100.ToString() };
                break;
            case eCard.Reaper:
                result[0] = new string[] { (Mg2AyV + LvAy1V * UserAbilLv1).ToString() };
                result[1] = new string[] { IptZone.ToString(), TgtCnt.ToString(), (Mg3AyV + LvAy2V * UserAbilLv2).ToString() };
                break;
            case eCard.Ghost:
                result[0] = new string[] { Mg2AyV.ToString() };
                result[1] = new string[] { IptTime.ToString(), Util.ToInt(attack * (Mg3AyV + LvAy2V * UserAbilLv2) * 0.01f).ToString(), SkPer4.ToString() };
                break;
            case eCard.SkeletonWarrior:
                result[0] = new string[] { (1).ToString() };
                result[1] = new string[] { (Mg3AyV + LvAy2V * UserAbilLv2).ToString() };
                break;
            case eCard.DeathHunter:
                result[0] = new string[] { Mg2AyV.ToString() };
                result[1] = new string[] { IptTime.ToString(), Util.ToInt(attack * (Mg3AyV + LvAy2V * UserAbilLv2) * 0.01f).ToString(), SkPer4.ToString() };
                break;
            case eCard.Warlock:
                result[0] = new string[] { Mg2AyV.ToString() };
                result[1] = new string[] { Util.ToInt(attack * (Mg3AyV + GetUserAbilStat(2)) * 0.01f).ToString() };
                break;
            case eCard.DarkBat:
                result[0] = new string[] { (1).ToString() };
                result[1] = new string[] { SkPer1.ToString(), SkPer2.ToString(), Util.ToInt(attack * (Mg3AyV + GetUserAbilStat(2)) * 0.01f).ToString() };
                break;
            case eCard.BoneDragon:
                result[0] = new string[] { SkPer1.ToString(), SkPer2.ToString(), Util.ToInt(attack * (Mg2AyV + GetUserAbilStat(1)) * 0.01f).ToString() };
                result[1] = new string[] { IptZone.ToString(), IptTime.ToString(), Util.ToInt(attack * (Mg3AyV + GetUserAbilStat(2)) * 0.01f).ToString() };
                break;
            case eCard.Necromancer:
                // Necromancer's slot 0 subtracts the first ability stat from Mg2AyV instead of
                // adding it. Guard, Transmuter and OrcDefender do the same with the second ability
                // in slot 1.
                result[0] = new string[] { (Mg2AyV - GetUserAbilStat(1)).ToString() };
                // The int cast truncates: attack 200 and SkPer1 0.5 give 200 × 0.5 × 3 / 2 = 150.
                result[1] = new string[] { IptZone.ToString(), ((int)(attack * SkPer1 * 3.0f / 2.0f)).ToString() };
                break;
            case eCard.DarkPortal:
                result[0] = new string[] { attack.ToString(), IptTime.ToString(), SkPer1.ToString(), SkPer2.ToString() };
                break;
            case eCard.OrcWarrior:
                result[0] = new string[] { IptTime.ToString(), IptZone.ToString(), (Mg2AyV + GetUserAbilStat(1)).ToString(), Util.RoundToInt(SkPer1).ToString() };
                result[1] = new string[] { (Mg3AyV + GetUserAbilStat(2)).ToString() };
                break;
            case eCard.OrcBomber:
                result[0] = new string[] { (Mg2AyV + GetUserAbilStat(1)).ToString() };
                result[1] = new string[] { (Mg3AyV + GetUserAbilStat(2)).ToString(), (1).ToString() };
                break;
            case eCard.TaurenSlayer:
                result[0] = new string[] { Mg2AyV.ToString() };
                result[1] = new string[] { (Mg3AyV + GetUserAbilStat(2)).ToString() };
                break;
            case eCard.OrcChampion:
                result[0] = new string[] { (Mg2AyV + GetUserAbilStat(1)).ToString() };
                result[1] = new string[] { (Mg3AyV + GetUserAbilStat(2)).ToString() };
                break;
            case eCard.Wolfrider:
                result[0] = new string[] { SkPer2.ToString(), (Mg2AyV + GetUserAbilStat(1)).ToString() };
                result[1] = new string[] { Mg3AyV.ToString() };
                break;
            case eCard.TrollArcher:
                result[0] = new string[] { (Mg2AyV + GetUserAbilStat(1)).ToString() };
                result[1] = new string[] { (Mg3AyV + GetUserAbilStat(2)).ToString(), IptZone.ToString(), TgtCnt.ToString(), attack.ToString() };
                break;
            case eCard.BeastHunter:
                result[0] = new string[] { (Mg2AyV + GetUserAbilStat(1)).ToString() };
                // This value is not passed through Util.ToInt, so its text can show a fractional
                // part.
                result[1] = new string[] { IptTime.ToString(), (attack * (Mg3AyV + GetUserAbilStat(2)) * 0.01f).ToString() };
                break;
            case eCard.Catapult:
                result[0] = new string[] { Mg2AyV.ToString() };
                result[1] = new string[] { IptTime.ToString(), (attack * (Mg3AyV + GetUserAbilStat(2)) * 0.01f).ToString() };
                break;
            case eCard.Voodooist:
                result[0] = new string[] { Mg2AyV.ToString() };
                result[1] = new string[] { Mg3AyV.ToString() };
                break;
            case eCard.OrcWatchtower:
                result[0] = new string[] { attack.ToString() };
                break;
            case eCard.Guard:
                result[0] = new string[] { Mg2AyV.ToString() };
                result[1] = new string[] { (Mg3AyV - GetUserAbilStat(2)).ToString() };
                break;
            case eCard.Knight:
                result[0] = new string[] { Mg2AyV.ToString() };
                result[1] = new string[] { (Mg3AyV + GetUserAbilStat(2)).ToString() };
                break;
            case eCard.Spearman:
                result[0] = new string[] { Mg2AyV.ToString() };
                result[1] = new string[] { (Mg3AyV + GetUserAbilStat(2)).ToString() };
                break;
            case eCard.Paladin:
                result[0] = new string[] { (Mg2AyV + GetUserAbilStat(1)).ToString() };
                result[1] = new string[] { SkPer4.ToString(), (Mg3AyV + GetUserAbilStat(2)).ToString() };
                break;
            case eCard.Archer:
                result[0] = new string[] { Mg2AyV.ToString() };
                result[1] = new string[] { (Mg3AyV + GetUserAbilStat(2)).ToString(), IptZone.ToString(), TgtCnt.ToString() };
                break;
            case eCard.Musketeer:
                result[0] = new string[] { (Mg2AyV + GetUserAbilStat(1)).ToString(), TgtCnt.ToString() };
                result[1] = new string[] { (Mg3AyV + GetUserAbilStat(2)).ToString() };
                break;
            case eCard.Priest:
                result[0] = new string[] { (Mg2AyV + GetUserAbilStat(1)).ToString(), SkPer3.ToString() };
                result[1] = new string[] { SkPer4.ToString(), Util.ToInt(attack * (Mg3AyV + GetUserAbilStat(2)) * 0.01f).ToString(), Util.ToInt(attack * (Mg3AyV + GetUserAbilStat(2)) * 0.01f).ToString() };
                break;
            case eCard.GriffinRider:
                result[0] = new string[] { (Mg2AyV + GetUserAbilStat(2)).ToString(), SkPer2.ToString() };
                result[1] = new string[] { (Mg3AyV + GetUserAbilStat(2)).ToString() };
                break;
            case eCard.Rogue:
                result[0] = new string[] { Mg2AyV.ToString() };
                result[1] = new string[] { (Mg3AyV + GetUserAbilStat(2)).ToString() };
                break;
            case eCard.CannonTower:
                result[0] = new string[] { SkPer1.ToString() };
                break;
            case eCard.Haste:
                result[0] = new string[] { Mg2AyV.ToString() };
                result[1] = new string[] { Mg3AyV.ToString() };
                break;
            case eCard.Meteor:
                result[0] = new string[] { (Mg2AyV + GetUserAbilStat(1)).ToString() };
                result[1] = new string[] { Mg3AyV.ToString() };
                break;
            case eCard.Poison:
                result[0] = new string[] { Mg2AyV.ToString() };
                result[1] = new string[] { Mg3AyV.ToString() };
                break;
            case eCard.Heal:
                result[0] = new string[] { IptTime.ToString(), SkPer1.ToString(), (attack * (Mg2AyV + GetUserAbilStat(1)) * 0.01f).ToString() };
                result[1] = new string[] { IptTime.ToString() };
                break;
            case eCard.Blackhole:
                result[0] = new string[] { Mg2AyV.ToString() };
                result[1] = new string[] { (Mg3AyV + GetUserAbilStat(2)).ToString() };
                break;
            case eCard.Blizzard:
                // Util.ToInt of the scaled attack plus a float SkPer gives a float, so these texts
                // can also show decimals.
                result[0] = new string[] { IptZone.ToString(), TgtCnt.ToString(), IptTime.ToString(), (Util.ToInt(attack * SkPer1) + SkPer3).ToString(), (Util.ToInt(attack * SkPer2) + SkPer4).ToString() };
                result[1] = new string[] { (Mg3AyV + GetUserAbilStat(2)).ToString() };
                break;
            case eCard.RainofFire:
                result[0] = new string[] { (SkPer2 + Mg2AyV + GetUserAbilStat(1)).ToString() };
                result[1] = new string[] { SkPer1.ToString(), IptTime.ToString(), (attack * (Mg3AyV + GetUserAbilStat(2)) * 0.01f).ToString() };
                break;
            case eCard.Eruption:
                result[0] = new string[] { (Mg2AyV).ToString() };
                result[1] = new string[] { Mg3AyV.ToString() };
                break;
            case eCard.Tornado:
                result[0] = new string[] { Mg2AyV.ToString(), SkPer3.ToString() };
                result[1] = new string[] { (Mg3AyV + GetUserAbilStat(2)).ToString() };
                break;
            case eCard.Lightning:
                result[0] = new string[] { Mg2AyV.ToString() };
                result[1] = new string[] { Mg3AyV.ToString() };
                break;
            case eCard.Gargoyle:
                result[0] = new string[] { (Mg2AyV + GetUserAbilStat(1)).ToString() };
                result[1] = new string[] { IptZone.ToString(), TgtCnt.ToString(), (Mg3AyV + GetUserAbilStat(2)).ToString() };
                break;
            case eCard.Transmuter:
                result[0] = new string[] { (Mg2AyV).ToString() };
                result[1] = new string[] { (Mg3AyV - GetUserAbilStat(2)).ToString() };
                break;
            case eCard.Wyvern:
                result[0] = new string[] { Mg2AyV.ToString() };
                result[1] = new string[] { Mg3AyV.ToString(), (1).ToString() };
                break;
            case eCard.Succubus:
                result[0] = new string[] { SkPer2.ToString(), (attack * Mg2AyV * 0.01f).ToString() };
                result[1] = new string[] { Mg3AyV.ToString(), (Mg3AyV + GetUserAbilStat(2)).ToString() };
                break;

            // Deina uses fixed parameters in both slots.
            case eCard.Deina:
                result[0] = new string[] { "1" };
                result[1] = new string[] { "1" };
                break;
            case eCard.ElvenBallistar:
                result[0] = new string[] { detectRange.ToString(), attackMaxCount.ToString() };
                break;
            case eCard.Sniper:
                // Shows attackSpeed minus Mg2AyV and the first ability stat, reading attackSpeed
                // as it currently stands.
                result[0] = new string[] { (attackSpeed - (Mg2AyV + GetUserAbilStat(1))).ToString() };
                result[1] = new string[] { (Mg3AyV + GetUserAbilStat(2)).ToString() };
                break;
            case eCard.OrcDefender:
                result[0] = new string[] { IptTime.ToString(), ((Mg2AyV + GetUserAbilStat(1)) * 0.01f).ToString() };
                result[1] = new string[] { (Mg3AyV - GetUserAbilStat(2)).ToString() };
                break;
            // DarkSlime has a case but sets nothing, so both slots keep defaultParam.
            case eCard.DarkSlime:
                break;
        }

        return result;
    }

    public int GetLvAbilMgIcon(int index)
    { 
        // The parameter hides the field index, so here index is the ability slot, clamped to 0 or
        // 1: -3 becomes 0 and 5 becomes 1.
        index = Mathf.Clamp(index, 0, 1);

        // Returns an eSpriteAbilityIcon value as an int. Cards not listed get att for slot 0 and
        // cri for slot 1.
        switch (eCard)
        {
            case eCard.Assassin:
                if (index == 0)
                    return (int)eSpriteAbilityIcon.att;
                else
                    return (int)eSpriteAbilityIcon.hp;
            case eCard.DarkBat:
                if (index == 0)
                    return (int)eSpriteAbilityIcon.hp;
                else
                    return (int)eSpriteAbilityIcon.cri;
            case eCard.TaurenSlayer:
                if (index == 0)
                    return (int)eSpriteAbilityIcon.hp;
                else
                    return (int)eSpriteAbilityIcon.cri;
            case eCard.Knight:
                if (index == 0)
                    return (int)eSpriteAbilityIcon.hp;
                else
                    return (int)eSpriteAbilityIcon.cri;
            case eCard.Meteor:
                if (index == 0)
                    return (int)eSpriteAbilityIcon.att;
                else
                    return (int)eSpriteAbilityIcon.hp;
            case eCard.Heal:
                if (index == 0)
                    return (int)eSpriteAbilityIcon.att;
                else
                    return (int)eSpriteAbilityIcon.hp;
            case eCard.Tornado:
                if (index == 0)
                    return (int)eSpriteAbilityIcon.hp;
                else
                    return (int)eSpriteAbilityIcon.cri;
            case eCard.Succubus:
                if (index == 0)
                    return (int)eSpriteAbilityIcon.hp;
                else
                    return (int)eSpriteAbilityIcon.cri;
            default:
                if (index == 0)
                    return (int)eSpriteAbilityIcon.att;
                else
                    return (int)eSpriteAbilityIcon.cri;
        }
    }

    public float GetUserAbilStat(int i)
    {
        // 1 selects the first ability; any other value, including 0 or 3, selects the second.
        // Example: LvAy1V 1.5 at UserAbilLv1 4 gives 6.
        if(i == 1)
        {
            return LvAy1V * UserAbilLv1;
        }
        else
        {
            return LvAy2V * UserAbilLv2;
        }
    }
}
