/*
 * Sizes the grid and the scroll content to fit all rows of a ModuleItemSetter's data, then scrolls
 * back to the top. It runs one frame after enable and can be called again when the data changes.
 * Only the data count is read, not the spawned items.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ModuleItemSetterScrollVertical : MonoBehaviour
{
    public ScrollRect scrollRect;
    public GridLayoutGroup gridLayout;
    public RectTransform content;
    public ModuleItemSetter module;

    void Awake()
    {
        module = GetComponent<ModuleItemSetter>();
    }

    private void OnEnable()
    {
        Debug.Log("2222");
        StartCoroutine(processRefreshContentSize());
    }

    IEnumerator processRefreshContentSize()
    {
        yield return null; // wait for 1 frame

        RefreshContentSize();
    }

    public void RefreshContentSize()
    {
        if (module == null)
        {
            module = GetComponent<ModuleItemSetter>();
        }

        // The grid first takes the scroll view's size, so the column count comes from the visible
        // width.
        gridLayout.GetComponent<RectTransform>().sizeDelta = scrollRect.GetComponent<RectTransform>().sizeDelta;
        float width = gridLayout.cellSize.x + gridLayout.spacing.x;
        int cList = module.dataList.Count;
        // Example: width 700, spacing 20 and cell 200 give 680 / 220 = 3 columns; 7 entries give
        // (6 / 3) + 1 = 3 lines and a height of 220 * 3 - 20 = 640. No entries still gives one
        // line, since -1 / 3 truncates to 0. A view narrower than one cell gives 0 columns, and
        // the division throws.
        int colCnt = (int)(gridLayout.GetComponent<RectTransform>().sizeDelta.x - gridLayout.spacing.x) / (int)width;
        int lineCnt = ((cList - 1) / colCnt) + 1;

        float height = (gridLayout.cellSize.y + gridLayout.spacing.y) * lineCnt - gridLayout.spacing.y;

        gridLayout.GetComponent<RectTransform>().sizeDelta = new Vector2(gridLayout.GetComponent<RectTransform>().sizeDelta.x, height);

        scrollRect.content.sizeDelta = new Vector2(scrollRect.content.sizeDelta.x, height);

        // 1 is the top of a vertical scroll.
        scrollRect.verticalNormalizedPosition = 1;

        Debug.Log(">>>>>> / " + scrollRect.content.rect.position + " // " + scrollRect.content.rect.center.y + " // " + scrollRect.content.localPosition + " // " + scrollRect.content.anchoredPosition);
    }
}
