/*
 * Keeps one persistent tutorial manager that holds a table of tutorial steps and opens, checks and
 * ends tutorial runs on a CvsTutorial canvas. Every step is a TutorialData entry built in the
 * constructor and found later by its index and sequence fields; the Set methods change those
 * shared entries in place at run time, and GetTutorialData hands them out. StartTutorial and
 * StartTutorialFromSequence activate the canvas through MNUI. StartTutorialFromSequence also
 * writes the static CvsTutorial position that CheckTutorialCondition compares against. EndTurorial
 * resets the sequence and closes the canvas. Update counts unscaled play time while a timer flag
 * set by StartTutorial is on.
 */
using UnityEngine;
using UnityEngine.UI;

public class MNTutorial : MonoBehaviour
{
    // 튜토리얼 마스크 이미지의 default 사이즈
    public const float WIDTH_LEVELBALL = 140f;
    /// <summary>
    /// Paired with WIDTH_LEVELBALL, this gives a 140 by 140 mask size.
    /// </summary>
    public const float HEIGHT_LEVELBALL = 140f;
    /// <summary>
    /// Together with HEIGHT_CARD, this gives a 120 by 200 card mask.
    /// </summary>
    public const float WIDTH_CARD = 120f;
    public const float HEIGHT_CARD = 200f;

    // 튜토리얼 화살표의 위치 조정 상수
    public static Vector2 ARROW_ADJUST_VEC_FROM_TOP = new Vector2(40f, 0f); // 튜토리얼 타겟 UI의 윗부분에 화살표가 가리키는 경우
    public static Vector2 POS_ZERO = new Vector2(0f, 0f); // 튜토리얼 타겟 UI의 원점(anchor、pivot이 0.5、0.5인 경우에 항상 중앙이며、그렇지 않은 경우에는 해당 anchor/pivot 복합 코드에서의 렌더 기준 위치)
    public static Vector2 ARROW_SMALL_MOVE_FROM_TOP = new Vector2(0f, -20f); // 튜토리얼 타겟 UI의 윗부분에 화살표가 가리키는 경우 살짝 이동

    // 튜토리얼 마스크, 설명과 화살표의 퍼블리싱상 사용하는 사이즈, 메모장에서 관리하기에 편하도록 주로 사용되는 것을 상수화 해서 사용(가독성 증가)
    public static Vector2 SQUARE_100 = new Vector2(100f, 100f);
    /// <summary>
    /// These preset sizes are public statics that callers pass as mask sizes. Among the entries
    /// built here, only SQUARE_150_170 is used, in steps 3-0 and 3-1.
    /// </summary>
    public static Vector2 SQUARE_150 = new Vector2(150f, 150f);
    public static Vector2 SQUARE_200 = new Vector2(200f, 200f);
    public static Vector2 SQUARE_150_170 = new Vector2(150f, 170f);
    public static Vector2 SQUARE_240_80 = new Vector2(240f, 80f);
    public static Vector2 SQUARE_220_100 = new Vector2(220f, 100f);

    /// <summary>
    /// Button and card sizes in the same unit as the mask sizes. Any of them can go into
    /// SetTargetObj or SetMaskSizeAndAdjustVec as a non-zero maskSize.
    /// </summary>
    public static Vector2 SIZE_SMALL_BUTTON = new Vector2(140f, 55f);      // 기본 Small 버튼
    public static Vector2 SIZE_MIDDLE_BUTTON = new Vector2(265f, 90f);     // 기본 Middle 버튼
    public static Vector2 SIZE_LARGE_BUTTON = new Vector2(265f, 120f);     // 기본 Large 버튼
    public static Vector2 SIZE_CARD_WITH_GAUGE = new Vector2(140f, 190f);  // 슬롯머신, 룰렛 카드 gauge 튜토리얼 조건으로 사용
    public static Vector2 SIZE_CARD_WITH_BTN_GROUP = new Vector2(140f, 240f);  // 슬롯머신, 룰렛 카드 gauge+pick up 튜토리얼 조건으로 사용

    #region temp

    /// <summary>
    /// Holds the seconds added by Update while timerOn is true. StartTutorial sets it back to 0.
    /// </summary>
    public float playTime;
    /// <summary>
    /// StartTutorial sets this to true. Nothing in this class sets it back to false.
    /// </summary>
    public bool timerOn;

    #endregion

    /// <summary>
    /// Awake assigns this. The Set and Get methods read the step table through it rather than
    /// through this, so they change the table of the surviving object.
    /// </summary>
    public static MNTutorial instance;

    /// <summary>
    /// Builds the step table when the component object is constructed, so the table exists before
    /// Awake runs. Two entries carry a callback that sends an event string through
    /// MNFirebase.instance.FirstTimeUserExperiece_SendEvent.
    /// </summary>
    public MNTutorial()
    {
        // _tutorialDataList 초기 셋팅(데이터 이관)
        _tutorialDataList = new System.Collections.Generic.List<TutorialData>()
        {
            new TutorialData(0, 0, new Vector2(190f, -76f), MaskType.Rect, new Vector2(455f, 177f), Vector2.zero, 0f, null, TutorialTargetType.UI, false, string.Empty, TutorialDescPlace.NONE, ArrowDirection.Down, Vector2.zero, null, Vector2.zero, Vector2.zero, 0f, false, true, null),
            new TutorialData(0, 1, Vector2.zero, MaskType.Circle, Vector2.zero, Vector2.zero, 0f, null, TutorialTargetType.UI, false, string.Empty, TutorialDescPlace.NONE, ArrowDirection.Down, Vector2.zero, null, Vector2.zero, Vector2.zero, 0f, false, false, null),
            new TutorialData(0, 2, Vector2.zero, MaskType.Auto, Vector2.zero, Vector2.zero, 0f, null, TutorialTargetType.UI, true, string.Empty, TutorialDescPlace.NONE, ArrowDirection.Down, Vector2.zero, null, Vector2.zero, Vector2.zero, 0f, false, false, null),
            new TutorialData(0, 3, Vector2.zero, MaskType.Auto, Vector2.zero, Vector2.zero, 0f, null, TutorialTargetType.UI, true, string.Empty, TutorialDescPlace.NONE, ArrowDirection.Down, Vector2.zero, null, Vector2.zero, Vector2.zero, 0f, false, false, null),
            new TutorialData(0, 4, Vector2.zero, MaskType.Auto, Vector2.zero, Vector2.zero, 0f, null, TutorialTargetType.UI, true, string.Empty, TutorialDescPlace.NONE, ArrowDirection.Down, Vector2.zero, null, Vector2.zero, Vector2.zero, 0f, false, false, null),
            new TutorialData(0, 5, Vector2.zero, MaskType.Circle, Vector2.zero, Vector2.zero, 0f, null, TutorialTargetType.UI, false, string.Empty, TutorialDescPlace.NONE, ArrowDirection.Down, Vector2.zero, null, Vector2.zero, Vector2.zero, 0f, false, false, null),

            new TutorialData(1, 0, Vector2.zero, MaskType.Auto, Vector2.zero, Vector2.zero, 1f, null, TutorialTargetType.UI, true, string.Empty, TutorialDescPlace.NONE, ArrowDirection.Down, Vector2.zero, null, Vector2.zero, Vector2.zero, 0f, false, false, null),
            new TutorialData(1, 1, Vector2.zero, MaskType.Auto, new Vector2(250f, 130f), Vector2.zero, 1f, null, TutorialTargetType.UI, true, string.Empty, TutorialDescPlace.CENTER, ArrowDirection.Down, Vector2.zero, null, Vector2.zero, Vector2.zero, 0f, false, false,
                () => { MNFirebase.instance.FirstTimeUserExperiece_SendEvent("03-2. Tutorial: 2-1 Finished"); }),

            new TutorialData(2, 0, Vector2.zero, MaskType.Circle, Vector2.zero, Vector2.zero, 0f, null, TutorialTargetType.UI, false, string.Empty, TutorialDescPlace.NONE, ArrowDirection.Down, Vector2.zero, null, Vector2.zero, Vector2.zero, 0f, false, false, null),
            new TutorialData(2, 1, Vector2.zero, MaskType.Rect, Vector2.zero, Vector2.zero, 1f, null, TutorialTargetType.UI, true, string.Empty, TutorialDescPlace.CENTER, ArrowDirection.Down, Vector2.zero, null, Vector2.zero, Vector2.zero, 0f, false, false, null),
            new TutorialData(2, 2, Vector2.zero, MaskType.Circle, new Vector2(150f, 150f), new Vector2(5f, 0f), 0f, null, TutorialTargetType.UI, false, string.Empty, TutorialDescPlace.NONE, ArrowDirection.Down, Vector2.zero, null, Vector2.zero, Vector2.zero, 0f, false, true, null),
            new TutorialData(2, 3, Vector2.zero, MaskType.Circle, new Vector2(150f, 150f), new Vector2(5f, 0f), 0f, null, TutorialTargetType.UI, true, string.Empty, TutorialDescPlace.NONE, ArrowDirection.Down, Vector2.zero, null, Vector2.zero, Vector2.zero, 0f, false, false, null),
            new TutorialData(2, 4, Vector2.zero, MaskType.Rect, Vector2.zero, Vector2.zero, 1f, null, TutorialTargetType.UI, true, string.Empty, TutorialDescPlace.CENTER, ArrowDirection.Down, Vector2.zero, null, Vector2.zero, Vector2.zero, 0f, false, false, null),
            new TutorialData(2, 5, Vector2.zero, MaskType.Circle, new Vector2(150f, 150f), Vector2.zero, 0f, null, TutorialTargetType.UI, false, string.Empty, TutorialDescPlace.NONE, ArrowDirection.Down, Vector2.zero, null, Vector2.zero, Vector2.zero, 0f, true, false, null),
            new TutorialData(2, 6, Vector2.zero, MaskType.Rect, new Vector2(114f, 320f), new Vector2(0f, 90f), 0f, null, TutorialTargetType.UI, true, string.Empty, TutorialDescPlace.NONE, ArrowDirection.Down, Vector2.zero, null, Vector2.zero, Vector2.zero, 0f, false, false, null),
            new TutorialData(2, 7, Vector2.zero, MaskType.Rect, new Vector2(228f, 140f), new Vector2(-57f, 0f), 0f, null, TutorialTargetType.UI, true, string.Empty, TutorialDescPlace.NONE, ArrowDirection.Down, Vector2.zero, null, Vector2.zero, Vector2.zero, 0f, false, false, null),
            new TutorialData(2, 8, Vector2.zero, MaskType.Auto, new Vector2(114f, 140f), Vector2.zero, 0f, null, TutorialTargetType.UI, false, string.Empty, TutorialDescPlace.NONE, ArrowDirection.Down, Vector2.zero, null, Vector2.zero, Vector2.zero, 0f, true, false, null),
            new TutorialData(2, 9, Vector2.zero, MaskType.Circle, Vector2.zero, Vector2.zero, 0f, null, TutorialTargetType.UI, false, string.Empty, TutorialDescPlace.NONE, ArrowDirection.Down, Vector2.zero, null, Vector2.zero, Vector2.zero, 0f, false, false, null),

            new TutorialData(3, 0, Vector2.zero, MaskType.Rect, MNTutorial.SQUARE_150_170, new Vector2(0f, 10f), 1f, null, TutorialTargetType.UI, false, string.Empty, TutorialDescPlace.NONE, ArrowDirection.Down, Vector2.zero, null, Vector2.zero, Vector2.zero, 0f, false, true, null), // 카드 gauge,%,title 영역만 강조
            new TutorialData(3, 1, Vector2.zero, MaskType.Auto, MNTutorial.SQUARE_150_170, new Vector2(0f, 10f), 1f, null, TutorialTargetType.UI, true, string.Empty, TutorialDescPlace.NONE, ArrowDirection.Down, Vector2.zero, null, Vector2.zero, Vector2.zero, 0f, false, false, null), // 카드 gauge,%,title 영역만 강조
            new TutorialData(3, 2, Vector2.zero, MaskType.RoundRect, Vector2.zero, Vector2.zero, 1f, null, TutorialTargetType.UI, true, string.Empty, TutorialDescPlace.NONE, ArrowDirection.Down, Vector2.zero, null, Vector2.zero, Vector2.zero, 0f, false, false, null),
            new TutorialData(3, 3, Vector2.zero, MaskType.Auto, Vector2.zero, Vector2.zero, 1f, null, TutorialTargetType.UI, true, string.Empty, TutorialDescPlace.NONE, ArrowDirection.Down, Vector2.zero, null, Vector2.zero, Vector2.zero, 0f, false, false, null),
            new TutorialData(3, 4, Vector2.zero, MaskType.Auto, Vector2.zero, Vector2.zero, 1f, null, TutorialTargetType.UI, true, string.Empty, TutorialDescPlace.BOTTOM, ArrowDirection.Down, Vector2.zero, null, Vector2.zero, Vector2.zero, 0f, false, false, null),
            new TutorialData(3, 5, Vector2.zero, MaskType.Auto, Vector2.zero, Vector2.zero, 1f, null, TutorialTargetType.UI, true, string.Empty, TutorialDescPlace.NONE, ArrowDirection.Down, Vector2.zero, null, Vector2.zero, Vector2.zero, 0f, false, false, null),
            new TutorialData(3, 6, Vector2.zero, MaskType.Auto, Vector2.zero, Vector2.zero, 1f, null, TutorialTargetType.UI, true, string.Empty, TutorialDescPlace.NONE, ArrowDirection.Down, Vector2.zero, null, Vector2.zero, Vector2.zero, 0f, false, false, null),
            new TutorialData(3, 7, Vector2.zero, MaskType.Auto, Vector2.zero, Vector2.zero, 1f, null, TutorialTargetType.UI, true, string.Empty, TutorialDescPlace.NONE, ArrowDirection.Down, Vector2.zero, null, Vector2.zero, Vector2.zero, 0f, false, false, null),
            new TutorialData(3, 8, Vector2.zero, MaskType.Auto, Vector2.zero, Vector2.zero, 1f, null, TutorialTargetType.UI, true, string.Empty, TutorialDescPlace.NONE, ArrowDirection.Down, Vector2.zero, null, Vector2.zero, Vector2.zero, 0f, false, false, null),
            new TutorialData(3, 9, Vector2.zero, MaskType.Auto, Vector2.zero, Vector2.zero, 1f, null, TutorialTargetType.UI, true, string.Empty, TutorialDescPlace.NONE, ArrowDirection.Down, Vector2.zero, null, Vector2.zero, Vector2.zero, 0f, false, false,
                () => { MNFirebase.instance.FirstTimeUserExperiece_SendEvent("06-4. Tutorial: 5-2 Finished"); }),
            new TutorialData(3, 10, Vector2.zero, MaskType.Rect, Vector2.zero, Vector2.zero, 1f, null, TutorialTargetType.UI, true, string.Empty, TutorialDescPlace.CENTER, ArrowDirection.Down, Vector2.zero, null, Vector2.zero, Vector2.zero, 0f, false, false, null),

            new TutorialData(4, 0, Vector2.zero, MaskType.Circle, Vector2.zero, Vector2.zero, 1f, null, TutorialTargetType.UI, false, string.Empty, TutorialDescPlace.TOP, ArrowDirection.Down, Vector2.zero, null, Vector2.zero, Vector2.zero, 0f, false, true, null),
            new TutorialData(4, 1, Vector2.zero, MaskType.Auto, Vector2.zero, Vector2.zero, 1f, null, TutorialTargetType.UI, true, string.Empty, TutorialDescPlace.TOP, ArrowDirection.Down, Vector2.zero, null, Vector2.zero, Vector2.zero, 0f, false, false, null),
            new TutorialData(4, 2, Vector2.zero, MaskType.Rect, Vector2.zero, Vector2.zero, 1f, null, TutorialTargetType.UI, false, string.Empty, TutorialDescPlace.NONE, ArrowDirection.Down, Vector2.zero, null, Vector2.zero, Vector2.zero, 0f, false, false, null),

            new TutorialData(5, 0, Vector2.zero, MaskType.Rect, Vector2.zero, Vector2.zero, 1f, null, TutorialTargetType.UI, false, string.Empty, TutorialDescPlace.NONE, ArrowDirection.Down, Vector2.zero, null, Vector2.zero, Vector2.zero, 0f, false, false, null),
            new TutorialData(5, 1, Vector2.zero, MaskType.Rect, new Vector2(430f, 500f), new Vector2(394f, 0f), 1f, null, TutorialTargetType.UI, false, string.Empty, TutorialDescPlace.NONE, ArrowDirection.Down, Vector2.zero, null, Vector2.zero, Vector2.zero, 0f, false, true, null),
            new TutorialData(5, 2, Vector2.zero, MaskType.Auto, Vector2.zero, Vector2.zero, 1f, null, TutorialTargetType.UI, false, string.Empty, TutorialDescPlace.TOP, ArrowDirection.Down, Vector2.zero, null, Vector2.zero, Vector2.zero, 0f, false, true, null),
            new TutorialData(5, 3, Vector2.zero, MaskType.Auto, Vector2.zero, Vector2.zero, 1f, null, TutorialTargetType.UI, false, string.Empty, TutorialDescPlace.TOP, ArrowDirection.Down, Vector2.zero, null, Vector2.zero, Vector2.zero, 0f, false, true, null),
            new TutorialData(5, 4, Vector2.zero, MaskType.Auto, Vector2.zero, Vector2.zero, 1f, null, TutorialTargetType.UI, false, string.Empty, TutorialDescPlace.TOP, ArrowDirection.Down, Vector2.zero, null, Vector2.zero, Vector2.zero, 0f, false, true, null),
            new TutorialData(5, 5, Vector2.zero, MaskType.Auto, Vector2.zero, Vector2.zero, 1f, null, TutorialTargetType.UI, false, string.Empty, TutorialDescPlace.TOP, ArrowDirection.Down, Vector2.zero, null, Vector2.zero, Vector2.zero, 0f, false, true, null),
            new TutorialData(5, 6, Vector2.zero, MaskType.Rect, Vector2.zero, Vector2.zero, 1f, null, TutorialTargetType.UI, false, string.Empty, TutorialDescPlace.TOP, ArrowDirection.Down, Vector2.zero, null, Vector2.zero, Vector2.zero, 0f, false, false, null),

            new TutorialData(6, 0, Vector2.zero, MaskType.Circle, Vector2.zero, Vector2.zero, 1f, null, TutorialTargetType.UI, false, string.Empty, TutorialDescPlace.NONE, ArrowDirection.Down, Vector2.zero, null, Vector2.zero, Vector2.zero, 0f, false, false, null),
            new TutorialData(6, 1, Vector2.zero, MaskType.Auto, Vector2.zero, Vector2.zero, 1f, null, TutorialTargetType.UI, true, string.Empty, TutorialDescPlace.NONE, ArrowDirection.Down, Vector2.zero, null, Vector2.zero, Vector2.zero, 0f, false, false, null),
        };
    }


    #region Tutorial

    /// <summary>
    /// Keeps one surviving manager in place.
    /// </summary>
    private void Awake()
    {
        // A Unity object that has been destroyed also tests false here, so a stale reference does
        // not block a new manager.
        if (instance)
        {
            // Any later copy is removed right away. The return keeps the copy from replacing
            // instance or being marked persistent.
            DestroyImmediate(gameObject);
            return;
        }

        instance = this;
        // Keeps the manager and its step table alive across scene loads, so changes made through
        // the Set methods last.
        DontDestroyOnLoad(gameObject);
    }

    private void Start()
    {
    }

    /// <summary>
    /// Opens the tutorial canvas at a chosen step without resetting the play timer. For example,
    /// StartTutorialFromSequence(3, 4) sets the current position to index 3, sequence 4.
    /// </summary>
    public void StartTutorialFromSequence(int index, int sequence)
    {
        // The true flag is passed to MNUI's canvas activation. The as cast gives null if the
        // returned canvas is not a CvsTutorial, and then nothing below runs.
        CvsTutorial cvsTutorial = MNUI.instance.OnActiveCanvas(eCanavs.CvsTutorial, true) as CvsTutorial;

        if (cvsTutorial != null)
        {
            // The current position is written to CvsTutorial statics, so CheckTutorialCondition
            // and EndTurorial can read it without a canvas reference. It is written before
            // NeutralizeAllBlocker is called.
            CvsTutorial.currentTutorialIndex = index;
            CvsTutorial.currentTutorialSequence = sequence;
            cvsTutorial.NeutralizeAllBlocker();
            Debug.Log(" StartTutorialFromSequence // " + index + " // " + sequence);
        }
    }

    /// <summary>
    /// Restarts the play-time count at 0 and switches the timer on. It then hands the step index to
    /// the canvas's own StartTutorial.
    /// </summary>
    public void StartTutorial(int index)
    {
        playTime = 0;
        // The timer is on at this point, even if the canvas cast below gives null.
        timerOn = true;
    
        CvsTutorial cs = MNUI.instance.OnActiveCanvas(eCanavs.CvsTutorial, true) as CvsTutorial;
       
        if (cs != null)
        {
            cs.StartTutorial(index);
        }
    }

    /// <summary>
    /// Tells a caller whether the tutorial is showing exactly the given step. For example, with the
    /// current position at (2, 5), the call (2, 5) returns true and (2, 6) returns false.
    /// </summary>
    public bool CheckTutorialCondition(int index, int sequence)
    {
        // The layer check comes first, so CvsTutorial.instance is read only when the tutorial
        // layer exists.
        if(!MNUI.instance.ExistLayer(eCanavs.CvsTutorial))
        {
            return false;
        }

        // All three parts must hold. A matching index and sequence still gives false if the canvas
        // instance is inactive or disabled.
        if (index == CvsTutorial.currentTutorialIndex && sequence == CvsTutorial.currentTutorialSequence && CvsTutorial.instance.isActiveAndEnabled)
        {
            Debug.Log("Current Tutorial " + CvsTutorial.currentTutorialIndex + " // " + CvsTutorial.currentTutorialSequence + " /// " + index + " // " + sequence);
            return true;
        }

        return false;
    }

    // 그때그때 바로 설명 멘트를 셋팅할 수 있도록 public으로 구현
    public void SetDesc(int index, int sequence, string desc)
    {
        // List.Find returns the first entry whose index and sequence both match, or null. An
        // unknown pair changes nothing and gives no error.
        TutorialData tData = instance._tutorialDataList.Find(item => item.index == index && item.sequence == sequence);

        if (tData != null)
        {
            tData.desc = desc;
        }
    }

    // 그때그때 ui 표시 위치를 앞으로 구현
    public void SetDescPlace(int index, int sequence, TutorialDescPlace place)
    {
        // The same first-match lookup as SetDesc. Only descPlace changes on the found entry.
        TutorialData tData = instance._tutorialDataList.Find(item => item.index == index && item.sequence == sequence);

        if (tData != null)
        {
            tData.descPlace = place;
        }
    }

    // 그때그때 target obj를 세팅할 수 있도록 public으로 구현
    // TutorialTargetType은 따로 들어오지 않으면 UI로 처리
    public void SetTargetObj(int index, int sequence, GameObject targetObj, Vector2 maskSize = default, bool isForceGoNext = false, TutorialTargetType targetType = TutorialTargetType.UI)
    {
        // The lookup is the same as in the other Set methods, and a pair that is not in the table
        // is ignored.
        TutorialData tData = instance._tutorialDataList.Find(item => item.index == index && item.sequence == sequence);

        // 현재 데이터의 내용이 실제 있을 때만 셋팅
        if (tData != null)
        {
            // targetObj and tutorialTargetType are written on every call. Leaving out targetType
            // therefore resets the entry to TutorialTargetType.UI.
            tData.targetObj = targetObj;
            tData.tutorialTargetType = targetType;

            // isForceGoNext가 들어오면 setting
            if (isForceGoNext)
            {
                // Only true is written here. Passing false leaves the value already stored, so use
                // SetIsForceGoNext to clear it.
                tData.isForceGoNext = isForceGoNext;
            }

            // maskSize가 들어오면 setting
            if (maskSize != Vector2.zero)
            {
                // A zero vector, the default, means keep the current size. For example, passing
                // SIZE_SMALL_BUTTON replaces it with 140 by 55.
                tData.maskSize = maskSize;
            }
        } 
    }

    // 딱 마스크 사이즈와 마스크조정백터만 바꾼다
    public void SetMaskSizeAndAdjustVec(int index, int sequence, Vector2 maskSize = default, Vector2 maskAdjustVec = default)
    {
        // Changes only the two mask vectors, and each one only when it is not zero. For example,
        // (0, 0) and (5, 0) keep the size and set the offset to (5, 0).
        TutorialData tData = instance._tutorialDataList.Find(item => item.index == index && item.sequence == sequence);

        // 현재 데이터의 내용이 실제 있을 때만 셋팅
        if (tData != null)
        {
            // maskSize가 들어오면 setting
            if (maskSize != Vector2.zero)
            {
                // maskSize is not zero here, so it replaces the stored size.
                tData.maskSize = maskSize;
            }

            // maskAdjustVec가 들어오면 setting
            if (maskAdjustVec != Vector2.zero)
            {
                // maskAdjustVec is not zero here, so it replaces the stored offset. A zero vector
                // leaves the stored offset as it was.
                tData.maskAdjustVec = maskAdjustVec;
            }
        }
    }

    // 파라미터로 넘겨진값으로 isForceGoNext를 바꿔준다
    public void SetIsForceGoNext(int index, int sequence, bool isForceGoNext = false)
    {
        // Unlike SetTargetObj, this writes the value whether it is true or false. Leaving out the
        // argument sets it to false.
        TutorialData tData = instance._tutorialDataList.Find(item => item.index == index && item.sequence == sequence);

        if (tData != null)
        {
            tData.isForceGoNext = isForceGoNext;
        }
    }

    // 파라미터로 넘겨진값의 객체를 return해준다
    public TutorialData GetTutorialData(int index, int sequence)
    {
        // Returns the stored entry itself, or null when the pair is missing. Changes made to the
        // result change the table that the other methods read.
        return instance._tutorialDataList.Find(item => item.index == index && item.sequence == sequence);
    }

    // 그때그때 arrow의 타겟 obj를 세팅할 수 있도록 public으로 구현
    public void SetArrowTargetObj(int index, int sequence, GameObject arrowTargetObj, Vector2 arrowAdjustVec = default, Vector2 arrowRelativeMoveVec = default
        , ArrowDirection arrowDirection = ArrowDirection.Down, ArrowOrientation arrowOrientation = ArrowOrientation.ToTop)
    {
        // All five arrow fields are written whenever the pair is found. Any argument left out
        // resets its field to a zero vector, ArrowDirection.Down or ArrowOrientation.ToTop.
        TutorialData tData = instance._tutorialDataList.Find(item => item.index == index && item.sequence == sequence);

        if (tData != null)
        {
            tData.arrowTargetObj = arrowTargetObj;
            tData.arrowAdjustVec = arrowAdjustVec;
            tData.arrowRelativeMoveVec = arrowRelativeMoveVec;
            tData.arrowDirection = arrowDirection;
            tData.arrowOrientation = arrowOrientation;
        }
    }

    /// <summary>
    /// Closes the current tutorial run. The sequence goes back to 0 and
    /// CvsTutorial.currentTutorialIndex is left unchanged.
    /// </summary>
    public void EndTurorial()
    {
        CvsTutorial.currentTutorialSequence = 0;
        // CvsStage continues its init flow only when a stage instance exists. This happens before
        // the tutorial canvas is closed.
        if (CvsStage.instance != null)
            CvsStage.instance.ContinueInitFlow();
        // This reads CvsTutorial.instance directly, without the ExistLayer check that
        // CheckTutorialCondition uses.
        CvsTutorial.instance.OnClose();
    }

    #endregion Tutorial

    /// <summary>
    /// Adds frame time to playTime while timerOn is true.
    /// </summary>
    void Update()
    {
        if (timerOn)
        {
            // Unscaled delta time keeps the count going while Time.timeScale is 0 or lowered.
            playTime += Time.unscaledDeltaTime;
        }
    }

    /// <summary>
    /// gameobject 파괴
    /// </summary>
    public void DestroyMe()
    {
        // Destroys the manager object at once. The true argument is Unity's allowDestroyingAssets
        // flag. The static instance field is not cleared here.
        DestroyImmediate(this.gameObject, true);
    }

    #region temp Test

    /// <summary>
    /// This is the step table the constructor fills. All lookups use Find, so if an index and
    /// sequence pair appeared twice, only the first entry would be read or changed.
    /// </summary>
    public System.Collections.Generic.List<TutorialData> _tutorialDataList;

    #endregion
}
