/*
 * PvP match events sent as positional object[] payloads. Each subclass's GetObject packs its
 * fields into an array, and its ReplaceObject sets pvpEventType and unpacks such an array by index
 * with unboxing casts. Within a class, the two methods must agree on field order, or every field
 * is misread. Enums are sent as ints and cast back. The base GetObject returns null.
 */
using UnityEngine;

public class PvpEvent {
	public double photonTime;
	public ePvpEventType pvpEventType;
	public int ccRno;
	public eTeamType teamType;

	public virtual object[] GetObject()
	{
		return null;
	}
}

public class VayneSummonData : PvpEvent {
	public int rNo;
	/// <summary>
	/// Reads indexes 0 to 2 in the order GetObject writes them. A shorter array throws
	/// IndexOutOfRangeException.
	/// </summary>
	public void ReplaceObject(object obj)
	{
		this.pvpEventType = ePvpEventType.VayneSkelSummon;
		object[] data = (object[])obj;
		this.rNo = (int)data[0];
		this.photonTime = (double)data[1];
		this.teamType = (eTeamType)data[2];
	}

	public override object[] GetObject()
	{
		return new object[] { rNo, photonTime, (int)teamType};
	}
}

public class HeroSkillData :PvpEvent
{
	public void ReplaceObject(object obj)
	{
		// Only photonTime is carried, so teamType and ccRno keep whatever the instance already
		// held.
		this.pvpEventType = ePvpEventType.HeroSkill;
		object[] data = (object[])obj;
		this.photonTime = (double)data[0];
	}

	public override object[] GetObject()
	{
		return new object[] { photonTime };
	}
}

public class DamageData : PvpEvent
{
	public int damage;
	public bool critical;
	public int rNo;

	public void ReplaceObject(object obj)
	{
		object[] data = (object[])obj;
		this.pvpEventType = ePvpEventType.Damage;
		// The indexes come from eDamagePhoton, so its values must match the order GetObject
		// writes: damage, critical, rNo, photonTime, teamType.
		this.damage = (int)data[(int)eDamagePhoton.Damage];
		this.critical = (bool)data[(int)eDamagePhoton.Critical];
		this.rNo = (int)data[(int)eDamagePhoton.Rno];
		this.photonTime = (double)data[(int)eDamagePhoton.PhotonTime];
		// The value is unboxed as int before the enum cast, matching the int that GetObject sends.
		this.teamType = (eTeamType)(int)data[(int)eDamagePhoton.TeamType];
	}

	public override object[] GetObject()
	{
		return new object[] { this.damage,this.critical,this.rNo,this.photonTime, (int)teamType };
	}
}

public class HealData : PvpEvent
{
	public int heal;
	public int rNo;

	public void ReplaceObject(object obj)
	{
		object[] data = (object[])obj;
		this.pvpEventType = ePvpEventType.Heal;
		this.heal = (int)data[(int)eHealPhoton.Heal];
		this.rNo = (int)data[(int)eHealPhoton.Rno];
		this.photonTime = (double)data[(int)eHealPhoton.PhotonTime];
		this.teamType = (eTeamType)(int)data[(int)eHealPhoton.TeamType];
	}

	public override object[] GetObject()
	{
		return new object[] { this.heal, this.rNo, this.photonTime, (int)teamType };
	}
}

public class SummonData : PvpEvent
{
	public int star;
	public int lv;
	public eCard eCardType;
	public int rNo;
	public Vector3 pos;

	public void ReplaceObject(object obj)
	{
		object[] data = (object[])obj;
		this.pvpEventType = ePvpEventType.Summon;
		this.star = (int)data[(int)eSummonPhoton.Star];
		this.lv = (int)data[(int)eSummonPhoton.Lv];
		this.eCardType = (eCard)(int)data[(int)eSummonPhoton.Ecard];
		this.rNo= (int)data[(int)eSummonPhoton.Rno];
		this.photonTime = (double)data[(int)eSummonPhoton.PhotonTime];
		// Vector3 travels boxed in the array, so this cast throws InvalidCastException unless the
		// element really is a Vector3.
		this.pos= (Vector3)data[(int)eSummonPhoton.Vector3];
	}

	public override object[] GetObject()
	{
		return new object[] { this.star, this.lv, (int)this.eCardType, this.rNo, this.photonTime, this.pos};
	}
}
