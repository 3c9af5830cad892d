/*
 * Straight-flying fire projectile that picks the Warlock or Nec flame animation on Init and
 * damages only on its first successful hit. A hit enlarges the flame, plays the Damage animation
 * and pools the object 0.5 s later through a DOTween callback. A miss before any hit pools it at
 * once. _attacked makes every Attack call during that delay return 0.
 */
using DG.Tweening;
using UnityEngine;

public class CharWarlockFire : global::CharCharacter
{
	public CharWarlockFire()
	{
	}

	public override void Init()
	{
		base.Init();
		_attacked = false;
		if (_nec)
		{
			((global::UnityEngine.Component)_aniFireWarlock).gameObject.SetActive(false);
			((global::UnityEngine.Component)_aniFireNec).gameObject.SetActive(true);
			_aniFire = _aniFireNec;
		}
		else
		{
			((global::UnityEngine.Component)_aniFireWarlock).gameObject.SetActive(true);
			((global::UnityEngine.Component)_aniFireNec).gameObject.SetActive(false);
			_aniFire = _aniFireWarlock;
		}
		((global::UnityEngine.Component)_aniFire).transform.localScale = new global::UnityEngine.Vector3(1f, 1f, 1f);
		// Scale is reset to 1 and the looping Attack animation restarted because a reused object
		// would otherwise keep the 2x scale and Damage animation from its last hit.
		_aniFire.state.SetAnimation(0, global::eState.Attack.ToString(), true);
	}

	public override void MoveProjectile()
	{
		global::MNUnitBehaviour.instance.MoveProjectileStraight(this, 0f, false, false);
	}

	public override int Attack(global::CCData ccData = null, int addDamage = 0, string hitEffectName = "", global::CCData[] ccDataList = null, float addAttackRange = 0f)
	{
		if (_attacked)
		{
			return 0;
		}
		int num = base.Attack(ccData, 0, string.Empty, null, 0f);
		if (num != 0 && !_attacked)
		{
			((global::UnityEngine.Component)_aniFire).transform.localScale = new global::UnityEngine.Vector3(2f, 2f, 2f);
			_attacked = true;
			_aniFire.state.SetAnimation(0, "Damage", false);
			DOTween.Sequence().InsertCallback(0.5f, delegate
			{
				_gameObject.SetActive(false);
				global::MNObjectPool.Instance.PushToPool("WarlockFire", _gameObject, null);
			});
		}
		if (!_attacked && num == 0)
		{
			_gameObject.SetActive(false);
			global::MNObjectPool.Instance.PushToPool("WarlockFire", _gameObject, null);
		}
		return num;
	}
}
