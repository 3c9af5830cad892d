/*
 * Reward box popup that creates one UIBoxItem per reward and reveals the items with scale tweens
 * tagged BOX_REWARD_SEQ. When _type is true, the constructor's default, SettingRwardBox pops all
 * items in with staggered starts. In that mode Claim first completes any running reveal and closes
 * only on a later press, once nothing is tweening. When _type is false, each Claim reveals the
 * next item at _boxIdx, and the Claim after the last item closes the popup. The back key behaves
 * like Claim.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public partial class PopupBoxReward : Popup
{
    public PopupBoxReward() : base()
    {
        _boxItemList = new List<UIBoxItem>();
        _rewardBoxList = new List<RewardBox>();
        
        BOX_REWARD_SEQ = "BOX_REWARD_SEQ";
        _type = true;
    }
    
    void Start()
    {
    }

    public override void Awake()
    {
        base.Awake();
        instance = this;
    }

    public override void OnEnable()
    {
        base.OnEnable();
        // Reopening the popup restarts the one-at-a-time reveal from the first box.
        _boxIdx = 0;
    }

    public void SettingRwardBox(List<RewardBox> rewardBoxList)
    {
        _rewardBoxList = rewardBoxList;
        // Old items are destroyed before new ones are built, and the animation starts only after
        // every new item exists.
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

        ts.localScale = new Vector3(0, 0, 0);
        ts.localPosition =new Vector3(0,0,0);
        go.SetActive(true);
        _boxItemList.Add(item);
    }

    private void ActItemScale(int boxIdx)
    {
        _boxItemList[boxIdx].transform.localScale = new Vector3(0, 0, 0);
        
        Sequence sequence = DOTween.Sequence();
        sequence.SetId(BOX_REWARD_SEQ);

        // The item at index 2 overshoots to 1.4 and then returns to 1 over 0.75 s. Every other
        // index grows straight to 1 in 0.25 s.
        if (boxIdx == 2)
        {
            sequence.Append(_boxItemList[boxIdx].transform.DOScale(new Vector3(1.4f, 1.4f, 1.4f), 0.4f));
            sequence.Append(_boxItemList[boxIdx].transform.DOScale(new Vector3(1f, 1f, 1f), 0.35f));
        }
        else
        {
            sequence.Append(_boxItemList[boxIdx].transform.DOScale(new Vector3(1, 1, 1), 0.25f));
        }
    }
    
    private void ActItemScale()
    {
        float delay = 0;
        for (int i=0; i<_boxItemList.Count; i++)
        {
            _boxItemList[i].transform.localScale = new Vector3(0, 0, 0);
            
            Sequence sequence = DOTween.Sequence();
            sequence.SetId(BOX_REWARD_SEQ);
            
            
            // Items start 0.3 s apart, so with three items the last one starts at 0.6 s and
            // finishes at 0.85 s.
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

    public void OnClickClaim()
    {
        if (_type)
        {
            if (DOTween.IsTweening(BOX_REWARD_SEQ) == false)
            {
                base.OnClose();
            }
            else
            {
                // Kill with complete set to true jumps every tagged tween to its end scale. The
                // first press during the reveal therefore shows all items, and the next press
                // closes the popup.
                DOTween.Kill(BOX_REWARD_SEQ, true);
            }
        }
        else
        {
            if (_boxItemList.Count > _boxIdx)
            {
                // The previous item's tween is finished before the next one starts, so a quick
                // press never leaves an item part-way grown.
                DOTween.Kill(BOX_REWARD_SEQ, true);
                ActItemScale((int)_boxIdx);
                _boxIdx++;
            }
            else
            {
                // base.OnClose here resolves to Popup's OnClose, so the popup still plays its
                // shrink animation and close sound.
                base.OnClose();
            }
        }
    }
    
    public override void OnClickBackKey()
    {
        OnClickClaim();
    }
}
