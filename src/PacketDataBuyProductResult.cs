using System;

/// <summary>
/// Result of game_buy_product and challenge_buy_payment: the cards the purchase gave, and how many
/// of the product are left to buy (-1: no limit).
/// </summary>
[Serializable]
public class PacketDataBuyProductResult
{
    public PacketDataAddCardItem add_card;
    public int MaxCnt;
}
