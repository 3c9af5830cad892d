/*
 * Shows one row of deck cards in a dynamic scroll view. Each row holds a fixed set of UIDeckCard
 * containers, and SetData fills them from a list of UIDeckCardParam, hiding any unused ones. The
 * scroll view's onUpdateItem calls pass the row and the item index to every attached observer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


[Serializable]
public class UIDeckCardParam
{
    public UserCardData _userCardData;
    public UnityAction _call;
    public bool _isPossess = true;
    public bool _isGaugeActive = true;
    public bool _isDifferentGauge = false;
    public bool _isNotiIcon = false;
    public bool _showOpenEffect;
    public int _trait;
    public int _unlockLv;
    public CardStateParam _cardStateParam = new CardStateParam();
}

public class UIDeckCardRowItem : UnityEngine.EventSystems.UIBehaviour, Mosframe.IDynamicScrollViewItem
{
    [SerializeField] public UIDeckCard[] _containers;

    public Action<UIDeckCardRowItem, int> UpdateItemObserver;

    protected override void OnDestroy()
    {
        // Drops all observers, so a destroyed row no longer holds their delegates.
        UpdateItemObserver = null;
    }

    public void AttachObserver(Action<UIDeckCardRowItem, int> observer)
    {
        UpdateItemObserver += observer;
    }

    public void DetachObserver(Action<UIDeckCardRowItem, int> observer)
    {
        UpdateItemObserver -= observer;
    }

    public void onUpdateItem(int index)
    {
        if (UpdateItemObserver != null)
        {
            UpdateItemObserver(this, index);
        }
    }

    /// <summary>
    /// Params beyond the container count are ignored. With 4 containers and 2 params, slots 2 and 3
    /// are hidden. A param without card data leaves its slot active and only logs an error.
    /// </summary>
    public void SetData(List<UIDeckCardParam> param)
    {
        for (var i = 0; i < _containers.Length; i++)
        {
            if (i < param.Count)
            {
                _containers[i].gameObject.SetActive(true);

                if (param[i]._userCardData != null)
                {
                    _containers[i].Init(param[i]._userCardData, param[i]._call, param[i]._isPossess, param[i]._isGaugeActive, param[i]._isDifferentGauge, param[i]._isNotiIcon, param[i]._showOpenEffect, false, param[i]._cardStateParam);
                }
                else
                {
                    Debug.LogError("Can't add deck info to scroll view item.");
                }
            }
            else
            {
                _containers[i].gameObject.SetActive(false);
            }
        }
    }

    public UIDeckCard GetDeckCard(int cardIndex)
    {
        // Returns the first container whose card data has the given index, or null if none
        // matches.
        for(var i = 0; i < _containers.Length; i++)
        {
            if(_containers[i]._cardData.card_idx == cardIndex)
            {
                return _containers[i];
            }
        }
        return null;
    }
}
