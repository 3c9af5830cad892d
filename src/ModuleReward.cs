/*
 * Places a reward module beside a slot layout, fills that layout with one UIBoxItem per RewardBox
 * in _rewardBoxList, and plays a staggered pop-in on them. SettingBoxInfo runs the steps in order:
 * RefreshItem destroys the items from an earlier call, Init instantiates new ones at zero scale,
 * and ActItemScale scales them up. All the sequences share the BOX_REWARD_SEQ id, so DOTween can
 * address them together.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ModuleReward : MonoBehaviour
{
    public GameObject _goBoxItem;
    public Transform _tsSlotLayout;
    
    public List<UIBoxItem> _boxItemList = new List<UIBoxItem>();

    public List<RewardBox> _rewardBoxList = new List<RewardBox>();

    public bool _type = true;
    private readonly string BOX_REWARD_SEQ = "BOX_REWARD_SEQ";

    #region Param
    public void SettingBoxInfo(SpecRewardBoxInfo specBoxInfo, Transform slotLayout)
    {
        _tsSlotLayout = slotLayout;

        // The module goes under the layout's parent, so it sits beside the slots rather than among
        // them.
        transform.SetParent(_tsSlotLayout.parent);
        transform.localScale = new Vector3(0, 0, 0);
        transform.localPosition = new Vector3(0, 0, 0);

        List<RewardBox> rewardBoxList = new List<RewardBox>();
        
        _rewardBoxList.Clear();
        _rewardBoxList = rewardBoxList;

        RefreshItem();
        Init();

        ActItemScale();
    }
    #endregion

    #region Function
    public void Init()
    {
        for (int i = 0; i < _rewardBoxList.Count; i++)
        {
            CreateItem(_rewardBoxList[i]);
        }
    }

    void RefreshItem()
    {
        for (int i = 0; i < _boxItemList.Count; i++)
        {
            Destroy(_boxItemList[i].gameObject);
        }

        _boxItemList.Clear();
    }

    private void CreateItem(RewardBox rewardBox)
    {
        GameObject go = Instantiate(_goBoxItem) as GameObject;
        Transform goTransform = go.transform;
        UIBoxItem boxItem = go.GetComponent<UIBoxItem>();
        boxItem.Init(rewardBox);
        goTransform.SetParent(_tsSlotLayout);
        // Items start invisible at zero scale until ActItemScale grows them.
        goTransform.localScale = new Vector3(0, 0, 0);
        goTransform.localPosition = new Vector3(0, 0, 0);
        go.SetActive(true);
        _boxItemList.Add(boxItem);
    }

    // 아이템 보상들 연출연
    private void ActItemScale()
    {
        float delay = 0.0f;
        
        for (int i = 0; i < _boxItemList.Count; i++)
        {
            _boxItemList[i].transform.localScale = new Vector3(0, 0, 0);

            // Each item gets its own sequence, and Insert places its 0.25 s scale-up at the
            // running delay; with the 0.3 s step, the third item starts at 0.6 s. Index 888 alone
            // gets an extra 1.4x pop and return, and pushes the next item 1 s later.
            Sequence sequence = DOTween.Sequence();
            sequence.id = BOX_REWARD_SEQ;
            sequence.Insert(delay, _boxItemList[i].transform.DOScale(new Vector3(1f, 1f, 1f), 0.25f));

            if (i == 888)
            {
                sequence.Append(_boxItemList[i].transform.DOScale(new Vector3(1.4f, 1.4f, 1.4f), 0.4f));
                sequence.Append(_boxItemList[i].transform.DOScale(new Vector3(1f, 1f, 1f), 0.35f));

                delay += 1f;
            }
            else
            {
                delay += 0.3f;
            }
        }

    }
    #endregion
}
