using System;

/// <summary>
/// Result of game_buy_product and challenge_buy_payment: the cards the purchase gave.
/// </summary>
[Serializable]
public class PacketDataBuyProductResult
{
    public PacketDataAddCardItem add_card;
}
