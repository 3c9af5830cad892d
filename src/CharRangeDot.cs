/*
 * Summoned damage-over-time area that hits opposing units on each UpdateFSM call until its
 * accumulated time reaches GetAttackSpeed(), then dies. Init arms the update flag and shows the
 * first particle, UpdateFSM adds frame time and calls Attack, and Attack picks the opposing list
 * from MNBattle.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharRangeDot : CharCharacter {

    public CharRangeDot() : base() { }

    public override void Init()
    {
        _initUpdate = true;
        _stop = true;
        _attackTime = 0.0f;
        _particle[0].gameObject.SetActive(true);

        // With All, Attack's filter lets both Ground and Flying targets be hit.
        _myStats.targetPos = eSummonPos.All;

        base.Init();
    }

    public override void UpdateFSM()
    {
        if(_initUpdate == false) return;

        _attackTime += Time.deltaTime;
        // Attack speed acts as total lifetime here: with 3.0, attacks repeat until 3 seconds of
        // frame time accumulate.
        if (_attackTime < GetAttackSpeed()){
            Attack();     
        }
        else{
            // Cleared first so later UpdateFSM calls return at once and Death runs only once.
            _initUpdate = false;
            _dotType = eDotType.None;
            Death();
        }
    }

    public override int Attack(CCData ccData = null, int addDamage = 0, string hitEffectName = "", CCData[] ccDataList = null, float addAttackRange = 0.0f)
    {
        int hitCnt = 0;
        List<CharCharacter> enemyList = null;
        if(_teamType == eTeamType.My)
            enemyList = MNBattle.instance._enemyList;
        else if(_teamType == eTeamType.Enemy)
            enemyList = MNBattle.instance._myList;

        for(int i=0;i<enemyList.Count;i++){
            // Caps hits per call at attackMaxCount.
            if(hitCnt >= _myStats.attackMaxCount) break;

            if(HitTest(enemyList[i]) == true){

                // 대상이 Ground이거나, 대상이 Flying이고 이 Char가 All이나 Flying을 공격할 수 있을 때
                if(enemyList[i]._myStats.summonPos == eSummonPos.Ground || enemyList[i]._myStats.summonPos == eSummonPos.Flying && (_myStats.targetPos == eSummonPos.All || _myStats.targetPos == eSummonPos.Flying)){
                    if(enemyList[i].BeHit(this) == true) i--; // BeHit에서 리스트가 바뀌므로
                    hitCnt++;
                }
            }
        }

        return hitCnt;
    }
}
