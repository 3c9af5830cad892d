using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The map tool, the game's own stage editor, from its start behind the package check: the deck
/// and level setup, a stage's map loaded, waves and units edited on the timeline, saved to its
/// file and loaded back; the test battle (MNBattle.TEST_MODE) and the back key's return.
/// </summary>
public class MapToolTests
{
    // Boots to the package check's alert, closes it and takes the map tool's step after the check
    // (GameScenes.OpenMapTool), with Application.dataPath in the test's folder; returns once the
    // spec_option answer has built the card lists.
    static void BootToMapTool(GameBoot game)
    {
        EngineLoop.DataPath = game.DataPath;
        Assert.True(game.RunUntil(() => GameBoot.OpenCanvas(eCanavs.PopupServerAlert) != null));
        GameBoot.OpenCanvas(eCanavs.PopupServerAlert).OnClose();
        GameScenes.OpenMapTool();
        Assert.True(game.RunUntil(() => CvsBattleMapTool.instance != null && CvsBattleMapTool.instance._cellList.Count > 0, 300));
    }

    // Presses the card's cell in a deck tool's card list (it moves to the deck slots).
    static void PressCard(CvsBattleMapTool deckTool, eCard card)
    {
        deckTool._cellList.Find(c => c.cardData.eCard == card)._btn.onClick.Invoke();
    }

    static void Type(UnityEngine.UI.InputField input, string text)
    {
        input.text = text;
        input.onEndEdit.Invoke(text);
    }

    // The editor's stage index field: the stage typed in is loaded.
    static void StageIdx(string text)
    {
        Type(MNMapTool.instance.transform.Find("InputStageIdx").GetComponent<UnityEngine.UI.InputField>(), text);
    }

    static string[] Cards(Transform root)
    {
        return Enumerable.Range(0, root.childCount).Select(i => root.GetChild(i).GetComponent<MapToolCardCell>()._txtName.text).ToArray();
    }

    static MapToolEnemyInfoCell[] Rows(GameBoot game, Transform root)
    {
        game.RunUntil(() => false, 1);
        return root.GetComponentsInChildren<MapToolEnemyInfoCell>();
    }

    static string[] Alerts()
    {
        return Object.FindObjectsOfType<UISimpleAlert>().Select(a => a._txtDesc.text).ToArray();
    }

    // The map maker's file for stage 1: the stage's map as the game has it (the server's
    // spec_stage_map row), in the editor's folder. Returns its path.
    static string StageFile(GameBoot game)
    {
        string file = Path.Combine(game.DataPath, "StageData", "stageData_1.json");
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        File.WriteAllText(file, game.Server.Game.Specs.Rows("spec_stage_map")[0].ToString());
        return file;
    }

    [Fact]
    public void StageMapIsEditedSavedToItsFileAndLoadedBackTheSame()
    {
        using (GameBoot game = new GameBoot())
        {
            BootToMapTool(game);
            string file = StageFile(game);

            CvsBattleMapTool my = CvsBattleMapTool.instance;
            CvsBattleMapTool enemy = my._enemyTool;
            foreach (eCard card in new[] { eCard.Randolf, eCard.Guard, eCard.Spearman, eCard.Archer })
                PressCard(my, card);
            Type(my._lvCellList[0]._inputLv, "5");
            Assert.Equal(new[] { "Randolf", "Guard", "Spearman", "Archer" }, Cards(my._slotListRoot));

            // Stage 0 is refused with the editor's message; then stage 1's map is loaded.
            MNMapTool tool = MNMapTool.instance;
            StageIdx("0");
            Assert.Contains("인덱스는 1부터 입니다.", Alerts());
            Assert.Equal(1, my._stageIdx);
            Assert.Empty(MapToolTimeLine.instance._enemyDataList);
            StageIdx("1");
            Assert.Contains("데이터를 불러왓습니다.", Alerts());
            Assert.Equal(new[] { "Garon", "OrcWarrior", "TrollArcher", "Guard" }, Cards(enemy._slotListRoot));
            List<MapToolTimeInterval> slots = MapToolTimeLine.instance.timeIntervalList;
            Assert.Equal(new[] { 2, 3, 0 }, slots.Take(3).Select(s => s._enemyCellList.Count));
            Assert.Equal(2, MapToolWaveInfo.instance._cellList.Count);

            // The first slot's spawns: the one at 2 s moves to 4 s, the one at 6 s to the next slot.
            GameBoot.Press(slots[0], "Btn");
            MapToolEnemyInfo info = MapToolEnemyInfo.instance;
            Type(Rows(game, info._tsCellRoot)[0]._inputTime, "4");
            Type(Rows(game, info._tsCellRoot).First(r => r._enemyData.time == 6)._inputTime, "12");
            // A new spawn in the third slot (20-30 s): enemy 3 at two stars, at 25.5 s.
            GameBoot.Press(slots[2], "Btn");
            info._btnAdd.onClick.Invoke();
            MapToolEnemyInfoCell added = Rows(game, info._tsCellRoot).Single();
            Type(added._inputIdx, "3");
            Type(Rows(game, info._tsCellRoot).Single()._inputStar, "2");
            Type(Rows(game, info._tsCellRoot).Single()._inputTime, "25.5");
            info._btnClose.onClick.Invoke();
            Assert.Equal(new[] { 1, 4, 1 }, slots.Take(3).Select(s => s._enemyCellList.Count));

            // A third wave with one unit, the waves 30 s apart, and the enemy's second card at level 4.
            GameBoot.Press(tool, "BtnWaveUI");
            MapToolWaveInfo wave = MapToolWaveInfo.instance;
            GameBoot.Press(wave, "BtnCreateCell");
            wave._cellList[2].GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            wave._btnPopupAddUnit.onClick.Invoke();
            MapToolEnemyInfoCell waveUnit = Rows(game, wave._popupCellRoot).Single();
            Type(waveUnit._inputIdx, "2");
            Type(waveUnit._inputTime, "1.5");
            Type(wave._inputTime, "30");
            Type(enemy._lvCellList[1]._inputLv, "4");

            GameBoot.Press(tool, "BtnSave");
            Assert.Contains("저장 완료", Alerts());
            MNMapTool.StageSaveData saved = JsonUtility.FromJson<MNMapTool.StageSaveData>(File.ReadAllText(file));
            Assert.Equal(1, saved.idx);
            Assert.Equal(new[] { "1:1:4", "3:1:10", "2:1:12", "1:1:14", "2:2:18", "3:2:25.5" },
                saved.enemyList.OrderBy(e => e.time).Select(e => e.idx + ":" + e.star + ":" + e.time));
            Assert.Equal(new[] { 0, 1, 2 }, saved.waveDataList.Select(w => w.idx));
            Assert.Equal("2:1:1.5", string.Join(",", saved.waveDataList[2].enemyList.Select(e => e.idx + ":" + e.star + ":" + e.time)));
            Assert.Equal(30f, saved.waveTime);
            Assert.Equal(new[] { eCard.Garon, eCard.OrcWarrior, eCard.TrollArcher, eCard.Guard }, saved.enemyInfoList.Select(e => e.cardType));
            Assert.Equal(4, saved.enemyInfoList[1].lv);

            // Another stage (no file yet: the editor says so and empties the timeline), then stage 1
            // again: the editor holds what the file holds.
            StageIdx("2");
            Assert.Contains("저장된 데이터가 없으니, 이어서 정보를 저장 해주세요.", Alerts());
            Assert.Empty(MapToolTimeLine.instance._enemyDataList);
            StageIdx("1");
            Assert.Equal(new[] { 1, 4, 1 }, slots.Take(3).Select(s => s._enemyCellList.Count));
            tool.SaveData(false);
            Assert.Equal(File.ReadAllText(file), JsonUtility.ToJson(tool._stageData, true));
        }
    }

    [Fact]
    public void TestBattleStartsFromTheEditorAndTheBackKeyReturnsToIt()
    {
        using (GameBoot game = new GameBoot())
        {
            BootToMapTool(game);
            StageFile(game);
            CvsBattleMapTool my = CvsBattleMapTool.instance;
            CvsBattleMapTool enemy = my._enemyTool;
            MNMapTool tool = MNMapTool.instance;

            // A deck of one card is no deck: Start does nothing.
            PressCard(my, eCard.Randolf);
            GameBoot.Press(my, "BtnStart");
            Assert.True(my.gameObject.activeSelf);
            Assert.True(MNBattle.instance._myBaseChar == null);

            foreach (eCard card in new[] { eCard.Guard, eCard.Spearman, eCard.Archer, eCard.Priest, eCard.Rogue })
                PressCard(my, card);
            Type(my._lvCellList[0]._inputLv, "5");
            StageIdx("1");
            Type(enemy._lvCellList[1]._inputLv, "4");
            GameBoot.Press(my, "BtnStart");

            // The editor's panels give way to the battle: the bases of both generals on the
            // stage's map, the general at the level set; the battle waits on the timeline.
            Assert.False(my.gameObject.activeSelf);
            Assert.False(enemy.gameObject.activeSelf);
            Assert.True(CvsBattle.instance.gameObject.activeSelf);
            Assert.Equal("1 스테이지 공성전 일반", my._txtStageIdx.text);
            Assert.StartsWith("Randolf", MNBattle.instance._myBaseChar.name);
            Assert.Equal(5, MNBattle.instance._myBaseChar._myStats.lv);
            Assert.StartsWith("Garon", MNBattle.instance._enemyBaseChar.name);

            // Play: the cards are drawn, the stage's enemies come at their times, at their levels.
            GameBoot.Press(tool, "BtnEditMode");
            Assert.Equal(eTestMode.PlayMode, tool._eTestMode);
            Assert.True(game.RunUntil(() => CvsBattle.instance._cardListRT.Count > 0
                && MNBattle.instance._enemyList.Any(u => u._eCard == eCard.OrcWarrior), 600));
            Assert.Equal(4, MNBattle.instance._enemyList.First(u => u._eCard == eCard.OrcWarrior)._myStats.lv);

            // A card of the hand dragged onto the field summons its unit, as in a stage.
            CvsBattle battle = CvsBattle.instance;
            UICard first = null;
            Assert.True(game.RunUntil(() => GameBoot.InSlot(first = battle._slotList[0]._uiCard) && !battle._goTouchLock.activeSelf, 300));
            eCard summoned = first._cardData._eCard;
            GameBoot.Drag(battle, GameBoot.ScreenPoint(first.transform), GameBoot.Field);
            Assert.DoesNotContain(battle._cardListRT, rt => rt == first._rectTransform);
            Assert.True(game.RunUntil(() => MNBattle.instance._myList.Any(u => u._eCard == summoned), 60));

            // The back key: the battle is cleared and the editor is back, editing.
            CvsBattle.instance._btnClose.onClick.Invoke();
            game.RunUntil(() => false, 2);
            Assert.True(my.gameObject.activeSelf);
            Assert.True(enemy.gameObject.activeSelf);
            Assert.Equal(eTestMode.EditMode, tool._eTestMode);
            Assert.Empty(MNBattle.instance._enemyList);
            Assert.True(MNBattle.instance._myBaseChar == null);
            Assert.True(MNBattle.instance._enemyBaseChar == null);

            // The deck and its levels are kept (PlayerPrefs MAP_TOOL_LV_LIST_*): the map tool's
            // next start has them.
            game.Boot();
            BootToMapTool(game);
            Assert.Equal(new[] { "Randolf", "Guard", "Spearman", "Archer", "Priest", "Rogue" }, Cards(CvsBattleMapTool.instance._slotListRoot));
            Assert.Equal("5", CvsBattleMapTool.instance._lvCellList[0]._inputLv.text);
        }
    }
}
