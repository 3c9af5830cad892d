/*
 * Controls a speech bubble: content and title text, looked up by index or by key, plus icon,
 * canvas sort order and a shared tint. Awake caches the canvas, the layout group and the first
 * tinted image's colour, which SetBubbleColorToOriginal restores. While the title block is active,
 * LateUpdate forces the vertical layout to recalculate about every 0.1 s.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

public partial class SpeechBubble : MonoBehaviour
{
    public Text TxtContent;
    public Canvas cvs;

    public RectTransform Tail;
    public RectTransform BubbleShadow;

    /// <summary>
    /// Filled in Awake from the DOTweenAnimation components on this object.
    /// </summary>
    private List<DOTweenAnimation> dotweenAnims;

    [Header("Images whose color can be changed by script")]
    public Image[] ColoredImageList;

    [Header("Extended Bubble with Title and Icon")]
    public GameObject TitleGameObject;
    public Text TxtTitle;
    public Image Icon;
    private VerticalLayoutGroup vlg;
    // Colour of the first coloured image, restored after a custom bubble colour.
    private Color originalColor;

    void Awake()
    {
        cvs = GetComponent<Canvas>();

        dotweenAnims = new List<DOTweenAnimation>();
        dotweenAnims.AddRange(gameObject.GetComponents<DOTweenAnimation>());

        if (ColoredImageList != null && ColoredImageList.Length > 0)
        {
            originalColor = ColoredImageList[0].color;
        }
        else
        {
            originalColor = Color.white;
        }

        vlg = gameObject.transform.GetComponent<VerticalLayoutGroup>();
    }

    float _pastTime;
    void LateUpdate()
    {
        // The timer keeps running while the title is hidden, so the first frame after it appears
        // recalculates at once.
        _pastTime += Time.deltaTime;

        if (_pastTime > 0.1f)
        {
            // The timer is reset only when a recalculation runs, giving roughly one forced layout
            // pass per 0.1 s while the title is shown.
            if (TitleGameObject.activeInHierarchy && vlg != null)
            {
                _pastTime = 0;

                vlg.CalculateLayoutInputHorizontal();
                vlg.CalculateLayoutInputVertical();
            }
        }
    }
    
    // 일반 버블
    public void SetCvsOrder(int order)
    {
        // Bubbles without a Canvas ignore sort order changes.
        if (cvs == null) { return;  }

        cvs.sortingOrder = order;
    }

    public void SetContentLocalized(string idxName)
    {
        int idx;
        // A numeric string is looked up by index and anything else by key, so "12" reads
        // GetText(12) while "12a" is treated as a key.
        if (int.TryParse(idxName, out idx))
        {
            TxtContent.text = MNSpecData.instance.GetText(idx);
        }
        else // string일 경우
        {
            TxtContent.text = MNSpecData.instance.GetText(idxName);
        }
    }

    public void SetContent(string content)
    {
        TxtContent.text = content;
    }

    public void SetContentAlign(TextAnchor textAnchor)
    {
        TxtContent.alignment = textAnchor;
    }

    // 타이틀, Icon 달린 버블
    public void SetTitleGOActive(bool active)
    {
        TitleGameObject.SetActive(active);
    }
    public void SetTitleLocalized(string idxName)
    {
        // Bubbles without a title text log and return instead of throwing.
        if (TxtTitle == null) { Debug.Log("GameObject is null"); return; }

        int idx;
        if (int.TryParse(idxName, out idx))
        {
            TxtTitle.text = MNSpecData.instance.GetText(idx);
        }
        else // string일 경우
        {
            TxtTitle.text = MNSpecData.instance.GetText(idxName);
        }
    }

    public void SetIconFromMNRes(string sprName)
    {
        if (Icon == null) { Debug.Log("GameObject is null"); return; }

        Icon.sprite = MNRes.instance.GetUiSprite(sprName);
    }

    public void SetIcon(Sprite spr)
    {
        Icon.sprite = spr;
    }

    // 이미지들 컬러 변경
    public void SetBubbleColor(Color color)
    {
        // Applies one colour to every listed image; SetBubbleColorToOriginal resets them all to
        // the colour cached in Awake.
        for (int i = 0; i < ColoredImageList.Length; i++)
        {
            ColoredImageList[i].color = color;
        }
    }

    public void SetBubbleColorToOriginal()
    {
        for (int i = 0; i < ColoredImageList.Length; i++)
        {
            ColoredImageList[i].color = originalColor;
        }
    }
}
