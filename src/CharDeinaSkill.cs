/*
 * A short-lived pooled strike created by the ballista's hero skill. Init loads card data, sets
 * five hits and starts UpdateAttack. UpdateAttack shows _fx1, waits 1 s, switches to _fx2, splits
 * attack across the hits, calls AttackDamage five times 0.3 s apart and then returns the object to
 * the pool. AttackDamage hits opposing characters in range, up to TgtCnt per call.
 */
using UnityEngine;
using System.Collections;

public class CharDeinaSkill : CharCharacter
{
	public void AttackDamage()
	{
		var atkCnt = 0;
        var tgtTeamType = eTeamType.Enemy;
        System.Collections.Generic.List<CharCharacter> tgtChar = null;
        if (_teamType == eTeamType.My)
        {
            tgtChar = MNBattle.instance._enemyList;
        }
        else if (_teamType == eTeamType.Enemy)
        {
            tgtChar = MNBattle.instance._myList;
            tgtTeamType = eTeamType.My;
        }

        for (int i = 0; i < tgtChar.Count; i++)
        {
            if (atkCnt >= _deinaData.TgtCnt)
                break;

            // Ground targets are always eligible; flying ones only when IptTgt is All or Flying.
            if (tgtChar[i]._myStats.summonPos == eSummonPos.Ground || (tgtChar[i]._myStats.summonPos == eSummonPos.Flying && (_deinaData.IptTgt == eSummonPos.All || _deinaData.IptTgt == eSummonPos.Flying)))
            {
                if (HitTest(tgtChar[i], _deinaData.IptZone, true, tgtTeamType))
                {
                    if (tgtChar[i].BeHit(this, null, 0, ""))
                    {
                        // When BeHit returns true, stepping i back makes the next pass read the
                        // same index again.
                        i--;
                    }
                    // A hit counts toward TgtCnt whatever BeHit returns.
                    atkCnt++;
                }
            }
        }
	}
	public CardBasic _deinaData;
	public int _attackCnt;
	public GameObject _fx1;
	public GameObject _fx2;
	private IEnumerator UpdateAttack()
	{
		_fx1.SetActive(true);
		yield return new WaitForSeconds(0.7f);
		MGSound.instance.playEff("tws_sfx_human_deina_skill_volley");
		yield return new WaitForSeconds(0.3f);
		_fx1.SetActive(false);
        _fx2.SetActive(true);
		var cnt = 0;
        // This runs after the 1 s wait, so it divides the attack value the caller set after Init.
        // Example: 460 / 5 = 92 per hit.
        _myStats.attack = (int)((float)_myStats.attack / (float)_attackCnt);
        while (cnt < _attackCnt)
        {
            AttackDamage();
            cnt++;
            yield return new WaitForSeconds(0.3f);
        }
		PushObj2();
	}

    public override void Init()
    {
        base.Init();
		_attackCnt = 5;
		_fx1.SetActive(false);
        _fx2.SetActive(false);
		_deinaData = MNSpecData.instance.GetCardData(eCard.Deina);
		StartCoroutine(UpdateAttack());
		_stop = true;
    }

	public void PushObj2()
	{
		MNObjectPool.Instance.PushToPool(_name, _gameObject, null);
	}
}
