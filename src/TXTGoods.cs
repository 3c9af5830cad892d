/*
 * Shows a floating amount label. The sign sets the colour, text and drift direction. The label is
 * parented under the top bar or a given parent and gets a scale pop. It returns itself to the
 * "TXTGoods" pool when the fade ends, or when the move ends if fadeOut is false.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public partial class TXTGoods : MonoBehaviour
{
    public Text _text;
    public Transform _transform;
    public GameObject _gameObject;

    private Vector3 _vecScale = new Vector3(1, 1, 1);
    // Gains show in green, losses in red.
    public Color _plusColor = new Color(0, 1, 0, 1f);
    public Color _minusColor = new Color(1, 0, 0, 1f);

    void Awake()
    {
        _text = GetComponent<Text>();
        _transform = transform;
        _gameObject = gameObject;
    }

    public void Init(int goodsValue, Vector3 startPos, int size = 24, bool fadeOut = true, Transform parent = null, float addTime = 0)
    {
        // Without a top bar the label is left untouched and never returned to the pool.
        if (CvsTopBar.instance == null)
        {
            return;
        }

        float posY = 30;

        _text.fontSize = size;
        // Zero takes the else branch: it is shown red as "0" and drifts down 30.
        if (goodsValue > 0)
        {
            _text.color = _plusColor;
            _text.text = "+" + goodsValue.ToString();
        }
        else
        {
            _text.color = _minusColor;
            posY = -30;
            _text.text = goodsValue.ToString();
        }

        if (parent == null)
        {
            _transform.SetParent(CvsTopBar.instance.pnTopbar);
        }
        else
        {
            _transform.SetParent(parent);
        }
        _transform.position = startPos;
        _transform.localScale = new Vector3(1, 1, 1);

        if (fadeOut)
        {
            // Fades alpha to 0.5 over 1.2 s after a delay of half of addTime. For example, with
            // addTime 0 the label is pooled at 1.2 s, after the 0.8 s move has finished.
            DOTween.ToAlpha(() => _text.color, x => _text.color = x, 0.5f, 1.2f).OnComplete(() =>
            {
                MNObjectPool.Instance.PushToPool("TXTGoods", _gameObject);
            }).SetDelay(addTime * 0.5f);
        }

        _transform.DOLocalMoveY(_transform.localPosition.y + posY, 0.8f + addTime).OnComplete(() =>
        {
            if (fadeOut == false)
            {
                MNObjectPool.Instance.PushToPool("TXTGoods", _gameObject);
            }
        });

        ScaleUp(_transform);
    }

    public void ScaleUp(Transform ts)
    {
        Sequence sequence = DOTween.Sequence();
        // Runs on unscaled time, so the pop still plays when the time scale is 0.
        sequence.SetUpdate(true);
        // Scale goes 1.15, then 0.9, then back to 1, each step taking 0.1 s.
        sequence.Append(ts.DOScale(new Vector3(_vecScale.x + 0.15f, _vecScale.y + 0.15f, _vecScale.z + 0.15f), 0.1f));
        sequence.Append(ts.DOScale(new Vector3(_vecScale.x - 0.1f, _vecScale.y - 0.1f, _vecScale.z - 0.1f), 0.1f));
        sequence.Append(ts.DOScale(new Vector3(_vecScale.x, _vecScale.y, _vecScale.z), 0.1f));
    }
}
