/*
 * Lays a poison field that damages and slows enemy-side targets within IptZone once per second
 * until IptTime runs out. Init applies star bonuses, scales attack by SkPer1 and starts the skill.
 * OnCharSkill arms the timers and shows the field, and UpdateFSM drives the ticks and the final
 * PushObj2 to the pool. OnEnable and OnDisable clear the flag, so a pooled instance does not tick
 * before it is armed again.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharPoison : CharSkill
{
    public GameObject _goPoison;

    private bool _updatePoison;
    private float _poisonCurTime;
    private float _totalTime;

    public void AttackDamage()
    {
        int cnt = 0;
        eTeamType tgtTeam = eTeamType.Enemy;
        List<CharCharacter> chars = null;
        if (_teamType == eTeamType.My)
        {
            chars = MNBattle.instance._enemyList;
        }
        else if (_teamType == eTeamType.Enemy)
        {
            chars = MNBattle.instance._myList;
            tgtTeam = eTeamType.My;
        }

        for (int i = 0; i < chars.Count; i++)
        {
            if (cnt >= _myStats.TgtCnt)
                break;
            if (chars[i]._myStats.summonPos == eSummonPos.Ground ||
                (chars[i]._myStats.summonPos == eSummonPos.Flying && (_myStats.IptTgt == eSummonPos.All || _myStats.IptTgt == eSummonPos.Flying)))
            {
                if (HitTest(chars[i], _myStats.IptZone, true, tgtTeam))
                {
                    CCData ccdata = new CCData();
                    ccdata._type = eCCType.Slow;
                    ccdata._time = 1f;
                    // With attack 100, SkPer2 20 and SkPer3 50, the slow value is (2000 + 50) *
                    // 0.01 = 20.5. Here attack has already been scaled by SkPer1 in Init.
                    ccdata._value = (_myStats.attack * _myStats.SkPer2 + _myStats.SkPer3) * 0.01f;
                    print("_myStats.attack  : " + _myStats.attack);
                    print("_myStats.attack * _myStats.SkPer2 : " + _myStats.attack * _myStats.SkPer2);
                    print(" _myStats.SkPer2 : " + _myStats.SkPer2);
                    print(_myStats.SkPer3);
                    print("포이즌 스킬 이속 감속량 : " + ccdata._value);
                    // The slow lasts 1s, the same as the tick spacing, and is added only to
                    // targets that have a CC component. Damage itself comes from BeHit with no
                    // CCData.
                    if (chars[i]._ccSkill != null)
                        chars[i]._ccSkill.AddCC(ccdata);
                    if (chars[i].BeHit(this, null, 0, ""))
                        i--;
                    cnt++;
                }
            }
        }
    }
    public override void OnCharSkill()
    {
        base.OnCharSkill();
        MGSound.instance.playEff("tws_sfx_magic_poison");
        // Starting at 1 makes the first UpdateFSM frame hit at once instead of after a second.
        _poisonCurTime = 1f;
        _totalTime = 0f;
        _updatePoison = true;
        _goPoison.SetActive(true);
    }

    public void OnSkill()
    {
        StartCharSkill();
    }

    public override void UpdateFSM()
    {
        if (_updatePoison == false)
            return;
        _poisonCurTime += Time.deltaTime;
        _totalTime += Time.deltaTime;
        // The tick check runs before the end check, so a tick due on the same frame as the end
        // still lands before the field is pooled.
        if (_poisonCurTime >= 1f)
        {
            AttackDamage();
            _poisonCurTime = 0f;
        }
        if (_totalTime >= _myStats.IptTime)
        {
            _updatePoison = false;
            PushObj2();
        }
    }

    public override void Init()
    {

        base.Init();
        if (_myStats.star >= 2)
        {
            _myStats.criticalRate += _myStats.Mg2AyV + (_myStats.LvAy1V * _myStats.UserAbilLv1);
        }
        if (_myStats.star >= 3)
        {
            _myStats.criticalDamage += _myStats.Mg3AyV + _myStats.LvAy2V * _myStats.UserAbilLv2;
        }

        _goPoison.SetActive(false);
        // The cast truncates attack to an int, and every later damage and slow figure uses this
        // scaled value.
        _myStats.attack = (int)(_myStats.attack * _myStats.SkPer1);
        OnSkill();
    }
    public override void OnEnable()
    {
        base.OnEnable();
        _updatePoison = false;
        _goPoison.SetActive(false);
    }
    private void OnDisable()
    {
        _updatePoison = false;
        _goPoison.SetActive(false);
    }

    public void PushObj2()
    {
        _updatePoison = false;
        _goPoison.SetActive(false);
        MNObjectPool.Instance.PushToPool(_name, _gameObject, null);
    }
}
