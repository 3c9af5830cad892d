/*
 * Shows a unit's health as a bar. Init resets the bar, scales its three parts to the given width
 * and picks the grade sprite. RefreshHp is then called after health changes: it tints the bar by
 * team once, resizes the front bar at once and tweens the trailing bar to the same width. The
 * health group stays hidden, and the grade sprite stays at its start spot, until the first refresh
 * whose ratio is not 1.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public partial class HpBar : MonoBehaviour
{
    void Awake()
    {
        _beforeGradePos = _sprGrade.transform.localPosition;
    }

    public void Init(CharEntity charChar, float hpBarScaleX)
    {
        _setColor = false;
        _beHit = false;
        gameObject.SetActive(true);
        _sprGrade.transform.localPosition = new Vector2(0.2f, 0);
        _hpBarLine.localScale = new Vector2(hpBarScaleX, _hpBarLine.localScale.y);
        _hpBarGreen.localScale = new Vector2(hpBarScaleX, _hpBarGreen.localScale.y);
        _hpBar.localScale = new Vector2(hpBarScaleX, _hpBar.localScale.y);
        // A live sequence exists from the start, so RefreshHp can kill it even on its first call.
        _seq = DOTween.Sequence();
        _charEntity = charChar;
        _hpBarScaleX = hpBarScaleX;
        _sprGrade.sprite = MNRes.instance.GetStarSprite(_charEntity._myStats.star - 1);
        _goHpGroup.SetActive(false);

        //-- 오브젝트 - 별등급 없음(젬 , 토템)
        if (_charEntity._myStats.type == eUnitType.Object)
        {
            _sprGrade.gameObject.SetActive(false);
        }
    }


    public void RefreshHp()
    {
        // Team colors are set on the first refresh for a Player or Enemy unit; any other team type
        // leaves them unset and retries on each refresh.
        if (!_setColor)
        {
            if (_charEntity._teamType == eTeamType.Player)
            {
                _sprHpBar.color = Util.ReplaceColor(81, 255, 28, 255);
                _sprHpBarGreen.color = Util.ReplaceColor(32, 105, 0, 255);
                _setColor = true;
            }
            else if (_charEntity._teamType == eTeamType.Enemy)
            {
                _sprHpBar.color = new Color(255f / 255f, 0f / 255f, 0f / 255f, 255f / 255f);
                _sprHpBarGreen.color = Util.ReplaceColor(246, 142, 20, 255);
                _setColor = true;
            }
        }

        // Ratio of current hp to _beforeHp. For example, 30 of 120 gives 0.25, so the front bar
        // becomes a quarter of _hpBarScaleX; a negative result is clamped to 0, and 0 hides the
        // whole bar.
        float newHpX = (float)_charEntity._myStats.hp / (float)_charEntity._beforeHp;
        if (newHpX < 0)
        {
            newHpX = 0;
        }
        if (newHpX == 0)
        {
            gameObject.SetActive(false);
        }


        // This runs once after each Init: the first ratio other than 1 moves the grade sprite left
        // and reveals the health group.
        if (_beHit == false && newHpX != 1)
        {
            _sprGrade.transform.localPosition = new Vector2(-0.4959998f, 0);
            _goHpGroup.SetActive(true);
            _beHit = true;
        }
        _hpBar.localScale = new Vector2(_hpBarScaleX * newHpX, _hpBar.localScale.y);
        // Killing the running sequence means the trailing bar always heads for the newest ratio
        // over 0.45 s, lagging behind the front bar instead of finishing an older tween.
        _seq.Kill();
        _seq = DOTween.Sequence();
        _seq.Append(_hpBarGreen.DOScaleX(_hpBarScaleX * newHpX, 0.45f).SetEase(Ease.Linear));
    }
}
