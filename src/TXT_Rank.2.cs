/*
 * Shows a rank-up label for 2 or 3 stars. It sets the text and colour, rises from y 70 to 100 in
 * half a second, fades out over 0.3 seconds, then returns itself to the pool.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public partial class TXT_Rank : MonoBehaviour
{
	public void Init(int star)
	{
		// A star value of 1 returns here without animating.
		if (star == 1) 
		{
			return;
		}
		else if (star == 2)
		{
			_txtRank.text = "RANK UP II";
			_txtRank.color = this._colorStar2;
		}

		if (star == 3)
		{
			_txtRank.text = "RANK UP III";
			_txtRank.color = this._colorStar3;
		}

		this._tsRankText.localPosition = new Vector2 (0, 70);

		this._tsRankText.DOLocalMoveY (100, 0.5f).SetEase (Ease.InSine).OnComplete (delegate {

			DOTween.ToAlpha(()=>_txtRank.color, x=> _txtRank.color = x, 0, 0.3f).OnComplete(delegate (){
				MNObjectPool.Instance.PushToPool("TXT_Rank", gameObject, null);});
		});
	}
}
