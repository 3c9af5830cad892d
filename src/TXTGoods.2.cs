/*
 * Animates a floating goods-change label on the top bar, then returns it to the object pool when
 * its fade ends.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public partial class TXTGoods : MonoBehaviour
{
    private void Awake()
    {
        _text = GetComponent<Text>();
        _transform = transform;
        _gameObject = gameObject;
    }

    public void Init(int goodsValue, Vector3 startPos)
    {
        if (CvsTopBar.instance == null)
        {
            return;
        }

        

        // Positive values show a plus sign and rise 30 units; zero and negative values use the
        // minus colour and sink 30, e.g. -5 shows "-5".
        float moveAmount = 30;
        if(goodsValue > 0)
        {
            _text.color = _plusColor;
            _text.text = "+" + goodsValue;
        }
        else
        {
            _text.color = _minusColor;
            moveAmount = -30;
            _text.text = goodsValue.ToString();
        }

        _transform.SetParent(CvsTopBar.instance.pnTopbar);
        _transform.position = startPos;
        _transform.localScale = new Vector3(1, 1, 1);
        // The 1.2 s fade outlasts the 0.8 s move, so the label settles before it is pooled.
        _text.DOFade(0.3f, 1.2f)
            .OnComplete(() =>
            {
                MNObjectPool.Instance.PushToPool("TXTGoods", _gameObject, null);
            });

        _transform.DOLocalMoveY(_transform.localPosition.y + moveAmount, 0.8f);
        ScaleUp(_transform);
    }

    public void ScaleUp(Transform ts)
    {
        Sequence seq = DOTween.Sequence();
        // Three 0.1 s steps overshoot by 0.15, undershoot by 0.1, then return to _vecScale,
        // ignoring time scale.
        seq.SetUpdate(true);
        seq.Append(ts.DOScale(new Vector3(_vecScale.x + 0.15f, _vecScale.y + 0.15f, _vecScale.z + 0.15f), 0.1f));
        seq.Append(ts.DOScale(new Vector3(_vecScale.x - 0.1f, _vecScale.y - 0.1f, _vecScale.z - 0.1f), 0.1f));
        seq.Append(ts.DOScale(new Vector3(_vecScale.x, _vecScale.y, _vecScale.z), 0.1f));
    }
}
