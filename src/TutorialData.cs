/*
 * Holds the settings for one tutorial step: highlight mask, description text and placement,
 * pointing arrow, time scale, target objects, wait time and an end callback. Only index and
 * sequence are required by the constructor; every other setting it takes is an optional parameter,
 * so callers name only what differs from the defaults.
 */
using UnityEngine;

public class TutorialData
{
    public int index;
    public int sequence;
    public bool descContinue;
    public Vector2 maskPos;
    public MaskType maskType;
    public Vector2 maskSize;
    public Vector2 maskAdjustVec;
    public float timeScale;
    public GameObject targetObj;
    public TutorialTargetType tutorialTargetType;
    public bool isForceGoNext;
    public string desc;
    public TutorialDescPlace descPlace;
    public ArrowDirection arrowDirection;
    public ArrowOrientation arrowOrientation;
    public Vector2 arrowPos;
    public GameObject arrowTargetObj;
    public Vector2 arrowAdjustVec;
    public Vector2 arrowRelativeMoveVec;
    public float waitTick;
    /// <summary>
    /// Stays null unless a callback is passed to the constructor.
    /// </summary>
    public System.Action onTutoEndCB;
    public bool touchAllArea;

    /// <summary>
    /// Omitted Vector2 arguments are (0,0), timeScale is 1, desc is empty, descPlace is BOTTOM and
    /// arrowDirection is None. The callback parameter onTutorialEndCB is stored in onTutoEndCB.
    /// </summary>
    public TutorialData(int index, int sequence, Vector2 maskPos = default(Vector2), MaskType maskType = MaskType.Rect, Vector2 maskSize = default(Vector2), Vector2 maskAdjustVec = default, float timeScale = 1.0f, GameObject targetObj = null, TutorialTargetType tutorialTargetType = TutorialTargetType.UI, bool isForceGoNext = false, string desc = "", TutorialDescPlace descPlace = TutorialDescPlace.BOTTOM, ArrowDirection arrowDirection = ArrowDirection.None, Vector2 arrowPos = default(Vector2), GameObject arrowTargetObj = null, Vector2 arrowAdjustVec = default, Vector2 arrowRelativeMoveVec = default, float waitTick = 0, bool descContinue = false, bool touchAllArea = false, System.Action onTutorialEndCB = null)
    {
        this.index = index;
        this.sequence = sequence;
        this.maskPos = maskPos;
        this.maskType = maskType;
        this.maskAdjustVec = maskAdjustVec;
        this.isForceGoNext = isForceGoNext;
        this.desc = desc;
        this.descPlace = descPlace;
        this.descPlace = descPlace;
        this.arrowDirection = arrowDirection;
        this.arrowPos = arrowPos;
        this.arrowAdjustVec = arrowAdjustVec;
        this.arrowRelativeMoveVec = arrowRelativeMoveVec;
        this.waitTick = waitTick;
        this.descContinue = descContinue;
        this.touchAllArea = touchAllArea;
        this.onTutoEndCB = onTutorialEndCB;

        // A zero maskSize, which is also the parameter's default, stands for no size given, so the
        // mask falls back to 200 by 200. For example, omitting maskSize yields (200,200), while
        // (50,0) is kept because it does not equal Vector2.zero.
        if (maskSize == Vector2.zero)
        {
            this.maskSize = new Vector2(200.0f, 200.0f);
        }
        else
        {
            this.maskSize = maskSize;
        }

        this.timeScale = timeScale;
        this.targetObj = targetObj;
        this.arrowTargetObj = arrowTargetObj;
        this.tutorialTargetType = tutorialTargetType;
    }
}
