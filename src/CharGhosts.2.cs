/*
 * Drives a ghost unit that drifts forward, rushes at the first foe inside its SkPer2 range, and on
 * attack dies in a poison burst that deals area damage. Each Move frame either waits out a running
 * rush tween, or starts or ends a rush, moves the body and hands off to Delay when EnemyCheck
 * finds a target. The rush tween's id, "GHOST_ATTACK_" plus _rNo, lets MoveStop and Attack kill
 * it.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class CharGhosts : CharCharacter
{
    public CharGhosts()
    {
    }

    /// <summary>
    /// Both flags are cleared before base.Init. _initPosY is read after it, so Move climbs back
    /// toward the height the ghost has once set up.
    /// </summary>
    public override void Init()
    {
        _isRush = false;
        _isAttack = false;
        base.Init();
        _initPosY = _transform.position.y;
    }

    public void MoveStop()
    {
        DOTween.Kill("GHOST_ATTACK_" + (object)this._rNo);
    }

    public override void Move()
    {
        // While the rush tween runs, the ghost does not move by itself and only checks whether to
        // switch to attacking. The tween's OnComplete clears _isAttack.
        if (this._isAttack)
        {
            if (this.EnemyCheck())
                this.SetAttack();
                
            return;
        }

        // A rush starts only when none is active. EnemyRushCheck also stores the first matching
        // foe in _enemyCheckTarget.
        if (!this._isRush && this.EnemyRushCheck())
        {
            this._isRush = true;
            // SkPer3 replaces moveSpeed for the whole rush; OffRush restores the ghost's own card speed.
            this._myStats.moveSpeed = this._myStats.SkPer3;
            
            if ((Object)this._enemyCheckTarget != (Object)null)
            {
                this._isAttack = true;
                // Flies to the target's center point over one second.
                this._transform.DOMove(this._enemyCheckTarget._centerPos.position, 1f).SetId<Tweener>((object)("GHOST_ATTACK_" + (object)this._rNo)).OnComplete<Tweener>((TweenCallback)(() => this._isAttack = false));
            }
        }

        if (this._isRush && !this.EnemyRushCheck())
            this.OffRush();
            
        this._myAnimation.timeScale = 1f;

        // Below spawn height it climbs as fast as it advances. For example, speed 2 with a 0.02 s
        // frame lifts it 0.04 per frame until y reaches _initPosY.
        if (this._transform.position.y < this._initPosY)
        {
            this._transform.position = new Vector3(this._transform.position.x + this.GetMoveSpeed() * this._direction * Time.deltaTime, this._transform.position.y + this.GetMoveSpeed() * 1f * Time.deltaTime, this._transform.position.z);
        }
        else
        {
            this._transform.position = new Vector3(this._transform.position.x + this.GetMoveSpeed() * this._direction * Time.deltaTime, this._transform.position.y, this._transform.position.z);
        }

        if (this.EnemyCheck())
            this.Delay();
    }

    private void OffRush()
    {
        if (!this._isRush)
            return;

        this._isRush = false;
        // Reads this ghost's own card moveSpeed.
        this._myStats.moveSpeed = this.GetCardData().moveSpeed;
    }

    public override void SetAttack()
    {
        this.OffRush();
        base.SetAttack();
    }

    public override int Attack(CCData ccData = null, int addDamage = 0, string hitEffectName = "", CCData[] ccDataList = null, float addAttackRange = 0.0f)
    {
        // Stops a rush tween that is still moving the body.
        DOTween.Kill((object)("GHOST_ATTACK_" + (object)this._rNo));
        this.SetAnimation(eState.Death, true);
        this.AttackDeath();
        MGSound.instance.playEff("tws_sfx_undead_ass_attack");
        return 0;
    }

    public bool EnemyRushCheck()
    {
        var flag = false;
        List<CharCharacter> charCharacterList = (List<CharCharacter>) null;
        if (this._teamType == eTeamType.My)
            charCharacterList = MNBattle.instance._enemyList;
        else if (this._teamType == eTeamType.Enemy)
            charCharacterList = MNBattle.instance._myList;
            
        // Throws if _teamType is neither My nor Enemy, since the list stays null.
        for (var i = 0; i < charCharacterList.Count; ++i)
        {
            // A match needs HitTest at SkPer2 range, a Ground target or a Flying one this ghost
            // may target, and a team other than None.
            if (this.HitTest((CharEntity) charCharacterList[i], this._myStats.SkPer2, false, eTeamType.None, false) && (charCharacterList[i]._myStats.summonPos == eSummonPos.Ground || charCharacterList[i]._myStats.summonPos == eSummonPos.Flying && (this._myStats.targetPos == eSummonPos.All || this._myStats.targetPos == eSummonPos.Flying)) && charCharacterList[i]._teamType != eTeamType.None)
            {
                this._enemyCheckTarget = charCharacterList[i];
                flag = true;
                break;
            }
        }
        
        return flag;
    }

    public void AttackDeath()
    {
        _hpBar.gameObject.SetActive(false);
        var gameObject = MNObjectPool.Instance.PopFromPool("FX_Poison");
        var transform = gameObject.transform;
        transform.position = this._centerPos.position;
        this._myStats.attackRange = this.GetCardData().IptZone;
        this._myStats.attackMaxCount = this.GetCardData().TgtCnt;
        // Card data sets the range and hit cap, and a SkPer1 multiplier scales attack before the
        // base attack runs. For example, attack 100 with SkPer1 1.5 gives 150.
        this._myStats.attack = (int) ((double) this._myStats.attack * (double) this.GetCardData().SkPer1);
        base.Attack(null, 0, string.Empty, null, 0.0f);
        // Health is zeroed whatever it was, so the ghost never survives its own attack.
        this._myStats.hp = 0;
        base.Death();
    }
}
