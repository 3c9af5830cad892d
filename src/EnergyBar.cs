/*
 * Shows the player's energy as count/max plus a countdown to the next refill, hiding the countdown
 * at full energy. Tapping it opens the shop on the energy goods page. The static instance lets
 * other code call RefreshEnergy.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;

public class EnergyBar : ButtonBase
{
    public static EnergyBar instance;

    public Button _btnEnergyCharge;
    public Text _txtRemainTime;
    public Text _txtEnergyCount;

    public override void Awake()
    {
        base.Awake();
        instance = this;
    }
    public override void Start()
    {
        // Clears existing listeners so only the charge handler reacts to the button.
        _myBtn.onClick.RemoveAllListeners();
        _myBtn.onClick.AddListener(OnClickEnergyCharge);
    }

    void OnEnable()
    {
        RefreshEnergy();
    }

    void OnClickEnergyCharge()
    {
        // Taps are ignored while the reward box info popup is the top layer.
        if(MNUI.instance.GetLastLayerType() == eCanavs.PopupRewardBoxInfo)
        {
            Debug.Log("RETURN");
            return;
        }
        MNUserData.instance._eGoods = eGoodsType.Energy;
        MNUI.instance.StackFullScreen(eCanavs.CvsShop);
    }

    /// <summary>
    /// Runs every frame so the countdown text keeps up with energy_process_time.
    /// </summary>
    public void LateUpdate()
    {
        RefreshRemainTime();
    }

    public void RefreshEnergy()
    {
        _txtEnergyCount.text = (MNUserData.instance.energy + "/" + MNUserData.instance.max_energy).ToString();

        RefreshRemainTime();
    }

    void RefreshRemainTime()
    {
        if(MNUserData.instance.max_energy <= MNUserData.instance.energy)
        {
            _txtRemainTime.gameObject.SetActive(false);
            return;
        }

        _txtRemainTime.gameObject.SetActive(true);
        _txtRemainTime.text = Util.GetReplaceTime3(MNUserData.instance.energy_process_time);
    }

    public override void OnClick()
    {
        Debug.Log("Button Energy");
    }
}
