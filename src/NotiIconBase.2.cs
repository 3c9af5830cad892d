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
                // Unlike CheckNotiIcon, the scale is not reset and the tween is not killed, so
                // each call with true adds another looping tween.
                image.transform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.4f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);
            }
        }
        else {
            image.gameObject.SetActive(false);
        }    
    }
}
