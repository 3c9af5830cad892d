/*
 * Runs a pooled poison zone that move-locks enemies inside it, damages them at regular intervals
 * and removes itself after a set time. StartSkill resets per-use state and works out duration and
 * critical values from the caster's card data; UpdateFSM then drives CheckSlow and Attack each
 * frame. The effect animation runs start, loop, end, and the end animation completing calls
 * EndSkill. Each MoveLock of +1 it applies is paired with a -1 when a target leaves the zone or
 * the skill ends, after which the object goes back to the pool.
 */
using System.Collections.Generic;
using Spine;
using Spine.Unity;
using UnityEngine;

public class CharVoodooistPoison : CharCharacter
{
	private List<CharCharacter> _slowCharList = new List<CharCharacter>();

	private float _additiveMoveLockTime = 3f;

	private float _additiveCriticalPercent = 50f;

	private float _additiveCiriticalDamage = 100f;

	private int _additiveMoLickTimeMergeLevel = 2;

	private int _additiveCriticalPercentMergeLevel = 3;

	private int _criticalProbability = 1;

	private float _attackCoolTime;

	private float _lifTime;

	private CardBasic _voodooistData;

	private bool _fsmUpdate;

	public SkeletonAnimation _fxAni;

	private bool _endSKill;

	private bool _endSkillCheck;

	private float _moveLockTime;

	public override void Start()
	{
		base.Start();
		// Subscribed once in Start; pooled reuse does not subscribe again.
		_fxAni.state.Complete += FxEndSpine;
	}

	public override void Init()
	{
		base.Init();
		_isRangeAttacker = true;
	}

	public void FxEndSpine(TrackEntry trackEntry)
	{
		// Animation events arriving after the object has been pooled and deactivated are ignored.
		if (base.gameObject.activeSelf)
		{
			if (trackEntry.Animation.Name == "Attack_end")
			{
				EndSkill();
			}
			else if (trackEntry.Animation.Name == "Attack_start")
			{
				// The start animation completing hands off to the looping animation.
				_fxAni.state.SetAnimation(0, "Attack_loop", loop: true);
			}
		}
	}

	public void StartSkill()
	{
		if (_voodooistData == null)
		{
			// Without caster data set through SetVoodooistData, the card's spec data is used.
			_voodooistData = MNSpecData.instance.GetCardData(eCard.Voodooist);
		}
		// Example: IptTime 4, Mg2AyV 1, LvAy1V 0.5 and UserAbilLv1 2 give 3.6667 + 2 = 5.6667 s
		// before the end animation starts.
		_moveLockTime = _voodooistData.IptTime - 0.3333f;
		if (_voodooistData.star >= _additiveMoLickTimeMergeLevel)
		{
			_additiveMoveLockTime = _voodooistData.Mg2AyV + _voodooistData.LvAy1V * (float)_voodooistData.UserAbilLv1;
			_moveLockTime += _additiveMoveLockTime;
		}
		if (_voodooistData.star >= _additiveCriticalPercentMergeLevel)
		{
			// Below star 3 the critical percent keeps its earlier value and the critical damage
			// bonus is zero. CalculateDamage adds _additiveCiriticalDamage either way.
			_additiveCiriticalDamage = _voodooistData.LvAy2V * (float)_voodooistData.UserAbilLv2;
			_additiveCriticalPercent = _voodooistData.Mg3AyV;
			// Per-mille chance. Example: criticalRate 20 plus 30 gives 500, meaning 500 in 1000.
			_criticalProbability = (int)((_voodooistData.criticalRate + _additiveCriticalPercent) * 10f);
		}
		else
		{
			_additiveCiriticalDamage = 0f;
			_criticalProbability = (int)(_voodooistData.criticalRate * 10f);
		}
		// Every field is reset here because the pooled object keeps values from its last use.
		_slowCharList.Clear();
		_stop = true;
		_attackCoolTime = 0f;
		_lifTime = 0f;
		_endSKill = false;
		_endSkillCheck = false;
		_fsmUpdate = true;
		_fxAni.state.SetAnimation(0, "Attack_start", loop: false);
	}

	public override void PushObject()
	{
		EndSkill();
	}

	public override void UpdateFSM()
	{
		if (_fsmUpdate)
		{
			CheckSlow();
			_attackCoolTime += Time.deltaTime;
			// Damage ticks every 0.95 s; the first tick comes after a full interval.
			if (_attackCoolTime >= 0.95f)
			{
				_attackCoolTime = 0f;
				Attack();
			}
			// Reaching the duration only starts the end animation; the skill ends when that
			// animation completes.
			if (_lifTime >= _moveLockTime && !_endSKill)
			{
				_endSKill = true;
				_fxAni.state.SetAnimation(0, "Attack_end", loop: false);
			}
			_lifTime += Time.deltaTime;
		}
	}

	private void CheckSlow()
	{
		List<CharCharacter> charCharacter = null;
		if (_teamType == eTeamType.My)
		{
			charCharacter = MNBattle.instance._enemyList;
		}
		else if (_teamType == eTeamType.Enemy)
		{
			charCharacter = MNBattle.instance._myList;
		}
		for (int i = 0; i < charCharacter.Count; i++)
		{
			if (_slowCharList.Contains(charCharacter[i]))
			{
				continue;
			}
			// No new targets are locked once TgtCnt are held.
			if (_slowCharList.Count >= _voodooistData.TgtCnt)
			{
				break;
			}
			if (HitTest(charCharacter[i], _voodooistData.IptZone, true) && (charCharacter[i]._myStats.summonPos == eSummonPos.Ground || (charCharacter[i]._myStats.summonPos == eSummonPos.Flying && (_myStats.targetPos == eSummonPos.All || _myStats.targetPos == eSummonPos.Flying))))
			{
				_slowCharList.Add(charCharacter[i]);
				if (charCharacter[i]._ccSkill != null)
				{
					CCData cCData = new CCData();
					cCData._type = eCCType.MoveLock;
					cCData._value = 1f;
					// Each newly locked target gets exactly one +1 MoveLock, counted back with -1
					// later.
					charCharacter[i]._ccSkill.AddCC(cCData, false);
				}
			}
		}
		for (int j = 0; j < _slowCharList.Count; j++)
		{
			// Targets leaving the zone are released; removing from the list steps j back so the
			// next entry is not skipped.
			if (!HitTest(_slowCharList[j], _voodooistData.IptZone, true))
			{
				if (_slowCharList[j]._ccSkill != null)
				{
					CCData cCData2 = new CCData();
					cCData2._type = eCCType.MoveLock;
					cCData2._value = -1f;
					_slowCharList[j]._ccSkill.AddCC(cCData2, false);
				}
				_slowCharList.RemoveAt(j);
				j--;
			}
		}
	}

	public void EndSkill()
	{
		// The guard makes EndSkill run once per use even though the end animation, PushObject and
		// the caster can all call it.
		if (_endSkillCheck)
		{
			return;
		}
		_endSkillCheck = true;
		_fsmUpdate = false;
		// The index ends each pass at 0 again, so each pass releases and removes the first entry
		// until the list is empty.
		for (int i = 0; i < _slowCharList.Count; i--, i++)
		{
			if (_slowCharList[i]._ccSkill != null)
			{
				CCData cCData = new CCData();
				cCData._type = eCCType.MoveLock;
				cCData._value = -1f;
				_slowCharList[i]._ccSkill.AddCC(cCData, false);
			}
			_slowCharList.RemoveAt(i);
		}
		// Returning to the pool is the last step, after every lock has been released.
		MNObjectPool.Instance.PushToPool("VoodooistPoison", base.gameObject);
	}

	public override int Attack(CCData ccData = null, int addDamage = 0, string hitEffectName = "", CCData[] ccDataList = null, float addAttackRange = 0f)
	{
		List<CharCharacter> charCharacter = null;
		if (_teamType == eTeamType.My)
		{
			charCharacter = MNBattle.instance._enemyList;
		}
		else if (_teamType == eTeamType.Enemy)
		{
			charCharacter = MNBattle.instance._myList;
		}
		MGSound.instance.playEff("tws_sfx_orc_voodoo_attack_02");
		int num = 0;
		for (int i = 0; i < charCharacter.Count; i++)
		{
			// At most TgtCnt targets are hit per tick, and the return value is the number hit.
			if (num == _voodooistData.TgtCnt)
			{
				break;
			}
			if (HitTest(charCharacter[i], _voodooistData.IptZone, true) && (charCharacter[i]._myStats.summonPos == eSummonPos.Ground || (charCharacter[i]._myStats.summonPos == eSummonPos.Flying && (_myStats.targetPos == eSummonPos.All || _myStats.targetPos == eSummonPos.Flying))))
			{
				if (charCharacter[i].BeHit(this))
				{
					i--;
				}
				num++;
			}
		}
		return num;
	}

	public override bool CriticalTest()
	{
		if (_myStats.star >= _additiveCriticalPercentMergeLevel)
		{
			// Random.Range(1, 1001) gives an integer from 1 to 1000 against the per-mille chance.
			int num = Random.Range(1, 1001);
			return num <= _criticalProbability;
		}
		return base.CriticalTest();
	}

	public override int CalculateDamage(bool bCritical, CharEntity target, int additiveDamage)
	{
		int dam = additiveDamage;
		if (!bCritical)
		{
			return base.CalculateDamage(bCritical, target, additiveDamage);
		}
		float criticalPercent = _myStats.criticalDamage + _additiveCiriticalDamage;
		// Example: attack 100, criticalDamage 150 and extra 100 give 250, then ±5 from the random
		// term.
		dam += (int)((float)_myStats.attack * (criticalPercent * 0.01f) + (float)_myStats.attack * Random.Range(-0.05f, 0.05f));
		if (_myStats.type == eUnitType.Magic && (target._myStats.type == eUnitType.Strongpoint || target._myStats.type == eUnitType.General))
		{
			// The option value is read as a percent. Example: "50" halves the damage against
			// Strongpoint or General targets.
			float magicDeckEffect = float.Parse(MNSpecData.instance.GetOption(eOptionType.CastleDamMagic).option_value) * 0.01f;
			dam = (int)System.Math.Round(dam * magicDeckEffect, 2);
		}
		return (int)((float)dam / target._myStatsPer._defencePer);
	}

	public void SetVoodooistData(CardBasic data)
	{
		_voodooistData = data;
	}
}
