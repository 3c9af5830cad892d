/*
 * A timed obstacle whose bar shrinks with remaining life. It dies when the bar reaches zero.
 */
using UnityEngine;
using DG.Tweening;

public class CharBarricade : CharCharacter
{
    public float    _lifeTime;
    public float    scaleX;  
    public Transform    _tsBar;

    float _time;

    bool _startUpdate;

	public override void Init()
	{
        base.Init();

        _time = 0;

        // Update does nothing until Init has set this flag.
        _startUpdate = true;
	}	

    void Update()
    {
        if( _startUpdate == false )
        {
            return;
        }

        _time += Time.deltaTime;

        // Remaining life as a fraction, for example a _lifeTime of 10 after 2.5 seconds gives
        // 0.75.
        float ratio = 1.0f - ( (float)_time / (float)_lifeTime );

        if( ratio <= 0.0f )
        {
            ratio = 0.0f;
            Death();
        }

        _tsBar.localScale = new Vector2( scaleX * ratio, _tsBar.localScale.y );
    }

    public override void Death()
    {
        // Clearing the flag first stops Update from calling Death again on later frames.
        _startUpdate = false;

        base.Death();
    }
}
