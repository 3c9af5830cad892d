/*
 * Rebuilds the reward box items under a slot layout and pops them in one after another with
 * DOTween. SettingBoxInfo moves this object next to the layout and resets the reward list. It then
 * destroys the previous items, instantiates one UIBoxItem per reward from the _goBoxItem template
 * into the layout, and starts the scale animations. Every item begins at zero scale and stays
 * invisible until its own tween grows it.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public partial class ModuleReward : MonoBehaviour
{
    public void SettingBoxInfo(SpecBoxInfo specBoxInfo, Transform slotLayout)
    {
        _tsSlotLayout = slotLayout;
        transform.SetParent(_tsSlotLayout.parent);

        transform.localScale = new Vector3(0, 0, 0);
        transform.localPosition = new Vector3(0, 0, 0);
        
        List<RewardBox> rewardBoxes = new List<RewardBox>();
        _rewardBoxList.Clear();
        _rewardBoxList = rewardBoxes;
        
        
        RefreshItem();
        Init();
        ActItemScale();
    }
    
    public void Init()
    {
        for (int i = 0; i < _rewardBoxList.Count; i++)
        {
            CreateItem(_rewardBoxList[i]);
        }
    }

    private void RefreshItem()
    {
        for (int i = 0; i < _boxItemList.Count; ++i)
        {
            // Unity defers Destroy to the end of the frame, so the list is cleared right after the
            // loop to keep the old items out of the new animation pass.
            Destroy(_boxItemList[i].gameObject);
        }
        
        _boxItemList.Clear();
    }

    private void CreateItem(RewardBox rewardBox)
    {
        GameObject go = Instantiate(_goBoxItem);
        Transform ts = go.transform;
        UIBoxItem item = go.GetComponent<UIBoxItem>();
        item.Init(rewardBox);
        ts.SetParent(_tsSlotLayout);

        // Zero scale hides the new item until ActItemScale grows it to full size.
        ts.localScale = new Vector3(0, 0, 0);
        ts.localPosition =new Vector3(0,0,0);
        go.SetActive(true);
        _boxItemList.Add(item);
    }

    private void ActItemScale()
    {
        float delay = 0;
        for (int i=0; i<_boxItemList.Count; i++)
        {
            _boxItemList[i].transform.localScale = new Vector3(0, 0, 0);
            
            // Each item gets its own sequence tagged BOX_REWARD_SEQ, so all of them can be queried
            // or killed together by that id.
            Sequence sequence = DOTween.Sequence();
            sequence.SetId(BOX_REWARD_SEQ);
            
            // With the 0.3 second step, items 0, 1 and 2 start growing at 0, 0.3 and 0.6 seconds,
            // and each takes 0.25 seconds to reach full size.
            sequence.Insert(delay, _boxItemList[i].transform.DOScale(new Vector3(1, 1, 1), 0.25f));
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
}
