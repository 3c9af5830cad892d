/*
 * Makes the barricade a timed obstacle whose bar shrinks from full to empty over _lifeTime
 * seconds, after which it dies.
 */
using UnityEngine;
using JsonFx.Json;

public class CharBarricade : CharCharacter
{
    public override void Init()
    {
        base.Init();
        _time = 0;
        _startUpdate = true;
    }

    void Update()
    {
        if (!_startUpdate)
        {
            return;
        }

        _time += Time.deltaTime;

        // This is the remaining fraction: with _lifeTime 10 and _time 2.5, scale is 0.75.
        float scale = (1.0f - (float)_time / (float)_lifeTime);

        if(scale <= 0)
        {
            scale = 0;
            Death();
        }

        _tsBar.localScale = new Vector2(scaleX * scale, _tsBar.localScale.y);
    }

    public override void Death()
    {
        _startUpdate = false;
        base.Death();
    }
}
