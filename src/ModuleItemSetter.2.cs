/*
 * Builds one ModuleItem under slotRayout per ModuleItemSetterData entry and fills each item from
 * the data at the same index. When the counts differ, all items are recreated. On enable, items
 * are refreshed and scale in one after another from zero.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;
using Spine.Unity;

public partial class ModuleItemSetter : MonoBehaviour {
	#region OnEnable & AddData
	void OnEnable() {
		Debug.Log(">>> ModuleItemSetter / OnEnable");
		Debug.Log("11111");
			RefreshItems();
		ActItemScale();
	}

	/// <summary>
	/// Item objects are rebuilt only when the number of items changes; otherwise the existing items
	/// are just refreshed with the new data.
	/// </summary>
	public void SetDataList(List<ModuleItemSetterData> dataList, float scaleGapTick = 0.300f) {
		this.scaleGapTick = scaleGapTick;
		this.dataList.Clear();
		this.dataList = dataList;

		if(itemList.Count != dataList.Count) {
			CreateItems();
		}
		else {
			RefreshItems();
		}
	}

	public void AddData(ModuleItemSetterData data) {
		dataList.Add(data);
		if(itemList.Count != dataList.Count) {
			CreateItems();
		}
		else {
			RefreshItems();
		}
	}
	#endregion

	#region ActItemScale
	/// <summary>
	/// A gap of 0 turns the pop-in off. Otherwise each item's start is delayed by one more gap; for
	/// example, with a gap of 0.3, three items start at 0, 0.3 and 0.6 s. The index 888 branch adds
	/// a larger pulse and a 1-second gap.
	/// </summary>
	void ActItemScale() {
		if(scaleGapTick==0) {
			return;
		}
		float tickGap = 0;
		for(int index = 0; index < itemList.Count; ++index) {
			itemList[index].transform.localScale = new Vector3(0, 0, 0);
			Sequence seq = DOTween.Sequence();
			seq.Insert(tickGap, itemList[index].transform.DOScale(new Vector3(1.0f, 1.0f, 1.0f), 0.25f));

			if(index == 888) {
				seq.Append(itemList[index].transform.DOScale(new Vector3(1.4f, 1.4f, 1.4f), 0.4f));
				seq.Append(itemList[index].transform.DOScale(new Vector3(1.0f, 1.0f, 1.0f), 0.35f));
				tickGap += 1;
			}
			else {
				tickGap += scaleGapTick;
			}
		}
	}
	#endregion

	#region Data Functions
	/// <summary>
	/// Returns null for an index past the end; negative indexes are not checked.
	/// </summary>
	public ModuleItemSetterData GetData(int index) {
		if(index < dataList.Count) {
			return dataList[index];
		}

		return null;
	}

	#endregion

	#region Item Cnt Control Functions
	void DestroyItems() {
		for(int idx = 0; idx < itemList.Count; ++idx) {
			Destroy(itemList[idx].gameObject);
		}
		itemList.Clear();
	}

	void CreateItems() {
		DestroyItems();

		for(int idx = 0; idx < dataList.Count; ++idx) {
			ModuleItem item = Instantiate(itemPrefab).GetComponent<ModuleItem>();
			item.transform.SetParent(slotRayout);
			item.transform.localPosition = Vector3.zero;
			item.transform.localScale = Vector3.one;
			itemList.Add(item);
		}
		RefreshItems();
	}

	/// <summary>
	/// Relies on itemList never being longer than dataList, which CreateItems keeps true.
	/// </summary>
	public void RefreshItems() {
		for(int idx = 0; idx < itemList.Count; ++idx) {
			itemList[idx].Refresh(dataList[idx]);
		}
	}
	#endregion
}
