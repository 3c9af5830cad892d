/*
 * Marks one battle unit on the minimap. Init binds the unit and shows the cell. Each frame, Update
 * either returns the cell to the pool under the key "UIMiniMapCell" when the unit is missing, dead
 * or inactive, or recomputes its position ratio and its team sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIMiniMapCell : MonoBehaviour
{
	public CharCharacter _charUnit;

	float _d;
	float _b;
	float _c;
	public Image _imgCell;
    public Sprite[] _sprList;

    private void Awake()
	{
		_imgCell = GetComponent<Image>();
	}

	public void Init(CharCharacter charUnit)
	{
		_charUnit = charUnit;

		gameObject.SetActive(true);

		_imgCell.color = Color.white;

		SetPosition();
	}

	private void Update()
	{
		if (_charUnit == null || (_charUnit != null && _charUnit._myStats.hp <= 0) || (_charUnit != null && !_charUnit.gameObject.activeSelf))
		{
			MNObjectPool.Instance.PushToPool("UIMiniMapCell", gameObject);
			return;
		}
		SetPosition();
	}

	private void SetPosition()
	{
		if (MNBattle.instance._myBaseChar._transform == null)
		{
			return;
		}

		// _b is the span between the two bases and _d is the unit's distance from the player's
		// base. For example, bases at -10 and 10 give _b 20, and a unit at 0 gives _d 10 and _c
		// 0.5.
		_b = Mathf.Abs(MNBattle.instance._myBaseChar._transform.position.x) + Mathf.Abs(MNBattle.instance._enemyBaseChar._transform.position.x);
		_d = _charUnit._transform.position.x + Mathf.Abs(MNBattle.instance._myBaseChar._transform.position.x);
		_c = _d / _b;

		if (_charUnit._teamType == eTeamType.Enemy)
		{
			_imgCell.sprite = _sprList[0];
			_imgCell.color = Color.white;
		}
		else if (_charUnit._teamType == eTeamType.My)
        {
			_imgCell.sprite = _sprList[1];
			_imgCell.color = Color.white;
		}
		else
		{
			// Units on neither team keep their current sprite, tinted yellow.
			_imgCell.color = Color.yellow;
		}
	}
}
