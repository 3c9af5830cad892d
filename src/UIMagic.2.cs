/*
 * Sets the card image to the sprite indexed by rank, when present.
 */
using UnityEngine;

public partial class UIMagic : MonoBehaviour
{
    public void Init(int rank)
    {
        if (_imgCard != null)
        {
            _imgCard.sprite = _spriteList[rank];
        }
    }
}
