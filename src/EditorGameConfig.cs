using UnityEngine;

/// <summary>
/// Editor and map-tool settings for a battle test. Set in the inspector of the object in the
/// scene; with no such object, Instance is null and the battle uses its normal values.
/// </summary>
public class EditorGameConfig : MonoBehaviour
{
    public static EditorGameConfig Instance;

    /// <summary>
    /// Cards in hand at the start of a battle; 0 keeps the normal count.
    /// </summary>
    public int _cardDrawCnt = 0;

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }
}
