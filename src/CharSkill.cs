/*
 * Casts a skill character: Awake takes a MagicCircle from the pool, except for Tornado and
 * RainofFire, attaches it at the origin and keeps it inactive. OnEnable triggers it, and
 * StartCharSkill starts its skill phase. When _photonTime is -1 or -9999, StartCharSkill schedules
 * OnCharSkill after _skillDelay, and OnCharSkill hides the circle.
 */
using DG.Tweening;
using UnityEngine;

public class CharSkill : CharCharacter
{
    private float _skillDelay = 1f;
    public double _photonTime;

    public MagicCircle _magicCircle;

    public override void Init()
    {
        base.Init();

        MGSound.instance.playEff("tws_sfx_common_magic_cast", 1f, false, -1);
    }

    public override void Awake()
    {
        // Set before base.Awake so that, unless SetPhotonTime supplies another value,
        // StartCharSkill schedules the delayed callback.
        _photonTime = -1;
        base.Awake();

        // These two cards get no circle, and the null checks in the other methods then skip it.
        if (eCard.Tornado == _myStats.eCard || eCard.RainofFire == _myStats.eCard)
        {
            return;
        }

        if (null == _magicCircle)
        {
            GameObject clone = MNObjectPool.Instance.PopFromPool("MagicCircle");
            _magicCircle = clone.GetComponent<MagicCircle>();
            _magicCircle.transform.SetParent(transform);
            _magicCircle.transform.localPosition = new Vector3(0f, 0f, 0f);
            _magicCircle._char = this;

            clone.SetActive(false);
        }
    }

    public override void OnEnable()
    {
        base.OnEnable();
        if (null != _magicCircle)
        {
            _magicCircle.OnMagic();
        }
    }

    public void SetPhotonTime(double photonTime)
    {
        _photonTime = photonTime;
    }
    
    public virtual void StartCharSkill()
    {
        if (null != _magicCircle)
        {
            _magicCircle.OnSkill();
        }
        
        // With any other time value, this method does not call OnCharSkill.
        if (-1 == _photonTime || -9999 == _photonTime)
        {
            Sequence seq = DOTween.Sequence();
            seq.InsertCallback(_skillDelay, OnCharSkill);
        }
    }

    public virtual void OnCharSkill()
    {
        if (null != _magicCircle)
        {
            _magicCircle.gameObject.SetActive(false);
        }
    }
}
