/*
 * Plays the configured Spine animation on Init, or on enable when _onEnableInit is set. A
 * non-looping instance marked for pooling returns itself to the pool 0.15 seconds after _time.
 */
using UnityEngine;
using Spine.Unity;
using DG.Tweening;

public partial class SpinePlay : MonoBehaviour
{
	private void OnEnable()
	{
		if (this._onEnableInit)
		{
			this.Init();
		}
	}

	public void Init()
	{
		this._spine.state.SetAnimation(0, this._animationName, this._loop);
		Sequence sq = DOTween.Sequence();
		sq.InsertCallback(this._time + 0.15f, delegate
		{
			if (this._destroyPoolPush && !this._loop)
			{
				MNObjectPool.Instance.PushToPool(this._name, base.gameObject, null);
			}
		});
	}
}
