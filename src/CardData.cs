/*
 * Holds one card's type, card id, stars, wildcard flag, level, two ability levels and counter
 * level, and can overwrite them from another card.
 */
using System;
using UnityEngine;

[Serializable]
public class CardData
{
    public eUnitType _type;
    public eCard _eCard;
    public int _star;
    public bool _wildCard;
    public int _lv;

    public int _userAbilityLevel1;
    public int _userAbilityLevel2;
    public int _counterLevel;
    

    /// <summary>
    /// Overwrites all eight fields of this instance with those of cardData; a null argument throws
    /// NullReferenceException.
    /// </summary>
    public void CopyData(CardData cardData)
    {
        _type = cardData._type;
        _wildCard = cardData._wildCard;
        _eCard = cardData._eCard;
        _star = cardData._star;
        _lv = cardData._lv;
        this._counterLevel = cardData._counterLevel;
        _userAbilityLevel1 = cardData._userAbilityLevel1;
        _userAbilityLevel2 = cardData._userAbilityLevel2;

    }
}
