/*
 * Serializable deck record: slot ids plus the chosen skill and general.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class UserDeckData
{
    public int deck_idx;
    public List<int> slotList = new List<int>();
    public int skill_idx;
    public int general_idx;
    public string reg_date;
}
