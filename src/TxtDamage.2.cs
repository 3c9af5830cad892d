/*
 * Pops up a damage number near its spot. It tints the number, scales it, raises it and fades it,
 * then returns its object to the pool under "TxtDamage".
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public partial class TxtDamage : MonoBehaviour
{
    public void Init(int damage, bool critical = false, Color txtColor = new Color())
    {
        transform.SetAsFirstSibling();
        // Integer Random.RandomRange excludes its upper bound, so x shifts by -20 to 19 and y
        // rises by 20 to 39.
        transform.localPosition = new Vector2(transform.localPosition.x + Random.RandomRange(-20, 20), transform.localPosition.y + 30 + Random.RandomRange(-10, 10));
        // The default Color() marks "no color given": critical hits turn red, other hits white.
        if (txtColor.Equals(new Color()))
        {
            if (critical)
            {
                _txt.color = new Color(1f, 0f, 0f, 1f);
            }
            else
            {
                _txt.color = new Color(255f / 255f, 255f / 255f, 255f / 255f, 1f);
            }
        }
        else
        {
            _txt.color = txtColor;
        }
        if (PlayerPrefEx.getInt("CameraZoom", 0) == 0)
        { _txt.fontSize = (int)30f; }
        else
        { _txt.fontSize = (int)28f; }
        _txt.text = critical ? string.Format("CRIT {0}", damage) : damage.ToString();

        Sequence seq = DOTween.Sequence();
        seq.Append(_txt.transform.DOScale(new Vector3(1.4f, 1.4f, 1f), 0.15f));
        seq.Join(_txt.transform.DOScale(new Vector3(1f, 1f, 1f), 0.3f));
        // Rises by the font size, e.g. 30 units, over 0.3 s.
        seq.Join(_txt.transform.DOLocalMoveY(_txt.transform.localPosition.y + _txt.fontSize, 0.3f));
        // The fade to transparent starts after the first group ends, and the object goes back to
        // the pool 0.3 s later.
        seq.Append(DOTween.To(() => { return _txt.color; }, (x) => _txt.color = x
            , new Color(1f, 1f, 1f, 0f), 0.3f));
        seq.AppendCallback(() => { MNObjectPool.Instance.PushToPool("TxtDamage", gameObject); });
    }
}
