/*
 * Shows a tooltip bubble after the owner UI element is held for HoldTimeToAppear seconds. It hides
 * the bubble FloatingTime seconds after release, or at once when a press lands outside. One bubble
 * instance is kept in static fields and shared by every controller; each show reparents it under
 * the controller, then sets its position, tail, width, pivot, text, title, icon and color. Timing
 * coroutines are tagged with the instance ID, so one controller's kills leave other controllers'
 * timers alone. The flags isHolding, waitingForShow and waitingForHide keep pointer down and up
 * from stacking coroutines.
 */
using DG.Tweening;
using MovementEffects;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 말풍선 UI가 등장하기 위한 조건을 체크하고 등장시키는 컨트롤러.
/// 길게 누르는 트리거 발동 후 말풍선을 출력한다.
/// </summary>
public class SpeechBubbleController : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    /// <summary>
    /// 말풍선 프리팹.
    /// </summary>
    public GameObject SpeechBubblePrefab = null;
    /// <summary>
    /// 말풍선 UI 상대 좌표.
    /// </summary>
    public Vector3 BubblePosition;
    /// <summary>
    /// 말풍선 꼬리의 기본 위치.
    /// </summary>
    public Vector3 TailPosition;
    /// <summary>
    /// 말풍선 너비.
    /// </summary>
    public float BubbleWidth = 140;
    /// <summary>
    /// 말풍선이 뜨게 하기 위해 UI를 지속해서 눌러야 하는 시간
    /// </summary>
    [Tooltip("말풍선이 뜨게 하기 위해 UI를 지속해서 눌러야 하는 시간")]
    public float HoldTimeToAppear;
    /// <summary>
    /// 말풍선이 떠 있다가 사라질 때까지 걸리는 시간.
    /// </summary>
    [Tooltip("말풍선이 떠 있다가 사라질 때까지 걸리는 시간.")]
    public float FloatingTime;
    /// <summary>
    /// 확장 규칙.<br/>
    /// None = 화면 위치에 따라 자동 결정.<br/>
    /// ToUpper = 텍스트박스 시작점을 기준으로 위로 확장.<br/>
    /// ToLower = 텍스트박스 시작점을 기준으로 아래로 확장.<br/>
    /// BothWay = 텍스트박스 중앙을 기준으로 확장.<br/>
    /// </summary>
    public enum ExpandRule { None = 0, ToUpper, ToLower, BothWay }
    public ExpandRule expandRule = ExpandRule.ToUpper;
    /// <summary>
    /// 항상 상단에 출력됩니다.
    /// </summary>
    public bool AlwaysOnTop = false;
    [Header("로컬라이징 : 인덱스 네임 또는 인덱스를 입력해주세요.")]
    public string ContentValue;
    /// <summary>
    /// When true, ContentValue is passed as a localization key; otherwise it is shown as written.
    /// </summary>
    public bool useLocalizeData = true;
    [Header("개별 색상 지정을 원한다면 체크박스 체크 후 색상을 선택하세요.")]
    public bool UseCustomColor = false;
    public Color CustomBubbleColor = new Color(1f, 1f, 1f, 1f);
    [Header("타이틀이 있는 말풍선을 쓰고싶다면 입력해주세요.")]
    public string TitleValueLocalized;

    public string IconName;
    public Sprite Icon;

    [HideInInspector]
    public Rect MyRect;
    /// <summary>
    /// 상시 독립적 사용을 가끔 가다 필요로 할 수 있으므로 SpeechBubble을 static인스턴스처럼 사용할 수 있도록 한다.
    /// </summary>
    static GameObject sbInstance;
    /// <summary>
    /// Static like sbInstance, so all controllers read and write the same bubble.
    /// </summary>
    static RectTransform sbRectTf;
    public static SpeechBubble speechBubble;

    [HideInInspector]
    public bool Available = true;
    /// <summary>
    /// 말풍선 출력중 여부.
    /// </summary>
    [HideInInspector]
    public bool IsShowing = false;

    /// <summary>
    /// Owner rect, set in Start and used with the bubble rect to detect outside presses.
    /// </summary>
    RectTransform rtBubbleOwner;
    Func<bool> conditionCheckDelegate;
    /// <summary>
    /// Cleared on release; a show coroutine that finishes while this is false does not display the
    /// bubble.
    /// </summary>
    bool isHolding;
    bool waitingForShow;
    /// <summary>
    /// Prevents stacked hide coroutines. It is reset by the next accepted press, a finished hide,
    /// or ForceHide.
    /// </summary>
    bool waitingForHide;
    string readyShowCoroutineTag;
    string readyHideCoroutineTag;
    /// <summary>
    /// Outermost ancestor canvas, found on the first show and cached; its sort order places the
    /// bubble.
    /// </summary>
    Canvas _parentCanvas;
    void Awake()
    {
        CreateBubble();
        // Tags use the instance ID so each controller kills only its own coroutines.
        readyShowCoroutineTag = "show_" + gameObject.GetInstanceID().ToString();
        readyHideCoroutineTag = "hide_" + gameObject.GetInstanceID().ToString();
    }

    private void Start()
    {
        rtBubbleOwner = gameObject.GetComponent<RectTransform>();
    }
    private void Update()
    {
        if (IsShowing == false)
            return;

        // 버튼 외부 클릭 시 무조건 말풍선을 닫아버림
        if (Input.touchCount > 0 || Input.GetMouseButtonDown(0))
        {
            // Any touch or left-click outside both the bubble and its owner hides the bubble
            // immediately.
            if (null != sbRectTf &&

                false == RectTransformUtility.RectangleContainsScreenPoint(
                    sbRectTf,
                    Camera.main.ScreenToWorldPoint(Input.mousePosition)) &&

                false == RectTransformUtility.RectangleContainsScreenPoint(
                    rtBubbleOwner,
                    Camera.main.ScreenToWorldPoint(Input.mousePosition)))
            {
                ForceHide();
            }
        }
    }
    /// <summary>
    /// Returns true only when the point lies strictly inside the rect's world corners, with corner
    /// 0 bottom-left and corner 2 top-right.
    /// </summary>
    bool Test(RectTransform target, Vector3 worldPos)
    {
        Vector3[] corners = new Vector3[4];
        target.GetWorldCorners(corners);
        Vector3 ab = corners[0];
        if (worldPos.x > corners[0].x &&
            worldPos.x < corners[2].x &&
            worldPos.y > corners[0].y &&
            worldPos.y < corners[2].y)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// 말풍선 독립적 사용.
    /// </summary>
    void CreateBubble()
    {
        // Only the first controller to run creates the shared bubble, inactive and parented under
        // itself. A later call recreates it only if that instance has been destroyed.
        if (null == sbInstance)
        {
            sbInstance = GameObject.Instantiate(SpeechBubblePrefab, transform);
            sbInstance.SetActive(false);
            sbRectTf = sbInstance.GetComponent<RectTransform>();
            speechBubble = sbInstance.GetComponent<SpeechBubble>();
        }

    }
    /// <summary>
    /// 버블 UI Text를 오버라이드 한다.
    /// </summary>
    /// <param name="value">텍스트.</param>
    public void SetBubbleText(string value)
    {
        ContentValue = value;
        // While showing, the new text is applied at once as raw text; otherwise it takes effect on
        // the next show.
        if (IsShowing == true)
        {
            speechBubble.SetContent(ContentValue);
        }
    }
    /// <summary>
    /// These setters take effect on the next show, where a non-empty IconName is used in preference
    /// to the Icon sprite.
    /// </summary>
    public void SetBubbleContent(string mainText, string titleText, string iconNameFromMNRes)
    {
        ContentValue = mainText;
        TitleValueLocalized = titleText;
        IconName = iconNameFromMNRes;
    }
    public void SetBubbleContent(string mainText, string titleText, Sprite iconSprite)
    {
        ContentValue = mainText;
        TitleValueLocalized = titleText;
        Icon = iconSprite;
    }
    /// <summary>
    /// 조건 체크가 필요한 경우 Delegate에 함수를 넘겨주세요.
    /// </summary>
    public void SetCondition(Func<bool> conditionDelegate)
    {
        conditionCheckDelegate = conditionDelegate;
    }
    public void OnPointerDown(PointerEventData data)
    {
        if (Available == false
            || (conditionCheckDelegate != null && conditionCheckDelegate() == false))
        {
            return;
        }
        CreateBubble();
        // 만약 말풍선이 보이고 있는 버튼을 계속 누를 경우 코루틴 호출하지 않도록 한다.
        if (sbInstance.activeSelf == false && waitingForShow == false)
        {
            isHolding = true;

            waitingForShow = true;
            Timing.RunCoroutine(ShowBubbleAfterSec(HoldTimeToAppear), readyShowCoroutineTag);
            // Cancels a pending hide from an earlier release so it cannot close the bubble about
            // to show. Pressing while the bubble is already visible skips this block, so that hide
            // stays pending.
            Timing.KillCoroutines(readyHideCoroutineTag);
            waitingForHide = false;
        }
    }
    public void OnPointerUp(PointerEventData data)
    {
        if (waitingForHide == true)
            return;

        waitingForHide = true;
        isHolding = false;
        Timing.RunCoroutine(HideBubbleAfterSec(FloatingTime), readyHideCoroutineTag);
    }

    IEnumerator<float> ShowBubbleAfterSec(float time)
    {
        // A zero or negative delay shows the bubble without waiting.
        if (time > 0)
        {
            yield return Timing.WaitForSeconds(time);
        }

        MGSound.instance.playEff("tws_sfx_common_tooltip");

        // IsShowing is set even if the press was already released; the bubble itself is only
        // configured and activated while isHolding is true.
        IsShowing = true;
        waitingForShow = false;
        if (isHolding)
        {
            if(_parentCanvas == null)
            {
                Canvas[] cvs = transform.GetComponentsInParent<Canvas>();
                // GetComponentsInParent lists from this object upward, so the last entry is the
                // outermost canvas.
                _parentCanvas = cvs[cvs.Length - 1];
            }

            // CvsOrder 설정
            if (AlwaysOnTop == true) speechBubble.SetCvsOrder(32767);
            else speechBubble.SetCvsOrder(_parentCanvas.sortingOrder + 1);

            // Parent 설정
            if (null != sbInstance)
            {
                // Moves the shared bubble under this controller so BubblePosition is relative to
                // it.
                sbInstance.transform.SetParent(transform);
                sbInstance.transform.localPosition = BubblePosition;
            }

            // 꼬리 설정
            speechBubble.Tail.anchoredPosition = TailPosition;

            // 넓이 설정
            if (null != sbRectTf)
            {
                sbRectTf.sizeDelta = new Vector2(
                BubbleWidth, sbRectTf.sizeDelta.y);
                // Only the width is set; the pivot is applied after sizing so the bubble grows in
                // the direction chosen by expandRule.
                SetPivot(sbRectTf, expandRule);
            }

            // 로컬라이징 설정
            if (useLocalizeData)
            {
                speechBubble.SetContentLocalized(ContentValue);
            }
            else
            {
                speechBubble.SetContent(ContentValue);
            }

            // Without a title, the content is centered and the title row hidden; with one, the
            // icon is set and the content left-aligned.
            if (string.IsNullOrEmpty(TitleValueLocalized))
            {
                speechBubble.SetContentAlign(TextAnchor.MiddleCenter);
                speechBubble.SetTitleGOActive(false);
            }
            else
            {
                speechBubble.SetTitleLocalized(TitleValueLocalized);
                if (string.IsNullOrEmpty(IconName))
                {
                    speechBubble.SetIcon(Icon);
                }
                else
                {
                    speechBubble.SetIconFromMNRes(IconName);
                }
                speechBubble.SetContentAlign(TextAnchor.MiddleLeft);
                speechBubble.SetTitleGOActive(true);
            }

            // 색상 설정
            if (true == UseCustomColor)
            {
                speechBubble.SetBubbleColor(CustomBubbleColor);
            }
            else
            {
                speechBubble.SetBubbleColorToOriginal();
            }

            // activeSelf
            if (null != sbInstance)
            {
                sbInstance.SetActive(true);
            }
        }
    }
    /// <summary>
    /// 설정한 시간(t) 후 말풍선을 숨긴다. -1을 넣으면 숨기지 않는다.
    /// </summary>
    IEnumerator<float> HideBubbleAfterSec(float time)
    {
        // A value of -1 leaves the bubble up until ForceHide or an outside press, and
        // waitingForHide stays set until the next accepted press.
        if (time == -1)
            yield break;
        yield return Timing.WaitForSeconds(time);

        IsShowing = false;
        waitingForHide = false;
        
        // Hides only if the shared bubble is still under this controller, so a delayed hide does
        // not close a bubble another controller has since taken.
        if (null != sbRectTf && sbRectTf.IsChildOf(transform) && null != sbInstance)
        {
            sbInstance.SetActive(false);
        }
    }
    /// <summary>
    /// Only the vertical pivot changes: 1 grows the bubble downward, 0 upward and 0.5 both ways.
    /// </summary>
    public static void SetPivot(RectTransform rectTransform, ExpandRule expandRule)
    {
        
        // For None, the screen height is split into thirds with integer division. At height 1000
        // the bounds are 666 and 333, so a bubble at y 700 grows down and one at y 200 grows up.
        if (ExpandRule.None == expandRule)
        {
            //3분할
            if (rectTransform.position.y > Screen.currentResolution.height / 3 * 2)
            {
                rectTransform.pivot = new Vector2(rectTransform.pivot.x, 1);
            }
            else if (rectTransform.position.y > Screen.currentResolution.height / 3)
            {
                rectTransform.pivot = new Vector2(rectTransform.pivot.x, 0.5f);
            }
            else
            {
                rectTransform.pivot = new Vector2(rectTransform.pivot.x, 0);
            }
        }
        else if (ExpandRule.ToLower == expandRule)
        {
            rectTransform.pivot = new Vector2(rectTransform.pivot.x, 1);
        }
        else if (ExpandRule.ToUpper == expandRule)
        {
            rectTransform.pivot = new Vector2(rectTransform.pivot.x, 0);
        }
        else if (ExpandRule.BothWay == expandRule)
        {
            rectTransform.pivot = new Vector2(rectTransform.pivot.x, 0.5f);
        }
    }
    /// <summary>
    /// Stops both timers, resets every flag and deactivates the shared bubble wherever it is
    /// parented.
    /// </summary>
    public void ForceHide()
    {
        Timing.KillCoroutines(readyShowCoroutineTag);
        Timing.KillCoroutines(readyHideCoroutineTag);

        isHolding = false;
        waitingForShow = false;
        waitingForHide = false;
        IsShowing = false;
        if (null != sbInstance)
        {
            sbInstance.SetActive(false);
        }
    }
    void OnDisable()
    {
        // Disabling the owner hides the bubble and stops its timers.
        ForceHide();
    }

}
