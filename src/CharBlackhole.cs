/*
 * Runs a timed black-hole spell against the opposing side. Init sizes the particle by star and
 * works out extra duration and a kill chance. It then starts an endless spin on _tsHoleRoot and
 * hands off to StartCharSkill, and OnCharSkill arms the per-frame loop. Each UpdateFSM first
 * releases held units that left the zone, died, were deactivated or switched teams, then every
 * SkPer1 seconds AttackDamage pulls units in and records them in _hitList. When the duration ends,
 * PushObj2 lets every held unit go and returns the spell to the pool.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

//블랙홀
public partial class CharBlackhole : CharSkill
{
    public GameObject _goParticle;

    private bool _updateSkill;

    private float _skillCurTime;

    private float _totalTime;

    /// <summary>
    /// Units enter _hitList in AttackDamage and leave it through HitEnemyCheck or CheckAlience,
    /// which send a BlackHole CC with value -1 to undo the pull.
    /// </summary>
    public List<CharCharacter> _hitList = new List<CharCharacter>();

    public Transform _tsHole;
    public Transform _tsHoleRoot;

    /// <summary>
    /// Init recomputes _plusTime and _killPer from star level on every use; _plusTime stays 0 below
    /// star 2 and _killPer stays 0 below star 3.
    /// </summary>
    public float _plusTime;
    public float _killPer;
    /// <summary>
    /// Indexed by star minus one, so it needs at least three entries for a star 3 spell.
    /// </summary>
    public Vector3[] _blackHoleScale;

    /// <summary>
    /// Pulls up to TgtCnt opposing units of type Unit inside IptZone, with flying units included
    /// only when IptTgt is All or Flying. Each hit unit takes a BeHit and joins _hitList. If it has
    /// a CC component, it is either swallowed by the kill roll or given a 2-second BlackHole CC
    /// aimed at _tsHole.
    /// </summary>
    public void AttackDamage() //유닛의 공격력만큼 체력을 감소시킨다.
    {
        int iCount = 0; //카운트를 센다.
        eTeamType attackTeam = eTeamType.Enemy;
        List<CharCharacter> list = null;
        // Only My and Enemy are handled, and list stays null for any other team value, so the
        // spell's team must be one of the two.
        if (_teamType == eTeamType.My)
        {
            //내팀이면,
            list = MNBattle.instance._enemyList; //유닛 리스트를 가져온다.
        }
        else if (_teamType == eTeamType.Enemy)
        {
            //적팀이면,
            list = MNBattle.instance._myList;
            attackTeam = eTeamType.My;
        }
        for (int i = 0; i < list.Count; i++)
        {
            //최대 타격수 만큼만 타격.
            if (iCount >= _myStats.TgtCnt)
            {
                //타겟 개체 수 만큼 이라면,
                return; //그만 감소시킨다.
            }

            if (list[i]._myStats.type == eUnitType.Unit)
            {
                if (list[i]._myStats.summonPos == eSummonPos.Ground ||
                    (list[i]._myStats.summonPos == eSummonPos.Flying &&
                     (_myStats.IptTgt == eSummonPos.All || _myStats.IptTgt == eSummonPos.Flying)))
                {
                    if (HitTest(list[i], _myStats.IptZone, true, attackTeam, false))
                    {
                        // A true result from BeHit steps i back and skips the rest, so the unit is
                        // neither added to _hitList nor counted toward TgtCnt, and index i is
                        // examined again.
                        if (list[i].BeHit(this))
                        {
                            //리포인터 예외상황
                            i--;
                            continue;
                        }

                        if (!_hitList.Contains(list[i]))
                        {
                            _hitList.Add(list[i]);
                        }

                        //속도를 느리게시킨다.
                        if (list[i]._ccSkill != null)
                        {
                            if (_hitList.Contains(list[i]))
                            {
                                // Random.Range with int bounds returns 0 to 99, so the test passes
                                // on 1 + (int)_killPer values. A _killPer of 15 swallows the unit
                                // on rolls 0 through 15, a 16 percent chance, and a zero _killPer
                                // skips the roll entirely.
                                if (_killPer != 0 && (int)_killPer >= Random.Range(0, 100))
                                {
                                    CharCharacter tempTarget = list[i];

                                    if (tempTarget._hpBar != null)
                                    {
                                        tempTarget._hpBar.gameObject.SetActive(false);
                                    }
                                    
                                    // Parenting to _tsHoleRoot makes the victim turn with the
                                    // hole's endless spin while it moves to the centre and shrinks
                                    // to nothing over 1.5 s; after that it is reset and returned
                                    // to the pool.
                                    tempTarget._transform.SetParent(_tsHoleRoot);
                                    tempTarget._transform.DOLocalMove(new Vector3(0f, 0f), 1.5f);
                                    tempTarget._transform.DOScale(0f, 1.5f)
                                        .OnComplete(() =>
                                        {
                                            // Unity's null check here covers the unit object
                                            // having been destroyed during the 1.5 s tween.
                                            if (tempTarget != null)
                                            {
                                                tempTarget.ResetObj();
                                                MNObjectPool.Instance.PushToPool(tempTarget._name,
                                                    tempTarget._gameObject, MNObjectPool.Instance.transform);
                                            }
                                            
                                        });

                                    // Removing the victim from the battle list takes it out of
                                    // targeting at once, and the i-- below keeps the loop from
                                    // skipping the unit that moves into its slot; the victim still
                                    // counts toward TgtCnt.
                                    tempTarget._stop = true;

                                    if (_teamType == eTeamType.My)
                                    {
                                        //내팀이면,
                                        MNBattle.instance._enemyList.Remove(list[i]);
                                    }
                                    else if (_teamType == eTeamType.Enemy)
                                    {
                                        //적팀이면,
                                        MNBattle.instance._myList.Remove(list[i]);
                                    }

                                    i--;
                                }
                                else
                                {
                                    // Value 1 starts a pull toward the hole's world position
                                    // lasting 2 s, and the release paths send value -1 to end it.
                                    CCData ccData = new CCData();
                                    ccData._type = eCCType.BlackHole;
                                    ccData._value = 1;
                                    ccData._vec3Value = new Vector3(_tsHole.position.x, _tsHole.position.y,
                                        _tsHole.position.z);
                                    ccData._time = 2;
                                    list[i]._ccSkill.AddCC(ccData);
                                }
                            }
                        }

                        iCount++;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Releases held units that left IptZone, died or were deactivated, tested in that order, with
    /// HitTest given team None here. Each release calls PopBlackHole(unit), and the RemoveAt with
    /// i-- keeps the scan aligned.
    /// </summary>
    public void HitEnemyCheck()
    {
        for (int i = 0; i < _hitList.Count; i++)
        {
            bool isRelease = false;
            if (!HitTest(_hitList[i], _myStats.IptZone, true, eTeamType.None, false))
            {
                isRelease = true;
            }
            else if (_hitList[i]._myState == eState.Death)
            {
                isRelease = true;
            }
            else if (!_hitList[i].gameObject.activeSelf)
            {
                isRelease = true;
            }

            if (isRelease)
            {
                PopBlackHole(_hitList[i]);
                
                _hitList.RemoveAt(i);
                i--;
            }
        }
    }

    //---------------------------------------------------
    public void OnSkill()
    {
        StartCharSkill();
    }

    //---------------------------------------------------
    public override void OnCharSkill()
    {
        base.OnCharSkill();

        // The loop sound is given the full spell length, IptTime + _plusTime, the same limit the
        // end test in UpdateFSM uses.
        MGSound.instance.playEff("tws_sfx_magic_blackhole_03_loop", 1, true, _myStats.IptTime + _plusTime);
        
        //이펙트 나오기 사작한다.
        _totalTime = 0;
        // Starting the tick timer at 1 lets the first pull happen on the first update when SkPer1
        // is 1 second or less, instead of a full period later.
        _skillCurTime = 1;
        _updateSkill = true;
        _goParticle.SetActive(true);
    }

    public override void UpdateFSM()
    {
        if (!_updateSkill)
        {
            return;
        }

        // Releases run before time advances and before any new pull, so units that left or changed
        // side are freed first.
        HitEnemyCheck();
        CheckAlience();

        _skillCurTime += Time.deltaTime; //시간을 더한다.
        _totalTime += Time.deltaTime;

        // The end test comes before the pull, so no pull happens on the frame the duration runs
        // out. With IptTime 5 and _plusTime 2 the hole lasts 7 seconds.
        if (_totalTime >= _myStats.IptTime + _plusTime)
        {
            _updateSkill = false;
            PushObj2();

            return;
        }

        if (_skillCurTime >= _myStats.SkPer1)
        {
            //초기화시킨다.
            AttackDamage(); //유닛의 공격력만큼 체력을 감소시킨다.
            // Resetting to 0 rather than subtracting SkPer1 drops any overshoot, so later ticks
            // fall slightly after exact multiples of SkPer1.
            _skillCurTime = 0; //초기화시킨다.
        }
    }

    //---------------------------------------------
    public override void Init()
    {
        base.Init();

        // A star outside 1 to 3 matches none of these checks and leaves the particle scale
        // unchanged.
        if (_myStats.star == 1)
        {
            _goParticle.transform.localScale = _blackHoleScale[0];
        }
        
        if (_myStats.star == 2)
        {
            _goParticle.transform.localScale = _blackHoleScale[1];
        }

        if (_myStats.star == 3)
        {
            _goParticle.transform.localScale = _blackHoleScale[2];
        }

        // Example: Mg2AyV 2, LvAy1V 0.5 and UserAbilLv1 4 give _plusTime 4, so the hole lasts 4
        // seconds longer.
        if (_myStats.star >= 2)
        {
            //2성일때
            _plusTime = _myStats.Mg2AyV + (_myStats.LvAy1V * _myStats.UserAbilLv1);
        }
        else
        {
            _plusTime = 0f;
        }

        if (_myStats.star >= 3)
        {
            _killPer = _myStats.Mg3AyV + (_myStats.LvAy2V * _myStats.UserAbilLv2);
        }
        else
        {
            _killPer = 0f;
        }

        // Killing tweens with this id first keeps a reused pooled object from stacking a second
        // spin on top of the old one.
        DOTween.Kill(_tsHoleRoot);

        Sequence seq = DOTween.Sequence();
        seq.SetId(_tsHoleRoot);
        // Infinite incremental loops add another 360 degrees every 0.75 s, giving a steady spin.
        seq.SetLoops(-1, LoopType.Incremental);
        seq.Append(_tsHoleRoot.DOLocalRotate(new Vector3(0, 0, 360), 0.75f, RotateMode.FastBeyond360).SetEase(Ease.Linear));
        
        // Emptying the list keeps units from a previous use of this pooled object from being
        // carried over.
        _hitList.Clear();
        _updateSkill = false;
        OnSkill();
    }

    /// <summary>
    /// Both enable and disable stop the update loop and hide the particle, so a pooled instance
    /// stays idle until OnCharSkill re-arms it.
    /// </summary>
    public override void OnEnable()
    {
        base.OnEnable();
        _updateSkill = false;
        _goParticle.SetActive(false);
    }

    private void OnDisable()
    {
        _updateSkill = false;
        _goParticle.SetActive(false);
    }

    /// <summary>
    /// Ends the spell: stops updates, sends every held unit back to its starting height and undoes
    /// its pull, then hides the particle and returns to the pool. _hitList is not cleared here;
    /// Init clears it on the next use.
    /// </summary>
    public void PushObj2()
    {
        _updateSkill = false;

        PopBlackHole();
        
        _goParticle.SetActive(false);
        MNObjectPool.Instance.PushToPool(_name, _gameObject);
    }

	/// --------------------------------------------------
	public void PopBlackHole() {
		for(int i=0; i < _hitList.Count; i++) {
			// The closure keeps its own copy, unit, because i equals Count and the list may be
			// cleared by the time the 0.25 s tween completes.
			CharCharacter unit = _hitList[i];
			// Each unit drops back to its recorded _initPos.y over 0.25 s, and only then receives
			// the -1 BlackHole CC.
			_hitList[i]._transform.DOMoveY(_hitList[i]._initPos.y, 0.25f).OnComplete(delegate(){
				if(unit._ccSkill != null) {
					CCData ccData = new CCData();
					ccData._type = eCCType.BlackHole;
					ccData._value = -1;
					unit._ccSkill.AddCC(ccData);
				}
			});
			
		}
	}

    /// <summary>
    /// Releases held units that have come over to this spell's own team (a seduction changes a
    /// unit's team), since the hole pulls only the opposing side.
    /// </summary>
    public void CheckAlience()
    {
        for (int i = 0; i < _hitList.Count; i++)
        {
            if (_hitList[i]._teamType == _teamType)
            {
                PopBlackHole(_hitList[i]);

                _hitList.RemoveAt(i);
                i--;
            }
        }
    }

    /// <summary>
    /// Immediate release used by the per-frame checks. It sends a -1 BlackHole CC when the unit has
    /// a CC component and clears _stop either way.
    /// </summary>
    public void PopBlackHole(CharCharacter unit)
    {
        //속도를 다시 돌려놓는다.
        CCData ccData = new CCData();
        ccData._type = eCCType.BlackHole;
        ccData._value = -1;
        if (unit._ccSkill != null)
        {
            unit._ccSkill.AddCC(ccData);
        }
        unit._stop = false;
    }
}
