/*
 * Base for popup canvases built on CanvasR. Opening through SetActive can play a bounce-in on
 * _rtPopup, and OnClose can shrink it to zero before CanvasR's own close runs; both are relative
 * to the rest scale _vecScale read in Awake. The close button and any press outside
 * _rtOutTouchClose go through OnCancel, which subclasses can override. CloseCallback is one-shot:
 * SetActive hands it this canvas's type and then clears it.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Linq;
using JsonFx.Json;

/// <summary>
/// 캔버스 부모 클래스
/// 팝업창 Close시 설정값 대로 애니메이션 후 Close 한다
/// 팝업 외 터치 Close 설정값대로 실행한다
/// </summary>
public class Popup : CanvasR,
    IPointerDownHandler
{
    // Popup Close할때 애니메이션 종류
    public enum ePopupType
    {
        None,
        Scale,
    }

    [Header("1. 팝업 애니메이션 타입")]
    public ePopupType _ePopupType;

    [Header("2. 팝업 애니메이션 RectTrasform")] 
    public RectTransform _rtPopup;

    [Header("3. 팝업 외 영역 터치시 팝업 닫기")] 
    public RectTransform _rtOutTouchClose;

    [Header("4. 닫기 버튼")]
    public Button _btnClose;

    public System.Action<eCanavs> CloseCallback;

    private Vector3 _vecScale;

    public override void Awake()
    {
        base.Awake();
        if(_btnClose != null) _btnClose.onClick.AddListener(() => { OnCancel(); });

        if (_ePopupType == ePopupType.None || _rtPopup == null)
        {
            return;
        }

        // Captured under the same condition that gates the scale animations in SetActive and
        // OnClose.
        _vecScale = _rtPopup.localScale;
    }

    public virtual void OnEnable()
    {
    }

    public override void OnClose()
    {
        OnChildCanvasActive(false);

        // With the animation, CanvasR's close is deferred to the end of the shrink tween; the
        // close sound plays right away in both cases.
        if (_ePopupType != ePopupType.None
            && _rtPopup != null)
        {
            UIActScale(ePopupType.Scale, false);
        }else
        {
            base.OnClose();
        }

        if (null != MGSound.instance)
        {
            MGSound.instance.playEff("tws_sfx_lobby_close");
        }
    }

    public virtual void OnCancel()
    {
        OnClose();
    }

    public override void SetActive(bool active)
    {
        base.SetActive(active);

        if (active)
        {
            // When opening, returning here also skips the child-canvas update and CloseCallback
            // below.
            if (_ePopupType == ePopupType.None
            || _rtPopup == null)
            {
                return;
            }

            UIActScale(_ePopupType, true);
        }

        OnChildCanvasActive(active);

        // 풀스크린 팝업이 닫힐때 이전 팝업에게 콜백 보낸다
        if (CloseCallback != null)
        {
            CloseCallback(_eCanvasType);
        }

        CloseCallback = null;
    }

    public void UIActScale(ePopupType popupType, bool enable = true)
    {
        // Moves this popup last among its siblings, so it draws over them.
        transform.SetAsLastSibling();

        switch (popupType)
        {
            case ePopupType.Scale:
                if (enable)
                {
                    _rtPopup.localScale = Vector3.zero;

                    Sequence sequence = DOTween.Sequence();
                    // The id is the rect itself, so OnPointerDown can check
                    // DOTween.IsTweening(_rtPopup). SetUpdate(true) keeps the tween running when
                    // Time.timeScale is zero.
                    sequence.SetId(_rtPopup);

                    sequence.SetUpdate(true);
                    // With rest scale 1, this goes 0 to 1.1 to 0.9 to 1 over 0.4 s.
                    sequence.Append(_rtPopup.DOScale(new Vector3(_vecScale.x + 0.1f, _vecScale.y + 0.1f, _vecScale.z + 0.1f), 0.15f));
                    sequence.Append(_rtPopup.DOScale(new Vector3(_vecScale.x - 0.1f, _vecScale.y - 0.1f, _vecScale.z - 0.1f), 0.15f));
                    sequence.Append(_rtPopup.DOScale(_vecScale, 0.1f));
                }
                else
                {
                    Sequence sequence = DOTween.Sequence();
                    sequence.SetUpdate(true);
                    sequence.Append(_rtPopup.DOScale(Vector3.zero, 0.15f));
                    sequence.AppendCallback(() => 
                        { 
                            // The rest scale is put back before CanvasR's close, leaving the rect
                            // at its normal size while hidden.
                            _rtPopup.localScale = _vecScale;
                            base.OnClose();
                        }
                    );
                }
                break;
        }
    }

    #region Event Listener
    #region IPointerDownHandler
    public virtual void OnPointerDown(PointerEventData p)
    {
        if (_rtOutTouchClose == null)
        {
            return;
        }

        // Presses during the opening bounce are ignored.
        if (DOTween.IsTweening(_rtPopup))
        {
            return;
        }

        if (RectTransformUtility.RectangleContainsScreenPoint(_rtOutTouchClose, Camera.main.ScreenToWorldPoint(Input.mousePosition)) == false)
        {
            OnCancel();
        }
    }
    #endregion
    #endregion
}
