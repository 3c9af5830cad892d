/*
 * Clicking activates the scenario canvas, registers its DialogueManager as the static instance,
 * then starts synopsis 1 with the check callback.
 */
using UnityEngine;

public class ButtonSynopsis : ButtonBase
{
    public override void OnClick()
    {
        var cvs = MNUI.instance.OnActiveCanvas(eCanavs.CvsSynario) as CanvasR;
        cvs.GetComponent<DialogueManager>().init();
        cvs.GetComponent<DialogueManager>().Get_Synario_data(1,cvs.GetComponent<DialogueManager>().check, 0);
    }
}
