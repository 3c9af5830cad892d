/*
 * Runs a stealth unit that starts hidden and shows itself when it meets an enemy or takes damage.
 * Hiding sets its team to None, and the target scans of the units in this code skip team None. The
 * real team is kept in _originalTeamTemp, and EnemyCheck and Death use it. Showing itself during
 * combat opens a short bonus window in which the first attacks, from star 3, get extra crit
 * chance, extra crit damage and another hit effect. From star 2, a cooldown ticked by UpdateFSM
 * lets Move try to hide again when no enemy is near, with a chance set by ability values.
 */
using UnityEngine;
using System;
using DG.Tweening;
using Spine;

public class CharMonk : CharCharacter
{
    [Header("------------CC기 스킬 데이터------------")]
    public CCData _ccCopyData;
    public bool _hiding;

    private static readonly Color HIDING_COLOR_FULL = new Color(1, 1, 1, 0);
    private static readonly Color HIDING_COLOR_HALF = new Color(1, 1, 1, 0.5f);
    private static readonly Color SHOWING_COLOR = new Color(1, 1, 1, 1);
    private const string CRITICAL = "FX_Critical";

    public eTeamType _originalTeamTemp;

    /// <summary>
    /// Holds the team this unit scans against. While hidden it holds the original team, and
    /// otherwise it holds the current team.
    /// </summary>
    private eTeamType _tempTeam; // 적을 감시하는 팀 : hide 상태에서는 원래 team이 값이 저장된다.

    private CCData _ccData = new CCData();

    private int _reStealthMergeLevel = 2;
    private int _criticalAttackMergeLevel = 3;

    /// <summary>
    /// Bonus window state: it opens when the unit shows itself during combat and closes after the
    /// second attack that follows.
    /// </summary>
    private bool _isFirstAttackAfterShowing;
    private int _attackCount;
    private float _additiveCiriticalRatio = 100f;
    private float _additiveCriticalDamageRatio = 10f;

    /// <summary>
    /// Seconds since the last show or failed re-hide attempt. Re-hiding can be tried once it
    /// reaches IptTime.
    /// </summary>
    private float _restealthCoolTime;
    private float _safetyRangeOfRestealth = 4;

    /// <summary>
    /// Percent chance, 0–100, that a ready re-hide attempt works.
    /// </summary>
    private float _probabilityOfRestealth = 1f;

    private bool _triedSkill;

    private eState _lastState = eState.Idle;

    private string _criticalFxName = CRITICAL;

    public override void Init()
    {
        // The team is saved before anything else, because OnHiding below overwrites _teamType with
        // None.
        _originalTeamTemp = _teamType;

        base.Init();

        _ccData.CopyData(_ccCopyData);

        _probabilityOfRestealth = GetRestealthProbabilty();
        _additiveCiriticalRatio = GetAdditiveCriticalProbability();
        _additiveCriticalDamageRatio = GetAdditiveCriticalDamageRatio();
        // The cooldown starts already full, so the first re-hide check after showing is limited
        // only by OnShowing resetting it.
        _restealthCoolTime = _myStats.IptTime;

        _safetyRangeOfRestealth = _myStats.SkPer2;
 
        if (_myStats.star >= _reStealthMergeLevel)
            CreateCoolTimeBar();

        OnHiding();

    }

    public override int Attack(CCData ccData = null, int addDamage = 0, string hitEffectName = "", CCData[] ccDataList = null, float addAttackRange = 0f)
    {
        _lastState = eState.Attack;

        _attackCount++;

        // Both attacks of the window use the surprise effect: the count goes 0→1, then 1→2 for the
        // two attacks after showing, so the count is at most 2 each time.
        if (_isFirstAttackAfterShowing && _myStats.star >= _criticalAttackMergeLevel && _attackCount <= 2)
            _criticalFxName = "FX_Assassin_surprise_attack";

        base.Attack(ccData, addDamage);

        MGSound.instance.playEff("tws_sfx_undead_ass_attack");

        // After the second attack the window closes and the normal critical effect comes back.
        // CriticalTest and CalculateDamage stop giving their bonuses from then on.
        if (_isFirstAttackAfterShowing && _myStats.star >= _criticalAttackMergeLevel && _attackCount >= 2)
        {
            _isFirstAttackAfterShowing = false;
            _attackCount = 0;
            _criticalFxName = CRITICAL;
        }

        return default;
    }

    private void OnHiding()
    {
        _hiding = true;
        // Setting the team to None takes the unit out of the target scans that check for a None
        // team.
        _teamType = eTeamType.None;

        // On its own side the unit shows at half alpha, so the player can still see it. For the
        // other side it is fully clear.
        if (eTeamType.My == _originalTeamTemp)
        {
            SetSpineColor(HIDING_COLOR_HALF);

        }
        else
        {
            SetSpineColor(HIDING_COLOR_FULL);
        }
        UpdateHp();
    }

    private bool OnShowing(bool needSFX = false)
    {
        // Returns true only on a real hidden-to-shown change. Move uses that to open the bonus
        // window just once for each time the unit shows itself.
        if (_hiding)
        {
            _hiding = false;
            _teamType = _originalTeamTemp;
            SetSpineColor(SHOWING_COLOR);

            if (needSFX)
            {
                GameObject showingFx = MNObjectPool.Instance.PopFromPool("FX_AssasinHidOn");
                showingFx.transform.position = _transform.position;
            }

            UpdateHp();

            // Showing itself restarts the re-hide cooldown from zero and starts the cooldown bar,
            // when one exists, with TriedSkill as its callback.
            _restealthCoolTime = 0;
            _triedSkill = false;
            if (null != _coolTimeBar)
                _coolTimeBar.StartCoolTime(_myStats.IptTime, true, TriedSkill);

            return true;
        }

        return false;
    }

    public override bool CriticalTest()
    {

        // During the window, from star 3, the crit roll is a value in 0–100 below Mg3AyV instead
        // of the base test.
        if (_isFirstAttackAfterShowing && _myStats.star >= _criticalAttackMergeLevel)
        {
            return (UnityEngine.Random.Range(0f, 100f) < _additiveCiriticalRatio);
        }

        return base.CriticalTest();
    }

    public override int CalculateDamage(bool bCritical, CharEntity target, int additiveDamage)
    {
        // The window's critical damage uses criticalDamage plus the UserAbilLv2 × LvAy2V bonus set
        // in Init. With attack 100 and criticalDamage 150 + 10 that is 160, ±5, divided by the
        // target's _defencePer.
        if (_isFirstAttackAfterShowing && _myStats.star >= _criticalAttackMergeLevel && _attackCount <= 2)
        {
            if (bCritical)
            {
                int _damage = additiveDamage;

                float _criticalDamageRatio = (_myStats.criticalDamage + _additiveCriticalDamageRatio) * 0.01f;

                _damage += (int)((_myStats.attack * _criticalDamageRatio) + (_myStats.attack * UnityEngine.Random.Range(-0.05f, 0.05f)));
                return (int)(_damage / target._myStatsPer._defencePer);
            }
        }

        return base.CalculateDamage(bCritical, target, additiveDamage);
    }

    public override bool HitDamage(int damage, bool critical, Color txtColor = default, bool photonEvent = false)
    {
        // Any damage taken shows the unit, with its effect, before the damage goes through. The
        // bonus window is not opened this way.
        OnShowing(true);

        return base.HitDamage(damage, critical, txtColor, photonEvent);
    }

    public override void Death()
    {
        // The real team comes back before base.Death runs, so death handling sees the unit's true
        // side and not None.
        _teamType = _originalTeamTemp;

        base.Death();

        _hiding = false;
    }

    public override void Move()
    {
        _myAnimation.timeScale = 1;
        // The unit moves at its plain move speed every frame, without calling base.Move. Detecting
        // an enemy below stops it through Delay.
        _transform.position = new Vector3(_transform.position.x + (GetMoveSpeed() * _direction * Time.deltaTime), _transform.position.y, _transform.position.z);

        // 전투중에 나타날때 강화 스킬 초기화 
        if (EnemyCheck())
        {
            if (OnShowing(true))
            {
                _isFirstAttackAfterShowing = true;
                _attackCount = 0;
            }

            Delay();
        }
        else if (!_hiding)
        {
            if (_myStats.star >= _reStealthMergeLevel)
            {
                // Re-hiding is tried only when the cooldown is full and no enemy is within the
                // safety range. A failed roll resets the cooldown, so with a 40% chance about 60%
                // of ready checks wait a full IptTime again.
                if (_restealthCoolTime >= _myStats.IptTime && CheckRestealthRange())
                {
                    float rand = UnityEngine.Random.Range(0f, 100f);

                    if (rand < _probabilityOfRestealth)
                    {
                        ReStealth();
                        _triedSkill = true;
                    }
                    else
                    {
                        _restealthCoolTime = 0;
                        _triedSkill = false;
                        if (null != _coolTimeBar)
                            _coolTimeBar.StartCoolTime(_myStats.IptTime, true, TriedSkill);
                    }
                }
            }
        }

        _lastState = eState.Move;
    }

    public override bool EnemyCheck()
    {
        // While hidden, _teamType is None, so the scan uses the saved team to pick the opposing
        // list.
        _tempTeam = _hiding == true ? _originalTeamTemp : _teamType;

        if (_myStats.targetPos == eSummonPos.Object)
        {
            CharCharacter targetChar = null;

            if (eTeamType.My == _tempTeam)
            {
                targetChar = MNBattle.instance._enemyBaseChar;
            }
            else if (eTeamType.Enemy == _tempTeam)
            {
                targetChar = MNBattle.instance._myBaseChar;
            }

            // An Object-targeting unit only checks for the opposing base. If the team is neither
            // My nor Enemy, targetChar stays null.
            if (HitTest(targetChar, 0, false, eTeamType.None, false, true)) return true;
        }
        else
        {
            MoveDrectionCheck();

            // A provoke target, when set, replaces the normal scan, and the unit checks only that
            // target.
            if (_provTarget != null)
            {
                if (HitTest(_provTarget, 0, false, eTeamType.None, false, IsMoving()))
                {
                    if (_provTarget._myStats.summonPos == eSummonPos.Ground ||
                        (_provTarget._myStats.summonPos == eSummonPos.Flying &&
                         (_myStats.targetPos == eSummonPos.All ||
                          _myStats.targetPos == eSummonPos.Flying)))
                    {
                        if (_provTarget._teamType != eTeamType.None)
                        {
                            return true;
                        }
                    }
                }
            }
            else
            {
                var oppoTeam = (_tempTeam == eTeamType.My) ? MNBattle.instance._enemyList : MNBattle.instance._myList;
                bool bDetect = false;
                for (int i = 0; i < oppoTeam.Count; i++)
                {

                    if (HitTest(oppoTeam[i], 0, false, eTeamType.None, false, IsMoving()))
                    {
                        if (oppoTeam[i]._myStats.summonPos == eSummonPos.Ground ||
                            (oppoTeam[i]._myStats.summonPos == eSummonPos.Flying &&
                             (_myStats.targetPos == eSummonPos.All ||
                              _myStats.targetPos == eSummonPos.Flying)))
                        {
                            if (oppoTeam[i]._teamType != eTeamType.None)
                            {
                                bDetect = true;
                                break;
                            }
                        }
                    }
                }
                return bDetect;

            }
        }

        return false;
    }

    private bool CheckRestealthRange()
    {
        bool bDetect = false;

        // Every opposing unit counts, hidden ones too, because there is no team-None filter. With
        // a range of 4, an enemy 3.5 away on x blocks re-hiding.
        var oppoTeam = (_originalTeamTemp == eTeamType.My) ? MNBattle.instance._enemyList : MNBattle.instance._myList;

        for (int i = 0; i < oppoTeam.Count; i++)
        {
            {
                if(Mathf.Abs(_transform.position.x - oppoTeam[i]._transform.position.x) <= _safetyRangeOfRestealth)
                {
                    bDetect = true;
                    break;
                }
            }
        }

        return !bDetect;
    }

    /// <summary>
    /// True when the unit is visible, at star 2 or more, and its cooldown is full.
    /// </summary>
    private bool IsAbleToReStealth()
    {
        if (!_hiding
              && _myStats.star >= _reStealthMergeLevel
                  && _restealthCoolTime >= _myStats.IptTime)
            return true;
        return false;
    }

    /// <summary>
    /// Callback passed to the cooldown bar. It reports whether the last ready check ended in a
    /// re-hide.
    /// </summary>
    private bool TriedSkill()
    {
        return _triedSkill;
    }

    private void ReStealth()
    {
        OnHiding();
        MGSound.instance.playEff("tws_sfx_undead_ass_hide");
        var effSkillStart = MNObjectPool.Instance.PopFromPool("FX_Skill_Start");
        if (_centerPos != null)
        {
            effSkillStart.transform.position = _centerPos.position;
        }
        else
        {
            effSkillStart.transform.position = this.transform.position;
        }
    }

    public override void UpdateHp(bool tween = true)
    {
        // Strongpoint units always use the base HP update, whatever their hiding state.
        if (_myStats.type == eUnitType.Strongpoint)
        {
            base.UpdateHp();
            return;
        }

        if (_hpBar != null)
        {
            if (!_hiding)
            {
                _hpBar.RefreshHp();
            }
            else
            {
                // While hidden the HP bar is hidden. For an enemy-side unit the grade is also
                // hidden and the cooldown bar is stopped.
                _hpBar.ShowHpBar(false);
                if (_originalTeamTemp == eTeamType.Enemy)
                {
                    _hpBar.ShowGrade(false);
                    if (null != _coolTimeBar)
                        _coolTimeBar.ForceStop();
                }
            }
        }
    }

    private float GetRestealthProbabilty()
    {
        // Re-hide chance in percent: Mg2AyV + UserAbilLv1 × LvAy1V.
        return _myStats.Mg2AyV + (_myStats.UserAbilLv1 * _myStats.LvAy1V);
    }

    private float GetAdditiveCriticalProbability()
    {
        return _myStats.Mg3AyV;
    }

    private float GetAdditiveCriticalDamageRatio()
    {
        return (_myStats.UserAbilLv2 * _myStats.LvAy2V);
    }

    public override void UpdateFSM()
    {
        // The cooldown rises by frame time until it reaches IptTime. It can end one frame's worth
        // above it.
        if (_restealthCoolTime < _myStats.IptTime)
            _restealthCoolTime += Time.deltaTime;
    }

    public override string CriticalEffectName()
    {
        return _criticalFxName;
    }

    /// <summary>
    /// The if has an empty body, so this override reacts to no CC type.
    /// </summary>
    public override void BeHitCC(CCData ccData)
    {
        if(ccData._type == eCCType.KnockBack ||
            ccData._type == eCCType.Stun ||
            ccData._type == eCCType.Seduction)
        {

        }
    }
}
