/*
 * Base popup behaviour: a close button wired to OnCancel, a pop-in scale animation when the popup
 * is enabled, and a shrink animation before it actually closes. It also closes the popup on a
 * press outside a chosen rectangle. Awake records the panel's resting scale in _vecScale, which
 * both animations return to. Setting _ePopupType to None or leaving _rtPopup empty turns the
 * animations off, so OnClose passes straight to the base class. Subclasses override OnCancel or
 * OnEnable and call back into these methods.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

public partial class Popup : CanvasR, IPointerDownHandler
{
	[Header("Override 하거나 접근")]
    public RectTransform	    _RTGuide                    = null;
    public RectTransform 	    _RTHighlight                = null;
    public GameObject           _GOTouchImage               = null;
    public Text                 _TextTouchDescription       = null;

	[Header("Override 하지 않고 접근")]
    public RectTransform        _rtOutTouchClose            = null;//팝업 밖의 화면을 터치하면 팝업을 닫아준다
    public GameObject           _goOther                    = null;

	[Header("Override 하지 않고 수정")]
    public ePopupType            _ePopupType                = ePopupType.Scale;
    public Button               _btnClose                   = null;
    public RectTransform        _rtPopup                    = null;

	#region OVERRIDE
	public Popup() : base() { }
	public override void Awake()
	{
		base.Awake();

        if(_btnClose != null)
        {
            // The close button calls OnCancel rather than OnClose, so any subclass override of
            // OnCancel also runs when that button is pressed.
            _btnClose.onClick.AddListener(() =>
            {
                OnCancel();
            });
        }
		
        if(_ePopupType == ePopupType.None || _rtPopup == null)
        {
            return;
        }
        // Unity runs Awake before the first OnEnable. The pop-in zeroes the scale and depends on
        // this stored value to bring it back.
        _vecScale = _rtPopup.localScale;
	}
    //이전에 Popup을 사용했던 Prefab들에 적용하기 위해
    public virtual void OnEnable()
    {
        if (_ePopupType == ePopupType.None || _rtPopup == null)
        {
            return;
        }
        UIActScale(_ePopupType);
    }

    public override void OnClose()
    {
        if (_ePopupType == ePopupType.None || _rtPopup == null)
        {
            base.OnClose();
        }
        else
        {
            // The shrink is always played in the Scale style, and base.OnClose waits until that
            // tween ends. The close sound below plays immediately.
            UIActScale(ePopupType.Scale, false);
        }
        MGSound.instance.playEff("tws_sfx_lobby_close");
    }
    #endregion

    #region VIRTUAL
        /// <summary>
        /// Cancel 버튼을 누르거나 검은 영역의 버튼을 눌렀을 경우 호출, OnClose로 POPUP을 닫아 준다
        /// </summary>
    public virtual void OnCancel()
    {
        OnClose();
    }
    #endregion VIRTUAL

	#region USER_METHOD
	public void UIActScale(ePopupType popupType, bool enable = true)
    {
        // Moving the popup to the last sibling draws it above the others under the same parent,
        // both when it opens and when it closes.
        transform.SetAsLastSibling();
        if (popupType == ePopupType.Scale)
        {
            if(enable)
            {
                _rtPopup.localScale = Vector3.zero;
                Sequence sequence = DOTween.Sequence();
                sequence.SetUpdate(true);//Time.unscaledDeltaTime으로 연산
                // With a resting scale of 1, the pop-in goes from 0 to 1.1 in 0.15 s, down to 0.9
                // in 0.15 s, then settles at 1 in 0.1 s, 0.4 s in all. Unscaled time keeps it
                // playing while Time.timeScale is 0.
                sequence.Append(_rtPopup.DOScale(new Vector3(_vecScale.x + 0.1f, _vecScale.y + 0.1f, _vecScale.z + 0.1f), 0.15f));
                sequence.Append(_rtPopup.DOScale(new Vector3(_vecScale.x - 0.1f, _vecScale.y - 0.1f, _vecScale.z - 0.1f), 0.15f));
                sequence.Append(_rtPopup.DOScale(_vecScale, 0.1f));
            }
            else
            {
                Sequence sequence = DOTween.Sequence();
                sequence.SetUpdate(true);//Time.unscaledDeltaTime으로 연산
                sequence.Append(_rtPopup.DOScale(Vector3.zero, 0.15f));
                sequence.AppendCallback(() =>
                {
                    // The scale is restored before closing so the panel is not left at zero when
                    // it is hidden.
                    _rtPopup.localScale = _vecScale;
                    base.OnClose();
                });
            }
        }
    }

    //팝업을 벗어난 외부 영역을 터치하면 팝업이 닫힌다 (생각보다 사용성이 좋아 많이 적용할 것)
    public void OnPointerDown(PointerEventData p)
    {
        if (_rtOutTouchClose == null)
        {
            return;
        }

        // A press on this object that lands outside _rtOutTouchClose goes through OnCancel, so it
        // closes the same way the close button does.
        if (RectTransformUtility.RectangleContainsScreenPoint(_rtOutTouchClose, Camera.main.ScreenToWorldPoint(Input.mousePosition)) == false)
        {
            OnCancel();
        }
    }
    #endregion
}
