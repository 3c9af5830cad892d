/*
 * Popup shown when an episode is cleared: it plays a sound, picks the mode image and text from
 * CvsStage.currentViewMode, and resumes the stage's init flow when it is disabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupEpisodeOpen : Popup
{
	public Button _btnContinue;
	public Image _imgMode;
	public Text _txtDesc;

	public override void Awake()
	{
		base.Awake();
		_btnContinue .onClick.AddListener(OnClickContinue);
	}

	public override void OnEnable() {
		base.OnEnable();

		MGSound.instance.playEff ("tws_sfx_lobby_episode_clear");


		// 각 모드에 맞게 텍스트와 이미지 세팅해줌 
		if(CvsStage.currentViewMode == 1) {
			_imgMode.sprite = ResourceLoader.LoadSprite(SpriteName.img_mode_hard);
			_txtDesc.text = MNSpecData.instance.GetText("EPISODE_CLEAR_NORMAL");
		} else if(CvsStage.currentViewMode == 2) {
			_imgMode.sprite = ResourceLoader.LoadSprite(SpriteName.img_mode_extreme);
			_txtDesc.text = MNSpecData.instance.GetText("EPISODE_CLEAR_HARD");
		} else if(CvsStage.currentViewMode == 3) {
			_imgMode.sprite = ResourceLoader.LoadSprite(SpriteName.img_mode_master);
			_txtDesc.text = MNSpecData.instance.GetText("EPISODE_CLEAR_EXTREME");
		}

		// Runs after the branches even when the mode is not 1, 2 or 3, in which case the previous
		// sprite and text stay.
		_imgMode.SetNativeSize();

	
	}

	public void OnClickContinue()
	{
		OnClose();
	}

	/// <summary>
	/// Runs on any disable, not just the continue button, so the stage flow resumes however the
	/// popup is closed.
	/// </summary>
	void OnDisable()
	{
		CvsStage.instance.ContinueInitFlow();
	}
}
