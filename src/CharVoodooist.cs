/*
 * Controls a ranged caster whose attack spawns a pooled poison zone under the current target.
 * SetAttack starts the cast animation, Attack either keeps the loop going with a fresh poison zone
 * or ends it, and UpdateFSM ends the loop once the zone has been deactivated. Pushing back to the
 * pool, death, knockback and stun each end the active zone through EndSkill.
 */
using Spine;
using Spine.Unity;
using UnityEngine;

public class CharVoodooist : CharCharacter
{
	private GameObject _goPoison;

	public override void Init()
	{
		base.Init();
		_isRangeAttacker = true;
	}

	public override void EndSpine(TrackEntry trackEntry)
	{
	}

	/// <summary>
	/// Only a zone that is still active is ended.
	/// </summary>
	private void EndSkill()
	{
		if (!(_goPoison == null) && _goPoison.activeSelf)
		{
			_goPoison.GetComponent<CharVoodooistPoison>().EndSkill();
		}
	}

	public override void PushObject()
	{
		EndSkill();
	}

	public override void Death()
	{
		EndSkill();
		base.Death();
	}

	public override void BeHitCC(CCData ccData)
	{
		if (ccData._type == eCCType.KnockBack || ccData._type == eCCType.Stun)
		{
			EndSkill();
		}
	}

	public override void SetAttack()
	{
		MGSound.instance.playEff("tws_sfx_orc_voodoo_attack_01");
		SetAnimation(eState.Attack2_start);
		// Example: a 1.5 s attack animation with GetAttackSpeed 1 plays at 1.5× so it fits the
		// attack interval.
		if (_aniAttackDuration != 0f && _aniAttackDuration > GetAttackSpeed())
		{
			_myAnimation.timeScale = _aniAttackDuration / GetAttackSpeed();
		}
		else
		{
			_myAnimation.timeScale = 1f;
		}
	}

	public override int Attack(CCData ccData = null, int addDamage = 0, string hitEffectName = "", CCData[] ccDataList = null, float addAttackRange = 0f)
	{
		// With no target left the caster plays its end animation instead of spawning a zone.
		if (_enemyCheckTarget != null)
		{
			SetAnimation(eState.Attack2_loop);
			OnPoisonSkill(_enemyCheckTarget._transform);
		}
		else
		{
			SetAnimation(eState.Attack2_end);
		}
		return 0;
	}

	public override void UpdateFSM()
	{
		// Once the zone is inactive the looping animation is stopped.
		if (_goPoison != null && !_goPoison.activeSelf && _myState == eState.Attack2_loop)
		{
			SetAnimation(eState.Attack2_end, false);
		}
	}

	public void OnPoisonSkill(Transform targetPos)
	{
		_goPoison = MNObjectPool.Instance.PopFromPool("VoodooistPoison");
		Transform poisonTransform = _goPoison.transform;
		// Placed at the target's x taken from _enemyCheckTarget, with y fixed at -2.9.
		poisonTransform.position = _enemyCheckTarget._transform.position;
		poisonTransform.position = new Vector2(poisonTransform.position.x, -2.9f);
		CharVoodooistPoison component = _goPoison.GetComponent<CharVoodooistPoison>();
		component.SetVoodooistData(_myStats);
		component._myStats.CopyData(_myStats);
		// Example: attack 200 and SkPer1 0.4 give the zone an attack of 80.
		component._myStats.attack = (int)(_myStats.attack * _myStats.SkPer1);
		component._myStats.star = _myStats.star;
		component.SetTeamType(_teamType);
		// StartSkill is called last because it reads the data, stats and team set above.
		component.StartSkill();
	}
}
