/*
 * Builds one reward cell per access-reward spec entry under a parent object each time the panel is
 * enabled, and updates a time label every frame. The label shows accumulated connection time until
 * it reaches the last entry's threshold, and then shows a text plus the refresh expiry time.
 * DoAfterByConnectRewardReceive looks up a cell by index. For box or card rewards it then opens
 * the box or shows an alert.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIAccessReward : MonoBehaviour
{
    /// <summary>
    /// Filled by CreateCells in spec-list order, so an index into the spec list is also an index
    /// here.
    /// </summary>
    [HideInInspector] public List<UIAccessRewardCell> _cellList = new List<UIAccessRewardCell>();

    public static UIAccessReward instance;
    public UIAccessRewardCell _accessRwdCellObj;
    public GameObject _cellParentObj;
    public Text _txtRefreshTime;

    public void Awake()
    {
        // Each new instance replaces the static reference, so it points at the latest awakened
        // panel.
        instance = this;
    }

    public void OnEnable()
    {
        CreateCells();
        _txtRefreshTime.text = Util.GetReplaceTime3(MNUserData.instance._connectAccumulateTime);
    }

    private void Update()
    {
        // Takes the final entry's Time as the end threshold; the list must be non-empty, or the
        // Count - 1 index throws.
        int lastTime = MNSpecData.instance._specAccessRewardList[MNSpecData.instance._specAccessRewardList.Count - 1].Time;
        if (MNUserData.instance._connectAccumulateTime >= lastTime)
        {
            _txtRefreshTime.text = string.Format("{0}:{1}", MNSpecData.instance.GetText(1009), Util.GetReplaceTime(MNUserData.instance._expireRefreshTime));
            return;
        }
        _txtRefreshTime.text = Util.GetReplaceTime3(MNUserData.instance._connectAccumulateTime);
    }

    private void CreateCells()
    {
        // Old cells are destroyed first, so enabling the panel repeatedly does not stack duplicate
        // cells.
        for (int i = 0; i < _cellList.Count; ++i)
        {
            Destroy(_cellList[i].gameObject);
        }
        _cellList.Clear();

        for (int i = 0; i < MNSpecData.instance._specAccessRewardList.Count; ++i)
        {
            GameObject obj = Instantiate(_accessRwdCellObj).gameObject;
            Transform tr = obj.transform;
            tr.gameObject.SetActive(true);

            UIAccessRewardCell cell = obj.GetComponent<UIAccessRewardCell>();

            tr.SetParent(_cellParentObj.transform);
            // SetParent keeps world transform by default, so the local scale is reset to one after
            // parenting.
            tr.localScale = Vector3.one;
            
            cell.Init(MNSpecData.instance._specAccessRewardList[i]);
            _cellList.Add(obj.GetComponent<UIAccessRewardCell>());
        }
    }

    /// <summary>
    /// idx is a position in _cellList. Gold, Jewel and Energy need no action here. Card takes the
    /// first existing card, otherwise the first new card, from add_card.
    /// </summary>
    public void DoAfterByConnectRewardReceive(int idx)
    {
        SpecAccessReward itemInfo = _cellList[idx]._accessRwdInfo;
        eGoodsType itemType = (eGoodsType)itemInfo.ItemType;

        switch (itemType)
        {
            case eGoodsType.Gold:
            case eGoodsType.Jewel:
            case eGoodsType.Energy:
                break;

            case eGoodsType.Box:
                MNNetwork.instance.OpenRewardBox(MNSpecData.instance._refreshGoodsCardInfo.goodsDt ,MNSpecData.instance._refreshGoodsCardInfo.add_card, itemInfo.Idx);
                break;

            case eGoodsType.Card:
                CardBasic card = null;

                if (MNSpecData.instance._refreshGoodsCardInfo.add_card.exist_card.Count > 0)
                {
                    card = MNSpecData.instance.GetCardData(MNSpecData.instance._refreshGoodsCardInfo.add_card.exist_card[0].Idx);
                }
                else if (MNSpecData.instance._refreshGoodsCardInfo.add_card.new_card.Count > 0)
                {
                    card = MNSpecData.instance.GetCardData(MNSpecData.instance._refreshGoodsCardInfo.add_card.new_card[0].Idx);
                }

                // A count above one uses the text that has a count placeholder, for example "x3";
                // a count of one uses the single-item text.
                if (itemInfo.Cnt > 1)
                {
                    MNRes.instance.ShowSimpleAlert(string.Format(MNSpecData.instance.GetText(600), MNSpecData.instance.GetText(card.eCard.ToString()), itemInfo.Cnt), 1180.0f);
                }
                else
                {
                    MNRes.instance.ShowSimpleAlert(string.Format(MNSpecData.instance.GetText(599), MNSpecData.instance.GetText(card.eCard.ToString())), 1180.0f);
                }
                break;
        }
    }
}
