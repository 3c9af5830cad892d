/*
 * While enabled, turns the object endlessly around its local Z axis with a looping DOTween
 * sequence of two half-second linear steps, and kills that sequence on disable.
 */
using DG.Tweening;
using UnityEngine;

public class RotateLoop : MonoBehaviour
{
    void OnEnable()
    {
        //처음 상태로 초기화
        this.gameObject.transform.localRotation = Quaternion.Euler(0, 0, 0);

        Sequence mySequence = DOTween.Sequence();
        mySequence.SetId("RotateLoop_");
        mySequence.SetLoops(-1);
        mySequence.Append(this.gameObject.transform.DOLocalRotate(new Vector3(0, 0, 180), .5f, RotateMode.Fast).SetEase(Ease.Linear));

        mySequence.Append(this.gameObject.transform.DOLocalRotate(new Vector3(0, 0, 360), .5f, RotateMode.Fast).SetEase(Ease.Linear));
    }

    void OnDisable()
    {
        // Killing by id stops every tween tagged "RotateLoop_", including those started by other
        // RotateLoop objects.
        DOTween.Kill("RotateLoop_");
        this.gameObject.transform.DOKill();
    }
}
