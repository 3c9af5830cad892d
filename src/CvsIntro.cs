/*
 * Hides both title images on Awake, and shows only the English one each time the object is
 * enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class CvsIntro : MonoBehaviour
{
    public Image imageTitleKor;
    public Image imageTitleEng;

    void Awake()
    {
        imageTitleKor.gameObject.SetActive(false);
        imageTitleEng.gameObject.SetActive(false);
    }

    void OnEnable()
    {
        imageTitleEng.gameObject.SetActive(true);
    }

}
