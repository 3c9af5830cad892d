/*
 * Shows a magic card as a lobby card whose sprite is picked by rank; clicking the card does
 * nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Mosframe;

public class UIMagic : UILobbyCard
{
    public Sprite[] _spriteList;
    public Image _imgCard;


    /// <summary>
    /// rank indexes _spriteList directly from 0, so rank 0 uses the first sprite.
    /// </summary>
    public void Init(int rank)
    {
        if (_imgCard != null)
        {
            _imgCard.sprite = _spriteList[rank];
        }
    }

    public override void OnClickCard()
    {
    }
}
