/*
 * A drop-down picker for difficulty modes. Mode buttons fan out from the select button and fold
 * back into it using DOTween, and a static event reports each pick. Button index i stands for the
 * enum value i + 1, so lock and hide flags, check icons and sprites are all looked up as (int)mode
 * - 1. Every mode starts locked, and only unlocked modes change the selection.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

public class ModeSelectionButtons : MonoBehaviour {
	[SerializeField] private Button[] _modeButtons;
	[SerializeField] private Text[] _modeLabels;
	[SerializeField] private Image[] _lockIcons;
	[SerializeField] private GameObject[] _checkIcons;

	[SerializeField] private Button _selectButton;
	[SerializeField] private Text _selectButtonLabel;
	[SerializeField] private Image _selectArrow;
	[SerializeField] private Button _selectArea;

	[Tooltip("버튼 펼쳐지는 시간")] [SerializeField] float _spreadAnimationTime = 0.2f;

	private eDifficultyMode _selectedMode = eDifficultyMode.Easy;

	// 모드 선택시 콜 되는 딜리게이트
	public delegate void SelectMode(eDifficultyMode modeType, bool LockState);

	public static event SelectMode SelectModeDelegate;

	// Bool 들은 이 스크립트의 읽기쓰기 전용 중간 변수이며 이 자체를 직접 참조하거나 건드리면 안된다.
	private bool[] _lockFlag;

	// 이 부분도 마찬가지
	private bool[] _hideFlag;
	private bool _isSperated;

	private Vector2[] _modeButtonPos;

	/// <summary>
	/// Stops setup early if the number of buttons differs from the number of enum values. Each
	/// button's laid-out position is stored as its spread target before it is moved onto the select
	/// button and hidden.
	/// </summary>
	private void Awake() {
		int length = Enum.GetValues(typeof(eDifficultyMode)).Length;
		if(_modeButtons.Length != length) {
			Debug.LogError("ModeSelectionButtons should has same count of ModeType.");
			return;
		}

		if(null == _lockFlag) {
			_lockFlag = new bool[_lockIcons.Length];
		}
		if(null == _hideFlag) {
			_hideFlag = new bool[_lockIcons.Length];
		}

		if(null == _modeButtonPos) {
			_modeButtonPos = new Vector2[_modeButtons.Length];
		}

		for(int idx = 0; idx < _modeButtons.Length; ++idx) {
			// clear event handler
			_modeButtons[idx].onClick.RemoveAllListeners();

			// reserve add event listener
			eDifficultyMode type = (eDifficultyMode)(idx + 1);
			_modeButtons[idx].onClick.AddListener(() => {
				if(null != MGSound.instance) {
					MGSound.instance.playEff("tws_sfx_lobby_click", 1.0f, false);
				}
				OnSelectedMode(type);
			});

			// Settings
			_modeButtonPos[idx] = _modeButtons[idx].transform.localPosition;
			_modeButtons[idx].transform.localPosition = _selectButton.transform.localPosition;
			_modeButtons[idx].gameObject.SetActive(false);
			_lockFlag[idx] = true;
			_hideFlag[idx] = false;
		}
		SetSelectable(false);

		_selectButton.onClick.AddListener(() => OnClickSelectButton());
		_selectArea.onClick.AddListener(() => OnClickSelectButton());
	}

	/// <summary>
	/// The event is static, so this removes every subscriber, not only those added for this
	/// instance.
	/// </summary>
	private void OnDestroy() {
		if(null != SelectModeDelegate) {
			SelectModeDelegate = null;
		}
	}

	private void OnEnable() {
		FoldButtons();
		_selectButtonLabel.text = GetModeName(_selectedMode);
	}

	public void SetDefaultMode(eDifficultyMode modeType) {
		OnSelectedMode(modeType);
	}

	public void LockMode(eDifficultyMode modeType, bool bLock) {
		if(_lockFlag == null) {
			_lockFlag = new bool[_lockIcons.Length];
		}
		// Indexed by enum value minus one, matching the button order set up in Awake.
		_lockFlag[(int)modeType - 1] = bLock;
	}

	public void HideMode(eDifficultyMode modeType, bool bHide) {
		if(_hideFlag == null) {
			_hideFlag = new bool[_lockIcons.Length];
			for(int idx = 0; idx < _hideFlag.Length; ++idx) {
				_hideFlag[idx] = false;
			}
		}

		_hideFlag[(int)modeType - 1] = bHide;
	}

	public void SetSelectable(bool selectable) {
		for(int idx = 0; idx < _modeButtons.Length; ++idx) {
			_modeButtons[idx].enabled = selectable;
		}
	}

	/// <summary>
	/// 펼치기
	/// </summary>
	public void SpreadButtons() {
		_isSperated = true;
		SetSelectable(false);

		if(null != _selectArea) {
			_selectArea.gameObject.SetActive(true);
		}
		_selectArrow.transform.localScale = new Vector3(1.0f, -1.0f, 1.0f);

		float tickTime = _spreadAnimationTime / _modeButtons.Length;
		for(int idx = 0; idx < _modeButtons.Length; ++idx) {
			if(_hideFlag[idx]) {
				_modeButtons[idx].gameObject.SetActive(false);
			}
			else {
				_modeButtons[idx].gameObject.SetActive(true);
			}

			if(_lockFlag[idx]) {
				_modeLabels[idx].color = Color.gray;
				_modeButtons[idx].image.color = Color.gray;
			}
			else {
				_modeLabels[idx].color = Color.white;
				_modeButtons[idx].image.color = Color.white;
			}

			_lockIcons[idx].gameObject.SetActive(_lockFlag[idx]);
			if(idx < _modeButtons.Length - 1) {
				_modeButtons[idx].transform.DOLocalMove(_modeButtonPos[idx], tickTime * tickTime);
			}
			else {
				_modeButtons[idx].transform.DOLocalMove(_modeButtonPos[idx], tickTime * tickTime).OnComplete(CompleteSpreadOrFoldAniamtion);
			}
			BtnScale scale = _modeButtons[idx].GetComponent<BtnScale>();
			if(null != scale) {
				scale._aniScale = true;
			}
		}
	}

	/// <summary>
	/// 접기
	/// </summary>
	/// <param name="delay">선택하고 몇초 뒤에 접을 건지 설정</param>
	public void FoldButtons(float delay = 0f) {
		_isSperated = false;
		SetSelectable(false);

		if(null != _selectArea) {
			_selectArea.gameObject.SetActive(false);
		}
		_selectArrow.transform.localScale = Vector3.one;

		float tickTime = _spreadAnimationTime / _modeButtons.Length;
		for(int idx = 0; idx < _modeButtons.Length; ++idx) {
			BtnScale scale = _modeButtons[idx].GetComponent<BtnScale>();
			if(null != scale) {
				scale._aniScale = false;
			}
			GameObject buttonObj = _modeButtons[idx].gameObject;
			_modeButtons[idx].transform.DOKill();
			Sequence seq = DOTween.Sequence();
			seq.SetUpdate(true);
			if(delay > 0.0f)
				seq.PrependInterval(delay);
			seq.Append(_modeButtons[idx].transform.DOLocalMove(_selectButton.transform.localPosition, tickTime * tickTime).OnComplete(() => {
				buttonObj.gameObject.SetActive(false);
			}));
		}
	}

	private void CompleteSpreadOrFoldAniamtion() {
		SetSelectable(true);
	}

	/// <summary>
	/// A locked mode keeps the current selection and does not fold the list, but the event still
	/// fires with its lock state so listeners can react.
	/// </summary>
	public void OnSelectedMode(eDifficultyMode modeType) {
		if(_lockFlag[(int)modeType - 1] == false) {
			_selectedMode = modeType;

			for(int idx = 0; idx < _checkIcons.Length; ++idx) {
				_checkIcons[idx].gameObject.SetActive(false);
			}
			_checkIcons[(int)modeType - 1].gameObject.SetActive(true);

			// Change select button name text
			if(null != _selectButtonLabel) {
				_selectButtonLabel.text = GetModeName(modeType);
			}

			if(null != _selectButton) {
				_selectButton.image.sprite = _modeButtons[(int)modeType - 1].image.sprite;
			}
			FoldButtons(0.14f);
		}

		// Call lisnter delegate
		if(null != SelectModeDelegate) {
			SelectModeDelegate(modeType, _lockFlag[(int)modeType - 1]);
		}
	}

	public void OnClickSelectButton() {
		if(null != MGSound.instance) {
			MGSound.instance.playEff("tws_sfx_lobby_click", 1.0f, false);
		}

		if(_isSperated) {
			FoldButtons();
		}
		else {
			SpreadButtons();
		}
	}

	/// <summary>
	/// 모드 텍스트 반환
	/// </summary>
	string GetModeName(eDifficultyMode mode) {
		switch(mode) {
			case eDifficultyMode.Hard:
				return MNSpecData.instance.GetText("challenge_005");
			case eDifficultyMode.Extream:
				return MNSpecData.instance.GetText("challenge_006");
			case eDifficultyMode.Master:
				return MNSpecData.instance.GetText("challenge_007");
		}
		return MNSpecData.instance.GetText("challenge_004");
	}
}
