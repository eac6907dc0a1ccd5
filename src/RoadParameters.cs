/*
 * Shared road layout constants: five lanes, each 4 units wide.
 */
using UnityEngine;

public class RoadParameters
{
    public static float ROAD_LANE_WIDTH = 4.0f;
    public static int ROAD_LANE_COUNT = 5;
}
