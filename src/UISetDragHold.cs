/*
 * Converts a drag threshold in centimetres to pixels using screen DPI and applies it to the
 * EventSystem. Awake stores the last awakened copy in a static field.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UISetDragHold : MonoBehaviour
{
    private const float inchToCm = 2.54f;
    [SerializeField]
    public EventSystem eventSystem;

    [SerializeField]
    private float dragThresholdCM = 0.5f;

    public static UISetDragHold instance;

    void Awake()
    {
        instance = this;
        SetDragThreshold(dragThresholdCM);
    }

    public void SetDragThreshold(float dragCM)
    {
        if (eventSystem != null)
        {
            // For example, 0.5 cm at 320 dpi gives 0.5 * 320 / 2.54 ≈ 62.99, which the cast
            // truncates to 62. Unity reports dpi as 0 when it is unknown, which makes the
            // threshold 0.
            eventSystem.pixelDragThreshold = (int)(dragCM * Screen.dpi / inchToCm);
        }
    }
}
