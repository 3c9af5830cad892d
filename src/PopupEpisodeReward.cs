/*
 * Episode reward popup that shows the chest image for the static boxIndex and offers either a
 * plain close or a jump to the box slots.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupEpisodeReward : Popup {

	public static int boxIndex = 0; 
	public static EpisodeRewardType episodeRewardType = EpisodeRewardType.BossClear; 

	public ModuleItemSetter module;
	
	public Button _btnClaim;
	public Button _btnCheckNow;
	public Image _imgChest;

	/// <summary>
	/// Reset to false on every show and set to true only by the check-now button.
	/// </summary>
	public static bool isFromCheckNow = false;
	public override void Awake()
	{
		base.Awake();
		_btnClaim.onClick.AddListener(OnClickClaim);
		_btnCheckNow.onClick.AddListener(OnClickCheckNow);
		Debug.Log("PopupEpisodeReward Awake");
		module = GetComponent<ModuleItemSetter>();
	}

	public override void OnEnable()
	{
		base.OnEnable();

		isFromCheckNow = false;

		SpecRewardBoxInfo boxInfo = MNSpecData.instance.GetSpecRewardBoxInfo(boxIndex);
		
		
		if(boxInfo != null) {
			_imgChest.sprite = ResourceLoader.LoadBoxSpriteForEffect(boxInfo.BoxImg, false);
		}
		// Refreshes the stage screen every time this popup opens, whether or not box data was
		// found.
		CvsStage.instance.RefreshAll();
	}

	public void OnClickClaim()
	{


		OnClose();
	}

	public void OnClickCheckNow()
	{
		Debug.Log("Check Now");

		// Set before DoAfterComeFromStage is called, so the flag is already true during that call
		// and after the popup closes.
		isFromCheckNow = true;
		if(CvsBoxSlot.instance != null) {
			CvsBoxSlot.instance.DoAfterComeFromStage();
		}

		OnClose();


	}
}
