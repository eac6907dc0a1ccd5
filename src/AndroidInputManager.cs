/*
 * Static tilt-button and horizontal-axis input values, readable from any script without an
 * instance.
 */
using UnityEngine;

public class AndroidInputManager : MonoBehaviour
{
    public static bool tiltButton = false;
    public static float horizontalAxis = 0;
}
