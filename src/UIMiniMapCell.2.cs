/*
 * Marks one battle unit on the minimap. Init binds the unit, and each frame Update either returns
 * the cell to the object pool or recomputes its position ratio and sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class UIMiniMapCell : MonoBehaviour
{
	private void Awake()
    {
		_imgCell = GetComponent<Image>();
	}

    public void Init(CharCharacter charUnit)
    {
        _charUnit = charUnit;

        this.gameObject.SetActive(true);
        _imgCell.color = Color.white;
        SetPosition();
    }

    private void Update()
    {
        // A missing, dead (hp 0 or below) or inactive unit sends this cell back to the
        // "UIMiniMapCell" pool.
        if (_charUnit == null ||(_charUnit != null && _charUnit._myStats.hp <= 0) || (_charUnit != null && !_charUnit.gameObject.activeSelf))
        {
            MNObjectPool.Instance.PushToPool("UIMiniMapCell", this.gameObject, null);
        }
        else
        {
            SetPosition();
        }
    }

    private void SetPosition()
    {
        if (MNBattle.instance._myBaseChar._transform == null)
        {
            return;
        }

        // With my base at x = -10, the enemy base at x = 10 and the unit at x = 0: _b = 20, _d =
        // 10, so _c = 0.5, the unit's fraction of the way from my base.
        _b = Mathf.Abs(MNBattle.instance._myBaseChar._transform.position.x) + Mathf.Abs(MNBattle.instance._enemyBaseChar._transform.position.x);
        _d = (_charUnit._transform.position.x) + Mathf.Abs(MNBattle.instance._myBaseChar._transform.position.x);
        _c = _d / _b;
        if (_charUnit._teamType == eTeamType.Enemy)
        {
            _imgCell.sprite = _sprList[0];
            _imgCell.color = Color.white;
        }
        else if(_charUnit._teamType == default(eTeamType))
        {
            _imgCell.sprite = _sprList[1];
            _imgCell.color = Color.white;
        }
        else
        {
            _imgCell.color = Color.yellow;
        }        
    }
}
