/*
 * Static helpers that turn game identifiers into assets: box sprites chosen by box index and part
 * state, sprites named by a SpriteName member or a string, prefabs from Resources by PrefabName,
 * and currency reward icons chosen by amount from spec rows. Each sprite lookup ends in
 * MNRes.instance.GetUiSprite with the enum member's name, so every SpriteName member has to match
 * a sprite name there. Currency icons depend on the SpriteName members from reward_coin00 onward
 * following the same order as the rows of MNSpecData.instance._specCurrencyList.
 */
using UnityEngine;
using System.Collections.Generic;
public class ResourceLoader : MonoBehaviour
{
    /// <summary>
    /// state picks the part: 0 is the bottom, 1 the top, 2 the opened top and 3 the whole box. For
    /// example, index 3 with state 2 gives img_chest_01_top_opened.
    /// </summary>
    public static Sprite LoadBoxPartSprite(int boxSprIndex, int state = 0)
    {
        // Kept when a listed case gets a state outside 0 to 3, or when the default branch gets any
        // state other than 0 to 2.
        SpriteName   spriteName = SpriteName.Box_Bonus_open;
        switch (boxSprIndex)
        {           
            // Indices 1 and 10 share one chest family; its bottom sprite is named
            // img_chest_0_bottom while the other three parts use chest_00.
            case 1:
            case 10:
                if (0 == state)
                    spriteName = SpriteName.img_chest_0_bottom;
                else if (1 == state)
                    spriteName = SpriteName.img_chest_00_top;
                else if (2 == state)
                    spriteName = SpriteName.img_chest_00_top_opened;
                else if (3 == state)
                    spriteName = SpriteName.img_chest_00;
                break;

            // Indices 2 and 4 both give the bonus box sprites.
            case 2:
            case 4:
                if (0 == state)
                    spriteName = SpriteName.img_box_bonus_bottom;
                else if (1 == state)
                    spriteName = SpriteName.img_box_bonus_top;
                else if (2 == state)
                    spriteName = SpriteName.img_box_bonus_top_opened;
                else if (3 == state)
                    spriteName = SpriteName.img_box_bonus;
                break;

            case 3:
                if (0 == state)
                    spriteName = SpriteName.img_chest_01_bottom;
                else if (1 == state)
                    spriteName = SpriteName.img_chest_01_top;
                else if (2 == state)
                    spriteName = SpriteName.img_chest_01_top_opened;
                else if (3 == state)
                    spriteName = SpriteName.img_chest_01;
                break;
            //BOX_NORMAL[이벤트 Box List - NORMAL]
            case 5:
                if (0 == state)
                    spriteName = SpriteName.img_box_normal_bottom;
                else if (1 == state)
                    spriteName = SpriteName.img_box_normal_top;
                else if (2 == state)
                    spriteName = SpriteName.img_box_normal_top_opened;
                else if (3 == state)
                    spriteName = SpriteName.img_box_normal;
                break;
            //BOX_HARD [이벤트 Box List - HARD]
            case 6:
                if (0 == state)
                    spriteName = SpriteName.img_box_hard_bottom;
                else if (1 == state)
                    spriteName = SpriteName.img_box_hard_top;
                else if (2 == state)
                    spriteName = SpriteName.img_box_hard_top_opened;
                else if (3 == state)
                    spriteName = SpriteName.img_box_hard;
                break;
           //BOX_VERYHARD [이벤트 Box List - VERYHARD]
            case 7:
                if (0 == state)
                    spriteName = SpriteName.img_box_extreme_bottom;
                else if (1 == state)
                    spriteName = SpriteName.img_box_extreme_top;
                else if (2 == state)
                    spriteName = SpriteName.img_box_extreme_top_opened;
                else if (3 == state)
                    spriteName = SpriteName.img_box_extreme;
                break;
            //BOX_LEGEND [이벤트 Box List - LEGEND]
            case 8:
                if (0 == state)
                    spriteName = SpriteName.img_box_master_bottom;
                else if (1 == state)
                    spriteName = SpriteName.img_box_master_top;
                else if (2 == state)
                    spriteName = SpriteName.img_box_master_top_opened;
                else if (3 == state)
                    spriteName = SpriteName.img_box_master;
                break;
            case 9:
                if (0 == state)
                    spriteName = SpriteName.img_chest_02_bottom;
                else if (1 == state)
                    spriteName = SpriteName.img_chest_02_top;
                else if (2 == state)
                    spriteName = SpriteName.img_chest_02_top_opened;
                else if (3 == state)
                    spriteName = SpriteName.img_chest_02;
                break;
            // Box 00
            case 11:
                if (0 == state)
                    spriteName = SpriteName.img_box_shop00_bottom;
                else if (1 == state)
                    spriteName = SpriteName.img_box_shop00_top;
                else if (2 == state)
                    spriteName = SpriteName.img_box_shop00_top_opened;
                else if (3 == state)
                    spriteName = SpriteName.img_box_shop00;
                break;
            // Box 01
            case 12:
                if (0 == state)
                    spriteName = SpriteName.img_box_shop01_bottom;
                else if (1 == state)
                    spriteName = SpriteName.img_box_shop01_top;
                else if (2 == state)
                    spriteName = SpriteName.img_box_shop01_top_opened;
                else if (3 == state)
                    spriteName = SpriteName.img_box_shop01;
                break;
            // Box 02
            case 13:
                if (0 == state)
                    spriteName = SpriteName.img_box_shop02_bottom;
                else if (1 == state)
                    spriteName = SpriteName.img_box_shop02_top;
                else if (2 == state)
                    spriteName = SpriteName.img_box_shop02_top_opened;
                else if (3 == state)
                    spriteName = SpriteName.img_box_shop02;
                break;
            // Challenge Box 00
            case 15:
                if (0 == state)
                    spriteName = SpriteName.img_box_challenge01_bottom;
                else if (1 == state)
                    spriteName = SpriteName.img_box_challenge01_top;
                else if (2 == state)
                    spriteName = SpriteName.img_box_challenge01_opened;
                else if (3 == state)
                    spriteName = SpriteName.img_box_challenge01;
                break;
            // Challenge Box 01
            case 16:
                if (0 == state)
                    spriteName = SpriteName.img_box_challenge02_bottom;
                else if (1 == state)
                    spriteName = SpriteName.img_box_challenge02_top;
                else if (2 == state)
                    spriteName = SpriteName.img_box_challenge02_opened;
                else if (3 == state)
                    spriteName = SpriteName.img_box_challenge02;
                break;
            // Challenge Box 02
            case 17:
                if (0 == state)
                    spriteName = SpriteName.img_box_challenge03_bottom;
                else if (1 == state)
                    spriteName = SpriteName.img_box_challenge03_top;
                else if (2 == state)
                    spriteName = SpriteName.img_box_challenge03_opened;
                else if (3 == state)
                    spriteName = SpriteName.img_box_challenge03;
                break;
            // Challenge Box 03
            case 18:
                if (0 == state)
                    spriteName = SpriteName.img_box_challenge04_bottom;
                else if (1 == state)
                    spriteName = SpriteName.img_box_challenge04_top;
                else if (2 == state)
                    spriteName = SpriteName.img_box_challenge04_opened;
                else if (3 == state)
                    spriteName = SpriteName.img_box_challenge04;
                break;
            // Any unlisted index, such as 0, 14 or 19, uses the master box parts for states 0 to
            // 2. State 3 has no branch here and keeps Box_Bonus_open, so LoadBoxSpriteByIndex
            // returns Box_Bonus_open for those indices.
            default:
                if (0 == state)
                    spriteName = SpriteName.img_box_master_bottom;
                else if (1 == state)
                    spriteName = SpriteName.img_box_master_top;
                else if (2 == state)
                    spriteName = SpriteName.img_box_master_top_opened;
                break;
        }
        // The enum member's name is used as the sprite key.
        return MNRes.instance.GetUiSprite(spriteName.ToString());
    }

    /// <summary>
    /// Returns the whole-box image (state 3) through LoadBoxSpriteByIndex.
    /// </summary>
    public static Sprite LoadBoxSpriteForEffect(int boxSprIndex, bool isOpen = true)
    {        
        return LoadBoxSpriteByIndex(boxSprIndex);
    }

    public static Sprite LoadBoxSpriteByIndex(int boxSprIndex)
    {
        return LoadBoxPartSprite(boxSprIndex, 3);
    }

    /// <summary>
    /// Turns the enum into its member name and passes it to the string overload.
    /// </summary>
    public static Sprite LoadSprite(SpriteName name)
    {
        return ResourceLoader.LoadSprite(name.ToString());
    }

    public static Sprite LoadSprite(string spriteName)
    {
        return MNRes.instance.GetUiSprite(spriteName);
    }

    /// <summary>
    /// The member name is used as a path under a Resources folder; Resources.Load returns null when
    /// no GameObject exists at that path.
    /// </summary>
    public static GameObject LoadPrefab(PrefabName name)
    {
        return Resources.Load<GameObject>(name.ToString());
    }

    /// <summary>
    /// Exp always gives its fixed icon. Any type outside the supported currency list logs an error
    /// and returns null, whatever the count.
    /// </summary>
    public static Sprite LoadCurrencySprite(eGoodsType type, int count)
    {
        if (eGoodsType.Exp == type)
            return LoadSprite(SpriteName.reward_xp);
        else if (eGoodsType.Gold != type && eGoodsType.Jewel != type && eGoodsType.Energy != type && eGoodsType.WSDouble != type && eGoodsType.WS != type && eGoodsType.StarWS != type && eGoodsType.ArenaTicket != type)
        {
            Debug.LogError("Invalid the currency type. = " + type);
            return null;
        }

        // from and to bound an inclusive range of rows in _specCurrencyList, and after the loop
        // the matched row is also the sprite offset. result stays -1 when no row matches.
        int result = -1;
        int from = 0;
        int to = 4;
        int tmpCurrencyCount = MNSpecData.instance._specCurrencyList.Count;

        // Each currency has a fixed block of rows: Gold 0–4, Jewel 5–9, Energy 10–14 and
        // ArenaTicket 18–22, plus one row each for StarWS (15), WS (16) and WSDouble (17).
        if(eGoodsType.Gold == type)
        {
            from = 0; to = 4;
        }
        else if(eGoodsType.Jewel  == type)
        {
            from = 5;   to = 9;
        }
        else if (eGoodsType.Energy == type)
        {
            from = 10;  to = 14;
        }
        else if (eGoodsType.StarWS == type)
        {
            from = 15; to = 15;
        }
        else if (eGoodsType.WS == type)
        {
            from = 16; to = 16;
        }
        else if (eGoodsType.WSDouble == type)
        {
            from = 17; to = 17;
        }
        else if (eGoodsType.ArenaTicket == type)
        {
            from = 18; to = 22;
        }

        for (int index = from; index <= to; ++index)
        {
            // Rows beyond the end of the spec list are skipped, so a short list leads to null for
            // the affected types instead of an exception.
            if(index < tmpCurrencyCount)
            {
                SpecCurrency spec = MNSpecData.instance._specCurrencyList[index];

                // A row whose Min equals Max matches any count at or above that value. Example:
                // Gold rows 0 (1–99) and 1 (100–100) with count 250 fail the range check on row 0,
                // then pass here on row 1, so result is 1.
                if(spec.Min == spec.Max)
                {
                    if (spec.Max > count)                    
                        continue;

                    result = index;
                    break;
                }
                else
                {
                    // Ranged rows include both ends. Rows are scanned in order and the first match
                    // wins, so overlapping ranges go to the lower index.
                    if (spec.Min <= count && spec.Max >= count)
                    {
                        result = index;
                        break;
                    }
                }
            }
        }

        // The row index is added to reward_coin00, so Jewel row 7 loads the SpriteName whose value
        // is reward_coin00 + 7. A count below every row, such as 0 when the first row starts at 1,
        // returns null.
        if (result != -1)
            return LoadSprite((SpriteName)(result + (int)SpriteName.reward_coin00));
        else
            return null;
    }
}
