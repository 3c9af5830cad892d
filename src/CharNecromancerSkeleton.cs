/*
 * A summoned skeleton that plays its start animation, then moves, can show a start effect for two
 * seconds, and at star 3 or higher explodes on death using the necromancer card's values. Init
 * keeps _updateStart false until setup is done, so the death check in UpdateFSM stays idle until
 * then, and Death clears it again.
 */
using UnityEngine;
using DG.Tweening;
using Spine;
using Spine.Unity;
using Spine.Unity.AttachmentTools;
using MovementEffects;

public class CharNecromancerSkeleton : CharCharacter
{
    private CardBasic _necData;

    bool _updateStart;

    public GameObject _goStartEff;
    public bool _startEffect;
    public override void Init()
    {    
        _updateStart = false;

        _stop = false;

        base.Init();

        if (_necData == null)
        {
            // The necromancer card data is looked up only while the field is still null, so later
            // Init calls reuse it.
            _necData = MNSpecData.instance.GetCardData(eCard.Necromancer);
        }


        SetAnimation(eState.start, false);

        _goStartEff.SetActive(false);
        if (_startEffect)
        {
            // Killing the tweens tagged with this object cancels a pending hide callback from an
            // earlier Init, so that callback cannot switch off the effect just shown.
            DOTween.Kill(this);
            _goStartEff.SetActive(true);
            DOTween.Sequence().InsertCallback(2f, () => _goStartEff.SetActive(false)).SetId(this);
        }

        _updateStart = true;

        _myStats.targetPos = eSummonPos.Ground;
        _myStats.summonCount = 0;
    }

    public override void EndSpine(TrackEntry trackEntry)
    {
        if (trackEntry.Animation.Name == "start")
        {
            SetAnimation(eState.Move, true);
        }
    }

    public override void SetAttack()
    {
        base.SetAttack();

        MGSound.instance.playEff("tws_sfx_undead_skeleton_attack");
    }

    public override void Death()
    {
        _updateStart = false;

        if (_myStats.star >= 3)
        {
            Transform effect = MNObjectPool.Instance.PopFromPool("FX_NecromancerSkeleton_bombing_001").transform;
            effect.position = _centerPos.position;
            effect.localScale = new Vector2(2,2);
            DeathBoom();
        }            

        base.Death();
    }

    void DeathBoom()
    {
        DOTween.Kill(this);
        // The blast takes the card's range and target cap and triples attack (40 becomes 120)
        // before running the base Attack, so it hits harder and wider than a normal swing.
        _myStats.attackRange = _necData.IptZone;
        _myStats.attackMaxCount = _necData.TgtCnt;
        _myStats.attack = _myStats.attack * 3;

        base.Attack();
    }

    public override void UpdateFSM()
    {
        if (!_updateStart)
            return;

        // Death clears _updateStart, so after the first call every later update returns early and
        // Death is not repeated.
        if (_myStats.hp <= 0 && _myState != eState.Death && _gameObject.activeSelf)
        {
            Death();
        }
    }
}
