/*
 * One cell of a characteristic grid that keeps a count of assigned points against a maximum, shows
 * them as colored point/max text, and drives the plus/minus popup shared through
 * CharacteristicManager. Clicking the icon moves that popup onto the cell and, when the cell is
 * unlocked, rewires its plus and minus buttons to ClickPointUp and MinusBtn. Each point moves
 * between the cell and the manager's remainPoint and pickPoint counters, after which the manager
 * refreshes overlays, totals and checks. Cells numbered above 30 are master cells: their popup
 * opens with plus and minus hidden, showing only the description and master state.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

public class CharacteristicCellData : MonoBehaviour
{
    /// <summary>
    /// 1-based cell number used to index IconImg, characteristicList and _spec_attribute at idx -
    /// 1; 1 to 30 are point cells, higher numbers are master cells whose MasterObj slot is idx -
    /// 31.
    /// </summary>
    public int idx;
    /// <summary>
    /// Points assigned on this page; MinusBtn never takes it below the value held in
    /// CharacteristicManager.characteristicList for this cell.
    /// </summary>
    public int point;
    public Text txtPoint;
    public int maxPoint;
    public Image iconimg;
    private SpeechBubbleController speechBubbleController;
    public string Contents;
    public GameObject _imgSelect;

    private Button btn;

    private CharacteristicManager chSc;
    private CharateristicBg bgSc;

    /// <summary>
    /// The manager's pageRemainPoint, captured when the popup opens for this cell; when remainPoint
    /// climbs back to it, MinusBtn clears IsPickOn.
    /// </summary>
    int currentremainPoint;

    /// <summary>
    /// Caches the manager and its page background; the point text is colored at start only for
    /// point cells with idx up to 30.
    /// </summary>
    void Start()
    {
        btn = iconimg.gameObject.GetComponent<Button>();
        btn.onClick.AddListener(() =>
        {
            OnClickPointButton();
        });

        chSc = CharacteristicManager.instance;
        bgSc = chSc.PageObj.GetComponent<CharateristicBg>();
        if (txtPoint != null && idx <= 30)
        {
            pointTextColor();
        }
    }

    public bool checkSpeech()
    {
        Contents = MNSpecData.instance.GetText(1);
        string Data = string.Format(Contents);
        speechBubbleController.SetBubbleText(Data);
        return true;
    }

    /// <summary>
    /// Moves the shared popup onto this cell and decides whether its plus and minus buttons are
    /// usable.
    /// </summary>
    public void OnClickPointButton()
    {
        var btn = chSc._btnIconPlus.GetComponent<CharacteristicPlusButton>();

        // Locked point cells and every master cell open the popup read-only, with plus and minus
        // hidden.
        if (CheckOverlay() || idx > 30)
        {
            if(idx >= 31)
            {
                // A master cell whose MasterObj slot is inactive shows the master-active marker
                // instead of the point text; for example, idx 33 checks MasterObj[2].
                if(!chSc._panel.GetComponent<CharateristicBg>().MasterObj[idx - 31].gameObject.activeSelf)
                {
                    btn._txtPoint.gameObject.SetActive(false);
                    btn._goMasterActiveOn.SetActive(true);
                }
                else
                {
                    btn._txtPoint.gameObject.SetActive(true);
                    btn._goMasterActiveOn.SetActive(false);
                }
            }
            else
            {
                btn._txtPoint.gameObject.SetActive(true);
                btn._goMasterActiveOn.SetActive(false);
            }
                
            btn.ButtonPos(chSc.IconImg[idx - 1], ValueTxT(idx), gameObject.transform.localPosition, _imgSelect.transform, txtPoint);
            btn.Minus.gameObject.SetActive(false);
            btn.btn.gameObject.SetActive(false);
        }
        else
        {
            currentremainPoint = chSc.pageRemainPoint;
            btn._txtPoint.gameObject.SetActive(true);
            btn._goMasterActiveOn.SetActive(false);
            // The popup buttons are shared by all cells, so old listeners are removed first;
            // otherwise one press would also change cells selected earlier.
            btn.btn.onClick.RemoveAllListeners();
            btn.Minus.onClick.RemoveAllListeners();
            btn.ButtonPos(chSc.IconImg[idx - 1], ValueTxT(idx), gameObject.transform.localPosition, _imgSelect.transform, txtPoint);
            btn.btn.onClick.AddListener(() =>
            {
                ClickPointUp();
            });

            btn.Minus.onClick.AddListener(() =>
            {
                MinusBtn();
            });

            btn.Minus.gameObject.SetActive(true);
            btn.btn.gameObject.SetActive(true);
        }

        // A cell whose stored point already equals its max cannot change, so both buttons hide
        // whichever branch ran above.
        if (CharacteristicManager.characteristicList[idx - 1].point == maxPoint)
        {
            btn.Minus.gameObject.SetActive(false);
            btn.btn.gameObject.SetActive(false);
        }

        chSc.CheckRemainPointZero();
        chSc._goDescription.SetActive(true);

    }

    /// <summary>
    /// Returns one point to the pool, but only points added above the stored value: with a stored 2
    /// and a current 4, two presses work and a third does nothing.
    /// </summary>
    public void MinusBtn()
    {
        if (CharacteristicManager.characteristicList[idx - 1].point < point)
        {
            point--;
            chSc.remainPoint += 1;
            chSc.pickPoint--;
            chSc.BgOverlay();
            chSc.txtAllPoint.text = chSc.remainPoint.ToString();
            // Once remainPoint is back at the snapshot, no picks from this session remain, so
            // IsPickOn is cleared before the manager rechecks.
            if (currentremainPoint == chSc.remainPoint)
            {
                chSc.IsPickOn = false;
                chSc.checkPickPoint();
            }

            var go = chSc._btnIconPlus.GetComponent<CharacteristicPlusButton>();
            go._txtDescription.text = ValueTxT(idx);
            // UpPoint must run before txtPoint is copied, so that the popup shows the new count
            // and color.
            UpPoint();
            go._txtPoint.text = txtPoint.text;
            go._txtPoint.color = txtPoint.color;

            chSc.Check();
        }
    }

    public void SetClickSound()
    {
        MGSound.instance.playEff("tws_sfx_lobby_click");
    }

    /// <summary>
    /// Adds a point only to an unlocked cell that is below its max while the pool still has points;
    /// pickPoint rises by one as remainPoint falls by one, so their sum stays the same.
    /// </summary>
    public void ClickPointUp()
    {
        if (CheckOverlay())
            return;
        if (point < maxPoint && chSc.remainPoint > 0)
        {
            chSc.IsPickOn = true;
            chSc.checkPickPoint();
            point++;
            chSc.pickPoint++;
            chSc.remainPoint--;
            chSc.BgOverlay();
            chSc.txtAllPoint.text = chSc.remainPoint.ToString();

            var go = chSc._btnIconPlus.GetComponent<CharacteristicPlusButton>();
            go._txtDescription.text = ValueTxT(idx);

            UpPoint();
            go._txtPoint.text = txtPoint.text;
            go._txtPoint.color = txtPoint.color;
            chSc.Check();
        }
    }

    /// <summary>
    /// Finds the unlock tier that pickPoint has reached using the thresholds in CellOpenLevel[1] to
    /// [4], and reports the cell locked when idx exceeds that tier's Cellcount. For example, with
    /// thresholds 5 and 10 and a pickPoint of 7, tier 1 applies. Master cells are never locked by
    /// this check.
    /// </summary>
    public bool CheckOverlay()
    {
        int i = 0;
        // Covers calls made before Start has cached the manager.
        if (chSc == null)
            chSc = CharacteristicManager.instance;
        if (chSc.CellOpenLevel[1] > chSc.pickPoint)
        {
            i = 0;
        }
        else if (chSc.pickPoint >= chSc.CellOpenLevel[1] && chSc.pickPoint < chSc.CellOpenLevel[2])
        {
            i = 1;
        }
        else if (chSc.pickPoint >= chSc.CellOpenLevel[2] && chSc.pickPoint < chSc.CellOpenLevel[3])
        {
            i = 2;
        }
        else if (chSc.pickPoint >= chSc.CellOpenLevel[3] && chSc.pickPoint < chSc.CellOpenLevel[4])
        {
            i = 3;
        }
        else
        {
            i = 4;
        }

        if (chSc.Cellcount[i] < idx && idx <= 30)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Locked cells get the gray material; unlocked cells fall back to the default.
    /// </summary>
    public void SetMatertial()
    {
        if (!CheckOverlay())
        {
            iconimg.material = null;
        }
        else
        {
            iconimg.material = MNRes.instance._grayMaterial;
        }
    }

    public void UpPoint()
    {
        // Writes plain text such as 3/5, which pointTextColor replaces with rich text unless point
        // equals max.
        txtPoint.text = (point.ToString() + "/" + maxPoint).ToString();
        pointTextColor();
    }

    /// <summary>
    /// Zero shows a red count and anything below max shows an orange count, each with a white slash
    /// and max; a full cell keeps its plain text and turns it white.
    /// </summary>
    public void pointTextColor()
    {
        if (point == 0)
        {
            txtPoint.text = string.Format(
         "{0}{1}{2}",
          string.Format("<color=red>{0}</color>", point),
          "<color=white>/</color>",
          string.Format("<color=white>{0}</color>", maxPoint).ToString()
             );
        }
        else if (point == maxPoint)
        {
            txtPoint.color = new Color32(255, 255, 255, 255);
        }
        else
        {
            txtPoint.text = string.Format(
          "{0}{1}{2}",
           string.Format("<color=orange>{0}</color>", point),
           "<color=white>/</color>",
           string.Format("<color=white>{0}</color>", maxPoint).ToString()
              );
        }
    }

    public void TailPos()
    {
        // Cells 1 to 3 set the bubble x to 85 with the tail at 60, cells 28 and up set it to -85
        // with the tail at 230, and the rest use 0 and 150.
        if (idx < 4)
        {
            speechBubbleController.BubblePosition.x = 85;
            speechBubbleController.TailPosition = new Vector3(60f, 1f, 0f);
        }
        else if (idx > 27)
        {
            speechBubbleController.BubblePosition.x = -85;
            speechBubbleController.TailPosition = new Vector3(230f, 1f, 0f);
        }
        else
        {
            speechBubbleController.BubblePosition.x = 0;
            speechBubbleController.TailPosition = new Vector3(150f, 1f, 0f);
        }
    }

    /// <summary>
    /// Master cells show their attribute value unchanged, while point cells multiply it by the
    /// current points: a value of 1.5 with 4 points gives 6. The result fills the text keyed
    /// talentUserDesc_ plus idx.
    /// </summary>
    public string ValueTxT(int idx)
    {
        float value = 0;
        if(idx > 30)
        {
            value = MNUserData.instance._spec_attribute[idx - 1].Value;
        }
        else
        {
            value = MNUserData.instance._spec_attribute[idx - 1].Value * point;
        }
        return string.Format(MNSpecData.instance.GetText("talentUserDesc_" + idx),
        value);
    }
}
