/*
 * Tutorial full screen that publishes itself through a static instance set in Awake, with block,
 * overlay, arrow and focus objects assigned in the inspector.
 */
using UnityEngine;
using DG.Tweening;
using Spine.Unity;
using UnityEngine.UI;

public class CvsTutorialTest : FullScreen
{
    public static CvsTutorialTest instance;
    public GameObject BlockImg;
    public Transform pos;

    public GameObject InGameOverlay;
    public GameObject[] OverlayArrowSize;

    public GameObject ArrowOverlay;

    public GameObject _goFocusing;

    public override void Awake()
    {
        instance = this;
    }
}
