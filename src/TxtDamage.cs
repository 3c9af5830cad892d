/*
 * Shows a floating damage number. Init sets the text, colour and font size and offsets the label
 * randomly. It then plays a DOTween sequence that makes the number pop, rise and fade, and finally
 * returns the object to MNObjectPool under "TxtDamage". Enabling or disabling the object resets
 * the text to transparent white.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class TxtDamage : MonoBehaviour
{
	public Text _txt;

	public void OnEnable()
	{
		if (_txt != null)
		{
			_txt.color = new Color(1, 1, 1, 0);
		}
		
	}
	private void OnDisable()
	{
		if (_txt != null)
		{
			_txt.color = new Color(1, 1, 1, 0);
		}
	}

	public void Init(int damage, bool critical = false, Color txtColor = default(Color))
	{
		this.transform.SetAsFirstSibling();
		this.transform.localPosition = new Vector2(this.transform.localPosition.x + UnityEngine.Random.RandomRange(-20,20), this.transform.localPosition.y + 30 + UnityEngine.Random.RandomRange(-10, 10));
		// A default Color is all zeros, so passing no colour, or a fully transparent black, falls
		// back to red for critical hits and white otherwise.
		if (Equals(txtColor,default(Color)))
		{
			if (critical)
			{
				_txt.color = new Color(1, 0, 0, 1f);
			}
			else
			{
				_txt.color = new Color(1, 1, 1, 1f);
			}
		}
		else
		{
			_txt.color = txtColor;
		}

		if (PlayerPrefEx.getInt("CameraZoom", 0) == 0)
		{
			_txt.fontSize = 30;
		}
		else
		{
			_txt.fontSize = 28;
		}

		if (critical)
		{
			_txt.text = string.Format("CRIT {0}",damage);
		}
		else
		{
			_txt.text = damage.ToString();
		}

		Sequence seq = DOTween.Sequence();
		seq.Append(_txt.transform.DOScale(new Vector3(1.4f, 1.4f, 1), 0.15f));
		seq.Join(_txt.transform.DOScale(new Vector3(1f, 1f, 1), 0.3f));
		// The number rises by its font size, 30 or 28 units depending on the CameraZoom
		// preference.
		seq.Join(_txt.transform.DOLocalMoveY(_txt.transform.localPosition.y + _txt.fontSize, 0.3f));
		seq.Append(DOTween.To(() => _txt.color, x => _txt.color = x, new Color(1, 1, 1, 0), 0.3f));
		seq.AppendCallback(() =>
		{
			MNObjectPool.Instance.PushToPool("TxtDamage", this.gameObject);
		});
		
	}
}
