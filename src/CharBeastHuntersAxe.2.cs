/*
 * Throws an axe that reuses the shared arrow flight with this class's arc and tilt values, and on
 * impact applies bleeding through the shared arrow attack.
 */
using DG.Tweening;
using UnityEngine;

public class CharBeastHuntersAxe : CharCharacter
{
	public CharBeastHuntersAxe()
	{
		_rotateValue = 300f;
		_gravityValue = 1.5f;
	}

	public override void Init()
	{
		base.Init();
		if (_teamType == eTeamType.Enemy)
		{
			_transform.localScale = new Vector2(Mathf.Abs(_transform.localScale.x) * -1f, _transform.localScale.y);
		}
		else
		{
			_transform.localScale = new Vector2(Mathf.Abs(_transform.localScale.x), _transform.localScale.y);
		}
		_transform.rotation = Quaternion.Euler(0f, 0f, 0f);
		_transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
		// A three-star unit shows the second axe sprite, and any other star count uses the first.
		if (_myStats.star == 3)
		{
			_sprAxe.sprite = _sprAxeList[1];
		}
		else
		{
			_sprAxe.sprite = _sprAxeList[0];
		}
	}

	public override void MoveProjectile()
	{
		MNUnitBehaviour.instance.MoveProjectileArrow(this, _gravityValue, _rotateValue, true, false);
	}

	public override int Attack(CCData ccData = null, int addDamage = 0, string hitEffectName = "", CCData[] ccDataList = null, float addAttackRange = 0f)
	{
		CardBasic cardData = MNSpecData.instance.GetCardData(eCard.BeastHunter);
		// A new CCData is built on every call. Its value scales with the thrower's attack, so
		// attack 100 with SkPer1 0.2 gives 20.
		CCData cCData = new CCData();
		cCData._type = eCCType.Bleeding;
		cCData._time = cardData.IptTime;
		cCData._value = _myStats.attack * cardData.SkPer1;
		return MNUnitBehaviour.instance.AttackArrow(this, cCData, string.Empty);
	}
}
