/*
 * Drives a pooled fire projectile that flies straight, plays a looping Attack animation, and on
 * its first hit plays an enlarged Damage animation before returning to the "WarlockFire" pool.
 * Init picks the warlock or necromancer variant by _nec.
 */
using UnityEngine;
using DG.Tweening;
using Spine.Unity;
public class CharWarlockFire : CharCharacter
{

    public SkeletonAnimation _aniFire;

    public SkeletonAnimation _aniFireWarlock;

    public SkeletonAnimation _aniFireNec;

    private bool _attacked = false;

    public bool _nec;

    public override void Init()
    {
        
        base.Init();
        
        _isRangeAttacker = true;
        _attacked = false;

        // Only the chosen variant is shown, and _aniFire points at it so the rest of the class
        // stays variant-agnostic.
        if (_nec)
        {
            _aniFireWarlock.gameObject.SetActive(false);
            _aniFireNec.gameObject.SetActive(true);
            _aniFire = _aniFireNec;
        }
        else
        {
            _aniFireWarlock.gameObject.SetActive(true);
            _aniFireNec.gameObject.SetActive(false);
            _aniFire = _aniFireWarlock;
        }

        // The hit doubles the scale, so it is reset here for reuse.
        _aniFire.transform.localScale = new Vector3(1, 1, 1);
        _aniFire.state.SetAnimation(0, eState.Attack.ToString(), true);
    }

    public override void MoveProjectile()
    {
        MNUnitBehaviour.instance.MoveProjectileStraight(this, 0f);
    }

    public override int Attack(CCData ccData = null, int addDamage = 0, string hitEffectName = "", CCData[] ccDataList = null, float addAttackRange = 0f)
	{
        // A projectile that has already hit ignores further calls and reports 0.
        if (_attacked) { return 0; }
        
        // Only ccData is passed on; the other arguments are dropped.
        int isAttack = base.Attack(ccData, 0);

        if (isAttack != 0 && !_attacked)
        {
            _aniFire.transform.localScale = new Vector3(2, 2, 2);
            _attacked = true;
            _aniFire.state.SetAnimation(0, "Damage", false);
            DOTween.Sequence().InsertCallback(.5f, () =>
            {
                _gameObject.SetActive(false);
                MNObjectPool.Instance.PushToPool("WarlockFire", _gameObject);
            });
        }

        // Reached only when the call missed, so a miss pools the projectile at once.
        if (!_attacked && isAttack == 0)
        {
            _gameObject.SetActive(false);
            MNObjectPool.Instance.PushToPool("WarlockFire", _gameObject);
        }

        return isAttack;
    }
}
