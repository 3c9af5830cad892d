// The scene table: for each scene name the game loads (CheckLogo, Intro, NewLobby, Stage), the
// root objects that scene holds, with the inspector values the code reads. The objects are put
// together here as a scene's are (all exist before the first Awake); their other serialized
// engine-type fields get blank children (EngineLoop.FillBlankFields), as a prefab's do. The
// manager prefab lists of ManagerLoad and Manger are the prefabs under src/Resources/Managers.
// Used by the host's Main and by the tests.
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class GameScenes
{
    public const string CheckLogo = "CheckLogo";
    public const string Intro = "Intro";
    public const string NewLobby = "NewLobby";
    public const string Stage = "Stage";
    public const string MapTool = "MapTool";

    // ManagerLoad's list: the managers the others read from their own Awake (Manger applies the
    // saved sound options through MGSound), so ManagerLoad comes first in the scene.
    static readonly string[] ManagerLoadPrefabs = { "MGSound", "MNTimeControl", "MNUserData", "MNSpecData", "MNFirebase", "MNFacebook", "MNColor", "LocalizedLocal", "MNRes" };
    // Manger's list: the scene and UI managers (MNUI parents its canvases to Manger.cvsGroupTs).
    static readonly string[] MangerPrefabs = { "MNScene", "MNUI", "MNTutorial", "TutorialManager", "ToolTipManager" };

    /// <summary>Registers the scenes in build order (CheckLogo is index 0).</summary>
    public static void Register()
    {
        EngineLoop.RegisterScene(CheckLogo, BuildCheckLogo);
        EngineLoop.RegisterScene(Intro, BuildIntro);
        EngineLoop.RegisterScene(NewLobby, BuildNewLobby);
        EngineLoop.RegisterScene(Stage, BuildStage);
        EngineLoop.RegisterScene(MapTool, BuildMapTool);
    }

    // CheckLogo: the persistent managers, the UI camera and canvas group, the logo, the consent
    // module and the network verifier.
    static void BuildCheckLogo()
    {
        GameObject irvGo = new GameObject("IRVManager");
        IRVManager irv = irvGo.AddComponent<IRVManager>();
        irv.ServerPick = eServerPick.Dev;
        irv.DebugLog = eDebugLog.ON;

        GameObject loadGo = new GameObject("ManagerLoad");
        ManagerLoad load = loadGo.AddComponent<ManagerLoad>();
        load._managerPrefab = LoadPrefabs(ManagerLoadPrefabs);

        GameObject mangerGo = new GameObject("Manger");
        Manger manger = mangerGo.AddComponent<Manger>();
        manger._managerPrefab = LoadPrefabs(MangerPrefabs);

        GameObject camGo = new GameObject("UICamera");
        Camera cam = camGo.AddComponent<Camera>();
        camGo.tag = "MainCamera";
        camGo.AddComponent<UICamera>();

        // The canvas group spans the screen and is scaled into the UI camera's view, as the
        // canvases MNUI parents to it are (Screen Space - Camera), so the alerts it holds show there too.
        GameObject groupGo = new GameObject("UIGroup");
        RectTransform groupRt = groupGo.AddComponent<RectTransform>();
        groupRt.sizeDelta = new Vector2(Screen.width, Screen.height);
        groupRt.localScale = Vector3.one * (2f * cam.orthographicSize / Screen.height);
        groupGo.AddComponent<UIGroup>();

        manger.cvsGroupTs = groupGo.transform;
        manger.uiCamera = cam;

        GameObject gdprGo = new GameObject("PopupDorteriaGDPR");
        gdprGo.AddComponent<Dorteria.GDPR.PopupDorteriaGDPR>();

        GameObject logoGo = new GameObject("CanvasLogo");
        logoGo.AddComponent<RectTransform>();
        logoGo.AddComponent<Canvas>();
        UILogo logo = logoGo.AddComponent<UILogo>();
        logo.imageDorteriaLogo = NewImage(logoGo.transform, "ImageDorteriaLogo", true);
        logo.imageTitleEng = NewImage(logoGo.transform, "ImageTitleEng", false);

        GameObject verifierGo = new GameObject("InternetReachabilityVerifier");
        irv._internetReachabilityVerifier = verifierGo.AddComponent<InternetReachabilityVerifier>();

        foreach (Component c in new Component[] { irv, load, manger, logo })
            EngineLoop.FillBlankFields(c);
    }

    // Intro: MNNetwork with its intro canvas (title, progress bar, language and reset buttons)
    // and the networking spinner, hidden until a request is out.
    static void BuildIntro()
    {
        GameObject netGo = new GameObject("MNNetwork");
        MNNetwork net = netGo.AddComponent<MNNetwork>();

        GameObject introGo = new GameObject("CvsIntro");
        introGo.AddComponent<RectTransform>();
        introGo.transform.SetParent(netGo.transform, false);
        introGo.AddComponent<Canvas>();
        CvsIntro intro = introGo.AddComponent<CvsIntro>();
        intro.imageTitleKor = NewImage(introGo.transform, "ImageTitleKor", true);
        intro.imageTitleEng = NewImage(introGo.transform, "ImageTitleEng", true);
        net._goIntroCvs = introGo;

        GameObject spinnerGo = new GameObject("CvsNetworking");
        spinnerGo.transform.SetParent(netGo.transform, false);
        spinnerGo.AddComponent<Canvas>();
        spinnerGo.SetActive(false);
        net._goNetworkingCvs = spinnerGo;

        EngineLoop.FillBlankFields(net);
        EngineLoop.FillBlankFields(intro);
    }

    // NewLobby: the scene's event system, whose drag threshold the lobby sets (UISetDragHold).
    // The screens themselves are canvases MNUI opens.
    static void BuildNewLobby()
    {
        BuildEventSystem();
    }

    // Stage: the event system, the battle's helpers (the background parallax, the camera zoom on
    // a falling base, the unit behaviours) and, last, MNBattle under the in-game root, since its
    // Awake starts the battle at once. Its inspector values: one background per map, the spawn
    // area, and the bases it instantiates, one per hero (Resources Stage/<hero>).
    static void BuildStage()
    {
        BuildEventSystem();

        GameObject rootGo = new GameObject("IngameRoot");
        GameObject bgGo = new GameObject("Bg0");
        bgGo.transform.SetParent(rootGo.transform, false);

        GameObject parallaxGo = new GameObject("OrthoParallax");
        OrthoParallax parallax = parallaxGo.AddComponent<OrthoParallax>();
        parallax._layers = new Transform[] { bgGo.transform };
        parallax._parallaxRates = new float[] { 0.5f };

        new GameObject("HeroCameraZoom").AddComponent<HeroCameraZoom>();
        new GameObject("MNUnitBehaviour").AddComponent<MNUnitBehaviour>();

        GameObject areaGo = new GameObject("MyArea");
        areaGo.transform.SetParent(rootGo.transform, false);
        areaGo.SetActive(false);

        GameObject battleGo = new GameObject("MNBattle");
        battleGo.transform.SetParent(rootGo.transform, false);
        MNBattle battle = battleGo.AddComponent<MNBattle>();
        battle._bgList = new GameObject[] { bgGo };
        battle._myArea = areaGo.transform;
        battle._heroBasePrefabList = LoadPrefabs(StageBases, "Stage/");
    }

    // MNBattle's bases, by hero name (index 3 is also the special base a mode-3 stage would take;
    // no stage of the spec data is mode 3).
    static readonly string[] StageBases = { "Garon", "Randolf", "Vayne", "Deina" };

    // MapTool: the game's own stage editor, a scene the code does not name. The Stage scene's
    // battle with MNBattle.TEST_MODE (the editor drives it), its own MNNetwork in TEST_MODE (it
    // fetches only the specs the editor reads, and its spec_option answer builds the card lists),
    // and the editor: MNMapTool, the player's and the enemy's deck tools (CvsBattleMapTool, six
    // level cells each), the timeline (MapToolTimeLine), the wave panel (MapToolWaveInfo, which
    // hides itself on Awake), the slot popup (MapToolEnemyInfo), the elite panel and the field
    // objects panel. Cells are the prefabs under src/Resources/MapTool. The buttons, fields and the
    // timeline's pointer entries call the editor's methods as the inspector's entries do.
    static void BuildMapTool()
    {
        BuildStage();
        Object.FindObjectOfType<MNBattle>().TEST_MODE = true;
        // The battle screen is the scene's own (the editor shows it with the card lists), a canvas
        // of the UI camera as the lobby's are.
        GameObject cvsBattle = Object.Instantiate(Resources.Load<GameObject>("RenewalCanvasUI/CvsBattle"));
        cvsBattle.GetComponent<Canvas>().worldCamera = Manger.instance.uiCamera;
        cvsBattle.SetActive(false);

        MNNetwork net = new GameObject("MNNetwork").AddComponent<MNNetwork>();
        net.TEST_MODE = true;
        net._goIntroCvs = new GameObject("CvsIntro");
        net._goIntroCvs.transform.SetParent(net.transform, false);
        net._goIntroCvs.SetActive(false);
        net._goNetworkingCvs = new GameObject("CvsNetworking");
        net._goNetworkingCvs.transform.SetParent(net.transform, false);
        net._goNetworkingCvs.SetActive(false);
        EngineLoop.FillBlankFields(net);

        GameObject canvasGo = new GameObject("CvsMapTool");
        canvasGo.AddComponent<RectTransform>();
        canvasGo.AddComponent<Canvas>();
        Transform root = canvasGo.transform;
        MNMapTool tool = canvasGo.AddComponent<MNMapTool>();

        CvsBattleMapTool my = BuildDeckTool(root, "CvsBattleMapTool", eTeamType.My);
        CvsBattleMapTool enemy = BuildDeckTool(root, "CvsEnemyMapTool", eTeamType.Enemy);
        my._cvsEnemyMapTool = enemy.gameObject;
        my._cvsBattle = enemy._cvsBattle = cvsBattle;

        MapToolTimeLine timeLine = NewPart<MapToolTimeLine>(root, "TimeLine");
        timeLine.gameObject.AddComponent<CanvasGroup>();
        timeLine._rtTimeLineMap = NewPart<RectTransform>(timeLine.transform, "TimeLineMap");
        timeLine._rtTimeLineMap.sizeDelta = new Vector2(1800f, 200f);
        EventTrigger trigger = timeLine._rtTimeLineMap.gameObject.AddComponent<EventTrigger>();
        trigger.triggers.Add(NewEntry(EventTriggerType.PointerDown, timeLine.PointerDown));
        trigger.triggers.Add(NewEntry(EventTriggerType.Drag, timeLine.PointMove));
        MapToolTimeInterval interval = NewPart<MapToolTimeInterval>(timeLine._rtTimeLineMap, "TimeInterval", false);
        interval.enemyCell = Resources.Load<GameObject>("MapTool/MapToolEnemyCell");
        timeLine._goTimeInterval = interval.gameObject;
        // A slot's buttons: its spawns' popup, clear, jump the clock to its start; and the index to copy it to.
        NewButton(interval.transform, "Btn", interval.OnClickBtn);
        NewButton(interval.transform, "BtnRemove", interval.OnClickRemove);
        NewButton(interval.transform, "BtnTimeMove", interval.OnClickTimeMove);
        NewInput(interval.transform, "InputCopy", interval.CopyData);

        MapToolWaveInfo wave = NewPart<MapToolWaveInfo>(root, "WaveInfo");
        wave._goCellClone = Resources.Load<GameObject>("MapTool/MapToolWaveCell");
        NewButton(wave.transform, "BtnCreateCell", wave.OnClickCreateCell);
        wave.enemyInfoCellClone = Resources.Load<GameObject>("MapTool/MapToolEnemyInfoCell");
        MapToolEnemyInfo enemyInfo = NewPart<MapToolEnemyInfo>(root, "EnemyInfo");
        enemyInfo._goCellClone = wave.enemyInfoCellClone;
        MapToolEliteMode elite = NewPart<MapToolEliteMode>(root, "EliteMode", false);
        CvsMapToolObject objects = NewPart<CvsMapToolObject>(root, "CvsMapToolObject");

        tool._timeLine = timeLine.gameObject;
        tool._bottomBar = new GameObject[] { NewPart<RectTransform>(root, "BottomBar").gameObject };
        tool._cvsWavaeUi = wave.gameObject;
        tool._cvsElteUi = elite.gameObject;
        // The editor's bar: the stage to load (index 0 is refused), the save, test and record
        // buttons, the panels, and the copies of stage files to other indices.
        NewInput(root, "InputStageIdx", tool.IputStageIdx);
        UnityEventTools.AddBoolPersistentListener(NewButton(root, "BtnSave", null).onClick, tool.SaveData, true);
        NewButton(root, "BtnTotalJsonSave", tool.TotalJsonSave);
        NewButton(root, "BtnEditMode", tool.OnClickEditMode);
        NewButton(root, "BtnRecodingStart", tool.OnClickRecodingStart);
        UnityEventTools.AddIntPersistentListener(NewButton(root, "BtnShow", null).onClick, tool.OnClickShow, -1);
        NewButton(root, "BtnWaveUI", tool.OnClickWaveUI);
        NewButton(root, "BtnEliteUI", tool.OnClickEliteUI);
        NewButton(root, "BtnObjectUI", tool.OnClickObjectUI);
        NewInput(root, "InputStageCopyIdx", tool.IputStageCopyIdx);
        NewInput(root, "InputStagePasteIdx", tool.IputStagePasteIdx);
        NewButton(root, "BtnCopyPaste", tool.OnClickCopyPaste);
        NewInput(root, "InputStartIdx", tool.InputStartIdx);
        NewInput(root, "InputEndIdx", tool.InputEndIdx);
        NewInput(root, "InputPlusIdx", tool.InputPlusIdx);
        NewButton(root, "BtnPlusCopy", tool.OnClickPlusCopy);
        NewButton(my.transform, "BtnStart", my.OnClickStart);
        foreach (Component c in new Component[] { tool, timeLine, interval, wave, enemyInfo, elite, objects })
            EngineLoop.FillBlankFields(c);
        UnityEventTools.AddPersistentListener(tool._inputModeIdx.onEndEdit, tool.ValueChangeModeIdx);
        UnityEventTools.AddPersistentListener(tool.inputMercuryHp.onEndEdit, tool.ValueChangeMercuryHp);
        UnityEventTools.AddPersistentListener(my._inputMapIdx.onEndEdit, my.ChangeMapIdx);
        UnityEventTools.AddPersistentListener(my._inputMapSize.onEndEdit, my.ChangeMapSize);
        UnityEventTools.AddPersistentListener(wave._inputTime.onEndEdit, wave.OnValueWaveTimeChange);
        UnityEventTools.AddPersistentListener(wave._inputHp.onEndEdit, wave.OnValueWaveHpChange);
        wave._popupWaveInfo.SetActive(false);
        enemyInfo._goPopup.SetActive(false);
        objects._goFieldUI.SetActive(false);
    }

    // A deck tool of the map tool: the card list, the deck slots (at most six cards, the general
    // first) and a level cell for each slot, with its level list of six empty slots at level 1.
    static CvsBattleMapTool BuildDeckTool(Transform parent, string name, eTeamType team)
    {
        CvsBattleMapTool deckTool = NewPart<CvsBattleMapTool>(parent, name);
        deckTool.teamType = team;
        deckTool._cardCell = Resources.Load<GameObject>("MapTool/MapToolCardCell");
        for (int i = 0; i < 6; i++)
        {
            MapToolCarLvCell cell = NewPart<MapToolCarLvCell>(deckTool.transform, "LvCell" + i);
            EngineLoop.FillBlankFields(cell);
            deckTool._lvCellList.Add(cell);
            deckTool._lvCellDataList.Add(new MapToolCarLvCellData { lv = 1 });
        }
        EngineLoop.FillBlankFields(deckTool);
        return deckTool;
    }

    /// <summary>
    /// The map tool's start, behind the package check as every start is: the Intro scene's
    /// MNNetwork, which signs in, makes way for the map tool scene's own one.
    /// </summary>
    public static void OpenMapTool()
    {
        if (MNNetwork.instance != null) MNNetwork.instance.DestroyMe();
        SceneManager.LoadScene(MapTool);
    }

    static T NewPart<T>(Transform parent, string name, bool active = true) where T : Component
    {
        GameObject go = new GameObject(name);
        go.AddComponent<RectTransform>();
        go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    // A button of the scene with the inspector's entry for its click (none when call is null).
    static Button NewButton(Transform parent, string name, UnityAction call)
    {
        Button button = NewPart<Button>(parent, name);
        if (call != null) UnityEventTools.AddPersistentListener(button.onClick, call);
        return button;
    }

    // An input field whose end of editing calls endEdit with the text.
    static void NewInput(Transform parent, string name, UnityAction<string> endEdit)
    {
        UnityEventTools.AddPersistentListener(NewPart<InputField>(parent, name).onEndEdit, endEdit);
    }

    static EventTrigger.Entry NewEntry(EventTriggerType id, UnityAction<BaseEventData> call)
    {
        EventTrigger.Entry entry = new EventTrigger.Entry { eventID = id };
        UnityEventTools.AddPersistentListener(entry.callback, call);
        return entry;
    }

    static void BuildEventSystem()
    {
        GameObject go = new GameObject("EventSystem");
        UISetDragHold drag = go.AddComponent<UISetDragHold>();
        drag.eventSystem = go.AddComponent<UnityEngine.EventSystems.EventSystem>();
        EngineLoop.FillBlankFields(drag);
    }

    static GameObject[] LoadPrefabs(string[] names, string folder = "Managers/")
    {
        GameObject[] list = new GameObject[names.Length];
        for (int i = 0; i < names.Length; i++)
            list[i] = Resources.Load<GameObject>(folder + names[i]);
        return list;
    }

    static Image NewImage(Transform parent, string name, bool active)
    {
        GameObject go = new GameObject(name);
        go.AddComponent<RectTransform>();
        go.transform.SetParent(parent, false);
        Image image = go.AddComponent<Image>();
        go.SetActive(active);
        return image;
    }
}
