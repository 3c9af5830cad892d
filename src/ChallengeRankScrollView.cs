/*
 * Shows challenge ranking rows in a recycled vertical list. Start creates only enough rows to fill
 * the viewport plus three. Each row calls UpdatedItem with its index to pull its entry from the
 * list given to SetDataSource. SetDataSource sets the item count and then, after the frame ends,
 * scrolls to the top and refreshes.
 */
using System.Collections;
using System.Collections.Generic;
using Mosframe;
using UnityEngine;
using UnityEngine.UI;

public class ChallengeRankScrollView : DynamicVScrollView
{
	[SerializeField]
	private ChallengeScrollUserItem _userItem;

	private List<ChallengeRankItem> _dataSource;

	protected override void Start()
	{
		itemPrototype.gameObject.SetActive(value: false);
		_prevTotalItemCount = totalItemCount;
		// For example, a 500-unit viewport with 100-unit items creates 8 rows. The cast truncates
		// any fraction before the three spares are added.
		int num = (int)(viewportSize / _itemSize) + 3;
		for (int i = 0; i < num; i++)
		{
			ChallengeScrollUserItem challengeScrollUserItem = Object.Instantiate(_userItem);
			RectTransform component = challengeScrollUserItem.GetComponent<RectTransform>();
			component.SetParent(_contentRect, worldPositionStays: false);
			component.name = i.ToString();
			// Direction 0 stacks rows downward at -itemSize times i. Any other direction lays them
			// out horizontally.
			component.anchoredPosition = ((_direction != 0) ? new Vector2(_itemSize * (float)i, itemPrototype.anchoredPosition.y) : new Vector2(itemPrototype.anchoredPosition.x, (float)(-_itemSize) * (float)i));
			_containers.AddLast(component);
			component.gameObject.SetActive(value: true);
			challengeScrollUserItem.AttachObserver(UpdatedItem);
			updateItem(i, component.gameObject);
		}
		resizeContent();
	}

	private void OnDestroy()
	{
		_dataSource = null;
	}

	public void SetDataSource(List<ChallengeRankItem> dataSource)
	{
		totalItemCount = dataSource.Count;
		_dataSource = dataSource;
		StartCoroutine(Refresh());
	}

	private IEnumerator Refresh()
	{
		// Waiting for the end of the frame lets the layout settle before the scroll position is
		// reset.
		yield return new WaitForEndOfFrame();
		GetComponent<ScrollRect>().verticalNormalizedPosition = 1f;
		refresh();
	}

	private void UpdatedItem(ChallengeScrollUserItem updatedItem, int index)
	{
		// Rows whose index lies past the data, or rows updated before any data is set, are left
		// unchanged.
		if (_dataSource != null && _dataSource.Count > index)
		{
			updatedItem.SetData(_dataSource[index]);
		}
	}
}
