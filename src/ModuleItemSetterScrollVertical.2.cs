/*
 * Sizes a vertical scrolling grid so its content height fits every entry in the sibling
 * ModuleItemSetter's dataList. Enabling the object schedules RefreshContentSize for the next
 * frame. That method copies the scroll view's size onto the grid and works out how many cells fit
 * in one row. It then derives the row count, writes the resulting height to both the grid and the
 * scroll content, and jumps to the top.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class ModuleItemSetterScrollVertical : MonoBehaviour
{
    void Awake()
    {
        module = GetComponent<ModuleItemSetter>();
    }

    void OnEnable()
    {
        Debug.Log("2222");
        
        // The coroutine makes the refresh run one frame after enabling instead of inside OnEnable.
        StartCoroutine(processRefreshContentSize());
    }
    
    IEnumerator processRefreshContentSize()
    {
        yield return null;
        
        RefreshContentSize();
    }

    public void RefreshContentSize()
    {
        if (module == null)
        {
            module = GetComponent<ModuleItemSetter>();
        }
        gridLayout.GetComponent<RectTransform>().sizeDelta = scrollRect.GetComponent<RectTransform>().sizeDelta;
        
        float cellSize = gridLayout.cellSize.x + gridLayout.spacing.x;
        
        int max = module.dataList.Count;
        // Example: a grid 500 wide with cells 100 wide and spacing 10 gives cellSize 110 and
        // onecnt (490)/110 = 4. Ten entries then give row 9/4+1 = 3, and an empty list still
        // yields one row because -1/4 truncates to 0.
        int onecnt = (int)(gridLayout.GetComponent<RectTransform>().sizeDelta.x - gridLayout.spacing.x) / (int)cellSize;
        int row = (max-1) / onecnt + 1;
        float cellSize2 = gridLayout.cellSize.y + gridLayout.spacing.y;
        
        // The last row has no trailing spacing, so three rows of height 100 with spacing 10 give
        // 330 - 10 = 320.
        float contentSize = cellSize2 * row - gridLayout.spacing.y;

        gridLayout.GetComponent<RectTransform>().sizeDelta = new Vector2(gridLayout.GetComponent<RectTransform>().sizeDelta.x, contentSize);
        scrollRect.content.sizeDelta = new Vector2(scrollRect.content.sizeDelta.x, contentSize);
        // A vertical normalized position of 1 is the top of the scroll range, so the view restarts
        // at the first row.
        scrollRect.verticalNormalizedPosition = 1;
        
        Debug.Log(">>>>>> / " + scrollRect.content.rect.position + " // " + scrollRect.content.rect.center.y + " // " + scrollRect.content.localPosition + " // " + scrollRect.content.anchoredPosition);
    }
}
