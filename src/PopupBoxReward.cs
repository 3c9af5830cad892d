/*
 * Shows reward boxes as UIBoxItem cells that grow in from zero scale through DOTween sequences.
 * SettingRwardBox destroys the old cells, creates one per RewardBox and starts a staggered reveal.
 * When _type is true, Claim first completes any running tweens and closes on the next press.
 * Otherwise each press completes running tweens and replays the pop of the box at _boxIdx, closing
 * once every box has been stepped through.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PopupBoxReward : Popup
{
    public static PopupBoxReward instance;
    public List<UIBoxItem> _boxItemList = new List<UIBoxItem>();
    public List<RewardBox> _rewardBoxList = new List<RewardBox>();
    public GameObject _goBoxItem;
    public Transform _tsSlotLayout;
    /// <summary>
    /// Shared id for every reveal sequence, so they can be checked and killed together.
    /// </summary>
    private readonly string BOX_REWARD_SEQ = "BOX_REWARD_SEQ";
    /// <summary>
    /// Next box to replay in step mode; reset to 0 each time the popup is enabled.
    /// </summary>
    uint _boxIdx = 0;
    public bool _type = true;

    void Start()
    {
        
    }

    public override void Awake() {
        base.Awake();
        instance = this;
    }

    public override void OnEnable() {
        base.OnEnable();

        _boxIdx = 0;
        
    }

    public void SettingRwardBox(List<RewardBox> rewardBoxList) {
        _rewardBoxList = rewardBoxList;

        // Old cells are destroyed first so that _boxItemList matches the new reward list one to
        // one.
        refreshItem();
        Init();
 
        ActItemScale();

    }

    public void Init() {
        for(int i = 0; i < _rewardBoxList.Count; ++i) {
            createItem(_rewardBoxList[i]);
        }
    }
 
    void refreshItem()
    {
        for (int i = 0; i < _boxItemList.Count; i++)
        {
            GameObject.Destroy(_boxItemList[i].gameObject);
        }
        _boxItemList.Clear();
    }
    void createItem(RewardBox rewardBox)
    {
        GameObject g = Instantiate(_goBoxItem) as GameObject;
        Transform t = g.transform;
        UIBoxItem p = g.GetComponent<UIBoxItem>();
        p.Init(rewardBox);
        t.SetParent(_tsSlotLayout);
        // Starts invisible; the reveal tween grows it to full size.
        t.localScale = new Vector3(0, 0, 0);
        t.localPosition = new Vector3(0, 0, 0);
        g.SetActive(true);
        _boxItemList.Add(p);
    }

    void ActItemScale(int boxIdx ) {
        _boxItemList[boxIdx].transform.localScale = new Vector3(0, 0, 0);
        Sequence sq = DOTween.Sequence();
        sq.SetId(BOX_REWARD_SEQ);

        
        // Box index 2 overshoots to 1.4 and settles back, taking 0.75s; every other box grows in
        // 0.25s.
        if (boxIdx == 2) {
            sq.Append(_boxItemList[boxIdx].transform.DOScale(new Vector3(1.4f, 1.4f, 1.4f), 0.4f));
            sq.Append(_boxItemList[boxIdx].transform.DOScale(new Vector3(1.0f, 1.0f, 1.0f), 0.35f));
        } else {
            sq.Append(_boxItemList[boxIdx].transform.DOScale(new Vector3(1.0f, 1.0f, 1.0f), 0.25f));
        }
   }
    void ActItemScale() {
        float f = 0.0f;

        for(int i = 0; i <  _boxItemList.Count;i++)     {
            _boxItemList[i].transform.localScale = new Vector3(0, 0, 0);
            Sequence sq = DOTween.Sequence();
            sq.SetId(BOX_REWARD_SEQ);
            // Each box's growth starts at offset f, which rises by 0.3s per box: box 0 at 0s, box
            // 1 at 0.3s, box 2 at 0.6s.
            sq.Insert(f, _boxItemList[i].transform.DOScale(new Vector3(1.0f, 1.0f, 1.0f), 0.25f));

            if( i == 888 ) {
                sq.Append(_boxItemList[i].transform.DOScale(new Vector3(1.4f, 1.4f, 1.4f), 0.4f));
                sq.Append(_boxItemList[i].transform.DOScale(new Vector3(1.0f, 1.0f, 1.0f), 0.35f));
                f += 1.0f;
            } else {
                f += 0.3f;
            }
        }
    }
    public void OnClickClaim()
    {
        if (_type)
        {
            // Kill with complete set to true jumps every reveal to its end, so the first press
            // skips the animation and the next press closes.
            if (DOTween.IsTweening(BOX_REWARD_SEQ) == false)
            {
                OnClose();
            }
            else
            {
                DOTween.Kill(BOX_REWARD_SEQ, true);
            }
            return;
        }

        if (_boxItemList.Count > _boxIdx) {
            DOTween.Kill(BOX_REWARD_SEQ, true);
            ActItemScale((int)_boxIdx);
            _boxIdx++;
        }
        else {
            OnClose();
        }
    }

    /// <summary>
    /// The back key behaves exactly like pressing Claim.
    /// </summary>
    public override void OnClickBackKey()
    {
        OnClickClaim();
    }
}
