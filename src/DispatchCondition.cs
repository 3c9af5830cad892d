/*
 * Shows a mission's entry requirement, which is one of card rank, card race or card level. The
 * four-argument form also fills the required card count and fuel, then hands the condition to the
 * two-argument form.
 */
using UnityEngine;
using UnityEngine.UI;

public class DispatchCondition : MonoBehaviour
{
    [SerializeField]
    GameObject _cardLvObject = null;

    [SerializeField]
    Text _cardLv  = null;

    [SerializeField]
    GameObject _cardRaceObject = null;

    [SerializeField]
    Text _cardRace = null;

    [SerializeField]
    Image _cardRankBg = null;

    [SerializeField]
    Text _cardRank = null;

    [SerializeField]
    Text _cardCount = null;

    [SerializeField]
    Text _fuelAmount = null;

	/// <summary>
	/// Count and fuel texts are optional and skipped when unassigned.
	/// </summary>
	public void Init(int missionIndex, int missionValue, int cardCount, int fuelAmount)
	{
		if(null != _cardCount)
		{
			_cardCount.text = "X " + cardCount.ToString();
		}

		if(null != _fuelAmount)
		{
			_fuelAmount.text = Util.GetThousandCommaText(fuelAmount);
		}

		Init(missionIndex, missionValue);
	}

	/// <summary>
	/// All three groups are hidden first, so a type other than 1, 2 or 3 shows none of them.
	/// </summary>
	public void Init(int conditionType, int conditionValue)
    {
        _cardRankBg.gameObject.SetActive(false);
        _cardRaceObject.SetActive(false);
        _cardLvObject.SetActive(false);

        switch (conditionType)
        {
            case 1:
                _cardRankBg.gameObject.SetActive(true);
                // conditionValue is a 1-based rank: 1 maps to Normal and text id 209.
                _cardRankBg.color = MNColor.instance.GetColor(ColorType.Normal + (conditionValue - 1));
                _cardRank.text = MNSpecData.instance.GetText(209 + conditionValue - 1);
                break;
            case 2:
                _cardRaceObject.SetActive(true);
                // The enum member's name for conditionValue is used as the text key.
                _cardRace.text = MNSpecData.instance.GetText(((DeckFilterType)conditionValue).ToString());
                break;
            case 3:
                _cardLvObject.SetActive(true);
                // Example: a conditionValue of 5 shows "Lv.5".
                _cardLv.text = "Lv." + conditionValue.ToString();
                break;
        }
    }
}
