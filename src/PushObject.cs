/*
 * Returns a pooled object to MNObjectPool under _name, _destroyDelay seconds after it is enabled,
 * and replays its Spine "animation" from the start each time. SetDestroyDelay restarts that
 * countdown with a new delay.
 */
using UnityEngine;
using Spine.Unity;

public class PushObject : MonoBehaviour
{
    public float _destroyDelay;
    public string _name;
    public SkeletonAnimation _myAnimation;

    /// <summary>
    /// Falls back to a child named Spine_Death when no animation is assigned.
    /// </summary>
    void Awake() {
        if(_myAnimation == null)
        {
            Transform vDeath = transform.Find("Spine_Death");

            if (vDeath != null)
                _myAnimation = vDeath.GetComponent<SkeletonAnimation>();
        }
    }

    void OnEnable(){

        if(_myAnimation != null && _myAnimation.state != null)
        {
            _myAnimation.state.SetAnimation(0, "animation" , false);
        }
        
        Invoke("PushObj", _destroyDelay);
    }

    /// <summary>
    /// Cancels the pending timer, so a manual call does not push the object a second time.
    /// </summary>
    public void PushObj(){
        if(IsInvoking("PushObj"))
            CancelInvoke("PushObj");
        
        MNObjectPool.Instance.PushToPool(_name, gameObject);
    }

    public void SetDestroyDelay(float delay){
        _destroyDelay = delay;

        if(IsInvoking("PushObj"))
            CancelInvoke("PushObj");
        
        if(_myAnimation != null && _myAnimation.state != null)
        {
            _myAnimation.state.SetAnimation(0, "animation" , false);
        }
        
        Invoke("PushObj", _destroyDelay);
    }
}
