/*
 * Sets up a thrown axe that faces its team, shows one of two sprites by star level, and leaves
 * each frame's arc movement to MNUnitBehaviour.MoveProjectileArrow. On a hit, star 3 or above adds
 * a bleeding effect to the arrow attack.
 */
using UnityEngine;

//짐승사냥꾼 발사체
public class CharBeastHuntersAxe : CharCharacter
{
    [Header("회전값 : 값이 높으면 회전 커짐")]
    public float _rotateValue = 300f;
    [Header("Y축 중력값 : 값이 높으면 곡선이 낮음 ")]
    public float _gravityValue = 1.5f;

    public Sprite[] _sprAxeList;
    public SpriteRenderer _sprAxe;
    public float 뭐지한글변수 = 1.0f;

    private int _bleedSkillMergeLevel = 3;            // 출혈 스킬 머지 레벨
    private float _bleedDamage = 100f;            // 출혈 데미지
    

    public override void Init()
    {
        base.Init();
        _isRangeAttacker = true;
        if (_teamType == eTeamType.Enemy)
            _transform.localScale = new Vector2(Mathf.Abs(_transform.localScale.x) * -1, _transform.localScale.y);
        else
            _transform.localScale = new Vector2(Mathf.Abs(_transform.localScale.x), _transform.localScale.y);
        _transform.rotation = Quaternion.Euler(0, 0, 0);
        _transform.localRotation = Quaternion.Euler(0, 0, 0);
        // Only exactly 3 stars selects the second sprite. Any other star count uses the first.
        if (_myStats.star == 3)
            _sprAxe.sprite = _sprAxeList[1];
        else
            _sprAxe.sprite = _sprAxeList[0];

    }

    public override void MoveProjectile()
    {
        MNUnitBehaviour.instance.MoveProjectileArrow(this, _gravityValue, _rotateValue);
    }

    public override int Attack(CCData ccData = null, int addDamage = 0, string hitEffectName = "", CCData[] ccDataList = null, float addAttackRange = 0.0f)
    {
        if (_myStats.star >= _bleedSkillMergeLevel) // 출혈 스킬 머지레벨에 도달하면
        {
            CardBasic cardData = MNSpecData.instance.GetCardData(eCard.BeastHunter);
            CCData cc = new CCData();
            cc._type = eCCType.Bleeding;
            cc._time = cardData.IptTime;
            // Example: attack 200, Mg3AyV 50, LvAy2V 5 and UserAbilLv2 2 give 2 × (50 + 5 × 2) =
            // 120 bleed value.
            cc._value = (_myStats.attack * 0.01f) * (_myStats.Mg3AyV + _myStats.LvAy2V * _myStats.UserAbilLv2);
            return MNUnitBehaviour.instance.AttackArrow(this, cc);
        }
        else  // 출혈 스킬 머지레벨에 도달하지 못하면
            return MNUnitBehaviour.instance.AttackArrow(this);
    }

}
