/*
 * Spawns pooled projectiles for battle units, flies them toward their targets and resolves their
 * hits. A shooter on team My aims at MNBattle's _enemyList and one on team Enemy at _myList;
 * candidates are filtered by HitTest and by whether the shooter may hit flying units. MultiShot
 * sends one projectile to each of several targets at once, ShootArcher sends a timed burst at the
 * nearest target ahead, and ShootSmartProjectile launches a single projectile with no fixed
 * target. Each projectile is a CharEntity popped from MNObjectPool and filled with the shooter's
 * data. MoveProjectileArrow and MoveProjectileStraight advance it by one frame's Time.deltaTime
 * and push it back to the pool when its Attack lands or it reaches its end target, while
 * AttackArrow applies damage and crowd control.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;

public class MNUnitBehaviour : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so it stays null until this behaviour has awoken, and the last instance to
    /// wake replaces any earlier one.
    /// </summary>
    public static MNUnitBehaviour instance;

    private void Awake()
    {
        MNUnitBehaviour.instance = this;
    }
    
    /// <summary>
    /// The shooter must be on team My or Enemy; for any other team the list stays null and
    /// list.Count throws.
    /// </summary>
    public void MultiShot(CharCharacter charCharacter, int arrowCnt = 1, float arrowDelay = 0.1f, string projectileName = "")
    {
        List<CharCharacter> list = null;
        if (charCharacter._teamType == eTeamType.My)
        {
            list = MNBattle.instance._enemyList;
        }
        else if (charCharacter._teamType == eTeamType.Enemy)
        {
            list = MNBattle.instance._myList;
        }

        // Counts projectiles fired so far. With arrowCnt 3 and five valid targets, only the first
        // three in list order get one each.
        int index = 0;
        for (int i = 0; i < list.Count; ++i)
        {
            if (index >= arrowCnt)
            {
                return;
            }

            // Targets are skipped only when the target is of type Object and the shooter is a
            // Flying unit.
            if (list[i]._myStats.type != eUnitType.Object || charCharacter._myStats.summonPos != eSummonPos.Flying)
            {
                Vector3 transTemp;
                if (null != list[i]._centerPos)
                {
                    transTemp = list[i]._centerPos.position;
                }
                else
                {
                    transTemp = list[i]._transform.position;
                }

                if (charCharacter.HitTest(list[i], 0, false, eTeamType.None, false, false) == true)
                {
                    // Ground targets are always eligible, but Flying targets only when the
                    // shooter's targetPos is All or Flying; targets with any other summonPos are
                    // excluded.
                    if (list[i]._myStats.summonPos == eSummonPos.Ground || 
                        (list[i]._myStats.summonPos == eSummonPos.Flying &&
                         (charCharacter._myStats.targetPos == eSummonPos.All || charCharacter._myStats.targetPos == eSummonPos.Flying)))
                    {
                        if (list[i]._teamType != eTeamType.None)
                        {
                            DOTween.Sequence();
                            GameObject obj = MNObjectPool.Instance.PopFromPool(projectileName);
                            obj.transform.position = charCharacter._attackPos.position;
                            obj.SetActive(true);
                            CharEntity projectile = obj.GetComponent<CharEntity>();
                            Util.CharacterDataToProjectileData(charCharacter, projectile);
                            // In AttackArrow, a count of 1 with _csCharTarget set takes the
                            // single-target branch.
                            projectile._myStats.attackMaxCount = 1;
                            projectile._csCharTarget = list[i];
                            projectile._myStats.attackMaxCount = 1;
                            projectile.SetTeamType(charCharacter._teamType);

                            // Aims at the target's centre point when it has one, otherwise at its
                            // root transform.
                            if (null != list[i]._centerPos)
                            {
                                projectile._endTarget = list[i]._centerPos;
                            }
                            else
                            {
                                projectile._endTarget = list[i]._transform;
                            }
                            projectile._startTarget = charCharacter._attackPos;
                            projectile._curTime = 0f;
                            // The shooter's attack is written after CharacterDataToProjectileData
                            // and before Init.
                            projectile.GetCardData().attack = charCharacter._myStats.attack;
                            projectile.Init();

                            index++;
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Chooses the closest eligible target in front of the shooter, measured along x only, then
    /// fires a burst of arrows at it.
    /// </summary>
    public void ShootArcher(CharCharacter charCharacter, int arrowCnt = 1, float arrowDelay = 0.1f, string projectileName = "", int multishot = 1)
    {
        // Zero or negative counts still fire one arrow.
        int arrowCntTemp = arrowCnt <= 0 ? 1 : arrowCnt;
        List<CharCharacter> targetList = null;
        if (charCharacter._teamType == eTeamType.My)
            targetList = MNBattle.instance._enemyList;
        else if (charCharacter._teamType == eTeamType.Enemy)
            targetList = MNBattle.instance._myList;

        // Targets 1000 or more units away along x can never be chosen.
        float shortestDistance = 1000.0f;
        CharCharacter targetTemp = null;
        for (int i = 0; i < targetList.Count; ++i)
        {
            if (targetList[i]._myStats.type != eUnitType.Object || charCharacter._myStats.summonPos != eSummonPos.Flying)
            {
                
                float TargetPos = targetList[i]._centerPos != null? targetList[i]._centerPos.position.x : targetList[i]._transform.position.x;
                if (charCharacter.HitTest(targetList[i], 0, false, eTeamType.None, false, false) == true)
                {
                    if (targetList[i]._myStats.summonPos == eSummonPos.Ground || 
                        (targetList[i]._myStats.summonPos == eSummonPos.Flying && 
                        (charCharacter._myStats.targetPos == eSummonPos.All || charCharacter._myStats.targetPos == eSummonPos.Flying)))
                    {
                        if (targetList[i]._teamType != eTeamType.None)
                        {
                            // My units face +x and Enemy units face -x, so targets behind the
                            // shooter are skipped. A My shooter at x=2 ignores a target at 1.5 and
                            // picks one at 5, recording a distance of 3.
                            if (charCharacter._teamType == eTeamType.My && TargetPos < charCharacter._transform.position.x)
                                continue;
                            if (charCharacter._teamType == eTeamType.Enemy && TargetPos > charCharacter._transform.position.x)
                                continue;
                            if (shortestDistance > Math.Abs(charCharacter._transform.position.x - TargetPos))
                            {
                                shortestDistance = Math.Abs(charCharacter._transform.position.x - TargetPos);
                                targetTemp = targetList[i];
                            }
                        }
                    }
                }

            }
        }
        // A provoking target replaces the nearest pick even if it failed the range, facing or
        // flying checks above.
        if (charCharacter._provTarget != null)
            targetTemp = charCharacter._provTarget;

        if (targetTemp != null)
        {
            for (int i = 0; i < arrowCntTemp; ++i)
            {
                // Arrows are spaced by arrowDelay; 3 arrows with 0.1 fire at 0, 0.1 and 0.2
                // seconds.
                float time = i * arrowDelay;
                // The callback runs later and reads the shooter's and target's state at that
                // moment, such as where _attackPos is then.
                DOTween.Sequence().InsertCallback(time, () =>
                {
                    GameObject obj = MNObjectPool.Instance.PopFromPool(projectileName);
                    obj.transform.position = charCharacter._attackPos.position;
                    obj.SetActive(true);
                    CharEntity projectile = obj.GetComponent<CharEntity>();
                    Util.CharacterDataToProjectileData(charCharacter, projectile);
                    // GriffinRider projectiles carry over the shooter's target count.
                    if (charCharacter._myStats.eCard == eCard.GriffinRider)
                        projectile._myStats.TgtCnt = charCharacter._myStats.TgtCnt;

                    projectile._csCharTarget = targetTemp;
                    // Unlike MultiShot, the projectile keeps the shooter's own hit limit instead
                    // of 1.
                    projectile._myStats.attackMaxCount = charCharacter._myStats.attackMaxCount;
                    projectile.SetTeamType(charCharacter._teamType);

                    if (targetTemp._centerPos != null)
                    {
                        projectile._endTarget = targetTemp._centerPos;
                    }
                    else
                    {
                        projectile._endTarget = targetTemp._transform;
                    }
                    projectile._startTarget = charCharacter._attackPos;
                    projectile._curTime = 0f;
                    projectile.GetCardData().attack = charCharacter._myStats.attack;
                    projectile.Init();
                });
            }
        }

    }

    /// <summary>
    /// Sets no end target, so the returned projectile is the caller's to aim; null comes back when
    /// the pooled object lacks a CharEntity.
    /// </summary>
    public CharEntity ShootSmartProjectile(CharCharacter shooter, int projectileCount = 1, int targetCount = 1,
        float shotDelay = 0.1f, string projectileName = "")
    {
        var obj = MNObjectPool.Instance.PopFromPool(projectileName);
        obj.transform.position = shooter._attackPos.position;
        obj.SetActive(true);

        var projectile = obj.GetComponent<CharEntity>();
        if (null == projectile)
        {
            Debug.LogError("Projectile has not CharEntity compoent. name :" + projectileName);
            return null;
        }

        projectile.SetTeamType(shooter._teamType);

        Util.CharacterDataToProjectileData(shooter, projectile);
        // Wyvern projectiles carry over the shooter's IptZone and IptTime values.
        if (shooter._myStats.eCard == eCard.Wyvern)
        {
            projectile._myStats.IptZone = shooter._myStats.IptZone;
            projectile._myStats.IptTime = shooter._myStats.IptTime;
        }

        // targetCount overrides whatever TgtCnt the data copy set.
        projectile._myStats.TgtCnt = targetCount;
        projectile._startTarget = shooter._attackPos;
        projectile._curTime = 0f;

        projectile.Init();

        return projectile;
    }

    /// <summary>
    /// Returns how many targets were hit, which is 0 or 1 in the single-target branch and at most
    /// attackMaxCount in the sweep.
    /// </summary>
    public int AttackArrow(CharCharacter charCharacter, CCData ccData = null, string effectName = "")
    {
        int attackCount = 0;
        // A live locked target with a hit limit of exactly 1 is hit alone; otherwise the whole
        // opposing list is swept.
        if ((null != charCharacter._csCharTarget) && (charCharacter._csCharTarget._myState != eState.Death) && charCharacter._myStats.attackMaxCount == 1)
        {
            if (charCharacter.HitTest(charCharacter._csCharTarget, 0, false, eTeamType.None, false, false))
            {
                if ((charCharacter._csCharTarget._myStats.summonPos == eSummonPos.Ground || (charCharacter._csCharTarget._myStats.summonPos == eSummonPos.Flying && (charCharacter._myStats.targetPos == eSummonPos.All || charCharacter._myStats.targetPos == eSummonPos.Flying))))
                {
                    // Crowd control is applied before the damage, and only when both the target's
                    // _ccSkill and ccData exist.
                    if (null != charCharacter._csCharTarget._ccSkill && null != ccData)
                        charCharacter._csCharTarget._ccSkill.AddCC(ccData);
                    charCharacter._csCharTarget.BeHit(charCharacter, null, 0, effectName);
                    attackCount++;
                }
            }
        }
        else
        {
            List<CharCharacter> targetList = null;
            if (charCharacter._teamType == eTeamType.My)
                targetList = MNBattle.instance._enemyList;
            else if (charCharacter._teamType == eTeamType.Enemy)
                targetList = MNBattle.instance._myList;

            // The sweep goes in list order and stops once attackMaxCount targets have been hit.
            for (int i = 0; i < targetList.Count; ++i)
            {
                if (attackCount >= charCharacter._myStats.attackMaxCount)
                    break;
                if (charCharacter.HitTest(targetList[i], 0, false, eTeamType.None, false, false) == true)
                {
                    if (targetList[i]._myStats.summonPos == eSummonPos.Ground ||
                        (targetList[i]._myStats.summonPos == eSummonPos.Flying &&
                        (charCharacter._myStats.targetPos == eSummonPos.All || charCharacter._myStats.targetPos == eSummonPos.Flying)))
                    {
                        if (targetList[i]._teamType != eTeamType.None)
                        {
                            if (null != targetList[i]._ccSkill && null != ccData)
                                targetList[i]._ccSkill.AddCC(ccData);

                            // When BeHit returns true the index steps back one, so the element now
                            // at position i is examined next.
                            if (targetList[i].BeHit(charCharacter, null, 0, effectName))
                                i--;
                            attackCount++;
                        }
                    }
                }
            }

        }
        return attackCount;
    }
    
    /// <summary>
    /// Moves the projectile along an arc from _startTarget to _endTarget by spherically
    /// interpolating around a centre point lowered by gravityValue.
    /// </summary>
    public void MoveProjectileArrow(CharCharacter charCharacter, float gravityValue, float rotateValue, bool destroyObj = true, bool moveAttack = true)
    {
        if (null == charCharacter)
        {
            return;
        }

        // Without both endpoints the projectile is only deactivated and is not pushed back to the
        // pool.
        if (null == charCharacter._endTarget || null == charCharacter._startTarget)
        {
            charCharacter.gameObject.SetActive(false);
            return;
        }
        charCharacter._curTime += Time.deltaTime;
        // Start (0,0) and end (4,0) with gravity 2 give a centre at (2,-2). The halfway point of
        // the slerp is then (2,0.83), the peak of the arc.
        Vector3 vectorCenterPos = (charCharacter._startTarget.position + charCharacter._endTarget.position) / 2;
        vectorCenterPos -= new Vector3(0, gravityValue, 0);

        Vector3 tagetPosVector1 = charCharacter._startTarget.position - vectorCenterPos;
        Vector3 tagetPosVector2 = charCharacter._endTarget.position - vectorCenterPos;
        // The flight lasts distance times GetMoveSpeed seconds, so a larger value flies slower;
        // distance 4 and 0.5 give 2 seconds. Slerp clamps the rate to 1, so the projectile stays
        // at the target afterwards.
        float fRate = charCharacter._curTime / (Vector2.Distance(charCharacter._startTarget.position, charCharacter._endTarget.position) * charCharacter.GetMoveSpeed());

        Vector3 curPos = Vector3.Slerp(tagetPosVector1, tagetPosVector2, fRate) + vectorCenterPos;

        Quaternion rotation;
        // For the first 0.01 seconds the projectile is given a fixed 10 degree tilt.
        if (charCharacter._curTime > 0.01f)
        {
            float modify = Time.timeScale == 0.0f ? 1.0f : Time.timeScale;
            // The tilt is this frame's vertical step scaled by rotateValue and divided by
            // timeScale, with a timeScale of 0 treated as 1 to avoid dividing by zero. Enemy
            // projectiles use the negated angle.
            float angle = -((curPos.y - charCharacter._transform.position.y) * (rotateValue / modify));
            if (charCharacter._teamType != eTeamType.Enemy)
                angle = (curPos.y - charCharacter._transform.position.y) * (rotateValue / modify);
            // Large jumps are damped to three quarters of the computed angle.
            if (Math.Abs(charCharacter._transform.rotation.z - angle) > 20.0f)
                angle *= 0.75f;
            rotation = Quaternion.Euler(0.0f, 0.0f, angle);
        }
        else
            rotation = Quaternion.Euler(0.0f, 0.0f, 10);

        charCharacter._transform.SetPositionAndRotation(curPos, rotation);
        // A hit while in flight returns the projectile to the pool, but only when destroyObj is
        // set.
        if (moveAttack && charCharacter.Attack(null, 0, "", null, 0f) != 0 && destroyObj)
        {
            MNObjectPool.Instance.PushToPool(charCharacter._name, charCharacter.gameObject);
            return;
        }

        // Within 0.5 units of the end target the projectile attacks once more and then goes back
        // to the pool whether or not destroyObj is set.
        float magnitude = Math.Abs(Vector2.Distance(charCharacter._transform.position, charCharacter._endTarget.position));
        if (0.5f > magnitude)
        {
            if (charCharacter.Attack(null, 0, "", null, 0f) != 0 && destroyObj)
            {
                MNObjectPool.Instance.PushToPool(charCharacter._name, charCharacter.gameObject);
                return;
            }
            MNObjectPool.Instance.PushToPool(charCharacter._name, charCharacter.gameObject);
        }
    }

    /// <summary>
    /// Same flow as MoveProjectileArrow, but the path is a straight Lerp with no gravity offset.
    /// </summary>
    public void MoveProjectileStraight(CharCharacter charCharacter, float rotateValue, bool destroyObj = true, bool moveAttack = true)
    {
        if (null == charCharacter)
        {
            return;
        }

        if (null == charCharacter._endTarget || null == charCharacter._startTarget)
        {
            charCharacter.gameObject.SetActive(false);
            return;
        }
        charCharacter._curTime += Time.deltaTime;

        Vector3 tagetPosVector1 = charCharacter._startTarget.position;
        Vector3 tagetPosVector2 = charCharacter._endTarget.position;
        // Duration is distance times GetMoveSpeed seconds; Lerp clamps the rate at 1.
        float fRate = charCharacter._curTime / (Vector2.Distance(tagetPosVector1, tagetPosVector2) * charCharacter.GetMoveSpeed());

        Vector3 curPos = Vector3.Lerp(tagetPosVector1, tagetPosVector2, fRate);

        Quaternion rotation;
        if (charCharacter._curTime > 0.01f)
        {
            float modify = Time.timeScale == 0.0f ? 1.0f : Time.timeScale;
            float angle = -((curPos.y - charCharacter._transform.position.y) * (rotateValue / modify));
            if (charCharacter._teamType != eTeamType.Enemy)
                angle = (curPos.y - charCharacter._transform.position.y) * (rotateValue / modify);
            if (Math.Abs(charCharacter._transform.rotation.z - angle) > 20.0f)
                angle *= 0.75f;
            rotation = Quaternion.Euler(0.0f, 0.0f, angle);
        }
        else
            rotation = Quaternion.Euler(0.0f, 0.0f, 10);

        charCharacter._transform.SetPositionAndRotation(curPos, rotation);
        if (moveAttack && charCharacter.Attack(null, 0, "", null, 0f) != 0 && destroyObj)
        {
            MNObjectPool.Instance.PushToPool(charCharacter._name, charCharacter.gameObject);
            return;
        }
        float magnitude = Math.Abs(Vector2.Distance(charCharacter._transform.position, charCharacter._endTarget.position));
        // On arrival the projectile is pooled only when destroyObj is set; otherwise it stays at
        // the end target.
        if (0.5f > magnitude)
        {
            if (charCharacter.Attack(null, 0, "", null, 0f) != 0 && destroyObj)
            {
                MNObjectPool.Instance.PushToPool(charCharacter._name, charCharacter.gameObject);
                return;
            }
            if (destroyObj)
            {
                MNObjectPool.Instance.PushToPool(charCharacter._name, charCharacter.gameObject);
            }

        }
    }
}
