/*
 * Flies a pooled griffin hammer straight at its target and chains on hit to further characters of
 * the opposing list that are in range. On the first hit it may also call a lightning stun. Each
 * bounce retargets the hammer, restarts its flight from where it is, triples its speed from the
 * base value and lowers its attack. When no next target is found, or the chain list is over
 * TgtCnt, the hammer returns to the pool. Init undoes all of these changes so the pooled object
 * starts fresh.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;

public class CharGriffinHammer : CharCharacter
{
    [Header("회전값 : 값이 높으면 회전 커짐")]
    public float _rotateValue = 300.0f; // 발사체 회전값
    [Header("Y축 중력값 : 값이 높으면 곡선이 낮음 ")]
    public float _gravityValue = 1.5f; // 발사체 중력값

    public CardBasic _heroCard;
    /// <summary>
    /// Speed at the start of a throw; bounce speed is three times this value and does not compound.
    /// </summary>
    public float _baseMoveSpeed;
    /// <summary>
    /// Each hammer keeps its own counter, and each Init resets it to 0.
    /// </summary>
    private int _chainAtkCount;
    private int mergeLvLightning = 3;

    /// <summary>
    /// Every character this throw has struck or is heading for; Contains on it stops the chain from
    /// visiting a character twice.
    /// </summary>
    public List<CharCharacter> _chainTargetList = new List<CharCharacter>();

    public override void Init()
    {
        base.Init();

        _isRangeAttacker = true;
        // Undoes the tripled speed that a previous chain may have left on the pooled object.
        _myStats.moveSpeed = _baseMoveSpeed;

        _chainTargetList.Clear();

        _chainAtkCount = 0;

        _heroCard = MNSpecData.instance.GetCardData(eCard.GriffinRider);
        // 방향 설정
        if (_teamType == eTeamType.Enemy)
        {
            _transform.localScale = new Vector2(Mathf.Abs(_transform.localScale.x) * -1, _transform.localScale.y);
        }
        else
        {
            _transform.localScale = new Vector2(Mathf.Abs(_transform.localScale.x), _transform.localScale.y);
        }

        // 기본 로테이션값으로 회전시킴 (Y축이 90의 배수일때)
        _transform.rotation = Quaternion.Euler(0, 0, 0);
        _transform.localRotation = Quaternion.Euler(0, 0, 0);
    }
    public override void MoveProjectile()
    {
        MNUnitBehaviour.instance.MoveProjectileStraight(this, _rotateValue, false, false);
    }
    public override int Attack(CCData ccData = null, int addDamage = 0, string hitEffectName = "", CCData[] ccDataList = null, float addAttackRange = 0.0f)
    {
        // 역할둘 (데미지)
        if (HitTest(_csCharTarget, 0f, false))
        {
            // 그리핀 타격음
            MGSound.instance.playEff("tws_sfx_human_griffon_attack");

            // 피격
            _csCharTarget.BeHit(this, null, 0, "FX_GriffinRider_Damage");
            // The list only grows during a throw, so its Count is 1 only right after the first
            // hit; the lightning roll therefore happens at most once per throw.
            _chainTargetList.Add(_csCharTarget);

            // 그리핀 인간 체인라이트닝 패시브 발현 확률 10% (Mg3, Ay2 아이템 옵션에 따라 추가 확률) (단위 1%)            
            if (_chainTargetList.Count == 1)
            {
                AddLightning();
            }

            // 체인타겟수가 최대타겟수 이하면 체인인데이션 체크
            if (_chainTargetList.Count <= _myStats.TgtCnt)
            {
                List<CharCharacter> _targetList = null;

                if (this._teamType == eTeamType.My)
                {
                    _targetList = MNBattle.instance._enemyList;
                }
                else if (this._teamType == eTeamType.Enemy)
                {
                    _targetList = MNBattle.instance._myList;
                }

                CharCharacter _tempTarget = null;
                // Takes the first character in list order that has a team, has not been chained,
                // and is within the griffin card's IptZone. This is not necessarily the nearest
                // one.
                for (int i = 0; i < _targetList.Count; i++)
                {
                    if (_targetList[i]._teamType != eTeamType.None)
                    {
                        if (!_chainTargetList.Contains(_targetList[i]))
                        {
                            // 원래 사정거리 대신 540 적용.
                            if (HitTest(_targetList[i], _heroCard.IptZone, true, eTeamType.None, false, false))
                            {
                                _tempTarget = _targetList[i];
                                break;
                            }
                        }
                    }
                }
                if (_tempTarget != null)
                {
                    _csCharTarget = _tempTarget;

                    _chainTargetList.Add(_tempTarget);

                    // Resetting the flight time together with _startTarget makes the straight
                    // flight begin again from the hammer's current position.
                    _curTime = 0.0f;

                    _chainAtkCount++;

                    // 향상된 자신의 공격력의 SKill1Per% 만큼 지속적으로 공격력 감소, *0.01f 자리값 2개 표기임.
                    _myStats.attack -= (int)(_myStats.attack * (_heroCard.SkPer1 * 0.01f)) * _chainAtkCount;
                    // The reduction is truncated before it is multiplied by the bounce count. For
                    // example, with SkPer1 10, attack 1000 becomes 900 on the first bounce and 900
                    // - 90*2 = 720 on the second.
                    _myStats.moveSpeed = _baseMoveSpeed * 3.0f;

                    _endTarget = _tempTarget._centerPos;
                    _startTarget = _transform;

                    return 1;
                }
                else
                {
                    // No target left in range, so the chain ends and the hammer is pooled under
                    // its fixed pool name.
                    MNObjectPool.Instance.PushToPool("GriffinHammer", _gameObject);
                }
            }
            else
            {
                MNObjectPool.Instance.PushToPool("GriffinHammer", _gameObject);
            }
        }
        // Returns 0 on a miss or when the chain ends, and 1 only when the hammer has been sent to
        // a new target.
        return 0;
    }

    void AddLightning()
    {
        // The chance is counted per thousand: Random.Range(1, 1001) yields 1 to 1000. For example,
        // Mg3AyV 10 with no level bonus gives 100, a 10% chance.
        int lightningChanceMg = (int)((_myStats.Mg3AyV + _myStats.LvAy2V * _myStats.UserAbilLv2) * 10f);

        // Only hammers at exactly star 3 can roll; higher stars cannot.
        if (_myStats.star == mergeLvLightning && UnityEngine.Random.Range(1, 1001) <= lightningChanceMg)
        {
            var lightning = MNObjectPool.Instance.PopFromPool("Lightning_Effect");
            if (_csCharTarget._centerPos != null)
                lightning.transform.position = _csCharTarget._centerPos.position;
            else
                lightning.transform.position = _csCharTarget.transform.position;

            lightning.GetComponent<SpinePlay>().Init();
            MGSound.instance.playEff("tws_sfx_magic_lightning");

            // 지진 효과
            StartCoroutine(Util.NewEarthQuake(0.15f, 0f, 1f));

            CCData ccData = new CCData();
            ccData._type = eCCType.Stun;
            ccData._stunType = eStunType.Lightning;
            // Stun duration and value both come from the Lightning card's IptTime plus half a
            // second.
            ccData._time = MNSpecData.instance.GetCardData(eCard.Lightning).IptTime + 0.5f;
            ccData._value = MNSpecData.instance.GetCardData(eCard.Lightning).IptTime + 0.5f;
            if (_csCharTarget._ccSkill != null)
                _csCharTarget._ccSkill.AddCC(ccData, false);
        }
    }
}
