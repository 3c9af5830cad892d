/*
 * Pooled effect that plays its Spine animation once on enable and returns itself to MNObjectPool
 * under _name after _destroyDelay seconds.
 */
using Spine.Unity;
using UnityEngine;

public partial class PushObject : MonoBehaviour
{  
    private void Awake() {
        // An animation that is already assigned is kept; otherwise it is taken from the
        // Spine_Death child.
        if(_myAnimation == null) {
            var child = this.transform.Find("Spine_Death");
            if(child != null) {
                _myAnimation = child.GetComponent<SkeletonAnimation>();
            }
        }
    }

    private void OnEnable() {
        if(_myAnimation != null && _myAnimation.state != null) {
            _myAnimation.state.SetAnimation(0, "animation", false);
        }
        // The return is scheduled on each enable, so every reuse from the pool hands the object
        // back again.
        Invoke("PushObj", _destroyDelay);
    }

   public void PushObj() {
       MNObjectPool.Instance.PushToPool(_name, this.gameObject, null);
    }
}
