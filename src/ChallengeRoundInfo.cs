/*
 * Draws the challenge-round progress panel: it marks each round icon as current or cleared, tweens
 * a fill bar from the first icon to the current round's icon, and rebuilds the enemy deck preview
 * from the current stage data. RefreshRoundInfo does all of this. AddCard spawns each enemy card
 * and routes its click to OnClickDeckCell, which opens the card-info popup. A context-menu method
 * previews the bar width for a chosen icon index in the editor.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public partial class ChallengeRoundInfo : MonoBehaviour
{
    [SerializeField] private UIDeckCard _deckCardPrefab;
    [SerializeField] private GameObject _enemyDeckRoot;
    // The line between the round icons, widened up to the current round.
    [SerializeField] private Image _fillWay;
    [SerializeField] private ChallengeRoundIcon[] _icons;
    // Icon index the FillWay context menu previews.
    [SerializeField] private int wayCount;

    public void RefreshRoundInfo()
    {
        // round_next is treated as 1-based. Values of 0 or below are raised to 1 so that the index
        // currentClearCount - 1 used below is never negative.
        int currentClearCount = MNUserData.instance._challengeInfo.round_next;
        if (currentClearCount <= 0)
            currentClearCount = 1;

        int curGrade = 0;

        for (int i = 0; i < MNUserData.instance._challengeRoundList.Count; i++)
        {
            SpecChallengeRound specChallengeRound = MNUserData.instance._challengeRoundList[i];
            // Icon i is marked current when i equals round_next - 1, so round_next 3 marks index
            // 2. The cleared flag uses clear == 2, while curGrade counts clear == 1. _icons must
            // be at least as long as the round list.
            _icons[i].SetData(((currentClearCount - 1) == i), specChallengeRound.clear == 2, specChallengeRound.clear_time, i + 1);
            if (specChallengeRound.clear == 1)
                ++curGrade;
        }

        RectTransform curWayRect = _icons[currentClearCount - 1].GetComponent<RectTransform>();
        RectTransform zeroRect = _icons[0].GetComponent<RectTransform>();
        // The bar width is the horizontal distance between the two icons' anchored positions, so
        // on round 1 it is 0.
        float toPxWidth = curWayRect.anchoredPosition.x - zeroRect.anchoredPosition.x;

        Vector2 fillWayRectSize = _fillWay.rectTransform.sizeDelta;
        fillWayRectSize.x = toPxWidth;

        // The tween lasts 0.4 s per passed round, so round 4 animates for 1.2 s and round 1 has
        // zero duration.
        _fillWay.rectTransform.DOSizeDelta(fillWayRectSize, (currentClearCount - 1) * 0.4f);

        // Old enemy cards are removed before new ones are added, so repeated refreshes do not pile
        // up cards.
        foreach (Transform child in _enemyDeckRoot.transform)
            Destroy(child.gameObject);
        Stage curStageData = MNUserData.instance.GetStageData();
        if (curStageData != null)
        {
            // The enemy general is added first. Then enemyList and enemyLv are read in parallel by
            // index, so enemyLv needs at least as many entries as enemyList.
            AddCard(curStageData.EmgenIdx, curStageData.EmgenLv);
            for (int i = 0; i < curStageData.enemyList.Count; i++)
            {
                AddCard(curStageData.enemyList[i], curStageData.enemyLv[i]);
            }
        }
    }
    public void AddCard(int cardIndex, int level)
    {
        var userCardData = new UserCardData();
        userCardData.card_idx = cardIndex;
        userCardData.level = level;
        userCardData.isEnemy = true;

        var newCard = Instantiate(_deckCardPrefab);
        newCard.transform.SetParent(_enemyDeckRoot.transform);
        // After SetParent, childCount is past the last index, which puts the new card at the end.
        newCard.transform.SetSiblingIndex(_enemyDeckRoot.transform.childCount);
        newCard.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);

        // The lambda captures newCard, so each click hands its own card to OnClickDeckCell.
        newCard.Init(userCardData, () => { OnClickDeckCell(newCard); }, true);
    }
    public void OnClickDeckCell(UIDeckCard deckCard)
    {
        MNUI.instance.OnActiveCanvas(eCanavs.PopupCardInfo, true);
        PopupCardInfo.instance.Init(deckCard._cardData, eInGameType.Challenge);
    }

    [ContextMenu("FillWay")]
    private void TestFunc() 
    {
        // wayCount is not clamped and must be a valid index into _icons.
        RectTransform wayRect = _icons[wayCount].GetComponent<RectTransform>();
        RectTransform zeroRect = _icons[0].GetComponent<RectTransform>();
        float toPxWidth = wayRect.anchoredPosition.x - zeroRect.anchoredPosition.x;

        Vector2 fillWayRectSize = _fillWay.rectTransform.sizeDelta;
        fillWayRectSize.x = toPxWidth;

        _fillWay.rectTransform.DOSizeDelta(fillWayRectSize, wayCount * 0.4f);
    }
}
