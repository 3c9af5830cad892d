/*
 * Manages UI canvases. Awake loads the prefabs under Resources CanvasUI into canvasPrefabDic,
 * keyed by prefab name. OnActiveCanvas then either reactivates a canvas from canvasDic or builds
 * one with CreateCanvas, keyed by its eCanavs value. _layerList holds the open layers, and the
 * back key, FindLayer and the layer helpers read it from the end. Common popups get their own enum
 * slots between PopupCommon and PopupCommonMax, so several can be open at once.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;

public partial class MNUI : MonoBehaviour {
	/// <summary>
	/// Sets instance without a duplicate check. The prefab dictionary is filled here, before any
	/// canvas is created.
	/// </summary>
	void Awake(){
		instance = this;
		pushCanvasDic();
	}
   
    public void OnActiveCommonPopup(string title, string desc, params PopupCommonButtonData[] buttonDatas)
    {
        var popupCommon = (PopupCommon)OnActiveCanvas(eCanavs.PopupCommon, true);

        if (popupCommon != null)
        {
            PopupCommonData data = new PopupCommonData();
            data.title = title;
            data.desc = desc;
            data.buttonDatas = new PopupCommonButtonData[buttonDatas.Length];
            for(int i=0; i<buttonDatas.Length; i++)
            {
                data.buttonDatas[i] = buttonDatas[i];
            }

            popupCommon.SetData(data);
        }
    }

    public void OnActiveCommonPopup(PopupCommonData popupData)
    {
        var popupCommon = (PopupCommon)OnActiveCanvas(eCanavs.PopupCommon, true);

        if (popupCommon != null)
        {
            popupCommon.SetData(popupData);
        }
    }

	public CanvasR OnActiveCanvas(eCanavs canvasType, bool active){

        // A common popup request moves to the next free slot. If that slot reaches PopupCommonMax,
        // null is returned and nothing is shown.
        if (canvasType == eCanavs.PopupCommon)
        {
            canvasType = FindEnableCommonPopupKey();

            if(canvasType == eCanavs.PopupCommonMax)
            {
                Debug.LogWarning("PopupCommonMax !!! Need more common popup enum value!");
                return null;
            }
        }

        if (active)
        {//활성화 
            if (canvasDic.ContainsKey(canvasType))
            {//이미 존재하는 캔버스인경우.
                canvasDic[canvasType].SetActive(active);
                currentCanvas = canvasDic[canvasType];
            }
            else
            {//존재하지 않는경우. 
                currentCanvas = CreateCanvas(canvasType);
            }

        }
        else
        {
            // Deactivation leaves currentCanvas unchanged, so the previously current canvas is
            // returned.
            if (canvasDic.ContainsKey(canvasType))
            {//이미 존재하는 캔버스인경우. 
                canvasDic[canvasType].SetActive(active);
            }

        }
        CheckAndRefresh ();
        return currentCanvas;
	}

	public CanvasR CreateCanvas(eCanavs canvasType){
        eCanavs prefabTamplateType = canvasType;
        // Every common popup slot uses the PopupCommon prefab. Any other type needs a prefab named
        // exactly like its enum value, or the lookup throws KeyNotFoundException.
        if (canvasType >= eCanavs.PopupCommon && canvasType < eCanavs.PopupCommonMax)
        {
            prefabTamplateType = eCanavs.PopupCommon;
        }

		GameObject tempObj = (GameObject)Instantiate (canvasPrefabDic[prefabTamplateType.ToString ()]);
		
		Transform t = tempObj.transform;
		t.SetParent(Manger.instance.cvsGroupTs);
		// SetParent keeps the world position by default, which can change the local scale, so the
		// scale is reset to one.
		t.localScale = new Vector3(1.0f, 1.0f, 1.0f);

		tempObj.GetComponent<Canvas>().worldCamera = Manger.instance.uiCamera;
		tempObj.GetComponent<CanvasR> ()._eCanvasType = canvasType;
        CanvasR canvasR = tempObj.GetComponent<CanvasR>();

        // Only a direct call with PopupCommon remaps the key here, since OnActiveCanvas passes an
        // already remapped slot. Add throws if the key already exists.
        if (canvasType == eCanavs.PopupCommon)
        {
            canvasType = FindEnableCommonPopupKey();
        }

        canvasDic.Add (canvasType, canvasR);
        canvasR.SetActive(true);
        return canvasR;
	}

    private eCanavs FindEnableCommonPopupKey()
    {
        eCanavs returnType = eCanavs.PopupCommon;

        // Returns the slot after the newest layer at or above PopupCommon. Example: with no common
        // popup open the result is PopupCommon + 1; if the newest is PopupCommon + 2, the next one
        // gets PopupCommon + 3.
        CanvasR existCanon = _layerList.FindLast(element => element._eCanvasType >= eCanavs.PopupCommon);
        if (existCanon != null)
        {
            returnType = existCanon._eCanvasType;
        }

        eCanavs result = returnType + 1;
        return result;
    }


	public void pushCanvasDic() {
		GameObject[] prefab = Resources.LoadAll<GameObject> ("CanvasUI/");
		for (int i=0; i<prefab.Length; i++) {
			_canvasPrefabs.Add (prefab [i]);
		}

		for (int i=0; i<_canvasPrefabs.Count; i++) {
			// Prefab names must be unique, since Add throws on a duplicate key.
			canvasPrefabDic.Add (_canvasPrefabs [i].name, _canvasPrefabs [i]);
		}

	}
	#region Back Button

	void Update()
	{
		if (Input.GetKeyDown (KeyCode.Escape))
        {
            if (MNUserData.instance.tutorial_step < 4)return;
			OnClickBackBtn ();
		}
	}

	public void OnClickBackBtn()
    {
        if (_layerList.Count == 0) {
			return;
		}

        CanvasR last = _layerList[_layerList.Count - 1];
        last.OnClickBackKey();

        
        // A layer that does not close on back stays open. If Util.GetMainCanvas is true for it, a
        // quit confirmation popup is shown instead.
        if (!last._bBackKeyClose)
        {

            if (Util.GetMainCanvas(last._eCanvasType))
            {
                var button = new PopupCommonButtonData(MNSpecData.instance.GetText(537), () =>
                {
                    Application.Quit();
                }, true, "green");
                button.color = "red";
                
                instance.OnActiveCommonPopup(MNSpecData.instance.GetText(538), MNSpecData.instance.GetText(539),button);
            }
           
            return;
        }

      last.OnClose();
	}

	#endregion

	#region Canvas Pool Method
	public void PopLayer(CanvasR canvasR){
		if(null != canvasR)
			_layerList.Remove (canvasR);
	}

	public void PushLayer(CanvasR canvasR, bool first = false){
		// A layer already in the list is not added again. Passing first puts it at the bottom
		// instead of the top.
		if (!_layerList.Exists (element => element == canvasR)) {
			if (!first) {
				_layerList.Add (canvasR);
			} else {
				_layerList.Insert (0, canvasR);
			}
		}
	}

	public bool ExistLayer(eCanavs type){
		if (_layerList.Exists (element => element._eCanvasType == type))
			return true;
		return false;
	}

	#region Tutorial Method

	public void MakeTutorialLayerLastSibling() {

        
		var tutorialLayer = FindLayer (eCanavs.CvsTutorial);
        if(null != tutorialLayer)
		{
			// Moves the tutorial to the top of the draw order among its siblings and to the end of
			// the list, so the back key and GetLastLayer reach it first.
			tutorialLayer.transform.SetAsLastSibling ();
			_layerList.Remove (tutorialLayer);
			_layerList.Add (tutorialLayer);
		}
    }

    public void CheckAndRefresh()
    {
		var popupStart = FindLayer(eCanavs.PopupGameStart) as PopupGameStart;
		if (popupStart != null) {
			popupStart.RefreshAll ();
		}
    }

    public CanvasR FindLayer(eCanavs type){
        CanvasR canvas = _layerList.FindLast(element => element._eCanvasType == type);
        return canvas;
    }


	#endregion

	public CanvasR GetLastLayer(){
		CanvasR result = null;
		// Needs more than one layer; with one or none, null is returned.
		if (_layerList.Count > 1) {
			result = _layerList [_layerList.Count - 1];
		}
		return result;
	}

	public eCanavs GetLastLayerType(){
		eCanavs result = eCanavs.None;
		if (_layerList.Count > 1) {
			result = _layerList [_layerList.Count - 1]._eCanvasType;
		}
		return result;
	}

	public void AllPopMainCanvas(){
		// Runs from the end, so an entry that leaves the list during SetActive does not shift the
		// entries still to visit.
		for (int i = (_layerList.Count-1); i >= 0; --i) {
			if (_layerList [i]._eCanvasType == eCanavs.CvsDeck || _layerList [i]._eCanvasType == eCanavs.CvsStage) {
				_layerList [i].SetActive (false);
			}
		}
	}

	public void AllPopLayer(){
		for (int i = (_layerList.Count-1); i >= 0; --i) {
				_layerList [i].SetActive (false);
		}
		_layerList.Clear ();
	}	
	#endregion
}
