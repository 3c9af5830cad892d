using UnityEngine;
using UnityEngine.UI;

public class ButtonNotice : ButtonBase
{
    public override void OnClick()
    {
        // 1. 데이터 최신화 검증하고 팝업 호출
        // 서버에서 긁어온 정보를 저장하는 변수가 널이 아니라면 최초 1회 진입은 한 것이므로 체크 X.
        if( string.IsNullOrEmpty( PopupNotice._noticeData ) ) 
        {
            MNNetwork.instance.Protocol_check_notice_Req(OnNetwarkCallback);
            // 맨 처음 호출하는 곳
            MNNetwork.instance.SendFirstPacketInProtocolQueue();
            return;
        }

        OnNetwarkCallback();
    }

    // 2. 후처리
    public void OnNetwarkCallback()
    {
        MNUI.instance.OnActiveCanvas(eCanavs.PopupNotice, true, null);
    }
}
