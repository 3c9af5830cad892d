/*
 * Sizes a background image's width to fit a Text's rendered string: Refresh sets the text, adds up
 * each glyph's advance at the Text's font size and style, and adds padding. With _keepMaxSize set,
 * the image only ever grows.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextBgResizer : MonoBehaviour
{
	[SerializeField]
	private Text _text;

	[SerializeField]
	private Image _img;

	public float _padding;

	public bool _keepMaxSize;

	public string text
	{
		get
		{
			if (null == _text)
			{
				return string.Empty;
			}
			return _text.text;
		}
		set
		{
			Refresh(value);
		}
	}

	public Color color
	{
		set
		{
			if (!(_text == null))
			{
				_text.color = value;
			}
		}
		get
		{
			if (_text == null)
			{
				return Color.white;
			}
			return _text.color;
		}
	}

	public void Refresh(string text)
	{
		if (_img == null || _text == null)
		{
			return;
		}
		// A null or empty argument keeps the current text, but the width is still recomputed from
		// it.
		if (!string.IsNullOrEmpty(text))
		{
			_text.text = text;
		}
		int width = 0;
		Font font = _text.font;
		CharacterInfo info = default(CharacterInfo);
		char[] chars = _text.text.ToCharArray();
		// Requested first so that glyph info for these characters at this size and style is
		// available to GetCharacterInfo.
		font.RequestCharactersInTexture(_text.text, _text.fontSize, _text.fontStyle);
		for (int i = 0; i < chars.Length; i++)
		{
			font.GetCharacterInfo(chars[i], out info, _text.fontSize, _text.fontStyle);
			width += info.advance;
		}
		Vector2 sizeDelta = _img.rectTransform.sizeDelta;
		// For example, advances of 10, 12 and 10 with padding 20 give a width of 52.
		float realSize = (float)width + _padding;
		if (_keepMaxSize)
		{
			if (sizeDelta.x < realSize)
			{
				sizeDelta.x = realSize;
			}
		}
		else
		{
			sizeDelta.x = realSize;
		}
		_img.rectTransform.sizeDelta = sizeDelta;
	}
}
