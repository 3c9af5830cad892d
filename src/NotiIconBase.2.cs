using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public partial class NotiIconBase : MonoBehaviour
{    
    private void Awake() {
        image = this.GetComponentInChildren<Image>();
    }

    public void Init(bool turnOn = false) {
        if(image == null) {
            return;
        }

        if (turnOn) {
            image.gameObject.SetActive(true);
            if (image.gameObject.activeSelf) {
                // The running tween is killed and the scale reset, so
                // each call with true keeps a single looping tween.
                image.transform.DOKill();
                image.transform.localScale = Vector3.one;
                image.transform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.4f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);
            }
        }
        else {
            image.transform.DOKill();
            image.gameObject.SetActive(false);
        }    
    }
}
