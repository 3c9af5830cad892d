/*
 * Undead reaper whose attack is a sword hit with extra reach, and whose spawn plays a sound and
 * attaches a reaper effect.
 */
using UnityEngine;
using DG.Tweening;


public class CharReaper : CharCharacter
{
	public CharReaper()
	{
	}

	public override int Attack(CCData ccData = null, int addDamage = 0, string hitEffectName = "", CCData[] ccDataList = null, float addAttackRange = 0f)
	{		
        MGSound.instance.playEff("tws_sfx_undead_reaper_attack_02", 1f, false);
		// IptZone is passed as the extra attack range, widening the reach of each swing.
		return base.Attack(ccData, addDamage, "FX_SwordDamage", null, this._myStats.IptZone);
	}

	public override void Init()
	{
		base.Init();

		MGSound.instance.playEff("tws_sfx_undead_reaper_attack_01", 1f, false);

        // Effect is parented to the reaper at local origin and unit scale, so it follows the unit.
        GameObject gameObject = MNObjectPool.Instance.PopFromPool("FX_Reaper", null);
		Transform transform = gameObject.transform;
		transform.SetParent(this._transform);
		transform.localScale = new Vector3(1f, 1f, 1f);
		transform.localPosition = new Vector3(0f, 0f, 0f);
	}
}
