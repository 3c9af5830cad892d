using System.Collections.Generic;
using UnityEngine;
using Firebase;
using Firebase.Analytics;

/// <summary>
/// Firebase Analytics side of the app events. MNAppEvent sends each event to Facebook and to
/// this class under the same method names; events sent before Firebase is ready are dropped.
/// </summary>
public class MNFirebase : MonoBehaviour
{
    public static MNFirebase instance;

    /// <summary>
    /// True once Firebase has checked its dependencies and can log.
    /// </summary>
    public static bool ready = false;

    private void Awake()
    {
        if (instance)
        {
            DestroyImmediate(gameObject);
        }
        else
        {
            instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
    }

    public void Init()
    {
        FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task =>
        {
            if (task.Result == DependencyStatus.Available)
            {
                ready = true;
            }
            else
            {
                Debug.LogError("Could not resolve all Firebase dependencies: " + task.Result);
            }
        });
    }

    public void LogEvent(string eventName, Dictionary<string, object> parameters)
    {
        if (!ready)
            return;

        List<Parameter> paramList = new List<Parameter>();
        foreach (KeyValuePair<string, object> pair in parameters)
        {
            paramList.Add(ToParameter(pair.Key, pair.Value));
        }

        FirebaseAnalytics.LogEvent(eventName, paramList.ToArray());
    }

    public void LogEvent(string eventName, string parameterName, object parameterValue)
    {
        if (!ready)
            return;

        FirebaseAnalytics.LogEvent(eventName, new Parameter[] { ToParameter(parameterName, parameterValue) });
    }

    /// <summary>
    /// Sends a tutorial funnel step to Firebase alone, under the funnel names MNAppEvent uses:
    /// existing users go to LAUNCH_FUNNEL, new users to INITIAL_LAUNCH_FUNNEL as well.
    /// </summary>
    public void FirstTimeUserExperiece_SendEvent(string value)
    {
        if (MNUserData.instance == null)
            return;

        string devStr = "";
        if (MNUserData.instance.staff == "Y")
            devStr = "_DEV";

        if (MNUserData.instance.exist == "N")
        {
            LogEvent("INITIAL_LAUNCH_FUNNEL" + devStr, "STEP", value);
        }
        LogEvent("LAUNCH_FUNNEL" + devStr, "STEP", value);
    }

    // Whole numbers go as long, other numbers as double, anything else as text.
    private Parameter ToParameter(string name, object value)
    {
        if (value is int || value is long || value is short || value is byte)
            return new Parameter(name, System.Convert.ToInt64(value));
        if (value is float || value is double)
            return new Parameter(name, System.Convert.ToDouble(value));

        return new Parameter(name, value == null ? string.Empty : value.ToString());
    }
}
