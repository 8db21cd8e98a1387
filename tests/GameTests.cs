// What the game does, run through the example's scene and typed commands, then the rules it rests on.
// One class, so the tests run one at a time: the engine's state is one for the process.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test drives the shared scene only through text commands sent to Scene.Run, or by stepping
/// Engine directly, and then reads the outcome from Scene.game, from named objects and from
/// captured console text. Sounds and log lines are checked as plain text in that captured output.
/// The mole helpers reach each mole by fixed child positions under btnParentList, so they depend on
/// the scene's hierarchy. Static state such as ScreenshotManager.PhotoPath lives on between tests.
/// </summary>
public class GameTests
{
    /// <summary>
    /// xUnit makes a new instance for every test, so Scene.Load runs before each one.
    /// </summary>
    public GameTests() => Scene.Load();

    static GameControll Game => Scene.game;

    /// <summary>
    /// Output from all the commands is gathered into one string, so a caller can count sounds
    /// across a whole sequence.
    /// </summary>
    static string Run(params string[] commands)
    {
        var output = new StringWriter();
        var console = Console.Out;
        Console.SetOut(output);
        try { foreach (var command in commands) Scene.Run(command); }
        finally { Console.SetOut(console); }
        return output.ToString();
    }

    /// <summary>
    /// A hole's mole sits at child 0 of child 0 under the hole, and holes are indexed 0 to 8.
    /// </summary>
    static Mouse Mole(int hole) => Game.btnParentList.GetChild(hole).GetChild(0).GetChild(0).GetComponent<Mouse>();

    /// <summary>
    /// This finds the lowest-numbered hole whose mole is up and can still move; First throws if
    /// there is none, so the test fails rather than tapping an empty hole.
    /// </summary>
    static int UpMole() => Enumerable.Range(0, 9).First(i => Mole(i).state == State.UP && Mole(i).canMove);

    /// <summary>
    /// This sends 90 rounds of taps on holes 0 to 8 in order, 810 commands in one Run; the tests
    /// that use it then expect the level's target to have been reached.
    /// </summary>
    static string TapEveryHoleUntilTheEnd() => Run(Enumerable.Repeat(Enumerable.Range(0, 9).Select(i => "tap " + i), 90).SelectMany(t => t).ToArray());

    static float X(string name) => GameObject.Find(name).transform.localPosition.x;

    [Fact]
    public void NewGame_CountsDownThreeTwoOneThenRunsLevelOne()
    {
        // Right after the click, the game is on level 1 with a target of 100 and a 30-second
        // clock, and it shows the first countdown digit.
        var output = Run("click btn_start");
        Assert.Null(GameObject.Find("Panel_Start"));
        Assert.Equal((1, 100, 0, "30s"), (Game.level, Game.targetScore, Game.totalScore, Game.timeAll.text));
        Assert.Equal("time_3", Game.imgTimeCount.sprite.name);
        output += Run("wait 1.1");
        Assert.Equal("time_2", Game.imgTimeCount.sprite.name);
        Assert.True(Game.imgTimeCount.transform.localScale.x > 0.5f);
        output += Run("wait 1");
        Assert.Equal("time_1", Game.imgTimeCount.sprite.name);
        output += Run("wait 1");
        Assert.False(Game.imgTimeCount.gameObject.activeSelf);
        Assert.True(Game.isStart);
        // Over the 3.1 seconds, each digit plays one time sound, so three of them are matched.
        Assert.Equal(3, Regex.Matches(output, @"\[sound\] time").Count);
    }

    [Fact]
    public void HelpTip_GrowsStaysAndShrinks_ASecondPressWhileShownDoesNothing()
    {
        // The second click comes 0.3 seconds in while the tip is shown; a full scale at 0.6
        // seconds shows that the click did not restart the grow.
        Run("click btn_help", "wait 0.3", "click btn_help", "wait 0.3");
        var tip = GameObject.Find("tip").transform;
        Assert.Equal(Vector3.one, tip.localScale);
        Run("wait 1.6");
        Assert.InRange(tip.localScale.x, 0.01f, 0.99f);
        Run("wait 0.4");
        Assert.Equal(Vector3.zero, tip.localScale);
    }

    [Fact]
    public void Quit_EndsTheProgram()
    {
        Run("click btn_quit");
        Assert.True(Scene.quit);
    }

    [Fact]
    public void PlayLevel_FourMolesRiseAndTheTimerRuns()
    {
        // After 3 seconds of countdown and 0.5 of play, exactly four moles are up at local y 70,
        // and the clock reads 29 point something.
        Run("click btn_start", "wait 3.5");
        var up = Enumerable.Range(0, 9).Select(Mole).Where(m => m.state == State.UP).ToList();
        Assert.Equal(4, up.Count);
        Assert.All(up, m => Assert.Equal(70, m.transform.localPosition.y));
        Assert.StartsWith("29.", Game.timeRemain.text);
        Assert.True(Game.progess.value > 0);
    }

    [Fact]
    public void ScoreFollowsTheMolesColour()
    {
        Run("click btn_start", "wait 0.1");
        var mole = Mole(0);
        // InitMouse is redrawn 300 times and the distinct (colour, score, sprite) triples are
        // kept; sorting them by score makes the match independent of the order they were drawn in.
        var seen = Enumerable.Range(0, 300).Select(_ => { mole.InitMouse(); return (mole.img.color, mole.Score, mole.ShowSocre.sprite.name); }).Distinct().ToList();
        Assert.Equal(new[] { (Color.white, 2, "score_2"), (Color.green, 3, "score_3"), (Color.yellow, 4, "score_4") }, seen.OrderBy(s => s.Score));
    }

    [Fact]
    public void Whack_ScoresTheMoleAndShowsTheHammer()
    {
        Run("click btn_start", "wait 3.5");
        int hole = UpMole();
        var output = Run("tap " + hole);
        Assert.InRange(Game.totalScore, 2, 4);
        Assert.Equal(Game.totalScore.ToString(), Game.txtShowScore.text);
        Assert.False(Mole(hole).GetComponent<BoxCollider>().enabled);
        Assert.True(Mole(hole).ShowSocre.gameObject.activeSelf);
        Assert.Contains("[sound] hit", output);
        Assert.True(Game.chuizi.gameObject.activeSelf && Game.particle.gameObject.activeSelf);
        // The hammer's anchored x is set from the mole's world x, not its local x.
        Assert.Equal(Mole(hole).transform.position.x, Game.chuizi.anchoredPosition.x);
        Run("wait 0.2");
        Assert.False(Game.chuizi.gameObject.activeSelf);
    }

    [Fact]
    public void Whack_AMoleThatSankScoresNothing()
    {
        Run("click btn_start", "wait 3.5");
        int hole = UpMole();
        var mole = Mole(hole);
        // This steps one frame at a time, up to 400 frames, until the mole has sunk to MIDDLE and
        // can move again; a tap then adds nothing.
        for (int i = 0; i < 400 && !(mole.state == State.MIDDLE && mole.canMove); i++) Engine.Step(Scene.FrameLength);
        Run("tap " + hole);
        Assert.Equal(0, Game.totalScore);
    }

    [Fact]
    public void EndOfLevel_Success_GrowsTheSuccessTip()
    {
        // Waiting exactly 3 seconds ends on the countdown's end, so the taps start with the level.
        Run("click btn_start", "wait 3");
        TapEveryHoleUntilTheEnd();
        Run("wait 0.5");
        Assert.True(Game.totalScore >= 100);
        Assert.Equal(Vector3.one, Game.succeccTip.localScale);
        // On success the next-level panel stays off-screen at x -1500.
        Assert.Equal(-1500, X("Panel_NextLevelTip"));
    }

    [Fact]
    public void EndOfLevel_Failure_TakesAScreenshotAndSlidesInTheTipPanel()
    {
        // The loop that follows waits in 0.02-second steps until isStart drops; hit is set inside
        // the condition, so the single tap comes on the first step past 0.995 progress and never
        // again.
        var output = Run("click btn_start", "wait 3.1");
        // A hit just before the end raises moles that are fully up only after it.
        bool hit = false;
        while (Game.isStart) output += Run(!hit && (hit = Game.progess.value > 0.995f) ? "tap " + UpMole() : "wait 0.02");
        output += Run("wait 0.7");
        // On failure, every mole's collider is off, a photo is taken and saved, and the tip panel
        // slides to x 0 while the success tip stays at zero scale.
        Assert.All(Enumerable.Range(0, 9), i => Assert.False(Mole(i).GetComponent<BoxCollider>().enabled));
        Assert.Contains("[sound] takephoto", output);
        Assert.True(File.Exists(ScreenshotManager.PhotoPath));
        Assert.Equal(Vector3.one, Game.doAnim.transform.localScale);
        Assert.Equal(0, X("Panel_NextLevelTip"));
        Assert.Equal(Vector3.zero, Game.succeccTip.localScale);
    }

    [Fact]
    public void NextLevel_RaisesTheStakesAndSwapsHoles()
    {
        Run("click btn_start", "wait 3");
        TapEveryHoleUntilTheEnd();
        // The 0.4-second wait lets the transition finish before level 2's values are read: a
        // target of 120 and a 35-second clock.
        var output = Run("wait 0.5", "click btn_nextLevel", "wait 0.4");
        Assert.Equal((2, 120, 0, "35s"), (Game.level, Game.targetScore, Game.totalScore, Game.timeAll.text));
        Assert.Equal(Vector3.zero, Game.succeccTip.localScale);
        var before = Enumerable.Range(0, 9).Select(i => Game.btnParentList.GetChild(i).localPosition).ToList();
        output += Run("wait 3.4");
        var after = Enumerable.Range(0, 9).Select(i => Game.btnParentList.GetChild(i).localPosition).ToList();
        // Exactly two hole positions change, and the sorted positions match before and after, so
        // two holes swapped places.
        Assert.Equal(2, before.Zip(after).Count(p => !p.First.Equals(p.Second)));
        Assert.Equal(before.OrderBy(p => p.x).ThenBy(p => p.y), after.OrderBy(p => p.x).ThenBy(p => p.y));
        // The log line is matched exactly as it is printed.
        Assert.Contains("movercoun:14", output);
    }

    [Fact]
    public void Restart_GoesBackToLevelOne()
    {
        // 34 seconds covers the 3-second countdown and the 30-second level with no taps, so the
        // level is lost and the failure panel's buttons are live.
        Run("click btn_start", "wait 34", "click btn_InitLevel", "wait 0.4");
        Assert.Equal((1, 100), (Game.level, Game.targetScore));
        Assert.Equal(-1500, X("Panel_NextLevelTip"));
        Assert.True(Game.imgTimeCount.gameObject.activeSelf);
    }

    [Fact]
    public void BackToStart_FromTheFailurePanel_AndANewGameCountsDownOnce()
    {
        Run("click btn_start", "wait 34", "click btn_Cancel", "wait 0.4");
        Assert.NotNull(GameObject.Find("Panel_Start"));
        Assert.False(Game.gameObject.activeSelf);
        Assert.Equal(-1500, X("Panel_NextLevelTip"));
        // Only the output of the new click is counted, so a second running countdown would show up
        // as extra time sounds.
        Assert.Single(Regex.Matches(Run("click btn_start"), @"\[sound\] time"));
    }

    [Fact]
    public void BackToStart_FromTheSuccessTip()
    {
        Run("click btn_start", "wait 3");
        TapEveryHoleUntilTheEnd();
        Run("wait 0.5", "click btn_Cancel1", "wait 0.4");
        Assert.NotNull(GameObject.Find("Panel_Start"));
        Assert.False(Game.gameObject.activeSelf);
        Assert.Equal(Vector3.zero, Game.succeccTip.localScale);
    }

    [Fact]
    public void Share_FailsWithoutAScreenshot_AndSharesItAfterALostLevel()
    {
        // The path is cleared first because a screenshot from an earlier test would otherwise
        // still be set.
        ScreenshotManager.PhotoPath = null;
        Assert.Contains("fail! error code = 404", Run("click ShareButton"));
        Run("click btn_start", "wait 34");
        var output = Run("click ShareButton");
        Assert.Contains("share result :", output);
        // The shared payload carries the photo path as a JSON image field.
        Assert.Contains("\"image\":\"" + ScreenshotManager.PhotoPath + "\"", output);
    }

    [Fact]
    public void AnimImage_PlaysSortedFrames_StopsOrLoops()
    {
        var go = new GameObject("anim", typeof(RectTransform), typeof(Image), typeof(AnimImage));
        var anim = go.GetComponent<AnimImage>();
        anim.sprites = new[] { "f3", "f1", "f2" }.Select(n => new Sprite { name = n }).ToArray();
        anim.fps = 10;
        anim.sort = true;
        // This steps the given number of frames and records each non-null sprite name, with
        // repeats dropped in first-seen order, so the string shows the order the frames were
        // played in.
        string Frames(int count) => string.Join(",", Enumerable.Range(0, count).Select(_ => { Engine.Step(Scene.FrameLength); return go.GetComponent<Image>().sprite?.name; }).Where(n => n != null).Distinct());
        // With sort on, the frames play by name, f1 to f3, even though they were given as f3, f1,
        // f2; without a loop, play then stops.
        Assert.Equal("f1,f2,f3", Frames(40));
        Assert.False(anim.isPlay);
        anim.isLoop = true;
        anim.Play();
        Assert.Equal("f1,f2,f3", Frames(40));
        Assert.True(anim.isPlay);
    }

    /// <summary>
    /// This builds an object whose renderer has one new material, so the material's values can be
    /// read back after stepping.
    /// </summary>
    static (FlowController flow, Material material) Flow(float speed, bool special)
    {
        var go = new GameObject("flow", typeof(Renderer), typeof(FlowController));
        var material = new Material();
        go.GetComponent<Renderer>().materials = new[] { material };
        var flow = go.GetComponent<FlowController>();
        flow.speed = speed;
        flow.useSpecial = special;
        return (flow, material);
    }

    [Theory]
    [InlineData(1f, 0.2f, 0.45f, 0.2f)]
    [InlineData(-1f, -0.45f, -0.2f, 0.8f)]
    public void FlowMap_WritesPhaseHalfPhaseAndBlend(float speed, float x, float y, float z)
    {
        var (_, material) = Flow(speed, false);
        for (int i = 0; i < 10; i++) Engine.Step(Scene.FrameLength);
        var offset = material.GetVector("_FlowMapOffset");
        // Values are compared within 1e-4 to allow for float drift over the ten steps.
        Assert.Equal(new[] { x, y, z }, new[] { offset.x, offset.y, offset.z }, (a, b) => Math.Abs(a - b) < 1e-4);
    }

    [Fact]
    public void FlowMap_SpecialSwitchesItselfOffAfterOnePhase()
    {
        var (flow, material) = Flow(1, true);
        // After 20 frames the flow colour's alpha is full and the component is still on; after 10
        // more frames it has turned itself off.
        for (int i = 0; i < 20; i++) Engine.Step(Scene.FrameLength);
        Assert.Equal(1, material.GetColor("_FlowColor").a);
        Assert.True(flow.enabled);
        for (int i = 0; i < 10; i++) Engine.Step(Scene.FrameLength);
        Assert.False(flow.enabled);
    }
}
