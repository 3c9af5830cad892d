/*
 * Binds one daily quest row's UI. Awake finds child objects by name, and Refresh then fills the
 * progress text and slider from the setter data. Refresh also shows exactly one of the clear
 * marker, claim button or plain button, chosen by ClearState. Awake must run before Refresh so
 * that the references it dereferences are set.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ModuleItemDailyQuest : ModuleItem {
    public Button buttonClaim;
    public Text progressText;
    public Slider progressSlider;

    public GameObject clearObj;

    public override void Awake () {
        base.Awake ();

        // Each child is looked up by exact name; when it is absent, the field keeps the value it
        // already had, such as an inspector assignment.
        if (transform.Find ("Button") != null) {
            button = transform.Find ("Button").GetComponent<Button> ();
        }

        if (transform.Find ("ButtonClaim") != null) {
            buttonClaim = transform.Find ("ButtonClaim").GetComponent<Button> ();
        }

        // The text lives under the slider object rather than directly under this item.
        if (transform.Find ("ProgressSlider").Find ("ProgressText") != null) {
            progressText = transform.Find ("ProgressSlider").Find ("ProgressText").GetComponent<Text> ();
        }

        if (transform.Find ("ProgressSlider") != null) {
            progressSlider = transform.Find ("ProgressSlider").GetComponent<Slider> ();
        }

        if (transform.Find ("ProgressSlider") != null) {
            progressSlider = transform.Find ("ProgressSlider").GetComponent<Slider> ();
        }

        if (transform.Find ("ClearObj") != null) {
            clearObj = transform.Find ("ClearObj").gameObject;
        }
    }

    public override void Refresh (ModuleItemSetterData data) {
        Debug.Log ("!! DailyQuestItem Refresh");

        base.Refresh (data);

        if (buttonClaim != null && data.actionClaim != null) {
            // Clearing first keeps a reused row from stacking callbacks, since each refresh would
            // otherwise add another handler to the same click.
            buttonClaim.onClick.RemoveAllListeners ();
            buttonClaim.onClick.AddListener (data.actionClaim);
        }

        if (progressText != null) {
            // A null string blanks the text so that a recycled row does not keep showing the
            // previous quest's progress.
            if (data.progressStr != null) {
                progressText.text = data.progressStr;
            } else {
                progressText.text = string.Empty;
            }
        }

        if (progressSlider != null) {
            progressSlider.value = data.progressValue;
        }

        if (data.ClearState == 2) { // claimed
            clearObj.SetActive (true);
            buttonClaim.gameObject.SetActive (false);
            button.gameObject.SetActive (false);
        } else if (data.ClearState == 1) { // claimable
            clearObj.SetActive (false);
            buttonClaim.gameObject.SetActive (true);
            button.gameObject.SetActive (false);
        } else {
            clearObj.SetActive (false);
            buttonClaim.gameObject.SetActive (false);
            button.gameObject.SetActive (true);
        }
    }
}
