/*
 * Gives the sprite and particle renderers one sorting order and the "down" lists that order minus
 * one, so those always draw just beneath. For example, order 10 puts them at 9.
 */
using UnityEngine;

public partial class UIOrderSetting : MonoBehaviour
{
	public void Init(int order)
	{
		this._order = order;

		for (int i = 0; i < this._spriteRenderList.Length; i++)
		{
			_spriteRenderList[i].sortingOrder = order;
		}

		for (int i = 0; i < this._particleList.Length; i++)
		{
			_particleList[i].sortingOrder = order;
		}

		for (int i = 0; i < this._downRenderList.Length; i++)
		{
			_downRenderList[i].sortingOrder = order - 1;
		}

		for (int i = 0; i < this._downParticle.Length; i++)
		{
			_downParticle[i].sortingOrder = order - 1;
		}
	}
}
