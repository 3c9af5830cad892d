// The host: plays Unity's part for the game and no more. It points the game at the server given
// by a setting, registers the scene table, loads the first scene and plays frames until the game
// waits on nothing or a time limit in game seconds has passed; Debug.Log prints to stdout.
//
//   Host [server-url] [--seconds N] [--maptool]
//   server-url: argument, else env GAME_SERVER_URL, else the server stand-in's default
//   http://127.0.0.1:8085/api.php (written to NetworkEntityData.DevServerURL)
//   --maptool: the map tool (the game's stage editor, GameScenes.MapTool), opened behind the
//   package check as every start is
using System;
using System.Globalization;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    // The game server stand-in's address when it runs on its own (stubs/GameServer, port 8085).
    public const string DefaultServerUrl = "http://127.0.0.1:8085/api.php";

    public static int Main(string[] args)
    {
        string url = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
        float seconds = 60f;
        bool mapTool = false;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--seconds" && i + 1 < args.Length)
                seconds = float.Parse(args[++i], CultureInfo.InvariantCulture);
            else if (args[i] == "--maptool")
                mapTool = true;
            else
                url = args[i];
        }
        // Never the code's own hosts: without a setting, the server stand-in's default address.
        if (string.IsNullOrEmpty(url))
            url = DefaultServerUrl;
        NetworkEntityData.DevServerURL = url;
        Console.WriteLine("host: server " + NetworkEntityData.DevServerURL + ", time limit " + seconds + " s");

        GameScenes.Register();
        SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine("host: scene " + scene.name + " loaded");
        SceneManager.LoadScene(GameScenes.CheckLogo);
        int frames = Run(seconds);
        if (mapTool) frames += RunMapTool(seconds);
        Console.WriteLine("host: stopped after " + frames + " frames, " + Time.time.ToString("0.0", CultureInfo.InvariantCulture)
            + " s, scene " + SceneManager.GetActiveScene().name + (EngineLoop.IsIdle ? ", waiting on nothing" : ", time limit"));
        return 0;
    }

    /// <summary>
    /// Plays frames until the game waits on nothing (after at least one frame) or the time limit
    /// in game seconds, printing what is on screen whenever it changes; the consent popup, when it
    /// asks, is answered as a player would (Agree). Returns the number of frames played.
    /// </summary>
    public static int Run(float seconds)
    {
        int frames = 0;
        float end = Time.time + seconds;
        string screen = null;
        while (Time.time < end)
        {
            EngineLoop.Step();
            frames++;
            string now = DescribeScreen();
            if (now != screen) Console.WriteLine("host: on screen: " + now);
            screen = now;
            AgreeToConsent();
            // The consent popup waits on the player, who answers it.
            if (EngineLoop.IsIdle && s_ConsentOpenSince < 0f) break;
        }
        return frames;
    }

    /// <summary>
    /// The map tool's start: behind the package check, the map tool scene in place of the
    /// sign-in. Where the check refused (as on this machine), the map tool stays shut.
    /// </summary>
    static int RunMapTool(float seconds)
    {
        if (PopupServerAlert.eAlertType == eServerAlertType.INVALIDPACKAGE)
        {
            Console.WriteLine("host: the package check refused: the map tool opens only behind it");
            return 0;
        }
        GameScenes.OpenMapTool();
        return Run(seconds);
    }

    /// <summary>
    /// The logo while it shows (the alpha of its images, to a tenth) and the canvases MNUI has
    /// open, top last, each with the texts it shows.
    /// </summary>
    public static string DescribeScreen()
    {
        StringBuilder sb = new StringBuilder();
        UILogo logo = Object.FindObjectOfType<UILogo>();
        if (logo != null)
        {
            sb.Append("Logo");
            foreach (Image image in new[] { logo.imageDorteriaLogo, logo.imageTitleEng })
                if (image != null && image.gameObject.activeInHierarchy)
                    sb.Append(" [" + image.name + " " + image.color.a.ToString("0.0", CultureInfo.InvariantCulture) + "]");
        }
        if (MNUI.instance == null) return sb.Length == 0 ? "(no UI)" : sb.ToString();
        foreach (CanvasR canvas in MNUI.instance._layerList)
        {
            if (canvas == null || !canvas.gameObject.activeInHierarchy) continue;
            if (sb.Length > 0) sb.Append("; ");
            sb.Append(canvas._eCanvasType);
            foreach (Text text in canvas.GetComponentsInChildren<Text>())
                if (!string.IsNullOrEmpty(text.text)) sb.Append(" [" + text.text.Replace("\n", " ") + "]");
        }
        return sb.Length == 0 ? "(no canvas)" : sb.ToString();
    }

    // Game seconds the player takes to read the consent popup before pressing Agree.
    public const float ConsentReadSeconds = 2f;
    static float s_ConsentOpenSince = -1f;

    /// <summary>
    /// The player's answer to the consent step: once the consent popup has been open for
    /// ConsentReadSeconds, presses its Agree button. Returns whether it did.
    /// </summary>
    public static bool AgreeToConsent()
    {
        Dorteria.GDPR.PopupDorteriaGDPR gdpr = Dorteria.GDPR.PopupDorteriaGDPR.Instance;
        Transform agree = gdpr == null ? null : gdpr.transform.Find("Popup/BtnAgree");
        if (agree == null || !agree.gameObject.activeInHierarchy)
        {
            s_ConsentOpenSince = -1f;
            return false;
        }
        if (s_ConsentOpenSince < 0f)
        {
            s_ConsentOpenSince = Time.unscaledTime;
            Console.WriteLine("host: the consent popup is open");
        }
        if (Time.unscaledTime - s_ConsentOpenSince < ConsentReadSeconds) return false;
        Console.WriteLine("host: the player presses Agree");
        s_ConsentOpenSince = -1f;
        agree.GetComponent<Button>().onClick.Invoke();
        return true;
    }
}
