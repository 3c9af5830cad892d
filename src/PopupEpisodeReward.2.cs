/*
 * Shows a cleared-episode reward chest whose sprite comes from the box spec for boxIndex. Claim
 * just closes. Check Now sets isFromCheckNow, hands off to the box slot screen and then closes,
 * and each enable resets that flag and refreshes the stage screen.
 */
using ClientData;
using UnityEngine;
using static ClientEnums;
using UnityEngine.Events;

public partial class PopupEpisodeReward : Popup
{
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
		SpecBoxInfo spec = MNSpecData.instance.GetSpecBoxInfo(boxIndex);
		if(spec != null)
			_imgChest.sprite = ResourceLoader.LoadBoxSpriteForEffect(spec.BoxImg);
		CvsStage.instance.RefreshAll();
	}

	public void OnClickClaim()
	{
        OnClose();
	}

    public void OnClickCheckNow()
    {
		Debug.Log("Check Now");
		isFromCheckNow = true;
		CvsBoxSlot.instance.DoAfterComeFromStage();
		OnClose();
	}
}
