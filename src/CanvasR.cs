/*
 * Base for UI canvases that MNUI tracks as a stack of layers. Showing or hiding goes through
 * SetActive. That call toggles either the Canvas component or the whole GameObject, then pushes
 * the canvas onto MNUI's layer stack or pops it off. Subclasses override the enable, disable,
 * close and back-key hooks.
 */
using System.Collections.Generic;
using UnityEngine;

public class CanvasR : MonoBehaviour
{
    public eCanavs _eCanvasType;
    [HideInInspector]
    public GameObject _gameObject;
    public bool _bBackKeyClose;

    Canvas _cvs;

    public List<Canvas> _childCanvasList = new List<Canvas>();  // 플렉티브가 끌때 CanvasR 을 끄지만 해당 UICanvas 도 동시에 꺼진다. 가지고 있는 리스트만큼 enable false 처리한다.
    public List<GameObject> _childGoActiveList = new List<GameObject>();
    /// <summary>
    /// When true, only the Canvas component is toggled and the GameObject stays active. When false,
    /// the GameObject itself is switched.
    /// </summary>
    public bool _isCanvasEnable;

    public virtual void Awake()
    {
        _gameObject = gameObject;
        _cvs = GetComponent<Canvas>();
    }

    public void OnChildCanvasActive(bool active)
    {
        for (int i = 0; i < _childGoActiveList.Count; i++)
        {
            _childGoActiveList[i].SetActive(active);
        }
        for (int i = 0; i < _childCanvasList.Count; i++)
        {
            _childCanvasList[i].enabled = active;
        }
    }

    public virtual void OnClose()
    {
        SetActive(false);
    }

    public virtual void OnCanvasEnable()
    {

    }

    public virtual void OnCanvasDisable()
    {

    }

    /// <summary>
    /// OnCanvasEnable and OnCanvasDisable fire only in Canvas-component mode. Layer push or pop
    /// happens in both modes.
    /// </summary>
    public virtual void SetActive(bool active)
    {
        if (_isCanvasEnable)
        {
            _cvs.enabled = active;
            if (active == true)
            {
                OnCanvasEnable();
            }
            else
            {
                OnCanvasDisable();
            }
        }
        else
        {
            // Falls back to the gameObject property when the cached reference is not yet set, for
            // example before Awake has run.
            if (_gameObject != null)
            {
                _gameObject.SetActive(active);
            }
            else
            {
                gameObject.SetActive(active);
            }
        }

        if (active)
        {
            MNUI.instance.PushLayer(this, Util.GetMainCanvas(_eCanvasType));
        }
        else
        {
            MNUI.instance.PopLayer(this);
        }
    }

    public virtual void OnClickBackKey()
    {
    }

    /// <summary>
    /// Reads the Canvas component's state even when _isCanvasEnable is false, so in GameObject mode
    /// it may not reflect visibility.
    /// </summary>
    public bool GetCanvasActive()
    {
        return _cvs.enabled;
    }
}
