/*
 * Manages the UI canvases. Prefabs under Resources/RenewalCanvasUI are indexed once by name, then
 * instantiated on first activation and cached by eCanavs, so later activations only toggle them.
 * Two orders are tracked: _layerList, changed through PushLayer and PopLayer, decides which canvas
 * receives the back key, and _viewStack holds full screens, where StackFullScreen hides the
 * previous screen and PopFullScreen restores it. Common popups take consecutive enum slots after
 * PopupCommon, so several can be open at once. OnActiveCanvas stores optional LinkParams per
 * canvas type, which GetLinkParams reads back.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;


/// <summary>
/// A string map whose indexer returns string.Empty for a missing key. Use HasKey to tell a missing
/// key from an empty value.
/// </summary>
public class LinkParams
{
	private Dictionary<string, string> _param = new Dictionary<string, string>();

	public void Add(string key, string value)
	{
		// Assigning through the indexer replaces an existing value instead of throwing as
		// Dictionary.Add would.
		_param[key] = value;
	}

	public bool HasKey(string key)
	{
		return _param.ContainsKey(key);
	}

	public void Remove(string key)
	{
		if (_param.ContainsKey(key))
		{
			_param.Remove(key);
		}
	}

	public string this[string key]
	{
		get
		{
			return _param.ContainsKey(key) ? _param[key] : string.Empty;
		}
	}
}


public class MNUI : MonoBehaviour
{
    /// <summary>
    /// Number of consecutive eCanavs slots, starting at PopupCommon, that CreateCanvas builds from
    /// the one PopupCommon prefab.
    /// </summary>
    private const int COMMON_POPUP_COUNT = 9;

    /// <summary>
    /// Width of a normal simple alert (MNRes.ShowSimpleAlert's second argument).
    /// </summary>
    public const float AlertMessageColorTypeNormal = 1180f;

    public static MNUI instance;

    /// <summary>
    /// Raised by StackFullScreen and PopFullScreen with the full screen that has just become the
    /// top one.
    /// </summary>
    public Action<FullScreen> EventFullScreenLoaded;

    public List<GameObject> _canvasPrefabs = new List<GameObject>();
    /// <summary>
    /// Keyed by prefab name. CreateCanvas looks up eCanavs.ToString(), so each prefab name must
    /// match its enum member exactly, or the lookup throws KeyNotFoundException.
    /// </summary>
    private Dictionary<string, GameObject> canvasPrefabDic = new Dictionary<string, GameObject>();
    /// <summary>
    /// One created canvas per key. CreateCanvas uses Add, so it must not run twice for the same
    /// key.
    /// </summary>
    private Dictionary<eCanavs, CanvasR> canvasDic = new Dictionary<eCanavs, CanvasR>();
    private Dictionary<eCanavs, LinkParams> _linkParams = new Dictionary<eCanavs, LinkParams>();

    /// <summary>
    /// Open canvases from bottom to top; the last entry receives the back key.
    /// </summary>
    public List<CanvasR> _layerList = new List<CanvasR>();
	/// <summary>
	/// Full screens in the order they were opened; PopFullScreen never removes the bottom entry.
	/// </summary>
	public Stack <eCanavs> _viewStack = new Stack<eCanavs>();

	public CanvasR currentCanvas;

	/// <summary>
	/// While true, OnClickBackBtn ignores every back press.
	/// </summary>
	public bool _lockBackey = false;

    void Awake()
    {
        // The prefabs are indexed here, before any canvas can be created.
        instance = this;
        pushCanvasDic();
    }

    #region Common Popup
    /// <summary>
    /// 공통팝업 사용법 : 다중 사용 가능, 1:1 대응, 특별한 상황에서만 사용 가능
    /// 1. 공통팝업 SetData함수의 PopupData 데이터에 원하는 값 넣기
    /// 2. MNUI.instance.OnActiveCommonPopup(0, 팝업내에서 설정);
    /// </summary>
    public void OnActiveCommonPopup(PopupIconType icon, string title, string desc, bool showCloseBtn, params PopupCommonButtonData[] buttonDatas)
    {
        PopupCommon popup = (PopupCommon)OnActiveCanvas(eCanavs.PopupCommon, true);
        if (popup != null)
        {
            PopupCommonData commonData = new PopupCommonData();
            commonData.iconType = icon;
            commonData.title = title;
            commonData.desc = desc;
            commonData.showCloseBtn = showCloseBtn;
            // With no buttons, the close button is forced on regardless of showCloseBtn.
            if (buttonDatas == null || buttonDatas.Length == 0)
            {
                commonData.showCloseBtn = true;
            }
            else
            {
                // The caller's array is copied into a new one rather than shared.
                commonData.buttonDatas = new PopupCommonButtonData[buttonDatas.Length];
                for (int i = 0; i < buttonDatas.Length; ++i)
                {
                    commonData.buttonDatas[i] = buttonDatas[i];
                }
            }
            
            popup.SetData(commonData);
        }
    }
    public void OnActiveCommonPopup(PopupCommonData popupData)
    {
        PopupCommon popup = (PopupCommon)OnActiveCanvas(eCanavs.PopupCommon, true);
        if (popup != null)
        {
            popup.SetData(popupData);
        }
    }
    #endregion Common popup

    public CanvasR OnActiveCanvas(eCanavs canvasType, bool active = true, LinkParams linkParams = null)
    {
        CanvasR canvas = null;
        if (canvasType == eCanavs.PopupCommon)
        {
            // PopupCommon is replaced by the slot one past the topmost open common popup: with
            // PopupCommon+2 on top, the new popup uses PopupCommon+3. Reaching PopupCommonMax
            // returns null.
            canvasType = FindEnableCommonPopupKey();
            if (canvasType == eCanavs.PopupCommonMax)
            {
                Debug.LogWarning(string.Format("PopupCommonMax !!! Need more common popup enum value!"));
                return canvas;
            }
        }

        // Stored even when null, which replaces the parameters of an earlier activation;
        // HasLinkParam then reports false.
        _linkParams[canvasType] = linkParams;
        if (active)
        {
            // A cached canvas is reused, and otherwise one is created. In both cases currentCanvas
            // ends up pointing at the activated canvas.
            if (canvasDic.ContainsKey(canvasType))
            {
                canvasDic[canvasType].SetActive(active);
                currentCanvas = canvasDic[canvasType];
            }
            else
            {
                currentCanvas = CreateCanvas(canvasType, true);
            }

            canvas = currentCanvas;
        }
        else
        {
            // Deactivating a canvas that was never created does nothing and returns null.
            if (canvasDic.ContainsKey(canvasType))
            {
                canvas = canvasDic[canvasType];
                canvas.SetActive(active);
            }
        }

        return canvas;
    }

    /// <summary>
    /// canvas prefab을 생성해준다. 계층 관리에 따른 객체를 생성한다.
    /// </summary>
    /// <param name="canvasType"></param>
    /// <param name="active"></param>
    /// <returns></returns>
    public CanvasR CreateCanvas(eCanavs canvasType, bool active = true)
    {
        eCanavs tmpEnum = canvasType;
        // Every common popup slot shares the PopupCommon prefab but keeps its own slot as its key.
        if (canvasType >= eCanavs.PopupCommon && canvasType < eCanavs.PopupCommon + COMMON_POPUP_COUNT)
        {
            tmpEnum = eCanavs.PopupCommon;
        }
        GameObject canvasGo = Instantiate(canvasPrefabDic[tmpEnum.ToString()]);
        Transform canvasTr = canvasGo.transform;
        canvasTr.SetParent(Manger.instance.cvsGroupTs);
        // SetParent keeps the world transform by default, which changes the local scale under the
        // group, so the scale is reset to 1 afterwards.
        canvasTr.localScale = new Vector3(1, 1, 1);
        canvasGo.GetComponent<Canvas>().worldCamera = Manger.instance.uiCamera;

        canvasGo.GetComponent<CanvasR>()._eCanvasType = canvasType;
        CanvasR canvasR = canvasGo.GetComponent<CanvasR>();

        if (canvasType == eCanavs.PopupCommon)
        {
            // Reached only by a direct call with PopupCommon itself. The canvas is then stored
            // under the next free slot, while the _eCanvasType set above stays PopupCommon.
            canvasType = FindEnableCommonPopupKey();
        }
        canvasDic.Add(canvasType, canvasR);

        // The GameObject is switched on before CanvasR.SetActive applies the requested state.
        canvasR.gameObject.SetActive(true);
        canvasR.SetActive(active);
        return canvasR;
    }

    private eCanavs FindEnableCommonPopupKey()
    {
        eCanavs findKey = eCanavs.PopupCommon;
        // Finds the topmost layer whose type is at or above PopupCommon in the enum. With no such
        // layer, the result is PopupCommon + 1.
        CanvasR lastPopup = _layerList.FindLast(element => element._eCanvasType >= eCanavs.PopupCommon);
        if (lastPopup != null)
        {
            findKey = lastPopup._eCanvasType;
        }

        return (findKey + 1);
    }

    /// <summary>
    /// canvas prefab을 resources폴더에서 불러온다.
    /// </summary>
    public void pushCanvasDic()
    {
        // Also indexes any prefabs already in the serialized _canvasPrefabs list. A name that
        // occurs twice makes Dictionary.Add throw ArgumentException.
        GameObject[] canvases = Resources.LoadAll<GameObject>("RenewalCanvasUI/");
        for (int i = 0; i < canvases.Length; ++i)
        {
            _canvasPrefabs.Add(canvases[i]);
        }

        for (int i = 0; i < _canvasPrefabs.Count; i++)
        {
            canvasPrefabDic.Add(_canvasPrefabs[i].name, _canvasPrefabs[i]);
        }
    }

    
    void Update()
    {
        // In Unity, Escape is also the Android back button.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // The back key is ignored up to tutorial step 6 and while a tutorial runs.
            if (MNUserData.instance.tutorial_step <= 6 || TutorialManager.IsTutorialOn)
                return;
            if (TutorialManager.instance != null &&
                TutorialManager.instance.IsDeckTutorlalDeckBtnOn)
                return;
            OnClickBackBtn();
        }
    }

    public void OnClickBackBtn()
    {
        if (_lockBackey)
            return;

        if (MNNetwork.instance != null && MNNetwork.instance.IsNetWorking())
            return;

        // 튜토리얼 테스트 창이 켜져 있을 시 안 먹히게
        if (CvsTutorialTest.instance != null && 
            CvsTutorialTest.instance._gameObject != null &&
            CvsTutorialTest.instance._gameObject.activeSelf)
            return;

        if (_layerList.Count == 0)
            return;

		var topUICanvas = _layerList[_layerList.Count - 1];
		// The top layer always hears the back key first. Its _bBackKeyClose then decides whether
		// it is closed here.
		topUICanvas.OnClickBackKey();

		if (topUICanvas._bBackKeyClose == false)
		{
			// A Popup that does not close on back keeps the press to itself. Only non-popup layers
			// fall through to full-screen handling.
			var popup = topUICanvas as Popup;
			if (null == popup)
			{
				// Back does nothing in battle. GetTopFullScreen peeks _viewStack, which must not
				// be empty here.
				if (GetTopFullScreen()._eCanvasType == eCanavs.CvsBattle)
					return;

				if (_viewStack.Count == 1)
				{
					// With only the base full screen left, back asks to quit: the first button has
					// no action and the second calls Application.Quit. The texts come from
					// MNSpecData by id.
					var cancle = new PopupCommonButtonData(MNSpecData.instance.GetText(137), null, Color.yellow);
					var quit = new PopupCommonButtonData(MNSpecData.instance.GetText(537), () => { Application.Quit(); }, Color.red);
					OnActiveCommonPopup(PopupIconType.Scroll, MNSpecData.instance.GetText(538), MNSpecData.instance.GetText(539), false, cancle, quit);
				}
				else if (1 < _viewStack.Count)
				{
					// The screen is popped only if the current full screen agrees to close.
					CheckAbleToDeactivateCurFullScreen(() => PopFullScreen());
				}
			}
		}
		else
		{
			topUICanvas.OnClose();
		}
	}

    public void PopLayer(CanvasR canvasR)
    {
        if (canvasR != null)
        {
            _layerList.Remove(canvasR);
            // currentCanvas moves to the new top. Emptying the list leaves it pointing at the
            // removed canvas.
            if (_layerList.Count != 0)
            {
                currentCanvas = _layerList[_layerList.Count - 1];
            }
        }
    }

    public void PushLayer(CanvasR canvasR, bool first = false)
    {
        // Duplicates are ignored. With first set, the canvas goes to the bottom and is the last to
        // receive the back key.
        if (_layerList.Exists(element => element == canvasR) == false)
        {
            if (first == false)
                _layerList.Add(canvasR);
            else
                _layerList.Insert(0, canvasR);
        }
    }

    public bool ExistLayer(eCanavs type)
    {
        if (_layerList.Exists(element => element._eCanvasType == type))
        {
            return true;
        }

        return false;
    }

    // UI가 거듭되다보면 튜토리얼 UI가 뒤에 있는 문제 발생. 때문에 최후순위로 이동
    public void MakeTutorialLayerLastSibling()
    {
        var tutorialLayer = FindLayer(eCanavs.CvsTutorial);
        if (null != tutorialLayer)
        {
            // SetAsLastSibling draws the tutorial above its sibling canvases, and moving it to the
            // end of the list makes it receive the back key first.
            tutorialLayer.transform.SetAsLastSibling();
            _layerList.Remove(tutorialLayer);
            _layerList.Add(tutorialLayer);
        }
    }

    public CanvasR FindLayer(eCanavs type)
    {
        return _layerList.FindLast(element => element._eCanvasType == type);

    }

    
    public CanvasR GetLastLayer()
    {
        CanvasR canvasType = null;
        // A single layer counts as no last layer: this returns null, and GetLastLayerType returns
        // None.
        if (_layerList.Count > 1)
        {
            canvasType = _layerList[_layerList.Count - 1];
        }

        return canvasType;
    }

    public eCanavs GetLastLayerType()
    {
        eCanavs canvasType = eCanavs.None;
        if (_layerList.Count > 1)
        {
            canvasType = _layerList[_layerList.Count - 1]._eCanvasType;
        }

        return canvasType;
    }

    public void AllPopMainCanvas()
    {
        // Iterates from the end, so if deactivating removes an entry from _layerList, the
        // remaining indices stay valid.
        for (int i = _layerList.Count - 1; i >= 0; i--)
        {
            if (_layerList[i]._eCanvasType == eCanavs.CvsDeck || _layerList[i]._eCanvasType == eCanavs.CvsStage)
                _layerList[i].SetActive(false);
        }
    }

    public void AllPopLayer()
    {
        
    }

    /// <summary>
    /// 튜토리얼 테스트 용으로 사용할 함수 입니다. (로비 화면 진입 테스트, 월드맵 상수도관 상자까지만)
    /// </summary>
    public void TutorialTest()
    {
        // 로비 UI를 뒤에 깔아둔다.
        CreateCanvas(eCanavs.CvsLobby, false);

        // 하단 UI 활성화 
        OnActiveCanvas(eCanavs.CvsBottomChest, true);
        // CvsBottomChest.instance and CvsLobby.instance must both be set by this point.
        CvsBottomChest.instance.UpdateStoneCallback += CvsLobby.instance.OnUpdateBottomChest;

        // SQ 때문에 월드맵 미리 생성
        CreateCanvas(eCanavs.CvsWorldMap, false);

        // Pushed directly, without OnStackScreen or OnUpScreen, to build the lobby, world map and
        // stage info path.
        _viewStack.Push(eCanavs.CvsLobby);
        _viewStack.Push(eCanavs.CvsWorldMap);
        _viewStack.Push(eCanavs.CvsStageInfo);

        CvsStageInfo.instance.Init(1);
        CvsStageInfo.instance.SetActive(true);
    }

    public void StackFullScreen(eCanavs canvasType, LinkParams param = null)
	{
		if (0 < _viewStack.Count)
		{
			var curCanvas = _viewStack.Peek();
			// Opening the screen that is already on top is ignored.
			if (canvasType == curCanvas)
			{
				Debug.Log("Same Full screen");
				return;
			}			
		}
		
		// The new screen is activated before the old one is hidden. If it is not a FullScreen, it
		// stays active, is not pushed, and an error is logged.
		var fullCanvas = OnActiveCanvas(canvasType, true, param) as FullScreen;
		if (null != fullCanvas)
		{
			if (0 < _viewStack.Count)
			{
				var curCanvas = _viewStack.Peek();
				var curFullCanvas = OnActiveCanvas(curCanvas, false) as FullScreen;
				if (null != curFullCanvas)
				{
					curFullCanvas.OnDownScreen();
				}
			}

			// Callback order: stack, then up, then push, then the load event.
			fullCanvas.OnStackScreen();
			fullCanvas.OnUpScreen();
			_viewStack.Push(canvasType);

            // 풀스크린 뜰때
            if (EventFullScreenLoaded != null)
                EventFullScreenLoaded(fullCanvas);
        }
		else
		{
			MNAppEvent.LogError(canvasType + " type is not FullSceen.");
		}
	}

	public void PopFullScreen()
	{
		// The base entry is kept, so with one screen on the stack nothing happens.
		if (1 < _viewStack.Count)
		{
			var curCanvas = _viewStack.Pop();
			var curFullCanvas = OnActiveCanvas(curCanvas, false) as FullScreen;
			if (null != curFullCanvas)
			{
				curFullCanvas.OnPopScreen();
			}

			if (0 < _viewStack.Count)
			{
				var newCanvas = _viewStack.Peek();
				// The revealed screen is reactivated and passed to the event; it is null if it is
				// not a FullScreen.
				var fullCanvas = OnActiveCanvas(newCanvas, true) as FullScreen;
				if (null != fullCanvas)
				{
					fullCanvas.OnUpScreen();
				}

				// 풀스크린 뜰때 PopFullScreen
                if (EventFullScreenLoaded != null)
                    EventFullScreenLoaded(fullCanvas);
				else
					MNAppEvent.LogError(newCanvas + " type is not FullSceen.");
            }
		}
	}

	public void ClearStack()
	{
		if (0 >= _viewStack.Count)
		{
			return;
		}

		// Unlike PopFullScreen, this also removes the base screen. The early return keeps the
		// do-while from popping an empty stack.
		do
		{
			var curCanvas = _viewStack.Pop();
			var curFullCanvas = OnActiveCanvas(curCanvas, false) as FullScreen;
			if (null != curFullCanvas)
			{
				curFullCanvas.OnPopScreen();
			}

		} while (0 < _viewStack.Count);
	}

	public FullScreen GetTopFullScreen()
	{
		FullScreen canvas = null;
		// Peek throws InvalidOperationException on an empty stack. The result is null if the top
		// screen was never created or is not a FullScreen.
		var canvasType = _viewStack.Peek();
		if(canvasDic.ContainsKey(canvasType))
		{
			canvas = canvasDic[canvasType] as FullScreen;
			if (null == canvas)
			{
				MNAppEvent.LogError(canvasType + " is not a FullScreen.");
			}
		}

		return canvas;
	}

	public bool CheckAbleToDeactivateCurFullScreen(Action callbackAfterCheck)
	{
		// With one or no full screen, or a top screen that was never created, this returns true
		// without running the callback.
		if (1 < _viewStack.Count)
		{
			var curFullCanvasType = _viewStack.Peek();
			if (canvasDic.ContainsKey(curFullCanvasType))
			{
				var curFullCanvas = canvasDic[curFullCanvasType] as FullScreen;
				if (null == curFullCanvas)
				{
					MNAppEvent.LogError(curFullCanvasType + " is not a FullScreen.");
					return false;
				}
				else
				{
					// IsAbleToClose also receives the callback. When it returns false, the
					// callback is not run here.
					if (curFullCanvas.IsAbleToClose(callbackAfterCheck))
					{
						callbackAfterCheck();
						return true;
					}
					else
					{
						return false;
					}
				}
			}
			else
			{
				MNAppEvent.LogError("Canvas Key " + curFullCanvasType + "is not in viewStack.");
			}
		}
		return true;
	}
	
	public bool HasLinkParam(eCanavs canvasType)
	{
		// A stored null counts as no parameters.
		if(_linkParams.ContainsKey(canvasType) && _linkParams[canvasType] != null)
		{
			return true;
		}

		return false;
	}

	public LinkParams GetLinkParams(eCanavs canvasType)
	{
		// Returns null both for a missing key and for a stored null.
		if(_linkParams.ContainsKey(canvasType))
		{
			return _linkParams[(canvasType)];
		}

		return null;
	}

	public void RemoveLinkParams(eCanavs canvasType)
	{
		if(_linkParams.ContainsKey(canvasType))
		{
			_linkParams.Remove(canvasType);
		}
	}
}
