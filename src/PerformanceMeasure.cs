using System.Collections.Generic;
using System.Diagnostics;

/// <summary>
/// Loading-time measurement for the loading funnel events. Two stopwatches: 0 for the normal
/// loading steps and 1 for specs read from local data. Both start when the measurement is first
/// used. Step times that could not be sent yet are recorded per stopwatch, in step order.
/// </summary>
public class PerformanceMeasure
{
    private const int STOPWATCH_COUNT = 2;

    private static PerformanceMeasure _instance;

    public static PerformanceMeasure instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new PerformanceMeasure();
            }

            return _instance;
        }
    }

    public bool hasMeasuredLocalData = false;

    private Stopwatch[] _stopwatches = new Stopwatch[STOPWATCH_COUNT];
    private Dictionary<string, double>[] _records = new Dictionary<string, double>[STOPWATCH_COUNT];

    private PerformanceMeasure()
    {
        for (int i = 0; i < STOPWATCH_COUNT; i++)
        {
            _stopwatches[i] = Stopwatch.StartNew();
            _records[i] = new Dictionary<string, double>();
        }
    }

    public double GetElapsedSec(int stopwatchIndex)
    {
        return _stopwatches[stopwatchIndex].Elapsed.TotalSeconds;
    }

    public void Restart(int stopwatchIndex)
    {
        _stopwatches[stopwatchIndex].Restart();
    }

    /// <summary>
    /// Keeps the step's time for a later send and starts timing the next step.
    /// </summary>
    public void RecordAndRestart(int stopwatchIndex, string stepName)
    {
        _records[stopwatchIndex][stepName] = GetElapsedSec(stopwatchIndex);
        Restart(stopwatchIndex);
    }

    public int GetRecordCount(int stopwatchIndex)
    {
        return _records[stopwatchIndex].Count;
    }

    public Dictionary<string, double> GetRecord(int stopwatchIndex)
    {
        return _records[stopwatchIndex];
    }

    public void ClearRecord(int stopwatchIndex)
    {
        _records[stopwatchIndex].Clear();
    }

    /// <summary>
    /// Ends the measurement; a later use starts a new one.
    /// </summary>
    public void Destroy()
    {
        for (int i = 0; i < STOPWATCH_COUNT; i++)
        {
            _stopwatches[i].Stop();
        }

        if (_instance == this)
        {
            _instance = null;
        }
    }
}
