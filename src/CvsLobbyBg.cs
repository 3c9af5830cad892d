/*
 * Assigns the shared UI camera to the background canvas on Awake.
 */
using UnityEngine;

public class CvsLobbyBg : MonoBehaviour
{
    public Canvas _canvas;

    private void Awake()
    {
        _canvas.worldCamera = Manger.instance.uiCamera;
    }
}
