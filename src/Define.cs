using System;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// NONE is 0, the empty slot of a reward list (a dispatch reward type of 0); the goods codes start
/// at 1, and 9 is unused between WS and Exp.
/// </summary>
public enum eGoodsType
{
    NONE = 0,
    Gold = 1,       //골드
    Jewel = 2,      //보석
    Energy = 3,     //에너지
    Card = 4,       //카드
    Box = 5,        //박스 코드
    WSDouble = 6,   //Star Wonder Stone 2배
    WS = 7,         //워더스톤
    StarWS = 8,     //Star Wonder Stone
    Exp = 10,       //경험치 코드,
    NormalCard = 11,    //Normal 카드 추출
    RareCard = 12,      //Rare 카드 추출
    HeroCard = 13,      //Hero 카드 추출
    LegendCard = 14,    //Legend 카드 추출
    ArenaTicket = 15,   //아레나 티켓 추출
    Charm = 16,
    /// <summary>
    /// None and the two empty slots sit at 1000 to 1002, far above the real goods codes.
    /// </summary>
    None = 1000,
    Empty4 = 1001,  //비어있음 (스페셜 로컬용)
    Empty5 = 1002,  //비어있음 (스페셜 로컬용)
}

/// <summary>
/// 일시불 결제 영수증 확인 후 아이템 타입
/// </summary>
internal enum ePriceType
{
    GOLD = 1,
    JEWEL = 2,
    ADS = 3,
    CASH = 4
}
public enum eDifficultyMode
{
    /// <summary>
    /// Starting at 1 makes Hard 2, Extream 3 and Master 4; 0 is no mode.
    /// </summary>
    Normal = 1,
    Hard,
    Extream,
    Master,
}
public enum eInGameType
{
    Adventure = 1,
    PvP = 2,
    Challenge = 3
}

public enum eDataType
{
    Int,
    String,
    Float
}

public enum eDebugLog
{
    ON,
    OFF
}

public enum eLanguage
{
    KR,
    EN
}

public enum eArenaMode
{
    /// <summary>
    /// None is -1, so Player is 0 and an unset eArenaMode reads as Player, not None.
    /// </summary>
    None = -1,
    Player,
    AI,
    AITest
}
    public enum OSNotificationPermission
    {
        NotDetermined,
        Denied,
        Authorized,
    }

public static class GPGSIds
{
    public const string leaderboard_king_of_the_wonderstone = "LEADERBOARD_ID_PLACEHOLDER";
    public const string achievement_king = "ACHIEVEMENT_ID_PLACEHOLDER";
}

public enum eChallengeState
{
    None = 0,
    Join = 1,
    End = 2,
}
