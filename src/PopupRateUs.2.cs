/*
 * Two-stage rating popup. First the user picks 1 to 5 stars, with 5 preselected on each open. OK
 * with 4 or 5 stars opens the store URL and closes. OK with 3 or fewer switches to a second screen
 * that hides the stars and shows a sub text, and OK there opens the ZenDesk URL. Cancel just
 * closes. bRateState tracks which stage is showing.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class PopupRateUs : Popup
{
    public PopupRateUs()
    {
        this.bRateState = true;
    }

    public override void Awake()
    {
        base.Awake();

        instance = this;

        _btnCancel.onClick.AddListener(OnClickCancel);
        _btnOk.onClick.AddListener(OnClickOk);

        // Only the array is null-checked; the five listener lines need at least five buttons.
        if(_starIconBtns != null)
        {
            _starIconBtns[0].onClick.AddListener(OnClickStar1);
            _starIconBtns[1].onClick.AddListener(OnClickStar2);
            _starIconBtns[2].onClick.AddListener(OnClickStar3);
            _starIconBtns[3].onClick.AddListener(OnClickStar4);
            _starIconBtns[4].onClick.AddListener(OnClickStar5);
        }
    }

    public override void OnEnable()
    {
        base.OnEnable();

        // Each opening resets to the rating stage with all five stars lit.
        this.bRateState = true;
        SetStarColor(5);

        _starBtnGroupObj.SetActive(true);
        _titleTextObj.SetActive(true);
        _subTextObj.SetActive(false);
    }

    public override void OnClose()
    {
        base.OnClose();
    }

    private void SetStarColor(int num)
    {
        // Hides every star, then shows the first num of them and records num. num must not exceed
        // the number of star objects.
        for (int i = 0; i < this.starImgsObjs.Length; i++)
        {
            this.starImgsObjs[i].SetActive(false);
        }
        for (int i = 0; i < num; i++)
        {
            this.starImgsObjs[i].SetActive(true);
        }
        this.clickedStarNum = num;
    }


    private void OnClickCancel()
    {
        OnClose();
    }

    private void OnClickOk()
    {

        if (this.bRateState == true)
        {
            // Only 4 or 5 stars count as a positive rating that leads to the store.
            if (clickedStarNum > 3)
            {
                Application.OpenURL(NetworkEntityData.AndroidStoreURL);
                OnClose();
            }
            else
            {
                this.bRateState = false;
                _starBtnGroupObj.SetActive(false);
                _titleTextObj.SetActive(false);
                _subTextObj.SetActive(true);
            }
        }
        else
        {
            Application.OpenURL(NetworkEntityData.ZenDeskURL);
            OnClose();
        }


    }



    private void OnClickStar1()
    {
        SetStarColor(1);
    }

    private void OnClickStar2()
    {
        SetStarColor(2);
    }

    private void OnClickStar3()
    {
        SetStarColor(3);
    }

    private void OnClickStar4()
    {
        SetStarColor(4);
    }

    private void OnClickStar5()
    {
        SetStarColor(5);
    }


}
