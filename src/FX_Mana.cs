/*
 * Sends a mana particle on one jump to the hero skill button. On landing it shakes the button and
 * goes back to the pool.
 */
using UnityEngine;
using DG.Tweening;
using System;

public class FX_Mana : MonoBehaviour
{
    Transform _transform;
    void Awake()
    {
        _transform = transform;
    }
    public void Init()
    {
        Int32 num = UnityEngine.Random.Range(1, 3);
        // Passed as the jump height; each jump lasts 1.2 seconds.
        float time = UnityEngine.Random.Range(2f, 3f);
        _transform.DOJump(CvsBattle.instance._btnHeroSkill.transform.position, time, 1, 1.2f, false).OnComplete(() =>
        {
            // Ongoing tweens on the button are killed first so shakes from several particles do
            // not stack.
            CvsBattle.instance._btnHeroSkill.transform.DOKill(false);
            CvsBattle.instance._btnHeroSkill.transform.DOShakeScale(0.7f, 0.35f, 10, 90f, true).SetEase(Ease.InCubic);
            MNObjectPool.Instance.PushToPool("FX_Mana", gameObject);
        }).SetEase(Ease.OutCirc);
    }
}
