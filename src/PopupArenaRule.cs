using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PopupArenaRule : Popup
{
    public override void OnClose()
    {
        // 투토리얼 단계가 도전권 사용, 1인 상태에서 닫기 버튼 눌렀을 경우 강제 종료함,  도전권 사용 완료처리.
        if (MNUserData.instance.tutorial_step == 5 && MNUserData.instance.tutorial_step_arena == 1)
        {
            // Throws if the option value is not an integer.
            var challengeOpenLevel = int.Parse(MNSpecData.instance.GetOption(eOptionType.ChallengeOpenLv).option_value);
            // Skipped while a level-up is pending.
            if (MNUserData.instance.level >= challengeOpenLevel && !string.Equals(MNUserData.instance.level_up, "Y"))
            {
                MNUserData.instance.IncreaseTutorialStep();
                MNNetwork.instance.Protocol_game_set_tutorial_Req();
                MNNetwork.instance.SendFirstPacketInProtocolQueue();
            }
        }

        base.OnClose();
    }
}
