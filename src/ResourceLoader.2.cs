/*
 * Static helpers that resolve box and chest sprites, other UI sprites, and prefabs.
 * LoadBoxPartSprite maps a box index and a part state to a SpriteName. Every other box loader
 * funnels into it with state 3, the whole-box image. Sprites are looked up in MNRes's UI sprites
 * by the enum member name, and prefabs are loaded from Unity's Resources folders.
 */
using UnityEngine;

public class ResourceLoader : MonoBehaviour
{
	/// <summary>
	/// state 0, 1, 2 and 3 select the _bottom, _top, opened-top and plain sprite names. Any other
	/// state keeps the initial value.
	/// </summary>
	public static Sprite LoadBoxPartSprite(int boxSprIndex, int state = 0)
	{
		// This is returned whenever no branch below assigns a name, for example state 4 for any
		// index.
		SpriteName _boxSpr = SpriteName.Box_Bonus_open;

		switch (boxSprIndex) {
		// Indices 1 and 10 share one chest set; note that its bottom name uses img_chest_0_bottom.
		case 1:
		case 10:
			if (state == 0)
				_boxSpr = SpriteName.img_chest_0_bottom;
			else if (state == 1)
				_boxSpr = SpriteName.img_chest_00_top;
			else if (state == 2)
				_boxSpr = SpriteName.img_chest_00_top_opened;
			else if (state == 3)
				_boxSpr = SpriteName.img_chest_00;
			break;
		case 2:
		// Indices 2 and 4 share the bonus box set.
		case 4:
			if (state == 0)
				_boxSpr = SpriteName.img_box_bonus_bottom;
			else if (state == 1)
				_boxSpr = SpriteName.img_box_bonus_top;
			else if (state == 2)
				_boxSpr = SpriteName.img_box_bonus_top_opened;
			else if (state == 3)
				_boxSpr = SpriteName.img_box_bonus;
			break;
		case 3:
			if (state == 0)
				_boxSpr = SpriteName.img_chest_01_bottom;
			else if (state == 1)
				_boxSpr = SpriteName.img_chest_01_top;
			else if (state == 2)
				_boxSpr = SpriteName.img_chest_01_top_opened;
			else if (state == 3)
				_boxSpr = SpriteName.img_chest_01;
			break;
		case 5:
			if (state == 0)
				_boxSpr = SpriteName.img_box_normal_bottom;
			else if (state == 1)
				_boxSpr = SpriteName.img_box_normal_top;
			else if (state == 2)
				_boxSpr = SpriteName.img_box_normal_top_opened;
			else if (state == 3)
				_boxSpr = SpriteName.img_box_normal;	
			break;
		case 6:
			if (state == 0)
				_boxSpr = SpriteName.img_box_hard_bottom;
			else if (state == 1)
				_boxSpr = SpriteName.img_box_hard_top;
			else if (state == 2)
				_boxSpr = SpriteName.img_box_hard_top_opened;
			else if (state == 3)
				_boxSpr = SpriteName.img_box_hard;
			break;
		case 7:
			if (state == 0)
				_boxSpr = SpriteName.img_box_extreme_bottom;
			else if (state == 1)
				_boxSpr = SpriteName.img_box_extreme_top;
			else if (state == 2)
				_boxSpr = SpriteName.img_box_extreme_top_opened;
			else if (state == 3)
				_boxSpr = SpriteName.img_box_extreme;			
			break; 
		case 8:
			if (state == 0)
				_boxSpr = SpriteName.img_box_master_bottom;
			else if (state == 1)
				_boxSpr = SpriteName.img_box_master_top;
			else if (state == 2)
				_boxSpr = SpriteName.img_box_master_top_opened;
			else if (state == 3)
				_boxSpr = SpriteName.img_box_master;	
			break;
		case 9:
			if (state == 0)
				_boxSpr = SpriteName.img_chest_02_bottom;
			else if (state == 1)
				_boxSpr = SpriteName.img_chest_02_top;
			else if (state == 2)
				_boxSpr = SpriteName.img_chest_02_top_opened;
			else if (state == 3)
				_boxSpr = SpriteName.img_chest_02;
			break;
		case 11:
			if (state == 0)
				_boxSpr = SpriteName.img_box_shop00_bottom;
			else if (state == 1)
				_boxSpr = SpriteName.img_box_shop00_top;
			else if (state == 2)
				_boxSpr = SpriteName.img_box_shop00_top_opened;
			else if (state == 3)
				_boxSpr = SpriteName.img_box_shop00;
			break;
		case 12:
			if (state == 0)
				_boxSpr = SpriteName.img_box_shop01_bottom;
			else if (state == 1)
				_boxSpr = SpriteName.img_box_shop01_top;
			else if (state == 2)
				_boxSpr = SpriteName.img_box_shop01_top_opened;
			else if (state == 3)
				_boxSpr = SpriteName.img_box_shop01;
			break;
		case 13:
			if (state == 0)
				_boxSpr = SpriteName.img_box_shop02_bottom;
			else if (state == 1)
				_boxSpr = SpriteName.img_box_shop02_top;
			else if (state == 2)
				_boxSpr = SpriteName.img_box_shop02_top_opened;
			else if (state == 3)
				_boxSpr = SpriteName.img_box_shop02;
			break;
		// There is no case for index 14; it goes to the default branch.
		case 15:
			if (state == 0)
				_boxSpr = SpriteName.img_box_challenge01_bottom;
			else if (state == 1)
				_boxSpr = SpriteName.img_box_challenge01_top;
			else if (state == 2)
				_boxSpr = SpriteName.img_box_challenge01_opened;
			else if (state == 3)
				_boxSpr = SpriteName.img_box_challenge01;
			break;
		case 16:
			if (state == 0)
				_boxSpr = SpriteName.img_box_challenge02_bottom;
			else if (state == 1)
				_boxSpr = SpriteName.img_box_challenge02_top;
			else if (state == 2)
				_boxSpr = SpriteName.img_box_challenge02_opened;
			else if (state == 3)
				_boxSpr = SpriteName.img_box_challenge02;
			break;
		case 17:
			if (state == 0)
				_boxSpr = SpriteName.img_box_challenge03_bottom;
			else if (state == 1)
				_boxSpr = SpriteName.img_box_challenge03_top;
			else if (state == 2)
				_boxSpr = SpriteName.img_box_challenge03_opened;
			else if (state == 3)
				_boxSpr = SpriteName.img_box_challenge03;
			break;
		case 18:
			if (state == 0)
				_boxSpr = SpriteName.img_box_challenge04_bottom;
			else if (state == 1)
				_boxSpr = SpriteName.img_box_challenge04_top;
			else if (state == 2)
				_boxSpr = SpriteName.img_box_challenge04_opened;
			else if (state == 3)
				_boxSpr = SpriteName.img_box_challenge04;
			break;
		// Covers 14, 0, negative numbers and anything above 18. This branch has no state 3, so
		// LoadBoxSpriteByIndex with such an index returns Box_Bonus_open rather than
		// img_box_master.
		default :
			if (state == 0)
				_boxSpr = SpriteName.img_box_master_bottom;
			else if (state == 1)
				_boxSpr = SpriteName.img_box_master_top;
			else if (state == 2)
				_boxSpr = SpriteName.img_box_master_top_opened;
			break;
		}

		return MNRes.instance.GetUiSprite(_boxSpr.ToString());
	}

	/// <summary>
	/// isOpen is not read, so the result is always the whole-box image.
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
	/// The enum's numeric values must match the box indices handled by the switch.
	/// </summary>
	public static Sprite LoadBoxSpriteByEpisodeRewardType(EpisodeRewardType type){
		return LoadBoxSpriteByIndex((int)type);
	}

	public static Sprite LoadSprite(SpriteName name) {
		return LoadSprite(name.ToString());
	}

	public static Sprite LoadSprite(string spriteName) {
		return MNRes.instance.GetUiSprite(spriteName);
	}

	/// <summary>
	/// The enum member name is used as the path relative to a Resources folder; Resources.Load
	/// returns null when no asset exists there.
	/// </summary>
	public static GameObject LoadPrefab(PrefabName name)
	{
		return Resources.Load<GameObject>(name.ToString());
	}
}
