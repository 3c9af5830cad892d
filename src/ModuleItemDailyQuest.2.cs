/*
 * Daily quest entry that adds a claim button, a progress text and slider, and a clear marker to
 * ModuleItem. Awake and Refresh each run the base version first and then handle these extra parts.
 * Refresh ends by showing exactly one of the marker, the claim button or the plain button, chosen
 * by ClearState.
 */
#pragma warning disable 0414
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Firebase.Auth;
using Firebase; 

public partial class ModuleItemDailyQuest : ModuleItem
{
    public ModuleItemDailyQuest() {
    } 

    /// <summary>
    /// The child named Button replaces any Button component that base.Awake took from this object
    /// itself.
    /// </summary>
    public override void Awake() {        
        base.Awake();

        if (this.transform.Find("Button") != null) {
            button = this.transform.Find("Button").GetComponent<Button>();
        }

        if (this.transform.Find("ButtonClaim") != null) {
            buttonClaim = this.transform.Find("ButtonClaim").GetComponent<Button>();
        }

        // The progress text is looked up beneath the ProgressSlider child, not directly under this
        // item.
        if (this.transform.Find("ProgressSlider").Find("ProgressText") != null) {
            progressText = this.transform.Find("ProgressSlider").Find("ProgressText").GetComponent<Text>();
        }
        
        if (this.transform.Find("ProgressSlider") != null) {
            progressSlider = this.transform.Find("ProgressSlider").GetComponent<Slider>();
        }

        if (this.transform.Find("ProgressSlider") != null) {
            progressSlider = this.transform.Find("ProgressSlider").GetComponent<Slider>();
        }        
        
        if (this.transform.Find("ClearObj") != null) {
            clearObj = this.transform.Find("ClearObj").gameObject;
        }
        
        
    }

    public override void Refresh(ModuleItemSetterData data) {
        Debug.Log("!! DailyQuestItem Refresh");
        base.Refresh(data);

        // As with the main button, the claim handler is replaced only when an action is supplied.
        if (buttonClaim != null) {
            if (data.actionClaim != null) {
                buttonClaim.onClick.RemoveAllListeners(); 
                buttonClaim.onClick.AddListener(data.actionClaim);
            }
        }

        if (progressText != null) {
            if (data.progressStr != null) {                
                progressText.text = data.progressStr;
            } else {
                progressText.text = string.Empty;
            }
        }        
        
        if (progressSlider != null) {
            // The value is assigned as given and the Slider clamps it to its min and max; with a 0
            // to 1 range, 0.4 fills 40 percent.
            progressSlider.value = data.progressValue;
        } 

        // State 2 shows the clear marker, 1 shows the claim button, and any other value shows the
        // plain button. Each branch needs clearObj, buttonClaim and button to have been found in
        // Awake.
        if (data.ClearState == 2) {
            
            clearObj.SetActive(true);                
            buttonClaim.gameObject.SetActive(false);
            button.gameObject.SetActive(false);
        } 
        else if (data.ClearState == 1) {
            
            clearObj.SetActive(false);
            buttonClaim.gameObject.SetActive(true);
            button.gameObject.SetActive(false);
        }
        else {
            
            clearObj.SetActive(false);    
            buttonClaim.gameObject.SetActive(false);
            button.gameObject.SetActive(true);
        }
    }
}
