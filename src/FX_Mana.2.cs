/*
 * Animates a mana effect that arcs to the hero skill button, shakes the button on arrival, and
 * returns itself to the pool.
 */
using System;
using UnityEngine;
using DG.Tweening;

public class FX_Mana : MonoBehaviour
{
    Transform _transform;

    void Awake()
    {
        _transform = transform;
    }

    public void Init()
    {
        int id = UnityEngine.Random.Range(1, 3);
        // The jump height is picked between 2 and 3.
        float targetX = UnityEngine.Random.Range(2.0f, 3.0f);

        _transform.DOJump(CvsBattle.instance._btnHeroSkill.transform.position, targetX, 1, 1.2f)
        .OnComplete(delegate ()
        {
            // Any running tweens on the button are killed first so the shake starts cleanly.
            CvsBattle.instance._btnHeroSkill.transform.DOKill();
            CvsBattle.instance._btnHeroSkill.transform.DOShakeScale(0.7f, 0.35f, 10).SetEase(Ease.InCubic);
            MNObjectPool.Instance.PushToPool("FX_Mana", gameObject, null);
        })
        .SetEase(Ease.OutCirc);
    }
}
