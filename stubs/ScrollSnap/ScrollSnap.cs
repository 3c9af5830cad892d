// Stand-in for ScrollSnap (the UI-extensions page-snapping scroll component, global
// MonoBehaviour). UILobbyBanner.cs only holds a field of this type and calls nothing on it.
using UnityEngine;

public class ScrollSnap : MonoBehaviour
{
}
