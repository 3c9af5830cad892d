/*
 * Runs one team's deck panel in the map tool: card cells built from spec data move between a deck
 * list and a slot list, and the slot order is mirrored into level cells whose data is stored in
 * PlayerPrefs per team. The My-team tool registers the static instance and drives the enemy tool
 * found through _cvsEnemyMapTool. SaveData checks the slots and rebuilds _myDeck and, for the My
 * team, the MNUserData card and deck collections. OnClickStart saves both teams before StartGame
 * puts the map tool into edit mode and hides both panels.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class CvsBattleMapTool : MonoBehaviour {

    public static CvsBattleMapTool instance;
    /// <summary>
    /// Set in Awake for the My team only; it stays null on the enemy tool, so CreateDeckCardList
    /// there does not call back into another tool.
    /// </summary>
    public CvsBattleMapTool _enemyTool;


    public eTeamType teamType;
    public int _mapIdx = 0;
    public int _stageIdx = 1;
    public int _gold = 0;
    public int _exp = 0;
    public int _wStone = 0;
    public int _mapSize = 1500;

    public Transform _deckListRoot;
    public Transform _slotListRoot;
    public GameObject _cardCell;
    public GameObject _cvsBattle;
    public GameObject _cvsEnemyMapTool;

    public UserDeckData _myDeck = new UserDeckData();

    public List<MapToolCardCell> _cellList = new List<MapToolCardCell>();
    /// <summary>
    /// Level cell i pairs with slot child i in SaveData and with _lvCellDataList[i] in the load
    /// methods, so _lvCellDataList needs at least as many entries as this list.
    /// </summary>
    public List<MapToolCarLvCell> _lvCellList = new List<MapToolCarLvCell>();
    public List<MapToolCarLvCellData> _lvCellDataList = new List<MapToolCarLvCellData>();
    
    public InputField _inputMapSize;
    public InputField _inputMapIdx;
    public Text _txtStageIdx;

    /// <summary>
    /// Empty text is ignored; int.Parse must succeed before the alert and the save run.
    /// </summary>
    public void ChangeMapIdx(string str)
    {
        if (str.Length == 0)
            return;

        _mapIdx = int.Parse(str);
        MNRes.instance.ShowSimpleAlert("맵 인덱스 적용");
        MNMapTool.instance.SaveData(false);
    }

    public void ChangeMapSize(string str)
    {
        if (str.Length == 0)
            return;

        _mapSize = int.Parse(str);
        MNRes.instance.ShowSimpleAlert("맵 사이즈 적용");
        MNMapTool.instance.SaveData(false);
    }

	/// <summary>
	/// Keeps the length of _lvCellDataList: with 6 entries and 4 stage enemies, entries 0 to 3 come
	/// from the stage and entries 4 and 5 are new None entries.
	/// </summary>
	public void LoadJsonDeckData() {
		List<MapToolCarLvCellData> loadList = new List<MapToolCarLvCellData>();

		for (int i = 0; i < _lvCellDataList.Count; i++)
		{
			// Pads the list with empty None entries past the end of the stage's enemy list, so the
			// count matches _lvCellDataList. A null entry is replaced with an empty None entry.
			if(MNMapTool.instance._stageData.enemyInfoList.Length - 1 < i) {
				MapToolCarLvCellData vInfo = new MapToolCarLvCellData();
				vInfo.abil1 = 0;
				vInfo.abil2 = 0;
				vInfo.lv = 0;
				vInfo.cardType = eCard.None;

				loadList.Add(vInfo);
			}
			else
			{
				MapToolCarLvCellData info = MNMapTool.instance._stageData.enemyInfoList[i];
				
				if(info == null) {
					info = new MapToolCarLvCellData();
					info.cardType = eCard.None;
				}

				loadList.Add(info);
			}
		}

		// loadList is empty only when _lvCellDataList already was, so the current list is then
		// kept.
		if(loadList != null && loadList.Count != 0)
			_lvCellDataList = loadList;

		for (int i = 0; i < _lvCellList.Count; i++)
		{
			_lvCellList[i].lvCellData = _lvCellDataList[i];
			_lvCellList[i].RefreshUI();
		}
	}

	public void LocalLoadDeckData()
	{
		// The key ends in teamType, so each team has its own stored list; a null or empty result
		// keeps the current data.
		List<MapToolCarLvCellData> loadList = PlayerPrefEx.getList<MapToolCarLvCellData>("MAP_TOOL_LV_LIST_" + teamType.ToString());

		if(loadList != null && loadList.Count != 0)
			_lvCellDataList = loadList;

		for (int i = 0; i < _lvCellList.Count; i++)
		{
			_lvCellList[i].lvCellData = _lvCellDataList[i];
			_lvCellList[i].RefreshUI();
		}
	}

	public void LocalSaveDeckData()
	{
		PlayerPrefEx.setList<MapToolCarLvCellData>("MAP_TOOL_LV_LIST_" + teamType.ToString(), _lvCellDataList);
	}

    /// <summary>
    /// Cells of type None are skipped. In mode None the enemy is only pushed onto the timeline. In
    /// RecodingPlay it is spawned, and it is also pushed unless recodingPlay is true, so replayed
    /// enemies are not recorded twice. Any other mode only spawns it.
    /// </summary>
    public void CreateEnemy(int idx, int star, bool recodingPlay = false) {

        if(_lvCellList[idx].lvCellData.cardType == eCard.None)
            return;

        if((MNMapTool.instance._eTestMode == eTestMode.RecodingPlay && !recodingPlay) || MNMapTool.instance._eTestMode == eTestMode.None)
        {
            MapToolTimeLine.instance.PushEnemyData(idx, star, MNBattle.instance._curTime);
        }

        if(MNMapTool.instance._eTestMode != eTestMode.None)
            MNBattle.instance.CreateStageEnemy(star, _lvCellList[idx].lvCellData.lv, _lvCellList[idx].lvCellData.abil1, _lvCellList[idx].lvCellData.abil2, _lvCellList[idx].lvCellData.cardType, default(Vector3));
    }
    
	/// <summary>
	/// Resets both indices on every load, overriding inspector values.
	/// </summary>
	void Awake() {
        _stageIdx = 1;
        _mapIdx = 0;
        if (teamType == eTeamType.My)
        {
            instance = this;
            _enemyTool = _cvsEnemyMapTool.GetComponent<CvsBattleMapTool>();
        }
    }

    public void CvsSetActive(bool active) {
        gameObject.SetActive(active);
        _cvsEnemyMapTool.gameObject.SetActive(active);
    }

    void CreateCardCell(CardBasic cardData) {
        GameObject cardCell = Instantiate(_cardCell);
        MapToolCardCell cell = cardCell.GetComponent<MapToolCardCell>();

        cell.Init(cardData, delegate () {
            OnClickMyCell(cell);
        });
        cell.ts.SetParent(_deckListRoot);
        // SetParent keeps world scale by default, so local scale is reset to 1.
        cell.ts.localScale = new Vector3(1, 1, 1);
        cardCell.SetActive(true);
        _cellList.Add(cell);

        // A card already in the level data starts in the slot list.
        if(_lvCellDataList.Exists(x => x.cardType == cardData.eCard)){
            SwapCell(cell);
        }
    }

    /// <summary>
    /// Reparents existing cells from the current level data: a card found there goes to the slots
    /// at its entry's index, and the others go back to the deck list.
    /// </summary>
    void LoadCells(){
        for (int i = 0 ; i < _cellList.Count ; i++)
		{
            MapToolCardCell cell = _cellList[i];
            MapToolCarLvCellData lvCellData = _lvCellDataList.Find(x => x.cardType == _cellList[i].cardData.eCard);

			if(lvCellData != null) {
                cell.ts.SetParent(_slotListRoot);
                cell.ts.SetSiblingIndex(_lvCellDataList.IndexOf(lvCellData));
            } else {
                cell.ts.SetParent(_deckListRoot);
            }
		}
    }

    /// <summary>
    /// With jsonData only the level data and cell placement are refreshed: no cells are made and
    /// nothing is saved. Otherwise the enemy tool also builds its list, and a cell is made for each
    /// General, Unit, Magic or Object card before saving.
    /// </summary>
    public void CreateDeckCardList(bool jsonData = false) {
        MNUserData.instance.country = "US";

        if(!jsonData)
			LocalLoadDeckData();
		else
		{
			LoadJsonDeckData();
			LoadCells();
			return;
		}
	

		if(_enemyTool != null)
			_enemyTool.CreateDeckCardList(false);

        _cvsBattle.SetActive(true);

        for (int i = 0; i < MNSpecData.instance._cardDataList.Count; i++) {
            CardBasic cardData = MNSpecData.instance._cardDataList[i];

            if (cardData.type == eUnitType.General || cardData.type == eUnitType.Unit || cardData.type == eUnitType.Magic || cardData.type == eUnitType.Object)
                CreateCardCell(cardData);
        }

        SaveData();
    }

    /// <summary>
    /// A General is put first in whichever list it lands in.
    /// </summary>
    public void SwapCell(MapToolCardCell cell) {
        if (cell.ts.parent == _deckListRoot) {
            cell.ts.SetParent(_slotListRoot);
        } else {
            cell.ts.SetParent(_deckListRoot);    
        }

        if (cell.cardData.type == eUnitType.General)
            cell.ts.SetAsFirstSibling();
    }

    public void SwapCell(MapToolCardCell cellA, MapToolCardCell cellB) { 
        Transform tsA = cellA.ts.parent;
        Transform tsB = cellB.ts.parent;
        cellB.ts.SetParent(tsA);
        cellA.ts.SetParent(tsB);
    }

    public void SS() {
    }

    public void OnClickMyCell(MapToolCardCell cell) {
        
        if(!gameObject.activeSelf)
            return;

        // Moving a card from the deck is refused once the slots hold six cells.
        if (cell.ts.parent == _deckListRoot && _slotListRoot.childCount >= 6)
            return;

        // A General exchanges parents with the slotted General, and the new one is put first;
        // clicking the slotted General swaps it with itself, so it stays.
        if (cell.cardData.type == eUnitType.General)
        {
            for (int i = 0; i < _slotListRoot.childCount; i++){
				MapToolCardCell slotItem = _slotListRoot.GetChild(i).GetComponent<MapToolCardCell>();
                if(slotItem.cardData.type == eUnitType.General){
                    SwapCell(slotItem, cell);
                    cell.ts.SetAsFirstSibling();
                    SaveData();
                    return;
                }
            }
        }

        SwapCell(cell);
        SaveData();
        print(cell.cardData.index);
    }

    /// <summary>
    /// Both teams must pass SaveData; an empty enemyInfoList makes MNMapTool save before the start.
    /// </summary>
    public void OnClickStart() {
        
        if(!SaveData())            
            return;

        if(!_enemyTool.SaveData())
            return;

        if(MNMapTool.instance._stageData.enemyInfoList.Length == 0)
            MNMapTool.instance.SaveData(false);
            
        StartGame();
    }

    void StartGame() {

        MapToolTimeLine.instance.RefreshCostUI();

        // A value of -1 shows a no-stage message; modeIndex values other than 1 to 4 leave the
        // label unchanged.
        if(_mapIdx == -1)
            _txtStageIdx.text = "선택한 스테이지가 없습니다.";
        else
        {
            if(MNMapTool.instance.modeIndex == 1)
                _txtStageIdx.text = _stageIdx.ToString() + $" 스테이지 공성전 일반";
            if(MNMapTool.instance.modeIndex == 2)
                _txtStageIdx.text = _stageIdx.ToString() + $" 스테이지 공성전 보스";
            if(MNMapTool.instance.modeIndex == 3)
                _txtStageIdx.text = _stageIdx.ToString() + $" 스테이지 수성전";
            if(MNMapTool.instance.modeIndex == 4)
                _txtStageIdx.text = _stageIdx.ToString() + $" 스테이지 정예전";
        }

        MNMapTool.instance.ClearField();
        MNMapTool.instance._eTestMode = eTestMode.EditMode;
        MNMapTool.instance._txtRecodingPlay.text = "테스트하기";

        MNMapTool.instance.RefreshUIMode();
        MNMapTool.instance.OnClickShow(1);
        MNBattle.instance.InitSetting();

        CvsMapToolObject.instance.ReLoad();
        CvsSetActive(false);
    }

    /// <summary>
    /// Fails, changing nothing, when the slots hold exactly one cell or no General. MNUserData is
    /// cleared for the My team only after both checks pass.
    /// </summary>
    public bool SaveData(){
        
        bool havePlayerUnit = false;

        if(_slotListRoot.childCount == 1)
            return false;

        for (int i = 0 ; i < _slotListRoot.childCount ; i++)
		{
            if(_slotListRoot.GetChild(i).GetComponent<MapToolCardCell>().cardData.type == eUnitType.General){
                havePlayerUnit = true;
                break;
            }
		}

        if(!havePlayerUnit)
            return false;

        if(teamType == eTeamType.My){
            MNUserData.instance._userDeckList.Clear();
            MNUserData.instance._userCardDataDic.Clear();
            MNUserData.instance._userCardDataList.Clear();
        }

        _myDeck = new UserDeckData();
        _myDeck.deck_idx = 0;

		for (int i = 0; i < _lvCellList.Count; i++)
		{
			_lvCellList[i].lvCellData.cardType = eCard.None;
		}

        // Slot child i writes level cell i after every level cell was reset to None. Example:
        // slots General 10, Unit 21 and Unit 35 give general_idx 10 and slotList 21 and 35, and
        // level cells 0 to 2 take those card types.
        for (int i = 0 ; i < _slotListRoot.childCount ; i++)
		{
            MapToolCardCell cell = _slotListRoot.GetChild(i).GetComponent<MapToolCardCell>();
            if(cell.cardData.type == eUnitType.General)
                _myDeck.general_idx = cell.cardData.index;
            else
                _myDeck.slotList.Add(cell.cardData.index);

            _lvCellList[i].lvCellData.cardType = cell.cardData.eCard;

            if(teamType == eTeamType.My){
                UserCardData cardData = new UserCardData();
                cardData.card_idx = cell.cardData.index;
                cardData.race = (int)cell.cardData.race;
                cardData.rank = cell.cardData.rank;
                cardData.level = _lvCellList[i].lvCellData.lv;
                cardData.ability_lv1 = _lvCellList[i].lvCellData.abil1;
                cardData.ability_lv2 = _lvCellList[i].lvCellData.abil2;
                cardData.piece = 0;

                // The dictionary keeps one entry per card index; the list gets every slot.
                if(MNUserData.instance._userCardDataDic.ContainsKey(cardData.card_idx))
                    MNUserData.instance._userCardDataDic[cardData.card_idx] = cardData;
                else
                    MNUserData.instance._userCardDataDic.Add(cardData.card_idx, cardData);

                MNUserData.instance._userCardDataList.Add(cardData);
            }
		}

        if(teamType == eTeamType.My)
            MNUserData.instance._userDeckList.Add(_myDeck);
            
        LocalSaveDeckData();

		return true;
    }
}
