/*
 * Shows an aiming reticle above a target whose four arrows close in over a set time. Tracking
 * keeps it on the target while the target lives, and Cancle stops the tweens and hides it.
 */
using UnityEngine;
using DG.Tweening;

public class CrossHair : MonoBehaviour
{
    [SerializeField]
    private SpriteRenderer[] _arrows = null;

    private CharCharacter _target = null;
    /// <summary>
    /// Start offsets for up, down, left and right. Each arrow i takes offset i, so _arrows should
    /// hold no more than four entries.
    /// </summary>
    private Vector3[] _arrowsInitPos = new Vector3[] {
        new Vector3( 0f, 0.8f, 0f ),
        new Vector3( 0f, -0.8f, 0f ),
        new Vector3( -0.8f, 0f, 0f ),
        new Vector3( 0.8f, 0f, 0f ),
	};
    public void Aim( CharCharacter target, float focusTime )
    {
        gameObject.SetActive( true );
        _target = target;
        Vector3 pos = _target._centerPos.position;
        if( null != _target._hpBar )
        {
            // When the target has an HP bar, the reticle sits 1.3 units above it instead of at the
            // center height.
            pos.y = _target._hpBar.transform.position.y + 1.3f;
        }
        transform.position = pos;

        for( int i = 0; i < _arrows.Length; ++i )
        {
            _arrows[i].transform.localPosition = _arrowsInitPos[i];
            // Each arrow slides from its offset into the center over focusTime.
            _arrows[i].transform.DOLocalMove( Vector3.zero, focusTime );
        }
    }

    public void Tracking()
    {
        if( null != _target )
        {
            // A dead target is no longer followed, so the reticle stays where it was last placed.
            if( false == _target._isDeath )
            {
                Vector3 pos = _target._centerPos.position;
                if( null != _target._hpBar )
                {
                    pos.y = _target._hpBar.transform.position.y + 1.3f;
                }
                transform.position = pos;
            }
        }
    }

    public void Cancle()
    {
        for( int i = 0; i < _arrows.Length; ++i )
        {
            // Killing the tweens stops arrows that are still converging before the object is
            // hidden.
            _arrows[i].transform.DOKill();
        }
        _target = null;
        gameObject.SetActive( false );
    }
}
