/*
 * Gives destructible obstacles a death effect taken from the pool by the name in _destroyFxName,
 * which subclasses replace. The effect is placed at the centre, turned to match the facing, faded
 * out, and returned to the pool before the usual character death runs.
 */
using UnityEngine;
using DG.Tweening;

public class CharObstacle : CharCharacter
{
    protected string _destroyFxName = "FX_Object_Destroy";
    public override void Death()
    {
        GameObject fxDestroy = MNObjectPool.Instance.PopFromPool(_destroyFxName, null);

        fxDestroy.transform.localScale = Vector3.one;
        fxDestroy.transform.position = _centerPos.position;

        Vector3 euler = fxDestroy.transform.eulerAngles;
        // Keeps the effect's X and Z angles and sets Y to 0 or 180 to match the obstacle's facing.
        fxDestroy.transform.localRotation = Quaternion.Euler(euler.x, _direction == 1 ? 0.0f : 180.0f, euler.z);

        SpriteRenderer[] fxSrs = fxDestroy.transform.GetComponentsInChildren<SpriteRenderer>();
        for (int i = 0; i < fxSrs.Length; i++)
        {
            SpriteRenderer sr = fxSrs[i];

            DG.Tweening.Sequence s = DOTween.Sequence();
            // For each renderer, fading starts at 1.2 seconds and lasts 0.8 seconds; at 2.5
            // seconds the colour resets to white and the effect goes back to the pool.
            s.InsertCallback(1.2f, () =>
            {
                sr.DOFade(0, 0.8f);
            });
            s.InsertCallback(2.5f, () =>
            {
                sr.color = Color.white;

                MNObjectPool.Instance.PushToPool(_destroyFxName, fxDestroy, null);
            });
        }

        base.Death();
    }
}
