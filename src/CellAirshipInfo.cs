/*
 * Fills one airship row from a DspchAirshipData. The level, ship count and fuel cap are always
 * written, while the rare-mission, big-hit and ad labels appear only when their values call for
 * them. The row's own Image is tinted blue when the row's level equals the user's current airship
 * level.
 */
using UnityEngine;
using UnityEngine.UI;

public class CellAirshipInfo : MonoBehaviour
{
  [SerializeField] private Text _airshipLv;
  [SerializeField] private Text _shipCount;
  [SerializeField] private Text _rareMission;
  [SerializeField] private Text _bigHitProb;
  [SerializeField] private Text _fuelMax;
  [SerializeField] private Text _ADMax;

  public void Init(DspchAirshipData shipData)
  {
    _airshipLv.text = shipData.Level.ToString();
    // Compares against the level in the user's dispatch data. Every other row is set back to
    // white, so a reused cell does not keep an old tint.
    if(shipData.Level == MNUserData.instance.userDispatchData.result.user_airship.level)
    {
      GetComponent<Image>().color = new Color(48f/ 255f, 135f / 255f, 1.0f);
    }
    else
    {
      GetComponent<Image>().color = new Color(1.0f, 1.0f, 1.0f);
    }
    _shipCount.text = "x" + shipData.AirshipCnt;
    
    // A rarity of 1 or less hides the label. Rarities 2, 3 and 4 each pick a different localized
    // text from MNSpecData.
    if(shipData.MsRarity > 1)
    {
      _rareMission.gameObject.SetActive(true);
      if(shipData.MsRarity == 2)
        _rareMission.text = MNSpecData.instance.GetText((int)eText.Txt_DispatchCell_4);
      if(shipData.MsRarity == 3)
        _rareMission.text = MNSpecData.instance.GetText((int)eText.DispatchCell_2);
      if(shipData.MsRarity == 4)
        _rareMission.text = MNSpecData.instance.GetText((int)eText.DispatchCell_3);
    }
    else
    {
      _rareMission.gameObject.SetActive(false);
    }
    
    // The rate follows the localized caption inside a rich-text tag in colour #FFBE32, so a rate
    // of 15 shows the caption, then " 15%". A rate of zero hides the label.
    if(shipData.BigRate > 0)
      _bigHitProb.text = string.Format("{0}{1}",
        MNSpecData.instance.GetText((int)eText.Txt_DispatchCell_1),
        "<color=#FFBE32> " + shipData.BigRate + "%</color>");
    else
      _bigHitProb.gameObject.SetActive(false);
    
    _fuelMax.text = shipData.FuelMax.ToString();
    if(shipData.AdCnt > 0)
      _ADMax.text = string.Format("{0}{1}",
        MNSpecData.instance.GetText((int)eText.Txt_DispatchCell_3),
        "<color=#FFBE32> " + shipData.AdCnt + "</color>");
    else
      _ADMax.gameObject.SetActive(false);
  }
}
