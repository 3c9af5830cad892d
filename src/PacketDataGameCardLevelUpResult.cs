using System;

/// <summary>
/// Result of game_card_levelUp: the card after the level-up.
/// </summary>
[Serializable]
public class PacketDataGameCardLevelUpResult
{
    public UserCardData card_info;
}
