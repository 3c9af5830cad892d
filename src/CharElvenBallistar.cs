using UnityEngine;

public class CharElvenBallistar : CharBase
{
	private int _skillHealCnt;

    public override void Init()
    {
        base.Init();
		// Only Mg3AyV is read here; OnSkill reads SkPer1 again from the spec data.
		_heroCard = MNSpecData.instance.GetCardData(eCard.Deina);

		if (CharEntity.IsActiveDeckSetEffect(_teamType, _heroCard))
		{
			// Mg3AyV is a percentage: attack 200 with 15 becomes 200 × 1.15 = 230.
			_myStats.attack = (int)(_myStats.attack * (1f + _heroCard.Mg3AyV * 0.01f));
		}

		for (int i = 0; i < _goSideBaseList.Length; i++)
        {
            _goSideBaseList[i].SetActive(MNBattle.instance._stageData.specStageData.modeIdx == 2 || _teamTypeTemp != eTeamType.Enemy || MNUserData.instance.InGameType == eInGameType.PvP);
        }
    }
	public CardBasic _heroCard;
	public GameObject[] _goSmokeParticleList;
	public GameObject[] _goSideBaseList;
    public override void Start()
    {
        base.Start();
        _stop = false;
        _fireAni.state.Complete += FireEndSpine;
        _heroAni.state.Complete += HeroEndSpine;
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

        MNUnitBehaviour.instance.MultiShot(this, _myStats.attackMaxCount, 0f, "DeinaArrow");
		MGSound.instance.playEff("tws_sfx_deina_tower_attack");
    }
    private void OnSkill()
    {
        // Without a forward target no strike is created, although OnHeroSkill still returns true.
        var tgt = Util.GetForwardUnit(_teamTypeTemp);
        if (tgt == null)
            return;

        var skill = MNObjectPool.Instance.PopFromPool("DeinaSkill", null);
        var tr = skill.transform;
        var deina = skill.GetComponent<CharDeinaSkill>();
		tr.localScale = new Vector3(1f, 1f, 1f);
		// Only x follows the target; y and z are fixed.
		tr.position = new Vector3(tgt._transform.position.x, -1.7f, -2.7f);
        deina.SetTeamType(_teamTypeTemp);
        // Init starts the hit coroutine. Attack is assigned afterwards, which works because the
        // division waits 1 s; 230 × SkPer1 2 = 460.
        deina.Init();
        deina._myStats.attack = (int)(_myStats.attack * MNSpecData.instance.GetCardData(eCard.Deina).SkPer1);
    }
    /// <summary>
    /// Player-side manual play always allows the skill; otherwise it needs more than 4 opposing
    /// units.
    /// </summary>
    private bool SkillAI()
    {
        if (_teamType == eTeamType.Enemy || (CvsBattle.instance != null && CvsBattle.instance.autoMerge))
        {
            var totalEnimyList = _teamTypeTemp == eTeamType.My ? MNBattle.instance.GetUnitList(eTeamType.Enemy) : MNBattle.instance.GetUnitList(eTeamType.My);
            if (totalEnimyList.Count > 4)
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

        OnSkill();
        _heroAni.state.SetAnimation(0, eState.Attack.ToString(), false);

        MGSound.instance.playEff("tws_sfx_human_deina_skill_vox");
        MNRes.instance.ShowSimpleAlert(MNSpecData.instance.GetText("Deina_Skill_script"), 600f);

        return true;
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
