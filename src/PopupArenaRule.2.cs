/*
 * When the arena rules popup closes at tutorial step 5 with arena step 1, it may first start the
 * challenge tutorial.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupArenaRule : Popup
{
	public PopupArenaRule() : base() { }

    public override void OnClose()
    {
        if (MNUserData.instance.tutorial_step == 5 && MNUserData.instance.tutorial_step_arena == 1)
        {
            int ParsedChallengeOpenLv = int.Parse(MNSpecData.instance.GetOption(eOptionType.ChallengeOpenLv).option_value);
            if (MNUserData.instance.level >= ParsedChallengeOpenLv && string.Equals(MNUserData.instance.level_up, "Y") == false)
            {
                CvsBottomBar.instance.StartChallengeTutorial();
                MNUserData.instance.IncreaseTutorialStep();
                // The step is raised locally first, then queued for the server, and the queue's
                // first packet is sent.
                MNNetwork.instance.Protocol_game_set_tutorial_Req(null);
                MNNetwork.instance.SendFirstPacketInProtocolQueue();
            }
        }

        base.OnClose();
    }
}
