/*
 * Sizes a background image's width to fit its Text. The width is the sum of each character's
 * advance in the font at the text's size and style, plus _padding. The text and color properties
 * forward to the Text component and fall back to defaults when it is unassigned.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class TextBgResizer : MonoBehaviour
{
    /// <summary>
    /// Assigning runs Refresh, so a null or empty value keeps the old text but still resizes.
    /// </summary>
    public string text { set { Refresh( value ); } get { if( _text == null ) return string.Empty; return _text.text; } }
    public Color color
    {
        set
        {
            if( _text == null ) return;
            _text.color = value;
        }
        get
        {
            if( _text == null ) return Color.white;
            return _text.color;
        }
    }


    public void Refresh( string text )
    {
        if( _img == null || _text == null ) return;

        if(!string.IsNullOrEmpty(text))
        {
            _text.text = text;
        }

        int width = 0;
        var font = _text.font;
        CharacterInfo info = new CharacterInfo();
        var cs = _text.text.ToCharArray();
        // Characters are requested into the font texture first, so GetCharacterInfo has glyph data
        // to return.
        font.RequestCharactersInTexture(_text.text, _text.fontSize, _text.fontStyle);
        
        for ( int i = 0; i < cs.Length; ++i )
        {
            font.GetCharacterInfo( cs[i], out info, _text.fontSize, _text.fontStyle );
            width +=  info.advance;
        }
        var sizeDelta = _img.rectTransform.sizeDelta;
        float realSize  = width + _padding;
        // With _keepMaxSize the width only grows: advances summing to 120 with padding 20 give
        // 140, but an image already 160 wide stays 160.
        if ( _keepMaxSize )
        {
            if ( sizeDelta.x < realSize)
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
