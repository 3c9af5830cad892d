using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class StatsAttributeTests
{
    // The talent page as the server sends it: learned cells (idx = AttributeType + 1, by idx) with points,
    // each talent's amount per point in spec_attribute, the masteries opening at 10/20/30/40 points.
    public StatsAttributeTests()
    {
        GameData.FreshWorld();
        GameData.Managers();
        GameData.Option(eOptionType.TalentOpenPoint, "10,20,30,40");
        Dictionary<AttributeType, float> values = new Dictionary<AttributeType, float>
        {
            { AttributeType.NEAR_ATTACK, 2f }, { AttributeType.TOWER_HP_1, 1f }, { AttributeType.TOWER_HP_2, 3f },
            { AttributeType.MASTER_TOWER_HP, 5f }, { AttributeType.MASTER_TOWER_ATTACK, 10f },
            { AttributeType.ATTACK_SPEED, 5f }, { AttributeType.GOLD, 5f }, { AttributeType.CARD_REGEN, 0.25f },
        };
        for (int i = 1; i <= 34; i++)
        {
            float value;
            values.TryGetValue((AttributeType)(i - 1), out value);
            MNUserData.instance._spec_attribute.Add(new characteristicAttributeData { Idx = i, Value = value });
        }
        MNUserData.instance.attribute_page = 1;
        MNUserData.instance._attribute_local_data.Add(new List<characteristicData>
        {
            Learned(AttributeType.TOWER_HP_1, 2), Learned(AttributeType.GOLD, 2), Learned(AttributeType.NEAR_ATTACK, 3),
            Learned(AttributeType.TOWER_HP_2, 1), Learned(AttributeType.CARD_REGEN, 4), Learned(AttributeType.ATTACK_SPEED, 2),
        });

        GameObject screen = new GameObject("CvsCharacteristic");
        screen.SetActive(false);
        screen.AddComponent<CharacteristicManager>().DataCharacteristicAdd();
    }

    static characteristicData Learned(AttributeType type, int point)
    {
        return new characteristicData { page = 1, idx = (int)type + 1, point = point };
    }

    [Fact]
    public void NormalTalentsGiveTheirAmountPerPointAsAPercentOfTheFigure()
    {
        // Melee attack: 2% a point, 3 points, on 200 attack.
        Assert.Equal(12f, StatsAttribute.Attack_AttributeLoad(eUnitTrait.Melee, 200), 3);
        Assert.Equal(0f, StatsAttribute.Attack_AttributeLoad(eUnitTrait.Ranged, 200), 3);
        // Stage gold: 5% a point, 2 points.
        Assert.Equal(20f, StatsAttribute.Gold_AttributeLoad(200), 3);
        // The attack interval shrinks by 10%: the whole new value.
        Assert.Equal(1.8f, StatsAttribute.AttackSpeed_AttributeLoad(2f), 3);
        // Draw cooldown is a plain amount of seconds: 0.25 a point, 4 points.
        Assert.Equal(1f, StatsAttribute.Card_CoolDown_AttributeLoad(), 3);
    }

    [Fact]
    public void MasteriesGiveTheirAmountOnceReached()
    {
        // Castle HP: tower HP 1 (2%) and 2 (3%), before the mastery opens.
        CharacteristicManager.CheckMasterOn(5);
        Assert.Equal(50f, StatsAttribute.Hp_AttributeLoad(eUnitTrait.Castle, 1000), 3);
        Assert.Equal(0f, StatsAttribute.Master_Attack_Attribute(eUnitTrait.Castle, 100), 3);

        // At 40 points every mastery is reached: +5% castle HP, +10% castle attack.
        CharacteristicManager.CheckMasterOn(40);
        Assert.Equal(100f, StatsAttribute.Hp_AttributeLoad(eUnitTrait.Castle, 1000), 3);
        Assert.Equal(10f, StatsAttribute.Master_Attack_Attribute(eUnitTrait.Castle, 100), 3);
        Assert.Equal(0f, StatsAttribute.Hp_AttributeLoad(eUnitTrait.Tanker, 1000), 3);
    }
}
