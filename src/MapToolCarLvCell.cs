using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One deck slot's level settings in the map tool: the card in the slot, its level and its two
/// ability levels. Edits go straight into lvCellData.
/// </summary>
public class MapToolCarLvCell : MonoBehaviour
{
    public Text _txtCard;
    public InputField _inputLv;
    public InputField _inputAbil1;
    public InputField _inputAbil2;

    [HideInInspector]
    public MapToolCarLvCellData lvCellData = new MapToolCarLvCellData();

    void Awake()
    {
        _inputLv.onEndEdit.AddListener(str => { if (str.Length != 0) lvCellData.lv = int.Parse(str); });
        _inputAbil1.onEndEdit.AddListener(str => { if (str.Length != 0) lvCellData.abil1 = int.Parse(str); });
        _inputAbil2.onEndEdit.AddListener(str => { if (str.Length != 0) lvCellData.abil2 = int.Parse(str); });
    }

    public void RefreshUI()
    {
        _txtCard.text = lvCellData.cardType == eCard.None ? string.Empty : lvCellData.cardType.ToString();
        _inputLv.text = lvCellData.lv.ToString();
        _inputAbil1.text = lvCellData.abil1.ToString();
        _inputAbil2.text = lvCellData.abil2.ToString();
    }
}
