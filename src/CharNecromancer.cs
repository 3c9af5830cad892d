/*
 * Runs a necromancer that fires a poison shot and summons skeletons. Init sets the summon count
 * and recall cooldown and casts the first summon. The summon plays Attack2 and creates the
 * skeletons 1.3 s later. From star 2, UpdateFSM removes dead or inactive skeletons. When none are
 * left and the unit is idle at its start height, it shows a cooldown on the bar and summons again
 * when the cooldown ends. The _summon and _updateRecall flags stop a second summon from being
 * scheduled while one is already pending.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DG.Tweening;

public class CharNecromancer : CharCharacter
{
    public Transform[] _summonPosList;

    public List<int> _backUnitIdxList = new List<int>();
    public List<int> _centerUnitIdxList = new List<int>();
    public List<int> _frontUnitIdxList = new List<int>();

    private bool _summon = false;

    public List<CharCharacter> _skelList = new List<CharCharacter>();

    public float _recallMaxCool;
    public bool _updateRecall;
    public int _summonCnt;

    public override void Init()
    {
        base.Init();

        _isRangeAttacker = true;
        _summon = false;
        // Recall cooldown = Mg2AyV − LvAy1V × UserAbilLv1, so the ability level shortens it.
        _recallMaxCool = _myStats.Mg2AyV - (_myStats.LvAy1V * _myStats.UserAbilLv1);

        _summonCnt = (int)(_myStats.SkPer4);
        if(_myStats.star >= 3)
        {
            // From star 3 the count grows by LvAy2V × UserAbilLv2, cast on its own. SkPer4 2 plus
            // 0.5 × 3 = 1.5 → 1 gives 3 skeletons.
            _summonCnt += (int)(_myStats.LvAy2V * _myStats.UserAbilLv2);
        }

        _updateRecall = false;
        _skelList.Clear();
        // The cooldown bar is made only for star 2 and up on team My. UpdateFSM needs it, so
        // without it no recall is scheduled.
        if(_myStats.star >= 2 && _teamType == eTeamType.My)
        {
            CreateCoolTimeBar();            
        }

        Summon();
    }
    public override void Death()
    {
        _updateRecall = false;
        base.Death();
    }

    private void Summon()
    {
        if (_isDeath == true) return;
        if (_gameObject.activeSelf == false) return;
        if (_myState == eState.Death) return;

        SetAnimation(eState.Attack2);

        DOTween.Sequence().InsertCallback(1.3f, () =>
        {
            // The state is checked again when the callback fires, because the unit can die or be
            // turned off during the 1.3 s wait.
            if (_isDeath == true || _gameObject.activeSelf == false || _myState == eState.Death) return;
            SummonSkeleton();
            MGSound.instance.playEff("tws_sfx_undead_necro_attack_02");
            _summon = false;
        });
    }

    private void UpdateSkelCheck()
    {
        for (int i = 0; i < _skelList.Count; i++)
        {
            if (_skelList[i].gameObject.activeSelf == false || _skelList[i]._myState == eState.Death)
            {
                // Stepping the index back after Remove keeps the next skeleton from being skipped.
                _skelList.Remove(_skelList[i]);
                i--;
            }
        }
    }
    public override void UpdateFSM()
    {
        if (_myStats.star < 2)
            return;

        // Recall checks begin only after the first SummonSkeleton has run.
        if (_updateRecall == false)
        {
            return;
        }
        UpdateSkelCheck();

        // A recall is scheduled only while not stopped, at the starting height, with no skeletons
        // left, an idle bar and no summon pending. Setting _summon blocks a second schedule until
        // the summon callback clears it.
        if(_stop == false && _initPos.y == _transform.position.y && _skelList.Count == 0 && null != _coolTimeBar && _coolTimeBar.IsActive() == false && _summon == false )
        {
            _summon = true;
            _coolTimeBar.StartCoolTime(_recallMaxCool, true, null);
            DOTween.Sequence().InsertCallback(_recallMaxCool, () => Summon());
        }
    }

    public override void DelayAfter()
    {
        // When the summon cast ends, the unit goes straight back to a looping Move.
        if(_myState == eState.Attack2)
        {
            SetAnimation(eState.Move, true);
            return;
        }
        base.DelayAfter();
    }

    public override void Move()
    {
        // The unit stays in place while casting the summon.
        if(_myState != eState.Attack2)
            base.Move();
    }

    public override int Attack(CCData ccData = null, int addDamage = 0, string hitEffectName = "", CCData[] ccDataList = null, float addAttackRange = 0)
    {
        // The poison shot fires only outside the summon cast and only when an enemy check target
        // exists. The method always returns 0.
        if (_myState != eState.Attack2 && _enemyCheckTarget != null)
        {
            MGSound.instance.playEff("tws_sfx_undead_necro_attack_01");
            OnPoisonSkill(_enemyCheckTarget._transform);
        }

        return default;
    }

    public void OnPoisonSkill(Transform targetPos)
    {
        var myList = _teamType == eTeamType.My ? MNBattle.instance._enemyList : MNBattle.instance._myList;

        float distQue = 1000;
        CharCharacter targetChar = null;

        for (int i = 0; i < myList.Count; i++)
        {
            float myPosX = (myList[i]._centerPos != null) ? myList[i]._centerPos.position.x : myList[i]._transform.position.x;
            
            if (HitTest(myList[i]))
            {
                if (myList[i]._myStats.summonPos == eSummonPos.Ground || (myList[i]._myStats.summonPos == eSummonPos.Flying && (_myStats.targetPos == eSummonPos.All || _myStats.targetPos == eSummonPos.Flying)))
                {
                    if (myList[i]._teamType != eTeamType.None)
                    {
                        // Only targets level with or ahead of the caster in its facing direction
                        // count: for team My, x at or above its own; for team Enemy, x at or
                        // below. The nearest on x wins, and anything 1000 or more away is ignored.
                        if (!((_teamType == eTeamType.My && myPosX < _transform.position.x)
                            || (_teamType == eTeamType.Enemy && myPosX > _transform.position.x)))
                        {
                            if (distQue > Math.Abs(_transform.position.x - myPosX))
                            {
                                distQue = Math.Abs(_transform.position.x - myPosX);
                                targetChar = myList[i];
                            }
                        }
                    }
                }
            }
        }

        // A provoke target, when set, replaces the nearest one.
        if (_provTarget != null)
        {
            targetChar = _provTarget;
        }

        if (targetChar == null)
            return;

        GameObject fire = MNObjectPool.Instance.PopFromPool("WarlockFire");
        fire.transform.position = _enemyCheckTarget._transform.position;
        CharWarlockFire charSkill = fire.GetComponent<CharWarlockFire>();
        // The projectile gets the caster's attack scaled by SkPer1, along with its hit count, crit
        // stats, star and target type. It starts at _attackPos and flies to the chosen target's
        // center. Init is called last, after all these fields are set.
        charSkill._myStats.attack = (int)(_myStats.attack * _myStats.SkPer1);
        charSkill.transform.position = _attackPos.position;
        charSkill._myStats.attackMaxCount = _myStats.attackMaxCount;
        charSkill._myStats.criticalRate = _myStats.criticalRate;
        charSkill._myStats.criticalDamage = _myStats.criticalDamage;
        charSkill._myStats.star = _myStats.star;
        charSkill._myStats.targetPos = _myStats.targetPos;
        charSkill._endTarget = targetChar._centerPos;
        charSkill._csCharTarget = targetChar;
        charSkill.SetTeamType(_teamType);
        charSkill._nec = true;
        charSkill._startTarget = _attackPos;
        charSkill._curTime = 0;
        charSkill.GetCardData().attack = _myStats.attack;

        charSkill.Init();
    }

    public void SummonSkeleton()
    {
        // A new summon replaces the tracked list. Skeletons from before are no longer tracked
        // here.
        _skelList.Clear();
        GameObject effSkillStart = MNObjectPool.Instance.PopFromPool("FX_Skill_Start");
        effSkillStart.transform.SetParent(transform);
        effSkillStart.transform.localScale = new Vector3(1, 1, 1);
        effSkillStart.transform.localPosition = _centerPos.localPosition;

        for (int i = 0; i < _summonCnt; i++)
        {
            int idx = i;

            GameObject skull;
            CharNecromancerSkeleton necromancerSkull;
            skull = MNObjectPool.Instance.PopFromPool("NecromancerSkeleton");
            necromancerSkull = skull.transform.GetComponent<CharNecromancerSkeleton>();

            necromancerSkull._spineMesh.sortingLayerName = "Unit";

            // The draw order depends on the index group: back is one below the caster, center one
            // above, and all others two above.
            if (_backUnitIdxList.Contains(idx))
            {
                necromancerSkull._spineMesh.sortingOrder = _spineMesh.sortingOrder - 1;
            }
            else if (_centerUnitIdxList.Contains(idx))
            {
                necromancerSkull._spineMesh.sortingOrder = _spineMesh.sortingOrder + 1;
            }
            else
            {
                necromancerSkull._spineMesh.sortingOrder = _spineMesh.sortingOrder + 2;
            }

            // _summonPosList needs at least _summonCnt entries, one spawn point for each index.
            necromancerSkull.transform.position = _summonPosList[idx].position;

            necromancerSkull._myStats.CopyData(this._myStats);
            necromancerSkull._myStats.star = _myStats.star;

            necromancerSkull.SetTeamType(_teamType);
            necromancerSkull._eCard = eCard.Necromancer;
            necromancerSkull._myStats.eCard = eCard.Necromancer;
            necromancerSkull._startEffect = false;
            necromancerSkull.Init();

            // These values are set after CopyData and Init, so they replace the copied stats.
            // Attack and HP are the caster's attack and _beforeHp × SkPer1. Range and speed come
            // from SkPer2 and SkPer3, and only ground units can be targeted.
            necromancerSkull._myStats.attack = (int)(_myStats.attack * _myStats.SkPer1);
            necromancerSkull._myStats.hp = (int)(_beforeHp * _myStats.SkPer1);
            necromancerSkull._beforeHp = necromancerSkull._myStats.hp;

            necromancerSkull._myStats.targetPos = eSummonPos.Ground;
            necromancerSkull._myStats.attackRange = _myStats.SkPer2;
            necromancerSkull._myStats.detectRange = _myStats.SkPer2;
            necromancerSkull._myStats.moveSpeed = _myStats.SkPer3;
            // Each skeleton gets the caster's _rNo plus 1, 2, 3 and so on.
            necromancerSkull._rNo = _rNo + (i + 1);
            _skelList.Add(necromancerSkull);
        }

        // This turns on the recall checks in UpdateFSM.
        _updateRecall = true;
    }
}
