using DG.Tweening;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CvsWstone:FullScreen
{
    public static CvsWstone instance;
    public Transform _root;
    public UIWstoneCell[] _stoneList;
    public Text _txtDoubleStone;
    public Text _txtDoublePrice;
    public Text _txtDoubleDesc;
    private bool _initCheck;
    private int _doubleStonePrice;
    private int _doubleStoneCnt;
    public Button _btnDoubleBuy;
    private Vector3[] _startPos = new Vector3[2];

    /// <summary>
    /// Runs with the stone type after each stone refresh (the lobby's stone doubler banner
    /// listens).
    /// </summary>
    public Action<eWstoneType> UpdateStoneCallback;

    /// <summary>
    /// Where the chest root rests; screens move it with OnCanvasMoveY.
    /// </summary>
    [HideInInspector]
    public Vector3 _originalChestRootLocalPos;

    /// <summary>
    /// The wonder-stone (Wstone) cell of _stoneList.
    /// </summary>
    [HideInInspector]
    public UIWstoneCell _wonderStoneChest;

    /// <summary>
    /// 초코 조각, 초코 별 이펙트 보여질 월드좌표
    /// </summary>
    public Vector3 GetStoneWorldStartPos(eWstoneType stoneType)
    {
        // _startPos holds two entries, so only stone types cast to 0 or 1 are valid here.
        return _startPos[(int)stoneType];
    }

    /// <summary>
    /// 초코 조각, 초코 별 이펙트 보여질 월드좌표
    /// </summary>
    public void SetStoneWorldStartPos(eWstoneType stoneType,Vector3 worldStartPos)
    {
        _startPos[(int)stoneType] = worldStartPos;
    }

    public void SetSortingOrder(int order)
    {
        for(int i=0; i<_stoneList.Length; i++)
        {
            // Cells are drawn one order above the given value.
            _stoneList[i].SetSortingOrder(order + 1);
        }
    }

    public void UseStone(eWstoneType type, int cnt)
    {
        _stoneList[(int)type].UseStone(cnt);
    }

    public void RefreshWstone(int idx = 0,System.Action endCallback = null)
    {
        // Unity cannot start a coroutine on an inactive GameObject, so the refresh is skipped
        // while the panel is hidden.
        if( !_gameObject.activeSelf)
        {
            return;
        }
        StartCoroutine( RefreshWstoneByCoroutine( idx, endCallback));
    }

    /// <summary>
    /// Refreshes one stone's cell; with ani the gained stones fly into it.
    /// </summary>
    public void RefreshWstone(eWstoneType stoneType, bool ani = true, System.Action endCallback = null)
    {
        if( !_gameObject.activeSelf)
        {
            return;
        }
        StartCoroutine( RefreshWstoneByCoroutine( (int)stoneType, endCallback, ani));
    }

    /// <summary>
    /// Moves the chest root to the local height y, for screens that slide it with their panels.
    /// </summary>
    public Tween OnCanvasMoveY(float y, float time)
    {
        return _root.DOLocalMoveY(y, time);
    }
    public override void Awake()
    {
        base.Awake();

        instance = this;
        _btnDoubleBuy.onClick.AddListener(OnClickBuyDouble);

        _originalChestRootLocalPos = _root.localPosition;
        _wonderStoneChest = _stoneList[(int)eWstoneType.Wstone];
    }

    public void OnClickBuyDouble()
    {
        if (MNUserData.instance.jewel >= _doubleStonePrice)
        {
            MNNetwork.instance.Protocol_game_buy_product_Req(27, 6, 6, 0);
            MNNetwork.instance.SendFirstPacketInProtocolQueue();
        }
        else
        {
            PopupGoldJewelCharge cs = MNUI.instance.OnActiveCanvas(eCanavs.PopupGoldJewelCharge) as PopupGoldJewelCharge;
            cs.Init(10501);
        }
    }

    IEnumerator RefreshWstoneByCoroutine(int index, Action endCallback, bool animation = true)
    {
        yield return new WaitForEndOfFrame();
        _stoneList[index].RefreshStone(animation, endCallback);
        // The count only animates when the stored value differs from the user data. Otherwise the
        // text is set directly.
        if (_doubleStoneCnt - MNUserData.instance.w_stone_double != 0)
        {
            _txtDoubleStone.DOTextInt(_doubleStoneCnt, MNUserData.instance.w_stone_double, 1.0f, (int it) =>
            {
                return String.Format("{0}", Util.GetThousandCommaText(it));
            }
        ).SetEase(Ease.Linear);

        }
        else
        {
            _txtDoubleStone.text = Util.GetThousandCommaText(MNUserData.instance.w_stone_double);
        }
        // This must run after the tween starts, because the tween counts up from the old value and
        // the next refresh starts from this one.
        _doubleStoneCnt = MNUserData.instance.w_stone_double;

        if (UpdateStoneCallback != null)
        {
            UpdateStoneCallback((eWstoneType)index);
        }
    }
}
