/*
 * On enable, snaps the root to the start marker. After 0.08 s it tweens only the X coordinate
 * toward the end marker over _duration.
 */
using DG.Tweening;
using UnityEngine;

public class UIMoveEffect : MonoBehaviour
{
    public Transform _tsStartPos;
    public Transform _tsEndPos;
    public Transform _tsRoot;
    public float _duration;

    public void ShowMove()
    {
        _tsRoot.position = _tsStartPos.position;
        DOTween.Sequence().InsertCallback(0.08f, () =>
        {
            _tsRoot.DOMoveX(_tsEndPos.position.x, _duration);
        });
    }

    private void OnEnable()
    {
        ShowMove();
    }
}
