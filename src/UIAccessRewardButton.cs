/*
 * Shows access reward progress as "count / max" and a slider. A notice icon appears once the
 * accumulated connect time reaches the current reward's required time, and a tap opens the access
 * reward popup. The data is re-read on enable, every 5 seconds and when the popup closes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text;

[RequireComponent(typeof(Button))]
public class UIAccessRewardButton : MonoBehaviour
{
    [SerializeField]
    private Button _buttonComponent = null;

    [SerializeField]
    private Text _txtRefreshTime = null;

    [SerializeField]
    private Slider _rewardSlider = null;

    [SerializeField]
    private Text _countOfReward = null;

    [SerializeField]
    private GameObject _sandglassIcon = null;

    [SerializeField]
    private GameObject _noticeIcon = null;

    private bool _completeOneCircle = false;

    private float _pastTime = 0;

    /// <summary>
    /// Once set, Update stops polling for good; OnEnable and popup closes still refresh.
    /// </summary>
    private bool _error = false;

    void Awake()
    {
        _buttonComponent.onClick.AddListener(OnClickButton);
    }

    void OnEnable()
    {
        RefreshRewardCount();
    }

    void Update()
    {
        if (_error)
        {
            return;
        }

        _pastTime += Time.deltaTime;

        if (_pastTime > 5)
        {
            _pastTime = 0;
            RefreshRewardCount();
        }
    }

    private void RefreshRewardCount()
    {
        if (0 == MNSpecData.instance._specAccessRewardList.Count)
        {
            MNAppEvent.LogError("The Accessreward spec-data is empty.");
            _error = true;
            return;
        }

        int count = MNUserData.instance.userAccessRewardInfo.acidx;
        int max = Mathf.Max(MNSpecData.instance._specAccessRewardList.Count, 1);

        if (Util.IsSafeRange(MNSpecData.instance._specAccessRewardList, count - 1))
        {
            SpecAccessReward spec = MNSpecData.instance._specAccessRewardList.Find(x => x.AcIdx == count);

            if (null != spec)
            {
                // Except in state 2, the shown count is acidx minus one and the notice depends on
                // elapsed time; e.g. acidx 3 with 10 specs shows "2 / 10" with the slider at 0.2.
                // In state 2 the full acidx is shown with no notice.
                if(2 != MNUserData.instance.userAccessRewardInfo.state)
                {
                    count -= 1;
                    _noticeIcon.SetActive(MNUserData.instance._connectAccumulateTime >= spec.Time);
                }
                else
                {
                    _noticeIcon.SetActive(false);
                }

                _countOfReward.text = string.Format("{0} / {1}", count, max);
                _rewardSlider.value = (float)count / (float)max;
            }
            else
            {
                MNAppEvent.LogError($"Can't find a SpecAccessReward by acidx. value = {MNUserData.instance.userAccessRewardInfo.acidx}");
                _error = true;
                return;
            }
        }
        else
        {
            MNAppEvent.LogError($"The AccessRewardInfo acidx is invalid. value = {MNUserData.instance.userAccessRewardInfo.acidx}");
            _error = true;
            return;
        }
    }

    public void OnCloseAccesRewardPopup(eCanavs canvasType)
    {
        RefreshRewardCount();
    }

    public void OnClickButton()
    {
        var popup = MNUI.instance.OnActiveCanvas(eCanavs.PopupAccessReward) as Popup;
        
        if (null != popup)
        {
            // Each click adds the handler to the opened popup's close callback, so the count
            // refreshes after the popup closes.
            popup.CloseCallback += OnCloseAccesRewardPopup;
        }
    }

    StringBuilder _txtBuilder = new StringBuilder();
}
