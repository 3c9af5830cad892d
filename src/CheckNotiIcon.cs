/*
 * Turns this object on with an endless 0.4-second yoyo pulse between scale 1 and 1.2, or kills the
 * tween and turns it off.
 */
using UnityEngine;
using DG.Tweening;

public class CheckNotiIcon : MonoBehaviour
{
    public virtual void Init(bool turnOn = false)
    {
        if (turnOn)
        {
            transform.DOKill();
            gameObject.SetActive(true);
            transform.localScale = new Vector3(1f, 1f, 1f);
            transform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.4f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);
            return;
        }

        transform.DOKill();
        gameObject.SetActive(false);
    }
}
