/*
 * Implements a unit that spawns hidden: its team is set to None, its HP bar is off, and its body
 * is see-through on its own side or invisible to the enemy. The team checks in this code that skip
 * team None pass over it while it hides. The real team is kept in _tempTeamTemp, which EnemyCheck
 * reads instead of _teamType. Being hit, stopping via Delay, or dying restores the team, and only
 * Delay plays the reveal effect.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharMonk : CharCharacter
{
    public CharMonk()
    {
        _ccData = new CCData();
    }

    public override void Init()
    {
        // The team must be saved before base.Init and hiding, since OnHiding overwrites _teamType.
        this._tempTeamTemp = this._teamType;
        base.Init();
        // _ccData is refreshed from _ccCopyData on every Init, so each spawn starts from that
        // template.
        this._ccData.CopyData(this._ccCopyData);
        this.OnHiding();
    }

    public override int Attack(CCData ccData = null, int addDamage = 0, string hitEffectName = "", CCData[] ccDataList = null, float addAttackRange = 0.0f)
    {
        base.Attack(ccData, addDamage, string.Empty, null, 0.0f);
        MGSound.instance.playEff("tws_sfx_undead_ass_attack");
        return 0;
    }

    private void OnHiding()
    {
        this._hiding = true;
        this._hpBar.gameObject.SetActive(false);
        this._teamType = eTeamType.None;
        // Own-side monks show at half alpha, and enemy monks at zero alpha.
        if (this._tempTeamTemp == eTeamType.My)
            this.SetSpineColor(new Color(1f, 1f, 1f, 0.5f));
        else
            this.SetSpineColor(new Color(1f, 1f, 1f, 0.0f));
    }

    public override bool BeHit(CharEntity enemyEntity, CCData ccData = null, int plusAttackDamage = 0, string hitEffectName = "")
    {
        // Any hit reveals the monk before damage is applied. The caller's hit effect name is
        // replaced with an empty string.
        this._hiding = false;
        this._teamType = this._tempTeamTemp;
        this.SetSpineColor(new Color(1f, 1f, 1f, 1f));
        this._hpBar.gameObject.SetActive(true);
        return base.BeHit(enemyEntity, ccData, plusAttackDamage, string.Empty);
    }

    public override void Delay()
    {
        // The reveal effect plays only on the first Delay after hiding; later calls just reapply
        // the visible state.
        if (this._hiding)
        {
            var gameObject = MNObjectPool.Instance.PopFromPool("FX_AssasinHidOn");
            gameObject.transform.position = this._transform.position;
        }
        this._teamType = this._tempTeamTemp;
        this.SetSpineColor(new Color(1f, 1f, 1f, 1f));
        this._hpBar.gameObject.SetActive(true);
        this._hiding = false;
        base.Delay();
    }

    public override void Death()
    {
        // The real team is restored first, so base.Death runs with it rather than None.
        this._teamType = this._tempTeamTemp;
        base.Death();
        this._hiding = false;
    }

    public override void Move()
    {
        this._myAnimation.timeScale = 1f;
        this._transform.position = new Vector3(this._transform.position.x + this.GetMoveSpeed() * this._direction * Time.deltaTime, this._transform.position.y, this._transform.position.z);

        if (this.EnemyCheck())
            this.Delay();
    }

    public override bool EnemyCheck()
    {
        // Object targeting checks only the opposing base. If _tempTeamTemp is neither My nor
        // Enemy, targetEntity stays null.
        if (this._myStats.targetPos == eSummonPos.Object)
        {
            CharCharacter targetEntity = (CharCharacter) null;
            if (this._tempTeamTemp == eTeamType.My)
                targetEntity = MNBattle.instance._enemyBaseChar;
            else if (this._tempTeamTemp == eTeamType.Enemy)
                targetEntity = MNBattle.instance._myBaseChar;
            if (this.HitTest((CharEntity)targetEntity, 0.0f, false, eTeamType.None, false))
                return true;
        }
        else
        {
            this.MoveDrectionCheck();
            if ((Object)this._provTarget != (Object)null)
            {
                if (this.HitTest((CharEntity)this._provTarget, 0.0f, false, eTeamType.None, false) && (this._provTarget._myStats.summonPos == eSummonPos.Ground || this._provTarget._myStats.summonPos == eSummonPos.Flying && (this._myStats.targetPos == eSummonPos.All || this._myStats.targetPos == eSummonPos.Flying)) && this._provTarget._teamType != eTeamType.None)
                    return true;
            }
            else
            {
                var flag = false;
                List<CharCharacter> charCharacterList = (List<CharCharacter>) null;
                // The opposing list is chosen from the saved team, since _teamType is None while
                // hidden.
                if (this._tempTeamTemp == eTeamType.My)
                    charCharacterList = MNBattle.instance._enemyList;
                else if (this._tempTeamTemp == eTeamType.Enemy)
                    charCharacterList = MNBattle.instance._myList;
                    
                for (var i = 0; i < charCharacterList.Count; ++i)
                {
                    if (this.HitTest((CharEntity) charCharacterList[i], 0.0f, false, eTeamType.None, false) && (charCharacterList[i]._myStats.summonPos == eSummonPos.Ground || charCharacterList[i]._myStats.summonPos == eSummonPos.Flying && (this._myStats.targetPos == eSummonPos.All || this._myStats.targetPos == eSummonPos.Flying)) && charCharacterList[i]._teamType != eTeamType.None)
                    {
                        flag = true;
                        break;
                    }
                }

                return flag;
            }
        }
        return false;
    }
}
