/*
 * A summoned unit that loses health steadily over its lifetime and repeatedly fires projectiles,
 * each of which spawns a pooled skeleton where it lands. While it lives, it also widens its team's
 * unit summon range. OnSummon resets all timers and effects and must run before UpdateFSM starts
 * ticking. UpdateFSM advances the timers, applies the health drain and calls SummonSkeleton each
 * time the summon interval passes. Death clears the range bonus, switches to the death effect and
 * runs the base death one second later, while the _die flag stops further ticks.
 */
using UnityEngine;
using Spine.Unity;
using DG.Tweening;

// 바인 조에
public class CharVayneZeolite : CharCharacter
{
    public GameObject[] _goFxList;

    public float _lifeTime;

    public float _curTime1;

    public float _damageTime;

    public CardBasic _vayneData;

    bool _die = false;

    /// <summary>
    /// Seconds between skeleton waves; OnSummon replaces this default with a value based on level.
    /// </summary>
    float _summonTime = 2;
    float _skeletonSummonTime = 0;

    public GameObject _summonEffect;

    public Transform[] _fireEffect;
    public Transform[] _fireEndPos;

    public Transform _tsEffectRoot;

    /// <summary>
    /// Counts the waves since OnSummon and feeds into each skeleton's _rNo, so later waves get
    /// different numbers.
    /// </summary>
    public int _summonCnt = 0;

    public void SummonSkeleton(bool photonEvent = false)
    {
        _summonCnt++;

        Sequence s = DOTween.Sequence();
        for (int i = 0; i < _fireEffect.Length; i++)
        {
            // Copying the index gives each closure its own slot; the launches are staggered 0.3
            // seconds apart, so three effects fire at 0, 0.3 and 0.6 seconds.
            int idx = i;
            s.InsertCallback(idx * 0.3f, () =>
            {
                if (MNUserData.instance._battleEnd) // 전장 끄면 지속 스킬 버그가 생겨서 추가함.
                {
                    return;
                }

                _fireEffect[idx].gameObject.SetActive(true);
                // The curved path runs from 2.5 units above the local origin to the matching end
                // point's local position.
                Vector3[] vPath = new Vector3[]
                 {
                new Vector3(0, 2.5f),
                _fireEndPos[idx].localPosition
                 };

                _fireEffect[idx].DOLocalPath(vPath, Random.Range(0.3f, 0.5f), PathType.CatmullRom, PathMode.TopDown2D, 1)
                    .SetEase(Ease.InSine)
                    .SetId(this)
                    .OnComplete(() =>
                    {
                        // Turning the effect off and then on restarts it even if it is still
                        // playing from an earlier projectile.
                        _summonEffect.SetActive(false);
                        _summonEffect.SetActive(true);

                        DOTween.Sequence().InsertCallback(1f, () =>
                        {
                            _summonEffect.SetActive(false);
                        });

                        MGSound.instance.playEff("tws_sfx_undead_necro_attack_02", 1);

                        CharNecromancerSkeleton summonSkeleton = MNObjectPool.Instance.PopFromPool("NecromancerSkeleton").transform
                            .GetComponent<CharNecromancerSkeleton>();

                        //플라잉 스폰
                        summonSkeleton._startEffect = true;

                        summonSkeleton._spineMesh.sortingLayerName = "Unit";
                        // Draw order comes from world height, so y = -2.35 gives an order of 235.
                        summonSkeleton._spineMesh.sortingOrder = (int)(Mathf.Abs(_fireEndPos[idx].position.y) * 100f);

                        summonSkeleton.transform.position = _fireEndPos[idx].position;

                        summonSkeleton._myStats.lv = _myStats.lv;
                        summonSkeleton._myStats.star = 1; // 별은 스폰증가와 관련도가 없으므로 그냥 1로 함.

                        summonSkeleton.SetTeamType(_teamType);
                        summonSkeleton._eCard = eCard.Vayne;
                        summonSkeleton._myStats.eCard = eCard.Vayne;

                        summonSkeleton.Init();
                        // For example, _rNo 100, idx 1 and wave 2 give 100 + 2 + 20 = 122.
                        summonSkeleton._rNo = _rNo + (idx + 1) + (_summonCnt * 10);

                        // Resets the projectile so the next wave can launch it from the origin
                        // again.
                        _fireEffect[idx].localPosition = new Vector3(0, 0, 0);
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
            _tsEffectRoot.localScale = new Vector3(-1, 1, 1);
        }
        else if (_teamType == eTeamType.My)
        {
            _tsEffectRoot.localScale = new Vector3(1, 1, 1);
        }

        for (int i = 0; i < _fireEffect.Length; i++)
        {
            _fireEffect[i].localPosition = new Vector3(0, 0, 0);
            _fireEffect[i].gameObject.SetActive(false);
        }


        _vayneData = MNSpecData.instance.GetCardData(eCard.Vayne);
        _transform = transform;
        _gameObject = gameObject;

        _summonEffect.SetActive(false);

        // For example, SkPer2 = 5, SkPer4 = 0.5 and level 3 give 5 - 2 × 0.5 = 4 seconds between
        // waves.
        _summonTime = _vayneData.SkPer2 - ((_myStats.lv - 1) * _vayneData.SkPer4);
        _skeletonSummonTime = 0;

        _curTime1 = 0;

        _lifeTime = lifeTime;

        _myStats.star = 1;

        // The unit stays protected for the first 0.75 seconds, until the sequence below lifts it
        // and switches from the spawn effect to the idle effect.
        _protected = true;

        if (_teamType == eTeamType.My)
            MNBattle.instance._addVayneUnitSummonRange = _vayneData.IptZone;

        else if (_teamType == eTeamType.Enemy)
            MNBattle.instance._addEnemyVayneUnitSummonRange = _vayneData.IptZone;

        for (int i = 0; i < _goFxList.Length; i++)
        {
            _goFxList[i].SetActive(false);
        }

        // Indices 0 to 2 are used here and in Death, so _goFxList needs at least three entries.
        _goFxList[0].SetActive(true);

        Sequence seq = DOTween.Sequence();
        seq.SetId(this);

        seq.InsertCallback(0.75f, () =>
        {
            _protected = false;
            _goFxList[0].SetActive(false);
            _goFxList[1].SetActive(true);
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

        // The timer is reset to zero rather than reduced, so any overshoot past the interval is
        // dropped.
        if (_summonTime <= _skeletonSummonTime)
        {
            _skeletonSummonTime = 0;

            SummonSkeleton();

        }
    }

    void UpdateTimeDamageHit()
    {


        if (_damageTime >= 1)
        {
            // Each full second removes 1/_lifeTime of _beforeHp, rounded down. For example, a life
            // time of 10 with 1000 HP removes 100 per tick, so the unit dies after about ten
            // ticks.
            float per = 1f / _lifeTime;

            _myStats.hp -= (int)(_beforeHp * per);

            UpdateHp();
            _damageTime = 0;
        }

        // This check runs every frame, not only on drain ticks.
        if (_myStats.hp <= 0)
        {
            Death();


        }
    }

    void OnDisable()
    {
    }

    public override void Death()
    {
        // Setting _die first stops UpdateFSM, so Death cannot be triggered again while the delay
        // runs.
        _die = true;

        if (_teamType == eTeamType.My)
            MNBattle.instance._addVayneUnitSummonRange = 0;

        else if (_teamType == eTeamType.Enemy)
            MNBattle.instance._addEnemyVayneUnitSummonRange = 0;

        _goFxList[1].SetActive(false);
        _goFxList[2].SetActive(true);

        Sequence seq = DOTween.Sequence();
        // The base death runs after one second, which leaves time for the death effect to play.
        seq.InsertCallback(1f, () =>
        {
            base.Death();
        });
    }
}
