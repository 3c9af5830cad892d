// Stand-in for the Spine-Unity runtime (namespace Spine.Unity, 3.7/3.8 API as the game calls it;
// no drawing): SkeletonDataAsset (the skeleton's JSON export), SkeletonRenderer, SkeletonAnimation
// and SkeletonGraphic. The components build their Skeleton and AnimationState when they wake,
// play their starting animation, and in Update move the state on by Time.deltaTime times their
// timeScale, which fires the animation events and completions.
using System;
using Spine;
using UnityEngine;
using UnityEngine.UI;

namespace Spine.Unity
{
    // Spine-Unity's asset is a ScriptableObject; the engine stand-in has no ScriptableObject yet,
    // so this one is a plain asset object.
    public class SkeletonDataAsset : UnityEngine.Object
    {
        /// <summary>The Spine JSON export; a blank placeholder asset has none and gives empty data.</summary>
        public TextAsset skeletonJSON;
        public float scale = 0.01f;

        SkeletonData skeletonData;
        AnimationStateData stateData;

        /// <summary>Reads the skeleton data once (empty data when there is no JSON).</summary>
        public SkeletonData GetSkeletonData(bool quiet)
        {
            if (skeletonData != null) return skeletonData;
            if (skeletonJSON == null || string.IsNullOrEmpty(skeletonJSON.text))
            {
                skeletonData = new SkeletonData { Name = name };
            }
            else
            {
                skeletonData = new SkeletonJson().ReadSkeletonData(skeletonJSON.text, name);
            }
            stateData = new AnimationStateData(skeletonData);
            return skeletonData;
        }

        public AnimationStateData GetAnimationStateData()
        {
            if (stateData == null) GetSkeletonData(false);
            return stateData;
        }
    }

    public class SkeletonRenderer : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        public string initialSkinName;
        [NonSerialized] public bool valid;
        [NonSerialized] public Skeleton skeleton;

        public virtual void Awake()
        {
            Initialize(false);
        }

        public virtual void ClearState()
        {
        }

        /// <summary>Builds the skeleton from the data asset (again, if overwrite).</summary>
        public virtual void Initialize(bool overwrite)
        {
            if (valid && !overwrite) return;
            ClearState();
            valid = false;
            skeleton = null;
            if (skeletonDataAsset == null)
            {
                Debug.LogError("Missing SkeletonData asset on " + name);
                return;
            }
            SkeletonData data = skeletonDataAsset.GetSkeletonData(false);
            if (data == null) return;
            valid = true;
            skeleton = new Skeleton(data);
            if (!string.IsNullOrEmpty(initialSkinName) && initialSkinName != "default") skeleton.SetSkin(initialSkinName);
        }
    }

    public class SkeletonAnimation : SkeletonRenderer
    {
        [NonSerialized] public Spine.AnimationState state;
        [SerializeField] protected string _animationName;
        public bool loop;
        public float timeScale = 1f;

        public Spine.AnimationState AnimationState => state;

        public override void ClearState()
        {
            base.ClearState();
            if (state != null) state.ClearTracks();
        }

        public override void Initialize(bool overwrite)
        {
            if (valid && !overwrite) return;
            base.Initialize(overwrite);
            if (!valid) return;
            state = new Spine.AnimationState(skeletonDataAsset.GetAnimationStateData());
            if (!string.IsNullOrEmpty(_animationName))
            {
                state.SetAnimation(0, _animationName, loop);
                Update(0f);
            }
        }

        public virtual void Update()
        {
            Update(Time.deltaTime);
        }

        public virtual void Update(float deltaTime)
        {
            if (!valid) return;
            deltaTime *= timeScale;
            state.Update(deltaTime);
            state.Apply(skeleton);
        }
    }

    public class SkeletonGraphic : MaskableGraphic
    {
        public SkeletonDataAsset skeletonDataAsset;
        public string initialSkinName = "default";
        public string startingAnimation;
        public bool startingLoop;
        public float timeScale = 1f;
        public bool freeze;
        public bool unscaledTime;

        protected Skeleton skeleton;
        protected Spine.AnimationState state;

        public SkeletonData SkeletonData => skeleton == null ? null : skeleton.Data;
        public Spine.AnimationState AnimationState => state;
        public bool IsValid => skeleton != null;

        protected override void Awake()
        {
            base.Awake();
            if (!IsValid) Initialize(false);
        }

        /// <summary>Builds the skeleton and state (again, if overwrite) and plays the starting animation.</summary>
        public void Initialize(bool overwrite)
        {
            if (IsValid && !overwrite) return;
            if (skeletonDataAsset == null) return;
            SkeletonData data = skeletonDataAsset.GetSkeletonData(false);
            if (data == null) return;
            skeleton = new Skeleton(data);
            state = new Spine.AnimationState(skeletonDataAsset.GetAnimationStateData());
            if (!string.IsNullOrEmpty(initialSkinName) && initialSkinName != "default") skeleton.SetSkin(initialSkinName);
            if (!string.IsNullOrEmpty(startingAnimation))
            {
                state.SetAnimation(0, startingAnimation, startingLoop);
                Update(0f);
            }
        }

        public virtual void Update()
        {
            if (freeze) return;
            Update(unscaledTime ? Time.unscaledDeltaTime : Time.deltaTime);
        }

        public virtual void Update(float deltaTime)
        {
            if (!IsValid) return;
            deltaTime *= timeScale;
            state.Update(deltaTime);
            state.Apply(skeleton);
        }
    }

    public static class SkeletonExtensions
    {
        public static Color GetColor(this Skeleton s)
        {
            return new Color(s.R, s.G, s.B, s.A);
        }

        public static void SetColor(this Skeleton skeleton, Color color)
        {
            skeleton.A = color.a;
            skeleton.R = color.r;
            skeleton.G = color.g;
            skeleton.B = color.b;
        }
    }
}

namespace Spine.Unity.AttachmentTools
{
    /// <summary>Namespace anchor: the game imports this namespace but calls nothing in it.</summary>
    public static class AttachmentRegionExtensions
    {
    }
}
