/*
 * Runs a paged point-allocation screen. A static characteristicList holds one characteristicData
 * per spec attribute for the current page, built from MNUserData's local page data, and the cells
 * under PageObj mirror those points. init must run first, and OnEnable calls it once: it sets the
 * singleton, reads the unlock thresholds, builds the list, then creates the page buttons and cells
 * in that order. Saves, resets and page purchases go out through MNNetwork. Their End and SaveEnd
 * handlers, like a page change, rebuild the list, copy it to the cells, recount pickPoint and
 * redraw the overlays and buttons. pickPoint gates the tiers and master slots and prices a reset.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// The FullScreen overrides OnCanvasEnable and OnCanvasDisable reuse the Unity enable and disable
/// handlers, and IsAbleToClose decides whether the screen may close yet.
/// </summary>
public class CharacteristicManager : FullScreen
{
    public Sprite[] IconImg;
    public string[] CellContents;
    public GameObject chToggleButtonPrefab;
    public Transform chParentPos;
    public GameObject characteristicObj;
    public GameObject _panel;
    //임시로
    public int remainPoint = 0;
    /// <summary>
    /// Same remainder as remainPoint, but CheckRemainPoint takes it from characteristicList rather
    /// than from the cells, so unsaved cell edits do not change it; CheckRemainPointZero reads it.
    /// </summary>
    public int pageRemainPoint = 0;
    /// <summary>
    /// Sum of points over every entry of cp.cell, recounted by CheckCurrentPoint; it drives tier
    /// and master unlocking and the reset cost.
    /// </summary>
    public int pickPoint = 0;
    public Text txtAllPoint;
    public Text txtResetcoin;
    /// <summary>
    /// When true, checkPickPoint enables Save and shows ResetBtn instead of InitButton,
    /// OnInitButton only reloads the page, and IsAbleToClose opens the save popup instead of
    /// closing; Set_ResetCoin and SaveEnd set it back to false.
    /// </summary>
    public bool IsPickOn = false;
    public GameObject SaveBtn;
    public GameObject ResetBtn;
    public GameObject plusObj;
    public Button InitButton;
    /// <summary>
    /// Page that was current when the screen was enabled or last saved; IsAbleToClose compares it
    /// with the current page to decide whether to fetch that page before closing.
    /// </summary>
    public int PrePageNumber = 0;
    /// <summary>
    /// Cumulative end positions per tier: CreateCellData moves to the next LevelType parent once
    /// cell number i+1 equals Cellcount[tier], and Check sums cells 0..Cellcount[i]-1 for tier i.
    /// </summary>
    public int[] Cellcount;
    public int[] MasterPoint;
    public GameObject PageObj;
    public characteristicSaveAttribute saveAttribute = null;
    public GameObject _btnIconPlus;
    public GameObject _goDescription;
    public List<GameObject> characteristicToggleList = new List<GameObject>();
    int pageNum = 1; //특성 총 페이지 갯수
    /// <summary>
    /// init replaces the inspector value, leaving four spec entries out of the regular cell count.
    /// </summary>
    public int MaxCellCount = 30; //슬롯 전체 갯수
    /// <summary>
    /// Static so the static CheckMasterOn can refill it; holds the first four TalentOpenPoint
    /// values, which BgOverlay also uses for the master point labels.
    /// </summary>
    private static int[] MasterArray = new int[4];

    /// <summary>
    /// Tier thresholds: entry 0 stays 0 so the first tier is always open, and entries 1..4 come
    /// from TalentOpenPoint; a tier's overlay hides once pickPoint reaches its entry.
    /// </summary>
    public int[] CellOpenLevel = new int[5];
    /// <summary>
    /// Static so Characteristic_Get_Data can read it without an instance; position i holds
    /// attribute idx i+1, and positions 30 to 33 carry the master flags written by CheckMasterOn.
    /// </summary>
    public static List<characteristicData> characteristicList = new List<characteristicData>();
    // 싱글톤
    private static CharacteristicManager characteristicmanager = null;
    /// <summary>
    /// Assigned only in init, so it stays null until the screen has been enabled once.
    /// </summary>
    public static CharacteristicManager instance
    {
        get
        {
            return characteristicmanager;
        }
    }

    /// <summary>
    /// The order matters: thresholds come first, then stored info is filtered to the current page
    /// and characteristicList is built. initCreateSlot copies that list into the new cells.
    /// ButtonChange indexes the toggles made by initCreateCharacteristic.
    /// </summary>
    public void init()
    {
        characteristicmanager = this;
        // Set here so later enables skip init; running it twice would duplicate the cells, page
        // buttons and listeners.
        IsEnable = true;
        MaxCellCount = MNUserData.instance._spec_attribute.Count - 4;// 50-4
        OpenCellData();
        CheckAttributePage();
        DataCharacteristicAdd();     // 스킬 데이터를 집어넣는다.
        
        pageNum = MNUserData.instance.attribute_page_cnt;

        initCreateCharacteristic();
        initCreateSlot(pageNum -1);
        

        ButtonChange(MNUserData.instance.attribute_page);
    }

    public override void OnCanvasEnable()
    {
        OnEnable();
    }

    bool IsEnable;
    /// <summary>
    /// On the first enable it builds everything. It then remembers the page for IsAbleToClose and
    /// locks the last page button below the required level. Finally it refreshes the cells and
    /// masters and recomputes the reset price and pageRemainPoint.
    /// </summary>
    void OnEnable()
    {
        if(!IsEnable)
        {
            init();
        }

        PrePageNumber = MNUserData.instance.attribute_page;
        
        // The option string is parsed on every enable and int.Parse throws on anything but an
        // integer; below that level the last toggle shows its lock, the required level and cannot
        // be clicked, and the purchase button is hidden.
        if (MNUserData.instance.level < int.Parse(MNSpecData.instance.GetOption(eOptionType.UserAttributeAdd_Lv).option_value))
        {
            plusObj.SetActive(false);
            characteristicToggleList[characteristicToggleList.Count - 1].GetComponent<ChangeCharacteristicBtn>().lockImg[0].SetActive(false);
            characteristicToggleList[characteristicToggleList.Count - 1].GetComponent<ChangeCharacteristicBtn>().lockImg[1].SetActive(true);
            characteristicToggleList[characteristicToggleList.Count - 1].GetComponentInChildren<Text>().text = "<color=#008cff>LV.</color> " + MNSpecData.instance.GetOption(eOptionType.UserAttributeAdd_Lv).option_value.ToString();
            characteristicToggleList[characteristicToggleList.Count - 1].GetComponent<Button>().interactable = false;
        }

        // Cell refresh and master flags are only updated when PageObj is assigned.
        if (PageObj != null)
        {
            CheckCurrentPageData();
            CheckMasterOn(pickPoint);
        }

        pageBlock();
        Set_ResetCoin();

        pageRemainPoint = CheckRemainPoint();

    }
    /// <summary>
    /// When nothing is left to spend, hides the minus and plus controls on the shared description
    /// button.
    /// </summary>
    public void CheckRemainPointZero()
    {
        if (pageRemainPoint == 0)
        {
            CharateristicBg a = PageObj.GetComponent<CharateristicBg>();

            CharacteristicPlusButton cp = _btnIconPlus.GetComponent<CharacteristicPlusButton>();
            cp.Minus.gameObject.SetActive(false);
            cp.btn.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// TalentOpenPoint must hold at least four comma-separated integers, since both loops read
    /// pointArr[0..3]. Example: "5,10,15,20" gives CellOpenLevel {0,5,10,15,20} and MasterArray
    /// {5,10,15,20}.
    /// </summary>
    public void OpenCellData()
    {
        CellOpenLevel = new int[5];
        Debug.Log(MNSpecData.instance.GetOption(eOptionType.TalentMenuOpenLv).option_value);
        string[] pointArr = MNSpecData.instance.GetOption(eOptionType.TalentOpenPoint).option_value.Split(',');
        CellOpenLevel[0] = 0;
        for (int i = 1; i < CellOpenLevel.Length; i++)
            {
            CellOpenLevel[i] = int.Parse(pointArr[i-1]);
        }
        for(int i = 0; i < MasterArray.Length; i++)
        {
            MasterArray[i] = int.Parse(pointArr[i]);
        }
    }

   public override void OnCanvasDisable()
    {
        OnDisable();
    }
    /// <summary>
    /// Hides the description and selection effect so the screen reopens with nothing selected.
    /// </summary>
    void OnDisable()
    {
        _goDescription.SetActive(false);
        _btnIconPlus.GetComponent<CharacteristicPlusButton>().SelectEffect.SetActive(false);
    }

    /// <summary>
    /// Full redraw of the current page. Datainit must run first because the point count and
    /// overlays read the cell points it writes.
    /// </summary>
    public void CheckCurrentPageData()
    {
        Datainit();
        CheckCurrentPoint();
        BgOverlay();
        Set_ResetCoin();
    }
    /// <summary>
    /// Copies characteristicList into the regular cells, falling back to idx j+1 with 0 points past
    /// the end of the list; master slot j gets icon 30+j and idx 31+j.
    /// </summary>
    public void Datainit()
    {
        int slotidx = MNUserData.instance.attribute_page;
        CharateristicBg cp = PageObj.GetComponent<CharateristicBg>();
        for (int j = 0; j < cp.MasterObj.Length; j++)
        {
            cp.MasterObj[j].transform.parent.gameObject.GetComponent<CharacteristicCellData>().iconimg.sprite = IconImg[30 + j];
            cp.MasterObj[j].transform.parent.gameObject.GetComponent<CharacteristicCellData>().idx = 31+j;
        }
        for (int j = 0; j < MaxCellCount; j++)
        {
            CharacteristicCellData CellData = cp.cell[j].GetComponent<CharacteristicCellData>();
            if (j < characteristicList.Count)
            {
                CellData.idx = characteristicList[j].idx;
                CellData.point = characteristicList[j].point;
            }
            else
            {
                CellData.idx = j + 1;
                CellData.point = 0;
            }
            CellData.GetComponent<CharacteristicCellData>().UpPoint();
        }
    }

   /// <summary>
   /// Counts pickPoint from the cells, which may hold unsaved edits, and shows what is left of
   /// level minus 4. Example: level 20 with 10 points placed shows 16 - 10 = 6; an overdrawn total
   /// is shown as 0.
   /// </summary>
   public void CheckCurrentPoint()
    {
        pickPoint = 0;
        remainPoint = MNUserData.instance.level - 4;
        int slotidx = MNUserData.instance.attribute_page;
        CharateristicBg cp = PageObj.GetComponent<CharateristicBg>();
        for (int j = 0; j < cp.cell.Count; j++)
        {
            CharacteristicCellData CellData = cp.cell[j].GetComponent<CharacteristicCellData>();
            pickPoint += CellData.point;
        }
        remainPoint -= pickPoint;
        
        if(remainPoint < 0)
        {
            remainPoint = 0;
        }
        txtAllPoint.text = remainPoint.ToString();
    }
    /// <summary>
    /// Same formula as CheckCurrentPoint, but it sums characteristicList by cell position, so the
    /// list must be at least as long as cp.cell.
    /// </summary>
    public int CheckRemainPoint()
    {
        int rPoint = MNUserData.instance.level - 4;
        int slotidx = MNUserData.instance.attribute_page;
        int sum = 0;
        CharateristicBg cp = PageObj.GetComponent<CharateristicBg>();
        
        for (int j = 0; j < cp.cell.Count; j++)
        {
            sum += characteristicList[j].point;
        }
        rPoint -= sum;
        if (rPoint < 0)
        {
            rPoint = 0;
        }
        return rPoint;
    }

    /// <summary>
    /// Master slot i unlocks, with its overlay hidden and its colour restored, once pickPoint
    /// reaches CellOpenLevel[i+1]; otherwise it stays grey. Its label shows MasterArray[i] minus
    /// pickPoint. SetMaterial then handles the cells.
    /// </summary>
    public void BgOverlay()
    {
        int slotidx = MNUserData.instance.attribute_page;
        CharateristicBg cp = PageObj.GetComponent<CharateristicBg>();
        cp.slotidx = slotidx;
        
        
        for(int i = 0; i < cp.MasterObj.Length; i++)
        {
            cp.MasterObj[i].SetActive(true);
            if (CellOpenLevel[i + 1] <= pickPoint)
            {
                cp.MasterObj[i].SetActive(false);
                cp.MasterObj[i].transform.parent.gameObject.GetComponent<CharacteristicCellData>().iconimg.material = null;
            }
            else
            {
                cp.MasterObj[i].transform.parent.gameObject.GetComponent<CharacteristicCellData>().iconimg.material = MNRes.instance._grayMaterial;
            }
            cp.txtMastPoint[i].text = (MasterArray[i] - pickPoint).ToString();
        }

        // OverlayObj needs at least as many entries as CellOpenLevel, which is five.
        for (int i = 0; i < CellOpenLevel.Length; i++)
        {
            cp.OverlayObj[i].SetActive(true);
            if (CellOpenLevel[i] <= pickPoint)
            {
                cp.OverlayObj[i].SetActive(false);
            }
        }
        
        SetMaterial();
    }

    /// <summary>
    /// Cells whose CheckOverlay returns true are greyed and reset to 0 points; each reset calls
    /// CheckCurrentPoint, so pickPoint and the remaining-point text drop as cells are cleared.
    /// </summary>
    public void SetMaterial() //slot에 material을 입히는 함수
    {
        CharateristicBg cp = PageObj.GetComponent<CharateristicBg>();
        for (int i = 0; i < cp.cell.Count; i++)
        {
            CharacteristicCellData CellData = cp.cell[i].GetComponent<CharacteristicCellData>();

            if (!CellData.CheckOverlay())
            {
                CellData.iconimg.material = null;
            }
            else
            {
                CellData.iconimg.material = MNRes.instance._grayMaterial;
                CellData.point = 0;
                CellData.UpPoint();
                CheckCurrentPoint();
            }
        }
    }

    /// <summary>
    /// Static: it rereads the four thresholds and writes 1 or 0 into characteristicList[30..33],
    /// depending on whether point reaches each. Example: thresholds 5,10,15,20 and point 12 give
    /// 1,1,0,0. The list must hold at least 34 entries.
    /// </summary>
    public static void CheckMasterOn(int point)
    {
        string[] pointArr = MNSpecData.instance.GetOption(eOptionType.TalentOpenPoint).option_value.Split(',');

        for (int i = 0; i < MasterArray.Length; i++)
        {
            MasterArray[i] = int.Parse(pointArr[i]);
        }
        for (int i = 0; i < MasterArray.Length; i++)
        {
            if (MasterArray[i] <= point)
            {
                characteristicList[30 + i].point = 1;
            }
            else
            {
                characteristicList[30 + i].point = 0;
            }
        }
    }

    /// <summary>
    /// Sends only cells with nonzero points, numbered by their position j+1 rather than their
    /// stored idx; saveAttribute starts null and must be assigned before a save.
    /// </summary>
    public void OnSave()
    {
        List<characteristicSaveAttributeData> info = new List<characteristicSaveAttributeData>();
        int slotidx = MNUserData.instance.attribute_page;
        CharateristicBg cp = PageObj.GetComponent<CharateristicBg>();
        for (int j = 0; j < cp.cell.Count; j++)
        {
            CharacteristicCellData CellData = cp.cell[j].GetComponent<CharacteristicCellData>();
            if (CellData.point != 0)
            {
                info.Add(new characteristicSaveAttributeData()
                {
                    idx = j + 1,
                    point = CellData.point,
                });

            }
        }
        saveAttribute.attribute_info = info;

        MNNetwork.instance.Protocol_user_set_attribute(slotidx, saveAttribute, null);
        MNNetwork.instance.SendFirstPacketInProtocolQueue();
    }

    public void SetClickSound()
    {
        MGSound.instance.playEff("tws_sfx_lobby_click");
    }
    /// <summary>
    /// Rebuilds the list from local page data, pushes it to the cells and redraws. It sets
    /// PrePageNumber so that closing needs no page fetch. If the save popup is open, it closes it
    /// and pops the full screen.
    /// </summary>
    public void SaveEnd()
    {
        int slotidx = MNUserData.instance.attribute_page;
        DataCharacteristicAdd();     // 스킬 데이터를 집어넣는다.
        DataChangeList(slotidx, true);
        CheckCurrentPageData();
        CheckMasterOn(pickPoint);
        PrePageNumber = slotidx;
        
        if (PopupCharacteristicSave.instance != null)
        {
            if (PopupCharacteristicSave.instance.gameObject.activeSelf)
            {
                MNUI.instance.OnActiveCanvas(eCanavs.PopupAttributeSave, false);
                IsPickOn = false;

                MNUI.instance.CheckAbleToDeactivateCurFullScreen(
                    () => { MNUI.instance.PopFullScreen(); }
                );
            }
        }
        _btnIconPlus.GetComponent<CharacteristicPlusButton>().SelectEffect.SetActive(false);
        _goDescription.SetActive(false);

        pageRemainPoint = CheckRemainPoint();
        MNTimeControl.instance.Get_Energy_Attribute();
    }

    //베이스단
    //1. 버튼 생성
    public void initCreateCharacteristic() //랜더링
    {

        for (int i = 0; i < pageNum; i++) // page 초기화 만큼 버튼 생성
        {
            CreateChObj(i + 1);
        }
        // Places the purchase button right after the last page button, since buttons are 88 apart:
        // with 3 pages it sits at x = 176, one step past page 3 at 88.
        plusObj.transform.localPosition = new Vector3((pageNum * 88) - 88, 0, 0);
        // AddListener appends rather than replaces, so this must run once; init's IsEnable guard
        // keeps it that way.
        InitButton.onClick.AddListener(() => { OnInitButton(); });
        ResetBtn.GetComponent<Button>().onClick.AddListener(() => { OnInitButton(); });
    }
    /// <summary>
    /// Keeps only the stored attribute entries of the current page, swapping a new filtered list
    /// into _attribute_info.
    /// </summary>
    public void CheckAttributePage()
    {
        int pagenum = MNUserData.instance.attribute_page;
        List<characteristicData> _datainfo = new List<characteristicData>();
        for (int i = 0; i < MNUserData.instance._attribute_info.Count; i++)
        {
            if (MNUserData.instance._attribute_info[i].page == pagenum)
            {
                _datainfo.Add(MNUserData.instance._attribute_info[i]);
            }
        }
        MNUserData.instance._attribute_info.Clear();
        MNUserData.instance._attribute_info = _datainfo;
    }
    /// <summary>
    /// Merges the page's local entries with one default per spec attribute. A cursor walks the
    /// local list, taking an entry when its idx-1 equals i and otherwise adding a 0-point entry
    /// with idx i+1. Example: local idx 2 and 5 yield idx 1..N with points only at 2 and 5. Local
    /// entries must be sorted by idx, or later ones never match.
    /// </summary>
    public void DataCharacteristicAdd()
    {
        characteristicList.Clear();
        int pagenum = MNUserData.instance.attribute_page;
        List<characteristicData> _datainfo = new List<characteristicData>();
        // _attribute_local_data is indexed by page - 1, so page numbers start at 1.
        List<characteristicData> Data = MNUserData.instance._attribute_local_data[pagenum-1];
        int idx = 0;
        for (int i = 0; i < MNUserData.instance._spec_attribute.Count; i++) //마지막 5페이지는 데이터 생성만하고 서버 프로토 콜은 사용X
        {
            if (idx < MNUserData.instance._attribute_local_data[pagenum - 1].Count) //같으면 추가
            {
                if (MNUserData.instance._attribute_local_data[pagenum - 1][idx].idx - 1 == i)
                {
                    characteristicList.Add(MNUserData.instance._attribute_local_data[pagenum - 1][idx]);
                    idx++;

                }
                else // 버프가 안 채워있는 경우 추가
                {
                    characteristicList.Add(new characteristicData()
                    {
                        ca_uid = MNUserData.instance.cauid,
                        page = pagenum,
                        idx = i + 1,
                        point = 0
                    });
                }
            }
            else
            {
                characteristicList.Add(new characteristicData()
                {
                    ca_uid = MNUserData.instance.cauid,
                    page = pagenum,
                    idx = i + 1,
                    point = 0
                });
            }
        }
    }

    public void OnClickPlusButton()
    {

    }
    /// <summary>
    /// The local page count is raised before the request, which carries the new count;
    /// EndPluseProtocol builds the page for that count.
    /// </summary>
    public void OnPlusPopupBtn()
    {
        SetClickSound();
        MNUserData.instance.attribute_page_cnt = MNUserData.instance.attribute_page_cnt + 1;

        Debug.Log(MNUserData.instance.attribute_page_cnt);
        MNNetwork.instance.Protocol_user_buy_attribute_page(MNUserData.instance.attribute_page_cnt, null);
        MNNetwork.instance.SendFirstPacketInProtocolQueue();
    }

    /// <summary>
    /// Makes the bought page current, adds its button and fills the list with empty entries before
    /// redrawing; ButtonChange must follow CreateChObj because it indexes toggles by page - 1.
    /// </summary>
    public void EndPluseProtocol()
    {
        MNUserData.instance.attribute_page = MNUserData.instance.attribute_page_cnt;
        CreateChObj(MNUserData.instance.attribute_page);
        NedwData();
        plusObj.transform.localPosition = new Vector3((MNUserData.instance.attribute_page * 88) - 88, 0, 0);
        CheckCurrentPageData();
        ButtonChange(MNUserData.instance.attribute_page);
        pageBlock();
        MNUI.instance.OnActiveCanvas(eCanavs.PopupPagePurchase, false);
        _goDescription.SetActive(false);
        _btnIconPlus.GetComponent<CharacteristicPlusButton>().SelectEffect.SetActive(false);

        pageRemainPoint = CheckRemainPoint();
        MNTimeControl.instance.Get_Energy_Attribute();
    }
    /// <summary>
    /// Creates MaxCellCount + 4 zero-point entries, one per spec attribute, numbered idx 1..N.
    /// </summary>
    public void NedwData()
    {
        characteristicList.Clear();
        for (int i = 0; i < MaxCellCount + 4; i++)
        {
            characteristicList.Add(new characteristicData()
            {
                ca_uid = MNUserData.instance.cauid,
                page = pageNum,
                idx = i + 1,
                    point = 0
            });
        }
    }

    /// <summary>
    /// The lambda captures num, so each button selects its own page; the button sits at (num - 1) *
    /// 88 - 88, for example page 1 at -88 and page 2 at 0.
    /// </summary>
    public void CreateChObj(int num)
    {
        GameObject Characteristic = Instantiate(chToggleButtonPrefab);
        Characteristic.transform.SetParent(chParentPos);
        Characteristic.GetComponentInChildren<Text>().text = num.ToString();
        Characteristic.GetComponent<Button>().onClick.AddListener(() => { OnPageChangeButton(num); });
        characteristicToggleList.Add(Characteristic);
        Characteristic.transform.localScale = new Vector3(1, 1, 1);
        //탑 위치 잡기
        Characteristic.transform.localPosition = new Vector3((num - 1) * 88 - 88, 0, 0);

    }

    /// <summary>
    /// Clicks on the current page are ignored; other pages load from local data, and IsAbleToClose
    /// later fetches the changed page from the server.
    /// </summary>
    public void OnPageChangeButton(int num) //토글버튼 리스너 실행
    {
        if (num != MNUserData.instance.attribute_page)
        {
            SetClickSound();
            ChangePageProtocol(num);
            ButtonChange(num);

            _goDescription.SetActive(false);
            _btnIconPlus.GetComponent<CharacteristicPlusButton>().SelectEffect.SetActive(false);

            pageRemainPoint = CheckRemainPoint();
        }
    }

    /// <summary>
    /// num is 1-based, and the toggle list must already hold at least num buttons.
    /// </summary>
    public void ButtonChange( int num)
    {
        //생성한 버튼 개수만큼 돌며 기존 이미지 false
        for (int i = 0; i < characteristicToggleList.Count; i++)
        {
            characteristicToggleList[i].GetComponent<ChangeCharacteristicBtn>().Img.SetActive(false);
        }

        characteristicToggleList[num - 1].GetComponent<ChangeCharacteristicBtn>().Img.SetActive(true);

    }

    /// <summary>
    /// The page must be set before DataCharacteristicAdd, which reads attribute_page; CheckMasterOn
    /// then uses the pickPoint just recounted.
    /// </summary>
    public void ChangePageProtocol(int currentNum)
    {
        MNUserData.instance.attribute_page = currentNum;
        DataCharacteristicAdd();     // 스킬 데이터를 집어넣는다.
        DataChangeList(currentNum, true);
        CheckCurrentPoint();
        BgOverlay();
        CheckMasterOn(pickPoint);
        Set_ResetCoin();
    }
    
    public void DataChangeList(int num,bool IsChangePage) //ui 적용
    {
        CharateristicBg cp = PageObj.GetComponent<CharateristicBg>();
        for (int j = 0; j < cp.cell.Count; j++)
        {
            CharacteristicCellData CellData = cp.cell[j].GetComponent<CharacteristicCellData>();
            CellData.point = characteristicList[j].point;
            CellData.UpPoint();
        }
    }



    /// <summary>
    /// With unsaved edits it only restores the saved data. Otherwise it returns when no points are
    /// placed, and charges pickPoint times the reset cost, opening the gold charge popup when gold
    /// is short. Example: 12 points at a cost of 100 needs 1200 gold.
    /// </summary>
    public void OnInitButton()
    {
        if (IsPickOn)
        {
            CheckCurrentPageData();

            _goDescription.SetActive(false);
            _btnIconPlus.GetComponent<CharacteristicPlusButton>().SelectEffect.SetActive(false);
            return;
        }

        int pagenum = MNUserData.instance.attribute_page;
        int initGold = 0;
        
        if (pickPoint == 0)
        {
            return;
        }
        else
        {
            initGold = pickPoint * int.Parse(MNSpecData.instance.GetOption(eOptionType.UserAttributeResetCost).option_value);
        }
        // CheckGold returns true when the cost exceeds the held gold.
        if (CheckGold(initGold))
        {
            PopupGoldJewelCharge popupGoldJewelCharge = MNUI.instance.OnActiveCanvas(eCanavs.PopupGoldJewelCharge, true) as PopupGoldJewelCharge;
            popupGoldJewelCharge.Init(10502);
            return;
        }
        CharacteristicInit(pagenum);
    }
    public void CharacteristicInit(int num)
    {
        MNNetwork.instance.Protocol_user_init_attribute(num, null);
        MNNetwork.instance.SendFirstPacketInProtocolQueue();
    }
    /// <summary>
    /// Runs the same refresh as a page change on the reset data, then clears the selection,
    /// recomputes pageRemainPoint and calls Get_Energy_Attribute, as after a save or purchase.
    /// </summary>
    public void EndInitProtocol()
    {
        int slotidx = MNUserData.instance.attribute_page;
        DataCharacteristicAdd();     // 스킬 데이터를 집어넣는다.
        DataChangeList(slotidx, false);
        CheckCurrentPoint();
        BgOverlay();
        CheckMasterOn(pickPoint);
        Set_ResetCoin();

        _goDescription.SetActive(false);
        _btnIconPlus.GetComponent<CharacteristicPlusButton>().SelectEffect.SetActive(false);

        pageRemainPoint = CheckRemainPoint();
        MNTimeControl.instance.Get_Energy_Attribute();
    }

    //2. slot만들기
    public void initCreateSlot(int num)
    {
        // The cells are built on PageObj once, and the page is tagged with the current page number
        // before it is shown.
        CreateCellData(PageObj.GetComponent<CharateristicBg>());
        PageObj.GetComponent<CharateristicBg>().slotidx = MNUserData.instance.attribute_page;
        PageObj.SetActive(true);
    }


    /// <summary>
    /// Creates one cell per regular attribute with icon i and the spec's MaxPt, parented under
    /// LevelType[tier]. Example: with Cellcount {6,12,...}, cells 0 to 5 go to tier 0 and cells 6
    /// to 11 to tier 1. IconImg needs at least MaxCellCount sprites.
    /// </summary>
    public void CreateCellData(CharateristicBg Pos)
    {
        int tmpcount = 0;
        for (int i = 0; i < MaxCellCount; i++)
        {
            GameObject slot = Instantiate(characteristicObj);
            slot.transform.SetParent(Pos.LevelType[tmpcount].transform);
            slot.transform.localScale = new Vector3(1, 1, 1);
            CharacteristicCellData SlotDatas = slot.GetComponent<CharacteristicCellData>();
            SlotDatas.maxPoint = MNUserData.instance._spec_attribute[i].MaxPt;
            SlotDatas.iconimg.sprite = IconImg[i];
            if (i < characteristicList.Count)
            {
                SlotDatas.idx = characteristicList[i].idx;
                SlotDatas.point = characteristicList[i].point;
            }
            else
            {
                SlotDatas.idx = i + 1;
                SlotDatas.point = 0;
            }
            slot.SetActive(true);
            slot.GetComponent<CharacteristicCellData>().UpPoint();
            Pos.cell.Add(slot);

            if (i + 1 == Cellcount[tmpcount])
                tmpcount++;

        }
    }

    public void LoadJson()
    {
    }
    //캐릭터 페이지 최대 숫자 체크
    private int CheckPageCount()
    {
        // Highest page number found in characteristicList, or 0 when the list is empty.
        int PageCount = 0;
        for (int i = 0; i < characteristicList.Count; i++)
        {
            if (PageCount < characteristicList[i].page)
            {
                PageCount = characteristicList[i].page;
            }
        }
        return PageCount;
    }

    /// <summary>
    /// Returns the spec's Value times the points at list position num, or 0 before any list is
    /// built. Example: Value 1.5 with 4 points gives 6.
    /// </summary>
    public static float Characteristic_Get_Data(int num)
    {
        if(characteristicList.Count == 0)
        {
            return 0;
        }

        return (MNUserData.instance._spec_attribute[num].Value) * characteristicList[num].point;
    }

    /// <summary>
    /// Shows pickPoint times the reset cost and clears IsPickOn, so every redraw that calls this
    /// also disables Save.
    /// </summary>
    public void Set_ResetCoin()
    {
        int resetcoin = int.Parse(MNSpecData.instance.GetOption(eOptionType.UserAttributeResetCost).option_value);

        txtResetcoin.text = (pickPoint * resetcoin).ToString();

        IsPickOn = false;
        checkPickPoint();
    }
    public void checkPickPoint() //save버튼, 팝업버튼 컨트롤
    {
        if (!IsPickOn)
        {
            SaveBtn.GetComponent<Button>().interactable = false;
            InitButton.gameObject.SetActive(true);
            ResetBtn.SetActive(false);
        }
        else
        {
            SaveBtn.GetComponent<Button>().interactable = true;
            InitButton.gameObject.SetActive(false);
            ResetBtn.SetActive(true);
        }
    }
    /// <summary>
    /// Hides the purchase button once more than four pages exist.
    /// </summary>
    public void pageBlock()
    {
        if(MNUserData.instance.attribute_page_cnt > 4)
        {
            plusObj.SetActive(false);
        }
    }
    /// <summary>
    /// Unsaved edits open the save popup and block closing. If the page changed since opening, it
    /// is fetched with onNetworkCommEnd as the callback and closing waits. Otherwise the screen may
    /// close.
    /// </summary>
    public override bool IsAbleToClose(System.Action onNetworkCommEnd)
    {
        if (IsPickOn)
        {
            PopupSave();
            return false;
        }
            
        if (!IsPickOn && PrePageNumber == MNUserData.instance.attribute_page)
        {
            return true;
        }
        else if (PrePageNumber != MNUserData.instance.attribute_page)
        {
            MNNetwork.instance.Protocol_user_get_attribute(MNUserData.instance.attribute_page, onNetworkCommEnd);
            MNNetwork.instance.SendFirstPacketInProtocolQueue();
            return false;
        }
        return false;
    }

    public void PopupSave()
    {
        MNUI.instance.OnActiveCanvas(eCanavs.PopupAttributeSave, true);
    }

    public int checknum;
    /// <summary>
    /// Walks tiers 0 to 3. If cells 0..Cellcount[i]-1 together hold fewer points than
    /// CellOpenLevel[i+1], every later cell is zeroed, the page is redrawn and the walk stops.
    /// Example: a threshold of 5 with 3 points in tier 0 clears everything from Cellcount[0] on.
    /// </summary>
    public void Check()
    {
        checknum = 0;
        CharateristicBg cp = PageObj.GetComponent<CharateristicBg>();
        for (int i = 0; i < 4; i++)
        {
            int sum = 0;
            for (int j = 0; j < Cellcount[i] ; j++)
            {
                CharacteristicCellData CellData = cp.cell[j].GetComponent<CharacteristicCellData>();
                sum += CellData.point;
            }
            if(sum < CellOpenLevel[i+1])
            {
                for (int j = Cellcount[i]; j < cp.cell.Count; j++)
                {
                    CharacteristicCellData cData = cp.cell[j].GetComponent<CharacteristicCellData>();
                    cData.point = 0;
                    cData.UpPoint();
                }
                
                    CheckCurrentPoint();
                    BgOverlay();
                return;
            }

            
        }
    }

    public bool CheckGold(int gold)
    {
        if(gold > MNUserData.instance.gold)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Like CheckGold: true means the cost exceeds the held jewels.
    /// </summary>
    public bool CheckJewel(int jewel)
    {
        if (jewel > MNUserData.instance.jewel)
        {
            return true;
        }
        return false;
    }
}
