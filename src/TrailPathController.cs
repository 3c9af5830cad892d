/*
 * Moves this object around a closed loop through _pathes at a constant speed, returning from the
 * last point to the first, as a DOTween sequence that repeats _repeatCount times (-1 in DOTween
 * means endless).
 */
using DG.Tweening;
using UnityEngine;

public class TrailPathController : MonoBehaviour
{
	[SerializeField]
	private Transform[] _pathes;

	[SerializeField]
	private float _duration = 0.1f;

	[SerializeField]
	private int _repeatCount = -1;

	private void Start()
	{
		// Fewer than two points makes no path, so no tween is created.
		if (_pathes.Length < 2)
		{
			return;
		}
		float totalDistance = 0f;
		Vector3[] points = new Vector3[_pathes.Length];
		for (int i = 0; i < _pathes.Length; i++)
		{
			points[i] = _pathes[i].transform.position;
			if (i > 0)
			{
				totalDistance += Vector3.Distance(points[i - 1], points[i]);
			}
		}
		// Speed comes from the open path length, excluding the closing segment; for example,
		// segments of 2 and 3 units with a duration of 0.1 give 0.02 s per unit, or 0.04 s and
		// 0.06 s.
		float secondsPerUnit = _duration / totalDistance;
		base.transform.position = _pathes[0].transform.position;
		Sequence sequence = DOTween.Sequence();
		// Tagged with this id rather than the object, so kills aimed at this object leave the loop
		// running.
		TweenSettingsExtensions.SetId<Sequence>(sequence, GlobalNew.TWEEN_DO_NOT_KILL);
		float segmentDuration = 0f;
		for (int j = 1; j < _pathes.Length; j++)
		{
			segmentDuration = secondsPerUnit * Vector3.Distance(points[j], points[j - 1]);
			TweenSettingsExtensions.Append(sequence, ShortcutExtensions.DOMove(base.transform, points[j], segmentDuration, false));
		}
		// The closing leg uses the same rate, so the whole loop runs longer than _duration.
		segmentDuration = secondsPerUnit * Vector3.Distance(points[0], points[points.Length - 1]);
		TweenSettingsExtensions.Append(sequence, ShortcutExtensions.DOMove(base.transform, points[0], segmentDuration, false));
		TweenSettingsExtensions.SetLoops<Sequence>(sequence, _repeatCount);
	}
}
