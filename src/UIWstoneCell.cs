/*
 * Shows one stone counter, either star or normal, and progress toward opening a box, where every
 * _stoneOpenCnt stones make one box. RefreshStone compares the user's stone total with the shown
 * count plus stones still in flight and passes the difference to ShotWStone, which flies pooled
 * stone objects into the counter and commits the count when the first one lands. A click asks the
 * server to open a box and deducts stones only in the response callback. The static _tweenIng flag
 * is shared by every cell and blocks clicks while any fly animation runs.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;
using System;

public class UIWstoneCell : MonoBehaviour
{
    public Button _btn;
    public eWstoneType _eWstoneType;
    public Text _txtCnt;
    public Transform _tsBox;
    public Transform _tsStone;
    public GameObject _noti;
    public GameObject _gettableBg;
    public GameObject _normalBg;
    public Text _txtBoxCnt;
    public Slider _slider;
    public GameObject _slideFull;
    public Transform _effRoot;
    public Image _boxImage;

    /// <summary>
    /// Stones needed per box; RefreshText divides by it, so the spec option must parse to a
    /// positive number.
    /// </summary>
    private int _stoneOpenCnt;
    private int _boxIdx;
    /// <summary>
    /// Spread offsets for flying stones; ShotWStone cycles through indexes 0 to 4, so at least five
    /// entries are needed.
    /// </summary>
    public Vector2[] _path = new Vector2[5];
    /// <summary>
    /// Static, so one cell's animation also blocks clicks on the other cell.
    /// </summary>
    private static bool _tweenIng = false;


    [SerializeField]
    private SpeechBubbleController _spcbubble;
    private string _tooltipStr;
    private Transform _transform;

    void Awake()
    {
        if(_eWstoneType == eWstoneType.StarWstone)
        {
            // int.Parse throws if the spec option is not a whole number.
            _boxIdx = int.Parse(MNSpecData.instance.GetOption(eOptionType.SWstoneBoxIdx).option_value);
            _stoneOpenCnt = int.Parse(MNSpecData.instance.GetOption(eOptionType.SWstoneOpenCnt).option_value);
            _tooltipStr = MNSpecData.instance.GetText("swstone_box_info");
        }
        else
        {
            _boxIdx = int.Parse(MNSpecData.instance.GetOption(eOptionType.WstoneBoxIdx).option_value);
            _stoneOpenCnt = int.Parse(MNSpecData.instance.GetOption(eOptionType.WstoneOpenCnt).option_value);
            _tooltipStr = MNSpecData.instance.GetText("wstone_box_info");
        }

        var boxdata = MNSpecData.instance.GetSpecBoxInfo(_boxIdx);
        if (boxdata != null)
        {
            _boxImage.sprite = ResourceLoader.LoadBoxPartSprite(boxdata.BoxImg, 3);
            _boxImage.SetNativeSize();
        }

        if (_transform == null)
            _transform = transform;

        _btn.onClick.AddListener(OnClickBtn);

        if (_eWstoneType == eWstoneType.StarWstone)
            _cnt = MNUserData.instance.sw_stone;
        else
            _cnt = MNUserData.instance.w_stone;

        RefreshText(); 

        _tweenIng = false;

        _spcbubble.SetCondition(ToolTipCondition);
        _spcbubble.useLocalizeData = false;
    }

    public void ForceHideSpeechBubble()
    {
        _spcbubble.ForceHide();
    }

    /// <summary>
    /// Only adjusts the local display; the server-side total is updated elsewhere.
    /// </summary>
    public void UseStone(int cnt)
    {
        _cnt -= cnt;
        RefreshText();
    }
    
    public void SetSortingOrder(int order)
    {
    }

    private int _cnt = 0;
    /// <summary>
    /// Stones already launched but not yet landed; added when flights start and moved into _cnt
    /// when the first stone arrives.
    /// </summary>
    private int _pendingCnt = 0;

    /// <summary>
    /// Sw스톤, W스톤 새로고침만
    /// </summary>
    Action _endCallback = null;
    public void RefreshStone(bool animation, Action endCallback)
    {
        _endCallback = endCallback;

        int cnt = 0;

        // Example: _cnt 5, _pendingCnt 3, sw_stone 8 gives a difference of 0, so stones in flight
        // are not counted twice and the callback fires at once.
        if (_eWstoneType == eWstoneType.StarWstone && MNUserData.instance.sw_stone != _cnt + _pendingCnt)
        {
            cnt = MNUserData.instance.sw_stone - _cnt - _pendingCnt;
        }
        else if (_eWstoneType == eWstoneType.Wstone && MNUserData.instance.w_stone != _cnt + _pendingCnt)
        {
            cnt = MNUserData.instance.w_stone - _cnt - _pendingCnt;
        }
        ShotWStone(cnt,animation);
        
    }

    /// <summary>
    /// cntCheck 에는 증가한 스톤 개수 입력
    /// </summary>
    /// <param name="cntCheck"></param>
    /// <param name="duration"></param>
    public void RefreshText(int cntCheck = 0, float duration = 0f)
    {
        // Example with _stoneOpenCnt 10 and _cnt 23: two boxes, slider target 0.3, text "3/10".
        var refreshBox = (_cnt / _stoneOpenCnt);
        if (refreshBox < 1000)
            _txtBoxCnt.text = refreshBox.ToString();
        else
            _txtBoxCnt.text = "999+";

        if (refreshBox > 0)
        {
            _gettableBg.SetActive(true);
            _normalBg.SetActive(false);
            _slideFull.SetActive(false);
            _noti.SetActive(true);
        }else{
            _gettableBg.SetActive(false);
            _normalBg.SetActive(true);
            _noti.SetActive(false);
        }
        _slideFull.SetActive(false);

        bool spin = false;
        //cntCheck 가 0이면 개수 증가가 일어나지 않은 것이므로
        int OldRemain = (_cnt - cntCheck) % _stoneOpenCnt; //이전 나머지
        int NewRemain = (_cnt % _stoneOpenCnt); //현재 나머지
        if(duration != 0f && OldRemain >= NewRemain)
        {
            spin = true;
            Sequence sq = DOTween.Sequence();
            // Both leg durations use the slider value at build time, so together they last
            // duration; the first fills to 1 and resets to 0, the second rises to the new
            // fraction.
            sq.Append(DOTween.To(()=>_slider.value ,x=>_slider.value = x,1,duration*(1f-_slider.value)).SetEase(Ease.Linear).OnComplete(()=> _slider.value = 0));
            sq.Append(DOTween.To(()=>_slider.value ,x=>_slider.value = x,(float)NewRemain/ (float)_stoneOpenCnt,duration*(_slider.value)).SetEase(Ease.Linear));
        }
        else
        {
            spin = false;
            DOTween.To(()=>_slider.value ,x=>_slider.value = x,(float)NewRemain/ (float)_stoneOpenCnt,duration);
        }

        if(cntCheck != 0f)
        {
            if(!spin)
            {
                _txtCnt.DOTextInt(OldRemain, NewRemain, duration, 
                    (it) => string.Format("{0}/{1}", it.ToString(), _stoneOpenCnt.ToString())
                    ).SetEase(Ease.Linear);
            }
            else
            {
                Sequence sq = DOTween.Sequence();
                // Text counts up to the box size, then restarts from 0, each half taking half the
                // duration.
                sq.Append(_txtCnt.DOTextInt(OldRemain, _stoneOpenCnt, duration/2f, 
                    (it) => string.Format("{0}/{1}", it.ToString(), _stoneOpenCnt.ToString())
                    ).SetEase(Ease.Linear));
                sq.Append(_txtCnt.DOTextInt(0, NewRemain, duration/2f, 
                    (it) => string.Format("{0}/{1}", it.ToString(), _stoneOpenCnt.ToString())
                    ).SetEase(Ease.Linear));
            }
        }
        else
        {
            // Without an increase the text is set directly to the remainder.
            _txtCnt.text = string.Format("{0}/{1}", (_cnt % _stoneOpenCnt).ToString(), _stoneOpenCnt.ToString());
        }
    }

    
    public void ShotWStone(int cnt, bool animation)
    {
        if(animation==false)
        {
            ShotWStoneWithoutAni(cnt);
            return;
        }

        // Nothing gained: the pending callback runs immediately and is cleared so it cannot fire
        // twice.
        if(cnt==0)
        {
            if(_endCallback != null)
            {
                _endCallback();
                _endCallback = null;
            }

            return;
        }

        
        if (_eWstoneType == eWstoneType.StarWstone)
            MGSound.instance.playEff("tws_sfx_lobby_star_token");
        else
            MGSound.instance.playEff("tws_sfx_lobby_hexa_token");

        GameObject txtgoods;
        txtgoods = MNObjectPool.Instance.PopFromPool("TXTGoods", null);

        txtgoods.GetComponent<TXTGoods>().Init(cnt, CvsBottomChest.instance.GetStoneWorldStartPos(_eWstoneType), 34, true, _transform, 1f);
        int idx = cnt;
        // The callback is moved into a local captured by every stone closure, freeing _endCallback
        // for the next RefreshStone; clearing the shared local after calling keeps it to one call.
        Action endCb = _endCallback;
        _endCallback = null;
        _pendingCnt += cnt;

        if(_eWstoneType != eWstoneType.StarWstone)
        {
            // Normal stones fly one object per four gained, star stones one each; example: 10
            // normal stones fly 2, 3 normal stones fly 1 after the minimum below.
            idx = cnt / 4;
        }

        if(idx <= 0)
            idx = 1;


        if(idx>0)
            _tweenIng = true;


        for (int i = 0; i < idx; i++)
        {
            int index = i;
            DG.Tweening.DOTween.Sequence()
                .InsertCallback((index + 1) * 0.07f, () =>
                {

                    string strUnitStone = null;

                    if(_eWstoneType == eWstoneType.StarWstone)
                        strUnitStone = "StarWstone";
                    else
                        strUnitStone = "Wstone";


                    var wstone = MNObjectPool.Instance.PopFromPool(strUnitStone, null);
                    wstone.transform.SetParent(_effRoot);

                    wstone.transform.localScale = new Vector3(1, 1, 1);
                    wstone.transform.position = CvsBottomChest.instance.GetStoneWorldStartPos(_eWstoneType);
                    wstone.transform.SetAsLastSibling();
                    wstone.SetActive(true);

                    // Cycles the five path entries; index 7 uses _path[2].
                    Vector2 target = _path[index > 4 ? index - (index / 5 * 5) : index];

                    // Random.Range with ints excludes the upper bound, so the jitter is -15 to 14
                    // on each axis.
                    target = new Vector2(wstone.transform.localPosition.x + target.x + UnityEngine.Random.Range(-15,15), wstone.transform.localPosition.y + target.y + UnityEngine.Random.Range(-15,15) );

                    DG.Tweening.Sequence seq = DG.Tweening.DOTween.Sequence();
                    seq.Append(wstone.transform.DOLocalMove(target, 0.7f));
                    seq.AppendCallback(()=>
                    {

                        // Star stones end the caller's wait when the first stone finishes
                        // spreading; normal stones wait until the last one lands.
                        if(index == 0 && _eWstoneType == eWstoneType.StarWstone)
                        {
                            if(endCb != null)
                            {
                                endCb();
                                endCb = null;
                            }
                        }
                    });
                    seq.Append(
                            wstone.transform.DOMove(_tsStone.position, 0.7f).SetDelay(0.1f).SetEase(Ease.InQuart).OnComplete(
                                () => 
                                {
                                    MGSound.instance.playEff("tws_sfx_lobby_all_count");
                                    Util.ScaleTween(_tsStone, 0);
                                    Util.ScaleTween(_noti.transform, 0);

                                    // Only the first arrival commits the whole gain and animates
                                    // the bar for a time scaled by the number of flying stones.
                                    if (index == 0)
                                    {
                                        _pendingCnt -= cnt;
                                        _cnt += cnt;
                                        RefreshText(cnt, idx * 0.07f); //진행바 갱신
                                    }

                                    // The last stone to land releases the click lock.
                                    if(index == idx-1) //마지막일때
                                    {
                                        _tweenIng = false;

                                        if(endCb != null &&_eWstoneType == eWstoneType.Wstone)
                                        {
                                            endCb();
                                            endCb = null;
                                        }
                                    }
                                    MNObjectPool.Instance.PushToPool(strUnitStone, wstone, null);
                                }
                            )
                    );
                });
            
        }
    }

    private void ShotWStoneWithoutAni(int cnt)
    {

        // Only this zero branch calls the stored callback; a nonzero gain is committed at once
        // with a 0.1 second bar animation.
        if(cnt == 0)
        {
            if(_endCallback != null)
            {
                _endCallback();
                _endCallback=null;
            }

            return;
        }

        GameObject txtgoods;
        txtgoods = MNObjectPool.Instance.PopFromPool("TXTGoods", null);
        txtgoods.GetComponent<TXTGoods>().Init(cnt, _transform.position, 34, true, _transform, 1f);
        _cnt += cnt;
        RefreshText(cnt,0.1f);
        
    }

    /// <summary>
    /// 스톤 사용 열기
    /// </summary>
    public void OnClickBtn()
    {
        if(_tweenIng)
            return;

        // Set before the request so the reward popup knows which box is opening.
        PopupRewardCommon.boxIndex = _boxIdx;

        if (_eWstoneType == eWstoneType.StarWstone)
        {
            // Checks the user's stored total rather than the displayed _cnt.
            if(MNUserData.instance.sw_stone >= _stoneOpenCnt)
            {
                // The request is queued with 1 for star boxes and 0 for normal boxes, then sent;
                // stones are deducted only when the response callback runs.
                MNNetwork.instance.Protocol_reward_open_box_Req(1, ()=> {
                    UseStone(_stoneOpenCnt);
                });
                MNNetwork.instance.SendFirstPacketInProtocolQueue();
            }
        }
        else
        {
            if(MNUserData.instance.w_stone >= _stoneOpenCnt)
            {
                if (TutorialManager.instance != null){
                    TutorialManager.instance.EndGuide();
                    MNAppEvent.instance.FirstTimeUserExperiece_SendEvent("06-1. Tutorial: 4-1 Start", 13);
                }

                MNNetwork.instance.Protocol_reward_open_box_Req(0, ()=> {
                    UseStone(_stoneOpenCnt);
                    GetWonderStonTuto();
                });
                MNNetwork.instance.SendFirstPacketInProtocolQueue();
            }
        }
    }

    public void GetWonderStonTuto()
    {
        // Advances the tutorial from step 5 to 6 and reports it; the check below then runs for
        // step 6 whether it was just set or already there.
        if(MNUserData.instance.tutorial_step == 5)
        {
            MNUserData.instance.tutorial_step = 6;
            MNNetwork.instance.Protocol_New_game_set_tutorial_Req(MNUserData.instance.tutorial_step, null);

            MNNetwork.instance.SendFirstPacketInProtocolQueue();
        }

        if (TutorialManager.instance != null && MNUserData.instance.tutorial_step == 6){
            TutorialManager.instance.DeckForcesing();
        }
    }

    private bool ToolTipCondition()
    {
        // The bubble is shown only while the cell holds less than one box's worth; the text gets
        // _stoneOpenCnt inserted as its first placeholder.
        if(_cnt < _stoneOpenCnt)
        {
            string str = string.Format(_tooltipStr, _stoneOpenCnt);
            _spcbubble.SetBubbleText(str);
            return true;
        }

        return false;
    }

    public void WonderTutorial()
    {
        // Reads the open count from the spec option again rather than from _stoneOpenCnt.
        if (TutorialManager.instance != null && _eWstoneType == eWstoneType.Wstone && MNUserData.instance.w_stone >= int.Parse(MNSpecData.instance.GetOption(eOptionType.WstoneOpenCnt).option_value))
        {
            TutorialManager.instance.FirstWonderStonBox(gameObject.transform);
        }
    }
}
