/*
 * Fills a profile thumbnail, either from card data looked up by index or from a given sprite, and
 * can attach a click action.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public class UIProfileThum : MonoBehaviour
{
    [SerializeField]
    public Image _imgThum;

    [SerializeField]
    private Image _imgBg;
    public int _idx;
    public Button _btn;
    public Transform _transform;

	private void Awake()
	{
		_transform = transform;
	}

	public void Init(int profileIdx)
    {
        // Index 0 is read as card 1.
        if(profileIdx == 0)
        {
            profileIdx = 1;
        }
        Init(MNSpecData.instance.GetCardData(profileIdx));
    }

    public void Init()
    {
        // Uses the current user's profile image index, without the 0-to-1 mapping.
        Init(MNSpecData.instance.GetCardData(MNUserData.instance.profile_img));
    }

    public void Init(CardBasic cardBasic, UnityAction action, bool smallBg = false)
    {
        _idx = cardBasic.index;

        // General cards use the plain eCard name as the thumbnail key. Other types append "_00".
        if (cardBasic.type == eUnitType.General)
        {
            _imgThum.sprite = MNRes.instance.GetThumSprite(cardBasic.eCard.ToString());
        }
        else
        {
            _imgThum.sprite = MNRes.instance.GetThumSprite(cardBasic.eCard.ToString() + "_00");
        }
        
        // Ranks start at 1, so rank - 1 picks the background. smallBg chooses the small set.
        if(smallBg)
            _imgBg.sprite = MNRes.instance.GetRateBgSmall(cardBasic.rank - 1);
        else
            _imgBg.sprite = MNRes.instance.GetRateBgSprite(cardBasic.rank - 1);
        // The action is added to any listeners already on the button, so calling Init again adds
        // another one.
        _btn.onClick.AddListener(action);
    }

    public void Init(int idx, Sprite sprite, UnityAction action)
    {
        _idx = idx;

        _btn.onClick.AddListener(action);
        _imgThum.sprite = sprite;
    }

    /// <summary>
    /// Same as the overload above, but leaves the button's listeners untouched.
    /// </summary>
    public void Init(CardBasic cardBasic, bool smallBg = false)
    {
        _idx = cardBasic.index;

        if (cardBasic.type == eUnitType.General)
        {
            _imgThum.sprite = MNRes.instance.GetThumSprite(cardBasic.eCard.ToString());
        }
        else
        {
            _imgThum.sprite = MNRes.instance.GetThumSprite(cardBasic.eCard.ToString() + "_00");
        }

        if (smallBg)
            _imgBg.sprite = MNRes.instance.GetRateBgSmall(cardBasic.rank - 1);
        else
            _imgBg.sprite = MNRes.instance.GetRateBgSprite(cardBasic.rank - 1);
    }
}
