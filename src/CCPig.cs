using DG.Tweening;
using Spine.Unity;
using UnityEngine;

/// <summary>
/// The pig a unit is turned into (eCCType.Pig, pooled as "CCPig"). For the CC time the unit's
/// own body is hidden and the pig's skeleton stands in as the unit's _myAnimation; the unit's own
/// update stops (CharCharacter skips it while _ccPig is set) and the pig walks on at the unit's
/// move speed times the CC value (the share the transmuter leaves, e.g. 0.85). Then the unit comes
/// back as it was. A unit killed as a pig dies as the pig.
/// </summary>
public class CCPig : MonoBehaviour
{
    public SkeletonAnimation _pigAnimation;

    // Set once the pig's death has started, so the unit's death runs only once.
    public bool _death = false;

    private CharCharacter _target;
    private SkeletonAnimation _targetAnimation;
    private float _time;
    private float _value;
    private float _curTime;

    void Awake()
    {
        if (_pigAnimation == null)
            _pigAnimation = GetComponentInChildren<SkeletonAnimation>();
    }

    public void HitPig(CharCharacter target, float time, float value)
    {
        _target = target;
        _time = time;
        _value = value;
        _curTime = 0f;
        _death = false;

        Transform ts = transform;
        ts.SetParent(target._transform);
        ts.localPosition = Vector3.zero;
        ts.localScale = Vector3.one;
        gameObject.SetActive(true);

        _targetAnimation = target._myAnimation;
        if (_targetAnimation != null)
            _targetAnimation.gameObject.SetActive(false);

        target._ccPig = this;
        target._myAnimation = _pigAnimation;
        target.SetSpineColor(Color.white);

        if (_pigAnimation != null)
            _pigAnimation.state.SetAnimation(0, "Move", true);
    }

    void Update()
    {
        if (_target == null || _death)
            return;

        _curTime += Time.deltaTime;
        if (_curTime >= _time)
        {
            CharCharacter target = _target;
            Release();
            if (target._myState != eState.Death)
                target.SetAnimation(eState.Move);
            return;
        }

        if (!_target._stop)
        {
            Vector3 pos = _target._transform.position;
            _target._transform.position = new Vector3(pos.x + _target.GetMoveSpeed() * _value * _target._direction * Time.deltaTime, pos.y, pos.z);
        }
    }

    /// <summary>
    /// The unit died as a pig: the pig plays its death, then pig and unit go back to the pool.
    /// </summary>
    public void DeathPig()
    {
        if (_death)
            return;

        _death = true;

        float deathTime = 0f;
        if (_pigAnimation != null)
        {
            _pigAnimation.state.SetAnimation(0, "Death", false);
            if (_pigAnimation.skeleton != null && _pigAnimation.skeleton.Data != null)
            {
                var anim = _pigAnimation.skeleton.Data.FindAnimation("Death");
                if (anim != null)
                    deathTime = anim.Duration;
            }
        }

        CharCharacter target = _target;
        DOTween.Sequence().InsertCallback(deathTime, delegate
        {
            Release();
            if (target != null)
                MNObjectPool.Instance.PushToPool(target._name, target._gameObject, null);
        });
    }

    /// <summary>
    /// Gives the unit its own body back and returns the pig to the pool.
    /// </summary>
    private void Release()
    {
        RestoreTarget();
        MNObjectPool.Instance.PushToPool("CCPig", gameObject, MNObjectPool.Instance.transform);
    }

    /// <summary>
    /// The pig is switched off while its unit is still active (the unit's Init pushes a leftover
    /// pig back to the pool): the unit gets its body back too.
    /// </summary>
    void OnDisable()
    {
        if (_target != null && _target.gameObject.activeInHierarchy)
            RestoreTarget();
    }

    private void RestoreTarget()
    {
        if (_target != null && _target._ccPig == this)
        {
            _target._myAnimation = _targetAnimation;
            if (_targetAnimation != null)
                _targetAnimation.gameObject.SetActive(true);
            _target._ccPig = null;
        }

        _target = null;
        _targetAnimation = null;
    }
}
