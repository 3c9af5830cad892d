using DG.Tweening;
using UnityEngine;

/// <summary>
/// Moves this object through the points in a loop and returns to the first point at the end. Fewer
/// than two points means no movement.
/// </summary>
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
		if (_pathes.Length < 2)
		{
			return;
		}
		float num = 0f;
		Vector3[] array = new Vector3[_pathes.Length];
		for (int i = 0; i < _pathes.Length; i++)
		{
			array[i] = _pathes[i].transform.position;
			if (i > 0)
			{
				num += Vector3.Distance(array[i - 1], array[i]);
			}
		}
		// _duration is split by distance, so the speed is constant. For example, with 0.1 over 10
		// units, a 4-unit segment takes 0.04. The closing segment back to the start is added on
		// top of that.
		float num2 = _duration / num;
		base.transform.position = _pathes[0].transform.position;
		Sequence val = DOTween.Sequence();
		TweenSettingsExtensions.SetId<Sequence>(val, GlobalNew.TWEEN_DO_NOT_KILL);
		float num3 = 0f;
		for (int j = 1; j < _pathes.Length; j++)
		{
			num3 = num2 * Vector3.Distance(array[j], array[j - 1]);
			TweenSettingsExtensions.Append(val, ShortcutExtensions.DOMove(base.transform, array[j], num3, false));
		}
		num3 = num2 * Vector3.Distance(array[0], array[array.Length - 1]);
		TweenSettingsExtensions.Append(val, ShortcutExtensions.DOMove(base.transform, array[0], num3, false));
		// A value of -1 loops forever. The id keeps global kills from stopping the tween.
		TweenSettingsExtensions.SetLoops<Sequence>(val, _repeatCount);
	}
}
