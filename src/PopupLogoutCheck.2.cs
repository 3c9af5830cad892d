/*
 * Restart button of the logout check: logs out of Google and restarts the scene when logged in,
 * otherwise tries to log in.
 */
using UnityEngine;

public partial class PopupLogoutCheck : Popup
{
    public override void Awake()
    {
        base.Awake();

        _btnRestart.onClick.AddListener(OnClickRestart);
    }

    private void OnClickRestart()
    {
        if (NORNEVOPlatformService.instance.bLoginPass)
        {
            NORNEVOPlatformService.instance.GoogleLogout(delegate
            {
                GameUtils.RestartGameScene();
            });
        }
        else
        {
            NORNEVOPlatformService.instance.GoogleLogin(delegate
            {
                // After a login attempt, the scene restarts only if bLoginPass became true;
                // otherwise the popup just closes.
                if (NORNEVOPlatformService.instance.bLoginPass)
                {
                    GameUtils.RestartGameScene();
                }
                else
                {
                    OnClose();
                }
            });
        }
    }
}
