/*
 * Drop-down for picking a difficulty mode: a select button spreads the per-mode buttons out from
 * its own position with DOTween and folds them back. Per-mode arrays are indexed by the enum value
 * minus one, so button i stands for mode i + 1. Lock and hide flags set through LockMode and
 * HideMode decide how each button looks on the next spread. Picking an unlocked mode updates the
 * check icon, label and sprite and folds the list, and SelectModeDelegate hears every pick, locked
 * or not.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;

public class ModeSelectionButtons : MonoBehaviour
{
	[SerializeField]
	public Button _selectButton = null;
	[SerializeField]
	private Text _selectButtonLabel = null;
	[SerializeField]
	private Button[] _modeButtons = null;
	[SerializeField]
	private Image[] _lockIcons = null;
	[SerializeField]
	private Text[] _modeLabels = null;
	[SerializeField]
	private Image[] _checkIcons = null;
	[SerializeField]
	private Transform _selectArrow = null;
	[SerializeField]
	private Button _selectArea = null;
	/// <summary>
	/// Total spread time, split into per-button durations.
	/// </summary>
	[SerializeField]
	private float _spreadAnimationTime = 0.1f;

	private eDifficultyMode _selectedMode = eDifficultyMode.Normal;
	public Action<eDifficultyMode, bool> SelectModeDelegate = null;

	/// <summary>
	/// Indexed like the buttons, by mode value minus one.
	/// </summary>
	private bool[] _lockFlag = null;
	private bool[] _hideFlag = null;

	private Vector2[] _modeButtonPos = null;

	private bool _isSperated = false;

	private void Awake()
	{
		int modeCount = Enum.GetValues(typeof(eDifficultyMode)).Length;
		// On a count mismatch nothing is wired up and the flag arrays may stay unallocated.
		if (_modeButtons.Length != modeCount)
		{
			Debug.LogError("ModeSelectionButtons should has same count of ModeType.");
			return;
		}

		if(null == _lockFlag)
        {
			_lockFlag = new bool[_lockIcons.Length];
		}

		if (null == _hideFlag)
		{
			_hideFlag = new bool[_lockIcons.Length];
		}

		if (null == _modeButtonPos)
		{
			_modeButtonPos = new Vector2[_modeButtons.Length];
		}

		for (int i = 0; i < _modeButtons.Length; i++)
        {
			_modeButtons[i].onClick.RemoveAllListeners();
			// Copied into a local so each listener keeps its own mode; e.g. button 0 selects mode
			// value 1.
			eDifficultyMode temp = (eDifficultyMode)(i + 1);
			_modeButtons[i].onClick.AddListener(() =>
			{
                if(null != MGSound.instance)
                {
                    MGSound.instance.playEff("tws_sfx_lobby_click");
                }
				OnSelectedMode(temp);
			});

			// The scene-authored position becomes the spread target; the button is then stacked on
			// the select button and hidden.
			_modeButtonPos[i] = _modeButtons[i].transform.localPosition;
			_modeButtons[i].transform.localPosition = _selectButton.transform.localPosition;
			_modeButtons[i].gameObject.SetActive(false);

			// Awake sets every mode locked and shown, overwriting values from LockMode or HideMode
			// calls made before it.
			_lockFlag[i] = true;
			_hideFlag[i] = false;
		}
		// 기본적으로 잠근다.
		SetSelectable(false);

		_selectButton.onClick.AddListener(OnClickSelectButton);
		_selectArea.onClick.AddListener(OnClickSelectButton);
	}

    private void OnDestroy()
    {
		if (null != SelectModeDelegate)
		{
			SelectModeDelegate = null;
		}
	}

    private void OnEnable()
	{
		FoldButtons();

		// 모드 이름 표기도 모드에 맞는 걸로
		_selectButtonLabel.text = GetModeName(_selectedMode);
	}

	public void SetDefaultMode(eDifficultyMode modeType)
	{
		OnSelectedMode(modeType);
	}

	// 잠금 처리
	public void LockMode(eDifficultyMode modeType, bool bLock)
	{
		// 아직 초기화 안된 함수
		if (null == _lockFlag)
		{
			_lockFlag = new bool[_lockIcons.Length];
		}

		_lockFlag[(int)modeType - 1] = bLock;
	}

	// 숨김 처리
	public void HideMode(eDifficultyMode modeType, bool bHide)
	{
		if(null == _hideFlag)
        {
			_hideFlag = new bool[_lockIcons.Length];
			for(int i = 0; i < _hideFlag.Length; ++i)
            {
				_hideFlag[i] = false;
			}
		}

		_hideFlag[(int)modeType - 1] = bHide;
	}
	
	public void SetSelectable(bool selectable)
    {
		for (int i = 0; i < _modeButtons.Length; i++)
		{
			_modeButtons[i].enabled = selectable;
		}
	}
	
	public void SpreadButtons()
	{
		_isSperated = true;

		SetSelectable(false);

		if(null != _selectArea)
        {
			_selectArea.gameObject.SetActive(true);
		}
		_selectArrow.transform.localScale = new Vector3(1.0f, -1.0f, 1.0f);

		// Per-button duration step: with 0.1 seconds and 4 buttons it is 0.025, so button 0 moves
		// instantly and button 3 takes 0.075 seconds.
		float delay = _spreadAnimationTime / _modeButtons.Length;
		for (int i = 0; i < _modeButtons.Length; i++)
		{
			if (_hideFlag[i])
            {
				_modeButtons[i].gameObject.SetActive(false);
			}
			else
            {
				_modeButtons[i].gameObject.SetActive(true);
			}

			if (_lockFlag[i])
			{
				_modeLabels[i].color = Color.gray;
				_modeButtons[i].image.color = Color.gray;
			}
			else
            {
				_modeLabels[i].color = Color.white;
				_modeButtons[i].image.color = Color.white;
			}

			_lockIcons[i].gameObject.SetActive(_lockFlag[i]);

			if (i < (_modeButtons.Length - 1))
            {
				_modeButtons[i].transform.DOLocalMove(_modeButtonPos[i], delay * i);
			}
			else
            {
				// Only the last, slowest tween re-enables clicks, so buttons cannot be chosen
				// while still moving.
				_modeButtons[i].transform.DOLocalMove(_modeButtonPos[i], delay * i).OnComplete(CompleteSpreadOrFoldAniamtion);
			}

			BtnScale bs = _modeButtons[i].GetComponent<BtnScale>();
            if (null != bs)
            {
				bs._aniScale = true;
			}
		}
	}

	/// <summary>
	/// Collapses every button onto the select button and hides each on arrival; buttons stay
	/// unselectable until the next spread finishes.
	/// </summary>
	public void FoldButtons(float delay = 0)
	{
		_isSperated = false;

		SetSelectable(false);

		if (null != _selectArea)
        {
			_selectArea.gameObject.SetActive(false);
		}
		_selectArrow.transform.localScale = Vector3.one;

		float delayTIme = _spreadAnimationTime / _modeButtons.Length;
		for (int i = 0; i < _modeButtons.Length; i++)
		{
			BtnScale bs = _modeButtons[i].GetComponent<BtnScale>();
			if (null != bs)
			{
				bs._aniScale = false;
			}

			GameObject buttonObj = _modeButtons[i].gameObject;

			// Kills any running spread tween so it cannot fight the fold.
			_modeButtons[i].transform.DOKill();
			Sequence s = DOTween.Sequence();
			// Runs on unscaled time, so the fold still plays when the time scale is zero.
			s.SetUpdate(true);

			if (0 < delay)
			{
				s.PrependInterval(delay);
			}

			s.Append(_modeButtons[i].transform.DOLocalMove(_selectButton.transform.localPosition, delayTIme * i).OnComplete(() =>
			{
				buttonObj.gameObject.SetActive(false);
			}));
		}
	}

	private void CompleteSpreadOrFoldAniamtion()
    {
		SetSelectable(true);
	}

	public void OnSelectedMode(eDifficultyMode modeType)
	{
		// A locked mode leaves the selection and the open list unchanged.
		if (false == _lockFlag[(int)modeType - 1])
		{
			_selectedMode = modeType;

			for (int i = 0; i < _checkIcons.Length; i++)
			{
				_checkIcons[i].gameObject.SetActive(false);
			}

			_checkIcons[(int)modeType - 1].gameObject.SetActive(true);
			if (null != _selectButtonLabel)
			{
				_selectButtonLabel.text = GetModeName(modeType);
			}

			if (null != _selectButton)
			{
				_selectButton.image.sprite = _modeButtons[(int)modeType - 1].image.sprite;
			}

			FoldButtons(0.14f);
		}

		// Called even for locked modes, with the lock flag, so the listener can react to a locked
		// pick.
		if (null != SelectModeDelegate)
		{
			SelectModeDelegate(modeType, _lockFlag[(int)modeType - 1]);
		}
	}

	public void OnClickSelectButton()
	{
        if (null != MGSound.instance)
        {
            MGSound.instance.playEff("tws_sfx_lobby_click");
        }

        if (_isSperated)
        {
			FoldButtons();
		}
        else
        {
			SpreadButtons();
		}
	}

	private string GetModeName(eDifficultyMode mode)
    {
        // Normal and any unlisted value fall through to the default text.
        switch (mode)
        {
			// 무조건 무조건 맞아야 한다
            case eDifficultyMode.Hard:
                return MNSpecData.instance.GetText("challenge_005");
            case eDifficultyMode.Extream:
                return MNSpecData.instance.GetText("challenge_006");
            case eDifficultyMode.Master:
                return MNSpecData.instance.GetText("challenge_007");
            default:
                return MNSpecData.instance.GetText("challenge_004");
        }
    }
}
