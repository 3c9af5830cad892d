/*
 * Clears the trail's stored points each time the object is enabled, so no segment is drawn from
 * where it was before. When _delayActive is non-zero, the trail stays disabled until the delay
 * ends, then is cleared and re-enabled.
 */
using UnityEngine;
using DG.Tweening;

public class TrailReset : MonoBehaviour
{
    public TrailRenderer _trail;
    public float _delayActive;

    private void Awake()
    {
        if (_trail == null)
        {
            _trail = GetComponent<TrailRenderer>();
        }
    }

    public void OnClearTrail()
    {
        _trail.Clear();
    }

    void OnEnable()
    {
        if (_delayActive != 0)
        {
            _trail.enabled = false;
            DOTween.Sequence().InsertCallback(_delayActive, () =>
            {
                OnClearTrail();
                _trail.enabled = true;
            });
        }
        else
        {
            OnClearTrail();
        }
    }
}
