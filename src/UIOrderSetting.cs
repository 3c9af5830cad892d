using UnityEngine;

/// <summary>
/// Applies a sorting order to sprite and particle renderers. The main lists get the given order,
/// and the "down" lists get one less, so they draw just behind. For example, order 10 gives 9 for
/// the down renderers.
/// </summary>
public class UIOrderSetting : MonoBehaviour
{
    public int _order;
    public SpriteRenderer[] _spriteRenderList;
    public ParticleSystemRenderer[] _particleList;
    public ParticleSystemRenderer[] _downParticle;
    public SpriteRenderer[] _downRenderList;

    public void Init(int order)
    {
        this._order = order;
        for (int i = 0; i < _spriteRenderList.Length; i++)
        {
            _spriteRenderList[i].sortingOrder = order;
        }

        for (int i = 0; i < _particleList.Length; i++)
        {
            _particleList[i].sortingOrder = order;
        }

        for (int i = 0; i < _downRenderList.Length; i++)
        {
            _downRenderList[i].sortingOrder = order - 1;
        }

        for (int i = 0; i < _downParticle.Length; i++)
        {
            _downParticle[i].sortingOrder = order - 1;
        }
    }
}
