/*
 * A character whose Init leaves _stop set to true after base initialization.
 */
using UnityEngine;

public class CharCrystal : CharCharacter
{
    public override void Init()
    {
        base.Init();
        _stop = true;
    }
}
