using UnityEngine;
using DG.Tweening;

/******************** 해머 *********************/
public class PaladinHammer : CharCharacter  // 정상적인 캐릭터로는 동작 하지 않고 팔라딘의 스킬에 의해서만 동작 (리턴 X)
{
    public CharPaladin _parentPaladin = null;

    public override void OnEnable()     // 몬스터에게 정상적인 캐릭터로는 동작하지 않게 하고 OnEnable() 즉시 호출 되도록
    {
        base.OnEnable();
        _isRangeAttacker = true;    //공격과 데미지를 입히는 방식이 다름
        // _parentPaladin must be assigned before the hammer is activated, or this dereferences
        // null.
        SetTeamType(_parentPaladin._teamType);
        Init();
    }

    //팔라딘의 능력에 따라 패시브 공격력 퍼센트를 바꿈
    public override void Init()
    {
        base.Init();
        // Hammer attack is a percent of the paladin's attack. For example, 200 * (30 + 2*5) * 0.01
        // = 80, truncated to an int.
        _myStats.attack = (int)(_parentPaladin._myStats.attack * (((_parentPaladin._myStats.Mg3AyV) + _parentPaladin._myStats.LvAy2V * _parentPaladin._myStats.UserAbilLv2) * 0.01f));
    }

    public void PushHammerHitTarget(CharCharacter target)
    {
    }

    public override void MoveProjectile()  // Attack에서 절대적으로 호출되는 함수 - 타격 방식으로 Attack을 이용해 공격
    {
        AttackDamage();
    }

    public void AttackDamage()
    {
        // This stops more hits after the hammer deactivates itself on its first hit.
        if(!gameObject.activeSelf)
        {
            return;
        }

        System.Collections.Generic.List<CharCharacter> list = null;
        if (_teamType == eTeamType.My)
        {
            list = MNBattle.instance._enemyList;
        }
        else if (_teamType == eTeamType.Enemy)
        {
            list = MNBattle.instance._myList;
        }

        for (int i = 0; i < list.Count; i++)
        {
            // HitTest에서 체크할 ZoneSize를 0으로 둠. 범위공격을 하고 있는 건 해머 자체이므로 델의 범위 공격은 필요X
            if (list[i]._myStats.summonPos == eSummonPos.Ground || list[i]._myStats.summonPos == eSummonPos.Flying && (_myStats.IptTgt == eSummonPos.All || _myStats.IptTgt == eSummonPos.Flying))
            {
                if (HitTest(list[i], 0.0f) == true)
                {
                    GameObject effectNode = MNObjectPool.Instance.PopFromPool("FX_Paladin_Hammer_Damage", null);    // 코드 실행순서상 무조건 해머가 풀 에 있으므로 null
                    effectNode.transform.SetParent(list[i]._transform);
                    effectNode.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                    effectNode.transform.localPosition = list[i]._centerPos.localPosition;
                    
                    // It is deactivated and handed back to the paladin before BeHit, so the loop
                    // goes on only for this frame's list. Later targets are still tested.
                    gameObject.SetActive(false);
                    _parentPaladin.PopHammer();

                    if (list[i].BeHit(this))
                    {
                        i--;
                    }
                }
            }
        }
    }
}
