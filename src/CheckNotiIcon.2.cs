/*
 * Shows the icon with an endless pulsing scale tween, or kills the tween and hides the icon.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class CheckNotiIcon : MonoBehaviour
{    
    public void Init(bool turnOn = false) {
        if (turnOn) {
            this.gameObject.SetActive(true);
            // The scale is reset so each pulse runs between 1 and 1.2.
            this.transform.localScale = new Vector3(1, 1, 1);
            this.transform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.4f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);
        }
        else {
            this.transform.DOKill();
            this.gameObject.SetActive(false);
        }    
    }
}
