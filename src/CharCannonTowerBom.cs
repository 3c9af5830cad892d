/*
 * Flies a cannon bomb along the same circular arc as the arrow. When the bomb comes within 0.5
 * units of _endTarget, it attacks and returns to the pool at once. The attack first strikes one
 * main target. It then splashes other units in range until attackMaxCount hits, knocking each one
 * back with the CannonTower card's SkPer1. If anything was hit, a Boom_Effect is popped and played
 * at _centerPos, or at the bomb when that is null.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharCannonTowerBom : CharCharacter
{
    [Header("-----------아쳐 화살 발사체 데이터------------")]
    [Header("회전값 : 값이 높으면 회전 커짐")]
    public float _rotateValue = 300f;
    [Header("Y축 중력값 : 값이 높으면 곡선이 낮음 ")]
    public float _gravityValue = 1.5f;

    public override void Init()
    {
        base.Init();
        _isRangeAttacker = true;
        if (_teamType == eTeamType.Enemy)
            _transform.localScale = new Vector2(Mathf.Abs(_transform.localScale.x) * -1, _transform.localScale.y);
        else
            _transform.localScale = new Vector2(Mathf.Abs(_transform.localScale.x), _transform.localScale.y);
    }

    void MoveBom()
    {
        if (_startTarget == null || _endTarget == null)
            return;
        _curTime += Time.deltaTime;
        // The centre sits _gravityValue below the midpoint, and Slerp of the two offsets traces
        // the arc. A larger value gives a flatter curve, as in the arrow: a value of 1.5 over 4
        // units peaks 1 unit high.
        var cen = (_startTarget.position + _endTarget.position) * 0.5f;
        cen -= new Vector3(0, _gravityValue, 0);
        var startRelCenter = _startTarget.position - cen;
        var EndRelCenter = _endTarget.position - cen;
        var f = _curTime / (Vector2.Distance(_startTarget.position, _endTarget.position) * GetMoveSpeed());
        var pos = Vector3.Slerp(startRelCenter, EndRelCenter, f) + cen;

        Quaternion rotation;
        if (_curTime > 0.01f)
        {
            // The rotation is the per-frame rise × _rotateValue / timeScale, with a paused
            // timeScale treated as 1. It is negated for the mirrored enemy side.
            var timeScale = Time.timeScale == 0 ? 1 : Time.timeScale;
            var rotateVal = -((pos.y - _transform.position.y) * (_rotateValue / timeScale));
            if (_teamType != eTeamType.Enemy)
                rotateVal = ((pos.y - _transform.position.y) * (_rotateValue / timeScale));
            if (Mathf.Abs(_transform.rotation.z - rotateVal) > 20)
            {
                rotateVal *= 0.75f;
            }
            rotation = Quaternion.Euler(0, 0, rotateVal);
        }
        else
        {
            rotation = Quaternion.Euler(0, 0, 10);
        }
        _transform.SetPositionAndRotation(pos, rotation);
        if (0.5f > Mathf.Abs(Vector2.Distance(_transform.position, _endTarget.position)))
        {
            Attack();
            // There is no delay here, unlike the arrow, so any visual feedback comes only from the
            // Boom_Effect spawned in Attack.
            MNObjectPool.Instance.PushToPool(_name, gameObject);
        }
    }

    public override void MoveProjectile()
    {
        MoveBom();
    }

    public override int Attack(CCData ccData = null, int addDamage = 0, string hitEffectName = "", CCData[] ccDataList = null, float addAttackRange = 0.0f)
    {
        // The hit count decides whether the explosion effect is shown. Zero hits means no effect.
        int hitCnt = AttackBom();
         
        if (hitCnt != 0)
        {
            GameObject hitFx = MNObjectPool.Instance.PopFromPool("Boom_Effect");
            if (_centerPos != null)
            {
                hitFx.transform.position = _centerPos.position;
            }
            else
            {
                hitFx.transform.position = transform.position;
            }
            hitFx.GetComponent<SpinePlay>().Init();
        }
        return hitCnt;
    }

    int AttackBom ()
    {
        int attackTargetCount = 0;//공격한 수
        CharCharacter hitTarget = null;
        List<CharCharacter> charList = null;

        if (_teamType == eTeamType.My)
            charList = MNBattle.instance._enemyList;
        else if (_teamType == eTeamType.Enemy)
            charList = MNBattle.instance._myList;

        // The first pass looks for a main target. Units killed outright are still counted, and the
        // scan moves on. The first unit that survives becomes hitTarget and ends the pass.
        for (int i = 0; i < charList.Count; ++i)
        {

            if (true == HitTest(charList[i], 0, true))//타격판정
            {
                if (charList[i]._myStats.summonPos == eSummonPos.Ground || (charList[i]._myStats.summonPos == eSummonPos.Flying && (this._myStats.targetPos == eSummonPos.All || this._myStats.targetPos == eSummonPos.Flying)))
                {
                    // Units whose team is None are skipped and never counted.
                    if (charList[i]._teamType != eTeamType.None)
                    {
                        if (charList[i]._ccSkill != null)
                        {
                            CCData cc = new CCData();
                            cc._type = eCCType.KnockBack;
                            cc._time = MNSpecData.instance.GetCardData(eCard.CannonTower).SkPer1;
                            // The same SkPer1 value is used for both the knockback duration and
                            // its strength.
                            cc._value = MNSpecData.instance.GetCardData(eCard.CannonTower).SkPer1;
                            
                            // The knockback is queued before BeHit, so it is added even when the
                            // same hit kills the unit.
                            charList[i]._ccSkill.AddCC(cc);
                        }
                        attackTargetCount++;
                        if (true == charList[i].BeHit(this))
                        {
                            //만약 한방에 죽었다면
                            i--;//리스트가 하나 줄았으니 스택 갱신
                        }
                        else
                        {
                            hitTarget = charList[i];
                            break;//주공격 대상 찾았으니 즉시 빠져나옴
                        }
                    }
                    
                }
            }
        }

        // If every unit hit in the first pass died, hitTarget stays null and no splash pass runs.
        // The count still includes those kills.
        if (hitTarget != null)
        {
            for (int i = 0; i < charList.Count; ++i)//주공격 대상 찾았으니 그 대상 빼고 추가공격 실행
            {
                // The cap is checked before each unit. With attackMaxCount 3 and one main hit, at
                // most two splash hits follow. If the first pass already reached 3, none do.
                if (attackTargetCount >= _myStats.attackMaxCount)//공격할 총량이 넘었으면 브레이크
                    break;

                if (hitTarget != charList[i])//주공격한 대상이 아닐때
                {
                    if (true == HitTest(charList[i], 0, true))//타격판정
                    {
                        if (charList[i]._myStats.summonPos == eSummonPos.Ground || (charList[i]._myStats.summonPos == eSummonPos.Flying && (this._myStats.targetPos == eSummonPos.All || this._myStats.targetPos == eSummonPos.Flying)))
                        {
                            if (charList[i]._teamType != eTeamType.None)
                            {
                                if (charList[i]._ccSkill != null)
                                {
                                    CCData cc = new CCData();
                                    cc._type = eCCType.KnockBack;
                                    cc._time = MNSpecData.instance.GetCardData(eCard.CannonTower).SkPer1;
                                    cc._value = MNSpecData.instance.GetCardData(eCard.CannonTower).SkPer1;
                                    charList[i]._ccSkill.AddCC(cc);
                                }
                                if (charList[i].BeHit(this))//만약 한방에 죽었다면
                                {
                                    i--;//리스트가 하나 줄었으니 스택 갱신
                                }
                                // Splash hits are counted after BeHit, so a kill still counts. The
                                // i-- simply cancels the loop's ++ so the shifted entry is
                                // checked.
                                attackTargetCount++;
                            }
                        }
                    }
                }
            }
        }
        return attackTargetCount;//공격한 수를 리턴
    }

}
