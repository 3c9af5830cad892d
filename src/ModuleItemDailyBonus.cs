/*
 * Daily bonus entry that uses ModuleItem's child lookup and Refresh unchanged.
 */
#pragma warning disable 0414
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Firebase; 

public class ModuleItemDailyBonus : ModuleItem
{
    public ModuleItemDailyBonus() {
    } 
}
