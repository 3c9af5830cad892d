/*
 * Shows a "RANK UP" banner for star 2 or 3 in that star's colour. The banner rises from y 70 to
 * 100, fades out, and returns itself to the "TXT_Rank" pool.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public partial class TXT_Rank : MonoBehaviour
{
    public Text _txtRank;
    public Transform _tsRankText;
    // Text colours for RANK UP II and RANK UP III.
    public Color _colorStar2 = new Color32(21, 205, 255, 255);
    public Color _colorStar3 = new Color32(244, 195, 4, 255);

    /// <summary>
    /// 랭크업 텍스트 변경하기!
    /// </summary>
    public void Init(int star)
    {
        // Star 1 exits with no animation and no pooling. Values other than 1, 2 and 3 still
        // animate, but keep whatever text and colour were there before.
        if (star == 1)
        {
            return;
        }
        else if (star == 2)
        {
            _txtRank.text = "RANK UP II";
            _txtRank.color = _colorStar2;
        }
        else if (star == 3)
        {
            _txtRank.text = "RANK UP III";
            _txtRank.color = _colorStar3;
        }

        _tsRankText.localPosition = new Vector2(0, 70f);

        _tsRankText.DOLocalMoveY(100f, 0.5f).SetEase(Ease.InSine).OnComplete(() =>
        {
            // The fade starts only after the 0.5 s rise ends, so the banner is pooled about 0.8 s
            // after Init.
            DOTween.ToAlpha(() => _txtRank.color, x => _txtRank.color = x, 0f, 0.3f).OnComplete(() => 
            {
                MNObjectPool.Instance.PushToPool("TXT_Rank", gameObject);
            });
        });
    }
}
