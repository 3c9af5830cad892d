/*
 * Announces a cleared episode: on enable it plays a sound and picks the mode image and text from
 * CvsStage.currentViewMode. Closing the popup by any path lets the stage screen resume its init
 * flow.
 */
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;
using MovementEffects;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public partial class PopupEpisodeOpen : Popup
{

	public override void Awake()
	{
		base.Awake();
		_btnContinue.onClick.AddListener(OnClickContinue);
	}

    public override void OnEnable()
    {
        base.OnEnable();
		MGSound.instance.playEff("tws_sfx_lobby_episode_clear");
		// Only modes 1 to 3 are handled; any other value keeps whatever sprite and text the popup
		// last showed.
		if(CvsStage.currentViewMode == 1)
		{
			_imgMode.sprite = ResourceLoader.LoadSprite(SpriteName.img_mode_hard);
			_txtDesc.text = MNSpecData.instance.GetText("EPISODE_CLEAR_NORMAL");
		}
		else if (CvsStage.currentViewMode == 2)
		{
			_imgMode.sprite = ResourceLoader.LoadSprite(SpriteName.img_mode_extreme);
			_txtDesc.text = MNSpecData.instance.GetText("EPISODE_CLEAR_HARD");
		}
		else if (CvsStage.currentViewMode == 3)
		{
			_imgMode.sprite = ResourceLoader.LoadSprite(SpriteName.img_mode_master);
			_txtDesc.text = MNSpecData.instance.GetText("EPISODE_CLEAR_EXTREME");
		}
		_imgMode.SetNativeSize();
    }

    public void OnClickContinue()
	{
		OnClose();
	}

    private void OnDisable()
    {
		// Runs on every disable, not only from the continue button, so any close resumes CvsStage.
		CvsStage.instance.ContinueInitFlow();
    }
}
