using System;
using UnityEngine;

namespace WStone
{
    /// <summary>
    /// Receives the events that an Animator's clips fire on this object and passes them on, with
    /// the clip that is playing: the clip's begin, its end, and check points (numbered) in between.
    /// </summary>
    [RequireComponent(typeof(Animator))]
    public class AnimationEventReceiver : MonoBehaviour
    {
        public Action<AnimatorClipInfo> OnBeginAnimationDelegate;
        public Action<AnimatorClipInfo> OnEndAnimationDelegate;
        public Action<AnimatorClipInfo, int> OnArriveCheckPointDelegate;

        private Animator _animator;

        void Awake()
        {
            _animator = GetComponent<Animator>();
        }

        // Called by the clip's first animation event.
        public void OnBeginAnimation()
        {
            if (OnBeginAnimationDelegate != null)
                OnBeginAnimationDelegate(GetCurrentClip());
        }

        // Called by the clip's last animation event.
        public void OnEndAnimation()
        {
            if (OnEndAnimationDelegate != null)
                OnEndAnimationDelegate(GetCurrentClip());
        }

        // Called by the clip's animation events in between, with the check point's number.
        public void OnArriveCheckPoint(int checkPoint)
        {
            if (OnArriveCheckPointDelegate != null)
                OnArriveCheckPointDelegate(GetCurrentClip(), checkPoint);
        }

        private AnimatorClipInfo GetCurrentClip()
        {
            if (_animator == null)
                _animator = GetComponent<Animator>();

            AnimatorClipInfo[] clips = _animator != null ? _animator.GetCurrentAnimatorClipInfo(0) : null;
            if (clips == null || clips.Length == 0)
                return default(AnimatorClipInfo);

            return clips[0];
        }
    }
}
