/*
 * Displays the player's energy count, a recharge countdown or "MAX", and up to five gauge images,
 * all read from MNUserData. The values are refreshed on enable and every LateUpdate. Both the
 * charge button and the bar's own button switch to the shop's energy tab.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public partial class EnergyBar : ButtonBase {

	public override void Awake() {
		base.Awake();
		AddListenerSetting();
		instance = this;
	}

	/// <summary>
	/// Replaces any listeners on _myBtn; base Start is not called.
	/// </summary>
	public override void Start() {
		_myBtn.onClick.RemoveAllListeners();
		_myBtn.onClick.AddListener(OnClickEnergyCharge);
	}

	private void OnEnable() {
		RefreshEnergy();
	}

	private void AddListenerSetting() {
		_btnEnergyCharge.onClick.AddListener(OnClickEnergyCharge);
	}

	/// <summary>
	/// Ignored while the reward box info popup is the top layer. Otherwise it hides the game-start
	/// popup if there is one, sets the shop type to Energy and opens the shop through the bottom
	/// bar.
	/// </summary>
	private void OnClickEnergyCharge() {
		if(MNUI.instance.GetLastLayerType() == eCanavs.PopupRewardBoxInfo) {
			Debug.Log("RETURN");
			return;
		}
		if(PopupGameStart.instance != null) {
			PopupGameStart.instance.SetActive(false);
		}
		MNUserData.instance._eShopType = eShopItmType.Energy;
		CvsBottomBar.instance.OnClickBottomBtn(0);
		CvsShop.instance.OnEnable();
	}

	public void LateUpdate() {
		RefreshRemainTime();
	}

	public void RefreshEnergy() {
		_txtEnergyCount.text = MNUserData.instance.energy.ToString();
		RefreshRemainTime();
	}
	
	private void RefreshRemainTime() {
		if(MNUserData.instance.max_energy <= MNUserData.instance.energy) {
			_txtRemainTime.text = "MAX";
		}
		else {
			_txtRemainTime.text = Util.GetReplaceTime3(MNUserData.instance.energy_process_time);
		}
		RefreshEnergyImage();
	}

	/// <summary>
	/// Lights the first `energy` gauges out of five; for example, energy 3 turns on gauges 0 to 2,
	/// and any energy of 5 or more lights all five.
	/// </summary>
	public void RefreshEnergyImage() {
		int energy = MNUserData.instance.energy;

		for(int i = 0; i < 5; ++i) {
			if(i < energy) {
				_imgGauges[i].SetActive(true);
			}
			else {
				_imgGauges[i].SetActive(false);
			}
		}
	}

	public override void OnClick() {
		Debug.Log("Button Energy");
	}
}
