/*
 * Plays the startup logo sequence. The studio logo fades out, the English title image fades in
 * from transparent and then fades out, and finally the GDPR popup is initialised. Each step is a
 * coroutine whose completion callback starts the next, so the order cannot overlap.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Dorteria.GDPR;

public partial class UILogo : MonoBehaviour
{
    void Awake()
    {
        if(!imageDorteriaLogo.gameObject.activeInHierarchy)
            imageDorteriaLogo.gameObject.SetActive(true);
        imageTitleKor.gameObject.SetActive(false);
        imageTitleEng.gameObject.SetActive(false);

        QualitySettings.vSyncCount = 0;
        Input.multiTouchEnabled = true;
        Screen.sleepTimeout = (int)SleepTimeout.NeverSleep;
    }

    private void Start()
    {
        StartCoroutine(Util.FadeOut(imageDorteriaLogo, 0.7f, ShowTitleText));
    }

    private void ShowTitleText()
    {
        Debug.LogWarning("NetworkEntityData.ContryCode : " + NetworkEntityData.ContryCode);
        imageTitleEng.gameObject.SetActive(true);
        imageTemp = imageTitleEng;

        // Alpha is set to zero so the following FadeIn starts from fully transparent.
        imageTemp.color = new Color(imageTemp.color.r, imageTemp.color.g, imageTemp.color.b, 0);

        StartCoroutine(Util.FadeIn(imageTemp, 0, GoTitle));
    }

    private void GoTitle()
    {
        StartCoroutine(Util.FadeOut(imageTemp, 0.7f, () => PopupDorteriaGDPR.Instance.InitGDPR()));
    }
}
