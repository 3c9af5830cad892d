/*
 * Makes a ranged unit prefer healing wounded allies over attacking, and gives it stronger
 * heal-and-explosion behaviour once its star level rises. EnemyCheck looks for a heal target and
 * records it in _healTarget and _healCheck. SetAttack, UpdateDelayAfter and Attack read those two
 * fields, so a fresh EnemyCheck has to run before Attack decides between healing and base combat.
 * At star 3 and above, the heal goes through HollyBoom, which damages nearby enemies and hands any
 * unused hit count to HollyBoomHeal for splash heals on other allies.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class CharPriest : CharCharacter
{
	private bool _healCheck;
	private float _aniHealDuration;
	public CharCharacter _healTarget;
	private float criHealValue;

	public override void Init()
	{
		base.Init ();
		_isRangeAttacker = true;
		_healTarget = null;

		// The heal clip length is read only when skeleton data exists and the unit is not of Magic
		// type; otherwise _aniHealDuration keeps its default.
		if(_myAnimation != null && _myAnimation.skeletonDataAsset != null && _myStats.type != eUnitType.Magic)
		{
			if(_myAnimation.skeleton.Data.FindAnimation("Heal") != null)
			{_aniHealDuration = _myAnimation.skeleton.Data.FindAnimation("Heal").Duration;}
		}
	}

	public override bool EnemyCheck()
	{
		_healCheck = false;
		_healTarget = null;

		//상대방 찾아서 힐. 아군일 경우
		List<CharCharacter> TargetList = null;
		if(_teamType == eTeamType.My)
		{TargetList = MNBattle.instance._myList;}
		else if(_teamType == eTeamType.Enemy)
		{TargetList = MNBattle.instance._enemyList;}

		for(int i = 0; i < TargetList.Count; i++)
		{
			// When the unit is standing still, the search range is IptZone plus 1.5, so a stopped
			// priest reaches slightly farther than a moving one.
			if(HitTest(TargetList[i], IsMoving() ? _myStats.IptZone : _myStats.IptZone+1.5f))
			{
				// An ally counts as wounded only if it is not this unit, is alive, is a Unit, and
				// its hp has dropped below _beforeHp.
				if(TargetList[i] != this && TargetList[i]._myStats.hp < TargetList[i]._beforeHp && TargetList[i]._myStats.hp > 0 && TargetList[i]._myStats.type == eUnitType.Unit)
				{
					//포지션 타입에 따라 타겟팅 가능 & 불가능 판단하도록 한다.
					if(TargetList[i]._myStats.type == eUnitType.Unit && TargetList[i]._myStats.summonPos == eSummonPos.Ground || (TargetList[i]._myStats.summonPos == eSummonPos.Flying
							&& (_myStats.targetPos == eSummonPos.All || _myStats.targetPos == eSummonPos.Flying)))
					{
						_healTarget = TargetList[i];
						_healCheck = true;
						break;
					}
				}
			}
		}
		// If no wounded ally qualifies, normal enemy targeting from the base class decides the
		// result instead.
		if(_healTarget == null)
		{return base.EnemyCheck();}
		return _healCheck;
	}

	public override void SetAttack()
	{
		// Re-running the check here keeps _healCheck current, so a heal that became unneeded falls
		// through to base.SetAttack.
		EnemyCheck ();
		if(_healCheck)
		{
			SetAnimation(eState.Heal);
			return;
		}
		base.SetAttack ();
	}

	public override void UpdateDelayAfter()
	{
		if(_myState == eState.DelayAfter)
		{
			MoveDrectionCheck ();
			_delayTime += Time.deltaTime;
			// Once the delay reaches SkPer2 seconds, the unit either attacks or heals again, or it
			// goes back to moving.
			if(_delayTime >= _myStats.SkPer2)
			{
				if(EnemyCheck())
				{
					SetAttack ();
				}
				else
				{
					SetAnimation(eState.Move);	
				}
			}
		}
		else
		{
			base.UpdateDelayAfter ();
		}
	}

	public override int Attack (CCData ccData = null, int addDamage = 0, string hitEffectName = "", CCData[] ccDataList = null, float addAttackRange = 0)
	{
		if(_healTarget != null && _healCheck && _healTarget._myStats.hp > 0)
		{
			bool isCriticalCheck = false;
			// Crit chance is per mille: a stat sum of 15 gives 150, so rolls from 1 to 150 out of
			// 1 to 1000 crit, which is 15%.
			int randomNum = (int)((_myStats.Mg2AyV + (_myStats.LvAy1V * _myStats.UserAbilLv1)) * 10);
			int randomNumArea = Random.Range(1, 1001);
			//치명타 여부 판단
			if(_myStats.star >= mergeLvCriHeal)
			{
				if(randomNumArea <= randomNum)
				{
					isCriticalCheck = true;
				}
			}

			//힐값
			int getHeal = (int)(_myStats.attack * _myStats.SkPer1);

			if(isCriticalCheck)
			{
				float per = (_myStats.SkPer3 * 0.01f);
				// Example: attack 100 with SkPer1 1.5 gives 150; a crit with SkPer3 20 adds 100 ×
				// 0.2 = 20, for 170.
				getHeal = getHeal + (int)(_myStats.attack * per);
			}

			//힐링
			if(_myStats.star >= mergeLvHolyBoom)
			{
				// HollyBoom rolls its own crit and computes its own amount, so getHeal above is
				// used only on the plain heal path.
				HollyBoom(_healTarget);
			}
			else
			{
				_healTarget.BeHeal(this, getHeal, "FX_Heal");
			}

			// Clearing the target means a second Attack call without a new EnemyCheck goes to
			// base.Attack.
			_healTarget = null;
		}
		else
		{
			return base.Attack ();
		}
		return 1;
	}


	/// <summary>
	/// These are star thresholds: crit heals unlock at star 2 and HollyBoom at star 3.
	/// </summary>
	int mergeLvCriHeal = 2;
	int mergeLvHolyBoom = 3;

	public void HollyBoomHeal(CharCharacter healTarget, int heal, int cnt)
	{
		//상대방 찾아서 힐. 아군일 경우
		List<CharCharacter> TargetList = null;
		if(_teamType == eTeamType.My)
		{TargetList = MNBattle.instance._myList;}
		else if(_teamType == eTeamType.Enemy)
		{TargetList = MNBattle.instance._enemyList;}

		int getHeal = 0;

		for(int i = 0; i < TargetList.Count; i++)
		{
			if(cnt < getHeal)
			{break;}

			if(TargetList[i] != this && TargetList[i]._myStats.hp < TargetList[i]._beforeHp && TargetList[i]._myStats.hp > 0 && TargetList[i]._myStats.type == eUnitType.Unit && healTarget != TargetList[i])
			{
				//예외처리 타겟이 힐받은 대상이면 패스함.


				//거리체크(힐 대상 히트테스트)
				if(healTarget.HitTest(TargetList[i], _myStats.SkPer4, true, _teamTypeTemp != eTeamType.My ? eTeamType.My : eTeamType.Enemy))
				{
					//포지션 타입에 따라 타겟팅 가능 & 불가능 판단하도록 한다.
					if(TargetList[i]._myStats.type == eUnitType.Unit && TargetList[i]._myStats.summonPos == eSummonPos.Ground || (TargetList[i]._myStats.summonPos == eSummonPos.Flying
						&& (_myStats.targetPos == eSummonPos.All || _myStats.targetPos == eSummonPos.Flying)))
					{
						print(heal);
						//적중 시 힐링
						TargetList[i].BeHeal(this, heal, "FX_Heal");
						getHeal++;
					}
				}
			}
		}
	}

	public void HollyBoom(CharCharacter healTarget)
	{
		//치명타 여부 체크 및 수치값 산정
		bool isCriticalCheck = false;
		int randomNumArea = Random.Range(1, 1001);
		int randomNum = (int)((_myStats.Mg2AyV + (_myStats.LvAy1V * _myStats.UserAbilLv1)) * 10);
		//치명타 여부 판단
		if(_myStats.star >= mergeLvCriHeal)
		{
			if(randomNumArea <= randomNum)
			{
				isCriticalCheck = true;
			}
		}

		//신성 포핸들러
		//힐값
		int getHeal = (int)(_myStats.attack * _myStats.SkPer1);
		// The base heal is scaled as a percentage by the second ability stat sum; for example, 150
		// scaled by 80 gives 120.
		getHeal = (int)(getHeal * ((_myStats.Mg3AyV + (_myStats.LvAy2V * _myStats.UserAbilLv2)) * 0.01f));
		if(isCriticalCheck)
		{
			float per = (_myStats.SkPer3 * 0.01f);
			// Here the crit bonus is a share of the already scaled heal, not of attack as in
			// Attack.
			getHeal = getHeal + (int)(getHeal * per);
		}

		//힐링
		healTarget.BeHeal(this, getHeal, "FX_Heal");


		//Attack로직으로 포핸들 변경
		List<CharCharacter> TargetList = null;
		if(_teamType == eTeamType.My)
		{TargetList = MNBattle.instance._enemyList;}
		else if(_teamType == eTeamType.Enemy)
		{TargetList = MNBattle.instance._myList;}


		int getBreak = 0;

		for(int i = 0; i < TargetList.Count; i++)
		{
			if(_myStats.IptTime < getBreak)
			{break;}
			if(healTarget.HitTest(TargetList[i], 5f))
			{
				//포지션 타입에 따라 타겟팅 가능 & 불가능 판단하도록 한다.
				if(TargetList[i]._myStats.type == eUnitType.Unit && TargetList[i]._myStats.summonPos == eSummonPos.Ground || (TargetList[i]._myStats.summonPos == eSummonPos.Flying
					&& (_myStats.targetPos == eSummonPos.All || _myStats.targetPos == eSummonPos.Flying)))
				{
					//임시트래픽 카드
					CCData tmpCCData = new CCData ();
					//데이터
					tmpCCData._type = eCCType.Attack;
					// The enemy takes damage equal to the heal amount.
					tmpCCData._value = getHeal; 

					print(getHeal + " -------------------");

					//피격 실행
					if (TargetList[i].BeHit (this, tmpCCData, 0)) {
						// When BeHit returns true, the same index is checked again on the next
						// pass.
						i--;
					}
					getBreak++;
				}
			}
		}


		if(_myStats.IptTime >= getBreak)
		{
			// Hits left unused from the IptTime budget become splash heals on other allies near
			// the healed unit.
			HollyBoomHeal(healTarget, getHeal, (int)_myStats.IptTime-getBreak);
		}


		//타격음
		if(getBreak != 0)
		{
			// The sound and effect play only if at least one enemy was hit.
			MGSound.instance.playEff("tws_sfx_human_priest_divine_explo");

			//이펙트 뿌리기
			GameObject effBoom = MNObjectPool.Instance.PopFromPool("FX_Priest_sacredexplosion");
			effBoom.transform.localScale = new Vector3(1, 1, 1);
			effBoom.transform.position = healTarget._transform.position;
		}
	}

}
