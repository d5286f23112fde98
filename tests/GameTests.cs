/*
 * xUnit tests that send standard output into a StringWriter, build the scene through Host.Play
 * with empty input, and then drive it with Host.Command. They check the time-stamped lines
 * printed, along with the state of GameManager, ArrowPool, the targets and the arrows. xUnit makes
 * a new instance for each test, so the constructor gives every test a freshly cleared engine.
 * Helpers aim with look, pass time with wait, and find the held arrow through the camera's
 * hierarchy.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in is static state, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test plays the example's own scene through its commands and reads what the screen and the
/// speaker printed.
/// </summary>
public class GameTests
{
    /// <summary>
    /// Never cleared, so each string Run returns holds every line since Build. Tests that want only
    /// new lines cut off the earlier length with Substring.
    /// </summary>
    readonly StringWriter screen = new StringWriter();
    GameManager game => GameManager.instance;
    ArrowPool pool => ArrowPool.instance;

    public GameTests()
    {
        // Output is redirected before Play, so the lines printed while building land in screen
        // too.
        Console.SetOut(screen);
        // The empty reader ends Play right after the build, the first frame and the opening
        // status.
        Host.Play(new StringReader(""));
    }

    string Run(params string[] commands)
    {
        foreach (string command in commands)
            Host.Command(command);
        return screen.ToString();
    }

    /// <summary>
    /// Matches only the end of each line, which skips the time stamp before it.
    /// </summary>
    static int Count(string printed, string line) => printed.Split('\n').Count(l => l.EndsWith(" " + line));

    /// <summary>The arrow held in front of the camera.</summary>
    static Arrow Held() => Reticle.instance.cam.GetChild(0).GetChild(0).GetComponent<Arrow>();

    /// <summary>Waits for a target to stand up and shoots it; returns the arrow.</summary>
    Arrow HitATarget()
    {
        // Time.time reaches 4.62, past the countdown that ends at 4.02.
        Run("play", "wait 4.6");
        // Polls one frame at a time until some target stands.
        while (game.targets.All(t => t.currentState != TargetState.ACTIVE))
            Run("wait 0.02");
        int i = Array.FindIndex(game.targets, t => t.currentState == TargetState.ACTIVE);
        Arrow arrow = Held();
        // A yaw of (i - 1) * 20 faces the same angle that Build gave target i. A pitch of 0 keeps
        // the shot level at the camera's height of 1.6, where a standing board is found.
        Run($"look {(i - 1) * 20} 0", "tap", "wait 1");
        return arrow;
    }

    void MissTenTimes()
    {
        // A 60-degree downward gaze sends every shot into the ground. A new arrow is held about
        // 0.55 seconds after a shot, so a 0.6-second wait precedes each tap.
        Run("look 0 60");
        for (int i = 0; i < 10; i++)
            Run("wait 0.6", "tap");
    }

    [Fact]
    public void RoundStartsAfterHowToPlayWithACountdown()
    {
        string printed = Run("play", "wait 4.6");
        // Print stamps Time.time, which counts finished frames. Lines from the first frame
        // therefore read 0.00, and the status after it reads 0.02.
        Assert.Contains("0.00 HowToPlay shown\n0.02 status HOW_TO_PLAY", printed);
        Assert.Contains("0.02 sound buttonSound\n0.02 HowToPlay hidden\n0.02 Counter text 3\n0.02 Countdown shown", printed);
        Assert.Contains("1.02 sound buttonSound\n1.02 Counter text 2\n2.02 sound buttonSound\n2.02 Counter text 1\n"
            + "3.02 sound buttonSound\n3.02 Counter text COMIENZA!\n4.02 Countdown hidden\n4.02 GameCanvas shown", printed);
        Assert.Equal(GameState.PLAY, game.currentState);
        Assert.Equal(ArrowState.IDLE, Held().currentState);
        // One of the 20 pooled arrows is out as the held one.
        Assert.Equal(19, pool.availableArrows.Count);
        var risen = new System.Collections.Generic.HashSet<Target>();
        // The loop checks 550 frames, 11 seconds, and each of the three targets must stand at
        // least once.
        for (int i = 0; i < 550; i++, Run("wait 0.02"))
            risen.UnionWith(game.targets.Where(t => t.currentState == TargetState.ACTIVE));
        Assert.Equal(3, risen.Count);
    }

    [Fact]
    public void TapFiresTheHeldArrowAlongTheGaze()
    {
        Run("play", "wait 4.6", "look 30 -10");
        Arrow arrow = Held();
        // The second tap, 0.2 seconds later, must not fire again.
        string printed = Run("tap", "wait 0.2", "tap");
        Assert.Equal(1, Count(printed, "sound fireSound"));
        Assert.Equal(ArrowState.FLYING, arrow.currentState);
        Vector3 flight = arrow.transform.position - Reticle.instance.cam.position;
        Vector3 gaze = Reticle.instance.cam.forward;
        // These are two components of the cross product of flight and gaze. Both near zero means
        // the arrow lies along the gaze.
        Assert.Equal(0, Math.Abs(flight.x * gaze.y - flight.y * gaze.x) + Math.Abs(flight.z * gaze.x - flight.x * gaze.z), 3);
        Run("wait 0.25");
        // The camera has no child at this moment, so the List indexer in GetChild throws.
        Assert.Throws<ArgumentOutOfRangeException>(() => Held());
        Run("wait 0.1");
        Assert.NotSame(arrow, Held());
        Assert.Equal(ArrowState.IDLE, Held().currentState);
    }

    [Fact]
    public void TargetsTurnUpStayAndGoDownThenSleepAfterStop()
    {
        Run("play", "wait 4.1");
        Target target = game.targets[1];
        Transform board = target.transform.GetChild(0);
        // The board of the lying target sits at the pivot's height.
        Assert.Equal(0.6f, board.position.y, 2);
        string states = "";
        // Records each change of state once, until a full rise and fall has been seen.
        while (!states.EndsWith("MOVING_OUT IDLE "))
        {
            if (!states.EndsWith(target.currentState + " "))
                states += target.currentState + " ";
            if (target.currentState == TargetState.ACTIVE)
                Assert.Equal(1.6f, board.position.y, 2);
            Run("wait 0.02");
        }
        Assert.Equal("IDLE MOVING_IN ACTIVE MOVING_OUT IDLE ", states);
        foreach (Target t in game.targets)
            t.Stop();
        Run("wait 0.02");
        Assert.Equal(TargetState.SLEEP, target.currentState);
        Assert.Equal(0.6f, board.position.y, 2);
        Run("wait 10");
        Assert.All(game.targets, t => Assert.Equal(TargetState.SLEEP, t.currentState));
    }

    [Fact]
    public void HitOnAStandingTargetScoresAndTheArrowGoesBackToThePool()
    {
        Arrow arrow = HitATarget();
        string printed = screen.ToString();
        Assert.Contains(" sound point\n", printed);
        Assert.Contains(" TargetCounter text 01\n", printed);
        Assert.Equal(1, game.points);
        // The arrow's Arrow component is on the shaft, whose parent is the arrow root. The root's
        // parent here is the tagged board it stuck to.
        Assert.True(arrow.transform.parent.parent.CompareTag("Target"));
        Run("wait 2.5");
        Assert.Equal(ArrowState.HIT, arrow.currentState);
        Run("wait 1.5");
        Assert.Contains(arrow, pool.availableArrows);
        Assert.Null(arrow.transform.parent.parent);
        // The arrow root's scale still equals the prefab's 0.1 after it leaves the board.
        Assert.Equal(0.1f, arrow.transform.parent.localScale.x, 3);
    }

    [Fact]
    public void MissOnTheWallOrALyingTargetCostsAnArrowUntilRestart()
    {
        // Ten degrees up passes over the boards to the wall.
        Run("play", "wait 4.6", "look 0 -10");
        Arrow wall = Held();
        // Four degrees down meets the middle board lying near z 9.
        string printed = Run("tap", "wait 2", "look 0 4");
        Assert.Contains(" sound fail\n", printed);
        Assert.Contains(" ArrowCounter text 09\n", printed);
        Assert.Equal(TargetState.IDLE, game.targets[1].currentState);
        Arrow lying = Held();
        printed = Run("tap", "wait 1");
        Assert.Contains(" ArrowCounter text 08\n", printed);
        Assert.Equal(2, Count(printed, "sound fail"));
        Assert.True(lying.transform.parent.parent.CompareTag("Target"));
        // Missed arrows stay out of the pool, in the order they were shot.
        Assert.Equal(new[] { wall, lying }, pool.notAvailableArrows);
        Run("wait 5");
        Assert.DoesNotContain(wall, pool.availableArrows);
        pool.Restart();
        Run("wait 1.1");
        Assert.Contains(wall, pool.availableArrows);
        Assert.Contains(lying, pool.availableArrows);
    }

    [Fact]
    public void DifficultyCutsStayTimesEveryTenSecondsDownToTheLimit()
    {
        Run("play", "wait 4.1");
        Assert.Equal(4f, game.minTargetStayTime, 3);
        Assert.Equal(8f, game.maxTargetStayTime, 3);
        Run("wait 10");
        // Each expected value is four fifths of the one before.
        Assert.Equal(3.2f, game.minTargetStayTime, 3);
        Assert.Equal(6.4f, game.maxTargetStayTime, 3);
        string printed = Run("wait 100");
        Assert.Equal(12, Count(printed, "log Difficult added"));
        Assert.Equal(game.minLimit, game.minTargetStayTime);
        Assert.Equal(game.minLimit, game.maxTargetStayTime);
    }

    [Fact]
    public void GameOverAtTenMissesWithOrWithoutARecord()
    {
        // The first game over has a record, because Clear emptied PlayerPrefs and 1 point beats
        // the default best of 0.
        HitATarget();
        MissTenTimes();
        string printed = Run("wait 0.1");
        Assert.Equal(GameState.GAME_OVER, game.currentState);
        Assert.Contains(" GameCanvas hidden\n", printed);
        Assert.Contains(" GameOver shown\n", printed);
        Assert.Contains(" sound newRecordSound\n", printed);
        Assert.Contains(" analytics gameOverHighscore points=1\n", printed);
        Assert.Contains(" GameOverRecord shown\n", printed);
        Run("wait 1.8");
        Assert.Equal(10, pool.notAvailableArrows.Count);
        Run("wait 10");
        Assert.Empty(pool.notAvailableArrows);
        Assert.Equal(20, pool.availableArrows.Count);
        Assert.All(game.targets, t => Assert.Equal(TargetState.SLEEP, t.currentState));

        printed = Run("again");
        // The same 1 point now only equals the stored best, so this round ends without a record.
        HitATarget();
        MissTenTimes();
        // The length of the screen text taken at "again" cuts off the first round's lines.
        printed = Run("wait 0.1").Substring(printed.Length);
        Assert.Contains(" sound gameOverSound\n", printed);
        Assert.Contains(" analytics gameOver points=1\n", printed);
        Assert.Contains(" GameOverNormal shown\n", printed);
        Assert.DoesNotContain("Record", printed);
    }

    [Fact]
    public void PauseHidesTheHeldArrowAndIgnoresTapsOnlyDuringPlay()
    {
        // This first pause comes before the round begins.
        Run("pause on", "play", "wait 4.6");
        Arrow arrow = Held();
        string printed = Run("pause on", "tap", "wait 1");
        // The held arrow's root is the object hidden and shown.
        Assert.Contains($" {arrow.transform.parent.name} hidden\n", printed);
        Assert.DoesNotContain("fireSound", printed);
        printed = Run("pause off", "tap");
        Assert.Contains($" {arrow.transform.parent.name} shown\n", printed);
        Assert.Contains(" sound fireSound\n", printed);
        // A tap fires again after another pause and unpause.
        printed = Run("wait 0.1", "pause on", "wait 1", "pause off", "tap").Substring(printed.Length);
        Assert.Contains(" sound fireSound\n", printed);
    }

    [Fact]
    public void PlayAgainPutsTheRoundBackAndStartsANewOne()
    {
        Run("play", "wait 15");
        MissTenTimes();
        int before = Run("wait 3").Length;
        string printed = Run("again").Substring(before);
        Assert.Contains(" ArrowCounter text 10\n", printed);
        Assert.Contains(" TargetCounter text 00\n", printed);
        Assert.Contains(" HowToPlay shown\n", printed);
        Assert.Equal(GameState.HOW_TO_PLAY, game.currentState);
        Assert.Equal(5f, game.minTargetStayTime);
        Assert.Equal(10f, game.maxTargetStayTime);
        Run("play", "wait 4.6", "look 0 -10", "tap");
        Assert.Equal(GameState.PLAY, game.currentState);
        Assert.Equal(0, game.errors);
    }

    [Fact]
    public void ExitGoesToTheMenuWithVROff()
    {
        // The whole exit happens within the frame stamped 0.02, before the status line.
        Assert.EndsWith(" prefs SceneToLoad=Menu\n0.02 vr off\n0.02 scene Loading\n0.02 status HOW_TO_PLAY points 0 errors 0 targets IDLE IDLE IDLE\n", Run("exit"));
    }

    [Fact]
    public void PoolGivesTheLastArrowInFirst()
    {
        // The pool hands out the arrow named last first, then the one before it, and a returned
        // arrow comes straight back.
        Arrow last = pool.GetArrowFromPool();
        Assert.Equal("Arrow19", last.transform.parent.name);
        Assert.Equal("Arrow18", pool.GetArrowFromPool().transform.parent.name);
        pool.ReturnArrowToPool(last);
        Assert.Same(last, pool.GetArrowFromPool());
    }
}
