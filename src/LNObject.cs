/*
 * Pairs an LNtype value with an integer time, both set by the constructor.
 */
using UnityEngine;

public class LNObject
{
    public LNtype _lnType = LNtype.NONE;
    public int _time = 0;

    public LNObject(LNtype lnType, int time)
    {
        _lnType = lnType;
        _time = time;
    }
}
