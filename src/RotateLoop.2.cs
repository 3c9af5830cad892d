/*
 * Spins the object endlessly around Z while it is enabled, one full turn per second, and stops the
 * spin on disable.
 */
using UnityEngine;
using DG.Tweening;

public class RotateLoop : MonoBehaviour
{
    void OnEnable()
    {
        gameObject.transform.localRotation = Quaternion.Euler(0, 0, 0);
        // -1 loops forever; the id lets OnDisable kill it.
        var _LoopSeq = DOTween.Sequence().SetId("RotateLoop_").SetLoops(-1);
        float duration = 0.5f;
        _LoopSeq.Append(gameObject.transform.DOLocalRotate(new Vector3(0, 0, 180), duration).SetEase(Ease.Linear));
        _LoopSeq.Append(gameObject.transform.DOLocalRotate(new Vector3(0, 0, 360), duration).SetEase(Ease.Linear));

    }

    void OnDisable()
    {
        DOTween.Kill("RotateLoop_", false);
        gameObject.transform.DOKill(false);

    }
}
