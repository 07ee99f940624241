// The start: it does Unity's part for the scripts in src/. It builds the scene in code, calls each script's
// Start once, then runs the frame loop on typed gamepad input, one line of standard input a frame.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;
using TMPro;

public class Program
{
    public readonly GameController game;
    public readonly RobotController robot;
    private readonly MonoBehaviour[] scripts;
    private string shown;

    public static void Main()
    {
        new Program().Run(Console.In);
    }

    public Program()
    {
        // A new scene starts with nothing held and no quit asked.
        Input.ResetInputAxes();
        Application.quitRequested = false;
        game = new GameObject("GameController").AddComponent<GameController>();
        GameObject[][] rows = { game.topRow, game.middleRow, game.bottomRow };
        string[] tags = { "Cone", "Cube", "Cone" };
        for (int row = 0; row < 3; row++)
        {
            for (int column = 0; column < 9; column++)
            {
                string tag = row == 2 ? "Hybrid" : tags[column % 3];
                rows[row][column] = Body("Goal " + row + "," + column, tag == "Cone" ? "PVC" : "Wood");
                rows[row][column].tag = tag;
            }
        }
        game.ground = Body("Ground", "Ground");
        game.startScreen = new GameObject("Start Screen");
        game.endScreen = new GameObject("End Screen");
        game.gameOverlay = new GameObject("Game Overlay");
        game.timerObject = new GameObject("Timer");
        game.timerText = game.timerObject.AddComponent<TextMeshProUGUI>();
        game.accuracyObject = new GameObject("Accuracy");
        game.accuracyText = game.accuracyObject.AddComponent<TextMeshProUGUI>();
        game.correct = new GameObject("Correct").AddComponent<TextMeshProUGUI>();
        game.incorrect = new GameObject("Incorrect").AddComponent<TextMeshProUGUI>();
        game.averageTime = new GameObject("Average Time").AddComponent<TextMeshProUGUI>();
        InputManager input = new GameObject("InputManager").AddComponent<InputManager>();
        input.controller = game;
        GameObject robotObject = new GameObject("Robot");
        robotObject.AddComponent<Rigidbody>();
        robot = robotObject.AddComponent<RobotController>();
        robot.armPivot = new GameObject("Arm Pivot");
        scripts = new MonoBehaviour[] { game, input, robot };
        Call("Start");
    }

    private static GameObject Body(string name, string material)
    {
        GameObject body = new GameObject(name);
        body.AddComponent<Renderer>().material = Resources.Load<Material>(material);
        return body;
    }

    // Start and Update are private: the host calls them by name, as Unity does.
    private void Call(string method)
    {
        foreach (MonoBehaviour script in scripts)
        {
            script.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(script, null);
        }
    }

    /// <summary>
    /// Runs one frame on one typed line, then prints the screen if it changed.
    /// </summary>
    public void Frame(string line, float deltaTime = 1 / 60f)
    {
        Time.deltaTime = deltaTime;
        Input.SetFrame(line);
        Call("Update");
        string screen = Screen();
        if (screen != shown)
        {
            Console.WriteLine(screen);
            shown = screen;
        }
    }

    /// <summary>
    /// About 60 frames a second, each on the line waiting, or on nothing held when none waits, until Quit or
    /// the end of the input.
    /// </summary>
    public void Run(TextReader reader)
    {
        BlockingCollection<string> lines = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                lines.Add(line);
            }
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();
        Stopwatch clock = Stopwatch.StartNew();
        while (!Application.quitRequested)
        {
            Thread.Sleep(1000 / 60);
            if (!lines.TryTake(out string line))
            {
                if (lines.IsCompleted)
                {
                    break;
                }
                line = "";
            }
            Frame(line, (float)clock.Elapsed.TotalSeconds);
            clock.Restart();
        }
    }

    /// <summary>
    /// The goal that is red, as {row, column}, or null.
    /// </summary>
    public int[] RedGoal()
    {
        for (int row = 0; row < 3; row++)
        {
            for (int column = 0; column < 9; column++)
            {
                if (game.goals[row, column].GetComponent<Renderer>().sharedMaterial.color.Equals(new Color(255, 0, 0)))
                {
                    return new int[] { row, column };
                }
            }
        }
        return null;
    }

    private string Screen()
    {
        string screen = "";
        if (game.startScreen.activeSelf)
        {
            screen = "Start screen: Square plays Unlimited, Circle plays Timed";
        }
        if (game.gameOverlay.activeSelf)
        {
            int[] goal = RedGoal();
            screen = (goal == null ? "No goal red" : "Red goal: row " + goal[0] + ", column " + goal[1])
                + " | Ground: " + game.ground.GetComponent<Renderer>().sharedMaterial.name;
            if (game.timerObject.activeSelf)
            {
                screen += " | " + game.timerText.text;
            }
        }
        if (game.endScreen.activeSelf)
        {
            screen = (game.accuracyObject.activeSelf ? game.accuracyText.text + " | " : "")
                + game.correct.text + " | " + game.incorrect.text + " | " + game.averageTime.text;
        }
        return screen + " | Robot " + Place(robot.transform) + ", arm " + Place(robot.armPivot.transform);
    }

    private static string Place(Transform transform)
    {
        return string.Format(CultureInfo.InvariantCulture, "at ({0:0.00}, {1:0.00}, {2:0.00}) heading {3:0.0}",
            transform.position.x, transform.position.y, transform.position.z, transform.eulerAngles.y);
    }
}
