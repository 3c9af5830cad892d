/*
 * Holds the user_start_data response as plain serializable fields. It has scalar profile,
 * currency, energy, tutorial, option and payment values, followed by the nested daily info, deck
 * list, episode list, talent list and access info. Its fields are filled by name, so each field
 * name must match its response key.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Result of user_start_data: the profile MNUserData.SetUserStartData copies, and the lists
/// MNNetwork hands on (daily bonus, decks, episodes, talents, play-time reward).
/// </summary>
[Serializable]
public class PacketDataUserStartDataResult
{
    public int ca_uid;
    public string nickname;
    public int level;
    public int exp;
    /// <summary>
    /// Gold and jewel are double, the type Util.GetThousandCommaText takes when it shows them.
    /// </summary>
    public double gold;
    public double jewel;
    public int energy;
    public int max_energy;
    public int energy_process_time;
    /// <summary>
    /// The energy refresh time comes in two forms: as text here and as Unix seconds in the next
    /// field.
    /// </summary>
    public string refresh_energy_time;
    public int unix_refresh_energy_date;
    public int sp;
    public int star;
    public int w_stone;
    public int add_w_stone;
    public int sw_stone;
    public int add_sw_stone;
    public int w_stone_double;
    public int add_w_stone_double;
    public int use_w_stone_double;
    public int arena_ticket;
    public int add_arena_ticket;
    public int use_arena_ticket;
    public int current_stage;
    public int final_stage;
    public int last_stage;
    public int deck_idx;
    public int profile_img;
    public int tutorial_step;
    public int tutorial_step_arena;
    public int option_bgm;
    public int option_sound;
    public int option_noti_action;
    public int option_noti_general;
    public int pay_cnt;
    public int pay_total;
    public float pay_price;
    public string pay_date;
    public int pay_type;
    public string reg_date;
    public string now_date;
    public string last_access_date;
    public int pve_win_count;
    public int add_win_count;
    public PacketDataUserDailyInfo daily_info;
    public List<PacketDataUserDeckItem> user_deck;
    public List<PacketDataUserEpisodeItem> episode_info;
    public List<characteristicData> attribute_info;
    public int attribute_page;
    public int attribute_page_cnt;
    public PacketDataSpecAccessInfo access_info;
}
