/*
 * Pages a ScrollRect horizontally between fixed content X positions. Init sets the starting page
 * and snaps the content there. After that, the drag's direction from OnBeginDrag to OnEndDrag
 * picks the previous or next page in ChangePage. ChangePage updates the shared selected index
 * through UpdateDeckPoint, tweens the content, fires onPageChange with the new index and refreshes
 * the arrows.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public partial class PageScroll : MonoBehaviour, IDragHandler, IEndDragHandler, IBeginDragHandler
{
    public ScrollRect _scrollRect;
    // Content X position of each page.
    public float[] _contentPosXList;
    // One dot a page; only the selected page's dot is shown.
    public Image[] _deckDotList;
    public GameObject leftArrow;
    public GameObject rightArrow;
    public evPageChange onPageChange = new evPageChange();

    int _selectIdx;
    Vector2 _beginPos;

    void Start () {

	}
	#region Drag Page View
	public void Init ( int idx = 0 ){
        _selectIdx = idx;
        // Snaps straight to the page with no tween, keeping the current Y.
        _scrollRect.content.localPosition = new Vector2(_contentPosXList[_selectIdx], _scrollRect.content.localPosition.y);
        UpdateDeckPoint (_selectIdx,true);

        int _curDeckCount = GameUtils.GetMaxDeckCount ();
        // Only the first three dots are handled; each dot's grandparent object is shown when its
        // index is below the deck count.
        for (int i = 0; i < 3; ++i) {
            if (i < _curDeckCount) {
                _deckDotList [i].transform.parent.parent.gameObject.SetActive (true);
            } else {
                _deckDotList [i].transform.parent.parent.gameObject.SetActive (false);
            }
        }
        RefreshArrow();
    }
    public void RefreshArrow()
    {
        // For example, a deck count of 2 with three positions gives 1, so the right arrow hides on
        // page 1.
        int _maxPos = Mathf.Min(GameUtils.GetMaxDeckCount() - 1, _contentPosXList.Length - 1);   
        leftArrow.SetActive(true);
        rightArrow.SetActive(true);
        if (_selectIdx == 0)
        {
            leftArrow.SetActive(false);
        }
        if (_selectIdx == _maxPos)
        {
            rightArrow.SetActive(false);
        }
    }
    public void OnDrag (PointerEventData p ){
    }
    public void OnEndDrag (PointerEventData p ){
        if (!this._scrollRect.enabled)
            return;

        // A positive X difference means the pointer moved right, which goes to the previous page;
        // zero or negative goes to the next.
        if ( p.position.x - _beginPos.x > 0){
            ChangePage (true);
        } else {
            ChangePage (false);
        }
    }
    public void ChangePage ( bool left ){
        int _maxPos = Mathf.Min(GameUtils.GetMaxDeckCount() - 1, _contentPosXList.Length - 1);
        Debug.Log("ChangePage " + left + " // " + _selectIdx + " // " + _maxPos);
        if (!this._scrollRect.enabled)
            return;

        if ( left ){
            if ( _selectIdx == 0){
                return;
            }
            UpdateDeckPoint (_selectIdx-1,false);
        } else {
            if ( _selectIdx == _maxPos ){
                return;
            }
            UpdateDeckPoint (_selectIdx+1,false);
        }

        MGSound.instance.playEff ("tws_sfx_ingame_card_move", 1.0f, false);
        _scrollRect.StopMovement ();
        // _selectIdx was already updated by UpdateDeckPoint above, so this tweens to the new page
        // over half a second.
        _scrollRect.content.DOLocalMoveX (_contentPosXList[_selectIdx],0.5f );

        onPageChange.Invoke (_selectIdx);
        RefreshArrow();
    }
    public void UpdateDeckPoint ( int curIdx, bool init = false ){
        DotScaleClear ();
        _selectIdx = curIdx;
        if (_deckDotList.Length != 0)
        {
            _deckDotList[_selectIdx].gameObject.SetActive(true);
        }
    }
    public void DotScaleClear (){
        for ( int i = 0; i < _deckDotList.Length; i++ ){
            _deckDotList[i].gameObject.SetActive(false);
        }
    }
    public void OnBeginDrag (PointerEventData p){
        if (!this._scrollRect.enabled)
            return;

        _beginPos = p.position;
    }
    [System.Serializable]
    public class evPageChange : UnityEvent<int>{}
    #endregion
}
