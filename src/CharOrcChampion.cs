/*
 * An orc champion whose attack shakes the camera, hits foes in its attack range plus 2, and can
 * launch up to TgtCnt of them airborne. From star 2 its attack speed grows as hp falls against
 * _beforeHp. At exactly star 3, once hp reaches 1 or Death is called, AngerModeCheck plays the
 * Skill animation instead of dying, once per Init; Skill later pins hp to 1 and keeps anger mode
 * on for _angerMaxTime seconds, shown on the cool-time bar. A sorting group copies the spine
 * mesh's sorting so the effects draw with the body.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using DG.Tweening;
using Spine;
using Spine.Unity;
using MovementEffects;


public class CharOrcChampion : CharCharacter
{
    public float _angerMaxTime;
    public bool _angerMode;
    public bool _angerModeUsed;
    public GameObject _goAngerModeFx;
    public GameObject[] _goAttackSpeedUpFx;
    public SortingGroup _sg;

    private void OnDisable()
    {
        _sg.enabled = false;
    }

    void AttackSpeedFxActive(bool active)
    {
        for (int i = 0; i < _goAttackSpeedUpFx.Length; i++)
            _goAttackSpeedUpFx[i].SetActive(active);
    }

    void AngerFxActive(bool active)
    {
        _goAngerModeFx.SetActive(active);
    }

    public override void Init()
    {
        base.Init();
        if (_myStats.star >= 3)
        {            
            // The bar exists only from star 3, the only level where anger mode starts and Skill
            // uses it.
            CreateCoolTimeBar();
        }

        AttackSpeedFxActive(false);
        AngerFxActive(false);
        _angerMaxTime = _myStats.Mg3AyV + (_myStats.LvAy2V * _myStats.UserAbilLv2);
        _angerMode = false;
        _angerModeUsed = false;
        _sg.enabled = true;
        _sg.sortingLayerName = _spineMesh.sortingLayerName;
        _sg.sortingOrder = _spineMesh.sortingOrder;
    }

    public override void Skill()
    {
        // Anger mode begins 1.45 seconds after the skill starts, and only if it is not already on.
        DOTween.Sequence().InsertCallback(1.45f, () =>
        {
            if (_angerMode == false)
            {                
                // Pinning hp to 1 keeps the unit alive while anger mode lasts.
                _myStats.hp = 1;
                UpdateHp();
                _angerMode = true;
                _hpBar.gameObject.SetActive(true);
                SetAnimation(eState.Move);                
                _coolTimeBar.StartCoolTime(_angerMaxTime);

                DOTween.Sequence().InsertCallback(_angerMaxTime, () =>
                {
                    AngerFxActive(false);
                    // A unit that died in the meantime keeps _angerMode set.
                    if (_myState != eState.Death)
                    {
                        _angerMode = false;
                    }
                });
            }
        });
    }

    public override void SetAttack()
    {
        base.SetAttack();

        MGSound.instance.playEff("tws_sfx_orc_champ_attack");

    }

    bool AngerModeCheck()
    {
        if (_myStats.star != 3) return false;

        // _angerModeUsed is only reset in Init, so anger mode can trigger once per Init.
        if (_myStats.hp <= 1 && _angerMode == false && _angerModeUsed == false)
        {
            if(_ccPig == null && _myState != eState.Skill)
            {
                if (_myAnimation != null)
                {
                    _myAnimation.timeScale = 1;
                }
                SetAnimation(eState.Skill, false);

                MGSound.instance.playEff("tws_sfx_orc_champ_immortal");

                DOTween.Sequence().InsertCallback(0.5f, () =>
                {
                    SkillEffect();
                    AngerFxActive(true);
                });
                _angerModeUsed = true;
                // Returning true makes Death skip the normal death.
                return true;
            }
        }
        return false;
    }

    public override void UpdateFSM()
    {
        if (_myStats.star >= 2)
        {
            if(_myStats.hp != _beforeHp)
            {
                AttackSpeedFxActive(true);
            }

            // Turning into a pig cancels anger mode.
            if(_angerMode && _ccPig != null)
            {
                _angerMode = false;
            }

            AngerModeCheck();

            // Each missing tenth of hp adds one step: hp 45 of 100 gives 4, so 6 steps of the
            // bonus; at full hp there are 0 steps and the multiplier is 1.
            int hpTwentyPer = (int)System.Math.Truncate((float)_myStats.hp / _beforeHp * 10);
            _myStatsPer._attackSpeed = 1 + (10 - hpTwentyPer) * (_myStats.Mg2AyV + _myStats.LvAy1V * _myStats.UserAbilLv1);
        }

        base.UpdateFSM();
    }

    public override void Death()
    {
        if (AngerModeCheck() == false)
        {
            _sg.enabled = false;
            AngerFxActive(false);
            AttackSpeedFxActive(false);
            base.Death();
        }
    }

    public override int Attack(CCData ccData = null, int addDamage = 0, string hitEffectName = "", CCData[] ccDataList = null, float addAttackRange = 0)
    {
        // 공격 이펙트
        Transform effect = MNObjectPool.Instance.PopFromPool("FX_OrcChampion_damage").transform;
        effect.localScale = new Vector2(1, 1);
        // The impact effect appears 4.5 units ahead in the facing direction.
        effect.position = new Vector2(_transform.position.x + _direction * 4.5f, _transform.position.y);
        StartCoroutine(Util.NewEarthQuake(0.2f, 0, 0.5f));


        int attackCount = ProvokAttack();

        List<CharCharacter> targetTeam = null;
        if (_teamType == eTeamType.My)
        {
            targetTeam = MNBattle.instance._enemyList;
        }
        else if (_teamType == eTeamType.Enemy)
        {
            targetTeam = MNBattle.instance._myList;
        }

        int skillAttackCount = 0;
        for (int i = 0; i < targetTeam.Count; ++i)
        {
            // Stops once attackMaxCount targets, including a provoke hit, have been struck.
            if (attackCount >= _myStats.attackMaxCount)
            {
                break;
            }
            if (HitTest(targetTeam[i], GetAttackRange() + 2))
            {
                if (targetTeam[i]._myStats.summonPos == eSummonPos.Ground || (targetTeam[i]._myStats.summonPos == eSummonPos.Flying && (_myStats.targetPos == eSummonPos.All || _myStats.targetPos == eSummonPos.Flying)))
                {
                    // Targets with team None are skipped and do not count toward the cap.
                    if (targetTeam[i]._teamType != eTeamType.None)
                    {
                        // 광역 에어본
                        if(targetTeam[i]._ccSkill != null && _myStats.TgtCnt > skillAttackCount)
                        {
                            CCData _ccData = new CCData();
                            _ccData._type = eCCType.AirBorne;
                            _ccData._time = _myStats.SkPer1 * 0.2f; 
                            _ccData._value = _myStats.SkPer1;

                            targetTeam[i]._ccSkill.AddCC(_ccData);
                            skillAttackCount++;
                        }

                        if (targetTeam[i].BeHit(this, ccData, addDamage, "FX_Blunt_Damage"))
                        {
                            i--;
                        }     
                        attackCount++;                        
                    }
                }
            }
        }
        return attackCount;
    }
}
