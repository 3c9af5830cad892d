/*
 * Drives a vertically recycled deck list in which each row item shows up to five cards.
 * SetDataSource splits a flat card list into five-card slices, one per row, and refreshes the
 * view; rows receive their slice through UpdatedItem by row index. Start builds only enough row
 * containers to cover the viewport plus two spares. As a result, FindItem and SearchUpgradeTs see
 * only the cards bound to live rows, while FoucusItem and SearchUpgradeIdx scan the full data.
 * SearchUpgradeTs passes a computed position for a given card to the tutorial.
 */
using Mosframe;
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class UIDeckScrollView : DynamicVScrollView
{
    [SerializeField]
    UIDeckCardRowItem _prefab;

    /// <summary>
    /// One inner list per row, each holding at most _innerCount cards in input order.
    /// </summary>
    List<List<UIDeckCardParam>> _dataSource = new List<List<UIDeckCardParam>>();

    public List<UIDeckCardRowItem> _rows = new List<UIDeckCardRowItem>();

    public Vector3 _tsUpdateCard;

    /// <summary>
    /// Cards per row. Both the slicing and the focus scroll math depend on it.
    /// </summary>
    private int _innerCount = 5;
    public bool _initialized;

    public ScrollRect _scrollRect;
    /// <summary>
    /// Card count from the last SetDataSource, used as the divisor in FoucusItem.
    /// </summary>
    int _totalCardCount;

    protected override void Start()
    {
        _scrollRect = GetComponent<ScrollRect>();

        itemPrototype.gameObject.SetActive(false);

        _prevTotalItemCount = this.totalItemCount;
        _additiveItemCount = 2;

        // For example, a viewport of 600 with rows of 200 gives 3 + 2 = 5 containers.
        var itemCountInViewport = Mathf.Ceil(this.viewportSize / (float)this._itemSize) + _additiveItemCount;

        for (int i = 0; i < itemCountInViewport; i++)
        {
            UIDeckCardRowItem obj = null;

            if (i == 0)
            {
                // The serialized prefab instance becomes the first row and the rest are its
                // clones, so _rows holds every container created.
                obj = _prefab;
            }
            else
            {
                obj = (UIDeckCardRowItem)GameObject.Instantiate(_prefab);
            }

            RectTransform rt = obj.GetComponent<RectTransform>();
            rt.SetParent(this._contentRect, false);
            rt.name = i.ToString();

            // Containers are placed one item size apart, downward when vertical and rightward
            // otherwise.
            if (this._direction == Direction.Vertical)
                rt.anchoredPosition = new Vector2(this.itemPrototype.anchoredPosition.x, -this._itemSize * i);
            else
                rt.anchoredPosition = new Vector2(this._itemSize * i, this.itemPrototype.anchoredPosition.y);

            this._containers.AddLast(rt);
            rt.gameObject.SetActive(true);

            // Registers UpdatedItem so the row receives its slice of _dataSource by index.
            obj.AttachObserver(UpdatedItem);

            this.updateItem(i, rt.gameObject);

            _rows.Add(obj);
        }

        resizeContent();
        _initialized = true;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // UpdatedItem checks for null before reading the data source.
        _dataSource = null;
    }

    public void SetDataSource(List<UIDeckCardParam> dataSource)
    {
        _dataSource.Clear();
        _totalCardCount = dataSource.Count;

        // 12 cards give 12 / 5 + 1 = 3 rows holding 5, 5 and 2 cards. The inner loop stops at the
        // end of the input.
        this.totalItemCount = dataSource.Count / _innerCount + 1;

        for (var i = 0; i < this.totalItemCount; i++)
        {
            _dataSource.Add(new List<UIDeckCardParam>());

            for (int j = i * _innerCount; j < i * _innerCount + _innerCount; j++)
            {
                if (j >= dataSource.Count)
                    break;

                _dataSource[i].Add(dataSource[j]);
            }
        }

        // Before Start has run, _scrollRect is still null, so the scroll reset and refresh wait
        // until the end of the frame in the Refresh coroutine.
        if (_scrollRect != null)
        {
            _scrollRect.verticalNormalizedPosition = 1;
            this.refresh();
        }
        else
        {
            StartCoroutine(Refresh());
        }
    }

    /// <summary>
    /// Returns null for a card whose row is not bound to a live container.
    /// </summary>
    public UIDeckCard FindItem(int cardIndex)
    {
        for (int i = 0; i < _rows.Count; i++)
        {
            var card = _rows[i].GetDeckCard(cardIndex);

            if (null != card)
            {
                return card;
            }
        }
        return null;
    }

    public bool FoucusItem(int cardIndex)
    {
        for (int i = 0; i < _dataSource.Count; i++)
        {
            for (int j = 0; j < _dataSource[i].Count; j++)
            {
                if (_dataSource[i][j]._userCardData.card_idx == cardIndex)
                {
                    // Scroll fraction from the row index. With 20 cards, a card in row 2 gives
                    // (5.25 * 2) / 20 = 0.525 and a normalized position of 0.475, where 1 is the
                    // top. The scan keeps going, so the last matching entry sets the position.
                    float fFocusIndex = ((float)(_innerCount + 0.25) * i) / (float)_totalCardCount;
                    _scrollRect.verticalNormalizedPosition = 1 - fFocusIndex;
                }
            }
        }
        return false;
    }

    IEnumerator Refresh()
    {
        yield return new WaitForEndOfFrame();
        _scrollRect.verticalNormalizedPosition = 1;
        this.refresh();
    }

    public IEnumerator SearchUpgradeTs(int idx)
    {
        // Waits for the end of the frame so rows hold their current data and layout before
        // positions are read.
        yield return new WaitForEndOfFrame();

        //TStone을 띄울 마크를 찾아 저장
        for (int i = 0; i < _rows.Count; i++)
        {
            for (int j = 0; j < _rows[i]._containers.Length; j++)
            {
                if (_rows[i]._containers[j]._cardData.card_idx == idx)
                {
                    // Sums the local positions of the card and its five nearest ancestors, then
                    // adds a fixed offset. Any scale or rotation on those transforms is not
                    // applied.
                    _tsUpdateCard = _rows[i]._containers[j].gameObject.transform.localPosition + _rows[i]._containers[j].transform.parent.transform.localPosition + _rows[i]._containers[j].transform.parent.transform.parent.transform.localPosition + _rows[i]._containers[j].transform.parent.transform.parent.transform.parent.transform.localPosition + _rows[i]._containers[j].transform.parent.transform.parent.transform.parent.transform.parent.transform.localPosition + new Vector3(235f, -130f, 0f);
                    TutorialManager.instance.FirstDeck(_tsUpdateCard);
                    // The break leaves only the inner loop, so a match in another live row would
                    // call the tutorial again.
                    break;
                }
            }
        }
    }

    public int SearchUpgradeIdx()
    {
        // Returns the index of the first card, in data order, whose pieces reach the upgrade
        // requirement, or 0 when none does.
        for (int i = 0; i < _dataSource.Count; i++)
        {
            for (int j = 0; j < _dataSource[i].Count; j++)
            {
                if (_dataSource[i][j]._userCardData.piece >= GameUtils.GetNeedCardCountForUpgrade(_dataSource[i][j]._userCardData.level))
                {
                    return _dataSource[i][j]._userCardData.card_idx;
                }
            }
        }
        return 0;
    }

    void UpdatedItem(UIDeckCardRowItem updatedItem, int index)
    {
        // Rows whose index is past the end of the data skip SetData and keep their earlier
        // contents.
        if (_dataSource != null && _dataSource.Count > index)
        {
            updatedItem.SetData(_dataSource[index]);
        }
    }
}
