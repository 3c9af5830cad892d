/*
 * A base tower that shoots arrows and whose hero skill throws a pooled GaronAxe from its side's
 * spawn point. OnHeroSkill only starts the hero Attack animation. The axe is launched by
 * HeroEventSpine when that animation raises its Attack_Start event, and HeroEndSpine returns the
 * track to Idle. OnHeroSkillAxe copies damage, area, targeting and critical stats from the hero
 * card onto the axe before calling its Init.
 */
using UnityEngine;

public class CharOrcWatchtower : CharBase
{
    public override void Init()
    {
        base.Init();
		_buffUnitList.Clear();
		_heroCard = MNSpecData.instance.GetCardData(eCard.Garon);
		_buffTime = 0f;
        for (int i = 0; i < _goSideBaseList.Length; i++)
        {
            _goSideBaseList[i].SetActive(MNBattle.instance._stageData.specStageData.modeIdx == 2 || _teamTypeTemp != eTeamType.Enemy || MNUserData.instance.InGameType == eInGameType.PvP);
        }
    }
	public CardBasic _heroCard;
	public System.Collections.Generic.List<CharCharacter> _buffUnitList = new System.Collections.Generic.List<CharCharacter>();
	private float _buffTime;
	public GameObject[] _goSmokeParticleList;
	public Transform _TsHeroAttackPos;

	public GameObject[] _goSideBaseList;

	private bool SkillAI()
    {
        if (_teamType == eTeamType.Enemy || (CvsBattle.instance != null && CvsBattle.instance.autoMerge))
        {
            // The AI side needs at least 4 opposing units.
            var totalList = _teamType == eTeamType.My ?  MNBattle.instance.GetUnitList(eTeamType.Enemy) : MNBattle.instance.GetUnitList(eTeamType.My);
            if (totalList.Count >= 4)
            {
                return true;
            }
            return false;
        }
        return true;
    }
    public override bool OnHeroSkill()
    {
        if (!SkillAI())
            return false;
        MNRes.instance.ShowSimpleAlert(MNSpecData.instance.GetText(392), 600f);
        // The axe is thrown from the Attack_Start event of this animation, not here.
        _heroAni.state.SetAnimation(0, eState.Attack.ToString(), true);
		MGSound.instance.PlaySingleEff("tws_sfx_orc_captain_skill");
        return true;
    }

    public override void Start()
    {
        base.Start();
        _stop = false;
        _fireAni.state.Complete += FireEndSpine;
        _heroAni.state.Complete += HeroEndSpine;
        _heroAni.state.Event += HeroEventSpine;
    }

    private void HeroEventSpine(Spine.TrackEntry trackEntry, Spine.Event e)
    {
        if (e.Data.Name.Equals("Attack_Start"))
        {
            OnHeroSkillAxe();
        }
    }

    public void OnHeroSkillAxe()
    {
        var skill = MNObjectPool.Instance.PopFromPool("GaronAxe", null);

        // Starts at the own side's spawn point, then moves 3 left and 3.5 up; assigning a Vector2
        // sets z to 0.
        skill.transform.position = _teamType == eTeamType.My ? MNBattle.instance._mySpawnPos.position : MNBattle.instance._enemySpawnPos.position;
        skill.transform.position = new Vector2(skill.transform.position.x - 3f, skill.transform.position.y + 3.5f);
		
        skill.SetActive(true);

        var command = skill.GetComponent<CharEntity>();
        // Attack scales by SkPer1, and the axe's moveSpeed takes the card's IptTime.
        command._myStats.attack = (int)(_myStats.attack * _heroCard.SkPer1);
        command._myStats.IptZone = _heroCard.IptZone;
        command._myStats.IptTgt = _heroCard.IptTgt;
        command._myStats.TgtCnt = _heroCard.TgtCnt;
        command._myStats.star = 1;
        command._myStats.moveSpeed = _heroCard.IptTime;
        command.SetTeamType(_teamType);
		command._myStats.criticalRate = _heroCard.criticalRate;
		command._myStats.criticalDamage = _heroCard.criticalDamage;

        var axe = skill.GetComponent<CharGaronAxe>();
		if (CharEntity.IsActiveDeckSetEffect(_teamType, _heroCard))
        {
            axe._additiveNockbackDist = (int)_heroCard.Mg3AyV;
        }
        else
        {
            // Reset explicitly so a reused pooled axe does not keep an earlier set bonus.
            axe._additiveNockbackDist = 0;
        }
        // Called last so Init sees the team and every stat set above.
        command.Init();
    }

    private void HeroEndSpine(Spine.TrackEntry trackEntry)
    {
        if (trackEntry.Animation.Name == eState.Attack.ToString())
        {
            _heroAni.state.SetAnimation(0, eState.Idle.ToString(), true);
        }
    }

    private void FireEndSpine(Spine.TrackEntry trackEntry)
    {
        if (trackEntry.Animation.Name == eState.Attack.ToString())
        {
            DelayAfter();
            _fireAni.state.SetAnimation(0, eState.Idle.ToString(), true);
        }
    }
    public override void SetAttack()
    {
        base.SetAnimation(eState.Attack);
        _fireAni.state.SetAnimation(0, eState.Attack.ToString(), false);

        MNUnitBehaviour.instance.ShootArcher(this, 2, 0.15f, "OrcWatchtowerArrow");
		MGSound.instance.playEff("tws_sfx_orc_tower_attack");
	}

    public override void UpdateHp(bool tween = true)
    {
        base.UpdateHp(tween);

        if (_myStats.hp <= ((float)_beforeHp * 0.05f))
        {
            _goSmokeParticleList[2].SetActive(true);
        }
        else if (_myStats.hp <= ((float)_beforeHp * 0.4f))
        {
            _goSmokeParticleList[1].SetActive(true);
        }
        else if (_myStats.hp <= ((float)_beforeHp * 0.6f))
        {
            _goSmokeParticleList[0].SetActive(true);
        }
        else
        {
            for (int i = 0; i < _goSmokeParticleList.Length; i++)
            {
                _goSmokeParticleList[i].SetActive(false);
            }
        }
    }
}
