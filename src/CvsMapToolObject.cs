using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The map tool's field objects (cards of type Object, e.g. walls and mines) placed on the
/// stage map, each with its HP, damage and x position. The editing panel picks an object card and
/// the three values and places it; MNMapTool saves the list with the stage.
/// </summary>
public class CvsMapToolObject : MonoBehaviour
{
    /// <summary>
    /// One placed object and the object made for it on the field.
    /// </summary>
    public class FieldCell
    {
        public eCard eCard;
        public int hp;
        public int damage;
        public float posX;
        public CharCharacter _charObj;
    }

    public static CvsMapToolObject instance;

    public List<FieldCell> _fieldCellList = new List<FieldCell>();

    [Header("Editing panel")]
    public GameObject _goFieldUI;
    public Dropdown _dropObject;
    public InputField _inputHp;
    public InputField _inputDamage;
    public InputField _inputPosX;
    public Button _btnAdd;
    public Button _btnRemoveLast;
    public Text _txtObjectList;

    // The object cards in the dropdown's order.
    private List<CardBasic> _objectCards = new List<CardBasic>();

    void Awake()
    {
        instance = this;

        _btnAdd.onClick.AddListener(OnClickAdd);
        _btnRemoveLast.onClick.AddListener(OnClickRemoveLast);
    }

    void Start()
    {
        _objectCards.Clear();
        _dropObject.options.Clear();
        for (int i = 0; i < MNSpecData.instance._cardDataList.Count; i++)
        {
            CardBasic card = MNSpecData.instance._cardDataList[i];
            if (card.type == eUnitType.Object)
            {
                _objectCards.Add(card);
                _dropObject.options.Add(new Dropdown.OptionData(card.eCard.ToString()));
            }
        }
    }

    /// <summary>
    /// Shows or hides the editing panel.
    /// </summary>
    public void FieldActiveUI(bool active)
    {
        _goFieldUI.SetActive(active);
        if (active)
            Refresh();
    }

    /// <summary>
    /// Adds a placed object from saved stage data; Refresh or ReLoad puts it on the field.
    /// </summary>
    public void LoadData(MNMapTool.MapToolObjectData data)
    {
        FieldCell cell = new FieldCell();
        cell.eCard = (eCard)System.Enum.Parse(typeof(eCard), data.idxName);
        cell.hp = data.hp;
        cell.damage = data.damage;
        cell.posX = data.posX;
        _fieldCellList.Add(cell);
    }

    /// <summary>
    /// Makes every placed object anew on the field (after the battle was set up again); objects
    /// still there from before go back to the pool first.
    /// </summary>
    public void ReLoad()
    {
        for (int i = 0; i < _fieldCellList.Count; i++)
        {
            RemoveFieldObject(_fieldCellList[i]);
            CreateFieldObject(_fieldCellList[i]);
        }
        RefreshText();
    }

    /// <summary>
    /// Puts the placed objects that are not on the field yet onto it and updates the list.
    /// </summary>
    public void Refresh()
    {
        for (int i = 0; i < _fieldCellList.Count; i++)
        {
            if (_fieldCellList[i]._charObj == null || !_fieldCellList[i]._charObj.gameObject.activeSelf)
                CreateFieldObject(_fieldCellList[i]);
        }
        RefreshText();
    }

    /// <summary>
    /// Takes every placed object off the field and out of the list.
    /// </summary>
    public void RemoveAllObject()
    {
        for (int i = 0; i < _fieldCellList.Count; i++)
        {
            RemoveFieldObject(_fieldCellList[i]);
        }
        _fieldCellList.Clear();
        RefreshText();
    }

    public void OnClickAdd()
    {
        if (_objectCards.Count == 0 || _inputHp.text.Length == 0 || _inputDamage.text.Length == 0 || _inputPosX.text.Length == 0)
        {
            MNRes.instance.ShowSimpleAlert("오브젝트, 체력, 공격력, 위치를 입력해 주세요.", 1180f);
            return;
        }

        FieldCell cell = new FieldCell();
        cell.eCard = _objectCards[_dropObject.value].eCard;
        cell.hp = int.Parse(_inputHp.text);
        cell.damage = int.Parse(_inputDamage.text);
        cell.posX = float.Parse(_inputPosX.text);
        _fieldCellList.Add(cell);

        CreateFieldObject(cell);
        RefreshText();
    }

    public void OnClickRemoveLast()
    {
        if (_fieldCellList.Count == 0)
            return;

        FieldCell cell = _fieldCellList[_fieldCellList.Count - 1];
        RemoveFieldObject(cell);
        _fieldCellList.Remove(cell);
        RefreshText();
    }

    /// <summary>
    /// Same as a stage's objects (MNBattle.CreateObjects): a mine keeps its own HP, at least 1.
    /// </summary>
    private void CreateFieldObject(FieldCell cell)
    {
        CharCharacter charObj = MNBattle.instance.CreateObject(MNSpecData.instance.GetCardData(cell.eCard), new Vector3(cell.posX, 0, 0));

        if (charObj._eCard != eCard.Mine)
            charObj._myStats.hp = cell.hp;
        else if (charObj._myStats.hp == 0)
            charObj._myStats.hp = 1;

        charObj._beforeHp = cell.hp;
        charObj._originalBeforeHp = cell.hp;
        charObj._myStats.attack = cell.damage;

        cell._charObj = charObj;
    }

    private void RemoveFieldObject(FieldCell cell)
    {
        if (cell._charObj != null && cell._charObj.gameObject.activeSelf)
        {
            cell._charObj.ResetObj();
            MNObjectPool.Instance.PushToPool(cell._charObj._name, cell._charObj._gameObject);
        }
        cell._charObj = null;
    }

    private void RefreshText()
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        for (int i = 0; i < _fieldCellList.Count; i++)
        {
            FieldCell cell = _fieldCellList[i];
            sb.AppendFormat("{0}. {1}  HP {2}  DMG {3}  X {4}\n", i + 1, cell.eCard, cell.hp, cell.damage, cell.posX);
        }
        _txtObjectList.text = sb.ToString();
    }
}
