/*
 * An orc bomber that does not die normally: Death takes it out of its team list and plays the
 * death animation, EndSpine then starts the boom animation, and Attack in the boom state is the
 * explosion. DelayAfter then hides the unit and finishes the base death. At star 3 a chance roll
 * makes a pooled clone that waits, hidden, until this unit's blast sets _bBoomed, then plays its
 * own boom. A unit turned into a pig skips all of this and dies normally.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Spine;
using Spine.Unity;
using Spine.Unity.AttachmentTools;
using MovementEffects;
using MovementEffects.Extensions.Unity;


public class CharOrcBomber : CharCharacter
{
    /// <summary>
    /// Guards Death so removal and the death animation run once; clones start at 1 and never run
    /// them.
    /// </summary>
    int _deathCnt;
    public bool _bAdditionalBoom;
    float _probabilityAditBoom;
    /// <summary>
    /// Length of the boom animation in seconds at timeScale 1, used to stretch the boom to a wanted
    /// duration.
    /// </summary>
    const float _boomDuration = 0.58f;
    const int _additBoomableLv = 3;
    bool _bBoomed = false;

    public override void Init()
    {
        base.Init();

        _myAnimation.transform.localScale = new Vector2(1, 1);
        _myAnimation.timeScale = 1;
        _myAnimation.transform.localPosition = new Vector2(0, _myAnimation.transform.localPosition.y);
        _deathCnt = 0;
        _bBoomed = false;
        StatAtMergeLv(_myStats.star);
    }

    public override int Attack(CCData ccData = null, int addDamage = 0, string hitEffectName = "", CCData[] ccDataList = null, float addAttackRange = 0)
    {
        MGSound.instance.playEff("tws_sfx_orc_warrior_attack");

        // 공격 이펙트
        string hitEffect = "FX_Blunt_Damage";
        // In the boom state this attack is the explosion: the animation shifts 2 units toward the
        // foe, damage is scaled by SkPer1 (100 with SkPer1 1.5 gives 150, cut to an int), a
        // Strongpoint gets 3 extra range, TgtCnt sets the target cap, and no hit effect is passed.
        if (_myState == eState.Death_02_Boom)
        {
            if (_teamType == eTeamType.My)
            {
                _myAnimation.transform.localPosition = new Vector2(2f, _myAnimation.transform.localPosition.y);
            }
            else
            {
                _myAnimation.transform.localPosition = new Vector2(-2f, _myAnimation.transform.localPosition.y);
            }

            _myStats.attack = (int)(_myStats.attack * GetCardData().SkPer1);
            _myStats.attackRange = GetCardData().IptZone + (_myStats.type == eUnitType.Strongpoint ? 3 : 0);
            _myStats.attackMaxCount = GetCardData().TgtCnt;
            _myAnimation.transform.localScale = new Vector2(2, 2);
            _myAnimation.timeScale = 1;
            _spineMesh.sortingOrder = 9999;
            hitEffect = "";

            MGSound.instance.playEff("tws_sfx_orc_bomber_explosion");
            // Setting _bBoomed releases a waiting CreateBomb clone.
            _bBoomed = true;
        }

        // ProvokAttack's result seeds the count, so its hits count toward attackMaxCount.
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
        for (int i = 0; i < targetTeam.Count; ++i)
        {
            if (attackCount >= _myStats.attackMaxCount) break;
            if (HitTest(targetTeam[i], 0, true))
            {
                if (targetTeam[i]._myStats.summonPos == eSummonPos.Ground || (targetTeam[i]._myStats.summonPos == eSummonPos.Flying && (_myStats.IptTgt == eSummonPos.All || _myStats.IptTgt == eSummonPos.Flying)))
                {
                    if (targetTeam[i].BeHit(this, ccData, addDamage, hitEffect))
                    {
                        // BeHit returning true is taken to mean the target left the list, so the
                        // index steps back to avoid skipping the next unit.
                        i--;
                    }
                    attackCount++;
                }
            }
        }
        return attackCount;
    }

    public override void Death()
    {
        // 돼지상태면 원래 죽던 모션으로, 폭발 안함(아군은 폭발)
        if(_ccPig != null)
        {
            base.Death();
            return;
        }

        if(_ccSkill != null)
        {
            _ccSkill.ExitCC();
        }

        if (_deathCnt != 0) return;
        _deathCnt++;

        if (_teamType == eTeamType.Enemy)
        {
            MNBattle.instance._enemyList.Remove(this);
        }
        else if (_teamType == eTeamType.My)
        {
            MNBattle.instance._myList.Remove(this);
        }    
        SetAnimation(eState.Death, false);

        // 폭발성 몬스터 추가 스킬
        if (_myStats.star >= _additBoomableLv)
        {
            // _probabilityAditBoom is a percentage from 0 to 100 and is only set by case 3 of
            // StatAtMergeLv, which matches this star check.
            if (CalcProbablity(_probabilityAditBoom))
            {                
                _bAdditionalBoom = true;
                SkillEffect();
            }
        }
    }

    public override void EndSpine(TrackEntry trackEntry)
    {
        if (trackEntry.Animation.Name == eState.Death.ToString())
        {            
            if (_goFxProvoke != null)
            {
                MNObjectPool.Instance.PushToPool("EffProvoke", _goFxProvoke);
            }
            // The boom is stretched to last IptTime seconds: IptTime 1.16 gives timeScale 0.5, so
            // the 0.58 s animation runs for 1.16 s.
            _myAnimation.timeScale = _boomDuration / GetCardData().IptTime;
            SetAnimation(eState.Death_02_Boom, false);

            if (_bAdditionalBoom)
            {
                _bAdditionalBoom = false;
                Timing.RunCoroutine(CreateBomb());
            }
        }
    }

    public override void DelayAfter()
    {
        if (_myState == eState.Death_02_Boom)
        {
            _gameObject.SetActive(false);
            base.Death();
            if(_myStats.type == eUnitType.Strongpoint)
            {
                // A Strongpoint that explodes ends the game 1.5 seconds later.
                DOTween.Sequence().InsertCallback(1.5f, ()=> 
                {
                    GameEnd(false, false, true);
                });
            }
        }
        else
        {
            base.DelayAfter();
        }
    }

    public void StatAtMergeLv(int lv)
    {
        _bAdditionalBoom = false;
        switch (lv)
        {
            case 3:
                _probabilityAditBoom = _myStats.Mg3AyV + _myStats.LvAy2V * _myStats.UserAbilLv2;
                // Case 3 falls through to case 2, so star 3 gets both the boom chance and the
                // speed bonus, star 2 only the speed bonus, and lower stars neither.
                goto case 2;
            case 2:
                _myStats.moveSpeed += GetAdditionalMoveSpd();
                break;
            default:
                break;
        }
    }

    public bool CalcProbablity(float probability)
    {
        // A probability of 25 succeeds when the roll is 25 or below, about one time in four.
        return Random.Range(0f, 100f) <= probability;
    }

    float GetAdditionalMoveSpd()
    {
        return _myStats.Mg2AyV + _myStats.LvAy1V * _myStats.UserAbilLv1;
    }

    IEnumerator<float> CreateBomb()
    {
        // The clone starts as already dead (_deathCnt 1, Death state), frozen at timeScale 0 and
        // fully transparent, so it sits unseen where this bomber stands.
        GameObject goClone = MNObjectPool.Instance.PopFromPool(_eCard.ToString());
        goClone.SetActive(false);
        CharOrcBomber clone = goClone.GetComponent<CharOrcBomber>();

        clone.SetTeamType(_teamType);
        clone._eCard = _eCard;
        clone._rNo = _rNo;
        clone._isDeath = true;
        clone._myStats.CopyData(GetCardData());
        clone._myStats.RefreshMergeStats(_teamType);
        clone._name = _myStats.eCard.ToString();
        clone.RefreshSkin();

        clone._getSoul = true;
        clone._myAnimation.ClearState();
        clone.SetSpineColor(Color.white);
        clone._myStatsPer.ResetData();
        clone._myAnimation.transform.localScale = new Vector2(1, 1);
        clone._myAnimation.timeScale = 0;
        clone._myAnimation.transform.localPosition = new Vector2(0, _myAnimation.transform.localPosition.y);
        clone._deathCnt = 1;

        goClone.transform.position = transform.position;
        clone._bAdditionalBoom = false;

        clone._myState = eState.Death;
        clone.SetAnimation(eState.DelayAfter, false);
        clone.SetSpineColor(new Color(1, 1, 1, 0));
        goClone.SetActive(true);

        // Polls once a frame; the clone only becomes visible and explodes after this bomber's
        // blast, with its boom length taken from SkPer2.
        while (!_bBoomed)
        {
            yield return Timing.WaitForOneFrame;
        }

        clone._myAnimation.timeScale = _boomDuration / clone._myStats.SkPer2;
        clone.SetAnimation(eState.Death_02_Boom, false);
        clone.SetSpineColor(new Color(1, 1, 1, 1));
    }
}
