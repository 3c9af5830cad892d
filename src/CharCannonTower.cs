/*
 * A base tower that fires one cannon projectile per attack and whose hero skill shields friendly
 * units for a set time. Init decides whether the side-base objects show. Start hooks Spine
 * completion events so Attack animations fall back to Idle, and the end of the fire animation
 * calls DelayAfter. OnHeroSkill asks SkillAI first, then protects up to TgtCnt units and stores
 * _protectedTime. UpdateFSM calls UpdateProtected, which adds Time.deltaTime until that time is
 * reached and then clears the protection through RemoveAllProtected.
 */
using UnityEngine;

public class CharCannonTower : CharBase
{
	private int _skillHealCnt;
    public override void Init()
    {
        base.Init();
        // Set after base.Init, so this is the value Init leaves in place.
        _isRangeAttacker = true;

        for (int i = 0; i < _goSideBaseList.Length; i++)
        {
            // Side bases are hidden only for an Enemy-team tower outside mode index 2 and outside
            // PvP; any one of the three conditions shows them.
            _goSideBaseList[i].SetActive(MNBattle.instance._stageData.specStageData.modeIdx == 2 || _teamTypeTemp != eTeamType.Enemy || MNUserData.instance.InGameType == eInGameType.PvP);
        }
    }
	public CardBasic _heroCard;
	public GameObject[] _goSmokeParticleList;
	public GameObject[] _goSideBaseList;
    public override void Start()
    {
        base.Start();
		// OnHeroSkill reads TgtCnt, IptTime, SkPer1 and Mg3AyV from this card, so Start must have
		// run before the skill is used.
		_heroCard = MNSpecData.instance.GetCardData(eCard.Randolf);

		_stop = false;
        // Both handlers check for the Attack animation by name, so completions of other animations
        // are ignored.
        _fireAni.state.Complete += FireEndSpine;
        _heroAni.state.Complete += HeroEndSpine;
    }
    private void HeroEndSpine(Spine.TrackEntry trackEntry)
    {
        if (trackEntry.Animation.Name == eState.Attack.ToString())
        {
            _heroAni.state.SetAnimation(0, eState.Idle.ToString(), true);
        }
    }

    private void FireEndSpine(Spine.TrackEntry trackEntry)
    {
        if (trackEntry.Animation.Name == eState.Attack.ToString())
        {
            // The next-attack pacing from DelayAfter starts when the fire animation finishes, not
            // when SetAttack runs.
            DelayAfter();
            _fireAni.state.SetAnimation(0, eState.Idle.ToString(), true);
        }
    }
    public override void SetAttack()
    {
        base.SetAnimation(eState.Attack);
        // Non-looping, so Complete fires once and FireEndSpine can reset the track to Idle.
        _fireAni.state.SetAnimation(0, eState.Attack.ToString(), false);

        MNUnitBehaviour.instance.ShootArcher(this, 1, 0f, "CannonTowerBom");

        MGSound.instance.playEff("tws_sfx_human_tower_attack");
    }
    /// <summary>
    /// A player-side tower with auto-merge off always returns true, which leaves the timing to the
    /// player. An enemy tower, or the player under auto-merge, first needs more than 4 own units.
    /// With more than 3 enemies, it fires when at least 2 Unit-type enemies and 3 own units are
    /// neither moving nor dead. Otherwise it fires when 3 own units are within 8 units on x of the
    /// opposing base. Example: 5 own units, 3 of them at distance 6 from that base, gives true.
    /// </summary>
    private bool SkillAI()
    {
        if (_teamType == eTeamType.Enemy || (CvsBattle.instance != null && CvsBattle.instance.autoMerge))
        {
            var totalEnimyList = _teamTypeTemp == eTeamType.My ? MNBattle.instance.GetUnitList(eTeamType.Enemy) : MNBattle.instance.GetUnitList(eTeamType.My);
            var totalUnitList = MNBattle.instance.GetUnitList(_teamTypeTemp);

            if (totalUnitList.Count > 4)
            {
                if (totalEnimyList.Count > 3)
                {
                    int emptyUnitCnt = 3;
                    int emptyFlyingUnitCnt = 2;
                    // Despite its name, emptyFlyingUnitCnt counts down for enemies of type Unit
                    // that are not in Move or Death; the loop stops once two are found.
                    for (int i = 0; i < totalEnimyList.Count; i++)
                    {
                        if (totalEnimyList[i]._myStats.type == eUnitType.Unit)
                        {
                            if (totalEnimyList[i]._myState != eState.Move && totalEnimyList[i]._myState != eState.Death)
                            {
                                emptyFlyingUnitCnt--;
                            }
                            if (emptyFlyingUnitCnt <= 0)
                                break;
                        }
                    }
                    for (int i = 0; i < totalUnitList.Count; i++)
                    {
                        if (totalUnitList[i]._myState != eState.Move && totalUnitList[i]._myState != eState.Death)
                        {
                            emptyUnitCnt--;
                        }
                        if (emptyUnitCnt <= 0)
                            break;
                    }
                    if (emptyUnitCnt <= 0 && emptyFlyingUnitCnt <= 0)
                        return true;
                }


                // mainBase is the opposing side's base, so this checks how many own units have
                // pushed close to it.
                CharCharacter mainBase = _teamTypeTemp == eTeamType.My ? MNBattle.instance.GetBaseChar(eTeamType.Enemy) : MNBattle.instance.GetBaseChar(eTeamType.My); ;

                int cnt = 3;
                for (int i = 0; i < totalUnitList.Count; i++)
                {
                    float dist = Mathf.Abs(totalUnitList[i]._transform.position.x - mainBase._transform.position.x);
                    if (dist <= 8f)
                    {
                        cnt--;
                    }
                    if (cnt <= 0)
                        break;
                }
                if (cnt <= 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        return true;
    }
    public override bool OnHeroSkill()
    {
        if (!SkillAI())
            return false;

        // The skill's effect does not depend on this animation; HeroEndSpine returns the track to
        // Idle when it completes.
        _heroAni.state.SetAnimation(0, eState.Attack.ToString(), false);

        MGSound.instance.playEff("tws_sfx_human_captain_skill");
        MNRes.instance.ShowSimpleAlert(MNSpecData.instance.GetText(389), 600f);

        System.Collections.Generic.List<CharCharacter> list = null;
        // Only the My branch turns on the hero-skill indicator, but UpdateProtected turns it off
        // whichever team cast the skill.
        if (_teamType == eTeamType.My)
        {
            list = MNBattle.instance._myList;
			CvsBattle.instance._goPlayHeroSkill.SetActive(true);
        }
        else if (_teamType == eTeamType.Enemy)
        {
            list = MNBattle.instance._enemyList;
        }

        int Num = 0;
        // Entries are taken in list order; only Unit-type entries are protected or counted, so the
        // first TgtCnt units get the shield.
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i]._myStats.type == eUnitType.Unit)
            {
                if (Num >= _heroCard.TgtCnt)
                    break;

                list[i].BeProtected();
                Num++;
            }
        }

        // Duration in seconds, because UpdateProtected adds Time.deltaTime. Example: IptTime 10,
        // level 3, SkPer1 2 gives 10 + 2 × 2 = 14.
        _protectedTime = _heroCard.IptTime + (_myStats.lv - 1) * _heroCard.SkPer1;
		if (CharEntity.IsActiveDeckSetEffect(_teamType, _heroCard))
		{
			// The deck set bonus is truncated to an int before it is added.
			_protectedTime += (int)_heroCard.Mg3AyV;
			Debug.LogWarning(string.Format("버프 효과 발동 :{0},{1}", _heroCard.Mg3AyV, _protectedTime));
		}
        // Resetting the elapsed time makes a repeat cast restart the full duration.
        _protectedCurTime = 0f;

        return true;
    }

    public override void UpdateHp(bool tween = true)
    {
        base.UpdateHp(tween);

        // Thresholds are fractions of _beforeHp; with 1000, hp 500 lights index 0 and hp 300
        // lights index 1. Each branch only turns one object on, so smoke already lit stays on
        // until hp goes back above 60%. The array needs at least 3 entries.
        if (_myStats.hp <= ((float)_beforeHp * 0.05f))
        {
            _goSmokeParticleList[2].SetActive(true);
        }
        else if (_myStats.hp <= ((float)_beforeHp * 0.4f))
        {
            _goSmokeParticleList[1].SetActive(true);
        }
        else if (_myStats.hp <= ((float)_beforeHp * 0.6f))
        {
            _goSmokeParticleList[0].SetActive(true);
        }
        else
        {
            for (int i = 0; i < _goSmokeParticleList.Length; i++)
            {
                _goSmokeParticleList[i].SetActive(false);
            }
        }

    }

    public override void UpdateFSM()
    {
        UpdateProtected();
    }

    public void UpdateProtected()
    {
        // A _protectedTime of zero means no skill is running.
        if (_protectedTime != 0f)
        {
            _protectedCurTime += Time.deltaTime;
            if (_protectedCurTime >= _protectedTime)
            {
                // Both timers go back to zero before protection is removed, so the next frame is
                // idle until another cast.
                _protectedCurTime = 0f;
                _protectedTime = 0;
                RemoveAllProtected();
			    CvsBattle.instance._goPlayHeroSkill.SetActive(false);
            }
        }
    }
    /// <summary>
    /// Removes protection from every Unit-type entry on this tower's side, not only the ones that
    /// OnHeroSkill counted.
    /// </summary>
    private void RemoveAllProtected()
    {
        System.Collections.Generic.List<CharCharacter> list = null;
        if (_teamType == eTeamType.My)
        {
            list = MNBattle.instance._myList;
        }
        else if (_teamType == eTeamType.Enemy)
        {
            list = MNBattle.instance._enemyList;
        }
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i]._myStats.type == eUnitType.Unit)
            {
                list[i].RemoveProtected();
            }
        }
    }

}
