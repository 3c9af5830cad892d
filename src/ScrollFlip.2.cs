/*
 * Each LateUpdate, sets this object's local x to the mirror of the content's local x and refreshes
 * the parallax map when it moves.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ScrollFlip : MonoBehaviour
{
    public Transform _content;

    Transform _transform;

    void Awake()
    {
        _transform = transform;
    }
    void LateUpdate()
    {
        if (_transform != null)
        {
            // If the position is already mirrored, this skips both the write and the MapUpdate
            // call.
            if(_transform.localPosition.x == - _content.localPosition.x)
            {
                return;
            }

            // Content at x=-120 places this object at 120, keeping its y.
            _transform.localPosition = new Vector2(-_content.localPosition.x, _transform.localPosition.y);

            if (OrthoParallax.instance != null)
            {
                OrthoParallax.instance.MapUpdate();
            }                
        }
    }
}
