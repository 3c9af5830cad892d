/*
 * Edits stage layouts in a map tool scene and saves them as one JSON file per stage. SaveData
 * gathers the enemy tool, timeline, field objects, wave panel and elite panel into a
 * StageSaveData, hands it to MNBattle and MNSpecData, and can write stageData_<idx>.json; LoadData
 * reverses this for the stage index held by CvsBattleMapTool. Input handlers store indexes for
 * copying one file or a range of files to new indexes, and TotalJsonSave merges the per-stage
 * files into stageData.json. _eTestMode moves between editing, playing and recorded playback, and
 * RefreshUI and RefreshUIMode keep the panels matching that mode and modeIndex.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class MNMapTool : MonoBehaviour
{
    /// <summary>
    /// Assigned in Start, not Awake, so scripts reading it during their own Awake may still see
    /// null.
    /// </summary>
    public static MNMapTool instance;
    /// <summary>
    /// Start sets EditMode; OnClickEditMode switches between EditMode and PlayMode, and
    /// OnClickRecodingStart switches into and out of RecodingPlay.
    /// </summary>
    public eTestMode _eTestMode;
    public GameObject _timeLine;
    public GameObject[] _bottomBar;
    public Text _txtRecodingPlay;

    /// <summary>
    /// Last stage snapshot built by SaveData or read by LoadData; OnClickEditMode refills field
    /// objects from its enemyObjList.
    /// </summary>
    public StageSaveData _stageData;
    /// <summary>
    /// Each flag records what its toggle handler last set; it is not read back from the canvas, so
    /// activating a canvas elsewhere puts the two out of step.
    /// </summary>
    public bool objectUi = false;
    public bool waveUi = false;
    public bool elteUi = false;
    public GameObject _cvsObjUI;
    public GameObject _cvsWavaeUi;
    public GameObject _cvsElteUi;
    public Image[] _touchLock;
    public int order;
    public InputField inputMercuryHp;
    /// <summary>
    /// Start resets this to 100 whatever the inspector holds.
    /// </summary>
    public int mercuryHp = 100;
    /// <summary>
    /// RefreshUIMode shows the mercury panel for 3 and the boss panel for 4; Start sets 1.
    /// </summary>
    public int modeIndex;
    public InputField _inputModeIdx;
    public GameObject _goMercury;
    public GameObject _goBoss;
    /// <summary>
    /// Source and target stage indexes for OnClickCopyPaste.
    /// </summary>
    public int copyIdx;
    public int pasteIdx;
    public Text _txtShow;
    /// <summary>
    /// Ends with a slash so file names can be appended directly.
    /// </summary>
    private string _dirSavePath;
    /// <summary>
    /// Inclusive range and offset for OnClickPlusCopy: stage i is copied to stage i + _plusIdx.
    /// </summary>
    public int _startIdx;
    public int _endIdx;
    public int _plusIdx;

    [Serializable]
    public class StageSaveData
    {
        public int idx;
        public int modeIdx;
        public int mapSize;
        public int mapIdx;
        public MapToolEnemyCellData[] enemyList;
        public MapToolCarLvCellData[] enemyInfoList;
        public MapToolObjectData[] enemyObjList;
        public MapToolWaveData[] waveDataList;
        public MapToolEliteData eliteData;
        public float waveTime;
        public float waveHp;
        public int mercuryHp;
    }

    [Serializable]
    public class MapToolWaveData
    {
        public int idx;
        public List<MapToolEnemyCellData> enemyList = new List<MapToolEnemyCellData>();

        /// <summary>
        /// Builds a new list and clones each enemy entry through its own GetClone, so adding or
        /// removing entries in the copy leaves the original list unchanged.
        /// </summary>
        public MapToolWaveData GetClone()
        {
            MapToolWaveData data = new MapToolWaveData();
            data.idx = idx;
            data.enemyList = new List<MapToolEnemyCellData>();
            for (int i = 0; i < enemyList.Count; i++)
            {
                data.enemyList.Add(enemyList[i].GetClone());
            }

            return data;
        }
    }

    [Serializable]
    public class MapToolObjectData
    {
        /// <summary>
        /// Name of the card's eCard value, as written by ObjectTest.
        /// </summary>
        public string idxName;
        public int hp;
        public int damage;
        public float posX;
    }

    [Serializable]
    public class StageSaveDataList
    {
        public StageSaveData[] stageData;
    }

    [Serializable]
    public class MapToolObjectList
    {
    }

    private void Awake()
    {
        // In the editor Application.dataPath is the project's Assets folder, so stage files are
        // saved inside the project.
        _dirSavePath = Application.dataPath + "/StageData/";
    }

    public void OnClickPlusCopy()
    {
        // Example: _startIdx 1, _endIdx 3, _plusIdx 10 copies stages 1, 2 and 3 to 11, 12 and 13.
        for (int i = _startIdx; i <= _endIdx; i++)
        {
            string loadJson = null;
            string loadPath = _dirSavePath + "stageData_" + i + ".json";
            if (File.Exists(loadPath))
            {
                // The second argument turns off byte-order-mark detection.
                using (System.IO.StreamReader sr = new System.IO.StreamReader(loadPath, false))
                {
                    loadJson = sr.ReadToEnd();
                }
            }

            // A missing source file ends the whole loop, so stages earlier in the range are
            // already written and later ones are not.
            if (loadJson == null)
            {
                MNRes.instance.ShowSimpleAlert("저장된 데이터가 없으니, 이어서 정보를 저장 해주세요.", 1180f);
                return;
            }

            StageSaveData data = JsonUtility.FromJson<StageSaveData>(loadJson.ToString());
            // Only idx changes; every other field of the source stage is kept.
            data.idx = (i + _plusIdx);

            string jsonStr = JsonUtility.ToJson(data, true).ToString();
            // append is false, so an existing file at the target index is overwritten.
            using (System.IO.StreamWriter sw = new System.IO.StreamWriter(_dirSavePath + "stageData_" + data.idx + ".json", false))
            {
                sw.Write(jsonStr);
                MNRes.instance.ShowSimpleAlert("저장 완료", 1180f);
            }
        }
    }

    public void InputPlusIdx(string str)
    {
        // Empty text leaves the stored value unchanged.
        if (str.Length == 0) return;

        // Only an exact zero is rejected; any other parsed value is stored.
        if (int.Parse(str) == 0)
        {
            MNRes.instance.ShowSimpleAlert("인덱스는 0보다 크게.", 1180f);
            return;
        }

        _plusIdx = int.Parse(str);
    }

    public void InputEndIdx(string str)
    {
        if (str.Length == 0) return;

        if (int.Parse(str) == 0)
        {
            MNRes.instance.ShowSimpleAlert("인덱스는 0보다 크게.", 1180f);
            return;
        }

        _endIdx = int.Parse(str);
    }

    public void InputStartIdx(string str)
    {
        if (str.Length == 0) return;

        if (int.Parse(str) == 0)
        {
            MNRes.instance.ShowSimpleAlert("인덱스는 0보다 크게.", 1180f);
            return;
        }

        _startIdx = int.Parse(str);
    }

    /// <summary>
    /// Shows at most one of the mercury and boss panels: mercury for mode 3, boss for mode 4,
    /// neither otherwise.
    /// </summary>
    public void RefreshUIMode()
    {
        if (modeIndex == 3)
        {
            _goMercury.SetActive(true);
            _goBoss.SetActive(false);
        }
        else if (modeIndex == 4)
        {
            _goMercury.SetActive(false);
            _goBoss.SetActive(true);
        }
        else
        {
            _goMercury.SetActive(false);
            _goBoss.SetActive(false);
        }
    }

    /// <summary>
    /// Copies stage copyIdx to stage pasteIdx, rewriting idx inside it and overwriting any file
    /// already there.
    /// </summary>
    public void OnClickCopyPaste()
    {
        string loadJson = null;
        string loadPath = _dirSavePath + "stageData_" + copyIdx + ".json";
        if (File.Exists(loadPath))
        {
            using (System.IO.StreamReader sr = new System.IO.StreamReader(loadPath, false))
            {
                loadJson = sr.ReadToEnd();
            }
        }

        if (loadJson == null)
        {
            MNRes.instance.ShowSimpleAlert("저장된 데이터가 없으니, 이어서 정보를 저장 해주세요.", 1180f);
            return;
        }

        StageSaveData data = JsonUtility.FromJson<StageSaveData>(loadJson.ToString());
        data.idx = pasteIdx;

        string jsonStr = JsonUtility.ToJson(data, true).ToString();
        using (System.IO.StreamWriter sw = new System.IO.StreamWriter(_dirSavePath + "stageData_" + data.idx + ".json", false))
        {
            sw.Write(jsonStr);
            MNRes.instance.ShowSimpleAlert("저장 완료", 1180f);
        }
    }

    public void IputStageCopyIdx(string str)
    {
        if (str.Length == 0) return;

        if (int.Parse(str) == 0)
        {
            MNRes.instance.ShowSimpleAlert("인덱스는 1부터 입니다.", 1180f);
            return;
        }

        copyIdx = int.Parse(str);
    }

    public void IputStagePasteIdx(string str)
    {
        if (str.Length == 0) return;

        if (int.Parse(str) == 0)
        {
            MNRes.instance.ShowSimpleAlert("인덱스는 1부터 입니다.", 1180f);
            return;
        }

        pasteIdx = int.Parse(str);
    }

    /// <summary>
    /// LoadData reads the stage index from CvsBattleMapTool to pick the file.
    /// </summary>
    public void IputStageIdx(string str)
    {
        if (str.Length == 0) return;

        if (int.Parse(str) == 0)
        {
            MNRes.instance.ShowSimpleAlert("인덱스는 1부터 입니다.", 1180f);
            return;
        }

        CvsBattleMapTool.instance._stageIdx = int.Parse(str);
        LoadData();
        LoadData();
    }

    /// <summary>
    /// SaveData(false) passes the new mode to MNBattle and MNSpecData without writing the file.
    /// </summary>
    public void ValueChangeModeIdx(string str)
    {
        if (str.Length == 0) return;

        modeIndex = int.Parse(str);
        MNRes.instance.ShowSimpleAlert("모드 인덱스 적용", 1180f);
        RefreshUIMode();
        SaveData(false);
    }

    /// <summary>
    /// The file keeps the old value until a save with json true.
    /// </summary>
    public void ValueChangeMercuryHp(string str)
    {
        if (str.Length == 0) return;

        mercuryHp = int.Parse(str);
        MNRes.instance.ShowSimpleAlert("수성 체력 적용", 1180f);
        SaveData(false);
    }

    public void OnClickEliteUI()
    {
        // The canvas is set from the stored flag, then the flag is flipped to match.
        _cvsElteUi.SetActive(!elteUi);
        elteUi = !elteUi;
    }

    public void OnClickWaveUI()
    {
        _cvsWavaeUi.SetActive(!waveUi);
        waveUi = !waveUi;
    }

    public void OnClickObjectUI()
    {
        _cvsObjUI.SetActive(!objectUi);
        objectUi = !objectUi;
        CvsMapToolObject.instance.FieldActiveUI(objectUi);
    }

    void Start()
    {
        // These run after inspector values load, so a scene starts in mode 1 with 100 mercury HP.
        mercuryHp = 100;
        modeIndex = 1;
        instance = this;
        _eTestMode = eTestMode.EditMode;
        RefreshUI();
    }

    public void ClearField()
    {
        // The battle clock is reset and updates stopped before test mode ends.
        MNBattle.instance._curTime = 0;
        MNBattle.instance.StopUpdate();
        MNBattle.instance.TestModeEnd();
    }

    /// <summary>
    /// -1 toggles the timeline, 1 shows it and any other value hides it; the label then follows the
    /// resulting state.
    /// </summary>
    public void OnClickShow(int active = -1)
    {
        if (active == -1)
            _timeLine.SetActive(!_timeLine.activeSelf);
        else
            _timeLine.SetActive(active == 1);

        _txtShow.text = _timeLine.activeSelf ? "타임라인 가리기" : "타임라인 보이기";
    }

    public void OnClickRecodingStart()
    {
        // Set from the mode before it changes, so the bars are shown when entering playback and
        // hidden when leaving.
        for (int i = 0; i < _bottomBar.Length; i++)
            _bottomBar[i].SetActive(_eTestMode != eTestMode.RecodingPlay);

        // Entering from EditMode or PlayMode: battle data and UI are cleared, and SaveData(false)
        // runs before InitSetting so the battle uses the edited layout.
        if (_eTestMode != eTestMode.RecodingPlay)
        {
            MNBattle.instance.StopUpdate();
            MNBattle.instance.DataClear(false);
            CvsBattle.instance.ResetUI();
            MapToolTimeLine.instance.OnRecodingPlay();
            MNBattle.instance._curTime = 0;
            _txtRecodingPlay.text = "편집하기";
            _eTestMode = eTestMode.RecodingPlay;
            instance.SaveData(false);
            _goBoss.SetActive(false);
            MNBattle.instance.InitSetting();
            CvsMapToolObject.instance.ReLoad();
        }
        else
        {
            // Leaving playback restores EditMode, the timeline and, for mode 4, the boss panel.
            if (modeIndex == 4)
                _goBoss.SetActive(true);

            if (_timeLine.activeSelf == false)
                OnClickShow(-1);

            _txtRecodingPlay.text = "테스트하기";
            ClearField();
            _eTestMode = eTestMode.EditMode;
            RefreshUIMode();
            MNBattle.instance.InitSetting();
            CvsMapToolObject.instance.ReLoad();
        }
    }

    public void OnClickEditMode()
    {
        // During recorded playback this handler only alerts.
        if (_eTestMode == eTestMode.RecodingPlay)
        {
            MNRes.instance.ShowSimpleAlert("레코딩 플레이중 입니다...", 1180f);
            return;
        }

        if (_eTestMode == eTestMode.EditMode)
        {
            _eTestMode = eTestMode.PlayMode;
            // The stage is pushed into memory before play starts.
            instance.SaveData(false);
        }
        else
        {
            // Timeline y and alpha are reset so it is fully visible when editing resumes.
            _timeLine.transform.localPosition = new Vector2(_timeLine.transform.localPosition.x, 0);
            ClearField();
            _timeLine.GetComponent<CanvasGroup>().alpha = 1.0f;
            _eTestMode = eTestMode.EditMode;
            RefreshUIMode();

            // Field cells are rebuilt from the last snapshot, discarding anything changed in play
            // mode.
            CvsMapToolObject.instance._fieldCellList.Clear();

            if (instance._stageData.enemyObjList != null)
            {
                for (int i = 0; i < instance._stageData.enemyObjList.Length; i++)
                {
                    CvsMapToolObject.instance.LoadData(instance._stageData.enemyObjList[i]);
                }
            }

            CvsMapToolObject.instance.Refresh();
        }

        RefreshUI();
    }

    /// <summary>
    /// Bottom bars appear only in PlayMode and the timeline only in EditMode.
    /// </summary>
    private void RefreshUI()
    {
        for (int i = 0; i < _bottomBar.Length; i++)
            _bottomBar[i].SetActive(_eTestMode == eTestMode.PlayMode);

        _timeLine.SetActive((_eTestMode == eTestMode.EditMode));
        _txtRecodingPlay.text = "레코딩 플레이";
    }

    /// <summary>
    /// Turns each field cell of the object tool into a save record, in list order.
    /// </summary>
    List<MapToolObjectData> ObjectTest()
    {
        List<MapToolObjectData> resultData = new List<MapToolObjectData>();

        for (int i = 0; i < CvsMapToolObject.instance._fieldCellList.Count; i++)
        {
            MapToolObjectData data = new MapToolObjectData();
            data.idxName = CvsMapToolObject.instance._fieldCellList[i]._charObj.GetCardData().eCard.ToString();
            data.hp = CvsMapToolObject.instance._fieldCellList[i].hp;
            data.damage = CvsMapToolObject.instance._fieldCellList[i].damage;
            data.posX = CvsMapToolObject.instance._fieldCellList[i].posX;
            resultData.Add(data);
        }

        return resultData;
    }

    /// <summary>
    /// Rebuilds _stageData from scratch out of the scene tools. With json false it stops after
    /// handing the data to MNBattle and MNSpecData; with json true it also writes
    /// stageData_&lt;idx&gt;.json for CvsBattleMapTool's current stage index.
    /// </summary>
    public void SaveData(bool json = true)
    {
        _stageData = new StageSaveData();
        List<MapToolCarLvCellData> tmpList = new List<MapToolCarLvCellData>();

        for (int i = 0; i < CvsBattleMapTool.instance._enemyTool._lvCellDataList.Count; i++)
        {
            // Rows with card type eCard.None are left out of the saved data.
            if (CvsBattleMapTool.instance._enemyTool._lvCellDataList[i].cardType != eCard.None)
                tmpList.Add(CvsBattleMapTool.instance._enemyTool._lvCellDataList[i]);
        }

        // Elite and wave data are gathered only when their panels exist; otherwise eliteData stays
        // null and waveDataList is empty.
        if (MapToolEliteMode.instance != null)
            _stageData.eliteData = MapToolEliteMode.instance.data;
        _stageData.modeIdx = modeIndex;
        _stageData.enemyObjList = ObjectTest().ToArray();
        _stageData.enemyList = MapToolTimeLine.instance._enemyDataList.ToArray();
        _stageData.enemyInfoList = tmpList.ToArray();
        _stageData.idx = CvsBattleMapTool.instance._stageIdx;
        _stageData.mapSize = CvsBattleMapTool.instance._mapSize;
        _stageData.mapIdx = CvsBattleMapTool.instance._mapIdx;
        _stageData.mercuryHp = mercuryHp;

        List<MapToolWaveData> tmpWaveDataList = new List<MapToolWaveData>();
        if (MapToolWaveInfo.instance != null)
        {
            _stageData.waveTime = MapToolWaveInfo.instance.waveTime;
            _stageData.waveHp = MapToolWaveInfo.instance.waveHp;
            for (int i = 0; i < MapToolWaveInfo.instance._cellList.Count; i++)
            {
                MapToolWaveData data = new MapToolWaveData();
                data.idx = MapToolWaveInfo.instance._cellList[i].idx;
                data.enemyList.Clear();
                data.enemyList.AddRange(MapToolWaveInfo.instance._cellList[i].enemyCellDataList);
                tmpWaveDataList.Add(data);
            }
        }
        _stageData.waveDataList = tmpWaveDataList.ToArray();

        if (MNBattle.instance != null)
            MNBattle.instance.SetStageData(_stageData);
        if (MNSpecData.instance != null)
            MNSpecData.instance.SetStage(_stageData);

        if (json == false)
            return;

        // The folder is created on first save; the read paths only check for the file.
        if (Directory.Exists(_dirSavePath) == false)
        {
            Directory.CreateDirectory(_dirSavePath);
        }

        string jsonStr = JsonUtility.ToJson(_stageData, true).ToString();
        using (System.IO.StreamWriter sw = new System.IO.StreamWriter(_dirSavePath + "stageData_" + _stageData.idx + ".json", false))
        {
            sw.Write(jsonStr);
            MNRes.instance.ShowSimpleAlert("저장 완료", 1180f);
        }
    }

    /// <summary>
    /// Field objects are cleared and the timeline reset before the file is checked, so a missing
    /// file leaves an empty timeline, which SaveData(false) then passes on with a fresh elite
    /// record.
    /// </summary>
    public void LoadData()
    {
        CvsBattleMapTool.instance.SaveData();

        // Field objects are not rebuilt here; OnClickEditMode refills them from
        // _stageData.enemyObjList.
        CvsMapToolObject.instance.RemoveAllObject();

        string loadJson = null;
        string loadPath = _dirSavePath + "stageData_" + CvsBattleMapTool.instance._stageIdx + ".json";
        if (File.Exists(loadPath))
        {
            using (System.IO.StreamReader sr = new System.IO.StreamReader(loadPath, false))
            {
                loadJson = sr.ReadToEnd();
            }
        }

        MapToolTimeLine.instance.ResetData();

        if (loadJson == null)
        {
            if (MapToolEliteMode.instance != null)
                MapToolEliteMode.instance.data = new MapToolEliteData();
            SaveData(false);
            MNRes.instance.ShowSimpleAlert("저장된 데이터가 없으니, 이어서 정보를 저장 해주세요.", 1180f);

            return;
        }

        MNRes.instance.ShowSimpleAlert("데이터를 불러왓습니다.", 1180f);
        _stageData = JsonUtility.FromJson<StageSaveData>(loadJson);

        if (MNBattle.instance != null)
            MNBattle.instance.SetStageData(_stageData);
        if (MNSpecData.instance != null)
            MNSpecData.instance.SetStage(_stageData);

        CvsBattleMapTool.instance._mapSize = _stageData.mapSize;
        CvsBattleMapTool.instance._mapIdx = _stageData.mapIdx;
        if (CvsBattleMapTool.instance != null)
        {
            CvsBattleMapTool.instance._inputMapSize.text = _stageData.mapSize.ToString();
            CvsBattleMapTool.instance._inputMapIdx.text = _stageData.mapIdx.ToString();
        }
        modeIndex = _stageData.modeIdx;
        _inputModeIdx.text = modeIndex.ToString();
        mercuryHp = _stageData.mercuryHp;
        // Files without a mercury value read back as 0, and the input then keeps its previous
        // text.
        if (mercuryHp != 0)
        {
            inputMercuryHp.text = mercuryHp.ToString();
        }

        if (MapToolEliteMode.instance != null && _stageData.eliteData != null)
        {
            MapToolEliteMode.instance.data = _stageData.eliteData;
            MapToolEliteMode.instance.RefreshUI();
        }

        // Waves are replaced only when the file has a wave list; waveHp and waveTime are applied
        // either way.
        if (_stageData.waveDataList != null)
        {
            MapToolWaveInfo.instance.RemoveAll();
            for (int i = 0; i < _stageData.waveDataList.Length; i++)
            {
                MapToolWaveInfo.instance.CreateWaveCell(_stageData.waveDataList[i].idx, _stageData.waveDataList[i].enemyList);
            }
        }
        MapToolWaveInfo.instance.waveHp = _stageData.waveHp;
        MapToolWaveInfo.instance.waveTime = _stageData.waveTime;

        CvsBattleMapTool.instance._enemyTool.CreateDeckCardList(true);

        for (int i = 0; i < _stageData.enemyList.Length; i++)
        {
            // Saved enemies go onto the freshly reset timeline in stored order.
            MapToolTimeLine.instance.PushEnemyData(0, 0, 0, _stageData.enemyList[i]);
        }

        RefreshUIMode();
    }

    /// <summary>
    /// Merges the per-stage files into stageData.json, skipping that output file by name regardless
    /// of case. Any other .json in the folder is read as a stage, in the order GetFiles returns,
    /// which is not guaranteed to be sorted.
    /// </summary>
    public void TotalJsonSave()
    {
        List<StageSaveData> tmpList = new List<StageSaveData>();
        DirectoryInfo info = new DirectoryInfo(_dirSavePath);
        foreach (var item in info.GetFiles("*.json"))
        {
            if (item.Name.Equals("stageData.json", StringComparison.OrdinalIgnoreCase))
                continue;

            using (System.IO.StreamReader sr = new System.IO.StreamReader(item.FullName, false))
            {
                StageSaveData data = JsonUtility.FromJson<StageSaveData>(sr.ReadToEnd());
                tmpList.Add(data);
            }
        }

        string jsonStr = JsonUtility.ToJson(new StageSaveDataList() { stageData = tmpList.ToArray() }, true).ToString();
        using (System.IO.StreamWriter sw = new System.IO.StreamWriter(_dirSavePath + "stageData.json", false))
        {
            sw.Write(jsonStr);
            MNRes.instance.ShowSimpleAlert("저장 완료", 1180f);
        }

        // The merged JSON is also printed to the Unity console.
        print(jsonStr);
    }
}
