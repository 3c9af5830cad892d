/*
 * A thrown stone that arcs to a target and, on arrival, applies a Pig crowd-control effect to it.
 * Init shows the model for _stoneIdx and picks the effect's duration. MoveStone flies the path and
 * then returns the object to the pool.
 */
using UnityEngine;
using DG.Tweening;

public class CharTransmuterStone : CharCharacter
{
    public GameObject[] _goStoneList;
    public int _stoneIdx;

    public CardBasic _transmuterData;

    private float _time;

    public override void Init()
    {
        base.Init();

        for( int i = 0; i < _goStoneList.Length; ++i )
        {
            // Only the model matching _stoneIdx stays active.
            _goStoneList[i].SetActive( i == _stoneIdx );
        }

        // Indexes 0, 1 and 2 map to SkPer2, SkPer3 and SkPer4. Any other index leaves _time
        // unchanged.
        if( _stoneIdx == 0 )
        {
            _time = _transmuterData.SkPer2;
        }
        if( _stoneIdx == 1 )
        {
            _time = _transmuterData.SkPer3;
        }
        if( _stoneIdx == 2 )
        {
            _time = _transmuterData.SkPer4;
        }

        MoveStone();
    }

    void MoveStone()
    {
        // The path runs from the start point up through two points 2 and 4 units above the stone,
        // then curves down onto the target's center.
        Vector3[] pathPointList = new Vector3[] 
        {
            _startTarget.position,
            new Vector3( transform.position.x, transform.position.y + 2.0f, transform.position.z ),
            new Vector3( transform.position.x, transform.position.y + 4.0f, transform.position.z ),
            _csCharTarget._centerPos.position            
        };
        // Tagged with this object as its id so the tween can be killed by that id.
        transform.DOPath( pathPointList, 0.7f, PathType.CatmullRom, PathMode.TopDown2D, 1, null ).SetId( this ).SetEase( Ease.InCirc ).OnComplete( () =>
        {
            if( _csCharTarget._myStats.hp > 0 )
            {
                if( _csCharTarget._ccPig != null )
                {
                    // A target already holding a Pig effect is removed from the pig list, and no
                    // new effect is added.
                    MNBattle.instance.PigListRemove( _csCharTarget );
                    MNObjectPool.Instance.PushToPool( "TransmuterStone", _gameObject );
                    // Returns early because the stone has just been pooled.
                    return;
                }
                else if( _csCharTarget._ccSkill != null )
                {
                    CCData ccData = new CCData();
                    ccData._type = eCCType.Pig;
                    ccData._time = _time;
                    // The value shrinks by a percentage for each ability level. For example,
                    // LvAy1V 5 at level 2 gives 1 − 0.1 = 0.9.
                    ccData._value = 1.0f - ( _transmuterData.LvAy1V * _transmuterData.UserAbilLv1 * 0.01f );

                    _csCharTarget._ccSkill.AddCC( ccData );
                }
            }
            else
            {
                MNBattle.instance.PigListRemove( _csCharTarget );
            }

            MNObjectPool.Instance.PushToPool( "TransmuterStone", _gameObject );
        } ).SetId( this );
    }
}
