/*
 * Drives a Program scene one typed gamepad line per frame, then checks the game state, the
 * screens, the counts and the ground and goal materials. Helpers start a game, turn the red goal's
 * grid position into a three-stroke code and key it, each stroke followed by an empty frame. Each
 * test builds its own Program, whose constructor clears the input and the quit flag, but Input,
 * Time, Application and Resources stay static and shared. The timed and reset checks rely on real
 * time, through sleeps and a Stopwatch.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

// Input and Time are static, so no two tests may run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    // Starts a scene with the button that the start screen takes on release, and lets a goal turn red.
    private static Program Started(string button)
    {
        Program scene = new Program();
        scene.Frame(button);
        scene.Frame("");
        scene.Frame("");
        return scene;
    }

    /// <summary>
    /// Any letter other than L, R or U gives a down stroke.
    /// </summary>
    private static string Axis(char stroke)
    {
        return stroke == 'L' ? "DPAD_X=-1" : stroke == 'R' ? "DPAD_X=1" : stroke == 'U' ? "DPAD_Y=1" : "DPAD_Y=-1";
    }

    // The red goal's code, from the strokes that give 0, 1 and 2 for the grid and column, and for the row.
    private static string Code(Program scene, string gridStrokes = "LUR", string rowStrokes = "ULD")
    {
        // Example with the defaults: goal {2, 7} gives 7 / 3 = 2 so 'R', 7 % 3 = 1 so 'U', row 2
        // so 'D', that is "RUD". With no goal red, goal is null and indexing it throws.
        int[] goal = scene.RedGoal();
        return "" + gridStrokes[goal[1] / 3] + gridStrokes[goal[1] % 3] + rowStrokes[goal[0]];
    }

    private static void Key(Program scene, string code)
    {
        // The empty frame after each stroke returns the pad to rest, so the next stroke is a fresh
        // press.
        foreach (char stroke in code)
        {
            scene.Frame(Axis(stroke));
            scene.Frame("");
        }
    }

    private static string Ground(Program scene)
    {
        // Reads sharedMaterial rather than material, whose first read would give the renderer its
        // own copy and break the Assert.Same checks.
        return scene.game.ground.GetComponent<Renderer>().sharedMaterial.name;
    }

    private static int Count(TMPro.TextMeshProUGUI text)
    {
        // "Correct: 1" splits to "1", giving 1.
        return int.Parse(text.text.Split(' ')[1]);
    }

    [Fact]
    public void StartScreenStartsUnlimitedWithSquareAndTimedWithCircleOnRelease()
    {
        foreach (string button in new[] { "Square", "Circle" })
        {
            Program scene = new Program();
            scene.Frame(button);
            // Pressing alone does not start the game; the release on the next frame does.
            Assert.Equal(GameController.STATE.Start, scene.game.GetState());
            scene.Frame("");
            Assert.Equal(GameController.STATE.Running, scene.game.GetState());
            Assert.False(scene.game.startScreen.activeSelf);
            Assert.True(scene.game.gameOverlay.activeSelf);
            Assert.Equal(button == "Circle", scene.game.timerObject.activeSelf);
        }
    }

    [Fact]
    public void KeyingTheRedGoalCountsCorrectAndAWrongCodeIncorrect()
    {
        Program scene = Started("Square");
        int[] goal = scene.RedGoal();
        string code = Code(scene);
        // The last stroke has no release frame, so the ground is checked on the frame that
        // completes the code.
        Key(scene, code.Substring(0, 2));
        scene.Frame(Axis(code[2]));
        Assert.Equal("Green", Ground(scene));
        GameObject hit = scene.game.goals[goal[0], goal[1]];
        // The hit goal is back on the shared asset, and the shared Wood stays white, so the red
        // went to a private copy.
        Assert.Same(Resources.Load<Material>(hit.CompareTag("Cone") ? "PVC" : "Wood"), hit.GetComponent<Renderer>().sharedMaterial);
        Assert.Equal(new Color(1, 1, 1), Resources.Load<Material>("Wood").color);
        scene.Frame("");
        Assert.NotNull(scene.RedGoal());

        code = Code(scene);
        // The row stroke is swapped to one that differs: U becomes D, L or D becomes U.
        Key(scene, code.Substring(0, 2) + (code[2] == 'U' ? "D" : "U"));
        Assert.Equal("Red", Ground(scene));
        // Past one second, the ground drops its red for the plain "Ground" material.
        Thread.Sleep(1100);
        scene.Frame("");
        Assert.Equal("Ground", Ground(scene));

        scene.Frame("Options");
        Assert.Equal("Correct: 1", scene.game.correct.text);
        Assert.Equal("Incorrect: 1", scene.game.incorrect.text);
    }

    [Fact]
    public void CircleDuringPlayThrowsAwayAPartlyEnteredCode()
    {
        Program scene = Started("Square");
        string code = Code(scene);
        Key(scene, code.Substring(0, 2));
        // Press and release, then the full code keyed from its first stroke still scores.
        scene.Frame("Circle");
        scene.Frame("");
        Key(scene, code);
        Assert.Equal("Green", Ground(scene));
    }

    [Fact]
    public void TimedGameCountsDownAndEndsByItselfAtThirtySecondsWithAccuracy()
    {
        Program scene = Started("Circle");
        Stopwatch clock = Stopwatch.StartNew();
        // One correct code and no wrong one make the accuracy 100%.
        Key(scene, Code(scene));
        List<string> shown = new List<string>();
        // The 35-second bound stops the loop if the game never ends.
        while (scene.game.GetState() == GameController.STATE.Running && clock.Elapsed.TotalSeconds < 35)
        {
            shown.Add(scene.game.timerText.text);
            Thread.Sleep(100);
            scene.Frame("");
        }
        Assert.Equal(GameController.STATE.End, scene.game.GetState());
        Assert.InRange(clock.Elapsed.TotalSeconds, 29.5, 31);
        Assert.Contains("Time Remaining 29", shown);
        Assert.Equal("Time Remaining 0", shown[shown.Count - 1]);
        Assert.True(scene.game.endScreen.activeSelf);
        Assert.True(scene.game.accuracyObject.activeSelf);
        Assert.Equal("Accuracy: 100%", scene.game.accuracyText.text);
    }

    [Fact]
    public void OptionsEndsTheGameShowingCountsAndHidingAccuracyAfterUnlimited()
    {
        Program scene = Started("Square");
        scene.Frame("Options");
        Assert.Equal(GameController.STATE.End, scene.game.GetState());
        Assert.True(scene.game.endScreen.activeSelf);
        Assert.False(scene.game.gameOverlay.activeSelf);
        Assert.False(scene.game.accuracyObject.activeSelf);
        Assert.Equal("Correct: 0", scene.game.correct.text);
        Assert.Equal("Incorrect: 0", scene.game.incorrect.text);
        Assert.Equal("Average Time: 0 Seconds", scene.game.averageTime.text);
    }

    [Fact]
    public void TriangleOnTheEndScreenRestartsWithCountsAtZero()
    {
        Program scene = Started("Square");
        Key(scene, Code(scene));
        // The game ends with the next goal red and part of its code keyed, then the end screen waits.
        Key(scene, Code(scene).Substring(0, 2));
        scene.Frame("Options");
        Thread.Sleep(500);
        scene.Frame("Triangle");
        Assert.Equal(GameController.STATE.Start, scene.game.GetState());
        Assert.True(scene.game.startScreen.activeSelf);
        Assert.False(scene.game.endScreen.activeSelf);
        // After a restart no goal is red until a mode is chosen.
        Assert.Null(scene.RedGoal());
        scene.Frame("Square");
        scene.Frame("");
        scene.Frame("");
        Key(scene, Code(scene));
        scene.Frame("Options");
        Assert.Equal("Correct: 1", scene.game.correct.text);
        Assert.Equal("Incorrect: 0", scene.game.incorrect.text);
        // "Average Time: x Seconds" splits so x is the third word.
        Assert.InRange(double.Parse(scene.game.averageTime.text.Split(' ')[2]), 0, 0.4);
    }

    [Fact]
    public void ShareOrEscapeQuits()
    {
        foreach (string button in new[] { "Share", "Escape" })
        {
            Program scene = new Program();
            // The first line quits during its own frame; Run sees the quit flag and stops before
            // Square is read, so the state stays Start.
            scene.Run(new StringReader(button + "\nSquare\n\n"));
            Assert.True(Application.quitRequested);
            Assert.Equal(GameController.STATE.Start, scene.game.GetState());
        }
    }

    [Fact]
    public void SticksDriveAndTurnTheRobotWithTheArmPivotFollowing()
    {
        Program scene = new Program();
        Transform robot = scene.robot.transform;
        // With deltaTime 0.1 the stub Rigidbody moves by force × 0.01, so z reaching 100 means a
        // force of 10000 along z.
        scene.Frame("LeftStickY=1", 0.1f);
        Assert.Equal(0, robot.position.x);
        Assert.Equal(100, robot.position.z, 2);
        scene.Frame("LeftStickX=1 RightStickX=1", 0.1f);
        Assert.Equal(-100, robot.position.x, 2);
        Assert.Equal(1, robot.eulerAngles.y, 3);
        Transform arm = scene.robot.armPivot.transform;
        // The arm pivot takes the robot's heading, a fixed -90 roll and a place 0.83 above the
        // robot.
        Assert.Equal(new Vector3(0, robot.eulerAngles.y, -90), arm.eulerAngles);
        Assert.Equal(new Vector3(robot.position.x, robot.position.y + 0.83f, robot.position.z), arm.position);
    }

    [Fact]
    public void AHeldDpadGivesOneStrokeAndRearmsBelowPointTwo()
    {
        Program scene = Started("Square");
        // Four held -1 frames give one L; each -0.1 frame rearms, so the next two -1 frames give
        // the second and third L, one three-stroke code counted once.
        foreach (string line in new[] { "DPAD_X=-1", "DPAD_X=-1", "DPAD_X=-1", "DPAD_X=-1", "DPAD_X=-0.1", "DPAD_X=-1", "DPAD_X=-0.1", "DPAD_X=-1", "" })
        {
            scene.Frame(line);
        }
        scene.Frame("Options");
        Assert.Equal(1, Count(scene.game.correct) + Count(scene.game.incorrect));
    }

    [Fact]
    public void StrokesDecodeToGridColumnAndRowWithHorizontalWinningOverVertical()
    {
        Program scene = Started("Square");
        // D as well as U gives 1 for grid and column, and R as well as L gives 1 for the row; an up stroke on
        // the same frame as a horizontal one is dropped.
        for (int i = 0; i < 10; i++)
        {
            // Ten rounds; the code is read from the red goal again before each round is keyed.
            foreach (char stroke in Code(scene, "LDR", "URD"))
            {
                scene.Frame(Axis(stroke) + (stroke == 'L' || stroke == 'R' ? " DPAD_Y=1" : ""));
                scene.Frame("");
            }
            Assert.Equal("Green", Ground(scene));
        }
    }
}
