/*
 * Runs one battle object (unit, projectile, magic or base) from pooled reuse through combat to
 * death. Init clears flags, registers the object in MNBattle's team or projectile lists and starts
 * the state machine, and FixedUpdate then dispatches on _myState each physics step. Moving units
 * call EnemyCheck and HitTest to find a target and switch to Delay; SetAttack then plays the
 * attack clip, whose Spine events call Attack, Shoot and DelayAfter to repeat the cycle. Damage
 * flows through BeHit and HitDamage, which in PvP apply only on the master or from a network
 * event; a unit at zero hp goes through Death and ResetObj back to the pool, while a base at zero
 * calls GameEnd. MNBattle's shared lists lose entries during iteration, so several loops step
 * their index back after a removal.
 */
#pragma warning disable 1591
using System;
using System.Collections.Generic;
using Spine;
using Spine.Unity;
using UnityEngine;
using DG.Tweening;
using MovementEffects;

/// <summary>
/// Combat state machine for one pooled battle object; every per-life flag is cleared by DataReset
/// and StartFSM on each Init, because the same instance is reused.
/// </summary>
public class CharCharacter : CharEntity
{
    /// <summary>
    /// The sequence list starts empty; SeqSetAnimation later replaces it with the caller's list
    /// instead of copying it.
    /// </summary>
    public CharCharacter()
    {
        _aniSeqList = new List<eState>();
    }

    public override void Start()
    {
        base.Start();

        // Handlers are attached only when the animation object is active at Start, so an object
        // whose skeleton was inactive then never receives the Attack_Start, AniEnd_Attack or
        // Attack_Shoot events that drive the attack cycle.
        if (this._myAnimation != null && this._myAnimation.gameObject.activeSelf)
        {
            this._myAnimation.state.Event += this.Event;
        }

        if (this._myAnimation != null && this._myAnimation.gameObject.activeSelf)
        {
            this._myAnimation.state.Complete += this.EndSpine;
        }

        // Pushes the starting hp to the base HUD or the unit's hp bar.
        this.UpdateHp();
    }

    private void OnDisable()
    {
        // Projectiles are added to _projectileList in Init, so disabling one removes it again; the
        // null check covers the battle manager already being destroyed.
        if (this._myStats.type == eUnitType.Projectile)
        {
            if (MNBattle.instance != null)
            {
                MNBattle.instance._projectileList.Remove(this);
            }
        }
    }

    /// <summary>
    /// While _ccPig is set the skeleton is always forced to white and the requested color is
    /// ignored.
    /// </summary>
    public void SetSpineColor(Color color)
    {
        if (this._ccPig != null)
        {
            this._myAnimation.skeleton.SetColor(Color.white);
        }
        else if (this._myAnimation != null)
        {
            this._myAnimation.skeleton.SetColor(color);
        }
    }

    /// <summary>
    /// The order matters: DataReset clears leftovers from a previous use of this pooled object,
    /// base.Init runs, list registration follows, and StartFSM finally puts the object into Move.
    /// </summary>
    public override void Init()
    {
        this.DataReset();

        base.Init();

        if (this._myStats.type == eUnitType.Unit)
        {
            // The summon effect name is built from the star value and the effect is parented to
            // this object with _centerPos's scale, so it follows and matches the unit.
            var effect = MNObjectPool.Instance.PopFromPool("FX_Summon0" + this._myStats.star);

            var trans = effect.transform;
            trans.SetParent(this._transform);
            trans.localScale = this._centerPos.localScale;
            trans.localPosition = new Vector3(0, 0, 0);
        }

        if (this._myStats.type == eUnitType.Unit || this._myStats.type == eUnitType.Object)
        {
            // A stopped object is not added to a team list and gets no CC component.
            if (this._stop == false)
            {
                // Inserting at Count - 1 keeps the current last entry last: with three entries the
                // new one goes to index 2 and the old last moves to index 3. An empty list gets
                // nothing added.
                if (this._teamType == eTeamType.My && MNBattle.instance._myList.Count != 0)
                {
                    MNBattle.instance._myList.Insert(MNBattle.instance._myList.Count - 1, this);
                }
                else if (this._teamType == eTeamType.Enemy && MNBattle.instance._enemyList.Count != 0)
                {
                    MNBattle.instance._enemyList.Insert(MNBattle.instance._enemyList.Count - 1, this);
                }

                // The CC component is added once and kept on the GameObject across later reuses.
                if (this._ccSkill == null)
                {
                    this._ccSkill = gameObject.AddComponent<CharSkillCC>();
                }
            }
        }

        if (this._myStats.type == eUnitType.Projectile)
        {
            // Projectiles are always unstopped on Init, unlike units and objects, whose _stop
            // value is left as set.
            MNBattle.instance._projectileList.Add(this);
            this._stop = false;
        }

        // Magic objects keep their Spine state; every other type with a skeleton has its tracks
        // cleared and its tint reset.
        if (this._myAnimation != null && this._myAnimation.skeleton != null && this._myStats.type != eUnitType.Magic)
        {
            this._myAnimation.ClearState();
            this.SetSpineColor(Color.white);
        }

        this.StartFSM();

        // Runs after StartFSM so a reused object never starts protected from CC.
        if (this._ccSkill != null)
        {
            this._ccSkill._ccProtect = false;
        }
    }

    /// <summary>
    /// Plays a chain of states one after another; the first clip's duration becomes the time before
    /// PlaySeqAnimation advances. If a clip is not found, the previous duration stays in place.
    /// </summary>
    public void SeqSetAnimation(List<eState> stateList)
    {
        this._aniSeqList = stateList;

        if (this._aniSeqList.Count != 0)
        {
            var anim = this._myAnimation.skeleton.Data.FindAnimation(this._aniSeqList[0].ToString());
            if (anim != null)
            {
                this._aniSeqMaxDelay = anim.Duration;
            }
        }

        // The list is indexed without a count check, so callers pass at least one state.
        this.SetAnimation(this._aniSeqList[0]);
    }

    /// <summary>
    /// Advances the chain by frame time. With [Attack, Idle] of 0.8 s and 1.2 s, Attack plays for
    /// 0.8 s, is removed, Idle plays for 1.2 s, and then the max delay drops to 0, which stops
    /// UpdateSeqAnimation from calling this again.
    /// </summary>
    public void PlaySeqAnimation()
    {
        this._aniSeqDelay += Time.deltaTime;
        if (this._aniSeqDelay >= this._aniSeqMaxDelay)
        {
            this._aniSeqDelay = 0f;
            // The finished state is removed from the caller's list itself, because the list was
            // stored by reference.
            this._aniSeqList.RemoveAt(0);
            if (this._aniSeqList.Count != 0)
            {
                var anim = this._myAnimation.skeleton.Data.FindAnimation(this._aniSeqList[0].ToString());
                if (anim != null)
                {
                    this._aniSeqMaxDelay = anim.Duration;
                }
                // SetAnimation ignores a state equal to the current one, so two equal states in a
                // row do not restart the clip.
                this.SetAnimation(this._aniSeqList[0]);
            }
            else
            {
                this._aniSeqMaxDelay = 0f;
            }
        }
    }

    /// <summary>
    /// Records the logical state and starts the matching clip on track 0. The state is stored even
    /// when the skeleton is missing or inactive, so the state machine keeps running without a
    /// visible animation.
    /// </summary>
    public void SetAnimation(eState state, bool loop = true)
    {
        // Same-state calls are ignored; callers that must replay a clip first set _myState to
        // another value, as StartFSM and GameEnd do.
        if (this._myState == state)
        {
            return;
        }

        this._myState = state;

        if (this._myAnimation == null || !this._myAnimation.gameObject.activeSelf)
        {
            return;
        }

        string aniName = this._myState.ToString();

        // Both waiting states reuse the Idle clip, because there are no separate Delay clips by
        // name here.
        if (this._myState == eState.Delay || this._myState == eState.DelayAfter)
        {
            aniName = eState.Idle.ToString();
        }

        if (loop)
        {
            // With the default loop flag every clip loops except Death, which plays once; passing
            // false plays any clip once.
            this._myAnimation.state.SetAnimation(0, aniName, this._myState == eState.Death ? false : true);
        }
        else
        {
            this._myAnimation.state.SetAnimation(0, aniName, loop);
        }
    }

    /// <summary>
    /// Tints the skeleton: R moves to its target over 0.35 s and then R, G and B all return to 1
    /// over 0.15 s, while G and B move to their own targets over 0.3 s in parallel. The getters
    /// read the live channel values, so a tween started mid-flash starts from the current tint.
    /// </summary>
    public void DOHasteColor()
    {
        if (this._myAnimation != null)
        {
            DOTween.To(() =>
            {
                return this._myAnimation.skeleton.R;
            },
            x =>
            {
                this._myAnimation.skeleton.R = x;
            }, 0.69803923f, 0.35f).OnComplete(delegate ()
            {
                DOTween.To(() =>
                {
                    return this._myAnimation.skeleton.R;
                },
                x =>
                {
                    this._myAnimation.skeleton.R = x;
                }, 1f, 0.15f);
                DOTween.To(() =>
                {
                    return this._myAnimation.skeleton.G;
                },
                x =>
                {
                    this._myAnimation.skeleton.G = x;
                }, 1f, 0.15f);
                DOTween.To(() =>
                {
                    return this._myAnimation.skeleton.B;
                },
                x =>
                {
                    this._myAnimation.skeleton.B = x;
                }, 1f, 0.15f);
            });
            DOTween.To(() =>
            {
                return this._myAnimation.skeleton.G;
            },
            x =>
            {
                this._myAnimation.skeleton.G = x;
            }, 0.92156863f, 0.3f).OnComplete(delegate ()
            {
            });
            DOTween.To(() =>
            {
                return this._myAnimation.skeleton.B;
            },
            x =>
            {
                this._myAnimation.skeleton.B = x;
            }, 0.95686275f, 0.3f).OnComplete(delegate ()
            {
            });
        }
    }

    public void OnHitEffect(CharEntity enemyEntity, string effectName = "", bool critical = false)
    {
        if (this._myAnimation != null)
        {
            // A transformed (pig) object flashes by dropping G and B to 0 over 0.2 s, leaving only
            // the red channel; each completion resets the tint to white through SetSpineColor.
            if (this._ccPig != null)
            {
                DOTween.To(() =>
                {
                    return this._myAnimation.skeleton.G;
                },
                x =>
                {
                    this._myAnimation.skeleton.G = x;
                }, 0f, 0.2f).OnComplete(
                delegate ()
                {
                    this.SetSpineColor(Color.white);
                });
                DOTween.To(() =>
                {
                    return this._myAnimation.skeleton.B;
                },
                x =>
                {
                    this._myAnimation.skeleton.B = x;
                }, 0f, 0.2f).OnComplete(delegate ()
                {
                    this.SetSpineColor(Color.white);
                });
            }
        }

        // The flash above also plays for hits without an attacker, but hit effects need an
        // attacker.
        if (enemyEntity == null)
        {
            return;
        }

        if (critical)
        {
            // The critical effect is placed at _centerPos when present, otherwise at the object's
            // root.
            var critFx = MNObjectPool.Instance.PopFromPool("FX_Critical");

            if (this._centerPos != null)
            {
                critFx.transform.position = this._centerPos.position;
            }
            else
            {
                critFx.transform.position = this.transform.position;
            }
        }

        string hitName = "FX_Attack";
        // An empty effectName falls back to the generic FX_Attack effect.
        if (effectName != string.Empty)
        {
            hitName = effectName;
        }

        var hitFx = MNObjectPool.Instance.PopFromPool(hitName);

        if (this._centerPos != null)
        {
            hitFx.transform.position = this._centerPos.position;
        }
        else
        {
            hitFx.transform.position = this.transform.position;
        }

        // The effect's x scale sign sets its facing. A Gargoyle attacker picks a side at random
        // (Range(0, 2) yields 0 or 1); otherwise a My-team victim gets negative x and any other
        // team positive x. Abs keeps a reused, already flipped effect from flipping twice.
        if (enemyEntity._eCard == eCard.Gargoyle)
        {
            var randomCase = UnityEngine.Random.Range(0, 2);

            if (randomCase == 0)
            {
                hitFx.transform.localScale = new Vector2(Math.Abs(hitFx.transform.localScale.x) * -1, hitFx.transform.localScale.y);
            }
            else
            {
                hitFx.transform.localScale = new Vector2(Math.Abs(hitFx.transform.localScale.x), hitFx.transform.localScale.y);
            }
        }
        else if (this._teamType == eTeamType.My)
        {
            hitFx.transform.localScale = new Vector2(Math.Abs(hitFx.transform.localScale.x) * -1, hitFx.transform.localScale.y);
        }
        else
        {
            hitFx.transform.localScale = new Vector2(Math.Abs(hitFx.transform.localScale.x), hitFx.transform.localScale.y);
        }
    }

    /// <summary>
    /// Range(1, 1001) yields 1 to 1000, so percent is in tenths of a percent: 150 gives a 15%
    /// chance, 0 never hits and 1000 or more always does.
    /// </summary>
    public bool CriticalTest(int percent)
    {
        var randomRate = UnityEngine.Random.Range(1, 1001);

        return randomRate <= percent;
    }

    /// <summary>
    /// Empty hook for subclasses that react to crowd-control hits.
    /// </summary>
    public virtual void BeHitCC(CCData ccData)
    {
    }

    /// <summary>
    /// Returns the shield effect to the pool and clears the flag; calling it when not protected is
    /// harmless.
    /// </summary>
    public void RemoveProtected()
    {
        if (this._goFxProtected != null)
        {
            MNObjectPool.Instance.PushToPool("FX_Shield_Loop", this._goFxProtected);
        }

        this._goFxProtected = null;

        this._protected = false;
    }

    public void BeProtected()
    {
        // Gaining protection first ends any active crowd control.
        if (this._ccSkill != null)
        {
            this._ccSkill.ExitCC();
        }

        // Clearing an existing shield first keeps only one shield effect attached.
        this.RemoveProtected();

        this._goFxProtected = MNObjectPool.Instance.PopFromPool("FX_Shield_Loop");
        this._goFxProtected.transform.SetParent(this._centerPos);
        // Pig-transformed objects get a smaller shield effect (0.5 instead of 0.8 scale).
        if (this._ccPig != null)
        {
            this._goFxProtected.GetComponent<ParticleScaleEdit>().Init(0.5f);
        }
        else
        {
            this._goFxProtected.GetComponent<ParticleScaleEdit>().Init(0.8f);
        }
        // The shield is raised 0.8 units above _centerPos.
        this._goFxProtected.transform.localPosition = new Vector3(0, 0.8f, 0);

        this._protected = true;
    }

    /// <summary>
    /// Heals and shows green floating text. In PvP the heal applies only when photonEvent is true,
    /// whether or not this peer is master; outside PvP it always applies.
    /// </summary>
    public void BeHeal2(int heal, bool photonEvent = false)
    {
        if (MNUserData.instance._eArenaMode == eArenaMode.PvP)
        {
            if (MNPhoton.instance.IsMaster() == false && photonEvent == false)
            {
                return;
            }

            if (photonEvent == false)
            {
                return;
            }

            // The master relays the heal with the opposite team value to the one in _teamTypeTemp.
            if (MNPhoton.instance.IsMaster())
            {
                if (this._teamTypeTemp == eTeamType.My)
                {
                    MNPhoton.instance.Send_HitHeal(heal, this._rNo, eTeamType.Enemy);
                }
                else if (this._teamTypeTemp == eTeamType.Enemy)
                {
                    MNPhoton.instance.Send_HitHeal(heal, this._rNo, eTeamType.My);
                }
            }
        }

        // Hp is capped at _beforeHp: hp 900, cap 1000 and a heal of 300 give 1200, clamped to
        // 1000.
        this._myStats.hp += heal;
        if (this._myStats.hp >= this._beforeHp)
        {
            this._myStats.hp = this._beforeHp;
        }

        this.UpdateHp();

        MGSound.instance.playEff("tws_sfx_human_priest_heal", 0.6f);

        var healFx = MNObjectPool.Instance.PopFromPool("FX_Heal");
        // The heal effect is parented to _centerPos and sized from its x scale, so it follows the
        // unit; ResetCenterChildObj destroys it if still attached when the unit dies.
        healFx.transform.SetParent(this._centerPos);
        healFx.transform.position = this._transform.position;
        var healFxScale = healFx.GetComponent<ParticleScaleEdit>();
        Vector3 healFxTemp = this._centerPos.localScale;
        healFxScale.Init(healFxTemp.x);

        var go = MNObjectPool.Instance.PopFromPool("TxtDamage");
        var trans = go.transform;
        trans.SetParent(CvsBattle.instance.transform);
        trans.localScale = new Vector3(1, 1, 1);

        Vector3 tempPos;
        if (this._centerPos != null)
        {
            tempPos = this._centerPos.position;
        }
        else
        {
            tempPos = this._transform.position;
        }
        // Converts the world point to screen space with the battle camera, then back to world
        // space with the main camera so the text lands over the unit on the canvas, and raises it
        // 1.3 units.
        trans.position = Camera.main.ScreenToWorldPoint(CvsBattle.instance._camInGame.WorldToScreenPoint(tempPos));
        trans.position = new Vector2(trans.position.x, trans.position.y + 1.3f);

        go.GetComponent<TxtDamage>().Init(heal, false, new Color(0f, 1f, 0f, 1f));
    }

    /// <summary>
    /// Applies one hit and returns true only when it killed a non-base object, which callers use to
    /// adjust list indexes. Any guard below ends the hit with false and no effect.
    /// </summary>
    public override bool BeHit(CharEntity enemyEntity, CCData ccData = null, int plusAttackDamage = 0, string hitEffectName = "")
    {
        // Gargoyle's own protection, the shield flag, zero hp, same-team attackers, the Death
        // state, projectile or magic targets and inactive objects all block damage.
        if (_eCard == eCard.Gargoyle && GetComponent<CharGargoyle>()._isGargoyleProtected)
        {
            return false;
        }

        if (this._protected)
        {
            return false;
        }

        if (this._myStats.hp <= 0)
        {
            return false;
        }

        if (enemyEntity != null && enemyEntity._teamType == this._teamType)
        {
            return false;
        }

        if (this._myState == eState.Death)
        {
            return false;
        }

        if (this._myStats.type == eUnitType.Projectile || this._myStats.type == eUnitType.Magic)
        {
            return false;
        }

        if (this.gameObject.activeSelf == false)
        {
            return false;
        }

        // Extra damage is added on top of the attack roll; on the CC path below it is replaced.
        int damage = plusAttackDamage;

        bool critical = false;

        Color txtColor = new Color();

        if (enemyEntity != null)
        {
            // criticalRate is scaled by 10 for CriticalTest's per-mille roll: a rate of 20 gives
            // 200, a 20% chance.
            critical = this.CriticalTest((int)(enemyEntity._myStats.criticalRate * 10));
        }

        if (ccData == null)
        {
            // Normal roll: attack times 1 plus a random factor in about ±5%, so attack 100 gives
            // 95 to 105 before truncation.
            if (critical == false)
            {
                damage += (int)(enemyEntity._myStats.attack + (enemyEntity._myStats.attack * UnityEngine.Random.Range(-0.05f, 0.05f)));
            }
            else
            {
                // Critical roll: criticalDamage is a percentage of attack, so attack 100 and
                // criticalDamage 150 give about 150, again ±5% of attack.
                damage += (int)(enemyEntity._myStats.attack * (enemyEntity._myStats.criticalDamage * 0.01f) + (enemyEntity._myStats.attack * UnityEngine.Random.Range(-0.05f, 0.05f)));
            }

            if (enemyEntity._myStats.type == eUnitType.Magic)
            {
                // Magic damage against a base or general is scaled by an option read as a
                // percentage: an option of 50 gives 0.5, turning 120 into 60. The value is rounded
                // to two decimals and then truncated to an int.
                if (this._myStats.type == eUnitType.Strongpoint || this._myStats.type == eUnitType.General)
                {
                    var mgCoef = float.Parse(MNSpecData.instance.GetOption(eOptionType.CastleDamMagic).option_value) * 0.01f;
                    damage = (int)(Math.Round((damage * mgCoef), 2));
                }
            }

            // The result is divided by the victim's defence factor: 120 with a factor of 1.25
            // becomes 96.
            damage = (int)(damage / this._myStatsPer._defencePer);
        }
        else
        {
            // A CC hit deals its fixed value, ignores the attacker's stats and plusAttackDamage,
            // and colors the text for Dot and Bleeding types; other CC types keep the default
            // color.
            damage = (int)ccData._value;

            if (ccData._type == eCCType.Dot)
            {
                txtColor = new Color(255.0f / 255.0f, 117.0f / 255.0f, 245.0f / 255.0f, 255.0f / 255.0f);
            }
            else if (ccData._type == eCCType.Bleeding)
            {
                txtColor = new Color(180.0f / 255.0f, 0.0f / 255.0f, 0.0f / 255.0f, 255.0f / 255.0f);
            }
        }

        // Effects play before damage, so a killing hit still shows its effect.
        this.OnHitEffect(enemyEntity, hitEffectName, critical);

        bool result = this.HitDamage(damage, critical, txtColor);

        // Kill bookkeeping: enemy deaths advance a quest, and the attacker's type is checked for
        // the magic quest.
        if (this._myStats.hp <= 0)
        {
            if (this._teamType == eTeamType.Enemy)
            {
                GameUtils.IncreaseQuestProgress(eDQType.KillMonster);
            }

            if (enemyEntity != null)
            {
                this.DeathTarget(enemyEntity.GetComponent<CharCharacter>());
            }
        }

        return result;
    }

    /// <summary>
    /// Subtracts damage, shows the number and handles death. Returns true only when a non-base
    /// object died, which is what BeHit passes on.
    /// </summary>
    public bool HitDamage(int damage, bool critical, Color txtColor = new Color(), bool photonEvent = false)
    {
        if (MNUserData.instance._eArenaMode == eArenaMode.PvP)
        {
            // In PvP a non-master peer ignores local hits and applies only those from network
            // events; the master applies its own hits and sends them with the opposite team value.
            if (MNPhoton.instance.IsMaster() == false && photonEvent == false)
            {
                return false;
            }

            if (MNPhoton.instance.IsMaster())
            {
                if (this._teamTypeTemp == eTeamType.My)
                {
                    MNPhoton.instance.SendHitDamageChar(damage, critical, this._rNo, eTeamType.Enemy);
                }
                else if (this._teamTypeTemp == eTeamType.Enemy)
                {
                    MNPhoton.instance.SendHitDamageChar(damage, critical, this._rNo, eTeamType.My);
                }
            }
        }

        // Any non-default text color, as set for Dot and Bleeding, turns off critical text
        // styling.
        if(txtColor != new Color())
        {
            critical = false;
        }

        var go = MNObjectPool.Instance.PopFromPool("TxtDamage");
        var trans = go.transform;
        trans.SetParent(CvsBattle.instance.transform);
        trans.localScale = Vector3.one;

        Vector3 tempPos;
        if (this._centerPos != null)
        {
            tempPos = this._centerPos.position;
        }
        else
        {
            tempPos = this._transform.position;
        }
        trans.position = Camera.main.ScreenToWorldPoint(CvsBattle.instance._camInGame.WorldToScreenPoint(tempPos));
        trans.position = new Vector2(trans.position.x, trans.position.y + 1.3f);

        go.GetComponent<TxtDamage>().Init(damage, critical, txtColor);

        // Hp can go below zero here; UpdateHp clamps it to 0 for bases only.
        this._myStats.hp -= damage;

        this.UpdateHp();

        if (this._myStats.hp <= 0)
        {
            // A base runs its end sequence only once, guarded by _isDeath. It returns false
            // because it stays in its list and callers must not step their index back.
            if (this._myStats.type == eUnitType.Strongpoint && this._isDeath == false)
            {
                this.BaseEnd(true);

                // The tutorial advances to step 4 when the enemy base falls during step 3.
                if (CvsBattle.instance._tutorialStep == 3 && this._teamType == eTeamType.Enemy)
                {
                    CvsBattle.instance.Step4();
                }

                this.GameEnd();
                this._isDeath = true;
                return false;
            }
            else
            {
                // Death removes the object from its team list through ResetObj, which is why true
                // is returned here.
                this.Death();
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Takes the attacker's CharCharacter and counts a kill by a magic-type attacker toward its
    /// quest.
    /// </summary>
    public void DeathTarget(CharCharacter target)
    {
        if (target._myStats.type == eUnitType.Magic)
        {
            GameUtils.IncreaseQuestProgress(eDQType.MagicMaster);
        }
    }

    /// <summary>
    /// Swaps a base between its living and destroyed visuals; the provoke target is always cleared,
    /// even when there is no death effect to show.
    /// </summary>
    public void BaseEnd(bool end)
    {
        this._provTarget = null;

        if (this._goFxDeath == null)
        {
            return;
        }

        if (end)
        {
            if (this._goBaseDeathSpine != null)
            {
                this._goBaseDeathSpine.SetActive(true);
            }
            this._goFxDeath.SetActive(true);
            this._goBaseSpine.SetActive(false);
        }
        else
        {
            if (this._goBaseDeathSpine != null)
            {
                this._goBaseDeathSpine.SetActive(false);
            }
            this._goFxDeath.SetActive(false);
            this._goBaseSpine.SetActive(true);
        }
    }

    /// <summary>
    /// Ends the battle for the side whose base this is, so _teamType here names the loser. It stops
    /// battle updates and network play, freezes or slows every object, then opens the result UI
    /// after a delay.
    /// </summary>
    public void GameEnd(bool timeOut = false, bool draw = false)
    {
        CvsBattle.instance.OffFinishSkill();

        // The end flag and StopUpdate come first so no other battle logic runs while the lists
        // below are changed.
        MNUserData.instance._battleEnd = true;
        MNBattle.instance.StopUpdate();

        // AI test runs count wins per side in player prefs.
        if (MNUserData.instance._eArenaMode == eArenaMode.AITest && this._teamType == eTeamType.Enemy)
        {
            var num = PlayerPrefEx.getInt("AI_TEST_ENEMY") + 1;
            PlayerPrefEx.setInt("AI_TEST_ENEMY", num);
        }

        if (MNUserData.instance._eArenaMode == eArenaMode.AITest && this._teamType == eTeamType.My)
        {
            var num = PlayerPrefEx.getInt("AI_TEST_MY") + 1;
            PlayerPrefEx.setInt("AI_TEST_MY", num);
        }

        // The score is reported by the PvP master, on any draw and in AI mode, unless Photon test
        // mode is on; 1 is sent when the enemy base fell.
        if ((MNPhoton.instance.IsMaster() && MNUserData.instance._eArenaMode == eArenaMode.PvP) || draw || MNUserData.instance._eArenaMode == eArenaMode.AI)
        {
            if (MNPhoton.instance.TestMode == false)
            {
                MNNetwork.instance.Protocol_arena_set_score_Req(MNUserData.instance._enemyCauid, this._teamType == eTeamType.Enemy ? 1 : 0, draw, MNPhoton.instance._playerOut);
                MNNetwork.instance.SendFirstPacketInProtocolQueue();
            }
        }

        MNPhoton.instance.GameEnd();

        CvsBattle.instance.GameEndReset();

        // Coroutines are stopped both on this component and in the MovementEffects timing system.
        this.StopAllCoroutines();
        MovementEffects.Timing.KillCoroutines();

        // The touch lock blocks input and also stops UpdateHp from showing the low-base warning.
        CvsBattle.instance._goTouchLock.SetActive(true);

        // Callbacks use SetUpdate(true), so they run on unscaled time and the timings below hold
        // even while Time.timeScale is changed.
        Sequence seq = DOTween.Sequence();

        if (!timeOut)
        {
            HeroCameraZoom.instance.Zoom(this._teamType);
            MGSound.instance.playEff("tws_sfx_common_tower_destroy");

            seq.InsertCallback(0.75f, delegate ()
            {
                // After 0.75 s the losing side's units play Death and the winners keep walking:
                // their state is Move and _gameEnd makes GameEndMove advance them.
                eState enemyDeath = eState.Move;
                eState mineDeath = eState.Move;

                if (this._teamType == eTeamType.Enemy)
                {
                    enemyDeath = eState.Death;
                }
                else
                {
                    mineDeath = eState.Death;
                }

                // Every object is stopped; Object types are killed, and when Death removed the
                // entry the index steps back so the next entry, now at the same index, is not
                // skipped.
                for (int ii = 0; ii < MNBattle.instance._enemyList.Count; ii++)
                {
                    int idx = ii;
                    MNBattle.instance._enemyList[idx]._stop = true;

                    if (MNBattle.instance._enemyList[idx]._myStats.type == eUnitType.Unit || MNBattle.instance._enemyList[idx]._myStats.type == eUnitType.Object)
                    {
                        if (MNBattle.instance._enemyList[idx]._myStats.type == eUnitType.Object)
                        {
                            var endObj = MNBattle.instance._enemyList[idx];
                            endObj.Death();
                            if (!MNBattle.instance._enemyList.Contains(endObj))
                            {
                                ii--;
                            }
                        }
                        else
                        {
                            // Winners get _gameEnd; losers have their hp bar hidden.
                            if (enemyDeath != eState.Death)
                            {
                                MNBattle.instance._enemyList[idx]._gameEnd = true;
                            }
                            else
                            {
                                MNBattle.instance._enemyList[idx]._hpBar.gameObject.SetActive(false);
                            }

                            // Setting None first makes SetAnimation replay the clip even if the
                            // unit was already in that state.
                            MNBattle.instance._enemyList[idx]._myState = eState.None;
                            MNBattle.instance._enemyList[idx].SetAnimation(enemyDeath);
                            MNBattle.instance._enemyList[idx]._enemyCheckTarget = null;
                        }
                    }
                }

                for (int ii = 0; ii < MNBattle.instance._myList.Count; ii++)
                {
                    int idx = ii;
                    MNBattle.instance._myList[idx]._stop = true;

                    if (MNBattle.instance._myList[idx]._myStats.type == eUnitType.Unit || MNBattle.instance._myList[idx]._myStats.type == eUnitType.Object)
                    {
                        if (MNBattle.instance._myList[idx]._myStats.type == eUnitType.Object)
                        {
                            var endObj = MNBattle.instance._myList[idx];
                            endObj.Death();
                            if (!MNBattle.instance._myList.Contains(endObj))
                            {
                                ii--;
                            }
                        }
                        else
                        {
                            if (mineDeath != eState.Death)
                            {
                                MNBattle.instance._myList[idx]._gameEnd = true;
                            }
                            else
                            {
                                MNBattle.instance._myList[idx]._hpBar.gameObject.SetActive(false);
                            }

                            MNBattle.instance._myList[idx]._myState = eState.None;
                            MNBattle.instance._myList[idx].SetAnimation(mineDeath);
                            MNBattle.instance._myList[idx]._enemyCheckTarget = null;
                        }
                    }
                }
            }).SetUpdate(true);
        }
        else
        {
            // On a timeout there is no loser animation: every object idles and game time slows to
            // 0.35 over 0.85 s.
            for (int ii = 0; ii < MNBattle.instance._enemyList.Count; ii++)
            {
                int idx = ii;
                MNBattle.instance._enemyList[idx]._stop = true;
                MNBattle.instance._enemyList[idx]._myState = eState.None;
                MNBattle.instance._enemyList[idx].SetAnimation(eState.Idle);
                MNBattle.instance._enemyList[idx]._enemyCheckTarget = null;
            }

            for (int ii = 0; ii < MNBattle.instance._myList.Count; ii++)
            {
                int idx = ii;
                MNBattle.instance._myList[idx]._stop = true;
                MNBattle.instance._myList[idx]._myState = eState.None;
                MNBattle.instance._myList[idx].SetAnimation(eState.Idle);
                MNBattle.instance._myList[idx]._enemyCheckTarget = null;
            }

            DOTween.To(() =>
            {
                return Time.timeScale;
            }, x =>
            {
                Time.timeScale = x;
            }, 0.35f, 0.85f).SetUpdate(true);
        }

        // The result UI opens after 5 s, or 1.5 s in AI test mode, measured on unscaled time.
        float unScaleTime = 5f;

        if (MNUserData.instance._eArenaMode == eArenaMode.AITest)
        {
            unScaleTime = 1.5f;
        }

        seq.InsertCallback(unScaleTime, delegate ()
        {
            if (timeOut)
            {
                // A timeout restores normal time speed here, undoing the slow-down started above.
                DOTween.To(() =>
                {
                    return Time.timeScale;
                }, x =>
                {
                    Time.timeScale = x;
                }, 1f, 1.2750001f).SetUpdate(true);
            }

            // PvP shows the arena result with a win flag and the draw flag, Challenge shows the
            // result screen, and every other mode shows the continue popup.
            if (MNUserData.instance.InGameType == eInGameType.PvP)
            {
                MNUI.instance.OnActiveCanvas(eCanavs.CvsArenaResult, true);
                CvsArenaResult.instance.Init(this._teamType == eTeamType.Enemy, draw);
            }
            else if (MNUserData.instance.InGameType == eInGameType.Challenge)
            {
                MNUI.instance.OnActiveCanvas(eCanavs.CvsResult, true);
                CvsResult.instance.Init(this._teamType);
            }
            else
            {
                MNUI.instance.OnActiveCanvas(eCanavs.PopupBattleContinue, true);
                PopupBattleContinue.instance.Init(this._teamType);
            }
        }).SetUpdate(true);
    }

    /// <summary>
    /// Bases update the battle HUD bar and text for their side; other objects refresh their own hp
    /// bar if they have one.
    /// </summary>
    public virtual void UpdateHp()
    {
        if (this._myStats.type == eUnitType.Strongpoint)
        {
            ProgressBarPro progress = null;
            UnityEngine.UI.Text txtHp = null;

            if (CvsBattle.instance != null)
            {
                if (this._teamType == eTeamType.My)
                {
                    progress = CvsBattle.instance._rtMyProgress;
                    txtHp = CvsBattle.instance._txtMyHp;
                }
                else if (this._teamType == eTeamType.Enemy)
                {
                    progress = CvsBattle.instance._rtEnemyProgress;
                    txtHp = CvsBattle.instance._txtEnemyHp;
                }

                // The ratio is taken before hp is clamped: hp -20 of 1000 gives -0.02, which is
                // then clamped to 0, while the text shows 0/1000.
                float value = this._myStats.hp / (float)this._beforeHp;

                if (this._myStats.hp < 0)
                {
                    this._myStats.hp = 0;
                }

                // txtHp and progress stay null when the team is neither My nor Enemy.
                txtHp.text = string.Format("{0}/{1}", this._myStats.hp, this._beforeHp);

                if (value <= 0)
                {
                    value = 0;
                }

                progress.Value = value;

                if (this._teamType == eTeamType.My && CvsBattle.instance != null)
                {
                    if (CvsBattle.instance._goTouchLock.activeSelf == false)
                    {
                        // The warning shows for the player's base while input is unlocked and the
                        // second scroll content sits left of -70 on x.
                        if (CvsBattle.instance._rtScrollContent[1].localPosition.x < -70f)
                        {
                            CvsBattle.instance._goWarning.SetActive(true);
                        }
                    }
                }
            }
        }
        else if (this._hpBar != null)
        {
            this._hpBar.RefreshHp();
        }
    }

    /// <summary>
    /// Destroys every child left under _centerPos, going from the last child to the first, so
    /// pooled effects still attached there are not reused.
    /// </summary>
    public void ResetCenterChildObj()
    {
        if (this._centerPos != null)
        {
            for (int ii = this._centerPos.childCount - 1; ii >= 0; ii--)
            {
                Destroy(this._centerPos.GetChild(ii).gameObject);
            }
        }
    }

    /// <summary>
    /// Grants hero skill points for a dead unit and flies a soul orb to the HUD. Only units outside
    /// the tutorial (_tutorialStep == -1) that have not yet dropped a soul this life qualify;
    /// DataReset clears _getSoul on reuse.
    /// </summary>
    private void GetHeroSkillSoul()
    {
        if (CvsBattle.instance._tutorialStep != -1)
        {
            return;
        }

        if (this._myStats.type != eUnitType.Unit)
        {
            return;
        }

        if (this._getSoul == true)
        {
            return;
        }

        // Both amounts come from options divided by summonCount with integer division: an option
        // of 30 and summonCount 3 give 10 each, and 30 with summonCount 4 gives 7.
        var point = int.Parse(MNSpecData.instance.GetOption(eOptionType.AlGetSoul).option_value) / this._myStats.summonCount;
        var pointCnt = int.Parse(MNSpecData.instance.GetOption(eOptionType.EmGetSoul).option_value) / this._myStats.summonCount;

        if (this._teamType == eTeamType.My)
        {
            // AI test mode only updates the AI point tracks and returns before any orb appears.
            if (MNUserData.instance._eArenaMode == eArenaMode.AITest)
            {
                MNBattle.instance.HeroSkillPointUpAI(point, 0);
                MNBattle.instance.HeroSkillPointUpAI(pointCnt, 1);
                return;
            }

            // For My-team deaths the two amounts are recomputed with the options exchanged: point
            // comes from EmGetSoul and pointCnt from AlGetSoul.
            pointCnt = int.Parse(MNSpecData.instance.GetOption(eOptionType.AlGetSoul).option_value) / this._myStats.summonCount;
            point = int.Parse(MNSpecData.instance.GetOption(eOptionType.EmGetSoul).option_value) / this._myStats.summonCount;
        }
        else
        {
            if (MNUserData.instance._eArenaMode == eArenaMode.AITest)
            {
                MNBattle.instance.HeroSkillPointUpAI(pointCnt, 0);
                MNBattle.instance.HeroSkillPointUpAI(point, 1);
                return;
            }
        }

        // In AI mode the AI's track 0 also gains points, taken from point for My-team deaths and
        // from pointCnt for enemy deaths.
        if (MNUserData.instance._eArenaMode == eArenaMode.AI)
        {
            if (this._teamType == eTeamType.My)
            {
                MNBattle.instance.HeroSkillPointUpAI(point, 0);
            }
            else
            {
                MNBattle.instance.HeroSkillPointUpAI(pointCnt, 0);
            }
        }

        var soul = MNObjectPool.Instance.PopFromPool("FX_Soulorb");
        // A single-summon unit drops a larger orb (1.5) than a group member (0.75).
        soul.GetComponent<ParticleScaleEdit>().Init(this._myStats.summonCount == 1 ? 1.5f : 0.75f);

        var trans = soul.transform;
        trans.SetParent(CvsBattle.instance.transform);
        trans.localScale = new Vector3(1, 1, 1);
        Vector3 randPos;
        if (this._centerPos != null)
        {
            randPos = CvsBattle.instance._camInGame.WorldToScreenPoint(this._centerPos.position);
        }
        else
        {
            randPos = CvsBattle.instance._camInGame.WorldToScreenPoint(this._transform.position);
        }
        trans.position = Camera.main.ScreenToWorldPoint(randPos);


        // During the first tutorial soul step every unit is marked as having dropped its soul, so
        // only this one orb appears.
        if (CvsBattle.instance._tutorialStep2 == 0)
        {
            for (int ii = 0; ii < MNBattle.instance._myList.Count; ii++)
            {
                MNBattle.instance._myList[ii]._getSoul = true;
            }
            for (int ii = 0; ii < MNBattle.instance._enemyList.Count; ii++)
            {
                MNBattle.instance._enemyList[ii]._getSoul = true;
            }
        }

        // The orb follows a random Catmull-Rom path over 0.8 to 1.05 s; on arrival it grants
        // points (a fixed 100 in the tutorial step, otherwise pointCnt except in AI test), plays
        // the ready sound once the cooldown is met, and is returned to the pool.
        trans.DOLocalPath(Util.GetRandomSoulPos(trans.localPosition, this._rNo, true), 
            UnityEngine.Random.Range(0.8f, 1.05f),
                PathType.CatmullRom, PathMode.TopDown2D, 1).SetEase(Ease.InSine)
            .OnComplete(delegate ()
            {
                if (CvsBattle.instance._tutorialStep2 == 0)
                {
                    CvsBattle.instance.HeroSkillPointUp(100);
                }
                else
                {
                    if (MNUserData.instance._eArenaMode != eArenaMode.AITest)
                    {
                        CvsBattle.instance.HeroSkillPointUp(pointCnt);
                    }

                    if (CvsBattle.instance._heroSkillPoint >= MNSpecData.instance._heroSkillCool)
                    {
                        MGSound.instance.playEff("tws_sfx_ingame_captain_skill_ready");
                    }
                }

                MNObjectPool.Instance.PushToPool("FX_Soulorb", soul);
                MGSound.instance.playEff("tws_sfx_common_get_soul");

                if (CvsBattle.instance._tutorialStep2 == 0)
                {
                    CvsBattle.instance.Stage2Step1();
                }
            });
    }

    /// <summary>
    /// Resets the tint to opaque white and returns this object to the pool under its own name.
    /// </summary>
    public void PushObj()
    {
        if (this._myAnimation != null && this._myAnimation.skeleton != null)
        {
            this.SetSpineColor(new Color(1f, 1f, 1f, 1f));
        }

        MNObjectPool.Instance.PushToPool(this._name, this._gameObject);
    }

    /// <summary>
    /// Cleanup shared by every death path: it drops provoke and shield effects, ends CC, destroys
    /// leftover children, grants the soul and removes the object from its team list. Units removed
    /// here are what lets Attack and GameEnd step their indexes back.
    /// </summary>
    public void ResetObj()
    {
        this._provTarget = null;

        if (this._goFxProvoke != null)
        {
            MNObjectPool.Instance.PushToPool("EffProvoke", this._goFxProvoke);
        }

        this._goFxProvoke = null;

        if (this._ccSkill != null)
        {
            this._ccSkill.ExitCC();
        }

        this.RemoveProtected();

        this.ResetCenterChildObj();

        if (CvsBattle.instance != null)
        {
            this.GetHeroSkillSoul();
        }

        if (this._goShaodw != null)
        {
            this._goShaodw.SetActive(false);
        }

        if (this._teamType == eTeamType.Enemy)
        {
            MNBattle.instance._enemyList.Remove(this);
        }
        else if (this._teamType == eTeamType.My)
        {
            MNBattle.instance._myList.Remove(this);
        }

        // In tutorial step 2 the script moves on once one enemy entry remains after this removal.
        if (CvsBattle.instance._tutorialStep2 == 2)
        {
            if (MNBattle.instance._enemyList.Count == 1)
            {
                CvsBattle.instance.Stage2Step3();
            }
        }
    }

    /// <summary>
    /// A pig that already died is ignored, so repeated kills do not clean up twice.
    /// </summary>
    public override void Death()
    {
        if (this._ccPig != null)
        {
            if (this._ccPig._death)
            {
                return;
            }
        }

        this.ResetObj();

        if (this._ccPig != null)
        {
            this._ccPig.DeathPig();
        }
        else
        {
            if (this._myAnimation != null)
            {
                // Objects without a skeleton are pooled at once; the rest play Death first.
                this.SetAnimation(eState.Death);
            }
            else
            {
                MNObjectPool.Instance.PushToPool(this._name, this._gameObject);
                return;
            }

            // The delay is the Death clip's length, or 0 when there is no clip named Death, so the
            // fade below then starts immediately.
            float time = 0f;
            if (this._myAnimation != null && this._myAnimation.skeleton != null && this._myAnimation.skeleton.Data != null)
            {
                var anim = this._myAnimation.skeleton.Data.FindAnimation("Death");
                if (anim != null)
                {
                    time = anim.Duration;
                }
            }

            var seqDeath = DOTween.Sequence();

            seqDeath.InsertCallback(time, delegate ()
            {
                if (this._myAnimation != null)
                {
                    // After the Death clip the skeleton is made transparent and switched to Move,
                    // and 0.5 s later it is made opaque again and pooled, so it comes out of the
                    // pool visible.
                    this.SetSpineColor(new Color(1f, 1f, 1f, 0f));

                    this._myAnimation.state.SetAnimation(0, "Move", false);
                }
            });

            seqDeath.InsertCallback(time + 0.5f, delegate ()
            {
                if (this._myAnimation != null && this._myAnimation.skeleton != null)
                {
                    this.SetSpineColor(new Color(1f, 1f, 1f, 1f));
                }

                MNObjectPool.Instance.PushToPool(this._name, this._gameObject);
            });
        }
    }

    /// <summary>
    /// Puts the object into Move at its current position. Setting Idle first makes the Move call go
    /// through SetAnimation's same-state check.
    /// </summary>
    public void StartFSM()
    {
        this._initPos = this._transform.position;

        // A provoke marker left over from an earlier life goes back to the pool.
        if (this._goFxProvoke != null)
        {
            MNObjectPool.Instance.PushToPool("EffProvoke", this._goFxProvoke);
        }

        this._goFxProvoke = null;

        // Living base visuals are shown and destroyed visuals hidden, reversing BaseEnd(true).
        if (this._goBaseSpine != null)
        {
            this._goBaseSpine.SetActive(true);
        }

        if (this._goBaseDeathSpine != null)
        {
            this._goBaseDeathSpine.SetActive(false);
        }

        this.RemoveProtected();

        this._myState = eState.Idle;
        this.SetAnimation(eState.Move);
    }

    /// <summary>
    /// Returns the bless effect to the pool under the name that matches the card type, then clears
    /// the status flags that would otherwise carry into the next use.
    /// </summary>
    public void DataReset()
    {
        if (this._goBless != null)
        {
            if (this._eCard == eCard.Paladin)
            {
                MNObjectPool.Instance.PushToPool("FX_Paladin_skill", this._goBless);
            }
            else
            {
                MNObjectPool.Instance.PushToPool("FX_Paladin_skill2", this._goBless);
            }

            this._goBless = null;
        }

        this._getSoul = false;
        this._knockBack = false;
        this._stun = false;
        this._protected = false;

        this._moveLock = 0;
        this._gameEnd = false;
    }

    /// <summary>
    /// Hook for clip completion; the base version does nothing.
    /// </summary>
    public virtual void EndSpine(TrackEntry trackEntry)
    {
        return;
    }

    /// <summary>
    /// Maps Spine events to combat steps. Attack_Start is checked on its own, and AniEnd_Attack and
    /// Attack_Shoot are exclusive, so one clip can deal damage, shoot and end through separate
    /// events.
    /// </summary>
    private void Event(TrackEntry trackEntry, Spine.Event e)
    {
        if (e.Data.Name.Equals("Attack_Start"))
        {
            this.Attack();
        }

        if (e.Data.Name.Equals("AniEnd_Attack"))
        {
            this.DelayAfter();
        }
        else if (e.Data.Name.Equals("Attack_Shoot"))
        {
            this.Shoot();
        }
    }

    /// <summary>
    /// Starts the pre-attack wait measured by UpdateDelay against attackReady.
    /// </summary>
    public virtual void Delay()
    {
        this._delayTime = 0f;
        this.SetAnimation(eState.Delay);
    }

    /// <summary>
    /// Called when the attack clip ends. A clip longer than the attack speed was already played
    /// faster by SetAttack, so the next attack or move starts at once; otherwise the unit waits in
    /// DelayAfter.
    /// </summary>
    public virtual void DelayAfter()
    {
        if (this._myAnimation != null)
        {
            this._myAnimation.timeScale = 1f;
        }

        if (this._aniAttackDuration != 0f && this._aniAttackDuration > this.GetAttackSpeed())
        {
            if (this.EnemyCheck())
            {
                this.SetAttack();
            }
            else
            {
                this.SetAnimation(eState.Move);
            }
        }
        else
        {
            // The expression works out to _aniAttackDuration, so UpdateDelayAfter waits only the
            // rest: speed 1.0 s and a clip of 0.6 s start the timer at 0.6 and leave 0.4 s.
            this._delayTime = this.GetAttackSpeed() - (this.GetAttackSpeed() - this._aniAttackDuration);
            this.SetAnimation(eState.DelayAfter);
        }
    }

    /// <summary>
    /// Deals one attack and returns how many targets were hit. A provoke target counts first;
    /// base-targeting attackers always hit the opposing base; others hit enemies in range in list
    /// order until attackMaxCount is reached.
    /// </summary>
    public virtual int Attack(CCData ccData = null, int addDamage = 0, string hitEffectName = "", CCData[] ccDataList = null, float addAttackRange = 0f)
    {
        int maxCunt = 0;

        maxCunt += ProvokAttack();

        if (this._myStats.targetPos == eSummonPos.Object)
        {
            CharCharacter target = null;

            if (this._teamType == eTeamType.My)
            {
                target = MNBattle.instance._enemyBaseChar;
            }
            else if (this._teamType == eTeamType.Enemy)
            {
                target = MNBattle.instance._myBaseChar;
            }

            // The base is hit with plain stats; ccData, addDamage and the effect name are not
            // passed on this path.
            target.BeHit(this);

            if (target._ccSkill != null && ccDataList != null)
            {
                for (int ii = 0; ii < ccDataList.Length; ii++)
                {
                    target._ccSkill.AddCC(ccDataList[ii]);
                }
            }
        }
        else
        {
            List<CharCharacter> enemyList = null;

            if (this._teamType == eTeamType.My)
            {
                enemyList = MNBattle.instance._enemyList;
            }
            else if (this._teamType == eTeamType.Enemy)
            {
                enemyList = MNBattle.instance._myList;
            }

            for (int ii = 0; ii < enemyList.Count; ii++)
            {
                if (maxCunt >= this._myStats.attackMaxCount)
                {
                    break;
                }

                // A range sum of 0 makes HitTest fall back to the attacker's default range.
                if (this.HitTest(enemyList[ii], this.GetAttackRange() + addAttackRange))
                {
                    // Ground targets are always valid; flying ones only when this attacker targets
                    // All or Flying. Objects with team None are skipped.
                    if (enemyList[ii]._myStats.summonPos == eSummonPos.Ground || (enemyList[ii]._myStats.summonPos == eSummonPos.Flying && (this._myStats.targetPos == eSummonPos.All || this._myStats.targetPos == eSummonPos.Flying)))
                    {
                        if (enemyList[ii]._teamType != eTeamType.None)
                        {
                            // CC from the list is applied before damage, so it lands even when the
                            // hit is then blocked.
                            if (enemyList[ii]._ccSkill != null && ccDataList != null)
                            {
                                for (int jj = 0; jj < ccDataList.Length; jj++)
                                {
                                    enemyList[ii]._ccSkill.AddCC(ccDataList[jj]);
                                }
                            }

                            // A killed target has been removed from the list, so the index steps
                            // back to visit the entry that moved into its place.
                            if (enemyList[ii].BeHit(this, ccData, addDamage, hitEffectName))
                            {
                                ii--;
                            }

                            maxCunt++;
                        }
                    }
                }
            }
        }

        return maxCunt;
    }

    /// <summary>
    /// Hits the provoke target with a plain attack when it is in default range and targetable, and
    /// returns 1 for the attack count; otherwise returns 0.
    /// </summary>
    public int ProvokAttack()
    {
        if (this._provTarget != null && this.HitTest(this._provTarget))
        {
            if (this._provTarget._myStats.summonPos == eSummonPos.Ground || (this._provTarget._myStats.summonPos == eSummonPos.Flying && (this._myStats.targetPos == eSummonPos.All || this._myStats.targetPos == eSummonPos.Flying)))
            {
                if (this._provTarget._teamType != eTeamType.None)
                {
                    this._provTarget.BeHit(this);

                    return 1;
                }
            }
        }

        return 0;
    }

    public virtual void Shoot()
    {
        return;
    }

    /// <summary>
    /// Moves along x by speed × direction × frame time and switches to Delay as soon as a target is
    /// in range.
    /// </summary>
    public virtual void Move()
    {
        this._myAnimation.timeScale = 1f;
        this._transform.position = new Vector3(this._transform.position.x + this.GetMoveSpeed() * this._direction * Time.deltaTime, this._transform.position.y, this._transform.position.z);
        if (this.EnemyCheck())
        {
            this.Delay();
        }
    }

    public virtual void Stun()
    {
        return;
    }

    public virtual void MoveProjectile()
    {

    }

    public virtual void MoveAttack2()
    {

    }

    /// <summary>
    /// Reports whether a target is in range and stores it in _enemyCheckTarget. A set provoke
    /// target is the only candidate, so the list is not searched even when the provoke target is
    /// out of range.
    /// </summary>
    public virtual bool EnemyCheck()
    {
        if (this._myStats.targetPos == eSummonPos.Object)
        {
            CharCharacter target = null;

            if (this._teamType == eTeamType.My)
            {
                target = MNBattle.instance._enemyBaseChar;
            }
            else if (this._teamType == eTeamType.Enemy)
            {
                target = MNBattle.instance._myBaseChar;
            }

            if (this.HitTest(target))
            {
                return true;
            }
        }
        else
        {
            // Facing is updated first, so the unit turns toward a provoke target before the range
            // check.
            this.MoveDrectionCheck();

            if (this._provTarget != null)
            {
                if (this.HitTest(this._provTarget))
                {
                    if (this._provTarget._myStats.summonPos == eSummonPos.Ground || (this._provTarget._myStats.summonPos == eSummonPos.Flying && (this._myStats.targetPos == eSummonPos.All || this._myStats.targetPos == eSummonPos.Flying)))
                    {
                        if (this._provTarget._teamType != eTeamType.None)
                        {
                            this._enemyCheckTarget = this._provTarget;
                            return true;
                        }
                    }
                }
            }
            else
            {
                bool check = false;
                List<CharCharacter> enemyList = null;

                if (this._teamType == eTeamType.My)
                {
                    enemyList = MNBattle.instance._enemyList;
                }
                else if (this._teamType == eTeamType.Enemy)
                {
                    enemyList = MNBattle.instance._myList;
                }

                // The first valid enemy in list order wins.
                for (int ii = 0; ii < enemyList.Count; ii++)
                {
                    if (this.HitTest(enemyList[ii]))
                    {
                        if (enemyList[ii]._myStats.summonPos == eSummonPos.Ground || (enemyList[ii]._myStats.summonPos == eSummonPos.Flying && (this._myStats.targetPos == eSummonPos.All || this._myStats.targetPos == eSummonPos.Flying)))
                        {
                            if (enemyList[ii]._teamType != eTeamType.None)
                            {
                                check = true;
                                this._enemyCheckTarget = enemyList[ii];
                                break;
                            }
                        }
                    }
                }

                return check;
            }
        }

        return false;
    }

    /// <summary>
    /// Range test along x, or along y when checkY is set; the branch follows the target's team
    /// unless targetTeam overrides it, and a target with team None and no override never hits.
    /// </summary>
    public bool HitTest(CharCharacter target, float myAttackRange = 0f, bool backAttack = false, eTeamType targetTeam = eTeamType.None, bool checkY = false)
    {
        bool isHit = false;

        if (myAttackRange == 0f)
        {
            myAttackRange = this.GetAttackRange();
        }

        if (targetTeam == eTeamType.None)
        {
            targetTeam = target._teamType;
        }

        // For an Enemy target the attacker's span is [x, x + range], or [x - range, x + range]
        // with backAttack, and it must overlap the target's x ± hitRange. At x 10, range 3, target
        // at 12 with hitRange 1: 10 ≤ 13 and 13 ≥ 11, a hit.
        if (checkY || targetTeam == eTeamType.Enemy)
        {
            float myX = checkY ? this._transform.position.y : this._transform.position.x;

            if (this._centerPos != null)
            {
                myX = checkY ? this._centerPos.position.y : this._centerPos.position.x;
            }

            float myMinX = myX - (backAttack == true ? myAttackRange : 0);
            float myMaxX = myX + myAttackRange;

            float enemyX = checkY ? target._transform.position.y : target._transform.position.x;

            if (target._centerPos != null)
            {
                enemyX = checkY ? target._centerPos.position.y : target._centerPos.position.x;
            }

            float enemyMinX = enemyX - target._myStats.hitRange;
            float enemyMaxX = enemyX + target._myStats.hitRange;

            if ((myMinX <= enemyMaxX) && (myMaxX >= enemyMinX))
            {
                isHit = true;
            }
            else
            {
                isHit = false;
            }
        }
        else if (targetTeam == eTeamType.My)
        {
            float myX = checkY ? this._transform.position.y : this._transform.position.x;

            if (this._centerPos != null)
            {
                myX = checkY ? this._centerPos.position.y : this._centerPos.position.x;
            }

            // For a My target the span runs toward lower x. At x 10, range 3, target at 8 with
            // hitRange 1: min 10 ≥ 7 and max 7 ≤ 9, a hit.
            float myMinX = myX + (backAttack == true ? myAttackRange : 0);
            float myMaxX = myX - myAttackRange;

            float enemyX = checkY ? target._transform.position.y : target._transform.position.x;

            if (target._centerPos != null)
            {
                enemyX = checkY ? target._centerPos.position.y : target._centerPos.position.x;
            }

            float enemyMinX = enemyX - target._myStats.hitRange;
            float enemyMaxX = enemyX + target._myStats.hitRange;

            if ((myMinX >= enemyMinX) && (myMaxX <= enemyMaxX))
            {
                isHit = true;
            }
            else
            {
                isHit = false;
            }
        }

        // Projectiles must also match on y, tested with range on both sides; the recursion ends
        // because checkY is then true.
        if (this._myStats.type == eUnitType.Projectile)
        {
            if (isHit)
            {
                if (checkY == false)
                {
                    isHit = this.HitTest(target, myAttackRange, true, targetTeam, true);
                }
            }
        }

        return isHit;
    }

    /// <summary>
    /// A clip longer than the attack speed is played faster to fit: 1.2 s over 0.8 s gives
    /// timeScale 1.5. DelayAfter resets the scale to 1.
    /// </summary>
    public virtual void SetAttack()
    {
        this.SetAnimation(eState.Attack);

        if (this._aniAttackDuration != 0f && this._aniAttackDuration > this.GetAttackSpeed())
        {
            this._myAnimation.timeScale = this._aniAttackDuration / this.GetAttackSpeed();
        }
        else
        {
            this._myAnimation.timeScale = 1;
        }
    }

    public virtual void AttackIng()
    {
        return;
    }

    public virtual void UpdateFSM()
    {

    }

    /// <summary>
    /// Runs the animation chain only while one is active, meaning a nonzero max delay.
    /// </summary>
    private void UpdateSeqAnimation()
    {
        if (this._aniSeqMaxDelay != 0f)
        {
            this.PlaySeqAnimation();
        }
    }

    /// <summary>
    /// Faces the provoke target when one is set, otherwise the team default: -1 for Enemy and +1
    /// for My. Teamless and base-targeting objects keep their direction.
    /// </summary>
    public virtual void MoveDrectionCheck()
    {
        if (this._teamType == eTeamType.None)
        {
            return;
        }

        if (this._myStats.targetPos == eSummonPos.Object)
        {
            return;
        }

        if (this._provTarget != null)
        {
            if (this._provTarget._transform.position.x < this._transform.position.x)
            {
                this.SetDirection(-1);
            }
            else
            {
                this.SetDirection(1);
            }
        }
        else if (this._teamType == eTeamType.Enemy)
        {
            this.SetDirection(-1);
        }
        else
        {
            this.SetDirection(1);
        }
    }

    /// <summary>
    /// Waits attackReady seconds before the first attack, then attacks if a target is still in
    /// range or goes back to Move.
    /// </summary>
    public virtual void UpdateDelay()
    {
        this.MoveDrectionCheck();

        this._delayTime += Time.deltaTime;

        if (this._myStats.attackReady <= this._delayTime)
        {
            if (this.EnemyCheck())
            {
                this.SetAttack();
            }
            else
            {
                this.SetAnimation(eState.Move);
            }
        }
    }

    /// <summary>
    /// Waits until the attack-speed time is reached, counting from where DelayAfter set the timer.
    /// </summary>
    public virtual void UpdateDelayAfter()
    {
        this.MoveDrectionCheck();

        this._delayTime += Time.deltaTime;

        if (this.GetAttackSpeed() <= this._delayTime)
        {
            if (this.EnemyCheck())
            {
                this.SetAttack();
            }
            else
            {
                this.SetAnimation(eState.Move);
            }
        }
    }

    public virtual void UpdateIdle()
    {

    }

    /// <summary>
    /// Drops a provoke target that has died and keeps a provoke marker above the hp bar exactly
    /// while a target is set.
    /// </summary>
    private void UpdateProvokeFxCheck()
    {
        if (this._provTarget != null)
        {
            if (this._provTarget._myStats.hp <= 0 || this._provTarget._myState == eState.Death)
            {
                this._provTarget = null;
            }
        }

        if (this._provTarget != null && this._goFxProvoke == null)
        {
            this._goFxProvoke = MNObjectPool.Instance.PopFromPool("EffProvoke");
            var trans = this._goFxProvoke.transform;
            trans.SetParent(this.transform);
            trans.localScale = new Vector3(1, 1, 1);
            trans.localPosition = new Vector3(0f, this._hpBarPosY + 0.5f, 0f);
        }
        else if (this._provTarget == null && this._goFxProvoke != null)
        {
            MNObjectPool.Instance.PushToPool("EffProvoke", this._goFxProvoke);
            this._goFxProvoke = null;
        }
    }

    public virtual void PushObject()
    {
        MNObjectPool.Instance.PushToPool(this._name, this.gameObject);
    }

    /// <summary>
    /// Lets winning units walk on after the battle ends, using the fixed step since this runs from
    /// FixedUpdate.
    /// </summary>
    private void GameEndMove()
    {
        if (this._gameEnd == false)
        {
            return;
        }

        this._myAnimation.timeScale = 1f;

        this._transform.position = new Vector3(this._transform.position.x + this.GetMoveSpeed() * this._direction * Time.fixedDeltaTime, this._transform.position.y, this._transform.position.z);
    }

    private void FixedUpdate()
    {
        // Inactive pooled objects do nothing.
        if (this._gameObject != null)
        {
            if (this._gameObject.activeSelf == false)
            {
                return;
            }
        }

        // Without a battle manager the object clears its target and returns itself to the pool.
        if (MNBattle.instance == null) 
        {
            this._enemyCheckTarget = null;
            this.PushObject();
            return;
        }

        if (this._gameEnd && this._myStats.type == eUnitType.Unit)
        {
            this.GameEndMove();
        }

        // These run even while stunned, knocked back, transformed or stopped, so subclass updates,
        // provoke markers and animation chains keep going.
        this.UpdateFSM();
        this.UpdateProvokeFxCheck();
        this.UpdateSeqAnimation();

        // Checked again because the updates above can deactivate the object.
        if (this._gameObject == null || this._gameObject.activeSelf == false)
        {
            return;
        }

        if (this._stun)
        {
            return;
        }

        if (this._knockBack)
        {
            return;
        }

        if (this._ccPig != null)
        {
            return;
        }

        if (this._stop)
        {
            return;
        }

        switch (this._myState)
        {
            case eState.Move:
            case eState.MoveStart:
            case eState.Run:
            case eState.MoveAttack:
            case eState.Move2:
                // Moving states call the per-type handler; a base never moves and only looks for a
                // target to start attacking.
                if (this._myStats.type == eUnitType.Unit)
                {
                    this.Move();
                }
                else if (this._myStats.type == eUnitType.Projectile)
                {
                    this.MoveProjectile();
                }
                else if (this._myStats.type == eUnitType.Strongpoint)
                {
                    if (this.EnemyCheck())
                    {
                        this.Delay();
                    }
                }
                break;
            case eState.Idle:
                this.UpdateIdle();
                break;
            case eState.Delay:
                this.UpdateDelay();
                break;
            case eState.DelayAfter:
                this.UpdateDelayAfter();
                break;
            case eState.Attack:
                this.AttackIng();
                break;
            case eState.Stun:
                this.Stun();
                break;
            case eState.MoveAttack2:
                this.MoveAttack2();
                break;
        }
    }
}
