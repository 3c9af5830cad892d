/*
 * An orc defender that, once a ground foe is ahead, loops an attack that pushes foes along its
 * facing direction and moves with them, dealing damage once per attack interval. UpdateFSM adds up
 * time in Attack_loop and calls PushAttack, whose DribbleState makes the defender step forward,
 * back off at double speed, hold, or end the loop; EndSpine chains Attack_start to Attack_loop and
 * Attack_end to Delay. During the loop incoming damage is cut by SkPer2 percent. From star 2 its
 * hits also bleed, and at star 3 a one-hit shield comes back after a cool time each time it
 * breaks.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Spine;
using Spine.Unity;

public class CharOrcDefender : CharCharacter
{
    /// <summary>
    /// Result of one PushAttack pass: Forward moves with pushed foes, Backward when a foe cannot be
    /// pushed further, Standstill against objects or strongpoints, NoEnemy ends the loop.
    /// </summary>
    enum DribbleState
    {
        Standstill,
        Forward,
        Backward,
        NoEnemy
    }

    // 추가 스킬 발동 조건
    int _mergeLvShield = 3;
    int _mergeLvBleedAttk = 2;
    /// <summary>
    /// Seconds spent in Attack_loop since the last damage tick; reset in Init and on each tick.
    /// </summary>
    float _attackDelay = 0f;
    float _coolTimeInvincibility = 0;
    List<CharCharacter> _nearEnemy = new List<CharCharacter>();    

    public override void Init()
    {           
        base.Init();
        
        _attackDelay = 0f;

        if (_myStats.star >= _mergeLvShield)
        {            
            // The shield cool time falls with ability level: Mg3AyV 20, LvAy2V 2 and level 3 give
            // 14 seconds.
            _coolTimeInvincibility = _myStats.Mg3AyV - _myStats.LvAy2V * _myStats.UserAbilLv2;
            CreateCoolTimeBar();
            SetInvincibility();
        }
    }

    public override void SetAttack()
    {
        //// 밀어내기
        if (_myAnimation == null)
            return;

        // _enemyCheckTarget is set by EnemyCheck; without it the defender waits instead of
        // starting the push.
        if (_enemyCheckTarget != null)
        {
            SetAnimation(eState.Attack_start);
            
            MGSound.instance.playEff("tws_sfx_orc_defender_01");            
            
            // A start animation longer than the attack interval is sped up to fit it: duration 1.2
            // with interval 0.8 gives timeScale 1.5; shorter ones play at normal speed.
            if (_aniAttackDuration != 0f && _aniAttackDuration > GetAttackSpeed())
            {
                _myAnimation.timeScale = _aniAttackDuration / GetAttackSpeed();
            }
            else
            {
                _myAnimation.timeScale = 1;
            }
        }
        else
        {
            SetAnimation(eState.Delay);
        }
    }

    public override void EndSpine(TrackEntry trackEntry)
    {
		if (_myState != eState.Death && trackEntry.Animation.Name.Equals(AnimationName.Attack_start))
        {
            SetAnimation(eState.Attack_loop);
        }
        else if (_myState != eState.Death && trackEntry.Animation.Name.Equals("Attack_end"))
        {
            SetAnimation(eState.Delay);
        }
    }

    protected override void Event(TrackEntry trackEntry, Event e)
    {
		if (e.Data.Name.Equals("Attack_Start", System.StringComparison.OrdinalIgnoreCase))
        {
            Transform effect = MNObjectPool.Instance.PopFromPool("FX_OrcDefender_attack").transform;
            effect.position = _attackPos.position;
        }
        else
        {
            base.Event(trackEntry, e);
        }
    }

    public override void UpdateFSM()
    {
        base.UpdateFSM();

        if (_myState == eState.Attack_loop)
        {
            _attackDelay += Time.deltaTime;
            // Pushing happens every frame, but damage only once per interval: with a 1 s interval
            // at 60 fps, about every 60th frame.
            bool toDamage = _attackDelay >= GetAttackSpeed();
            if (toDamage)
            {
                _attackDelay = 0f;
            }

            DribbleState state = PushAttack(toDamage);
            if (DribbleState.Forward == state)
            {
                // Forward moves SkPer1 units per second in the facing direction, the same step as
                // a normal push.
                _transform.position = new Vector3(_transform.position.x + _myStats.SkPer1 * _direction * Time.deltaTime, _transform.position.y, _transform.position.z);
            }
            else if (DribbleState.Backward == state)
            {
                // Backing off moves twice as fast, against the facing direction.
                _transform.position = new Vector3(_transform.position.x + (-(_myStats.SkPer1 * _direction) * Time.deltaTime) * 2, _transform.position.y, _transform.position.z);
            }
            else if(DribbleState.NoEnemy == state)
            {
                SetAnimation(eState.Attack_end);
            }
        }
    }

    public override bool HitDamage(int damage, bool critical, Color txtColor = default, bool photonEvent = false)
    {
        if (_myState == eState.Attack_loop)
        {
            // SkPer2 is clamped to 100 so the cut never exceeds the full hit: damage 200 with
            // SkPer2 30 becomes 140.
            if(_myStats.SkPer2 > 100)
            {
                _myStats.SkPer2 = 100;
            }
			damage = Util.RoundToInt(damage * (100 - _myStats.SkPer2) * 0.01f);
        }

        return base.HitDamage(damage, critical, txtColor);
    }

    public override bool BeHit(CharEntity enemyEntity, CCData ccData = null, int plusAttackDamage = 0, string hitEffectName = "")
    {
        if (_myState == eState.Attack_loop)
        {
            MGSound.instance.playEff("tws_sfx_orc_defender_02");
        }

        // A protected defender takes no hit, and false is returned.
        if (_protected)
        {
            return false;
        }

        // Each hit absorbed by the one-time shield lowers its count; at zero the shield is
        // switched off.
        if (_ccSkill != null && _ccSkill._oneProtect != null && _ccSkill._oneProtect._type == eCCType.OneProtect)
        {
            _ccSkill._oneProtect._value--;
            if(_ccSkill._oneProtect._value <= 0)
            {
                _ccSkill.OffOneProtect();
            }
            return false;
        }

        return base.BeHit(enemyEntity, ccData, plusAttackDamage, hitEffectName);
    }

    //전진여부 물어보기
    DribbleState PushAttack(bool toDamage)
    {
        // The signed push step for this frame: positive or negative depending on _direction.
        float range = _myStats.SkPer1 * _direction * Time.deltaTime;
        DribbleState state = DribbleState.Forward;
        int _attackCount = 0;
        List<CharCharacter> targetTeam = null;
        if (_teamType == eTeamType.My)
        {
            targetTeam = MNBattle.instance._enemyList;
        }
        else if (_teamType == eTeamType.Enemy)
        {
            targetTeam = MNBattle.instance._myList;
        }

        for (int i = 0; i < targetTeam.Count; ++i)
        {
            if (HitTest(targetTeam[i], GetAttackRange()))
            {
                if (targetTeam[i]._myStats.summonPos == eSummonPos.Ground && targetTeam[i]._myStats.type != eUnitType.Object && targetTeam[i]._myStats.type != eUnitType.Strongpoint)
                {
                    // 처음 히트되면 범위 판단 적들에게 밀어내기 피해 - 전진
                    if (HitTest(targetTeam[i], GetDetectRange()))
                    {
                        if(IsPushable(targetTeam[i]))
                        {
                            //좌표가 3만큼 차이가 나면 밀어내기 가중치 2배.....
                            if (Mathf.Abs(targetTeam[i]._transform.position.x - _transform.position.x) < 3f)
                            {
                                targetTeam[i]._transform.position = new Vector3(targetTeam[i]._transform.position.x + range * 2, targetTeam[i]._transform.position.y, targetTeam[i]._transform.position.z);
                            }
                            else
                            {
                                targetTeam[i]._transform.position = new Vector3(targetTeam[i]._transform.position.x + range, targetTeam[i]._transform.position.y, targetTeam[i]._transform.position.z);
                            }
                            
                        }
                        else
                        {
                            // A foe held at its own spawn line makes the defender back off.
                            DribbleState tempState = DribbleState.Backward;
                            state = tempState;
                        }
                    }

                    // 우선타겟만 히트 판정
                    if (_attackCount < _myStats.attackMaxCount)
                    {
                        _attackCount++;
                        if (toDamage)
                        {
                            // 유제 스킬
                            if (_myStats.star >= _mergeLvBleedAttk)
                            {
                                // If the bleed kills foes and they leave the list, the index is
                                // pulled back by the number removed, and this foe's BeHit is
                                // skipped.
                                int targetCount = targetTeam.Count;
                                CCData _ccData = new CCData();
                                _ccData._type = eCCType.Bleeding;
                                _ccData._time = _myStats.IptTime;
                                // Bleed value is that percent of attack: attack 100 with a total
                                // of 15 gives 15.
                                _ccData._value = _myStats.attack * 0.01f * (_myStats.Mg2AyV + _myStats.LvAy1V * _myStats.UserAbilLv1);

                                if (targetTeam[i]._ccSkill != null && _ccData != null)
                                {
                                    targetTeam[i]._ccSkill.AddCC(_ccData);
                                    // 총알 맞고 사망해 리스트에서 빠짐 값보강 인덱스 -1****************
                                    if (targetCount != targetTeam.Count)
                                    {
                                        int len = targetCount - targetTeam.Count;
                                        i -= len;
                                        continue;
                                    }
                                }
                            }

                            if (targetTeam[i].BeHit(this))
                            {
                                // 오류 (자기한테 attack 안함, index값 보강)
                                i--;
                            }
                        }
                    }
                }
                else if(targetTeam[i]._myStats.type == eUnitType.Object || targetTeam[i]._myStats.type == eUnitType.Strongpoint)
                {
                    // 뒤로 후퇴 중에는 안멈춘다
                    if (state != DribbleState.Backward)
                    {
                        state = DribbleState.Standstill;
                    }

                    if (_attackCount < _myStats.attackMaxCount)
                    {
                        _attackCount++;
                        if (toDamage)
                        {
                            if (targetTeam[i].BeHit(this))
                            {
                                // 오류 (자기한테 attack 안함, index값 보강)
                                i--;
                            }
                        }
                    }
                }
            }
        }

        // With no foe counted the loop ends; otherwise the hit sound plays on damage ticks.
        if(_attackCount == 0)
        {
            state = DribbleState.NoEnemy;
        }
        else if(_attackCount > 0)
        {
            if(toDamage)
            {
                MGSound.instance.playEff("tws_sfx_ingame_trap");
            }
        }

        return state;
    }

    public override void ReleasedTargetsCC(CharCharacter target, eCCType type)
    {
        if(eCCType.OneProtect == type)
        {
            if (null != _coolTimeBar)
            {
                // When the shield breaks, the cool-time bar restarts and calls SetInvincibility at
                // the end to grant a new shield.
                _coolTimeBar.StartCoolTime(_coolTimeInvincibility, true, SetInvincibility);
            }
        }
    }

    public override bool EnemyCheck()
    {
        MoveDrectionCheck();

        bool result = false;       
        List<CharCharacter> targetTeam = null;
        if (_teamType == eTeamType.My)
        {
            targetTeam = MNBattle.instance._enemyList;
        }
        else if (_teamType == eTeamType.Enemy)
        {
            targetTeam = MNBattle.instance._myList;
        }

        for (int i = 0; i < targetTeam.Count; ++i)
        {
            // 공중유닛 무시, 스파이크 무시
            if (targetTeam[i]._myStats.summonPos != eSummonPos.Flying && targetTeam[i]._eCard != eCard.SpikeTrap && HitTest(targetTeam[i], 0, false, eTeamType.None, false, IsMoving()))
            {
                if (targetTeam[i]._teamType != eTeamType.None)
                {
                    result = true;
                    _enemyCheckTarget = targetTeam[i];
                    break;
                }
            }           
        }

        return result;
    }    

    /// <summary>
    /// Grants a shield that absorbs one hit and lasts 999 seconds; it returns false as the
    /// cool-time bar callback result.
    /// </summary>
    bool SetInvincibility()
    {
        CCData _ccData = new CCData();
        _ccData._type = eCCType.OneProtect;
        _ccData._effName = "Guard";
        _ccData._value = 1; // 쉴드 1회용
        _ccData._time = 999;
        _ccData._sender = this;

        _ccSkill.AddCC(_ccData);

        return false;
    }

    bool IsPushable(CharCharacter target)
    {
        // Foes at or past their own spawn x cannot be pushed further: My units at or below
        // _mySpawnPos.x, Enemy units at or above _enemySpawnPos.x.
        if (target._teamType == eTeamType.My && target._transform.position.x <= MNBattle.instance._mySpawnPos.position.x)
            return false;
        else if (target._teamType == eTeamType.Enemy && target._transform.position.x >= MNBattle.instance._enemySpawnPos.position.x)
            return false;

        return true;
    }
}
