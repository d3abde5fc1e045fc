using System;
using System.IO;
using System.Linq;
using Assets.Scripts.Game.Core;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests {
    /// <summary>
    /// Miss aims at these points, and hitting them counts as a miss.
    /// </summary>
    static readonly Vector2[] Corners = { new Vector2(3.45f, 4.9f), new Vector2(-3.45f, 4.9f), new Vector2(3.45f, -4.85f), new Vector2(-3.45f, -4.85f) };
    static GameManager Gm => GameManager.inst;
    /// <summary>
    /// The knife still turning is the one not yet in _knifeList. First() throws if every knife is
    /// in the list.
    /// </summary>
    static Knife Turning => Object.FindObjectsOfType<Knife>().First(k => !Gm._knifeList.Contains(k));

    static void Load(int seed) {
        // Clears best score, gold and the selected model so that no test sees another's saved
        // state.
        PlayerPrefs.DeleteAll();
        Scene.Load(seed);
    }

    static void StartGame(int seed = 1) {
        Load(seed);
        Assert.True(Scene.Click("startBtn"));
        Scene.Wait(1);
    }

    /**等到转刀满足ready为止*/
    static void Aim(Func<Knife, bool> ready) {
        for (var i = 0; !ready(Turning); i++) {
            // Caps the wait at 300 frames so that an aim that never comes fails the test instead
            // of hanging it.
            Assert.True(i < 300, "never aimed");
            Scene.Wait(Scene.Frame);
        }
    }

    static bool Points(Knife k, Vector2 to) {
        var d = to - (Vector2)k._transform.position;
        // Atan2(-x, y) measures the direction from +y counterclockwise, the same way as the
        // knife's up axis, so zero means the knife already points at the target.
        var angle = MathF.Atan2(-d.x, d.y) * Mathf.Rad2Deg - k._transform.rotation.angle;
        // Folds the angle difference into [-180, 180) and accepts it within 2 degrees. The +540
        // keeps the operand positive because C# % keeps the sign. For example, 350 gives (350 +
        // 540) % 360 - 180 = -10, and -370 also gives -10.
        return MathF.Abs((angle % 360 + 540) % 360 - 180) < 2;
    }

    /**对准下一条靶子线(不是except)*/
    static TargetLine AimAtLine(TargetLine except = null) {
        TargetLine tl = null;
        Aim(k => {
            // The bomb layer is included so that a bomb in front of a line is hit first. It has no
            // TargetLine, so the aim is rejected.
            var hit = Physics2D.Raycast(k._transform.position, k._transform.up, 10, Gm._knifeTargetLayerMask | 1 << LayerMask.NameToLayer("Bmob"));
            tl = hit ? hit.transform.GetComponent<TargetLine>() : null;
            // Excluding a line lets a second throw pick a different line while the first knife is
            // still flying and its line is not yet removed.
            return tl != null && tl != except;
        });
        return tl;
    }

    static TargetLine HitLine() {
        var tl = AimAtLine();
        Scene.Tap();
        // Gives the knife time to land before the caller asserts.
        Scene.Wait(1.2f);
        return tl;
    }

    static void Miss() {
        Aim(k => Corners.Any(c => Points(k, c)));
        Scene.Tap();
        Scene.Wait(1.2f);
    }

    /**失误后拒绝复活, 等到结束面板*/
    static void GameOver(int seed = 1) {
        StartGame(seed);
        HitLine();
        Miss();
        Scene.Wait(1);
        Scene.Click("closeBtn");
        Scene.Wait(3);
        Assert.Contains("[GameOverDialog]", Scene.Screen());
    }

    [Fact]
    public void MenuTurnsTheKnifeWithWallsHidden() {
        Load(1);
        var angle = Turning._transform.rotation.angle;
        Scene.Wait(0.5f);
        Assert.NotEqual(angle, Turning._transform.rotation.angle);
        Assert.False(Wall.inst.gameObject.activeSelf);
        Assert.Contains("[Menu] <startBtn> <rankBtn> <shareBtn>", Scene.Screen());
    }

    [Fact]
    public void StartRunsStageOneWithLinesOnTheWalls() {
        StartGame();
        Assert.True(Gm.IsRun());
        var screen = Scene.Screen();
        Assert.Contains("levelTxt=\"STAGE-1\"", screen);
        Assert.Contains("scoreTxt=\"0\"", screen);
        Assert.InRange(Gm._targetLineList.Count, 4, 6);
        Assert.All(Gm._targetLineList, tl => Assert.True(tl._gameObject.activeInHierarchy));
    }

    [Fact]
    public void HitScoresRemovesTheLineAndFillsTheBar() {
        StartGame();
        var tl = HitLine();
        Assert.Equal(1, Player.inst.GetScore());
        Assert.True(tl._isRemove);
        Assert.False(tl._gameObject.activeSelf);
        Assert.Equal(0.1f, Center.inst._transform.Find("PowBar").localScale.x, 3);
        Assert.True(Gm.IsRun());
    }

    [Fact]
    public void StageIsClearedWhenEveryLineIsHit() {
        StartGame();
        for (var i = 0; Player.inst.GetLevel() == 1; i++) {
            // A stage has at most 6 lines, so more throws would mean a hit failed to count.
            Assert.True(i < 6);
            HitLine();
        }
        Assert.Contains("levelTxt=\"STAGE-2\"", Scene.Screen());
        Assert.All(Gm._targetLineList, tl => Assert.False(tl._isRemove));
        Assert.True(Gm.IsRun());
    }

    [Fact]
    public void MissEndsTheGameAndKeepsTheBestScore() {
        GameOver();
        Assert.Contains("[GameOverDialog] levelTxt=\"STAGE-1\" scoreTxt=\"1\" bestScoreTxt=\"1\" comboTxt=\"0\" getJeTxt=\"1\" <videoBtn> jlJeCnt=\"100\"", Scene.Screen());
        Assert.Equal(1, PlayerPrefs.GetInt("bestScore"));
    }

    [Fact]
    public void ReviveVideoPlaysOn() {
        StartGame(4);
        Miss();
        Scene.Wait(1);
        Assert.True(Scene.Click("videoBtn"));
        Assert.True(Gm.IsRun());
        Assert.DoesNotContain("FHGameDialog", Scene.Screen());
        HitLine();
        Assert.Equal(1, Player.inst.GetScore());
    }

    [Fact]
    public void ReviveRefusedShowsTheGameOverDialog() {
        StartGame(4);
        Miss();
        Scene.Wait(1);
        Assert.True(Scene.Click("closeBtn"));
        Scene.Wait(2.5f);
        Assert.Contains("[GameOverDialog]", Scene.Screen());
        Assert.False(Gm.IsRun());
    }

    [Fact]
    public void ComboCountsHitsWithinTwoSecondsAndTimesOut() {
        StartGame();
        var first = AimAtLine();
        Scene.Tap();
        // The second tap comes before the first knife lands, inside the combo window.
        AimAtLine(first);
        Scene.Tap();
        Scene.Wait(1.2f);
        Assert.Equal(2, Player.inst.GetScore());
        Assert.Equal(1, Player.inst.GetNowMaxComboCnt());
        Assert.True(Turning._knifeStarGameObject.activeSelf);
        // Waiting 2 seconds more lets the combo window run out, so the star hides.
        Scene.Wait(2);
        Assert.False(Turning._knifeStarGameObject.activeSelf);
    }

    [Fact]
    public void ShowTimeKnivesStickAndScoreTenOnALineOneElsewhere() {
        StartGame();
        for (var i = 0; !Gm._isShowTime; i++) {
            Assert.True(i < 10);
            HitLine();
        }
        Assert.Contains("timeTip=\"SHOW TIME\"", Scene.Screen());
        var score = Player.inst.GetScore();
        Aim(k => Corners.Any(c => Points(k, c)));
        Scene.Tap();
        AimAtLine();
        Scene.Tap();
        Scene.Wait(1.2f);
        // Distinct keeps a knife from being counted twice if it appears twice in the list.
        Assert.Equal(2, Gm._knifeList.Distinct().Count(k => k._gameObject.activeSelf && !k._isShooting));
        Assert.True(Gm.IsRun());
        //列表里的每把刀: 线上10分, 其它1分
        var expected = score + 10 + Gm._knifeList.Count - 1;
        Scene.Wait(5);
        Assert.False(Gm._isShowTime);
        Assert.Empty(Gm._knifeList);
        Assert.Equal(expected, Player.inst.GetScore());
        Assert.True(Gm.IsRun());
    }

    [Fact]
    public void BombShootsEveryLine() {
        StartGame(3);
        var bomb = Gm._knifeBombs.Single(b => b._gameObject.activeSelf);
        var lines = Gm._targetLineList.Count;
        Aim(k => Points(k, bomb._transform.position));
        Scene.Tap();
        Scene.Wait(2.5f);
        Assert.False(bomb._gameObject.activeSelf);
        Assert.Equal(lines, Player.inst.GetScore());
        Assert.Equal(2, Player.inst.GetLevel());
        Assert.True(Gm.IsRun());
    }

    [Fact]
    public void GameOverVideoGivesGoldAndShareAndRankOpen() {
        GameOver();
        var gold = Player.inst.GetJe();
        Assert.True(Scene.Click("videoBtn"));
        Scene.Wait(1);
        Assert.Equal(gold + 100, Player.inst.GetJe());
        Assert.Contains("[Gold] goldTxt=\"" + (gold + 100) + "\"", Scene.Screen());
        Assert.DoesNotContain("videoBtn", Scene.Screen());
        var output = new StringWriter();
        var stdout = Console.Out;
        // Share and rank report their link on stdout. Output is restored before asserting.
        Console.SetOut(output);
        Scene.Click("shareBtn");
        Scene.Click("rankBtn");
        Console.SetOut(stdout);
        Assert.Contains("open https://", output.ToString());
        Assert.Contains("leaderboard", output.ToString());
    }

    [Fact]
    public void GameOverReplayStartsStageOneAgain() {
        GameOver();
        Assert.True(Scene.Click("replayBtn"));
        Scene.Wait(0.5f);
        var screen = Scene.Screen();
        Assert.DoesNotContain("GameOverDialog", screen);
        Assert.Contains("levelTxt=\"STAGE-1\"", screen);
        Assert.Contains("scoreTxt=\"0\"", screen);
        Assert.True(Gm.IsRun());
        HitLine();
        Assert.Equal(1, Player.inst.GetScore());
    }

    [Fact]
    public void GameOverHomeShowsTheMenuAndANewGameStarts() {
        GameOver();
        Assert.True(Scene.Click("homeBtn"));
        Scene.Wait(0.5f);
        Assert.Contains("[Menu]", Scene.Screen());
        Assert.Equal(ScreenState.Menu, Gm._screenState);
        Assert.True(Scene.Click("startBtn"));
        Scene.Wait(1);
        Assert.True(Gm.IsRun());
        HitLine();
        Assert.Equal(1, Player.inst.GetScore());
    }

    [Fact]
    public void ReLoadKnifeModelShowsTheSelectedModel() {
        Load(1);
        PlayerPrefs.SetInt("selectModelId", 2);
        Gm.ReLoadKnifeModel();
        Assert.Equal("knife_2", Turning._transform.Find("View").GetComponent<SpriteRenderer>().sprite.name);
    }

    [Fact]
    public void ClickOnTheUiThrowsNothing() {
        StartGame();
        Assert.True(Scene.Click("levelTxt"));
        Assert.Empty(Gm._knifeList);
    }

    [Fact]
    public void BombKnifeThatMissesEndsNothing() {
        StartGame();
        var k = Gm.LoadKnife(1);
        // Points the bomb knife at a corner and marks it as shot without a tap.
        k._transform.up = Corners[0];
        k._isShooting = true;
        k._isWDShoot = true;
        Scene.Wait(1.5f);
        Assert.False(k._gameObject.activeSelf);
        Assert.True(Gm.IsRun());
    }

    [Fact]
    public void LineCountsOnceHoweverOftenHit() {
        StartGame();
        var tl = Gm._targetLineList[0];
        // The second call checks that a line already hidden is not counted again.
        tl.HideEffects();
        tl.HideEffects();
        Assert.Equal(1, Gm._shootTargetLineCount);
    }
}
