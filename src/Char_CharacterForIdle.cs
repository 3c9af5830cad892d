/*
 * Combat helpers for the battle: a short-lived area attacker that strikes every frame until its
 * attack-speed window runs out and then dies, a burning aura that damages nearby opposing units on
 * a timer, a magic-circle effect toggler sized by its character's card data, and a small
 * serializable card record. The attacker and the aura both read the opposing team's list from
 * MNBattle.instance and step the loop index back when a hit reports true.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharRangeDot : CharCharacter
{
    public float _time;
    /// <summary>
    /// Seconds since Init; compared against GetAttackSpeed as the lifetime of the attack, not as a
    /// cooldown.
    /// </summary>
    public float _attackTime;
    public ParticleSystem[] _particle;

    /// <summary>
    /// Set by Init and cleared once the lifetime ends, so Death is reached only once.
    /// </summary>
    bool _initUpdate;
    public eDotType _dotType;
    /// <summary>
    /// Setting targetPos to All before base.Init lets Attack hit flying units as well as ground
    /// ones.
    /// </summary>
    public override void Init()
    {
        _initUpdate = true;
        _stop = true;
        _attackTime = 0.0f;
        _particle[0].gameObject.SetActive(true);
        _myStats.targetPos = eSummonPos.All;
        base.Init();
    }
    /// <summary>
    /// Attack runs on every call while the elapsed time is below GetAttackSpeed; for example 0.5
    /// seconds at 60 frames per second gives about 30 Attack calls before Death.
    /// </summary>
    public override void UpdateFSM()
    {
        if (!_initUpdate)
            return;
        _attackTime += Time.deltaTime;
        if (_attackTime < GetAttackSpeed())
        {
            Attack();
            return;
        }
        _initUpdate = false;
        _dotType = eDotType.None;
        Death();
    }
    /// <summary>
    /// Ground targets always qualify; flying ones only when targetPos is All or Flying. count rises
    /// for each qualifying target whether or not BeHit returns true, and stops the loop at
    /// attackMaxCount.
    /// </summary>
    public override int Attack(CCData ccData = null, int addDamage = 0, string hitEffectName = "", CCData[] ccDataList = null, float addAttackRange = 0)
    {
        int count = 0;
        List<CharCharacter> hitList = null;
        if (_teamType == eTeamType.My)
            hitList = MNBattle.instance._enemyList;
        else if (_teamType == eTeamType.Enemy)
            hitList = MNBattle.instance._myList;
        for (int i = 0; i < hitList.Count; i++)
        {
            if (count >= _myStats.attackMaxCount)
                break;
            if (HitTest(hitList[i]))
            {
                if (hitList[i]._myStats.summonPos == eSummonPos.Ground
                   || (hitList[i]._myStats.summonPos == eSummonPos.Flying && (_myStats.targetPos == eSummonPos.All || _myStats.targetPos == eSummonPos.Flying)))
                {
                    // A true result is treated as the target leaving the list, so i steps back to
                    // avoid skipping the next element.
                    if (hitList[i].BeHit(this))
                        i--;
                    ++count;
                }
            }
        }
        return count;
    }
}

public class Immolation : MonoBehaviour
{
    /// <summary>
    /// Seconds between burns; _burnTime accumulates toward it.
    /// </summary>
    [System.NonSerialized] public float _burnDelay;
    [System.NonSerialized] float _burnTime;
    [System.NonSerialized] public float _burnRange;
    [System.NonSerialized] public int _burnDamage;
    [System.NonSerialized] public eSummonPos _burnAttackPos;
    [System.NonSerialized] bool _burnOn;
    /// <summary>
    /// Deactivating the GameObject also stops FixedUpdate, so turning the aura off halts the timer
    /// as well as the flag.
    /// </summary>
    public bool BurnOn
    {
        get { return _burnOn; }
        set
        {
            _burnOn = value;
            this.gameObject.SetActive(_burnOn);
        }
    }
    [System.NonSerialized] public int _targetMaxCount = 4;
    [System.NonSerialized] public CharCharacter _owner;
    void FixedUpdate()
    {
        UpdateAroundBurn();
    }
    /// <summary>
    /// When the timer reaches the delay it is reset to zero, not reduced, so any overshoot is
    /// dropped.
    /// </summary>
    void UpdateAroundBurn()
    {
        if (!_burnOn)
            return;
        _burnTime += Time.deltaTime;
        if (_burnDelay <= _burnTime)
        {
            _burnTime = 0.0f;
            AttackBurn();
        }
    }
    /// <summary>
    /// Only Unit targets count toward _targetMaxCount, and the cap is checked before the position
    /// and range filters.
    /// </summary>
    void AttackBurn()
    {
        int count = 0;
        List<CharCharacter> hitList = null;
        if (_owner._teamType == eTeamType.My)
            hitList = MNBattle.instance._enemyList;
        else if (_owner._teamType == eTeamType.Enemy)
            hitList = MNBattle.instance._myList;
        for (int i = 0; i < hitList.Count; i++)
        {
            if (hitList[i]._myStats.type == eUnitType.Unit)
            {
                if (count >= _targetMaxCount)
                    break;
                if (_burnAttackPos == eSummonPos.All || hitList[i]._myStats.summonPos == _burnAttackPos)
                {
                    if (HitTest(hitList[i], _burnRange))
                    {
                        ++count;
                        hitList[i].OnHitEffect(eCard.None, "FX_Critical", "FX_Immolation_002");
                        if (hitList[i].HitDamage(_burnDamage, false, Color.gray))
                            i--;
                    }
                }
            }
        }
    }

    /// <summary>
    /// First tests along x, then, if x hits, calls itself once with checkY and backAttack set to
    /// test y over position ± range. The target spans its centre (_centerPos when set, else
    /// _transform) ± hitRange. Against Enemy targets the x span is [x, x + range]: x = 0, range 2,
    /// target at 3 with hitRange 1.5 gives [1.5, 4.5], which overlaps [0, 2].
    /// </summary>
    bool HitTest(CharCharacter target, float attackRange, bool backAttack = false, bool checkY = false)
    {
        bool isHit = false;
        eTeamType target_teamType = target._teamType;
        if (checkY || target_teamType == eTeamType.Enemy)
        {
            float _hitRange = checkY ? this.transform.position.y : this.transform.position.x;
            float _attackStartPos = _hitRange - (backAttack ? attackRange : 0);
            float _attackEndPos = _hitRange + attackRange;
            float _distance = checkY ? target._transform.position.y : target._transform.position.x;
            if (target._centerPos != null)
                _distance = checkY ? target._centerPos.position.y : target._centerPos.position.x;
            float _targetStartPos = _distance - target._myStats.hitRange;
            float _targetEndPos = _distance + target._myStats.hitRange;
            if (_attackStartPos <= _targetEndPos && _attackEndPos >= _targetStartPos)
            {
                isHit = true;
            }
            else
            {
                isHit = false;
            }
        }
        else if (target_teamType == eTeamType.My)
        {
            // Against My targets the span extends toward lower x, and the test needs the target's
            // start at or below the attack start and its end at or above x − range.
            float _hitRange = checkY ? this.transform.position.y : this.transform.position.x;
            float _attackStartPos = _hitRange + (backAttack ? attackRange : 0.0f);
            float _attackEndPos = _hitRange - attackRange - 0.0f;
            float _distance = checkY ? target._transform.position.y : target._transform.position.x;
            if (target._centerPos != null)
                _distance = checkY ?target._centerPos.position.y : target._centerPos.position.x;
            float _targetStartPos = _distance - target._myStats.hitRange;
            float _targetEndPos = _distance + target._myStats.hitRange;
            if (_attackStartPos >= _targetStartPos && _attackEndPos <= _targetEndPos)
            {
                isHit = true;
            }
            else
            {
                isHit = false;
            }
        }
        if (isHit && !checkY)
            isHit = HitTest(target, attackRange, true, true);
        return isHit;
    }
}

public    class MagicCircle : MonoBehaviour
{
    public GameObject _goFxMagic;
    public GameObject _goMagic;
    public Transform _tsRoot;
    public CharCharacter _char;
    /// <summary>
    /// Turning _goFxMagic off and then on re-enables it even when it was already active, while
    /// _goMagic is hidden.
    /// </summary>
    public void OnSkill()
    {
        this.gameObject.SetActive(true);
        _goMagic.SetActive(false);
        _goFxMagic.SetActive(false);
        _goFxMagic.SetActive(true);
    }
    public void OnMagic()
    {
        this.gameObject.SetActive(true);
        _goMagic.SetActive(false);
        _goMagic.SetActive(true);
        _goFxMagic.SetActive(false);
    }

    /// <summary>
    /// Scales the root uniformly by the card's IptZone each frame while the character is active.
    /// </summary>
    void Update()
    {
        if (_char != null && _char.gameObject.activeSelf)
        {
            _tsRoot.localScale = new Vector3(_char.GetCardData().IptZone, _char.GetCardData().IptZone, _char.GetCardData().IptZone);
        }
    }
}

[System.Serializable]
public class SmallCardData
{
    public int index;
    public int star;
    public eCard eCard;
    public int lv;

    public void CopyCardBasic(CardBasic data)
    {
        this.index = data.index;
        this.star = data.star;
        this.eCard = data.eCard;
        this.lv = data.lv;
    }
};
