/*
 * Runs the tutorial as a single instance that survives scene loads. It opens the tutorial canvas
 * through MNUI and records the current step in CvsTutorial's static index and sequence. It also
 * lets other code edit the TutorialData entry for an index and sequence pair. Each frame it adds
 * unscaled time to playTime while timerOn is set. A debug key marks the tutorial finished on the
 * network side.
 */
using System;
using Firebase.Analytics;
using MiniJSON;
using UnityEngine;
using UnityEngine.Events;
public partial class MNTutorial : MonoBehaviour {
    private void Awake()
    {
		if(instance){
			DestroyImmediate(this.gameObject);
			return;
		}

		instance = this;
		DontDestroyOnLoad(this.gameObject);
    }

    void Start()
    {
    }

    /// <summary>
    /// Start the tutorial from sequence.
    /// </summary>
    /// <param name="index">Tutorial index.</param>
    /// <param name="sequence">Tutorial sequence.</param>
    public void StartTutorialFromSequence(int index, int sequence){
		// OnActiveCanvas with true reactivates the tutorial canvas or creates it. The as-cast
		// yields null if the result is not a CvsTutorial, and in that case nothing is set.
		var cvsTutorial = MNUI.instance.OnActiveCanvas (eCanavs.CvsTutorial, true) as CvsTutorial;
		
		if(cvsTutorial != null){
			// Index and sequence are static, so CheckTutorialCondition reads these same values.
			CvsTutorial.currentTutorialIndex = index;
		    CvsTutorial.currentTutorialSequence = sequence;
            cvsTutorial.NeutralizeAllBlocker();
			Debug.Log (" StartTutorialFromSequence // " + index + " // " + sequence);
		}
    }

    public void StartTutorial(int index){
		// The play timer restarts from zero even when the canvas cannot be opened.
		playTime = 0;
		timerOn = true;
		var cvsTutorial = MNUI.instance.OnActiveCanvas (eCanavs.CvsTutorial, true) as CvsTutorial;
        if (cvsTutorial != null)
        {
          cvsTutorial.StartTutorial (index);
       
        }
    }

	public bool CheckTutorialCondition(int index, int sequence){
		Debug.Log ("CheckTutorialCondition " + CvsTutorial.currentTutorialIndex + " // " + CvsTutorial.currentTutorialSequence +" /// " +index + " // " + sequence);
        // Returns true only when the tutorial layer is in MNUI's layer list, the static index and
        // sequence both match, and the CvsTutorial instance is active and enabled.
        if (!MNUI.instance.ExistLayer(eCanavs.CvsTutorial))
        {
                    return false;   
        }

        if (index == CvsTutorial.currentTutorialIndex && sequence == CvsTutorial.currentTutorialSequence && CvsTutorial.instance.isActiveAndEnabled == true)
        {
                return true;   
        }
        else
        {
            return false;
        }
	}

	public void SetDesc(int index, int sequence,string desc){
		// Takes the first entry with this index and sequence from the singleton's list, not this
		// object's. An unknown pair is ignored. The other setters below look up entries the same
		// way.
		var tutorialData = instance._tutorialDataList.Find(item => item.index == index && item.sequence == sequence);
		if (tutorialData != null) {
		
			tutorialData.desc = desc;
		}
    }

    public void SetDescPlace(int index, int sequence, TutorialDescPlace place)
    {
        var tutorialData = instance._tutorialDataList.Find(item => item.index == index && item.sequence == sequence);
        if (tutorialData != null)
        {

            tutorialData.descPlace = place;
        }
    }

	public void SetTargetObj(int index, int sequence,GameObject targetObj, Vector2 maskSize = default(Vector2),bool isForceGoNext = false, TutorialTargetType targetType = TutorialTargetType.UI){
		var tutorialData = instance._tutorialDataList.Find(item => item.index == index && item.sequence == sequence);
		if (tutorialData != null) {

			tutorialData.targetObj = targetObj;
			tutorialData.tutorialTargetType = targetType;
			// This only ever raises the flag. Passing false leaves an earlier true in place;
			// SetIsForceGoNext can clear it.
			if (isForceGoNext) {
				tutorialData.isForceGoNext = isForceGoNext;
			}
			// A zero vector means keep the existing mask size, so a mask can never be set to zero
			// through this call.
			if (maskSize != Vector2.zero) {
				tutorialData.maskSize = maskSize;
			}
		}

	}


	/// <summary>
	/// Sets the mask size with adjust vec.
	/// you can change the sequence's maskSize / adjustVec
	/// </summary>
	/// <param name="index">Index.</param>
	/// <param name="sequence">Sequence.</param>
	/// <param name="maskSize">Mask size.</param>
	/// <param name="maskAdjustVec">Mask adjust vec.</param>
	public void SetMaskSizeAndAdjustVec(int index, int sequence, Vector2 maskSize = default(Vector2), Vector2 maskAdjustVec = default(Vector2)){
		var tutorialData = instance._tutorialDataList.Find(item => item.index == index && item.sequence == sequence);
		if (tutorialData != null) {
			// Zero vectors keep the current values, so neither field can be set to zero here.
			if (maskSize != Vector2.zero) {
				tutorialData.maskSize = maskSize;
			}
			if (maskAdjustVec != Vector2.zero) {
				tutorialData.maskAdjustVec = maskAdjustVec;
			}
		}
	}

	/// <summary>
	/// Flag the sequence end.
	/// </summary>
	/// <param name="index">Index.</param>
	/// <param name="sequence">Sequence.</param>
	/// <param name="isForceGoNext">If set to <c>true</c> is force go next.</param>
	public void SetIsForceGoNext(int index, int sequence, bool isForceGoNext = false){
		var tutorialData = instance._tutorialDataList.Find(item => item.index == index && item.sequence == sequence);
		if (tutorialData != null) {
			// The value is written as given, so calling with the default clears the flag.
			tutorialData.isForceGoNext = isForceGoNext;
		}
	}

	/// <summary>
	/// Gets the tutorial data.
	/// </summary>
	/// <returns>The tutorial data.</returns>
	/// <param name="index">Index.</param>
	/// <param name="sequence">Sequence.</param>
	public TutorialData GetTutorialData(int index, int sequence){
		var tutorialData = instance._tutorialDataList.Find(item => item.index == index && item.sequence == sequence);
		// Null when no entry has this index and sequence.
		return tutorialData;
	}

	public void SetArrowTargetObj(int index, int sequence,GameObject arrowTargetObj, Vector2 arrowAdjustVec = default(Vector2), Vector2 arrowRelativeMoveVec = default(Vector2), ArrowDirection arrowDirection = ArrowDirection.Down , ArrowOrientation arrowOrientation= ArrowOrientation.ToTop ){
		var tutorialData = instance._tutorialDataList.Find(item => item.index == index && item.sequence == sequence);
		if (tutorialData != null) {

			// All five arrow fields are overwritten, so omitted arguments reset the offsets to
			// zero and the direction and orientation to Down and ToTop.
			tutorialData.arrowTargetObj = arrowTargetObj;
			tutorialData.arrowAdjustVec = arrowAdjustVec;
			tutorialData.arrowRelativeMoveVec = arrowRelativeMoveVec;
			tutorialData.arrowDirection = arrowDirection;
			tutorialData.arrowOrientation = arrowOrientation;
		}

	}

	public void EndTurorial()
    {
        // Only the sequence is reset; currentTutorialIndex keeps its value. If a stage canvas
        // exists, its flow resumes before the tutorial canvas closes.
        CvsTutorial.currentTutorialSequence = 0;


		if(CvsStage.instance != null){
			CvsStage.instance.ContinueInitFlow();

		}
        CvsTutorial.instance.OnClose();


    }

    #region for Test
	/// <summary>
	/// Named presets that callers can pass as arrow vectors and mask sizes. In SQUARE_150_170, for
	/// example, x is 150 and y is 170.
	/// </summary>
	public static Vector2 ARROW_ADJUST_VEC_FROM_TOP = new Vector2(40f, 0f);
	public static Vector2 POS_ZERO = new Vector2(0f, 0f);
	public static Vector2 ARROW_SMALL_MOVE_FROM_TOP = new Vector2(0f, -20f);

	public static Vector2 SQUARE_100 = new Vector2(100f, 100f);
	public static Vector2 SQUARE_150 = new Vector2(150f, 150f);
	public static Vector2 SQUARE_200 = new Vector2(200f, 200f);
	public static Vector2 SQUARE_150_170 = new Vector2(150f, 170f);
	public static Vector2 SQUARE_240_80 = new Vector2(240f, 80f);
	public static Vector2 SQUARE_220_100= new Vector2(220f, 100f);

	public static Vector2 SIZE_SMALL_BUTTON = new Vector2(140f, 55f);
	public static Vector2 SIZE_MIDDLE_BUTTON = new Vector2(265f, 90f);
	public static Vector2 SIZE_LARGE_BUTTON = new Vector2(265f, 120f);
	public static Vector2 SIZE_CARD_WITH_GAUGE = new Vector2(140f, 190f);
	public static Vector2 SIZE_CARD_WITH_BTN_GROUP = new Vector2(140f, 240f);
    #endregion
    void Update() {
			//총 플레이타임!
		if(timerOn == true)
		{

			// Unscaled time keeps counting when Time.timeScale is zero or changed.
			playTime += Time.unscaledDeltaTime;
		}


		// Debug shortcut: stops the timer and sets tutorial_step to 4, which also enables MNUI's
		// back key. It then queues the tutorial request and sends the first queued packet.
		if (Input.GetKeyDown (KeyCode.Alpha5))
		{
			instance.timerOn =false;
			MNUserData.instance.tutorial_step = 4;
			MNNetwork.instance.Protocol_game_set_tutorial_Req(null);

			
			MNNetwork.instance.SendFirstPacketInProtocolQueue();
		}
	}
	public void DestroyMe(){
		DestroyImmediate(this.gameObject,true);
	}
}
