/*
 * Makes an obstacle wall that faces its direction and shakes when it is hit but not destroyed.
 * Init turns the body, refreshes the skin, and records the resting position. Viberate uses that
 * position, so it must be stored before any hit.
 */
using MovementEffects;
using System;
using System.Collections.Generic;
using UnityEngine;

public class CharWoodenWall : CharObstacle
{
    [SerializeField]
    protected Transform _body = null;
    [SerializeField]
    private SpriteRenderer[] _spriteRenderers = null;
    private Vector3 _originalPos;
    public void SetOriginalPos()
    {
        _originalPos = _body.position;
    }

    public override void Init()
    {
        base.Init();
        // A direction other than 1 mirrors the wall by turning the body 180 degrees around Y.
        if (_direction == 1)
        {
            _body.rotation = Quaternion.Euler(0, 0, 0);
        }
        else
        {
            _body.rotation = Quaternion.Euler(0, 180, 0);
        }
        RefreshSkin();
        // Stored after the rotation. Callers that move the wall later can call SetOriginalPos
        // again so shaking centres on the new spot.
        SetOriginalPos();
    }
    public override void Start()
    {
        base.Start();
        _destroyFxName = "FX_Wooden_Destroy";
    }
    public override bool BeHit(CharEntity enemyEntity, CCData ccData = null, int plusAttackDamage = 0, string hitEffectName = "")
    {
        // A true result from base.BeHit ends here with the sprites reset to white and no shake.
        if (base.BeHit(enemyEntity, ccData, plusAttackDamage, hitEffectName) == true)
        {
            if (_spriteRenderers != null)
            {
                foreach (var spriteRenderer in _spriteRenderers)
                {
                    spriteRenderer.color = Color.white;
                }
            }
            return true;
        }
        // Eight frames of shake run under the objectHit tag.
        Timing.RunCoroutine(Viberate(8), "objectHit");
        return false;
    }
    IEnumerator<float> Viberate(int vibeCnt)
    {
        if (_spriteRenderers != null)
        {
            foreach (var spriteRenderer in _spriteRenderers)
            {
                spriteRenderer.color = new Color(1.0f, 0.4862745f, 0.57254905f, 1.0f);
            }
        }
        for (int i = 0; i < vibeCnt; ++i)
        {
            // Each offset is taken from the stored _originalPos, not the current position, so
            // overlapping shakes do not drift. The last line always snaps the body back.
            this._body.position = this._originalPos + (UnityEngine.Random.insideUnitSphere * 0.3f);
            yield return Timing.WaitForOneFrame;
        }
        this._body.position = this._originalPos;
        if(_spriteRenderers != null)
        {
            foreach(var spriteRenderer in _spriteRenderers)
            {
                spriteRenderer.color = Color.white;
            }
        }
    }
}
