/*
 * When _bFadeOut is set and a CanvasGroup exists, fades out over 0.7 seconds before deactivating
 * and fades in after activating. Otherwise it switches at once.
 */
using UnityEngine;
using DG.Tweening;

public class FullScreen : CanvasR
{
	public FullScreen()
	{
		_fadeTime = 0.7f;
	}
		
	public override void Awake()
	{
		base.Awake();

		_canvasGroup = GetComponent<CanvasGroup>();
	}

	public override void SetActive(bool active)
	{
		if (!active && _bFadeOut && null != _canvasGroup)
		{
			// Raycasts stop when the fade-out starts. SetUpdate(true) keeps the fade running while
			// time scale is zero.
			_canvasGroup.blocksRaycasts = false;

			DOTween.To(() => { return _canvasGroup.alpha; },
				         x => _canvasGroup.alpha = x, 0.0f, _fadeTime).OnComplete(() =>
				{
					base.SetActive(active);

					_canvasGroup.alpha = 1f;

				}).SetUpdate(true);
		}
		else if (active && _bFadeOut && null != _canvasGroup)
		{
			base.SetActive(active);

			_canvasGroup.alpha = 0f;

				DOTween.To(() => { return _canvasGroup.alpha; },
					x => _canvasGroup.alpha = x, 1.0f, _fadeTime).OnComplete(() =>
				{
					// Raycasts resume only once the fade-in completes.
					_canvasGroup.blocksRaycasts = true;
				}).SetUpdate(true);
		}
		else
		{
			base.SetActive(active);
		}
	}
}
