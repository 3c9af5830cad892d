/*
 * Draws a health bar above a CharEntity: a front bar scaled to the current hp ratio, a trailing
 * second bar, a background, a grade star and an hp text canvas. Init must run first, because it
 * stores the entity, sets the bar widths from hpBarScaleX and offsets the bar so it is centred on
 * the given position. RefreshHp and ShowHpBar then read that entity. The hp ratio is measured
 * against the entity's _beforeHp, and a ratio of zero deactivates the whole bar.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Rendering;

public class HpBar : MonoBehaviour {

	[SerializeField]
	public Transform _hpBar;
	[SerializeField]
	public Transform _hpBar2;
	[SerializeField]
	public Transform _hpBarBg;
	[SerializeField]
	private SpriteRenderer _sprHpBar;
	[SerializeField]
	private SpriteRenderer _sprHpBar2;
	[SerializeField]
	private SpriteRenderer _sprHpBarBg;
	[SerializeField]
	private SpriteRenderer _sprGrade;
	[HideInInspector]
	public float _hpBarScaleX;
	private CharEntity _charEntity;
	private Vector3 _beforeGradePos;
	private bool _beHit;
	/// <summary>
	/// Half the scaled background width, used to centre the bar and to place the grade star while
	/// the bars are hidden.
	/// </summary>
	private float _centerPosx;
	public Text _txtHp;
	public SortingGroup _sortingGroup;
	public Canvas _cvsText;
	public Sprite _sprMyHpBar;
	public Sprite _sprEnemyHpBar;
	public CoolTimeBar _coolTimeBar;

	void UpdateText()
	{
		// Entities without a spine mesh have their text canvas hidden in Init, so their text is
		// left untouched.
		if (_charEntity._spineMesh != null)
		{
			_txtHp.text = _charEntity._myStats.hp.ToString();
		}
	}

	public void Init(CharEntity charChar, float hpBarScaleX, Vector3 position)
	{
		if (charChar._spineMesh != null)
		{
			_sortingGroup.sortingOrder = charChar._spineMesh.sortingOrder;
			_cvsText.sortingOrder = charChar._spineMesh.sortingOrder;
		}
		else
		{
			_cvsText.gameObject.SetActive(false);
		}
		_beHit = false;
		_charEntity = charChar;
		// A scale of 0 is replaced by the default of 1.5.
		if (hpBarScaleX == 0f)
		{
			hpBarScaleX = 1.5f;
		}
		_hpBarScaleX = hpBarScaleX;
		_hpBar.localScale = new Vector2(_hpBarScaleX, _hpBar.localScale.y);
		_hpBar2.localScale = new Vector2(_hpBarScaleX, _hpBar2.localScale.y);
		_hpBarBg.localScale = new Vector2(_hpBarScaleX, _hpBarBg.localScale.y);
		// With a background width of 1 and a scale of 1.5 this gives 0.75, so the bar starts 0.75
		// to the left of the given x and its middle sits on it.
		_centerPosx = (_sprHpBarBg.size.x * _hpBarScaleX) * 0.5f;
		position.x -= _centerPosx;
		transform.localPosition = position;
		if ((charChar._myStats.type == eUnitType.Object) || (charChar._myStats.type == eUnitType.Strongpoint))
		{
			_sprGrade.gameObject.SetActive(false);
		}
		else
		{
			_sprGrade.sprite = MNRes.instance.GetStarSprite(charChar._myStats.star - 1);
		}

		if (_charEntity._teamType == eTeamType.My)
		{
			_sprHpBar.sprite = _sprMyHpBar;
			_sprHpBar2.color = Util.ReplaceColor(246f, 142f, 20f, 255f);
		}
		else if (_charEntity._teamType == eTeamType.Enemy)
		{
			_sprHpBar.sprite = _sprEnemyHpBar;
			_sprHpBar2.color = Util.ReplaceColor(246f, 142f, 20f, 255f);
		}

		// Objects get their bars shown, strongpoints are skipped by ShowHpBar's early return, and
		// other units start with hidden bars until RefreshHp sees a ratio other than 1.
		ShowHpBar((_charEntity._myStats.type == eUnitType.Object) || (_charEntity._myStats.type == eUnitType.Strongpoint));

		this.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);

		UpdateText();
	}

	public void RefreshHp(bool tween = true)
	{
		UpdateText();
		// With hp 30 and _beforeHp 120 this gives 0.25, so the front bar becomes a quarter of
		// _hpBarScaleX wide.
		float scaleX = (float)_charEntity._myStats.hp / (float)_charEntity._beforeHp;
		// A float 0/0 is NaN, which fails every comparison below, so this case is forced to 0.
		if ((_charEntity._myStats.hp == 0) && (_charEntity._beforeHp == 0))
		{
			scaleX = 0;
		}

		if (scaleX < 0)
			scaleX = 0;
		
		if (scaleX == 0)
		{
			this.gameObject.SetActive(false);
			return;
		}
		else
		{
			this.gameObject.SetActive(true);

		}

		// A full bar keeps its current visibility; any other ratio reveals the bars and, for units
		// other than objects and strongpoints, the grade star.
		if (scaleX != 1f)
		{
			ShowHpBar(true);
			if ((_charEntity._myStats.type != eUnitType.Object) && (_charEntity._myStats.type != eUnitType.Strongpoint))
			{
				ShowGrade(true);
			}
		}
		if (_hpBar == null)
		{
			return;
		}

		// The front bar jumps to its new width at once, while the second bar follows it through a
		// 0.45 second linear tween or, without tweening, instantly.
		_hpBar.localScale = new Vector2(_hpBarScaleX * scaleX, _hpBar.localScale.y);
		if (tween)
		{
			// The sequence made in Init has already run, so it takes no more tweens; each hit
			// stops the trail still running and starts a new one from where the bar is now.
			_hpBar2.DOKill();
			_hpBar2.DOScaleX(_hpBarScaleX * scaleX, 0.45f).SetEase(Ease.Linear);
		}
		else
		{
			_hpBar2.localScale = new Vector2(_hpBarScaleX * scaleX, _hpBar2.localScale.y);
		}
	}

	public void ShowHpBar(bool show)
	{
		// While an entity is set, a strongpoint's bars are never shown by this method, but they
		// can still be hidden.
		if (show && _charEntity != null && _charEntity._myStats.type == eUnitType.Strongpoint)
		{
			return;
		}

		{
			if (show)
			{
				this.gameObject.SetActive(true);
			}

			_hpBar.gameObject.SetActive(show);
			_hpBar2.gameObject.SetActive(show);
			_hpBarBg.gameObject.SetActive(show);
			if (_charEntity._spineMesh != null)
			{
				_cvsText.gameObject.SetActive(show);
			}

			// When the bars are shown the star sits just left of them; when they are hidden it
			// moves to _centerPosx.
			if (show)
			{
				_sprGrade.transform.localPosition = new Vector2(-0.07f, 0);
			}
			else
			{
				_sprGrade.transform.localPosition = new Vector2(_centerPosx, 0);
			}
		}
	}

	public void ShowGrade(bool show)
	{
		_sprGrade.gameObject.SetActive(show);
	}
}
