// Stand-in for the game's own server: card level-up and card abilities.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class Game
    {
        private void RegisterCards()
        {
            On("game_card_levelUp", CardLevelUp);
            On("game_card_abilityUp", CardAbilityUp);
            On("game_card_abilityInit", CardAbilityInit);
        }

        private CardRec OwnedCard(Ctx c)
        {
            int idx = c.Int("Index");
            CardRec card;
            if (!c.Acc.Cards.TryGetValue(idx, out card)) throw new GameError(10001, "card not owned " + idx);
            return card;
        }

        /// <summary>
        /// spec_card_level row of the card's level: Piece pieces and Cost{rank} gold (10502 when
        /// short). Each level gives one ability point.
        /// </summary>
        private void CardLevelUp(Ctx c)
        {
            CardRec card = OwnedCard(c);
            if (card.Level >= Specs.OptionInt("MaxCardLevel")) throw new GameError(10001, "card at max level");
            JObject row = Specs.Row("spec_card_level", "Level", card.Level);
            if (row == null) throw new GameError(10001, "no card level " + card.Level);
            int rank = (int)Specs.Card(card.Idx)["Rank"];
            int piece = (int)row["Piece"];
            int cost = (int)row["Cost" + Math.Max(1, Math.Min(4, rank))];
            if (card.Piece < piece) throw new GameError(10401, "pieces " + card.Piece + " < " + piece);
            Pay(c, 1, cost);
            card.Piece -= piece;
            card.Level++;
            card.Point++;
            JObject json = CardJson(c.Acc, card);
            json["use_piece"] = piece;
            c.Result = new JObject { ["card_info"] = json };
        }

        /// <summary>Spends unspent points (point - point_use) on ability 1 / 2.</summary>
        private void CardAbilityUp(Ctx c)
        {
            CardRec card = OwnedCard(c);
            int ab1 = Math.Max(0, c.Int("ab1_cnt")), ab2 = Math.Max(0, c.Int("ab2_cnt"));
            if (ab1 + ab2 == 0 || ab1 + ab2 > card.Point - card.PointUse) throw new GameError(10402, "not enough ability points");
            card.Ability1 += ab1;
            card.Ability2 += ab2;
            card.PointUse += ab1 + ab2;
            c.Result = CardJson(c.Acc, card);
        }

        /// <summary>Gives back the spent points for point_use × CardAbilityResetCost gold.</summary>
        private void CardAbilityInit(Ctx c)
        {
            CardRec card = OwnedCard(c);
            Pay(c, 1, card.PointUse * Specs.OptionInt("CardAbilityResetCost"));
            card.Ability1 = 0;
            card.Ability2 = 0;
            card.PointUse = 0;
            c.Result = CardJson(c.Acc, card);
        }
    }
}
