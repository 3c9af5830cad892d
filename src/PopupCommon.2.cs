/*
 * A generic message popup whose title, description and buttons all come from a PopupCommonData
 * passed to SetData. Each button is instantiated from a prefab under the grid. It receives the
 * data's action, a yellow, red or green sprite chosen by color name, an optional close listener,
 * and its label. The created buttons are destroyed on disable, so each showing needs a new SetData
 * call. Cancelling also runs the data's optional cancelAction.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PopupCommon : Popup
{
    [SerializeField] private Text _txtTitle;
    [SerializeField] private Text _txtDesc;
    [SerializeField] private GameObject buttonPrefab;
    [SerializeField] private Transform buttonGrid;

    private Button[] buttons;
    private PopupCommonData _data;

    public PopupCommon()
    {
    }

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
        // Nothing to destroy if SetData has not created the buttons array since the last disable.
        if (buttons == null)
        {
            return;
        }
        for (var i = 0; i < buttons.Length; i++)
        {
            Destroy(buttons[i].gameObject);
            buttons[i] = null;
        }
        buttons = null;
    }

    public void SetData(PopupCommonData data)
    {
        _data = data;
        Refresh();
    }

    public void Refresh()
    {
        _txtTitle.text = _data.title;
        _txtDesc.text = _data.desc;
        buttons = new Button[_data.buttonDatas.Length];
        for (var i = 0; i < _data.buttonDatas.Length; i++)
        {
            buttons[i] = Instantiate(buttonPrefab).GetComponent<Button>();
            buttons[i].gameObject.SetActive(true);

            buttons[i].transform.SetParent(buttonGrid);
            // Position and scale are reset after parenting so the grid, not the prefab's
            // transform, decides the layout.
            buttons[i].transform.localPosition = Vector2.zero;
            buttons[i].transform.localScale = Vector2.one;
            buttons[i].onClick.AddListener(_data.buttonDatas[i].actions);
            // Any color other than "yellow" or "red", null included, falls through to green.
            if (_data.buttonDatas[i].color == "yellow")
            {
                buttons[i].GetComponent<Image>().sprite = ResourceLoader.LoadSprite(SpriteName.img_btn_yellow);
            }
            else if (_data.buttonDatas[i].color == "red")
            {
                buttons[i].GetComponent<Image>().sprite = ResourceLoader.LoadSprite(SpriteName.img_btn_red);
            }
            else
            {
                buttons[i].GetComponent<Image>().sprite = ResourceLoader.LoadSprite(SpriteName.img_btn_green);
            }

            // The close listener is added after the data's action, so that action runs first on
            // click.
            if (_data.buttonDatas[i].isClose)
            {
                buttons[i].onClick.AddListener(OnClose);
            }
            buttons[i].GetComponentInChildren<Text>().text = _data.buttonDatas[i].buttonDescs;
        }
    }

    public void Init()
    {
    }

    public override void OnCancel()
    {
        base.OnCancel();
        // cancelAction is optional; when it is null, only the base cancel runs.
        if (_data.cancelAction != null)
        {
            _data.cancelAction();
        }
    }
}
