/*
 * Keeps a row of spawned ModuleItem views in step with a list of ModuleItemSetterData, a loose bag
 * of values that each item reads in its Refresh. Whenever the item count differs from the data
 * count (on enable, SetDataList or AddData), every item is destroyed and one is instantiated per
 * data entry under slotRayout. When the counts match, the existing items are only refreshed with
 * the data at their own index. itemList and dataList thus stay parallel, and callers can poll
 * FinishedAppearAnimation to wait for all items.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ModuleItemSetterData
{
    public int index;

    public int intVal;
    public int intVal2;
    public int intVal3;
    public int intVal4;
    public int intVal5;
    public int intVal6;
    public int intVal7;
    public int intVal8;

    public string titleStr;
    public string descStr;
    public string valueStr;
    public Sprite boxSpr;
    public UnityEngine.Events.UnityAction action;

    public Sprite imageBackSpr;
    public float imageBackScale = 1f;
    public Sprite imageMiddleBackSpr;
    public float imageMiddleBackScale = 1f;
    public Sprite imageMiddleFrontSpr;
    public float imageMiddleFrontScale = 1f;
    public Sprite imageFrontSpr;
    public float imageFrontScale = 1f;
    public Sprite imageIcon;
    public bool commonBool;
    public GameObject prefab;
    public UnityEngine.Events.UnityAction actionClaim;
    public string progressStr;
    public float progressValue;

    public Vector2 imageBackSize = Vector2.zero;
    public Vector2 imageMiddleBackSize = Vector2.zero;
    public Vector2 imageMiddleFrontSize = Vector2.zero;
    public Vector2 imageFrontSize = Vector2.zero;
    public int ClearState;

    public CardBasic specCard;
}

public class ModuleItemSetter : MonoBehaviour
{
    public GameObject itemPrefab;

    public Transform slotRayout;

    public List<ModuleItem> itemList = new List<ModuleItem>();
    public List<ModuleItemSetterData> dataList = new List<ModuleItemSetterData>();

    private float scaleGapTick;

    private int _doingAniCount;

    #region MonoBehaviour

    private void OnEnable()
    {
        Debug.Log(">>> ModuleItemSetter / OnEnable");
        Debug.Log("11111");
        if (itemList.Count != dataList.Count)
        {
            CreateItems();
        }
        else
        {
            RefreshItems();
        }
    }

    #endregion

    /// <summary>
    /// The list is kept by reference, not copied. scaleGapTick only reaches items built by
    /// CreateItems, so when the count is unchanged the existing items keep their earlier gap.
    /// </summary>
    public void SetDataList(List<ModuleItemSetterData> dataList, float scaleGapTick = 0.3f)
    {
        this.scaleGapTick = scaleGapTick;

        this.dataList.Clear();
        this.dataList = dataList;

        if (itemList.Count != dataList.Count)
        {
            CreateItems();
        }
        else
        {
            RefreshItems();
        }
    }

    public void AddData(ModuleItemSetterData data)
    {
        dataList.Add(data);

        if (itemList.Count != dataList.Count)
        {
            CreateItems();
        }
        else
        {
            RefreshItems();
        }
    }

    private void ActItemScale()
    {
    }

    /// <summary>
    /// Returns null for an index past the end; a negative index still throws from the list indexer.
    /// </summary>
    public ModuleItemSetterData GetData(int index)
    {
        if (index < dataList.Count)
        {
            return dataList[index];
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, while the list is emptied at once.
    /// </summary>
    void DestroyItems()
    {
        for (int i = 0; i < itemList.Count; i++)
        {
            Destroy(itemList[i].gameObject);
        }

        itemList.Clear();
    }

    void CreateItems()
    {
        DestroyItems();

        for (int i = 0; i < dataList.Count; i++)
        {
            ModuleItem slotItem = Instantiate(itemPrefab).GetComponent<ModuleItem>();
            // Parenting keeps the world position, so local position and scale are reset afterwards
            // to put the item at the layout's origin with unit scale.
            slotItem.transform.SetParent(slotRayout);
            slotItem.transform.localPosition = Vector3.zero;
            slotItem.transform.localScale = Vector3.one;
            slotItem.gameObject.SetActive(true);
            slotItem.index = i;
            slotItem.scaleGapTick = scaleGapTick;

            itemList.Add(slotItem);
        }

        RefreshItems();
    }

    // 아이템들을 새로고침 한다.
    public void RefreshItems()
    {
        for (int i = 0; i < itemList.Count; i++)
        {
            itemList[i].Refresh(dataList[i]);
        }
    }

    public bool FinishedAppearAnimation()
    {
        for (int i = 0; i < itemList.Count; i++)
        {
            if (!itemList[i].FinishedAppearAnimation())
                return false;
        }
        return true;
    }
}
