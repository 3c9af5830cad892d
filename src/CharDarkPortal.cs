/*
 * A base tower that attacks with area damage carrying two slow effects, and whose hero skill
 * summons a pooled VayneZeolite character in front of it. Init resets the summon state, loads the
 * hero card and may set the battle's extra soul count. SkillAI decides for AI-controlled sides.
 * OnHeroSkill refuses while a summon already exists on its side; otherwise it places and registers
 * the summon and sizes it from this tower's hp and level. SetAttack shows an effect that a DOTween
 * callback hides after 1.6 s.
 */
using DG.Tweening;
using UnityEngine;

public class CharDarkPortal : CharBase
{
	public CardBasic _heroCard;
	public GameObject[] _goSmokeParticleList;
	public GameObject _goFxAttack;
	public GameObject _goVayneZeolite;
	/// <summary>
	/// Offset along _direction from the tower; SkillAI and OnHeroSkill compute the same point from
	/// it.
	/// </summary>
	private float _zeolitePosX = 8.5f;
	private int _zeoliteSummonCnt;

	public GameObject[] _goSideBaseList;

    public override void Init()
	{
		// Cleared before base.Init, so an object that is reused begins with no summon and a count
		// of zero.
		_goVayneZeolite = null;
		_zeoliteSummonCnt = 0;
        base.Init();
        _isRangeAttacker = true;
		_heroCard = MNSpecData.instance.GetCardData(eCard.Vayne);
		// This assigns, rather than adds, the battle-wide extra soul amount.
		if (CharEntity.IsActiveDeckSetEffect(_teamType, _myStats))
		{
			MNBattle.instance._additiveGettingSoulCount = _heroCard.Mg3AyV;
		}

		for (int i = 0; i < _goSideBaseList.Length; i++)
        {
            _goSideBaseList[i].SetActive(MNBattle.instance._stageData.specStageData.modeIdx == 2 || _teamTypeTemp != eTeamType.Enemy || MNUserData.instance.InGameType == eInGameType.PvP);
        }
    }

    private bool SkillAI()
    {
        // A player-side tower with auto-merge off always allows the skill.
        if (_teamTypeTemp != eTeamType.Enemy && (CvsBattle.instance == null || !CvsBattle.instance.autoMerge))
            return true;

		// dir is fixed at 1, so only the dir == 1 branches below are ever taken.
		var dir = 1;
		var range = 8f;
		var baseRange = 15f;
		var zeolitePos = _transform.position.x + _zeolitePosX * _direction;
        var enemyList = _teamTypeTemp == eTeamType.My ? MNBattle.instance.GetUnitList(eTeamType.Enemy) : MNBattle.instance.GetUnitList(eTeamType.My);
		var flying = true;
		// With dir 1, flying stays true only if every Unit-type enemy has |zeolitePos + x| ≤ 8,
		// which includes having none. Example: zeolitePos 8.5 and an enemy at x −3 gives 5.5,
		// which keeps it true.
		for (var i = 0; i < enemyList.Count; i++)
		{
			if (enemyList[i]._myStats.type == eUnitType.Unit)
			{
				if (dir == 0 && Mathf.Abs(zeolitePos - enemyList[i]._transform.position.x) < range)
				{
					flying = false;
					break;
				}
				else if (dir == 1 && Mathf.Abs(zeolitePos + enemyList[i]._transform.position.x) > range)
				{
					flying = false;
					break;
				}
			}
		}
		if (flying)
			return true;

		var myBase = MNBattle.instance.GetBaseChar(_teamTypeTemp);
		var enemyBase = _teamTypeTemp == eTeamType.My ? MNBattle.instance.GetBaseChar(eTeamType.Enemy) : MNBattle.instance.GetBaseChar(eTeamType.My); ;
		// The fallback is considered only once the own base has dropped below 99% of _beforeHp.
		if ((float)myBase._myStats.hp / (float)myBase._beforeHp < 0.99f)
		{
			int cnt = 3;
			for (var i = 0; i < enemyList.Count; i++)
			{
				if (enemyList[i]._myStats.type == eUnitType.Unit)
				{
					var dist = Mathf.Abs(enemyBase._transform.position.x - enemyList[i]._transform.position.x);
					if (dir == 1)
					{
						dist =  Mathf.Abs(enemyBase._transform.position.x + enemyList[i]._transform.position.x);
					}
					// With dir 1, an enemy counts when |enemyBaseX + x| ≥ 15; for example, a base
					// at 20 and an enemy at 0 gives 20. Three such enemies return true.
					if (dir == 0  && dist <= baseRange)
					{
						cnt--;
					}
					else if (dir == 1 && dist >= baseRange)
					{
						cnt--;
					}
					if (cnt <= 0)
					{
						return true;
					}
				}
			}
		}
		return false;
    }

	public override bool OnHeroSkill()
	{
		if (!SkillAI())
			return false;
			
		var myList = MNBattle.instance._myList;
		if (_teamType == eTeamType.Enemy)
			myList = MNBattle.instance._enemyList;

		// 이미 인스턴스가 있으면 쓰지 않는다.
        if (myList.Exists((x) => { return x._eCard == eCard.VayneZeolite; }))
        {
            return false;
        }
        
        // Incremented before the summon is made; it also offsets the summon's _rNo below.
        _zeoliteSummonCnt++;
        MGSound.instance.playEff("tws_sfx_undead_captain_skill");

        _goVayneZeolite = MNObjectPool.Instance.PopFromPool("VayneZeolite", null);
        var tr = _goVayneZeolite.transform;
        var vance = _goVayneZeolite.GetComponent<CharVayneZeolite>();
		tr.transform.position = new Vector3(_transform.position.x + _zeolitePosX * _direction, _transform.position.y);

        // The team is set before the summon is added to that team's list.
        vance.SetTeamType(_teamType);

        if (_teamType == eTeamType.My)
            MNBattle.instance._myList.Add(tr.GetComponent<CharCharacter>());
        else
            MNBattle.instance._enemyList.Add(tr.GetComponent<CharCharacter>());

        // OnSummon runs before hp is overwritten. hp becomes the tower's hp times SkPer1,
        // truncated (2000 × 0.5 = 1000), and _beforeHp is matched so the summon starts at full
        // health.
        vance.OnSummon(_heroCard.IptTime);
        vance._myStats.hp = (int)((float)_myStats.hp * _heroCard.SkPer1);
        vance._beforeHp = vance._myStats.hp;
        vance._myStats.lv = _myStats.lv;

        MNRes.instance.ShowSimpleAlert(MNSpecData.instance.GetText(390), 600f);

        // Looping, but Spine raises Complete at the end of each loop, so HeroEndSpine still
        // switches to Idle after one pass.
        _heroAni.state.SetAnimation(0, eState.Attack.ToString(), true);
        // Each summon gets a distinct _rNo; with _rNo 3, the second summon gets 3 + 2 × 50 = 103.
        vance._rNo = _rNo + _zeoliteSummonCnt * 50;
		
		return true;
	}

    public override void Start()
    {
        base.Start();
		_stop = false;
        _heroAni.state.Complete += HeroEndSpine;
    }
    private void HeroEndSpine(Spine.TrackEntry trackEntry)
    {
        if (trackEntry.Animation.Name == eState.Attack.ToString())
        {
            _heroAni.state.SetAnimation(0, eState.Idle.ToString(), true);
        }
    }

    public override void SetAttack()
    {
        _goFxAttack.SetActive(true);
        DG.Tweening.DOTween.Sequence().InsertCallback(1.6f, () =>
        {
            // Skipped once the battle has ended; the null check covers an effect object that is
            // gone.
            if (MNUserData.instance._battleEnd)
                return;

            if (_goFxAttack != null)
                _goFxAttack.SetActive(false);
        });

        var bomData = new CCData();
        bomData._type = eCCType.Slow;
        // SkPer values are percentages: SkPer1 30 gives a 0.3 slow. Both effects last IptTime.
        bomData._value = (_myStats.SkPer1 * 0.01f);
        bomData._time = _myStats.IptTime;
		var bomData2 = new CCData();
        bomData2._type = eCCType.SlowAttack;
        bomData2._value = (_myStats.SkPer2 * 0.01f);
        bomData2._time = _myStats.IptTime;

        base.Attack(null, 0, "FX_DarkPortal_Damage", new CCData[] { bomData, bomData2 }, 0f);

        // There is no fire track here, so the attack pacing starts right after the damage call.
        DelayAfter();
        MGSound.instance.playEff("tws_sfx_undead_tower_attack");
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
