/*
 * Mirrors a scroll content's horizontal position each frame after movement. It then asks the
 * parallax map to refresh, but only when the position actually changed.
 */
using UnityEngine;

public class ScrollFlip : MonoBehaviour
{
    public Transform _content;
    public Transform _transform;

    void Awake()
    {
        _transform = transform;
    }

    void LateUpdate()
    {
        if( _transform != null )
        {
            // Skipping when already mirrored avoids calling MapUpdate on frames where nothing
            // moved.
            if( _transform.localPosition.x == -_content.localPosition.x )
                return;

            _transform.localPosition = new Vector2( -_content.localPosition.x , _transform.localPosition.y );

            if( OrthoParallax.instance != null)
                OrthoParallax.instance.MapUpdate();
        }
    }
}
