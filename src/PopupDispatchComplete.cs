/*
 * Confirms a dispatch step that has a cost, optionally lists the mission's rewards, and runs the
 * caller's callback when the player accepts. Init stores the callback and the jewel amount to
 * check, shows the cost, and then either fills reward cells from the mission data or shows the
 * given text with no rewards. OnClickOk runs the callback and closes only when the user holds
 * enough jewels. OnClose clears the callback so it cannot fire after closing.
 */
using UnityEngine;

public class PopupDispatchComplete : Popup
{
    [SerializeField] private CellReward[] _rewardCells;
    public TxtCost _txtCostConfirm;

    private int _missionIndex;

    private int _needJewel;
    private System.Action _okCallback;

    public UnityEngine.UI.Text _txtDesc;

    public void Init(DspchMissionData data, int goodsType, int cnt, System.Action okCallback, string txtStr = "")
    {
        // cnt is the jewel cost that OnClickOk checks only when goodsType is jewels; other costs
        // were checked by the caller.
        _needJewel = (eGoodsType)goodsType == eGoodsType.Jewel ? cnt : 0;
        _txtCostConfirm.Init((eGoodsType)goodsType, cnt);
        _okCallback = okCallback;

        // All cells are hidden first so a call with null data shows no rewards left over from an
        // earlier Init.
        for (int i = 0; i < _rewardCells.Length; ++i)
        {
            _rewardCells[i].gameObject.SetActive(false);
        }

        if (null != data)
        {
            // The description sits lower, at y -36, when rewards are listed, and higher, at y 10,
            // when only text is shown.
            _txtDesc.transform.localPosition = new Vector2(_txtDesc.transform.localPosition.x, -36f);
            _txtDesc.text = MNSpecData.instance.GetText(1782);
            _missionIndex = data.Idx;
            for (int i = 0; i < _rewardCells.Length; ++i)
            {
                // A reward type of 0 marks an empty slot. RewardTypes and RewardCounts need at
                // least as many entries as _rewardCells.
                if (0 != data.RewardTypes[i])
                {
                    _rewardCells[i].Init((eGoodsType)data.RewardTypes[i], data.RewardCounts[i]);
                    _rewardCells[i].gameObject.SetActive(true);
                }
                else
                {
                    _rewardCells[i].gameObject.SetActive(false);
                }
            }
        }
        else
        {
            _txtDesc.transform.localPosition = new Vector2(_txtDesc.transform.localPosition.x, 10f);
            _txtDesc.text = txtStr;
        }
    }

    public void OnClickOk()
    {
        // For a non-jewel cost, _needJewel is 0, so this check passes for any non-negative jewel
        // count.
        if (MNUserData.instance.jewel < _needJewel)
        {
            // The charge popup opens when jewels run short, and the callback does not run.
            PopupGoldJewelCharge charge = MNUI.instance.OnActiveCanvas(eCanavs.PopupGoldJewelCharge, true) as PopupGoldJewelCharge;
            charge.Init(10501);
            return;
        }

        if (null != _okCallback)
        {
            _okCallback();
        }
        OnClose();
    }

    public override void OnClose()
    {
        base.OnClose();
        _okCallback = null;
    }
}
