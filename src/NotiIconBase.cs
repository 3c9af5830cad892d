/*
 * Base for notification badges: subclasses override Refresh to decide visibility, and Init shows
 * the child image with a looping pulse or hides it.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class NotiIconBase : MonoBehaviour
{
    public Image image;

    /// <summary>
    /// Seconds between polled refreshes; at 0 Refresh runs every frame.
    /// </summary>
    [SerializeField]
    public float _refreshTime = 0f;

    protected float _pastTime = 0f;

    protected virtual void Awake()
    {
        // Includes inactive children, so a hidden badge image is still found.
        image = GetComponentInChildren<Image>(true);
    }

    public virtual void Init(bool turnOn = false)
    {
        if (image == null)
            return;

        if (turnOn)
        {
            image.gameObject.SetActive(true);
            image.transform.DOKill();
            image.transform.localScale = new Vector3(1f, 1f, 1f);
            image.transform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.4f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);
            return;
        }

        image.transform.DOKill();
        image.gameObject.SetActive(false);
    }

    protected virtual void OnEnable()
    {
        Refresh();
    }

    protected virtual void Update()
    {

        _pastTime += Time.deltaTime;

        if (_refreshTime <= _pastTime)
        {
            _pastTime = 0f;

            Refresh();
        }

    }

    public virtual void Refresh()
    {

    }
}
