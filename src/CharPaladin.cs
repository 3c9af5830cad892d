/*
 * A paladin that raises the defence and reflect multipliers of itself and of allied units near it,
 * and at three stars circles hammer objects around itself. Init sets its own multipliers, shows
 * the bless effect for its star and enables buff. After that, each UpdateFSM tick runs
 * OnSkillBless then OffSkillBless, which overwrite stats for allies entering range and reset them
 * for allies leaving it. Death resets the allies still held. RotateHammer starts looping hammer
 * paths, and PopHammer counts hammers down. When the count runs out it waits SkPer4 seconds before
 * ActiveHammer shows them again.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

public class CharPaladin : CharCharacter
{
    /// <summary>
    /// Enables the per-tick bless updates. It is true from Init until Death.
    /// </summary>
    private bool buff = false;
    /// <summary>
    /// Allies whose multipliers this paladin has overwritten. Entries normally carry a pooled
    /// _goBless effect that must go back to the pool when they are released.
    /// </summary>
    private List<CharCharacter> _blessCharList = new List<CharCharacter>();
    /// <summary>
    /// Waypoints for the hammer path. Indices 0 and 2 are replaced by RotateHammer, and the last
    /// one is each hammer's start point.
    /// </summary>
    public Transform[] _tsHammerList;

    /// <summary>
    /// Matched by index with _sg. UpdateFSM indexes _tsHammer by _sg's length, so _tsHammer must be
    /// at least as long.
    /// </summary>
    public Transform[] _tsHammer;
    public SortingGroup[] _sg;
    /// <summary>
    /// Reflect fraction: the percentage bonus times 0.01.
    /// </summary>
    public float _reflectValue;

    public int hammerCnt = 0;

    public GameObject[] _myBlessFx;

    public void PopHammer()
    {
        hammerCnt--;
        // The bar check keeps a second respawn from being scheduled while one is pending. The bar
        // is created in Init only at three stars or more.
        if (hammerCnt <= 0 && !_coolTimeBar.IsActive())
        {
            _coolTimeBar.StartCoolTime(_myStats.SkPer4, true, null);

            DOTween.Sequence().InsertCallback(_myStats.SkPer4,
              () =>
              {
                  // Skips the respawn if the paladin died during the wait.
                  if (_myState != eState.Death)
                      ActiveHammer();
              });
        }
    }

    void FxBlessActiveOff()
    {
        for (int i = 0; i < _myBlessFx.Length; i++)
        {
            _myBlessFx[i].SetActive(false);
        }
    }
    void FxBlessActive(int star)
    {
        for (int i = 0; i < _myBlessFx.Length; i++)
        {
            // Shows only the effect at index star-1, for example index 1 at two stars. Any star
            // beyond the array shows none.
            _myBlessFx[i].SetActive(i == star - 1);
        }
    }

    void ActiveHammer()
    {
        GameObject go = MNObjectPool.Instance.PopFromPool($"FX_Skill_Start");
        go.transform.SetParent(_transform);
        go.transform.localScale = new Vector3(1f, 1f, 1f);
        go.transform.localPosition = _centerPos.localPosition;

        hammerCnt = 3;

        for (int i = 0; i < _tsHammer.Length; i++)
        {
            _tsHammer[i].gameObject.SetActive(true);
            // Restores the fixed tilt that RotateHammer also uses.
            _tsHammer[i].transform.rotation = Quaternion.Euler(-19.603f, 0, 0);
        }
    }
    void RotateHammer()
    {
        // Below three stars no hammers are shown or animated.
        if (_myStats.star < 3) return;

        hammerCnt = 3;

        float duration = _myStats.SkPer3;
        Vector3[] posList = new Vector3[_tsHammerList.Length];

        // With SkPer2 = 2, point 0 becomes (2,0,0) and point 2 becomes (-2,0,0). The other points
        // keep their scene positions.
        for (int p = 0; p < posList.Length; p++)
        {
            if (p == 0)
                posList[p] = new Vector3(_myStats.SkPer2, 0, 0);
            else if (p == 2)
                posList[p] = new Vector3(-_myStats.SkPer2, 0, 0);
            else
                posList[p] = _tsHammerList[p].localPosition;
        }

        for (int i = 0; i < _tsHammer.Length; i++)
        {
            _tsHammer[i].gameObject.SetActive(false);
        }

        // One hammer per star, staggered evenly. With SkPer3 = 3 at three stars they appear at 1,
        // 2 and 3 seconds.
        for (int i = 0; i < _myStats.star; i++)
        {
            // A per-iteration copy, so each delayed callback captures its own index rather than
            // the shared loop variable.
            int idx = i;

            DOTween.Sequence().InsertCallback((idx + 1) * (duration / _myStats.star),
            () =>
            {
                print(idx * (duration / _myStats.star));
                _tsHammer[idx].gameObject.SetActive(true);
                _tsHammer[idx].transform.rotation = Quaternion.Euler(-19.603f, 0, 0);
                _tsHammer[idx].transform.localPosition = posList[_tsHammerList.Length - 1];

                // The transform is used as the tween id, so this kills any earlier path tween on
                // that hammer before the new infinite loop starts.
                DOTween.Kill(_tsHammer[idx]);
                _tsHammer[idx].DOLocalPath(posList, duration, PathType.CatmullRom, PathMode.TopDown2D, 5).SetId(_tsHammer[idx]).SetEase(Ease.Linear).SetLoops(-1);
            });
        }
    }

    public override void Init()
    {
        base.Init();


        FxBlessActiveOff();

        if (_myStats.star >= 3) CreateCoolTimeBar();

        // For example, Mg2AyV 10 + LvAy1V 2 * UserAbilLv1 5 = 20 gives 0.2.
        if (_myStats.star >= 2)
            _reflectValue = (_myStats.Mg2AyV + _myStats.LvAy1V * _myStats.UserAbilLv1) * 0.01f;
        else
            _reflectValue = 0f;

        RotateHammer();

        buff = true;
        _blessCharList.Clear();
        // For example, SkPer1 10 at three stars gives 1.3. CalculateFixDamage in CharReaper
        // divides incoming damage by this value.
        _myStatsPer._defencePer = 1.0f + _myStats.SkPer1 * 0.01f * _myStats.star;
        _myStatsPer._reflectPer = _reflectValue;

        FxBlessActive(_myStats.star);
    }

    public override int Attack(CCData ccData = null,
                           int addDamage = 0,
                           string hitEffectName = "",
                           CCData[] ccDataList = null,
                           float addAttackRange = 0)
    {
        Transform tsHitEffecet = MNObjectPool.Instance.PopFromPool("FX_Paladin_damage").transform;

        tsHitEffecet.localScale = new Vector2(1f, 1f);
        // Places the hit effect 3 units ahead in the facing direction given by _direction.
        tsHitEffecet.position = new Vector2(_transform.position.x + _direction * 3f, _transform.position.y);

        StartCoroutine(Util.NewEarthQuake(0.2f, 0f, 0.5f));
        MGSound.instance.playEff("tws_sfx_human_paladin_attack", 1.0f);
        return base.Attack(ccData, addDamage, hitEffectName);
    }

    /*버프*/
    public void OnSkillBless()
    {
        // Itself, non-units, any unit already showing a bless effect and other paladins (which
        // keep their own bless) are skipped. This keeps each ally in _blessCharList once and stops
        // two paladins stacking. Values are set, not multiplied.
        List<CharCharacter> targets = null;

        if (_teamType == eTeamType.My) targets = MNBattle.instance._myList;
        else if (_teamType == eTeamType.Enemy) targets = MNBattle.instance._enemyList;

        for (int i = 0; i < targets.Count; ++i)
        {
            // Skips itself, non-units, allies already showing a bless effect and other paladins,
            // so no ally is added twice and two paladins never stack.
            if (targets[i] == this) continue;
            if (targets[i]._myStats.type != eUnitType.Unit) continue;
            if (targets[i]._goBless != null && targets[i]._goBless.activeSelf) continue;
            if (targets[i] is CharPaladin) continue;

            // The ally filter uses IptTgt here, unlike the targetPos used by the other classes.
            if (!HitTest(targets[i], _myStats.IptZone, true)) continue;

            if (targets[i]._myStats.summonPos == eSummonPos.Ground ||
                (targets[i]._myStats.summonPos == eSummonPos.Flying && (_myStats.IptTgt == eSummonPos.All || _myStats.IptTgt == eSummonPos.Flying)))
            {
                _blessCharList.Add(targets[i]);
                targets[i]._myStatsPer._defencePer = 1.0f + _myStats.SkPer1 * 0.01f * _myStats.star;
                targets[i]._myStatsPer._reflectPer = _reflectValue;

                OnBlessEffect(targets[i]);
            }
        }
    }

    void OnBlessEffect(CharCharacter target)
    {
        // Each blessed ally gets its own pooled effect instance.
        target._goBless = MNObjectPool.Instance.PopFromPool("FX_Paladin_skill2");
        target._goBless.transform.SetParent(target._transform);
        target._goBless.transform.localScale = new Vector3(target._centerPos.localScale.x, target._centerPos.localScale.x, target._centerPos.localScale.x);
        target._goBless.transform.localPosition = new Vector3(0, 0, 0);
        // SetParent keeps the world transform by default, so the effect keeps the root-origin
        // position and scale set above while following _centerPos afterwards.
        target._goBless.transform.SetParent(target._centerPos);
    }

    void OffSkillBless()
    {
        for (int i = 0; i < _blessCharList.Count; ++i)
        {
            // Releases only allies that left range and still hold an effect, resetting them to the
            // neutral values 1.0 and 0.
            if (!HitTest(_blessCharList[i], _myStats.IptZone, true) && _blessCharList[i]._goBless != null)
            {
                MNObjectPool.Instance.PushToPool("FX_Paladin_skill2", _blessCharList[i]._goBless);

                _blessCharList[i]._goBless = null;

                _blessCharList[i]._myStatsPer._defencePer = 1.0f;
                _blessCharList[i]._myStatsPer._reflectPer = 0;
                _blessCharList.RemoveAt(i);
                // Steps back so the element that shifted into slot i is not skipped.
                i--;
            }
        }
    }


    public override void Death()
    {
        FxBlessActiveOff();
        for (int i = 0; i < _tsHammer.Length; i++)
        {
            _tsHammer[i].gameObject.SetActive(false);
        }

        buff = false;
        // Entries whose effect is already gone are left in the list untouched.
        for (int i = 0; i < _blessCharList.Count; ++i)
        {
            if (_blessCharList[i]._goBless != null)
            {
                MNObjectPool.Instance.PushToPool("FX_Paladin_skill2", _blessCharList[i]._goBless);

                _blessCharList[i]._goBless = null;
                _blessCharList[i]._myStatsPer._defencePer = 1.0f;
                _blessCharList[i]._myStatsPer._reflectPer = 0;
                _blessCharList.RemoveAt(i);
                i--;
            }
        }

        base.Death();
    }

    public override void UpdateFSM()
    {
        if (buff)
        {
            OnSkillBless();
            OffSkillBless();
        }

        // Hammers higher than local y 1.5 on their path go to the UnderParticle layer, and the
        // rest to Particle.
        for (int i = 0; i < _sg.Length; i++)
        {
            if (_tsHammer[i].localPosition.y > 1.5f)
            {
                _sg[i].sortingLayerName = "UnderParticle";
            }
            else
            {
                _sg[i].sortingLayerName = "Particle";
            }
        }
    }
}
