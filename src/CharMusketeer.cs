/*
 * Runs a ranged musketeer. Each attack setup rolls two percent-based skills. From star 2,
 * multishot raises how many targets the next volley can hit. At exactly star 3, a double attack
 * plays the attack cycle twice at double animation speed. DelayAfter counts the cycles of a double
 * attack and ends it after two, and moving cancels it.
 */
using Spine;
using UnityEngine;

public class CharMusketeer : CharCharacter
{
    private int mergeLvMultishot = 2;
    private int mergeLvDoubleAtk = 3;
    private int doubleAtkMax = 2;

    private int multiShotAddCount;
    private bool bDoubleAttack;
    private int doubleAtkCnt;

    public override void Init()
    {
        base.Init();

        _isRangeAttacker = true;
        multiShotAddCount = 0;

        bDoubleAttack = false;
        doubleAtkCnt = 0;
    }

    public override void SetAttack()
    {
        base.SetAttack();

        // Percent chance × 10 against a roll of 1–1000: 15% gives 150, and rolls 1–150 succeed. A
        // successful multishot adds 2 + TgtCnt targets for this volley, and a failed roll takes
        // the extra targets away again.
        int _skillProb = (int)((_myStats.Mg2AyV + (_myStats.LvAy1V * _myStats.UserAbilLv1)) * 10);
        int temp = UnityEngine.Random.Range(1, 1000 + 1);

        if (_myStats.star >= mergeLvMultishot && temp <= _skillProb)
        {
            multiShotAddCount = 2 + _myStats.TgtCnt;
        }
        else
        {
            multiShotAddCount = 0;
        }

        _skillProb = (int)((_myStats.Mg3AyV + (_myStats.LvAy2V * _myStats.UserAbilLv2)) * 10);
        temp = UnityEngine.Random.Range(1, 1000 + 1);
        // The double attack starts only at exactly star 3 and only when none is running. When one
        // is already running, the roll is skipped and the animation stays at double speed.
        if (_myStats.star == mergeLvDoubleAtk && !bDoubleAttack && temp <= _skillProb)
        {
            bDoubleAttack = true;
            _myAnimation.timeScale = 2;
            SkillEffect(0.25f);
        }
        else if (bDoubleAttack == true)
        {
            _myAnimation.timeScale = 2;
        }

        MGSound.instance.playEff("tws_sfx_human_musketeer_attack");
    }

    public override void DelayAfter()
    {
        if (!bDoubleAttack)
        {
            base.DelayAfter();
            return;
        }

        // The first DelayAfter of a double attack replays the DelayAfter state to fire again. The
        // second one reaches doubleAtkMax, 2, and ends it with normal speed and the base flow.
        doubleAtkCnt++;
        if (doubleAtkCnt >= doubleAtkMax)
        {
            bDoubleAttack = false;
            doubleAtkCnt = 0;
            _myAnimation.timeScale = 1;
            base.DelayAfter();
            return;
        }

        _delayTime = 10;
        SetAnimation(eState.DelayAfter);
    }

    public override int Attack(CCData ccData = null, int addDamage = 0, string hitEffectName = "", CCData[] ccDataList = null, float addAttackRange = 0)
    {
        var provokerCount = ProvokAttack();

        if (_myStats.targetPos == eSummonPos.Object)
        {
            CharCharacter mybase = null;
            if (_teamType == eTeamType.My)
            {
                mybase = MNBattle.instance._enemyBaseChar;
            }
            else if (_teamType == eTeamType.Enemy)
            {
                mybase = MNBattle.instance._myBaseChar;
            }

            // Object targeting shoots only the opposing base. If the team is neither My nor Enemy,
            // mybase stays null.
            mybase.BeHit(this, null, 0, "FX_MusketDamage");

        }
        else
        {
            var myList = _teamType == eTeamType.My ? MNBattle.instance._enemyList : MNBattle.instance._myList;
            for (int i = 0; i < myList.Count; i++)
            {
                // Up to attackMaxCount plus the multishot bonus targets are hit, and hits already
                // dealt through ProvokAttack count. The range is widened by IptZone.
                if (provokerCount >= _myStats.attackMaxCount + multiShotAddCount) break;
                if (HitTest(myList[i], GetAttackRange() + _myStats.IptZone
                ))
                {
                    if (myList[i]._myStats.summonPos == eSummonPos.Ground || (myList[i]._myStats.summonPos == eSummonPos.Flying && (_myStats.targetPos == eSummonPos.All || _myStats.targetPos == eSummonPos.Flying)))
                    {
                        if (myList[i]._teamType != eTeamType.None
                        )
                        {
                            // When BeHit returns true the index steps back, so the same slot is
                            // read again after the hit unit leaves the list.
                            if (myList[i].BeHit(this, ccData, addDamage, "FX_MusketDamage"))
                            {
                                i--;
                            }
                            provokerCount++;
                        }
                    }
                }
            }
        }
        return provokerCount;
    }

    public override void Move()
    {
        // Moving cancels any double attack that is running, so it never carries over to the next
        // fight.
        if (bDoubleAttack)
        {
            bDoubleAttack = false;
            doubleAtkCnt = 0;
        }
        base.Move();
    }
}
