/*
 * Plays one Spine animation on track 0, either on enable or when Init is called. For a non-looping
 * clip marked for pooling, it returns the object to the pool under _name 0.15 s after _time.
 */
using DG.Tweening;
using Spine.Unity;
using UnityEngine;


public class SpinePlay : MonoBehaviour
{
    public string _name;
    public float _time;
    public SkeletonAnimation _spine;
    public string _animationName;
    public bool _loop;
    public bool _destroyPoolPush;
    public bool _onEnableInit;

    private void OnEnable()
    {
        if (_onEnableInit)
        {
            Init();
        }
    }

    public void Init()
    {
        _spine.state.SetAnimation(0, _animationName, _loop);
        // The callback is scheduled even for looping clips, but in that case it does nothing.
        DG.Tweening.DOTween.Sequence().InsertCallback(_time + 0.15f, () =>
        {
            if (_destroyPoolPush && !_loop)
            {
                MNObjectPool.Instance.PushToPool(_name, gameObject);
            }
        });
    }
}
