/*
 * Builds an arena opponent and starts the battle. OnClickBattle checks the deck and ticket count.
 * In tier 13 with more than five master entries, it picks a real master-league player, and that
 * player's deck is read from target_deck once the pve_start reply arrives. Otherwise it picks a
 * ranked nickname, builds an AI deck from GetAICardList through the list overload of
 * ArenaUserData.SetDeckData, and stores it before sending. GetAICardList splits the tier's deck
 * power across the player's slots using GetCardPower and GetLevelForPower.
 */
using System.Collections.Generic;
using UnityEngine;

public class ArenaUserCardInfo
{
	public int cardIdx;
	public int lv;
	public int abilLv1;
	public int abilLv2;
}

public class ArenaDeckSearchData
{
	public int idx;
	public int lv;
	public int rank;
}

[SerializeField]
public class ArenaUserData
{
	public List<ArenaUserCardInfo> _userDeckList = new List<ArenaUserCardInfo>();
	public string nickName;
	public int score;
	public int generalIdx;
	public int generalLv;
	public int cauid;

	public void SetDeckData(ArenaTargetDeck targetDeckData)
	{
		// Entry 0 of the target deck is the general; cards start at entry 1, and entries with idx
		// 0 are empty slots that are skipped.
		_userDeckList.Clear();

		generalIdx = targetDeckData.GetArenaTargetDeckList()[0].idx;
		generalLv = targetDeckData.GetArenaTargetDeckList()[0].lv;

		for (int i = 1; i < targetDeckData.GetArenaTargetDeckList().Count; i++)
		{
			if (targetDeckData.GetArenaTargetDeckList()[i].idx != 0)
			{
				ArenaUserCardInfo info = new ArenaUserCardInfo();
				info.cardIdx = targetDeckData.GetArenaTargetDeckList()[i].idx;
				info.lv = targetDeckData.GetArenaTargetDeckList()[i].lv;
				info.abilLv1 = targetDeckData.GetArenaTargetDeckList()[i].ab1;
				info.abilLv2 = targetDeckData.GetArenaTargetDeckList()[i].ab2;
				this._userDeckList.Add(info);
			}
		}
	}

	public void SetDeckData(List<ArenaDeckSearchData> searchDataList)
	{
		this._userDeckList.Clear();
		UserDeckData userDeckData = MNUserData.instance.GetUserDeckData();
		UserCardData userCardData = MNUserData.instance.GetUserCardData(userDeckData.general_idx);

		// Entry 0 is the general; each later entry gives only a rank and a level, and its card is
		// drawn at random from that rank's pool.
		this.generalIdx = searchDataList[0].idx;
		this.generalLv = searchDataList[0].lv;

		for (int i = 1; i < searchDataList.Count; ++i)
		{
			List<int> idxList = MNSpecData.instance.GetRankRandUnitCardIdx(searchDataList[i].rank);
			ArenaUserCardInfo info = new ArenaUserCardInfo();
			int cnt = 0;
			// Redraws until the card is not already in the deck, so the AI deck has no duplicate
			// cards. After 20 draws the slot is given cardIdx 0 and dropped, so the deck can end
			// up shorter than the list.
			do
			{
				if (cnt >= 20)
				{
					info.cardIdx = 0;
					Debug.Log("<color=red> SetDeckData while >20 </color>");
					break;
				}
				++cnt;
				info.cardIdx = idxList[Random.Range(0, idxList.Count)];
			} while (_userDeckList.Find(x => x.cardIdx == info.cardIdx) != null);
			// Ability levels stay 0 for AI cards.
			info.lv = searchDataList[i].lv;
			if (info.cardIdx != 0)
				this._userDeckList.Add(info);
		}
	}
}




public partial class ArenaStart : MonoBehaviour
{
	/// <summary>
	/// The cauid of the last master-league opponent, so the next pick differs from it.
	/// </summary>
	private int _tempCauid;

	/// <summary>
	/// The AI opponent's deck for the player's arena tier, as ArenaUserData.SetDeckData reads it:
	/// entry 0 is the general (the player's own general at the tier's general level, spec_deck_ap
	/// GLv), then one entry for each card of the player's deck with that card's rank. Each card's
	/// level is the one whose power (spec_card_ap) comes nearest to an equal share of the tier's
	/// deck power (DPw) left after the general.
	/// </summary>
	public List<ArenaDeckSearchData> GetAICardList()
	{
		List<ArenaDeckSearchData> searchDataList = new List<ArenaDeckSearchData>();
		UserDeckData userDeckData = MNUserData.instance.GetUserDeckData();
		int tier = MNUserData.instance._arenaMyInfo.result.pve_info.tier;
		PacketDataSpecPveDeckApResult deckAp = MNUserData.instance._spec_deck_ap.result.Find(x => x.Tier == tier);

		ArenaDeckSearchData general = new ArenaDeckSearchData();
		general.idx = userDeckData.general_idx;
		general.rank = MNSpecData.instance.GetCardData(userDeckData.general_idx).rank;
		if (deckAp != null)
		{
			general.lv = deckAp.GLv;
		}
		else
		{
			UserCardData userGeneral = MNUserData.instance.GetUserCardData(userDeckData.general_idx);
			general.lv = userGeneral != null ? userGeneral.level : 1;
		}
		searchDataList.Add(general);

		int slotCount = userDeckData.slotList.Count;
		int sharePower = 0;
		// Example: DPw 10000, general power 2000 and 4 slots give (10000 - 2000) / 4 = 2000 power
		// per card. Integer division drops any remainder.
		if (deckAp != null && slotCount > 0)
		{
			sharePower = (deckAp.DPw - GetCardPower(general.rank, general.lv)) / slotCount;
		}

		for (int i = 0; i < slotCount; i++)
		{
			CardBasic card = MNSpecData.instance.GetCardData(userDeckData.slotList[i]);
			if (card == null)
				continue;

			// idx is left unset because SetDeckData picks each card from its rank.
			ArenaDeckSearchData data = new ArenaDeckSearchData();
			data.rank = card.rank;
			if (deckAp != null)
			{
				data.lv = GetLevelForPower(card.rank, sharePower);
			}
			else
			{
				UserCardData userCard = MNUserData.instance.GetUserCardData(userDeckData.slotList[i]);
				data.lv = userCard != null ? userCard.level : 1;
			}
			searchDataList.Add(data);
		}

		return searchDataList;
	}

	/// <summary>
	/// A card's power at a level from spec_card_ap, by rank 1 to 4 (Normal, Rare, Epic, Legend).
	/// </summary>
	private int GetCardPower(int rank, int lv)
	{
		// Returns 0 when no spec_card_ap row has this level.
		PacketDataSpecPveCardApResult row = MNUserData.instance._spec_card_ap.result.Find(x => x.Level == lv);
		if (row == null)
			return 0;

		return GetCardPower(rank, row);
	}

	private int GetCardPower(int rank, PacketDataSpecPveCardApResult row)
	{
		switch (rank)
		{
			case 1: return row.Normal;
			case 2: return row.Rare;
			case 3: return row.Epic;
			case 4: return row.Legend;
		}
		// Ranks outside 1 to 4 have power 0.
		return 0;
	}

	/// <summary>
	/// The spec_card_ap level whose power for the rank is nearest to the given power.
	/// </summary>
	private int GetLevelForPower(int rank, int power)
	{
		// With no rows the result stays 1. Because the comparison is strict, a tie keeps the
		// earlier row.
		int bestLv = 1;
		int bestGap = int.MaxValue;
		List<PacketDataSpecPveCardApResult> rows = MNUserData.instance._spec_card_ap.result;
		for (int i = 0; i < rows.Count; i++)
		{
			int gap = Mathf.Abs(GetCardPower(rank, rows[i]) - power);
			if (gap < bestGap)
			{
				bestGap = gap;
				bestLv = rows[i].Level;
			}
		}
		return bestLv;
	}

	private void Awake()
	{
	}

	public void OnClickBattle()
	{
		if (MNUserData.instance.GetUserDeckData().slotList.Count == 0)
		{
			MNRes.instance.ShowSimpleAlert(MNSpecData.instance.GetText(393), 1180);
			return;
		}


        if (MNUserData.instance.arena_ticket < 1)
        {
            ((PopupGoldJewelCharge)MNUI.instance.OnActiveCanvas(eCanavs.PopupGoldJewelCharge, true)).Init(10506);

            return;
		}

		int toCauid = 0;
		string nickName = "";
		int randIdx = 0;
		int score = 0;



		#region 마스터 리그

		// Tier 13 is the master league. When it has five or fewer master entries, the branch below
		// draws from _PlatinumOneList instead.
		if(MNUserData.instance._arenaMyInfo.result.pve_info.tier == 13 && MNUserData.instance._pve_rank_master.Count > 5)
		{
			do
			{
				randIdx = Random.Range(0, CvsArena.instance._scdommyTierData._masterDataList.Count);
				toCauid = CvsArena.instance._scdommyTierData._masterDataList[randIdx].ca_uid;
			}
			while (_tempCauid==toCauid);
			
			nickName = CvsArena.instance._scdommyTierData._masterDataList[randIdx].nickname;
			_tempCauid = toCauid;
			score = CvsArena.instance._scdommyTierData._masterDataList[randIdx].score;
		}
		#endregion
		
		#region 마스터 리그 아닐때

		else
		{
			CopyArenaPveRankinfo copyInfo = null;
			// Redraws until the nickname differs from the player's own, compared by ordinal.
			while (copyInfo == null || copyInfo.nickname.Equals(MNUserData.instance.nickname, System.StringComparison.Ordinal) == true)
			{
				
				if (MNUserData.instance._arenaMyInfo.result.pve_info.tier < 13)
				{
					copyInfo = CvsArena.instance._scdommyTierData._rankDataList[Random.Range(0, CvsArena.instance._scdommyTierData._rankDataList.Count)];
				}
				else
				{
					copyInfo = CvsArena.instance._scdommyTierData._PlatinumOneList[Random.Range(0, CvsArena.instance._scdommyTierData._PlatinumOneList.Count)];
				}
			}

			ArenaUserData tempUserData = new ArenaUserData();
			// A cauid of 0 marks an AI opponent. toCauid also stays 0, so the reply callback does
			// not overwrite this data.
			tempUserData.cauid = 0; //AI 일시 
			tempUserData.nickName = copyInfo.nickname;
			tempUserData.SetDeckData(this.GetAICardList());
			tempUserData.score = copyInfo.score;
			score = tempUserData.score;

			MNUserData.instance.SetArenaUserData(tempUserData);
		}
		#endregion

		// The callback captures toCauid, nickName and randIdx. For a master opponent, target_deck
		// is read only here, after the reply has filled it.
		MNNetwork.instance.Protocol_pve_start_Req(score, toCauid, () =>
		{
			if (toCauid != 0)
			{
				ArenaUserData userData = new ArenaUserData();
				userData.SetDeckData(MNUserData.instance._arenaMyInfo.result.target_deck);
				userData.cauid = toCauid;
				userData.nickName = nickName;
				userData.score = CvsArena.instance._scdommyTierData._masterDataList[randIdx].score;

				MNUserData.instance.SetArenaUserData(userData);
			}

			MNAppEvent.instance.AppEventCheck();


			//스테이지 씬 넘어감.
			MNNetwork.instance.MoveToStageScene();
		});
		// Protocol_pve_start_Req only queues the request; this call sends it.
		MNNetwork.instance.SendFirstPacketInProtocolQueue();
		CvsArena.instance.SetClickBattle();

	}
}
