/*
 * Runs a hidden mine that waits for a ground unit of the opposing side to step on it. It then runs
 * a two-second warning fade and explodes. Init arms it with team None and a stopped state, and the
 * real side stays in _teamTypeTemp, which chooses the list to scan. UpdateFSM polls EnemyCheck
 * only while _isReady is set. The first hit starts MineBombProcess, which ends in Death. Death
 * restores the team, runs the obstacle destroy effect, and then Boom strikes the units in range.
 */
using System.Collections.Generic;
using System.Collections;
using DG.Tweening;
using MovementEffects;
using UnityEngine;
using Spine;
using Spine.Unity;

/// <summary>
/// 2017-02-01
/// 
/// Mine 클래스
/// 
/// 
/// </summary>
public class CharMine : CharObstacle
{
    #region inspector

    [SerializeField]
    private GameObject _mineReady;


    [SerializeField]
    private GameObject _mineLight;

    private SpriteRenderer _srMineLight;


    /// <summary>
    /// Set by Init and cleared before the countdown starts, so one trigger starts exactly one
    /// coroutine.
    /// </summary>
    private bool _isReady = false;

    #endregion


    #region implemented Character

    public override void Init()
    {
        // Shows the armed sprite and hides the warning light, undoing what MineBombProcess and
        // Death left behind.
        _mineLight.SetActive(false);
        _mineReady.SetActive(true);

        base.Init();

        // These are set after base.Init so they take effect: the mine stays stopped and teamless,
        // while _teamTypeTemp still decides whom it checks.
        _stop = true;
        _isReady = true;
        _teamType = eTeamType.None;
        _hpBar.ShowHpBar(false);

        if (_myStats.hp <= 0)
        {
            // A mine with zero or negative hp is given 1, with both before-hp fields matching, so
            // it starts alive.
            _myStats.hp = 1;

            _beforeHp = 1;
            _originalBeforeHp = 1;
        }
    }
    
    public override void Start()
    {
        // If the light has no SpriteRenderer, MineBombProcess ends before reaching Death.
        _srMineLight = _mineLight.GetComponent<SpriteRenderer>();
    }

    public override void UpdateFSM()
    {
        if (_isReady == true && EnemyCheck() == true)
        {
            _isReady = false;
            Timing.RunCoroutine(MineBombProcess(2.0f));
        }
    }

    public override bool EnemyCheck()
    {
        List<CharCharacter> myList = null;
        // Units of the side opposite _teamTypeTemp are the candidates; any other team value yields
        // no list and never triggers.
        if (_teamTypeTemp == eTeamType.My)
        {
            myList = MNBattle.instance._enemyList;
        }
        else if (_teamTypeTemp == eTeamType.Enemy)
        {
            myList = MNBattle.instance._myList;
        }

        if (myList == null)
        {
            return false;
        }

        for (int i = 0; i < myList.Count; i++)
        {
            // Only ground units set the mine off.
            if (myList[i]._myStats.summonPos == eSummonPos.Ground)
            {
                if (HitTest(myList[i], 0, true, eTeamType.None) == true)
                {
                    return true;
                }
            }

        }


        return false;
    }

    public override void Death()
    {
        _myStats.hp = 0;
        _mineReady.SetActive(true);
        _mineLight.SetActive(false);

        // The saved team is put back before base.Death runs the destroy effect.
        _teamType = _teamTypeTemp;
        base.Death();

        Boom();
    }
    #endregion

    #region implemented method
    void Boom()
    {
        MGSound.instance.playEff("tws_sfx_magic_meteor_02", 1, false, -1);

        GameObject bombFx = MNObjectPool.Instance.PopFromPool("FX_Fire_Explosion", null);

        if (_centerPos != null)
        {
            bombFx.transform.position = _centerPos.position;
        }
        else
        {
            bombFx.transform.position = transform.position;
        }


        List<CharCharacter> myList = null;

        if (_teamTypeTemp == eTeamType.My)
        {
            myList = MNBattle.instance._enemyList;
        }
        else if (_teamTypeTemp == eTeamType.Enemy)
        {
            myList = MNBattle.instance._myList;
        }


        for (int i = 0; i < myList.Count; i++)
        {
            // Ground units are candidates; flying units are candidates only when targetPos is All
            // or Flying.
            if (myList[i]._myStats.summonPos == eSummonPos.Ground || (myList[i]._myStats.summonPos == eSummonPos.Flying && (_myStats.targetPos == eSummonPos.All || _myStats.targetPos == eSummonPos.Flying)))
            {
                if (HitTest(myList[i], 0, true, eTeamType.None, false, false) == true)
                {
                    myList[i].BeHit(this);
                }
            }

        }
    }

    IEnumerator<float> MineBombProcess(float sec)
    {

        _mineReady.SetActive(false);
        _mineLight.SetActive(true);

        if (null == _srMineLight)
        {
            yield break;
        }

        MGSound.instance.playEff("tws_sfx_ingame_mine", 1, false, -1);

        Color col = new Color(1, 1, 1, 0);

        _srMineLight.color = col;

        float air = 0;
        while (air < sec)
        {
            // The divisor is 0.2 seconds shorter than the fuse. With sec 2, alpha reaches 1 at 1.8
            // seconds and is clamped there for the last 0.2 seconds before Death.
            col.a = air / (sec - 0.2f);
            if (col.a > 1)
            {
                col.a = 1;
            }
            _srMineLight.color = col;

            air += Time.deltaTime;

            yield return Timing.WaitForOneFrame;
        }

        Death();
    }

    #endregion
}
