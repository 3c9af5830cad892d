// The scene table: for each scene name the game loads (CheckLogo, Intro, NewLobby, Stage), the
// root objects that scene holds, with the inspector values the code reads. The objects are put
// together here as a scene's are (all exist before the first Awake); their other serialized
// engine-type fields get blank children (EngineLoop.FillBlankFields), as a prefab's do. The
// manager prefab lists of ManagerLoad and Manger are the prefabs under src/Resources/Managers.
// Used by the host's Main and by the tests.
using UnityEngine;
using UnityEngine.UI;

public static class GameScenes
{
    public const string CheckLogo = "CheckLogo";
    public const string Intro = "Intro";
    public const string NewLobby = "NewLobby";
    public const string Stage = "Stage";

    // ManagerLoad's list: the managers the others read from their own Awake (Manger applies the
    // saved sound options through MGSound), so ManagerLoad comes first in the scene.
    static readonly string[] ManagerLoadPrefabs = { "MGSound", "MNTimeControl", "MNUserData", "MNSpecData", "MNFirebase", "MNFacebook", "MNColor", "LocalizedLocal", "MNRes" };
    // Manger's list: the scene and UI managers (MNUI parents its canvases to Manger.cvsGroupTs).
    static readonly string[] MangerPrefabs = { "MNScene", "MNUI", "MNTutorial", "TutorialManager", "ToolTipManager" };

    /// <summary>Registers the four scenes in build order (CheckLogo is index 0).</summary>
    public static void Register()
    {
        EngineLoop.RegisterScene(CheckLogo, BuildCheckLogo);
        EngineLoop.RegisterScene(Intro, BuildIntro);
        EngineLoop.RegisterScene(NewLobby, BuildNewLobby);
        EngineLoop.RegisterScene(Stage, BuildStage);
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

        GameObject groupGo = new GameObject("UIGroup");
        groupGo.AddComponent<RectTransform>();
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
