/*
 * Drives a pooled transmuter stone: it shows the visual matching its index, takes a crowd-control
 * duration from the card data for that index, then flies on a curve to the target's center. On
 * arrival at a living target, a target that already has a pig effect is dropped from the battle's
 * pig list; otherwise a pig effect is added if it has a skill component. The stone then goes back
 * to the pool.
 */
using DG.Tweening;
using UnityEngine;

public class CharTransmuterStone : CharCharacter
{
	public override void Init()
	{
		_transmuterData = MNSpecData.instance.GetCardData(eCard.Transmuter);
		base.Init();
		for (int i = 0; i < _goStoneList.Length; i++)
		{
			_goStoneList[i].SetActive(i == _stoneIdx);
		}
		// Index 0, 1 and 2 map to SkPer2, SkPer3 and SkPer4; any other index leaves _time
		// unchanged.
		if (_stoneIdx == 0)
		{
			_time = _transmuterData.SkPer2;
		}
		if (_stoneIdx == 1)
		{
			_time = _transmuterData.SkPer3;
		}
		if (_stoneIdx == 2)
		{
			_time = _transmuterData.SkPer4;
		}
		MoveStone();
	}

	private void MoveStone()
	{
		// The path starts at _startTarget, passes 2 and 4 units above this object and ends at the
		// target's center.
		Vector3[] path = new Vector3[4]
		{
			_startTarget.position,
			new Vector3(base.transform.position.x, base.transform.position.y + 2f, base.transform.position.z),
			new Vector3(base.transform.position.x, base.transform.position.y + 4f, base.transform.position.z),
			_csCharTarget._centerPos.position
		};
		base.transform.DOPath(path, 0.7f, PathType.CatmullRom, PathMode.TopDown2D, 1).SetId(this).SetEase(Ease.InCirc)
			.OnComplete(delegate
			{
				if (_csCharTarget._myStats.hp > 0)
				{
					// A target that already has a pig effect gets no new effect; it is only
					// removed from the pig list.
					if (_csCharTarget._ccPig != null)
					{
						if (MNBattle.instance._pigList.Contains(_csCharTarget))
						{
							MNBattle.instance._pigList.Remove(_csCharTarget);
						}
						MNObjectPool.Instance.PushToPool("TransmuterStone", _gameObject);
						return;
					}
					else if (_csCharTarget._ccSkill != null)
					{
						CCData cCData = new CCData();
						cCData._type = eCCType.Pig;
						cCData._time = _time;
						// SkPer1 is the effect's value and _time, chosen in Init, is its duration.
						cCData._value = _transmuterData.SkPer1;
						_csCharTarget._ccSkill.AddCC(cCData);
					}
				}
				// Dead targets and targets without a skill component also end up here.
				MNObjectPool.Instance.PushToPool("TransmuterStone", _gameObject);
			})
			.SetId(this);
	}
}
