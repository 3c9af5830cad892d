/*
 * Poison zone for the Warlock skill that slows, tints and periodically damages opposing units
 * inside its area. StartSkill must run first: it loads the Warlock card data, clears the slow list
 * and enables UpdateFSM. Each frame UpdateFSM refreshes the slowed set through CheckSlow, calls
 * Attack about every 0.95 s, and ends the skill after IptTime seconds. EndSkill, also reached
 * through PushObject, removes the slows and tints it applied and returns the zone to the pool.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CharWarlockPoison : global::CharCharacter
{
	public CharWarlockPoison()
	{
		_slowCharList = new global::System.Collections.Generic.List<global::CharCharacter>();
	}

	public void StartSkill()
	{
		if (_warLockData == null)
		{
			_warLockData = global::MNSpecData.instance.GetCardData(global::eCard.Warlock);
		}
		_slowCharList.Clear();
		_stop = true;
		_attackCoolTime = 0f;
		_lifTime = 0f;
		_fsmUpdate = true;
		// With Ground, fliers fail every summonPos check below, so only ground units are slowed or
		// damaged.
		_myStats.targetPos = global::eSummonPos.Ground;
	}

	public override void UpdateFSM()
	{
		if (!_fsmUpdate)
		{
			return;
		}
		CheckSlow();
		_attackCoolTime += global::UnityEngine.Time.deltaTime;
		if (_attackCoolTime >= 0.95f)
		{
			_attackCoolTime = 0f;
			Attack(null, 0, string.Empty, null, 0f);
		}
		// Lifetime is compared before it is advanced, so the zone ends on the first frame after
		// the accumulated time exceeds IptTime.
		if (_warLockData.IptTime < _lifTime)
		{
			EndSkill();
			return;
		}
		_lifTime += global::UnityEngine.Time.deltaTime;
	}

	private void CheckSlow()
	{
		global::System.Collections.Generic.List<global::CharCharacter> list = null;
		if (_teamType == global::eTeamType.My)
		{
			list = global::MNBattle.instance._enemyList;
		}
		else if (_teamType == global::eTeamType.Enemy)
		{
			list = global::MNBattle.instance._myList;
		}
		for (int i = 0; i < list.Count; i++)
		{
			// The Contains check slows each unit only once while it stays inside; SkPer2 is a
			// percentage, so SkPer2 30 subtracts 0.3 from _moveSpeedPer.
			if (!_slowCharList.Contains(list[i]) && HitTest(list[i], _warLockData.IptZone, true, global::eTeamType.None, false) && (list[i]._myStats.summonPos == global::eSummonPos.Ground || (list[i]._myStats.summonPos == global::eSummonPos.Flying && (_myStats.targetPos == global::eSummonPos.All || _myStats.targetPos == global::eSummonPos.Flying))))
			{
				_slowCharList.Add(list[i]);
				list[i]._myStatsPer._moveSpeedPer -= _warLockData.SkPer2 * 0.01f;
			}
		}
		for (int j = 0; j < _slowCharList.Count; j++)
		{
			// The purple tint is reapplied only to living units whose skeleton alpha is exactly 1;
			// any other alpha keeps its colour.
			if (_slowCharList[j]._myState != global::eState.Death && _slowCharList[j]._myAnimation != null && global::Spine.Unity.SkeletonExtensions.GetColor(_slowCharList[j]._myAnimation.skeleton).a == 1f)
			{
				_slowCharList[j].SetSpineColor(new global::UnityEngine.Color(0.8117647f, 0.20784314f, 0.73333335f, 1f));
			}
			// A unit that left the zone gets its white colour and speed back, and the index steps
			// back after RemoveAt so the next unit is not skipped.
			if (!HitTest(_slowCharList[j], _warLockData.IptZone, true, global::eTeamType.None, false))
			{
				_slowCharList[j].SetSpineColor(new global::UnityEngine.Color(1f, 1f, 1f, 1f));
				_slowCharList[j]._myStatsPer._moveSpeedPer += _warLockData.SkPer2 * 0.01f;
				_slowCharList.RemoveAt(j);
				j--;
			}
		}
	}

	public override void PushObject()
	{
		EndSkill();
	}

	public void EndSkill()
	{
		_fsmUpdate = false;
		// The paired decrement and increment keep i at 0, so each pass restores and removes the
		// front unit until the list is empty.
		for (int i = 0; i < _slowCharList.Count; i--, i++)
		{
			_slowCharList[i].SetSpineColor(new global::UnityEngine.Color(1f, 1f, 1f, 1f));
			_slowCharList[i]._myStatsPer._moveSpeedPer += _warLockData.SkPer2 * 0.01f;
			_slowCharList.RemoveAt(i);
		}
		global::MNObjectPool.Instance.PushToPool("WarlockPoison", base.gameObject, null);
	}

	public override int Attack(global::CCData ccData = null, int addDamage = 0, string hitEffectName = "", global::CCData[] ccDataList = null, float addAttackRange = 0f)
	{
		global::System.Collections.Generic.List<global::CharCharacter> list = null;
		if (_teamType == global::eTeamType.My)
		{
			list = global::MNBattle.instance._enemyList;
		}
		else if (_teamType == global::eTeamType.Enemy)
		{
			list = global::MNBattle.instance._myList;
		}
		int num = 0;
		for (int i = 0; i < list.Count; i++)
		{
			// Stops once TgtCnt units have been hit; when BeHit returns true the index steps back
			// so the shifted unit is still checked.
			if (num == _warLockData.TgtCnt)
			{
				break;
			}
			if (HitTest(list[i], _warLockData.IptZone, true, global::eTeamType.None, false) && (list[i]._myStats.summonPos == global::eSummonPos.Ground || (list[i]._myStats.summonPos == global::eSummonPos.Flying && (_myStats.targetPos == global::eSummonPos.All || _myStats.targetPos == global::eSummonPos.Flying))))
			{
				if (list[i].BeHit(this, null, 0, string.Empty))
				{
					i--;
				}
				num++;
			}
		}
		return num;
	}
}
