/*
 * Schedules a character skill's effect, OnCharSkill, after _skillDelay seconds, which is 1 by
 * default. In networked PvP the delay counts from a shared Photon timestamp, so clients trigger
 * together.
 */
using UnityEngine;
using DG.Tweening;

public partial class CharSkill : CharCharacter
{
    public CharSkill()
    {
        _skillDelay = 1f;
    }

    public void SetPhotonTime(double photonTime)
    {
        _photonTime = photonTime;
    }

    public virtual void StartCharSkill()
    {
        // -1 and -9999 mean no network time, so a plain local delay is used.
        if(_photonTime == -1 || _photonTime == -9999)
        {
            DOTween.Sequence().InsertCallback(_skillDelay, OnCharSkill);
        }
        else if(MNUserData.instance != null && MNUserData.instance.InGameType == eInGameType.PvP && MNUserData.instance._eArenaMode != eArenaMode.AI && MNPhoton.instance != null)
        {
            // For example, photonTime 100.0 with delay 1 and current time 100.4 waits 0.6 s; a
            // value of 0 or less fires at once.
            double delay = _photonTime + _skillDelay - MNPhoton.instance.GetTime();

            print(_photonTime + "+" + MNPhoton.instance.GetTime() + "+" + _skillDelay);

            if (delay <= 0)
            {
                OnCharSkill();
            }
            else
            {
                DOTween.Sequence().InsertCallback((float)delay, OnCharSkill);
            }

            
        }
    }

    public virtual void OnCharSkill()
    {
        
    }
}
