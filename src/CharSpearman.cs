/*
 * Spearman whose merge star level adds a flat attack bonus in Init and, at exactly level 3, a
 * chance of a double attack. SetAttack starts the double attack at doubled animation speed.
 * DelayAfter counts the attacks and cuts the delay between them. Move cancels a double attack that
 * is in progress.
 */
using UnityEngine;

public class CharSpearman : CharCharacter
{
    int mergeLvAtkPowerUp = 2;
    int mergeLvDoubleAtk = 3;

    bool bDoubleAttack = false;
    int doubleAtkCnt;
    int doubleAtkMax = 2;

    public override void Init()
    {
        base.Init();
        //머지기사의 레벨2가 되면 공격력 증가
        if(_myStats.star >= mergeLvAtkPowerUp)
            _myStats.attack += (int)(_myStats.Mg2AyV + (_myStats.LvAy1V * _myStats.UserAbilLv1));

        // Clears any burst left over from an earlier life.
        bDoubleAttack = false;
        doubleAtkCnt = 0;

    }

    public override void SetAttack()
    {
        base.SetAttack();
        // Gives a chance per thousand: Mg3AyV 5, LvAy2V 1 and UserAbilLv2 3 make (5 + 3) * 10 =
        // 80. Against a draw from 1 to 1000, that is an 8% chance.
        int attackProbability = (int)((_myStats.Mg3AyV + (_myStats.LvAy2V * _myStats.UserAbilLv2))*10);

        int randNum = Random.Range(1, 1001);

        if(_myStats.star == mergeLvDoubleAtk && bDoubleAttack == false && randNum <= attackProbability)
        {
            bDoubleAttack = true;
            _myAnimation.timeScale = 2;

            SkillEffect(0.25f);
        }
        //이펙트가 진행중일때.
        else
        {
            if (bDoubleAttack)
            {
                // Keeps the doubled speed for the second attack of a burst.
                _myAnimation.timeScale = 2;
            }
        }
    }

    public override void DelayAfter()
    {
        if (bDoubleAttack)
        {
            doubleAtkCnt++;

            // With doubleAtkMax 2, the first DelayAfter sets a short delay and re-enters
            // DelayAfter. The second resets the speed and defers to the base class.
            if(doubleAtkCnt >= doubleAtkMax)
            {
                bDoubleAttack = false;
                doubleAtkCnt = 0;
                _myAnimation.timeScale = 1;
                base.DelayAfter();
            }
            else
            {
                _delayTime = 10;
                SetAnimation(eState.DelayAfter);
            }

        }
        else
        {
            base.DelayAfter();
        }
    }

    public override int Attack(CCData ccData = null, int addDamage = 0, string hitEffectName = "", CCData[] ccDataList = null, float addAttackRange = 0)
    {
        MGSound.instance.playEff("tws_sfx_human_spear_attack",1);
        // Passes IptZone as the extra attack range and drops ccDataList.
        return base.Attack(ccData, addDamage, hitEffectName, null, _myStats.IptZone);
    }

    public override void Move () {
        // Ending the burst here means the next SetAttack rolls again.
        if (bDoubleAttack)
        {
            bDoubleAttack = false;
            doubleAtkCnt = 0;
        }
        base.Move();
    }
}
