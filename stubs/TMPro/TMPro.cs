// Stand-in for the TMPro namespace (TextMesh Pro). The game only imports it (UILobbyCard.cs) and
// calls nothing in it; this type makes the namespace exist in the stand-in assembly.
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>TextMesh Pro's UI text; no member of it is called.</summary>
    public class TextMeshProUGUI : MaskableGraphic
    {
    }
}
