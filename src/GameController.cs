/*
 * Runs a reaction drill on a 3×9 grid of objects. While the game is running, Update lights a
 * random cell whenever none is lit and starts a stopwatch. SelectGoal, fed by the input code,
 * either records a hit (restores the cell, logs the reaction time, flashes the ground green) or
 * counts a miss (flashes it red); Update reverts the flash after a second. StartGame moves the
 * game from Start to Running, and EndGame turns the counters into the end-screen figures. Restart
 * clears those counters and returns to the start screen, and Start must build the grid before its
 * first call.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class GameController : MonoBehaviour
{
    public enum MODE
    {
        Unlimited,
        Timed
    }
    public enum STATE
    {
        Start,
        Running,
        End
    }
    public GameObject startScreen;
    public GameObject endScreen;
    public GameObject gameOverlay;
    public GameObject accuracyObject;
    public TextMeshProUGUI accuracyText;
    public GameObject timerObject;
    public TextMeshProUGUI timerText;
    public TextMeshProUGUI correct;
    public TextMeshProUGUI incorrect;
    public TextMeshProUGUI averageTime;
    public GameObject[] topRow = new GameObject[9];
    public GameObject[] middleRow = new GameObject[9];
    public GameObject[] bottomRow = new GameObject[9];
    /// <summary>
    /// Indexed [row, column]: row 0 is topRow, row 2 bottomRow, columns 0 to 8.
    /// </summary>
    public GameObject[,] goals = new GameObject[3, 9];
    public DateTime startTime;
    public DateTime newTime;
    /// <summary>
    /// Holds {row, column} of the lit cell, the same order SelectGoal builds for comparison.
    /// </summary>
    private int[] randomGoal = new int[2];
    private bool goalSelected;
    private int[] selectedGoal;
    public GameObject ground;
    /// <summary>
    /// Measures the time from lighting a goal to hitting it; indicator times the ground flash and
    /// gameTimer the timed round.
    /// </summary>
    private Stopwatch stopwatch = new Stopwatch();
    /// <summary>
    /// One entry in milliseconds per correct hit, averaged in EndGame.
    /// </summary>
    private List<long> timers = new List<long>();
    private Stopwatch indicator = new Stopwatch();
    private Stopwatch gameTimer = new Stopwatch();
    private Material groundMaterial;
    private Material redMaterial;
    private Material greenMaterial;
    private Material woodMaterial;
    private Material pvcMaterial;
    private int numCorrect = 0;
    private int numIncorrect = 0;
    /// <summary>
    /// Holds the sum of timers, then their mean, inside EndGame; Restart sets it back to 0.
    /// </summary>
    private long avgTime = 0;
    private STATE gameState;
    private MODE gameMode;

    // Start is called before the first frame update
    void Start()
    {
        woodMaterial = Resources.Load<Material>("Wood");
        pvcMaterial = Resources.Load<Material>("PVC");
        groundMaterial = Resources.Load<Material>("Ground");
        redMaterial = Resources.Load<Material>("Red");
        greenMaterial = Resources.Load<Material>("Green");
        // A row array shorter than 9 leaves the rest of that grid row null.
        for (int i = 0; i < topRow.Length; i++)
        {
            goals[0, i] = topRow[i];
        }
        for (int i = 0; i < middleRow.Length; i++)
        {
            goals[1, i] = middleRow[i];
        }
        for (int i = 0; i < bottomRow.Length; i++)
        {
            goals[2, i] = bottomRow[i];
        }
        // Called last so that materials and grid exist before Restart may call SetColor.
        Restart();
    }

    // Update is called once per frame
    void Update()
    {
        if (gameState == STATE.Running)
        {
            if (gameMode == MODE.Timed)
            {
                // The cast truncates, so at 12.7 s elapsed, 17.3 is shown as 17.
                timerText.text = "Time Remaining " + ((int)(30 - (gameTimer.ElapsedMilliseconds / 1000.0))).ToString();
                if (gameTimer.ElapsedMilliseconds / 1000.0 >= 30)
                {
                    // EndGame sets the state to End, so this branch stops running after one call.
                    EndGame();
                }
            }
            // The indicator is restarted on every selection; before the first one it reads 0 and
            // never triggers.
            if (indicator.ElapsedMilliseconds > 1000)
            {
                ground.GetComponent<Renderer>().material = groundMaterial;
            }
            // A hit clears goalSelected, so the next frame lights a new cell and restarts the
            // stopwatch from that moment.
            if (!goalSelected)
            {
                randomGoal = GetRandomGoal();
                SetColor(randomGoal, "Red");
                goalSelected = true;
                stopwatch.Restart();
            }
        }
    }

    /// <summary>
    /// The grid picks a block of three columns: grid 2 with column 1 gives column 7, and the row is
    /// 0 to 2.
    /// </summary>
    public void SelectGoal(int grid, int column, int row)
    {
        //Decodes currently selected cell
        column += grid * 3;
        selectedGoal = new int[] { row, column };

        // Compares currently selected cell to randomly selected goal
        if (row == randomGoal[0] && column == randomGoal[1])
        {
            SetColor(randomGoal, "Original");
            goalSelected = false;
            newTime = DateTime.Now.AddMilliseconds(GetRandomNumber());
            ground.GetComponent<Renderer>().material = greenMaterial;
            stopwatch.Stop();
            // Stopped first, so the logged value is the time since the goal was lit.
            timers.Add(stopwatch.ElapsedMilliseconds);
            numCorrect++;
        }
        else
        {
            ground.GetComponent<Renderer>().material = redMaterial;
            numIncorrect++;
        }
        indicator.Restart();
    }

    /// <summary>
    /// Always sets wood first; "Red" then tints it, and "Original" picks PVC for the "Cone" tag or
    /// wood for "Cube" and "Hybrid". Any other tag or colour string stays wood.
    /// </summary>
    private void SetColor(int[] goal, string color)
    {
        GameObject obj = goals[goal[0], goal[1]];
        obj.GetComponent<Renderer>().material = woodMaterial;
        if (color.Equals("Red"))
        {
            obj.GetComponent<Renderer>().material.color = new Color(255, 0, 0);
        } else if (color.Equals("Original"))
        {
            if (obj.CompareTag("Cone"))
            {
                obj.GetComponent<Renderer>().material = pvcMaterial;
            } else if (obj.CompareTag("Cube") || obj.CompareTag("Hybrid"))
            {
                obj.GetComponent<Renderer>().material = woodMaterial;
            }
        }
    }

    double GetRandomNumber()
    {
        System.Random randGen = new System.Random();
        // The upper bound is exclusive: 200 to 4999.
        return randGen.Next(200, 5000);
    }

    private int[] GetRandomGoal()
    {
        System.Random randGen = new System.Random();
        // The range is 0 to 26; for example, 22 gives column 4 and row 2.
        int randIndex = randGen.Next(0, 27);
        int column = randIndex % 9;
        int row = (randIndex - column) / 9;
        return new int[] { row, column };
    }

    public void StartGame(MODE gameMode)
    {
        // The parameter shadows the field, hence this.
        this.gameMode = gameMode;
        gameState = STATE.Running;
        if (gameMode == MODE.Timed)
        {
            timerObject.SetActive(true);
            gameTimer.Restart();
        } else
        {
            timerObject.SetActive(false);
        }
        startScreen.SetActive(false);
        gameOverlay.SetActive(true);
    }

    public void Restart()
    {
        endScreen.SetActive(false);
        startScreen.SetActive(true);
        gameOverlay.SetActive(false);
        timers = new List<long>();
        numCorrect = 0;
        numIncorrect = 0;
        avgTime = 0;
        gameState = STATE.Start;
        // A goal still red from the last game goes back, so the next game lights a new one and restarts the
        // reaction stopwatch.
        if (goalSelected)
        {
            SetColor(randomGoal, "Original");
            goalSelected = false;
        }
        startTime = DateTime.Now;
        newTime = startTime.AddMilliseconds(GetRandomNumber());
    }
    public void EndGame()
    {
        gameState = STATE.End;
        // Integer division truncates: 1200 and 1301 give 2501 / 2 = 1250 ms.
        for (int i = 0; i < timers.Count; i++)
        {
            avgTime += timers[i];
        }
        if (timers.Count > 0)
        {
            avgTime /= timers.Count;
        }
        double avgTimeSeconds = avgTime / 1000.0;
        // Truncated to two decimals, so 2 of 3 gives 66.66. With no selections it is 0.
        double accuracy = numCorrect + numIncorrect > 0 ? ((int)((double)numCorrect / (numCorrect + numIncorrect) * 10000)) / 100.0 : 0;
        string accuracyString = "Accuracy: " + accuracy + "%";
        string correctString = "Correct: " + numCorrect;
        string incorrectString = "Incorrect: " + numIncorrect;
        string avgTimeString = "Average Time: " + avgTimeSeconds + " Seconds";
        accuracyText.text = accuracyString;
        correct.text = correctString;
        incorrect.text = incorrectString;
        averageTime.text = avgTimeString;
        gameOverlay.SetActive(false);
        endScreen.SetActive(true);
        // The accuracy line is shown only after a timed round.
        accuracyObject.SetActive(gameMode == MODE.Timed);
    }

    /// <summary>
    /// Polled each frame by the input code to choose which buttons apply.
    /// </summary>
    public STATE GetState()
    {
        return gameState;
    }
}
