/*
 * Moves a fireball in a straight line toward _endPos and hits units on the opposing team's list as
 * it goes. On arrival it switches to an explosion. It widens attackRange to the card's IptZone,
 * shakes the screen, and can spawn a DragonEruption if the owning dragon has 3 or more stars. The
 * object returns to the pool 0.6 seconds later. _beHitTargetList is shared between the flight and
 * the explosion, so a unit struck in flight is not struck again by the blast.
 */
using DG.Tweening;
using Spine;
using Spine.Unity;
using System;
using System.Collections.Generic;
using UnityEngine;
public class CharBoneDragonFire : CharCharacter
{
    public CharBoneDragon _charDragon;
    public List<CharCharacter> _beHitTargetList = new List<CharCharacter>();

    public Vector3 _endPos;
    public SkeletonAnimation _spine;

    bool _endCheck = false;
    public override void Init()
    {
        base.Init();
        if (_teamType == eTeamType.Enemy)
        {
            _transform.localScale = new Vector2(Mathf.Abs(_transform.localScale.x) * -1, _transform.localScale.y);
            _spine.transform.rotation = Quaternion.Euler(0, 0, -35);
        }
        else
        {
            _transform.localScale = new Vector2(Mathf.Abs(_transform.localScale.x), _transform.localScale.y);
            _spine.transform.rotation = Quaternion.Euler(0, 0, 35);
        }
        
        _endCheck = false;
        // Clearing here lets a pooled fireball hit the same units again on its next use.
        _beHitTargetList.Clear();
        _spine.state.SetAnimation(0, "Effect_FireBalll",true);
        _spine.transform.localScale = new Vector2(1, 1);
    }
    public override void MoveProjectile()
    {
        if (_endCheck == true)
            return;
        _curTime += Time.deltaTime;
        // The start is re-read from _startTarget every frame, so if that transform moves, the
        // whole line shifts with it.
        Vector3 startPos = _startTarget.position;
        // f is time divided by distance × GetMoveSpeed. A 5-unit path at 0.2 finishes after one
        // second, and Lerp clamps f at 1.
        var f = _curTime / (Vector2.Distance(_startTarget.position, _endPos) * GetMoveSpeed());
        var pos = Vector3.Lerp(startPos, _endPos, f);
        _transform.position = pos;

        if (0.5f > System.Math.Abs(Vector2.Distance(_transform.position, _endPos)))
        {
            _endCheck = true;
            DOTween.Sequence().InsertCallback(0.6f, () =>
            {
                MNObjectPool.Instance.PushToPool(_name, gameObject);
            });
            _spine.transform.rotation = Quaternion.Euler(0, 0, 0);
            _spine.state.SetAnimation(0, "Effect_Boom", false);
            _spine.transform.localScale = new Vector2(1.6f, 1.6f);
            // Set before the hit loop below, so the same frame's HitTest already uses the
            // explosion zone. In flight it is 1.
            _myStats.attackRange = MNSpecData.instance.GetCardData(eCard.BoneDragon).IptZone;
            StartCoroutine(Util.NewEarthQuake(0.2f, 0.0f, 0.5f));
            if(_charDragon._myStats.star >= 3)
            {
                GameObject g = MNObjectPool.Instance.PopFromPool("DragonEruption");
                Transform t = g.transform;
                CharDragonEruption r = g.GetComponent<CharDragonEruption>();
                t.localScale = new Vector3(1, 1, 1);
                t.position = _transform.position;
                t.localPosition = new Vector2(t.localPosition.x, t.localPosition.y - 0.75f);
                r.SetTeamType(_teamTypeTemp);
                r.Init();
                // Example: dragon attack 300 with (Mg3AyV + LvAy2V × UserAbilLv2) = 40 gives
                // (int)(300 × 0.4) = 120.
                r._myStats.attack = (int)(_charDragon._myStats.attack * ((_charDragon._myStats.Mg3AyV + _charDragon._myStats.LvAy2V * _charDragon._myStats.UserAbilLv2) * 0.01f));
            }
        }
        else
            _myStats.attackRange = 1;

        eTeamType enemyTeamType = eTeamType.Enemy;
        List<CharCharacter> charList = null;
        // enemyTeamType is passed to HitTest as the side being tested. It is My when the fireball
        // belongs to the enemy.
        if (_teamType == eTeamType.My)
            charList = MNBattle.instance._enemyList;
        else if (_teamType == eTeamType.Enemy)
        {
            enemyTeamType = eTeamType.My;
            charList = MNBattle.instance._myList;
        }
            
        for (int i = 0; i < charList.Count; ++i)
        {
            // Each unit is hit at most once per fireball; in flight the loop stops after the first
            // new hit, whether or not it killed the unit. On arrival every unit in range is hit.
            if (!_beHitTargetList.Contains(charList[i]))
            {
                if (true == HitTest(charList[i], 0, false, enemyTeamType))
                {
                    if(charList[i]._myStats.summonPos == eSummonPos.Ground || (charList[i]._myStats.summonPos == eSummonPos.Flying && (this._myStats.targetPos == eSummonPos.All || this._myStats.targetPos == eSummonPos.Flying)))
                    {
                        _beHitTargetList.Add(charList[i]);
                        if (true == charList[i].BeHit(this))
                        {
                            if (!_endCheck)
                                return;
                            // A true BeHit is treated as the unit dying and leaving charList, so
                            // i-- revisits the index that the next unit moved into.
                            i--;
                        }
                        else if (!_endCheck)
                        {
                            break;
                        }
                    }
                    
                }
            }
        }
    }
}
