/*
 * Episode reward entry that uses ModuleItem's child lookup and Refresh unchanged.
 */
using UnityEngine;
using UnityEngine.UI; 
using Firebase;


public class ModuleItemEpisodeReward : ModuleItem
{
    public ModuleItemEpisodeReward() {
    }
}
