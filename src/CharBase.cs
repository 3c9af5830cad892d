/*
 * Runs a battle character that stands still, shows one of two general skeletons and shakes and
 * tints its body when a hit does not go through base handling. Init picks the skeleton, points
 * _heroAni at it and records the body's rest position. BeHit and the Viberate coroutine both reset
 * the body to that recorded position. Init must therefore run before any hit. Each shake is tagged
 * "Viberate" plus the instance ID, so a hit that base.BeHit accepts can stop only this character's
 * shake.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using System.Collections;
using MovementEffects;

public class CharBase : CharCharacter
{
    public SkeletonAnimation _fireAni;
    public SkeletonAnimation _heroAni;
    public SkeletonAnimation _skaUnitGeneral;
    public SkeletonAnimation _skaGeneral;

    #region Vive
    [SerializeField] protected Transform _body;
    [SerializeField] private SpriteRenderer[] _spriteRenderers;

    private Vector3 _originalPos;
    #endregion

    public override void Init()
    {
        base.Init();

        // Set after base.Init, so it overrides any speed the base setup assigns.
        _myStats.moveSpeed = 0.0f;

        // Mode 1 uses the unit skeleton for enemies. Mode 3 uses it for friendly characters other
        // than the player's own base. Every other case uses the general skeleton, and _heroAni
        // ends up referring to whichever one is active.
        if ((MNBattle.instance._stageData.specStageData.modeIdx == 1 && _teamTypeTemp == eTeamType.Enemy) ||
            (MNBattle.instance._stageData.specStageData.modeIdx == 3 && _teamTypeTemp == eTeamType.My && MNBattle.instance._myBaseChar != this))
        {
            _skaGeneral.gameObject.SetActive(false);
            _skaUnitGeneral.gameObject.SetActive(true);
            _heroAni = _skaUnitGeneral;
        }
        else
        {
            _skaUnitGeneral.gameObject.SetActive(false);
            _skaGeneral.gameObject.SetActive(true);
            _heroAni = _skaGeneral;
        }

        // Every shake offset and reset is relative to this value, so it must be captured here
        // before any hit arrives.
        _originalPos = _body.localPosition;
    }

    public override void Start()
    {
        base.Start();
    }

    public override bool BeHit(CharEntity enemyEntity, CCData ccData = null, int plusAttackDamage = 0, string hitEffectName = "")
    {
        if(base.BeHit(enemyEntity, ccData, plusAttackDamage, hitEffectName))
        {
            // A successful base hit stops the shake early, then the body position and sprite
            // colours are put back by hand, because the coroutine's own restore step will no
            // longer run.
            Timing.KillCoroutines("Viberate" + GetInstanceID());
            if (_body != null)
                _body.localPosition = _originalPos;
            if (_spriteRenderers != null)
            {
                foreach (var spr in _spriteRenderers)
                {
                    if (spr != null)
                        spr.color = Color.white;
                }
            }
            return true;
        }


        #region Viberate
        // Only reached when base.BeHit returns false.
        Timing.RunCoroutine(Viberate(5), "Viberate" + GetInstanceID());
        #endregion

        return false;
    }

    /// <summary>
    /// Tints the sprites, then moves the body to a new random offset on each of vibeCnt frames,
    /// then restores the rest position and white colour. If _body is null, nothing yields and the
    /// whole routine finishes in one step.
    /// </summary>
    private IEnumerator<float> Viberate(int vibeCnt)
    {
        if (_spriteRenderers != null)
        {
            foreach (var spr in _spriteRenderers)
            {
                if (spr != null)
                    spr.color = new Color(1, 0.4862745f, 0.57254905f, 1);
            }
        }

        for (int i = 0; i < vibeCnt; i++)
        {
            if (_body != null)
            {
                // insideUnitSphere scaled by 0.3 keeps each offset within 0.3 units of the rest
                // position on every axis, including z.
                _body.localPosition = _originalPos + Random.insideUnitSphere * 0.3f;
                yield return Timing.WaitForOneFrame;
            }
        }
        if (_body != null)
            _body.localPosition = _originalPos;
        if (_spriteRenderers != null)
        {
            foreach (var spr in _spriteRenderers)
            {
                if (spr != null)
                    spr.color = Color.white;
            }
        }
    }
}
