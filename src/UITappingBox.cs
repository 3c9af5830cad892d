/*
 * Runs a timed tapping bonus: Init slides the box in, resets counters and starts TimeCheck, which
 * after _timeClickableDuration seconds runs HideGoblin. Each accepted tap adds to _coinCnt, places
 * a pooled coin at the spawn point and plays the Attack animation, whose Complete handler returns
 * to a looping Idle. HideGoblin disables the button, slides the box back, deactivates it and
 * passes the coin count to the stored callback.
 */
using System.Collections.Generic;
using DG.Tweening;
using MovementEffects;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
public class UITappingBox : MonoBehaviour
{
    [SerializeField] Transform _coinSpawnPosition;
    public Transform _tsStartPos, _tsEndPos;
    public Button _btn;
    public SkeletonGraphic _sgGoblin;

    float _timeCollapsed = 0f;
    float _timeCollapsedImgChange = 0f;
    float _timeToChangeImage; // 이미지 체인지에 걸리는 시간

    float _timeCollapsedClickLimit = 0f; // 마지막 클릭 이후로 경과한 시간
    float _timeClickLimit; // 클릭할수 있는 시간의 갭

    public int _coinCnt;
    public float _timeClickableDuration = 10f;

    // Internal
    List<GameObject> _pooledCoinList = new List<GameObject>();
    bool _bGoblinShaking = false;
    System.Action<int> _onEndCallback = null;

    public void OnEndAnimation(Spine.TrackEntry trackEntry)
    {
        _sgGoblin.AnimationState.SetAnimation(0, "Idle", true);
    }

    public void Awake()
    {
        // The clickable duration comes from an option parsed as int, replacing the default of 10;
        // int.Parse throws if the value is not an integer.
        var option = int.Parse(MNSpecData.instance.GetOption(eOptionType.StageResultBonusTime).option_value);
        _timeClickableDuration = option;
    }

    private void Start()
    {
        _sgGoblin.AnimationState.Complete += OnEndAnimation;
    }

    private void Update()
    {
        _timeCollapsedClickLimit += Time.deltaTime;
    }

    /// <summary>
    /// Re-runs Init after one second with null, which keeps the previously stored callback.
    /// </summary>
    IEnumerator<float> Initiator()
    {
        yield return Timing.WaitForSeconds(1f);
        Init(null);
    }

    public void Init(System.Action<int> OnEndCallback)
    {
        if (OnEndCallback != null)
            _onEndCallback = OnEndCallback;

        // Coins from the previous round go back to the pool first.
        RemoveCoins();

        gameObject.SetActive(true);
        transform.localPosition = _tsStartPos.localPosition;

        transform.DOLocalMoveX(_tsEndPos.localPosition.x, 0.8f);

        if (_btn != null)
            _btn.interactable = true;

        _timeToChangeImage = 0.5f;
        _coinCnt = 0;

        _timeClickLimit = 0.1f;
        _timeCollapsed = 0f;

        // Starting at 100 lets the first tap pass the 0.1 s gap immediately.
        _timeCollapsedClickLimit = 100f;
        _timeCollapsedImgChange = 100f;

        Timing.RunCoroutine(TimeCheck());
    }

    public void OnBtnClick()
    {
        // Any tap, even one rejected by the gap below, stops the shake tween and resets the
        // rotation.
        if (_bGoblinShaking)
        {
            _bGoblinShaking = false;
            if (DOTween.IsTweening("GOBLIN_SHACKING"))
            {
                DOTween.Kill("GOBLIN_SHACKING");
                _btn.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
            }
        }

        // e.g. with a 0.1 s gap, a tap 0.05 s after the last accepted one is ignored and does not
        // restart the timer.
        if (_timeCollapsedClickLimit < _timeClickLimit)
            return;
        _timeCollapsedClickLimit = 0f;
        _coinCnt += 1;

        _timeCollapsedImgChange = 0f;

        GameObject go = MNObjectPool.Instance.PopFromPool("Coin");
        // Tracked so RemoveCoins can return it to the pool.
        _pooledCoinList.Add(go);

        go.GetComponent<CanvasGroup>().alpha = 1f;
        go.transform.SetParent(_coinSpawnPosition);
        go.transform.localScale = new Vector3(1f, 1f, 1f);
        go.transform.position = _coinSpawnPosition.transform.position;
        go.SetActive(true);

        _sgGoblin.AnimationState.ClearTracks();
        _sgGoblin.AnimationState.SetAnimation(0, "Attack", false);

        MGSound.instance.playEff("tws_sfx_lobby_pushme");
    }
    IEnumerator<float> TimeCheck()
    {
        _timeCollapsed = 0;

        while (_timeCollapsed < _timeClickableDuration)
        {
            _timeCollapsed += Time.deltaTime;

            yield return Timing.WaitForOneFrame;
        }

        Timing.RunCoroutine(HideGoblin());
    }

    IEnumerator<float> HideGoblin()
    {
        _btn.interactable = false;
        transform.DOLocalMoveX(_tsStartPos.localPosition.x, 0.8f).SetEase(Ease.InBack);


        // Matches the 0.8 s slide so the box deactivates only once it is out.
        yield return Timing.WaitForSeconds(0.8f);

        gameObject.SetActive(false);

        // Without a callback the PopupServerAlert canvas is opened instead.
        if (_onEndCallback != null)
            _onEndCallback(_coinCnt);
        else
            MNUI.instance.OnActiveCanvas(eCanavs.PopupServerAlert, true);
    }

    public void RemoveCoins()
    {
        foreach (GameObject go in _pooledCoinList)
        {
            MNObjectPool.Instance.PushToPool("Coin", go);
        }
        _pooledCoinList.Clear();
    }
}
