/*
 * A pooled area effect that, once Init starts it, hits units of the opposing team about once per
 * second until its lifetime stat runs out. When that happens it shrinks and returns itself to the
 * object pool. OnEnable and OnDisable keep the tick off and the particle hidden until Init runs.
 * UpdateFSM drives AttackDamage on each tick and PushObj2 at expiry.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class CharDragonEruption : CharCharacter
{
    public GameObject _goParticle;
    bool _updateEruption;
    float _eruptionCurTime;
    float _totalTime;
    public Transform _fxRoot;

    public void AttackDamage()
    {
        // 피아식별
        eTeamType teamType = eTeamType.Enemy;
        List<CharCharacter> charList = null;
        if (_teamType == eTeamType.My)
        {
            charList = MNBattle.instance._enemyList;
        }
        else if (_teamType == eTeamType.Enemy)
        {
            charList = MNBattle.instance._myList;
            teamType = eTeamType.My;
        }

        int CurTgtCnt = 0;

        // 공중날기 or 땅  && 지상 or 공중
        for (int i = 0; i < charList.Count; i++)
        {
            // 들어갈 수 있는 카운트가 Max일 경우
            if (CurTgtCnt >= this._myStats.TgtCnt)
            {
                break;
            }

            // Ground units always qualify. Flying units qualify only when IptTgt is All or Flying.
            if (charList[i]._myStats.summonPos == eSummonPos.Ground
                || (charList[i]._myStats.summonPos == eSummonPos.Flying
                && (_myStats.IptTgt == eSummonPos.All
                || _myStats.IptTgt == eSummonPos.Flying)))
            {

                // 타격 범위에 포함되는지
                if (HitTest(charList[i], _myStats.IptZone, true, teamType))
                {
                    // A true result from BeHit steps i back so the same index is read again. The
                    // target still counts toward TgtCnt.
                    if (charList[i].BeHit(this))
                        --i;

                    CurTgtCnt++;
                }
            }
        }

    }

    public void SetSize(float size)
    {
        _myStats.IptZone = size;
    }

    public override void UpdateFSM()
    {
        if (_updateEruption == false)
            return;

        _eruptionCurTime += Time.deltaTime;
        _totalTime += Time.deltaTime;

        if (_eruptionCurTime >= 1.0f)
        {
            // 범위 공격
            AttackDamage();
            // Resetting to zero drops any overshoot, so a tick at 1.02 s restarts the count at 0.
            _eruptionCurTime = 0.0f;
        }

        // 소멸
        if (_totalTime >= _myStats.IptTime)
        {
            _updateEruption = false;
            PushObj2();
        }
    }

    public override void Init()
    {
        _transform.localScale = new Vector3(1, 1, 1);

        base.Init();

        _eruptionCurTime = 0.0f;
        _totalTime = 0.0f;

        _goParticle.SetActive(true);

        _updateEruption = true;

        // The authored X scale is kept, X snaps to 0.14, then it tweens back over 0.1 s.
        float temp = _fxRoot.localScale.x;
        _fxRoot.localScale = new Vector3(0.14f, _fxRoot.localScale.y, _fxRoot.localScale.z);

        _fxRoot.transform.DOScaleX(temp, 0.1f);
    }

    public override void OnEnable()
    {
        base.OnEnable();
        _transform.localScale = new Vector3(1, 1, 1);
        
        _updateEruption = false;
        _goParticle.SetActive(false);
    }

    void OnDisable()
    {
        _updateEruption = false;
        _goParticle.SetActive(false);
    }

    public void PushObj2()
    {
        _updateEruption = false;

        // Scale is reset to 1 only after the shrink finishes, so the object leaves the pool at
        // full size.
        _transform.DOScale(new Vector3(0.2f, 0.2f, 0.2f), 0.13f).OnComplete(() => 
        {
            _transform.localScale = new Vector3(1, 1, 1);
            _goParticle.SetActive(false);

            MNObjectPool.Instance.PushToPool(_name, _gameObject);
        });
    }
}
