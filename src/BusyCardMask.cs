/*
 * Sets up the overlay on a card that is busy or blocked. It shows either an icon with a text label
 * or a condition panel, depending on the card state. Init must be called again whenever the state
 * changes, because each case shows only the parts it uses.
 */
using UnityEngine;
using UnityEngine.UI;

public class BusyCardMask : MonoBehaviour
{
    [SerializeField] Image _icon;
    [SerializeField] Text _label;
    [SerializeField] DispatchCondition _condition;

    /// <summary>
    /// Modes not covered by the switch leave visibility as it was, but SetNativeSize still runs on
    /// the current sprite.
    /// </summary>
    public void Init(CardState mode, int conditionType = 0, int conditionValue = 1)
    {
        switch (mode)
        {
            case CardState.InBattleDeck :
                {
                    _condition.gameObject.SetActive(false);
                    _icon.gameObject.SetActive(true);
                    _label.gameObject.SetActive(true);

                    _icon.sprite = ResourceLoader.LoadSprite(SpriteName.UI_icon_deck);
                    // The spec text is used as a format string, and conditionValue is wrapped in a
                    // colour tag as its {0} argument.
                    _label.text = string.Format( MNSpecData.instance.GetText(4), "<color=#FFB901>" + conditionValue + "</color>");
                    break;
                }
            case CardState.InDispatchDeck:
                {
                    _condition.gameObject.SetActive(false);
                    _icon.gameObject.SetActive(true);
                    _label.gameObject.SetActive(true);

                    _icon.sprite = ResourceLoader.LoadSprite(SpriteName.img_icon_dispatch);
                    _label.text = MNSpecData.instance.GetText(1733);        // 파견 중
                    break;
                }
            // 스테이지 입장에 필요한 출전 횟수 부족
            case CardState.NoAbleToUse:
                {
                    _condition.gameObject.SetActive(true);
                    _icon.gameObject.SetActive(false);
                    _label.gameObject.SetActive(false);
                    // The condition panel does its own display; icon and label stay hidden for
                    // this state.
                    _condition.Init(conditionType, conditionValue);
                    break;
                }
        }

        // Sizes the icon to its sprite's pixel dimensions, because the two deck sprites may differ
        // in size.
        _icon.SetNativeSize();
    }
}
