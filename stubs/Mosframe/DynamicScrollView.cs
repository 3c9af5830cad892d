// Stand-in for Mosframe's DynamicScrollView (the open-source recycling scroll list, in the modified
// form this project's subclasses use: _additiveItemCount). It sits on a ScrollRect and keeps a few
// item views, clones of itemPrototype, in _containers; as the content scrolls, or on refresh(), it
// moves the views to the rows in sight and calls each view's IDynamicScrollViewItem.onUpdateItem
// with its row index. A view whose index is past totalItemCount is hidden. A change of
// totalItemCount is picked up on the next Update.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Mosframe
{
    public interface IDynamicScrollViewItem
    {
        void onUpdateItem(int index);
    }

    public abstract class DynamicScrollView : UIBehaviour
    {
        public enum Direction
        {
            Vertical,
            Horizontal
        }

        public int totalItemCount = 0;
        public RectTransform itemPrototype = null;

        protected Direction _direction = Direction.Vertical;
        protected LinkedList<RectTransform> _containers = new LinkedList<RectTransform>();
        protected ScrollRect _scrollRect;
        protected RectTransform _viewportRect;
        protected RectTransform _contentRect;
        protected float _itemSize;
        protected int _prevTotalItemCount = 0;
        // Views made beyond those that fit in the viewport, to cover rows partly in sight.
        protected int _additiveItemCount = 1;
        // Row index of the first view in _containers.
        private int _firstIndex;

        /// <summary>The viewport's length along the scroll direction.</summary>
        protected float viewportSize
        {
            get { return _direction == Direction.Vertical ? _viewportRect.rect.height : _viewportRect.rect.width; }
        }

        protected override void Awake()
        {
            base.Awake();
            _scrollRect = GetComponent<ScrollRect>();
            _viewportRect = _scrollRect.viewport != null ? _scrollRect.viewport : (RectTransform)transform;
            _contentRect = _scrollRect.content;
            if (itemPrototype != null)
                _itemSize = _direction == Direction.Vertical ? itemPrototype.rect.height : itemPrototype.rect.width;
        }

        protected override void Start()
        {
            base.Start();
            _prevTotalItemCount = totalItemCount;
            itemPrototype.gameObject.SetActive(false);
            int count = Mathf.CeilToInt(viewportSize / _itemSize) + _additiveItemCount;
            for (int i = 0; i < count; i++)
            {
                RectTransform item = Object.Instantiate(itemPrototype);
                item.SetParent(_contentRect, false);
                item.name = i.ToString();
                item.anchoredPosition = ItemPosition(i);
                _containers.AddLast(item);
                item.gameObject.SetActive(true);
                updateItem(i, item.gameObject);
            }
            resizeContent();
        }

        protected virtual void Update()
        {
            if (_contentRect == null || _itemSize <= 0f) return;
            if (totalItemCount != _prevTotalItemCount)
            {
                _prevTotalItemCount = totalItemCount;
                refresh();
                return;
            }
            if (FirstIndexInSight() != _firstIndex) refresh();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            _containers.Clear();
        }

        /// <summary>Shows the view for row index (hidden past the last row) and tells its items the index.</summary>
        public void updateItem(int index, GameObject itemObj)
        {
            if (index < 0 || index >= totalItemCount)
            {
                itemObj.SetActive(false);
                return;
            }
            itemObj.SetActive(true);
            foreach (IDynamicScrollViewItem item in itemObj.GetComponents<IDynamicScrollViewItem>())
                item.onUpdateItem(index);
        }

        /// <summary>Sizes the content to hold totalItemCount rows.</summary>
        public void resizeContent()
        {
            Vector2 size = _contentRect.sizeDelta;
            if (_direction == Direction.Vertical)
                _contentRect.sizeDelta = new Vector2(size.x, _itemSize * totalItemCount);
            else
                _contentRect.sizeDelta = new Vector2(_itemSize * totalItemCount, size.y);
        }

        /// <summary>Puts the views on the rows in sight, from the current scroll position, and updates each.</summary>
        public void refresh()
        {
            _firstIndex = FirstIndexInSight();
            int index = _firstIndex;
            foreach (RectTransform item in _containers)
            {
                item.anchoredPosition = ItemPosition(index);
                updateItem(index, item.gameObject);
                index++;
            }
            resizeContent();
        }

        // The first row in sight, kept so that the views still reach the last row.
        private int FirstIndexInSight()
        {
            float scrolled = _direction == Direction.Vertical ? _contentRect.anchoredPosition.y : -_contentRect.anchoredPosition.x;
            int first = Mathf.FloorToInt(scrolled / _itemSize);
            first = Mathf.Min(first, totalItemCount - _containers.Count);
            return Mathf.Max(first, 0);
        }

        private Vector2 ItemPosition(int index)
        {
            if (_direction == Direction.Vertical)
                return new Vector2(itemPrototype.anchoredPosition.x, -_itemSize * index);
            return new Vector2(_itemSize * index, itemPrototype.anchoredPosition.y);
        }
    }

    /// <summary>The vertical list.</summary>
    public class DynamicVScrollView : DynamicScrollView
    {
        protected override void Awake()
        {
            _direction = Direction.Vertical;
            base.Awake();
        }
    }
}
