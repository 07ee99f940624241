/*
 * Drives a rigidbody robot from the sticks: right stick X turns it about the vertical axis, and
 * the left stick pushes it with force scaled by frame time. Each frame, the arm pivot is snapped
 * to the robot's yaw and to a point above it. FieldToRobot turns a field-frame vector into the
 * robot's frame using its current yaw.
 */
using UnityEngine;

public class RobotController : MonoBehaviour
{
    public float moveSpeed = 20;
    public float rotateSpeed = 10;
    public float moveForce = 100000;
    public float rotateForce = 100;
    public GameObject armPivot;
    public Rigidbody r;
    // Start is called before the first frame update
    void Start()
    {
        // Overwrites any Rigidbody assigned in the inspector with this object's own.
        r = gameObject.GetComponent<Rigidbody>();
    }

    // Update is called once per frame
    void Update()
    {
        gameObject.transform.Rotate(new Vector3(0, Input.GetAxis("RightStickX") * rotateSpeed * Time.deltaTime, 0));
        // The X axis is negated, so stick left pushes toward +X.
        r.AddForce(new Vector3(Input.GetAxis("LeftStickX") * -moveForce * Time.deltaTime, 0, Input.GetAxis("LeftStickY") * moveForce * Time.deltaTime));
        // The arm pivot copies only the yaw, keeps a fixed -90 roll, and sits 0.83 above the
        // robot.
        armPivot.transform.eulerAngles = new Vector3(0, gameObject.transform.eulerAngles.y, -90);
        armPivot.transform.position = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y + 0.83f, gameObject.transform.position.z);
    }

    /// <summary>
    /// Converts to polar form, shifts the angle by quadrant, subtracts the bearing, and converts
    /// back. For example, (-1, 1) gives atan(-1) + π = 3π/4; at a 90° bearing that becomes π/4, and
    /// with magnitude √2 the result is (1, 1).
    /// </summary>
    float[] FieldToRobot(float fieldX, float fieldY)
    {
        float fieldVectorMagnitude = (float)System.Math.Sqrt((fieldX * fieldX) + (fieldY * fieldY));
        float fieldVectorAngle = 0;

        if (fieldX > 0 && fieldY > 0)
        {
            fieldVectorAngle = (float)System.Math.Atan(fieldY / fieldX) + 0;
        }
        else if (fieldX < 0)
        {
            fieldVectorAngle = (float)System.Math.Atan(fieldY / fieldX) + (float)System.Math.PI;
        }
        else
        {
            fieldVectorAngle = (float)System.Math.Atan(fieldY / fieldX) + (float)(2 * System.Math.PI);
        }

        // The transform's yaw is in degrees; this converts it to radians for the trig calls.
        float robotBearing = gameObject.transform.eulerAngles.y * (float)System.Math.PI / 180;

        float robotVectorAngle = fieldVectorAngle - robotBearing;

        float robotX = fieldVectorMagnitude * (float)System.Math.Cos(robotVectorAngle);
        float robotY = fieldVectorMagnitude * (float)System.Math.Sin(robotVectorAngle);

        float[] robotVector = { robotX, robotY };

        return robotVector;
    }
}
