/*
 * A summoned object with limited time: it loses a share of its starting health every second, and
 * calls up skeletons at a level-based interval until it dies. OnSummon must be called first. It
 * sets the interval, the lifetime, a 0.75 s protected spawn phase and the team's extra summon
 * range, which Death later resets to zero. UpdateFSM advances the timers, applies the health drain
 * through UpdateTimeDamageHit and calls SummonSkeleton when the interval is reached. In PVP, only
 * the master starts summons on its own and forwards them over Photon; other clients act only when
 * called with photonEvent set.
 */
using System;
using UnityEngine;
using DG.Tweening;

public class CharVayneZeolite : CharCharacter
{
	public CharVayneZeolite()
	{
		_summonTime = 2f;
	}

	public void SummonSkeleton(bool photonEvent = false)
	{
		if (MNUserData.instance._eArenaMode == eArenaMode.PVP)
		{
			// Non-master clients ignore their own timer, so in PVP skeletons come only from the
			// master's messages.
			if (MNPhoton.instance.IsMaster() == false &&
			    photonEvent == false)
			{
				return;
			}

			if (MNPhoton.instance.IsMaster())
			{
				
				// The team is sent mirrored, because each client sees the two sides swapped.
				if (_teamTypeTemp == eTeamType.My)
				{
					MNPhoton.instance.Send_VayneSkelSummon(_rNo, eTeamType.Enemy);
				}
				else if (_teamTypeTemp == eTeamType.Enemy)
				{
					MNPhoton.instance.Send_VayneSkelSummon(_rNo, eTeamType.My);
				}
			}
		}

		_summonCnt++;
		var seqVayne = DOTween.Sequence();
		for(var i = 0; i < _fireEffect.Length; i++)
		{
			var idx = i;
			// Fire effects launch 0.3 s apart, e.g. the third one starts at 0.6 s. Each flies from
			// (0, 2.5) to its end point over a random 0.3–0.5 s.
			seqVayne.InsertCallback(idx * 0.3f, delegate
			{
				if (MNUserData.instance._battleEnd)
					return;

				var path = new Vector3[]
				{
					new Vector3(0, 2.5f),
					_fireEndPos[idx].localPosition
				};
				
				_fireEffect[idx].gameObject.SetActive(true);
				_fireEffect[idx].DOLocalPath(path, UnityEngine.Random.Range(0.3f, 0.5f), PathType.CatmullRom, PathMode.TopDown2D, 1)
					.SetId(this).SetEase(Ease.InSine).OnComplete(() =>
					{
						_summonEffect.SetActive(false);
						_summonEffect.SetActive(true);
						var summonSequence = DOTween.Sequence();
						summonSequence.InsertCallback(1.0f, () =>
						{
							_summonEffect.SetActive(false);
						});

						MGSound.instance.playEff("tws_sfx_undead_necro_attack_02");

						var go = MNObjectPool.Instance.PopFromPool("NecromancerSkeleton");
						var trans = go.transform;
						var summon = trans.GetComponent<CharNecromancerSkeleton>();
						summon._startEffect = true;
						summon._spineMesh.sortingLayerName = "Unit";
						// Units lower on the screen draw on top, e.g. y -1.23 gives sorting order
						// 123.
						summon._spineMesh.sortingOrder = (int)(Mathf.Abs(_fireEndPos[idx].position.y) * 100);
						summon.transform.position = _fireEndPos[idx].position;
						summon._myStats.lv = _myStats.lv;
						summon._myStats.star = 1;
						summon.SetTeamType(_teamType);
						summon._eCard = eCard.Vayne;
						summon._myStats.eCard = eCard.Vayne;
						summon.Init();
						// The id is made from the zeolite's _rNo, the effect index and the summon
						// count, e.g. _rNo 1050, idx 0 and _summonCnt 1 give 1061.
						summon._rNo = _rNo + (idx + 1) + _summonCnt * 10;
						
						// The effect is put back at the origin and hidden, so it can fly again on
						// the next summon.
						_fireEffect[idx].localPosition = new Vector3(0f, 0f, 0f);
						_fireEffect[idx].gameObject.SetActive(false);
					});
			});
		}
	}

	public void OnSummon(float lifeTime)
	{
		_summonCnt = 0;
		if (_teamType == eTeamType.Enemy)
		{
			_tsEffectRoot.localScale = new Vector3(-1, 1f, 1f);
		}
		else if (_teamType == eTeamType.My)
		{
			_tsEffectRoot.localScale = new Vector3(1, 1f, 1f);
		}
		for(var i = 0; i < _fireEffect.Length; i++)
		{
			_fireEffect[i].localPosition = new Vector3(0f, 0f, 0f);
			_fireEffect[i].gameObject.SetActive(false);
		}

		_vayneData = MNSpecData.instance.GetCardData(eCard.Vayne);

		_transform = transform;
		_gameObject = gameObject;

		_summonEffect.SetActive(false);
		//소환 시작~
		_summonTime = _vayneData.SkPer2 - ((_myStats.lv - 1) * _vayneData.SkPer4);
		_skeletonSummonTime = 0;
		_curTime1 = 0;
		_lifeTime = lifeTime;

		_myStats.star = 1;

		// The zeolite is protected until the 0.75 s callback below ends the spawn phase.
		_protected = true;
		
		if (_teamType == eTeamType.My)
		{
			MNBattle.instance._addVayneUnitSummonRange = _vayneData.IptZone;
		}
		if (_teamType == eTeamType.Enemy)
		{
			MNBattle.instance._addEnemyVayneUnitSummonRange = _vayneData.IptZone;
		}

		//effectList 0번 젤리, 1번 피버 2번 기포
		for(var i = 0; i < _goFxList.Length; i++)
		{
			_goFxList[i].SetActive(false);
		}
		
		_goFxList[0].SetActive(true);

		var sequence = DOTween.Sequence();
		sequence.SetId(this);
		sequence.InsertCallback(0.75f, () =>
		{
			_protected = false;

			_goFxList[0].SetActive(false); //젤리
			_goFxList[1].SetActive(true); //피버
		});

		CreateHpBar();

		_die = false;
	}

	public override void UpdateFSM()
	{
		if (_die)
		{
			return;
		}

		_curTime1 += Time.deltaTime;
		_damageTime += Time.deltaTime;
		_skeletonSummonTime += Time.deltaTime;
		UpdateTimeDamageHit();
		
		// The timer is reset before the summon starts, so a wave is counted even if PVP rules skip
		// it on this client.
		if (_summonTime <= _skeletonSummonTime)
		{
			_skeletonSummonTime = 0;
			SummonSkeleton();
		}
	}

	void UpdateTimeDamageHit()
	{
		if (_damageTime >= 1f)
		{
			// Each tick removes _beforeHp / _lifeTime, cut to a whole number, e.g. 500 hp with a
			// 10 s lifetime loses 50 per second. With 95 hp it loses 9, so it lasts 11 ticks.
			var lifeRate = 1f / _lifeTime;
			_myStats.hp -= (int)(_beforeHp * lifeRate);
			UpdateHp();
			_damageTime = 0;
		}

		if (_myStats.hp <= 0)
		{
			Death();
		}
	}

	private void OnDisable()
	{
	}

	public override void Death()
	{
		// _die is set first so UpdateFSM stops draining and summoning during the 1 s before
		// base.Death runs. That delay lets the dissolve effect play.
		_die = true;
		if (_teamType == eTeamType.My)
		{
			MNBattle.instance._addVayneUnitSummonRange = 0;
		}
		if (_teamType == eTeamType.Enemy)
		{
			MNBattle.instance._addEnemyVayneUnitSummonRange = 0;
		}

		_goFxList[1].SetActive(false); //피버
		_goFxList[2].SetActive(true); //소멸

		var sequence = DOTween.Sequence();
		sequence.InsertCallback(1, () =>
		{
			base.Death();
		});
	}
}
