/*
 * Implements a caster that plays Attack2 on spawn and summons three skeletons after 1.3 s, then
 * walks and attacks with a poison fire projectile. The Attack2 state gates the rest: Move and
 * Attack do nothing during it, and DelayAfter turns it into Move. OnPoisonSkill picks the nearest
 * qualifying foe in front, or the provoking unit, and sets up a CharWarlockFire from the pool with
 * scaled stats before calling its Init. SummonSkeleton sets up three CharNecromancerSkeleton units
 * from this unit's stats.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;

public class CharNecromancer : CharCharacter
{
    public CharNecromancer()
    {
    }

    public override void Init()
    {
        base.Init();
        if (this._teamType == eTeamType.Enemy)
        {
            // The summon point root is mirrored for the enemy side, so the spawn points face the
            // other way.
            this._tsSummonPosRoot.localScale = new Vector3(-1f, 1f, 1f);
        }
        else if (this._teamType == eTeamType.My)
            this._tsSummonPosRoot.localScale = new Vector3(1f, 1f, 1f);
        this.SetAnimation(eState.Attack2, true);
        DOTween.Sequence().InsertCallback(1.3f, (TweenCallback) (() =>
        {
            // The delayed callback is not tied to this unit, so it checks for death or
            // deactivation before summoning.
            if (this._isDeath || !this._gameObject.activeSelf || this._myState == eState.Death) return;
            this.SummonSkeleton();
            MGSound.instance.playEff("tws_sfx_undead_necro_attack_02");
        }));
    }

    public override void DelayAfter()
    {
        // Leaving Attack2 goes straight to Move instead of the base delay-after handling.
        if (this._myState == eState.Attack2)
            this.SetAnimation(eState.Move, true);
        else
            base.DelayAfter();
    }

    public override void Move()
    {
        if (this._myState == eState.Attack2)
            return;
        base.Move();
    }

    public override int Attack(CCData ccData = null, int addDamage = 0, string hitEffectName = "", CCData[] ccDataList = null, float addAttackRange = 0.0f)
    {
        if (this._myState == eState.Attack2)
        {
            return 0;
        }
        // No fire is cast without a target from the last check.
        if ((UnityEngine.Object) this._enemyCheckTarget != (UnityEngine.Object) null)
        {
            MGSound.instance.playEff("tws_sfx_undead_necro_attack_01");
            this.OnPoisonSkill(this._enemyCheckTarget._transform);
        }
        return 0;
    }

    public void OnPoisonSkill(Transform targetPos)
    {
        List<CharCharacter> charCharacterList = (List<CharCharacter>) null;

        if (this._teamType == eTeamType.My)
            charCharacterList = MNBattle.instance._enemyList;
        else if (this._teamType == eTeamType.Enemy)
            charCharacterList = MNBattle.instance._myList;
            
        // The search starts at 1000, so a foe 1000 or more away on x is never picked.
        var num1 = 1000f;
        CharCharacter targetEntity = (CharCharacter) null;
        for (var i = 0; i < charCharacterList.Count; ++i)
        {
            var x = (UnityEngine.Object) charCharacterList[i]._centerPos != (UnityEngine.Object) null ? charCharacterList[i]._centerPos.position.x : charCharacterList[i]._transform.position.x;
            if (this.HitTest((CharEntity) charCharacterList[i], 0.0f, false, eTeamType.None, false) && (charCharacterList[i]._myStats.summonPos == eSummonPos.Ground || charCharacterList[i]._myStats.summonPos == eSummonPos.Flying && (this._myStats.targetPos == eSummonPos.All || this._myStats.targetPos == eSummonPos.Flying)) && charCharacterList[i]._teamType != eTeamType.None)
            {
                // Foes behind the unit are skipped, while one at the same x passes.
                if (this._teamType == eTeamType.My && (double) x < (double) this._transform.position.x)
                    continue;
                if (this._teamType == eTeamType.Enemy && (double) x > (double) this._transform.position.x)
                    continue;

                // Keeps the nearest foe by x, and a tie keeps the earlier entry. For example, self
                // at 5 with foes at 7 and 6.5 picks 6.5, which is 1.5 away.
                if ((double) num1 > (double) Math.Abs(this._transform.position.x - x))
                {
                    num1 = Math.Abs(this._transform.position.x - x);
                    targetEntity = charCharacterList[i];
                }
            }
        }

        // A provoking unit overrides the nearest pick.
        if ((UnityEngine.Object) this._provTarget != (UnityEngine.Object) null)
            targetEntity = this._provTarget;

        if ((UnityEngine.Object) targetEntity == (UnityEngine.Object) null)
            return;

        var gameObject = MNObjectPool.Instance.PopFromPool("WarlockFire");
        var transform = gameObject.transform;
        transform.position = this._enemyCheckTarget._transform.position;
        var component = gameObject.GetComponent<CharWarlockFire>();
        // The fire deals attack times SkPer1 and copies the hit cap, crit and star values.
        component._myStats.attack = (int) ((double) this._myStats.attack * (double) this._myStats.SkPer1);
        // This placement at _attackPos replaces the position set above.
        component.transform.position = this._attackPos.position;
        component._myStats.attackMaxCount = this._myStats.attackMaxCount;
        component._myStats.criticalRate = this._myStats.criticalRate;
        component._myStats.criticalDamage = this._myStats.criticalDamage;
        component._myStats.star = this._myStats.star;
        component._myStats.targetPos = this._myStats.targetPos;
        component._endTarget = targetEntity._centerPos;
        component._csCharTarget = targetEntity;
        component.SetTeamType(this._teamType);
        component._nec = true;
        component._startTarget = this._attackPos;
        component._curTime = 0.0f;
        // All fields are set before Init is called on the fire.
        component.GetCardData().attack = this._myStats.attack;
        component.Init();
    }

    public void SummonSkeleton()
    {
        for (var index = 0; index < 3; ++index)
        {
            var num = index;
            var gameObject = MNObjectPool.Instance.PopFromPool("NecromancerSkeleton");
            var transform = gameObject.transform;
            var component = transform.GetComponent<CharNecromancerSkeleton>();
            // Index 2 renders one order behind the caster, and the other two one order in front.
            component._spineMesh.sortingLayerName = "Unit";
            
            if (num == 2)
                component._spineMesh.sortingOrder = this._spineMesh.sortingOrder - 1;
            else
                component._spineMesh.sortingOrder = this._spineMesh.sortingOrder + 1;
                
            component.transform.position = this._summonPosList[num].position;
            // Stats and team are set before Init. Attack, hp, range and speed are set after it, so
            // these are the final values this method leaves.
            component._myStats.CopyData(this._myStats);
            component._myStats.star = this._myStats.star;
            component.SetTeamType(this._teamType);
            component._eCard = eCard.Necromancer;
            component._myStats.eCard = eCard.Necromancer;
            component._startEffect = false;
            component.Init();
            component._myStats.attack = (int) ((double) this._myStats.attack * (double) this._myStats.SkPer1);
            // hp is _beforeHp times SkPer1, so 400 and 0.5 give 200, and the skeleton's _beforeHp
            // is set to match.
            component._myStats.hp = (int) ((double) this._beforeHp * (double) this._myStats.SkPer1);
            component._beforeHp = component._myStats.hp;
            component._myStats.targetPos = eSummonPos.Ground;
            component._myStats.attackRange = this._myStats.SkPer2;
            component._myStats.moveSpeed = this._myStats.SkPer3;
            component._myStats.summonCount = 3;
            // Each skeleton gets this unit's _rNo plus 1, 2 or 3.
            component._rNo = this._rNo + (index + 1);
        }
    }
}
