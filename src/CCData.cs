/*
 * Holds the settings and running state of one CC effect, serialized by Unity: its number, type,
 * stun type, effect name, durations, values, vector and sender. CopyData overwrites this instance
 * with another instance's fields.
 */
using UnityEngine;

[System.Serializable]
public class CCData
{
    public int _ccNo;
    public float _time;
    public float _time2;
    public eCCType _type;
    public eCCEffectType _effectType;
    public eStunType _stunType;
    public string _effName;
    public float _value;
    public float _value2;
    public bool _isPlaying;
    public float _curTime;
    public Vector3 _vec3Value;
    public CharCharacter _sender;

    /// <summary>
    /// _time2, _value2, _effectType and _sender are not copied.
    /// </summary>
    public void CopyData(CCData data)
    {
        _ccNo = data._ccNo;
        _time = data._time;
        _type = data._type;
        _value = data._value;
        _curTime = data._curTime;
        // The running state (_isPlaying, _curTime) is copied too, so the copy continues from the
        // source's elapsed time rather than starting fresh.
        _isPlaying = data._isPlaying ;
        _stunType  = data._stunType;         
        _effName = data._effName;
        _vec3Value = data._vec3Value;
    }
}
