using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Bonuses from the player's talents (attributes). The learned points of the current talent page
/// are CharacteristicManager.characteristicList (entry idx = AttributeType + 1; the four mastery
/// entries, idx 31 to 34, hold 1 once their threshold is reached); each talent's amount per point
/// is MNUserData._spec_attribute[idx - 1].Value. A normal talent gives Value × points, a mastery
/// gives Value once reached, as CharacteristicCellData.ValueTxT shows them. Amounts applied to a
/// figure are percentages of it; the cooldown, range, count and time talents are plain amounts.
/// </summary>
public static class StatsAttribute
{
    /// <summary>
    /// What the player's talents give for one attribute: 0 when not learned.
    /// </summary>
    static float GetAttributeValue(AttributeType type)
    {
        int idx = (int)type + 1;
        List<characteristicData> learned = CharacteristicManager.characteristicList;
        if (learned == null || MNUserData.instance == null)
            return 0f;

        characteristicData data = learned.Find(x => x != null && x.idx == idx);
        if (data == null || data.point <= 0)
            return 0f;

        List<characteristicAttributeData> spec = MNUserData.instance._spec_attribute;
        if (!spec.IsSafeRange(idx - 1))
            return 0f;

        // Masteries (idx above 30) give their value once; normal talents give it per point.
        if (idx > 30)
            return spec[idx - 1].Value;
        return spec[idx - 1].Value * data.point;
    }

    static float Percent(float baseValue, float percent)
    {
        return baseValue * percent * 0.01f;
    }

    /// <summary>
    /// Attack the talents add for a unit of this trait: melee and ranged unit attack, magic
    /// effect, and tower attack for the castle.
    /// </summary>
    public static float Attack_AttributeLoad(eUnitTrait trait, int attack)
    {
        switch (trait)
        {
            case eUnitTrait.Melee:
                return Percent(attack, GetAttributeValue(AttributeType.NEAR_ATTACK));
            case eUnitTrait.Ranged:
                return Percent(attack, GetAttributeValue(AttributeType.LONG_ATTACK));
            case eUnitTrait.Magic:
                return Percent(attack, GetAttributeValue(AttributeType.MASIC_EFFECT));
            case eUnitTrait.Castle:
                return Percent(attack, GetAttributeValue(AttributeType.TOWER_ATTACK));
        }
        return 0f;
    }

    /// <summary>
    /// HP the talents add: tanker HP for tankers; both tower HP talents and the tower HP mastery
    /// for the castle. The flying and healer HP talents name no trait and are not applied here.
    /// </summary>
    public static float Hp_AttributeLoad(eUnitTrait trait, int hp)
    {
        switch (trait)
        {
            case eUnitTrait.Tanker:
                return Percent(hp, GetAttributeValue(AttributeType.TANKER_HP));
            case eUnitTrait.Castle:
                return Percent(hp, GetAttributeValue(AttributeType.TOWER_HP_1)
                                   + GetAttributeValue(AttributeType.TOWER_HP_2)
                                   + GetAttributeValue(AttributeType.MASTER_TOWER_HP));
        }
        return 0f;
    }

    /// <summary>
    /// Attack the merge talents add at one, two or three merged cards (star 1 to 3). The castle is
    /// never merged.
    /// </summary>
    public static float Merge_Attack_AttributeLoad(eUnitTrait trait, int star, int attack)
    {
        if (trait == eUnitTrait.Castle)
            return 0f;
        switch (star)
        {
            case 1: return Percent(attack, GetAttributeValue(AttributeType.ONE_MERGE_ATTACK));
            case 2: return Percent(attack, GetAttributeValue(AttributeType.TWO_MERGE_ATTACK));
            case 3: return Percent(attack, GetAttributeValue(AttributeType.THREE_MERGE_ATTACK));
        }
        return 0f;
    }

    /// <summary>
    /// HP the merge talents add at star 1 to 3; none for the castle.
    /// </summary>
    public static float Merge_Hp_AttributeLoad(eUnitTrait trait, int star, int hp)
    {
        if (trait == eUnitTrait.Castle)
            return 0f;
        switch (star)
        {
            case 1: return Percent(hp, GetAttributeValue(AttributeType.ONE_MERGE_HP));
            case 2: return Percent(hp, GetAttributeValue(AttributeType.TWO_MERGE_HP));
            case 3: return Percent(hp, GetAttributeValue(AttributeType.THREE_MERGE_HP));
        }
        return 0f;
    }

    /// <summary>
    /// Attack the attack masteries add: the tower mastery for the castle, the unit mastery for
    /// melee, ranged and tanker units.
    /// </summary>
    public static float Master_Attack_Attribute(eUnitTrait trait, int attack)
    {
        switch (trait)
        {
            case eUnitTrait.Castle:
                return Percent(attack, GetAttributeValue(AttributeType.MASTER_TOWER_ATTACK));
            case eUnitTrait.Melee:
            case eUnitTrait.Ranged:
            case eUnitTrait.Tanker:
                return Percent(attack, GetAttributeValue(AttributeType.MASTER_UNIT_ATTACK));
        }
        return 0f;
    }

    /// <summary>
    /// The new attack interval after the attack-speed talent: shorter by its percentage, so units
    /// attack more often. Returns the whole value, not a bonus.
    /// </summary>
    public static float AttackSpeed_AttributeLoad(float attackSpeed)
    {
        return attackSpeed - Percent(attackSpeed, GetAttributeValue(AttributeType.ATTACK_SPEED));
    }

    /// <summary>
    /// Critical chance the talent adds, as a percentage of the card's own chance.
    /// </summary>
    public static float Critical_Percent_AttributeLoad(float criticalRate)
    {
        return Percent(criticalRate, GetAttributeValue(AttributeType.CRITICAL_PERCENT));
    }

    /// <summary>
    /// Critical damage the talent adds, as a percentage of the card's own critical damage.
    /// </summary>
    public static float Critical_Damage_AttributeLoad(float criticalDamage)
    {
        return Percent(criticalDamage, GetAttributeValue(AttributeType.CRITICAL_DAMAGE));
    }

    /// <summary>
    /// Seconds the card-regen talent takes off the draw delay.
    /// </summary>
    public static float Card_CoolDown_AttributeLoad()
    {
        return GetAttributeValue(AttributeType.CARD_REGEN);
    }

    /// <summary>
    /// Seconds the boss-cooldown talent takes off the hero skill cooldown.
    /// </summary>
    public static float Boss_CoolDown_AttributeLoad()
    {
        return GetAttributeValue(AttributeType.BOSS_COOLDOWN);
    }

    /// <summary>
    /// Seconds a merge-speed talent (TWO_MERGE_DELAY or THREE_MERGE_DELAY) takes off that merge's
    /// production time.
    /// </summary>
    public static float Merge_CoolDown_AttributeLoad(AttributeType type)
    {
        return GetAttributeValue(type);
    }

    /// <summary>
    /// Extra gold on a stage reward, as a percentage of it.
    /// </summary>
    public static float Gold_AttributeLoad(int gold)
    {
        return Percent(gold, GetAttributeValue(AttributeType.GOLD));
    }

    /// <summary>
    /// Extra experience on a stage reward, as a percentage of it.
    /// </summary>
    public static float Exp_AttributeLoad(int exp)
    {
        return Percent(exp, GetAttributeValue(AttributeType.EXP));
    }

    /// <summary>
    /// Extra wonder stones on a stage reward, as a percentage of them.
    /// </summary>
    public static float Stone_AttributeLoad(int stone)
    {
        return Percent(stone, GetAttributeValue(AttributeType.BASIC_STON_GET));
    }

    /// <summary>
    /// The magic-attack talent as a fraction (10% gives 0.1), added to the castle magic damage
    /// share.
    /// </summary>
    public static float Masic_Tower_Attack_AttributeLoad()
    {
        return GetAttributeValue(AttributeType.MASIC_TOWER_ATTACK) * 0.01f;
    }

    /// <summary>
    /// Summon range the talent adds, in world units.
    /// </summary>
    public static float Summons_Ranged_AttributeLoad()
    {
        return GetAttributeValue(AttributeType.SUMMONS_RNAGE_UP);
    }

    /// <summary>
    /// Wonder points the talent takes off what a wonder card needs, as a percentage of it.
    /// </summary>
    public static float WonderCard_Need_PointDown_AttributeLoad(float needPoint)
    {
        return Percent(needPoint, GetAttributeValue(AttributeType.WONDERCODE_POINT_DOWN));
    }

    /// <summary>
    /// Extra wonder cards the player may hold, from the mastery (its value once reached).
    /// </summary>
    public static float WonderCard_Add()
    {
        return GetAttributeValue(AttributeType.MASTER_MAX_WONDER_CARD);
    }

    /// <summary>
    /// Seconds the energy-regen talent adds to the elapsed energy time.
    /// </summary>
    public static float Energy_Time_Attribute()
    {
        return GetAttributeValue(AttributeType.ENERGY_REGEN);
    }

    /// <summary>
    /// HP the castle regains per tick from the tower-recovery talent, as a percentage of its HP.
    /// </summary>
    public static float Dot_Tower_Hp_Up(int hp)
    {
        return Percent(hp, GetAttributeValue(AttributeType.TOWER_RECOVERY));
    }
}
