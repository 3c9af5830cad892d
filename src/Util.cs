using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Shared helpers: number and time text, battle geometry (summon ranges, camera and map sizes,
/// unit placement), card and challenge data conversions, small coroutines and tweens, and the
/// package check that guards the network start.
/// </summary>
public static class Util
{
    /// <summary>
    /// Vibration on card pick and base hits. Manger sets it from the saved option at start and
    /// PopupSetting when the option changes.
    /// </summary>
    public static bool bHapticOnOff = false;

    #region 숫자
    /// <summary>
    /// Groups thousands with commas whatever the device culture: 1234567 gives "1,234,567".
    /// Takes double because gold and jewel are held as double; ints convert implicitly.
    /// </summary>
    public static string GetThousandCommaText(double value)
    {
        return value.ToString("#,##0", CultureInfo.InvariantCulture);
    }

    public static int RoundToInt(float value)
    {
        return Mathf.RoundToInt(value);
    }

    /// <summary>
    /// Rounds to the given number of decimals, halves away from zero: Round(0.565f, 1) gives 0.6.
    /// </summary>
    public static float Round(float value, int digits)
    {
        return (float)Math.Round((double)value, digits, MidpointRounding.AwayFromZero);
    }

    /// <summary>
    /// Rounds up at the given decimal position and returns the whole part: a negative position
    /// rounds up to tens, hundreds and so on (Ceiling(123.4f, -1) gives 130), 0 to the next whole
    /// number (Ceiling(12.1f, 0) gives 13).
    /// </summary>
    public static int Ceiling(float value, int digits)
    {
        if (digits < 0)
        {
            double step = Math.Pow(10, -digits);
            return (int)(Math.Ceiling(value / step) * step);
        }
        double factor = Math.Pow(10, digits);
        return (int)(Math.Ceiling(value * factor) / factor);
    }

    /// <summary>
    /// Drops the fraction, toward zero: 12.9 gives 12 and -1.5 gives -1.
    /// </summary>
    public static int ToInt(float value)
    {
        return (int)value;
    }

    /// <summary>
    /// Roman numerals for episode titles: 4 gives "IV", 14 gives "XIV". Zero or less gives "".
    /// </summary>
    public static string ConvertRomaNumber(int number)
    {
        int[] values = { 1000, 900, 500, 400, 100, 90, 50, 40, 10, 9, 5, 4, 1 };
        string[] numerals = { "M", "CM", "D", "CD", "C", "XC", "L", "XL", "X", "IX", "V", "IV", "I" };

        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < values.Length && number > 0; i++)
        {
            while (number >= values[i])
            {
                sb.Append(numerals[i]);
                number -= values[i];
            }
        }
        return sb.ToString();
    }
    #endregion

    #region 시간
    /// <summary>
    /// Seconds since 1970-01-01 UTC by this device's clock.
    /// </summary>
    public static int GetLocalUnixTime()
    {
        return GameUtils.ConvertToTimestamp(DateTime.UtcNow);
    }

    /// <summary>
    /// Server time in Unix seconds: the device clock corrected by the offset MNNetwork keeps from
    /// the last server time it received (MNNetwork.RefreshUtToLocalDistanceTime).
    /// </summary>
    public static int GetUnixTime()
    {
        int offset = MNNetwork.instance != null ? MNNetwork.instance._utcLocalDistanceTime : 0;
        return GetLocalUnixTime() + offset;
    }

    /// <summary>
    /// Today's date as yyyyMMdd, e.g. 20261213, for once-a-day checks: server time (GetUnixTime)
    /// in the device's time zone, so later days always give larger ids.
    /// </summary>
    public static int GetDayIdValue()
    {
        DateTime now = GameUtils.UnixTimeStampToDateTime(GetUnixTime()).ToLocalTime();
        return now.Year * 10000 + now.Month * 100 + now.Day;
    }

    /// <summary>
    /// Countdown as hours:minutes:seconds, hours not wrapped at a day: 90061 gives "25:01:01".
    /// Negative values show as zero.
    /// </summary>
    public static string GetReplaceTime(int seconds)
    {
        return HHmmssFromNumeric(seconds);
    }

    /// <summary>
    /// Short duration with units, the two largest non-empty parts: 5400 gives "1h 30m", 95 gives
    /// "1m 35s", 40 gives "40s". Negative values show as "0s".
    /// </summary>
    public static string GetReplaceTime2(int seconds)
    {
        if (seconds < 0) seconds = 0;
        int h = seconds / 3600;
        int m = seconds % 3600 / 60;
        int s = seconds % 60;
        if (h > 0)
            return string.Format("{0}h {1}m", h, m);
        if (m > 0)
            return string.Format("{0}m {1}s", m, s);
        return string.Format("{0}s", s);
    }

    /// <summary>
    /// Clock countdown: minutes:seconds below an hour ("02:05"), hours:minutes:seconds from an
    /// hour up ("1:02:05"). Negative values show as "00:00".
    /// </summary>
    public static string GetReplaceTime3(int seconds)
    {
        if (seconds < 0) seconds = 0;
        int h = seconds / 3600;
        int m = seconds % 3600 / 60;
        int s = seconds % 60;
        if (h > 0)
            return string.Format("{0}:{1:00}:{2:00}", h, m, s);
        return string.Format("{0:00}:{1:00}", m, s);
    }

    /// <summary>
    /// Like GetReplaceTime2 but counting whole days first: 93600 gives "1d 2h"; under a day it is
    /// GetReplaceTime2.
    /// </summary>
    public static string GetReplaceTimeFullDay2(int seconds)
    {
        if (seconds < 0) seconds = 0;
        int d = seconds / 86400;
        if (d > 0)
        {
            int h = seconds % 86400 / 3600;
            return string.Format("{0}d {1}h", d, h);
        }
        return GetReplaceTime2(seconds);
    }

    /// <summary>
    /// A count of seconds as "HH:mm:ss", hours not wrapped: 3725 gives "01:02:05".
    /// </summary>
    public static string HHmmssFromNumeric(long seconds)
    {
        if (seconds < 0) seconds = 0;
        long h = seconds / 3600;
        long m = seconds % 3600 / 60;
        long s = seconds % 60;
        return string.Format("{0:00}:{1:00}:{2:00}", h, m, s);
    }
    #endregion

    #region 리스트
    /// <summary>
    /// True when index addresses an element: IsSafeRange(list, 0) on an empty or null list is
    /// false. Also callable as list.IsSafeRange(i) on lists and arrays.
    /// </summary>
    public static bool IsSafeRange<T>(this IList<T> list, int index)
    {
        return list != null && index >= 0 && index < list.Count;
    }

    /// <summary>
    /// Shuffles in place (Fisher-Yates) with Unity's random generator.
    /// </summary>
    public static void ShuffleList<T>(List<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = UnityEngine.Random.Range(0, i + 1);
            T temp = list[i];
            list[i] = list[j];
            list[j] = temp;
        }
    }
    #endregion

    #region 스펙 변환
    /// <summary>
    /// Spec card names are the eCard member names, e.g. "Archer". An unknown name gives
    /// eCard.None.
    /// </summary>
    public static eCard ReplaceEnumCard(string name)
    {
        eCard result;
        if (!string.IsNullOrEmpty(name) && Enum.TryParse(name.Trim(), out result))
            return result;
        return eCard.None;
    }

    /// <summary>
    /// The spec's unit type number is the eUnitType value.
    /// </summary>
    public static eUnitType ReplaceUnitType(int type)
    {
        return (eUnitType)type;
    }

    /// <summary>
    /// The spec's race number is the DeckFilterType value.
    /// </summary>
    public static DeckFilterType ReplaceRaceType(int race)
    {
        return (DeckFilterType)race;
    }

    /// <summary>
    /// The spec's position number (summon, target and impact positions) is the eSummonPos value.
    /// </summary>
    public static eSummonPos ReplaceSummonPos(int pos)
    {
        return (eSummonPos)pos;
    }

    /// <summary>
    /// Stage.mapSize keeps the spec's map size as text.
    /// </summary>
    public static string ReplaceMapSize(int mapSize)
    {
        return mapSize.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Builds a Color from 0-255 channel values: (246, 142, 20, 255) is the orange HP bar.
    /// </summary>
    public static Color ReplaceColor(float r, float g, float b, float a)
    {
        return new Color(r / 255f, g / 255f, b / 255f, a / 255f);
    }
    #endregion

    #region 카드 스탯
    /// <summary>
    /// Card attack at a level: spec Atk plus AtkLvup for each level above 1. A level of -1 means
    /// the player's own level of this card (from the card list of the given game type), and 1 when
    /// the player lacks it. isInGame is true from battle code and false from info screens; both
    /// get the same figure.
    /// </summary>
    public static int GetAttackLv(int cardIndex, int level, bool isInGame, eInGameType inGameType)
    {
        CardBasic spec = MNSpecData.instance.GetCardData(cardIndex);
        if (spec == null)
            return 0;
        int lv = ResolveCardLevel(cardIndex, level, inGameType);
        return spec.attack + spec.AtkLvup * (lv - 1);
    }

    /// <summary>
    /// Card HP at a level: spec Hp plus HpLvup for each level above 1; the level is resolved as in
    /// GetAttackLv.
    /// </summary>
    public static int GetHpLv(int cardIndex, int level, bool isInGame, eInGameType inGameType)
    {
        CardBasic spec = MNSpecData.instance.GetCardData(cardIndex);
        if (spec == null)
            return 0;
        int lv = ResolveCardLevel(cardIndex, level, inGameType);
        return spec.hp + spec.HpLvup * (lv - 1);
    }

    static int ResolveCardLevel(int cardIndex, int level, eInGameType inGameType)
    {
        int lv = level;
        if (lv == -1)
        {
            UserCardData userCardData = MNUserData.instance.GetUserCardData(inGameType, cardIndex);
            lv = userCardData != null ? userCardData.level : 1;
        }
        return lv < 1 ? 1 : lv;
    }

    /// <summary>
    /// How many units one summon makes: the spec's summon count, plus one from merge level 2 for
    /// the cards whose merge ability adds a unit (SkeletonWarrior and DarkBat, as in
    /// CardBasic.CalcCardAbilityStat). The ability levels raise no count for any card.
    /// </summary>
    public static int GetAdditiveSummonCount(eCard card, int star, int abilityLv1, int abilityLv2)
    {
        CardBasic spec = MNSpecData.instance.GetCardData(card);
        if (spec == null)
            return 1;

        int count = spec.summonCount;
        if ((card == eCard.SkeletonWarrior || card == eCard.DarkBat) && star >= 2)
            count += 1;
        return count;
    }

    /// <summary>
    /// The hero (General) card behind a base. A general's tower is the card whose eCard value is
    /// one higher (as PopupCardInfo and UISkillInfoContainer read it), so a Strongpoint card
    /// maps to the General one below it; a General card is its own hero. Null for bases with no
    /// hero, such as elite or boss bases.
    /// </summary>
    public static CardBasic GetStrongToHeroData(eCard card)
    {
        CardBasic data = MNSpecData.instance.GetCardData(card);
        if (data == null)
            return null;
        if (data.type == eUnitType.General)
            return data;
        if (data.type == eUnitType.Strongpoint)
        {
            CardBasic hero = MNSpecData.instance.GetCardData((eCard)((int)card - 1));
            if (hero != null && hero.type == eUnitType.General)
                return hero;
        }
        return null;
    }

    /// <summary>
    /// The spells cast on one's own units rather than on the enemy: Reinforce, Haste and Heal
    /// (MNBattle.MagicPosAi places them on a unit of the caster's side).
    /// </summary>
    public static bool IsBuffMagic(eCard card)
    {
        return card == eCard.Reinforce || card == eCard.Haste || card == eCard.Heal;
    }
    #endregion

    #region 전투
    /// <summary>
    /// How far in front of its base a card may be summoned, in world units. Zero for cards with no
    /// summon range (they spawn at the base). The player's side adds the summon-range talent; in a
    /// battle each side adds the range its living Vayne Zeolite gives (MNBattle).
    /// </summary>
    public static float GetSummonRange(eTeamType teamType, CardData cardData)
    {
        CardBasic spec = MNSpecData.instance.GetCardData(cardData._eCard);
        if (spec == null || spec.summonRange == 0f)
            return 0f;

        float range = spec.summonRange;
        if (teamType != eTeamType.Enemy)
            range += StatsAttribute.Summons_Ranged_AttributeLoad();
        if (MNBattle.instance != null)
            range += teamType == eTeamType.Enemy ? MNBattle.instance._addEnemyVayneUnitSummonRange : MNBattle.instance._addVayneUnitSummonRange;
        return range;
    }

    /// <summary>
    /// Seconds between card draws for a deck of slotCount cards, from the DrawDelay1..DrawDelay5
    /// options: one option per deck size, sizes outside 1..5 use the nearest.
    /// </summary>
    public static float GetDrawDelay(int slotCount)
    {
        int step = Mathf.Clamp(slotCount, 1, 5);
        eOptionType optionType = (eOptionType)((int)eOptionType.DrawDelay1 + step - 1);
        return float.Parse(MNSpecData.instance.GetOption(optionType).option_value, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Orthographic size that shows halfWidth map units (hundredths of a world unit) on each side
    /// of the camera centre. Maps run from -mapSize to +mapSize around the centre, so callers pass
    /// a map size plus the margin they want; the size is that half width in world units over the
    /// screen aspect.
    /// </summary>
    public static float GetCameraSize(float halfWidth)
    {
        float aspect = (Screen.height > 0) ? (float)Screen.width / (float)Screen.height : 1f;
        return halfWidth * 0.01f / aspect;
    }

    /// <summary>
    /// Full scrollable width of a map in map units: it runs from -mapSize to +mapSize, with the
    /// area kept behind each base added on both sides.
    /// </summary>
    public static float GetScrollMapSize(float mapSize)
    {
        return (mapSize + GlobalNew.BASE_BACK_AREA) * 2f;
    }

    /// <summary>
    /// Depth of a new ground unit below the field line, picked at random inside the ground band
    /// that runs from the objects' line (2.04) to the base line (2.53), leaving room for the
    /// 0.1-0.2 the caller adds. Larger units stand further back so they do not cover small ones.
    /// </summary>
    public static float GetUnitPosY(CharCharacter unit)
    {
        float back = 2.04f;
        float front = 2.33f;
        if (unit != null && unit._eUnitSize == eMapSize.Large)
            front = back + (front - back) * 0.5f;
        return UnityEngine.Random.Range(back, front);
    }

    /// <summary>
    /// The frontmost living unit of a team: the one furthest right for the player's side, furthest
    /// left for the enemy. The base itself counts, so with no other unit the base is returned.
    /// </summary>
    public static CharCharacter GetForwardUnit(eTeamType teamType)
    {
        if (MNBattle.instance == null)
            return null;
        List<CharCharacter> units = MNBattle.instance.GetUnitList(teamType);
        if (units == null)
            return null;

        CharCharacter forward = null;
        for (int i = 0; i < units.Count; i++)
        {
            CharCharacter unit = units[i];
            if (unit == null || unit._isDeath)
                continue;
            if (forward == null)
            {
                forward = unit;
                continue;
            }
            float x = unit._transform.position.x;
            float fx = forward._transform.position.x;
            if (teamType == eTeamType.Enemy ? x < fx : x > fx)
                forward = unit;
        }
        return forward;
    }

    /// <summary>
    /// True for the two bases of the running battle.
    /// </summary>
    public static bool IsStrongPoint(CharCharacter unit)
    {
        if (unit == null || MNBattle.instance == null)
            return false;
        return unit == MNBattle.instance._myBaseChar || unit == MNBattle.instance._enemyBaseChar;
    }

    /// <summary>
    /// Copies the shooter's combat figures to a projectile it fires: attack, critical chance and
    /// damage, star, level, blast range, hit count, targets and ability levels. Skill values
    /// (impact zone and time) stay with the projectile; callers that need them copy them.
    /// </summary>
    public static void CharacterDataToProjectileData(CharCharacter shooter, CharEntity projectile)
    {
        CardBasic from = shooter._myStats;
        CardBasic to = projectile._myStats;

        to.attack = from.attack;
        to.attackMin = from.attackMin;
        to.criticalRate = from.criticalRate;
        to.criticalDamage = from.criticalDamage;
        to.star = from.star;
        to.lv = from.lv;
        to.explosiveRange = from.explosiveRange;
        to.attackMaxCount = from.attackMaxCount;
        to.targetPos = from.targetPos;
        to.UserAbilLv1 = from.UserAbilLv1;
        to.UserAbilLv2 = from.UserAbilLv2;
    }

    /// <summary>
    /// Shakes the battle camera for duration seconds after delay seconds, by up to amount world
    /// units, easing out. Each frame takes back the quake's own last offset before adding the
    /// next, so overlapping quakes, the map scroll and the zoom moves of the camera are kept and
    /// the camera ends where they left it.
    /// </summary>
    public static IEnumerator NewEarthQuake(float amount, float delay, float duration)
    {
        if (delay > 0f)
            yield return new WaitForSeconds(delay);

        if (CvsBattle.instance == null || CvsBattle.instance._camInGame == null)
            yield break;

        Transform cam = CvsBattle.instance._camInGame.transform;
        Vector3 lastOffset = Vector3.zero;
        float elapsed = 0f;
        while (elapsed < duration)
        {
            if (cam == null)
                yield break;
            float power = amount * (1f - elapsed / duration);
            Vector3 offset = UnityEngine.Random.insideUnitCircle * power;
            cam.position += offset - lastOffset;
            lastOffset = offset;
            elapsed += Time.deltaTime;
            yield return null;
        }
        if (cam != null)
            cam.position -= lastOffset;
    }

    /// <summary>
    /// Path for a coin flying from start to end: one bend point off the straight line, to the
    /// left or right by count's parity and by a random amount, then the end. count grows with
    /// every coin, so neighbouring coins curve differently.
    /// </summary>
    public static Vector3[] GetRandomPathMove(Vector3 start, Vector3 end, int count)
    {
        Vector3 mid = (start + end) * 0.5f;
        Vector3 dir = end - start;
        Vector3 side = new Vector3(-dir.y, dir.x, 0f).normalized;
        float sign = (count % 2 == 0) ? 1f : -1f;
        float bend = dir.magnitude * UnityEngine.Random.Range(0.15f, 0.35f) * sign;
        return new Vector3[] { mid + side * bend, end };
    }

    /// <summary>
    /// Local path (in CvsBattle's space) for a soul orb from localStart to the wild-card zone.
    /// With curve, the orb first swings up and to one side (by the unit's rNo parity) before
    /// heading there; otherwise it goes straight.
    /// </summary>
    public static Vector3[] GetRandomSoulPos(Vector3 localStart, int rNo, bool curve)
    {
        Vector3 end = localStart;
        if (CvsBattle.instance != null && CvsBattle.instance._tsWildZone != null)
            end = CvsBattle.instance.transform.InverseTransformPoint(CvsBattle.instance._tsWildZone.position);

        if (!curve)
            return new Vector3[] { end };

        float sign = (rNo % 2 == 0) ? 1f : -1f;
        float distance = Vector3.Distance(localStart, end);
        Vector3 bend = localStart + new Vector3(sign * distance * UnityEngine.Random.Range(0.1f, 0.3f),
                                                distance * UnityEngine.Random.Range(0.2f, 0.4f), 0f);
        return new Vector3[] { bend, end };
    }
    #endregion

    #region UI
    /// <summary>
    /// Tablets have a screen closer to square than phones: long side over short side below 1.7
    /// (4:3 and 16:10 screens are tablets, 16:9 and longer are phones).
    /// </summary>
    public static bool IsTablet()
    {
        float w = Screen.width;
        float h = Screen.height;
        if (w <= 0f || h <= 0f)
            return false;
        float ratio = Mathf.Max(w, h) / Mathf.Min(w, h);
        return ratio < 1.7f;
    }

    /// <summary>
    /// Full screens (canvas values below the popup block at PopupBoxReward) go to the bottom of
    /// MNUI's layer list; popups go on top.
    /// </summary>
    public static bool GetMainCanvas(eCanavs canvasType)
    {
        return (int)canvasType < (int)eCanavs.PopupBoxReward;
    }

    /// <summary>
    /// Requests that run without showing the networking cover: the background energy check and
    /// the quiet saves MNNetwork.ReserveProtocol also sends in the background.
    /// </summary>
    public static bool GetNetworkCvsHide(MNNetwork.NetWork_Type type)
    {
        switch (type)
        {
            case MNNetwork.NetWork_Type.game_check_energy:
            case MNNetwork.NetWork_Type.game_set_daily_quest:
            case MNNetwork.NetWork_Type.challenge_set_card_cache:
            case MNNetwork.NetWork_Type.challenge_set_deck:
                return true;
        }
        return false;
    }

    /// <summary>
    /// Runs func after time seconds of game time, on the tween clock so no MonoBehaviour is
    /// needed.
    /// </summary>
    public static void CallFuncAfterTime(float time, Action func)
    {
        DOTween.Sequence().InsertCallback(time, () =>
        {
            if (func != null)
                func();
        });
    }

    /// <summary>
    /// Fades the image's alpha up to 1 over time seconds, then calls callback. A time of 0 shows
    /// it at once.
    /// </summary>
    public static IEnumerator FadeIn(Image image, float time, Action callback)
    {
        return Fade(image, 1f, time, callback);
    }

    /// <summary>
    /// Fades the image's alpha down to 0 over time seconds, then calls callback.
    /// </summary>
    public static IEnumerator FadeOut(Image image, float time, Action callback)
    {
        return Fade(image, 0f, time, callback);
    }

    static IEnumerator Fade(Image image, float targetAlpha, float time, Action callback)
    {
        if (image != null)
        {
            float startAlpha = image.color.a;
            float elapsed = 0f;
            while (elapsed < time)
            {
                if (image == null)
                    break;
                Color c = image.color;
                c.a = Mathf.Lerp(startAlpha, targetAlpha, elapsed / time);
                image.color = c;
                elapsed += Time.deltaTime;
                yield return null;
            }
            if (image != null)
            {
                Color end = image.color;
                end.a = targetAlpha;
                image.color = end;
            }
        }
        if (callback != null)
            callback();
    }

    /// <summary>
    /// A short pulse after delay seconds: up 15%, down to 90%, back to the resting scale, 0.3 s in
    /// all. A pulse already running on the transform is finished first, so its resting scale is
    /// the one kept (stones landing 0.07 s apart pulse the same icon again and again).
    /// </summary>
    public static void ScaleTween(Transform ts, float delay)
    {
        if (ts == null)
            return;
        DOTween.Kill(ts, true);
        Vector3 rest = ts.localScale;
        Sequence sequence = DOTween.Sequence();
        sequence.SetId(ts);
        sequence.AppendInterval(delay);
        sequence.Append(ts.DOScale(rest * 1.15f, 0.1f));
        sequence.Append(ts.DOScale(rest * 0.9f, 0.1f));
        sequence.Append(ts.DOScale(rest, 0.1f));
    }

    /// <summary>
    /// Plays count goods effects of the given goods type from pos to the top bar, 0.1 s apart. The
    /// first carries the amount just added (MNUserData.add_gold / add_jewel / add_energy), so the
    /// counter animates once.
    /// </summary>
    public static IEnumerator processAddEff(int count, int itemType, Vector3 pos)
    {
        if (CvsTopBar.instance == null)
            yield break;

        for (int i = 0; i < count; i++)
        {
            if (CvsTopBar.instance == null)
                yield break;
            bool first = i == 0;
            switch ((eGoodsType)itemType)
            {
                case eGoodsType.Gold:
                    CvsTopBar.instance.CreateCoinTailEffect(pos, first ? MNUserData.instance.add_gold : 0);
                    break;
                case eGoodsType.Jewel:
                    CvsTopBar.instance.CreateJewelTailEffect(pos, first ? MNUserData.instance.add_jewel : 0);
                    break;
                case eGoodsType.Energy:
                    CvsTopBar.instance.CreateEnergyTailEffect(pos, first ? MNUserData.instance.add_energy : 0);
                    break;
                default:
                    yield break;
            }
            yield return new WaitForSeconds(0.1f);
        }
    }

    public static void Log(string message)
    {
        Debug.Log(message);
    }
    #endregion

    #region 텍스트
    /// <summary>
    /// Arena tier name from the tier table (spec_pve_tier), through the text table; an unknown
    /// tier gives its number.
    /// </summary>
    public static string GetTierName(int tier)
    {
        PacketDataSpecPveTierItem item = MNUserData.instance._spec_pve_tier.Find(x => x.Tier == tier);
        if (item == null)
            return tier.ToString();
        return MNSpecData.instance.GetText(item.Name);
    }

    /// <summary>
    /// The three star goals of a stage, from texts StageInfo_1 (win), StageInfo_2 (the second goal,
    /// formatted with the stage's StarValue) and StageInfo_3 (the time goal, formatted with its
    /// StarTime in seconds). Goal figures come from the reward row of the same stage.
    /// </summary>
    public static string[] GetStarInfoStringList(MNMapTool.StageSaveData stageData)
    {
        SpecStageReward reward = null;
        if (stageData != null)
            reward = MNSpecData.instance._stageRewardList.Find(x => x.specStageData == stageData || x.Idx == stageData.idx);

        float starValue = reward != null ? reward.StarValue : 0f;
        int starTime = reward != null ? reward.StarTime : 0;

        return new string[]
        {
            MNSpecData.instance.GetText("StageInfo_1"),
            string.Format(MNSpecData.instance.GetText("StageInfo_2"), starValue),
            string.Format(MNSpecData.instance.GetText("StageInfo_3"), starTime),
        };
    }

    /// <summary>
    /// The card's description, text "desc_" + eCard, formatted with {0} attack, {1} HP and the
    /// skill figures {2}-{5} SkPer1-4, {6} impact time, {7} impact zone, {8} target count.
    /// </summary>
    public static string GetCardDesc(CardBasic card)
    {
        string format = MNSpecData.instance.GetText("desc_" + card.eCard.ToString());
        return string.Format(format, card.attack, card.hp, card.SkPer1, card.SkPer2, card.SkPer3, card.SkPer4,
                             card.IptTime, card.IptZone, card.TgtCnt);
    }

    /// <summary>
    /// One line per level ability of a card (talentdesc_{card}_01 and _02, as UISkillInfoContainer
    /// names them), each formatted with {0} the ability's amount at the card's ability level plus
    /// addLevel, {1} HP and {2} attack.
    /// </summary>
    public static List<string> GetAbilityInfos(CardBasic card, int hp, int attack, int addLevel)
    {
        List<string> result = new List<string>();
        string name = card.eCard.ToString().ToLower();
        for (int i = 1; i <= 2; i++)
        {
            float perLevel = i == 1 ? card.LvAy1V : card.LvAy2V;
            int level = (i == 1 ? card.UserAbilLv1 : card.UserAbilLv2) + addLevel;
            string format = MNSpecData.instance.GetText(UISkillInfoContainer.TALENT_DESC + name + "_0" + i);
            result.Add(string.Format(format, perLevel * level, hp, attack));
        }
        return result;
    }

    /// <summary>
    /// A general's own skill text (talentdesc_{card}_01), formatted with the skill figures of the
    /// card at the player's ability levels: {0}-{3} SkPer1-4, {4} impact time, {5} impact zone,
    /// {6} target count, {7} and {8} the two ability amounts.
    /// </summary>
    public static string GetGeneralSkillInfo(CardBasic card, UserCardData userCardData)
    {
        CardBasic data = new CardBasic();
        data.CopyData(card);
        if (userCardData != null)
            data.ApplyUserData(userCardData);

        string format = MNSpecData.instance.GetText(UISkillInfoContainer.TALENT_DESC + data.eCard.ToString().ToLower() + "_01");
        return string.Format(format, data.SkPer1, data.SkPer2, data.SkPer3, data.SkPer4,
                             data.IptTime, data.IptZone, data.TgtCnt, data.GetUserAbilStat(1), data.GetUserAbilStat(2));
    }
    #endregion

    #region 특수 모드 데이터 변환
    /// <summary>
    /// A challenge card row as a card of the player's challenge deck, at the row's level.
    /// </summary>
    public static UserCardData SpecChallengeCardToUserCardData(SpecChallengeCard challengeCard)
    {
        UserCardData result = NewUserCard(challengeCard.CIdx, challengeCard.Lv);
        if (MNSpecData.instance.GetCardData(challengeCard.CIdx) == null)
        {
            result.type = challengeCard.Type;
            result.race = challengeCard.Race;
            result.rank = challengeCard.Rank;
        }
        return result;
    }

    public static UserCardData CardBasicToUserCardData(CardBasic card)
    {
        UserCardData result = NewUserCard(card.index, card.lv);
        result.ability_lv1 = card.UserAbilLv1;
        result.ability_lv2 = card.UserAbilLv2;
        return result;
    }

    static UserCardData NewUserCard(int cardIndex, int level)
    {
        UserCardData result = new UserCardData();
        result.card_idx = cardIndex;
        result.Idx = cardIndex;
        result.level = level;
        CardBasic spec = MNSpecData.instance.GetCardData(cardIndex);
        if (spec != null)
        {
            result.type = (int)spec.type;
            result.race = (int)spec.race;
            result.rank = spec.rank;
        }
        return result;
    }

    /// <summary>
    /// Writes the challenge deck into a round record: entry 0 is the general, entries 1-5 the
    /// slots in order; missing entries clear their slot.
    /// </summary>
    public static void UserCardDataToSpecChallengeRound(List<UserCardData> deck, ref SpecChallengeRound round)
    {
        short[] idx = new short[6];
        short[] lv = new short[6];
        for (int i = 0; i < idx.Length && deck != null && i < deck.Count; i++)
        {
            if (deck[i] == null)
                continue;
            idx[i] = (short)deck[i].card_idx;
            lv[i] = (short)deck[i].level;
        }

        round.general_idx = idx[0];
        round.general_lv = lv[0];
        round.slot_1 = idx[1];
        round.slot_1_lv = lv[1];
        round.slot_2 = idx[2];
        round.slot_2_lv = lv[2];
        round.slot_3 = idx[3];
        round.slot_3_lv = lv[3];
        round.slot_4 = idx[4];
        round.slot_4_lv = lv[4];
        round.slot_5 = idx[5];
        round.slot_5_lv = lv[5];
    }

    /// <summary>
    /// The reverse of UserCardDataToSpecChallengeRound: the general first, then the filled slots.
    /// </summary>
    public static List<UserCardData> SpecChallengeRoundToUserCardData(SpecChallengeRound round)
    {
        List<UserCardData> result = new List<UserCardData>();
        int[] idx = { round.general_idx, round.slot_1, round.slot_2, round.slot_3, round.slot_4, round.slot_5 };
        int[] lv = { round.general_lv, round.slot_1_lv, round.slot_2_lv, round.slot_3_lv, round.slot_4_lv, round.slot_5_lv };
        for (int i = 0; i < idx.Length; i++)
        {
            if (idx[i] == 0)
                continue;
            result.Add(NewUserCard(idx[i], lv[i]));
        }
        return result;
    }

    /// <summary>
    /// Stores the offered shuffle cards (index and level) in the cache record; cards 4 and 5 are
    /// the bonus sockets and also keep whether they are still hidden (1) or shown (0).
    /// </summary>
    public static void CardListToChallengeShuffleCacheCard(List<ChallengeShuffleCard> list, ref ChallengeShuffleCacheCard cache)
    {
        int[] idx = new int[5];
        int[] lv = new int[5];
        byte[] hidden = new byte[5];
        for (int i = 0; i < 5 && list != null && i < list.Count; i++)
        {
            if (list[i] == null || list[i]._data == null)
                continue;
            idx[i] = list[i]._data.index;
            lv[i] = list[i]._data.lv;
            hidden[i] = (byte)(list[i]._isHidden ? 1 : 0);
        }

        cache.card_1 = idx[0];
        cache.card_1_lv = lv[0];
        cache.card_2 = idx[1];
        cache.card_2_lv = lv[1];
        cache.card_3 = idx[2];
        cache.card_3_lv = lv[2];
        cache.card_4 = idx[3];
        cache.card_4_lv = lv[3];
        cache.card_4_bn = hidden[3];
        cache.card_5 = idx[4];
        cache.card_5_lv = lv[4];
        cache.card_5_bn = hidden[4];
    }

    /// <summary>
    /// Rebuilds the shuffle offer from the cache: each stored card is a copy of its spec card at
    /// the stored level; bonus cards 4 and 5 come back hidden when stored as 1.
    /// </summary>
    public static List<ChallengeShuffleCard> ChallengeShuffleCacheCardToChallengeShuffleCard(ChallengeShuffleCacheCard cache)
    {
        List<ChallengeShuffleCard> result = new List<ChallengeShuffleCard>();
        if (cache == null)
            return result;

        int[] idx = { cache.card_1, cache.card_2, cache.card_3, cache.card_4, cache.card_5 };
        int[] lv = { cache.card_1_lv, cache.card_2_lv, cache.card_3_lv, cache.card_4_lv, cache.card_5_lv };
        byte[] hidden = { 0, 0, 0, cache.card_4_bn, cache.card_5_bn };
        for (int i = 0; i < idx.Length; i++)
        {
            CardBasic spec = MNSpecData.instance.GetCardData(idx[i]);
            if (spec == null)
                continue;
            CardBasic card = new CardBasic();
            card.CopyData(spec);
            card.lv = lv[i];

            ChallengeShuffleCard shuffleCard = new ChallengeShuffleCard();
            shuffleCard._data = card;
            shuffleCard._isHidden = hidden[i] == 1;
            result.Add(shuffleCard);
        }
        return result;
    }
    #endregion

    #region 패키지 / 파일
    /// <summary>
    /// Installers that count as a store install.
    /// </summary>
    static readonly string[] StoreInstallers = { "com.android.vending" };

    /// <summary>
    /// Licence check run before any network traffic (MNNetwork.Start): the running app must be the
    /// game's own package (BundleVersion.bundleid) and must have been installed from a store. A
    /// build whose identifier or installer is missing or different fails.
    /// </summary>
    public static bool IsValidPacakge()
    {
        string identifier = Application.identifier;
        if (string.IsNullOrEmpty(identifier) || identifier != BundleVersion.bundleid)
            return false;

        string installer = Application.installerName;
        if (string.IsNullOrEmpty(installer))
            return false;
        return Array.IndexOf(StoreInstallers, installer) >= 0;
    }

    /// <summary>
    /// Encoding of the spec cache files (SpecDataXML): the text as UTF-8, in Base64. Decrypt
    /// reverses it.
    /// </summary>
    public static string Encrypt(string text)
    {
        return Convert.ToBase64String(Encoding.UTF8.GetBytes(text ?? string.Empty));
    }

    public static string Decrypt(string text)
    {
        return Encoding.UTF8.GetString(Convert.FromBase64String(text ?? string.Empty));
    }
    #endregion
}
