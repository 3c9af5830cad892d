/*
 * Runs a tapping bonus screen. Enabling it, or pressing S, hides the reward popup and touch lock
 * and starts TappingBox with an OpenRewardPopup overload as its completion callback. When coins
 * were collected, the popup scales in and counts up a gold amount scaled from the coin count. The
 * player then claims the reward directly or through a rewarded ad; either way the push-bonus
 * request is sent with 0 or 1 respectively, and CvsResult moves on to the next scene.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class CvsTapper : MonoBehaviour
{
    public UITappingBox TappingBox;

    [SerializeField]
    private GameObject _rewardPopup;

    [SerializeField]
    private Text _txtCoin;

    private System.Action _onEndCallback;

    private int _earnedCoin;
    private int _coinValue;

    public GameObject _goTouchLock;

    private void Awake()
    {
    }

    private void OnEnable()
    {
        Init();
    }                                  
  
    public void OnClickClose()
    {
        gameObject.SetActive(false);
        CvsResult.instance.MoveScene();
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.S))
        {
            Init();
        }
    }

    public void Init(System.Action EndCallback = null)
    {
        _rewardPopup.SetActive(false);
        _goTouchLock.SetActive(false);

        TappingBox.Init(OpenRewardPopup);
    }

    public void OpenRewardPopup()
    {
        int gotCoinCnt = TappingBox._coinCnt;

        // With no coins, this overload skips the popup and moves straight to the next scene,
        // whereas the int overload below only deactivates this object.
        if (gotCoinCnt == 0)
        {
            OnClickClose();
            return;
        }

        _rewardPopup.SetActive(true);
        _goTouchLock.SetActive(true);
        _txtCoin.text = "0";

        _rewardPopup.transform.DOScale(Vector3.one, 0.3f).OnComplete(() =>
        {
            UpdateCoinText(gotCoinCnt);
        });
    }

    public void OnCallBackRewardAds()
    {
        MNNetwork.instance.Protocol_game_stage_push_bonus_Req(1, TappingBox._coinCnt);
        MNNetwork.instance.SendFirstPacketInProtocolQueue();

        OnClickClose();
    }

    public void OnClickAds()
    {
        AdNetworkManager.instance.ShowRewardAd("GoblinPushAdsX2", TappingBox._coinCnt, 
                () => 
                {
                    OnCallBackRewardAds();
                }                
             );
    }

    public  void OnClickReward()
    {
        MNNetwork.instance.Protocol_game_stage_push_bonus_Req(0, TappingBox._coinCnt);
        MNNetwork.instance.SendFirstPacketInProtocolQueue();

        OnClickClose();
    }

    void OpenRewardPopup(int gotCoinCnt)
    {
        // Returns early so that a second completion while the popup is showing does not restart
        // it.
        if (_rewardPopup.activeSelf)
            return;

        if (gotCoinCnt == 0)
        {
            gameObject.SetActive(false);
            return;
        }

        _rewardPopup.SetActive(true);
        _goTouchLock.SetActive(true);
        _txtCoin.text = "0";

        _rewardPopup.transform.DOScale(Vector3.one, 0.3f).OnComplete(() =>
        {
            UpdateCoinText(gotCoinCnt);
        });

    }

    void UpdateCoinText(int addCoin)
    {
        // The coin count is treated as a share of the option value × 10. For example, with an
        // option value of 5 and 20 coins, 20 / 50 of a _goldValue of 1000 shows 400, counting up
        // from 0 over 0.8 seconds.
        int _maxPushTime = int.Parse(MNSpecData.instance.GetOption(eOptionType.StageResultBonusTime).option_value) * 10;
        addCoin = (int)(CvsResult.instance._goldValue * ((float)addCoin / (float)_maxPushTime));
        DOTweenEx.DOTextInt(_txtCoin, 0, addCoin, 0.8f, (it) => Util.GetThousandCommaText(it));
    }

    void RefreshCoinText(int amount)
    {
        _txtCoin.text = Util.GetThousandCommaText(amount);
    }
}
