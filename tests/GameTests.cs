/*
 * Drives the game through the engine loop and checks what a player would see. Each test gets a
 * fresh scene from the field initialiser, advances it with EngineLoop.Frame and Program.Tap, and
 * reads labels, transforms, the timer bar and the captured console output. ActiveGirls gives the
 * girls on screen that can still be tapped. Frame counts in the assertions are exact because every
 * frame lasts 1/60 s.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in's state is static, so every test builds the example's scene anew and all
// tests stay in this one class, which xunit runs one at a time.
public class GameTests {

    /// <summary>
    /// These are five lanes 104 apart and centred on x 320: 112 + 4 × 104 = 528.
    /// </summary>
    private static readonly float[] Lanes = { 112f, 216f, 320f, 424f, 528f };
    /// <summary>
    /// At decrease percent 25 this is the share of the gauge lost each frame: 25 / 1000 / 60 ≈
    /// 0.000417.
    /// </summary>
    private const float DrainPerFrame = 25f / 1000f / 60f;

    private readonly StringWriter console = new StringWriter();
    /// <summary>
    /// xunit makes a new instance for each test, so this runs Scene.Build once per test and resets
    /// the engine's static lists.
    /// </summary>
    private readonly GirlsCache cache = Scene.Build();
    private string lastTag;

    public GameTests() {
        // Captures console output so the tests can read the "sound seN" and "music bgmN" lines
        // written by AudioSource.
        Console.SetOut(console);
    }

    private static void Wait(int frames) {
        for (int i = 0; i < frames; i++) {
            EngineLoop.Frame();
        }
    }

    /// <summary>
    /// Cast flattens the two-dimensional pool. Tapped girls still fading are left out, so only
    /// girls a tap can still score on are returned.
    /// </summary>
    private List<tk2dSpriteAnimator> ActiveGirls() {
        return cache.GirlsArray.Cast<tk2dSpriteAnimator>().Concat(cache.RareGirlsList)
            .Where(girl => girl.gameObject.activeSelf && !girl.GetComponent<GirlMoveComp>().Fading).ToList();
    }

    private static void Tap(tk2dSpriteAnimator girl) {
        // The camera is at x 0, y 0, so a girl's world x and y are also her screen pixel.
        Program.Tap(girl.transform.position.x, girl.transform.position.y);
    }

    private float TimerBar => MainGameScript.Instance.timer.timerBar.transform.localScale.x;

    [Fact]
    public void SceneStartPoolsEverythingInactiveAndTakesTheStartValues() {
        // One frame runs every Awake and Start.
        EngineLoop.Frame();
        string[] colours = { "blue", "pink", "green" };
        for (int i = 0; i < 3; i++) {
            for (int j = 0; j < 10; j++) {
                Assert.Equal(colours[i], cache.GirlsArray[i, j].tag);
                Assert.False(cache.GirlsArray[i, j].gameObject.activeSelf);
            }
        }
        Assert.Equal(new[] { "red", "Miku", "Penguin", "Kiki", "Magika" }, cache.RareGirlsList.Select(girl => girl.tag));
        Assert.All(cache.RareGirlsList, girl => Assert.False(girl.gameObject.activeSelf));
        Assert.Equal("Freq=66", cache.FreqLabel.text);
        Assert.Equal(20f, MainGameScript.Instance.hole.HoleTopYPos);
    }

    [Fact]
    public void AWaveSendsTwoGirlsIntoDistinctLanesAndTheyFall() {
        // Nothing is on screen after 65 frames; the first wave appears on frame 66.
        Wait(65);
        Assert.Empty(ActiveGirls());
        Wait(1);
        List<tk2dSpriteAnimator> girls = ActiveGirls();
        Assert.Equal(2, girls.Count);
        Assert.All(girls, girl => Assert.Contains(girl.transform.position.x, Lanes));
        Assert.NotEqual(girls[0].transform.position.x, girls[1].transform.position.x);
        Assert.All(girls, girl => Assert.Equal(1080f, girl.transform.position.y));
        Wait(1);
        // One frame later the girls are 1.5 lower, which is StartSpeed: 1080 − 1.5 = 1078.5.
        Assert.All(girls, girl => Assert.Equal(1078.5f, girl.transform.position.y));
    }

    [Fact]
    public void OnlyBlueGirlsSpawnAndAnEmptyPoolLeavesTheLaneEmpty() {
        cache.onlyBlueGirlSpawn = true;
        cache.RareSpawnProbability = 0f;
        // Six waves would ask for more girls than the pool holds, so the count stops at the pool's
        // ten blue girls.
        Wait(66 * 6);
        List<tk2dSpriteAnimator> girls = ActiveGirls();
        Assert.Equal(10, girls.Count);
        Assert.All(girls, girl => Assert.Equal("blue", girl.tag));
    }

    [Fact]
    public void TappingAGirlScoresAndSheFloatsUpFadesAndReturnsToThePool() {
        Wait(66);
        tk2dSpriteAnimator girl = ActiveGirls()[0];
        GirlMoveComp move = girl.GetComponent<GirlMoveComp>();
        Tap(girl);
        Assert.Equal("1Girls", cache.girlsLabel.text);
        Assert.Equal("1Combo", cache.centeComboLabel.text);
        Color colour = girl.tag == "blue" ? cache.Blue : cache.Pink;
        Assert.Equal(colour.r, cache.centeComboLabel.color.r);
        Assert.Contains("sound se1", console.ToString());
        Assert.True(move.Fading);
        // After 20 frames she has risen above her spawn height and is under half opacity; 12
        // frames later she is back in the pool at full alpha.
        Wait(20);
        Assert.True(girl.transform.position.y > 1080f);
        Assert.True(girl.Sprite.color.a < 0.5f);
        Wait(12);
        Assert.False(girl.gameObject.activeSelf);
        Assert.False(move.Fading);
        Assert.Equal(1f, girl.Sprite.color.a);
    }

    [Fact]
    public void ATapOnEmptySpaceOrOnAFadingGirlDoesNothing() {
        Wait(66);
        // Pixel (10, 10) lies below every spawned girl, so the tap hits nothing and plays no
        // sound.
        Program.Tap(10f, 10f);
        Assert.Equal("0Girls", cache.girlsLabel.text);
        Assert.DoesNotContain("sound", console.ToString());
        tk2dSpriteAnimator girl = ActiveGirls()[0];
        Tap(girl);
        // The second tap finds her fading, so the score stays at 1.
        Tap(girl);
        Assert.Equal("1Girls", cache.girlsLabel.text);
    }

    [Fact]
    public void CombosCountFiveCombosAndSetTheSoundAndTheTimerRecovery() {
        cache.onlyBlueGirlSpawn = true;
        cache.RareSpawnProbability = 0f;
        // After 660 frames the screen holds ten blue girls to chain.
        Wait(660);
        int[] sounds = { 1, 1, 2, 2, 3, 3 };
        float[] recoveries = { 0f, 0.01f, 0.02f, 0.04f, 0.09f, 0.09f };
        for (int combo = 1; combo <= 6; combo++) {
            console.GetStringBuilder().Clear();
            float before = TimerBar;
            Tap(ActiveGirls()[0]);
            EngineLoop.Frame();
            Assert.Equal(combo + "Combo", cache.centeComboLabel.text);
            Assert.Contains("sound se" + sounds[combo - 1], console.ToString());
            // Two frames' drain is added back, the one inside Tap and the extra Frame, leaving
            // only the recovery, compared to 3 decimals.
            Assert.Equal(recoveries[combo - 1], TimerBar - before + 2 * DrainPerFrame, 3);
        }
        Assert.Equal("FC=1", cache.FiveComboLabel.text);

        cache.onlyBlueGirlSpawn = false;
        // This waits up to 600 frames for a pink girl, so the test cannot loop forever.
        for (int i = 0; i < 600 && !ActiveGirls().Any(girl => girl.tag == "pink"); i++) {
            EngineLoop.Frame();
        }
        Tap(ActiveGirls().First(girl => girl.tag == "pink"));
        // Tapping another colour restarts the combo at 1 but keeps the five-combo count.
        Assert.Equal("1Combo", cache.centeComboLabel.text);
        Assert.Equal("FC=1", cache.FiveComboLabel.text);
    }

    [Fact]
    public void TappingARareGirlClearsTheScreenAndSavesKiki() {
        // Deleting the file first means the file read at the end is one written during this test.
        File.Delete("PlayerPrefs.txt");
        cache.onlyBlueGirlSpawn = true;
        cache.RareSpawnProbability = 0f;
        Wait(66);
        ActiveGirls().ForEach(Tap);
        Assert.Equal("2Combo", cache.centeComboLabel.text);
        // The two taps cost 2 frames, so 66 + 2 + 64 brings the run to frame 132, the second wave.
        Wait(132 - 68);
        List<tk2dSpriteAnimator> blues = ActiveGirls();
        MainGameScript.Instance.MoveHole(60f);
        EngineLoop.Frame();
        float timerBefore = TimerBar;

        // spawnGirls would send Kiki only by chance, so she is put in a lane by hand.
        GameObject kiki = cache.RareGirlsList[3].gameObject;
        // Kiki is placed at lane x 320, y 500, in front of the blue girls at z -2, and the tap
        // lands on her centre.
        kiki.transform.position = new Vector3(320f, 500f, -2f);
        kiki.SetActive(true);
        Program.Tap(320f, 500f);
        EngineLoop.Frame();

        Assert.Equal("5Girls", cache.girlsLabel.text);
        Assert.All(blues, girl => Assert.True(girl.GetComponent<GirlMoveComp>().Fading));
        Assert.Equal(20f, MainGameScript.Instance.hole.HoleTopYPos);
        Assert.True(TimerBar > timerBefore && TimerBar > 0.99f);
        Assert.Equal("Kiki", cache.PopFrame.spriteName);
        Wait(30);
        // 30 frames is past the 18-frame slide-in and inside the hold, so the frame sits at
        // slideInXPos.
        Assert.Equal(320f, cache.PopFrame.transform.position.x);
        Assert.Contains("boolKiki=1", File.ReadAllText("PlayerPrefs.txt"));

        // About 32 frames have run since frame 132, so these 34 more pass frame 198, when the
        // third wave arrives.
        Wait(198 - 132 - 32);
        Tap(ActiveGirls().First(girl => girl.tag == "blue"));
        Assert.Equal("1Combo", cache.centeComboLabel.text);
    }

    [Fact]
    public void AJumpToLevel11SetsSpeedFrequencyDrainWavesAndRaisesTheHole() {
        EngineLoop.Frame();
        cache.DebugLevel_11 = true;
        EngineLoop.Frame();
        Assert.Equal("Lv11", cache.levelLabel.text);
        Assert.Contains("sound se11", console.ToString());
        Assert.All(cache.GirlsArray.Cast<tk2dSpriteAnimator>(), girl => Assert.Equal(4.0f, girl.GetComponent<GirlMoveComp>().Speed));
        Assert.Equal(13, MainGameScript.Instance.timer.decreasePercent);

        float before = TimerBar;
        Wait(23);
        Assert.Equal("Freq=25", cache.FreqLabel.text);
        Assert.Equal(3, ActiveGirls().Count);
        // At decrease percent 13, 23 frames drain 13 / 1000 / 60 × 23 ≈ 0.00498, checked to 4
        // decimals.
        Assert.Equal(13f / 1000f / 60f * 23, before - TimerBar, 4);

        Wait(190);
        // The hole is expected at an eighth of the 960-pixel native height, 120.
        Assert.Equal(960f * 0.125f, MainGameScript.Instance.hole.HoleTopYPos, 3);
    }

    [Fact]
    public void EachLevelRisesAtItsThresholdsAndSetsItsValues() {
        cache.RareSpawnProbability = 0f;
        EngineLoop.Frame();
        // The arrays are indexed by level; entries 0 and 1 are placeholders, since level 1 is the
        // starting level.
        int[] scores = { 0, 0, 10, 27, 60, 95, 130, 180, 230, 280, 330, 380, 500 };
        int[] fiveCombos = { 0, 0, 0, 1, 3, 5, 8, 11, 15, 19, 27, 37, 50 };
        float[] speeds = { 0, 0, 1.8f, 2.1f, 2.4f, 2.9f, 3.1f, 3.2f, 3.4f, 3.7f, 3.8f, 4.0f, 4.2f };
        int[] frequencies = { 0, 0, 58, 47, 37, 34, 32, 31, 29, 26, 25, 25, 22 };
        int[] decreases = { 0, 0, 22, 22, 21, 21, 20, 17, 15, 14, 14, 13, 13 };
        int level = 1, score = 0, fiveCombo = 0;
        for (int frame = 0; level < 12 && frame < 30000; frame++) {
            // Five of one colour, then another colour, so that five-combos keep coming.
            int combo = int.Parse(cache.centeComboLabel.text.Replace("Combo", ""));
            // The same colour is tapped until the combo reaches 5, then a different one, so each
            // chain of five counts one five-combo.
            tk2dSpriteAnimator girl = ActiveGirls().FirstOrDefault(g => lastTag == null || (g.tag == lastTag) == (combo < 5));
            if (girl == null) {
                EngineLoop.Frame();
            } else {
                lastTag = girl.tag;
                Tap(girl);
            }
            int newLevel = int.Parse(cache.levelLabel.text.Substring(2));
            int newScore = int.Parse(cache.girlsLabel.text.Replace("Girls", ""));
            int newFiveCombo = int.Parse(cache.FiveComboLabel.text.Substring(3));
            if (newLevel != level) {
                Assert.Equal(level + 1, newLevel);
                Assert.True(newScore >= scores[newLevel] && newFiveCombo >= fiveCombos[newLevel]);
                // The level must have risen on the very step that first met both thresholds.
                Assert.True(score < scores[newLevel] || fiveCombo < fiveCombos[newLevel]);
                Assert.All(cache.GirlsArray.Cast<tk2dSpriteAnimator>(), g => Assert.Equal(speeds[newLevel], g.GetComponent<GirlMoveComp>().Speed));
                Assert.Equal(decreases[newLevel], MainGameScript.Instance.timer.decreasePercent);
                EngineLoop.Frame();
                Assert.Equal("Freq=" + frequencies[newLevel], cache.FreqLabel.text);
            }
            level = newLevel;
            score = newScore;
            fiveCombo = newFiveCombo;
        }
        Assert.Equal(12, level);
        Assert.False(MainGameScript.Instance.IsGameEnd);
        // Each of the 11 level-ups plays se11 once.
        Assert.Equal(11, console.ToString().Split('\n').Count(line => line == "sound se11"));
        Assert.Contains("music bgm1", console.ToString());
    }

    [Fact]
    public void MoveHoleRaisesTheHoleAndItsShadowAndAGirlDropsIn() {
        EngineLoop.Frame();
        HoleScript hole = MainGameScript.Instance.hole;
        MainGameScript.Instance.MoveHole(60f);
        Wait(65);
        Assert.Equal(60f, hole.HoleTopYPos);
        Vector3 shadow = hole.shadowSprite.transform.position;
        Assert.Equal((hole.transform.position.x, 60f, 1f), (shadow.x, shadow.y, shadow.z));

        tk2dSpriteAnimator girl = ActiveGirls()[0];
        float lastY = girl.transform.position.y;
        for (int i = 0; i < 1000 && girl.gameObject.activeSelf; i++) {
            lastY = girl.transform.position.y;
            EngineLoop.Frame();
        }
        // Her last position before vanishing is above the hole's top at 60 and within one 1.5 step
        // of it.
        Assert.InRange(lastY, 60.01f, 61.5f);
        Assert.Equal("0Girls", cache.girlsLabel.text);

        MainGameScript.Instance.ReturnHole();
        EngineLoop.Frame();
        Assert.Equal(20f, hole.HoleTopYPos);
    }

    [Fact]
    public void AnUntouchedGameEndsAndThenAPressOnlyShowsThePanel() {
        int frames = 0;
        for (; frames < 3000 && !MainGameScript.Instance.IsGameEnd; frames++) {
            EngineLoop.Frame();
        }
        // At percent 25 the gauge lasts 1 / 0.025 = 40 s, or 2400 frames; the range allows a few
        // frames of float rounding.
        Assert.InRange(frames, 2395, 2405);
        Assert.Equal(0f, TimerBar);
        Assert.False(MainGameScript.Instance.GOPanel.activeSelf);

        // Setting a debug level after the game ends shows that a press then changes neither the
        // level nor the score.
        cache.DebugLevel_9 = true;
        Tap(ActiveGirls()[0]);
        Assert.Equal("0Girls", cache.girlsLabel.text);
        Assert.Equal("Lv1", cache.levelLabel.text);
        Assert.True(MainGameScript.Instance.GOPanel.activeSelf);
    }

    [Fact]
    public void TheMotionStreakFollowsThePointerWhileItIsDown() {
        EngineLoop.Frame();
        Input.SetPress(true, new Vector3(100f, 200f, 0f));
        EngineLoop.Frame();
        Input.SetPress(true, new Vector3(150f, 250f, 0f));
        EngineLoop.Frame();
        Input.SetPress(false, new Vector3(300f, 300f, 0f));
        EngineLoop.Frame();
        Vector3 streak = cache.MotionObject.transform.position;
        // The streak keeps the last position seen while the pointer was held, at z -2; the
        // position given with the release is ignored.
        Assert.Equal((150f, 250f, -2f), (streak.x, streak.y, streak.z));
    }
}
