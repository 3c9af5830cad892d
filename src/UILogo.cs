/*
 * Runs the startup logo sequence. Awake shows the logo and sets the frame, touch, sleep and
 * background settings. Start fades the logo out, after which the title text fades in and then out
 * before the GDPR popup is initialised. On the staging server the sequence runs at time scale 5,
 * which is reset to 1 at the end.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILogo: MonoBehaviour
{
    public UnityEngine.UI.Image imageDorteriaLogo;
    public UnityEngine.UI.Image imageTitleEng;

    UnityEngine.UI.Image imageTemp;

    private void Awake()
    {
        if (!imageDorteriaLogo.gameObject.activeInHierarchy)
        {
           imageDorteriaLogo.gameObject.SetActive(true);
        }

        // With vSyncCount at 0, the frame rate follows Application.targetFrameRate instead of the
        // display refresh.
        QualitySettings.vSyncCount = 0;

        Input.multiTouchEnabled = true; // 멀티터치 활성
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        Application.runInBackground = false;
    }
	
	void Start()
    {
        if(IRVManager.instance.ServerPick == eServerPick.STAGING)
        {
            Time.timeScale = 5;
        }

        StartCoroutine(Util.FadeOut(imageDorteriaLogo, 0.7f, ShowTitleText));
    }

    void ShowTitleText()
    {
        Debug.LogWarning("NetworkEntityData.ContryCode : " + NetworkEntityData.ContryCode);
        imageTitleEng.gameObject.SetActive(true);
        imageTemp = imageTitleEng;
        // The title is made fully transparent so the fade-in starts from alpha 0.
        imageTemp.color = new Color(imageTemp.color.r, imageTemp.color.g, imageTemp.color.b, 0);
        StartCoroutine(Util.FadeIn(imageTemp, 0, GoTitle));
    }

    void GoTitle()
    {
        StartCoroutine(Util.FadeOut(imageTemp, 0.7f, () =>
        {
            if(IRVManager.instance.ServerPick == eServerPick.STAGING)
            {
                Time.timeScale = 1;
            }

            Dorteria.GDPR.PopupDorteriaGDPR.Instance.InitGDPR(); 
        })); ;
    }
}
