/*
 * Serializable records of a player's episode and stage progress, kept as plain public fields that
 * Unity serialization can fill.
 */
using System;
using UnityEngine;

[Serializable]
public class UserEpisode
{
    public int episode;
    public int mode;
    public int star_total;
    public int stage_total;
    public int star1;
    public int star2;
    public int star3;
    public int bonus;
    public int allclear;
    public string reg_date;
}

[Serializable]
public class UserStage
{
    public int index;
    public int clear;
    public int star_1;
    public int star_2;
    public int star_3;
    public int try_count;
    public int first_reward;
    public int first_check;
    public string reg_date;

    /// <summary>
    /// Sum of the three star fields.
    /// </summary>
    public int star_total => star_1 + star_2 + star_3;

    /// <summary>
    /// Copies only index, the stars and reg_date. clear, try_count and the reward fields keep their
    /// current values.
    /// </summary>
    public void CopyData(UserStage userStage)
    {
        index = userStage.index;
        star_1 = userStage.star_1;
        star_2 = userStage.star_2;
        star_3 = userStage.star_3;
        reg_date = userStage.reg_date;
    }
}
