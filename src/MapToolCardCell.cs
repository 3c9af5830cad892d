using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// One card of the map tool's card list: its thumbnail and name. A tap moves it between the card
/// list and the deck slots (CvsBattleMapTool.OnClickMyCell).
/// </summary>
public class MapToolCardCell : MonoBehaviour
{
    public Image _imgThum;
    public Text _txtName;
    public Button _btn;

    [HideInInspector]
    public CardBasic cardData;
    [HideInInspector]
    public Transform ts;

    void Awake()
    {
        ts = transform;
    }

    public void Init(CardBasic cardData, UnityAction call)
    {
        this.cardData = cardData;
        if (ts == null)
            ts = transform;

        _imgThum.sprite = MNRes.instance.GetThumSprite(cardData.eCard.ToString());
        _txtName.text = cardData.eCard.ToString();

        _btn.onClick.RemoveAllListeners();
        _btn.onClick.AddListener(call);
    }
}
