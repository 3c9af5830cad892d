/*
 * Builds a general message popup from a PopupCommonData: icon, title, description, optional close
 * button and a row of buttons. SetData stores the data and calls Refresh, which creates one button
 * from the prefab for each entry and wires its action and, if requested, closing. OnDisable
 * destroys those buttons, so the next SetData starts with an empty grid. OnCancel runs the data's
 * cancel action after the base cancel.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupCommonData
{
    public PopupIconType iconType;
    public string title;
    public string desc;
    public bool showCloseBtn;
    public PopupCommonButtonData[] buttonDatas;
    /// <summary>
    /// Invoked by OnCancel after the base cancel; it may be left null.
    /// </summary>
    public UnityEngine.Events.UnityAction cancelAction;
}

public partial class PopupCommonButtonData
{
    public string buttonDescs;
    public UnityEngine.Events.UnityAction actions;
    public bool isClose;
    /// <summary>
    /// Stays white when the parameterless constructor is used.
    /// </summary>
    public Color color = Color.white;

    public PopupCommonButtonData() { }

    /// <summary>
    /// isClose defaults to true, so a button built this way also closes the popup unless false is
    /// passed.
    /// </summary>
    public PopupCommonButtonData(string buttonDescs, UnityEngine.Events.UnityAction actions, Color color, bool isClose = true)
    {
        this.buttonDescs = buttonDescs;
        this.actions = actions;
        this.isClose = isClose;
        this.color = color;
    }
}

public class PopupCommon : Popup
{
    public Text _txtDesc;
    public Text _txtTitle;

    private PopupCommonData _data;

    public Button[] buttons;
    public GameObject buttonPrefab;
    public Transform buttonGrid;
    public Image _icon;
    public Sprite[] _iconList;

    public override void Awake()
    {
        base.Awake();
    }

    public override void OnEnable()
    {
        base.OnEnable();

        Init();
    }

    public void OnDisable()
    {
        for (int i = 0; i < buttons.Length; ++i)
        {
            if (null != buttons[i])
            {
                // Destroys the instantiated objects and clears each slot. The array keeps its
                // length until Refresh replaces it.
                Destroy(buttons[i].gameObject);
            }
            buttons[i] = null;
        }
    }

    public void SetData(PopupCommonData data)
    {
        _data = data;

        Refresh();
    }

    public void Refresh()
    {
        if (null != _btnClose)
        {
            _btnClose.gameObject.SetActive(_data.showCloseBtn);
        }

        // iconType is cast straight to an index, so _iconList must be ordered to match the enum
        // values.
        _icon.sprite = _iconList[(int)_data.iconType];
        _icon.SetNativeSize();

        _txtTitle.text = _data.title;
        _txtDesc.text = _data.desc;

        // With null buttonDatas, no buttons are created and the buttons array is left as it was.
        if (_data.buttonDatas != null)
        {
            buttons = new Button[_data.buttonDatas.Length];

            for (int i = 0; i < _data.buttonDatas.Length; ++i)
            {
                buttons[i] = Instantiate(buttonPrefab).GetComponent<Button>();
                buttons[i].gameObject.SetActive(true);
                buttons[i].transform.SetParent(buttonGrid);
                // Position and scale are reset after parenting so the copy sits at the grid origin
                // at unit scale, whatever the grid's transform is.
                buttons[i].transform.localPosition = Vector2.zero;
                buttons[i].transform.localScale = Vector2.one;

                if (null != _data.buttonDatas[i].actions)
                {
                    // The entry's own action is added before OnClose, so it runs first when both
                    // are present.
                    buttons[i].onClick.AddListener(_data.buttonDatas[i].actions);
                }

                if (_data.buttonDatas[i].isClose)
                {
                    buttons[i].onClick.AddListener(OnClose);
                }

                buttons[i].GetComponent<Image>().color = _data.buttonDatas[i].color;

                // The label is found with GetComponentInChildren, so the prefab needs a Text on
                // the button or beneath it.
                buttons[i].GetComponentInChildren<Text>().text = _data.buttonDatas[i].buttonDescs;
            }
        }
    }

    public void Init()
    {

    }

    public override void OnCancel()
    {
        base.OnCancel();
        if (null != _data.cancelAction)
        {
            _data.cancelAction();
        }
    }
}
