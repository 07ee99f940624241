/*
 * Maps controller input to game actions based on the controller's state. On the start screen,
 * Square begins an unlimited game and Circle a timed one. While running, Options ends the game,
 * Circle clears a partial code, and D-pad presses become three-letter codes that select a cell. On
 * the end screen, Triangle restarts, and Share or Escape quits in any state. Each running frame,
 * UpdateStates detects fresh D-pad presses, ProcessInput turns them into letters, and AddStroke
 * collects them.
 */
using System;
using UnityEngine;

public class InputManager : MonoBehaviour
{
    private float dpadX;
    private float dpadY;
    /// <summary>
    /// Holds up to three of the letters L, R, U and D.
    /// </summary>
    private string keyStroke = "";
    private string prevStroke = "";
    private bool stateY;
    private bool prevStateY;
    private bool stateX;
    private bool prevStateX;
    public GameController controller;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (controller.GetState() == GameController.STATE.Start)
        {
            if (Input.GetButtonUp("Square"))
            {
                controller.StartGame(GameController.MODE.Unlimited);
            } else if (Input.GetButtonUp("Circle"))
            {
                controller.StartGame(GameController.MODE.Timed);
            }
        }
        else if (controller.GetState() == GameController.STATE.Running)
        {
            if (Input.GetButtonDown("Options"))
            {
                controller.EndGame();
            }
            
            if (Input.GetButtonDown("Circle"))
            {
                keyStroke = "";
            }
            
            // Absolute values, so only how far the D-pad is pressed matters here; the direction is
            // read later.
            UpdateStates(Math.Abs(Input.GetAxis("DPAD_X")), Math.Abs(Input.GetAxis("DPAD_Y")));
            ProcessInput();
        } else if (controller.GetState() == GameController.STATE.End)
        {
            if (Input.GetButtonDown("Triangle"))
            {
                // A code left partly entered when the last game ended is not carried into the next.
                keyStroke = "";
                controller.Restart();
            }
        }
        if (Input.GetButtonDown("Share") || Input.GetButtonDown("Escape"))
        {
            Application.Quit();
        }
    }

    /// <summary>
    /// Sets stateX or stateY only on the frame an axis rises above 0.2 from released; the previous
    /// flag latches until it drops below 0.2, so a held press gives one stroke. Exactly 0.2 neither
    /// fires nor releases.
    /// </summary>
    private void UpdateStates(float xInput, float yInput)
    {
        stateX = false;
        stateY = false;
        if (!prevStateX)
        {
            if (xInput > .2)
            {
                stateX = true;
                prevStateX = true;
            }
        }
        else if (xInput < .2)
        {
            prevStateX = false;
        }
        if (!prevStateY)
        {
            if (yInput > .2)
            {
                stateY = true;
                prevStateY = true;
            }
        }
        else if (yInput < .2)
        {
            prevStateY = false;
        }
    }

    private void ProcessInput()
    {
        float dpadX = Input.GetAxis("DPAD_X");
        float dpadY = Input.GetAxis("DPAD_Y");
        // In a frame where both axes fire, horizontal wins and the vertical press is lost.
        if (stateX)
        {
            if (dpadX > 0)
            {
                AddStroke("R");
            }
            else if (dpadX < 0)
            {
                AddStroke("L");
            }
        }
        else if (stateY)
        {
            if (dpadY > 0)
            {
                AddStroke("U");
            }
            else if (dpadY < 0)
            {
                AddStroke("D");
            }
        }
    }

    /// <summary>
    /// Processes the code when the third letter arrives, then clears it; prevStroke keeps the last
    /// full code.
    /// </summary>
    private void AddStroke(string stroke)
    {
        if (keyStroke.Length < 3)
        {
            keyStroke += stroke;
        }
        if (keyStroke.Length == 3)
        {
            prevStroke = keyStroke;
            ProcessGoal();
            keyStroke = "";
        }
    }

    private void ProcessGoal()
    {
        // The first letter picks the grid and the second the column: L gives 0, U or D give 1, R
        // gives 2. The third picks the row: U gives 0, L or R give 1, D gives 2. For example,
        // "RUD" gives grid 2, column 1, row 2, which SelectGoal turns into cell row 2, column 7.
        int grid = 0;
        int column = 0;
        int row = 0;
        // Finds grid
        grid = keyStroke[0] == 'U' || keyStroke[0] == 'D' ? 1 : keyStroke[0] == 'R' ? 2 : 0;
        // Finds column
        column = keyStroke[1] == 'U' || keyStroke[1] == 'D' ? 1 : keyStroke[1] == 'R' ? 2 : 0;
        // Finds row
        row = keyStroke[2] == 'L' || keyStroke[2] == 'R' ? 1 : keyStroke[2] == 'D' ? 2 : 0;
        controller.SelectGoal(grid, column, row);
    }
}
