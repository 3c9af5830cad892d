using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Small card thumbnail; it hides itself when the card is not found in the spec data.
/// </summary>
public class CellCardThum : MonoBehaviour
{
    // View Data
    public Image _imgRateBg;
    public Image _imgThum;

    public void Init( eCard cardType )
    {
        CardBasic bd = MNSpecData.instance.GetCardData(cardType);

        if (bd == null)
        {
            gameObject.SetActive(false);
            return;
        }
        gameObject.SetActive(true);

		// The thumbnail sprite name is the card enum name plus "_s".
		string imgName = bd.eCard.ToString() + "_s";
        _imgThum.sprite = MNRes.instance.GetThumSprite( imgName );

        // Rank starts at 1 while the background table starts at 0, so rank 3 uses entry 2.
        _imgRateBg.sprite = MNRes.instance.GetRateBgSmall( bd.rank - 1 );
    }

    /// <summary>
    /// CardBasic 로 가지는 변수의 카드 idx(cardBasic 의 _id)를 넣어줘서 쓰임.
    /// GS 저장 시 recall 필드의 값으로 카드 idx 로 가지고 있어서 그것을 받아 UI 상태를 초기화하는데 사용.
    /// </summary>
    public void Init( int cardIdx )
    {
        // Same as the eCard overload, but the card is looked up by index.
        CardBasic bd = MNSpecData.instance.GetCardData(cardIdx);

        if (bd == null)
        {
            gameObject.SetActive(false);
            return;
        }
        gameObject.SetActive(true);

        string imgName = bd.eCard.ToString() + "_s";
        _imgThum.sprite = MNRes.instance.GetThumSprite(imgName);

        _imgRateBg.sprite = MNRes.instance.GetRateBgSmall(bd.rank - 1);
    }
}
