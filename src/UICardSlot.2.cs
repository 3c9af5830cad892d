/*
 * Caches the slot's Transform and RectTransform once in Awake for reuse.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public partial class UICardSlot : MonoBehaviour
{
    private void Awake()
    {
        _transform = transform;
        _rectTransform = GetComponent<RectTransform>();
    }
}
