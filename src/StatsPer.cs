/// <summary>
/// Per-unit stat multipliers that buffs and debuffs change during a battle (CharEntity._myStatsPer).
/// Attack, attack speed, defence and move speed multiply or divide the base stat, so 1 leaves it
/// unchanged; _reflectPer is the share of damage taken that is sent back, 0 for none.
/// </summary>
[System.Serializable]
public class StatsPer
{
    public float _attackPer = 1f;
    public float _attackSpeed = 1f;
    public float _defencePer = 1f;
    public float _moveSpeedPer = 1f;
    public float _reflectPer = 0f;

    /// <summary>
    /// Back to no buff, as a unit is (re)initialised.
    /// </summary>
    public void ResetData()
    {
        _attackPer = 1f;
        _attackSpeed = 1f;
        _defencePer = 1f;
        _moveSpeedPer = 1f;
        _reflectPer = 0f;
    }
}
