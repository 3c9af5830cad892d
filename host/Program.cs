// The host: plays Unity's part for the game and no more. It points the game at the server given
// by a setting, registers the scene table, loads the first scene and plays frames until the game
// waits on nothing or a time limit in game seconds has passed; Debug.Log prints to stdout.
//
//   Host [server-url] [--seconds N]
//   server-url: argument, else env GAME_SERVER_URL (written to NetworkEntityData.DevServerURL)
using System;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    public static int Main(string[] args)
    {
        string url = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
        float seconds = 60f;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--seconds" && i + 1 < args.Length)
                seconds = float.Parse(args[++i], CultureInfo.InvariantCulture);
            else
                url = args[i];
        }
        if (!string.IsNullOrEmpty(url))
            NetworkEntityData.DevServerURL = url;
        Console.WriteLine("host: server " + NetworkEntityData.DevServerURL + ", time limit " + seconds + " s");

        GameScenes.Register();
        SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine("host: scene " + scene.name + " loaded");
        SceneManager.LoadScene(GameScenes.CheckLogo);
        int frames = Run(seconds);
        Console.WriteLine("host: stopped after " + frames + " frames, " + Time.time.ToString("0.0", CultureInfo.InvariantCulture)
            + " s, scene " + SceneManager.GetActiveScene().name + (EngineLoop.IsIdle ? ", waiting on nothing" : ", time limit"));
        Console.WriteLine("host: on screen: " + DescribeScreen());
        return 0;
    }

    /// <summary>
    /// Plays frames until the game waits on nothing (after at least one frame) or the time limit
    /// in game seconds; the consent popup, when it asks, is answered as a player would (Agree).
    /// Returns the number of frames played.
    /// </summary>
    public static int Run(float seconds)
    {
        int frames = 0;
        float end = Time.time + seconds;
        while (Time.time < end)
        {
            EngineLoop.Step();
            frames++;
            AgreeToConsent();
            // The consent popup waits on the player, who answers it.
            if (EngineLoop.IsIdle && s_ConsentOpenSince < 0f) break;
        }
        return frames;
    }

    /// <summary>The canvases MNUI has open, top last, each with the texts it shows.</summary>
    public static string DescribeScreen()
    {
        if (MNUI.instance == null) return "(no UI)";
        StringBuilder sb = new StringBuilder();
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
