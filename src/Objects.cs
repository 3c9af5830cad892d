using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

    public struct OpponentUnitData
    {
        public List<CharCharacter> _targets;
        public eTeamType _eTargetTeam;
    }

    /// <summary>
    /// Each hero pattern is its base plus one: Human 0, HumanHero 1, Orc 2, OrcHero 3, Undead 4.
    /// </summary>
    public enum PatternType
    {
        Human,  // 인간
        HumanHero, // 인간 영웅
        Orc,    // 오크
        OrcHero,    // 오크 영웅

        Undead, // 언데드
        UndeadHero, // 언데드 영웅
    }
