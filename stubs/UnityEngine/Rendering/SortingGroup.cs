// Stand-in for Unity's UnityEngine.Rendering.SortingGroup: holds its sorting values.
namespace UnityEngine.Rendering
{
    public sealed class SortingGroup : Behaviour
    {
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
    }
}
